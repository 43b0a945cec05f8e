/*
 * Base for events tied to a location. Subclasses subscribe enter and exit delegates to
 * WbEventManager under names built from an event id, registerEvent adds the event to its
 * WbLocation, and the fire methods raise those named events. unregisterEvent undoes both steps, so
 * registerEvent must have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class WbLocationEvent
{
    public WbLocationEventType eventType = WbLocationEventType.Undefined;

    protected WbEventManager.WbOnEventTrigger onEnterTrigger = null;
    protected WbEventManager.WbOnEventTrigger onExitTrigger = null;

    //EventNames
    protected string onEnterEventName = string.Empty;
    protected string onExitEventName = string.Empty;
    protected string eventId = string.Empty;

    protected WbLocation location = null;

    /// <summary>
    /// DelayedCheckIDs hands this list out by reference, so entries that callers add or remove
    /// directly switch DelayedCheckActive.
    /// </summary>
    private List<string> delayedCheckIDs = new List<string>();

    public bool DelayedCheckActive
    {
        get
        {
            if (DelayedCheckIDs.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    public List<string> DelayedCheckIDs
    {
        get
        {
            return delayedCheckIDs;
        }
    }

    public void registerEvent(WbLocation location)
    {
        this.location = location;
        this.location.addLocationEvent(this);
    }

    public void unregisterEvent()
    {
        clearEventTrigger();
        this.location.removeLocationEvent(this);
    }

    /// <summary>
    /// Unsubscribes a side only when both its name and its delegate are set; a side that was never
    /// subscribed is skipped.
    /// </summary>
    protected void clearEventTrigger()
    {
        if (!string.IsNullOrEmpty(onEnterEventName) && onEnterTrigger != null)
        {
            WbEventManager.unsubscribeEvent(onEnterEventName, onEnterTrigger);
        }
        if (!string.IsNullOrEmpty(onExitEventName) && onExitTrigger != null)
        {
            WbEventManager.unsubscribeEvent(onExitEventName, onExitTrigger);
        }
    }

    public void fireEnterEvent(WbEventParameter para)
    {
        // An empty name logs an error. A set name with a null delegate fires nothing and logs
        // nothing, though the shown subclasses always set both together.
        if (!string.IsNullOrEmpty(onEnterEventName))
        {
            if (onEnterTrigger != null)
            {
                WbEventManager.fireEvent(onEnterEventName, para);
            }
        }
        else
        {
            Debug.LogError("Couldn't fire EnterEvent: EventTrigger not defined!");
        }
    }

    public void fireExitEvent(WbEventParameter para)
    {
        if (!string.IsNullOrEmpty(onExitEventName))
        {
            if (onExitTrigger != null)
            {
                WbEventManager.fireEvent(onExitEventName, para);
            }
        }
        else
        {
            Debug.LogError("Couldn't fire ExitEvent: EventTrigger not defined!");
        }
    }
}
