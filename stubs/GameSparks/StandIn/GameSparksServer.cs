// Stand-in for the game's GameSparks server, run in process: it answers each request type the game
// sends with the JSON the real service would, from the configuration in stubs/GameSparks/Data/server.json
// (player template, catalogue of virtual goods, downloadables, daily spins, league) and the players it
// keeps in a state file under persistentDataPath (whose GameSparks/config.json, if any, is merged over the
// configuration). Reachable is the connection (the player's --offline).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks.StandIn
{
    public static class GameSparksServer
    {
        private static bool _reachable = true;
        private static ServerData _data;
        private static string _dataPath;
        private static string _configKey;
        private static ServerState _state;
        private static string _statePath;

        /// <summary>Whether the server can be reached; a change connects or drops the SDK on a following frame.</summary>
        public static bool Reachable
        {
            get { return _reachable; }
            set { if (_reachable == value) return; _reachable = value; GSClient.ReachabilityChanged(); }
        }

        /// <summary>The server's configuration file.</summary>
        public static string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "GameSparks", "Data", "server.json");

        /// <summary>Where downloadables' files are found: by default the repository (the folder holding src/Game.csproj).</summary>
        public static string FilesRoot { get; set; } = FindRepository();

        private static string FindRepository()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return d.FullName;
            return AppContext.BaseDirectory;
        }

        private static string StatePath { get { return Path.Combine(Application.persistentDataPath, "GameSparks", "server.json"); } }

        /// <summary>A run's own changes to the configuration, merged over DataFile: a JSON object in the data
        /// folder, e.g. {"league":{"live":true}} starts the league.</summary>
        public static string ConfigPath { get { return Path.Combine(Application.persistentDataPath, "GameSparks", "config.json"); } }

        internal static ServerData Data
        {
            get
            {
                string configKey = ConfigPath + (File.Exists(ConfigPath) ? File.GetLastWriteTimeUtc(ConfigPath).Ticks.ToString() : "");
                if (_data == null || _dataPath != DataFile || _configKey != configKey)
                {
                    _dataPath = DataFile;
                    _configKey = configKey;
                    JObject data = JObject.Parse(File.ReadAllText(_dataPath));
                    if (File.Exists(ConfigPath))
                        data.Merge(JObject.Parse(File.ReadAllText(ConfigPath)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                    _data = data.ToObject<ServerData>();
                }
                return _data;
            }
        }

        private static ServerState State
        {
            get
            {
                if (_state == null || _statePath != StatePath)
                {
                    _statePath = StatePath;
                    _state = File.Exists(_statePath) ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(_statePath)) : new ServerState();
                }
                return _state;
            }
        }

        private static void Save()
        {
            ServerState state = State;
            Directory.CreateDirectory(Path.GetDirectoryName(_statePath));
            File.WriteAllText(_statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        internal static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        internal static VirtualGoodData Good(string shortCode) { return Data.virtualGoods.FirstOrDefault(g => g.shortCode == shortCode); }

        /// <summary>Answers one request for the connection signed in as userId (set by the sign-in requests).</summary>
        internal static GSData Handle(GSData request, ref string userId)
        {
            string type = request.GetString("@class");
            var p = userId != null && State.players.ContainsKey(userId) ? State.players[userId] : null;
            Dictionary<string, object> body;
            switch (type)
            {
                case ".DeviceAuthenticationRequest": body = DeviceAuthentication(request, ref userId); break;
                case ".FacebookConnectRequest": body = FacebookConnect(request, p, ref userId); break;
                default:
                    if (p == null) return Error(request, new Dictionary<string, object> { { "authentication", "NOTAUTHORIZED" } });
                    body = Authenticated(type, request, p);
                    break;
            }
            Save();
            string responseClass = type.Replace("Request", "Response");
            if (type == ".DeviceAuthenticationRequest" || type == ".FacebookConnectRequest") responseClass = ".AuthenticationResponse";
            if (type == ".BuyVirtualGoodsRequest" || type == ".GooglePlayBuyGoodsRequest") responseClass = ".BuyVirtualGoodResponse";
            body["@class"] = responseClass;
            body["requestId"] = request.GetString("requestId");
            var response = new GSData(body);
            Debug.Log("[GameSparks] " + type.TrimStart('.') + (type == ".LogEventRequest" ? " " + request.GetString("eventKey") : "")
                + (response.ContainsKey("error") ? " error " + response.GetGSData("error").JSON : ""));
            return response;
        }

        internal static GSData Error(GSData request, Dictionary<string, object> error)
        {
            return new GSData(new Dictionary<string, object>
            {
                { "@class", request.GetString("@class").Replace("Request", "Response") },
                { "error", error },
                { "requestId", request.GetString("requestId") }
            });
        }

        internal static Dictionary<string, object> Fail(string field, string reason)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { field, reason } } } };
        }

        private static Dictionary<string, object> Authenticated(string type, GSData request, PlayerRecord p)
        {
            switch (type)
            {
                case ".LogEventRequest": return ServerEvents.Handle(request, p);
                case ".SocialDisconnectRequest": return SocialDisconnect(request, p);
                case ".PushRegistrationRequest": return PushRegistration(request, p);
                case ".AccountDetailsRequest": return AccountDetails(p);
                case ".ListMessageRequest": return ListMessages(p);
                case ".ListVirtualGoodsRequest": return ListVirtualGoods(request);
                case ".BuyVirtualGoodsRequest": return BuyVirtualGoods(request, p);
                case ".ConsumeVirtualGoodRequest": return ConsumeVirtualGood(request, p);
                case ".GooglePlayBuyGoodsRequest": return GooglePlayBuyGoods(request, p);
                case ".GetDownloadableRequest": return GetDownloadable(request);
                default: return Fail("@class", "UNKNOWN");
            }
        }

        // ---- players and sign-in ----
        private static string MakeId(string source)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(source)).Take(12).Select(b => b.ToString("x2")));
        }

        private static PlayerRecord NewPlayer(string userId)
        {
            var p = JsonConvert.DeserializeObject<PlayerRecord>(JsonConvert.SerializeObject(Data.newPlayer));
            p.userId = userId;
            foreach (MessageRecord m in Data.messages)
                p.messages.Add(new MessageRecord { messageId = MakeId(userId + ":message:" + State.nextId++), title = m.title, subTitle = m.subTitle, summary = m.summary, rewards = new Dictionary<string, int>(m.rewards) });
            State.players[userId] = p;
            return p;
        }

        private static Dictionary<string, object> AuthResponse(PlayerRecord p, bool newPlayer)
        {
            return new Dictionary<string, object>
            {
                { "authToken", MakeId("token:" + p.userId + ":" + Now) },
                { "displayName", p.displayName },
                { "newPlayer", newPlayer },
                { "userId", p.userId },
                { "scriptData", new Dictionary<string, object> { { "maxLevelId", (long)p.profile.MaxLevelId } } }
            };
        }

        private static Dictionary<string, object> DeviceAuthentication(GSData request, ref string userId)
        {
            string deviceId = request.GetString("deviceId");
            if (string.IsNullOrEmpty(deviceId)) return Fail("deviceId", "REQUIRED");
            bool isNew = !State.devices.ContainsKey(deviceId);
            if (isNew) State.devices[deviceId] = NewPlayer(MakeId("device:" + deviceId)).userId;
            PlayerRecord p = State.players[State.devices[deviceId]];
            userId = p.userId;
            return AuthResponse(p, isNew);
        }

        /// <summary>Signs in with a Facebook token: the player linked to that account, else the signed-in
        /// player when not yet linked, else a new player.</summary>
        private static Dictionary<string, object> FacebookConnect(GSData request, PlayerRecord current, ref string userId)
        {
            string fbId = Facebook.Unity.FacebookStandIn.UserIdForToken(request.GetString("accessToken"));
            if (fbId == null) return Fail("accessToken", "NOTAUTHORIZED");
            PlayerRecord p;
            bool isNew = false;
            if (State.facebook.ContainsKey(fbId)) p = State.players[State.facebook[fbId]];
            else if (current != null && current.facebookId == null) p = current;
            else { p = NewPlayer(MakeId("facebook:" + fbId)); isNew = true; }
            p.facebookId = fbId;
            State.facebook[fbId] = p.userId;
            if (request.GetBoolean("syncDisplayName") == true) p.displayName = Facebook.Unity.FacebookStandIn.NameOf(fbId);
            userId = p.userId;
            return AuthResponse(p, isNew);
        }

        private static Dictionary<string, object> SocialDisconnect(GSData request, PlayerRecord p)
        {
            if (request.GetString("systemId") != "FB" || p.facebookId == null) return Fail("systemId", "NOT_LINKED");
            State.facebook.Remove(p.facebookId);
            p.facebookId = null;
            return new Dictionary<string, object>();
        }

        private static Dictionary<string, object> PushRegistration(GSData request, PlayerRecord p)
        {
            string id = MakeId("push:" + p.userId + ":" + request.GetString("deviceOS") + ":" + request.GetString("pushId"));
            p.pushRegistrations[id] = request.GetString("deviceOS") + ":" + request.GetString("pushId");
            return new Dictionary<string, object> { { "registrationId", id } };
        }

        internal static bool RemovePushRegistration(PlayerRecord p, string id) { return p.pushRegistrations.Remove(id); }

        private static Dictionary<string, object> AccountDetails(PlayerRecord p)
        {
            var externalIds = new Dictionary<string, object>();
            if (p.facebookId != null) externalIds["FB"] = p.facebookId;
            return new Dictionary<string, object>
            {
                { "displayName", p.displayName },
                { "userId", p.userId },
                { "currencies", GSJson.FromObject(p.currencies) },
                { "virtualGoods", GSJson.FromObject(p.virtualGoods) },
                { "externalIds", externalIds },
                { "scriptData", GSJson.FromObject(p.profile) }
            };
        }

        // ---- messages ----
        private static Dictionary<string, object> ListMessages(PlayerRecord p)
        {
            var list = p.messages.Select(m => (object)new Dictionary<string, object>
            {
                { "@class", ".ScriptMessage" },
                { "messageId", m.messageId },
                { "extCode", "REWARD" },
                { "title", m.title },
                { "subTitle", m.subTitle },
                { "summary", m.summary },
                { "data", new Dictionary<string, object> { { "rewards", GSJson.FromObject(m.rewards) } } },
                { "playerId", p.userId }
            }).ToList();
            return new Dictionary<string, object> { { "messageList", list } };
        }

        internal static bool ClaimMessage(PlayerRecord p, string messageId)
        {
            MessageRecord m = p.messages.FirstOrDefault(x => x.messageId == messageId);
            if (m == null) return false;
            foreach (var reward in m.rewards) AddGoodOrCurrency(p, reward.Key, reward.Value);
            p.messages.Remove(m);
            return true;
        }

        // ---- virtual goods ----
        internal static void AddGoodOrCurrency(PlayerRecord p, string shortCode, int amount)
        {
            string currency;
            if (Data.currencyTokens.TryGetValue(shortCode, out currency)) shortCode = currency;
            var target = p.currencies.ContainsKey(shortCode) ? p.currencies : p.virtualGoods;
            target.TryGetValue(shortCode, out int have);
            target[shortCode] = Math.Max(0, have + amount);
        }

        /// <summary>Gives quantity of a good: a bundle gives its contents (a one-time bundle is also kept
        /// as owned); a currency pack gives its currency amounts; any other good goes to the inventory.</summary>
        internal static void Grant(PlayerRecord p, VirtualGoodData good, int quantity)
        {
            if (good.type == "CURRENCY")
                foreach (var c in good.currencyCosts) AddGoodOrCurrency(p, c.Key, c.Value * quantity);
            else if (good.HasTag("BUNDLE") || good.HasTag("ONE_TIME_BUNDLE"))
                foreach (BundledGoodData b in good.bundledGoods ?? new List<BundledGoodData>()) AddGoodOrCurrency(p, b.shortCode, b.qty * quantity);
            if (good.type != "CURRENCY" && (!good.HasTag("BUNDLE") || good.HasTag("ONE_TIME_BUNDLE")))
                AddGoodOrCurrency(p, good.shortCode, quantity);
        }

        /// <summary>The player's lives, inventory and currencies as the game's server scripts answer them.</summary>
        internal static Dictionary<string, object> InventoryReturn(PlayerRecord p)
        {
            var result = new Dictionary<string, object>
            {
                { "currentLives", (long)p.profile.CurrentLives },
                { "maxLives", (long)p.profile.MaxLives },
                { "nextLifeMs", p.profile.NextLifeMs },
                { "unlimitedLivesMs", p.profile.UnlimitedLivesMs },
                { "inventory", GSJson.FromObject(p.virtualGoods) },
                { "currency", new Dictionary<string, object> { { "named", GSJson.FromObject(p.currencies) } } }
            };
            return result;
        }

        private static Dictionary<string, object> ListVirtualGoods(GSData request)
        {
            List<string> tags = request.GetStringList("tags") ?? new List<string>();
            bool includeDisabled = request.GetBoolean("includeDisabled") == true;
            var goods = Data.virtualGoods
                .Where(g => (includeDisabled || !g.disabled) && (tags.Count == 0 || tags.Any(g.HasTag)))
                .Select(g =>
                {
                    var d = new Dictionary<string, object>
                    {
                        { "shortCode", g.shortCode }, { "name", g.name }, { "description", g.description },
                        { "type", g.type }, { "tags", g.tags }, { "disabled", g.disabled },
                        { "currencyCosts", GSJson.FromObject(g.currencyCosts) },
                        { "googlePlayProductId", g.googlePlayProductId }, { "iosAppStoreProductId", g.iosAppStoreProductId }
                    };
                    if (g.maxQuantity.HasValue) d["maxQuantity"] = g.maxQuantity.Value;
                    if (g.bundledGoods != null)
                        d["bundledGoods"] = g.bundledGoods.Select(b => (object)new Dictionary<string, object> { { "shortCode", b.shortCode }, { "qty", (long)b.qty } }).ToList();
                    return (object)d;
                }).ToList();
            return new Dictionary<string, object> { { "virtualGoods", goods } };
        }

        private static Dictionary<string, object> BuyVirtualGoods(GSData request, PlayerRecord p)
        {
            VirtualGoodData good = Good(request.GetString("shortCode"));
            string currency = request.GetString("currencyShortCode");
            int quantity = request.GetInt("quantity") ?? 1;
            if (good == null || good.disabled) return Fail("shortCode", "UNKNOWN");
            if (quantity < 1) return Fail("quantity", "INVALID");
            if (good.type == "CURRENCY" || !good.currencyCosts.ContainsKey(currency)) return Fail("currencyShortCode", "CANNOT_BUY_WITH_CURRENCY");
            p.virtualGoods.TryGetValue(good.shortCode, out int owned);
            if (good.maxQuantity > 0 && owned + quantity > good.maxQuantity) return Fail("quantity", "EXCEEDS_MAX_QUANTITY");
            int cost = good.currencyCosts[currency] * quantity;
            p.currencies.TryGetValue(currency, out int balance);
            if (balance < cost) return Fail("currency", "INSUFFICIENT_FUNDS");
            p.currencies[currency] = balance - cost;
            Grant(p, good, quantity);
            return new Dictionary<string, object>
            {
                { "boughtItems", new List<object> { new Dictionary<string, object> { { "shortCode", good.shortCode }, { "quantity", (long)quantity } } } },
                { "currencyConsumed", (long)cost },
                { "currencyShortCode", currency },
                { "transactionIds", new List<object> { MakeId("transaction:" + p.userId + ":" + State.nextId++) } },
                { "scriptData", InventoryReturn(p) }
            };
        }

        private static Dictionary<string, object> ConsumeVirtualGood(GSData request, PlayerRecord p)
        {
            string shortCode = request.GetString("shortCode");
            int quantity = request.GetInt("quantity") ?? 1;
            p.virtualGoods.TryGetValue(shortCode ?? "", out int owned);
            if (quantity < 1 || owned < quantity) return Fail("quantity", "EXCEEDS_CURRENT_QUANTITY");
            p.virtualGoods[shortCode] = owned - quantity;
            return new Dictionary<string, object> { { "scriptData", InventoryReturn(p) } };
        }

        /// <summary>Redeems a Google Play purchase: the signed data and signature must be those of a purchase
        /// the billing stand-in made paid, not redeemed before, for a product in the catalogue.</summary>
        private static Dictionary<string, object> GooglePlayBuyGoods(GSData request, PlayerRecord p)
        {
            Prime31.GooglePurchase purchase = Prime31.GoogleIAB.VerifyPurchase(request.GetString("signedData"), request.GetString("signature"));
            if (purchase == null) return Fail("verificationError", "INVALID_SIGNATURE");
            string orderId = purchase.orderId;
            if (State.redeemedOrders.Contains(orderId)) return Fail("verificationError", "ALREADY_REDEEMED");
            string productId = purchase.productId;
            VirtualGoodData good = Data.virtualGoods.FirstOrDefault(g => string.Equals(g.googlePlayProductId, productId, StringComparison.OrdinalIgnoreCase));
            if (good == null) return Fail("verificationError", "NO_MATCHING_GOOD");
            State.redeemedOrders.Add(orderId);
            Grant(p, good, 1);
            return new Dictionary<string, object>
            {
                { "boughtItems", new List<object> { new Dictionary<string, object> { { "shortCode", good.shortCode }, { "quantity", 1L } } } },
                { "transactionIds", new List<object> { orderId } },
                { "scriptData", InventoryReturn(p) }
            };
        }

        private static Dictionary<string, object> GetDownloadable(GSData request)
        {
            string shortCode = request.GetString("shortCode");
            DownloadableData d = Data.downloadables.FirstOrDefault(x => x.shortCode == shortCode);
            if (d == null) return Fail("shortCode", "INVALID");
            string path = Path.GetFullPath(Path.Combine(FilesRoot, d.file));
            if (!File.Exists(path)) return Fail("shortCode", "INVALID");
            var info = new FileInfo(path);
            return new Dictionary<string, object>
            {
                { "shortCode", shortCode },
                { "url", new Uri(path).AbsoluteUri },
                { "size", info.Length },
                { "lastModified", info.LastWriteTimeUtc.ToString("o") }
            };
        }

        internal static PlayerRecord Player(string userId) { return userId != null && State.players.ContainsKey(userId) ? State.players[userId] : null; }
    }
}
