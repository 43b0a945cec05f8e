using System;
using System.Collections.Generic;
using UnityEngine;



public abstract class WbMissionCondition : WbRestorableObject, IEquatable<WbMissionCondition>
{
	[Description("Name to show in Mission Editor", "")]
	[MissionEditorFieldName("Name")]
	public string name = string.Empty;

	[Description("If the priority is set to important, the player must fulfill this condition. If it is set to non-important, the condition is optional.", "")]
	[MissionEditorFieldName("Priority")]
	public WbMissionConditionPriority priority;

	[Description("If the player can see this condition in the mission overview.", "missionOverview")]
	[MissionEditorFieldName("Show In Overview")]
	public WbMissionConditionShowInOverview showInMissionOverview;

	[MissionEditorFieldName("Show In Objective")]
	[Description("If the player can see this condition in the mission objective.", "missionObjective")]
	public WbMissionConditionShowInObjective showInMissionObjective;

	[NotSerializedInMission]
	[HideInMissionEditorInspector]
	public WbMission mission;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public WbSubMission subMission;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public WbMissionConditionState state;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	private float conditionProgress;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public List<WbMissionAction> actions = new List<WbMissionAction>();

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public List<WbMissionCondition> childConditions = new List<WbMissionCondition>();

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public string conditionId = string.Empty;

	[HideInMissionEditorInspector]
	public WbLocationName targetLocationName = WbLocationName.Mission;

	[HideInMissionEditorInspector]
	public WbLocationType targetLocationType = WbLocationType.Undefined;

	[HideInMissionEditorInspector]
	public Vector3 targetLocationPosition = Vector3.zero;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public bool resetOnRestore = false;

	protected bool doClientRestore = false;

	private float conditionStartTime;

	private float conditionPlayedTime;

	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	private List<WbCargoObject> connectedCargoObjects = new List<WbCargoObject>();

	[HideInMissionEditorInspector]
	public WbVehicleFunctionCategory requiredVehicleFunctionCategory = WbVehicleFunctionCategory.None;

	[HideInMissionEditorInspector]
	public WbVehicleFunctionSubCategory requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;

	[HideInMissionEditorInspector]
	public string requiredVehicle = string.Empty;

	[HideInMissionEditorInspector]
	public float workingHeight;

	[OnValueChangedCallback("adjustWorkingHeightChanged")]
	[MissionEditorFieldName("Adjust Working Height")]
	public WbMissionConditionWorkingHeight adjustWorkingHeight;

	[MissionEditorFieldName("Custom Working Height")]
	[ShowIfTrue("showCustomWorkingHeight")]
	public float customWorkingHeight;

	[UnityEngine.HideInInspector]
	[NotSerializedInMission]
	[HideInMissionEditorInspector]
	public bool isActiveInEditor = true;

	[HideInMissionEditorInspector]
	[UnityEngine.HideInInspector]
	[NotSerializedInMission]
	public bool isOpendInEditorInspector = false;

	[NonSerialized]
	[HideInMissionEditorInspector]
	[UnityEngine.HideInInspector]
	[NotSerializedInMission]
	public bool initInEditor = false;

	protected WbMissionCondition()
	{

	}

	public float GetConditionTime
	{
		get
		{
			return conditionPlayedTime;
		}
	}

	public float ConditionProgress
	{
		get
		{
			switch (state)
			{
				case WbMissionConditionState.Inactive:
					return 0.0f;
				case WbMissionConditionState.Active:
					return conditionProgress;
				case WbMissionConditionState.Triggerd:
					return 1.0f;
				case WbMissionConditionState.Done:
					return 1.0f;
				default:
					return 0.0f;
			}
		}
		set
		{
			conditionProgress = value;
		}
	}

	public virtual bool ShowInMissionOverviewOverride
	{
		get
		{
			return priority == WbMissionConditionPriority.Important;
		}
	}

	public bool ShowInMissionOverview
	{
		get
		{
			if (showInMissionOverview == WbMissionConditionShowInOverview.Auto)
				return ShowInMissionOverviewOverride;
			else if (showInMissionOverview == WbMissionConditionShowInOverview.Hide)
				return false;
			else
				return true;
		}
	}

	public virtual bool ShowInMissionObjectiveOverride
	{
		get
		{
			return priority == WbMissionConditionPriority.Important;
		}
	}

	public bool ShowInMissionObjective
	{
		get
		{
			if (showInMissionObjective == WbMissionConditionShowInObjective.Auto)
				return ShowInMissionObjectiveOverride;
			else if (showInMissionObjective == WbMissionConditionShowInObjective.Hide)
				return false;
			else
				return true;
		}
	}

