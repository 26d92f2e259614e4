/*
 * An action that listens for BoosterEvent and finishes only when both the booster type and the
 * event type match the configured fields. The listener is removed on exit.
 */
using HutongGames.PlayMaker;
using EvtaTix.Match.Core;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForBoosterEvent : FsmStateAction
    {
        public BoosterEvent.EventType eventType;
        public BoosterType boosterType;

        public override void OnEnter()
        {
            Events.Instance.AddListener<BoosterEvent>(OnBoosterEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<BoosterEvent>(OnBoosterEvent);
        }

        private void OnBoosterEvent(BoosterEvent ev)
        {
            // Both fields must match. For example, an event of the right type for a different
            // booster is ignored and the state keeps waiting.
            if (ev.BoosterType == boosterType && ev.Event == eventType)
            {
                Finish();
            }
        }
    }
}
