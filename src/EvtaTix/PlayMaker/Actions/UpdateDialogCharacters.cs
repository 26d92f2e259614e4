/*
 * A map action that clears the dialog panel's characters and then sets up a dialog sequence with
 * the characters array. It finishes immediately.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class UpdateDialogCharacters : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public Character2D[] characters;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            // Resetting before setup means characters from an earlier sequence are cleared before
            // the new array is applied. Reversing the two calls would clear the new setup.
            SingletonGameObject<DialogPanelController>.Instance.ResetCharacters();
            SingletonGameObject<DialogPanelController>.Instance.SetupDialogSequence(characters);

            Finish();
        }
    }
}