	public float WorkingHeight
	{
		get
		{
			if (adjustWorkingHeight == WbMissionConditionWorkingHeight.Auto)
				return workingHeight;
			return customWorkingHeight;
		}
	}

	public static string getDataDescription(List<string> placeholders, string type)
	{
		Type conditionType = Type.GetType(type);
		if (conditionType != null)
		{
			System.Reflection.MethodInfo getDataDescription = conditionType.GetMethod("getDataDescription", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			if (getDataDescription != null)
			{
				return (string) getDataDescription.Invoke(null, new object[] { placeholders });
			}
		}
		return string.Empty;
	}


	public void OnDestroy()
	{
		unregisterObject();
	}

	public void startCondition(bool remote = false, int triggeredId = 0)
	{
		state = WbMissionConditionState.Active;
		conditionStartTime = Time.time;
		subMission.activeConditions.AddIfNotContained(this);
		if (ShowInMissionObjective)
			subMission.visibleConditionsActive.AddIfNotContained(this);

		if (remote)
			remoteInitCondition();
		else
			initCondition();
	}

	public void updateCondition()
	{
		if (state == WbMissionConditionState.Active)
		{
			conditionPlayedTime = Time.time - conditionStartTime;
			if (checkCondition())
			{
				leaveActive(WbMissionOperation.Finish);
				state = WbMissionConditionState.Triggerd;
				foreach (WbMissionAction action in actions)
					action.startAction();
				foreach (WbMissionCondition condition in childConditions)
					condition.startCondition();
			}
		}
		if (state == WbMissionConditionState.Triggerd)
			updateActionsAndConditions();
	}

	void updateActionsAndConditions()
	{
		bool done = true;
		foreach (WbMissionAction action in actions)
		{
			action.updateAction();
			done &= action.state == WbMissionActionState.Ended;
		}
		foreach (WbMissionCondition condition in childConditions)
		{
			condition.updateCondition();
			done &= condition.state == WbMissionConditionState.Done;
		}
		if (done)
			state = WbMissionConditionState.Done;
	}

	void leaveActive(WbMissionOperation operation)
	{
		if (state == WbMissionConditionState.Active)
		{
			subMission.activeConditions.Remove(this);
			subMission.visibleConditionsActive.Remove(this);
			endCondition(operation);
		}
	}

	public void disableCondition(WbMissionOperation operation = WbMissionOperation.Abort)
	{
		if (state == WbMissionConditionState.Done)
			return;
		leaveActive(operation);
		foreach (WbMissionAction action in actions)
		{
			if (action.state != WbMissionActionState.Ended)
				action.endAction(operation);
			action.state = WbMissionActionState.Ended;
		}
		foreach (WbMissionCondition condition in childConditions)
			condition.disableCondition(operation);
		state = WbMissionConditionState.Done;
	}

	public void endSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
	{
		leaveActive(operation);
		foreach (WbMissionAction action in actions)
		{
			if (action.state != WbMissionActionState.Ended)
				action.endAction(operation);
			action.onEndSubMission(operation);
		}
		foreach (WbMissionCondition condition in childConditions)
			condition.endSubMission(operation);
		onEndSubMission(operation);
	}

	public void endMission(WbMissionOperation operation)
	{
		foreach (WbMissionAction action in actions)
			action.endMission();
		foreach (WbMissionCondition condition in childConditions)
			condition.endMission(operation);
		onEndMission(operation);
	}

	public void addConnectedCargoObject(WbCargoObject cObj, bool overrideConnectedCondition = false)
	{
		connectedCargoObjects.AddIfNotContained(cObj);
	}

	public void removeConnectedCargoObject(WbCargoObject cObj)
	{
		connectedCargoObjects.Remove(cObj);
	}

	public void clearConnectedCargoObjects()
	{
		connectedCargoObjects.Clear();
	}

	public void destroyConnectedCargoObjects()
	{
		foreach (WbCargoObject cObj in connectedCargoObjects)
			Destroy(cObj.gameObject);
		connectedCargoObjects.Clear();
	}

	public virtual bool checkCondition()
	{
		return true;
	}

	public virtual void initCondition()
	{
	}

	public virtual void endCondition(WbMissionOperation operation)
	{
	}

	public virtual void onEndSubMission(WbMissionOperation operation)
	{
	}

	public virtual void onEndMission(WbMissionOperation operation)
	{
	}

	public virtual void remoteInitCondition()
	{

	}

	public virtual void remoteEndCondition(WbMissionOperation operation)
	{

	}

	public virtual void remoteOnEndSubMission(WbMissionOperation operation)
	{

	}

	public virtual void remoteOnEndMission(WbMissionOperation operation)
	{

	}

	/// <summary>
	/// The locations a trigger condition listens to: a new custom location for custom areas, else the registered locations of that name (or of that type if the name is undefined)
	/// </summary>
	protected List<WbLocation> getTriggerLocations(WbLocationName locationName, WbLocationType locationType, Vector3 position, Vector3 rotation, Vector3 scale)
	{
		if (locationName == WbLocationName.Custom || locationType == WbLocationType.Custom)
			return new List<WbLocation> { WbLocationManager.createCustomLocation(restorableObjectId, transform.TransformPoint(position), rotation, scale) };
		return new List<WbLocation>(WbLocationManager.locations.Values).FindAll(l => l.locationName == locationName || (locationName == WbLocationName.Undefined && l.locationType == locationType));
	}

	/// <summary>
	/// A digging terrain of the condition's own: the prefab at the resources path, set up under the condition at the local pose; null without the prefab
	/// </summary>
	protected WbEarthLogicParent loadAlternativeEarthLogicParent(string path, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
			return null;
		GameObject clone = (GameObject)Instantiate(prefab, transform.transform.TransformPoint(position), rotation.getLocalRotation(transform.rotation));
		clone.transform.parent = transform;
		clone.transform.localPosition = position;
		clone.transform.localRotation = rotation;

		WbEarthLogicParent earthLogicParent = clone.GetComponent<WbEarthLogicParent>();
		earthLogicParent.restorableObjectId = restorableObjectId + "_altDigging";
		earthLogicParent.StartSetup(null, true);
		return earthLogicParent;
	}

	public virtual List<WbCombinedCargoObject> getRequiredCombinedCargoObjects()
	{
		return new List<WbCombinedCargoObject>();
	}

	public virtual KeyValuePair<string, int> getRequiredCargoObjects()
	{
		return new KeyValuePair<string, int>("nothing", -1);
	}

	public virtual string getDescription()
	{
		return string.Empty;
	}
	public void getRequiredFunction()
	{
		WbVehicleFunction func = new WbVehicleFunction(requiredVehicleFunctionCategory, requiredVehicleFunctionSubCategory, workingHeight, WbDLCContent.None);
	}

	public virtual string getConditionSpriteName()
	{
		return string.Empty;
	}

	public override void onRestore()
	{
		state = getParameter<WbMissionConditionState>("state");
		conditionPlayedTime = getParameter<float>("conditionPlayedTime");
		conditionStartTime = Time.time - conditionPlayedTime;
		if (state == WbMissionConditionState.Active)
			subMission.activeConditions.AddIfNotContained(this);
	}

	public void onClientRestore()
	{
		doClientRestore = true;
		onRestore();
	}

	public override void onStore()
	{
		addParameter("state", state);
		addParameter("conditionPlayedTime", conditionPlayedTime);
	}

	public void onCargoManagerInit(WbEventParameter p)
	{

	}


	#region IEquatable
	public bool Equals(WbMissionCondition other)
	{
		if (other == null)
			return false;

		if (this == other)
			return true;
		return false;
	}

	#endregion
#if WB_MISSION_EDITOR
	public virtual void setNavigationTarget()
	{
	}

	public virtual void initOnEditorMissionCreate()
	{
	}

	public virtual void initOnEditorAddCondition()
	{
	}

	public virtual void onEditorUpdate()
	{
	}

	public virtual void initOnEditor()
	{
	}

	public virtual void updateRequiredVehicleFuntions()
	{
	}

	public void onSetActive(bool enabled)
	{
		isActiveInEditor = enabled;
		onActivate(enabled);
		foreach (var a in actions)
		{
			a.onSetActive(enabled);
		}
		foreach (var c in childConditions)
		{
			c.onSetActive(enabled);
		}
	}

	public virtual void onActivate(bool enabled)
	{
	}

	public virtual void onEditorSave()
	{

	}

	public bool showCustomWorkingHeight()
	{
		return adjustWorkingHeight == WbMissionConditionWorkingHeight.Custom;
	}

	public void adjustWorkingHeightChanged(object value)
	{
		if ((int)value == (int)WbMissionConditionWorkingHeight.Custom)
			customWorkingHeight = workingHeight;
	}

	public virtual int getPriceSum(ref int cargo, ref int bulk)
	{
		int sum = 0;
		foreach (var child in childConditions)
		{
			sum += child.getPriceSum(ref cargo, ref bulk);
		}
		return sum;
	}
#endif
}
