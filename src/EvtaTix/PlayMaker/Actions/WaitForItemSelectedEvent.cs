/*
 * An action that listens for ItemSelectedEvent and finishes on the first one, whichever item was
 * selected. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForItemSelectedEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<ItemSelectedEvent>(OnItemSelectedEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<ItemSelectedEvent>(OnItemSelectedEvent);
        }

        /// <summary>
        /// No check is made on the event's contents, so selecting any item ends the wait.
        /// </summary>
        private void OnItemSelectedEvent(ItemSelectedEvent ev)
        {
            Finish();
        }
    }
}
