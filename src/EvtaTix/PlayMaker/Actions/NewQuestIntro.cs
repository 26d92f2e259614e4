/*
 * Opens the new-quest popup with the configured quest, direction, delay and auto-destroy settings,
 * stores the popup in an FSM variable for later actions and finishes at once.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using EvtaTix.Playmaker.Actions;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class NewQuestIntro : FsmStateAction
    {
        public FsmString NextQuestId;
        public FsmObject NewQuestPopup;
        public FsmBool NewQuestEnterLeft;
        public FsmFloat InitDelay;
        public FsmBool AutoDestroy;
        public FsmBool DisableButton;

        public override void OnEnter()
        {
            NewQuestPopupController popup = SingletonGameObject<UIManager>.Instance.OpenPopup<NewQuestPopupController>(null, true, true);
            // The last argument is the inverse of DisableButton: a true DisableButton passes
            // false.
            popup.Init(NextQuestId.Value, NewQuestEnterLeft.Value, AutoDestroy.Value, InitDelay.Value, DisableButton.Value == false);
            NewQuestPopup.Value = popup;
            Finish();
        }
    }
}
