/*
 * An action that listens for DialogSequenceEvent and finishes on the first event whose type equals
 * eventType. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForDialogSequenceEvent : FsmStateAction
    {
        public DialogSequenceEvent.EventType eventType;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            // Unlike the other wait actions, this one also calls the base OnEnter and OnExit, in
            // each case after changing its own subscription.
            Events.Instance.AddListener<DialogSequenceEvent>(OnDialogSequenceEvent, false);
            base.OnEnter();
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<DialogSequenceEvent>(OnDialogSequenceEvent);
            base.OnExit();
        }

        private void OnDialogSequenceEvent(DialogSequenceEvent ev)
        {
            // Only the configured type counts. For example, waiting for SequenceStepComplete
            // ignores SequenceStepSkip events, which UpdateDialogPanel handles by sending SKIP.
            if (ev.Type == eventType)
            {
                Finish();
            }
        }
    }
}
