// What the screen shows, as text: loaded scenes, open popups (top first), visible texts and buttons,
// and the visible tappable sprites with their world positions (one drawn see-through is marked faded).
// What an opaque screen-sized image drawn later covers (the title screen, the screen fader) is not shown;
// a button under a screen-sized element that takes touches (the scrim) is shown as blocked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class ScreenPrinter
{
    public static IEnumerable<string> VisibleTexts()
    {
        List<Graphic> screens = Screens();
        foreach (Component c in Object.FindObjectsOfType<Component>())
        {
            string s = c is Text t ? t.text : c is TMPro.TMP_Text tmp ? tmp.text : null;
            if (!string.IsNullOrEmpty(s) && Visible(c, screens)) yield return s;
        }
    }

    public static IEnumerable<Selectable> VisibleButtons()
    {
        List<Graphic> screens = Screens();
        return Object.FindObjectsOfType<Selectable>().Where(s => (s is Button || s is Toggle) && Visible(s, screens));
    }

    /// <summary>Whether a touch on c is taken by a screen-sized element drawn above it (the scrim, the fader).</summary>
    public static bool Blocked(Component c)
    {
        return Screens().Any(k => k.raycastTarget && BlocksRaycasts(k.transform) && Above(k, c));
    }

    private static bool Visible(Component c, List<Graphic> screens)
    {
        if (c is Behaviour b && !b.isActiveAndEnabled) return false;
        if (Alpha(c.transform) <= 0f) return false;
        return !screens.Any(k => Opaque(k) && Above(k, c));
    }

    private static bool Opaque(Graphic g) { return g is Image && g.color.a >= 1f && Alpha(g.transform) >= 1f; }

    private static bool Above(Graphic k, Component c)
    {
        return DrawOrder(k.transform) > DrawOrder(c.transform) && !c.transform.IsChildOf(k.transform);
    }

    private static float Alpha(Transform t)
    {
        float alpha = 1f;
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled) alpha *= g.alpha;
        }
        return alpha;
    }

    private static bool BlocksRaycasts(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && !g.blocksRaycasts) return false;
        }
        return true;
    }

    /// <summary>When the canvas that draws t is drawn (its sorting layer, then its order): the nearest canvas that overrides sorting, else the root canvas; world objects are drawn below every canvas.</summary>
    private static long DrawOrder(Transform t)
    {
        Canvas root = null;
        for (; t != null; t = t.parent)
        {
            Canvas c = t.GetComponent<Canvas>();
            if (c == null || !c.enabled) continue;
            root = c;
            if (c.overrideSorting) break;
        }
        return root == null ? long.MinValue : SortingLayer.GetLayerValueFromName(root.sortingLayerName) * 100000L + root.sortingOrder;
    }

    /// <summary>The UI elements as big as the screen.</summary>
    private static List<Graphic> Screens()
    {
        return Object.FindObjectsOfType<Graphic>().Where(g => g.isActiveAndEnabled
            && g.rectTransform.rect.width >= Screen.width && g.rectTransform.rect.height >= Screen.height).ToList();
    }

    /// <summary>Open popups, the topmost first.</summary>
    public static List<PopupController> Popups()
    {
        return Object.FindObjectsOfType<PopupController>().Reverse().ToList();
    }

    public static string Describe()
    {
        var sb = new StringBuilder();
        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Where(s => s.isLoaded).Select(s => s.name);
        sb.AppendLine("scenes: " + string.Join(", ", scenes));
        sb.AppendLine("popups: " + string.Join(", ", Popups().Select(p => p.GetType().Name)));
        sb.AppendLine("texts:");
        foreach (string s in VisibleTexts()) sb.AppendLine("  " + s.Replace("\n", " "));
        sb.AppendLine("buttons:");
        foreach (Selectable s in VisibleButtons())
            sb.AppendLine("  " + s.name + (s is Toggle tg ? (tg.isOn ? " [on]" : " [off]") : "") + (s.IsInteractable() ? "" : " (disabled)") + (Blocked(s) ? " (blocked)" : ""));
        sb.AppendLine("sprites:");
        // World sprites are drawn below every canvas: a cover hides them all.
        foreach (SpriteRenderer r in Screens().Any(Opaque) ? new SpriteRenderer[0] : Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (!r.enabled || !r.gameObject.activeInHierarchy || r.GetComponent<Collider2D>() == null && r.GetComponentInParent<Collider2D>() == null) continue;
            Vector3 p = r.transform.position;
            sb.AppendLine(string.Format("  {0} at {1:0.##},{2:0.##}", r.name, p.x, p.y) + (r.color.a < 1f ? string.Format(" (faded {0:0.##})", r.color.a) : ""));
        }
        Camera cam = Camera.main;
        if (cam != null) sb.AppendLine(string.Format("camera: at {0:0.##},{1:0.##} size {2:0.##}", cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
        sb.AppendLine(string.Format("screen: {0}x{1}", Screen.width, Screen.height));
        return sb.ToString();
    }
}
