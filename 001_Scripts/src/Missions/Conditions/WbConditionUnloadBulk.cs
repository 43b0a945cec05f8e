/*
 * Tracks how much bulk material is added to or taken from an area and completes when the change
 * reaches targetAmount. The area is either a polygon on an earth-logic terrain grid or the
 * sandbox. On the terrain path, initCondition picks a terrain: an alternative loaded from a
 * recorded path, or the connected site's. setAreaMarker then turns markPointIndices into an XZ
 * polygon and samples a baseline, and checkCondition measures the change since that baseline. On
 * the sandbox path, the condition announces itself by event and adds up amounts passed to
 * onSandboxUnload. onStore and onRestore keep the baseline and sandbox sum, so a resumed condition
 * measures from where it began.
 */
using System.Collections.Generic;
using UnityEngine;

[Description("Player has to unload bulk in the defined area.", "")]
public class WbConditionUnloadBulk : WbMissionCondition
{
  [HideInMissionEditorInspector]
  public WbEarthLogicParent earthLogicParent;
  [NotSerializedInMission]
  [ShowIfTrue("notDeliverToSandbox")]
  [WbMissionEditorOnly]
  public WbEarthLogicParent alternativeEarthLogicParent;
  [HideInMissionEditorInspector]
  public bool useAlternativeEarthLogicParent;
  [Description("Amount the player has to deliver or to move away. Amount can be negative!", "")]
  [MissionEditorFieldName("Target Amount")]
  [ConditionDescriptionPlaceHolder(0)]
  public float targetAmount = 1f;
  [Description("Vehicle Function Category to check. This makes sure the player doesn't use e.g. Excavator if he should transport bulk with halfpipe truck and vise versa.", "")]
  [ConditionDescriptionPlaceHolder(1)]
  [ShowOnlyEnumValues(true, new string[] {"TransportBulk", "Excavator"})]
  [MissionEditorFieldName("Function Category")]
  [ShowIfTrue("notDeliverToSandbox")]
  public WbVehicleFunctionCategory functionCategory = WbVehicleFunctionCategory.TransportBulk;
  [Description("Deliver the amount to the sandbox.", "")]
  [ConditionDescriptionPlaceHolder(2)]
  [MissionEditorFieldName("Deliver to Sandbox")]
  public bool deliverToSandbox = false;
  [Description("Don't use sandbox here if you want to deliver to sandbox. Instead use \"Deliver to Sandbox\" flag above", "")]
  [MissionEditorFieldName("Target Location Name")]
  [ConditionDescriptionPlaceHolder(3)]
  public WbLocationName locationName = WbLocationName.Mission;
  [MissionEditorFieldName("Target Location Type")]
  [ConditionDescriptionPlaceHolder(4)]
  public WbLocationType locationType = WbLocationType.Custom;
  [ConditionDescriptionPlaceHolder(5)]
  [MissionEditorFieldName("Source Location Name")]
  public WbLocationName cargoSourceLocationName = WbLocationName.Sandbox;
  [ConditionDescriptionPlaceHolder(6)]
  [MissionEditorFieldName("Source Location Type")]
  public WbLocationType cargoSourceLocationType = WbLocationType.Undefined;
  [HideInMissionEditorInspector]
  public float startAmount;
  [NotSerializedInMission]
  [HideInMissionEditorInspector]
  public float sandboxAmountSum;
  [HideInMissionEditorInspector]
  public List<int> markPointIndices = new List<int>();
  [HideInMissionEditorInspector]
  private Vector2[] polygon = new Vector2[0];
  [NotSerializedInMission]
  [HideInMissionEditorInspector]
  public bool pullPolygon;
  [HideInMissionEditorInspector]
  [NotSerializedInMission]
  public bool restorePolygon;
  private int checkCount;
  private GameObject[] marker;
  /// <summary>
  /// When set, endCondition destroys every object in marker and resets both.
  /// </summary>
  private bool isAreaMarked;
  private Bounds bound;
  /// <summary>
  /// Stays false until setAreaMarker runs; until then checkCondition reports not done on the
  /// terrain path.
  /// </summary>
  private bool polygonInitialized;
  [HideInMissionEditorInspector]
  public string alternativeEarthLogicParentPath = string.Empty;
  [HideInMissionEditorInspector]
  public Vector3 alternativeEarthLogicParentPosition = Vector3.zero;
  [HideInMissionEditorInspector]
  public Quaternion alternativeEarthLogicParentRotation = Quaternion.identity;
  [ShowOnlyEnumValues(true, new string[] {"OnConditionEnd", "OnSubMissionEnd", "OnMissionEnd"})]
  [ShowIfTrue("showAlternative")]
  public WbMissionObjectLifespan deleteAlternativeOn = WbMissionObjectLifespan.OnConditionEnd;
  [HideInMissionEditorInspector]
  public bool isInitialized;
  /// <summary>
  /// Set by onRestore for a begun condition so the next setAreaMarker keeps the restored baseline
  /// instead of sampling a new one.
  /// </summary>
  private bool startAmountRestored;

