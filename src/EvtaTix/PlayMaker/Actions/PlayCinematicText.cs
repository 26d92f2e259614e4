/*
 * Instantiates the given prefab as a child of the dialog panel's transform, so it follows that
 * panel's transform, then finishes without waiting on the instance.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class PlayCinematicText : FsmStateAction
    {
        public FsmGameObject prefab;

        public override void OnEnter()
        {
            Object.Instantiate<GameObject>(prefab.Value, SingletonGameObject<DialogPanelController>.Instance.transform);
            Finish();
        }
    }
}
