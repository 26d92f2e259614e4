using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A request to turn OriginObj, and Count - 1 random gems, into pieces made from Info after
    /// Delay seconds.
    /// </summary>
    public class CreatedObjectInfo
    {
        public float Delay;
        public int Count;
        public GameObject OriginObj;
        public BoardPieceInfo Info;
    }
}
