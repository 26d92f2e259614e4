/*
 * Asks the map controller to refresh its state, passing the region id and time value unchanged,
 * then finishes without waiting for the refresh.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using EvtaTix;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class RefreshMapState : FsmStateAction
    {
        public FsmInt regionId;
        public FsmFloat time;

        public override void OnEnter()
        {
            SingletonGameObject<MapController>.Instance.RefreshMapState(regionId.Value, time.Value);
            Finish();
        }
    }
}
