using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GameSparks.Core;
using UnityEngine;
using GameSparks.Api.Requests;
using Helpshift;
using com.adjust.sdk;
using DeltaDNA;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using EvtaTix.Android;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using GameSparks.Api.Responses;
using Newtonsoft.Json;


public class SDKManager : SingletonGameObject<SDKManager>
{
    private HelpshiftSdk _helpshift;

    private const string FAQ = "FAQ";
    private const string CONVERSATION = "CONVERSATION";

    private const string IOS_PUSH = "IOS";
    private const string ANDROID_PUSH = "FCM";

    private const string AttributionInviteUrl = "https://app.adjust.com/YOUR_TRACKER_TOKEN?label=[user_id]";
    private bool _reInitializePush;


    private bool _didReceiveAuthEvent;
    private bool _isNewPlayer;
    private AdjustAttribution _attributionData;

    class PushRegistrationData
    {
        public string RegistrationID;
        public string PushToken;
        public string DeviceOS;
    }

    public void Awake()
    {
        CanScheduleNotifications = false;
        InitDeltaDNA();
        InitializeBugsnag();
        Events.Instance.AddListener<AppEvent>(HandleAppEvent);
        Events.Instance.AddListener<AuthEvent>(HandleAuthEvent);
    }

    void Start()
    {
        Events.Instance.AddListener<StartupCompleteEvent>(HandleStartupComplete);
        #if !DEVELOPMENT_BUILD
        if (IsAttributionEnabled())
        {
            InitAdjust();
        }
        #endif
        InitHelpshift();
    }

    private void InitializeBugsnag()
    {
        GameObject bugsnagObject = new GameObject("Bugsnag");
        Bugsnag.createBugsnagInstance(bugsnagObject, "YOUR_BUGSNAG_API_KEY");
        Bugsnag.NotifyLevel = Bugsnag.LogSeverity.Exception;
        Bugsnag.ReleaseStage = "prod";
    }

    public void InitDeltaDNA()
    {
        Singleton<DDNA>.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
        Singleton<DDNA>.Instance.ClientVersion = SingletonGameObject<GameManager>.Instance.ClientBuildNumber.ToString();
        AddNotificationEventhandlers();
        Singleton<DDNA>.Instance.StartSDK();
    }

    private bool IsLivesNotificationScheduled { get; set; }
    private bool Is24HourNotificationScheduled { get; set; }
    private bool Is7DayNotificationScheduled { get; set; }
    private bool IsDailySpinNotificationScheduled { get; set; }

    public bool CanScheduleNotifications { get; set; }

    public void RefreshPushTokensOnStartup()
    {
        if (!PushNotificationsEnabled() || !NotificationsAllowed())
        {
            return;
        }

        RegisterForPush();
    }

    public void AskForPushPermission()
    {
        if (!PushNotificationsEnabled() || NotificationsAllowed())
        {
            return;
        }

        OpenAppSettings();
    }

    private bool NotificationsAllowed()
    {
        bool notificationsAllowed = false;

        #if UNITY_ANDROID && !UNITY_EDITOR
        {
            notificationsAllowed = Android.NotificationsAllowed();
        }
        #endif

        return notificationsAllowed;
    }

    private void RegisterForPush()
    {
        #if UNITY_ANDROID
        Singleton<DDNA>.Instance.AndroidNotifications.RegisterForPushNotifications(false);
        #elif UNITY_IOS
        DDNAPushNotifications ddnaPN = new DDNAPushNotifications();
        ddnaPN.RegisterForPush(true, true, true);
        #endif

    }

    public void CheckPushPermission()
    {
#if UNITY_IOS
        Singleton<DDNA>.Instance.PushNotifications.CheckPushPermissionStatus();
#endif
    }

    private void OpenAppSettings()
    {
        _reInitializePush = !NotificationsAllowed();

        #if UNITY_ANDROID && !UNITY_EDITOR
        {
            Android.OpenApplicationDetailsSettings(Android.GetApplicationPackage());
        }
        #elif UNITY_IOS
        {
            Application.OpenURL("app-settings:");
        }
        #endif
    }

