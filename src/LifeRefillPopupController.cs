/*
 * Offers ways to refill the player's lives: buying the refill bundle with hard currency, asking
 * Facebook friends, or connecting to Facebook first. Init reads the bundle price, sets which
 * Facebook button shows, subscribes to auth, player data and lives events, and picks the dropdown
 * presentation if dropdownActive was set beforehand. The popup closes itself once the player has
 * maximum lives, after either a lives update or a data load. When funds are short, the store popup
 * opens and reports back through StorePopupEventHandler.
 */
using Facebook.Unity;
using EvtaTix;
using EvtaTix.Constants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LifeRefillPopupController : PopupController, StorePopupEventHandler
{
	// General
	[Header("Refill Lives:")]
    [SerializeField] private TextMeshProUGUI _buttonPriceText = null;
    [SerializeField] private Button _buyButton = null;
    [SerializeField] private Button _closeButton = null;
    [SerializeField] private Button _fbConnect = null;
    [SerializeField] private Button _fbAskFriends = null;

    [Header("Ads")]
    [SerializeField] private TextMeshProUGUI _adsMessageText = null;

    /// <summary>
    /// Set by the opener before Init. Init copies it to _dropdownActive, which the transition
    /// overrides read.
    /// </summary>
    public bool dropdownActive;
    private bool _dropdownActive;
    
    /// <summary>
    /// Refill bundle looked up by Init. Its hard-currency cost is shown on the button and used in
    /// every affordability check.
    /// </summary>
    private StoreItem _refillBundle;
    
    protected override Selectable[] GetPopupInteractableElements()
    {
        return new Button[]
        {
            _buyButton,
            _closeButton
        };
    }

    public override void Init()
    {
        _refillBundle = SingletonObject<EconomyManager>.Instance.GetBundleInfo(Constants.RefillLivesBundleId);
        var priceInGems = _refillBundle.GetBundleCurrencyCost(Constants.HardCurrencyId);
        _buttonPriceText.text = priceInGems.ToString();

        UpdateFacebookButtons();
        
        // Register for events
        Events.Instance.AddListener<AuthEvent>(OnAuthEvent);
        Events.Instance.AddListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
        Events.Instance.AddListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);

        if (dropdownActive)
        {
            _dropdownActive = true;
            // Formats the localized watch-ads message with the number 3 as its argument.
            _adsMessageText.text = string.Format(SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(Constants.WatchAdsMessage), 3);
        }
        
        base.Init();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter)
    {
        // Without an animator, no trigger is set and no PopupEvent is raised.
        if (_animator == null)
        {
            return;
        }
        
        // Outside dropdown mode, the trigger named after the animation state is used. In dropdown
        // mode a dropdown trigger is chosen by orientation, with the _LS variant for any
        // non-portrait orientation.
        if (_dropdownActive == false)
        {
            _animator.SetTrigger(state.ToString());
        }
        else if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait)
        {
            _animator.SetTrigger("Enter_Dropdown");
        }
        else
        {
            _animator.SetTrigger("Enter_Dropdown_LS");
        }
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionIn));
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.Exit)
    {
        if (_animator == null)
        {
            return;
        }
        
        if (_dropdownActive == false)
        {
            _animator.SetTrigger(state.ToString());
        }
        else if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait)
        {
            _animator.SetTrigger("Exit_Dropdown");
        }
        else
        {
            _animator.SetTrigger("Exit_Dropdown_LS");
        }
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionOut));
    }

    public void OnWatchAds()
    {
        Debug.LogWarning("Ads button pressed");
    }
    
    public void OnConfirmRefill()
    {
        // Buttons stay disabled until a transaction error, a store cancel or a failed re-check
        // re-enables them. On success, the lives update closes the popup.
        SetInteractablesEnabled(false);
        if (SingletonObject<EconomyManager>.Instance.CanAffordBundle(_refillBundle))
        {
            RequestRefillLivesBundle();
        }
        else
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>().Init("lowfund_extralives", this);
        }
    }

    public void FacebookConnect()
    {
        SingletonGameObject<GameManager>.Instance.AuthManager.FBLogin();
    }
    

    public void RequestLives()
    {
        // Asking friends needs a connection; when offline, the online-required popup is shown
        // instead.
        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup();
            return;
        }
        
        // Invite friends to send
        var multiFriendSelect = SingletonGameObject<UIManager>.Instance.OpenPopup<MultiFriendSelectorController>();
        multiFriendSelect.Initialize(FbRequestType.Send);
    }

    private void RequestRefillLivesBundle()
    {
        // Only an error callback is passed; success is seen through PlayerLivesUpdatedEvent.
        SingletonGameObject<PlayerPersistenceManager>.Instance.RequestRefillAllLives(OnTransactionError);
    }

    private void OnPlayerLivesUpdated(PlayerLivesUpdatedEvent evt)
    {
        if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasMaxLives)
        {
            ClosePopup();
        }
    }

    private void OnTransactionError()
    {
        SetInteractablesEnabled(true);
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    public void StorePopupPurchaseSucceeded()
    {
        // Re-checks affordability after a store purchase, since the new currency may still fall
        // short.
        if (SingletonObject<EconomyManager>.Instance.CanAffordBundle(_refillBundle))
        {
            RequestRefillLivesBundle();
        }
        else
        {
            SetInteractablesEnabled(true);
        }
    }

    protected override void OnDestroy()
    {
        // Listeners are removed before the base teardown.
        Events.Instance.RemoveListener<AuthEvent>(OnAuthEvent);
        Events.Instance.RemoveListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
        Events.Instance.RemoveListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
        
        base.OnDestroy();
    }

    private void OnAuthEvent(AuthEvent evt)
    {
        switch (evt.EventType)
        {
            // Only a completed auth updates the buttons; other auth events are ignored.
            case AuthEvent.Type.GSAuthComplete:
                UpdateFacebookButtons();
                break;
            default:
                break;
        }
    }

    private void OnPlayerDataLoaded(PlayerDataLoadedEvent evt)
    {
        if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasMaxLives)
        {
            ClosePopup();
        }
    }

    private void UpdateFacebookButtons()
    {
        // Exactly one of the two buttons is visible: connect while logged out, ask friends while
        // logged in.
        _fbConnect.gameObject.SetActive(!FB.IsLoggedIn);
        _fbAskFriends.gameObject.SetActive(FB.IsLoggedIn);
    }
}
