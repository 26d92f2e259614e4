// Stand-in for UnityEngine.Camera and its geometry (Ray, Bounds, GL): the conversions between world,
// viewport and screen points for an orthographic camera (orthographicSize, aspect from the Screen) or
// a perspective one (fieldOfView). A camera added in code is orthographic, as in a 2D project.
// Camera.main is the first enabled camera tagged MainCamera. Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        /// <summary>
        /// A camera added in code starts orthographic here, whereas a Camera added with
        /// AddComponent in Unity starts as a perspective camera, with orthographic false.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        public float aspect { get { return _aspect > 0 ? _aspect : (float)pixelWidth / pixelHeight; } set { _aspect = value; } }
        public int pixelWidth { get { return Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * pixelWidth / rect.width, rect.y * pixelHeight / rect.height, pixelWidth, pixelHeight); } }

        public static Camera main
        {
            get { return Engine.FindAll(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        // Half the height of the view at that distance in front of the camera.
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z), w = h * aspect;
            Vector3 local = new Vector3((p.x - 0.5f) * 2f * w, (p.y - 0.5f) * 2f * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            if (h == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x - pixelRect.x) / pixelWidth, (p.y - pixelRect.y) / pixelHeight, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(pixelRect.x + p.x * pixelWidth, pixelRect.y + p.y * pixelHeight, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }

        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public struct Ray
    {
        private Vector3 _origin, _direction;
        public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }
        public Vector3 origin { get { return _origin; } set { _origin = value; } }
        public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return _origin + _direction * distance; }
        public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
    }

    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center, _extents;
        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max) { _extents = (max - min) * 0.5f; _center = min + _extents; }
        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }
        /// <summary>Whether the ray meets the box, and how far along it (0 when it starts inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }

        public static bool operator ==(Bounds a, Bounds b) { return a._center == b._center && a._extents == b._extents; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
        public bool Equals(Bounds o) { return _center.Equals(o._center) && _extents.Equals(o._extents); }
        public override bool Equals(object o) { return o is Bounds b && Equals(b); }
        public override int GetHashCode() { return _center.GetHashCode() ^ (_extents.GetHashCode() << 2); }
        public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
    }

    /// <summary>Low-level drawing: nothing is drawn in the stand-in; the last clear is kept.</summary>
    public static class GL
    {
        /// <summary>
        /// LastClearColor exists only in this stub, since Unity's GL has no such property, and
        /// Unity's Clear clears the active render target instead of only recording the colour.
        /// </summary>
        public static Color LastClearColor { get; private set; }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { Clear(clearDepth, clearColor, backgroundColor, 1f); }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            if (clearColor) LastClearColor = backgroundColor;
        }
    }
}
