/*
 * Turns the main character to face the camera and finishes within the same call.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OrientCharacterToCamera : FsmStateAction
    {
        public override void OnEnter()
        {
            SingletonGameObject<CharacterManager>.Instance.MainCharacter.OrientToCamera();
            Finish();
        }
    }
}
