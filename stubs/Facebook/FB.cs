// Stand-in for the Facebook SDK for Unity (Facebook.Unity FB, AccessToken, HttpMethod and the
// delegates): Init completes on a following frame; login signs in the local stand-in account of
// stubs/Facebook/Data/facebook.json (or is cancelled when FacebookStandIn.CancelLogin says so) and is
// kept under persistentDataPath as the SDK keeps its token; Graph API calls and app requests are
// recorded and answered from that data (FacebookStandIn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToList();
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        static FB()
        {
            Engine.RunReset += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            FacebookStandIn.Record("Init");
            new AsyncOperation(() =>
            {
                IsInitialized = true;
                AccessToken.CurrentAccessToken = FacebookStandIn.RestoreSession();
                onInitComplete?.Invoke();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> granted = (permissions ?? Enumerable.Empty<string>()).ToList();
            FacebookStandIn.Record("LogInWithReadPermissions " + string.Join(",", granted));
            new AsyncOperation(() =>
            {
                LoginResult result = FacebookStandIn.CancelLogin ? new LoginResult(null, true) : new LoginResult(FacebookStandIn.LogIn(granted), false);
                if (result.AccessToken != null) AccessToken.CurrentAccessToken = result.AccessToken;
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            FacebookStandIn.Record("LogOut");
            AccessToken.CurrentAccessToken = null;
            FacebookStandIn.LogOut();
        }

        /// <summary>
        /// Only printed here; the SDK logs an app activation event to Facebook.
        /// </summary>
        public static void ActivateApp() { FacebookStandIn.Record("ActivateApp"); }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FacebookStandIn.Record("API " + method + " " + query);
            AccessToken token = AccessToken.CurrentAccessToken;
            new AsyncOperation(() =>
            {
                GraphResult result = token == null
                    ? new GraphResult(null, "An active access token must be used to query information about the current user.")
                    : FacebookStandIn.Graph(token, query, method);
                callback?.Invoke(result);
            });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> recipients = (to ?? Enumerable.Empty<string>()).ToList();
            FacebookStandIn.Record("AppRequest to " + string.Join(",", recipients) + " title '" + title + "' message '" + message + "' data " + data);
            AccessToken token = AccessToken.CurrentAccessToken;
            new AsyncOperation(() =>
            {
                // With no recipients this answers as cancelled at once, where the SDK opens its
                // friend selector for the player to pick recipients.
                AppRequestResult result = token == null
                    ? new AppRequestResult(null, null, "An active access token must be used.", false)
                    : recipients.Count == 0
                        ? new AppRequestResult(null, null, null, true)
                        : new AppRequestResult(FacebookStandIn.SendAppRequest(token, recipients, message, title, data), recipients, null, false);
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// Only printed: nothing is sent, unlike the SDK, which logs the purchase as an app event
        /// to Facebook.
        /// </summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            FacebookStandIn.Record("LogPurchase " + logPurchase + " " + currency + " "
                + string.Join(",", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)));
        }
    }
}