    private void AddNotificationEventhandlers()
    {
        #if UNITY_ANDROID
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidRegisterForPushNotifications += OnAndroidNotificationsOnOnDidRegisterForPushNotifications;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications += OnAndroidNotificationsOnOnDidFailToRegisterForPushNotifications;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidReceivePushNotification += OnAndroidNotificationsOnOnDidReceivePushNotification;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidLaunchWithPushNotification += OnAndroidNotificationsOnOnDidLaunchWithPushNotification;
        #elif UNITY_IOS
        Singleton<DDNA>.Instance.PushNotifications.OnPushNotificationRegistered += OnPushNotificationRegistered;
        Singleton<DDNA>.Instance.PushNotifications.OnPushNotificationRegistrationFailed += OnPushNotificationRegistrationFailed;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationReceiveNotification += OnDidPushNotificationReceiveNotification;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationFinishReceivingNotification += OnDidPushNotificationFinishReceivingNotification;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationReceiveNotificationResponse += OnDidPushNotificationReceiveNotificationResponse;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationAuthorizationStatusUpdate += OnDidPushNotificationAuthorizationStatusUpdate;
        #endif
    }

    void OnAndroidNotificationsOnOnDidLaunchWithPushNotification(string n)
    {
        DeepLinkNotification(n);
    }

    void OnAndroidNotificationsOnOnDidReceivePushNotification(string n)
    {
        DeepLinkNotification(n);
    }

    void OnAndroidNotificationsOnOnDidFailToRegisterForPushNotifications(string n)
    {
    }

    private void OnAndroidNotificationsOnOnDidRegisterForPushNotifications(string n)
    {
        if (IsAttributionEnabled())
        {
            Adjust.setDeviceToken(n);
        }
        SendRegistrationId(ANDROID_PUSH, n);
    }

    private void RemoveNotificationEventHandlers()
    {
        if (Singleton<DDNA>.Instance == null)
        {
            return;
        }

        #if UNITY_ANDROID
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidRegisterForPushNotifications -= OnAndroidNotificationsOnOnDidRegisterForPushNotifications;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications -= OnAndroidNotificationsOnOnDidFailToRegisterForPushNotifications;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidReceivePushNotification -= OnAndroidNotificationsOnOnDidReceivePushNotification;
        Singleton<DDNA>.Instance.AndroidNotifications.OnDidLaunchWithPushNotification -= OnAndroidNotificationsOnOnDidLaunchWithPushNotification;
        #elif UNITY_IOS
        Singleton<DDNA>.Instance.PushNotifications.OnPushNotificationRegistered -= OnPushNotificationRegistered;
        Singleton<DDNA>.Instance.PushNotifications.OnPushNotificationRegistrationFailed -= OnPushNotificationRegistrationFailed;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationReceiveNotification -= OnDidPushNotificationReceiveNotification;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationFinishReceivingNotification -= OnDidPushNotificationFinishReceivingNotification;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationReceiveNotificationResponse -= OnDidPushNotificationReceiveNotificationResponse;
        Singleton<DDNA>.Instance.PushNotifications.OnDidPushNotificationAuthorizationStatusUpdate -= OnDidPushNotificationAuthorizationStatusUpdate;
        #endif
    }

    private void UnregisterPushRegistrationRequest()
    {
        if(SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData == string.Empty)
        {
            return;
        }

        PushRegistrationData data = JsonConvert.DeserializeObject<PushRegistrationData>(SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData);

        PlayerTransactionManager.RemovePushRegistration(data.RegistrationID, delegate (TransactionResult result)
        {
            if (!result.Success)
            {
                DebugLog.LogError("[SDKManager] Error unregistering push registration: " + result.DataString);
            }
            else
            {
                SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData = string.Empty;
            }
        });
    }

