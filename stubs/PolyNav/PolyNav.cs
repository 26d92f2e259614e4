// Stand-in for the PolyNav 2D navigation plug-in (PolyNav2D, PolyNavAgent). The map holds no obstacle
// polygons here, so a path is the straight line to the goal; an agent walks it over frames at
// maxSpeed (game time) and, on arrival, raises OnDestinationReached and calls the SetDestination
// callback with true. The namespace PolyNav is named only by a `using` line of the game's code; a
// namespace with no type is not in the assembly, so an internal marker keeps it there.
using System;
using UnityEngine;

namespace PolyNav { internal static class NamespaceMarker { } }

public class PolyNav2D : MonoBehaviour
{
    /// <summary>Builds the navigation map from the scene; with no obstacle polygons the whole plane is walkable.</summary>
    public void GenerateMap(bool generateMaster) { }
}

public class PolyNavAgent : MonoBehaviour
{
    public PolyNav2D map;
    public float maxSpeed = 3.5f;
    public float rotateSpeed = 350f;
    public Vector2 centerOffset = Vector2.zero;

    public event Action OnDestinationReached;

    private bool _hasPath;
    private Vector2 _goal;
    private Vector2 _velocity;
    private Action<bool> _callback;

    public bool hasPath { get { return _hasPath; } }
    public Vector2 movingDirection { get { return _hasPath ? _velocity.normalized : Vector2.zero; } }
    public float currentSpeed { get { return _velocity.magnitude; } }
    private Vector2 position
    {
        get { return (Vector2)transform.position + centerOffset; }
        set { transform.position = new Vector3(value.x - centerOffset.x, value.y - centerOffset.y, transform.position.z); }
    }

    public bool SetDestination(Vector2 goal, Action<bool> callback = null)
    {
        _goal = goal;
        _callback = callback;
        _hasPath = true;
        return true;
    }

    public void Stop()
    {
        _hasPath = false;
        _velocity = Vector2.zero;
        _callback = null;
    }

    private void Update()
    {
        if (!_hasPath) return;
        Vector2 from = position;
        Vector2 next = Vector2.MoveTowards(from, _goal, maxSpeed * Time.deltaTime);
        _velocity = Time.deltaTime > 0f ? (next - from) / Time.deltaTime : Vector2.zero;
        position = next;
        if (next != _goal) return;
        Action<bool> callback = _callback;
        Stop();
        OnDestinationReached?.Invoke();
        callback?.Invoke(true);
    }
}
