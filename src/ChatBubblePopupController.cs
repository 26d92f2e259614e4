/*
 * Shows a localized speech bubble, either pinned to a world-space transform or placed at a fixed
 * canvas point. It closes on a button press or after an optional delay. Setup stores the anchor,
 * text term, width limit and exit callback, sets the text, starts the optional auto-close,
 * positions the bubble and finally calls Init. While an anchor is set, Update projects it onto the
 * canvas every frame. UpdateCanvasPosition then keeps the bubble inside _boundryRect and flips the
 * tail so it points back at the anchor. Layout widths are applied at the end of the frame in which
 * the text changes.
 */
using System;
using System.Collections;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatBubblePopupController : PopupController
{
	[Header("General Settings:")]
	[SerializeField]
	private RectTransform _moverRoot;

	[SerializeField]
	private float _moverOffset;

	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	private Button _closeButton;

	[SerializeField]
	private RectTransform _boundryRect;

	private Action _exitDialogCallback;

	[SerializeField]
	private RectTransform _bubbleRect;

	[SerializeField]
	private Vector2 _bubbleOffset;

	[SerializeField]
	private float _edgePadding;

	[Header("Tail Settings:")]
	[SerializeField]
	private RectTransform _tailRoot;

	[SerializeField]
	private Vector2 _tailOffset;

	[Header("Speech Settings:")]
	[SerializeField]
	private TextMeshProUGUI _speechText;

	[SerializeField]
	private LayoutElement _speechLayout;

	[SerializeField]
	private InvisibleRect _invisibleRect;

	private string _speechLocalizeTerm;

	private Transform _worldAnchor;

	[Header("Bubble Settings:")]
	[SerializeField]
	private float _minBubbleWidth = DEFAULT_MIN_BUBBLE_WIDTH;

	[SerializeField]
	private float _maxBubbleWidth = DEFAULT_MAX_BUBBLE_WIDTH;

	/// <summary>
	/// These are the defaults for the width fields and for Setup's maxWidth parameter.
	/// </summary>
	public const float DEFAULT_MIN_BUBBLE_WIDTH = 150f;
	public const float DEFAULT_MAX_BUBBLE_WIDTH = 450f;

	protected override Selectable[] GetPopupInteractableElements()
	{
		return new Selectable[]
		{
			_closeButton
		};
	}

	protected override void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		_canvasGroup.alpha = 1;
	}

	public void Setup(string speechLocalizeTerm, Transform dialogAnchor = null, Vector2 canvasPosition = default(Vector2),
		bool autoDestroy = false, float destroyDelay = 0f, float maxWidth = DEFAULT_MAX_BUBBLE_WIDTH,
		bool disableRaycastBlocker = false, bool hideTail = false, Action exitDialogCallback = null)
	{
		_exitDialogCallback = exitDialogCallback;

		_worldAnchor = dialogAnchor;
		_speechLocalizeTerm = speechLocalizeTerm;
		// maxWidth overrides the serialized value and later becomes the layout's preferred width
		// in UpdateBubble.
		_maxBubbleWidth = maxWidth;

		UpdateSpeech(_speechLocalizeTerm);

		if (autoDestroy)
		{
			// With a delay of zero or less, CloseDialogAfterWait never yields, so StartCoroutine
			// closes the popup right here. That happens before positioning and before Init run.
			StartCoroutine(CloseDialogAfterWait(destroyDelay));
		}

		if (disableRaycastBlocker)
		{
			_invisibleRect.enabled = false;
		}

		if (dialogAnchor != null)
		{
			UpdateCanvasPosition();
		}
		else
		{
			_moverRoot.position = canvasPosition;
			// Setting the world position can leave a non-zero z, so local z is forced back to 0 to
			// keep the bubble in the canvas plane.
			_moverRoot.localPosition = new Vector3(_moverRoot.localPosition.x, _moverRoot.localPosition.y, 0);
		}

		if (hideTail)
		{
			_tailRoot.gameObject.SetActive(false);
		}

		Init();
	}

	private void UpdateSpeech(string speechLocalizeTerm)
	{
		// speechLocalizeTerm must not be null because its Length is read. An empty term leaves the
		// current text and skips the layout update.
		if (_speechText != null && speechLocalizeTerm.Length > 0)
		{
			_speechText.text = LanguageManager.Instance.GetLocalizedText(speechLocalizeTerm);
			// The widths are applied only after WaitForEndOfFrame, once the new text exists.
			StartCoroutine(WaitForNextFrame(UpdateBubble));
		}
	}

	private void UpdateBubble()
	{
		_speechLayout.minWidth = _minBubbleWidth;
		_speechLayout.preferredWidth = _maxBubbleWidth;
		_canvasGroup.alpha = 1;
	}

	private void UpdateCanvasPosition()
	{
		Vector2 worldAnchorPosition = GameCanvas.Instance.WorldToCanvasPosition(_worldAnchor.position);
		_moverRoot.position = worldAnchorPosition;

		float bWidth = _bubbleRect.rect.width;
		float bHeight = _bubbleRect.rect.height;

		// The half-sizes give the bubble's centre for the tail-side tests below.
		float wWidth = bWidth * 0.5f;
		float wHeight = bHeight * 0.5f;

		// This is the part of the tail outside the bubble, reserved above and below when clamping.
		float tHeight = _tailRoot.rect.height - _tailOffset.y;

		Vector3 originalPosition = _moverRoot.localPosition;

		Vector3 mLocalPos = originalPosition;
		mLocalPos.x += _bubbleOffset.x;
		mLocalPos.y += _bubbleOffset.y;

		// The upper bounds subtract the full bubble size, treating the position as the bubble's
		// lower-left corner. Example: with xMin -500, xMax 500, padding 10 and width 200, x is
		// clamped to [-490, 290].
		mLocalPos.x = Mathf.Clamp(mLocalPos.x, _boundryRect.rect.xMin + _edgePadding, _boundryRect.rect.xMax - bWidth - _edgePadding);
		mLocalPos.y = Mathf.Clamp(mLocalPos.y, _boundryRect.rect.yMin + _edgePadding + tHeight, _boundryRect.rect.yMax - bHeight - _edgePadding - tHeight);
		mLocalPos.z = 0;

		_moverRoot.anchoredPosition3D = mLocalPos;

		//UpdateTailLocation
		_tailRoot.position = worldAnchorPosition;
		Vector3 tLocalPos = _tailRoot.localPosition;
		Vector3 tLocalScale = Vector3.one;

		// An anchor at or left of the bubble's centre keeps the tail unmirrored and shifts it
		// right by both offsets. Otherwise the tail is mirrored with scale.x -1 and shifted left.
		if (originalPosition.x <= mLocalPos.x + wWidth)
		{
			tLocalScale.x = 1f;
			tLocalPos.x += _tailOffset.x + _bubbleOffset.x;
		}
		else
		{
			tLocalScale.x = -1f;
			tLocalPos.x -= _tailOffset.x + _bubbleOffset.x;
		}

		// This keeps the tail at least _tailOffset.x from either bubble edge. For example, a width
		// of 200 and an offset of 20 give [20, 180].
		tLocalPos.x = Mathf.Clamp(tLocalPos.x, _tailOffset.x, bWidth - _tailOffset.x);

		// This reads the clamped local position. An anchor below the bubble centre plus tail
		// height puts the tail at the bottom; otherwise it goes to the top, flipped vertically.
		if (originalPosition.y <= _moverRoot.localPosition.y + wHeight + tHeight)
		{
			tLocalPos.y = _tailOffset.y;
		}
		else
		{
			tLocalPos.y = bHeight - _tailOffset.y;
			tLocalScale.y = -1f;
		}

		tLocalPos.z = 0;
		_tailRoot.localPosition = tLocalPos;
		_tailRoot.localScale = tLocalScale;
	}

	private IEnumerator WaitForNextFrame(Action callback)
	{
		yield return new WaitForEndOfFrame();
		callback.Invoke();
	}

	private void CloseDialogPopup(Action closeDialogCallback)
	{
		ClosePopup(closeDialogCallback);
	}

	private IEnumerator CloseDialogAfterWait(float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		OnButtonPressed();
	}

	public void OnButtonPressed()
	{
		SetInteractablesEnabled(false);
		CloseDialogPopup(_exitDialogCallback);
	}

	private void Update()
	{
		// Without an anchor, the bubble keeps the fixed position set in Setup.
		if (_worldAnchor == null)
		{
			return;
		}

		UpdateCanvasPosition();
	}
}
