using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using ProtoBuf;

/*
 Represents a SubMission which can be assigned via the worker by normal players.
 The SubMission is PreFab that is used from WbWorkerInterface while playing
 Holds information about the player abilities to deal with the SubMission
 Holds Conditions for the SubMission
 Holds Actions for the SubMission
 */

public class WbSubMission : WbRestorableObject, System.IEquatable<WbSubMission> {
	[HideInMissionEditorInspector]
	[NotSerializedInMission] public WbMission mission;

	[NotSerializedInMission] [HideInMissionEditorInspector]
	public WbSubMissionData subMissionData;     //Database to store SubMission Data
	[MissionEditorFieldName("Difficulty")]
	public int difficulty = 0;
	[HideInMissionEditorInspector]
	public string submissionId;
    

    //SubMission Parameter
    [SubmissionParameter] [LanguageID] [Description("Headline of Submission", "")] [ShowSpecialIfTrue("showLanguageId")] [MissionEditorFieldName("Headline")]
    public string headline = string.Empty;

    [Description("Name of Submission (For clarity in Mission Editor)", "")]
    [MissionEditorFieldName("Name")]
    public string name = string.Empty;

    //Values
    [OnValueChangedCallback("onProfitChanged")]
    [MissionEditorFieldName("Profit")]
    public int profit = 20000;                      //How much money for the submission	
	[NotSerializedInMission] [MissionEditorFieldName("Experience Behaviour")] [OnValueChangedCallback("setCustomExperience")]
    public WbSubMissionSetExperience setExperience = WbSubMissionSetExperience.Custom;//Toggle to track to automatically set the experience based on the profit
	[ShowIfTrue("showExperience")] [MissionEditorFieldName("Custom Experience")]
    public int experience = 20000;                  //How much experience does the player get, for the worker its not used (hold worker earning)

	private float subMissionProgress = 0.0f;		//Calculated progress bar
	private float subMissionStartTime = 0.0f;		//Time when the SubMission got enabled
	private float subMissionPlayedTime = 0.0f;		//Time played in the SubMission
	private bool doClientRestore = false;			//Toggle to control Client specific restore
    [HideInMissionEditorInspector] [NotSerializedInMission] 
	public bool doneByWorker = false;				//toggle indicating if the submission was done by the worker

    //Requirements
    /*This specific submission requires at least one of the functions (and one of the function sub categories) 
    before this submission can be assigned */
    [HideInMissionEditorInspector] 
    public List<WbVehicleFunctionCategory> requiredFunctionCategory = new List<WbVehicleFunctionCategory>();
	[HideInMissionEditorInspector] 
    public List<WbVehicleFunctionSubCategory> requiredFunctionSubCategory = new List<WbVehicleFunctionSubCategory>();
	[HideInMissionEditorInspector] 
    public List<float> requiredWorkingHeights = new List<float>();                  //Indicates the working height the vehicle must reach to be able to do the submission
    [HideInMissionEditorInspector] 
    public WbMissionState state = WbMissionState.Inactive;                          //State of the submission
    /// <summary>
    /// conditions is what start, update, notify and price walk. allConditions also holds child
    /// conditions and is what restart resets and the overview and visible-condition checks read.
    /// </summary>
    [HideInMissionEditorInspector] 
    public List<WbMissionCondition> conditions = new List<WbMissionCondition>();    //All Condition in the SubMissions
    [HideInMissionEditorInspector] 
    public List<WbMissionCondition> activeConditions = new List<WbMissionCondition>(); //Conditions that are currently active
    [HideInMissionEditorInspector] 
    public List<WbMissionCondition> visibleConditionsActive = new List<WbMissionCondition>(); //All visible conditions that are currently active
    [HideInMissionEditorInspector] 
    public List<WbMissionCondition> visibleConditionsAll = new List<WbMissionCondition>();    //All visible conditions
    [HideInMissionEditorInspector] 
    public List<WbMissionCondition> allConditions = new List<WbMissionCondition>();   //All conditions (including childs)

    //Workerjob
    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    [HideInInspector]
    public string diggingState = string.Empty;
    [UnityEngine.HideInInspector] [HideInMissionEditorInspector]
    public float profitToExperience = 0.04f;  //Rate for calculating the experience for this submission
    [HideInMissionEditorInspector] [NotSerializedInMission]
    public int workerIndex = -1;           //Holds the SubMission subMissionData for the client sided worker
    [NotSerializedInMission] [HideInMissionEditorInspector]
    public int remainigWorkerSeconds = -1;   //Time to end of the SubMission
    /// <summary>
    /// Integer division truncates before rounding, so RoundToInt only ever sees whole numbers:
    /// profit 20000 gives 200, 20099 also gives 200, and 99 gives 0.
    /// </summary>
    public int NeededWorkerTime
    {
        get
        {
            return Mathf.RoundToInt(profit / 100);
        }
    }

