/*
 * Opens one of several popups chosen by controllerType at the end of the entry frame, initialises
 * it with the data that kind needs and finishes at once. The popup is kept in _popup so OnExit can
 * close it when closeOnExit is set.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using System.Collections;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OpenUIPopup : FsmStateAction
    {
        public PopupControllerType controllerType;
        public GameObject root;
        public bool doNotUseScrim;
        public bool closeOnExit;
        public int zoneId;
        public bool createNewScrimLayer = true;

        private PopupController _popup;

        public override void OnEnter()
        {
            base.StartCoroutine(OpenPopup());
        }

        private IEnumerator OpenPopup()
        {
            // Deferring to the end of the frame means the popup opens only after this frame has
            // rendered.
            yield return new WaitForEndOfFrame();

            switch (controllerType)
            {
                case PopupControllerType.CoreLoop:
                    _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<CoreLoopPopupController>(root, doNotUseScrim, createNewScrimLayer);
                    _popup.Init();
                    break;
                // The quest panel is queued as a command on the game manager instead of being
                // opened here, so this case leaves _popup unset.
                case PopupControllerType.QuestPanel:
                    SingletonGameObject<GameManager>.Instance.Commands.AddCommand(new OpenQuestPanelCommand(), false);
                    break;
                case PopupControllerType.PlayerName:
                    _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<PlayerNameInputPopupController>(root, doNotUseScrim, createNewScrimLayer);
                    _popup.Init();
                    break;
                case PopupControllerType.EndOfZone:
                    _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<EndOfZonePopupController>(root, doNotUseScrim, createNewScrimLayer);
                    ((EndOfZonePopupController)_popup).Init(zoneId);
                    break;
                case PopupControllerType.PreLevel:
                    _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<PreLevelPopupController>(root, doNotUseScrim, createNewScrimLayer);
                    ((PreLevelPopupController)_popup).Init(PlayerPersistenceManager.Instance.NextIncompleteLevelId);
                    break;
                case PopupControllerType.EndOfContentLeague:
                    _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<EndOfContentLeaguePopupController>(root, doNotUseScrim, createNewScrimLayer);
                    ((EndOfContentLeaguePopupController)_popup).Init();
                    break;
            }
            Finish();
        }

        public override void OnExit()
        {
            // Closes the popup stored on entry; with closeOnExit false the popup outlives the
            // state.
            if (closeOnExit)
            {
                SingletonGameObject<UIManager>.Instance.ClosePopup(_popup);
            }
        }

        /// <summary>
        /// Members take implicit values from QuestPanel = 0 to EndOfContentLeague = 5, and
        /// controllerType is serialized, so reordering or inserting members changes which popup
        /// existing actions open.
        /// </summary>
        public enum PopupControllerType
        {
            QuestPanel,
            CoreLoop,
            PlayerName,
            PreLevel,
            EndOfZone,
            EndOfContentLeague
        }
    }
}
