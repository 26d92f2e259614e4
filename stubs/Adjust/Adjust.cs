// Stand-in for the Adjust attribution SDK (com.adjust.sdk Adjust, AdjustConfig, AdjustEvent,
// AdjustAttribution, AdjustEnvironment, AdjustLogLevel): what the game sends is printed;
// no attribution is answered on this machine unless a test gives one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel = AdjustLogLevel.Info;
        internal Action<AdjustAttribution> attributionChangedDelegate;
        internal Action<string> deferredDeeplinkDelegate;

        /// <summary>
        /// The allowSuppressLogLevel argument is ignored in this stub, whereas in the Adjust SDK it
        /// is what allows Suppress to be used as the log level.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        /// <summary>
        /// Both delegate setters ignore sceneName and only store the delegate.
        /// </summary>
        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust") { this.attributionChangedDelegate = attributionChangedDelegate; }
        public void setDeferredDeeplinkDelegate(Action<string> deferredDeeplinkDelegate, string sceneName = "Adjust") { this.deferredDeeplinkDelegate = deferredDeeplinkDelegate; }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency, transactionId;
        internal readonly List<KeyValuePair<string, string>> callbackParameters = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, string>> partnerParameters = new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
        public void addCallbackParameter(string key, string value) { callbackParameters.Add(new KeyValuePair<string, string>(key, value)); }
        public void addPartnerParameter(string key, string value) { partnerParameters.Add(new KeyValuePair<string, string>(key, value)); }
    }

    public class AdjustAttribution
    {
        public string trackerToken { get; set; }
        public string trackerName { get; set; }
        public string network { get; set; }
        public string campaign { get; set; }
        public string adgroup { get; set; }
        public string creative { get; set; }
        public string clickLabel { get; set; }
        public string adid { get; set; }
    }

    public static class Adjust
    {
        /// <summary>
        /// This only keeps the config and prints it. Unlike the Adjust SDK, it starts no session
        /// and sends nothing to Adjust's servers.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            AdjustStandIn.Config = adjustConfig;
            AdjustStandIn.Record("start " + adjustConfig.appToken + " " + adjustConfig.environment + " log " + adjustConfig.logLevel);
        }

        /// <summary>
        /// The event is turned into one printed line and is never sent to Adjust.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            AdjustStandIn.Record("trackEvent " + adjustEvent.eventToken
                + (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : "")
                + (adjustEvent.transactionId != null ? " transaction " + adjustEvent.transactionId : "")
                + (adjustEvent.callbackParameters.Count > 0 ? " callback " + string.Join(",", adjustEvent.callbackParameters.Select(p => p.Key + "=" + p.Value)) : "")
                + (adjustEvent.partnerParameters.Count > 0 ? " partner " + string.Join(",", adjustEvent.partnerParameters.Select(p => p.Key + "=" + p.Value)) : ""));
        }

        public static void setDeviceToken(string deviceToken) { AdjustStandIn.Record("setDeviceToken " + deviceToken); }
        public static void appWillOpenUrl(string url) { AdjustStandIn.Record("appWillOpenUrl " + url); }
    }

    public static class AdjustStandIn
    {
        internal static AdjustConfig Config;

        /// <summary>For a test: the install's attribution arrives, as Adjust's servers would send it.</summary>
        public static void AttributeForTest(AdjustAttribution attribution)
        {
            Config.attributionChangedDelegate(attribution);
        }

        internal static void Record(string call)
        {
            Debug.Log("[Adjust] " + call);
        }
    }
}
