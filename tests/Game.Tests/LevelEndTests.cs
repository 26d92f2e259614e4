using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvtaTix.Match.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a level, from the start: the start-up signs in and reaches the map, the map's Play and the
/// pre-level popup's Play start level 1 (a board of the test's own, shipped as the bundled Level1.bytes),
/// a tap plays it to its end, and the popups that follow are answered with their buttons.
/// </summary>
public class LevelEndTests
{
    private static BoardManager Board { get { return SingletonGameObject<BoardManager>.Instance; } }
    private static PlayerPersistenceManager Player { get { return SingletonGameObject<PlayerPersistenceManager>.Instance; } }
    private readonly PlayerCommands _commands = new PlayerCommands(new StringWriter());

    private int _bonuses;

    /// <summary>Level 5 is won by its first tap and the win popup opens; _bonuses counts the bonuses the
    /// board then sets off. Answers the coins held before the win.</summary>
    private int WinLevel()
    {
        StartLevel(5, "RRRBYB");
        int coins = Player.HardCurrencyBalance;
        Events.Instance.AddListener<MatchEvent>(e => { if (MatchEvent.Type.SpecialBonus.Equals(e.EventType)) _bonuses++; });

        Tap(0, 0);
        Assert.True(Engine.RunUntil(() => Popup<PostLevelWinPopupController>() != null, 10f));
        return coins;
    }

    [Fact]
    public void TheWinReportsTheLevelGrantsItsRewardAndLeavesForTheMap()
    {
        int coins = WinLevel();
        Assert.Equal(1, Player.HighestCompletedLevelId);
        Assert.True(Player.LastPlayedLevel.Success);
        // The level's reward bundle (one coin token, one star) and a coin for each of the 4 moves left.
        Assert.Equal(coins + 5, Player.HardCurrencyBalance);
        Engine.Run(0.5f);
        Assert.Equal(1, (int)ServerProfile()["MaxLevelId"]);
        Assert.Contains("5", ScreenPrinter.VisibleTexts());

        // The moves left turn into bonuses that the board sets off; the popup then shows its stars and waits.
        Animator animator = PopupAnimator(Popup<PostLevelWinPopupController>());
        Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"), 30f));
        Assert.Equal(4, _bonuses);
        Assert.True(_commands.Click("Skip"));
        Assert.True(Engine.RunUntil(() => Board.CurrentSession == null && SingletonGameObject<UIManager>.Instance.PopupCount == 0, 5f));
        Engine.Run(1f);
        Assert.Contains((coins + 5).ToString(), ScreenPrinter.VisibleTexts());
        Assert.Equal(2, Player.NextIncompleteLevelId);
    }

    [Fact]
    public void MoreMovesLeftThanGemsStillGoOnToTheStars()
    {
        // 39 moves left and 36 gems: the bonuses run out of gems before moves.
        StartLevel(40, "RRRBYB");
        Tap(0, 0);
        Assert.True(Engine.RunUntil(() => Popup<PostLevelWinPopupController>() != null, 10f));
        Animator animator = PopupAnimator(Popup<PostLevelWinPopupController>());
        Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"), 30f));
    }

    [Fact]
    public void ASkipOfTheBannerGoesOnToTheStarsWithoutTheBonuses()
    {
        int coins = WinLevel();
        Animator animator = PopupAnimator(Popup<PostLevelWinPopupController>());
        Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Banner"), 2f));
        Assert.True(_commands.Click("Skip"));
        Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"), 5f));
        Assert.Equal(0, _bonuses);
        Assert.True(_commands.Click("Skip"));
        Assert.True(Engine.RunUntil(() => Board.CurrentSession == null && SingletonGameObject<UIManager>.Instance.PopupCount == 0, 5f));
        Assert.Equal(coins + 5, Player.HardCurrencyBalance);
    }

    [Fact]
    public void BuyingMovesAddsThemAndPlayGoesOn()
    {
        StartLevel(1, "RRBBYY");
        int coins = Player.HardCurrencyBalance;

        Tap(0, 0);
        Assert.True(Engine.RunUntil(() => Popup<OutOfMovesPopupController>() != null, 10f));
        Engine.Run(0.5f);
        Assert.Contains("9", ScreenPrinter.VisibleTexts());
        Assert.True(_commands.Click("ConfirmButton"));
        Assert.True(Engine.RunUntil(() => Board.IsBoardInState<Matchable>(), 10f));
        Assert.Equal(5, Board.CurrentSession.Moves);
        Assert.Equal(coins - 9, Player.HardCurrencyBalance);
        Assert.True(Engine.RunUntil(() => Popup<OutOfMovesPopupController>() == null, 1f));
    }

