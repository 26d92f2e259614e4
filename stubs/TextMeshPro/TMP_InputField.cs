// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): it keeps its text, shows it in its
// text component and fires onValueChanged. The player types into it (Type).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string _text = "";
        [SerializeField] private TMP_Text _textComponent;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public TMP_Text textComponent { get { return _textComponent; } set { _textComponent = value; } }
        public bool isFocused { get; private set; }
        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public string text { get { return _text; } set { Set(value); } }

        private void Set(string value)
        {
            value = value ?? "";
            if (_text == value) return;
            _text = value;
            if (_textComponent != null) _textComponent.text = value;
            _onValueChanged.Invoke(value);
        }

        public void ActivateInputField() { if (CanPress()) isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }

        /// <summary>The player types text into the field and ends the edit: onValueChanged. Answers whether it could.</summary>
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
