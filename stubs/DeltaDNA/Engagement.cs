// Stand-in for DeltaDNA Engage (DeltaDNA Engagement, ImageMessage) and the record of what the game sent
// (DDNAStandIn): Engage answers a decision point with no parameters unless a test has set a response;
// an image message (only from a test's response) fetches its resources on a following frame (failing
// when its image names no url) and is recorded when shown.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DeltaDNA
{
    public class Engagement
    {
        public Engagement(string decisionPoint, Params parameters = null)
        {
            DecisionPoint = decisionPoint;
            Parameters = parameters == null ? new Dictionary<string, object>() : parameters.AsDictionary();
        }

        public string DecisionPoint { get; private set; }
        internal Dictionary<string, object> Parameters { get; private set; }
        public string Raw { get; private set; }
        public Dictionary<string, object> JSON { get; private set; }
        public string Error { get; private set; }

        internal void Answer(Dictionary<string, object> response)
        {
            JSON = response;
            Raw = JsonConvert.SerializeObject(response);
        }
    }

    public class ImageMessage
    {
        private readonly Dictionary<string, object> _response;

        internal ImageMessage(Dictionary<string, object> response) { _response = response; }

        /// <summary>The image message an Engage answer holds, or null.</summary>
        public static ImageMessage Create(Engagement engagement)
        {
            return engagement.JSON != null && engagement.JSON.ContainsKey("image") ? new ImageMessage(engagement.JSON) : null;
        }

        public event Action OnDidReceiveResources;
        public event Action<string> OnDidFailToReceiveResources;

        /// <summary>Answers on a following frame: received, or failed when the image names no url.</summary>
        public void FetchResources()
        {
            DDNAStandIn.Record("ImageMessage.FetchResources");
            var image = _response["image"] as Dictionary<string, object>;
            if (image != null && image.ContainsKey("url")) new AsyncOperation(() => OnDidReceiveResources?.Invoke());
            else new AsyncOperation(() => OnDidFailToReceiveResources?.Invoke("the image names no url"));
        }

        public void Show() { DDNAStandIn.Record("ImageMessage.Show " + JsonConvert.SerializeObject(_response["image"])); }
    }

    public static class DDNAStandIn
    {
        private static readonly List<KeyValuePair<string, Dictionary<string, object>>> _events = new List<KeyValuePair<string, Dictionary<string, object>>>();
        private static readonly List<string> _calls = new List<string>();
        private static readonly Dictionary<string, Dictionary<string, object>> _responses = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>The events and transactions recorded, in order, with their parameters.</summary>
        public static IReadOnlyList<KeyValuePair<string, Dictionary<string, object>>> Events { get { return _events; } }

        /// <summary>The other SDK calls made, in order.</summary>
        public static IReadOnlyList<string> Calls { get { return _calls; } }

        /// <summary>For a test: what Engage answers for a decision point, and what an event of that name
        /// triggers ("parameters" for the game parameters handler, "image" for an image message).</summary>
        public static void SetResponseForTest(string decisionPointOrEvent, Dictionary<string, object> response)
        {
            _responses[decisionPointOrEvent] = response;
        }

        public static void ClearResponsesForTest() { _responses.Clear(); }

        internal static void Record(string call)
        {
            _calls.Add(call);
            Debug.Log("[DeltaDNA] " + call);
        }

        internal static void RecordEvent(string name, Dictionary<string, object> parameters)
        {
            _events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, parameters));
            Debug.Log("[DeltaDNA] event " + name + " " + JsonConvert.SerializeObject(parameters));
        }

        internal static Dictionary<string, object> EngageResponse(string decisionPoint)
        {
            var response = new Dictionary<string, object> { { "decisionPoint", decisionPoint }, { "parameters", new Dictionary<string, object>() } };
            Dictionary<string, object> set;
            if (_responses.TryGetValue(decisionPoint, out set))
                foreach (var kv in set) response[kv.Key] = kv.Value;
            return response;
        }

        internal static Dictionary<string, object> TriggerResponse(string eventName)
        {
            Dictionary<string, object> set;
            return _responses.TryGetValue(eventName, out set) ? set : null;
        }
    }
}
