// Stand-in for Unity's audio: no sound is made, but an AudioSource plays its clip for the clip's length
// (at its pitch, in real time; forever when it loops), so isPlaying and time follow the clock; pause,
// AudioListener.pause and the mixer's exposed parameters are kept. A clip is a placeholder with a length.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public sealed class AudioClip : Object
    {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 2;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType { get; set; }
        public bool preloadAudioData { get; set; } = true;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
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
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        // When the clip's time 0 was (on the real-time clock), and where it was when paused.
        [NonSerialized] private bool _playing, _paused;
        [NonSerialized] private float _startedAt, _pausedTime, _delayUntil;

        private static float Now { get { return Time.realtimeSinceStartup; } }
        private bool Held { get { return _paused || (AudioListener.pause && !ignoreListenerPause); } }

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
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay)
        {
            _playing = true;
            _paused = false;
            _delayUntil = Now + delay;
            _startedAt = _delayUntil;
        }
        public void PlayScheduled(double time) { PlayDelayed(Mathf.Max(0f, (float)time - Now)); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>A one-shot sound does not change the source's own clip or state; no sound is made.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { _playing = false; _paused = false; }
        public void Pause() { if (!_paused) { _pausedTime = Now; _paused = true; } }
        public void UnPause()
        {
            if (!_paused) return;
            _startedAt += Now - _pausedTime;
            _paused = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip == null ? 0f : clip.length);
        }

        private void OnEnable() { if (playOnAwake && clip != null && !_playing) Play(); }
        private void OnDisable() { if (_playing && !_paused) Stop(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioMixer() { }
        public AudioMixer(string name, params string[] groupNames)
        {
            this.name = name;
            foreach (string g in groupNames) _groups.Add(new AudioMixerGroup { name = g, audioMixer = this });
        }

        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return _values.Remove(name); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return _groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.StartsWith(subPath, StringComparison.Ordinal)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