  /// <summary>
  /// Runs once. It either registers with the sandbox through an event or prepares the terrain
  /// polygon.
  /// </summary>
  public override void initCondition()
  {
    if (this.isInitialized)
      return;
    if (this.deliverToSandbox)
    {
      WbEventParameter p = new WbEventParameter();
      p.addParameter("condition", this);
      // Passes this condition as the event's "condition" parameter; endCondition fires the
      // matching unregister event.
      WbEventManager.fireEvent("registerUnloadBulkInSandbox", p);
    }
    else
    {
      // A terrain assigned in the editor is kept; otherwise the alternative is loaded when a path
      // exists, else the site's terrain is used.
      if (this.mission.connectedSite != null && this.earthLogicParent == null)
      {
        if (this.useAlternativeEarthLogicParent && this.alternativeEarthLogicParentPath != string.Empty)
          this.earthLogicParent = this.loadAlternativeEarthLogicParent(this.alternativeEarthLogicParentPath, this.alternativeEarthLogicParentPosition, this.alternativeEarthLogicParentRotation);
        else
          this.earthLogicParent = this.mission.connectedSite.earthLogicParent;
      }
      if (this.earthLogicParent != null)
      {
        // Gives the terrain its own copy of the indices, so edits on either side do not change the
        // other list.
        this.earthLogicParent.markPointIndices = new List<int>(this.markPointIndices);
        // setAreaMarker needs vertex world positions, so it runs now on a ready terrain or is
        // queued as a callback until the terrain finishes initializing.
        if (this.earthLogicParent.isInitialized)
          this.setAreaMarker();
        else
          this.earthLogicParent.initializedCallbacks.Add(new System.Action(this.setAreaMarker));
      }
      if (this.earthLogicParent == null)
        Debug.LogError("Digging Terrain for Condition not found.");
    }
    this.isInitialized = true;
  }

  public override void remoteInitCondition()
  {
    this.initCondition();
  }

  public override bool checkCondition()
  {
    // The terrain path cannot measure before the polygon and baseline exist.
    if (!this.deliverToSandbox && !this.polygonInitialized)
      return false;
    // Example: target 10, baseline 2, current sum 6 gives 4, so progress is 0.4; a sum of 12 gives
    // ratio 1.0 and completes. A ratio with the wrong sign clamps progress to 0.
    float amount = this.deliverToSandbox ? this.sandboxAmountSum : this.getUnloadedAmount() - this.startAmount;
    this.ConditionProgress = Mathf.Clamp01(amount / this.targetAmount);
    return amount / this.targetAmount >= 1f;
  }

  /// <summary>
  /// Adds up each polygon vertex's per-vertex change. Excavator mode reads amountExcavatorChange;
  /// any other category reads amountBulkChange.
  /// </summary>
  private float getUnloadedAmount()
  {
    float amount = 0.0f;
    foreach (WbEarthLogicVertex vertex in this.earthLogicParent.getVerticesInPolygon(this.polygon))
      amount += this.functionCategory == WbVehicleFunctionCategory.Excavator ? vertex.amountExcavatorChange : vertex.amountBulkChange;
    return amount;
  }

