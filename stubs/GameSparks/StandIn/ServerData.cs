// Stand-in for the game's GameSparks server: its configuration (read from stubs/GameSparks/Data/server.json)
// and the records it keeps (a state file under persistentDataPath).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameSparks.StandIn
{
    /// <summary>
    /// Field-only classes with no logic except VirtualGoodData.HasTag, which splits the tags string
    /// on commas and needs an exact match, so "a, b" does not match tag "b" because the space is
    /// kept.
    /// </summary>
    internal class ServerData
    {
        public PlayerRecord newPlayer = new PlayerRecord();
        public Dictionary<string, string> currencyTokens = new Dictionary<string, string>();
        public string bonusCurrency;
        public List<VirtualGoodData> virtualGoods = new List<VirtualGoodData>();
        public List<DownloadableData> downloadables = new List<DownloadableData>();
        public List<MessageRecord> messages = new List<MessageRecord>();
        public ForceUpdateData forceUpdate = new ForceUpdateData();
        public JArray dailySpins = new JArray();
        public LeagueData league;
    }

    internal class VirtualGoodData
    {
        public string shortCode, name, description, type, tags, googlePlayProductId, iosAppStoreProductId;
        public Dictionary<string, int> currencyCosts = new Dictionary<string, int>();
        public List<BundledGoodData> bundledGoods;
        public long? maxQuantity;
        public bool disabled;
        /// <summary>The Play Store listing of an in-app product (what the billing stand-in answers).</summary>
        public PlayStoreListing playStore;

        public bool HasTag(string tag) { return tags != null && System.Array.IndexOf(tags.Split(','), tag) >= 0; }
    }

    internal class BundledGoodData { public string shortCode; public int qty; }

    internal class PlayStoreListing { public string title, description, price, currencyCode; public long priceAmountMicros; }

    internal class DownloadableData { public string shortCode, file; }

    internal class ForceUpdateData { public int minClientVersion; public string appStoreLink = "", googlePlayLink = ""; }

    internal class LeagueData
    {
        /// <summary>Whether the league runs; a league in the data that is not live is not offered.</summary>
        public bool live;
        public string Id;
        public double durationHours;
        public int RandomLevelSeed, ExtremeLevelOffset, StartLevelId, EndLevelId, RegularLevelPoint, ExtremeLevelPoint;
        public JArray Rewards = new JArray();
        public List<LeaderboardRecord> competitors = new List<LeaderboardRecord>();
    }

    internal class LeaderboardRecord { public string Name, UserId; public int Score, Level; }

    internal class ServerState
    {
        public Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();
        public Dictionary<string, string> devices = new Dictionary<string, string>();
        public Dictionary<string, string> facebook = new Dictionary<string, string>();
        public List<string> redeemedOrders = new List<string>();
        public int nextId;
    }

    internal class PlayerRecord
    {
        public string userId, displayName = "", facebookId, referredBy;
        public Dictionary<string, int> currencies = new Dictionary<string, int>();
        public Dictionary<string, int> virtualGoods = new Dictionary<string, int>();
        public PlayerProfile profile = new PlayerProfile();
        public List<MessageRecord> messages = new List<MessageRecord>();
        public Dictionary<string, string> pushRegistrations = new Dictionary<string, string>();
        public int spinCount;
        public long lastSpinTime;
        public LeagueRecord league;
    }

    /// <summary>The profile the game keeps on the server (its PlayerData fields, as scriptData).</summary>
    internal class PlayerProfile
    {
        public string PlayerName = "";
        public int MaxLives = 5, CurrentLives = 5, BoosterLives, MaxLevelId, MaxRegionId, LoginDays;
        public long NextLifeMs, UnlimitedLivesMs, LastLoginMs;
        public List<string> CompletedQuests = new List<string>();
        public List<string> CompletedFTUEs = new List<string>();
        public Dictionary<string, int> MaxEventLevels = new Dictionary<string, int>();
        public Dictionary<string, int> EquippedItems = new Dictionary<string, int>();
    }

    internal class MessageRecord { public string messageId, title, subTitle, summary; public Dictionary<string, int> rewards = new Dictionary<string, int>(); }

    internal class LeagueRecord { public string id; public long endTimeUtc; public int score, levels; public bool completed, claimed; }
}
