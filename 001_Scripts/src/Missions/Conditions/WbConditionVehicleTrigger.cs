using UnityEngine;
using System.Collections.Generic;

[Description("Player has to drive to location / point of interest with defined vehicle.", "")]
[MissionEditorSceneGUI("OnSceneGUI")]
public class WbConditionVehicleTrigger : WbMissionCondition
{
  [ConditionDescriptionPlaceHolder((byte) 3)]
  [Description("Decides if the condition checks for any vehicle with a specific function or a specific vehicle defined by the ID.\n\nNote: You should almost always check for VehicleFunction, since you can't guarantee that players own a specific vehicle!", "")]
  public WbConditionVehicleTrigger.WbVehicleCheckType checkType;
  [Description("Location to drive to.\nChoose 'Mission' to use construction site of this mission as target.", "")]
  [ConditionDescriptionPlaceHolder((byte) 1)]
  public WbLocationName locationName = WbLocationName.Undefined;
  [ConditionDescriptionPlaceHolder((byte) 2)]
  public WbLocationType locationType = WbLocationType.Undefined;
  [MissionEditorFieldName("Trigger Direction")]
  [ConditionDescriptionPlaceHolder((byte) 0)]
  public WbTriggerDirection triggerDirection;
  [ConditionDescriptionPlaceHolder((byte) 5)]
  [ShowIfTrue("checkVehicleFunction")]
  public WbVehicleFunctionCategory vehicleFunctionCategory;
  [ConditionDescriptionPlaceHolder((byte) 6)]
  [ShowIfTrue("checkVehicleFunction")]
  public WbVehicleFunctionSubCategory vehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
  [ShowIfTrue("checkVehicleId")]
  [ConditionDescriptionPlaceHolder((byte) 4)]
  public string vehicleId = string.Empty;
  [ShowIfTrue("checkCustom")]
  public Vector3 customPosition = Vector3.zero;
  [ShowIfTrue("checkCustom")]
  public Vector3 customRotation = Vector3.zero;
  [ShowIfTrue("checkCustom")]
  public Vector3 customScale = Vector3.one;
  private WbLocation customLocation;
  private bool vehicleEnter;
  [ShowIfTrue("checkCustom")]
  [InspectorButton(typeof (bool), "Update Values from Box Collider")]
  [Description("Update Values above with values from Box Collider", "")]
  public bool getValuesFromBoxCollider;
  [ShowIfTrue("checkCustom")]
  [InspectorButton(typeof (bool), "Set Values to Box Collider")]
  [Description("Set Values above to Box Collider for changing it there", "")]
  public bool setValuesToBoxCollider;
  private BoxCollider editorBoxCollier;
  private bool boxColliderCreated;
  private List<WbLocationEventVehicle> locationEvents = new List<WbLocationEventVehicle>();

  public override void initCondition()
  {
    foreach (WbLocation location in this.getTriggerLocations(this.locationName, this.locationType, this.customPosition, this.customRotation, this.customScale))
    {
      if (location.locationName == WbLocationName.Custom)
        this.customLocation = location;
      string eventId = this.restorableObjectId + "_" + location.locationName;
      this.locationEvents.Add(this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId ? new WbLocationEventVehicle(eventId, this.vehicleId, this.onVehicleEnter, this.onVehicleExit, location) : new WbLocationEventVehicle(eventId, this.vehicleFunctionCategory, this.vehicleFunctionSubCategory, this.onVehicleEnter, this.onVehicleExit, location));
    }
  }

  public override bool checkCondition()
  {
    return this.vehicleEnter;
  }

  public override void endCondition(WbMissionOperation operation)
  {
    foreach (WbLocationEventVehicle locationEvent in this.locationEvents)
      locationEvent.unregisterEvent();
    this.locationEvents.Clear();
    if ((Object) this.customLocation != (Object) null)
    {
      WbLocationManager.removeCustomLocation(this.customLocation.LocationId);
      this.customLocation = (WbLocation) null;
    }
  }