  public override void endCondition(WbMissionOperation operation)
  {
    // Destroys the alternative terrain only while it is still parented under this object and its
    // lifespan is OnConditionEnd.
    if (this.useAlternativeEarthLogicParent && this.deleteAlternativeOn == WbMissionObjectLifespan.OnConditionEnd && this.earthLogicParent != null && this.earthLogicParent.transform.parent == this.transform)
      Object.Destroy(this.earthLogicParent.gameObject);
    if (this.earthLogicParent == null && this.mission.connectedSite != null && this.mission.connectedSite.earthLogicParent != null)
      this.earthLogicParent = this.mission.connectedSite.earthLogicParent;
    // Markers exist only while isAreaMarked is set; the array is nulled so a later call skips this
    // block.
    if (this.isAreaMarked)
    {
      for (int index = 0; index < this.marker.Length; ++index)
        Object.Destroy(this.marker[index]);
      this.isAreaMarked = false;
      this.marker = null;
    }
    // Only the sandbox path registered through an event, so only it unregisters.
    if (!this.deliverToSandbox)
      return;
    WbEventParameter p = new WbEventParameter();
    p.addParameter("condition", this);
    WbEventManager.fireEvent("unregisterUnloadBulkInSandbox", p);
  }

  public override void remoteEndCondition(WbMissionOperation operation)
  {
    this.endCondition(operation);
  }

  public override void onEndSubMission(WbMissionOperation operation)
  {
    // Same ownership check as endCondition, but for the OnSubMissionEnd lifespan.
    if (!this.useAlternativeEarthLogicParent || this.deleteAlternativeOn != WbMissionObjectLifespan.OnSubMissionEnd || !(this.earthLogicParent != null) || this.earthLogicParent.transform.parent != this.transform)
      return;
    Object.Destroy(this.earthLogicParent.gameObject);
  }

  public override void remoteOnEndSubMission(WbMissionOperation operation)
  {
    this.onEndSubMission(operation);
  }

  public override void onEndMission(WbMissionOperation operation)
  {
    // Same ownership check as endCondition, but for the OnMissionEnd lifespan.
    if (!this.useAlternativeEarthLogicParent || this.deleteAlternativeOn != WbMissionObjectLifespan.OnMissionEnd || !(this.earthLogicParent != null) || this.earthLogicParent.transform.parent != this.transform)
      return;
    Object.Destroy(this.earthLogicParent.gameObject);
  }

  public override void remoteOnEndMission(WbMissionOperation operation)
  {
    this.onEndMission(operation);
  }

  /// <summary>
  /// Runs directly or as the terrain's initialized callback. It needs every mark index to be valid
  /// in EarthVertices.
  /// </summary>
  public void setAreaMarker()
  {
    this.polygon = new Vector2[this.markPointIndices.Count];
    for (int index = 0; index < this.polygon.Length; ++index)
    {
      Vector3 position = this.earthLogicParent.EarthVertices[this.markPointIndices[index]].worldPosition;
      // Height is dropped, so the area test works on X and Z only.
      this.polygon[index] = new Vector2(position.x, position.z);
    }
    // A restored baseline survives exactly one call; the reset below makes any later call sample a
    // fresh one.
    if (!this.startAmountRestored)
      this.startAmount = this.getUnloadedAmount();
    this.startAmountRestored = false;
    this.polygonInitialized = true;
  }

  public void onSandboxUnload(WbEventParameter p)
  {
    this.sandboxAmountSum += p.getValue<float>("amount");
  }

  public override void onRestore()
  {
    base.onRestore();
    // Reads the baseline saved by onStore.
    this.startAmount = this.getParameter<float>("startAmount");
    this.startAmountRestored = this.state != WbMissionConditionState.Inactive;   // a begun condition keeps the amount it started from
    if (this.deliverToSandbox && this.hasParameter("sandboxAmountSum"))
      this.sandboxAmountSum = this.getParameter<float>("sandboxAmountSum");
    // An Active condition is rebuilt at once. A Triggerd condition using an alternative terrain in
    // an active sub-mission also reruns initCondition, which is what loads that terrain.
    if (this.state == WbMissionConditionState.Active)
      this.initCondition();
    else
    {
      if (!this.useAlternativeEarthLogicParent || this.subMission.state != WbMissionState.Active || this.state != WbMissionConditionState.Triggerd)
        return;
      this.initCondition();
    }
  }

