using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A board cell. It moves pieces into itself along gravity, or through its tunnel, and can be
    /// locked for a while so that nothing refills it.
    /// </summary>
    public class Slot : MonoBehaviour
    {
        private Board _board;
        private float _lockedUntil;

        public SlotInfo Info { get; private set; }
        public Transform CachedTransform { get; private set; }
        public bool IsBlocked { get; set; }
        public bool PathToSpawner { get; set; }
        public bool HasPieceInbound { get; private set; }
        public Tunnel Tunnel { get; private set; }

        public bool IsLocked
        {
            get { return Time.time < _lockedUntil; }
        }

        public void Init(Board board, SlotInfo info)
        {
            _board = board;
            Info = new SlotInfo(info);
            CachedTransform = transform;
            IsBlocked = false;
            PathToSpawner = false;
            HasPieceInbound = false;
            Tunnel = null;
            _lockedUntil = 0f;
            _board.SetSlot(Info.Row, Info.Column, this);
        }

        /// <summary>
        /// A longer lock already in place is kept.
        /// </summary>
        public void LockSlot(float duration)
        {
            _lockedUntil = Mathf.Max(_lockedUntil, Time.time + duration);
        }

        public bool ContainsPoint(Vector3 point)
        {
            float halfWidth = EvtaTix.Constants.Constants.SlotWidth / 2f;
            Vector3 center = CachedTransform.position;
            return Mathf.Abs(point.x - center.x) <= halfWidth && Mathf.Abs(point.y - center.y) <= halfWidth;
        }

        /// <summary>
        /// This slot is the outlet when it sits at the outlet cell; its tunnel then leads back to
        /// the inlet cell, and the other way round.
        /// </summary>
        public void SetPortal(PortalInfo info, Portal portal)
        {
            if (Info.Row == info.OutletRow && Info.Column == info.OutletColumn)
            {
                Tunnel = new Tunnel(true, info.InletRow, info.InletColumn, portal);
            }
            else
            {
                Tunnel = new Tunnel(false, info.OutletRow, info.OutletColumn, portal);
            }
        }

        /// <summary>
        /// An empty slot takes the piece of the slot that leads into it: straight against its
        /// gravity, or through its tunnel when it is an outlet. A slot that no spawner reaches
        /// straight also takes a resting piece from a diagonal slot above it. The piece is
        /// registered here at once and travels along its waypoints. Returns true while this slot
        /// can still change its content: it took a piece, or it waits for a lock to end.
        /// </summary>
        public bool GravityOrFill()
        {
            if (Info.Invisible || IsBlocked)
            {
                return false;
            }

            BoardBaseObject piece = _board.GetPiece(this);
            HasPieceInbound = piece != null && piece.IsMoving;
            if (piece != null)
            {
                return false;
            }

            Slot source = GetSourceSlot();
            if (IsLocked || (source != null && source.IsLocked && _board.GetPiece(source) != null))
            {
                return true;
            }

            BoardBaseObject incoming = TakeablePiece(source);
            if (incoming == null && !PathToSpawner)
            {
                incoming = TakeDiagonalPiece();
            }

            if (incoming == null)
            {
                return false;
            }

            _board.MovePieceTo(incoming, this);
            incoming.AddWaypoint(this);
            HasPieceInbound = true;
            return true;
        }

        private Slot GetSuccessorSlot()
        {
            if (Tunnel != null && !Tunnel.IsOutlet)
            {
                return _board.GetSlot(Tunnel.TunneledRow, Tunnel.TunneledColumn);
            }

            return _board.GetSlot(this, GravityUtils.ToSide(Info.GravityDirection));
        }

        private Slot GetSourceSlot()
        {
            if (Tunnel != null && Tunnel.IsOutlet)
            {
                return _board.GetSlot(Tunnel.TunneledRow, Tunnel.TunneledColumn);
            }

            Slot source = _board.GetSlot(this, GravityUtils.OppositeSide(GravityUtils.ToSide(Info.GravityDirection)));
            if (source == null || source.GetSuccessorSlot() != this)
            {
                return null;
            }

            return source;
        }

        private BoardBaseObject TakeablePiece(Slot source)
        {
            if (source == null || source.IsBlocked || source.IsLocked)
            {
                return null;
            }

            BoardBaseObject piece = _board.GetPiece(source);
            if (piece == null || piece.IsDestroyed || !piece.Info.IsMovable)
            {
                return null;
            }

            return piece;
        }

        private BoardBaseObject TakeDiagonalPiece()
        {
            int upRow = -GravityUtils.OffsetRow(Info.GravityDirection);
            int upColumn = -GravityUtils.OffsetCol(Info.GravityDirection);
            for (int side = 1; side >= -1; side -= 2)
            {
                Slot diagonal = _board.GetSlot(Info.Row + upRow + side * upColumn, Info.Column + upColumn + side * upRow);
                BoardBaseObject piece = TakeablePiece(diagonal);
                if (piece == null || piece.IsMoving)
                {
                    continue;
                }

                // A piece that can still fall straight does so.
                Slot below = diagonal.GetSuccessorSlot();
                if (below != null && !below.IsBlocked && !below.Info.Invisible && _board.GetPiece(below) == null)
                {
                    continue;
                }

                return piece;
            }

            return null;
        }
    }
}
