/*
 * An action that starts a coroutine polling MapController.MapIsReady once per frame. When the flag
 * is true it sends onReadyEvent to this FSM and finishes.
 */
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForMapIsReady : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public FsmEvent onReadyEvent;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            StartCoroutine(WaitForMapReady());
        }

        /// <summary>
        /// yield return null resumes on the next frame. If MapIsReady is already true on entry, the
        /// loop body never runs and the event is sent in the same frame.
        /// </summary>
        private IEnumerator WaitForMapReady()
        {
            while (!SingletonGameObject<MapController>.Instance.MapIsReady)
            {
                yield return null;
            }

            // The event is sent before Finish, so the FSM can transition on onReadyEvent before
            // the finished state is reported.
            Fsm.Event(onReadyEvent);
            Finish();
        }
    }
}
