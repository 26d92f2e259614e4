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
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public class ParticleSystem : Behaviour
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant { get { return constantMax; } set { constantMax = value; constantMin = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
            public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return _ps._lifetime; } set { _ps._lifetime = value; } }
            public ParticleSystemStopAction stopAction { get { return _ps._stopAction; } set { _ps._stopAction = value; } }
        }

        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private MinMaxCurve _lifetime = 5f;
        [SerializeField] private MinMaxCurve _startDelay = 0f;
        [SerializeField] private float _simulationSpeed = 1f;
        [SerializeField] private bool _unscaledTime;
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private ParticleSystemStopAction _stopAction;
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rate = 10f;

        // Times on this system's clock: when it started, stopped emitting, was cleared.
        [NonSerialized] private bool _started, _emitting;
        [NonSerialized] private float _playStart, _emitEnd = float.PositiveInfinity, _clearedAt = float.NegativeInfinity;
        [NonSerialized] private bool _stopActionDone;

        public MainModule main { get { return new MainModule(this); } }

        private float Clock { get { return (_unscaledTime ? Time.unscaledTime : Time.time) * _simulationSpeed; } }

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
                // Particles are counted, not simulated. Only the largest values of rate, lifetime
                // and start delay count, with no bursts or random spread. For a rate of 10 and a
                // lifetime of 5 played 2 s ago with no delay, lo is the start and hi is now, so
                // the count is floor(2 × 10) = 20. After 7 s, lo is now − 5, so the count holds at
                // 50 while it emits.
                float lo = Mathf.Max(_playStart + _startDelay.constantMax, now - _lifetime.constantMax, _clearedAt);
                float hi = Mathf.Min(EmitEnd, now);
                return hi > lo ? Mathf.Min(_maxParticles, Mathf.FloorToInt((hi - lo) * _rate.constantMax)) : 0;
            }
        }
        public bool isEmitting { get { return _started && _emitting && Clock < EmitEnd; } }
        public bool isPlaying { get { return _started && _emitting && (Clock < EmitEnd || particleCount > 0); } }
        public bool isStopped { get { return !isPlaying && particleCount == 0; } }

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
            if (isEmitting) return;
            _started = true;
            _emitting = true;
            _stopActionDone = false;
            _playStart = Clock;
            _emitEnd = float.PositiveInfinity;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps._started && ps._emitEnd > ps.Clock) ps._emitEnd = ps.Clock;
                ps._emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._clearedAt = ps.Clock;
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps._clearedAt = ps.Clock; }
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
    }
}
