// The player's input commands (README): each line drives the stand-in engine as a person would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads one command line at a time and writes every answer, refusal and "unknown command" to the
/// writer it was given; Run's result tells the caller whether to keep feeding lines.
/// </summary>
public class PlayerCommands
{
    private readonly TextWriter _out;

    public PlayerCommands(TextWriter output) { _out = output; }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any machine locale; a word that is not a
    /// number throws.
    /// </summary>
    private static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command; answers false once the app has quit.</summary>
    public bool Run(string line)
    {
        // A line must hold at least one word; rest keeps the original spacing of everything after
        // the command word, which multi-word names and typed text need.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "wait": Engine.Run(ParseFloat(w[1])); break;
            case "until": Until(w); break;
            // A trailing integer after at least two words picks among same-named buttons: "click
            // Play 2" presses the second Play, while "click 2" presses a button named "2".
            case "click": if (w.Length > 2 && int.TryParse(w[w.Length - 1], out int n)) Click(rest.Substring(0, rest.LastIndexOf(' ')).TrimEnd(), n); else Click(rest); break;
            // The field name is a single word; the typed text is everything after it.
            case "type": Type(w[1], rest.Substring(w[1].Length).Trim()); break;
            case "touch": Touch(ParseFloat(w[1]), ParseFloat(w[2]), 0f); break;
            case "hold": Touch(ParseFloat(w[1]), ParseFloat(w[2]), ParseFloat(w[3])); break;
            case "drag": Drag(new Vector2(ParseFloat(w[1]), ParseFloat(w[2])), new Vector2(ParseFloat(w[3]), ParseFloat(w[4]))); break;
            case "pinch": PlayerInput.Pinch(new Vector2(ParseFloat(w[1]), ParseFloat(w[2])), ParseFloat(w[3]), ParseFloat(w[4])); break;
            // Argument words are rejoined with single spaces; with none, null is sent.
            case "send": Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); break;
            case "permissions": AndroidJavaObject.DenyPermissions = w[1] == "deny"; break;
            case "rotate": PlayerInput.Rotate(); Engine.Run(0.5f); break;
            case "back": PlayerInput.Back(); break;
            case "pause": Engine.SetPaused(true); Engine.Step(); break;
            case "resume": Engine.SetPaused(false); Engine.Step(); break;
            case "screen": _out.Write(ScreenPrinter.Describe()); break;
            case "quit": Application.Quit(); break;
            default: _out.WriteLine("unknown command: " + w[0]); break;
        }
        // Checked after every command, so "quit" ends the loop on the same line.
        return !Engine.QuitRequested;
    }

    private void Until(string[] w)
    {
        float seconds = 30f;
        int end = w.Length;
        // A trailing number is the timeout, default 30 s: "until Level 2" waits up to 2 s for
        // "Level", since end drops to 2 and Take(1) keeps only "Level".
        if (w.Length > 2 && float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) { seconds = s; end--; }
        string text = string.Join(" ", w.Skip(1).Take(end - 1));
        bool shown = Engine.RunUntil(() => Shows(text), seconds);
        _out.WriteLine(shown ? "shown: " + text : "never shown in " + seconds + " s: " + text);
    }

    public static bool Shows(string text)
    {
        // Text matches as a substring of any visible text, but a button only by its exact name.
        return ScreenPrinter.VisibleTexts().Any(t => t.Contains(text)) || ScreenPrinter.VisibleButtons().Any(b => b.name == text);
    }

    /// <summary>Presses the active Button or Toggle named NAME that no scrim or fader blocks, in the topmost popup first;
    /// of several of that name, the which-th in the screen's order. One that is blocked gets a second to clear, as a
    /// person waits for a closing popup's fade; one that is not interactable is refused.</summary>
    public bool Click(string name, int which = 1)
    {
        // The first popup with a matching active, unblocked Button or Toggle wins; only if none
        // has one are the visible buttons of that name used, and those may still be blocked or not
        // interactable.
        List<Selectable> named = ScreenPrinter.Popups().Select(p => p.GetComponentsInChildren<Selectable>()
            .Where(s => s.name == name && (s is Button || s is Toggle) && s.isActiveAndEnabled && !ScreenPrinter.Blocked(s)).ToList())
            .FirstOrDefault(l => l.Count > 0) ?? ScreenPrinter.VisibleButtons().Where(s => s.name == name).ToList();
        // which counts from 1; zero, negative or past the count gives null.
        Selectable target = named.ElementAtOrDefault(which - 1);
        if (target == null) { _out.WriteLine("no active button named " + name + (which > 1 ? " number " + which : "")); return false; }
        // Waits up to one second of engine time; the check below decides, because RunUntil's
        // result is ignored.
        Engine.RunUntil(() => !ScreenPrinter.Blocked(target), 1f);
        if (ScreenPrinter.Blocked(target)) { _out.WriteLine(name + " is blocked: something drawn over it takes the touch (the scrim, the fader)"); return false; }
        if (!(target is Button b ? b.Press() : ((Toggle)target).Press())) { _out.WriteLine(name + " is not interactable"); return false; }
        Engine.Step();
        return true;
    }

    private void Send(string objectName, string method, string argument)
    {
        // The frame is stepped even when no object took the message.
        if (!AndroidJavaObject.UnitySendMessage(objectName, method, argument)) _out.WriteLine("no active object named " + objectName);
        Engine.Step();
    }

    private void Type(string name, string text)
    {
        // Every component in the scene is searched; of several active fields of that name, legacy
        // or TextMesh Pro, the first found is typed into.
        var field = UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.name == name && c.gameObject.activeInHierarchy
            && (c is InputField || c is TMPro.TMP_InputField));
        if (field == null) { _out.WriteLine("no active input field named " + name); return; }
        if (field is InputField f) f.Type(text); else ((TMPro.TMP_InputField)field).Type(text);
        Engine.Step();
    }

    /// <summary>
    /// Coordinates are world points; PlayerInput turns them into screen points through the main
    /// camera.
    /// </summary>
    private void Touch(float x, float y, float seconds)
    {
        PlayerInput.Touch(new Vector2(x, y), seconds);
    }

    private void Drag(Vector2 from, Vector2 to)
    {
        PlayerInput.Drag(from, to);
    }
}