    private void SendRegistrationId(string deviceOS, string pushToken)
    {
        if(SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData != string.Empty)
        {
            PushRegistrationData oldData = JsonConvert.DeserializeObject<PushRegistrationData>(SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData);

            if(oldData.PushToken == pushToken
                && oldData.DeviceOS == deviceOS)
            {
                return;
            }

            UnregisterPushRegistrationRequest();
        }

        PlayerTransactionManager.RegisterPushNotification(deviceOS, pushToken, delegate (PushRegistrationResponse response)
        {
            if(response.HasErrors)
            {
                DebugLog.LogError("[SDKManager] Push registration error: " + response.Errors.JSON);
            }
            else
            {
                PushRegistrationData registrationData = new PushRegistrationData()
                {
                    RegistrationID = response.RegistrationId,
                    PushToken = pushToken,
                    DeviceOS = deviceOS
                };

                SingletonGameObject<PlayerPersistenceManager>.Instance.PushRegistrationData = JsonConvert.SerializeObject(registrationData);
            }
        });
    }

    private bool PushNotificationsEnabled()
    {
        #if !DEVELOPMENT_BUILD && !UNITY_EDITOR
        return true;
        #else
        return false;
        #endif
    }

    private void HandleAppEvent(AppEvent msg)
    {
        switch (msg.EventType)
        {
            case AppEvent.Type.Start:
                TryLocalNotificationAnalytics();
                ClearLocalNotifications();

                if (!_reInitializePush)
                {
                    break;
                }

                _reInitializePush = false;

                if (!NotificationsAllowed())
                {
                    break;
                }

                RegisterForPush();
                break;
            case AppEvent.Type.Open:
                TryLocalNotificationAnalytics();
                ClearLocalNotifications();

                if (!_reInitializePush)
                {
                    break;
                }

                _reInitializePush = false;

                if (!NotificationsAllowed())
                {
                    break;
                }

                RegisterForPush();
                break;
            case AppEvent.Type.Close:
            case AppEvent.Type.Terminated:
                ClearLocalNotifications();
                ScheduleLivesRefilledNotification();
                Schedule24HourReturnNotification();
                Schedule7DayReturnNotification();
                int secondsUntilDailySpinShown = ScheduleDailySpinNotification();
                SaveNotificationTimers(secondsUntilDailySpinShown);
                break;
        }
    }

    private void ScheduleLivesRefilledNotification()
    {
        if (IsLivesNotificationScheduled)
        {
            return;
        }

        if(!CanScheduleNotifications)
        {
            return;
        }

        if(SingletonGameObject<PlayerPersistenceManager>.Instance.HasLives)
        {
            return;
        }

        double maxLivesRefillSeconds = Constants.LifeRefillInterval.TotalSeconds * SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxLives;

        String message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("LN_Lives");
        IsLivesNotificationScheduled = ScheduleLocalNotification(message, (int)maxLivesRefillSeconds, LocalNotifType.Lives);
    }

    private void Schedule24HourReturnNotification()
    {
        if (Is24HourNotificationScheduled)
        {
            return;
        }

        if(!CanScheduleNotifications)
        {
            return;
        }

        int hours24Interval = (int)Constants.DailyLocalNotificationInterval.TotalSeconds;

        String message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("LN_24h");
        Is24HourNotificationScheduled = ScheduleLocalNotification(message, hours24Interval, LocalNotifType.TwentyFourHour);
    }

    private void Schedule7DayReturnNotification()
    {
        if (Is7DayNotificationScheduled)
        {
            return;
        }

        if(!CanScheduleNotifications)
        {
            return;
        }

        int days7Interval = (int)Constants.WeeklyLocalNotificationInterval.TotalSeconds;
        String message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("LN_7d");

        Is7DayNotificationScheduled = ScheduleLocalNotification(message, days7Interval, LocalNotifType.SevenDay);
    }

