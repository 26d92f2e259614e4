using System;
using UnityEngine;

/// <summary>
/// A group of map obstacles tied to the player's quest progress.
/// </summary>
public class ObstacleGroup : MonoBehaviour
{
    public void Refresh()
    {
        throw new NotImplementedException();
    }
}
