using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen cover that fades in to hide scene changes and out again. It starts transparent;
/// fades run in real time, so a paused game still fades.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class ScreenFader : SingletonGameObject<ScreenFader>
{
	private CanvasGroup _canvasGroup;
	private Coroutine _fade;

	public bool IsOpaque
	{
		get { return CanvasGroup.alpha >= 1f; }
	}

	private CanvasGroup CanvasGroup
	{
		get
		{
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}
			return _canvasGroup;
		}
	}

	private void Awake()
	{
		SetAlpha(0f);
	}

	/// <summary>
	/// Covers the screen, then calls onComplete.
	/// </summary>
	public void FadeOutToOpaque(Action onComplete = null, float duration = 0.25f, float delay = 0f)
	{
		StartFade(1f, onComplete, duration, delay);
	}

	/// <summary>
	/// Uncovers the screen, then calls onComplete.
	/// </summary>
	public void FadeInToTransparent(Action onComplete = null, float duration = 0.25f, float delay = 0f)
	{
		StartFade(0f, onComplete, duration, delay);
	}

	private void StartFade(float targetAlpha, Action onComplete, float duration, float delay)
	{
		if (_fade != null)
		{
			StopCoroutine(_fade);
		}
		_fade = StartCoroutine(Fade(targetAlpha, onComplete, duration, delay));
	}

	private IEnumerator Fade(float targetAlpha, Action onComplete, float duration, float delay)
	{
		// The cover takes input from the start of a fade until it is transparent again.
		CanvasGroup.blocksRaycasts = true;
		if (delay > 0f)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		float startAlpha = CanvasGroup.alpha;
		float time = 0f;
		while (time < duration)
		{
			time += Time.unscaledDeltaTime;
			SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, time / duration));
			yield return null;
		}
		SetAlpha(targetAlpha);
		_fade = null;
		onComplete.SafeInvoke();
	}

	private void SetAlpha(float alpha)
	{
		CanvasGroup.alpha = alpha;
		CanvasGroup.blocksRaycasts = alpha > 0f;
	}
}
