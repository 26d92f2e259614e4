using System.Collections.Generic;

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
        /// Spawns one piece into its empty, unlocked cell while the board still counts empty slots
        /// to fill. Returns true when a piece was spawned.
        /// </summary>
        public bool Spawn()
        {
            Slot slot = _board.GetSlot(Info.Row, Info.Column);
            if (slot == null || slot.IsBlocked || slot.IsLocked || _board.GetPiece(slot) != null || _board.EmptySlotCount <= 0)
            {
                return false;
            }

            BoardPieceInfo info = NextPieceInfo();
            info.Row = Info.Row;
            info.Column = Info.Column;
            SingletonGameObject<BoardManager>.Instance.SpawnPieceOnBoard(info);
            _board.EmptySlotCount--;
            return true;
        }

        /// <summary>
        /// A collectible while the board holds fewer than the session allows, else the next piece of
        /// the level's spawn queue, else a preset piece by its spawn odds, else a gem of a random
        /// colour.
        /// </summary>
        private BoardPieceInfo NextPieceInfo()
        {
            if (_isCollectibleSpawner && _board.CollectibleCount < SingletonGameObject<BoardManager>.Instance.CurrentSession.MaxAllowedCollectiblesOnBoard)
            {
                _board.CollectibleCount++;
                return new BoardPieceInfo(Info.Row, Info.Column, _collectibleLayer, BoardPieceType.Collectible, BoardPieceColor.NoColor);
            }

            if (_board.BoardSpawnQueue != null && _board.BoardSpawnQueue.Count > 0)
            {
                return new BoardPieceInfo(_board.BoardSpawnQueue.Dequeue());
            }

            if (_board.PresetSpawnCumulativeProb != null)
            {
                float draw = SingletonObject<RandomNumberManager>.Instance.GenerateFloat();
                foreach (KeyValuePair<BoardPieceInfo, float> entry in _board.PresetSpawnCumulativeProb)
                {
                    if (draw < entry.Value)
                    {
                        return new BoardPieceInfo(entry.Key);
                    }
                }
            }

            return new BoardPieceInfo(Info.Row, Info.Column, 1, BoardPieceType.Gem, BoardPieceColor.RandomColor);
        }
    }
}
