/*
 * Turns a sub-mission entry from a mission file into a WbSubMission component under the mission's
 * object. init creates the object and calls initSubmissionData before adding the submission to
 * mission.subMissions, so subMissions.Count equals the new submission's index throughout setup.
 * Setup copies values, applies parameters, decides the chosen state, registers, and may load the
 * combined mesh. It then builds all conditions and gathers the visible ones.
 * setupRequiredVehicleFunctions and setupConditionsList fill two runtime-only lists from the
 * loaded data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// SubMissionData in the mission file
/// </summary>
[ProtoContract]
[XmlType("subMission")]
public class WbSubMissionData
{
    [XmlAttribute("submissionId")]
    [ProtoMember(1)]
    public string submissionId = "Default";

    [XmlElement("profit")]
    [ProtoMember(2)]
    public int profit { get; set; }

    [XmlElement("difficulty")]
    [ProtoMember(3)]
    public int difficulty { get; set; }

    [XmlElement("headline")]
    [ProtoMember(4)]
    public string headline { get; set; }

    /// <summary>
    /// Read together by index with the sub-category and working-height lists in
    /// setupRequiredVehicleFunctions.
    /// </summary>
    [XmlElement("requiredVehicleFunctionCategory")]
    [ProtoMember(5)]
    public List<WbVehicleFunctionCategory> requiredVehicleFunctionCategories = new List<WbVehicleFunctionCategory>();
    
    [XmlElement("requiredVehicleFunctionSubCategory")]
    [ProtoMember(6)]
    public List<WbVehicleFunctionSubCategory> requiredVehicleFunctionSubCategories = new List<WbVehicleFunctionSubCategory>();

    /// <summary>
    /// Not serialized; rebuilt from the three parallel lists by setupRequiredVehicleFunctions.
    /// </summary>
    [XmlIgnore]
    public List<WbVehicleFunction> requiredVehicleFunctions = new List<WbVehicleFunction>();

    /// <summary>
    /// Not serialized; filled with root and nested condition data by setupConditionsList.
    /// </summary>
    [XmlIgnore]
    public List<WbMissionConditionData> allConditions = new List<WbMissionConditionData>();

    [XmlElement("condition")]
    [ProtoMember(7)]
    public List<WbMissionConditionData> conditions = new List<WbMissionConditionData>();

    [XmlElement("parameter")]
    [ProtoMember(8)]
    public List<WbMissionParameterData> parameter = new List<WbMissionParameterData>();

    [XmlElement("experience")]
    [ProtoMember(9)]
    public int experience = 0;
    
    [XmlElement("requiredVehicles")]
    [ProtoMember(10)]
    public List<string> requiredVehicles = new List<string>();

    [XmlElement("requiredVehicleWorkingHeights")]
    [ProtoMember(11)]
    public List<float> requiredVehicleWorkingHeights = new List<float>();

    public WbSubMissionData() { }

    public void initOnLoad(string missionId)
    {
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public void init(WbMission mission, string id)
    {
        // Create SubMission
        GameObject subMissionGameObject = new GameObject("SubMission - " + mission.subMissions.Count + " - ID: " + submissionId);
        Transform subMissionTransform = subMissionGameObject.transform;
        subMissionTransform.parent = mission.gameObject.transform;
        subMissionTransform.localPosition = Vector3.zero;
        subMissionTransform.localRotation = Quaternion.identity;
        subMissionTransform.localScale = Vector3.one;
        WbSubMission subMission = subMissionGameObject.AddComponent<WbSubMission>();

        initSubmissionData(subMission, mission);
        
        mission.subMissions.Add(subMission);
    }

    public void initSubmissionData(WbSubMission submission, WbMission mission)
    {
        submission.subMissionData = this;
        submission.profit = profit;
        submission.experience = experience;
        submission.difficulty = difficulty;
        submission.headline = headline;
        // These lists are assigned by reference, so the submission and this data object share
        // them.
        submission.requiredFunctionCategory = requiredVehicleFunctionCategories;
        submission.requiredFunctionSubCategory = requiredVehicleFunctionSubCategories;
        submission.requiredWorkingHeights = requiredVehicleWorkingHeights;
        submission.mission = mission;
        submission.submissionId = submissionId;

        // For example, mission ID "m1" and submissionId "s2" give "m1_s2".
        submission.restorableObjectId = mission.restorableObjectId + "_" + submissionId;

        //initializing sub mission subMissionParameters.
        foreach (WbMissionParameterData subMissionParameter in parameter)
        {
            subMissionParameter.init(submission);
        }

        //WARNING: If submission is not activated, state has to be set before register because it need to be registered as not activated too.
        if (mission.activatedSubmissionIndices != null && mission.activatedSubmissionIndices.Count > 0 && !mission.activatedSubmissionIndices.Contains(mission.subMissions.Count))
        {
            submission.state = WbMissionState.NotChoosen;
        }

        submission.registerObject(false);

        // Finished or aborted submissions always load their combined mesh.
        if (submission.state == WbMissionState.Done || submission.state == WbMissionState.Aborted)
        {
            submission.LoadCombinedMesh();
        }
        else if (submission.state == WbMissionState.NotChoosen && mission.activatedSubmissionIndices != null)
        {
            int submissionIndex = mission.subMissions.Count;
            bool loadMesh = false;

            // With no current submission, indices before the first activated index load their
            // mesh. For example, activated [2] loads index 1 but not index 3. Otherwise, indices
            // before currentSubMissionIndex load theirs.
            if (mission.currentSubMissionIndex == -1)
            {
                if (mission.activatedSubmissionIndices.Count > 0 && submissionIndex < mission.activatedSubmissionIndices[0])
                {
                    loadMesh = true;
                }
            }
            else if (submissionIndex < mission.currentSubMissionIndex)
            {
                loadMesh = true;
            }

            if (loadMesh)
            {
                submission.LoadCombinedMesh();
            }
        }

        foreach (WbMissionConditionData condition in conditions)
        {
            // Conditions receive the mission's restorable ID rather than the submission's, so
            // their IDs do not include submissionId.
            condition.init(submission, mission.restorableObjectId);
        }

        // Runs last, once every condition and its children exist.
        submission.gatherVisibleConditions();
    }

    /// <summary>
    /// Restarts the sub mission.
    /// </summary>
    public void restartSubMission(WbSubMission oldSubMission)
    {

    }

    /// <summary>
    /// This is for the specific search-methods (procedural generation) of a mission. It collects all needed functions of your train missions.
    /// </summary>
    public void setupRequiredVehicleFunctions()
    {
        List<WbVehicleFunction> vehFunctions = new List<WbVehicleFunction>();

        // The sub-category and height lists must be at least as long as the category list, or
        // indexing throws ArgumentOutOfRangeException.
        for (int i = 0; i < requiredVehicleFunctionCategories.Count; i++)
        {
            WbVehicleFunction vehicleFunction = new WbVehicleFunction(requiredVehicleFunctionCategories[i], requiredVehicleFunctionSubCategories[i],
                requiredVehicleWorkingHeights[i], WbDLCContent.None);

            vehFunctions.Add(vehicleFunction);

            // Each ConcretePump also requires a ConcreteMixer function with sub-category Any and
            // height 0, added through AddIfNotContained.
            if (vehicleFunction.category == WbVehicleFunctionCategory.ConcretePump)
            {
                vehFunctions.AddIfNotContained(new WbVehicleFunction(WbVehicleFunctionCategory.ConcreteMixer, WbVehicleFunctionSubCategory.Any, 0, WbDLCContent.None));
            }
        }

        // The list is replaced rather than extended, so repeated calls do not accumulate entries.
        this.requiredVehicleFunctions = vehFunctions;
    }

    /// <summary>
    /// Searches for conditions without ones.
    /// </summary>
    public void setupConditionsList()
    {
        foreach (WbMissionConditionData condition in conditions)
        {
            searchForConditions(condition);
        }
    }

    /// <summary>
    /// Searches for conditions, which contains more conditions.
    /// </summary>
    /// <param name="conditionData">The condition data.</param>
    private void searchForConditions(WbMissionConditionData conditionData)
    {
        allConditions.AddIfNotContained(conditionData);
        if (conditionData != null && conditionData.conditions != null)
        {
            foreach (WbMissionConditionData childCondition in conditionData.conditions)
            {
                if (childCondition != null)
                {
                    // Depth-first, so each parent is added to allConditions before its children.
                    searchForConditions(childCondition);
                }
            }
        }
    }
}
