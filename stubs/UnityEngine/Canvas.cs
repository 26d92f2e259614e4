// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer: they hold what is set (render mode,
// camera, sorting, alpha, interactable, blocksRaycasts) for the UI stand-ins and the player to read.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>Whether the CanvasGroups from t upwards let it be interacted with (or hit by raycasts), as Unity asks.</summary>
        internal static bool AllowInteraction(Transform t) { return Allows(t, g => g.interactable); }
        internal static bool BlocksRaycasts(Transform t) { return Allows(t, g => g.blocksRaycasts); }
        private static bool Allows(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!flag(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    /// <summary>The alpha that Graphic.CrossFadeAlpha fades.</summary>
    public sealed class CanvasRenderer : Component
    {
        private float _alpha = 1f;
        public void SetAlpha(float alpha) { _alpha = alpha; }
        public float GetAlpha() { return _alpha; }
    }
}
