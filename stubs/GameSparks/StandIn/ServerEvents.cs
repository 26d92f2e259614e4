// Stand-in for the game's GameSparks server scripts: each LogEventRequest event key that the game sends,
// applied to the player's record and answered with the scriptData its caller reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    /// <summary>
    /// Handle reads eventKey and passes it to Run, which changes the player's record and profile in
    /// place and returns the scriptData. When Run returns null, the reply body carries no
    /// scriptData key. A required attribute that is absent throws MissingAttribute, which becomes
    /// Fail(name, "REQUIRED"). A rejected event throws EventError, which becomes Fail(field,
    /// reason), and an unknown eventKey also becomes an EventError. Changes made before an
    /// exception are not undone. ClaimDailySpin picks its reward from a Random seeded by SHA-1 of
    /// "userId:day:spinCount", so for a given player, day and spin count the pick is the same each
    /// time.
    /// </summary>
    internal static class ServerEvents
    {
        private class MissingAttribute : Exception { public MissingAttribute(string name) : base(name) { } }

        private static string Str(GSData r, string name) { return r.GetString(name) ?? throw new MissingAttribute(name); }
        private static int Int(GSData r, string name) { return r.GetInt(name) ?? throw new MissingAttribute(name); }
        private static long Long(GSData r, string name) { return r.GetLong(name) ?? throw new MissingAttribute(name); }

        internal static Dictionary<string, object> Handle(GSData request, PlayerRecord p)
        {
            try
            {
                Dictionary<string, object> scriptData = Run(request.GetString("eventKey"), request, p, p.profile);
                var body = new Dictionary<string, object>();
                if (scriptData != null) body["scriptData"] = scriptData;
                return body;
            }
            catch (MissingAttribute e) { return GameSparksServer.Fail(e.Message, "REQUIRED"); }
            catch (EventError e) { return GameSparksServer.Fail(e.Field, e.Message); }
        }

        private class EventError : Exception
        {
            public readonly string Field;
            public EventError(string field, string reason) : base(reason) { Field = field; }
        }

        private static Dictionary<string, object> Run(string eventKey, GSData r, PlayerRecord p, PlayerProfile profile)
        {
            switch (eventKey)
            {
                case "SET_PLAYER_NAME": profile.PlayerName = p.displayName = Str(r, "PLAYER_NAME"); return null;
                case "SET_LOGIN_DAYS": profile.LoginDays = Int(r, "LOGIN_DAYS"); return null;
                case "SET_LAST_LOGIN_MS": profile.LastLoginMs = Long(r, "LAST_LOGIN_MS"); return null;
                case "SET_MAX_LIVES": profile.MaxLives = Int(r, "MAX_LIVES"); return null;
                case "SET_BOOSTER_LIVES": profile.BoosterLives = Int(r, "BOOSTER_LIVES"); return null;
                case "SET_NEXT_LIFE_MS": profile.NextLifeMs = Long(r, "NEXT_LIFE_MS"); return null;
                case "SET_UNLIMITED_LIVES_MS": profile.UnlimitedLivesMs = Long(r, "UNLIMITED_LIVES_MS"); return null;
                case "SET_LIVES":
                    // The attribute is a change in lives.
                    profile.CurrentLives = Math.Max(0, Math.Min(profile.MaxLives, profile.CurrentLives + Int(r, "LIVES")));
                    return GameSparksServer.InventoryReturn(p);
                case "LEVEL_COMPLETE":
                {
                    int levelId = Int(r, "LEVEL_ID");
                    if (levelId > profile.MaxLevelId)
                    {
                        profile.MaxLevelId = levelId;
                        GrantReward(p, Str(r, "REWARD_BUNDLE_ID"), Int(r, "BONUS_CURRENCY"));
                    }
                    return Merge(GameSparksServer.InventoryReturn(p), LeagueReturn(p));
                }
                case "REGION_COMPLETE":
                {
                    int regionId = Int(r, "REGION_ID");
                    if (regionId > profile.MaxRegionId)
                    {
                        profile.MaxRegionId = regionId;
                        GrantReward(p, Str(r, "REWARD_BUNDLE_ID"), 0);
                    }
                    return GameSparksServer.InventoryReturn(p);
                }
                case "COMPLETE_QUEST":
                {
                    string questId = Str(r, "QUEST_ID");
                    string rewardItem = r.GetString("REWARD_ITEM");
                    if (!profile.CompletedQuests.Contains(questId))
                    {
                        profile.CompletedQuests.Add(questId);
                        if (!string.IsNullOrEmpty(rewardItem)) GameSparksServer.AddGoodOrCurrency(p, rewardItem, 1);
                    }
                    return GameSparksServer.InventoryReturn(p);
                }
                case "EQUIP_ITEM": profile.EquippedItems[Str(r, "ITEM_ID")] = Int(r, "ITEM_INDEX"); return null;
                case "COMPLETE_FTUE":
                {
                    string name = Str(r, "FTUE_NAME");
                    if (!profile.CompletedFTUEs.Contains(name)) profile.CompletedFTUEs.Add(name);
                    return null;
                }
                case "REMOVE_PUSH_REGISTRATION":
                    if (!GameSparksServer.RemovePushRegistration(p, Str(r, "PUSH_REGISTRATION_ID"))) throw new EventError("PUSH_REGISTRATION_ID", "INVALID");
                    return null;
                case "CLAIM_MESSAGE":
                    if (!GameSparksServer.ClaimMessage(p, Str(r, "MESSAGE_ID"))) throw new EventError("MESSAGE_ID", "INVALID");
                    return GameSparksServer.InventoryReturn(p);
                case "CLAIM_FB_REQUEST":
                {
                    int? lives = Facebook.Unity.FacebookStandIn.ClaimRequest(Str(r, "FB_ACCESS_TOKEN"), Str(r, "FB_REQUEST_ID"));
                    if (lives == null) throw new EventError("FB_REQUEST_ID", "INVALID");
                    profile.CurrentLives = Math.Min(profile.MaxLives, profile.CurrentLives + lives.Value);
                    return GameSparksServer.InventoryReturn(p);
                }
                case "REGISTER_FRIEND_INSTALL":
                {
                    string refId = Str(r, "REF_ID");
                    if (GameSparksServer.Player(refId) == null || refId == p.userId) throw new EventError("REF_ID", "INVALID");
                    if (p.referredBy == null) p.referredBy = refId;
                    return null;
                }
                case "FORCE_CLIENT_UPDATE":
                {
                    ForceUpdateData f = GameSparksServer.Data.forceUpdate;
                    return new Dictionary<string, object>
                    {
                        { "forceUpdate", Int(r, "CLIENT_VERSION") < f.minClientVersion },
                        { "appStoreLink", f.appStoreLink },
                        { "googlePlayLink", f.googlePlayLink }
                    };
                }
                case "GET_SERVER_TIME": return new Dictionary<string, object> { { "serverTime", GameSparksServer.Now } };
                case "GET_LEAGUE_CONFIG": return LeagueReturn(p);
                case "LEAGUE_LEVEL_COMPLETE": return LeagueLevelComplete(r, p);
                case "GET_LEAGUE_LEADERBOARDS": return Leaderboards(p, Int(r, "INCLUDE_GLOBAL") != 0);
                case "CLAIM_LEAGUE_REWARD": return ClaimLeagueReward(p);
                case "GET_DAILY_SPIN": return DailySpin(p);
                case "CLAIM_DAILY_SPIN": return ClaimDailySpin(p, Int(r, "SPIN_ID"));
                default:
                    throw new EventError("eventKey", "INVALID");
            }
        }

        private static Dictionary<string, object> Merge(Dictionary<string, object> a, Dictionary<string, object> b)
        {
            foreach (var kv in b) a[kv.Key] = kv.Value;
            return a;
        }

        /// <summary>A reward bundle's contents and bonus currency; an unknown bundle gives only the bonus.</summary>
        private static void GrantReward(PlayerRecord p, string bundleId, int bonus)
        {
            VirtualGoodData bundle = GameSparksServer.Good(bundleId);
            if (bundle != null) GameSparksServer.Grant(p, bundle, 1);
            if (bonus > 0) GameSparksServer.AddGoodOrCurrency(p, GameSparksServer.Data.bonusCurrency, bonus);
        }

        // ---- league ----
        private static Dictionary<string, object> LeagueReturn(PlayerRecord p)
        {
            LeagueData league = LiveLeague();
            var result = new Dictionary<string, object> { { "leagueConfig", null } };
            if (league != null && !(p.league != null && p.league.id == league.Id && p.league.claimed))
            {
                bool justRegistered = false, justCompleted = false;
                if (p.league == null || p.league.id != league.Id)
                {
                    p.league = new LeagueRecord { id = league.Id, endTimeUtc = GameSparksServer.Now + (long)(league.durationHours * 3600000) };
                    p.profile.MaxEventLevels[league.Id] = 0;
                    justRegistered = true;
                }
                if (GameSparksServer.Now > p.league.endTimeUtc && !p.league.completed)
                {
                    p.league.completed = true;
                    justCompleted = true;
                }
                result["leagueConfig"] = new Dictionary<string, object>
                {
                    { "Id", league.Id }, { "EndTimeUtc", p.league.endTimeUtc },
                    { "RandomLevelSeed", (long)league.RandomLevelSeed }, { "ExtremeLevelOffset", (long)league.ExtremeLevelOffset },
                    { "StartLevelId", (long)league.StartLevelId }, { "EndLevelId", (long)league.EndLevelId },
                    { "RegularLevelPoint", (long)league.RegularLevelPoint }, { "ExtremeLevelPoint", (long)league.ExtremeLevelPoint },
                    { "JustRegistered", justRegistered }, { "JustCompleted", justCompleted },
                    { "Rewards", GSJson.ToPlain(league.Rewards) }
                };
            }
            result["maxEventLevels"] = GSJson.FromObject(p.profile.MaxEventLevels);
            return result;
        }

        private static LeagueData LiveLeague()
        {
            LeagueData league = GameSparksServer.Data.league;
            return league != null && league.live ? league : null;
        }

        private static LeagueData ActiveLeague(PlayerRecord p)
        {
            LeagueData league = LiveLeague();
            if (league == null || p.league == null || p.league.id != league.Id) throw new EventError("league", "NOT_REGISTERED");
            return league;
        }

        private static Dictionary<string, object> LeagueLevelComplete(GSData r, PlayerRecord p)
        {
            LeagueData league = ActiveLeague(p);
            if (GameSparksServer.Now > p.league.endTimeUtc) throw new EventError("league", "EXPIRED");
            p.league.levels++;
            p.league.score += Int(r, "IS_EXTREME") != 0 ? league.ExtremeLevelPoint : league.RegularLevelPoint;
            p.profile.MaxEventLevels[league.Id] = p.league.levels;
            GrantReward(p, Str(r, "REWARD_BUNDLE_ID"), Int(r, "BONUS_CURRENCY"));
            var result = GameSparksServer.InventoryReturn(p);
            result["maxEventLevels"] = GSJson.FromObject(p.profile.MaxEventLevels);
            return result;
        }

        private static List<LeaderboardRecord> Ranking(PlayerRecord p, LeagueData league)
        {
            return league.competitors
                .Concat(new[] { new LeaderboardRecord { Name = p.displayName, UserId = p.userId, Score = p.league.score, Level = p.league.levels } })
                .OrderByDescending(x => x.Score).ThenBy(x => x.Name).ToList();
        }

        private static List<object> Board(List<LeaderboardRecord> ranking)
        {
            return ranking.Select((x, i) => (object)new Dictionary<string, object>
            {
                { "Name", x.Name }, { "Score", (long)x.Score }, { "Level", (long)x.Level }, { "Rank", (long)(i + 1) }, { "UserId", x.UserId }
            }).ToList();
        }

        private static Dictionary<string, object> Leaderboards(PlayerRecord p, bool includeGlobal)
        {
            LeagueData league = ActiveLeague(p);
            List<LeaderboardRecord> ranking = Ranking(p, league);
            return new Dictionary<string, object>
            {
                { "shard_leaderboard", Board(ranking) },
                { "global_leaderboard", includeGlobal ? Board(ranking) : new List<object>() }
            };
        }

        private static Dictionary<string, object> ClaimLeagueReward(PlayerRecord p)
        {
            LeagueData league = ActiveLeague(p);
            if (GameSparksServer.Now <= p.league.endTimeUtc || p.league.claimed) throw new EventError("league", "NOT_CLAIMABLE");
            int rank = Ranking(p, league).FindIndex(x => x.UserId == p.userId) + 1;
            if (rank <= league.Rewards.Count)
            {
                var reward = new GSData((Dictionary<string, object>)GSJson.ToPlain(league.Rewards[rank - 1]));
                VirtualGoodData bundle = GameSparksServer.Good(reward.GetString("BundleId"));
                int qty;
                if (bundle != null) GameSparksServer.Grant(p, bundle, int.TryParse(reward.GetString("BundleQty"), out qty) ? qty : 1);
            }
            p.league.claimed = true;
            return GameSparksServer.InventoryReturn(p);
        }

        // ---- daily spin ----
        private static long Day(long ms) { return ms / 86400000; }

        private static Dictionary<string, object> DailySpin(PlayerRecord p)
        {
            if (Day(p.lastSpinTime) != Day(GameSparksServer.Now)) p.spinCount = 0;
            return new Dictionary<string, object>
            {
                { "spinCount", (long)p.spinCount },
                { "lastSpinTime", p.lastSpinTime },
                { "availableSpins", GSJson.ToPlain(GameSparksServer.Data.dailySpins) }
            };
        }

        private static Dictionary<string, object> ClaimDailySpin(PlayerRecord p, int spinId)
        {
            DailySpin(p);
            var spins = (List<object>)GSJson.ToPlain(GameSparksServer.Data.dailySpins);
            if (spinId != p.spinCount + 1 || p.spinCount >= spins.Count) throw new EventError("SPIN_ID", "INVALID");
            var spin = new GSData((Dictionary<string, object>)spins[p.spinCount]);
            GSData cost = spin.GetGSData("cost") ?? new GSData();
            foreach (string currency in cost.BaseData.Keys)
            {
                p.currencies.TryGetValue(currency, out int balance);
                if (balance < cost.GetInt(currency)) throw new EventError("currency", "INSUFFICIENT_FUNDS");
            }
            foreach (string currency in cost.BaseData.Keys) p.currencies[currency] -= cost.GetInt(currency).Value;

            List<GSData> table = spin.GetGSDataList("rewardTable");
            int total = table.Sum(x => x.GetInt("weight") ?? 1);
            int pick = new Random(Seed(p.userId + ":" + Day(GameSparksServer.Now) + ":" + p.spinCount)).Next(total);
            int index = 0;
            while (pick >= (table[index].GetInt("weight") ?? 1)) pick -= table[index++].GetInt("weight") ?? 1;
            GSData rewardMap = table[index].GetGSData("rewardMap");
            foreach (string item in rewardMap.BaseData.Keys) GameSparksServer.AddGoodOrCurrency(p, item, rewardMap.GetInt(item).Value);

            p.spinCount++;
            p.lastSpinTime = GameSparksServer.Now;
            var result = GameSparksServer.InventoryReturn(p);
            result["spinCount"] = (long)p.spinCount;
            result["lastSpinTime"] = p.lastSpinTime;
            result["appliedReward"] = rewardMap.BaseData;
            result["appliedRewardIdx"] = (long)index;
            return result;
        }

        private static int Seed(string text)
        {
            using (var sha = SHA1.Create()) return BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(text)), 0);
        }
    }
}
