/*
 * Settings popup that shows the client version and user id, toggles music and sound in
 * PlayerPersistenceManager, and connects or disconnects Facebook through AuthManager. A Facebook
 * button press locks the popup's interactables until an AuthEvent reports the outcome, after which
 * labels and toggles are refreshed.
 */
using Facebook.Unity;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupController : PopupController {
    // EDITOR
    [Header("Settings:")]
    [SerializeField]
    private TextMeshProUGUI _messageText = null;
    [SerializeField]
    private TextMeshProUGUI _fbConnectBtnText = null;
    [SerializeField]
    private GameObject _helpBadge = null;
    [SerializeField]
    private TextMeshProUGUI _helpCountText = null;
    [SerializeField]
    private Toggle _musicToggle = null;
    [SerializeField]
    private Toggle _soundToggle = null;

    public override void Init() {
        base.Init();

        // Registered after base.Init and removed in OnDestroy.
        Events.Instance.AddListener<AuthEvent>(OnFBEvent);

        // refresh should be called after OnTransitionInComplete (from the parent class),
        // as it handles the login flows, and that
        // will emit a FB event that isn't listened for
        Refresh();
    }

    #region BUTTONS ---------------------------------------------------------
    private void Refresh() {
        ShowClientInfo();

        // The label follows login state, offering disconnect when logged in and connect otherwise.
        if (Facebook.Unity.FB.IsLoggedIn) {
            _fbConnectBtnText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(
                "FB_Disconnect");
        } else {
            _fbConnectBtnText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(
                "FB_Connect");
        }

        // Toggles show the enabled state, the inverse of the stored disabled flags; OnMusicBtn and
        // OnSoundBtn write the inverse back.
        _musicToggle.isOn = !SingletonGameObject<PlayerPersistenceManager>.Instance.MusicDisabled;
        _soundToggle.isOn = !SingletonGameObject<PlayerPersistenceManager>.Instance.SoundDisabled;
    }

    public void OnChangeUserName() {
        SingletonGameObject<UIManager>.Instance.OpenPopup<PlayerNameInputPopupController>().Init();
    }

    public void OnFBBtnClicked() {
        // Interactables stay disabled until OnFBEvent sees one of its handled outcomes.
        SetInteractablesEnabled(false);
        if (Facebook.Unity.FB.IsLoggedIn) {
            SingletonGameObject<GameManager>.Instance.AuthManager.FBLogout();
        } else {
            SingletonGameObject<GameManager>.Instance.AuthManager.FBLogin();
        }
    }

    public void OnHelpBtnClicked() {
        SingletonGameObject<SDKManager>.Instance.ShowFaq();
    }

    public void OnMusicBtn() {
        SingletonGameObject<PlayerPersistenceManager>.Instance.MusicDisabled = !_musicToggle.isOn;
    }

    public void OnSoundBtn() {
        SingletonGameObject<PlayerPersistenceManager>.Instance.SoundDisabled = !_soundToggle.isOn;
    }
    #endregion BUTTONS

    #region EVENTS -----------------------------------------------------
    private void OnFBEvent(AuthEvent evt) {
        switch (evt.EventType) {
            // Success, cancel, error, logout and network-required each end the pending request, so
            // they unlock the popup and refresh it; other types are ignored.
            case (AuthEvent.Type.FBLoginComplete):
            case (AuthEvent.Type.FBLoginCanceled):
            case (AuthEvent.Type.FBLoginError):
            case (AuthEvent.Type.FBLogoutComplete):
            case AuthEvent.Type.FBNetworkRequired:
                {
                    SetInteractablesEnabled(true);
                    Refresh();
                    break;
                }
            default:
                break;
        }
    }

    //  ---------------------------------------------------------------------
    //  helpers
    private void ShowClientInfo() {
        // Version and user id, joined by a hyphen.
        _messageText.text = string.Format(
            "{0}-{1}",
            SingletonGameObject<GameManager>.Instance.ClientDisplayVersion,
            SingletonGameObject<GameManager>.Instance.AuthManager.UserId);
    }

    //  ---------------------------------------------------------------------
    protected override void OnDestroy() {
        base.OnDestroy();
        Events.Instance.RemoveListener<AuthEvent>(OnFBEvent);
    }
    #endregion EVENTS
}
