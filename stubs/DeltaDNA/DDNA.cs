// Stand-in for the DeltaDNA analytics SDK (DeltaDNA DDNA, Singleton<T>, Logger, AndroidNotifications):
// events and transactions are recorded and printed (DDNAStandIn.Events); Engage answers no parameters
// unless a test sets a response (DDNAStandIn); push registration answers a device token.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DeltaDNA
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (!_instance)
                {
                    var go = new GameObject(typeof(T).Name);
                    _instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }
    }

    public static class Logger
    {
        public enum Level { DEBUG, INFO, WARNING, ERROR }
    }

    public class DDNA : Singleton<DDNA>
    {
        private const string UserIdKey = "DDSDK_USER_ID";

        public string ClientVersion { get; set; }
        public string UserID { get; private set; }
        public AndroidNotifications AndroidNotifications { get; } = new AndroidNotifications();

        public void SetLoggingLevel(Logger.Level level) { DDNAStandIn.Record("SetLoggingLevel " + level); }

        /// <summary>Starts a session; the user id is made once and kept, as the SDK keeps it.</summary>
        public void StartSDK()
        {
            if (!PlayerPrefs.HasKey(UserIdKey)) PlayerPrefs.SetString(UserIdKey, Guid.NewGuid().ToString());
            UserID = PlayerPrefs.GetString(UserIdKey);
            DDNAStandIn.Record("StartSDK user " + UserID + " client " + ClientVersion);
        }

        public void StopSDK() { DDNAStandIn.Record("StopSDK"); }

        public EventAction RecordEvent(string eventName, Dictionary<string, object> eventParams)
        {
            DDNAStandIn.RecordEvent(eventName, new Dictionary<string, object>(eventParams));
            return new EventAction(eventName);
        }

        public EventAction RecordEvent<T>(T gameEvent) where T : GameEvent<T>
        {
            DDNAStandIn.RecordEvent(gameEvent.Name, gameEvent.Parameters);
            return new EventAction(gameEvent.Name);
        }

        public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError)
        {
            DDNAStandIn.Record("RequestEngagement " + engagement.DecisionPoint + " " + JsonConvert.SerializeObject(engagement.Parameters));
            new AsyncOperation(() =>
            {
                engagement.Answer(DDNAStandIn.EngageResponse(engagement.DecisionPoint));
                onCompleted?.Invoke(engagement);
            });
        }
    }

    public class AndroidNotifications
    {
        public event Action<string> OnDidRegisterForPushNotifications;
        public event Action<string> OnDidFailToRegisterForPushNotifications;
        public event Action<string> OnDidReceivePushNotification;
        public event Action<string> OnDidLaunchWithPushNotification;

        /// <summary>Registers with the push service: the device's token answers on a following frame.</summary>
        public void RegisterForPushNotifications(bool secondary = false)
        {
            DDNAStandIn.Record("RegisterForPushNotifications");
            new AsyncOperation(() => OnDidRegisterForPushNotifications?.Invoke("push-token-" + SystemInfo.deviceUniqueIdentifier));
        }
    }
}
