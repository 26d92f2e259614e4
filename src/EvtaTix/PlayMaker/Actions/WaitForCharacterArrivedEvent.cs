/*
 * An action that waits for CharacterArrivedEvent and finishes only when the event's character
 * object is the same as the one held in _character. Events for other characters are ignored, and
 * the listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForCharacterArrivedEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public FsmGameObject _character;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<CharacterArrivedEvent>(OnArrivedEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<CharacterArrivedEvent>(OnArrivedEvent);
        }

        /// <summary>
        /// The state does not check whether the character has already arrived on entry. It only
        /// reacts to events raised while it is active, so an arrival before entry is missed.
        /// </summary>
        private void OnArrivedEvent(CharacterArrivedEvent ev)
        {
            // The comparison is by object identity, so a different instance of the same prefab
            // does not count as a match.
            if (ev.characterObject == _character.Value)
            {
                Finish();
            }
        }
    }
}
