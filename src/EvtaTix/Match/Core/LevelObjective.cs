/*
 * Holds a level's goals as a name-to-count map plus collectible limits, and copies, resets and
 * serializes them so that zero counts and an empty map are left out of JSON.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    [System.Serializable]
    public class LevelObjective
    {
        private Dictionary<string, int> _objectives = new Dictionary<string, int>();
        private int _collectibleMaxAllowedOnBoard = 0;
        private int _collectibleInitialCount = 0;
        public LevelObjective()
        {
            Objectives = new Dictionary<string, int>();
        }

        /// <summary>
        /// A null source leaves the empty map and zero counts. Otherwise the map is copied into a
        /// new dictionary, so later edits to either object's map stay separate.
        /// </summary>
        public LevelObjective(LevelObjective levelobjs)
        {
            if (levelobjs == null)
            {
                return;
            }
            Objectives = new Dictionary<string, int>(levelobjs.Objectives);
            CollectibleInitalCount = levelobjs.CollectibleInitalCount;
            CollectibleMaxAllowedOnBoard = levelobjs.CollectibleMaxAllowedOnBoard;
        }

        public Dictionary<string, int> Objectives {
            get { return _objectives; }
            set { _objectives = value; }
        }

        public int CollectibleMaxAllowedOnBoard
        {
            get { return _collectibleMaxAllowedOnBoard; }
            set { _collectibleMaxAllowedOnBoard = value; }
        }

        public int CollectibleInitalCount
        {
            get { return _collectibleInitialCount; }
            set { _collectibleInitialCount = value; }
        }

        /// <summary>
        /// Clears the existing dictionary in place, so any other holder of the same map sees it
        /// emptied.
        /// </summary>
        public void Reset()
        {
            Objectives.Clear();
            CollectibleInitalCount = 0;
            CollectibleMaxAllowedOnBoard = 0;
        }

        public bool ShouldSerializeCollectibleMaxAllowedOnBoard()
        {
            return CollectibleMaxAllowedOnBoard != 0;
        }

        public bool ShouldSerializeCollectibleInitalCount()
        {
            return CollectibleInitalCount != 0;
        }

        public bool ShouldSerializeObjectives()
        {
            return Objectives.Count > 0;
        }
    }
}
