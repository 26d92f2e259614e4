/*
 * A tutorial action that subscribes to AnimationTriggerEvent on entry and finishes on the first
 * such event, with no filtering. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForAnimationTriggerEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<AnimationTriggerEvent>(OnAnimationTriggerEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<AnimationTriggerEvent>(OnAnimationTriggerEvent);
        }

        private void OnAnimationTriggerEvent(AnimationTriggerEvent ev)
        {
            // Every AnimationTriggerEvent finishes the state regardless of its contents, so an
            // unrelated trigger raised while the state is active also ends it.
            Finish();
        }
    }
}
