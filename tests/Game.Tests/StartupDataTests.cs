using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DeltaDNA;
using GameSparks.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartupDataTests
{
    /// <summary>
    /// A new run of the app, as a new process starts it: without the plain singletons of an earlier
    /// run (a start-up stopped in a download leaves GameDataManager waiting for it).
    /// </summary>
    private static void Setup()
    {
        // Matches only types whose direct base is SingletonObject<T>; each closed base has its own
        // static _instance, cleared by setting it to null.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonObject<>))
                t.BaseType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // Runs after the clearing, with the same seed in every test.
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
    }

    /// <summary>Runs the start-up until its FSM is in the state; gives the state it is in.</summary>
    private static string RunStartupTo(string state)
    {
        // Looked up lazily inside the loop, since the startup screen may not exist when the wait
        // starts; once found it is kept.
        PlayMakerFSM fsm = null;
        Engine.RunUntil(() =>
        {
            if (fsm == null)
            {
                StartupScreenController screen = UnityEngine.Object.FindObjectOfType<StartupScreenController>();
                fsm = screen == null ? null : screen.GetComponent<PlayMakerFSM>();
            }
            return fsm != null && fsm.ActiveStateName == state;
        }, 20);
        // Gives the state actually reached even when the limit of 20 ends the wait, so a failed
        // Assert.Equal shows where startup stopped; null if no screen was found.
        return fsm == null ? null : fsm.ActiveStateName;
    }

    private static int Moves(int levelId)
    {
        // -1 marks "not delivered yet", since GetDataById answers through a callback; if none
        // comes within the limit of 1, -1 is returned.
        int moves = -1;
        GameManager.Instance.LevelDataManager.GetDataById(levelId, data => moves = data.SingleLevelData.Moves);
        Engine.RunUntil(() => moves != -1, 1);
        return moves;
    }

    [Fact]
    public void OnlineStartUpLoadsEachStepsDataAndReachesLoadMapScene()
    {
        Setup();
        GamePlayer.Boot();

        Assert.Equal("LoadMapScene", RunStartupTo("LoadMapScene"));
        GameManager game = GameManager.Instance;
        Assert.False(game.IsOffline);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.evtatix.sugar", game.GameVariables.GooglePlayLink);
        Assert.Equal("HARD_CURRENCY", game.ContentManager.GetSprite("HARD_CURRENCY").name);
        Assert.True(SingletonObject<EconomyManager>.Instance.BundleExists("REFILL_LIVES_BUNDLE"));
        Assert.Equal(3, game.LevelDataManager.HighestAvailableLevelId);
        Assert.Equal(1, game.RegionDataManager.CurrentRegion.DataId);
        Assert.Equal("Quest_Title_Q1_Fountain", game.RegionDataManager.CurrentRegion.Quests["Q1_Fountain"].LocalizedTitleKey);
        Assert.Equal("Fix the Fountain", LanguageManager.Instance.GetLocalizedText("Quest_Title_Q1_Fountain"));
        Assert.Equal(5, PlayerPersistenceManager.Instance.CurrentLives);
        Assert.Equal(50, PlayerPersistenceManager.Instance.HardCurrencyBalance);
    }

    /// <summary>
    /// Remote versions: level 1 as bundled, level 2 new (a stale copy is cached), level 3 new and
    /// cached. Online each comes from the bundle, a download and the cache; offline any cached copy
    /// wins over the bundle.
    /// </summary>
    [Fact]
    public void VersionedLevelDataComesFromTheBundleTheCacheOrADownload()
    {
        // Kept so finally can point the server back at its normal data.
        string defaultServerData = GameSparksServer.DataFile;
        string tmp = Path.Combine(Path.GetTempPath(), "startup-data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tmp);
        try
        {
            Setup();
            string levels = Path.Combine(Application.streamingAssetsPath, "Levels");
            // Bundled level JSON with Moves replaced, compacted; level(2, 99) is level 2 with 99
            // moves.
            Func<int, int, string> level = (id, moves) =>
            {
                JObject json = JObject.Parse(File.ReadAllText(Path.Combine(levels, "Level" + id + ".bytes")));
                json["SingleLevelData"]["Moves"] = moves;
                return json.ToString(Formatting.None);
            };
            // Cache entries are { version, data } files at AssetCachePath + "Level" + id +
            // ".bytes", plain concatenation, so that path must end in a separator.
            Action<int, string, int> cache = (id, version, moves) => File.WriteAllText(
                EvtaTix.Constants.Constants.AssetCachePath + "Level" + id + ".bytes",
                JsonConvert.SerializeObject(new { version, data = level(id, moves) }));

            // Level 1 keeps its bundled hash; 2 and 3 get the new versions "v2" and "v3".
            JObject hashes = JObject.Parse(File.ReadAllText(Path.Combine(levels, "LevelHashes.bytes")));
            hashes["2"] = "v2";
            hashes["3"] = "v3";
            File.WriteAllText(Path.Combine(tmp, "LevelHashes.bytes"), hashes.ToString());
            File.WriteAllText(Path.Combine(tmp, "Level2.bytes"), level(2, 99));
            JObject server = JObject.Parse(File.ReadAllText(defaultServerData));
            // Only these two downloadables are redirected to the temporary files; all others keep
            // their files.
            foreach (JObject d in server["downloadables"])
                if ((string)d["shortCode"] == "LevelHashes_1" || (string)d["shortCode"] == "Level2_1")
                    d["file"] = Path.Combine(tmp, (string)d["shortCode"] == "Level2_1" ? "Level2.bytes" : "LevelHashes.bytes");
            GameSparksServer.DataFile = Path.Combine(tmp, "server.json");
            File.WriteAllText(GameSparksServer.DataFile, server.ToString());
            Directory.CreateDirectory(EvtaTix.Constants.Constants.AssetCachePath);
            // Level 1 cached under a version that is not its bundled one (11 moves), level 2 under
            // "old" (55), level 3 under the current "v3" (77).
            cache(1, "stale", 11);
            cache(2, "old", 55);
            cache(3, "v3", 77);

            GamePlayer.Boot();
            Assert.Equal("DownloadRegionData", RunStartupTo("DownloadRegionData"));
            // Online: 20 is the bundled count, 99 the download replacing the stale 55, 77 the
            // cache matching v3.
            Assert.Equal(20, Moves(1));
            Assert.Equal(99, Moves(2));
            Assert.Equal(77, Moves(3));
            // The download also rewrote level 2's cache entry under "v2".
            Assert.Contains("\"v2\"", File.ReadAllText(EvtaTix.Constants.Constants.AssetCachePath + "Level2.bytes"));

            // Waits for LevelDataUpdatedEvent so the reads below follow the reload; the listener
            // is removed again right after.
            bool updated = false;
            Events.EventDelegate<LevelDataUpdatedEvent> onUpdated = e => updated = true;
            Events.Instance.AddListener(onUpdated);
            GameManager.Instance.LevelDataManager.LoadLatestData(true);
            Assert.True(Engine.RunUntil(() => updated, 1));
            Events.Instance.RemoveListener(onUpdated);
            // After the reload level 1 reads 11, its cached copy over the bundled 20; levels 2 and
            // 3 read their cached 99 and 77.
            Assert.Equal(11, Moves(1));
            Assert.Equal(99, Moves(2));
            Assert.Equal(77, Moves(3));
        }
        finally
        {
            GameSparksServer.DataFile = defaultServerData;
            // File.Delete does not throw for a missing file, so this runs even if a cache write
            // never happened.
            foreach (int id in new[] { 1, 2, 3 }) File.Delete(EvtaTix.Constants.Constants.AssetCachePath + "Level" + id + ".bytes");
            Directory.Delete(tmp, true);
        }
    }

    /// <summary>
    /// Each step reads what the steps before it prepare: the campaign names the game variables' variant, the game data
    /// manager brings the server's newer copy of it, and the variables read then switch the league off, so that
    /// same start asks for no league config.
    /// </summary>
    [Fact]
    public void TheServersGameVariablesOfTheCampaignsVariantReachTheSameStart()
    {
        Setup();
        string dir = Path.GetDirectoryName(GameSparksServer.ConfigPath);
        Directory.CreateDirectory(dir);
        // The versions file names variables version "2", so the data manager treats the server's
        // variables as newer.
        File.WriteAllText(Path.Combine(dir, "versions.json"), "{\"variables\":\"2\",\"ftue\":\"1\"}");
        File.WriteAllText(Path.Combine(dir, "variables.json"), "{\"DisabledFeatures\":[\"EVENTS\"]}");
        var files = (JArray)JObject.Parse(File.ReadAllText(GameSparksServer.DataFile))["downloadables"];
        files.First(d => (string)d["shortCode"] == "gameDataVersions_1")["file"] = Path.Combine(dir, "versions.json");
        // Adds a downloadable for the campaign's "off" variant, served from the file that disables
        // EVENTS.
        files.Add(new JObject { ["shortCode"] = "variables_off_1", ["file"] = Path.Combine(dir, "variables.json") });
        File.WriteAllText(GameSparksServer.ConfigPath, new JObject { ["downloadables"] = files }.ToString());
        // The GameStart campaign answer carries data_experiment as a JSON string choosing the
        // "off" variables variant.
        DDNAStandIn.SetResponseForTest("GameStart", new Dictionary<string, object>
        {
            { "parameters", new Dictionary<string, object> { { "data_experiment", "{\"gameData\":{\"variables\":\"off\"}}" } } }
        });
        // Collects every log message so the league request can be checked as absent.
        var sent = new List<string>();
        Application.LogCallback log = (message, stack, type) => sent.Add(message);
        Application.logMessageReceived += log;
        try
        {
            GamePlayer.Boot();
            Assert.Equal("LoadMapScene", RunStartupTo("LoadMapScene"));
        }
        finally
        {
            Application.logMessageReceived -= log;
            DDNAStandIn.ClearResponsesForTest();
        }
        Assert.True(GameManager.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS));
        // An exact message match; with EVENTS disabled the start sends no league config request.
        Assert.DoesNotContain("[GameSparks] LogEventRequest GET_LEAGUE_CONFIG", sent);
    }

    /// <summary>
    /// A game data file whose download fails is not marked current: the next start fetches it. (The game data
    /// cache is the folder of the process's first run.)
    /// </summary>
    [Fact]
    public void AGameDataFileWhoseDownloadFailedIsFetchedOnTheNextStart()
    {
        Setup();
        // The first run's data folder, reused by the second Setup so that start sees what the
        // first cached.
        string data = Application.persistentDataPath;
        string dir = Path.GetDirectoryName(GameSparksServer.ConfigPath);
        Directory.CreateDirectory(dir);
        // A new random variables version each run, so no earlier cached copy counts as current.
        File.WriteAllText(Path.Combine(dir, "versions.json"), "{\"variables\":\"" + Guid.NewGuid().ToString("N") + "\",\"ftue\":\"1\"}");
        var files = (JArray)JObject.Parse(File.ReadAllText(GameSparksServer.DataFile))["downloadables"];
        files.First(d => (string)d["shortCode"] == "gameDataVersions_1")["file"] = Path.Combine(dir, "versions.json");
        // Points at variables.json, which does not exist until after the first start.
        files.First(d => (string)d["shortCode"] == "variables_1")["file"] = Path.Combine(dir, "variables.json");
        File.WriteAllText(GameSparksServer.ConfigPath, new JObject { ["downloadables"] = files }.ToString());
        // The private static _gameDataPath plus "variables" is the cached copy, deleted in finally
        // so later runs do not inherit it.
        string cached = (string)typeof(GameDataManager).GetField("_gameDataPath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) + "variables";
        try
        {
            // The server's variables file is not there yet: its download fails and the bundled copy is read.
            GamePlayer.Boot();
            Assert.Equal("LoadMapScene", RunStartupTo("LoadMapScene"));
            Assert.False(GameManager.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS));

            File.WriteAllText(Path.Combine(dir, "variables.json"), "{\"DisabledFeatures\":[\"EVENTS\"]}");
            // Same data folder and seed: the cache still lacks a current variables file, so this
            // start downloads the file that now exists.
            GamePlayer.Setup(new GamePlayer.Options { Seed = 1, DataDir = data });
            GamePlayer.Boot();
            Assert.Equal("LoadMapScene", RunStartupTo("LoadMapScene"));
            Assert.True(GameManager.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS));
        }
        finally
        {
            File.Delete(cached);
        }
    }
}
