using System.Collections.Generic;

public class WbEventManager {
    public static WbEventManager instance = null;

    public void Awake() {
        instance = this;
    }

    public delegate void WbOnEventTrigger(WbEventParameter parameter);

    public static Dictionary<string, List<WbOnEventTrigger>> eventTrigger = new Dictionary<string, List<WbOnEventTrigger>>();
    public static Dictionary<string, List<WbOnEventTrigger>> oneShotEventTrigger = new Dictionary<string, List<WbOnEventTrigger>>();

    public static void clearData() {
        eventTrigger = new Dictionary<string, List<WbOnEventTrigger>>();
        oneShotEventTrigger = new Dictionary<string, List<WbOnEventTrigger>>();
    }


    public static void subscribeEvent(string eventName, WbOnEventTrigger trigger) {
        if (!eventTrigger.ContainsKey(eventName)) {
            eventTrigger.Add(eventName, new List<WbOnEventTrigger>());
        }

        if (!eventTrigger[eventName].Contains(trigger)) {
            eventTrigger[eventName].Add(trigger);
        }
    }

    public static void unsubscribeEvent(string eventName, WbOnEventTrigger trigger) {
        if (eventTrigger.ContainsKey(eventName) && eventTrigger[eventName].Contains(trigger)) {
            eventTrigger[eventName].Remove(trigger);
        }
    }

    public static void subscribeOneShotEvent(string eventName, WbOnEventTrigger trigger) {
        if (!oneShotEventTrigger.ContainsKey(eventName)) {
            oneShotEventTrigger.Add(eventName, new List<WbOnEventTrigger>());
        }

        if (!oneShotEventTrigger[eventName].Contains(trigger)) {
            oneShotEventTrigger[eventName].Add(trigger);
        }

    }

    public static void fireEvent(string eventName, WbEventParameter parameter=null) {
        if (parameter == null) {
            parameter = new WbEventParameter();
        }

        if (eventTrigger.ContainsKey(eventName)) {
            List<WbOnEventTrigger> copiedList = new List<WbOnEventTrigger>(eventTrigger[eventName]);
            foreach (WbOnEventTrigger trigger in copiedList) {
                if (trigger != null) {
                    trigger(parameter);
                } else {
                    eventTrigger[eventName].Remove(trigger);
                }
            }
        }

        if (oneShotEventTrigger.ContainsKey(eventName)) {
            foreach (WbOnEventTrigger trigger in oneShotEventTrigger[eventName]) {
                if (trigger != null) {
                    trigger(parameter);
                }
            }
            oneShotEventTrigger[eventName].Clear();
        }

    }

}
