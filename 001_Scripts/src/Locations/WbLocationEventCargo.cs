/*
 * Location event that reacts to cargo, matched either by a single cargo object id or by a cargo
 * object type. Each constructor sets the matching check flag, subscribes the given enter and exit
 * delegates, and then registers with the location. A missing id or an Undefined type is logged as
 * an error, but construction still goes on with that value.
 */
using UnityEngine;

public class WbLocationEventCargo : WbLocationEvent
{
    public bool checkId = false;

    public bool checkType = false;

    public string cargoObjectId = string.Empty;
    public WbCargoObjectType cargoObjectType = WbCargoObjectType.Undefined;

    public WbLocationEventCargo(string eventId, string cargoId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
    {
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventCargo couldn't be created! EventId not set!");
        }
        // eventId is set before initEvent because initEvent builds the subscribed names from it;
        // for example, the id "crate1" gives "crate1_onEnterTrigger" and "crate1_onExitTrigger".
        this.eventId = eventId;
        this.eventType = WbLocationEventType.Cargo;

        initEvent(cargoId, onEnterTrigger, onExitTrigger);
        // Registration comes last, so the location only receives an event whose filter and
        // triggers are already set.
        registerEvent(location);
    }

    public WbLocationEventCargo(string eventId, WbCargoObjectType cargoType, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
    {
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventCargo couldn't be created! EventId not set!");
        }
        this.eventId = eventId;
        this.eventType = WbLocationEventType.Cargo;
        
        initEvent(cargoType, onEnterTrigger, onExitTrigger);
        registerEvent(location);
    }

    protected void initEvent(string cargoId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        if (string.IsNullOrEmpty(cargoId))
        {
            Debug.LogError("LocationEventCargo couldn't be initialized! CargoId not set!");
        }
        this.cargoObjectId = cargoId;
        // Only checkId is set here and checkType stays false, so one instance never enables both
        // filters.
        this.checkId = true;

        // A null delegate leaves its event name empty, so clearEventTrigger skips it and a later
        // fire on that side logs an error instead of firing.
        if (onEnterTrigger != null)
        {
            this.onEnterEventName = eventId + "_onEnterTrigger";
            this.onEnterTrigger = onEnterTrigger;
            WbEventManager.subscribeEvent(onEnterEventName, onEnterTrigger);
        }

        if (onExitTrigger != null)
        {
            this.onExitEventName = eventId + "_onExitTrigger";
            this.onExitTrigger = onExitTrigger;
            WbEventManager.subscribeEvent(onExitEventName, onExitTrigger);
        }

    }

    protected void initEvent(WbCargoObjectType cargoType, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        if (cargoType == WbCargoObjectType.Undefined)
        {
            Debug.LogError("LocationEventCargo couldn't be initialized! CargoObjectType not set!");
        }
        this.cargoObjectType = cargoType;
        this.checkType = true;

        if (onEnterTrigger != null)
        {
            this.onEnterEventName = eventId + "_onEnterTrigger";
            this.onEnterTrigger = onEnterTrigger;
            WbEventManager.subscribeEvent(onEnterEventName, onEnterTrigger);
        }

        if (onExitTrigger != null)
        {
            this.onExitEventName = eventId + "_onExitTrigger";
            this.onExitTrigger = onExitTrigger;
            WbEventManager.subscribeEvent(onExitEventName, onExitTrigger);
        }
    }
}