    #region initialize / destroy
    /// <summary>
    /// called when object is destroyed -> unregister object
    /// </summary>
    public void OnDestroy()
    {
        this.unregisterObject();
    }
    #endregion

    public float SubMissionPlayedTime { get { return this.subMissionPlayedTime; } }

    #region basicfunctions
    public void startSubMission()
    {

        // The initial digging state is read only while none is stored, so a restart keeps the
        // earlier one. If the site's earth logic is not initialized yet, the read is queued on its
        // initialized callbacks instead of running now.
        if (diggingState.Length == 0)
        {

            if (mission.connectedSite != null && mission.connectedSite.earthLogicParent != null)
            {
                if (mission.connectedSite.earthLogicParent.isInitialized)
                {
                    getInitialDiggingState();
                }
                else
                {
                    mission.connectedSite.earthLogicParent.initializedCallbacks.Add(getInitialDiggingState);
                }
            }

        }

        if (mission.earthLogicParent != null)
        {
            // Lets the mission's earth logic update again once a submission is active.
            mission.earthLogicParent.waitWithUpdate = false;
        }

        this.state = WbMissionState.Active;
        // Played time is always measured from this value, so a restart starts the clock again from
        // zero.
        this.subMissionStartTime = Time.time;

        foreach (WbMissionCondition condition in this.conditions)
        {
            condition.startCondition(false, 0);
        }
    }

    public void updateSubMission()
    {
        if (state != WbMissionState.Active)
            return;
        subMissionPlayedTime = Time.time - subMissionStartTime;
        // Starts true, so a submission with no conditions finishes on its first update. Every
        // condition is still updated after an unfinished one has been found.
        bool done = true;
        foreach (WbMissionCondition condition in conditions)
        {
            condition.updateCondition();
            // NotImportant conditions never block completion, whatever their state.
            done &= condition.state == WbMissionConditionState.Done || condition.priority == WbMissionConditionPriority.NotImportant;
        }
        if (done)
            finishSubMission(WbMissionOperation.Finish);
    }

    public void notifyConditions(WbMissionOperation operation)
    {
        foreach (WbMissionCondition condition in this.conditions)
        {
            condition.endSubMission(operation);
        }
    }

    public void restartSubMission()
    {
        // Conditions are told about the restart before their states are wiped, so they still see
        // their old state. Child conditions are reset through allConditions, and every action goes
        // back to Wait.
        notifyConditions(WbMissionOperation.Restart);
        activeConditions.Clear();
        visibleConditionsActive.Clear();
        foreach (WbMissionCondition condition in allConditions)
        {
            condition.state = WbMissionConditionState.Inactive;
            foreach (WbMissionAction action in condition.actions)
                action.state = WbMissionActionState.Wait;
        }
        startSubMission();
    }

    /// <summary>
    /// Records the final played time and sets Aborted or Done before the mission moves on, so the
    /// state is final when startNextSubmission runs. Any operation other than Abort counts as Done.
    /// </summary>
    public void finishSubMission(WbMissionOperation operation)
    {
        notifyConditions(operation);
        subMissionPlayedTime = Time.time - subMissionStartTime;
        state = operation == WbMissionOperation.Abort ? WbMissionState.Aborted : WbMissionState.Done;
        mission.startNextSubmission();
    }

    /// <summary>
    /// Old separately loaded objects are destroyed first; only then is the combined stage loaded
    /// and parented under this submission.
    /// </summary>
    public void LoadCombinedMesh()
    {
        // Delete all Objects that are marked as Delete after submission
        List<String> deletedObjectIds = new List<String>();
        // Delete actions are gathered from the whole mission, inactive children included, while
        // load actions and concrete conditions below come only from this submission's active
        // children.
        WbActionDeleteObject[] deleteActions = mission.GetComponentsInChildren<WbActionDeleteObject>(true);
        foreach (WbActionDeleteObject action in deleteActions)
        {
            deletedObjectIds.AddRange(action.uIDs);
        }

        // Load all found LoadAction in the Submission
        WbActionLoadObject[] loadActions = GetComponentsInChildren<WbActionLoadObject>();
        WbConditionConcrete[] concreteConditions = GetComponentsInChildren<WbConditionConcrete>();



        foreach (WbActionLoadObject loadAcion in loadActions)
        {
            // Only static load actions whose objects outlive the submission are cleared here.
            if (!loadAcion.isStatic || loadAcion.deleteAfterSubmission)
                continue;

            //Ignore already Loaded Prefabs
            for (int i = 0; i < loadAcion.loadedObjects.Count; i++)
            {
                // An object whose uID a delete action names is left in place. uIDs is read by the
                // loadedObjects index, so it must hold at least as many entries.
                if (deletedObjectIds.Contains(loadAcion.uIDs[i]))
                {
                    continue;
                }

                DestroyImmediate(loadAcion.loadedObjects[i]);
            }
        }

        foreach (WbConditionConcrete concreteCondition in concreteConditions)
        {
            foreach (GameObject go in concreteCondition.loadedObjects)
            {
                DestroyImmediate(go);
            }
        }

        // Load the combined island
        GameObject combinedObj = mission.missionData.loadSubmissionStage(this);
        combinedObj.transform.parent = transform;
        combinedObj.transform.ResetLocal();
    }

