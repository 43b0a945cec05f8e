/*
 * Tracks cargo objects crossing one or more trigger locations and completes once enough of them
 * are inside, or have left, depending on the trigger direction. initCondition wraps each resolved
 * location in a cargo event whose enter and exit callbacks feed countCargo. countCargo keeps the
 * set of qualifying objects and arms a one-second delay. checkCondition completes only after that
 * delay has passed. The end hooks unregister events, remove the custom location and destroy the
 * connected cargo at the chosen lifespan. In edit mode, OnSceneGUI and onEditorUpdate sync a child
 * box collider with the custom position, rotation and scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Description("Player has to deliver Cargo to a defined location or point of interest.", "")]
[MissionEditorSceneGUI("OnSceneGUI")]
public class WbConditionDeliverCargo : WbMissionCondition
{
    public enum WbCargoCheckType
    {
        CargoId, CargoType
    }

    /// <summary>
    /// Inspector button flag: onEditorUpdate reads it once, copies the editor collider's size and
    /// local pose into the custom fields, then clears it.
    /// </summary>
    [Description("Update Values above with values from Box Collider", "")]
    [InspectorButton(typeof(bool), "Update Values from Box Collider")]
    [ShowIfTrue("checkCustom")]
    public bool getValuesFromBoxCollider;
    /// <summary>
    /// Inspector button flag: onEditorUpdate reads it once, pushes the custom fields onto the
    /// editor collider, then clears it and marks the collider dirty.
    /// </summary>
    [Description("Set Values above to Box Collider for changing it there", "")]
    [ShowIfTrue("checkCustom")]
    [InspectorButton(typeof(bool), "Set Values to Box Collider")]
    public bool setValuesToBoxCollider;

    [MissionEditorFieldName("Cargo Source Behaviour")]
    [ConditionDescriptionPlaceHolder(5)]
    public WbMissionConditionCargoSource cargoSource;

    /// <summary>
    /// The placeholder indices on these fields set the order of the string list that
    /// getDataDescription reads: 0 direction, 1 amount, 2 and 3 target location, 4 cargo id, 5 to 7
    /// source settings.
    /// </summary>
    [ConditionDescriptionPlaceHolder(2)]
    public WbLocationName locationName = WbLocationName.Undefined;
    [ConditionDescriptionPlaceHolder(3)]
    public WbLocationType locationType = WbLocationType.Undefined;
    [ShowIfTrue("checkCustom")]
    public Vector3 customPosition = Vector3.zero;
    [ShowIfTrue("checkCustom")]
    public Vector3 customRotation = Vector3.zero;
    [ShowIfTrue("checkCustom")]
    public Vector3 customScale = Vector3.one;
    [ConditionDescriptionPlaceHolder(4)]
    public string cargoId = string.Empty;
    [ConditionDescriptionPlaceHolder(1)]
    public int cargoAmount = 1;

    [MissionEditorFieldName("Cargo Source Location Name")]
    [ShowIfTrue("cargoSourceSelection")]
    [ConditionDescriptionPlaceHolder(6)]
    public WbLocationName cargoSourceLocationName = WbLocationName.Undefined;
    [MissionEditorFieldName("Cargo Source Location Type")]
    [ShowIfTrue("cargoSourceSelection")]
    [ConditionDescriptionPlaceHolder(7)]
    public WbLocationType cargoSourceLocationType = WbLocationType.Undefined;

    [MissionEditorFieldName("Trigger Direction")]
    [ConditionDescriptionPlaceHolder(0)]
    public WbTriggerDirection triggerDirection;

    public WbMissionObjectLifespan objectLifespan = WbMissionObjectLifespan.OnConditionEnd;

    /// <summary>
    /// Holds one cargo event per trigger location, filled by initCondition and emptied by
    /// endCondition.
    /// </summary>
    List<WbLocationEventCargo> locationEvents = new List<WbLocationEventCargo>();
    /// <summary>
    /// Holds the distinct cargo objects that currently count toward the goal; its size is the
    /// delivered amount.
    /// </summary>
    List<WbCargoObject> currentCargoObjects = new List<WbCargoObject>();
    /// <summary>
    /// Holds the location whose name is Custom, so endCondition can remove it from the location
    /// manager.
    /// </summary>
    private WbLocation customLocation;

    private int currentCargoAmount = 0;
    private bool cargoEnter = false;
    /// <summary>
    /// Sets the game time after which checkCondition may succeed; countCargo sets it when the count
    /// first reaches the goal.
    /// </summary>
    private float delayedTime = 0;
    /// <summary>
    /// Sets the delay in seconds between reaching the goal and completing.
    /// </summary>
    private float delayTimeFrame = 1;

    private BoxCollider editorBoxCollier;
    /// <summary>
    /// Set when the editor collider is created, so the next scene pass selects it once.
    /// </summary>
    private bool boxColliderCreated;

    public WbConditionDeliverCargo()
    {
    }

    public override void initCondition()
    {
        // Each location gets an event id built from the restorable id and the location name, so
        // several conditions can listen to the same place without id clashes.
        foreach (WbLocation location in getTriggerLocations(locationName, locationType, customPosition, customRotation, customScale))
        {
            if (location.locationName == WbLocationName.Custom)
            {
                customLocation = location;
            }
            locationEvents.Add(new WbLocationEventCargo(restorableObjectId + "_" + location.locationName, cargoId, onCargoEnter, onCargoExit, location));
        }
    }

    public override bool checkCondition()
    {
        // Example: cargoAmount 3, the third crate arrives at t=10, so delayedTime is 11; this
        // returns false until Time.time exceeds 11. If a crate leaves before then, cargoEnter
        // turns false and the wait starts over.
        if (cargoEnter)
        {
            if (UnityEngine.Time.time > delayedTime)
            {
                foreach (WbCargoObject co in currentCargoObjects)
                {
                    // Ties every counted object to this condition, so the lifespan hooks can
                    // destroy them later through destroyConnectedCargoObjects.
                    addConnectedCargoObject(co, true);
                }
                if (objectLifespan == WbMissionObjectLifespan.OnConditionEnd)
                {
                    removeCargoObjects();
                }
                return true;
            }
            return false;
        }
        return false;
    }

    public override void endCondition(WbMissionOperation operation)
    {
        foreach (WbLocationEventCargo locationEvent in locationEvents)
        {
            locationEvent.unregisterEvent();
        }
        // Clearing the list lets a later initCondition, for example from onRestore, register the
        // events again without duplicates.
        locationEvents.Clear();
        if (customLocation != null)
        {
            WbLocationManager.removeCustomLocation(customLocation.LocationId);
            customLocation = null;
        }
    }

    public override void remoteEndCondition(WbMissionOperation operation)
    {
    }

    public override void onEndSubMission(WbMissionOperation operation)
    {
        // Resets the progress count, to 0 for OnEnter and to -1 for OnExit. getDescription clamps
        // negative values with Mathf.Max, so -1 never shows in the text.
        currentCargoAmount = triggerDirection == WbTriggerDirection.OnEnter ? 0 : -1;
        currentCargoObjects.Clear();
        cargoEnter = false;

        if (objectLifespan == WbMissionObjectLifespan.OnSubMissionEnd)
        {
            removeCargoObjects();
        }
    }

    public override void onEndMission(WbMissionOperation operation)
    {
        if (objectLifespan == WbMissionObjectLifespan.OnMissionEnd)
        {
            removeCargoObjects();
        }
    }

    public override void setNavigationTarget()
    {
        targetLocationName = locationName;
        targetLocationType = locationType;
        targetLocationPosition = customPosition;

        base.setNavigationTarget();
    }

    /// <summary>
    /// Adds this condition's value (price times amount) to the cargo total, then adds the
    /// children's sums to the returned result only. Example: price 50 and amount 4 give 200 in both
    /// the result and cargo. A child returning 30 makes the result 230, and cargo changes only by
    /// what the child adds itself. bulk is passed through untouched.
    /// </summary>
    public override int getPriceSum(ref int cargo, ref int bulk)
    {
        int result = 0;

        int price = WbLocationManager.getPriceForCargoID(cargoId);

        result = price * cargoAmount;
        cargo += result;
        foreach (WbMissionCondition cond in childConditions)
        {
            result += cond.getPriceSum(ref cargo, ref bulk);
        }

        return result;
    }

    public override KeyValuePair<string, int> getRequiredCargoObjects()
    {
        return new KeyValuePair<string, int>(cargoId, cargoAmount);
    }

    public override string getDescription()
    {
        bool onEnter = true;
        if (triggerDirection == WbTriggerDirection.OnExit)
        {
            onEnter = false;
        }

        // For OnEnter, shows the amount still missing. Example: goal 5 with 2 counted shows 3. For
        // OnExit, it always shows the full goal.
        string numberString = onEnter ? (cargoAmount - Mathf.Max(0, currentCargoAmount)).ToString() : cargoAmount.ToString();

        string sourceString = string.Empty;
        string deliverString = string.Empty;
        bool withSource = false;
        if (this.cargoSource == WbMissionConditionCargoSource.Hide)
        {
            deliverString = WbTextManager.getText("deliverCargoDescription");
            withSource = false;
        }
        else
        {
            withSource = true;
            deliverString = WbTextManager.getText("deliverCargoDescriptionWithSource");
            
            // Auto writes the source fields on this instance: the name becomes Undefined and the
            // type is looked up from the cargo id. This overwrites any value set in the editor.
            if (this.cargoSource == WbMissionConditionCargoSource.Auto)
            {
                this.cargoSourceLocationName = WbLocationName.Undefined;
                this.cargoSourceLocationType = WbLocationManager.getLocationTypeForCargoID(this.cargoId);
            }
            
            sourceString = WbLocationManager.getFromLocationDescription(this.cargoSourceLocationName, this.cargoSourceLocationType);
        }

        string loadString = onEnter ? WbLocationManager.getToLocationDescription(locationName, locationType) : WbLocationManager.getFromLocationDescription(locationName, locationType);

        // The template without a source takes three arguments (amount, cargo text, target). The
        // template with a source takes four, with the source text before the target.
        if (!withSource)
        {
            return string.Format(deliverString, numberString, WbTextManager.getText(cargoId), loadString);
        }
        
        return string.Format(deliverString, new object[] { numberString, WbTextManager.getText(cargoId), sourceString, loadString });
    }

    /// <summary>
    /// Builds the same text as getDescription from stored placeholder strings instead of live
    /// fields, indexed as on the field attributes. The number here is always the full amount,
    /// because no progress is known. Auto source still derives the source type from the cargo id in
    /// slot 4.
    /// </summary>
    public static string getDataDescription(List<string> placeholder)
    {
        WbTriggerDirection triggerDirection = (WbTriggerDirection)WbUtility.getValue(placeholder[0], typeof(WbTriggerDirection));
        bool onEnter = true;
        if (triggerDirection == WbTriggerDirection.OnExit)
        {
            onEnter = false;
        }

        string number = ((int)WbUtility.getValue(placeholder[1], typeof(int))).ToString();

        WbLocationName locationName = (WbLocationName)WbUtility.getValue(placeholder[2], typeof(WbLocationName));
        WbLocationType locationType = (WbLocationType)WbUtility.getValue(placeholder[3], typeof(WbLocationType));
        string loadString = onEnter ? WbLocationManager.getToLocationDescription(locationName, locationType) : WbLocationManager.getFromLocationDescription(locationName, locationType);

        string sourceString = string.Empty;
        string deliverString = string.Empty;
        bool withSource = false;
        WbMissionConditionCargoSource cargoSourceBehaviour = (WbMissionConditionCargoSource)WbUtility.getValue(placeholder[5], typeof(WbMissionConditionCargoSource));
        WbLocationName cargoSourceLocationName = (WbLocationName)WbUtility.getValue(placeholder[6], typeof(WbLocationName));
        WbLocationType cargoSourceLocationType = (WbLocationType)WbUtility.getValue(placeholder[7], typeof(WbLocationType));
        if (cargoSourceBehaviour == WbMissionConditionCargoSource.Hide)
        {
            deliverString = WbTextManager.getText("deliverCargoDescription");
            withSource = false;
        }
        else
        {
            withSource = true;
            deliverString = WbTextManager.getText("deliverCargoDescriptionWithSource");
            
            if (cargoSourceBehaviour == WbMissionConditionCargoSource.Auto)
            {
                cargoSourceLocationName = WbLocationName.Undefined;
                cargoSourceLocationType = WbLocationManager.getLocationTypeForCargoID(placeholder[4]);
            }
            
            sourceString = WbLocationManager.getFromLocationDescription(cargoSourceLocationName, cargoSourceLocationType);
        }

        if (!withSource)
        {
            return string.Format(deliverString, number, WbTextManager.getText(placeholder[4]), loadString);
        }

        return string.Format(deliverString, new object[] { number, WbTextManager.getText(placeholder[4]), sourceString, loadString });
    }

    public void onCargoEnter(WbEventParameter para)
    {
        // An enter event counts an object only when the direction is OnEnter; otherwise it removes
        // the object. onCargoExit does the reverse, so with OnExit it is leaving the area that
        // counts.
        countCargo(para.getValue<WbCargoObject>("cargoObject"), triggerDirection == WbTriggerDirection.OnEnter);
    }

    public void onCargoExit(WbEventParameter para)
    {
        countCargo(para.getValue<WbCargoObject>("cargoObject"), triggerDirection == WbTriggerDirection.OnExit);
    }

    private void countCargo(WbCargoObject cargoObject, bool arrived)
    {
        if (arrived)
        {
            // Adds the object only if the list lacks it, so repeated enter events for the same
            // object are counted once.
            currentCargoObjects.AddIfNotContained(cargoObject);
        }
        else
        {
            currentCargoObjects.Remove(cargoObject);
        }
        currentCargoAmount = currentCargoObjects.Count;
        // Progress is the count over the goal, clamped to 0..1. Example: 2 of 4 gives 0.5, and 6
        // of 4 gives 1.
        ConditionProgress = Mathf.Clamp01((float)currentCargoAmount / cargoAmount);
        // Sets the delay only on the change from below the goal to at or above it, so more
        // arrivals while already complete do not push the completion back.
        if (!cargoEnter && currentCargoAmount >= cargoAmount)
        {
            delayedTime = UnityEngine.Time.time + delayTimeFrame;
        }
        cargoEnter = currentCargoAmount >= cargoAmount;
    }

    private void removeCargoObjects()
    {
        destroyConnectedCargoObjects();
    }

    public override void onRestore()
    {
        base.onRestore();
        // Only an active condition needs its location events set up again after a restore.
        if (state == WbMissionConditionState.Active)
        {
            initCondition();
        }
    }

    public override void updateRequiredVehicleFuntions()
    {
        this.requiredVehicleFunctionCategory = WbVehicleFunctionCategory.TransportGoods;
        this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.TransportGoods_Rank1;
        // Only a custom mission location supplies a working height, taken from the custom
        // position's y value.
        if (this.locationName == WbLocationName.Mission && this.locationType == WbLocationType.Custom)
        {
            this.workingHeight = this.customPosition.y;
        }
    }

    public override void onEditorSave()
    {
        updateRequiredVehicleFuntions();
    }

    /// <summary>
    /// ShowIfTrue uses this to show the custom transform fields when either the name or the type is
    /// Custom.
    /// </summary>
    public bool checkCustom()
    {
        return locationName == WbLocationName.Custom || locationType == WbLocationType.Custom;
    }

    public bool cargoSourceSelection()
    {
        return cargoSource == WbMissionConditionCargoSource.Custom;
    }

    public override void onEditorUpdate()
    {
        // Once the inspector is closed, the helper collider object is destroyed and the creation
        // flag is reset.
        if (!isOpendInEditorInspector)
        {
            if (editorBoxCollier != null)
            {
                UnityEngine.Object.DestroyImmediate(editorBoxCollier.gameObject);
            }
            boxColliderCreated = false;
            return;
        }
        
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
        if (this.setValuesToBoxCollider)
        {
            if (this.editorBoxCollier != null)
            {
                this.editorBoxCollier.center = this.customPosition;
                this.editorBoxCollier.size = this.customScale;
                this.editorBoxCollier.transform.localPosition = this.customPosition;
                this.editorBoxCollier.transform.localRotation = Quaternion.Euler(this.customRotation);
            }
            this.setValuesToBoxCollider = false;
            WbMissionEditorHelper.setDirty(this.editorBoxCollier);
            WbMissionEditorHelper.repaintSceneView();
        }
    }

    public void OnSceneGUI()
    {
        // Runs only in edit mode, so the helper collider is never created during play.
        if (UnityEngine.Application.isPlaying)
        {
            return;
        }

        // The helper collider exists only for a Mission name with a Custom type; any other setting
        // destroys it at the end of this method.
        if (locationType == WbLocationType.Custom && locationName == WbLocationName.Mission)
        {
            if (editorBoxCollier == null)
            {
                boxColliderCreated = true;
                // Reuses an existing child named DeliverCargo so that repeated scene passes do not
                // stack duplicates.
                Transform trigger = transform.FindChild("DeliverCargo");
                if (trigger == null)
                {
                    trigger = new GameObject("DeliverCargo").transform;
                    trigger.parent = transform;
                    trigger.ResetLocal();
                    editorBoxCollier = trigger.gameObject.GetOrAddComponent<BoxCollider>();
                    // Only a newly created collider is made a trigger; an existing child keeps its
                    // setting.
                    editorBoxCollier.isTrigger = true;

                }
                else
                {
                    editorBoxCollier = trigger.gameObject.GetOrAddComponent<BoxCollider>();
                }


                editorBoxCollier.center = customPosition;
                editorBoxCollier.size = customScale;
                editorBoxCollier.transform.localPosition = customPosition;
                editorBoxCollier.transform.localRotation = Quaternion.Euler(customRotation);
            }
            else
            {
                if (this.isOpendInEditorInspector)
                {
                    if (this.boxColliderCreated)
                    {
                        // Selects the newly created collider once so it can be edited in the scene
                        // straight away.
                        WbMissionEditorHelper.selectObject(this.editorBoxCollier.gameObject);
                        this.boxColliderCreated = false;
                    }

                    // While it is being edited, the center and scale are held at their defaults,
                    // so the transform alone carries position and rotation, and the size carries
                    // scale.
                    if (this.editorBoxCollier.center != Vector3.zero)
                    {
                        this.editorBoxCollier.center = Vector3.zero;
                    }

                    if (this.editorBoxCollier.transform.localScale != Vector3.one)
                    {
                        this.editorBoxCollier.transform.localScale = Vector3.one;
                    }
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(this.editorBoxCollier.gameObject);
                    WbMissionEditorHelper.selectObject(null);
                }
            }
        }
        else
        {
            if (editorBoxCollier != null)
            {
                UnityEngine.Object.DestroyImmediate(editorBoxCollier.gameObject);
            }
        }
    }
}
