/*
 * Opens a chat bubble popup tied to a character's chat-bubble anchor at the end of the frame the
 * state is entered, then finishes without waiting for the bubble to close.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using System.Collections;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OpenCharacterChatBubblePopup : FsmStateAction
    {
        public FsmString locString;
        public FsmBool disableRaycastBlock = true;
        public FsmVector2 canvasPosition;
        public FsmFloat maxWidth = 450f;
        public FsmVector2 portraitCanvasPosition;
        public FsmFloat autoDestroyDelay;
        public FsmOwnerDefault character;
        public FsmBool hideTail = false;
        public FsmEvent cancelEvent;
        public FsmBool createNewScrimLayer = (FsmBool)true;

        private Transform _characterAnchor;
        private ChatBubblePopupController _popup;
        private GameObject _character;

        public override void OnEnter()
        {
            base.StartCoroutine(OpenChatBubble());
        }

        private IEnumerator OpenChatBubble()
        {
            // Work is deferred to the end of the frame, so the owner target and screen orientation
            // are read then, not at entry.
            yield return new WaitForEndOfFrame();

            _character = Fsm.GetOwnerDefaultTarget(character);
            // With no owner target the bubble anchors to the main character; otherwise the target
            // must carry a CharacterMover.
            if (_character == null)
            {
                _characterAnchor = SingletonGameObject<CharacterManager>.Instance.MainCharacter.chatBubbleAnchor;
            }
            else
            {
                _characterAnchor = _character.GetComponent<CharacterMover>().chatBubbleAnchor;
            }

            if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait)
            {
                // This replaces the canvasPosition field itself, so the portrait value stays in
                // place for later entries of this state.
                canvasPosition = portraitCanvasPosition;
            }

            _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<ChatBubblePopupController>(null, false, createNewScrimLayer.Value);
            {
                // Auto-destroy is enabled only for a positive autoDestroyDelay; a delay of 0
                // leaves the bubble open.
                _popup.Setup(locString.Value, _characterAnchor, canvasPosition.Value,
                  autoDestroyDelay.Value > 0, autoDestroyDelay.Value, maxWidth.Value, disableRaycastBlock.Value, hideTail.Value);
            }

            Finish();
        }
    }
}
