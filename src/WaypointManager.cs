using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the map's waypoints (its children); those active in the map are available to place characters on.
/// </summary>
public class WaypointManager : MonoBehaviour
{
    private List<GameObject> _availableWaypoints = new List<GameObject>();

    public List<GameObject> AvailableWaypoints
    {
        get
        {
            return _availableWaypoints;
        }
    }

    public void RefreshWaypoints()
    {
        _availableWaypoints.Clear();
        foreach (Transform waypoint in transform)
        {
            if (waypoint.gameObject.activeInHierarchy)
            {
                _availableWaypoints.Add(waypoint.gameObject);
            }
        }
    }
}
