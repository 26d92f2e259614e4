using UnityEngine;

/// <summary>
/// A pooled trail that flies in an arc from where it is handed out to its destination.
/// </summary>
public class ArcTrail : BezierBaseTrail
{
    protected override void ConstructPath()
    {
        Vector3 start = transform.position;
        Vector3 lift = new Vector3(0f, (_destination - start).magnitude / 3f, 0f);
        _path = new LTBezierPath(new Vector3[] { start, _destination + lift, start + lift, _destination });
    }
}