  public override void onEndSubMission(WbMissionOperation operation)
  {
    this.vehicleEnter = false;
  }

  public override void setNavigationTarget()
  {
    this.targetLocationName = this.locationName;
    this.targetLocationType = this.locationType;
    this.targetLocationPosition = this.customPosition;
    base.setNavigationTarget();
  }

  public override string getDescription()
  {
    bool flag = true;
    if (this.triggerDirection == WbTriggerDirection.OnExit)
      flag = false;
    string locationDescription = !flag ? WbLocationManager.getFromLocationDescription(this.locationName, this.locationType) : WbLocationManager.getToLocationDescription(this.locationName, this.locationType);
    string text = WbTextManager.getText("vehicleTriggerDescription", false);
    string str;
    if (this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId)
    {
      str = WbTextManager.getText(this.vehicleId, false);
    }
    else
    {
      if (this.vehicleFunctionCategory == WbVehicleFunctionCategory.None)
        return string.Format(text, (object) locationDescription, (object) string.Empty);
      str = WbVehicleFunction.getVehicleFunctionDescription(this.vehicleFunctionCategory, this.vehicleFunctionSubCategory);
    }
    return string.Format(text, (object) str, (object) locationDescription);
  }

  public static string getDataDescription(List<string> placeholder)
  {
    WbTriggerDirection triggerDirection = (WbTriggerDirection) (int) WbUtility.getValue(placeholder[0], typeof (WbTriggerDirection));
    bool flag = true;
    if (triggerDirection == WbTriggerDirection.OnExit)
      flag = false;
    WbLocationName locationName = (WbLocationName) (int) WbUtility.getValue(placeholder[1], typeof (WbLocationName));
    WbLocationType locationType = (WbLocationType) (int) WbUtility.getValue(placeholder[2], typeof (WbLocationType));
    string locationDescription = !flag ? WbLocationManager.getFromLocationDescription(locationName, locationType) : WbLocationManager.getToLocationDescription(locationName, locationType);
    string text = WbTextManager.getText("vehicleTriggerDescription", false);
    string str;
    WbConditionVehicleTrigger.WbVehicleCheckType wbVehicleCheckType = (WbConditionVehicleTrigger.WbVehicleCheckType) (int) WbUtility.getValue(placeholder[3], typeof (WbConditionVehicleTrigger.WbVehicleCheckType));
    if (wbVehicleCheckType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId)
    {
      str = WbTextManager.getText(placeholder[4], false);
    }
    else
    {
      WbVehicleFunctionCategory category = (WbVehicleFunctionCategory) (int) WbUtility.getValue(placeholder[5], typeof (WbVehicleFunctionCategory));
      WbVehicleFunctionSubCategory subCategory = (WbVehicleFunctionSubCategory) (int) WbUtility.getValue(placeholder[6], typeof (WbVehicleFunctionSubCategory));
      if (category == WbVehicleFunctionCategory.None)
        return string.Format(text, (object) locationDescription, (object) string.Empty);
      str = WbVehicleFunction.getVehicleFunctionDescription(category, subCategory);
    }
    return string.Format(text, (object) str, (object) locationDescription);
  }

  public void onVehicleEnter(WbEventParameter para)
  {
    this.vehicleEnter = this.triggerDirection == WbTriggerDirection.OnEnter;
    if (this.state != WbMissionConditionState.Active)
      return;
    this.ConditionProgress = this.vehicleEnter ? 1f : 0.0f;
  }

  public void onVehicleExit(WbEventParameter para)
  {
    this.vehicleEnter = this.triggerDirection == WbTriggerDirection.OnExit;
    if (this.state != WbMissionConditionState.Active)
      return;
    this.ConditionProgress = this.vehicleEnter ? 1f : 0.0f;
  }

  public override void onRestore()
  {
    base.onRestore();
    if (this.state != WbMissionConditionState.Active)
      return;
    this.initCondition();
  }

  public bool checkVehicleId()
  {
    return this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId;
  }

  public bool checkVehicleFunction()
  {
    return this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleFunction;
  }

