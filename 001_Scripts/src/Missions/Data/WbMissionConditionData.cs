/*
 * Turns condition entries from a mission file into a tree of live condition components. init
 * creates a root condition under the sub-mission's object. initChildCondition recurses through
 * nested entries and places each one under its parent condition's object. Both add every created
 * condition to the sub-mission's allConditions, apply parameters, register the component, then
 * build actions and children. updateDescription builds an editor text by reflection. It reads the
 * condition type's fields that carry a placeholder index and fills them from the parameter values
 * with matching keys.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Condition Class for settingValues of the xml File.
/// </summary>
[ProtoContract]
[XmlType("condition")]
public class WbMissionConditionData
{
    /// <summary>
    /// Holds the component type name; init uses it with AddComponent, and updateDescription with
    /// Type.GetType.
    /// </summary>
    [XmlAttribute("type")]
    [ProtoMember(1)]
    public string type = String.Empty;

    /// <summary>
    /// IsRequired makes protobuf-net write the value even when it is the enum default.
    /// </summary>
    [XmlAttribute("priority")]
    [ProtoMember(2, IsRequired = true)]
    public WbMissionConditionPriority priority;

    [XmlAttribute("conditionId")]
    [ProtoMember(3)]
    public string conditionId = "Default";

    [XmlElement("parameter")]
    [ProtoMember(4)]
    public List<WbMissionParameterData> parameter = new List<WbMissionParameterData>();

    [XmlElement("action")]
    [ProtoMember(5)]
    public List<WbMissionActionData> actions = new List<WbMissionActionData>();

    [XmlElement("condition")]
    [ProtoMember(6)]
    public List<WbMissionConditionData> conditions = new List<WbMissionConditionData>();

    /// <summary>
    /// Marked IsRequired so that a false value is written explicitly instead of falling back to the
    /// true initializer on load.
    /// </summary>
    [XmlAttribute("showInMissionOverview")]
    [ProtoMember(7, IsRequired = true)]
    public bool showInMissionOverview = true;

    [XmlAttribute("requiredVehicleFunctionCategory")]
    [ProtoMember(8, IsRequired = true)]
    public WbVehicleFunctionCategory requiredVehicleFunctionCategory;

    [XmlAttribute("requiredVehicleFunctionSubCategory")]
    [ProtoMember(9, IsRequired = true)]
    public WbVehicleFunctionSubCategory requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;

    [XmlAttribute("conditionSpriteName")]
    [ProtoMember(10)]
    public string conditionSpriteName = String.Empty;

    /// <summary>
    /// The XML attribute name differs from the field name, so files use "requiredWorkingHeight".
    /// </summary>
    [XmlAttribute("requiredWorkingHeight")]
    [ProtoMember(11)]
    public float workingHeight;

    [XmlAttribute("showInMissionObjective")]
    [ProtoMember(12, IsRequired = true)]
    public bool showInMissionObjective = true;

    [XmlAttribute("requiredVehicle")]
    [ProtoMember(13)]
    public string requiredVehicle = String.Empty;

    /// <summary>
    /// This Description is for the MissionEditor.
    /// </summary>
    [XmlIgnore]
    public string description = String.Empty;

    public WbMissionConditionData()
    {

    }

    public void init(WbSubMission subMission, string id)
    {
        // Create Condition
        GameObject conditionGameObject = new GameObject("Condition - " + conditionId + " - " + type);
        Transform conditionTransform = conditionGameObject.transform;
        conditionTransform.parent = subMission.gameObject.transform;
        conditionTransform.localPosition = Vector3.zero;
        conditionTransform.localRotation = Quaternion.identity;
        conditionTransform.localScale = Vector3.one;
        // The cast requires type to name a WbMissionCondition subclass.
        WbMissionCondition condition = (WbMissionCondition)conditionGameObject.AddComponent(type);
        condition.priority = priority;
        condition.conditionId = conditionId;

        //rootConditions
        subMission.conditions.Add(condition);
        subMission.allConditions.AddIfNotContained(condition);

        //general infor for conditions
        condition.mission = subMission.mission;
        condition.subMission = subMission;
        // The result is id plus "_" plus conditionId. Nested conditions use the same scheme, so a
        // conditionId repeated anywhere under the same id yields the same restorable ID.
        condition.restorableObjectId = id + "_" + conditionId;

        foreach (WbMissionParameterData conditionParameter in parameter)
        {
            conditionParameter.init(condition);
        }

        // Registration runs after the parameters are applied but before any actions or child
        // conditions exist.
        condition.registerObject(false);

        foreach (WbMissionActionData action in actions)
        {
            action.init(condition, id);
        }

        foreach (WbMissionConditionData conditionData in this.conditions)
        {
            // Children receive the same id unchanged, so nesting depth does not appear in their
            // restorable IDs.
            conditionData.initChildCondition(condition, id);
        }
    }

    /// <summary>
    /// Inits the child condition.
    /// </summary>
    /// <param name="condition">The condition.</param>
    /// <param name="id">The identifier.</param>
    public void initChildCondition(WbMissionCondition condition, string id)
    {
        // Create Condition
        GameObject childConditionGameObject = new GameObject("Condition - " + conditionId + " - " + type);
        Transform childConditionTransform = childConditionGameObject.transform;
        childConditionTransform.parent = condition.gameObject.transform;
        childConditionTransform.localPosition = Vector3.zero;
        childConditionTransform.localRotation = Quaternion.identity;
        childConditionTransform.localScale = Vector3.one;
        WbMissionCondition childCondition = (WbMissionCondition)childConditionGameObject.AddComponent(type);
        childCondition.priority = priority;
        childCondition.conditionId = conditionId;

        //childConditions
        condition.childConditions.Add(childCondition);

        //general infos for conditions
        childCondition.mission = condition.subMission.mission;
        childCondition.subMission = condition.subMission;
        condition.subMission.allConditions.AddIfNotContained(childCondition);
        childCondition.restorableObjectId = id + "_" + conditionId;

        foreach (WbMissionParameterData conditionParameter in parameter)
        {
            conditionParameter.init(childCondition);
        }

        childCondition.registerObject(false);

        foreach (WbMissionActionData action in actions)
        {
            action.init(childCondition, id);
        }

        foreach (WbMissionConditionData conditionData in this.conditions)
        {
            conditionData.initChildCondition(childCondition, id);
        }
    }

    /// <summary>
    /// Updates the description.
    /// </summary>
    public void updateDescription(string missionId)
    {
        // A non-empty description is kept as is, so this runs its reflection work only once per
        // instance.
        if (description.Length > 0)
            return;

        //check if type has placeholders
        ConditionDescriptionPlaceHolderCount descriptionPlaceHolderCount = (ConditionDescriptionPlaceHolderCount)Attribute.GetCustomAttribute(Type.GetType(type), typeof(ConditionDescriptionPlaceHolderCount));

        //get placeholder for description
        List<string> placeholders = getPlaceHolders();

        if (descriptionPlaceHolderCount != null)
        {
            // For example, a declared count of 3 with 1 placeholder found gives 2, so two empty
            // strings are appended and an error is logged. A negative difference keeps the extra
            // entries and only logs.
            int placeHolderSizeDifference = descriptionPlaceHolderCount.count - placeholders.Count;

            if (placeHolderSizeDifference > 0)
            {
                for (int i = 0; i < placeHolderSizeDifference; i++)
                {
                    placeholders.Add(String.Empty);
                }
                Debug.LogError("PlaceHolder size seems to be wrong. Resave Mission '" + missionId + "'!");
            }
            else if(placeHolderSizeDifference < 0)
            {
                Debug.LogError("PlaceHolder size seems to be wrong. Check Condition Settings!");
            }
        }

        //calculate description from placeholders
        description = WbMissionCondition.getDataDescription(placeholders, type);
    }

    /// <summary>
    /// Gets the place holders and puts them in a list with the correct order.
    /// </summary>
    /// <returns></returns>
    private List<string> getPlaceHolders()
    {
        // The dictionary is created only when the first field with a placeholder attribute is
        // found; with none, an empty list is returned.
        bool placeHoldersNeeded = false;

        Dictionary<int, string> placeHolders = null;

        Type conditionType = Type.GetType(type);
        // Only public instance fields are examined, the same kind of field that
        // WbMissionParameterData.init writes by key.
        FieldInfo[] fields = conditionType.GetFields(BindingFlags.Instance | BindingFlags.Public);

        //get all parameter with collect the place holder
        foreach (FieldInfo field in fields)
        {
            ConditionDescriptionPlaceHolder desciptionPlaceHolder = (ConditionDescriptionPlaceHolder)Attribute.GetCustomAttribute(field, typeof(ConditionDescriptionPlaceHolder));

            if (desciptionPlaceHolder != null)
            {
                if (!placeHoldersNeeded)
                {
                    placeHolders = new Dictionary<int, string>();
                    placeHoldersNeeded = true;
                }

                bool placeHolderFound = false;

                //placeholder in mission description is found
                foreach (WbMissionParameterData conditionParameter in this.parameter)
                {
                    if (conditionParameter.key == field.Name)
                    {
                        placeHolders.Add(desciptionPlaceHolder.index, conditionParameter.value);
                        placeHolderFound = true;
                    }
                }

                //placeholder was not found -> give warning
                if (!placeHolderFound)
                {
                    // A missing parameter adds no dictionary entry, so its index is absent when
                    // the list is ordered below.
                    Debug.LogError("ConditionData of '" + type + "' doesn't contain '" + field.Name + "'. Missions must be saved again to fix this, but it is possible to play!");
                }
            }
        }

        List<string> returnVal = new List<string>();

        //put placeholders in the right order
        if (placeHolders != null)
        {
            // Indices are expected to run from 0 without gaps. For example, keys {0, 2} give Count
            // 2: index 0 is added, index 1 logs an error, and index 2 is never reached.
            for (int i = 0; i < placeHolders.Keys.Count; i++)
            {
                if (placeHolders.ContainsKey(i))
                {
                    returnVal.Add(placeHolders[i]);
                }
                else
                {
                    Debug.LogError("PlaceHolder in Conditions seems to have not the right order. Ask Jordan.");
                }
            }
        }

        return returnVal;
    }
}
