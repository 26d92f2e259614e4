// Stand-in for PlayMaker's FsmEvent and FsmTransition (HutongGames.PlayMaker): events are known by name;
// a transition leads from a state to another on an event.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmEvent
    {
        private static readonly Dictionary<string, FsmEvent> _events = new Dictionary<string, FsmEvent>();

        private string name;

        private FsmEvent() { }
        public FsmEvent(string name) { this.name = name; }

        public string Name { get { return name; } }

        /// <summary>Sent by a state once all its actions have finished.</summary>
        public static FsmEvent Finished { get { return GetFsmEvent("FINISHED"); } }

        public static FsmEvent GetFsmEvent(string name)
        {
            FsmEvent e;
            if (!_events.TryGetValue(name, out e)) _events[name] = e = new FsmEvent(name);
            return e;
        }

        public override string ToString() { return name; }
    }

    [Serializable]
    public class FsmTransition
    {
        private string eventName;
        private string toState;

        private FsmTransition() { }
        public FsmTransition(string eventName, string toState) { this.eventName = eventName; this.toState = toState; }

        public string EventName { get { return eventName; } }
        public string ToState { get { return toState; } }
    }
}
