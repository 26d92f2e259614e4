// Stand-in for Facebook's service behind the SDK: the local stand-in account and its friends and
// incoming app requests (stubs/Facebook/Data/facebook.json), the access tokens it issued, the session
// the SDK keeps and the requests sent (a file under persistentDataPath), and the Graph API answers for
// the queries the game makes (/me with fields, /me/apprequests). Every SDK call is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FacebookStandIn
    {
        private class Session
        {
            public string token;
            public List<string> permissions = new List<string>();
            public Dictionary<string, string> issuedTokens = new Dictionary<string, string>();
            public List<string> claimedRequests = new List<string>();
            public List<JObject> sentRequests = new List<JObject>();
            public int nextRequest;
        }

        private static JObject _data;
        private static string _dataPath;
        private static Session _session;
        private static string _sessionPath;

        /// <summary>When set, the login dialog answers as cancelled by the player.</summary>
        public static bool CancelLogin { get; set; }

        /// <summary>The stand-in account, its friends and its incoming app requests.</summary>
        public static string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "Facebook", "Data", "facebook.json");

        /// <summary>The app requests sent (to, message, title, data), kept with the session.</summary>
        public static IReadOnlyList<JObject> SentRequests { get { return State.sentRequests; } }

        internal static void Record(string call)
        {
            Debug.Log("[Facebook] " + call);
        }

        private static JObject Data
        {
            get
            {
                if (_data == null || _dataPath != DataFile)
                {
                    _dataPath = DataFile;
                    using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(_dataPath))) { DateParseHandling = DateParseHandling.None })
                        _data = JObject.Load(reader);
                }
                return _data;
            }
        }

        private static string SessionPath { get { return Path.Combine(Application.persistentDataPath, "Facebook", "session.json"); } }

        private static Session State
        {
            get
            {
                if (_session == null || _sessionPath != SessionPath)
                {
                    _sessionPath = SessionPath;
                    _session = File.Exists(_sessionPath) ? JsonConvert.DeserializeObject<Session>(File.ReadAllText(_sessionPath)) : new Session();
                }
                return _session;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_sessionPath));
            File.WriteAllText(_sessionPath, JsonConvert.SerializeObject(_session, Formatting.Indented));
        }

        private static JObject User { get { return (JObject)Data["user"]; } }
        private static IEnumerable<JObject> Friends { get { return ((JArray)Data["friends"]).Cast<JObject>(); } }

        // ---- the SDK's session ----
        internal static AccessToken RestoreSession()
        {
            return State.token == null ? null : new AccessToken(State.token, State.issuedTokens[State.token], State.permissions);
        }

        internal static AccessToken LogIn(List<string> permissions)
        {
            string userId = (string)User["id"];
            string token = "EAAStandIn" + Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + Guid.NewGuid().ToString("N"))).TrimEnd('=');
            State.issuedTokens[token] = userId;
            State.token = token;
            State.permissions = permissions;
            Save();
            return new AccessToken(token, userId, permissions);
        }

        internal static void LogOut()
        {
            State.token = null;
            Save();
        }

        // ---- what the game's server asks Facebook ----
        /// <summary>The Facebook user id an access token was issued to, or null.</summary>
        internal static string UserIdForToken(string token)
        {
            string userId;
            return token != null && State.issuedTokens.TryGetValue(token, out userId) ? userId : null;
        }

        internal static string NameOf(string userId)
        {
            JObject person = userId == (string)User["id"] ? User : Friends.FirstOrDefault(f => (string)f["id"] == userId);
            return person == null ? null : (string)person["name"];
        }

        /// <summary>Deletes an incoming app request of the token's user and answers the lives it carries,
        /// or null when there is no such request.</summary>
        internal static int? ClaimRequest(string token, string requestId)
        {
            string userId = UserIdForToken(token);
            JObject request = userId == null ? null : IncomingRequests(userId).FirstOrDefault(r => (string)r["id"] == requestId || ((string)r["id"]).StartsWith(requestId + "_"));
            if (request == null) return null;
            // The delete is only printed; the id is kept in the session's claimedRequests, which
            // hides the request from IncomingRequests while the data file stays as it is.
            Record("API DELETE /" + (string)request["id"]);
            State.claimedRequests.Add((string)request["id"]);
            Save();
            JObject data = JObject.Parse((string)request["data"] ?? "{}");
            return (int?)data["Lives"] ?? 0;
        }

        internal static string SendAppRequest(AccessToken token, List<string> to, string message, string title, string data)
        {
            string requestId = (400000000000001L + State.nextRequest++).ToString();
            State.sentRequests.Add(new JObject { { "request", requestId }, { "from", token.UserId }, { "to", new JArray(to) }, { "message", message }, { "title", title }, { "data", data } });
            Save();
            return requestId;
        }

        private static IEnumerable<JObject> IncomingRequests(string userId)
        {
            if (userId != (string)User["id"]) return Enumerable.Empty<JObject>();
            return ((JArray)Data["appRequests"]).Cast<JObject>()
                .Select(r => new JObject
                {
                    { "id", (string)r["id"] + "_" + userId },
                    { "message", r["message"] },
                    { "from", Friends.FirstOrDefault(f => (string)f["id"] == (string)r["from"]) },
                    { "data", r["data"] },
                    { "created_time", r["created_time"] }
                })
                .Where(r => !State.claimedRequests.Contains((string)r["id"]));
        }

        // ---- the Graph API ----
        private class Field
        {
            public string Name;
            public readonly Dictionary<string, string> Modifiers = new Dictionary<string, string>();
            public List<Field> Fields;
        }

        /// <summary>
        /// Answers only GET /me and GET /me/apprequests, and every other query gives an error.
        /// Fields come back whatever permissions were granted, whereas the real Graph API needs
        /// user_friends before it lists friends.
        /// </summary>
        internal static GraphResult Graph(AccessToken token, string query, HttpMethod method)
        {
            string userId = UserIdForToken(token.TokenString);
            if (userId == null) return new GraphResult(null, "Error validating access token");
            int q = query.IndexOf('?');
            string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
            string fieldsText = q < 0 ? "" : query.Substring(q + 1).Split('&').Where(x => x.StartsWith("fields=")).Select(x => x.Substring(7)).FirstOrDefault() ?? "";
            int pos = 0;
            List<Field> fields = ParseFields(fieldsText, ref pos);
            if (method == HttpMethod.GET && path == "me")
                return new GraphResult(Render(User, fields, true), null);
            if (method == HttpMethod.GET && path == "me/apprequests")
                return new GraphResult(List(IncomingRequests(userId).ToList(), fields, int.MaxValue), null);
            return new GraphResult(null, "Unsupported " + method + " request: " + query);
        }

        private static List<Field> ParseFields(string text, ref int pos)
        {
            var fields = new List<Field>();
            while (pos < text.Length && text[pos] != '}')
            {
                var field = new Field();
                int start = pos;
                while (pos < text.Length && ",.{}".IndexOf(text[pos]) < 0) pos++;
                field.Name = text.Substring(start, pos - start);
                while (pos < text.Length && text[pos] == '.')
                {
                    int open = text.IndexOf('(', pos), close = text.IndexOf(')', pos);
                    field.Modifiers[text.Substring(pos + 1, open - pos - 1)] = text.Substring(open + 1, close - open - 1);
                    pos = close + 1;
                }
                if (pos < text.Length && text[pos] == '{')
                {
                    pos++;
                    field.Fields = ParseFields(text, ref pos);
                    pos++;
                }
                if (pos < text.Length && text[pos] == ',') pos++;
                fields.Add(field);
            }
            return fields;
        }

        private static JObject Render(JObject person, List<Field> fields, bool isUser)
        {
            var result = new JObject { { "id", person["id"] } };
            foreach (Field f in fields)
            {
                if (f.Name == "picture")
                {
                    // The url is a file URI to the image beside the data file, and is_silhouette
                    // is always false, where Facebook answers with a hosted image url.
                    string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFile)), (string)person["picture"]);
                    result["picture"] = new JObject { { "data", new JObject
                    {
                        { "height", int.Parse(f.Modifiers.ContainsKey("height") ? f.Modifiers["height"] : "50") },
                        { "is_silhouette", false },
                        { "url", new Uri(file).AbsoluteUri },
                        { "width", int.Parse(f.Modifiers.ContainsKey("width") ? f.Modifiers["width"] : "50") }
                    } } };
                }
                else if (isUser && (f.Name == "friends" || f.Name == "invitable_friends"))
                {
                    bool installed = f.Name == "friends";
                    var list = Friends.Where(x => (bool)x["installed"] == installed).ToList();
                    JObject page = List(list, f.Fields ?? new List<Field>(), f.Modifiers.ContainsKey("limit") ? int.Parse(f.Modifiers["limit"]) : 25);
                    if (installed) page["summary"] = new JObject { { "total_count", list.Count } };
                    result[f.Name] = page;
                }
                else if (f.Name == "from" && person["from"] is JObject from)
                    result["from"] = Render(from, f.Fields ?? new List<Field>(), false);
                else if (person[f.Name] != null)
                    result[f.Name] = person[f.Name];
            }
            return result;
        }

        /// <summary>
        /// Pages carry empty cursors and no next link, so entries past the limit can't be fetched,
        /// unlike Graph API paging.
        /// </summary>
        private static JObject List(List<JObject> items, List<Field> fields, int limit)
        {
            return new JObject
            {
                { "data", new JArray(items.Take(limit).Select(x => Render(x, fields, false))) },
                { "paging", new JObject { { "cursors", new JObject { { "before", "" }, { "after", "" } } } } }
            };
        }
    }
}
