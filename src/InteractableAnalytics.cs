/*
 * Records GUI analytics for the InteractableUIElement on the same object. Initialize sends a
 * "show" event, the next LateUpdate hooks a click counter onto every child Button, and OnDestroy
 * unhooks them, adds toggle states and click counts, and sends "hide". Both events share one
 * parameter dictionary, so values set through the indexer travel with both, and Initialize must
 * run first because the class name comes from the element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using EvtaTix.LevelEditor;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

#pragma warning disable 618, 649
public class InteractableAnalytics : MonoBehaviour {
    private bool _needsRefresh;
    private InteractableUIElement _element;
    /// <summary>
    /// Once _guiClicks holds more than 50 distinct names, every later click is dropped, even one on
    /// a name already counted.
    /// </summary>
    private const int BUTTON_LIMIT = 50;   // limits the number of buttons added into tracking

    // actual analytics result that is passed to GameAnalytics
    private Dictionary<string, int> _guiClicks = new Dictionary<string, int>();
    private Dictionary<string, object> _analytics = new Dictionary<string, object>();

    // list of buttons and their listener delegates, so the listeners can be removed on destroy
    private Dictionary<Button, UnityAction> _buttonListeners = new Dictionary<Button, UnityAction>();
    public object this[string index] {
        get { return _analytics[index]; }
        set { _analytics[index] = value; }
    }
    public void Initialize(InteractableUIElement element) {
        _element = element;
        _needsRefresh = true;

        RecordAnalytics("show");
    }
    public bool ContainsKey(string key) {
        return _analytics.ContainsKey(key);
    }
    /// <summary>
    /// This runs only once per Initialize, after Start, so buttons the element builds in its own
    /// Awake or Start already exist.
    /// </summary>
    private void LateUpdate() {
        if (_needsRefresh) {
            _needsRefresh = false;
            RefreshAnalyticsListeners();
        }
    }
    private void OnDestroy() {
        // No hide event is sent while the application quits or while the level editor is in edit
        // mode.
        if (GameManager.ApplicationQuitting || LevelEditorManager.IsEditMode)
            return;

        RemoveAnalyticsListeners();

        // now track toggles
        Dictionary<string, int> toggles = new Dictionary<string, int>();
        Toggle[] ts = GetComponentsInChildren<Toggle>(true);
        foreach (Toggle t in ts) {
            // format is name_onValue (ie, BoostersToggle_true/BoostersToggle_false)
            var key = Sanitize(t.name) + "_" + t.isOn;
            // For example, an enabled toggle named Tog_Boosters adds the key boosters_True, and
            // toggles with the same name and state share one count.
            AggregateParam(toggles, key);
        }
        _analytics["toggle_states"] = JsonConvert.SerializeObject(toggles);

        // add gui clicks
        _analytics["gui_clicks"] = JsonConvert.SerializeObject(_guiClicks);

        // finally, record the interaction
        RecordAnalytics("hide");
    }
    private void RecordAnalytics(string interaction) {
        var className = Sanitize(_element.GetType().Name);

        _analytics["interaction"] = interaction;
        _analytics["gui_class"] = className;
        _analytics["gui_type"] = GetType(className);

        AnalyticsManager.RecordEvent(AnalyticsEventType.gui_interaction, _analytics, true);
    }
    private void RefreshAnalyticsListeners() {
        Button[] buttons = GetComponentsInChildren<Button>(true);
        foreach (Button button in buttons) {
            if (button.onClick == null) {
                DebugLog.LogWarning("No onClick handler for item of type: " + button.GetType().FullName);
                continue;
            }

			UnityAction action = () => {
	            if (_guiClicks.Count > BUTTON_LIMIT)
		            return;
				
	            AggregateParam(_guiClicks, GetBehaviourName(button));
            };
			
			// The key check stops a repeated refresh from adding a second counter to the same
			// button; in that case the new lambda is thrown away.
			if (!_buttonListeners.ContainsKey(button)) {
				_buttonListeners[button] = action;
				button.onClick.AddListener(action);
			}
        }
    }
    private void RemoveAnalyticsListeners() {
	    foreach (KeyValuePair<Button, UnityAction> kvp in _buttonListeners) {
		    kvp.Key.onClick.RemoveListener(kvp.Value);
	    }
	    _buttonListeners.Clear();
    }
    /// <summary>
    /// Order matters: Popup_ is removed before Popup so that its underscore goes too. Matching is
    /// case-sensitive and lowercasing comes last, so Btn_Close(Clone) becomes close.
    /// </summary>
    private string Sanitize(string type) {
        return new StringBuilder(type)
            .Replace("Popup_", string.Empty)
            .Replace("Btn_", string.Empty)
            .Replace("Tog_", string.Empty)
            .Replace("(Clone)", string.Empty)
            .Replace("Popup", string.Empty)
			.Replace("Tab", string.Empty)
		    .Replace("HUD", string.Empty)
            .Replace("Widget", string.Empty)
		    .Replace("Controller", string.Empty).ToString().ToLower();
    }
    /// <summary>
    /// For example, ShopPopupController gives the class name shop; shoppopupcontroller then loses
    /// shop and controller, leaving popup, and an empty result also becomes popup.
    /// </summary>
    private string GetType(string className) {
		StringBuilder sb = new StringBuilder(_element.GetType().Name.ToLower());
	   
		// remove class from 
	    sb.Replace(className, string.Empty);
		sb.Replace("controller", string.Empty);

	    if (sb.Length == 0) {
			sb.Append("popup");
	    }
		return sb.ToString();
    }
	private string GetBehaviourName(UIBehaviour behaviour) {
		var behaviourName = behaviour.name;
		// If the object has no name, the component's type name is used instead.
		if (string.IsNullOrEmpty(behaviourName))
			behaviourName = behaviour.GetType().Name;

		return Sanitize(behaviourName);
	}
    private void AggregateParam(Dictionary<string, int> analytics, string paramName) {
        if (analytics.ContainsKey(paramName)) {
            analytics[paramName]++;
        }
        else {
            analytics[paramName] = 1;
        }
    }
}