    private int ScheduleDailySpinNotification()
    {
        if (IsDailySpinNotificationScheduled)
        {
            return -1;
        }

        if(!CanScheduleNotifications)
        {
            return -1;
        }

        if (SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.DAILY_SPIN))
        {
            return -1;
        }

        if(SingletonGameObject<GameManager>.Instance.DailySpinManager.Status == null)
        {
            return -1;
        }

        DailySpinStatus status = SingletonGameObject<GameManager>.Instance.DailySpinManager.Status;

        int timeUntilShown = 0;

        if (status.SpinCount > 0)
        {
            DateTime rewardAtTime = PlayerClockManager.CurrentUtcTime.AddDays(1.0);
            DateTime spinnerAnnouncementTime =
                new DateTime(rewardAtTime.Year, rewardAtTime.Month, rewardAtTime.Day, 0, 0, 0, DateTimeKind.Utc);

            DateTime spinnerAnnouncementTimeLocal = spinnerAnnouncementTime.ToLocalTime();

            if (spinnerAnnouncementTimeLocal.Hour < 8)
            {
                spinnerAnnouncementTimeLocal = spinnerAnnouncementTimeLocal.AddHours(8.0);
            }
            else if (spinnerAnnouncementTimeLocal.Hour > 22)
            {
                spinnerAnnouncementTimeLocal = spinnerAnnouncementTimeLocal.AddHours(10.0);
            }

            timeUntilShown =
                (int)(spinnerAnnouncementTimeLocal - PlayerClockManager.CurrentUtcTime.ToLocalTime()).TotalSeconds;
        }
        else
        {
            timeUntilShown = 3600;
        }

        String message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("LN_DailySpin");
        IsDailySpinNotificationScheduled = ScheduleLocalNotification(message, timeUntilShown, LocalNotifType.DailySpin);

