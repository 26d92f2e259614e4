/*
 * Shows one booster slot before a level. A NONE type shows the slot as locked; otherwise it shows
 * the booster sprite with its owned count, a plus when none are owned, or a check mark when
 * selected. Clicking a locked slot raises a tooltip event with its unlock level. Clicking an
 * unlocked slot raises a booster event, then deselects, selects, or opens a purchase popup whose
 * callback runs ToggleSelected again. Inventory update events refresh the count while keeping the
 * current selection, and the backing sprite reflects league or hard-level status.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EvtaTix.Match.Core;

public class PrelevelBoosterComponent : ComponentController
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Image _boosterImage;
    [SerializeField]
    private GameObject _lock;
    [SerializeField]
    private GameObject _unlockedBacking;
    [SerializeField]
    private GameObject _plus;
    [SerializeField]
    private GameObject _count;
    [SerializeField]
    private TextMeshProUGUI _countText;
    [SerializeField]
    private GameObject _checkmark;

    [Header("Modes:")]
    [SerializeField]
    private Image _backing;
    [SerializeField]
    private Sprite _backingHard;
    [SerializeField]
    private Sprite _backingCupcake;

    private BoosterType _boosterType;

    /// <summary>
    /// Holds the balance read on the last unselected refresh; ToggleSelected uses it to choose
    /// between selecting and buying.
    /// </summary>
    private int _currentBalance;

    private bool _selected;

    private int _unlocksAtLevel;

    #region PROPERTIES

    public bool Selected
    {
        get { return _selected; }
    }

    public BoosterType Type
    {
        get { return _boosterType; }
    }

    #endregion

    public void Init(BoosterType type, int levelId, int unlocksAtLevel = 0, bool isLeagueLevel = false)
    {
        _boosterType = type;
        if (type == BoosterType.NONE)
        {
            _lock.SetActive(true);
            _unlockedBacking.SetActive(false);
            _boosterImage.gameObject.SetActive(false);

            _unlocksAtLevel = unlocksAtLevel;
        }
        else
        {
            _lock.SetActive(false);
            _unlockedBacking.SetActive(true);
            _boosterImage.gameObject.SetActive(true);

            // The sprite is looked up by the enum member's name.
            _boosterImage.sprite = ContentManager.Instance.GetSprite(System.Enum.GetName(typeof(BoosterType), type));

            UpdateButton(false);

            // Only unlocked slots listen for inventory changes.
            Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
        }

        // League levels always get one of the two backings; other levels change the backing only
        // when the level is hard, otherwise keeping the prefab's sprite.
        if(isLeagueLevel)
        {
            if(SingletonObject<LevelManager>.Instance.IsExtremeLevel(levelId))
            {
                _backing.sprite = _backingHard;
            }
            else
            {
                _backing.sprite = _backingCupcake;
            }
        }
        else if (SingletonObject<LevelManager>.Instance.IsHardLevel(levelId))
        {
            _backing.sprite = _backingHard;
        }

        base.Init();
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
    }

    #region External Event Handling

    private void OnPlayerInventoryUpdated(PlayerInventoryUpdatedEvent inventoryEvent)
    {
        UpdateButton(_selected);
    }

    public void UpdateButton(bool selected)
    {
        _selected = selected;
        // When selected, the check mark replaces the count; when unselected, the balance is read
        // again.
        _count.SetActive(!selected);
        _checkmark.SetActive(selected);

        if (!selected)
        {
            string itemId = GameStoreUtils.GetItemIdForBoosterType(_boosterType);
            // if there's a balance, show the balance
            int balance = SingletonGameObject<PlayerPersistenceManager>.Instance.GetItemBalance(itemId);
            _currentBalance = balance;
            if (balance > 0)
            {
                _countText.text = balance.ToString();
                _plus.SetActive(false);
            }
            else
            {
                // A zero balance overrides the count turned on above and shows the plus instead.
                _count.SetActive(false);
                _plus.SetActive(true);
            }
        }
    }

    #endregion

    #region UI Event Handling

    public void ToggleSelected()
    {
        if (Type == BoosterType.NONE)
        {
            Events.Instance.Raise(new PreLevelBoosterToolTipEvent(_unlocksAtLevel));
            return;
        }

        // The booster event is raised on every click of an unlocked slot, before the selection
        // changes.
        Events.Instance.Raise(new BoosterEvent() { Event = BoosterEvent.EventType.PRELEVEL_BOOSTER_BUTTON_CLICKED, BoosterType = _boosterType });
        
        if (_selected)
        {
            // deselect booster
            UpdateButton(!_selected);
        }
        else
        {
            // Relies on _currentBalance from the last refresh; ToggleSelected is passed as the
            // purchase callback, so a completed purchase tries the selection again.
            if (_currentBalance <= 0)
            {
                // need to buy booster
                BoosterPurchasePopupController purchasePopup = SingletonGameObject<UIManager>.Instance.OpenPopup<BoosterPurchasePopupController>();
                purchasePopup.Init(_boosterType, ToggleSelected);
            }
            else
            {
                // select booster
                UpdateButton(!_selected);
            }
        }
    }

    public void EnableInteraction(bool enable)
    {
        // Locked slots stay non-interactive whatever is requested.
        if (_boosterType == BoosterType.NONE)
        {
            _button.interactable = false;
        }
        else
        {
            _button.interactable = enable;
        }
    }
    #endregion
}
