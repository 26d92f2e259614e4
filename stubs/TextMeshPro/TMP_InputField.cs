// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): it keeps its text, shows it in its
// text component and fires onValueChanged, onSubmit and onEndEdit. The player types into it (Type).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string _text = "";
        [SerializeField] private TMP_Text _textComponent;
        [SerializeField] private Graphic _placeholder;
        [SerializeField] private int _characterLimit;
        [SerializeField] private bool _readOnly;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent _onSubmit = new SubmitEvent();

        public TMP_Text textComponent { get { return _textComponent; } set { _textComponent = value; } }
        public Graphic placeholder { get { return _placeholder; } set { _placeholder = value; } }
        public int characterLimit { get { return _characterLimit; } set { _characterLimit = value; } }
        public bool readOnly { get { return _readOnly; } set { _readOnly = value; } }
        public bool isFocused { get; private set; }
        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }
        public SubmitEvent onSubmit { get { return _onSubmit; } set { _onSubmit = value; } }

        public string text { get { return _text; } set { Set(value, true); } }
        public void SetTextWithoutNotify(string input) { Set(input, false); }

        private void Set(string value, bool sendCallback)
        {
            value = value ?? "";
            if (_characterLimit > 0 && value.Length > _characterLimit) value = value.Substring(0, _characterLimit);
            if (_text == value) return;
            _text = value;
            if (_textComponent != null) _textComponent.text = value;
            if (sendCallback) _onValueChanged.Invoke(value);
        }

        public void ActivateInputField() { if (CanPress() && !_readOnly) isFocused = true; }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            _onEndEdit.Invoke(_text);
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

        /// <summary>Enter: onSubmit, then the edit ends.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!isFocused) return;
            _onSubmit.Invoke(_text);
            DeactivateInputField();
        }
    }
}
