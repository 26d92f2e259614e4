using System;
using System.Collections;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;

/// <summary>
/// Plays one music track at a time. A track that does not loop calls onSongComplete when it ends; a
/// delayed track waits (in real time) while the current one keeps playing.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
	private AudioSource _source;
	private Coroutine _pending;
	private Coroutine _playing;

	private AudioSource Source
	{
		get
		{
			if (_source == null)
			{
				_source = GetComponent<AudioSource>();
				_source.playOnAwake = false;
			}
			return _source;
		}
	}

	public void Play(string audioId, bool loop = true, Action onSongComplete = null, bool fadeIn = false, float delay = 0f)
	{
		if (_pending != null)
		{
			StopCoroutine(_pending);
			_pending = null;
		}
		if (delay > 0f)
		{
			_pending = StartCoroutine(PlayAfter(delay, audioId, loop, onSongComplete, fadeIn));
			return;
		}
		StartTrack(audioId, loop, onSongComplete, fadeIn);
	}

	public float GetMusicLength(string audioId)
	{
		return AudioManager.ClipLength(SingletonGameObject<AudioManager>.Instance.GetClip(audioId));
	}

	/// <summary>
	/// The music of the scene being played: the board's in a level, the map's elsewhere.
	/// </summary>
	public void PlayModeSpecificMusic()
	{
		if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene)
		{
			Play(AudioIdentifier.BOARD_MUSIC);
		}
		else
		{
			Play(AudioIdentifier.MAP_MUSIC);
		}
	}

	public void SetMuted(bool muted)
	{
		Source.mute = muted;
	}

	private IEnumerator PlayAfter(float delay, string audioId, bool loop, Action onSongComplete, bool fadeIn)
	{
		yield return new WaitForSecondsRealtime(delay);
		_pending = null;
		StartTrack(audioId, loop, onSongComplete, fadeIn);
	}

	private void StartTrack(string audioId, bool loop, Action onSongComplete, bool fadeIn)
	{
		if (_playing != null)
		{
			StopCoroutine(_playing);
		}
		Source.Stop();
		Source.clip = SingletonGameObject<AudioManager>.Instance.GetClip(audioId);
		Source.loop = loop;
		Source.volume = fadeIn ? 0f : 1f;
		Source.Play();
		_playing = StartCoroutine(WatchTrack(onSongComplete, fadeIn));
	}

	private IEnumerator WatchTrack(Action onSongComplete, bool fadeIn)
	{
		float time = 0f;
		while (fadeIn && time < Constants.MusicFadeInDuration)
		{
			time += Time.unscaledDeltaTime;
			Source.volume = Mathf.Clamp01(time / Constants.MusicFadeInDuration);
			yield return null;
		}
		Source.volume = 1f;
		while (Source.isPlaying)
		{
			yield return null;
		}
		_playing = null;
		onSongComplete.SafeInvoke();
	}
}
