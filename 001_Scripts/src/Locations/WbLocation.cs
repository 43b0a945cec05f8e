/*
 * Tracks a place in the world through a trigger collider. It records which cargo objects are
 * inside and fires the matching cargo location events after a short delay. There are three setup
 * paths. init prepares a placed location and its child activities; initCustomLocation and
 * initSiteLocation build a trigger for locations created at runtime. addLocationEvent and
 * removeLocationEvent change one event list, and FixedUpdate copies it into a second list that the
 * trigger callbacks iterate. Each enter or exit starts a coroutine that waits locationEventDelay
 * seconds and then fires only if the object is still inside, or still outside. onStore and
 * onRestore persist only the discovered flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WbLocation : WbRestorableObject
{
    public WbLocationName locationName = WbLocationName.Undefined;
    public WbLocationType locationType = WbLocationType.Undefined;
    public GameObject groupTriggerCollider;
    public BoxCollider triggerCollider;
    /// <summary>
    /// Created by initSiteLocation when the site offset is positive; it is placed at this
    /// location's origin.
    /// </summary>
    private Transform playerSpaceHelper;
    private bool playerSpaceHelperActive = false;
    /// <summary>
    /// Set by initSiteLocation, either from sidewalkDistance or from the construction site size.
    /// </summary>
    private float playerSpaceSiteOffset = 0f;
    public int activeEvents = 0;
    public bool locationDiscovered = false;
    public List<string> vehiclesOnSite = new List<string>();
    public List<WbCargoObject> cargoObjectsOnSite = new List<WbCargoObject>();
    public List<Transform> parkingSpaces = new List<Transform>();
    public List<Transform> playerSpaces = new List<Transform>();
    public List<Transform> cargoSpaces = new List<Transform>();
    public List<Transform> navigationTargets = new List<Transform>();
    /// <summary>
    /// The number of seconds each delayed enter or exit coroutine waits before checking whether the
    /// object is still inside or outside.
    /// </summary>
    private float locationEventDelay = 0.5f;

    private bool triggerActive = false;
    private bool initialized = false;
    /// <summary>
    /// addLocationEvent and removeLocationEvent change activeLocationEvents. The trigger callbacks
    /// iterate internalLocationEvents, which is changed only in FixedUpdate, so it is not modified
    /// while OnTriggerEnter or OnTriggerExit loops over it.
    /// </summary>
    private List<WbLocationEvent> activeLocationEvents = new List<WbLocationEvent>();
    private List<WbLocationEvent> internalLocationEvents = new List<WbLocationEvent>();
    private string customLocationId = string.Empty;

    public bool isJumpable = true;

    public string LocationId
    {
        get { return customLocationId; }
        set { customLocationId = value; }
    }

    public bool LocationDiscovered
    {
        get { return locationDiscovered; }
        set { }
    }

    public bool IsJumpable
    {
        get { return isJumpable; }
    }

    public void FixedUpdate()
    {
        // Nothing is synchronized until one of the init methods has run and a trigger group
        // exists.
        if (!initialized || !triggerActive)
        {
            return;
        }

        // The copy is rebuilt only when the two counts differ. A single add or remove changes the
        // count, so the copy catches up on the next physics step.
        if (activeLocationEvents.Count != internalLocationEvents.Count)
        {
            internalLocationEvents.Clear();
            internalLocationEvents.AddRange(activeLocationEvents);
        }
    }

    /// <summary>
    /// Registers the object with false as the argument, activates the trigger, then hands this
    /// location to every WbLocationActivity on this object or its children. Each activity therefore
    /// has its location before its own init runs. FixedUpdate starts working only after initialized
    /// is set at the end.
    /// </summary>
    public void init()
    {
        registerObject(false);
        activateTriggerCollider();

        WbLocationActivity[] activities = GetComponentsInChildren<WbLocationActivity>();
        foreach (WbLocationActivity activity in activities)
        {
            activity.setupLocation(this);
        }

        initialized = true;
    }

    /// <summary>
    /// Turns this component into a custom location with the given id. Its trigger box is centered
    /// on the trigger object's origin and has the given size. The location counts as discovered at
    /// once.
    /// </summary>
    public void initCustomLocation(string locationId, Vector3 scale)
    {
        locationName = WbLocationName.Custom;
        locationType = WbLocationType.Custom;
        LocationId = locationId;

        // Creates the trigger child only when none is assigned; it goes on the LocationTrigger
        // layer with a zero local pose.
        if (groupTriggerCollider == null)
        {
            groupTriggerCollider = new GameObject("LocationTrigger");
            groupTriggerCollider.layer = LayerMask.NameToLayer("LocationTrigger");
            groupTriggerCollider.transform.parent = this.transform;
            groupTriggerCollider.transform.localPosition = Vector3.zero;
            groupTriggerCollider.transform.localRotation = Quaternion.identity;
        }

        // Unlike initSiteLocation, no center offset is set here, so the box sits on the trigger
        // child's origin.
        triggerCollider = groupTriggerCollider.AddComponent<BoxCollider>();
        triggerCollider.size = scale;
        triggerCollider.isTrigger = true;

        gameObject.layer = LayerMask.NameToLayer("LocationTrigger");

        activateTriggerCollider();

        locationDiscovered = true;

        initialized = true;
    }

    public void initSiteLocation(string locationId, Vector3 scale, Vector3 offset, WbConstructionSiteSize cSiteSize, float sidewalkDistance)
    {
        locationName = WbLocationName.Mission;
        locationType = WbLocationType.Custom;
        LocationId = locationId;

        // A positive sidewalkDistance takes priority over the size table. For example, a
        // sidewalkDistance of 0 with _30X50 gives 30.5, while 3 with any size gives 3. Undefined
        // and unlisted sizes leave the previous value, which is 0 on a fresh component.
        if (sidewalkDistance > 0)
        {
            playerSpaceSiteOffset = sidewalkDistance;
        }
        else
        {
            switch (cSiteSize)
            {
                case WbConstructionSiteSize.Undefined:
                    break;
                case WbConstructionSiteSize._20X20:
                    playerSpaceSiteOffset = 20.5f;
                    break;
                case WbConstructionSiteSize._20X30:
                    playerSpaceSiteOffset = 20.5f;
                    break;
                case WbConstructionSiteSize._30X50:
                    playerSpaceSiteOffset = 30.5f;
                    break;
                case WbConstructionSiteSize._40X40:
                    playerSpaceSiteOffset = 40.5f;
                    break;
                case WbConstructionSiteSize._10X25:
                    playerSpaceSiteOffset = 10.5f;
                    break;
                case WbConstructionSiteSize.Bridge:
                    playerSpaceSiteOffset = 163f;
                    break;
                default:
                    break;
            }
        }

        // The helper is built only when the offset ends up positive, and it is created once and
        // then reused on later calls.
        if (playerSpaceSiteOffset > 0)
        {
            playerSpaceHelperActive = true;
            if (playerSpaceHelper == null)
            {
                playerSpaceHelper = new GameObject("PlayerSpaceHelper").transform;
                playerSpaceHelper.parent = transform;
                playerSpaceHelper.localPosition = Vector3.zero;
                playerSpaceHelper.localRotation = Quaternion.identity;
            }
        }

        if (groupTriggerCollider == null)
        {
            groupTriggerCollider = new GameObject("LocationTrigger");
            groupTriggerCollider.layer = LayerMask.NameToLayer("LocationTrigger");
            groupTriggerCollider.transform.parent = this.transform;
            groupTriggerCollider.transform.localPosition = Vector3.zero;
            groupTriggerCollider.transform.localRotation = Quaternion.identity;
        }

        triggerCollider = groupTriggerCollider.AddComponent<BoxCollider>();
        triggerCollider.size = scale;
        // The offset moves the box center, so the trigger does not have to be centered on the
        // location's transform.
        triggerCollider.center = offset;
        triggerCollider.isTrigger = true;

        gameObject.layer = LayerMask.NameToLayer("LocationTrigger");

        activateTriggerCollider();

        locationDiscovered = true;

        initialized = true;
    }

    /// <summary>
    /// Duplicates are allowed. Adding the same event twice leaves two entries and activeEvents at
    /// 2; one removeLocationEvent then leaves one entry and 1. The trigger is switched on if it was
    /// off.
    /// </summary>
    public void addLocationEvent(WbLocationEvent locEvent)
    {
        activeLocationEvents.Add(locEvent);

        if (!triggerActive)
            activateTriggerCollider();
        activeEvents++;
    }

    public void removeLocationEvent(WbLocationEvent locEvent)
    {
        // activeEvents is decremented only when the event was actually listed, so removing an
        // unknown event changes nothing.
        if (activeLocationEvents.Contains(locEvent))
        {
            activeLocationEvents.Remove(locEvent);
            activeEvents--;
        }
    }

    /// <summary>
    /// triggerActive reflects whether a trigger group exists. Without one, FixedUpdate keeps
    /// returning early and the event copy is never refreshed.
    /// </summary>
    void activateTriggerCollider()
    {
        if (groupTriggerCollider != null)
        {
            groupTriggerCollider.SetActive(true);
            triggerActive = true;
        }
        else
        {
            triggerActive = false;
        }
    }

    /// <summary>
    /// vehiclesOnSite holds GUID strings compared by value; removing a GUID that is not listed does
    /// nothing.
    /// </summary>
    public bool ContainsMachine(string vehicleGUID)
    {
        return vehiclesOnSite.Contains(vehicleGUID);
    }

    public void RemoveMachine(string vehicleGUID)
    {
        vehiclesOnSite.Remove(vehicleGUID);
    }

    // cargo objects entering or leaving the location trigger fire the enter and exit events of the location events that ask for them
    public static WbCargoObject cargoObjectOf(Collider other)
    {
        // Checks the collider's own transform first, then each parent in turn, and stops at the
        // first WbCargoObject it finds. It returns null once it passes the root without finding
        // one.
        WbCargoObject cargoObject = null;
        for (Transform t = other.transform; t != null && cargoObject == null; t = t.parent)
        {
            cargoObject = t.GetComponent<WbCargoObject>();
        }
        return cargoObject;
    }

    public void OnTriggerEnter(Collider other)
    {
        WbCargoObject cargoObject = cargoObjectOf(other);
        // Skips colliders that have no cargo ancestor, and skips any further collider of an object
        // already inside. An object with two colliders is therefore added once and fires its enter
        // events once.
        if (cargoObject == null || cargoObjectsOnSite.Contains(cargoObject))
        {
            return;
        }
        cargoObjectsOnSite.Add(cargoObject);
        foreach (WbLocationEvent locEvent in internalLocationEvents)
        {
            if (isCargoEvent(locEvent, cargoObject))
            {
                StartCoroutine(delayedCargoEnterEvent(cargoObject, locEvent, cargoEventParameter(cargoObject)));
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        WbCargoObject cargoObject = cargoObjectOf(other);
        // Remove returns false for objects that were never added, so exit events fire only for
        // objects recorded on entry. The first collider to leave removes the object, even if
        // another of its colliders is still inside.
        if (cargoObject == null || !cargoObjectsOnSite.Remove(cargoObject))
        {
            return;
        }
        foreach (WbLocationEvent locEvent in internalLocationEvents)
        {
            if (isCargoEvent(locEvent, cargoObject))
            {
                StartCoroutine(delayedCargoExitEvent(cargoObject, locEvent, cargoEventParameter(cargoObject)));
            }
        }
    }

    bool isCargoEvent(WbLocationEvent locEvent, WbCargoObject cargoObject)
    {
        WbLocationEventCargo cargoEvent = locEvent as WbLocationEventCargo;
        // An event qualifies only if it is a WbLocationEventCargo, and each check applies only
        // when its flag is set. With checkId on and checkType off, only the cargo whose CargoID
        // equals cargoObjectId matches, whatever its type. With both flags off, every cargo object
        // matches.
        return cargoEvent != null && (!cargoEvent.checkId || cargoEvent.cargoObjectId == cargoObject.CargoID) && (!cargoEvent.checkType || cargoEvent.cargoObjectType == cargoObject.cargoObjectType);
    }

    WbEventParameter cargoEventParameter(WbCargoObject cargoObject)
    {
        // The parameter is built when the trigger fires, so it carries the id and the object as
        // they were at that moment.
        WbEventParameter eventPara = new WbEventParameter();
        eventPara.addParameter("cargoID", cargoObject.CargoID);
        eventPara.addParameter("cargoObject", cargoObject);
        return eventPara;
    }

    IEnumerator delayedVehicleEnterEvent(string vehicleGUID, WbLocationEvent locEvent, WbEventParameter eventPara)
    {
        locEvent.DelayedCheckIDs.AddIfNotContained(vehicleGUID);
        yield return new WaitForSeconds(locationEventDelay);

        if (locEvent != null && vehiclesOnSite.Contains(vehicleGUID))
        {
            locEvent.fireEnterEvent(eventPara);
        }

        locEvent.DelayedCheckIDs.Remove(vehicleGUID);
    }

    /// <summary>
    /// Adds the GUID to DelayedCheckIDs for the duration of the wait. The enter event fires only if
    /// the object still exists and is still listed after the delay. For example, cargo that enters
    /// and leaves within 0.3 s fires no enter event, but its exit event still fires once its own
    /// delay ends.
    /// </summary>
    IEnumerator delayedCargoEnterEvent(WbCargoObject cargoObject, WbLocationEvent locEvent, WbEventParameter eventPara)
    {
        locEvent.DelayedCheckIDs.AddIfNotContained(cargoObject.CargoGUID);
        yield return new WaitForSeconds(locationEventDelay);

        if (locEvent != null && cargoObject != null && cargoObjectsOnSite.Contains(cargoObject))
        {
            locEvent.fireEnterEvent(eventPara);
        }

        locEvent.DelayedCheckIDs.Remove(cargoObject.CargoGUID);
    }

    IEnumerator delayedVehicleExitEvent(string vehicleGUID, WbLocationEvent locEvent, WbEventParameter eventPara)
    {
        locEvent.DelayedCheckIDs.AddIfNotContained(vehicleGUID);
        yield return new WaitForSeconds(locationEventDelay);

        if (locEvent != null && !vehiclesOnSite.Contains(vehicleGUID))
        {
            locEvent.fireExitEvent(eventPara);
        }

        locEvent.DelayedCheckIDs.Remove(vehicleGUID);
    }

    /// <summary>
    /// Fires if the object was destroyed or is no longer listed after the delay. Cargo that leaves
    /// and re-enters within the delay is listed again by then, so that exit is not fired.
    /// </summary>
    IEnumerator delayedCargoExitEvent(WbCargoObject cargoObject, WbLocationEvent locEvent, WbEventParameter eventPara)
    {
        locEvent.DelayedCheckIDs.AddIfNotContained(cargoObject.CargoGUID);
        yield return new WaitForSeconds(locationEventDelay);

        if (locEvent != null && (cargoObject == null || !cargoObjectsOnSite.Contains(cargoObject)))
        {
            locEvent.fireExitEvent(eventPara);
        }

        locEvent.DelayedCheckIDs.Remove(cargoObject.CargoGUID);
    }

    /// <summary>
    /// The stored value is applied only when present, so a location saved while undiscovered keeps
    /// its current value.
    /// </summary>
    public override void onRestore()
    {
        if (hasParameter("locationDiscovered"))
        {
            locationDiscovered = getParameter<bool>("locationDiscovered");
        }
    }

    /// <summary>
    /// The flag is written only when true, which is why onRestore has to tolerate the parameter
    /// being missing.
    /// </summary>
    public override void onStore()
    {
        if (locationDiscovered)
        {
            addParameter("locationDiscovered", locationDiscovered);
        }
    }
}
