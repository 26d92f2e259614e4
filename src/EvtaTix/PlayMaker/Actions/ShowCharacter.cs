/*
 * Shows or hides an active character by name, passing showCharacter and a duration that defaults
 * to 0.5, and finishes without waiting for the change.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class ShowCharacter : FsmStateAction
    {
        public Characters characterName;
        public FsmBool showCharacter = true;
        public FsmFloat duration = 0.5f;

        public override void OnEnter()
        {
            CharacterMover character = SingletonGameObject<CharacterManager>.Instance.GetActiveCharacter(characterName);
            character.ShowCharacter(showCharacter.Value, duration.Value);
            Finish();
        }
    }
}
