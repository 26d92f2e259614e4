// Stand-in for Unity's immediate-mode GUI (GUI.Label, GUIStyle): the stand-in draws no screen, so a label
// drawn in OnGUI is kept as the text drawn at its place this frame (the engine clears them before each
// frame's OnGUI pass) for the player to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public static class GUI
    {
        /// <summary>The labels drawn so far, by their rectangle: what the player shows of OnGUI.</summary>
        public static readonly Dictionary<Rect, string> Labels = new Dictionary<Rect, string>();

        public static void Label(Rect position, string text, GUIStyle style) { Labels[position] = text; }
    }
}
