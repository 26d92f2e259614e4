using System.Collections.Generic;
using System.Linq;
using EvtaTix.Utilities;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Defines a single spawner entry. Note that this currently is a leftover from when a JSON profile was used and will mostly be used for
    /// Serializationg/Deserialization of level data. Note that SpawnerTable in BoardProfile will only have a single entry, whether it was
    /// a user defined spawner or a default one for all the other spaces.
    /// </summary>
    public class SpawnerInfo : ObjectInfo
    {
        /// <summary>
        /// Spawner can have unique info like color weights for the board pieces, or a replacement matrix of colors, but this flag determines
        /// whether a spawner was customized or not. If it's false, the default spawner will be used.
        /// </summary>
        private bool _isSpecial;

        /// <summary>
        /// Blank constructor needed for serialization.
        /// </summary>
        public SpawnerInfo()
        {

        }

        /// <summary>
        /// This constructor creates a generic spawner if <paramref name="isSpecial" /> is false, or
        /// it creates spawner with user specificied values.
        /// </summary>
        /// <param name="row">Row of this spawner</param>
        /// <param name="col">Column of this spawner</param>
        /// <param name="isSpecial">True if this spawner is customized, false if it's the generic spawner</param>
        /// <param name="colorWeights">List of weights for board color pieces. Should have as many entries as Constants.TotalColor</param>
        /// <param name="spawnTable">This basically translates to SpawnerTable in BoardProfile. In other words, this is a list of weights for
        /// various board piece information like type, direction, layer etc. </param>
        public SpawnerInfo(int row, int col,  bool isSpecial, float[] colorWeights, List<KeyValuePair<BoardPieceInfo, float>> spawnTable, int spawnerBlockerRate = 0) : base(row, col, "Spawner")
        {
            // Everything passed in is copied rather than kept, so the new spawner never shares the
            // caller's array or list. When isSpecial is true, colorWeights and spawnTable must
            // both be non-null.
            IsSpecial = isSpecial;
            SpawnerBlockerRate = spawnerBlockerRate;

            // A special spawner keeps both its own color weights and its own spawn table.
            if (IsSpecial)
            {
                ColorWeights = new float[colorWeights.Length];
                PresetPieceSpawnPercentage = new List<KeyValuePair<BoardPieceInfo,float>>();

                colorWeights.CopyTo(ColorWeights, 0);
                foreach (KeyValuePair<BoardPieceInfo, float> input in spawnTable)
                {
                    // Each entry gets a new BoardPieceInfo built from the input key, so the
                    // caller's key instance is not stored.
                    KeyValuePair<BoardPieceInfo, float> entry = new KeyValuePair<BoardPieceInfo, float>(new BoardPieceInfo(input.Key), input.Value);
                    PresetPieceSpawnPercentage.Add(entry);
                }
            }
            // no custome color weights, but with only blockers
            else if (SpawnerBlockerRate > 0)
            {
                // With a blocker rate but no customization, only the spawn table is copied and
                // ColorWeights stays null. With neither, both stay null and the ShouldSerialize
                // methods leave them out.
                PresetPieceSpawnPercentage = new List<KeyValuePair<BoardPieceInfo, float>>();

                foreach (KeyValuePair<BoardPieceInfo, float> input in spawnTable)
                {
                    KeyValuePair<BoardPieceInfo, float> entry = new KeyValuePair<BoardPieceInfo, float>(new BoardPieceInfo(input.Key), input.Value);
                    PresetPieceSpawnPercentage.Add(entry);
                }
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="info"></param>
        public SpawnerInfo (SpawnerInfo info) : this(info.Row, info.Column, info.IsSpecial, info.ColorWeights, info.PresetPieceSpawnPercentage, info.SpawnerBlockerRate)
        {
        }

        public bool IsSpecial
        {
            get { return _isSpecial; }
            set { _isSpecial = value; }
        }

        /// <summary>
        /// Weights for generated board pieces. For example, if there are 6 colors and this is set to {1,1,1,1,1,1},
        /// there's an equal chance for any color to be generated.
        /// </summary>
        public float[] ColorWeights { get; set; }

        /// <summary>
        /// Spawner (user) created spawn table. Note that a spawner can be definned, but still be generic. In that case, level designers assume
        /// that a generic spawner can handle all piece types with equal probability. This likely makes some levels impossible.
        /// </summary>
        public List<KeyValuePair<BoardPieceInfo, float>> PresetPieceSpawnPercentage { get; set; }
        
        public int SpawnerBlockerRate { get; set; }

        /// <summary>
        /// Helper function to calculate the cumulative probability of target weights.
        /// Core function of generating board and filling holes
        /// </summary>
        /// <returns></returns>
        public float[] GetColorCumulativeProb()
        {
            // ColorWeights must hold at least Constants.TotalColor entries. For the last value to
            // reach 1, it should hold exactly that many.
            float prevP = 0.0f;
            float[] colorCum = new float[Constants.Constants.TotalColor];

            float weightSum = ColorWeights.Sum();
            
            // An all-zero table would divide by zero, so every weight is set to 1 and the result
            // becomes a uniform spread.
            if (weightSum == 0)
            {
                DebugLog.LogError("All color weights are set to 0, will reset to 1");
                ColorWeights = ColorWeights.Select(w => w = 1).ToArray();
                weightSum = 6;
            }

            // Running total of normalized weights. For example, three colors weighted {2,1,1} give
            // {0.5, 0.75, 1.0}.
            for (int i = 0; i < Constants.Constants.TotalColor; i++)
            {
                prevP += ColorWeights[i] / weightSum;
                colorCum[i] = prevP;
            }

            return colorCum;
        }

        /// <summary>
        /// Given set of weights for different target objects, will calculate the corresponding branking Cumulative Probabilities
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<BoardPieceInfo, float>> GetSpawnCumulativeProb()
        {
            // sort the spawntable by values
            List<KeyValuePair<BoardPieceInfo, float>> spawnList =
                PresetPieceSpawnPercentage.OrderBy(x => x.Value).ToList();            

            // Entries are sorted by ascending weight before accumulating, so the output order is
            // not the table order. PresetPieceSpawnPercentage must be non-null here.
            List<KeyValuePair<BoardPieceInfo, float>> result = 
                    new List<KeyValuePair<BoardPieceInfo, float>>();

            float val = 0f;
            foreach(KeyValuePair<BoardPieceInfo,float> pair in spawnList)
            {
                // Weights are percentages. For example, 10 and 30 become 0.1 and 0.4, and the last
                // total only reaches 1 if the weights add up to 100. An empty table gives an empty
                // list.
                val += pair.Value/100;
                KeyValuePair<BoardPieceInfo, float> entry = new KeyValuePair<BoardPieceInfo, float>(new BoardPieceInfo(pair.Key), val);
                result.Add(entry);
            }

            return result;
        }

        /// <summary>
        /// Serializers that follow the ShouldSerialize naming convention write IsSpecial only when
        /// it is true.
        /// </summary>
        public bool ShouldSerializeIsSpecial()
        {
            return _isSpecial;
        }

        /// <summary>
        /// The list and array are left null for generic spawners, so they are skipped rather than
        /// written as empty.
        /// </summary>
        public bool ShouldSerializePresetPieceSpawnPercentage()
        {
            return (PresetPieceSpawnPercentage != null);
        }

        public bool ShouldSerializeColorWeights()
        {
            return (ColorWeights != null);
        }
    }
}
