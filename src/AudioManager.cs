using System.Collections;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using UnityEngine;

/// <summary>
/// Plays the game's sounds, each on a source of its own, and owns the music player. Clips are the
/// AudioClips under Resources/Audio named after their AudioIdentifier. The player's sound and music
/// settings mute them.
/// </summary>
public class AudioManager : SingletonGameObject<AudioManager>
{
	private const string AudioPath = "Audio/";

	private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
	private readonly List<AudioSource> _sources = new List<AudioSource>();
	private readonly Dictionary<AudioSource, string> _playingIds = new Dictionary<AudioSource, string>();
	private readonly Dictionary<AudioSource, Coroutine> _playRoutines = new Dictionary<AudioSource, Coroutine>();
	private bool _soundDisabled;

	public MusicPlayer GlobalMusicPlayer { get; private set; }

	private void Awake()
	{
		GameObject musicObject = new GameObject("GlobalMusicPlayer");
		musicObject.transform.SetParent(transform, false);
		GlobalMusicPlayer = musicObject.AddComponent<MusicPlayer>();
		GlobalMusicPlayer.SetMuted(PlayerKeyValue.GetBoolValue(PlayerKeyValue.Key.MusicDisabled));
		_soundDisabled = PlayerKeyValue.GetBoolValue(PlayerKeyValue.Key.SoundDisabled);

		Events.Instance.AddListener<PlayerSoundDisabledEvent>(OnSoundDisabled);
		Events.Instance.AddListener<PlayerMusicDisabledEvent>(OnMusicDisabled);
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<PlayerSoundDisabledEvent>(OnSoundDisabled);
		Events.Instance.RemoveListener<PlayerMusicDisabledEvent>(OnMusicDisabled);
		base.OnDestroy();
	}

	/// <summary>
	/// Plays a sound after delay seconds of game time, from startTime seconds into the clip. Its
	/// volume rises over fadeInDuration and, for a sound that does not loop, falls over the last
	/// fadeOutDuration; pitchVariance changes the pitch by up to that much either way.
	/// </summary>
	public void PlaySound(string audioId, float delay = 0f, bool loop = false, float fadeInDuration = 0f, float startTime = 0f, float fadeOutDuration = 0f, float pitchVariance = 0f)
	{
		if (_soundDisabled)
		{
			return;
		}
		AudioSource source = GetFreeSource();
		if (source == null)
		{
			return;
		}
		source.clip = GetClip(audioId);
		source.loop = loop;
		source.pitch = 1f + Random.Range(-pitchVariance, pitchVariance);
		_playingIds[source] = audioId;
		_playRoutines[source] = StartCoroutine(PlaySource(source, delay, startTime, fadeInDuration, loop ? 0f : fadeOutDuration));
	}

	/// <summary>
	/// Stops every playing or waiting copy of the sound.
	/// </summary>
	public void StopSound(string audioId)
	{
		foreach (AudioSource source in _sources)
		{
			string id;
			if (_playingIds.TryGetValue(source, out id) && id == audioId)
			{
				StopSource(source);
			}
		}
	}

	public float GetSoundLength(string audioId)
	{
		return ClipLength(GetClip(audioId));
	}

	internal AudioClip GetClip(string audioId)
	{
		AudioClip clip;
		if (!_clips.TryGetValue(audioId, out clip))
		{
			clip = Resources.Load<AudioClip>(AudioPath + audioId);
			_clips[audioId] = clip;
		}
		return clip;
	}

	internal static float ClipLength(AudioClip clip)
	{
		return clip == null ? 0f : clip.length;
	}

	private AudioSource GetFreeSource()
	{
		foreach (AudioSource source in _sources)
		{
			if (!_playingIds.ContainsKey(source))
			{
				return source;
			}
		}
		if (_sources.Count >= Constants.MaxSimulanteousAudioSources)
		{
			return null;
		}
		AudioSource added = gameObject.AddComponent<AudioSource>();
		added.playOnAwake = false;
		_sources.Add(added);
		return added;
	}

	private IEnumerator PlaySource(AudioSource source, float delay, float startTime, float fadeInDuration, float fadeOutDuration)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		source.volume = fadeInDuration > 0f ? 0f : 1f;
		source.time = startTime;
		source.Play();
		float length = ClipLength(source.clip) - startTime;
		float played = 0f;
		while (source.isPlaying)
		{
			played += Time.deltaTime;
			float volume = fadeInDuration > 0f ? Mathf.Clamp01(played / fadeInDuration) : 1f;
			if (fadeOutDuration > 0f)
			{
				volume = Mathf.Min(volume, Mathf.Clamp01((length - played) / fadeOutDuration));
			}
			source.volume = volume;
			yield return null;
		}
		_playRoutines.Remove(source);
		_playingIds.Remove(source);
	}

	private void StopSource(AudioSource source)
	{
		Coroutine routine;
		if (_playRoutines.TryGetValue(source, out routine))
		{
			StopCoroutine(routine);
			_playRoutines.Remove(source);
		}
		source.Stop();
		_playingIds.Remove(source);
	}

	private void OnSoundDisabled(PlayerSoundDisabledEvent evt)
	{
		_soundDisabled = evt.Disabled;
		if (_soundDisabled)
		{
			foreach (AudioSource source in _sources)
			{
				StopSource(source);
			}
		}
	}

	private void OnMusicDisabled(PlayerMusicDisabledEvent evt)
	{
		GlobalMusicPlayer.SetMuted(evt.Disabled);
	}
}