  public bool checkCustom()
  {
    if (this.locationName != WbLocationName.Custom)
      return this.locationType == WbLocationType.Custom;
    return true;
  }

  public override void updateRequiredVehicleFuntions()
  {
    if (this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleFunction)
    {
      this.requiredVehicleFunctionCategory = this.vehicleFunctionCategory;
      this.requiredVehicleFunctionSubCategory = this.vehicleFunctionSubCategory;
    }
    else
    {
      this.requiredVehicle = this.vehicleId;
      this.requiredVehicleFunctionCategory = WbVehicleFunctionCategory.None;
      this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
    }
  }

  public override void onEditorSave()
  {
    this.updateRequiredVehicleFuntions();
  }

  public override void onEditorUpdate()
  {
    if (!this.isOpendInEditorInspector)
    {
      if ((Object) this.editorBoxCollier != (Object) null)
        Object.DestroyImmediate((Object) this.editorBoxCollier.gameObject);
      this.boxColliderCreated = false;
    }
    else
    {
      if (this.getValuesFromBoxCollider)
      {
        if ((Object) this.editorBoxCollier != (Object) null)
        {
          this.customScale = this.editorBoxCollier.size;
          this.customPosition = this.editorBoxCollier.transform.localPosition;
          this.customRotation = this.editorBoxCollier.transform.localRotation.eulerAngles;
        }
        this.getValuesFromBoxCollider = false;
      }
      if (!this.setValuesToBoxCollider)
        return;
      if ((Object) this.editorBoxCollier != (Object) null)
      {
        this.editorBoxCollier.center = this.customPosition;
        this.editorBoxCollier.size = this.customScale;
        this.editorBoxCollier.transform.localPosition = this.customPosition;
        this.editorBoxCollier.transform.localRotation = Quaternion.Euler(this.customRotation);
      }
      this.setValuesToBoxCollider = false;
      WbMissionEditorHelper.setDirty((Object) this.editorBoxCollier);
      WbMissionEditorHelper.repaintSceneView();
    }
  }

  public void OnSceneGUI()
  {
    if (Application.isPlaying)
      return;
    if (this.locationType == WbLocationType.Custom && this.locationName == WbLocationName.Mission)
    {
      if ((Object) this.editorBoxCollier == (Object) null)
      {
        this.boxColliderCreated = true;
        Transform transform = this.transform.FindChild("VehicleTrigger");
        if ((Object) transform == (Object) null)
        {
          GameObject gameObject = new GameObject("VehicleTrigger");
          gameObject.transform.parent = this.transform;
          gameObject.transform.ResetLocal();
          this.editorBoxCollier = gameObject.GetOrAddComponent<BoxCollider>();
          this.editorBoxCollier.isTrigger = true;
        }
        else
          this.editorBoxCollier = transform.gameObject.GetOrAddComponent<BoxCollider>();
        this.editorBoxCollier.center = this.customPosition;
        this.editorBoxCollier.size = this.customScale;
        this.editorBoxCollier.transform.localPosition = this.customPosition;
        this.editorBoxCollier.transform.localRotation = Quaternion.Euler(this.customRotation);
      }
      else if (this.isOpendInEditorInspector)
      {
        if (this.boxColliderCreated)
        {
          WbMissionEditorHelper.selectObject(this.editorBoxCollier.gameObject);
          this.boxColliderCreated = false;
        }
        this.editorBoxCollier.center = Vector3.zero;
        this.editorBoxCollier.transform.localScale = Vector3.one;
      }
      else
      {
        Object.DestroyImmediate((Object) this.editorBoxCollier.gameObject);
        WbMissionEditorHelper.selectObject((GameObject) null);
      }
    }
    else
    {
      if (!((Object) this.editorBoxCollier != (Object) null))
        return;
      Object.DestroyImmediate((Object) this.editorBoxCollier.gameObject);
    }
  }

  public enum WbVehicleCheckType
  {
    VehicleFunction,
    VehicleId,
  }
}
