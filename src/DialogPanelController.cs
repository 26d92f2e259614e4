/*
 * Runs a dialog panel that shows one localized line at a time for a set of portrait characters and
 * types each line out one character per frame. A sequence calls SetupDialogSequence to assign
 * characters, then UpdateText for each step; when the speaker changes, the panel fades out,
 * switches emote and focus, fades back in and only then starts typing. Taps go through OnTapEvent,
 * which first finishes the typing, then shows a second page if the text overflows, and finally
 * raises a step-complete event. ClosePanel and HidePanel fade the panel away and reset the shared
 * state: active character, dialog string and typing flags.
 */
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Core;
using TMPro;
using UnityEngine;

public class DialogPanelController : SingletonGameObject<DialogPanelController>
{
	[SerializeField] private TextMeshProUGUI _dialogText;
	[SerializeField] private CanvasGroup _canvasGroup;
	[SerializeField] private GameObject _continueArrow;
	[SerializeField] private Animator _animator;
	[SerializeField] private Animator _letterboxAnimator;
	[SerializeField] private GameObject _panel;
	/// <summary>
	/// _characters and _nameBadges are indexed in parallel by slot, so RefreshCharacterFocus needs
	/// at least as many badges as characters.
	/// </summary>
	[SerializeField] private DialogCharacterComponent[] _characters;
	[SerializeField] private GameObject[] _nameBadges;
	/// <summary>
	/// Fraction of the enter animation's normalized time that must pass before typing begins; 0.5
	/// waits until the clip is halfway through.
	/// </summary>
	[SerializeField, Range(0, 1)] private float _textDelay;