    [Fact]
    public void GivingUpSpendsTheLifeAndReturnsToTheMap()
    {
        StartLevel(1, "RRBBYY");
        Assert.Equal(4, Player.CurrentLives);

        Tap(0, 0);
        Assert.True(Engine.RunUntil(() => Popup<OutOfMovesPopupController>() != null, 10f));
        Engine.Run(0.5f);
        Assert.True(_commands.Click("GiveUpButton"));
        Assert.True(Engine.RunUntil(() => Popup<PostLevelLosePopupController>() != null, 5f));
        Engine.Run(0.5f);
        Assert.True(_commands.Click("Cancel"));
        Assert.True(Engine.RunUntil(() => Board.CurrentSession == null && SingletonGameObject<UIManager>.Instance.PopupCount == 0, 5f));
        Assert.Equal(4, Player.CurrentLives);
        Assert.Equal(0, Player.HighestCompletedLevelId);
        Assert.Equal(4, (int)ServerProfile()["CurrentLives"]);
    }

    [Fact]
    public void AnEffectsCallbackComesAfterItsTime()
    {
        StartLevel(5, "RRBBYY");
        bool called = false;
        SingletonGameObject<VFXManager>.Instance.InitPostLevelWinTrail(new Vector3(0f, 4f, 0f), Vector3.zero, () => called = true);
        GameObject trail = SingletonGameObject<PoolingManager>.Instance.transform.Cast<Transform>()
            .Select(t => t.gameObject).Single(g => g.activeSelf && g.name == EvtaTix.Constants.Constants.PostLevelWinCountdownTrailName);

        Engine.Run(EvtaTix.Constants.Constants.PostLevelTrailDuration - 0.1f);
        Assert.False(called);
        Assert.True(trail.activeSelf);
        Engine.Run(0.2f);
        Assert.True(called);
    }

    // ---- the level, the start and the finger ----

    /// <summary>Starts the game with level 1 as a board of one row of gems under five rows of alternating blue and
    /// yellow with spawners on top, its goal three reds and the given moves; plays through start-up to the map,
    /// closes the first tutorial, and starts the level from the map.</summary>
    private void StartLevel(int moves, string bottomRow)
    {
        GameRun.StartMap(beforeBoot: () =>
        {
            string assets = Path.Combine(Application.persistentDataPath, "StreamingAssets");
            foreach (string file in Directory.GetFiles(Application.streamingAssetsPath, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(assets, Path.GetRelativePath(Application.streamingAssetsPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string[] rows = { "BYBYBY", "YBYBYB", "BYBYBY", "YBYBYB", "BYBYBY", bottomRow };
            File.WriteAllText(Path.Combine(assets, "Levels", "Level1.bytes"), JsonConvert.SerializeObject(Level(moves, rows)));
            Application.streamingAssetsPath = assets;
            GameRun.BoardTutorialDone();
        });
        Assert.True(_commands.Click("PlayButton"));
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Play"), 5f));
        Assert.True(_commands.Click("Play"));
        Assert.True(Engine.RunUntil(() => SingletonGameObject<BoardManager>.Exists && Board.IsBoardInState<Matchable>(), 20f));
    }

    private static LevelProfile Level(int moves, string[] rows)
    {
        BoardProfile board = GameRun.Board(true, rows);
        board.BoardObjectives.Objectives = new Dictionary<string, int> { { "RedGem", 3 } };
        return GameRun.Level(1, moves, board);
    }

    private static void Tap(int row, int column)
    {
        PlayerInput.Touch(Board.CurrentBoard.GetSlot(row, column).CachedTransform.position, 0f);
    }

    private static T Popup<T>() where T : PopupController
    {
        return SingletonGameObject<UIManager>.Instance.GetActivePopup<T>();
    }

    private static Animator PopupAnimator(PopupController popup)
    {
        return (Animator)typeof(PopupController).GetField("_animator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
    }

    /// <summary>What the server stand-in keeps of the player.</summary>
    private static JObject ServerProfile()
    {
        JObject state = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameSparks", "server.json")));
        return (JObject)state.SelectTokens("$..profile").First();
    }
}
