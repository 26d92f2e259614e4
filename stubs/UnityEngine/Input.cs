// Stand-in for UnityEngine.Input, fed by the player: fingers, keys and the device's
// orientation. What is fed takes effect at the start of the next frame (Engine.Step), one change of
// each finger or key per frame, so a press and a release fed together make two frames.
// As on a phone, the first finger also drives the mouse (simulateMouseWithTouches).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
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
        private static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];

        public static bool simulateMouseWithTouches { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; private set; } = DeviceOrientation.LandscapeLeft;

        // ---- what the scripts read ----
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
        public static bool GetKeyUp(KeyCode key) { Button b; return _keys.TryGetValue(key, out b) && b.up; }

        // ---- what the player feeds ----
        /// <summary>A finger touches the screen at a point in pixels.</summary>
        public static void TouchDown(int fingerId, Vector2 screenPosition) { Feed(fingerId, FingerEvent.Down, screenPosition); }
        /// <summary>A finger on the screen moves to a point in pixels.</summary>
        public static void TouchMove(int fingerId, Vector2 screenPosition) { Feed(fingerId, FingerEvent.Move, screenPosition); }
        /// <summary>A finger leaves the screen.</summary>
        public static void TouchUp(int fingerId) { Feed(fingerId, FingerEvent.Up, Vector2.zero); }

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

            foreach (Button b in _keys.Values) Advance(b);

            // The first finger drives mouse button 0 and the mouse position.
            bool touchMouse = simulateMouseWithTouches && _touches.Length > 0;
            mousePosition = touchMouse ? (Vector3)_touches[0].position : Vector3.zero;
            for (int i = 0; i < _mouseHeld.Length; i++)
            {
                bool was = _mouseHeld[i];
                _mouseHeld[i] = i == 0 && touchMouse && _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled;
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
            for (int i = 0; i < _mouseHeld.Length; i++) _mouseHeld[i] = _mouseDown[i] = _mouseUp[i] = false;
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
