/*
 * Holds one playable version of a level: its move count, game mode, boards, and the
 * loss-prevention color weights and objectives. The copy constructor clones the boards and
 * objectives, so tier variants can be changed independently.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using EvtaTix.Enumerations;


namespace EvtaTix.Match.Core
{
    [Serializable]
    public class SingleLevelProfile
    {
        public int LevelID;
        public int Moves = 30;
        public List<BoardProfile> LevelBoards;
        public GameMode GameType;
        public float[] LossPreventionColorWeights;
        public LevelObjective LossPreventionObjectives;
        /// <summary>
        /// Not written to JSON and not carried over by the copy constructor, so a new copy starts
        /// with false.
        /// </summary>
        [NonSerialized] public bool isPlayerRankApplied;

        public SingleLevelProfile()
        {
            LevelBoards = new List<BoardProfile>();
        }

        public SingleLevelProfile(SingleLevelProfile levelCopy)
        {
            LevelID = levelCopy.LevelID;
            Moves = levelCopy.Moves;
            GameType = levelCopy.GameType;
            LevelBoards = new List<BoardProfile>();
            // The weights array is shared with the source, not cloned.
            LossPreventionColorWeights = levelCopy.LossPreventionColorWeights;
            LossPreventionObjectives = new LevelObjective(levelCopy.LossPreventionObjectives);

            foreach (BoardProfile oldBoard in levelCopy.LevelBoards)
            {
                BoardProfile newBoard = new BoardProfile(oldBoard);
                LevelBoards.Add(newBoard);
            }
        }

        /// <summary>
        /// Returns a copy of the first board's objectives only. An empty LevelBoards list throws.
        /// </summary>
        public Dictionary<string, int> GetTotalTargets()
        {
            return new Dictionary<string, int>(this.LevelBoards[0].BoardObjectives.Objectives);
        }

        /// <summary>
        /// Builds one board of the visible default size through GenerateNewBoard, with no game mode
        /// set.
        /// </summary>
        public static SingleLevelProfile GenerateRandomLevel(int levelId)
        {
            SingleLevelProfile levelProfile = new SingleLevelProfile();
            levelProfile.LevelID = levelId;
            levelProfile.GameType = GameMode.None;
            BoardProfile board = BoardProfile.GenerateNewBoard(EvtaTix.Constants.Constants.VisibleBoardRowCount, EvtaTix.Constants.Constants.VisibleBoardColCount);
            levelProfile.LevelBoards.Add(board);

            return levelProfile;
        }

        /// <summary>
        /// GameMode.None is omitted from JSON.
        /// </summary>
        public bool ShouldSerializeGameType()
        {
            return GameType != GameMode.None;
        }
    }


}
