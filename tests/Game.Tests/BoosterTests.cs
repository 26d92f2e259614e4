using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DeltaDNA;
using EvtaTix.Match.Core;
using GameSparks.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// From the start: the booster bar in the level (a press selects a booster, the next tap on the
/// board runs it), the pre-level booster slots, and buying a pack. The level is the test's own, served by
/// the server stand-in in place of the shipped one (a run's configuration in its data folder), and the
/// player starts with what the test gives the stand-in's new player.
/// </summary>
public class BoosterTests : IDisposable
{
    private PlayerCommands _cmd;
    private int _levelId;

    private static BoardManager Board { get { return SingletonGameObject<BoardManager>.Instance; } }

    private static PlayerPersistenceManager Player { get { return PlayerPersistenceManager.Instance; } }

    /// <summary>Row 3 is red and column 3 blue, crossing at a yellow; four more yellows stand in the corners.
    /// Only purple falls in.</summary>
    private static readonly string[] Cross =
    {
        "YOGBGOY",
        "OGOBOGO",
        "GOGBGOG",
        "RRRYRRR",
        "GOGBGOG",
        "OGOBOGO",
        "YOGBGOY"
    };

    [Theory]
    [InlineData(BoosterType.SINGLE_BREAKER, 0, 0, 1)]
    [InlineData(BoosterType.ROW_BREAKER, 6, 0, 1)]
    [InlineData(BoosterType.COLUMN_BREAKER, 0, 6, 1)]
    [InlineData(BoosterType.X_BREAKER, 6, 6, 1)]
    [InlineData(BoosterType.COLOR_BREAKER, 0, 0, 5)]
    public void EachBoosterBreaksItsShapeWithoutAMoveAndUsesOneFromTheInventory(BoosterType type, int reds, int blues, int yellows)
    {
        StartMap(Level(1, Cross), "{\"virtualGoods\":{\"" + type + "\":2}}");
        Do("click PlayButton", "wait 1", "click Play");
        RunUntilMatchable();

        Do("click " + type, "wait 0.2");
        Assert.True(Board.IsBoardInState<Boosting>());
        Tap(3, 3);

        Assert.Equal(20 - reds, Board.CurrentSession.TotalTargets["RedGem"]);
        Assert.Equal(20 - blues, Board.CurrentSession.TotalTargets["BlueGem"]);
        Assert.Equal(20 - yellows, Board.CurrentSession.TotalTargets["YellowGem"]);
        Assert.Equal(20, Board.CurrentSession.Moves);
        Assert.Equal(1, Player.GetItemBalance(type.ToString()));
        Assert.Equal("1", Field<TextMeshProUGUI>(Board.BoardHUD.GetBoosterButtonComponent(type), "_boosterCountText").text);
    }

    /// <summary>
    /// At level 25 only the first slot is open: a locked one tells where it opens, the open one is
    /// selected, deselected and selected again, and Play starts the level with its two rockets on the
    /// board, using the booster.
    /// </summary>
    [Fact]
    public void APreLevelBoosterIsChosenInItsSlotAndItsBonusPiecesStandOnTheNewBoard()
    {
        StartMap(Level(25, Cross), "{\"profile\":{\"MaxLevelId\":24}}");
        Do("click PlayButton", "wait 1");
        var popup = UIManager.Instance.GetActivePopup<PreLevelPopupController>();
        PrelevelBoosterComponent slot = popup.GetPrelevelBoosterComponent(BoosterType.MATCH4_RANDOM_REPLACEMENT);
        Assert.Equal(2, popup.GetComponentsInChildren<PrelevelBoosterComponent>().Count(s => s.Type == BoosterType.NONE));

        Do("click NONE", "wait 0.2");
        Assert.Contains("Unlocks at level 31", PopupTexts(popup));
        Do("wait 1");
        Assert.DoesNotContain("Unlocks at level 31", PopupTexts(popup));

        Do("click MATCH4_RANDOM_REPLACEMENT");
        Assert.True(slot.Selected);
        Do("click MATCH4_RANDOM_REPLACEMENT");
        Assert.False(slot.Selected);
        Do("click MATCH4_RANDOM_REPLACEMENT", "click Play");
        RunUntilMatchable();

        var types = Board.CurrentBoard.GetAllPieces().Select(p => p.Info.Type).ToList();
        Assert.Equal(1, types.Count(t => t == BoardPieceType.HMatchFour));
        Assert.Equal(1, types.Count(t => t == BoardPieceType.VMatchFour));
        Assert.Equal(0, Player.GetItemBalance("MATCH4_RANDOM_REPLACEMENT"));
    }

