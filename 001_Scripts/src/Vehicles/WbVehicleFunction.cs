/*
 * Describes a vehicle capability, or a requirement for one, as a category, an optional ranked
 * subcategory, a working height and a DLC tag, and can be serialized by Unity and protobuf-net.
 * Compatibility is checked with the requirement as the object and the vehicle's offer as the
 * argument. The int canBeDoneWith gives a three-way answer that isContainedIn uses over a list,
 * and the flag overload reports category, subcategory and height separately. Constructors can
 * derive the category from a subcategory through getMainFunctionCategory, and
 * getVehicleFunctionDescription turns a category and subcategory pair into localized text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// ProtoMember tags 1 to 4 identify the fields in stored protobuf data, so changing a tag number
/// stops older data from mapping back to the same field.
/// </summary>
[System.Serializable]
[ProtoContract()]

public class WbVehicleFunction
{
	[ProtoBuf.ProtoMember(1)]
	public WbVehicleFunctionCategory category;

	[ProtoBuf.ProtoMember(2)]
	public WbVehicleFunctionSubCategory subCategory;

	[ProtoBuf.ProtoMember(3)]
	public float workingHeight;

	[ProtoBuf.ProtoMember(4)]
	public WbDLCContent dlcContent;

	/// <summary>
	/// Parameterless constructor for deserializers; it leaves category at None, which canBeDoneWith
	/// treats as met by any vehicle, and subCategory at 0, which is not a named member.
	/// </summary>
	public WbVehicleFunction() { }

	/// <summary>
	/// With the default subcategory Any, the rank table is skipped, so only category and working
	/// height decide a match.
	/// </summary>
	public WbVehicleFunction(WbVehicleFunctionCategory category, WbVehicleFunctionSubCategory subCategory = WbVehicleFunctionSubCategory.Any, float workingHeight = 0, WbDLCContent dlcContent = WbDLCContent.None)
	{
		this.category 	= category;
		this.subCategory 	= subCategory;
		this.workingHeight 	= workingHeight;
        this.dlcContent     = dlcContent;
    }

	/// <summary>
	/// Derives the category from the subcategory and leaves dlcContent at None. Example:
	/// Excavator_Rank2 gives Excavator, while WorkingHeightLift or Any gives None and so a
	/// requirement that every vehicle meets.
	/// </summary>
	public WbVehicleFunction(WbVehicleFunctionSubCategory subCategory, float workingHeight)
	{
		this.category 		= getMainFunctionCategory(subCategory);
		this.subCategory 		= subCategory;
		this.workingHeight 		= workingHeight;
	}

	/// <summary>
	/// Maps each ranked transport, excavator and hook subcategory to its category; every other
	/// value, including Any and WorkingHeightLift, maps to None.
	/// </summary>
	private WbVehicleFunctionCategory getMainFunctionCategory(WbVehicleFunctionSubCategory subCategory)
	{
		if (subCategory == WbVehicleFunctionSubCategory.Hook_Rank1) 			return WbVehicleFunctionCategory.Hook;
		if (subCategory == WbVehicleFunctionSubCategory.Hook_Rank2) 			return WbVehicleFunctionCategory.Hook;
		if (subCategory == WbVehicleFunctionSubCategory.Hook_Rank3) 			return WbVehicleFunctionCategory.Hook;
		if (subCategory == WbVehicleFunctionSubCategory.Hook_Rank4) 			return WbVehicleFunctionCategory.Hook;
		if (subCategory == WbVehicleFunctionSubCategory.Hook_Container) 		return WbVehicleFunctionCategory.Hook;
		if (subCategory == WbVehicleFunctionSubCategory.Excavator_Rank1) 		return WbVehicleFunctionCategory.Excavator;
		if (subCategory == WbVehicleFunctionSubCategory.Excavator_Rank2) 		return WbVehicleFunctionCategory.Excavator;
		if (subCategory == WbVehicleFunctionSubCategory.Excavator_Rank3) 		return WbVehicleFunctionCategory.Excavator;
		if (subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank1) 	return WbVehicleFunctionCategory.TransportGoods;
		if (subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank2) 	return WbVehicleFunctionCategory.TransportGoods;
		if (subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank3) 	return WbVehicleFunctionCategory.TransportGoods;

		return WbVehicleFunctionCategory.None;
	}

	/// <summary>
	/// True only if some function in the list returns exactly 1; a match with risk (2) does not
	/// count, and an empty list gives false.
	/// </summary>
	public bool isContainedIn(List<WbVehicleFunction> vehicleFunctions)
	{
		foreach (var func in vehicleFunctions) 
		{
			if (canBeDoneWith(func) == 1) return true;
		}
		return false;
	}

    /// <summary>
    /// Returns 1 when this category is None. Returns 0 when the categories differ or the offer's
    /// accepted ranks exclude the required subcategory. Otherwise returns 1 when the offer is a
    /// transport rank or the required height does not exceed the offered height, and 2 when it does
    /// exceed it.
    /// </summary>
    public int canBeDoneWith(WbVehicleFunction vehicleFunction)  //1: can be done | 0 :cant be done because cat or subcat not compatible | 2: can be done with risk
	{
		if (category == WbVehicleFunctionCategory.None) return 1;

		if (category == vehicleFunction.category)
        {
            bool higher = false;
            // A required Any skips the rank table, and so does an offered subcategory the table
            // does not list, such as Any or WorkingHeightLift.
            if (subCategory != WbVehicleFunctionSubCategory.Any)
            {
                // Transport ranks form a ladder: an offered rank N accepts required ranks 1 to N.
                // For example, required Rank1 with offered Rank3 passes, and required Rank3 with
                // offered Rank1 returns 0.
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank1)
                {
                    higher = true;
                    if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank2)
                {
                    higher = true;
                    if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank2) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank3)
                {
                    higher = true;
                    if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank2 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank3) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank1)
                {
                    // Excavator offers of rank 1 or 2 accept lower or equal ranks, but an offered
                    // Rank3 accepts only a Rank3 requirement.
                    if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank1) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank2)
                {
                    if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank1 && subCategory != WbVehicleFunctionSubCategory.Excavator_Rank2) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank3)
                {
                    if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank3) return 0;
                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank1)
                {
                    // Hook offers accept: Rank1 only Rank1; Rank2 also Container; Rank3 adds
                    // Rank3; Container only Container; Rank4 all five hook subcategories.
                    if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1) return 0;

                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank2)
                {
                    if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && 
                        subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 &&
                        subCategory != WbVehicleFunctionSubCategory.Hook_Container) return 0;

                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank3)
                {
                    if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && 
                        subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 && 
                        subCategory != WbVehicleFunctionSubCategory.Hook_Rank3  &&
                        subCategory != WbVehicleFunctionSubCategory.Hook_Container
                        ) return 0;

                }
                else
                if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Container)
                {
                    if (subCategory != WbVehicleFunctionSubCategory.Hook_Container) return 0;

                }
				else
				if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank4)
				{
					if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && 
						subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 && 
						subCategory != WbVehicleFunctionSubCategory.Hook_Rank3 &&
						subCategory != WbVehicleFunctionSubCategory.Hook_Container &&
						subCategory != WbVehicleFunctionSubCategory.Hook_Rank4 
					) return 0;

				}
            }

            // Transport matches skip the working height comparison.
            if (higher) return 1;

			// Example: required Excavator_Rank1 at height 5 against an offered Excavator_Rank2 at
			// height 4 passes the rank table, then fails 5 <= 4 and returns 2.
			if (workingHeight <= vehicleFunction.workingHeight)  return 1;
			return 2;
		}

		return 0;
	}

    /// <summary>
    /// Reports each part of the match through the ref flags, which are all reset to false first,
    /// and returns true only when all three hold. Unlike the int overload, subcategory and height
    /// are evaluated even when categories differ, there is no risk result, and an offered
    /// subcategory outside the table other than Any leaves subCategoryCompatible false.
    /// </summary>
    public bool canBeDoneWith(WbVehicleFunction vehicleFunction, ref bool categoryCompatible, ref bool subCategoryCompatible, ref bool workingHeightCompatible)
    {
        workingHeightCompatible = false;
        subCategoryCompatible   = false;
        categoryCompatible      = false;

        // A requirement with no category is met by anything, so every flag is set to true.
        if (category == WbVehicleFunctionCategory.None)
        {
            workingHeightCompatible = true;
            subCategoryCompatible   = true;
            categoryCompatible      = true;
            return true;
        } 

        if (category == vehicleFunction.category)
        {
            categoryCompatible = true;
        }
        
        bool higher = false;
        // A required Any accepts any offer; otherwise the same acceptance table as the int
        // overload decides.
        if (subCategory != WbVehicleFunctionSubCategory.Any)
        {
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank1)
            {
                higher = true;
                if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank2)
            {
                higher = true;
                if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank2) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.TransportGoods_Rank3)
            {
                higher = true;
                if (subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank1 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank2 && subCategory != WbVehicleFunctionSubCategory.TransportGoods_Rank3) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank1)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank1) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank2)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank1 && subCategory != WbVehicleFunctionSubCategory.Excavator_Rank2) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Excavator_Rank3)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Excavator_Rank3) subCategoryCompatible = false;
                else subCategoryCompatible = true;
            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank1)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1) subCategoryCompatible = false;
                else subCategoryCompatible = true;

            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank2)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 &&
                    subCategory != WbVehicleFunctionSubCategory.Hook_Container) subCategoryCompatible = false;
                else subCategoryCompatible = true;

            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank3)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && 
                    subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 && 
                    subCategory != WbVehicleFunctionSubCategory.Hook_Rank3 &&
                    subCategory != WbVehicleFunctionSubCategory.Hook_Container) subCategoryCompatible = false;
                else subCategoryCompatible = true;

            }
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Container)
            {
                if (subCategory != WbVehicleFunctionSubCategory.Hook_Container) subCategoryCompatible = false;
                else subCategoryCompatible = true;

            }
            else
			if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Hook_Rank4)
			{
				if (subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 && 
					subCategory != WbVehicleFunctionSubCategory.Hook_Rank2 && 
					subCategory != WbVehicleFunctionSubCategory.Hook_Rank3 &&
					subCategory != WbVehicleFunctionSubCategory.Hook_Container &&
					subCategory != WbVehicleFunctionSubCategory.Hook_Rank4) subCategoryCompatible = false;
				else subCategoryCompatible = true;
			}
            else
            if (vehicleFunction.subCategory == WbVehicleFunctionSubCategory.Any)
            {
                // An offered Any accepts any required subcategory, but an offered
                // WorkingHeightLift matches no branch and stays incompatible.
                subCategoryCompatible = true;
            }

        }
        else
        {
            subCategoryCompatible = true;
        }

        // Mathf.Approximately also accepts a required height that is a float rounding error above
        // the offered one, which the plain <= would reject; transport offers pass whatever their
        // height.
        if (higher || workingHeight <= vehicleFunction.workingHeight || Mathf.Approximately(workingHeight,vehicleFunction.workingHeight) ) workingHeightCompatible = true;

        if (categoryCompatible)
        {
            if (subCategoryCompatible)
            {
                if (workingHeightCompatible)
                {
                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Builds a text key from the most specific part given and looks it up through
	/// WbTextManager.getText. Examples: (Hook, Hook_Rank2) gives vehicleFunctionHook_Rank2,
	/// (Excavator, Any) gives vehicleFunctionExcavator, and (None, Any) gives vehicleFunctionAny.
	/// </summary>
	public static string getVehicleFunctionDescription(WbVehicleFunctionCategory category, WbVehicleFunctionSubCategory subCategory){

		string funcDesc = "vehicleFunction";

		if (subCategory != WbVehicleFunctionSubCategory.Any)	funcDesc += subCategory.ToString();
		else
		if (category != WbVehicleFunctionCategory.None)			funcDesc += category.ToString();
		else
		funcDesc += "Any";

		return WbTextManager.getText(funcDesc);
	}
}

/// <summary>
/// Implicit values 0 to 10; None is 0 and so the default, and it marks a requirement that any
/// vehicle meets.
/// </summary>
[System.Serializable]
public enum WbVehicleFunctionCategory
{
	None,
	ConcretePump,
	ConcreteMixer,
	TransportGoods,
	TransportBulk,
	Excavator,
	Hook,
	Roller,
	Drilling,
    Escort,
	Forklift,

}

/// <summary>
/// Explicit values 1 to 3, 7 to 15 and 99. protobuf stores enums by number, so renumbering a member
/// changes what stored data means, and 0 is not a named member.
/// </summary>
public enum WbVehicleFunctionSubCategory
{
	TransportGoods_Rank1    = 1,
	TransportGoods_Rank2    = 2,
	TransportGoods_Rank3    = 3,
	Excavator_Rank1         = 7,
	Excavator_Rank2         = 8,
	Excavator_Rank3         = 9,
	Hook_Rank1              = 10,
	Hook_Rank2              = 11,
	Hook_Rank3              = 12,
    Hook_Container          = 13,
	Hook_Rank4              = 14,
	WorkingHeightLift       = 15,
	Any                     = 99,
}

/// <summary>
/// Groups of vehicle functions, with explicit values 0 to 3.
/// </summary>
public enum WbVehicleFunctionGroup
{
	Undefined	= 0,
	Drive		= 1,
	Function 	= 2,
	Always		= 3
}
