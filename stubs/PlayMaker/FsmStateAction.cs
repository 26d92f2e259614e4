// Stand-in for PlayMaker's FsmStateAction (HutongGames.PlayMaker): the base of every action that a
// state runs. The state calls OnEnter when it is entered, OnUpdate each frame until the action
// finishes, and OnExit when it is left.
using System;
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class FsmStateAction
    {
        [NonSerialized] private Fsm fsm;
        [NonSerialized] private FsmState state;
        [NonSerialized] internal bool entered;
        [NonSerialized] private bool finished;

        public Fsm Fsm { get { return fsm; } }
        public FsmState State { get { return state; } }
        public bool Finished { get { return finished; } }
        /// <summary>Entered and not yet finished or exited.</summary>
        public bool Active { get { return entered && !finished; } }

        internal void Init(FsmState state)
        {
            this.state = state;
            fsm = state.Fsm;
        }

        internal void Enter()
        {
            entered = true;
            OnEnter();
        }

        internal void ResetFinished() { finished = false; entered = false; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        /// <summary>Marks the action finished; the state sends FINISHED once all of its actions are.</summary>
        public void Finish() { finished = true; }

        public Coroutine StartCoroutine(IEnumerator routine) { return fsm.Owner.StartCoroutine(routine); }
    }
}
