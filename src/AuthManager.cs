/*
 * AuthManager signs the player in through Facebook and GameSparks, or reuses the last saved user
 * id when the game is offline. Init waits for the Facebook SDK, then InitComplete picks offline or
 * online sign-in; online sign-in uses the Facebook token when a session exists and the device
 * identity otherwise. Every GameSparks reply first passes through OnAuthenticationResponse, which
 * updates UserId and IsNewPlayer and raises GSAuthComplete, and only then reaches the caller's own
 * callback. FBLogin and FBLogout compare UserId before and after re-authentication to decide
 * whether player data must be reloaded, and they report every outcome as an AuthEvent.
 */
using Facebook.Unity;
using GameSparks.Api.Responses;
using GameSparks.Core;
using EvtaTix;
using EvtaTix.LocalDataCache;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class AuthManager
{
    /// <summary>
    /// Read permissions requested at each Facebook login; the read-only wrapper keeps this shared
    /// static list from being modified.
    /// </summary>
    private static readonly ReadOnlyCollection<string> _fbPermissions = new ReadOnlyCollection<string>(new List<string>
    {
        "public_profile",
        "email",
        "user_friends",
        "user_birthday"
    });

    /// <summary>
    /// Whether or not the player is currently logged on to GameSparks.
    /// </summary>
    public bool IsOnlineAuthenticated
    {
        // Needs both a user id and GameSparks availability, so after OfflineAuth sets UserId from
        // storage IsAuthenticated is true while this stays false.
        get { return !string.IsNullOrEmpty(UserId) && SingletonGameObject<GameSparksManager>.Instance.GSAvailable; }
    }

    /// <summary>
    /// Whether or not the player has been identified by GameSparks.
    /// </summary>
    public bool IsAuthenticated
    {
        get { return !string.IsNullOrEmpty(UserId); }
    }

    public string UserId
    {
        get; private set;
    }

    public bool IsNewPlayer
    {
        get; private set;
    }

    public void Init()
    {
        bool isOffline = SingletonGameObject<GameManager>.Instance.IsOffline;
        if (!FB.IsInitialized)
        {
            // FB.Init calls InitComplete when it finishes; when the SDK is already initialized
            // InitComplete is called directly, so both paths continue the same way.
            FB.Init(InitComplete);
        }
        else
        {
            InitComplete();
        }
    }

    public void FBLogin()
    {
        if (FB.IsLoggedIn)
        {
            return;
        }

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup();
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBNetworkRequired });
            return;
        }

        // Registered before the login call so that an incoming new intent during login raises
        // FBLoginCanceled; OnLoginActivityLost and OnFBLoginComplete both unregister it, so it
        // fires at most once per attempt.
        Events.Instance.AddListener<NewIntentCallback>(OnLoginActivityLost);
        FB.LogInWithReadPermissions(_fbPermissions, OnFBLoginComplete);
    }

    public void FBLogout()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup();
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBNetworkRequired });
            return;
        }

        // Captured first because the device re-authentication below overwrites UserId in
        // OnAuthenticationResponse before this callback runs.
        string currentUserId = UserId;
        FB.LogOut();
        SingletonGameObject<SocialManager>.Instance.Logout();
        DeviceAuth(delegate (AuthenticationResponse response)
        {
            Events.Instance.Raise(new AuthEvent()
            {
                EventType = AuthEvent.Type.FBLogoutComplete,
                NewPlayer = response.NewPlayer
            });

            // A device account that differs from the Facebook one means player data must be
            // reloaded for the current UserId; on error UserId keeps its earlier value, because
            // OnAuthenticationResponse returns before assigning it. The server-side Facebook link
            // is removed only when the device resolves to the same user.
            if (response.HasErrors || response.UserId != currentUserId)
            {
                // The player has a new UserId for the device AuthenticatedUser
                SingletonGameObject<PlayerPersistenceManager>.Instance.Init(UserId, RaiseIdentityChangedEvent);
                return;
            }

            PlayerTransactionManager.DisconnectSocialAuth(delegate (SocialDisconnectResponse disconnectResponse)
            {
                if (disconnectResponse.HasErrors)
                {
                    DebugLog.LogError("Cannot unlink player's fb auth from user " + UserId + "\n" + disconnectResponse.Errors.JSON);
                }
            });
        });
    }

    private void InitComplete()
    {
        if (!FB.IsInitialized)
        {
            DebugLog.LogError("[AuthManager] Failed to initialize Facebook");
            return;
        }

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            OfflineAuth();
        }
        else
        {
            OnlineAuth();
        }
    }

    private void DeviceAuth(Action<AuthenticationResponse> onDeviceAuthComplete = null)
    {
        // Combining the delegates makes OnAuthenticationResponse run before the caller's callback,
        // so that callback already sees the updated UserId; adding a null callback leaves just
        // OnAuthenticationResponse.
        PlayerTransactionManager.DeviceAuthentication(OnAuthenticationResponse + onDeviceAuthComplete);
    }

    private void SocialAuth(Action<AuthenticationResponse> onSocialAuthComplete = null)
    {
        // Reads the current Facebook access token, so it is only called while a Facebook session
        // exists, from OnlineAuth when FB.IsLoggedIn or after a successful login.
        PlayerTransactionManager.SocialAuthentication(AccessToken.CurrentAccessToken.TokenString, OnAuthenticationResponse + onSocialAuthComplete);
    }

    private void OfflineAuth()
    {
        // Offline sign-in depends on the id saved by an earlier session; without one the player
        // must first authenticate online.
        string lastPlayedUserId = PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.LastPlayedUserId);
        if (string.IsNullOrEmpty(lastPlayedUserId))
        {
            DebugLog.LogError("[AuthManager] Failed to load last played player id, offline authorization failed");
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.OnlineAuthRequired });
            return;
        }

        UserId = lastPlayedUserId;
        Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.GSAuthComplete });
    }

    private void OnlineAuth()
    {
        FB.ActivateApp();
        if (FB.IsLoggedIn)
        {
            SocialAuth(response =>
            {
                // A rejected Facebook token is handled by logging out, and FBLogout then falls
                // back to device authentication.
                if (response.HasErrors)
                {
                    Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginError });
                    FBLogout();
                    return;
                }
            });
        }
        else
        {
            DeviceAuth();
        }
    }

    private void OnAuthenticationResponse(AuthenticationResponse response)
    {
        if (response.HasErrors)
        {
            DebugLog.LogError("[AuthManager] OnAuthenticationResponse Error: " + response.Errors.JSON);
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.GSAuthError });
            return;
        }

        UserId = response.UserId;
        // A missing NewPlayer flag counts as false here, while the event below carries the raw
        // nullable value.
        IsNewPlayer = response.NewPlayer ?? false;
        Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.GSAuthComplete, NewPlayer = response.NewPlayer });
    }

    private void OnLoginActivityLost(NewIntentCallback evt)
    {
        Events.Instance.RemoveListener<NewIntentCallback>(OnLoginActivityLost);
        Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginCanceled });
    }

    private void OnFBLoginComplete(ILoginResult result)
    {
        // The login callback arrived, so the lost-activity listener is no longer needed, whatever
        // the result.
        Events.Instance.RemoveListener<NewIntentCallback>(OnLoginActivityLost);
        if (!string.IsNullOrEmpty(result.Error))
        {
            DebugLog.LogError("[AuthManager] OnFBLoginComplete Error: " + result.Error);
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginError });
            return;
        }

        if (result.Cancelled)
        {
            Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginCanceled });
            return;
        }

        int currentLevelProgressId;
        // Progress and the current id are read before social auth replaces UserId, while
        // persistence still holds the data of the player who was signed in before.
        bool currentPlayerHasProgress = SingletonGameObject<PlayerPersistenceManager>.Instance.HasCurrentPlayerMadeAnyProgress(out currentLevelProgressId);
        string currentUserId = UserId;
        SocialAuth(delegate (AuthenticationResponse response)
        {
            if (response.HasErrors)
            {
                Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginError });
                FBLogout();
                return;
            }

            // same user as before
            if (UserId == currentUserId)
            {
                Events.Instance.Raise(new AuthEvent()
                {
                    EventType = AuthEvent.Type.FBLoginComplete,
                    NewPlayer = response.NewPlayer
                });
                return;
            }

            // if player has no progress, we can overwrite the data safely and continue
            if (!currentPlayerHasProgress)
            {
                Events.Instance.Raise(new AuthEvent()
                {
                    EventType = AuthEvent.Type.FBLoginComplete,
                    NewPlayer = response.NewPlayer
                });
                SingletonGameObject<PlayerPersistenceManager>.Instance.Init(UserId, RaiseIdentityChangedEvent);
                return;
            }

            // someone has progress so we display a prompt
            var scriptData = response.ScriptData;
            // The server's highest unlocked level for the Facebook account is shown beside local
            // progress; it falls back to 1 when the script data or key is absent, for example when
            // a null ScriptData yields null and then 1.
            int maxUnlockedLevelId = scriptData?.GetInt("maxLevelId") ?? 1;
            OverwritePlayerProgressController overwritePlayerProgressPopup = SingletonGameObject<UIManager>.Instance.OpenPopup<OverwritePlayerProgressController>();
            // The popup's callback receives the player's choice: confirming keeps the Facebook
            // identity and loads its data, and declining undoes the Facebook login.
            overwritePlayerProgressPopup.Init(currentLevelProgressId, maxUnlockedLevelId, delegate (bool confirm)
            {
                if (confirm)
                {
                    Events.Instance.Raise(new AuthEvent()
                    {
                        EventType = AuthEvent.Type.FBLoginComplete,
                        NewPlayer = response.NewPlayer
                    });

                    // the player confirmed that it wants to overwrite it's current progress
                    SingletonGameObject<PlayerPersistenceManager>.Instance.Init(UserId, RaiseIdentityChangedEvent);
                    return;
                }

                Events.Instance.Raise(new AuthEvent()
                {
                    EventType = AuthEvent.Type.FBLoginCanceled,
                    NewPlayer = response.NewPlayer
                });

                // player didn't confirm the progress override, so we log out from the facebook
                FBLogout();
            });
        });
    }

    private void RaiseIdentityChangedEvent()
    {
        // Passed as the completion callback to PlayerPersistenceManager.Init, so listeners hear of
        // the identity change only after the new player's data is loaded.
        Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.IdentityChanged });
    }
}
