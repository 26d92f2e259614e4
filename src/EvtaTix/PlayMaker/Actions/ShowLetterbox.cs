/*
 * Turns the dialog panel's letterbox on or off according to enable and finishes within the same
 * call.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class ShowLetterbox : FsmStateAction
    {
        public bool enable;

        public override void OnEnter()
        {
            SingletonGameObject<DialogPanelController>.Instance.ShowLetterbox(enable);
            Finish();
        }
    }
}
