// Stand-in for UnityEngine.UI's layout and canvas helpers (ScrollRect, the layout groups, LayoutElement,
// ContentSizeFitter, CanvasScaler, GraphicRaycaster, LayoutRebuilder, Shadow, Outline) and
// UnityEngine.RectOffset. They hold what is set; the layout groups do no layout maths. ScrollRect's
// normalized position moves its content inside the viewport.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RectOffset also has horizontal and vertical sums (left plus right, top plus bottom);
    /// this stub has only the four sides.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float elasticity { get; set; } = 0.1f;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        private RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // The content's rectangle and the view's, both in the view's space.
        private void Bounds(out Rect view, out Rect contentRect)
        {
            RectTransform v = ViewRect;
            view = v.rect;
            Rect c = content.rect;
            Vector3 min = v.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMin, c.yMin)));
            Vector3 max = v.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMax, c.yMax)));
            contentRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        private float GetNormalized(int axis)
        {
            Rect view, c;
            Bounds(out view, out c);
            float hidden = c.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > c.min[axis] ? 1f : 0f;
            return (view.min[axis] - c.min[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            Rect view, c;
            Bounds(out view, out c);
            float offset = view.min[axis] - value * (c.size[axis] - view.size[axis]) - c.min[axis];
            if (Mathf.Abs(offset) < 0.01f) return;
            Vector3 d = Vector3.zero;
            d[axis] = offset;
            content.position += ViewRect.TransformVector(d);
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
        public int layoutPriority { get; set; } = 1;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub: Unity marks the layout dirty so it is rebuilt before rendering,
        /// while here nothing changes.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class Shadow : UIBehaviour { }
    public class Outline : Shadow { }
}
