public class WbTimedEvent {

    public string eventName;
    public float time;

    public WbEventManager.WbOnEventTrigger trigger;

}
