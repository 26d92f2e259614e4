// Stand-in for PlayMaker's FsmState (HutongGames.PlayMaker): a named state with its actions, run all at
// once or one after another (a sequence), and its transitions on named events.
using System;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmState
    {
        private string name;
        private bool isSequence;
        private FsmStateAction[] actions = new FsmStateAction[0];
        private FsmTransition[] transitions = new FsmTransition[0];

        [NonSerialized] private Fsm fsm;
        [NonSerialized] private float realStartTime;
        [NonSerialized] private float realExitTime;
        [NonSerialized] internal bool active;
        [NonSerialized] internal bool finishedSent;

        private FsmState() { }
        public FsmState(string name) { this.name = name; }

        public string Name { get { return name; } }
        public Fsm Fsm { get { return fsm; } }
        public FsmStateAction[] Actions { get { return actions; } }
        public FsmTransition[] Transitions { get { return transitions; } }
        /// <summary>The actions run one after another: each is entered when the one before it finishes.</summary>
        public bool IsSequence { get { return isSequence; } set { isSequence = value; } }
        /// <summary>Real time since startup when the state was last entered.</summary>
        public float RealStartTime { get { return realStartTime; } }
        /// <summary>Seconds spent in the state since it was last entered (until it was left).</summary>
        public float StateTime { get { return (active ? Time.realtimeSinceStartup : realExitTime) - realStartTime; } }

        public void AddAction(FsmStateAction action)
        {
            actions = actions.Concat(new[] { action }).ToArray();
            if (fsm != null) action.Init(this);
        }

        public void AddTransition(string eventName, string toState)
        {
            transitions = transitions.Concat(new[] { new FsmTransition(eventName, toState) }).ToArray();
        }

        internal void Init(Fsm owner)
        {
            fsm = owner;
            foreach (FsmStateAction a in actions) a.Init(this);
        }

        internal FsmTransition FindTransition(string eventName) { return transitions.FirstOrDefault(t => t.EventName == eventName); }

        internal bool AllFinished { get { return actions.All(a => a.entered && a.Finished); } }

        /// <summary>Enters the actions (only the first of a sequence); stops if one of them leaves the state.</summary>
        internal void Enter()
        {
            active = true;
            finishedSent = false;
            realStartTime = Time.realtimeSinceStartup;
            foreach (FsmStateAction a in actions) a.ResetFinished();
            foreach (FsmStateAction a in actions)
            {
                if (!active) return;
                a.Enter();
                if (isSequence) return;
            }
        }

        /// <summary>In a sequence, enters the next action while the one before it has finished.</summary>
        internal void AdvanceSequence()
        {
            if (!isSequence) return;
            for (int i = 0; i + 1 < actions.Length && active; i++)
            {
                if (!actions[i].Finished) return;
                if (!actions[i + 1].entered) actions[i + 1].Enter();
            }
        }

        internal void Update()
        {
            foreach (FsmStateAction a in actions)
            {
                if (!active) return;
                if (a.Active) a.OnUpdate();
            }
        }

        internal void Exit()
        {
            active = false;
            realExitTime = Time.realtimeSinceStartup;
            foreach (FsmStateAction a in actions)
            {
                if (!a.entered) continue;
                a.entered = false;
                a.OnExit();
            }
        }
    }
}
