using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;

/// <summary>
/// Lightning arcs that jump from an origin to a list of board pieces, one bolt per jump.
/// </summary>
public class PointToPointSystem : SingletonGameObject<PointToPointSystem>
{
    public void PerformArcEffect(BoardPieceColor color, List<Bolt> bolts, Vector2 origin, List<BoardBaseObject> destinations)
    {
        throw new NotImplementedException();
    }
}
