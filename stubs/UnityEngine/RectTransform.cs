// Stand-in for UnityEngine.RectTransform and RectTransformUtility: anchors, pivot and size inside the
// parent's rectangle, kept over the Transform's local position as Unity does.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f), _pivot = new Vector2(0.5f, 0.5f);

        private Rect ParentRect { get { RectTransform p = parent as RectTransform; return p == null ? Rect.zero : p.rect; } }
        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                Rect r = ParentRect;
                return new Vector2(r.x + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                                   r.y + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }

        public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; hasChanged = true; } }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }
        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float w = p.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, h = p.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect p = ParentRect;
            float parentSize = i == 0 ? p.width : p.height;
            Vector2 s = _sizeDelta;
            s[i] = size - parentSize * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            Vector2 min = _anchorMin, max = _anchorMax, s = _sizeDelta, a = anchoredPosition;
            min[axis] = anchor;
            max[axis] = anchor;
            s[axis] = size;
            _anchorMin = min;
            _anchorMax = max;
            _sizeDelta = s;
            a[axis] = fromEnd ? -inset - size * (1f - _pivot[axis]) : inset + size * _pivot[axis];
            anchoredPosition = a;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point falls on the rectangle's plane; with no camera (an overlay canvas) screen pixels are world units.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            // With no camera, the point keeps z 0. In Unity it is placed on the rectangle's plane.
            if (cam == null) return true;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            // The ray meets the flat plane z = rect.position.z, so any rotation of the rectangle
            // is ignored. Unity intersects the plane the rectangle actually faces.
            float t = Mathf.Abs(ray.direction.z) < 1e-6f ? -1f : (rect.position.z - ray.origin.z) / ray.direction.z;
            if (t < 0f) return false;
            worldPoint = ray.GetPoint(t);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
