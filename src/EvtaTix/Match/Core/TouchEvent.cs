/*
 * Touch input event with the touch point, phase and finger count, plus a list of restricted board
 * coordinates that is null unless set.
 */
using EvtaTix.Match.Core;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    public class TouchEvent : GameEvent
    {
        public TouchEvent() { }

        public Vector3 TouchPoint { get; set; }
        public TouchPhase TouchState { get; set; }
        public int TouchCount { get; set; }
        public List<BoardCoordinates> RestrictedBoardCoordinates { get; set; }
    }
}
