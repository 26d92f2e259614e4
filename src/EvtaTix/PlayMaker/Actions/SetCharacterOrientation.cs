/*
 * Passes degree and time to OrientCharacter on the owner target's CharacterMover and finishes at
 * once without waiting for the turn; the target must carry a CharacterMover.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class SetCharacterOrientation : FsmStateAction
    {
        public FsmOwnerDefault character;
        public FsmFloat degree;
        public FsmFloat time;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(character);
            CharacterMover mover = go.GetComponent<CharacterMover>();
            mover.OrientCharacter(degree.Value, time.Value);

            Finish();
        }
    }
}
