/*
 * Announces a quest with its localized title and image, sliding in from the top-left or top-right
 * corner after an optional delay and optionally closing itself after a set time. The quest is
 * looked up in the current region and, if it is not there, asynchronously in the region with the
 * next data id. base.Init runs from InitUI, so the enter transition starts only once the quest is
 * found. Clicking opens the quest panel, and the button is disabled as soon as any quest starts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewQuestPopupController : PopupController
{
    [SerializeField]
    private Image _questImage;

    [SerializeField]
    private TextMeshProUGUI _questTitle;

    [SerializeField]
    private RectTransform _root;

    [SerializeField]
    private float _autoDestroyDuration;

    [SerializeField]
    private Button _button;

    private bool _enterFromLeft;
    /// <summary>
    /// Seconds to wait before the enter animation plays; read by TransitionInAfterWait.
    /// </summary>
    private float _transitionInDelay;

    public void Init(string questId, bool enterLeft, bool autoDestroy = false, float initDelay = 0, bool interactable = true)
    {
        RegionData currentRegion = SingletonGameObject<GameManager>.Instance.RegionDataManager.CurrentRegion;
        Dictionary<string,QuestData> quests = currentRegion.Quests;
        _enterFromLeft = enterLeft;
        _transitionInDelay = initDelay;
        _button.interactable = interactable;

        if (quests.ContainsKey(questId))
        {
            InitUI(quests[questId]);
        }
        else
        {
            // The fallback result arrives in a callback; if neither region has the quest, the
            // error is logged and InitUI, and with it base.Init, is never reached.
            SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(currentRegion.DataId + 1, (RegionData data) =>
            {
                if (data == null || !data.Quests.ContainsKey(questId))
                {
                    Debug.LogError("Cannot find quest " + questId);
                    return;
                }
                InitUI(data.Quests[questId]);
            });
        }

        if (autoDestroy)
        {
            // The close timer counts from Init, so it includes the entry wait: an initDelay of 0.5
            // and a duration of 3 close the popup 3.5 seconds after Init.
            StartCoroutine(ClosePopupAfterDelay(initDelay + _autoDestroyDuration));
        }

        // Removed again in OnDestroy.
        Events.Instance.AddListener<QuestStartedEvent>(OnQuestStarted);
    }

    private IEnumerator ClosePopupAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        OnCancel();
    }

    private void InitUI(QuestData quest)
    {
        _questTitle.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(quest.LocalizedTitleKey);
        _questImage.sprite = ContentManager.Instance.GetSprite(quest.QuestContentId);

        // Anchors and pivot pin the root to the top-right corner (Vector2.one) or, when entering
        // from the left, to the top-left corner (0, 1).
        if (!_enterFromLeft)
        {
            _root.anchorMax = Vector2.one;
            _root.anchorMin = Vector2.one;
            _root.pivot = Vector2.one;
        }
        else
        {
            Vector2 vect = new Vector2(0, 1);
            _root.anchorMax = vect;
            _root.anchorMin = vect;
            _root.pivot = vect;
        }
        base.Init();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter)
    {
        // The requested state is ignored; the side chosen in Init decides which trigger plays.
        StartCoroutine(TransitionInAfterWait(state));
    }

    private IEnumerator TransitionInAfterWait(PopupAnimationState state)
    {
        if (_transitionInDelay > 0)
        {
            yield return new WaitForSeconds(_transitionInDelay);
        }
        if (_enterFromLeft)
        {
            base.TransitionIn(PopupAnimationState.Enter_Left);
        }
        else
        {
            base.TransitionIn(PopupAnimationState.Enter);
        }
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.Exit)
    {
        if (_enterFromLeft)
        {
            base.TransitionOut(PopupAnimationState.Exit_Left);
        }
        else
        {
            base.TransitionOut(PopupAnimationState.Exit);
        }
    }

    public void OnPopupClicked()
    {
        SingletonGameObject<UIManager>.Instance.OpenPopup<QuestPanelPopupController>().Init();
        OnCancel();
    }

    private void OnQuestStarted(QuestStartedEvent evt)
    {
        _button.interactable = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Instance.RemoveListener<QuestStartedEvent>(OnQuestStarted);
    }
}
