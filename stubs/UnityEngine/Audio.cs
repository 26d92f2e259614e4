// Stand-in for Unity's audio: no sound is made, but an AudioSource plays its clip for the clip's length
// (at its pitch, in real time; forever when it loops), so isPlaying and time follow the clock;
// AudioListener.pause holds it. A clip is a placeholder with a length.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }

        // When the clip's time 0 was (on the real-time clock), and where it was when paused.
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startedAt, _pausedTime, _delayUntil;

        private static float Now { get { return Time.realtimeSinceStartup; } }
        private bool Held { get { return AudioListener.pause && !ignoreListenerPause; } }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!_playing || clip == null) return 0f;
                float t = Mathf.Max(0f, ((Held ? _pausedTime : Now) - _startedAt)) * pitch;
                return loop && clip.length > 0 ? Mathf.Repeat(t, clip.length) : Mathf.Min(t, clip.length);
            }
            set { _startedAt = Now - value / (pitch == 0 ? 1 : pitch); }
        }
        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null || Held) return false;
                return loop || Now < _delayUntil || (Now - _startedAt) * pitch < clip.length;
            }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            _playing = true;
            _delayUntil = Now + delay;
            _startedAt = _delayUntil;
        }
        public void Stop() { _playing = false; }

        private void OnEnable() { if (playOnAwake && clip != null && !_playing) Play(); }
        private void OnDisable() { if (_playing) Stop(); }
    }
}
