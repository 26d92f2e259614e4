/*
 * Base class for UI elements that switch a registered set of Selectables on and off together and,
 * when an InteractableAnalytics sits on the same object, start its tracking from Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 618, 649
public abstract class InteractableUIElement : MonoBehaviour {
	protected InteractableAnalytics _analytics;
	protected bool IsInteractable { get { return _interactable; } }

	private bool _interactable;
	private List<Selectable> _interactableElements = new List<Selectable>();

	/// <summary>
	/// Subclasses that override Awake must call this, or IsInteractable stays false and analytics
	/// never records show.
	/// </summary>
	protected virtual void Awake() {
		_interactable = true;
		_analytics = GetComponent<InteractableAnalytics>();
		if (_analytics == null)
			return;
		_analytics.Initialize(this);
	}

	protected void RegisterInteractableElements(params Selectable[] elements) {
		if (elements == null)
			return;

		foreach (var element in elements) {
			if (element != null && !_interactableElements.Contains(element)) {
				_interactableElements.Add(element);
			}
		}
	}

	public void SetInteractablesEnabled(bool enable) {
		foreach(var element in _interactableElements) {
			if (element == null)
				continue;

			element.interactable = enable;
		}
		_interactable = enable;
	}
}