        return timeUntilShown;
    }

    public bool ScheduleLocalNotification(string message, int secondsUntilShown, LocalNotifType type, DeepLinkPath path = DeepLinkPath.none)
    {
        if (!PushNotificationsEnabled())
        {
            return false;
        }

        if (!NotificationsAllowed())
        {
            return false;
        }

        if (string.IsNullOrEmpty(message))
        {
            DebugLog.LogWarning("Error scheduling notification: no message");
            return false;
        }

        #if UNITY_ANDROID && !UNITY_EDITOR
        {
            Android.ShowNotification((int)type, (int)path, DateTime.UtcNow.AddSeconds(secondsUntilShown), null, message, Color.black, true, true, true, string.Empty);
            return true;
        }
        #endif

        return false;
    }

    private void ClearLocalNotifications()
    {
        Is24HourNotificationScheduled = false;
        Is7DayNotificationScheduled = false;
        IsLivesNotificationScheduled = false;
        IsDailySpinNotificationScheduled = false;

        foreach (int notificationType in Enum.GetValues(typeof(LocalNotifType)))
        {
            #if UNITY_ANDROID
            Android.CancelNotification(notificationType);
            #endif
        }
    }

    private void InitHelpshift()
    {
        if (HelpShiftAvailable())
        {
            _helpshift = HelpshiftSdk.getInstance();
            _helpshift.install();

            if(!SingletonGameObject<GameManager>.Exists)
            {
                return;
            }

            String playerId = SingletonGameObject<GameManager>.Instance.AuthManager.UserId;

            if(!string.IsNullOrEmpty(playerId))
            {
                _helpshift.login(new HelpshiftUser.Builder(playerId, string.Empty).build());
            }
        }
    }

    public void ShowFaq()
    {
        if (!HelpShiftAvailable())
        {
            return;
        }

        RequestPermissions(FAQ);
    }

    public void ContactSupport()
    {
        if (!HelpShiftAvailable())
        {
            return;
        }

        RequestPermissions(CONVERSATION);
    }

    private void HelpShiftFaq()
    {
        Dictionary<string, object> config = new Dictionary<string, object>();
        _helpshift.showFAQs(config);
    }

    private void HelpShiftConversation()
    {
        Dictionary<string, object> config = new Dictionary<string, object>();
        _helpshift.showConversation(config);
    }

    private void ShowFeature(string feature)
    {
        if (feature == FAQ)
        {
            HelpShiftFaq();
        }
        else if(feature == CONVERSATION)
        {
            HelpShiftConversation();
        }
    }

    private void RequestPermissions(string feature)
    {
        // To request optional permissions, add the permissions to the array below
        // Do not remove the permissions listed below, since they are used by Helpshift
        string[] permissions = {
            "android.permission.WRITE_EXTERNAL_STORAGE",
        };

        string[] requestPermissions = permissions.ToList().Where(x => !AndroidPermissions.IsPermissionGranted(x)).ToArray();

        if (requestPermissions.Length == 0)
        {
            ShowFeature(feature);
            return;
        }

        Events.EventDelegate<NewIntentCallback> onPermissionRequestLost = null;

        onPermissionRequestLost = delegate (NewIntentCallback newIntent)
        {
            Events.Instance.RemoveListener(onPermissionRequestLost);
            SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true).Init(MessagePopupController.MessageType.Confirm, "UI_Write_Permission_Needed", "Title_Permission", false, delegate (bool confirm)
            {
                if (confirm)
                {
                    RequestPermissions(feature);
                }
            }, false);
        };

        Events.Instance.AddListener(onPermissionRequestLost);

        AndroidPermissions.RequestPermissions(requestPermissions, delegate (AndroidPermissions.PermissionRequestResult[] results)
        {
            Events.Instance.RemoveListener(onPermissionRequestLost);

            foreach (AndroidPermissions.PermissionRequestResult result in results)
            {
                if (result.Status == AndroidPermissions.PermissionStatus.Denied)
                {
                    if (result.ShouldShowRequestPermissionRationale)
                    {
                        SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true).Init(MessagePopupController.MessageType.Confirm, "UI_Write_Permission_Needed", "Title_Permission", false, delegate (bool confirm)
                        {
                            if (confirm)
                            {
                                RequestPermissions(feature);
                            }
                        }, false);
                    }
                    else
                    {
                        SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true).Init(MessagePopupController.MessageType.Confirm, "UI_Write_Permission_Needed", "Title_Permission", false, delegate (bool confirm)
                        {
                            if (confirm)
                            {
                                Android.OpenApplicationDetailsSettings(Android.GetApplicationPackage());
                            }
                        }, false);
                    }
                    return;
                }
            }

            ShowFeature(feature);
        });
    }

    private bool HelpShiftAvailable()
    {
        #if UNITY_EDITOR || DEVELOPMENT_BUILD
        return false;
        #else
        return true;
        #endif
    }

    public bool IsAttributionEnabled()
    {
        #if UNITY_EDITOR || DEVELOPMENT_BUILD
        return false;
        #else
        return true;
        #endif
    }

    private void InitAdjust()
    {
        AdjustConfig adjustConfig = new AdjustConfig(  "YOUR_ADJUST_APP_TOKEN",
                                                       AdjustEnvironment.Production,
                                                       true);
        adjustConfig.setLogLevel(AdjustLogLevel.Suppress);
        adjustConfig.setAttributionChangedDelegate(OnAttributionChanged, "Adjust");
        adjustConfig.setDeferredDeeplinkDelegate(TryParseLink, "Adjust");
        Adjust.start(adjustConfig);
    }

    private void OnAttributionChanged(AdjustAttribution attribution)
    {
        _attributionData = attribution;

        if(!string.IsNullOrEmpty(_attributionData.clickLabel))
        {
            _attributionData.clickLabel = Utils.Deobfuscate(_attributionData.clickLabel);
        }

        TryRegisterFriendInstall();
        AnalyticsManager.RecordAttributionEvent(attribution);
    }

    private void TryRegisterFriendInstall()
    {
        if (!_didReceiveAuthEvent)
        {
            return;
        }

        if (!_isNewPlayer)
        {
            return;
        }

        if (_attributionData == null || string.IsNullOrEmpty(_attributionData.clickLabel))
        {
            return;
        }

        PlayerTransactionManager.RegisterFriendInstall(_attributionData.clickLabel, OnRegisterFriendInstall);
        _attributionData = null;
    }

    private static void OnRegisterFriendInstall(TransactionResult result)
    {
        if (!result.Success)
        {
            DebugLog.LogError("Failed to register friend install: " + result.DataString);
        }
    }

    public static string GetInviteUrl()
    {
        string userId = SingletonGameObject<GameManager>.Instance.AuthManager.UserId;

        if (string.IsNullOrEmpty(userId))
        {
            DebugLog.LogError("Trying to get invite url for unauthenticated user");
            return string.Empty;
        }

        string encodedUserId = Utils.Obfuscate(userId);
        string inviteUrl = AttributionInviteUrl.Replace(Constants.USER_ID_TOKEN, encodedUserId);
        return inviteUrl;
    }

    public void TryParseLink(string link)
    {
        Adjust.appWillOpenUrl (link);

        string[] split = link.Split('/');

        for (int i = 1; i < split.Length; i++)
        {
            string path = split[i];

            int campaignIndex = path.IndexOf('?');

            if (campaignIndex >= 0 && i == split.Length - 1)
            {
                path = path.Substring(0, campaignIndex);
            }

            if (Enum.IsDefined(typeof(DeepLinkPath), path))
            {
                DeepLinkPath result = (DeepLinkPath)Enum.Parse(typeof(DeepLinkPath), path);
                HandleDeepLink(result);
            }
        }
    }

    public void DeepLinkNotification(string notification)
    {
        var typeDefinition = new { Action = DeepLinkPath.none };
        var results = JsonConvert.DeserializeAnonymousType(notification, typeDefinition);
        HandleDeepLink(results.Action);
    }

    private void HandleDeepLink(DeepLinkPath path)
    {
        switch(path)
        {
            case DeepLinkPath.inbox:
                AddCommand(new OpenDeepLinkInboxCommand());
                break;
            case DeepLinkPath.store:
                AddCommand(new OpenDeepLinkStoreCommand());
                break;
        }
    }

    private void AddCommand(AbstractCommand command)
    {
        bool canExecuteNow = (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene) && SingletonGameObject<GameManager>.Instance.IsStartUpCompleted;

        SingletonGameObject<GameManager>.Instance.Commands.AddCommand(command, canExecuteNow, false);
    }

    public void RateApp()
    {
        #if UNITY_ANDROID && !UNITY_EDITOR
        Application.OpenURL("market://details?id=" + Application.identifier);
        #elif UNITY_IOS && !UNITY_EDITOR
        Application.OpenURL(SingletonGameObject<GameManager>.Instance.GameVariables.AppStoreLink);
        #endif
    }

    public void NativeShare()
    {
        #if UNITY_ANDROID
        {
            Android.ShareText(SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("UI_Native_Share_Subject"), SingletonGameObject<GameManager>.Instance.GameVariables.GooglePlayLink, true, SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("UI_Native_Share_Via"));
        }
        #elif UNITY_IOS
        {
            NativeShareController.ShareAction(SingletonGameObject<GameManager>.Instance.GameVariables.AppStoreLink);
        }
        #endif
    }

    private void HandleStartupComplete(StartupCompleteEvent e)
    {
        CanScheduleNotifications = true;
    }

    private void HandleAuthEvent(AuthEvent evt)
    {
        if (evt.EventType == AuthEvent.Type.GSAuthComplete)
        {
            _didReceiveAuthEvent = true;
            _isNewPlayer = evt.NewPlayer.HasValue ? evt.NewPlayer.Value : false;

            TryRegisterFriendInstall();

            String playerId = SingletonGameObject<GameManager>.Instance.AuthManager.UserId;

            Bugsnag.SetUser(playerId, string.Empty, string.Empty);

            if (_helpshift != null)
            {
                _helpshift.logout();
                _helpshift.login(new HelpshiftUser.Builder(playerId, string.Empty).build());
            }
        }
    }

    public override void OnDestroy()
    {
        RemoveNotificationEventHandlers();
        Events.Instance.RemoveListener<AppEvent>(HandleAppEvent);
        Events.Instance.RemoveListener<AuthEvent>(HandleAuthEvent);
        Events.Instance.RemoveListener<StartupCompleteEvent>(HandleStartupComplete);

        base.OnDestroy();
    }

    private void SaveNotificationTimers(int dailySpinNotifSecondsUntilShown = -1)
    {
        if(!CanScheduleNotifications)
        {
            return;
        }

        if (!PushNotificationsEnabled())
        {
            return;
        }

        if (!NotificationsAllowed())
        {
            return;
        }

        if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData == null)
        {
            return;
        }

        // Determined using current lives
        PlayerKeyValue.SetBoolValue(PlayerKeyValue.Key.HasLivesOnApplicationPause, SingletonGameObject<PlayerPersistenceManager>.Instance.HasLives);

        if (dailySpinNotifSecondsUntilShown != -1)
        {
            PlayerKeyValue.SetIntValue(PlayerKeyValue.Key.DailySpinNotifSecondsUntilShown, dailySpinNotifSecondsUntilShown);
        }

        PlayerKeyValue.Save();
    }

    private void TryLocalNotificationAnalytics()
    {
        if (PlayerKeyValue.HasDataForKey(PlayerKeyValue.Key.HasLivesOnApplicationPause) &&
            PlayerKeyValue.HasDataForKey(PlayerKeyValue.Key.LastPlayedTime))
        {
            bool hadLives = PlayerKeyValue.GetBoolValue(PlayerKeyValue.Key.HasLivesOnApplicationPause);
            string lastPlayedTimeString = PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.LastPlayedTime);
            PlayerKeyValue.DeleteValue(PlayerKeyValue.Key.HasLivesOnApplicationPause);

            DateTime now = DateTime.Now;
            DateTime lastPlayedTime = DateTime.FromBinary(System.Int64.Parse(lastPlayedTimeString));

            if (!hadLives && lastPlayedTime.Add(Constants.LifeRefillInterval) < now)
            {
                RecordLocalNotification(LocalNotifType.Lives, "received");
            }

            if (lastPlayedTime.Add(Constants.DailyLocalNotificationInterval) < now)
            {
                RecordLocalNotification(LocalNotifType.TwentyFourHour, "received");
            }

            if (lastPlayedTime.Add(Constants.WeeklyLocalNotificationInterval) < now)
            {
                RecordLocalNotification(LocalNotifType.SevenDay, "received");
            }

            if (PlayerKeyValue.HasDataForKey(PlayerKeyValue.Key.DailySpinNotifSecondsUntilShown))
            {
                int secondsUntilDailySpinShown = PlayerKeyValue.GetIntValue(PlayerKeyValue.Key.DailySpinNotifSecondsUntilShown);
                PlayerKeyValue.DeleteValue(PlayerKeyValue.Key.DailySpinNotifSecondsUntilShown);

                if (lastPlayedTime.AddSeconds(secondsUntilDailySpinShown) < now)
                {
                    RecordLocalNotification(LocalNotifType.DailySpin, "received");
                }
            }
        }
    }

    public static void RecordLocalNotification(LocalNotifType type, string status)
    {
        if (type == LocalNotifType.none)
        {
            DebugLog.LogError("Trying to log notification opened for invalid type");
            return;
        }

        var parameters = new Dictionary<string, object>
        {
            { "notification_status", status },
            { "notification_type", type.ToString() }
        };

        AnalyticsManager.RecordEvent(AnalyticsEventType.local_notification, parameters, true);
    }
}
