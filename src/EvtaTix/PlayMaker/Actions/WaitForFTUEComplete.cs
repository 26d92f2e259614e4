/*
 * An action that listens for FTUECompleteEvent and finishes on the first such event, with no
 * filtering of its contents. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class WaitForFTUEComplete : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            Events.Instance.AddListener<FTUECompleteEvent>(OnFTUEEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<FTUECompleteEvent>(OnFTUEEvent);
        }

        /// <summary>
        /// A completion raised before this state was entered is not seen. Only events raised while
        /// it is active finish it.
        /// </summary>
        private void OnFTUEEvent(FTUECompleteEvent ev)
        {
            Finish();
        }
    }
}