    /// <summary>
    /// A button at zero opens the purchase: with enough coins the pack is bought and the booster taken
    /// up at once; without, the store opens over the purchase, whose buttons wait until it is closed.
    /// </summary>
    [Fact]
    public void ABoosterAtZeroBuysAPackWithCoinsOrOpensTheStoreWithout()
    {
        StartMap(Level(1, Cross), "{\"currencies\":{\"HARD_CURRENCY\":20}}");
        Do("click PlayButton", "wait 1", "click Play");
        RunUntilMatchable();

        Do("click ROW_BREAKER", "wait 1");
        Assert.NotNull(UIManager.Instance.GetActivePopup<BoosterPurchasePopupController>());
        Do("click BuyButton", "wait 2");
        Assert.Null(UIManager.Instance.GetActivePopup<BoosterPurchasePopupController>());
        Assert.Equal(5, Player.HardCurrencyBalance);
        Assert.Equal(3, Player.GetItemBalance("ROW_BREAKER"));
        var received = (Dictionary<string, object>)DDNAStandIn.Events.Last(e => e.Key == "transaction").Value["productsReceived"];
        var item = (Dictionary<string, object>)((List<Dictionary<string, object>>)received["items"]).Single()["item"];
        Assert.Equal("ROW_BREAKER", item["itemName"]);
        Assert.True(Board.IsBoardInState<Boosting>());
        Assert.IsType<RowBreakerBooster>(Board.CurrentBooster);
        Do("click ROW_BREAKER", "wait 0.5");
        Assert.True(Board.IsBoardInState<Matchable>());

        Do("click COLOR_BREAKER", "wait 1", "click BuyButton", "wait 1");
        var purchase = UIManager.Instance.GetActivePopup<BoosterPurchasePopupController>();
        var store = UIManager.Instance.GetActivePopup<StorePopupController>();
        Assert.Equal("lowfunds_booster", Field<string>(store, "_context"));
        Assert.False(Field<Button>(purchase, "_buyButton").interactable);
        Assert.Equal(5, Player.HardCurrencyBalance);
        Assert.Equal(0, Player.GetItemBalance("COLOR_BREAKER"));
        Do("click Cancel", "wait 1");
        Assert.Null(UIManager.Instance.GetActivePopup<StorePopupController>());
        Assert.True(Field<Button>(purchase, "_buyButton").interactable);
    }

    /// <summary>The download cache's folder is the first run's for the whole process: the test's level is taken
    /// out of it, so that a later test's level of the same id is not read from there.</summary>
    public void Dispose()
    {
        string cache = EvtaTix.Constants.Constants.AssetCachePath;
        if (Directory.Exists(cache))
        {
            foreach (string f in Directory.GetFiles(cache, "Level" + _levelId + ".*")) File.Delete(f);
        }
    }

    // ---- the level, the start and the finger ----

