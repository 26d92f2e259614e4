// Stand-in for Unity's animation: Animator with its parameters and current state, a controller that
// lists states (with a length, the state they pass to when they end, their transitions on a bool
// parameter, and their clip's events and the values it sets),
// StateMachineBehaviour called on entering, updating and leaving a state; the legacy Animation with its
// clips; AnimationCurve.
// Nothing is drawn: state and clip times advance with the frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    /// <summary>A state of a controller: its clip length, whether it loops, and the state it passes to when it ends.</summary>
    public sealed class AnimatorState
    {
        public string name;
        public string tag = "";
        public float length = 1f;
        public bool loop;
        public string next;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        /// <summary>The events of the state's clip: each is sent to the animator's object when the state's time passes it.</summary>
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        /// <summary>The transitions out of the state, each taken as soon as its bool parameter has its value.</summary>
        public readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        /// <summary>The values that the state's clip sets on the animated object as the state starts.</summary>
        public readonly List<AnimatedValue> values = new List<AnimatedValue>();
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    /// <summary>A transition to the destination state, on the condition that a bool parameter has a value.</summary>
    public sealed class AnimatorTransition
    {
        public string destination;
        public string parameter;
        public bool value;
    }

    /// <summary>A curve of a clip, held at one value: a property of the animated object's component of that type (a bool is on when not 0).</summary>
    public sealed class AnimatedValue
    {
        public Type type;
        public string propertyName;
        public float value;
    }

    /// <summary>An event of a clip: at that time the function of that name is called on the components of the animated object.</summary>
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    /// <summary>An animator controller asset: the states and parameters that Animators built on it start with.</summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        /// <summary>The state an Animator starts in; the first state added when not set.</summary>
        public string defaultState;

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimatorState AddState(string stateName, float length = 1f, string next = null, bool loop = false, string tag = "")
        {
            var s = new AnimatorState { name = stateName, length = length, next = next, loop = loop, tag = tag };
            states.Add(s);
            return s;
        }
        public AnimatorControllerParameter AddParameter(string paramName, AnimatorControllerParameterType type)
        {
            var p = new AnimatorControllerParameter { name = paramName, type = type };
            parameters.Add(p);
            return p;
        }
        public AnimatorState FindState(int hash) { return states.FirstOrDefault(s => s.nameHash == hash || Animator.StringToHash("Base Layer." + s.name) == hash); }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private string _name;
        private string _tag;
        private float _time;
        private float _length;

        internal AnimatorStateInfo(AnimatorState state, float time)
        {
            _name = state.name;
            _tag = state.tag ?? "";
            _time = time;
            _length = state.length;
        }

        public bool IsName(string name) { return _name != null && (name == _name || name == "Base Layer." + _name); }
        public bool IsTag(string tag) { return _name != null && tag == _tag; }
        public float normalizedTime { get { return _length > 0 ? _time / _length : (_name == null ? 0f : 1f); } }
    }

    public class Animator : Behaviour
    {
        private class Param { public AnimatorControllerParameter def; public float f; public int i; public bool b; }

        [SerializeField] private RuntimeAnimatorController _controller;
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        [NonSerialized] private List<Param> _params = new List<Param>();
        [NonSerialized] private Dictionary<AnimatorState, List<StateMachineBehaviour>> _behaviours = new Dictionary<AnimatorState, List<StateMachineBehaviour>>();
        [NonSerialized] private AnimatorState _state;
        [NonSerialized] private AnimatorState _triggered;
        [NonSerialized] private float _stateTime;
        [NonSerialized] private bool _initialised;

        /// <summary>
        /// Ids come from a 32-bit FNV-1a hash here, which is not the hash Unity's
        /// Animator.StringToHash uses, so a hash number copied from a Unity build names no state or
        /// parameter in this stub.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                if (_initialised && _state != null) ExitState();
                _controller = value;
                _initialised = false;
                _state = null;
            }
        }

        // ---- parameters ----
        public AnimatorControllerParameter[] parameters { get { Ensure(); return _params.Select(p => p.def).ToArray(); } }

        private Param Find(int hash) { return _params.FirstOrDefault(p => p.def.nameHash == hash); }
        /// <summary>
        /// A parameter that the controller lacks is created here with the asked type, so setting or
        /// reading an unknown name succeeds silently. In Unity the same call logs that the
        /// parameter does not exist and sets nothing.
        /// </summary>
        private Param Get(string name, AnimatorControllerParameterType type)
        {
            Ensure();
            Param p = Find(StringToHash(name));
            if (p == null) { p = new Param { def = new AnimatorControllerParameter { name = name, type = type } }; _params.Add(p); }
            return p;
        }
        private Param Get(int hash)
        {
            Ensure();
            Param p = Find(hash);
            if (p == null) Debug.LogWarning("Parameter '" + hash + "' does not exist.");
            return p;
        }

        public void SetFloat(string name, float value) { Get(name, AnimatorControllerParameterType.Float).f = value; }
        public void SetFloat(int id, float value) { Param p = Get(id); if (p != null) p.f = value; }
        public void SetInteger(string name, int value) { Get(name, AnimatorControllerParameterType.Int).i = value; }
        public void SetInteger(int id, int value) { Param p = Get(id); if (p != null) p.i = value; }
        public void SetBool(string name, bool value) { Get(name, AnimatorControllerParameterType.Bool).b = value; }
        public void SetBool(int id, bool value) { Param p = Get(id); if (p != null) p.b = value; }
        public bool GetBool(string name) { return Get(name, AnimatorControllerParameterType.Bool).b; }

        /// <summary>A trigger that names a state of the controller enters that state at the animator's next update, as a
        /// transition on that trigger does; any other trigger stays set until reset.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name), name); }
        /// <summary>
        /// In Unity a trigger only sets its parameter, and the transition that uses it clears it.
        /// Transitions in this stub test bool parameters only, so no transition ever clears a
        /// trigger set here.
        /// </summary>
        private void SetTrigger(int id, string name)
        {
            Ensure();
            AnimatorState target = _controller == null ? null : _controller.FindState(id);
            if (target != null) { _triggered = target; return; }
            Param p = name != null ? Get(name, AnimatorControllerParameterType.Trigger) : Get(id);
            if (p != null) p.b = true;
        }
        public void ResetTrigger(int id)
        {
            Ensure();
            if (_triggered != null && _triggered.nameHash == id) { _triggered = null; return; }
            Param p = Find(id);
            if (p != null) p.b = false;
        }

        // ---- states ----
        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        /// <summary>
        /// The layer argument is ignored because this stub has one layer. In Unity the state plays
        /// on that layer, and -1 means the first layer that has the state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Ensure();
            AnimatorState target = _controller == null ? null : _controller.FindState(stateNameHash);
            if (target == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            if (target == _state && float.IsNegativeInfinity(normalizedTime)) return;
            EnterState(target);
            if (!float.IsNegativeInfinity(normalizedTime)) _stateTime = normalizedTime * target.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Ensure();
            return _state == null ? new AnimatorStateInfo() : new AnimatorStateInfo(_state, _stateTime);
        }


        /// <summary>Back to the default state, with every parameter at its default.</summary>
        public void Rebind()
        {
            _initialised = false;
            _state = null;
            Ensure();
        }

        /// <summary>Moves the state time on by that many seconds, as a frame does.</summary>
        public void Update(float deltaTime)
        {
            Ensure();
            if (_triggered != null)
            {
                AnimatorState target = _triggered;
                _triggered = null;
                EnterState(target);
                return;
            }
            if (_state == null) return;
            // The transition switches states at once, with no exit time and no blend. A Unity
            // transition can wait for its exit time and then blends over its duration.
            AnimatorTransition taken = _state.transitions.FirstOrDefault(t => GetBool(t.parameter) == t.value);
            if (taken != null)
            {
                EnterState(_controller.states.First(s => s.name == taken.destination));
                return;
            }
            AnimatorState current = _state;
            float from = _stateTime;
            _stateTime += deltaTime * speed;
            foreach (AnimationEvent e in current.events.ToList())
            {
                if ((from == 0f ? e.time < 0f : e.time <= from) || e.time > _stateTime) continue;
                SendMessage(e.functionName);
                if (_state != current) return;
            }
            foreach (StateMachineBehaviour b in BehavioursOf(_state)) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            if (!_state.loop && _state.next != null && _stateTime >= _state.length)
            {
                AnimatorState next = _controller.states.FirstOrDefault(s => s.name == _state.next);
                if (next != null) EnterState(next);
            }
        }

        // Called by the frame loop while the animator is enabled and its object active.
        private void Update()
        {
            // AnimatePhysics is stepped here in the frame update with the frame's delta time.
            // Unity steps an animator in that mode in the physics loop.
            Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        private void OnDisable()
        {
            if (!keepAnimatorControllerStateOnDisable) { _initialised = false; _state = null; }
        }

        private void Ensure()
        {
            if (_initialised) return;
            _initialised = true;
            _params.Clear();
            _behaviours.Clear();
            _state = null;
            _triggered = null;
            if (_controller == null) return;
            foreach (AnimatorControllerParameter d in _controller.parameters)
                _params.Add(new Param { def = d, f = d.defaultFloat, i = d.defaultInt, b = d.type != AnimatorControllerParameterType.Trigger && d.defaultBool });
            foreach (AnimatorState s in _controller.states)
                _behaviours[s] = s.behaviours.Select(b => Instantiate(b)).ToList();
            AnimatorState first = _controller.defaultState != null
                ? _controller.states.FirstOrDefault(s => s.name == _controller.defaultState)
                : _controller.states.FirstOrDefault();
            if (first != null) EnterState(first);
        }

        private List<StateMachineBehaviour> BehavioursOf(AnimatorState s)
        {
            List<StateMachineBehaviour> list;
            return _behaviours.TryGetValue(s, out list) ? list.ToList() : new List<StateMachineBehaviour>();
        }

        private void ExitState()
        {
            AnimatorState old = _state;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in BehavioursOf(old)) b.OnStateExit(this, info, 0);
        }

        private void EnterState(AnimatorState target)
        {
            if (_state != null) ExitState();
            _state = target;
            _stateTime = 0f;
            foreach (AnimatedValue v in target.values)
            {
                System.Reflection.PropertyInfo p = v.type.GetProperty(v.propertyName);
                p.SetValue(GetComponent(v.type), p.PropertyType == typeof(bool) ? (object)(v.value != 0f) : v.value);
            }
            AnimatorStateInfo info = new AnimatorStateInfo(target, 0f);
            foreach (StateMachineBehaviour b in BehavioursOf(target))
            {
                if (_state != target) return;
                b.OnStateEnter(this, info, 0);
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        internal bool Loops { get { WrapMode w = wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong; } }
    }

    /// <summary>The legacy Animation component: clips by name; a clip that does not loop plays for its length.</summary>
    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        [SerializeField] private AnimationClip _clip;
        [SerializeField] private List<AnimationClip> _clips = new List<AnimationClip>();
        [SerializeField] private List<string> _clipNames = new List<string>();
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        [NonSerialized] private Dictionary<string, AnimationState> _states;

        public AnimationClip clip { get { return _clip; } set { _clip = value; if (value != null && GetClip(value.name) == null) AddClip(value, value.name); } }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < _clips.Count; i++) _states[_clipNames[i]] = new AnimationState { clip = _clips[i], name = _clipNames[i], wrapMode = wrapMode };
                }
                return _states;
            }
        }

        public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }
        public bool isPlaying { get { return States.Values.Any(s => s.enabled); } }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = _clipNames.IndexOf(newName);
            if (i >= 0) { _clips[i] = clip; } else { _clips.Add(clip); _clipNames.Add(newName); }
            States[newName] = new AnimationState { clip = clip, name = newName, wrapMode = wrapMode };
        }

        public bool Play() { return _clip != null && Play(_clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// The play mode is ignored, so every other state is always stopped, as StopAll does. In
        /// Unity, StopSameLayer stops only the states on the played state's layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState other in States.Values) if (other != s) other.enabled = false;
            s.time = 0f;
            s.enabled = true;
            return true;
        }

        public void Stop() { foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        /// <summary>Applies the playing states at their current time: nothing is drawn, so there is nothing to apply.</summary>
        public void Sample() { }

        public System.Collections.IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }

        private void OnEnable() { if (playAutomatically && _clip != null) Play(); }

        // Called by the frame loop while the component is enabled and its object active.
        private void Update()
        {
            foreach (AnimationState s in States.Values.Where(x => x.enabled).ToList())
            {
                s.time += Time.deltaTime * s.speed;
                // Only Loop and PingPong keep a state going here, so a ClampForever clip stops at
                // its end like Once. In Unity a ClampForever state stays enabled and holds its
                // last frame.
                if (!s.Loops && s.time >= s.length) { s.enabled = false; s.time = 0f; }
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> _keys = new List<Keyframe>();
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { _keys.AddRange(keys.OrderBy(k => k.time)); }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0) return 0f;
            if (_keys.Count == 1) return _keys[0].value;
            float start = _keys[0].time, end = _keys[_keys.Count - 1].time, span = end - start;
            if (span > 0 && (time < start ? preWrapMode : postWrapMode) is WrapMode w && (time < start || time > end))
            {
                if (w == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
                else if (w == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
            }
            if (time <= start) return _keys[0].value;
            if (time >= end) return _keys[_keys.Count - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt
                 + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
        }
    }
}
