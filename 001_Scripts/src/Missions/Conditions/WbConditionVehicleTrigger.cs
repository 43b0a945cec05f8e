/*
 * Completes when a vehicle matching either an ID or a function category and subcategory enters or
 * leaves (per triggerDirection) one of the locations chosen by name and type, or a custom box.
 * initCondition creates one WbLocationEventVehicle per location, with onVehicleEnter and
 * onVehicleExit as callbacks. Those callbacks set vehicleEnter, which checkCondition returns.
 * endCondition unregisters the events and removes any custom location. In the editor, OnSceneGUI
 * and onEditorUpdate keep a child "VehicleTrigger" BoxCollider in step with the custom position,
 * rotation and scale, so the box can be shaped in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

[Description("Player has to drive to location / point of interest with defined vehicle.", "")]
[MissionEditorSceneGUI("OnSceneGUI")]
public class WbConditionVehicleTrigger : WbMissionCondition
{
  [ConditionDescriptionPlaceHolder(3)]
  [Description("Decides if the condition checks for any vehicle with a specific function or a specific vehicle defined by the ID.\n\nNote: You should almost always check for VehicleFunction, since you can't guarantee that players own a specific vehicle!", "")]
  public WbConditionVehicleTrigger.WbVehicleCheckType checkType;
  [Description("Location to drive to.\nChoose 'Mission' to use construction site of this mission as target.", "")]
  [ConditionDescriptionPlaceHolder(1)]
  public WbLocationName locationName = WbLocationName.Undefined;
  [ConditionDescriptionPlaceHolder(2)]
  public WbLocationType locationType = WbLocationType.Undefined;
  [MissionEditorFieldName("Trigger Direction")]
  [ConditionDescriptionPlaceHolder(0)]
  public WbTriggerDirection triggerDirection;
  [ConditionDescriptionPlaceHolder(5)]
  [ShowIfTrue("checkVehicleFunction")]
  public WbVehicleFunctionCategory vehicleFunctionCategory;
  [ConditionDescriptionPlaceHolder(6)]
  [ShowIfTrue("checkVehicleFunction")]
  public WbVehicleFunctionSubCategory vehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
  [ShowIfTrue("checkVehicleId")]
  [ConditionDescriptionPlaceHolder(4)]
  public string vehicleId = string.Empty;
  [ShowIfTrue("checkCustom")]
  public Vector3 customPosition = Vector3.zero;
  [ShowIfTrue("checkCustom")]
  public Vector3 customRotation = Vector3.zero;
  [ShowIfTrue("checkCustom")]
  public Vector3 customScale = Vector3.one;
  /// <summary>
  /// The custom location created for this condition; endCondition removes it from
  /// WbLocationManager.
  /// </summary>
  private WbLocation customLocation;
  /// <summary>
  /// Result of the last enter or exit event; cleared again by onEndSubMission.
  /// </summary>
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
  /// <summary>
  /// Set on creation so the first inspected scene pass selects the new collider once.
  /// </summary>
  private bool boxColliderCreated;
  private List<WbLocationEventVehicle> locationEvents = new List<WbLocationEventVehicle>();

  /// <summary>
  /// Adds one vehicle event per trigger location and remembers a Custom one so it can be removed
  /// later.
  /// </summary>
  public override void initCondition()
  {
    foreach (WbLocation location in this.getTriggerLocations(this.locationName, this.locationType, this.customPosition, this.customRotation, this.customScale))
    {
      if (location.locationName == WbLocationName.Custom)
        this.customLocation = location;
      // Event id joins the restorable id and location name, e.g. "cond7" and Custom give
      // "cond7_Custom".
      string eventId = this.restorableObjectId + "_" + location.locationName;
      this.locationEvents.Add(this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId ? new WbLocationEventVehicle(eventId, this.vehicleId, this.onVehicleEnter, this.onVehicleExit, location) : new WbLocationEventVehicle(eventId, this.vehicleFunctionCategory, this.vehicleFunctionSubCategory, this.onVehicleEnter, this.onVehicleExit, location));
    }
  }

  public override bool checkCondition()
  {
    return this.vehicleEnter;
  }

  /// <summary>
  /// Unregisters every event and clears the list, so a later initCondition starts from empty.
  /// </summary>
  public override void endCondition(WbMissionOperation operation)
  {
    foreach (WbLocationEventVehicle locationEvent in this.locationEvents)
      locationEvent.unregisterEvent();
    this.locationEvents.Clear();
    if (this.customLocation != null)
    {
      WbLocationManager.removeCustomLocation(this.customLocation.LocationId);
      this.customLocation = null;
    }
  }

  public override void onEndSubMission(WbMissionOperation operation)
  {
    this.vehicleEnter = false;
  }

  /// <summary>
  /// Copies the target into the base fields before the base call uses them.
  /// </summary>
  public override void setNavigationTarget()
  {
    this.targetLocationName = this.locationName;
    this.targetLocationType = this.locationType;
    this.targetLocationPosition = this.customPosition;
    base.setNavigationTarget();
  }

  /// <summary>
  /// OnExit describes the location as a source, otherwise as a destination. The vehicle text comes
  /// from the ID's text entry or the function description, and category None builds no vehicle
  /// text.
  /// </summary>
  public override string getDescription()
  {
    bool onEnter = true;
    if (this.triggerDirection == WbTriggerDirection.OnExit)
      onEnter = false;
    string locationDescription = !onEnter ? WbLocationManager.getFromLocationDescription(this.locationName, this.locationType) : WbLocationManager.getToLocationDescription(this.locationName, this.locationType);
    string text = WbTextManager.getText("vehicleTriggerDescription", false);
    string vehicleDescription;
    if (this.checkType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId)
    {
      vehicleDescription = WbTextManager.getText(this.vehicleId, false);
    }
    else
    {
      if (this.vehicleFunctionCategory == WbVehicleFunctionCategory.None)
        return string.Format(text, locationDescription, string.Empty);
      vehicleDescription = WbVehicleFunction.getVehicleFunctionDescription(this.vehicleFunctionCategory, this.vehicleFunctionSubCategory);
    }
    return string.Format(text, vehicleDescription, locationDescription);
  }

  /// <summary>
  /// Placeholder indices follow the field attributes: 0 direction, 1/2 location, 3 check type, 4
  /// vehicle id, 5/6 category and subcategory.
  /// </summary>
  public static string getDataDescription(List<string> placeholder)
  {
    WbTriggerDirection triggerDirection = (WbTriggerDirection) WbUtility.getValue(placeholder[0], typeof (WbTriggerDirection));
    bool onEnter = true;
    if (triggerDirection == WbTriggerDirection.OnExit)
      onEnter = false;
    WbLocationName locationName = (WbLocationName) WbUtility.getValue(placeholder[1], typeof (WbLocationName));
    WbLocationType locationType = (WbLocationType) WbUtility.getValue(placeholder[2], typeof (WbLocationType));
    string locationDescription = !onEnter ? WbLocationManager.getFromLocationDescription(locationName, locationType) : WbLocationManager.getToLocationDescription(locationName, locationType);
    string text = WbTextManager.getText("vehicleTriggerDescription", false);
    string vehicleDescription;
    WbConditionVehicleTrigger.WbVehicleCheckType wbVehicleCheckType = (WbConditionVehicleTrigger.WbVehicleCheckType) WbUtility.getValue(placeholder[3], typeof (WbConditionVehicleTrigger.WbVehicleCheckType));
    if (wbVehicleCheckType == WbConditionVehicleTrigger.WbVehicleCheckType.VehicleId)
    {
      vehicleDescription = WbTextManager.getText(placeholder[4], false);
    }
    else
    {
      WbVehicleFunctionCategory category = (WbVehicleFunctionCategory) WbUtility.getValue(placeholder[5], typeof (WbVehicleFunctionCategory));
      WbVehicleFunctionSubCategory subCategory = (WbVehicleFunctionSubCategory) WbUtility.getValue(placeholder[6], typeof (WbVehicleFunctionSubCategory));
      if (category == WbVehicleFunctionCategory.None)
        return string.Format(text, locationDescription, string.Empty);
      vehicleDescription = WbVehicleFunction.getVehicleFunctionDescription(category, subCategory);
    }
    return string.Format(text, vehicleDescription, locationDescription);
  }

  /// <summary>
  /// Success only when the direction is OnEnter, so with OnExit an entry clears it. Progress is
  /// changed only while the condition is Active.
  /// </summary>
  public void onVehicleEnter(WbEventParameter para)
  {
    this.vehicleEnter = this.triggerDirection == WbTriggerDirection.OnEnter;
    if (this.state != WbMissionConditionState.Active)
      return;
    this.ConditionProgress = this.vehicleEnter ? 1f : 0.0f;
  }

  /// <summary>
  /// Mirror of onVehicleEnter: with OnExit, leaving gives true and progress 1; with OnEnter,
  /// leaving resets to 0.
  /// </summary>
  public void onVehicleExit(WbEventParameter para)
  {
    this.vehicleEnter = this.triggerDirection == WbTriggerDirection.OnExit;
    if (this.state != WbMissionConditionState.Active)
      return;
    this.ConditionProgress = this.vehicleEnter ? 1f : 0.0f;
  }

  /// <summary>
  /// Only an Active condition rebuilds its location events on restore.
  /// </summary>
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

  /// <summary>
  /// Shows the custom box fields when either the name or the type is Custom.
  /// </summary>
  public bool checkCustom()
  {
    if (this.locationName != WbLocationName.Custom)
      return this.locationType == WbLocationType.Custom;
    return true;
  }

  /// <summary>
  /// ID mode fills requiredVehicle and drops the category requirement; function mode copies
  /// category and subcategory.
  /// </summary>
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
    // The helper collider lives only while the inspector is open.
    if (!this.isOpendInEditorInspector)
    {
      if (this.editorBoxCollier != null)
        Object.DestroyImmediate(this.editorBoxCollier.gameObject);
      this.boxColliderCreated = false;
    }
    else
    {
      // Values are read only while a collider exists, but the button flag is always cleared.
      if (this.getValuesFromBoxCollider)
      {
        if (this.editorBoxCollier != null)
        {
          this.customScale = this.editorBoxCollier.size;
          this.customPosition = this.editorBoxCollier.transform.localPosition;
          this.customRotation = this.editorBoxCollier.transform.localRotation.eulerAngles;
        }
        this.getValuesFromBoxCollider = false;
      }
      if (!this.setValuesToBoxCollider)
        return;
      if (this.editorBoxCollier != null)
      {
        this.editorBoxCollier.center = this.customPosition;
        this.editorBoxCollier.size = this.customScale;
        this.editorBoxCollier.transform.localPosition = this.customPosition;
        this.editorBoxCollier.transform.localRotation = Quaternion.Euler(this.customRotation);
      }
      this.setValuesToBoxCollider = false;
      // Marks the collider as changed and redraws the scene view so the edit shows at once.
      WbMissionEditorHelper.setDirty(this.editorBoxCollier);
      WbMissionEditorHelper.repaintSceneView();
    }
  }

  public void OnSceneGUI()
  {
    // Scene editing runs only in edit mode, never while playing.
    if (Application.isPlaying)
      return;
    // The helper box exists only for a Custom type on the Mission name; any other setting destroys
    // it.
    if (this.locationType == WbLocationType.Custom && this.locationName == WbLocationName.Mission)
    {
      // Reuses an existing "VehicleTrigger" child or creates one as a trigger, then applies the
      // stored values.
      if (this.editorBoxCollier == null)
      {
        this.boxColliderCreated = true;
        Transform trigger = this.transform.FindChild("VehicleTrigger");
        if (trigger == null)
        {
          GameObject sceneTrigger = new GameObject("VehicleTrigger");
          sceneTrigger.transform.parent = this.transform;
          sceneTrigger.transform.ResetLocal();
          this.editorBoxCollier = sceneTrigger.GetOrAddComponent<BoxCollider>();
          this.editorBoxCollier.isTrigger = true;
        }
        else
          this.editorBoxCollier = trigger.gameObject.GetOrAddComponent<BoxCollider>();
        this.editorBoxCollier.center = this.customPosition;
        this.editorBoxCollier.size = this.customScale;
        this.editorBoxCollier.transform.localPosition = this.customPosition;
        this.editorBoxCollier.transform.localRotation = Quaternion.Euler(this.customRotation);
      }
      else if (this.isOpendInEditorInspector)
      {
        // Selects the new collider once, right after it is created.
        if (this.boxColliderCreated)
        {
          WbMissionEditorHelper.selectObject(this.editorBoxCollier.gameObject);
          this.boxColliderCreated = false;
        }
        // Every inspected pass resets the collider center and the transform scale, so the box's
        // extent comes from its size.
        this.editorBoxCollier.center = Vector3.zero;
        this.editorBoxCollier.transform.localScale = Vector3.one;
      }
      else
      {
        // Inspector closed: removes the helper and clears the selection.
        Object.DestroyImmediate(this.editorBoxCollier.gameObject);
        WbMissionEditorHelper.selectObject(null);
      }
    }
    else
    {
      if (!(this.editorBoxCollier != null))
        return;
      Object.DestroyImmediate(this.editorBoxCollier.gameObject);
    }
  }

  /// <summary>
  /// The two ways the condition matches vehicles; checkType holds the choice.
  /// </summary>
  public enum WbVehicleCheckType
  {
    VehicleFunction,
    VehicleId,
  }
}
