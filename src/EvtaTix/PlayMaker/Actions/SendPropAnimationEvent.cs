/*
 * Packs a prop name, an animation trigger, a bool parameter name with its value and an id into a
 * PropAnimationEvent, raises it on the shared event hub and finishes at once; each field is passed
 * through unchanged, including empty strings.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using UnityEngine;
namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class SendPropAnimationEvent : FsmStateAction
    {
        public FsmString propName;
        public FsmString animationTrigger;
        public FsmString animationBool;
        public FsmBool setAnimationBool;
        public FsmInt id;

        public override void OnEnter()
        {
            Events.Instance.Raise(new PropAnimationEvent()
            {
                propName = propName.Value,
                animationTrigger = animationTrigger.Value,
                animationBool = animationBool.Value,
                setBool = setAnimationBool.Value,
                id = id.Value
            });
            Finish();
        }
    }
}
