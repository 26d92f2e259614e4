/*
 * An action that listens for CharacterAnimationEvent and finishes when the event's animation name
 * equals animationName. An empty or null animationName turns it into a wait for the next character
 * animation event of any kind. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForCharacterAnimationEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public FsmString animationName;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<CharacterAnimationEvent>(OnAnimationEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<CharacterAnimationEvent>(OnAnimationEvent);
        }

        private void OnAnimationEvent(CharacterAnimationEvent ev)
        {
            // Empty or null means no filter: the first event finishes the state whatever its name.
            if (string.IsNullOrEmpty(animationName.Value))
            {
                Finish();
                return;
            }

            // The match is an exact, case-sensitive string comparison. For example, animationName
            // "Wave" finishes on an event named "Wave" but not on "wave" or "Wave_01", and
            // non-matching events leave the state waiting.
            if (ev.animationName == animationName.Value)
            {
                Finish();
                return;
            }
        }
    }
}
