/*
 * Boots the game and follows its startup to the map, checking when StartupCompleteEvent and
 * ApplicationRestartEvent fire. Count<T> adds a counting listener in its constructor and removes
 * it in Dispose, so each using block limits what is counted. Clicks go through one PlayerCommands
 * whose output is discarded. Tests that change SystemInfo.deviceUniqueIdentifier or the server
 * data file set them back in finally.
 */
using System;
using System.IO;
using System.Linq;
using EvtaTix.LocalDataCache;
using GameSparks.StandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupFlowTests
{
    private readonly PlayerCommands _commands = new PlayerCommands(TextWriter.Null);

    private static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

    /// <summary>
    /// Exists is checked first, so before the UI manager is made this gives false without touching
    /// Instance.
    /// </summary>
    private static bool Popup<T>() where T : PopupController { return UIManager.Exists && UIManager.Instance.IsPopupActive<T>(); }

    /// <summary>Counts the events of type T raised while the test runs.</summary>
    private sealed class Count<T> : IDisposable where T : GameEvent
    {
        public int Value;
        private readonly Events.EventDelegate<T> _listener;
        public Count() { _listener = e => Value++; Events.Instance.AddListener(_listener); }
        public void Dispose() { Events.Instance.RemoveListener(_listener); }
    }

    private static void Boot()
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        GamePlayer.Boot();
    }

    [Fact]
    public void StartUpWaitsForPlayThenCompletesAndShowsTheMapWithItsHud()
    {
        Boot();
        using (var completed = new Count<StartupCompleteEvent>())
        {
            // The map scene is loaded before Play is pressed; two more seconds without a
            // completion event show completion waits for the press.
            Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("PlayButton"), 30f));
            Assert.True(Loaded("MapScene"));
            Engine.Run(2f);
            Assert.Equal(0, completed.Value);

            Assert.True(_commands.Click("PlayButton"));
            // After Play the Startup scene unloads and completion is raised exactly once.
            Assert.True(Engine.RunUntil(() => !Loaded("Startup"), 1f));
            Assert.Equal(1, completed.Value);
            Assert.True(GameManager.Instance.IsStartUpCompleted);
            Assert.True(UIManager.Instance.MapHUD.isActiveAndEnabled);
            PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
            // Intersected with the visible texts so hidden HUD labels do not count.
            string[] texts = UIManager.Instance.MapHUD.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).Intersect(ScreenPrinter.VisibleTexts()).ToArray();
            Assert.Contains(player.NextIncompleteLevelId.ToString(), texts);
            Assert.Contains(player.HardCurrencyBalance.ToString(), texts);
            Assert.Contains(player.CurrentLives.ToString(), texts);
        }
    }

    [Fact]
    public void AFailedSignInOpensTheNetworkErrorPopupWhoseCloseRestartsTheStartUp()
    {
        // Without a device id the server refuses the sign-in.
        SystemInfo.deviceUniqueIdentifier = "";
        try
        {
            Boot();
            using (var restarts = new Count<ApplicationRestartEvent>())
            {
                Assert.True(Engine.RunUntil(() => Popup<MessagePopupController>(), 15f));
                Assert.True(PlayerCommands.Shows(LanguageManager.Instance.GetLocalizedText("Generic_Network_Error")));
                Assert.False(GameManager.Instance.AuthManager.IsAuthenticated);
                // Kept to prove the restart makes a new startup screen.
                StartupScreenController first = UnityEngine.Object.FindObjectOfType<StartupScreenController>();

                // Restored before Close, so the restarted sign-in can succeed.
                SystemInfo.deviceUniqueIdentifier = null;
                Assert.True(_commands.Click("CloseButton"));
                Assert.True(Engine.RunUntil(() => restarts.Value == 1, 2f));
                // One more frame after the restart event before looking for the new screen.
                Engine.Step();
                Assert.NotSame(first, UnityEngine.Object.FindObjectOfType<StartupScreenController>());
                Assert.False(Popup<MessagePopupController>());
                Assert.True(Engine.RunUntil(() => GameManager.Instance.AuthManager.IsAuthenticated, 15f));
            }
        }
        finally
        {
            SystemInfo.deviceUniqueIdentifier = null;
        }
    }

    [Fact]
    public void ResumingAfterTheInactivityLimitRestartsBackToTheMapButAShortPauseDoesNot()
    {
        Boot();
        using (var restarts = new Count<ApplicationRestartEvent>())
        using (var completed = new Count<StartupCompleteEvent>())
        {
            Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("PlayButton"), 30f));
            _commands.Click("PlayButton");
            Assert.True(Engine.RunUntil(() => !Loaded("Startup"), 1f));

            // An immediate pause and resume stays under the limit: no restart, Startup stays
            // unloaded.
            Engine.SetPaused(true);
            Engine.SetPaused(false);
            Engine.Run(1f);
            Assert.Equal(0, restarts.Value);
            Assert.False(Loaded("Startup"));

            Engine.SetPaused(true);
            // LastPlayedTime is stored as DateTime.ToBinary text; moving it back by
            // ForceSoftResetAfterInactiveHours while paused makes the resume see the whole limit
            // elapsed.
            string stamp = DateTime.FromBinary(long.Parse(PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.LastPlayedTime)))
                .AddHours(-EvtaTix.Constants.Constants.ForceSoftResetAfterInactiveHours).ToBinary().ToString();
            PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.LastPlayedTime, stamp);
            Engine.SetPaused(false);
            Assert.True(Engine.RunUntil(() => Loaded("Startup"), 1f));
            Assert.Equal(1, restarts.Value);
            Assert.False(GameManager.Instance.IsStartUpCompleted);

            // Play was pressed in this run of the app, so the restarted start-up goes on to the map by itself.
            Assert.True(Engine.RunUntil(() => completed.Value == 2 && !Loaded("Startup"), 30f));
            Assert.True(UIManager.Instance.MapHUD.isActiveAndEnabled);
        }
    }

    [Fact]
    public void TheServersBuildCheckOpensTheForcedUpdatePopupAndStopsTheStartUp()
    {
        string defaultServerData = GameSparksServer.DataFile;
        string data = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json");
        JObject server = JObject.Parse(File.ReadAllText(defaultServerData));
        // int.MaxValue as the minimum client version, which no build can meet.
        server["forceUpdate"]["minClientVersion"] = int.MaxValue;
        File.WriteAllText(data, server.ToString());
        GameSparksServer.DataFile = data;
        try
        {
            Boot();
            Assert.True(Engine.RunUntil(() => Popup<ClientUpdatePopupController>(), 20f));
            Assert.True(PlayerCommands.Shows(LanguageManager.Instance.GetLocalizedText("Client_Update_Msg")));
            // No close button, so the update popup cannot be dismissed.
            Assert.False(PlayerCommands.Shows("CloseBtn"));
            // Five more seconds still leave the start-up in Startup with no MapScene loaded.
            Engine.Run(5f);
            Assert.True(Loaded("Startup"));
            Assert.False(Loaded("MapScene"));
        }
        finally
        {
            GameSparksServer.DataFile = defaultServerData;
            File.Delete(data);
        }
    }
}
