using System;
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
        /// Returns true while this slot can still change its content.
        /// </summary>
        public bool GravityOrFill()
        {
            throw new NotImplementedException();
        }
    }
}
