/*
 * Runs the startup screen: shows the client version and fills a progress bar from the PlayMaker
 * FSM as startup events arrive. It then reveals the play and login buttons, and tears the screen
 * down when startup completes. Handlers attach in Start and detach in OnDestroy. The static
 * _waitForButtonPress outlives this object, so once play has been pressed, a later
 * ShowPlayButtonEvent presses play automatically.
 */
using EvtaTix;
using System;
using System.Collections;
using System.Collections.Generic;
using Tween;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(PlayMakerFSM))]
public class StartupScreenController : MonoBehaviour
{
    [SerializeField]
    private GameObject _startupScreen;
    [SerializeField]
    private GameObject _startupScreenBackground;
    [SerializeField]
    private Text _versionText;
    [SerializeField]
    private PlayMakerFSM _fsm;

    // menu
    [Header("Menu:")]
    [SerializeField]
    private GameObject _progressBar;
    [SerializeField]
    private Image _progressFill;
    [SerializeField]
    private GameObject _playButton;
    [SerializeField]
    private GameObject _facebookButton;

    // background
    [Header("Background:")]
    [SerializeField]
    private TweenController _backgroundTweener;
    [SerializeField]
    private TweenController _logoTweener;
    private static bool _waitForButtonPress = true;


    private void Start()
    {
        _versionText.text = SingletonGameObject<GameManager>.Instance.ClientDisplayVersion;
        Events.Instance.AddListener<StartupProgressEvent>(OnStartupProgressEvent);
        Events.Instance.AddListener<StartupCompleteEvent>(OnStartupComplete);
        Events.Instance.AddListener<ApplicationRestartEvent>(OnApplicationRestartEvent);
        Events.Instance.AddListener<AndroidBackButtonEvent>(HandleBackButton);
        Events.Instance.AddListener<ShowPlayButtonEvent>(OnShowPlayBtnEvent);
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<StartupProgressEvent>(OnStartupProgressEvent);
        Events.Instance.RemoveListener<StartupCompleteEvent>(OnStartupComplete);
        Events.Instance.RemoveListener<ApplicationRestartEvent>(OnApplicationRestartEvent);
        Events.Instance.RemoveListener<AndroidBackButtonEvent>(HandleBackButton);
        Events.Instance.RemoveListener<ShowPlayButtonEvent>(OnShowPlayBtnEvent);
        // AuthEvent is subscribed only in OnFacebookButton; when that type has no handlers at all,
        // RemoveListener returns without change.
        Events.Instance.RemoveListener<AuthEvent>(OnFacebookAuthEvent);
    }


    public void OnPlayButton()
    {
        _playButton.SetActive(false);
        _facebookButton.SetActive(false);
        Events.Instance.Raise(new PressPlayEvent());
        // Clearing the static flag makes later ShowPlayButtonEvents skip the title and call this
        // method directly.
        _waitForButtonPress = false;
    }


    public void OnFacebookButton()
    {
        // disable buttons during request
        _playButton.SetActive(false);
        _facebookButton.SetActive(false);

        // Duplicates are disallowed by default, so repeated presses keep one handler, which stays
        // attached until OnDestroy.
        Events.Instance.AddListener<AuthEvent>(OnFacebookAuthEvent);
        SingletonGameObject<GameManager>.Instance.AuthManager.FBLogin();

        Dictionary<string, object> param = new Dictionary<string, object>()
        {
            { "type", "HitFbButton" },
        };
        AnalyticsManager.RecordEvent(AnalyticsEventType.startup_flow, param);
    }


    private void OnFacebookAuthEvent(AuthEvent msg)
    {
        // Only login and logout outcomes restore the buttons; GSAuthComplete, GSAuthError and the
        // remaining types leave them as they are.
        switch (msg.EventType)
        {
            case AuthEvent.Type.FBLoginComplete:
            case AuthEvent.Type.FBLoginCanceled:
            case AuthEvent.Type.FBLoginError:
            case AuthEvent.Type.FBLogoutComplete:
            case AuthEvent.Type.FBNetworkRequired:
                // reenable buttons
                _playButton.SetActive(true);
                // The login button shows only while FB.IsLoggedIn is false.
                _facebookButton.SetActive(!Facebook.Unity.FB.IsLoggedIn);
                break;
        }
    }


    private void OnShowPlayBtnEvent(ShowPlayButtonEvent evt)
    {
        if (!_waitForButtonPress)
        {
            OnPlayButton();
            return;
        }
        StartCoroutine(StartTitleScreenTransition());
    }


    private IEnumerator StartTitleScreenTransition()
    {
        // After 1.5 s the logo tween starts only when the background tween finishes, while the
        // buttons appear at once.
        yield return new WaitForSeconds(1.5f);
        _backgroundTweener.Play(callback: () => _logoTweener.Play());
        _progressBar.SetActive(false);
        _playButton.SetActive(true);
        _facebookButton.SetActive(!Facebook.Unity.FB.IsLoggedIn);
    }


    private void OnStartupProgressEvent(StartupProgressEvent evt)
    {
        // Values above 1 are skipped rather than clamped, so a reading of 1.2 leaves the bar at
        // its previous fill.
        float progress = _fsm.GetProgress();
        // cap
        if (progress <= 1f)
        {
            _progressFill.fillAmount = progress;
        }
    }


    private void OnStartupComplete(StartupCompleteEvent evt)
    {
        SingletonGameObject<GameCanvas>.Instance.ClearBackground();
        Destroy(_startupScreen);
        Destroy(_startupScreenBackground);
        // The scene name comes from SceneType.Startup.ToString(), so the scene must carry that
        // enum name.
        SceneManager.UnloadSceneAsync(SceneType.Startup.ToString());
    }


    private void OnApplicationRestartEvent(ApplicationRestartEvent evt)
    {
        // Unlike OnStartupComplete, this neither clears the canvas background nor unloads the
        // scene.
        Destroy(_startupScreen);
        Destroy(_startupScreenBackground);
    }


    private void HandleBackButton(AndroidBackButtonEvent evt)
    {
        // The quit confirmation opens only when no popup is showing; otherwise the back press is
        // ignored here.
        if (SingletonGameObject<UIManager>.Instance.PopupCount != 0) return;

        SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>()
            .Init(
                MessagePopupController.MessageType.Confirm,
                "Msg_Quit_Game_Confirmation",
                "Title_Quit_Game",
                callback: confirm =>
                {
                    // Confirming calls PlatformUtils.SendApplicationToBackground; cancelling does
                    // nothing.
                    if (confirm) EvtaTix.Utilities.PlatformUtils.SendApplicationToBackground();
                });
    }
}
