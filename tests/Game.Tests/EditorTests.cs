/*
 * Drives the level editor through the command player. Each test fixes the seed, may ship its own
 * level as level 1, opens the editor on level 1 and waits for Play. It then clicks and types into
 * named controls and checks the edited profile, the played board, GUI labels or logged warnings.
 * Level gives every board a goal of 40 reds, which its moves cannot reach, so AI runs lose unless
 * a test lowers the goal. Click fails the test with everything the command player has printed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor as the player's `--editor LEVEL` opens it: the level's slot buttons, the
/// loss-prevention panel, the AI's test runs, the level checks and the clear-behind target, each
/// driven through the editor's buttons and fields.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// Collects the command player's output, which Click uses as its failure message.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();
    private readonly PlayerCommands _player;

    public EditorTests()
    {
        _player = new PlayerCommands(_output);
    }

    /// <summary>
    /// The profile the editor changes; the tests read edits from here rather than from the UI.
    /// </summary>
    private static SingleLevelProfile Edited { get { return SingletonObject<LevelManager>.Instance.CurrentLevelInfo; } }

    private static BoardManager Board { get { return SingletonGameObject<BoardManager>.Instance; } }

    [Fact]
    public void TheEditorLaysOutASlotButtonForEachCellOfTheLevelAndAClickPutsTheChosenPieceInIt()
    {
        Open(null);
        // The shipped level 1 gives 81 buttons, one per cell of a 9x9 board, up to Slot 8,8.
        Assert.Equal(81, Object.FindObjectsOfType<SlotButton>().Length);
        Assert.True(PlayerCommands.Shows("Slot 8,8"));
        Assert.True(PlayerCommands.Shows("4,4: RandomColorGem"));

        // A brush is chosen before the slot it applies to: Yellow paints 2,3, then NoSlot removes
        // both the slot and the spawner at 8,0.
        Click("Yellow");
        Click("Slot 2,3");
        Click("NoSlot");
        Click("Slot 8,0");
        Engine.Step();

        Assert.Equal(BoardPieceColor.Yellow, Edited.LevelBoards[0].BoardPieces[2, 3].Color);
        Assert.Null(Edited.LevelBoards[0].Slots[8, 0]);
        Assert.Null(Edited.LevelBoards[0].Spawners[8, 0]);
        // Removing a slot keeps the cell's button, now labelled no slot, so the count stays 81.
        Assert.Equal(81, Object.FindObjectsOfType<SlotButton>().Length);
        Assert.True(PlayerCommands.Shows("2,3: YellowGem"));
        Assert.True(PlayerCommands.Shows("8,0: no slot"));
    }

    [Fact]
    public void AChangeThroughTheLossPreventionPanelIsKeptInTheLevelProfileAndTheBoardPlaysIt()
    {
        Open(null);
        Click("LossPrevention");
        Click("LossPrevention");
        Engine.Step();
        // Opened twice, the panel still has one row for the level's one objective.
        Assert.Single(Object.FindObjectsOfType<LossPreventionGenericObjective>());

        foreach (string color in new[] { "Red", "Blue", "Yellow", "Green" })
        {
            // Red gets 2 and Blue, Yellow and Green get 1. In the stored six-colour array Red sits
            // at index 1, and Orange and Purple stay 0.
            _player.Run("type " + color + "WeightInput " + (color == "Red" ? "2" : "1"));
        }
        _player.Run("type AmountInput 5");
        Assert.Equal(new[] { 1f, 2f, 1f, 0f, 1f, 0f }, Edited.LossPreventionColorWeights);
        Assert.Equal(5, Edited.LossPreventionObjectives.Objectives["RedGem"]);

        // LossPrevention2 picks the loss-prevention setup for Play, so the board takes the goal of
        // 5 reds and spawns no orange or purple.
        Click("Close");
        Click("LossPrevention2");
        Click("Play");
        RunUntilMatchable();
        Assert.Equal(5, Board.CurrentSession.TotalTargets["RedGem"]);
        Assert.DoesNotContain(Board.CurrentBoard.GetAllPieces(), p => p.Info.Color == BoardPieceColor.Orange || p.Info.Color == BoardPieceColor.Purple);
        Assert.True(PlayerCommands.Shows("Loss Prevention 1\nLoss Prevention 2"));
    }

    [Fact]
    public void TheAIPlaysTheLevelAsOftenAsAskedAndTheEndPopupsConfirmRestartsTheBoard()
    {
        // Two moves against a goal of 40 reds, so every AI run is a loss.
        Open(Level(2, GameMode.Generic));
        int losses = 0;
        // Counts Lose stat events; three runs should give three.
        Events.Instance.AddListener<LevelStatEvent>(e => { if (e.Type == LevelStatEvent.EventType.Lose) losses++; });
        _player.Run("type Runs 3");
        Click("TestLevel");

        // The AI's summary appears as GUI labels; this waits up to 60 seconds of engine time for
        // the tries count.
        Assert.True(Engine.RunUntil(() => GUI.Labels.ContainsValue("CURRENT STATS (3 tries)"), 60f), "the AI did not finish its runs");
        Assert.Equal(3, losses);
        Assert.Contains("Won? False  (win rate 0%)", GUI.Labels.Values);
        Assert.Contains(GUI.Labels.Values, l => l.StartsWith("Num Bonus Created"));

        // The last run's loss is left to the designer: the end popup, whose Confirm plays the level again.
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("You lost!"), 5f));
        // The last run used all its moves; Confirm reloads the board with its 2 moves and closes
        // the end popup.
        Assert.Equal(0, Board.CurrentSession.Moves);
        Click("Confirm");
        RunUntilMatchable();
        Assert.Equal(2, Board.CurrentSession.Moves);
        Assert.Null(Object.FindObjectOfType<LevelEditorEndPopup>());
    }

    [Fact]
    public void TheAITakesTheMoveThatClearsTheMostGoalPiecesOverABiggerGroup()
    {
        // On this 3x3 board the six blues are the bigger group, but with the red goal lowered to 2
        // only the red pair wins in the single move.
        LevelProfile level = Level(1, GameMode.Generic,
            "BBB",
            "BBB",
            "RRY");
        level.SingleLevelData.LevelBoards[0].BoardObjectives.Objectives["RedGem"] = 2;
        Open(level);
        _player.Run("type Runs 1");
        Click("TestLevel");

        Assert.True(Engine.RunUntil(() => GUI.Labels.ContainsValue("CURRENT STATS (1 tries)"), 20f), "the AI did not finish its run");
        Assert.Contains("Won? True  (win rate 100%)", GUI.Labels.Values);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("You won!"), 5f));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CheckLevelPrintsTheWarningsOfALevelThatBreaksTheRules(bool flawed)
    {
        // Each flawed change maps to one expected warning. Removing three of the five boosters
        // leaves two. The pre-level list is emptied, difficulty is 0, only two loss-prevention
        // colours spawn, and the loss-prevention goal is empty in Collection mode.
        LevelProfile level = Level(20, flawed ? GameMode.Collection : GameMode.Generic);
        level.SingleLevelData.LossPreventionObjectives = new LevelObjective();
        if (flawed)
        {
            level.AllowedBoosters.RemoveRange(2, 3);
            level.PrelevelBoosters.Clear();
            level.OverallDifficulty = 0;
            level.SingleLevelData.LossPreventionColorWeights = new[] { 1f, 1f, 0f, 0f, 0f, 0f };
        }
        else
        {
            level.SingleLevelData.LossPreventionColorWeights = new[] { 1f, 1f, 1f, 1f, 0f, 0f };
            level.SingleLevelData.LossPreventionObjectives.Objectives["RedGem"] = 5;
        }
        Open(level);
        var printed = new List<string>();
        // Keeps only warnings with this level's prefix. The handler is detached right after the
        // click, so later logs never reach the list.
        Application.LogCallback log = (message, trace, type) => { if (type == LogType.Warning && message.StartsWith("Level 1: ")) printed.Add(message); };
        Application.logMessageReceived += log;
        Click("CheckLevel");
        Application.logMessageReceived -= log;

        string[] expected = flawed
            ? new[]
            {
                "Boosters are not fully set in the level",
                "Prelevel boosters are not fully set in the level",
                "Overall level difficulty not assigned",
                "Loss prevention colors has less than 4 color spawning",
                "Loss prevention collectible initial count not set"
            }
            : new string[0];
        Assert.Equal(expected.Select(w => "Level 1: " + w), printed);
        // The same warnings are also shown on screen, joined by newlines, or No warnings when
        // there are none.
        Assert.True(PlayerCommands.Shows(flawed ? string.Join("\n", expected) : "No warnings"));
    }

    [Fact]
    public void TheClearBehindTargetIsTypedOrCountedFromTheBlockersLayers()
    {
        // A two-layer blocker at 0,0, yet the opening target is 0.
        LevelProfile level = Level(20, GameMode.ClearBehindBoard);
        level.SingleLevelData.LevelBoards[0].BehindBoardPieces[0, 0] = new BehindBoardPieceInfo(0, 0, 2, BoardPieceType.MLayeredBehindBoardBlocker, BoardPieceColor.NoColor);
        Open(level);
        Dictionary<string, int> objectives = Edited.LevelBoards[0].BoardObjectives.Objectives;
        Assert.Equal(0, objectives["JELLY_BLOCKER"]);

        _player.Run("type TargetInput 7");
        Assert.Equal(7, objectives["JELLY_BLOCKER"]);

        // Painting a Jelly on 4,4 and counting all layers gives 3, the two at 0,0 plus one from
        // the new piece. The TargetInput field is rewritten to match.
        Click("Jelly");
        Click("Slot 4,4");
        Click("CountAllLayers");
        Assert.Equal(3, objectives["JELLY_BLOCKER"]);
        Assert.Equal("3", Object.FindObjectsOfType<InputField>().Single(f => f.name == "TargetInput").text);
    }

    // ---- the editor, its levels and its buttons ----

    /// <summary>Starts the player with `--editor 1`: the shipped level 1, or the given level as level 1 of a
    /// data folder of the test's own; answers once the editor shows the level.</summary>
    private static void Open(LevelProfile level)
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        if (level != null)
        {
            // Without a level, the editor opens the shipped level 1.
            GameRun.ShipLevel1(level);
        }
        EditorEntry.Open(1);
        // A visible Play label is taken as the editor being ready; this waits up to 5 seconds of
        // engine time.
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Play"), 5f), "the editor never showed the level");
    }

    /// <summary>A level of one board whose one goal is 40 reds, too many for its moves. Its rows are given top first,
    /// a letter a gem of that colour (B, R, Y, O, G, P); without rows it is 9x9 gems of random colours. Spawners stand
    /// on the top row.</summary>
    private static LevelProfile Level(int moves, GameMode mode, params string[] rows)
    {
        // Nine rows of nine dots give a 9x9 board of random colours.
        BoardProfile board = GameRun.Board(true, rows.Length == 0 ? Enumerable.Repeat(".........", 9).ToArray() : rows);
        board.BoardObjectives.Objectives["RedGem"] = 40;
        LevelProfile level = GameRun.Level(1, moves, board);
        level.SingleLevelData.GameType = mode;
        // A set difficulty and full booster lists mean CheckLevel reports nothing unless a test
        // removes them.
        level.OverallDifficulty = (int)LevelDifficulty.ObjectiveDifficultyType.Hard;
        level.AllowedBoosters.AddRange(new[] { BoosterType.SINGLE_BREAKER, BoosterType.ROW_BREAKER, BoosterType.COLUMN_BREAKER, BoosterType.X_BREAKER, BoosterType.COLOR_BREAKER });
        level.PrelevelBoosters.AddRange(new[] { BoosterType.MATCH4_RANDOM_REPLACEMENT, BoosterType.MATCH5_RANDOM_REPLACEMENT, BoosterType.MATCHL_RANDOM_REPLACEMENT });
        return level;
    }

    private void Click(string name)
    {
        Assert.True(_player.Click(name), _output.ToString());
    }

    private static void RunUntilMatchable()
    {
        // Needs a current session as well as the Matchable state, waiting up to 20 seconds of
        // engine time.
        Assert.True(Engine.RunUntil(() => Board.CurrentSession != null && Board.IsBoardInState<Matchable>(), 20f), "the board never waited for input");
    }
}
