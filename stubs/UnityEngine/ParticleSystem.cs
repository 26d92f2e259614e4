// Stand-in for UnityEngine.ParticleSystem: no particles are drawn, but a system plays for its duration
// (or loops), emits at its rate while it plays, and its particles live for their lifetime, so
// isPlaying, isEmitting, isStopped, particleCount and IsAlive follow game time. Play on awake when its
// object becomes active, and stop and clear when the object goes inactive, as Unity does (so it is a
// Behaviour here, to receive those messages).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public class ParticleSystem : Behaviour
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; constantMin = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
            public float Evaluate(float time) { return mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constantMax; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get { return colorMax; } set { colorMax = value; colorMin = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
            public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return _ps._lifetime; } set { _ps._lifetime = value; } }
            public float startLifetimeMultiplier { get { return _ps._lifetime.constantMax; } set { _ps._lifetime.constant = value; } }
            public MinMaxCurve startDelay { get { return _ps._startDelay; } set { _ps._startDelay = value; } }
            public MinMaxCurve startSize { get { return _ps._startSize; } set { _ps._startSize = value; } }
            public MinMaxCurve startSpeed { get { return _ps._startSpeed; } set { _ps._startSpeed = value; } }
            public MinMaxCurve startRotation { get { return _ps._startRotation; } set { _ps._startRotation = value; } }
            public MinMaxGradient startColor { get { return _ps._startColor; } set { _ps._startColor = value; } }
            public float simulationSpeed { get { return _ps._simulationSpeed; } set { _ps._simulationSpeed = value; } }
            public bool useUnscaledTime { get { return _ps._unscaledTime; } set { _ps._unscaledTime = value; } }
            public int maxParticles { get { return _ps._maxParticles; } set { _ps._maxParticles = value; } }
            public ParticleSystemStopAction stopAction { get { return _ps._stopAction; } set { _ps._stopAction = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return _ps._rate; } set { _ps._rate = value; } }
            public float rateOverTimeMultiplier { get { return _ps._rate.constantMax; } set { _ps._rate.constant = value; } }
        }

        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private MinMaxCurve _lifetime = 5f;
        [SerializeField] private MinMaxCurve _startDelay = 0f;
        [SerializeField] private MinMaxCurve _startSize = 1f;
        [SerializeField] private MinMaxCurve _startSpeed = 5f;
        [SerializeField] private MinMaxCurve _startRotation = 0f;
        [SerializeField] private MinMaxGradient _startColor = Color.white;
        [SerializeField] private float _simulationSpeed = 1f;
        [SerializeField] private bool _unscaledTime;
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private ParticleSystemStopAction _stopAction;
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rate = 10f;

        // Times on this system's clock: when it started, stopped emitting, was cleared, paused.
        [NonSerialized] private bool _started, _emitting, _paused;
        [NonSerialized] private float _playStart, _emitEnd = float.PositiveInfinity, _clearedAt = float.NegativeInfinity, _pausedAt, _pausedFor;
        [NonSerialized] private bool _stopActionDone;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        private float Clock
        {
            get
            {
                float now = (_unscaledTime ? Time.unscaledTime : Time.time) * _simulationSpeed;
                return (_paused ? _pausedAt : now) - _pausedFor;
            }
        }

        private float EmitEnd
        {
            get
            {
                float end = _emitEnd;
                if (!_loop) end = Mathf.Min(end, _playStart + _startDelay.constantMax + _duration);
                return end;
            }
        }

        public int particleCount
        {
            get
            {
                if (!_started || !_emissionEnabled) return 0;
                float now = Clock;
                float lo = Mathf.Max(_playStart + _startDelay.constantMax, now - _lifetime.constantMax, _clearedAt);
                float hi = Mathf.Min(EmitEnd, now);
                return hi > lo ? Mathf.Min(_maxParticles, Mathf.FloorToInt((hi - lo) * _rate.constantMax)) : 0;
            }
        }
        public bool isEmitting { get { return _started && _emitting && !_paused && Clock < EmitEnd; } }
        public bool isPlaying { get { return _started && _emitting && !_paused && (Clock < EmitEnd || particleCount > 0); } }
        public bool isPaused { get { return _paused; } }
        public bool isStopped { get { return !isPlaying && !_paused && particleCount == 0; } }
        public float time
        {
            get { if (!_started) return 0f; float t = Clock - _playStart; return _loop ? Mathf.Repeat(t, _duration) : Mathf.Min(t, _duration); }
            set { _playStart = Clock - value; }
        }
        public float duration { get { return _duration; } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlaySelf();
        }
        private void PlaySelf()
        {
            if (_paused)
            {
                float now = (_unscaledTime ? Time.unscaledTime : Time.time) * _simulationSpeed;
                _pausedFor += now - _pausedAt;
                _paused = false;
                return;
            }
            if (isEmitting) return;
            _started = true;
            _emitting = true;
            _stopActionDone = false;
            _playStart = Clock;
            _emitEnd = float.PositiveInfinity;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps._started && ps._emitEnd > ps.Clock) ps._emitEnd = ps.Clock;
                ps._emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._clearedAt = ps.Clock;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (!ps._paused) { ps._pausedAt = (ps._unscaledTime ? Time.unscaledTime : Time.time) * ps._simulationSpeed; ps._paused = true; }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps._clearedAt = ps.Clock; }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(ps => ps.isEmitting || ps.particleCount > 0); }

        private void OnEnable() { if (_playOnAwake) Play(false); }
        private void OnDisable() { Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear); }

        // Called by the frame loop: the stop action runs once the system has finished.
        private void Update()
        {
            if (_stopAction == ParticleSystemStopAction.None || !_started || _stopActionDone || IsAlive(false)) return;
            _stopActionDone = true;
            if (_stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (_stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
            else if (_stopAction == ParticleSystemStopAction.Callback) SendMessage("OnParticleSystemStopped", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float sortingFudge { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Material trailMaterial { get; set; }
    }
}
