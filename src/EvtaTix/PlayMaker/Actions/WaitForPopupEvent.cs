/*
 * An action that listens for PopupEvent and finishes when the event's popup controller is of the
 * same runtime class as popup and the event type matches eventType. The listener is removed on
 * exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForPopupEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public PopupController popup;
        public PopupEvent.EventType eventType;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<PopupEvent>(OnPopupEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<PopupEvent>(OnPopupEvent);
        }

        private void OnPopupEvent(PopupEvent ev)
        {
            // The comparison is by exact runtime type, not by instance, so any open popup of that
            // class matches. A subclass of popup's type does not.
            if (ev.PopupController.GetType() == popup.GetType() && ev.Type == eventType)
            {
                Finish();
            }
        }
    }
}
