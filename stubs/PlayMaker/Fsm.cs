// Stand-in for PlayMaker's Fsm (HutongGames.PlayMaker): a finite state machine with named states, the
// transitions between them on named events (and global transitions from any state), a start state and
// variables by name. It is built in code (AddState, AddTransition, AddGlobalTransition, AddVariable,
// StartState) and run by its PlayMakerFSM component on the engine's frames.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        private string name = "FSM";
        private string startState;
        private FsmState[] states = new FsmState[0];
        private FsmTransition[] globalTransitions = new FsmTransition[0];
        private FsmVariables variables = new FsmVariables();

        [NonSerialized] private MonoBehaviour owner;
        [NonSerialized] private FsmState activeState;
        [NonSerialized] private FsmState previousActiveState;
        [NonSerialized] private bool started;
        [NonSerialized] private bool finished;
        [NonSerialized] private bool exiting;

        /// <summary>Raised with the new state each time the FSM enters a state.</summary>
        public event Action<FsmState> StateChanged;

        public string Name { get { return name; } set { name = value; } }
        public MonoBehaviour Owner { get { return owner; } }
        public GameObject GameObject { get { return owner == null ? null : owner.gameObject; } }
        public string OwnerName { get { return owner == null ? "" : owner.name; } }
        public FsmState[] States { get { return states; } }
        public FsmVariables Variables { get { return variables; } }
        /// <summary>The state the FSM enters when it starts: the first state added unless set.</summary>
        public string StartState { get { return startState; } set { startState = value; } }
        public FsmState ActiveState { get { return activeState; } }
        public string ActiveStateName { get { return activeState == null ? "" : activeState.Name; } }
        public FsmState PreviousActiveState { get { return previousActiveState; } }
        /// <summary>The FSM reached a finished state that no transition leads out of, and left it.</summary>
        public bool Finished { get { return finished; } }

        // ---- building ----
        public FsmState AddState(string stateName, params FsmStateAction[] actions)
        {
            var state = new FsmState(stateName);
            foreach (FsmStateAction a in actions) state.AddAction(a);
            states = states.Concat(new[] { state }).ToArray();
            if (startState == null) startState = stateName;
            state.Init(this);
            if (owner != null) foreach (FsmStateAction a in actions) PrepareAction(a);
            return state;
        }

        public FsmTransition AddTransition(string fromState, string eventName, string toState)
        {
            GetState(fromState).AddTransition(eventName, toState);
            return GetState(fromState).FindTransition(eventName);
        }

        public FsmTransition AddGlobalTransition(string eventName, string toState)
        {
            var t = new FsmTransition(eventName, toState);
            globalTransitions = globalTransitions.Concat(new[] { t }).ToArray();
            return t;
        }

        public T AddVariable<T>(T variable) where T : NamedVariable { return variables.AddVariable(variable); }

        public FsmState GetState(string stateName) { return states.FirstOrDefault(s => s.Name == stateName); }

        // ---- variables ----
        public FsmBool GetFsmBool(string varName) { return variables.GetFsmBool(varName); }
        public FsmInt GetFsmInt(string varName) { return variables.GetFsmInt(varName); }
        public FsmObject GetFsmObject(string varName) { return variables.GetFsmObject(varName); }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }

        // ---- running ----
        /// <summary>Links the states and actions to this FSM and its owner, as loading an FSM asset does.</summary>
        internal void Init(MonoBehaviour fsmOwner)
        {
            owner = fsmOwner;
            foreach (FsmState s in states)
            {
                s.Init(this);
                foreach (FsmStateAction a in s.Actions) PrepareAction(a);
            }
        }

        /// <summary>
        /// As PlayMaker's loading does: an action's variable fields left empty get a variable, and a
        /// variable field (an owner-default's GameObject too) that names one of the FSM's variables is
        /// that variable.
        /// </summary>
        private void PrepareAction(FsmStateAction action)
        {
            for (Type t = action.GetType(); t != typeof(FsmStateAction); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (typeof(NamedVariable).IsAssignableFrom(ft) || ft == typeof(FsmOwnerDefault))
                        f.SetValue(action, Bind(f.GetValue(action) ?? Activator.CreateInstance(ft)));
                    else if (ft.IsArray && typeof(NamedVariable).IsAssignableFrom(ft.GetElementType()))
                    {
                        Array arr = (Array)f.GetValue(action) ?? Array.CreateInstance(ft.GetElementType(), 0);
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(Bind(arr.GetValue(i) ?? Activator.CreateInstance(ft.GetElementType())), i);
                        f.SetValue(action, arr);
                    }
                }
        }

        private object Bind(object value)
        {
            var owner = value as FsmOwnerDefault;
            if (owner != null) owner.GameObject = (FsmGameObject)Bind(owner.GameObject ?? new FsmGameObject());
            var v = value as NamedVariable;
            if (v == null || !v.UseVariable) return value;
            return variables.Find(v.Name, v.GetType()) ?? value;
        }

        /// <summary>Enters the start state.</summary>
        public void Start()
        {
            if (started || states.Length == 0) return;
            Init(owner);
            started = true;
            finished = false;
            previousActiveState = null;
            SwitchState(GetState(startState));
        }

        /// <summary>Leaves the active state (its actions' OnExit) and stops.</summary>
        public void Stop()
        {
            started = false;
            if (activeState == null) return;
            FsmState s = activeState;
            ExitState(s);
            previousActiveState = s;
            activeState = null;
        }

        /// <summary>A frame: OnUpdate for each unfinished action, then FINISHED once all have finished.</summary>
        public void Update()
        {
            FsmState s = activeState;
            if (s == null) return;
            s.Update();
            CheckFinished(s);
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        /// <summary>Takes the global transition or the active state's transition on that event, if any.</summary>
        public void Event(string eventName)
        {
            if (activeState == null || exiting || string.IsNullOrEmpty(eventName)) return;
            FsmTransition t = globalTransitions.FirstOrDefault(x => x.EventName == eventName) ?? activeState.FindTransition(eventName);
            if (t == null) return;
            FsmState to = GetState(t.ToState);
            if (to == null)
            {
                Debug.LogError("FSM " + OwnerName + " : " + name + ": no state named " + t.ToState);
                return;
            }
            SwitchState(to);
        }

        /// <summary>Sends the event to every running FSM, this one included.</summary>
        public void BroadcastEvent(string eventName)
        {
            foreach (PlayMakerFSM f in UnityEngine.Object.FindObjectsOfType<PlayMakerFSM>()) f.Fsm.Event(eventName);
        }

        private void ExitState(FsmState s)
        {
            exiting = true;
            try { s.Exit(); }
            finally { exiting = false; }
        }

        private void SwitchState(FsmState to)
        {
            FsmState from = activeState;
            if (from != null) ExitState(from);
            previousActiveState = from;
            activeState = to;
            StateChanged?.Invoke(to);
            if (activeState != to) return;
            to.Enter();
            CheckFinished(to);
        }

        private void CheckFinished(FsmState s)
        {
            if (activeState != s) return;
            s.AdvanceSequence();
            if (activeState != s || s.finishedSent || !s.AllFinished) return;
            s.finishedSent = true;
            Event(FsmEvent.Finished);
            if (activeState != s || s.Transitions.Length > 0 || globalTransitions.Length > 0) return;
            ExitState(s);
            previousActiveState = s;
            activeState = null;
            started = false;
            finished = true;
        }
    }
}
