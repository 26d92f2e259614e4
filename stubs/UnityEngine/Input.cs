// Stand-in for UnityEngine.Input, fed by the player: fingers, the mouse, keys and the device's
// orientation. What is fed takes effect at the start of the next frame (Engine.Step), one change of
// each finger, button or key per frame, so a press and a release fed together make two frames.
// As on a phone, the first finger also drives the mouse (simulateMouseWithTouches).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public float radius { get; set; }
    }

    public static class Input
    {
        private enum FingerEvent { Down, Move, Up }

        private class Finger
        {
            public int id;
            public readonly Queue<KeyValuePair<FingerEvent, Vector2>> pending = new Queue<KeyValuePair<FingerEvent, Vector2>>();
            public Vector2 position;
            public bool down, ended, released;
            public TouchPhase phase;
            public Vector2 delta;
        }

        private class Button
        {
            public readonly Queue<bool> pending = new Queue<bool>();
            public bool held, down, up;
        }

        private static readonly List<Finger> _fingers = new List<Finger>();
        private static Touch[] _touches = new Touch[0];
        private static readonly Dictionary<KeyCode, Button> _keys = new Dictionary<KeyCode, Button>();
        private static readonly Button[] _mouse = { new Button(), new Button(), new Button() };
        private static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];
        private static Vector3 _fedMousePosition;

        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return false; } }
        public static DeviceOrientation deviceOrientation { get; private set; } = DeviceOrientation.LandscapeLeft;

        // ---- what the scripts read ----
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
        public static bool GetKey(KeyCode key) { Button b; return _keys.TryGetValue(key, out b) && b.held; }
        public static bool GetKeyDown(KeyCode key) { Button b; return _keys.TryGetValue(key, out b) && b.down; }
        public static bool GetKeyUp(KeyCode key) { Button b; return _keys.TryGetValue(key, out b) && b.up; }
        public static bool anyKey { get { return _keys.Values.Any(b => b.held) || _mouseHeld.Any(b => b); } }
        public static bool anyKeyDown { get { return _keys.Values.Any(b => b.down) || _mouseDown.Any(b => b); } }

        // ---- what the player feeds ----
        /// <summary>A finger touches the screen at a point in pixels.</summary>
        public static void TouchDown(int fingerId, Vector2 screenPosition) { Feed(fingerId, FingerEvent.Down, screenPosition); }
        /// <summary>A finger on the screen moves to a point in pixels.</summary>
        public static void TouchMove(int fingerId, Vector2 screenPosition) { Feed(fingerId, FingerEvent.Move, screenPosition); }
        /// <summary>A finger leaves the screen.</summary>
        public static void TouchUp(int fingerId) { Feed(fingerId, FingerEvent.Up, Vector2.zero); }

        /// <summary>Moves the mouse to a point in pixels.</summary>
        public static void SetMousePosition(Vector3 screenPosition) { _fedMousePosition = screenPosition; }
        /// <summary>Presses (true) or releases (false) a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed) { _mouse[button].pending.Enqueue(pressed); }
        /// <summary>Presses (true) or releases (false) a key; Android's back button is KeyCode.Escape.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Button b;
            if (!_keys.TryGetValue(key, out b)) _keys[key] = b = new Button();
            b.pending.Enqueue(pressed);
        }
        /// <summary>The device turns; the screen follows it when the app allows auto-rotation.</summary>
        public static void SetDeviceOrientation(DeviceOrientation orientation)
        {
            deviceOrientation = orientation;
            Screen.FollowDevice();
        }

        private static void Feed(int fingerId, FingerEvent e, Vector2 position)
        {
            Finger f = _fingers.LastOrDefault(x => x.id == fingerId && !x.released);
            if (e == FingerEvent.Down)
            {
                if (f != null) return;
                f = new Finger { id = fingerId };
                _fingers.Add(f);
            }
            else if (f == null) return;
            if (e == FingerEvent.Up) f.released = true;
            f.pending.Enqueue(new KeyValuePair<FingerEvent, Vector2>(e, position));
        }

        /// <summary>Called by the frame loop at the start of each frame: what was fed becomes this frame's input.</summary>
        internal static void BeginFrame()
        {
            _fingers.RemoveAll(f => f.ended);
            var frame = new List<Touch>();
            for (int i = 0; i < _fingers.Count; i++)
            {
                Finger f = _fingers[i];
                f.delta = Vector2.zero;
                // A finger put down again waits until its earlier touch has ended.
                if (_fingers.Take(i).Any(o => o.id == f.id)) continue;
                if (f.pending.Count > 0)
                {
                    var e = f.pending.Dequeue();
                    if (e.Key == FingerEvent.Down && !f.down) { f.down = true; f.position = e.Value; f.phase = TouchPhase.Began; }
                    else if (e.Key == FingerEvent.Move && f.down) { f.delta = e.Value - f.position; f.position = e.Value; f.phase = f.delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved; }
                    else if (e.Key == FingerEvent.Up && f.down) { f.down = false; f.ended = true; f.phase = TouchPhase.Ended; }
                }
                else f.phase = TouchPhase.Stationary;
                frame.Add(new Touch
                {
                    fingerId = f.id, position = f.position, rawPosition = f.position, deltaPosition = f.delta,
                    deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = f.phase, pressure = 1f, maximumPossiblePressure = 1f
                });
            }
            _touches = frame.ToArray();

            foreach (Button b in _keys.Values.Concat(_mouse)) Advance(b);

            // The first finger drives mouse button 0 and the mouse position.
            bool touchMouse = simulateMouseWithTouches && _touches.Length > 0;
            mousePosition = touchMouse ? (Vector3)_touches[0].position : _fedMousePosition;
            for (int i = 0; i < _mouse.Length; i++)
            {
                bool was = _mouseHeld[i];
                _mouseHeld[i] = _mouse[i].held || (i == 0 && touchMouse && _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled);
                _mouseDown[i] = !was && _mouseHeld[i];
                _mouseUp[i] = was && !_mouseHeld[i];
            }
        }

        private static void Advance(Button b)
        {
            bool was = b.held;
            if (b.pending.Count > 0) b.held = b.pending.Dequeue();
            b.down = !was && b.held;
            b.up = was && !b.held;
        }

        internal static void Reset()
        {
            _fingers.Clear();
            _touches = new Touch[0];
            _keys.Clear();
            for (int i = 0; i < _mouse.Length; i++) { _mouse[i] = new Button(); _mouseHeld[i] = _mouseDown[i] = _mouseUp[i] = false; }
            _fedMousePosition = Vector3.zero;
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, LeftCommand = 310, LeftWindows = 311, RightCommand = 309, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
