/*
 * An action that listens for StartupCompleteEvent and finishes on the first one. That event is
 * raised when LoadMapScene exits, and the listener is removed on exit here.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForStartupCompleteEvent : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<StartupCompleteEvent>(OnStartupComplete, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<StartupCompleteEvent>(OnStartupComplete);
        }

        /// <summary>
        /// Only an event raised while this state is active counts. One raised before entry is not
        /// replayed.
        /// </summary>
        private void OnStartupComplete(StartupCompleteEvent ev)
        {
            Finish();
        }
    }
}