    private void getInitialDiggingState()
    {
    }

    public IEnumerator setDiggingState()
    {
        yield return null;
    }

    public void endMission(WbMissionOperation operation)
    {
       foreach(WbMissionCondition condition in this.conditions){
            condition.endMission(operation);
       }
    }

    public WbMissionCondition getConditionById(string conditionId)
    {
        return searchCondition(this.conditions, conditionId);
    }
    
    /// <summary>
    /// Depth first: each condition is checked before its children, and the first match in list
    /// order wins. Returns null when nothing matches, an empty list included.
    /// </summary>
    public WbMissionCondition searchCondition(List<WbMissionCondition> conditions, string conditionId)
    {
        //Search the same condition (if existing) and add additional actions accordingly
        foreach (WbMissionCondition mc in conditions)
        {
            if (mc.conditionId.Equals(conditionId))
            {
                return mc;
            }
            else
            {
                if (mc.childConditions.Count > 0)
                {
                    WbMissionCondition c = searchCondition(mc.childConditions, conditionId);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
        }
        return null;
    }

    public WbMissionAction getActionById(string actionId)
    {
        return searchActionInConditions(this.conditions, actionId);
    }
    /// <summary>
    /// A condition's own actions are searched before its child conditions, so a match higher in the
    /// tree wins.
    /// </summary>
    public WbMissionAction searchActionInConditions(List<WbMissionCondition> conditions, string actionId)
    {
        //Search the same action (if existing) and add additional actions accordingly
        foreach (WbMissionCondition condition in conditions)
        {
            WbMissionAction action = searchAction(condition.actions, actionId);
            if (action != null)
            {
                return action;
            }
            else
            {
                if (condition.childConditions.Count > 0)
                {
                    action = searchActionInConditions(condition.childConditions, actionId);
                    if (action != null)
                    {
                        return action;
                    }
                }
            }

        }
        return null;
    }

    public WbMissionAction searchAction(List<WbMissionAction> actions, string actionId)
    {
        //Search the same action (if existing) and add additional actions accordingly
        foreach (WbMissionAction action in actions)
        {
            if (action.actionId.Equals(actionId))
            {
                return action;
            }
        }
        return null;
    }

    public float getSubMissionProgress()
    {
        updateSubMissionProgress();
        return this.subMissionProgress;
    }

    /// <summary>
    /// Progress is the plain mean of ConditionProgress over visible important conditions shown in
    /// the objective. Values 1.0 and 0.5 give 0.75; with no such condition it stays 0.
    /// </summary>
    public void updateSubMissionProgress()
    {
        this.subMissionProgress = 0.0f;
        int importantConditions = 0;
        //only visible conditions are taken into account for mission progress
        foreach (WbMissionCondition condition in visibleConditionsAll)
        {
            //only important (priority == 0) conditions are taken into account for mission progress
            if (condition.priority == WbMissionConditionPriority.Important && condition.ShowInMissionObjective)
            {
                importantConditions++;
                this.subMissionProgress += condition.ConditionProgress;
            }
        }

        if (importantConditions > 0)
        {
            this.subMissionProgress = this.subMissionProgress / importantConditions;
        }
    }

    public bool showInMissionOverview()
    {
        foreach (WbMissionCondition condition in allConditions)
        {
            if (condition.ShowInMissionOverview)
            {
                return true;
            }

        }
        return false;
    }
    
    /// <summary>
    /// Walks allConditions, children included. The list is never cleared here, so conditions
    /// gathered earlier stay in it.
    /// </summary>
    public void gatherVisibleConditions()
    {
        //gets first layer conditions that are visible
        foreach (WbMissionCondition condition in allConditions)
        {
            if (condition.ShowInMissionObjective)
            {
                visibleConditionsAll.AddIfNotContained(condition);
            }
        }
    }

    #endregion

    #region workeronly

    /// <summary>
    /// Nothing is paid for aborted, inactive or unchosen submissions. Worker jobs pay profit minus
    /// the condition price sum, which can drop below zero; player jobs pay the full profit.
    /// </summary>
    public int getFinalProfit()
    {
        if (state == WbMissionState.Aborted || state == WbMissionState.Inactive || state == WbMissionState.NotChoosen)
        {
            return 0;
        }

        if (doneByWorker)
        {
            return getActualProfit();
        }
        else
        {
            return profit;
        }
    }

    /// <summary>
    /// Experience goes only to the player; worker jobs and unpaid states yield 0.
    /// </summary>
    public int getFinalExperience()
    {
        if (doneByWorker || state == WbMissionState.Aborted || state == WbMissionState.Inactive || state == WbMissionState.NotChoosen)
        {
            return 0;
        }
        else
        {
            return experience;
        }
    }

    /// <summary>
    /// Calculates the price per ton of soil which is moved in the Conditions
    /// </summary>
    /// <returns>The summed price of all conditions</returns>
    public int getOverallPrice(ref int cargo,ref int bulk)
    {
        // cargo and bulk are accumulated across all conditions through ref, so callers start them
        // at 0.
        int finalPrice = 0;

		foreach (WbMissionCondition condition in conditions)
		{
            finalPrice+= condition.getPriceSum(ref cargo, ref bulk);
		}

        return finalPrice;
    }

    public int getActualProfit()
    {
        int cargo = 0;
        int bulk = 0;
        int penalty = getOverallPrice(ref cargo,ref bulk);

        // Example: profit 20000 with a price sum of 3000 gives 17000.
        return (this.profit - penalty);
    }

    #endregion

    #region restorable
    /// <summary>
    /// The start time is rebuilt from the saved played time so the clock carries on: 30 s played,
    /// restored at Time.time 100, gives a start of 70. Missing keys fall back to default values.
    /// </summary>
    public override void onRestore()
    {
        state = getParameter<WbMissionState>("state");
        subMissionPlayedTime = getParameter<float>("subMissionPlayedTime");
        subMissionStartTime = Time.time - subMissionPlayedTime;
        doneByWorker = getParameter<bool>("doneByWorker");
    }

    public void onClientRestore()
    {
        doClientRestore = true;
        this.onRestore();
    }

    /// <summary>
    /// Keys must match those read in onRestore.
    /// </summary>
    public override void onStore()
    {
        addParameter("state", state);
        addParameter("subMissionPlayedTime", subMissionPlayedTime);
        addParameter("doneByWorker", doneByWorker);
    } 
    #endregion
    #region IEquatable implementation

    /// <summary>
    /// Equality is by reference only. Unity's == treats a destroyed object as null, so a destroyed
    /// submission never compares equal.
    /// </summary>
    public bool Equals(WbSubMission other)
    {
        //Check whether the compared object is null.
        if (other == null) return false;

        //Check whether the compared object references the same data.
        if (this == other) return true;
        return false;
    }


    #endregion

    public void onSetActive(bool enabled)
    {
        foreach (WbMissionCondition condition in conditions)
        {
            condition.onSetActive(enabled);
        }
    }

    //--------------------------------------EditorFields show/hide ------------------------------------
    public bool showExperience() {
        // Looked up by name from ShowIfTrue, so renaming it breaks the editor link; the same holds
        // for showLanguageId and both value callbacks below.
        if(this.setExperience == WbSubMissionSetExperience.Custom) {
            return true;
        }
        return false;
    }

    public bool showLanguageId() {
        return true;    
    }

    //--------------------------------------EditorFields-------------------------------
    public void setCustomExperience(object value) {
        // value is the boxed new enum value. Auto derives experience from actual profit: 20000
        // profit, a price sum of 0 and rate 0.04 give 800.
        if((int)value == (int)WbSubMissionSetExperience.Auto) {
            this.experience = Mathf.RoundToInt(getActualProfit()* profitToExperience);
        }
        else if ((int)value == (int)WbSubMissionSetExperience.Auto) {
            this.experience = Mathf.RoundToInt(getActualProfit() * profitToExperience);
        }
    }

    /// <summary>
    /// Uses the new profit passed in rather than the field, so the result matches the edited value.
    /// Example: 25000 minus a price sum of 5000 at 0.04 gives 800.
    /// </summary>
    public void onProfitChanged(object value) {
        if(this.setExperience == WbSubMissionSetExperience.Auto) {
            int cargo = 0;
            int bulk = 0;
            this.experience = Mathf.RoundToInt((((int)value) - this.getOverallPrice(ref cargo,ref bulk))*this.profitToExperience);
        }
    }
}
