/*
 * Runs a state machine over a shared context. The constructor gives every state the machine and
 * context, keys it by its runtime type and begins the first one. Update asks the current state to
 * Reason before updating it, and ChangeState ends the old state, keeps it as previous, begins the
 * new one and then raises OnStateChanged.
 */
using System;
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Holds one instance of each state; the first state of the list is entered at construction.
    /// </summary>
    public class RGStateMachine<T>
    {
        private Dictionary<Type, RGState<T>> _states = new Dictionary<Type, RGState<T>>();

        public event Action OnStateChanged;

        public RGState<T> CurrentState { get; private set; }
        public RGState<T> PreviousState { get; private set; }

        public RGStateMachine(T context, List<RGState<T>> states)
        {
            foreach (RGState<T> state in states)
            {
                state.SetMachineAndContext(this, context);
                // A later state of the same type replaces the earlier one in the map, while
                // states[0] is still the one entered below.
                _states[state.GetType()] = state;
            }

            CurrentState = states[0];
            CurrentState.Begin();
        }

        public void Update(float deltaTime)
        {
            CurrentState.Reason();
            // When Reason changes state, the new state's Update runs in this same call.
            CurrentState.Update(deltaTime);
        }

        /// <summary>
        /// Changing to the current state does nothing.
        /// </summary>
        public void ChangeState<S>() where S : RGState<T>
        {
            Type newType = typeof(S);
            if (CurrentState.GetType() == newType)
            {
                return;
            }

            CurrentState.End();
            PreviousState = CurrentState;
            // S must be the type of a state given at construction, or the dictionary lookup
            // throws.
            CurrentState = _states[newType];
            CurrentState.Begin();

            if (OnStateChanged != null)
            {
                OnStateChanged();
            }
        }
    }
}