	/// <summary>
	/// -1 means no speaker, so the first UpdateText of a sequence always takes the change-speaker
	/// path.
	/// </summary>
	private int _activeChr = -1;
	private string _dialog;
	private bool _updatingDialog = false;
	private bool _skipCharAnimation = false;
	private DialogIndicator _dialogIndicator;
	/// <summary>
	/// Set when the enter animation starts; it blocks taps and makes DisplayText wait for
	/// _textDelay, which then clears it.
	/// </summary>
	private bool _isAnimating = false;
	private Coroutine _changeCharacterRoutine;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		_dialogText.text = string.Empty;
		_continueArrow.SetActive(false);
		// A zero duration hides the canvas group at once.
		FadePanel(false, 0.0f);
		_panel.SetActive(false);
		foreach(GameObject nameBadge in _nameBadges){
			nameBadge.SetActive(false);
		}
	}

	public void SetupDialogSequence(Character2D[] characters)
	{
		// ClosePanel turns raycast blocking off again once its fade completes.
		_canvasGroup.blocksRaycasts = true;
		for(int i = 0; i < characters.Length; ++i)
		{
			// Slots are filled in order, so characters must not be longer than _characters.
			_characters[i].SetCharacter(characters[i]);
		}
	}

	public void UpdateText(DialogStep step)
	{
		// Only the first step opens the panel, plays the enter animation and enables the
		// letterbox.
		if(!_panel.activeInHierarchy)
		{
			_panel.SetActive(true);
			_animator.SetTrigger("enter");
			_isAnimating = true;
			FadePanel(true, 0.25f);
			_letterboxAnimator.SetBool("enable", true);
		}

		_dialogIndicator = UIManager.Instance.AddComponent<DialogIndicator>(gameObject, false);
		_dialogIndicator.Init(step.anchor);
		_updatingDialog = true;
		_dialog = LanguageManager.Instance.GetLocalizedText(step.localizationTerm);
		// A new speaker goes through the fade transition; the same speaker only changes emote and
		// starts typing at once from page 1.
		if(_activeChr != step.activeCharacter)
		{
			_activeChr = step.activeCharacter;
			// Handle kept so ClosePanel and HidePanel can stop the transition mid-fade.
			_changeCharacterRoutine = StartCoroutine(ChangeActiveCharacter(step.emote));
			//Close and Open New Dialog Indicator Anim
			if(_dialogIndicator != null){
				_dialogIndicator.Close();
			}
			_dialogIndicator = UIManager.Instance.AddComponent<DialogIndicator>(gameObject, false);
			_dialogIndicator.Init(step.anchor);
		}
		else
		{
			_characters[_activeChr].SetCharacterEmote(step.emote);
			_dialogText.pageToDisplay = 1;
			StartCoroutine(DisplayText());
		}
	}

	private IEnumerator ChangeActiveCharacter(CharacterEmote emote)
	{
		// Fades out for 0.25 s, swaps emote and focus while hidden, then fades in for 0.25 s, so
		// typing starts about half a second later.
		FadePanel(false, 0.25f);
		yield return new WaitForSeconds(0.25f);
		_characters[_activeChr].SetCharacterEmote(emote);
		RefreshCharacterFocus(_activeChr);
		_dialogText.text = string.Empty;
		_dialogText.pageToDisplay = 1;
		FadePanel(true, 0.25f);
		yield return new WaitForSeconds(0.25f);
		StartCoroutine(DisplayText());
	}

	private IEnumerator DisplayText()
	{
		// The full text is assigned but hidden with maxVisibleCharacters, so layout and overflow
		// are known before any character shows.
		_dialogText.text = _dialog;
		_dialogText.maxVisibleCharacters = 0;
		// On page 2 the count starts at page 1's last character index, so only the rest is
		// revealed.
		if(_dialogText.pageToDisplay > 1)
		{
			_dialogText.maxVisibleCharacters = _dialogText.textInfo.pageInfo[0].lastCharacterIndex;
		}

		if(_isAnimating)
		{
			while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _textDelay)
			{
				yield return new WaitForEndOfFrame();
			}
			_isAnimating = false;
		}

		// One character per frame, so a 40-character line takes 40 frames; a skip request jumps
		// straight to full length.
		while(_dialogText.maxVisibleCharacters < _dialog.Length)
		{
			if(_skipCharAnimation)
			{
				_dialogText.maxVisibleCharacters = _dialog.Length;
				break;
			}
			_dialogText.maxVisibleCharacters++;
			yield return new WaitForEndOfFrame();
		}
		_continueArrow.SetActive(true);
		_updatingDialog = false;
		_skipCharAnimation = false;
	}

	/// <summary>
	/// Exactly one slot is focused and shows its badge; -1 unfocuses all.
	/// </summary>
	private void RefreshCharacterFocus(int focus)
	{
		for(int i = 0; i < _characters.Length; ++i)
		{
			bool isFocussed = i == focus;
			_characters[i].SetFocus(isFocussed);
			_nameBadges[i].SetActive(isFocussed);
		}
	}

	public void ResetCharacters()
	{
		for(int i = 0; i < _characters.Length; ++i)
		{
			_characters[i].Reset();
		}
	}

	public void ClosePanel()
	{
		// Stops a pending transition so it can't fade the panel back in or start typing after the
		// close.
		if(_changeCharacterRoutine != null) StopCoroutine(_changeCharacterRoutine);
		// The panel is deactivated and the characters reset only after the 1 s fade, while the
		// fields below clear immediately.
		FadePanel(false, 1f, 
			() => {
				_panel.SetActive(false);
				for(int i = 0; i < _characters.Length; ++i)
					{
						_characters[i].Reset();
					}
				_canvasGroup.blocksRaycasts = false;
			});
		if(_dialogIndicator != null){
			_dialogIndicator.Close();
		}
		
		_letterboxAnimator.SetBool("enable", false);
		_animator.SetTrigger("exit");
		_activeChr = -1;
		_dialog = string.Empty;
		_updatingDialog = false;
		_skipCharAnimation = false;
		Events.Instance.Raise(new DialogSequenceEvent() { Type = DialogSequenceEvent.EventType.SequenceComplete });
	}

	private void FadePanel(bool showPanel, float duration, System.Action callback = null)
	{
		LeanTween.cancel(_canvasGroup.gameObject);
		LTDescr eventCollector;
		// Fades always run between full alpha values, not from the current alpha.
		if(showPanel)
		{
			eventCollector = LeanTween.value(_canvasGroup.gameObject, 0f, 1f, duration).setOnUpdate(
				(float currentAlpha) => 
				{
					_canvasGroup.alpha = currentAlpha;
				}
			);
		}
		else
		{
			eventCollector = LeanTween.value(_canvasGroup.gameObject, 1f, 0f, duration).setOnUpdate(
				(float currentAlpha) => 
				{
					_canvasGroup.alpha = currentAlpha;
				}
			);
		}

		if (callback != null)
		{
			eventCollector.setOnComplete(callback);
		}
	}

	/// <summary>
	/// Makes slot activeCharacter (default 0) the focused speaker and sets every character to a
	/// neutral emote.
	/// </summary>
	public void ClearPanel(int activeCharacter = 0)
	{
		_activeChr = activeCharacter;
		_dialogText.text = string.Empty;
		RefreshCharacterFocus(activeCharacter);
		for(int i = 0; i < _characters.Length; ++i)
		{
			_characters[i].SetCharacterEmote(CharacterEmote.Neutral);
		}

		if(_dialogIndicator != null){
			_dialogIndicator.Close();
		}
	}

	public void HidePanel(System.Action callback = null)
	{
		// The caller's callback runs first, then the panel is cleared and hidden; _activeChr ends
		// at -1 even though ClearPanel sets it to 0.
		callback += ()=>{
			ClearPanel();
			_panel.SetActive(false);
			_activeChr = -1;
		};
		_animator.SetTrigger("exit");
		if(_changeCharacterRoutine != null) StopCoroutine(_changeCharacterRoutine);
		// Unlike ClosePanel, this raises no sequence event and leaves the letterbox as it is.
		FadePanel(false, 1f, callback);
	}

	public void OnTapEvent()
	{
		if(_isAnimating){
			return;
		}

		if(_updatingDialog)
		{
			_skipCharAnimation = true;
			return;
		}
		
		// Only one extra page is handled: an overflowing page 1 advances to page 2, and a tap
		// there completes the step.
		if(_dialogText.isTextOverflowing && _dialogText.pageToDisplay == 1)
		{
			_dialogText.pageToDisplay++;
			StartCoroutine(DisplayText());
			return;
		}

		if(_dialogIndicator != null){
			_dialogIndicator.Close();
		}
		Events.Instance.Raise(new DialogSequenceEvent() { Type = DialogSequenceEvent.EventType.SequenceStepComplete });
	}

	/// <summary>
	/// A skip closes the indicator and raises the skip event even while typing is still running.
	/// </summary>
	public void OnSkip()
	{
		if(_updatingDialog)
		{
			_skipCharAnimation = true;
		}

		if(_dialogIndicator != null){
			_dialogIndicator.Close();
		}
		Events.Instance.Raise(new DialogSequenceEvent() { Type = DialogSequenceEvent.EventType.SequenceStepSkip });
	}
	public void ShowLetterbox(bool enable){
		_letterboxAnimator.SetBool("enable", enable);
	}
}