    /// <summary>A level of one board, rows given top first, each letter a gem of that colour (B, R, Y, O, G, P),
    /// with spawners on the top row that drop purple only; it allows every in-level booster and offers the
    /// three pre-level ones.</summary>
    private static LevelProfile Level(int id, params string[] rows)
    {
        BoardProfile board = GameRun.Board(true, rows);
        board.ColorWeights = new[] { 0f, 0f, 0f, 0f, 0f, 1f };
        board.BoardObjectives.Objectives = new System.Collections.Generic.Dictionary<string, int> { { "RedGem", 20 }, { "BlueGem", 20 }, { "YellowGem", 20 } };
        LevelProfile level = GameRun.Level(id, 20, board);
        level.AllowedBoosters.AddRange(new[] { BoosterType.SINGLE_BREAKER, BoosterType.ROW_BREAKER, BoosterType.COLUMN_BREAKER, BoosterType.X_BREAKER, BoosterType.COLOR_BREAKER });
        level.PrelevelBoosters.AddRange(new[] { BoosterType.MATCH4_RANDOM_REPLACEMENT, BoosterType.MATCH5_RANDOM_REPLACEMENT, BoosterType.MATCHL_RANDOM_REPLACEMENT });
        return level;
    }

    /// <summary>Starts the game from its first scene to the map, with the server stand-in serving the level
    /// under its id and the new player changed by newPlayer (merged over the stand-in's).</summary>
    private void StartMap(LevelProfile level, string newPlayer)
    {
        _cmd = GameRun.StartMap(beforeBoot: () =>
        {
            ServeLevel(level, newPlayer);
            GameRun.BoardTutorialDone();
        });
    }

    /// <summary>The server stand-in's configuration for the run that StartMap starts.</summary>
    private void ServeLevel(LevelProfile level, string newPlayer)
    {
        string dir = Path.Combine(Application.persistentDataPath, "TestLevel");
        Directory.CreateDirectory(dir);
        int id = _levelId = level.SingleLevelData.LevelID;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(level));
        File.WriteAllBytes(Path.Combine(dir, "Level.bytes"), bytes);
        JObject hashes = JObject.Parse(File.ReadAllText(Path.Combine(GamePlayer.RepoRoot, "src", "StreamingAssets", "Levels", "LevelHashes.bytes")));
        hashes[id.ToString()] = Convert.ToBase64String(MD5.HashData(bytes));
        File.WriteAllText(Path.Combine(dir, "LevelHashes.bytes"), hashes.ToString());

        JArray downloadables = (JArray)JObject.Parse(File.ReadAllText(GameSparksServer.DataFile))["downloadables"];
        foreach (JToken d in downloadables.Where(d => (string)d["shortCode"] == "Level" + id + "_1").ToList()) d.Remove();
        downloadables.First(d => (string)d["shortCode"] == "LevelHashes_1")["file"] = Path.Combine(dir, "LevelHashes.bytes");
        downloadables.Add(new JObject { { "shortCode", "Level" + id + "_1" }, { "file", Path.Combine(dir, "Level.bytes") } });
        var config = new JObject { { "newPlayer", JObject.Parse(newPlayer) }, { "downloadables", downloadables } };
        Directory.CreateDirectory(Path.GetDirectoryName(GameSparksServer.ConfigPath));
        File.WriteAllText(GameSparksServer.ConfigPath, config.ToString());
    }

    private void Do(params string[] commands)
    {
        foreach (string c in commands) _cmd.Run(c);
    }

    private static void RunUntilMatchable()
    {
        Assert.True(Engine.RunUntil(() => SingletonGameObject<BoardManager>.Exists && Board.IsBoardInState<Matchable>(), 20), "the board never waited for input");
    }

    /// <summary>A finger taps the piece at the cell, and the board runs until it takes input again.</summary>
    private static void Tap(int row, int column)
    {
        PlayerInput.Touch(Board.CurrentBoard.GetSlot(row, column).CachedTransform.position, 0f);
        RunUntilMatchable();
    }

    private static string[] PopupTexts(Component popup)
    {
        return popup.GetComponentsInChildren<TMP_Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text).ToArray();
    }

    private static T Field<T>(object owner, string name) { return (T)ContentParts.Get(owner, name); }
}
