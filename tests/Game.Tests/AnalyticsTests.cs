/*
 * Boots the game through GameRun, BootAndSignIn, Engine and PlayerCommands, acts as the player or
 * the platform would, and checks what the game reports outward. The checks read DDNAStandIn.Events
 * for the level_event stats, AndroidJavaObject.Calls for notification and permission calls,
 * HelpshiftStandIn.Calls for FAQ calls, and server.json under the data folder for an invite.
 * Because these logs only grow, each test counts the entries already there before it acts and then
 * looks only at what its own step added through Skip. Static settings a test changes (TZ, internet
 * reachability, device identifier, scripted decision-point responses, permission denial) are put
 * back before it ends, most of them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.adjust.sdk;
using DeltaDNA;
using EvtaTix.Match.Core;
using Helpshift;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// The fixed seed makes random draws repeat from run to run. The wait allows up to 10 s of game
    /// time for the GameManager singleton and, when online, for a non-empty UserId; offline, the
    /// singleton alone is enough. A second call with the same dataDir boots again over the data the
    /// first one saved, which the decision-point and invite tests rely on.
    /// </summary>
    private static GameManager BootAndSignIn(string dataDir = null, bool offline = false)
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1, DataDir = dataDir, Offline = offline });
        GamePlayer.Boot();
        Assert.True(Engine.RunUntil(() => SingletonGameObject<GameManager>.Exists
            && (offline || !string.IsNullOrEmpty(SingletonGameObject<GameManager>.Instance.AuthManager.UserId)), 10f));
        return SingletonGameObject<GameManager>.Instance;
    }

    [Fact]
    public void APlayedLevelSendsItsStatsEventWithWhatHappenedInIt()
    {
        GameRun.StartToMap();
        var commands = new PlayerCommands(new StringWriter());
        commands.Click("PlayButton");
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Play"), 5f));
        // Counted before Play is clicked, so that Skip(events) finds only the level_event this
        // click produces and not one left from an earlier level.
        int events = DDNAStandIn.Events.Count;
        commands.Click("Play");
        Assert.True(Engine.RunUntil(() => DDNAStandIn.Events.Skip(events).Any(e => e.Key == "level_event"), 10f));
        // The latest level_event at this point is the one the Play click caused, so it must be the
        // Start event.
        var start = DDNAStandIn.Events.Last(e => e.Key == "level_event").Value;
        Assert.Equal("Start", start["level_event_type"]);
        Assert.Equal(1, start["current_played_level"]);
        Assert.False((bool)start["league_level"]);
        Assert.True(start.ContainsKey("start_obj_0"));

        // What the board raises as the level is played, then the pause popup's quit.
        Engine.Run(0.5f);
        BoardSessionManager session = SingletonGameObject<BoardManager>.Instance.CurrentSession;
        Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EXECUTED, BoosterType = BoosterType.ROW_BREAKER });
        Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EFFECT_COMPLETED, BoosterType = BoosterType.ROW_BREAKER });
        // Two BonusCreated events with the same type must add up, giving bonus_created_HMatchFour
        // a count of 2.
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.BonusCreated, BonusTypes = new List<BoardPieceType> { BoardPieceType.HMatchFour } });
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.BonusCreated, BonusTypes = new List<BoardPieceType> { BoardPieceType.HMatchFour } });
        // Two types are played at once, but only MatchFive is expected to be counted; no
        // bonus_played_BonusCombo key may appear.
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.BonusPlayed, BonusTypes = new List<BoardPieceType> { BoardPieceType.MatchFive, BoardPieceType.BonusCombo } });
        // The combined flags MatchFour | MatchFive are expected as one key,
        // combo_MatchFour_MatchFive, and not as two counts.
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.ComboPlayed, ComboType = ComboMatchType.MatchFour | ComboMatchType.MatchFive });
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.Shuffle });
        Events.Instance.Raise(new LevelEvent { LevelID = 1, Type = LevelEvent.EventType.OutOfMoves, MovesMade = 20 });
        Events.Instance.Raise(new LevelEvent { LevelID = 1, Type = LevelEvent.EventType.MovePurchased });
        Engine.Run(0.5f);
        // The quit carries the session's own level id, 20 moves made and 5 remaining; these come
        // back as moves_made and moves_remaining, while start_moves is also expected to be 20.
        Events.Instance.Raise(new LevelEvent { LevelID = session.LevelId, Type = LevelEvent.EventType.Quit, MovesMade = 20, MovesRemaining = 5 });

        // The quit's stats must be the very last event logged, so nothing may be sent after it.
        var end = DDNAStandIn.Events.Last().Value;
        Assert.Equal("level_event", DDNAStandIn.Events.Last().Key);
        Assert.Equal("Quit", end["level_event_type"]);
        Assert.Equal(1, end["current_played_level"]);
        Assert.Equal(20, end["start_moves"]);
        Assert.Equal(20, end["moves_made"]);
        Assert.Equal(5, end["moves_remaining"]);
        Assert.Equal(1, end["booster_row_breaker"]);
        Assert.Equal(2, end["bonus_created_HMatchFour"]);
        Assert.Equal(1, end["bonus_played_MatchFive"]);
        Assert.False(end.ContainsKey("bonus_played_BonusCombo"));
        Assert.Equal(1, end["combo_MatchFour_MatchFive"]);
        Assert.Equal(1, end["board_shuffle"]);
        Assert.Equal(1, end["out_of_moves"]);
        Assert.Equal(1, end["moves_purchased"]);
        Assert.Equal(session.TotalTargets.Values.Single(), end["end_obj_0"]);
        Assert.InRange((float)end["play_time"], 0.99f, 1.01f);
        Assert.Equal(4, end["current_lives"]);
    }

    [Fact]
    public void OutOfLivesThePauseSchedulesTheLivesNotificationForTheFullRefillAndTheResumeCancelsIt()
    {
        GameRun.StartToMap();
        var lives = SingletonGameObject<PlayerPersistenceManager>.Instance;
        while (lives.HasLives) lives.ConsumeLife();
        // Calls are counted after the lives run out, so that only the pause's native calls are
        // searched below.
        int calls = AndroidJavaObject.Calls.Count;

        Engine.SetPaused(true);
        DateTime paused = DateTime.UtcNow;
        Engine.Step();
        string lifeNotification = "com.evtatix.redemption.NativeUtils.showNotification(" + (int)LocalNotifType.Lives + ", 0, ";
        // Single requires exactly one lives notification to be scheduled by the pause. The text
        // after the prefix is split on commas, and its first field is read as the fire time in
        // Unix milliseconds.
        string scheduled = AndroidJavaObject.Calls.Skip(calls).Single(c => c.StartsWith(lifeNotification));
        long fireTimeMs = long.Parse(scheduled.Substring(lifeNotification.Length).Split(',')[0]);
        DateTime fireTime = DateTimeOffset.FromUnixTimeMilliseconds(fireTimeMs).UtcDateTime;
        // A full refill is 30 minutes per life, so with 5 max lives the notification should fire
        // about 150 minutes after the pause, within 5 s either way.
        TimeSpan fullRefill = TimeSpan.FromMinutes(30 * lives.PlayerData.MaxLives);
        Assert.InRange(fireTime - paused, fullRefill - TimeSpan.FromSeconds(5), fullRefill + TimeSpan.FromSeconds(5));
        Assert.Contains("Your lives are full", scheduled);

        calls = AndroidJavaObject.Calls.Count;
        // Resuming must cancel the lives notification and must not schedule a new one.
        Engine.SetPaused(false);
        Engine.Step();
        Assert.Contains("com.evtatix.redemption.NativeUtils.cancelNotification(" + (int)LocalNotifType.Lives + ")", AndroidJavaObject.Calls.Skip(calls));
        Assert.DoesNotContain(AndroidJavaObject.Calls.Skip(calls), c => c.Contains("showNotification"));

        // West of UTC too, a resume a moment after the pause reports no notification as received.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // ClearCachedData makes TimeZoneInfo.Local read the new TZ. The finally block restores the
        // old value; a null value removes the variable again.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        TimeZoneInfo.ClearCachedData();
        try
        {
            int events = DDNAStandIn.Events.Count;
            Engine.SetPaused(true);
            Engine.Step();
            Engine.SetPaused(false);
            Engine.Step();
            // A resume a moment after the pause must not report any notification as received, even
            // with local time behind UTC.
            Assert.DoesNotContain(DDNAStandIn.Events.Skip(events), e => e.Key == "local_notification");
        }
        finally { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); }
    }

    [Fact]
    public void ADeepLinkWithItsCampaignAndAnOpenedNotificationOpenTheirPopupsOnTheMap()
    {
        PlayerCommands commands = GameRun.StartMap();
        // A deep link that carries a campaign is expected to open the inbox popup on the map.
        GameManager.Instance.gameObject.SendMessage("OnDeepLinkReceived", "evtatix://open/inbox?campaign=spring");
        Assert.True(Engine.RunUntil(() => UIManager.Instance.IsPopupActive<InboxPopupController>(), 5f));

        // The inbox is closed and a second passes before events are counted, so that the
        // notification's popup opens on its own.
        Assert.True(commands.Click("Cancel"));
        Engine.Run(1f);
        int events = DDNAStandIn.Events.Count;
        // Action store is expected to open the store popup and log a local_notification event with
        // status opened.
        GameManager.Instance.gameObject.SendMessage("OnLocalNotification", "{\"Id\":1,\"Action\":\"store\"}");
        Assert.True(Engine.RunUntil(() => UIManager.Instance.IsPopupActive<StorePopupController>(), 5f));
        var opened = DDNAStandIn.Events.Skip(events).First(e => e.Key == "local_notification").Value;
        Assert.Equal("opened", opened["notification_status"]);
        Assert.Equal("Lives", opened["notification_type"]);
    }

    [Fact]
    public void ADecisionPointsParametersAreAppliedAndKeptForAnOfflineStart()
    {
        // A fresh folder named by a new Guid keeps this test's saved data apart from every other
        // run.
        string dataDir = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        GameManager game = BootAndSignIn(dataDir);
        // The scripted GameStart answer carries two parameters: the subscription product, which is
        // expected back with a full product-id prefix, and a flag that queues the rate-our-game
        // command.
        DDNAStandIn.SetResponseForTest("GameStart", new Dictionary<string, object>
        {
            { "parameters", new Dictionary<string, object> { { "store_subscription_product", "monthly" }, { "show_rate_game_popup", true } } }
        });
        try
        {
            bool completed = false;
            SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new Params(), () => completed = true, true);
            Assert.True(Engine.RunUntil(() => completed, 2f));
            Assert.Equal("com.evtatix.sugar.monthly", game.SubscriptionsManager.AvailableSubscriptionProduct);
            Assert.True(game.Commands.IsCommandTypeInQueue<OpenRateOurGameCommand>());
        }
        finally { DDNAStandIn.ClearResponsesForTest(); }

        // Offline, the next start applies the parameters kept from the last answer at once.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            // Offline boot over the same folder: the product is still null until the decision
            // point is reached.
            game = BootAndSignIn(dataDir, true);
            Assert.Null(game.SubscriptionsManager.AvailableSubscriptionProduct);
            bool completed = false;
            SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new Params(), () => completed = true, true);
            // Checked without running the engine, so offline the callback must run before
            // ReachDecisionPoint returns, using the parameters kept from the last answer.
            Assert.True(completed);
            Assert.Equal("com.evtatix.sugar.monthly", game.SubscriptionsManager.AvailableSubscriptionProduct);
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    [Fact]
    public void SettingsHelpOpensTheFaqOnceTheDeviceAllowsStorageAndADenialAsksAgain()
    {
        PlayerCommands commands = GameRun.StartMap();
        Assert.True(commands.Click("SettingsButton"));
        Engine.Run(0.5f);
        Assert.True(commands.Click("HelpBtnClicked"));
        Engine.Run(0.5f);
        // The storage permission is asked for first, and the FAQ is shown only after it is
        // granted.
        Assert.Contains("com.evtatix.redemption.Permissions.requestPermissions(android.permission.WRITE_EXTERNAL_STORAGE)", AndroidJavaObject.Calls);
        Assert.StartsWith("showFAQs", HelpshiftStandIn.Calls.Last());

        int calls = HelpshiftStandIn.Calls.Count;
        // With permissions denied, a second help click must not reach Helpshift at all.
        AndroidJavaObject.DenyPermissions = true;
        Assert.True(commands.Click("HelpBtnClicked"));
        Engine.Run(0.5f);
        Assert.Equal(calls, HelpshiftStandIn.Calls.Count);

        AndroidJavaObject.DenyPermissions = false;
        // ConfirmButton asks for the permission again; now that it is allowed, exactly one more
        // Helpshift call is expected.
        Assert.True(commands.Click("ConfirmButton"));
        Engine.Run(0.5f);
        Assert.Equal(calls + 1, HelpshiftStandIn.Calls.Count);
    }

    [Fact]
    public void ANewPlayerInstalledFromAFriendsInviteLinkRegistersThatFriend()
    {
        // Both players sign in over the same folder, so both write to the same GameSparks
        // server.json; only the device identifier tells them apart.
        string dataDir = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        try
        {
            SystemInfo.deviceUniqueIdentifier = "inviter-phone";
            string inviterId = BootAndSignIn(dataDir).AuthManager.UserId;
            string inviteUrl = SDKManager.GetInviteUrl();

            SystemInfo.deviceUniqueIdentifier = "friend-phone";
            string friendId = BootAndSignIn(dataDir).AuthManager.UserId;
            // The click label is the invite URL's text after "label=", which is 6 characters long,
            // as the attribution network would pass it on.
            AdjustStandIn.AttributeForTest(new AdjustAttribution { network = "Invite", clickLabel = inviteUrl.Substring(inviteUrl.IndexOf("label=") + 6) });
            Engine.Run(0.5f);

            JObject server = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "GameSparks", "server.json")));
            // The friend's server entry must name the inviter's id under referredBy.
            Assert.Equal(inviterId, (string)server["players"][friendId]["referredBy"]);
        }
        finally { SystemInfo.deviceUniqueIdentifier = null; }
    }
}
