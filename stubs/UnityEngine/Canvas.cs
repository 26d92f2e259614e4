// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer: they hold what is set (render mode,
// camera, sorting, alpha, interactable, blocksRaycasts) for the UI stand-ins and the player to read; a
// root screen-space canvas is as big as the screen.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [Flags]
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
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

        // A root canvas drawn in screen space covers the screen: its rect takes the screen's size in
        // pixels when it is enabled, and again in the frame after the screen turns or is resized,
        // when its objects hear OnRectTransformDimensionsChange.
        private void OnEnable() { FitScreen(); }
        private void Update() { if (FitScreen()) gameObject.BroadcastMessage("OnRectTransformDimensionsChange", null, SendMessageOptions.DontRequireReceiver); }
        private bool FitScreen()
        {
            RectTransform rt = transform as RectTransform;
            Vector2 size = new Vector2(Screen.width, Screen.height);
            if (renderMode == RenderMode.WorldSpace || rt == null || rootCanvas != this || rt.rect.size == size) return false;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            return true;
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
