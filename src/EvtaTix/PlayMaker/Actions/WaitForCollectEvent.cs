/*
 * An action that listens for CollectEvent and finishes when the collected name equals
 * CollectedPieceName. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForCollectEvent : FsmStateAction
    {
        public FsmString CollectedPieceName;

        public override void OnEnter()
        {
            Events.Instance.AddListener<CollectEvent>(OnCollectEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<CollectEvent>(OnCollectEvent);
        }

        private void OnCollectEvent(CollectEvent ev)
        {
            // An exact string match. Events with any other name leave the state waiting.
            if (ev.Name == CollectedPieceName.Value)
                Finish();
        }
    }
}
