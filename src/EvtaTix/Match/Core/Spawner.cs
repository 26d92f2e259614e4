using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Creates new pieces at its cell when the slots below it empty. It registers itself with the
    /// board.
    /// </summary>
    public class Spawner
    {
        private Board _board;
        private bool _isCollectibleSpawner;
        private int _collectibleLayer;

        public Spawner(Board board, SpawnerInfo info)
        {
            _board = board;
            Info = info;
            _board.SetSpawner(Info.Row, Info.Column, this);
        }

        public SpawnerInfo Info { get; private set; }

        /// <summary>
        /// The spawner also spawns collectibles of the given layer.
        /// </summary>
        public void SetAsCollectibleSpawner(int layer)
        {
            _isCollectibleSpawner = true;
            _collectibleLayer = layer;
        }

        /// <summary>
        /// Returns true when a piece was spawned.
        /// </summary>
        public bool Spawn()
        {
            throw new NotImplementedException();
        }
    }
}
