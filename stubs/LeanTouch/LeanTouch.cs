// Stand-in for the Lean Touch plug-in (Lean.Touch.LeanTouch, LeanFinger, LeanGesture). Each frame the
// first active LeanTouch reads UnityEngine.Input's touches into fingers (a finger is made when its
// touch begins) and raises OnFingerSet, OnFingerUp, OnFingerTap and then OnGesture. A
// hidden LeanTouch on a DontDestroyOnLoad GameObject is made when a script subscribes and none is active.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public float Age;
        public bool Set, LastSet, Tap;
        public int TapCount;
        public bool StartedOverGui;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;

        public bool Up { get { return !Set && LastSet; } }
        public Vector2 ScreenDelta { get { return ScreenPosition - LastScreenPosition; } }
        public Vector2 ScaledDelta { get { return ScreenDelta * LeanTouch.ScalingFactor; } }
        public bool IsOverGui { get { return LeanTouch.PointOverGui(ScreenPosition); } }

        public Vector3 GetWorldPosition(float distance, Camera camera = null) { return ToWorld(ScreenPosition, distance, camera); }
        public Vector3 GetStartWorldPosition(float distance, Camera camera = null) { return ToWorld(StartScreenPosition, distance, camera); }

        internal static Vector3 ToWorld(Vector2 screen, float distance, Camera camera)
        {
            return (camera ?? Camera.main).ScreenToWorldPoint(new Vector3(screen.x, screen.y, distance));
        }
    }

    public class LeanTouch : MonoBehaviour
    {
        /// <summary>A finger lifted within this many seconds of going down taps; going down again within it counts the taps on.</summary>
        public const float TapThreshold = 0.2f;
        /// <summary>A finger that moved this far (scaled pixels) swiped and did not tap.</summary>
        public const float SwipeThreshold = 100f;
        public const float ReferenceDpi = 200f;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        private static readonly List<LeanFinger> _inactive = new List<LeanFinger>();
        private static readonly List<LeanTouch> _instances = new List<LeanTouch>();

        private static Action<LeanFinger> _onFingerSet, _onFingerUp, _onFingerTap;
        private static Action<List<LeanFinger>> _onGesture;

        public static event Action<LeanFinger> OnFingerSet { add { Ensure(); _onFingerSet += value; } remove { _onFingerSet -= value; } }
        public static event Action<LeanFinger> OnFingerUp { add { Ensure(); _onFingerUp += value; } remove { _onFingerUp -= value; } }
        public static event Action<LeanFinger> OnFingerTap { add { Ensure(); _onFingerTap += value; } remove { _onFingerTap -= value; } }
        public static event Action<List<LeanFinger>> OnGesture { add { Ensure(); _onGesture += value; } remove { _onGesture -= value; } }

        public static float ScalingFactor { get { return Screen.dpi > 0f ? ReferenceDpi / Screen.dpi : 1f; } }

        /// <summary>The share of the way to go this frame for a smooth approach at that dampening.</summary>
        public static float GetDampenFactor(float dampening, float deltaTime)
        {
            return dampening < 0f ? 1f : 1f - Mathf.Exp(-dampening * deltaTime);
        }

        internal static bool PointOverGui(Vector2 screenPosition)
        {
            EventSystem system = EventSystem.current;
            if (system == null) return false;
            var results = new List<RaycastResult>();
            system.RaycastAll(new PointerEventData(system) { position = screenPosition }, results);
            return results.Count > 0;
        }

        private static void Ensure()
        {
            if (_instances.Count > 0) return;
            Fingers = new List<LeanFinger>();
            _inactive.Clear();
            var go = new GameObject("~LeanTouch");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            LeanTouch touch = go.AddComponent<LeanTouch>();
            if (!touch.awoken) Engine.Wake(touch);
        }

        private void OnEnable() { _instances.Add(this); }
        private void OnDisable() { _instances.Remove(this); }

        private void Update()
        {
            if (_instances[0] != this) return;
            float dt = Time.unscaledDeltaTime;

            // Fingers lifted last frame go; the others carry on.
            foreach (LeanFinger f in Fingers.Where(f => !f.Set).ToList())
            {
                Fingers.Remove(f);
                f.Age = 0f;
                _inactive.Add(f);
            }
            foreach (LeanFinger f in _inactive) f.Age += dt;
            foreach (LeanFinger f in Fingers)
            {
                f.LastSet = f.Set;
                f.LastScreenPosition = f.ScreenPosition;
                f.Tap = false;
                f.Age += dt;
            }

            // Only touches become fingers in this stub. Lean Touch also turns the mouse into a
            // finger when there is no touch, so mouse input raises none of these events here.
            UnityEngine.Touch[] touches = Input.touches;
            foreach (UnityEngine.Touch t in touches)
            {
                LeanFinger f = Fingers.FirstOrDefault(x => x.Index == t.fingerId);
                if (f == null)
                {
                    if (t.phase != TouchPhase.Began) continue;
                    f = _inactive.FirstOrDefault(x => x.Index == t.fingerId) ?? new LeanFinger { Index = t.fingerId };
                    _inactive.Remove(f);
                    if (f.Age > TapThreshold) f.TapCount = 0;
                    f.Age = 0f;
                    f.Set = f.LastSet = f.Tap = false;
                    f.StartScreenPosition = f.LastScreenPosition = t.position;
                    f.StartedOverGui = PointOverGui(t.position);
                    Fingers.Add(f);
                }
                f.ScreenPosition = t.position;
                f.Set = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
            }
            foreach (LeanFinger f in Fingers)
            {
                if (!touches.Any(t => t.fingerId == f.Index)) f.Set = false;
                if (!f.Up) continue;
                if (f.Age <= TapThreshold && (f.ScreenPosition - f.StartScreenPosition).magnitude * ScalingFactor < SwipeThreshold)
                {
                    f.Tap = true;
                    f.TapCount++;
                }
                else f.TapCount = 0;
            }

            foreach (LeanFinger f in Fingers.ToList())
            {
                if (f.Set) _onFingerSet?.Invoke(f);
                if (f.Up) _onFingerUp?.Invoke(f);
                if (f.Tap) _onFingerTap?.Invoke(f);
            }
            if (Fingers.Count > 0) _onGesture?.Invoke(new List<LeanFinger>(Fingers));
        }
    }

    public static class LeanGesture
    {
        /// <summary>How far apart the fingers were last frame over how far apart they are now (1 with fewer than two).</summary>
        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            // The wheelSensitivity argument is ignored in this stub, so the mouse wheel never
            // changes the ratio. In Lean Touch, a non-zero value makes scrolling the wheel zoom as
            // a pinch would.
            if (fingers.Count < 2) return 1f;
            float now = Spread(fingers, f => f.ScreenPosition), last = Spread(fingers, f => f.LastScreenPosition);
            return now > 0f ? last / now : 1f;
        }

        /// <summary>How far the fingers' centre moved in the world since last frame, seen at that distance from the camera.</summary>
        public static Vector3 GetWorldDelta(List<LeanFinger> fingers, float distance = 10f, Camera camera = null)
        {
            if (fingers.Count == 0) return Vector3.zero;
            return LeanFinger.ToWorld(Center(fingers, f => f.ScreenPosition), distance, camera)
                - LeanFinger.ToWorld(Center(fingers, f => f.LastScreenPosition), distance, camera);
        }

        private static Vector2 Center(List<LeanFinger> fingers, Func<LeanFinger, Vector2> at)
        {
            Vector2 sum = Vector2.zero;
            foreach (LeanFinger f in fingers) sum += at(f);
            return sum / fingers.Count;
        }

        private static float Spread(List<LeanFinger> fingers, Func<LeanFinger, Vector2> at)
        {
            Vector2 c = Center(fingers, at);
            return fingers.Average(f => (at(f) - c).magnitude);
        }
    }
}
