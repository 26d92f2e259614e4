using System;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Match.Core;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Playing a level: the board is built from the level's file (Levels/Level1.bytes, in a folder of
/// the test's own as the streaming assets), the player's finger taps world points through the
/// board camera, and the board runs its turns until it waits for input again.
/// </summary>
public class BoardTests
{
    private static BoardManager Board { get { return SingletonGameObject<BoardManager>.Instance; } }

    [Fact]
    public void ATapOnAGroupClearsItAndSpendsAMoveAndATapOnALonePieceDoesNothing()
    {
        StartLevel(Level(20, "{\"RedGem\":10}", null, true,
            "BYBYBYBYB",
            "YBYBYBYBY",
            "BYBYBYBYB",
            "YBYBYBYBY",
            "BYBYBYBYB",
            "YBYBYBYBY",
            "BYBYBYBYB",
            "YRYBYBYBY",
            "RRRYBYBYB"));

        Tap(0, 0);
        Assert.Equal(19, Board.CurrentSession.Moves);
        Assert.Equal(6, Board.CurrentSession.TotalTargets["RedGem"]);
        Assert.Equal("19", HudText("MovesLabel"));
        Assert.Contains("6", HudTexts());

        BoardBaseObject lone = Board.CurrentBoard.GetPiece(8, 8);
        Tap(8, 8);
        Assert.Equal(19, Board.CurrentSession.Moves);
        Assert.Same(lone, Board.CurrentBoard.GetPiece(8, 8));
    }

    [Fact]
    public void TheCascadeLeavesNoEmptyPlayableSlot()
    {
        // The top of column 4 has no slot and so no spawner: its cells are refilled from the sides, after the
        // group of ten and after the colour bomb it makes.
        StartLevel(Level(20, "{\"RedGem\":30}", null, true,
            "BYBY YBYB",
            "YBYBRBYBY",
            "BYBYRYBYB",
            "YBYBRBYBY",
            "BYBYRYBYB",
            "YBYBRBYBY",
            "BYBYRYBYB",
            "YBYBRBYBY",
            "BYBRRRBYB"));

        Tap(0, 4);
        AssertBoardFull();
        Assert.Equal(BoardPieceType.MatchFive, Board.CurrentBoard.GetPiece(0, 4).Info.Type);
        Tap(0, 4);
        AssertBoardFull();
    }

    [Fact]
    public void EachGroupSizeMakesItsBonusWhereItWasTapped()
    {
        // Groups of 4 (red), 5 (blue), 7 (yellow), 9 (orange) and 13 (green) apart in purple; only purple falls in.
        StartLevel(Level(20, "{\"RedGem\":30}", new[] { 0f, 0f, 0f, 0f, 0f, 1f }, true,
            "PPPPPPOPGP",
            "PPPPPPOPGP",
            "PPPPYPOPGP",
            "PPPPYPOPGP",
            "PPBPYPOPGP",
            "RPBPYPOPGG",
            "RPBPYPOPGG",
            "RPBPYPOPGG",
            "RPBPYPOPGG"));

        Tap(0, 0);
        Assert.Equal(BoardPieceType.Gem, Board.CurrentBoard.GetPiece(0, 0).Info.Type);
        Tap(0, 2);
        Assert.Contains(Board.CurrentBoard.GetPiece(0, 2).Info.Type, new[] { BoardPieceType.HMatchFour, BoardPieceType.VMatchFour });
        Tap(0, 4);
        Assert.Equal(BoardPieceType.MatchL, Board.CurrentBoard.GetPiece(0, 4).Info.Type);
        Tap(0, 6);
        Assert.Equal(BoardPieceType.MatchFive, Board.CurrentBoard.GetPiece(0, 6).Info.Type);
        Assert.Equal(BoardPieceColor.Orange, Board.CurrentBoard.GetPiece(0, 6).Info.SecondaryColor);
        Tap(0, 8);
        Assert.Equal(BoardPieceType.MatchSix, Board.CurrentBoard.GetPiece(0, 8).Info.Type);
        Assert.Equal(15, Board.CurrentSession.Moves);
    }

    [Fact]
    public void TwoTouchingRocketsClearTheirRowAndColumnTogether()
    {
        StartLevel(Level(20, "{\"RedGem\":20}", new[] { 0f, 0f, 1f, 0f, 0f, 0f }, true,
            "RYBYBYBYB",
            "RBYBYBYBY",
            "RYBYBYBYB",
            "RBYBYBYBY",
            "RYBYBYBYB",
            "RBYBYBYBY",
            "RYBYBYBYB",
            "RBYBYBYBY",
            "HVRRRRRRR"));
        var combos = new List<ComboMatchType>();
        Events.Instance.AddListener<LevelEvent>(e => { if (e.Type == LevelEvent.EventType.ComboPlayed) combos.Add(e.ComboType); });

        Tap(0, 0);
        Assert.Equal(new[] { ComboMatchType.MatchFour }, combos);
        Assert.Equal(5, Board.CurrentSession.TotalTargets["RedGem"]);
        Assert.Equal(19, Board.CurrentSession.Moves);
        AssertBoardFull();
    }

