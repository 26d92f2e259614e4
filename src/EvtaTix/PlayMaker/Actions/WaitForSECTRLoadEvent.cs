/*
 * An action that waits for a named SECTR chunk to reach the wanted load state. loaded true means
 * waiting for Active, and false means waiting for Unloaded. If the chunk is already in the wanted
 * state on entry it finishes at once; otherwise it listens for SECTREvent until a matching one
 * arrives.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForSECTRLoadEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public bool loaded;
        /// <summary>
        /// Must name an existing chunk, since IsLoaded is called on the lookup result without a
        /// null check.
        /// </summary>
        public string SectorName;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            var chunk = SingletonGameObject<MapGeometryManager>.Instance.IsoSectrController.GetChunkByName(SectorName);
            // An immediate finish avoids waiting for an event that would never come because the
            // chunk is already in the wanted state.
            if (chunk.IsLoaded() == loaded)
            {
                Finish();
            }
            else
            {
                // Subscribed only when waiting is needed. OnExit's RemoveListener runs in both
                // cases.
                Events.Instance.AddListener<SECTREvent>(OnSectrEvent, false);
            }
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<SECTREvent>(OnSectrEvent);
        }

        private void OnSectrEvent(SECTREvent ev)
        {
            // The Active state finishes it when waiting for loaded, the Unloaded state otherwise.
            var wanted = loaded ? SECTR_Chunk.LoadState.Active : SECTR_Chunk.LoadState.Unloaded;
            // Example: with loaded true and SectorName "A", only an event for chunk "A" in state
            // Active finishes the state; events for other chunks or other states are ignored.
            if (ev.chunk.name == SectorName && ev.state == wanted)
            {
                Finish();
            }
        }
    }

}
