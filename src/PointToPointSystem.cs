using System.Collections;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;

/// <summary>
/// Lightning arcs that jump from an origin to a list of board pieces, one bolt per jump.
/// </summary>
public class PointToPointSystem : SingletonGameObject<PointToPointSystem>
{
    /// <summary>
    /// The arc jumps on from piece to piece, one bolt a jump (one fewer than the pieces), a beam
    /// launch interval apart.
    /// </summary>
    public void PerformArcEffect(BoardPieceColor color, List<Bolt> bolts, Vector2 origin, List<BoardBaseObject> destinations)
    {
        StartCoroutine(Arcs(color, bolts, destinations));
    }

    private IEnumerator Arcs(BoardPieceColor color, List<Bolt> bolts, List<BoardBaseObject> destinations)
    {
        for (int i = 0; i < bolts.Count; i++)
        {
            bolts[i].Shoot(destinations[i].CachedTransform.position, destinations[i + 1].CachedTransform.position, color);
            yield return new WaitForSeconds(EvtaTix.Constants.Constants.MatchFiveBeamLaunchInterval);
        }
    }
}