  public override void onStore()
  {
    base.onStore();
    this.addParameter("startAmount", this.startAmount);
    // The sandbox sum is saved only in sandbox mode, which matches the hasParameter check on
    // restore.
    if (!this.deliverToSandbox)
      return;
    this.addParameter("sandboxAmountSum", this.sandboxAmountSum);
  }

  /// <summary>
  /// Amount text has one decimal, e.g. 12.345 becomes "12.3 m³". Sandbox uses key E. TransportBulk
  /// with a target of zero or more names source and destination. TransportBulk below zero uses B.
  /// Excavator at zero or more uses C. Everything else uses D.
  /// </summary>
  public override string getDescription()
  {
    string amountText = this.targetAmount.ToString("F1") + " m³";
    if (this.deliverToSandbox)
    {
      string toLocationDescription = WbLocationManager.getToLocationDescription(WbLocationName.Sandbox, WbLocationType.Sandbox);
      string text = WbTextManager.getText("deliverBulkDescriptionE", false);
      return string.Format(text, amountText, toLocationDescription);
    }
    string format = string.Empty;
    if (this.functionCategory == WbVehicleFunctionCategory.TransportBulk && this.targetAmount >= 0.0)
    {
      format = WbTextManager.getText("unloadBulkDescriptionWithSource", false);
      string text = WbTextManager.getText(WbVehicleBulkType.Earth.ToString(), false);
      string fromLocationDescription = WbLocationManager.getFromLocationDescription(this.cargoSourceLocationName, this.cargoSourceLocationType);
      string toLocationDescription = WbLocationManager.getToLocationDescription(this.locationName, this.locationType);
      return string.Format(format, amountText, text, fromLocationDescription, toLocationDescription);
    }
    if (this.functionCategory == WbVehicleFunctionCategory.TransportBulk && this.targetAmount < 0.0)
      format = WbTextManager.getText("deliverBulkDescriptionB", false);
    else if (this.functionCategory == WbVehicleFunctionCategory.Excavator && this.targetAmount >= 0.0)
      format = WbTextManager.getText("deliverBulkDescriptionC", false);
    else
      format = WbTextManager.getText("deliverBulkDescriptionD", false);
    return string.Format(format, amountText);
  }

  /// <summary>
  /// Builds the same text as getDescription from editor placeholder strings. Indices follow the
  /// ConditionDescriptionPlaceHolder numbers: 0 amount, 1 category, 2 sandbox flag, 3/4 target
  /// location, 5/6 source location.
  /// </summary>
  public static string getDataDescription(List<string> placeholder)
  {
    float targetAmount = (float) WbUtility.getValue(placeholder[0], typeof (float));
    string amountText = targetAmount.ToString("F1") + " m³";
    if ((bool) WbUtility.getValue(placeholder[2], typeof (bool)))
    {
      string toLocationDescription = WbLocationManager.getToLocationDescription(WbLocationName.Sandbox, WbLocationType.Sandbox);
      string text = WbTextManager.getText("deliverBulkDescriptionE", false);
      return string.Format(text, amountText, toLocationDescription);
    }
    WbVehicleFunctionCategory functionCategory = (WbVehicleFunctionCategory) WbUtility.getValue(placeholder[1], typeof (WbVehicleFunctionCategory));
    string descriptionFormat = string.Empty;
    if (functionCategory == WbVehicleFunctionCategory.TransportBulk && targetAmount >= 0.0)
    {
      string format = WbTextManager.getText("unloadBulkDescriptionWithSource", false);
      string text = WbTextManager.getText(WbVehicleBulkType.Earth.ToString(), false);
      WbLocationName sourceLocationName = (WbLocationName) WbUtility.getValue(placeholder[5], typeof (WbLocationName));
      WbLocationType sourceLocationType = (WbLocationType) WbUtility.getValue(placeholder[6], typeof (WbLocationType));
      string fromLocationDescription = WbLocationManager.getFromLocationDescription(sourceLocationName, sourceLocationType);
      // The source variables are reused for the target location from placeholders 3 and 4.
      sourceLocationName = (WbLocationName) WbUtility.getValue(placeholder[3], typeof (WbLocationName));
      sourceLocationType = (WbLocationType) WbUtility.getValue(placeholder[4], typeof (WbLocationType));
      string toLocationDescription = WbLocationManager.getToLocationDescription(sourceLocationName, sourceLocationType);
      return string.Format(format, amountText, text, fromLocationDescription, toLocationDescription);
    }
    if (functionCategory == WbVehicleFunctionCategory.TransportBulk && targetAmount < 0.0)
      descriptionFormat = WbTextManager.getText("deliverBulkDescriptionB", false);
    else if (functionCategory == WbVehicleFunctionCategory.Excavator && targetAmount >= 0.0)
      descriptionFormat = WbTextManager.getText("deliverBulkDescriptionC", false);
    else
      descriptionFormat = WbTextManager.getText("deliverBulkDescriptionD", false);
    return string.Format(descriptionFormat, amountText);
  }

