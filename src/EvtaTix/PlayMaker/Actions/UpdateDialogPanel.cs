/*
 * A dialog action that sends one dialog step to the dialog panel, anchored to a map character when
 * one is set and to the main character otherwise. It optionally opens a new quest popup and then
 * waits for a DialogSequenceEvent. When a map character is set and talkLoopStart is true, OnUpdate
 * turns the character's talk_loop animator bool off after _talkTime seconds. A dialog event also
 * turns it off, closes the popup, and then finishes the state on step complete or sends SKIP on
 * step skip.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Redemption")]
    public class UpdateDialogPanel : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        public FsmString localizationTerm;
        /// <summary>
        /// Only takes effect when mapCharacter holds an object; with no map character no animator
        /// is touched.
        /// </summary>
        public FsmBool talkLoopStart = true;
        /// <summary>
        /// Seconds since OnEnter after which OnUpdate sets talk_loop false. From then on, every
        /// later frame sets it false again.
        /// </summary>
        public FsmFloat _talkTime = 3.0f;

        public CharacterEmote characterEmote;
        public int activeCharacter;
        public FsmGameObject mapCharacter;

        /// <summary>
        /// When true, OnEnter opens a NewQuestPopupController initialised with NextQuestId and
        /// NewQuestEnterLeft.
        /// </summary>
        public FsmBool TriggerNewQuestPopup;

        public FsmString NextQuestId;

        public FsmBool NewQuestEnterLeft;

        /// <summary>
        /// Set only when the popup is opened. A dialog event calls OnCancel on it when it is not
        /// null.
        /// </summary>
        private NewQuestPopupController _popup;
        /// <summary>
        /// Set to zero only when the talk loop starts. OnUpdate adds Time.deltaTime to it every
        /// frame regardless.
        /// </summary>
        private float _timer;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void OnEnter()
        {
            // Defaults to the main character's chat bubble anchor. A map character replaces it and
            // must carry a CharacterMover component.
            var mapCharacterAnchor = SingletonGameObject<CharacterManager>.Instance.MainCharacter.chatBubbleAnchor;
            if (mapCharacter.Value != null)
            {
                mapCharacterAnchor = mapCharacter.Value.GetComponent<CharacterMover>().chatBubbleAnchor;
                if (talkLoopStart.Value)
                {
                    _timer = 0f;
                    // Example: with _talkTime 3.0 and frames of about 0.0167 s, _timer passes 3.0
                    // after roughly 180 frames, and OnUpdate then sets talk_loop false.
                    SetAnimatorBool("talk_loop", true);
                }
            }

            var dialogStep = new DialogStep
            {
                localizationTerm = localizationTerm.Value,
                emote = characterEmote,
                activeCharacter = activeCharacter,
                anchor = mapCharacterAnchor
            };

            SingletonGameObject<DialogPanelController>.Instance.UpdateText(dialogStep);

            if (TriggerNewQuestPopup.Value)
            {
                _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<NewQuestPopupController>(null, true, true);
                _popup.Init(NextQuestId.Value, NewQuestEnterLeft.Value, false);
            }

            // Subscribed last, after the text and popup are set up. OnExit removes the listener.
            Events.Instance.AddListener<DialogSequenceEvent>(OnDialogSequenceEvent, false);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            _timer += Time.deltaTime;
            // The comparison is checked every frame, so the animator bool keeps being written
            // false once the time has passed.
            if (_timer >= _talkTime.Value)
            {
                SetAnimatorBool("talk_loop", false);
            }
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<DialogSequenceEvent>(OnDialogSequenceEvent);
        }

        /// <summary>
        /// Any DialogSequenceEvent stops the talk loop and cancels an open popup. Only step
        /// complete finishes the state and only step skip sends SKIP; other types do neither.
        /// </summary>
        private void OnDialogSequenceEvent(DialogSequenceEvent ev)
        {
            SetAnimatorBool("talk_loop",  false);
            if (_popup != null)
                _popup.OnCancel();
            
            if (ev.Type == DialogSequenceEvent.EventType.SequenceStepComplete)
            {
                Finish();
            }

            if (ev.Type == DialogSequenceEvent.EventType.SequenceStepSkip)
            {
                Fsm.Event("SKIP");
            }
        }

        private void SetAnimatorBool(string param, bool value)
        {
            // No map character means no animator to change, which is why every talk_loop call is
            // safe without one.
            if (mapCharacter.Value == null)
                return;
            
            var animator = mapCharacter.Value.GetComponent<Animator>();
            int hashId = Animator.StringToHash(param);
            // A map character without an Animator component is silently skipped.
            if (animator != null)
            {
                animator.SetBool(hashId, value);
            }
        }
    }
}
