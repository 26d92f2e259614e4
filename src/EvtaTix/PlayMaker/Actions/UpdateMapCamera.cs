/*
 * A map action that tells the map camera to update its target position and then finishes in the
 * same frame, with no waiting for the camera to move.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class UpdateMapCamera : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            // Finish is not tied to the camera reaching its target; it runs straight after this
            // call.
            SingletonGameObject<MapGeometryManager>.Instance.MapCamera.UpdateTargetPosition();
            Finish();
        }
    }
}
