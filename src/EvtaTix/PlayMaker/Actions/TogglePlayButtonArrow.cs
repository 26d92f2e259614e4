/*
 * A map action that raises TogglePlayButtonArrowEvent carrying the Enable value and finishes in
 * the same frame. It changes nothing itself; listeners for that event do the showing or hiding.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class TogglePlayButtonArrow : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        [RequiredField]
        [Tooltip("Enable or disable play button arrow")]
        public FsmBool Enable;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            // Enable is a required field, so its Value is read directly. The event is raised
            // before Finish, so listeners run while this state is still active.
            Events.Instance.Raise(new TogglePlayButtonArrowEvent { Enable = Enable.Value });

            Finish();
        }
    }
}
