/*
 * Wraps a level's base data with extra variants per loss-prevention tier, each a full copy of the
 * level with easier color weights or objectives applied. CreateLossPreventionData builds tiers on
 * demand, each from the tier just below it. The indexer reads them and falls back to the base data
 * for any tier that was not built. ApplyPlayerRank adds a rank-based move adjustment to each
 * stored variant at most once.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// JSON Level profile that determines how many moves you have and which colors and boards are in the level.
    /// </summary>
    [Serializable]
    public class LevelProfile
    {
        /// <summary>
        /// Not written to JSON. The constructor and ClearLossPreventionData start it empty, so the
        /// variants must be rebuilt after loading.
        /// </summary>
        [NonSerialized]
        [UsedImplicitly]
        private Dictionary<LossPreventionTier, SingleLevelProfile> _lossPreventionTiers;

        public SingleLevelProfile SingleLevelData;
        public int OverallDifficulty;
        public bool IsHard;

        public List<BoosterType> AllowedBoosters;
        public List<BoosterType> PrelevelBoosters;

        public LevelProfile()
        {
            SingleLevelData = new SingleLevelProfile();
            OverallDifficulty = 0;
            IsHard = false;

            AllowedBoosters = new List<BoosterType>();
            PrelevelBoosters = new List<BoosterType>();
            _lossPreventionTiers = new Dictionary<LossPreventionTier, SingleLevelProfile>();
        }

        /// <summary>
        /// Reading a tier that was never stored returns SingleLevelData itself, not a copy, so
        /// changes made through it alter the base level.
        /// </summary>
        public SingleLevelProfile this[LossPreventionTier key]
        {
            get
            {
                if (!_lossPreventionTiers.ContainsKey(key))
                {
                    return SingleLevelData;
                }

                return _lossPreventionTiers[key];
            }
            set { _lossPreventionTiers[key] = value; }
        }

        public static LevelProfile GenerateRandomLevel(int levelId)
        {
            LevelProfile profile = new LevelProfile();
            profile.SingleLevelData = SingleLevelProfile.GenerateRandomLevel(levelId);
            return profile;
        }

        public void ClearLossPreventionData()
        {
            _lossPreventionTiers = new Dictionary<LossPreventionTier, SingleLevelProfile>();
        }

        /// <summary>
        /// Recurses downward first, so asking for a high tier also builds every missing lower tier
        /// above NONE. Each tier then copies the tier numerically below it and applies its own
        /// change. The tier just above NONE copies this[NONE], which is SingleLevelData unless
        /// ApplyPlayerRank has stored a copy. A repeat call for an existing tier returns at once.
        /// </summary>
        public void CreateLossPreventionData(LossPreventionTier tier)
        {
            if (tier == LossPreventionTier.NONE)
            {
                return;
            }

            if (_lossPreventionTiers.ContainsKey(tier))
            {
                return;
            }

            LossPreventionTier previousTier = tier - 1;
            if (previousTier > LossPreventionTier.NONE)
            {
                CreateLossPreventionData(tier - 1);
            }

            this[tier] = new SingleLevelProfile(this[previousTier]);
            switch (tier)
            {
                case LossPreventionTier.COLOR_WEIGHTS:
                    ApplyLossPreventionColorWeights(this[tier]);
                    break;
                case LossPreventionTier.OBJECTIVES:
                    ApplyLossPreventionObjectives(this[tier]);
                    break;
                // An unrecognised tier is still stored, as an unchanged copy of the lower tier.
                default:
                    DebugLog.LogError("Unknown loss prevention tier: " + tier);
                    break;
            }
        }

        /// <summary>
        /// A NONE copy is stored first, so the rank change lands on a copy and SingleLevelData
        /// keeps its original move count.
        /// </summary>
        public void ApplyPlayerRank(DifficultyVariations levelDifficulty, int playerRank)
        {
            if (!_lossPreventionTiers.ContainsKey(LossPreventionTier.NONE))
            {
                this[LossPreventionTier.NONE] = new SingleLevelProfile(this.SingleLevelData);
            }

            int moveModifier = 0;

            var difficulties = new Dictionary<string, Dictionary<string, int>>();
            foreach (KeyValuePair<string, Dictionary<string, int>> entry in difficulties)
            {
                int minRank = 0;
                int maxRank = 0;
                // Each key is parsed as two integers joined by a dash, forming a rank range, and
                // malformed keys are skipped. The first range that holds playerRank and has an
                // entry for this difficulty supplies the modifier. With no match, the modifier
                // stays 0.
                string[] parts = entry.Key.Split('-');
                bool inBounds = parts.Length == 2;
                if (inBounds)
                {
                    inBounds &= Int32.TryParse(parts[0], out minRank);
                    inBounds &= Int32.TryParse(parts[1], out maxRank);
                }

                if (inBounds && (minRank <= playerRank && playerRank <= maxRank))
                {
                    if (entry.Value.ContainsKey(levelDifficulty.ToString()))
                    {
                        moveModifier = entry.Value[levelDifficulty.ToString()];
                        break;
                    }
                }
            }

            // isPlayerRankApplied keeps repeated calls from adding the modifier twice to the same
            // stored variant.
            foreach (SingleLevelProfile levelPrefs in _lossPreventionTiers.Values)
            {
                if (!levelPrefs.isPlayerRankApplied)
                {
                    levelPrefs.Moves += moveModifier;
                    levelPrefs.isPlayerRankApplied = true;
                }
            }
        }

        /// <summary>
        /// A total weight at or below float.Epsilon, such as all zeros or an empty array, leaves
        /// the boards untouched. Otherwise every board receives the same array reference rather
        /// than its own copy.
        /// </summary>
        private static void ApplyLossPreventionColorWeights(SingleLevelProfile levelProfile)
        {
            if (levelProfile.LossPreventionColorWeights == null)
            {
                return;
            }

            float totalWeight = 0;
            for (int i = 0; i < levelProfile.LossPreventionColorWeights.Length; i++)
            {
                totalWeight += levelProfile.LossPreventionColorWeights[i];
            }

            if (totalWeight <= float.Epsilon)
            {
                return;
            }

            foreach (BoardProfile profile in levelProfile.LevelBoards)
            {
                profile.ColorWeights = levelProfile.LossPreventionColorWeights;
            }
        }

        private static void ApplyLossPreventionObjectives(SingleLevelProfile levelProfile)
        {
            if (levelProfile.LossPreventionObjectives == null)
            {
                return;
            }

            // Clear-behind-board levels keep their objectives at this tier.
            if (levelProfile.GameType == GameMode.ClearBehindBoard)
            {
                return;
            }

            UpdateObjectives(levelProfile);
        }

        /// <summary>
        /// Counts are summed over all boards before any board is changed. In Collection mode, a
        /// total of 0 or 1 stops the loop before the first board, so no board changes; for example,
        /// one board with {"x": 1} gives 1 and is left alone. Otherwise every board's
        /// BoardObjectives becomes the one shared LossPreventionObjectives instance.
        /// </summary>
        private static void UpdateObjectives(SingleLevelProfile levelProfile)
        {
            if (levelProfile.LossPreventionObjectives.Objectives == null)
            {
                return;
            }

            if (levelProfile.LossPreventionObjectives.Objectives.Count == 0)
            {
                return;
            }

            int objectiveCount = GetObjectiveCount(levelProfile);
            foreach (BoardProfile boardProfile in levelProfile.LevelBoards)
            {
                if (levelProfile.GameType == GameMode.Collection && objectiveCount <= 1)
                { // there is a collactible and the rest are obstacles. 
                    break;
                }

                if (levelProfile.GameType == GameMode.Collection)
                {
                    boardProfile.BoardObjectives.CollectibleInitalCount =
                    levelProfile.LossPreventionObjectives.CollectibleInitalCount;
                    boardProfile.BoardObjectives.CollectibleMaxAllowedOnBoard =
                        levelProfile.LossPreventionObjectives.CollectibleMaxAllowedOnBoard;
                }


                boardProfile.BoardObjectives = levelProfile.LossPreventionObjectives;
            }
        }

        /// <summary>
        /// Adds every count across all boards; for example, {"a": 3} and {"b": 2} give 5. Each
        /// board must have a non-null BoardObjectives.
        /// </summary>
        private static int GetObjectiveCount(SingleLevelProfile profile)
        {
            int total = 0;
            foreach (BoardProfile board in profile.LevelBoards)
            {
                foreach (int count in board.BoardObjectives.Objectives.Values)
                {
                    total += count;
                }
            }

            return total;
        }

        /// <summary>
        /// Both booster lists are omitted from JSON when empty.
        /// </summary>
        public bool ShouldSerializeAllowedBoosters()
        {
            return AllowedBoosters.Count > 0;
        }

        public bool ShouldSerializePrelevelBoosters()
        {
            return PrelevelBoosters.Count > 0;
        }
    }
}
