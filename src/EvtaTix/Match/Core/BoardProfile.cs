/*
 * Describes one board layout as parallel row-by-column grids (slots, pieces, spawners, layers
 * behind and above, and collectors), together with portals, per-color spawn weights, a spawn
 * queue, preset spawn chances and objectives, and carries it to and from JSON with Newtonsoft. The
 * sized constructor and GenerateNewBoard allocate every grid through Initialize. The copy
 * constructor deep-copies each occupied cell. The ShouldSerialize methods leave empty grids, empty
 * lists, all-1 weights and default sizes out of the output. After reading,
 * FixDataAfterDeserialization creates any grid or portal list the JSON left out and stamps each
 * cell object with its own row and column.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using EvtaTix.Constants;
using EvtaTix.Enumerations;

namespace EvtaTix.Match.Core
{
    [Serializable]
    public class BoardProfile
    {
        /// <summary>
        /// Defaults to the visible board size. ShouldSerializeRowCount omits it when it equals that
        /// default, so on a JSON read this initializer restores it.
        /// </summary>
        public int RowCount = Constants.Constants.VisibleBoardRowCount;
        public int ColumnCount = Constants.Constants.VisibleBoardColCount;
        public SlotInfo[,] Slots;
        public BoardPieceInfo[,] BoardPieces;
        public SpawnerInfo[,] Spawners;
        public BehindBoardPieceInfo[,] BehindBoardPieces;
        public AboveBoardPieceInfo[,] AboveBoardPieces;
        public CollectorInfo[,] Collectors;
        public List<PortalInfo> Portals;
        /// <summary>
        /// These six equal weights only survive on the JSON path. Initialize replaces the array
        /// with TotalColor zeros, so a profile built in code has zero weights until they are set,
        /// as GenerateNewBoard does.
        /// </summary>
        public float[] ColorWeights = new[]{1f, 1f, 1f, 1f, 1f, 1f};

        public List<BoardPieceInfo> SpawnQueue = new List<BoardPieceInfo>();
        public List<KeyValuePair<BoardPieceInfo, float>> PresetPieceSpawnPercentage = new List<KeyValuePair<BoardPieceInfo, float>>();
        public LevelObjective BoardObjectives;

        /// <summary>
        /// Used by the JSON reader. It skips Initialize, so the grids and Portals stay null unless
        /// present in the JSON, until FixDataAfterDeserialization runs.
        /// </summary>
        [JsonConstructor]
        private BoardProfile()
        {
        }

        /// <summary>
        /// The size is set before Initialize because every grid is allocated from RowCount and
        /// ColumnCount.
        /// </summary>
        public BoardProfile(int row, int column)
        {
            RowCount = row;
            ColumnCount = column;
            Initialize();
        }

        /// <summary>
        /// Deep copy: each occupied cell, portal, queued piece and preset key gets a new info
        /// object, so edits to the copy do not reach the source. The source grids must be at least
        /// RowCount by ColumnCount, and its ColorWeights must hold at least TotalColor entries.
        /// </summary>
        public BoardProfile(BoardProfile boardCopy)
        {
            RowCount = boardCopy.RowCount;
            ColumnCount = boardCopy.ColumnCount;

            Initialize();

            for (int row = 0; row < RowCount; row++)
            {
                for (int col = 0; col < ColumnCount; col++)
                {
                    if (boardCopy.Slots[row, col] != null)
                    {
                        Slots[row, col] = new SlotInfo(boardCopy.Slots[row, col]);
                    }

                    if (boardCopy.BoardPieces[row, col] != null)
                    {
                        BoardPieces[row, col] = new BoardPieceInfo(boardCopy.BoardPieces[row, col]);
                    }

                    if (boardCopy.BehindBoardPieces[row, col] != null)
                    {
                        BehindBoardPieces[row, col] = new BehindBoardPieceInfo(boardCopy.BehindBoardPieces[row, col]);
                    }

                    if (boardCopy.AboveBoardPieces[row, col] != null)
                    {
                        AboveBoardPieces[row, col] = new AboveBoardPieceInfo(boardCopy.AboveBoardPieces[row, col]);
                    }

                    if (boardCopy.Spawners[row, col] != null)
                    {
                        Spawners[row, col] = new SpawnerInfo(boardCopy.Spawners[row, col]);
                    }

                    if (boardCopy.Collectors[row, col] != null)
                    {
                        Collectors[row, col] = new CollectorInfo(boardCopy.Collectors[row, col]);
                    }
                }
            }

            foreach (PortalInfo portal in boardCopy.Portals)
            {
                Portals.Add(new PortalInfo(portal));
            }

            for (int colorI = 0; colorI < Constants.Constants.TotalColor; colorI++)
            {
                ColorWeights[colorI] = boardCopy.ColorWeights[colorI];
            }

            foreach (BoardPieceInfo p in boardCopy.SpawnQueue)
            {
                SpawnQueue.Add(new BoardPieceInfo(p));
            }

            foreach (KeyValuePair<BoardPieceInfo, float> spawnPercentPair in boardCopy.PresetPieceSpawnPercentage)
            {
                // The key piece is cloned, while the float chance is copied as a value.
                PresetPieceSpawnPercentage.Add(new KeyValuePair<BoardPieceInfo, float>(
                    new BoardPieceInfo(spawnPercentPair.Key), spawnPercentPair.Value));
            }

            // A null source objective yields an empty objective with zero counts rather than null.
            BoardObjectives = new LevelObjective(boardCopy.BoardObjectives);
        }

        /// <summary>
        /// Returns true at the first non-null cell. A null array, or one with every cell empty,
        /// gives false, which keeps empty grids out of the JSON.
        /// </summary>
        private bool HasNonNullElements(object[,] array)
        {
            if (array == null)
            {
                return false;
            }

            for (int r = 0; r < array.GetLength(0); r++)
            {
                for (int c = 0; c < array.GetLength(1); c++)
                {
                    if (array[r, c] != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool ShouldSerializeSlots()
        {
            return HasNonNullElements(this.Slots);
        }

        public bool ShouldSerializeBoardPieces()
        {
            return HasNonNullElements(this.BoardPieces);
        }

        public bool ShouldSerializeSpawners()
        {
            return HasNonNullElements(this.Spawners);
        }

        public bool ShouldSerializeBehindBoardPieces()
        {
            return HasNonNullElements(this.BehindBoardPieces);
        }

        public bool ShouldSerializeAboveBoardPieces()
        {
            return HasNonNullElements(this.AboveBoardPieces);
        }

        public bool ShouldSerializeCollectors()
        {
            return HasNonNullElements(this.Collectors);
        }

        /// <summary>
        /// Written only when it differs from the visible default, matching the field initializer
        /// that supplies the default on read.
        /// </summary>
        public bool ShouldSerializeRowCount()
        {
            return this.RowCount != Constants.Constants.VisibleBoardRowCount;
        }

        public bool ShouldSerializeColumnCount()
        {
            return this.ColumnCount != Constants.Constants.VisibleBoardColCount;
        }

        public bool ShouldSerializePresetPieceSpawnPercentage()
        {
            if (PresetPieceSpawnPercentage == null)
            {
                return false;
            }

            return PresetPieceSpawnPercentage.Count > 0;
        }

        public bool ShouldSerializeSpawnQueue()
        {
            return SpawnQueue.Count > 0;
        }

        /// <summary>
        /// Weights are omitted only when every entry is exactly 1, so the zero array left by
        /// Initialize is written out.
        /// </summary>
        public bool ShouldSerializeColorWeights()
        {
            for (int colorIndex = 0; colorIndex < ColorWeights.Length; colorIndex++)
            {
                if (ColorWeights[colorIndex] != 1)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ShouldSerializePortals()
        {
            if (Portals == null)
            {
                return false;
            }

            return Portals.Count > 0;
        }

        /// <summary>
        /// Bounds are checked against the array itself, not against RowCount and ColumnCount,
        /// because a grid read from JSON keeps whatever size it was stored with.
        /// </summary>
        private void UpdateRowCol(ObjectInfo[,] info, int row, int col)
        {
            if (info == null)
            {
                return;
            }

            if(info.GetLength(0) <= row || info.GetLength(1) <= col)
            {
                return;
            }
            
            if (info[row, col] == null)
            {
                return;
            }
            
            info[row, col].Row = row;
            info[row, col].Column = col;
        }

        /// <summary>
        /// Json.NET calls this after it has populated the fields. Missing grids are created first,
        /// and then each stored cell takes its coordinates from its array position, so the Row and
        /// Column values in the JSON are not relied on.
        /// </summary>
        [OnDeserialized]
        private void FixDataAfterDeserialization(StreamingContext context)
        {
            CorrectArraySizes();
            UpdateRowColLocations();
            if (Portals == null)
                Portals = new List<PortalInfo>();
        }

        private void UpdateRowColLocations()
        {
            for (int r = 0; r < this.RowCount; r++)
            {
                for (int c = 0; c < this.ColumnCount; c++)
                {
                    this.UpdateRowCol(this.Slots, r, c);
                    this.UpdateRowCol(this.BoardPieces, r, c);
                    this.UpdateRowCol(this.Spawners, r, c);
                    this.UpdateRowCol(this.BehindBoardPieces, r, c);
                    this.UpdateRowCol(this.AboveBoardPieces, r, c);
                    this.UpdateRowCol(this.Collectors, r, c);
                }
            }
        }

        /// <summary>
        /// Only null grids are created. A grid present in the JSON keeps its stored size, even if
        /// that differs from RowCount by ColumnCount.
        /// </summary>
        private void CorrectArraySizes()
        {
            if (Slots == null)
            {
                Slots = new SlotInfo[RowCount, ColumnCount];
            }

            if (BoardPieces == null)
            {
                BoardPieces = new BoardPieceInfo[RowCount, ColumnCount];
            }

            if (Spawners == null)
            {
                Spawners = new SpawnerInfo[RowCount, ColumnCount];
            }

            if (BehindBoardPieces == null)
            {
                BehindBoardPieces = new BehindBoardPieceInfo[RowCount, ColumnCount];
            }

            if (AboveBoardPieces == null)
            {
                AboveBoardPieces = new AboveBoardPieceInfo[RowCount, ColumnCount];
            }

            if (Collectors == null)
            {
                Collectors = new CollectorInfo[RowCount, ColumnCount];
            }
        }

        /// <summary>
        /// Discards all existing content: every grid, list and objective is replaced with an empty
        /// one, and ColorWeights becomes TotalColor zeros.
        /// </summary>
        public void Initialize()
        {
            Slots = new SlotInfo[RowCount, ColumnCount];
            BoardPieces = new BoardPieceInfo[RowCount, ColumnCount];
            BehindBoardPieces = new BehindBoardPieceInfo[RowCount, ColumnCount];
            AboveBoardPieces = new AboveBoardPieceInfo[RowCount, ColumnCount];
            Spawners = new SpawnerInfo[RowCount, ColumnCount];
            Collectors = new CollectorInfo[RowCount, ColumnCount];
            ColorWeights = new float[Constants.Constants.TotalColor];
            SpawnQueue = new List<BoardPieceInfo>();
            BoardObjectives = new LevelObjective();
            PresetPieceSpawnPercentage = new List<KeyValuePair<BoardPieceInfo, float>>();
            Portals = new List<PortalInfo>();
        }

        /// <summary>
        /// Creates a new, empty board with balanced color weights.
        /// </summary>
        /// <param name="rowNum">the rows to generate</param>
        /// <param name="colNum">the columns to generate</param>
        /// <returns>A board profile that is filled in to provide base game dynamics without loss prevention</returns>
        public static BoardProfile GenerateNewBoard(int rowNum,
            int colNum)
        {
            BoardProfile boardProfile = new BoardProfile(rowNum, colNum);

            for (int row = 0; row < rowNum; row++)
            {
                for (int col = 0; col < colNum; col++)
                {
                    // Every cell gets an open slot with downward gravity and a matchable, movable
                    // gem on layer 1 whose three colors are RandomColor, so no concrete color is
                    // fixed here.
                    SlotInfo slotInfo = new SlotInfo(row, col, Gravity.Down, false);
                    BoardPieceInfo boardPieceInfo = new BoardPieceInfo(
                        row: row,
                        col: col,
                        layer: 1,
                        newType: BoardPieceType.Gem,
                        newColor: BoardPieceColor.RandomColor,
                        matchable: true,
                        movable: true,
                        newPiece: null,
                        secondaryColor: BoardPieceColor.RandomColor,
                        thirdColor: BoardPieceColor.RandomColor);
                    boardProfile.Slots[row, col] = slotInfo;
                    boardProfile.BoardPieces[row, col] = boardPieceInfo;
                }
            }
            // Start off with default weights of 1:1:1:1:1:1
            boardProfile.ColorWeights[0] = 1f;
            // Initialize left the weights at zero, so all six are set to 1 here. This writes
            // indices 0 through 5, which requires TotalColor to be at least 6.
            boardProfile.ColorWeights[1] = 1f;
            boardProfile.ColorWeights[2] = 1f;
            boardProfile.ColorWeights[3] = 1f;
            boardProfile.ColorWeights[4] = 1f;
            boardProfile.ColorWeights[5] = 1f;

            for (int colIndex = 0; colIndex < colNum; colIndex++)
            {
                // One spawner per column, all in row rowNum - 1; a 9 by 9 board gets nine spawners
                // in row 8. rowNum must be at least 1 whenever colNum is positive.
                SpawnerInfo spawnerInfo = new SpawnerInfo(rowNum - 1, colIndex, false, null, null, 0);
                boardProfile.Spawners[rowNum - 1, colIndex] = spawnerInfo;
            }

            return boardProfile;
        }
    }
}
