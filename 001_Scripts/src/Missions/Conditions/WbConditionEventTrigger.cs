/*
 * Completes once a named event fires. For cargo connect events, the event's cargoID parameter must
 * also match the configured id. The flag stays set once raised.
 */
using UnityEngine;

[Description("Listen to a specific Event. Trigger when Event is fired.", "")]
public class WbConditionEventTrigger : WbMissionCondition
{
    private bool eventFired = false;
    public bool isCargoConnectEvent;
    [ShowIfTrue("showCargoID")]
    public string cargoID;
    public string eventName = "connectTrailer";

    public WbConditionEventTrigger()
    {
    }

    public override void initCondition()
    {
        // The handler is an anonymous delegate registered on every init. onRestore calls init
        // again for an active condition so the subscription exists after a restore.
        WbEventManager.subscribeEvent(this.eventName, delegate(WbEventParameter parameter) {
            if (!this.isCargoConnectEvent)
            {
                this.eventFired = true;
                return;
            }
            if (parameter.getValue<string>("cargoID") == this.cargoID)
            {
                this.eventFired = true;
            }
        });
    }

    public override bool checkCondition()
    {
        return this.eventFired;
    }

    public override void onRestore()
    {
        base.onRestore();
        if (base.state == WbMissionConditionState.Active)
        {
            this.initCondition();
        }
    }

    public bool showCargoID()
    {
        return this.isCargoConnectEvent;
    }
}
