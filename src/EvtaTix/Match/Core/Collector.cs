/*
 * Ties a collector to one board cell and hands back the collectible resting there. Init copies the
 * level data, caches the transform and registers itself with the board at that row and column;
 * Collect reads the board and Info that Init set, so it must run after Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Takes the collectible that has come to rest in its cell.
    /// </summary>
    public class Collector : MonoBehaviour
    {
        private Board _board;

        public CollectorInfo Info { get; private set; }
        public Transform CachedTransform { get; private set; }

        public void Init(Board board, CollectorInfo info)
        {
            _board = board;
            // The copy keeps later changes to the passed info from moving this collector.
            Info = new CollectorInfo(info);
            CachedTransform = transform;
            _board.SetCollector(Info.Row, Info.Column, this);
        }

        public List<BoardBaseObject> Collect()
        {
            List<BoardBaseObject> collected = new List<BoardBaseObject>();
            BoardBaseObject piece = _board.GetPiece(Info.Row, Info.Column);
            // Only a collectible that has stopped and is not destroyed is taken, so the list holds
            // one piece or is empty.
            if (piece != null && piece.Info.Type == BoardPieceType.Collectible && !piece.IsMoving && !piece.IsDestroyed)
            {
                collected.Add(piece);
            }

            return collected;
        }
    }
}
