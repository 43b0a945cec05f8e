/*
 * Location event filtered by character. A non-empty character id turns on the id check, while an
 * empty or null id leaves checkId false. The enter and exit delegates are subscribed under names
 * built from the event id before the event registers with its location.
 */
using UnityEngine;

public class WbLocationEventCharacter : WbLocationEvent
{
    public string characterId = string.Empty;
    public bool checkId = false;
	
	public WbLocationEventCharacter(string eventId, string characterId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger, WbLocation location)
	{
        if (string.IsNullOrEmpty(eventId))
        {
            Debug.LogError("LocationEventCharacter couldn't be created! EventId not set!");
        }
        // Assigned before initEvent, which appends "_onEnterTrigger" or "_onExitTrigger" to it.
        this.eventId = eventId;

        this.eventType = WbLocationEventType.Character;

        initEvent(characterId, onEnterTrigger, onExitTrigger);
        registerEvent(location);
	}
	
    protected void initEvent(string characterId, WbEventManager.WbOnEventTrigger onEnterTrigger, WbEventManager.WbOnEventTrigger onExitTrigger)
    {
        // Unlike the cargo and vehicle events, an empty id here is not logged; it only turns the
        // id check off.
        if (string.IsNullOrEmpty(characterId))
        {
            this.characterId = string.Empty;
            this.checkId = false;
        }
        else
        {
            this.characterId = characterId;
            this.checkId = true;
        }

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
