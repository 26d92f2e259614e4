/*
 * Shown when a level runs out of moves: lists the remaining goals and offers to continue or give
 * up. Continuing is free while the free-continue item is held; otherwise it buys a moves bundle
 * chosen by how many times this session has run out. Purchases go through the persistence manager.
 * When the player cannot afford the bundle, the store popup opens with this controller as its
 * handler, and its callbacks either retry the purchase or re-enable the buttons. The confirm and
 * give-up buttons are disabled while a request is pending and come back on cancel or error.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OutOfMovesPopupController : PopupController, StorePopupEventHandler
{
    [Header("Out of Moves:")]

    [SerializeField]
    private Button _confirmButton;

    [SerializeField]
    private Button _giveUpButton;

    [SerializeField]
    private TextMeshProUGUI _currencyAmountText;

    [SerializeField]
    private TextMeshProUGUI _currencyBalanceText;

    [SerializeField]
    private GridLayoutGroup _goalLayout;

    [SerializeField]
    private GridLayoutGroup _boosterLayout;

    [Header("Ads")]
    [SerializeField]
    private TextMeshProUGUI _adsMessageText;
    /// <summary>
    /// Set before Init to make the popup enter with the dropdown animation and show the ads
    /// message; Init copies it into _dropdownActive.
    /// </summary>
    public bool dropdownActive;
    private bool _dropdownActive;

    private StoreItem _buyableItem;
    /// <summary>
    /// When true, _buyableItem is null and the purchase request is marked free.
    /// </summary>
    private bool _freeContinue;
    private int _counter;
    private int _levelId;

    protected override Selectable[] GetPopupInteractableElements()
    {
        // SetInteractablesEnabled toggles only these two buttons.
        return new Button[] { _confirmButton, _giveUpButton };
    }

    public override void Init()
    {
        // Incremented before the bundle lookup, so the bundle id reflects this out-of-moves
        // occurrence rather than the previous one.
        SingletonGameObject<BoardManager>.Instance.CurrentSession.CurrentOutOfMovesCount++;
        Dictionary<string, int> targetGoals = SingletonGameObject<BoardManager>.Instance.CurrentSession.TotalTargets;
        foreach(KeyValuePair<string,int> goal in targetGoals)
        {
            SingletonGameObject<UIManager>.Instance.AddComponent<OutofMoveGoalComponentController>(_goalLayout.gameObject).Init(ContentManager.Instance.GetSprite(goal.Key), goal.Value);
        }

        _levelId = SingletonGameObject<BoardManager>.Instance.CurrentSession.LevelId;

        if (SingletonGameObject<PlayerPersistenceManager>.Instance.GetItemBalance(Constants.FreeContinueItemID) > 0)
        {
            _freeContinue = true;
            _buyableItem = null;
            _currencyAmountText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Free");
        }
        else
        {
            _freeContinue = false;
            string bundleId = GameStoreUtils.GetBundleIdForMovesPack(SingletonGameObject<BoardManager>.Instance.CurrentSession.CurrentOutOfMovesCount);
            _buyableItem = SingletonObject<EconomyManager>.Instance.GetBundleInfo(bundleId);
            // With no bundle the method returns here, so Refresh, the music, the analytics event
            // and base.Init are all skipped.
            if (_buyableItem == null)
            {
                DebugLog.LogError("Could not find buyable item for id " + bundleId);
                return;
            }
            _currencyAmountText.text = _buyableItem.GetBundleCurrencyCost(Constants.HardCurrencyId).ToString();
            Dictionary<string, int> bundledItems = _buyableItem.BundledItems;
            foreach(KeyValuePair<string,int> item in bundledItems)
            {
                SingletonGameObject<UIManager>.Instance.AddComponent<BoosterDisplayComponent>(_boosterLayout.gameObject).Init(ContentManager.Instance.GetSprite(item.Key), item.Value);
            }
        }

        if (dropdownActive)
        {
            _dropdownActive = true;
            _adsMessageText.text = string.Format(SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(Constants.WatchAdsMessage), 3);
        }

        Refresh();
        SetInteractablesEnabled(true);
        SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(AudioIdentifier.OUT_OF_MOVES_MUSIC);
        Events.Instance.Raise(new LevelEvent { LevelID = _levelId, Type = LevelEvent.EventType.OutOfMoves, MovesMade = SingletonGameObject<BoardManager>.Instance.CurrentSession.MovesMade });
        base.Init();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter)
    {
        if (_animator == null)
        {
            return;
        }
        // Same as the base transition, except that a dropdown popup uses the Enter_Dropdown
        // trigger.
        if(!_dropdownActive)
            _animator.SetTrigger(state.ToString());
        else
            _animator.SetTrigger("Enter_Dropdown");
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionIn));
    }

    public void Refresh()
    {
        _currencyBalanceText.text = SingletonGameObject<PlayerPersistenceManager>.Instance.HardCurrencyBalance.ToString();
    }

    public void OnContinuePlaying()
    {
        SetInteractablesEnabled(false);
        // The buttons stay disabled until a purchase or store callback re-enables them or the
        // popup closes.
        if (_freeContinue || SingletonObject<EconomyManager>.Instance.CanAffordBundle(_buyableItem))
        {
            RequestPurchaseRetryBundle();
        }
        else
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>().Init("lowfunds_outofmoves", this);
        }
    }

    private void RequestPurchaseRetryBundle()
    {
        // The item id is null for a free continue.
        SingletonGameObject<PlayerPersistenceManager>.Instance.RequestBuyMovesBundle(_freeContinue, _buyableItem == null ? null : _buyableItem.ItemId, OnMovesPurchased, OnTransactionError);
    }

    public void OnGiveup()
    {
        SetInteractablesEnabled(false);
        // The popup starts closing before the level loss is handled.
        ClosePopup();
        SingletonGameObject<BoardManager>.Instance.HandleLevelLoss();
    }

    private void OnMovesPurchased()
    {
        Refresh();
        SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.PlayModeSpecificMusic();
        Events.Instance.Raise(new LevelEvent { LevelID = _levelId, Type = LevelEvent.EventType.MovePurchased });
        ClosePopup();
    }

    private void OnTransactionError()
    {
        SetInteractablesEnabled(true);
        // An error message appears only on the free path; for a paid bundle only the buttons come
        // back.
        if (_freeContinue)
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Info, "UI_Purchase_Error", "Error");
        }
    }

    public void OnWatchAds()
    {
        Debug.LogWarning("Ads button pressed");      
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    public void StorePopupPurchaseSucceeded()
    {
        Refresh();
        // Affordability is checked again after the store purchase, because the balance may still
        // fall short.
        if (_freeContinue || SingletonObject<EconomyManager>.Instance.CanAffordBundle(_buyableItem))
        {
            RequestPurchaseRetryBundle();
        }
        else
        {
            SetInteractablesEnabled(true);
        }
    }
}
