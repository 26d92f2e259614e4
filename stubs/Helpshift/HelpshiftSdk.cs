// Stand-in for the Helpshift support SDK (Helpshift HelpshiftSdk, HelpshiftUser): what the game sends is
// recorded (HelpshiftStandIn.Calls) and printed; no support screen exists on this machine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
    /// <summary>
    /// Each SdkCall only appends a text line to HelpshiftStandIn.Calls and writes it to the Unity
    /// log. Config turns a config map into comma-joined key=value pairs, and a null map throws.
    /// </summary>
    public class HelpshiftUser
    {
        internal readonly string identifier, email;

        private HelpshiftUser(string identifier, string email)
        {
            this.identifier = identifier;
            this.email = email;
        }

        public class Builder
        {
            private readonly string _identifier, _email;

            public Builder(string identifier, string email)
            {
                _identifier = identifier;
                _email = email;
            }

            public HelpshiftUser build() { return new HelpshiftUser(_identifier, _email); }
        }
    }

    public class HelpshiftSdk
    {
        private static HelpshiftSdk _instance;

        private HelpshiftSdk() { }

        public static HelpshiftSdk getInstance() { return _instance ?? (_instance = new HelpshiftSdk()); }

        public void install() { HelpshiftStandIn.Record("install"); }
        public void login(HelpshiftUser user) { HelpshiftStandIn.Record("login " + user.identifier + " " + user.email); }
        public void logout() { HelpshiftStandIn.Record("logout"); }
        public void showFAQs(Dictionary<string, object> configMap) { HelpshiftStandIn.Record("showFAQs " + Config(configMap)); }
        public void showConversation(Dictionary<string, object> configMap) { HelpshiftStandIn.Record("showConversation " + Config(configMap)); }

        private static string Config(Dictionary<string, object> configMap) { return string.Join(",", configMap.Select(c => c.Key + "=" + c.Value)); }
    }

    public static class HelpshiftStandIn
    {
        private static readonly List<string> _calls = new List<string>();

        /// <summary>What the game sent to Helpshift, in order.</summary>
        public static IReadOnlyList<string> Calls { get { return _calls; } }

        internal static void Record(string call)
        {
            _calls.Add(call);
            Debug.Log("[Helpshift] " + call);
        }
    }
}