  public override void initOnEditorMissionCreate()
  {
    this.initOnEditorAddCondition();
  }

  public override void initOnEditorAddCondition()
  {
    // New conditions start on the mission's own terrain.
    this.earthLogicParent = this.mission.earthLogicParent;
  }

  public override void onEditorUpdate()
  {
    // Takes in a terrain dropped into the slot: it is parented under this object and its pose and
    // resource path are recorded relative to it.
    if (this.alternativeEarthLogicParent != null)
    {
      this.earthLogicParent = this.alternativeEarthLogicParent;
      this.useAlternativeEarthLogicParent = true;
      this.alternativeEarthLogicParent.transform.parent = this.transform;
      this.alternativeEarthLogicParentPosition = this.alternativeEarthLogicParent.transform.localPosition;
      this.alternativeEarthLogicParentRotation = this.alternativeEarthLogicParent.transform.localRotation;
      this.alternativeEarthLogicParentPath = WbEditorToolsPrefabHelper.getResourcesPath(this.alternativeEarthLogicParent, false, true);
      this.alternativeEarthLogicParent = null;
      Debug.Log("Alternative Digging Terrain added.");
    }
    if (this.pullPolygon)
    {
      // Without a terrain the flag is still cleared, so the pull is dropped rather than retried.
      if (this.earthLogicParent != null)
        this.markPointIndices = new List<int>(this.earthLogicParent.markPointIndices);
      this.pullPolygon = false;
    }
    if (!this.restorePolygon)
      return;
    if (this.earthLogicParent != null)
    {
      // Rebuilds the terrain's polyPoints from the world positions of the restored indices,
      // keeping its outline in step with the list.
      this.earthLogicParent.markPointIndices = new List<int>(this.markPointIndices);
      this.earthLogicParent.polyPoints.Clear();
      using (List<int>.Enumerator enumerator = this.earthLogicParent.markPointIndices.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          int current = enumerator.Current;
          this.earthLogicParent.polyPoints.Add(this.earthLogicParent.EarthVertices[current].worldPosition);
        }
      }
    }
    this.restorePolygon = false;
  }

  public override void updateRequiredVehicleFuntions()
  {
    // Sandbox delivery always needs a bulk transporter, whatever functionCategory holds.
    if (this.deliverToSandbox)
      this.requiredVehicleFunctionCategory = WbVehicleFunctionCategory.TransportBulk;
    else
      this.requiredVehicleFunctionCategory = this.functionCategory;
    this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
    this.workingHeight = 0.0f;
  }

  public override void onEditorSave()
  {
    this.updateRequiredVehicleFuntions();
  }

  /// <summary>
  /// Predicate used by ShowIfTrue to show terrain-only fields.
  /// </summary>
  public bool notDeliverToSandbox()
  {
    return !this.deliverToSandbox;
  }

  /// <summary>
  /// Predicate used by ShowIfTrue to show deleteAlternativeOn.
  /// </summary>
  public bool showAlternative()
  {
    return this.useAlternativeEarthLogicParent;
  }
}
