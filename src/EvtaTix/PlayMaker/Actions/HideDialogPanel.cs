/*
 * Hides the dialog panel and finishes when the panel reports it is hidden, or right away when
 * waitForPanel is false.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class HideDialogPanel : FsmStateAction
    {
        public bool waitForPanel = true;

        public override void OnEnter()
        {
            SingletonGameObject<DialogPanelController>.Instance.HidePanel(() => { Finish(); });
            if (!waitForPanel)
            {
                Finish();
            }
        }
    }
}
