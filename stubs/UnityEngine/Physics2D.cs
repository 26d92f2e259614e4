// Stand-in for Unity's 2D physics queries and layers: Physics2D.Raycast / OverlapPoint against the
// world-space shapes of the enabled Collider2D components (box, circle, polygon; the transform's
// position and scale are applied, not its rotation), LayerMask with the project's layer names, and the
// 3D Collider's bounds. Nothing moves by physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; a name that the code asks for and that is not yet listed becomes the
        // next free user layer (8 and up), as the project's layer list would hold it.
        private static readonly string[] _names = new string[32];
        static LayerMask()
        {
            _names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast"; _names[4] = "Water"; _names[5] = "UI";
        }

        private int _mask;
        public int value { get { return _mask; } set { _mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

        /// <summary>Names a layer, as the project's layer settings do.</summary>
        public static void SetLayerName(int layer, string layerName) { _names[layer] = layerName; }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? _names[layer] ?? "" : ""; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(_names, layerName);
            if (i >= 0) return i;
            for (i = 8; i < 32; i++) if (_names[i] == null) { _names[i] = layerName; return i; }
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void MovePosition(Vector2 p) { position = p; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The world-space box around the shape (a point for a collider of no shape).</summary>
        public virtual Bounds bounds { get { return new Bounds(new Vector3(WorldCenter.x, WorldCenter.y, transform.position.z), Vector3.zero); } }
        public virtual bool OverlapPoint(Vector2 point) { return false; }

        internal Vector2 WorldCenter { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }

        /// <summary>Where a ray from origin along a unit direction first meets the shape (0 when it starts inside).</summary>
        internal virtual bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            normal = -dir;
            if (OverlapPoint(origin)) { distance = 0f; return true; }
            Bounds b = bounds;
            b.center = new Vector3(b.center.x, b.center.y, 0);
            if (dir == Vector2.zero || !b.IntersectRay(new Ray(origin, dir), out distance)) { distance = 0f; return false; }
            Vector2 p = origin + dir * distance;
            Vector2 c = b.center, e = b.extents;
            normal = Mathf.Abs(Mathf.Abs(p.x - c.x) - e.x) < Mathf.Abs(Mathf.Abs(p.y - c.y) - e.y)
                ? new Vector2(Mathf.Sign(p.x - c.x), 0) : new Vector2(0, Mathf.Sign(p.y - c.y));
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(new Vector3(WorldCenter.x, WorldCenter.y, transform.position.z), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
        public override bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return Mathf.Abs(point.x - b.center.x) <= b.extents.x && Mathf.Abs(point.y - b.center.y) <= b.extents.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        private float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(new Vector3(WorldCenter.x, WorldCenter.y, transform.position.z), new Vector3(2 * r, 2 * r, 0)); }
        }
        public override bool OverlapPoint(Vector2 point) { return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }

        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            normal = -dir;
            distance = 0f;
            if (OverlapPoint(origin)) return true;
            if (dir == Vector2.zero) return false;
            Vector2 m = origin - WorldCenter;
            float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - WorldRadius * WorldRadius;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return false;
            distance = -b - Mathf.Sqrt(disc);
            normal = (origin + dir * distance - WorldCenter).normalized;
            return true;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points { get { return _paths[0]; } set { _paths[0] = value; } }
        public int pathCount { get { return _paths.Count; } set { while (_paths.Count < value) _paths.Add(new Vector2[0]); while (_paths.Count > value) _paths.RemoveAt(_paths.Count - 1); } }
        public Vector2[] GetPath(int index) { return _paths[index]; }
        public void SetPath(int index, Vector2[] path) { _paths[index] = path; }

        private IEnumerable<Vector2[]> WorldPaths
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = WorldCenter;
                return _paths.Select(p => p.Select(v => c + new Vector2(v.x * s.x, v.y * s.y)).ToArray());
            }
        }
        public override Bounds bounds
        {
            get
            {
                var all = WorldPaths.SelectMany(p => p).ToList();
                if (all.Count == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(all[0], Vector3.zero);
                foreach (Vector2 v in all) b.Encapsulate(v);
                b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
                return b;
            }
        }
        public override bool OverlapPoint(Vector2 point)
        {
            bool inside = false;
            foreach (Vector2[] p in WorldPaths)
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                    if ((p[i].y > point.y) != (p[j].y > point.y) && point.x < (p[j].x - p[i].x) * (point.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                        inside = !inside;
            return inside;
        }
        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            normal = -dir;
            distance = 0f;
            if (OverlapPoint(origin)) return true;
            if (dir == Vector2.zero) return false;
            float best = float.PositiveInfinity;
            foreach (Vector2[] p in WorldPaths)
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                {
                    Vector2 e = p[i] - p[j], w = p[j] - origin;
                    float den = dir.x * e.y - dir.y * e.x;
                    if (Mathf.Abs(den) < 1e-8f) continue;
                    float t = (w.x * e.y - w.y * e.x) / den, u = (w.x * dir.y - w.y * dir.x) / den;
                    if (t >= 0 && u >= 0 && u <= 1 && t < best) { best = t; normal = new Vector2(e.y, -e.x).normalized; }
                }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            if (Vector2.Dot(normal, dir) > 0) normal = -normal;
            return true;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        private static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            return Engine.FindAll(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger)
                            && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) { return Raycast(origin, direction, distance, layerMask, minDepth, float.PositiveInfinity); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            return RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                float d;
                Vector2 n;
                if (!c.Cast(origin, dir, out d, out n) || d > distance) continue;
                if (d == 0f && !queriesStartInColliders) continue;
                Vector2 p = origin + dir * d;
                hits.Add(new RaycastHit2D { collider = c, point = p, normal = n, centroid = p, distance = d, fraction = float.IsPositiveInfinity(distance) || distance == 0 ? 0 : d / distance });
            }
            // Equal distances: the collider nearest the camera (smallest z) first.
            return hits.OrderBy(h => h.distance).ThenBy(h => h.collider.transform.position.z).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapPointAll(point, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Candidates(layerMask, float.NegativeInfinity, float.PositiveInfinity)
                .Where(c => { Bounds b = c.bounds; b.center = new Vector3(b.center.x, b.center.y, 0); return ((Vector2)b.ClosestPoint(point) - point).sqrMagnitude <= radius * radius; })
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }

    // The 3D colliders: only their world-space bounds are read.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(s, center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.one * 2 * r);
            }
        }
    }
}