    [Fact]
    public void ABoardWithNoMoveLeftIsShuffled()
    {
        StartLevel(Level(20, "{\"BlueGem\":5}", null, false, "GGRBRB"));
        int shuffles = 0;
        Events.Instance.AddListener<LevelEvent>(e => { if (e.Type == LevelEvent.EventType.Shuffle) shuffles++; });

        Tap(0, 0);
        Assert.Equal(1, shuffles);
        Assert.Equal(4, Board.CurrentBoard.GetAllPieces().Count);
        Assert.NotNull(MatchSolver.GetRandomMove(Board.CurrentBoard));
    }

    [Fact]
    public void ABoardLeftWithoutATapHintsAMove()
    {
        StartLevel(Level(20, "{\"BlueGem\":5}", null, false, "GGRBRB"));

        Engine.Run(EvtaTix.Constants.Constants.HintingWaitDuration + 0.5f);
        var faded = Board.CurrentBoard.GetAllPieces().Where(p => p.GetComponent<SpriteRenderer>().color.a < 1f).ToList();
        Assert.Equal(new[] { Board.CurrentBoard.GetPiece(0, 0), Board.CurrentBoard.GetPiece(0, 1) }, faded);
    }

    [Theory]
    [InlineData(5, 3, typeof(Success))]
    [InlineData(1, 5, typeof(Fail))]
    public void TheLevelIsWonWhenEveryGoalIsMetAndLostWhenTheMovesRunOut(int moves, int reds, Type end)
    {
        StartLevel(Level(moves, "{\"RedGem\":" + reds + "}", null, false, "RRRBYB"));

        Vector3 world = Board.CurrentBoard.GetSlot(0, 0).CachedTransform.position;
        PlayerInput.Touch(world, 0f);
        Assert.True(Engine.RunUntil(() => Board.IsBoardInState<Success>() || Board.IsBoardInState<Fail>(), 10f));
        Assert.True((bool)typeof(BoardManager).GetMethod("IsBoardInState").MakeGenericMethod(end).Invoke(Board, null));
    }

    /// <summary>Each match on the blocker's cell takes one of its layers with a burst, each layer counts down
    /// the goal, and the level is won when the last one goes with the blocker.</summary>
    [Fact]
    public void AClearBehindLevelIsWonByMatchesOnItsBlockersCellEachTakingALayer()
    {
        LevelProfile level = Level(5, "{\"JELLY_BLOCKER\":2}", null, false, "BBBYRY", "RRRYBY");
        level.SingleLevelData.GameType = GameMode.ClearBehindBoard;
        level.SingleLevelData.LevelBoards[0].BehindBoardPieces[0, 1] = new BehindBoardPieceInfo(0, 1, 2, BoardPieceType.MLayeredBehindBoardBlocker, BoardPieceColor.RandomColor);
        StartLevel(level);

        BehindBoardBaseObject blocker = Board.CurrentBoard.GetBehindBoardPiece(0, 1);
        Assert.Equal("JELLY_BLOCKER", blocker.ContentID);
        Assert.Same(Board.CurrentBoard.GetSlot(0, 1).CachedTransform, blocker.CachedTransform.parent);

        PlayerInput.Touch(Board.CurrentBoard.GetSlot(0, 0).CachedTransform.position, 0f);
        Engine.Run(0.2f);
        Assert.NotNull(GameObject.Find(EvtaTix.Constants.Constants.WrapperBreakingName));
        RunUntilMatchable();
        Assert.Equal(1, blocker.CurrentLayer);
        Assert.Equal(1, Board.CurrentSession.TotalTargets["JELLY_BLOCKER"]);
        Assert.Equal(4, Board.CurrentSession.Moves);

        PlayerInput.Touch(Board.CurrentBoard.GetSlot(0, 0).CachedTransform.position, 0f);
        Assert.True(Engine.RunUntil(() => Board.IsBoardInState<Success>(), 10f));
        Assert.Null(Board.CurrentBoard.GetBehindBoardPiece(0, 1));
        Assert.Equal(0, Board.CurrentSession.TotalTargets["JELLY_BLOCKER"]);
    }

