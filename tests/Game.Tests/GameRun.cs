using System;
using System.IO;
using EvtaTix.Match.Core;
using GameSparks.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A new run of the game from its first scene, as the tests start it: seed 1, the data folder (a new one when
/// null) and the network as given; and the levels of the tests' own that it plays.
/// </summary>
public static class GameRun
{
    /// <summary>From the first scene through the title screen's Play to the map, answering once the map is ready.
    /// beforeBoot runs once the run's folders are set, beforePlay once Play shows.</summary>
    public static PlayerCommands StartToMap(string dataDir = null, bool offline = false, Action beforeBoot = null, Action beforePlay = null)
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1, DataDir = dataDir, Offline = offline });
        beforeBoot?.Invoke();
        GamePlayer.Boot();
        var commands = new PlayerCommands(TextWriter.Null);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("PlayButton"), 30));
        beforePlay?.Invoke();
        Assert.True(commands.Click("PlayButton"));
        Assert.True(Engine.RunUntil(() => SingletonGameObject<MapController>.Exists && MapController.Instance.MapIsReady, 30));
        return commands;
    }

    /// <summary>StartToMap, then two seconds on the map; the first tutorial's message, which a new profile's first
    /// visit shows, is closed as a player closes it.</summary>
    public static PlayerCommands StartMap(string dataDir = null, bool offline = false, Action beforeBoot = null, Action beforePlay = null)
    {
        PlayerCommands commands = StartToMap(dataDir, offline, beforeBoot, beforePlay);
        Engine.Run(2f);
        if (UIManager.Instance.IsPopupActive<FTUEDialoguePopup>())
        {
            Assert.True(commands.Click("FullScreenCloseBtn"));
            Engine.Run(1f);
        }
        return commands;
    }

    /// <summary>The run's new player has done level 1's board tutorial, for a test of another job on level 1's board; merged
    /// into the run's server configuration, so call it after GamePlayer.Setup and after the test's own configuration.</summary>
    public static void BoardTutorialDone()
    {
        string path = GameSparksServer.ConfigPath;
        JObject config = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        config.Merge(new JObject { ["newPlayer"] = new JObject { ["profile"] = new JObject { ["CompletedFTUEs"] = new JArray(FtueContent.BoardTutorial) } } });
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, config.ToString());
    }

    /// <summary>A board of the rows, given top first: ' ' is no slot, a letter a gem of that colour (B, R, Y, O, G, P),
    /// H/V/L/F/S a bonus (rockets, bomb, MatchFive, MatchSix), '.' a gem of a random colour; spawners stand on the
    /// top row when asked for. Every colour spawns alike.</summary>
    public static BoardProfile Board(bool spawners, params string[] rows)
    {
        var board = new BoardProfile(rows.Length, rows[0].Length);
        board.ColorWeights = new[] { 1f, 1f, 1f, 1f, 1f, 1f };
        for (int r = 0; r < board.RowCount; r++)
        {
            for (int c = 0; c < board.ColumnCount; c++)
            {
                char cell = rows[board.RowCount - 1 - r][c];
                if (cell == ' ')
                {
                    continue;
                }
                board.Slots[r, c] = new SlotInfo(r, c, Gravity.Down, false);
                board.BoardPieces[r, c] = Piece(r, c, cell);
            }
        }
        if (spawners)
        {
            for (int c = 0; c < board.ColumnCount; c++)
            {
                if (board.Slots[board.RowCount - 1, c] == null)
                {
                    continue;
                }
                board.Spawners[board.RowCount - 1, c] = new SpawnerInfo(board.RowCount - 1, c, false, null, null);
            }
        }
        return board;
    }

    private static BoardPieceInfo Piece(int row, int column, char cell)
    {
        string colors = "BRYOGP";
        string bonuses = "HVLFS";
        if (colors.IndexOf(cell) >= 0)
        {
            return new BoardPieceInfo(row, column, 1, BoardPieceType.Gem, BoardPieceColor.Blue + colors.IndexOf(cell));
        }
        if (bonuses.IndexOf(cell) >= 0)
        {
            var types = new[] { BoardPieceType.HMatchFour, BoardPieceType.VMatchFour, BoardPieceType.MatchL, BoardPieceType.MatchFive, BoardPieceType.MatchSix };
            return new BoardPieceInfo(row, column, 1, types[bonuses.IndexOf(cell)], BoardPieceColor.NoColor);
        }
        return new BoardPieceInfo(row, column, 1, BoardPieceType.Gem, BoardPieceColor.RandomColor);
    }

    /// <summary>A level of the generic game mode, of one board.</summary>
    public static LevelProfile Level(int id, int moves, BoardProfile board)
    {
        var level = new LevelProfile();
        level.SingleLevelData.LevelID = id;
        level.SingleLevelData.Moves = moves;
        level.SingleLevelData.GameType = GameMode.Generic;
        level.SingleLevelData.LevelBoards.Add(board);
        return level;
    }

    /// <summary>Makes the level the game's only one, level 1, in streaming assets of the run's own; call it after
    /// GamePlayer.Setup.</summary>
    public static void ShipLevel1(LevelProfile level)
    {
        string assets = Path.Combine(Application.persistentDataPath, "StreamingAssets");
        Directory.CreateDirectory(Path.Combine(assets, "Levels"));
        File.WriteAllText(Path.Combine(assets, "Levels", "LevelHashes.bytes"), "{\"1\":\"test\"}");
        File.WriteAllText(Path.Combine(assets, "Levels", "Level1.bytes"), JsonConvert.SerializeObject(level));
        Application.streamingAssetsPath = assets;
    }
}
