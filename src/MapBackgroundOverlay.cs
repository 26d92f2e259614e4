using System;
using UnityEngine;

/// <summary>
/// The map's background overlay, shown according to the player's current region.
/// </summary>
public class MapBackgroundOverlay : MonoBehaviour
{
    public void Refresh(int regionId, float time)
    {
        throw new NotImplementedException();
    }
}
