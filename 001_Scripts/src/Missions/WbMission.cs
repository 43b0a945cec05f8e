/*
 * Mission component that runs its list of submissions in order, tracks progress, cargo needs and
 * rewards across them, and saves its state as restorable-object parameters. startMission resets
 * the index and calls startNextSubmission, which skips NotChoosen submissions and finishes the
 * mission when none remain. While the mission is Active, Update drives only the current
 * submission. A non-empty activatedSubmissionIndices marks the mission as generated, and then
 * progress, cargo and reward queries look only at those indices. The mission also keeps a
 * guid-to-GameObject map of mission objects, which clearMissionSite empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WbMission : WbRestorableObject 
{
    [MissionEditorFieldName("Mission Id")]
    [MissionEditorSelectableLabel]
    public string missionId;

    [MissionEditorFieldName("Site ID")]
    [HideInMissionEditorInspector]
    [Description("Connect mission with static site", "")]
    public string siteId = string.Empty;
    [MissionEditorFieldName("Author")]
    public string author = string.Empty;
    [LanguageID]
    [MissionEditorFieldName("Headline")]
    [ShowSpecialIfTrue("showLanguageInput")]
    [MissionParameter]
    public string headline = string.Empty;
    [MissionEditorObjectsNotEditable]
    [MissionEditorFieldName("Version")]
    public float version = 0.0f;

    [MissionEditorFieldName("Mission Type")]
    [WbMissionEditorOnly]
    public WbMissionType type = WbMissionType.Undefined;

    [HideInMissionEditorInspector]
    public WbMissionState state = WbMissionState.Inactive;

    [MissionEditorFieldName("Required Player Level")]
    public WbPlayerLevel requiredPlayerLevel = WbPlayerLevel.Level01;

    [HideInMissionEditorInspector]
    [Description("Autostart Mission on First Play", "")]
    [MissionEditorFieldName("Autostart Mission")]
    public bool autoStartMission = false;

    [MissionEditorFieldName("Unlocks Mission with Id")]
    [Description("Mission Id of Mission to Unlock", "")]
    public string unlockedMissionId = string.Empty;

    [MissionEditorFieldName("Unlocked Building Type")]
    [HideInMissionEditorInspector]
    [Description("This building types will be unlocked if player successfully finishes this mission.", "")]
    [ListAddEmptyAction("addEmptyUnlockType")]
    [ListDeleteAction("deleteUnlockType")]
    public List<WbBuildingType> unlocksBuildingTypes = new List<WbBuildingType>();

    [MissionEditorFieldName("Playable only one time")]
    [Description("If mission is played it can't be played again", "")]
    [ShowIfTrue("showPlayableOnce")]
    public bool playableOnlyOnce = false;

    [MissionEditorFieldName("Load PreState on Abort")]
    [ShowIfTrue("showPlayableOnce")]
    [Description("If this is true, the pre state of the side is loaded instead of the final state.", "")]
    public bool loadPreOnAbort = false;

    [HideInMissionEditorInspector]
    public string connectedSiteId = string.Empty;

    [ShowOnlyEnumValues(false, new [] { "Steam", "Gatekeeper_DevelopmentArea", "Gatekeeper_HollywoodHills", "Gatekeeper_Hotel", "Gatekeeper_Industrial", "SchoolSports", "Stadium", "Training", "Undefined" })]
    [MissionEditorFieldName("Building Type")]
    public WbBuildingType buildingType = WbBuildingType.Undefined;

    [HideInMissionEditorInspector]
    public List<WbSubMission> subMissions = new List<WbSubMission>();

    /// <summary>
    /// -1 means no submission has started yet; startMission resets it to this value so that
    /// startNextSubmission begins at index 0.
    /// </summary>
    [HideInMissionEditorInspector]
    public int currentSubMissionIndex = -1;

    [HideInMissionEditorInspector]
    public WbConstructionSiteSize constructionSiteSize = WbConstructionSiteSize.Undefined;
    
    [HideInMissionEditorInspector]
    public int foremanIndex = 0;

    [HideInMissionEditorInspector]
    public GameObject foremanObject = null;

    [HideInMissionEditorInspector]
    public int index = -1;

    [HideInMissionEditorInspector]
    public string familyName = string.Empty;

    [HideInMissionEditorInspector]
    public WbConstructionSite connectedSite = null;

    /// <summary>
    /// Indices into subMissions chosen for a generated mission. An empty list makes IsGenerated
    /// false, and the queries then fall back to all submissions.
    /// </summary>
    [HideInMissionEditorInspector]
    public List<int> activatedSubmissionIndices = new List<int>();

    [MissionEditorFieldName("Is Unlocked by other Mission")]
    [Description("If this mission is unlocked by other Mission. (Therefor 'Unlocks Mission with Id' of the other mission must be mission id of this mission.", "")]
    public bool needsUnlock = false;

    [MissionEditorFieldName("Unlocks Homebase City")]
    [WbMissionEditorOnly]
    public bool unlocksHomebaseCity = false;

    [HideInMissionEditorInspector]
    public WbMissionData missionData = null;

    /// <summary>
    /// Set by onRestore on both server and client restore.
    /// </summary>
    [HideInMissionEditorInspector]
    [UnityEngine.HideInInspector]
    public bool isRestored = false;
    /// <summary>
    /// Set only by onClientRestore, so onRestore can tell a client restore from a server restore.
    /// </summary>
    bool doClientRestore = false;

    [HideInMissionEditorInspector]
    [UnityEngine.HideInInspector]
    public WbEarthLogicParent earthLogicParent = null;

    [HideInMissionEditorInspector]
    public float currentFadeValue = 0.0f;

    [HideInMissionEditorInspector]
    public bool fadeEnabled = false;

    /// <summary>
    /// Maps a guid to its GameObject. Entries whose object has been destroyed are removed lazily by
    /// getObjectConnection.
    /// </summary>
    Dictionary<string, GameObject> objectConnections = new Dictionary<string, GameObject>();

    [HideInMissionEditorInspector]
    public List<GameObject> debugAdded = new List<GameObject>();

    [HideInMissionEditorInspector]
    public WbLocation customMissionLocation;

    public bool IsGenerated
    {
        get 
        {
            return activatedSubmissionIndices.Count > 0;
        }
    }

    public void OnDestroy()
    {
        unregisterObject();
    }

    public void Update () 
	{
		// The bounds check keeps Update idle before the first submission starts (index -1) and
		// past the last index.
		if (state == WbMissionState.Active && currentSubMissionIndex >= 0 && currentSubMissionIndex < subMissions.Count)
		{
			subMissions[currentSubMissionIndex].updateSubMission();
		}
	}

    /// <summary>
    /// Start before submission is started (initialize), but never call in restore or in OnStart of WbMission!
    /// </summary>
    public void startMission()
    {
        // State is set to Active before advancing, so if every submission is NotChoosen the
        // mission goes straight on to finishMission.
        state = WbMissionState.Active;
        currentSubMissionIndex = -1;
        startNextSubmission();
    }

    public void startNextSubmission()
    {
        // The scan starts after the current position, so repeated calls walk forward and never
        // restart an earlier submission. For example, with index 1 and submission 2 NotChoosen,
        // submission 3 starts. When nothing is left, the mission finishes with the Finish
        // operation.
        for (int i = currentSubMissionIndex + 1; i < subMissions.Count; i++)
        {
            if (subMissions[i].state != WbMissionState.NotChoosen)
            {
                currentSubMissionIndex = i;
                subMissions[i].startSubMission();
                return;
            }
        }
        finishMission(WbMissionOperation.Finish);
    }

    public void skipSubMission()
    {
        // Needs a started submission: while currentSubMissionIndex is still -1, the list indexer
        // throws.
        subMissions[currentSubMissionIndex].finishSubMission(WbMissionOperation.Finish);
    }


    public void skipSubMissionWithWorker(int seconds = 0)
    {
        WbSubMission subMission = subMissions[currentSubMissionIndex];
        subMission.doneByWorker = true;
        // The worker flag and remaining seconds are stored on the submission before it is finished
        // with the Worker operation.
        subMission.remainigWorkerSeconds = seconds;
        subMission.finishSubMission(WbMissionOperation.Worker);
    }

    /// <summary>
    /// Ends mission after current submission to finish. (endSubmission doesn't exist, all submissions will be checked)
    /// </summary>
    public void finishMission(WbMissionOperation operation = WbMissionOperation.Undefined)
    {
        // Returns at once; the actual work runs in a coroutine one frame later.
        StartCoroutine(finishMissionRoutine(operation));
    }

    IEnumerator finishMissionRoutine(WbMissionOperation operation = WbMissionOperation.Undefined)
    {
        // Waits one frame, so state keeps its old value until the next frame, and Update may tick
        // the current submission once more if the mission is still Active.
        yield return null;
        foreach (WbSubMission subMission in subMissions)
        {
            subMission.endMission(operation);
        }
        // Abort yields Aborted; every other operation, including Undefined, yields Done.
        state = operation == WbMissionOperation.Abort ? WbMissionState.Aborted : WbMissionState.Done;
    }

    /// <summary>
    /// Cargo is cleared only when asked; the location transform and box are passed straight on to
    /// clearCargoObjectsOnSite.
    /// </summary>
    public void onShowMissionResult(bool clearCargoObjects, Vector3 locationPosition, Quaternion locationRotation, Vector3 locationSize, Vector3 locationCenter)
    {
        if (clearCargoObjects)
        {
            clearCargoObjectsOnSite(locationPosition, locationRotation, locationSize, locationCenter);
        }
    }

    /// <summary>
    /// All WbRestorableObejcts of WbMission (excluding those which are under a conditions gameobject) will be unregistered. Including the mission itself.
    /// </summary>
    public void unregisterMission()
    {
        // The search includes this component itself and skips components on inactive GameObjects,
        // since includeInactive defaults to false.
        WbRestorableObject[] restores = GetComponentsInChildren<WbRestorableObject>();
        foreach (WbRestorableObject restore in restores)
        {
            restore.unregisterObject();
        }
    }

    /// <summary>
    /// Objects of the mission site will be cleared.
    /// </summary>
    public void clearMissionSite(bool skipStaticVehicles = false)
    {
        // Passing true also reaches load actions on inactive children, so their spawned objects
        // are destroyed too.
        foreach (WbActionLoadObject loadAction in GetComponentsInChildren<WbActionLoadObject>(true))
        {
            foreach (GameObject loadedObject in loadAction.loadedObjects)
            {
                Destroy(loadedObject);
            }
        }
        // The whole guid map is emptied, not only the entries of the objects destroyed above.
        objectConnections.Clear();
    }

    /// <summary>
    /// Silently clear all cargo objects within the area.
    /// </summary>
    public void clearCargoObjectsOnSite(Vector3 position, Quaternion rotation, Vector3 locationSize, Vector3 locationCenter)
    {
        // FindObjectsOfType returns every active cargo object in the loaded scenes, not only this
        // mission's; anything inside the box is destroyed.
        foreach (WbCargoObject cargoObject in FindObjectsOfType<WbCargoObject>())
        {
            // Moves the cargo position into the location's local frame. The conjugate of a unit
            // rotation is its inverse, and subtracting locationCenter centres the box on the
            // origin.
            Vector3 local = new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w) * (cargoObject.transform.position - position) - locationCenter;
            // Axis-aligned half-extent test with inclusive bounds. For example, with size
            // (10,4,10) the local point (3,1,-6) fails on z because 6 > 5, so that cargo is kept.
            if (Mathf.Abs(local.x) <= locationSize.x / 2 && Mathf.Abs(local.y) <= locationSize.y / 2 && Mathf.Abs(local.z) <= locationSize.z / 2)
            {
                Destroy(cargoObject.gameObject);
            }
        }
    }

    public float getMissionProgress()
    {
        float totalProgress = 0.0f;
        //check mission state
        if(IsGenerated)
        {
            for (int i = 0; i < activatedSubmissionIndices.Count; i++)
            {
                // The current submission adds its partial progress. Other activated submissions
                // add 1 only when Done or Aborted and 0 otherwise.
                if (activatedSubmissionIndices[i] == currentSubMissionIndex)
                {
                    totalProgress += subMissions[activatedSubmissionIndices[i]].getSubMissionProgress();
                }
                else
                {
                    if (subMissions[activatedSubmissionIndices[i]].state == WbMissionState.Done ||
                        subMissions[activatedSubmissionIndices[i]].state == WbMissionState.Aborted)
                    {
                        totalProgress += 1.0f;
                    }
                }
            }

            // Converted to float so the division below is not integer division.
            float activatedSubmissions = activatedSubmissionIndices.Count;

            if (activatedSubmissions > 0)
            {
                // For example, four activated submissions with two Done and the current one at 0.5
                // give 2.5 / 4 = 0.625. Clamp01 keeps the result within 0..1.
                return Mathf.Clamp01(totalProgress / activatedSubmissions);
            }
            return 0.0f;
        }
        else
        {
            foreach (WbSubMission subMission in subMissions)
            {
                // Without generation, every Active submission adds its partial progress, not only
                // the one at currentSubMissionIndex, and the divisor is the full list size.
                if (subMission.state == WbMissionState.Active)
                {
                    totalProgress += subMission.getSubMissionProgress();
                }
                else
                {
                    if (subMission.state == WbMissionState.Done ||
                        subMission.state == WbMissionState.Aborted)
                    {
                        totalProgress += 1.0f;
                    }
                }
            }

            if (subMissions.Count > 0)
            {
                return Mathf.Clamp01(totalProgress / subMissions.Count);
            }
            return 0.0f;
        }
    }

    //return progress of current submission
    public float getCurrentSubMissionProgress()
    {
        // Returns 0 before any submission has started.
        if (currentSubMissionIndex >= 0 && subMissions[currentSubMissionIndex] != null)
        {
            return subMissions[currentSubMissionIndex].getSubMissionProgress();
        }
        else
        {
            return 0.0f;
        }
    }

    public Dictionary<string, int> getRequiredCargoObjects(bool onlyActiveCargo = true)
    {
        Dictionary<string, int> requiredCargoObjects = new Dictionary<string, int>();
        // Reassigned for each condition. Pairs with a value of 0 or less are skipped, and equal
        // keys are summed. For example, ("brick", 3) and ("brick", 2) give a single entry "brick"
        // = 5.
        KeyValuePair<string, int> cargoPair = new KeyValuePair<string, int>();

        if (onlyActiveCargo)
        {
            // Active-only mode reads the current submission's activeConditions and returns an
            // empty dictionary before one has started.
            if (currentSubMissionIndex >= 0 && subMissions[currentSubMissionIndex] != null)
            {
                foreach (WbMissionCondition condition in subMissions[currentSubMissionIndex].activeConditions)
                {
                    cargoPair = condition.getRequiredCargoObjects();

                    if (cargoPair.Value > 0)
                    { 
                        if (requiredCargoObjects.ContainsKey(cargoPair.Key))
                        {
                            requiredCargoObjects[cargoPair.Key] += cargoPair.Value;
                        }
                        else
                        {
                            requiredCargoObjects.Add(cargoPair.Key, cargoPair.Value);
                        }
                    }
                }
            }

        }
        else if (IsGenerated)
        {
            // Generated missions sum allConditions over the activated submissions only; otherwise
            // every submission counts.
            foreach(int submissionIndex in activatedSubmissionIndices)
            {
                // Each activated index must be a valid position in subMissions, or the indexer
                // throws.
                if (subMissions[submissionIndex] != null)
                {
                    foreach (WbMissionCondition condition in subMissions[submissionIndex].allConditions)
                    {
                        cargoPair = condition.getRequiredCargoObjects();

                        if (cargoPair.Value > 0)
                        {
                            if (requiredCargoObjects.ContainsKey(cargoPair.Key))
                            {
                                requiredCargoObjects[cargoPair.Key] += cargoPair.Value;
                            }
                            else
                            {
                                requiredCargoObjects.Add(cargoPair.Key, cargoPair.Value);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            foreach(WbSubMission subMission in subMissions)
            {
                foreach (WbMissionCondition condition in subMission.allConditions)
                {
                    cargoPair = condition.getRequiredCargoObjects();

                    if (cargoPair.Value > 0)
                    {
                        if (requiredCargoObjects.ContainsKey(cargoPair.Key))
                        {
                            requiredCargoObjects[cargoPair.Key] += cargoPair.Value;
                        }
                        else
                        {
                            requiredCargoObjects.Add(cargoPair.Key, cargoPair.Value);
                        }
                    }
                }
            }
        }

        return requiredCargoObjects; 
    }

    /// <summary>
    /// Flattens the combined cargo lists of the current submission's active conditions; duplicates
    /// across conditions are kept, not merged.
    /// </summary>
    public List<WbCombinedCargoObject> getRequiredCombinedCargoObjects()
    {
        List<WbCombinedCargoObject> combinedCargoObjects = new List<WbCombinedCargoObject>();

        if (currentSubMissionIndex >= 0 && subMissions[currentSubMissionIndex] != null)
        {
            foreach (WbMissionCondition condition in subMissions[currentSubMissionIndex].activeConditions)
            {
                combinedCargoObjects.AddRange(condition.getRequiredCombinedCargoObjects());
            }
        }
        return combinedCargoObjects;
    }

    public Dictionary <WbMissionCondition, List<WbCombinedCargoObject>> getRequiredCombinedCargoObjectsPerCondition()
    {
        Dictionary<WbMissionCondition, List<WbCombinedCargoObject>> combinedCargoObjectsPerCondition = new Dictionary<WbMissionCondition, List<WbCombinedCargoObject>>();

        if (currentSubMissionIndex >= 0 && subMissions[currentSubMissionIndex] != null)
        {
            foreach (WbMissionCondition condition in subMissions[currentSubMissionIndex].activeConditions)
            {
                // Dictionary.Add throws on a duplicate key, so each condition may appear only once
                // in activeConditions.
                combinedCargoObjectsPerCondition.Add(condition, condition.getRequiredCombinedCargoObjects());
            }
        }
        return combinedCargoObjectsPerCondition;
    }
    public void addObjectConnection(string guid, GameObject gameObject)
    {
        // Only a new guid is recorded in debugAdded; reusing a guid replaces the mapped object
        // without recording it there.
        if (!objectConnections.ContainsKey(guid))
        {
            debugAdded.Add(gameObject);
            objectConnections.Add(guid, gameObject);
        }
        else
        {
            objectConnections[guid] = gameObject;
        }
    }

    public void removeObjectConnection(string guid, GameObject gameObject)
    {
        if (objectConnections.ContainsKey(guid))
        {
            // The entry is removed only when the caller passes the object currently mapped, so a
            // stale remove cannot drop a newer mapping.
            if (objectConnections[guid] == gameObject)
            {
                objectConnections.Remove(guid);
            }
            else
            {
                // If this happens some cargoobject with the given gameObject was already removed
                Debug.LogError("Mission Object Connection: GUID and GameObject are not correspondent. This could indicate a error in loading/restoring (cargo-)objects. This is a safety check and should be reported to Jordan 1!");
            }
        }
    }

    public GameObject getObjectConnection(string guid)
    {
        if (objectConnections.ContainsKey(guid))
        {
            // Unity's overloaded equality makes destroyed objects compare equal to null, so such
            // entries are removed here and the caller gets null.
            if (objectConnections[guid] == null)
            {
                objectConnections.Remove(guid);
                return null;
            }
            return objectConnections[guid];
        }

        return null;
    }

    /// <summary>
    /// cargo and bulk are accumulated by reference through each submission, so the caller decides
    /// their starting values.
    /// </summary>
    public int getOverallPrice(ref int cargo, ref int bulk, bool onlySelectedSubMissions = false)
    {
        int price = 0;

        // The filter applies only to generated missions. When onlySelectedSubMissions is false or
        // there are no activated indices, all submissions are summed.
        if (!onlySelectedSubMissions || !IsGenerated)
        {
            foreach (WbSubMission subMission in subMissions)
            {
                price += subMission.getOverallPrice(ref cargo, ref bulk);
            }
        }
        else
        {
            // foreach gives no position, so index is counted by hand and advanced on both paths to
            // stay in step with subMissions.
            int index = 0;
            foreach (WbSubMission subMission in subMissions)
            {
                if (!activatedSubmissionIndices.Contains(index))
                {
                    index++;
                    continue;
                }
                index++;

                price += subMission.getOverallPrice(ref cargo, ref bulk);
            }
        }
        return price;
    }

    /// <summary>
    /// Uses the same selection rule as getOverallPrice and sums getFinalProfit.
    /// </summary>
    public int getOverallProfit(bool onlySelectedSubMissions = false)
    {
        int profit = 0;

        if (!onlySelectedSubMissions || !IsGenerated)
        {
            foreach (WbSubMission subMission in subMissions)
            {
                profit += subMission.getFinalProfit();
            }
        }
        else
        {
            int index = 0;
            foreach (WbSubMission subMission in subMissions)
            {
                if (!activatedSubmissionIndices.Contains(index))
                {
                    index++;
                    continue;
                }
                index++;

                profit += subMission.getFinalProfit();
            }
        }
        return profit;
    }

    /// <summary>
    /// Uses the same selection rule and sums getFinalExperience.
    /// </summary>
    public int getOverallExperience(bool onlySelectedSubMissions = false)
    {
        int experience = 0;

        if (!onlySelectedSubMissions || !IsGenerated)
        {
            foreach (WbSubMission subMission in subMissions)
            {
                experience += subMission.getFinalExperience();
            }
        }
        else
        {
            int index = 0;
            foreach (WbSubMission subMission in subMissions)
            {
                if (!activatedSubmissionIndices.Contains(index))
                {
                    index++;
                    continue;
                }
                index++;

                experience += subMission.getFinalExperience();
            }
        }

        return experience;
    }
    
    public void updateMapLocationIndex(int newIndex)
    {
        
    }

    /// <summary>
    /// Only called on server restore.
    /// </summary>
    public override void onRestore()
    {
        isRestored = true;
        // These keys must match the ones written in onStore.
        state = getParameter<WbMissionState>("state");
        currentSubMissionIndex = getParameter<int>("currentSubMissionIndex");
        // Only a client restore of a finished mission unregisters the mission and its restorable
        // children; a server restore just loads the values.
        if (doClientRestore && state == WbMissionState.Done)
        {
            unregisterMission();
        }
    }

    /// <summary>
    /// Only called on client restore. Noting should be done, since client has already the complete mission information. Restoring is only done for: Check if mission is finished and then unregister mission.
    /// </summary>
    public void onClientRestore()
    {
        // The flag is set before onRestore so that its Done check can see it.
        doClientRestore = true;
        onRestore();
    }

    public override void onStore()
    {
        addParameter("state", state);
        addParameter("currentSubMissionIndex", currentSubMissionIndex);
    }

    // editor stuff --------------------------------
    public bool showLanguageInput()
    {
        return true;
    }

    public void addEmptyUnlockType()
    {
        // Adds an Undefined placeholder for the editor to fill in.
        unlocksBuildingTypes.Add(WbBuildingType.Undefined);
    }

    public void deleteUnlockType(int index)
    {
        // RemoveAt throws when index is out of range.
        unlocksBuildingTypes.RemoveAt(index);
    }

    public bool showPlayableOnce()
    {
        // Returning false hides the playable-once and load-pre-on-abort fields for Contract
        // missions in the mission editor.
        if (type == WbMissionType.Contract)
        {
            return false;
        }
        return true;
    }
}