    /// <summary>A colour bomb (MatchFive) or rainbow (MatchSix) paired with a rocket or a bomb, when no piece of its colour
    /// (red) nor of the colours that spawn is on the board: the pair goes off and leaves no combo piece behind.</summary>
    [Theory]
    [InlineData("FH")]
    [InlineData("FL")]
    [InlineData("SH")]
    [InlineData("SL")]
    public void AColourBonusComboWithNoPieceOfItsColourGoesOff(string pair)
    {
        LevelProfile level = Level(20, "{\"BlueGem\":30}", new[] { 1f, 0f, 1f, 0f, 0f, 0f }, true,
            "GGGG",
            "GGGG",
            pair + "GG");
        level.SingleLevelData.LevelBoards[0].BoardPieces[0, 0].SecondaryColor = BoardPieceColor.Red;
        StartLevel(level);

        Tap(0, 0);
        Assert.DoesNotContain(Board.CurrentBoard.GetAllPieces(), p => p.Info.Type == BoardPieceType.BonusCombo);
        AssertBoardFull();
    }

    [Fact]
    public void ALevelWithoutDataShowsAnErrorWhoseButtonLeavesTheBoard()
    {
        // The player's level is 2, which the data lacks.
        LoadBoard(Level(20, "{\"RedGem\":3}", null, false, "RRRBYB"), 2);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Something went wrong with this level. Please try again."), 2f));

        Assert.True(new PlayerCommands(System.IO.TextWriter.Null).Click("ConfirmButton"));
        Assert.True(Engine.RunUntil(() => SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene, 5f));
    }

    // ---- the level, the board and the finger ----

    /// <summary>A level of one board (see GameRun.Board); weights, when given, are the colours' spawn odds.</summary>
    private static LevelProfile Level(int moves, string objectives, float[] weights, bool spawners, params string[] rows)
    {
        BoardProfile board = GameRun.Board(spawners, rows);
        if (weights != null)
        {
            board.ColorWeights = weights;
        }
        board.BoardObjectives.Objectives = JsonConvert.DeserializeObject<Dictionary<string, int>>(objectives);
        return GameRun.Level(1, moves, board);
    }

    /// <summary>Boots the game with the level as level 1 of its data, starts it as the map's Play does
    /// (its last played level, the board HUD, the board), and waits for the board to take input.</summary>
    private static void StartLevel(LevelProfile level)
    {
        LoadBoard(level, 1);
        RunUntilMatchable();
    }

    /// <summary>Boots the game with the level as level 1 of its data and loads the board for the given level.</summary>
    private static void LoadBoard(LevelProfile level, int levelId)
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        GameRun.ShipLevel1(level);
        GamePlayer.Boot();
        // The start-up steps are not run: the level's data comes from the test's own folder.
        while (!SceneManager.GetSceneByName("Startup").isLoaded)
        {
            Engine.Step();
        }
        SceneManager.UnloadSceneAsync("Startup");

        SingletonGameObject<GameSceneManager>.Instance.LoadStartupContent();
        SingletonGameObject<GameManager>.Instance.LevelDataManager.LoadLocalData();
        PlayerPersistenceManager players = SingletonGameObject<PlayerPersistenceManager>.Instance;
        players.ResetLastPlayedLevelInfo();
        players.LastPlayedLevel.LevelId = levelId;
        SceneManager.LoadScene("BoardScene", LoadSceneMode.Additive);
        Engine.Run(0.1f);
        SingletonGameObject<UIManager>.Instance.OpenBoardHUD(true);
        SingletonGameObject<BoardSceneLoader>.Instance.LoadBoard();
    }

    private static void RunUntilMatchable()
    {
        for (int i = 0; i < 60 * 20 && !Board.IsBoardInState<Matchable>(); i++)
        {
            Engine.Step();
        }
        Assert.True(Board.IsBoardInState<Matchable>(), "the board never waited for input");
    }

    /// <summary>A finger taps the piece at the cell where the board camera shows it, and the turn runs
    /// until the board takes input again.</summary>
    private static void Tap(int row, int column)
    {
        Vector3 world = Board.CurrentBoard.GetSlot(row, column).CachedTransform.position;
        PlayerInput.Touch(world, 0f);
        RunUntilMatchable();
    }

    /// <summary>Every slot holds a piece at rest in its place.</summary>
    private static void AssertBoardFull()
    {
        Board board = Board.CurrentBoard;
        for (int r = 0; r < board.RowCount; r++)
        {
            for (int c = 0; c < board.ColCount; c++)
            {
                if (board.GetSlot(r, c) == null)
                {
                    continue;
                }
                BoardBaseObject piece = board.GetPiece(r, c);
                Assert.NotNull(piece);
                Assert.False(piece.IsMoving);
                Assert.Equal(board.GetSlot(r, c).CachedTransform.position, piece.CachedTransform.position);
            }
        }
    }

    private static List<string> HudTexts()
    {
        return Board.BoardHUD.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToList();
    }

    private static string HudText(string name)
    {
        return Board.BoardHUD.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name).text;
    }
}
