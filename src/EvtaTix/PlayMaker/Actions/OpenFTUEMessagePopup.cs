/*
 * Opens a tutorial message popup at a screen position chosen by orientation, with its parent
 * chosen by the current scene, and finishes once it is placed. When clickToClose is false the
 * popup is cancelled as the state exits, so its lifetime follows the state.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using System.Collections;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OpenFTUEMessagePopup : FsmStateAction
    {
        public FsmString locString;
        public FsmBool clickToClose = true;
        public FsmVector2 LandscapePosition;
        public FsmVector2 PortraitPosition;
        public FsmBool createNewScrimLayer = (FsmBool)true;
        public FsmBool SmallPopup = false;

        private FTUEDialoguePopup _popup;

        public override void OnEnter()
        {
            base.StartCoroutine(OpenFTUEMessage());
        }

        private IEnumerator OpenFTUEMessage()
        {
            yield return new WaitForEndOfFrame();

            FsmVector2 position = LandscapePosition;

            if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait)
            {
                position = PortraitPosition;
            }

            // On the map scene the popup uses the default parent; on the board scene it goes under
            // the board's scrim parent and onto the scrim layer.
            if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene)
            {
                _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<FTUEDialoguePopup>(null, false, createNewScrimLayer.Value);
            }
            else if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene)
            {
                _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<FTUEDialoguePopup>(SingletonGameObject<BoardSceneLoader>.Instance.UIScrimParent, false, createNewScrimLayer.Value);
                _popup.gameObject.layer = LayerMask.NameToLayer(Constants.Constants.ScrimLayerName);
            }
            _popup.Init(locString.Value, clickToClose.Value, SmallPopup.Value);
            // World position takes x and y from the chosen vector with z at 0, then local z is
            // reset to 0 so the popup sits on its parent's plane.
            _popup.transform.position = new Vector3(position.Value.x, position.Value.y, 0);
            _popup.transform.localPosition = new Vector3(_popup.transform.localPosition.x, _popup.transform.localPosition.y, 0);
            Finish();
        }

        public override void OnExit()
        {
            if (!clickToClose.Value)
            {
                _popup.OnCancel();
            }
        }
    }
}
