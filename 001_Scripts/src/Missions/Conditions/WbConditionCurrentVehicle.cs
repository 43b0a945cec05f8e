/*
 * Makes a mission condition that names a vehicle the player should enter, either by function
 * category and subcategory or by a specific vehicle id. checkCondition returns true without
 * checking anything, so the visible effects here are the description text and the required-vehicle
 * data published for the editor. initCondition builds a WbVehicleFunction only for function
 * checks, and onRestore repeats that setup when the condition is still active.
 */
using UnityEngine;
using System.Collections.Generic;


[WbMissionEditorNotIncluded]
public class WbConditionCurrentVehicle : WbMissionCondition
{
    /// <summary>
    /// Selects which of the two field sets applies; the ShowIfTrue helpers show only the fields for
    /// the chosen mode.
    /// </summary>
    public enum WbVehicleCheckType
    {
        VehicleFunction,
        VehicleId
    }

    [ConditionDescriptionPlaceHolder(0)]
    [Description("Decides if the condition checks for any vehicle with a specific function or a specific vehicle defined by the ID.\n\nNote: You should almost always check for VehicleFunction, since you can't guarantee that players own a specific vehicle!", "")]
    public WbVehicleCheckType checkType;
    [ConditionDescriptionPlaceHolder(2), ShowIfTrue("checkVehicleFunction")]
   public WbVehicleFunctionCategory vehicleFunctionCategory;
    /// <summary>
    /// Built in initCondition only when checking by function; it is left unset in VehicleId mode.
    /// </summary>
    WbVehicleFunction vehicleFunction;

    WbVehicle vehicleToCheck = null;

    [ConditionDescriptionPlaceHolder(3), ShowIfTrue("checkVehicleFunction")]
    public WbVehicleFunctionSubCategory vehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;

    public bool checkVehicleId()
    {
        return checkType == WbVehicleCheckType.VehicleId;
    }

    public bool checkVehicleFunction()
    {
        return checkType == WbVehicleCheckType.VehicleFunction;
    }
    
    /// <summary>
    /// Text key used as the vehicle's display name in the description.
    /// </summary>
    [ConditionDescriptionPlaceHolder(1), ShowIfTrue("checkVehicleId")]
    public string vehicleId = "";

    #region WbMissionCondition
    public override void initCondition()
    {
        if(checkType == WbVehicleCheckType.VehicleFunction)
            vehicleFunction  = new WbVehicleFunction(vehicleFunctionCategory, vehicleFunctionSubCategory, 0.0f, WbDLCContent.None);
    }

    public override bool checkCondition()
    {
        // Always reports the condition as met.
        return true;
    }

    public override string getConditionSpriteName()
    {
        return "InputHelpIcon_32x32_ExitVehicle";
    }

    /// <summary>
    /// Both branches fill the same 'enterVehicle' format; only the inserted vehicle text differs.
    /// </summary>
    public override string getDescription()
    {
        if (checkType == WbVehicleCheckType.VehicleId)
        {
            string vehicleName = WbTextManager.getText(vehicleId, false);
            return string.Format(WbTextManager.getText("enterVehicle", false), vehicleName);
        }
        else
        {
            return string.Format(WbTextManager.getText("enterVehicle", false), WbVehicleFunction.getVehicleFunctionDescription(vehicleFunctionCategory, vehicleFunctionSubCategory));
        }
    }

    /// <summary>
    /// Rebuilds the description from stored strings whose indices match the
    /// ConditionDescriptionPlaceHolder numbers on the fields: 0 is the mode, 1 the id, 2 the
    /// category and 3 the subcategory.
    /// </summary>
    public static string getDataDescription(List<string> placeholder)
    {
        WbConditionCurrentVehicle.WbVehicleCheckType checkType = (WbConditionCurrentVehicle.WbVehicleCheckType)WbUtility.getValue(placeholder[0], typeof(WbConditionCurrentVehicle.WbVehicleCheckType));
        WbVehicleFunctionCategory vehicleFunctionCategory = (WbVehicleFunctionCategory)WbUtility.getValue(placeholder[2], typeof(WbVehicleFunctionCategory));
        WbVehicleFunctionSubCategory vehicleFunctionSubCategory = (WbVehicleFunctionSubCategory)WbUtility.getValue(placeholder[3], typeof(WbVehicleFunctionSubCategory));
        if (checkType == WbConditionCurrentVehicle.WbVehicleCheckType.VehicleId)
        {
            string vehicleName = WbTextManager.getText(placeholder[1], false);
            return string.Format(WbTextManager.getText("enterVehicle", false), vehicleName);
        }
        else
        {
            return string.Format(WbTextManager.getText("enterVehicle", false), WbVehicleFunction.getVehicleFunctionDescription(vehicleFunctionCategory, vehicleFunctionSubCategory));
        }
    }

    public override void onRestore()
    {
        base.onRestore();

        if(state == WbMissionConditionState.Active)
        {
            initCondition();
        }
    }
    #endregion WbMissionCondition

    #region WbMissionCondition Editor Only
    /// <summary>
    /// Function mode publishes the category pair; id mode publishes the vehicle id and resets the
    /// category to None with any subcategory.
    /// </summary>
    public override void updateRequiredVehicleFuntions()
    {
        if (checkType == WbVehicleCheckType.VehicleFunction)
        {
            requiredVehicleFunctionCategory = vehicleFunctionCategory;
            requiredVehicleFunctionSubCategory = vehicleFunctionSubCategory;
        }
        else
        {
            // requiredVehicle is written only in id mode; function mode leaves its previous value
            // untouched.
            requiredVehicle = vehicleId;

            requiredVehicleFunctionCategory = WbVehicleFunctionCategory.None;
            requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
        }

    }

    public override void onEditorSave()
    {
        base.onEditorSave();
    }
    #endregion WbMissionCondition Editor Only
}
