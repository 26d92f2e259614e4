// What the screen shows, as text: loaded scenes, open popups (top first), visible texts and buttons,
// and the visible tappable sprites with their world positions.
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
        foreach (Component c in Object.FindObjectsOfType<Component>())
        {
            string s = c is Text t ? t.text : c is TMPro.TMP_Text tmp ? tmp.text : null;
            if (!string.IsNullOrEmpty(s) && Visible(c)) yield return s;
        }
    }

    public static IEnumerable<Selectable> VisibleButtons()
    {
        return Object.FindObjectsOfType<Selectable>().Where(s => (s is Button || s is Toggle) && Visible(s));
    }

    private static bool Visible(Component c)
    {
        if (c is Behaviour b && !b.isActiveAndEnabled) return false;
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && g.alpha <= 0f) return false;
        }
        return true;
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
            sb.AppendLine("  " + s.name + (s is Toggle tg ? (tg.isOn ? " [on]" : " [off]") : "") + (s.interactable ? "" : " (disabled)"));
        sb.AppendLine("sprites:");
        foreach (SpriteRenderer r in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (!r.enabled || !r.gameObject.activeInHierarchy || r.GetComponent<Collider2D>() == null && r.GetComponentInParent<Collider2D>() == null) continue;
            Vector3 p = r.transform.position;
            sb.AppendLine(string.Format("  {0} at {1:0.##},{2:0.##}", r.name, p.x, p.y));
        }
        Camera cam = Camera.main;
        if (cam != null) sb.AppendLine(string.Format("camera: at {0:0.##},{1:0.##} size {2:0.##}", cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
        sb.AppendLine(string.Format("screen: {0}x{1}", Screen.width, Screen.height));
        return sb.ToString();
    }
}
