using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest row in the quest panel: its title, picture and star cost, and the button that spends
/// the stars on it. The row of a just completed quest leaves the list once the panel is idle; new
/// quests' rows start collapsed and enter after it.
/// </summary>
public class QuestPanelItemComponent : ComponentController
{
    public enum StartState
    {
        Collapsed,
        Expanded
    }

    private const float TransitionTime = 0.3f;

    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private Image _questImage;
    [SerializeField]
    private TextMeshProUGUI _costText;
    [SerializeField]
    private Button _startButton;
    [SerializeField]
    private GameObject _completedCheck;
    [SerializeField]
    private Transform _starTarget;
    [SerializeField]
    private Tween.TweenController _buttonTween;

    private string _questId;
    private QuestData _quest;
    private QuestPanelPopupController _questPanel;
    private bool _completed;
    private bool _collapsed;
    private bool _enterOnTransitions;
    private bool _questStarted;

    public void Init(string questId, QuestPanelPopupController questPanel, string completedQuestId, StartState startState)
    {
        _questId = questId;
        _questPanel = questPanel;
        _quest = SingletonGameObject<GameManager>.Instance.RegionDataManager.CurrentRegion.Quests[questId];
        _completed = questId == completedQuestId;
        _collapsed = startState == StartState.Collapsed;
        // With no completed quest leaving the list, new quests enter as soon as the panel is idle.
        _enterOnTransitions = _collapsed && string.IsNullOrEmpty(completedQuestId);

        _titleText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(_quest.LocalizedTitleKey);
        _questImage.sprite = ContentManager.Instance.GetSprite(_quest.QuestContentId);
        _costText.text = _quest.EnergyCost.ToString();
        _startButton.gameObject.SetActive(!_completed);
        _completedCheck.SetActive(_completed);
        transform.localScale = _collapsed ? Vector3.zero : Vector3.one;

        Events.Instance.AddListener<StartQuestItemTransitionsEvent>(OnStartTransitions);
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<StartQuestItemTransitionsEvent>(OnStartTransitions);
        // The HUD's star counter was held while the spent stars flew to it.
        if (_questStarted && SingletonGameObject<UIManager>.Exists && SingletonGameObject<UIManager>.Instance.MapHUD != null)
        {
            SingletonGameObject<UIManager>.Instance.MapHUD.EnableInventoryUpdates(true);
        }
    }

    private void OnStartTransitions(StartQuestItemTransitionsEvent ev)
    {
        if (ev.PopupController != _questPanel)
        {
            return;
        }

        if (_completed)
        {
            LeanTween.scale(gameObject, Vector3.zero, TransitionTime).setDelay(TransitionTime).setOnComplete(() =>
            {
                gameObject.SetActive(false);
                Events.Instance.Raise(new QuestItemExitListEvent { QuestId = _questId });
                Events.Instance.Raise(new QuestItemRestoreInteractivity());
            });
        }
        else if (_enterOnTransitions)
        {
            EnterList(0f, 0);
        }
    }

    /// <summary>
    /// A new quest's row grows into the list after delay; the row entering last (index 0) gives the
    /// panel its input back.
    /// </summary>
    public void EnterList(float delay, int index)
    {
        _collapsed = false;
        LeanTween.scale(gameObject, Vector3.one, TransitionTime).setDelay(delay).setEaseOutBack().setOnComplete(() =>
        {
            if (index == 0)
            {
                Events.Instance.Raise(new QuestItemRestoreInteractivity { Force = true });
            }
        });
    }

    /// <summary>
    /// Spends the quest's stars and completes it, then hands over to the panel, which flies the stars
    /// and closes to play the quest; too few stars open the not-enough-stars popup instead.
    /// </summary>
    public void OnStartButton()
    {
        PlayerPersistenceManager persistence = SingletonGameObject<PlayerPersistenceManager>.Instance;
        if (persistence.EnergyBalance < _quest.EnergyCost)
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<NotEnoughStarsPopupController>().Init(_questPanel);
            return;
        }

        _questStarted = true;
        _startButton.interactable = false;
        SingletonGameObject<UIManager>.Instance.MapHUD.EnableInventoryUpdates(false);

        RegionData region = SingletonGameObject<GameManager>.Instance.RegionDataManager.CurrentRegion;
        List<string> before = SingletonObject<QuestManager>.Instance.GetInProgressQuests(region);
        persistence.RequestCompleteQuests(_questId, string.Empty, 0);
        List<string> unlocked = SingletonObject<QuestManager>.Instance.GetInProgressQuests(region).Except(before).ToList();

        persistence.PlayerSessionData.JustCompletedQuestId = _questId;
        persistence.PlayerSessionData.NewlyUnlockedQuests = unlocked;
        SingletonGameObject<UIManager>.Instance.MapHUD.NotifyNewQuests(unlocked);
        Events.Instance.Raise(new QuestStartedEvent());

        _questPanel.QuestCompleteInit(_questId, _starTarget, _buttonTween, ContentManager.Instance.GetPrefab(_quest.QuestContentId), _quest.EnergyCost);
    }
}
