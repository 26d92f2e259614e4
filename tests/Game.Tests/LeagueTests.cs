using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DeltaDNA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// From the start: a live league (its intro, leaderboard, order, expiry and rewards), the end of
// content, the daily spin behind its opened gate, and the queued popups running one after the other.
public class LeagueTests
{
    private const string LeagueLive = "{\"league\":{\"live\":true},\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}";
    private static readonly PlayerCommands Input = new PlayerCommands(TextWriter.Null);

    /// <summary>A new data folder whose GameSparks/config.json changes the server stand-in's configuration.</summary>
    private static string NewDataDir(string serverConfig)
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dataDir, "GameSparks"));
        File.WriteAllText(Path.Combine(dataDir, "GameSparks", "config.json"), serverConfig);
        return dataDir;
    }

    private static T Popup<T>() where T : PopupController { return UIManager.Instance.GetActivePopup<T>(); }

    private static T Field<T>(object owner, string name) { return (T)ContentParts.Get(owner, name); }

    private static string[] Texts(Component root)
    {
        return root.GetComponentsInChildren<TMP_Text>().Where(t => t.isActiveAndEnabled && t.text != "").Select(t => t.text).ToArray();
    }

    /// <summary>The league's dialogue line, then its leaderboard popup.</summary>
    private static EndOfContentLeaguePopupController SequenceLeaderboard(string line)
    {
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows(line), 5));
        Assert.True(Engine.RunUntil(() => Popup<EndOfContentLeaguePopupController>() != null || Input.Click("TapEvent") && false, 5));
        EndOfContentLeaguePopupController leaderboard = Popup<EndOfContentLeaguePopupController>();
        Assert.True(Engine.RunUntil(() => PlayerEventManager.Instance.ShardLeagueLeaderboard != null
            && leaderboard.GetComponentsInChildren<PlayerRankComponentController>().Length == PlayerEventManager.Instance.ShardLeagueLeaderboard.Count, 2));
        return leaderboard;
    }

    [Fact]
    public void ALiveLeagueIntroducesItsLeaderboardAndTheNoticesPlayStartsTheNextLeagueLevel()
    {
        GameRun.StartToMap(NewDataDir(LeagueLive));
        PlayerEventManager league = PlayerEventManager.Instance;
        Assert.Equal("league_1", league.CurrentLeague.Id);

        // The intro: a line, then the leaderboard, ranked by score, the player last with nothing yet.
        EndOfContentLeaguePopupController leaderboard = SequenceLeaderboard("A league has begun!");
        PlayerRankComponentController[] rows = leaderboard.GetComponentsInChildren<PlayerRankComponentController>();
        Assert.Equal(new[] { "1", "Maple", "120", "12", "100" }, Texts(rows[0]));
        Assert.Equal(new[] { "3", "Rowan", "30", "3", "x2" }, Texts(rows[2]));
        Assert.Equal(new[] { "4", "Basil", "10", "1" }, Texts(rows[3]));
        Assert.Equal(new[] { true, true, true, false, false }, rows.Select(r => Field<Image>(r, "_rankImage").gameObject.activeSelf));
        Assert.Equal("Rank_Bronze", Field<Image>(rows[2], "_rankImage").sprite.name);
        Assert.Equal("Cash_Prize_1", Field<Image>(rows[0], "_cashPrizeImage").sprite.name);
        Assert.Equal("COLOR_BREAKER", Field<Image>(rows[2], "_prizeImage").sprite.name);
        Assert.Equal(new[] { "Row_Backing", "Row_Backing", "Row_Backing", "Row_Backing", "Row_Backing_Player" },
            rows.Select(r => Field<Image>(r, "_backingImage").sprite.name));
        Assert.Contains("2d 23h", Texts(leaderboard));
        Assert.True(Input.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => !GameManager.Instance.Commands.IsExecuting && UIManager.Instance.PopupCount == 0, 5));

        // The map's league notice, back with the HUD, counts down and opens the leaderboard; its Play opens the next league level.
        Engine.Run(0.5f);
        var notice = UnityEngine.Object.FindObjectOfType<EndOFContentNotice>();
        Assert.True(notice.NoticeActive);
        Assert.Contains("2d 23h", Texts(notice));
        notice.GetComponentInChildren<Button>().Press();
        Assert.True(Engine.RunUntil(() => Popup<EndOfContentLeaguePopupController>() != null, 2));
        Assert.True(Engine.RunUntil(() => Input.Click("Play"), 2));
        Assert.True(Engine.RunUntil(() => Popup<PreLevelPopupController>() != null, 2));
        int next = league.ShuffledLevelIds[0];
        Assert.Contains(next.ToString(), Texts(Popup<PreLevelPopupController>()));
        Assert.True(Engine.RunUntil(() => Input.Click("Play"), 2));
        Assert.True(Engine.RunUntil(() => GameSceneManager.Instance.CurrentSceneType == SceneType.BoardScene, 5));
        Assert.Equal(next, PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId);
        Assert.True(PlayerPersistenceManager.Instance.LastPlayedLevel.IsLeagueLevel);
    }

    [Fact]
    public void TheLeagueOrderIsSeededPerPassAndAnExpiredLeagueEndsWithItsRewardThenNoMoreLevels()
    {
        // A league of a few seconds that the player has to themself.
        string dataDir = NewDataDir("{\"league\":{\"live\":true,\"durationHours\":0.001,\"competitors\":[]},\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}");
        GameRun.StartToMap(dataDir);
        PlayerEventManager league = PlayerEventManager.Instance;
        LeagueConfig config = league.CurrentLeague;
        Assert.Equal(new[] { 1, 3, 2 }, league.ShuffledLevelIds);

        // Each league level won, as the board reports it, is sent to the server and paid at once; the levels
        // come in the shuffled order, and a full pass brings the next pass's order.
        PlayerPersistenceManager progress = PlayerPersistenceManager.Instance;
        PlayerData player = progress.PlayerData;
        int coins = progress.HardCurrencyBalance;
        foreach (int won in new[] { 1, 3, 2 })
        {
            int level = league.GetNextLevelIdForLeague();
            Assert.Equal(won, level);
            progress.LastPlayedLevel.LevelId = level;
            progress.LastPlayedLevel.IsLeagueLevel = true;
            int reported = player.MaxEventLevels[config.Id];
            progress.HandleLeagueLevelSuccess(level, 0);
            Assert.Equal(++coins, progress.HardCurrencyBalance);
            Assert.True(Engine.RunUntil(() => player.MaxEventLevels[config.Id] == reported + 1, 2));
        }
        Assert.Equal(new[] { 2, 1, 3 }, league.ShuffledLevelIds);

        // An extreme level follows every ExtremeLevelOffset - 1 regular ones; each full pass has an order of its own.
        bool loaded = false;
        GameManager.Instance.LevelDataManager.GetDataById(3, level => { level.OverallDifficulty = (int)EvtaTix.LevelEditor.LevelDifficulty.ObjectiveDifficultyType.Extreme; loaded = true; });
        Assert.True(Engine.RunUntil(() => loaded && LevelManager.Instance.IsExtremeLevel(3), 2));
        var extreme = new LeagueConfig { Id = config.Id, StartLevelId = 1, EndLevelId = 3, ExtremeLevelOffset = 2, RandomLevelSeed = 7 };
        player.MaxEventLevels[config.Id] = 0;
        List<int> firstPass = extreme.ShuffleLevels();
        Assert.Equal(new[] { 3, 3 }, new[] { firstPass[1], firstPass[3] });
        Assert.Equal(new[] { 1, 2 }, firstPass.Where(id => id != 3).OrderBy(id => id));
        Assert.Equal(firstPass, extreme.ShuffleLevels());
        var passes = Enumerable.Range(1, 4).Select(pass => { player.MaxEventLevels[config.Id] = pass * 4; return string.Join(",", extreme.ShuffleLevels()); });
        Assert.Contains(passes, order => order != string.Join(",", firstPass));
        player.MaxEventLevels[config.Id] = 3;

        // The intro ends. When the league's time is up, its ending shows the final ranks, and once they close
        // the winner's coins are claimed; the notice says the league has ended.
        SequenceLeaderboard("A league has begun!");
        Assert.True(Input.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => !GameManager.Instance.Commands.IsExecuting && UIManager.Instance.PopupCount == 0, 5));
        coins = progress.HardCurrencyBalance;
        DateTime deadline = DateTime.UtcNow.AddSeconds(10);
        while (!config.Expired && DateTime.UtcNow < deadline) Thread.Sleep(50);
        EndOfContentLeaguePopupController leaderboard = SequenceLeaderboard("The league is over!");
        Assert.Equal(new[] { "1", "30", "3", "100" }, Texts(leaderboard.GetComponentInChildren<PlayerRankComponentController>()));
        Assert.Contains("Ended", Texts(leaderboard));
        Assert.Contains("Ended", Texts(UnityEngine.Object.FindObjectOfType<EndOFContentNotice>()));
        Assert.True(Input.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => !GameManager.Instance.Commands.IsExecuting && progress.HardCurrencyBalance == coins + 100, 5));
        // A league level won after the end counts for nothing.
        progress.HandleLeagueLevelSuccess(progress.LastPlayedLevel.LevelId, 0);
        Engine.Run(0.5f);
        Assert.Equal(coins + 100, progress.HardCurrencyBalance);
        Assert.Equal(3, player.MaxEventLevels[config.Id]);

        // Every level done and the league over, Play has no more levels to give; the next start has no league.
        Assert.True(Engine.RunUntil(() => Input.Click("PlayButton"), 3));
        Assert.True(Engine.RunUntil(() => Popup<EndOfContentPopupController>() != null, 2));
        GameRun.StartToMap(dataDir);
        Assert.Null(PlayerEventManager.Instance.CurrentLeague);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EndOFContentNotice>());
        Assert.True(Input.Click("PlayButton"));
        Assert.True(Engine.RunUntil(() => Popup<EndOfContentPopupController>() != null, 2));
    }

    [Fact]
    public void ALevelWonBringsANewLeaguesOwnOrderOrAfterAWithdrawnLeagueNoLeagueAndNoError()
    {
        string dataDir = NewDataDir("{\"league\":{\"live\":true},\"newPlayer\":{\"profile\":{\"MaxLevelId\":1}}}");
        GameRun.StartToMap(dataDir);
        PlayerEventManager league = PlayerEventManager.Instance;
        PlayerPersistenceManager progress = PlayerPersistenceManager.Instance;
        Assert.Equal(new[] { 1, 3, 2 }, league.ShuffledLevelIds);

        // The server runs another league: the next level won brings it, in its own order.
        string config = Path.Combine(dataDir, "GameSparks", "config.json");
        File.WriteAllText(config, "{\"league\":{\"live\":true,\"Id\":\"league_2\",\"RandomLevelSeed\":1},\"newPlayer\":{\"profile\":{\"MaxLevelId\":1}}}");
        progress.LastPlayedLevel.LevelId = 2;
        progress.HandleLevelSuccess(2, "", 0);
        Assert.True(Engine.RunUntil(() => league.CurrentLeague.Id == "league_2", 2));
        Assert.Equal(league.CurrentLeague.ShuffleLevels(), league.ShuffledLevelIds);

        // The server withdraws the league: the next level won brings none, and its expiry check stops without an error.
        File.WriteAllText(config, "{\"newPlayer\":{\"profile\":{\"MaxLevelId\":1}}}");
        var exceptions = new List<string>();
        Application.LogCallback log = (message, trace, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += log;
        try
        {
            progress.LastPlayedLevel.LevelId = 3;
            progress.HandleLevelSuccess(3, "", 0);
            Assert.True(Engine.RunUntil(() => league.CurrentLeague == null, 2));
            Engine.Run(1f);
        }
        finally { Application.logMessageReceived -= log; }
        Assert.Empty(exceptions);
    }

    [Fact]
    public void QueuedPopupsOpenOneAfterTheOtherEachWhenThePreviousCloses()
    {
        // A deep link on the title screen queues the inbox, which opens on the map.
        GameRun.StartToMap(NewDataDir("{\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}"), beforePlay: () =>
        {
            GameManager.Instance.gameObject.SendMessage("OnDeepLinkReceived", "evtatix://open/inbox");
            Engine.Run(0.5f);
            Assert.True(GameManager.Instance.Commands.IsCommandTypeInQueue<OpenDeepLinkInboxCommand>());
            Assert.Null(Popup<InboxPopupController>());
        });
        CommandQueue queue = GameManager.Instance.Commands;
        Assert.True(Engine.RunUntil(() => Popup<InboxPopupController>() != null, 2));

        // A campaign asks for the rate popup and shows an image message: both wait, the rate popup first.
        int calls = DDNAStandIn.Calls.Count;
        DDNAStandIn.SetResponseForTest("GameStart", new Dictionary<string, object>
        {
            { "image", new Dictionary<string, object> { { "url", "spring_sale.png" } } },
            { "parameters", new Dictionary<string, object> { { "show_rate_game_popup", true } } }
        });
        try
        {
            bool answered = false;
            SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new DeltaDNA.Params(), () => answered = true);
            Assert.True(Engine.RunUntil(() => answered, 2));
        }
        finally { DDNAStandIn.ClearResponsesForTest(); }
        Engine.Run(0.5f);
        Assert.True(queue.IsCommandTypeInQueue<OpenRateOurGameCommand>() && queue.IsCommandTypeInQueue<ShowCRMCommand>());
        Assert.Null(Popup<RateOurGamePopupController>());

        Assert.True(Input.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => Popup<RateOurGamePopupController>() != null, 2));
        Assert.Null(Popup<InboxPopupController>());
        Assert.DoesNotContain(DDNAStandIn.Calls.Skip(calls), c => c.StartsWith("ImageMessage.Show"));
        Assert.True(Input.Click("Dismiss"));
        Assert.True(Engine.RunUntil(() => !queue.IsExecuting && queue.QueuedCommandsCount == 0, 2));
        Assert.Contains("ImageMessage.Show {\"url\":\"spring_sale.png\"}", DDNAStandIn.Calls.Skip(calls));
        Assert.Null(Popup<RateOurGamePopupController>());
    }

    [Fact]
    public void AnImageMessageWhoseImageFailsToLoadFreesTheQueueForTheNextPopup()
    {
        GameRun.StartToMap(NewDataDir("{\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}"));
        CommandQueue queue = GameManager.Instance.Commands;
        Assert.True(Engine.RunUntil(() => !queue.IsExecuting && queue.QueuedCommandsCount == 0, 5));

        // A campaign's image message names no image to fetch: nothing is shown, and the inbox asked for next opens.
        int calls = DDNAStandIn.Calls.Count;
        DDNAStandIn.SetResponseForTest("GameStart", new Dictionary<string, object> { { "image", new Dictionary<string, object>() } });
        try
        {
            bool answered = false;
            SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new DeltaDNA.Params(), () => answered = true);
            Assert.True(Engine.RunUntil(() => answered, 2));
        }
        finally { DDNAStandIn.ClearResponsesForTest(); }
        GameManager.Instance.gameObject.SendMessage("OnDeepLinkReceived", "evtatix://open/inbox");
        Assert.True(Engine.RunUntil(() => Popup<InboxPopupController>() != null, 2));
        Assert.Contains("ImageMessage.FetchResources", DDNAStandIn.Calls.Skip(calls));
        Assert.DoesNotContain(DDNAStandIn.Calls.Skip(calls), c => c.StartsWith("ImageMessage.Show"));
    }

    [Fact]
    public void TheRatePopupsConfirmOpensTheGamesStorePage()
    {
        GameRun.StartToMap(NewDataDir("{\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}"));
        CommandQueue queue = GameManager.Instance.Commands;
        Assert.True(Engine.RunUntil(() => !queue.IsExecuting && queue.QueuedCommandsCount == 0, 5));

        DDNAStandIn.SetResponseForTest("GameStart", new Dictionary<string, object>
        {
            { "parameters", new Dictionary<string, object> { { "show_rate_game_popup", true } } }
        });
        try
        {
            SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new DeltaDNA.Params(), () => { });
            Assert.True(Engine.RunUntil(() => Popup<RateOurGamePopupController>() != null, 2));
        }
        finally { DDNAStandIn.ClearResponsesForTest(); }
        Assert.True(Input.Click("Confirm"));
        Assert.Equal("market://details?id=" + Application.identifier, Application.LastOpenedUrl);
    }

    [Fact]
    public void BehindTheOpenedGateTheFreeSpinOpensAndTheWheelStopsOnTheServersPrize()
    {
        // Today's free spin can only give a row breaker, the second slot of three; the next spin costs 10 coins.
        string dataDir = NewDataDir("{\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}},\"dailySpins\":["
            + "{\"cost\":{},\"rewardTable\":[{\"rewardMap\":{\"HARD_CURRENCY_TOKEN\":5},\"weight\":0},{\"rewardMap\":{\"ROW_BREAKER\":1},\"weight\":1},{\"rewardMap\":{\"UNLIMITED_LIVES\":1},\"weight\":0}]},"
            + "{\"cost\":{\"HARD_CURRENCY\":10},\"rewardTable\":[{\"rewardMap\":{\"HARD_CURRENCY_TOKEN\":15}}]}]}");
        // Closed in code, the gate keeps the wheel from a returning player; opened, the wheel comes with the
        // next status the game fetches (here after the connection comes back).
        GameRun.StartToMap(dataDir);
        GameRun.StartToMap(dataDir);
        Engine.Run(1f);
        Assert.Null(GameManager.Instance.DailySpinManager.Status);
        GameManager.Instance.FeatureGates.Clear();
        GameSparks.StandIn.GameSparksServer.Reachable = false;
        Engine.Run(0.5f);
        GameSparks.StandIn.GameSparksServer.Reachable = true;
        Assert.True(Engine.RunUntil(() => Popup<DailySpinPopupController>() != null, 3));
        DailySpinPopupController wheel = Popup<DailySpinPopupController>();
        Assert.False(Field<TextMeshProUGUI>(wheel, "_costText").gameObject.activeSelf);
        Assert.Equal(3, wheel.GetComponentsInChildren<DailyPrizeComponent>().Length);

        // Stop, once the wheel spins at full speed.
        Assert.True(Engine.RunUntil(() => Field<Animator>(wheel, "_animator").GetCurrentAnimatorStateInfo(0).IsName("Loop"), 3));
        Assert.True(Input.Click("StopBtn"));
        Assert.True(Engine.RunUntil(() => Popup<ProgressionBonusPopup>() != null, 10));
        DailySpinStatus status = GameManager.Instance.DailySpinManager.Status;
        Assert.Equal(1, status.SpinCount);
        Assert.Equal(1, status.LastSpinAppliedRewardsIdx);
        Assert.Equal(1, PlayerPersistenceManager.Instance.GetItemBalance("ROW_BREAKER"));
        // The prize's slot comes to rest under the pointer, at the top of the wheel.
        Transform slot = Field<Transform[]>(wheel, "_prizeTransforms")[1];
        float angle = Mathf.Repeat(slot.eulerAngles.z + 180f, 360f) - 180f;
        Assert.InRange(angle, -5f, 5f);

        // The prize taken, the wheel offers the first paid spin; going offline leaves no spin, and the wheel closes.
        Assert.True(Input.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => Field<TextMeshProUGUI>(wheel, "_costText").text == "10", 3));
        GameSparks.StandIn.GameSparksServer.Reachable = false;
        try { Assert.True(Engine.RunUntil(() => Popup<DailySpinPopupController>() == null && !GameManager.Instance.Commands.IsExecuting, 5)); }
        finally { GameSparks.StandIn.GameSparksServer.Reachable = true; }
    }

    /// <summary>A spin the game cannot report shows the network error and gives the wheel its buttons back, so it
    /// can be closed.</summary>
    [Fact]
    public void ASpinThatCannotBeReportedLeavesTheWheelToClose()
    {
        string dataDir = NewDataDir("{\"newPlayer\":{\"profile\":{\"MaxLevelId\":3}}}");
        GameRun.StartToMap(dataDir);
        GameRun.StartToMap(dataDir);
        GameManager.Instance.FeatureGates.Clear();
        GameSparks.StandIn.GameSparksServer.Reachable = false;
        Engine.Run(0.5f);
        GameSparks.StandIn.GameSparksServer.Reachable = true;
        Assert.True(Engine.RunUntil(() => Popup<DailySpinPopupController>() != null, 3));
        DailySpinPopupController wheel = Popup<DailySpinPopupController>();
        Assert.True(Engine.RunUntil(() => Field<Animator>(wheel, "_animator").GetCurrentAnimatorStateInfo(0).IsName("Loop"), 3));

        GameManager.Instance.FeatureGates.SetFeatureDisabledByExperiment(FeatureGates.FeatureType.DAILY_SPIN);
        Assert.True(Input.Click("StopBtn"));
        Assert.True(Engine.RunUntil(() => Popup<MessagePopupController>() != null, 2));
        Assert.True(Engine.RunUntil(() => Input.Click("ConfirmButton"), 2));
        Assert.True(Engine.RunUntil(() => Input.Click("CloseBtn"), 2));
        Assert.True(Engine.RunUntil(() => Popup<DailySpinPopupController>() == null, 3));
    }
}
