// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, InputField): they keep their state
// and fire their UnityEvents. The player presses a Button or Toggle (Press) and types into an InputField
// (Type); interactable, an enclosing CanvasGroup and the object's being active are honoured as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>interactable, and no enclosing CanvasGroup forbids it.</summary>
        public virtual bool IsInteractable() { return interactable && CanvasGroup.AllowInteraction(transform); }

        /// <summary>Whether a press reaches this control now: active, enabled and interactable.</summary>
        protected bool CanPress() { return IsActive() && IsInteractable(); }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>The player presses the button: onClick fires if it is active and interactable. Answers whether it fired.</summary>
        public bool Press()
        {
            if (!CanPress()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(_isOn);
            }
        }

        /// <summary>The player presses the toggle: it flips if it is active and interactable. Answers whether it was pressed.</summary>
        public bool Press()
        {
            if (!CanPress()) return false;
            isOn = !isOn;
            return true;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        private string _text = "";
        public bool isFocused { get; private set; }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() { if (CanPress()) isFocused = true; }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }

        /// <summary>The player types text into the field and ends the edit: onValueChanged, then onEndEdit. Answers whether it could.</summary>
        public bool Type(string input)
        {
            ActivateInputField();
            if (!isFocused) return false;
            text = input;
            DeactivateInputField();
            return true;
        }
    }
}
