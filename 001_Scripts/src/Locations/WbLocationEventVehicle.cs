/*
 * Location event filtered by vehicle, either by one vehicle id or by a vehicle function made of
 * category, subcategory and working height. Each of the three constructors stores eventId first,
 * picks one initEvent overload that sets checkId or checkType, and subscribes any non-null
 * delegates under "<eventId>_onEnterTrigger" or "<eventId>_onExitTrigger". The constructor then
 * registers with the location. Two events created with the same eventId therefore share the same
 * subscribed event names.
 */
using UnityEngine;

public class WbLocationEventVehicle : WbLocationEvent
{
    /// <summary>
    /// Only meaningful when checkType is true; the id constructor leaves it untouched.
    /// </summary>
    public WbVehicleFunction vehicleFunction;
    public bool checkId = false;
    public bool checkType = false;
    public string vehicleId = string.Empty;

    public WbLocationEventVehicle(string eventId, string vehicleId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
    {
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventVehicle couldn't be created! EventId not set!");
        }
        this.eventId = eventId;
        this.eventType = WbLocationEventType.Vehicle;

        initEvent(vehicleId, onEnterTrigger, onExitTrigger);
        // Registration comes last, so the location gets an event whose filter and subscriptions
        // are complete.
        registerEvent(location);
    }

    /// <summary>
    /// Short form of the function filter: initEvent wraps the category pair into a
    /// WbVehicleFunction with working height 0.
    /// </summary>
    public WbLocationEventVehicle(string eventId, WbVehicleFunctionCategory vehicleFunctionCategory, WbVehicleFunctionSubCategory vehicleFunctionSubCategory, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
    {
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventVehicle couldn't be created! EventId not set!");
        }
        this.eventId = eventId;
        this.eventType = WbLocationEventType.Vehicle;

        initEvent(vehicleFunctionCategory, vehicleFunctionSubCategory, 0.0f, onEnterTrigger, onExitTrigger);
        registerEvent(location);
    }

    public WbLocationEventVehicle(string eventId, WbVehicleFunction vehicleFunction, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
    {
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventVehicle couldn't be created! EventId not set!");
        }
        this.eventId = eventId;
        this.eventType = WbLocationEventType.Vehicle;

        initEvent(vehicleFunction, onEnterTrigger, onExitTrigger);
        registerEvent(location);
    }

    protected void initEvent(string vehicleId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        // A missing id is logged, yet checkId is still set to true and the empty or null value is
        // stored.
        if (string.IsNullOrEmpty(vehicleId))
        {
            Debug.LogError("LocationEventVehicle couldn't be initialized! VehicleId not set!");
        }
        this.vehicleId = vehicleId;
        this.checkId = true;

        // Each trigger side is optional: a null delegate leaves its name empty, so nothing is
        // subscribed and a later fire on that side logs an error.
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

    protected void initEvent(WbVehicleFunctionCategory vehicleFunctionCategory, WbVehicleFunctionSubCategory vehicleFunctionSubCategory, float workingHeight, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        // The working height comes from the caller, and the category constructor passes 0.0f. The
        // DLC content is fixed to None.
        this.vehicleFunction = new WbVehicleFunction(vehicleFunctionCategory, vehicleFunctionSubCategory, workingHeight, WbDLCContent.None);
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

    protected void initEvent(WbVehicleFunction vehicleFunction, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        // The function is stored as given, keeping whatever working height and DLC content it
        // carries; nothing on this path is validated.
        this.vehicleFunction = vehicleFunction;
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
