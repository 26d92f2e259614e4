// Stand-in for Unity's 2D physics queries and layers: Physics2D.Raycast against the
// world-space shapes of the enabled Collider2D components (boxes; the transform's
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
        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(_names, layerName);
            if (i >= 0) return i;
            // Unity's LayerMask.NameToLayer gives -1 for a name not in the project's layer list;
            // this stub gives such a name a free layer from 8 to 31, and gives -1 only once all 24
            // are taken.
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

    /// <summary>
    /// Unlike Unity's RaycastHit2D, this struct has no implicit conversion to bool, so a miss from
    /// Raycast shows only as the default value with a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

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

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        private static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            return Engine.FindAll(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger)
                            && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity); }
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
    }

    // The 3D colliders: only their world-space bounds are read.
    public class Collider : Component
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// Rotation is not applied here, unlike Unity, whose Collider.bounds is the world-space box
        /// around the rotated collider.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(s, center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }
}
