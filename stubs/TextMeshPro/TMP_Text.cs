// Stand-in for TextMesh Pro's text components (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro): they hold
// what is set (text, colour, size, material, the page shown, the characters revealed) for the game and
// the player to read. Nothing is drawn and there is no layout: the text always fits on one page.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Material _fontSharedMaterial;
        [SerializeField] private int _pageToDisplay = 1;
        [SerializeField] private int _maxVisibleCharacters = 99999;
        private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; _textInfo = null; }
        }
        public void SetText(string sourceText) { text = sourceText; }
        public Material fontSharedMaterial { get { return _fontSharedMaterial; } set { _fontSharedMaterial = value; } }
        public int pageToDisplay { get { return _pageToDisplay; } set { _pageToDisplay = value; } }
        public int maxVisibleCharacters { get { return _maxVisibleCharacters; } set { _maxVisibleCharacters = value; } }

        /// <summary>The text laid out: all of it on one page.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null) ForceMeshUpdate();
                return _textInfo;
            }
        }
        public bool isTextOverflowing { get { return textInfo.pageCount > 1; } }

        public void ForceMeshUpdate()
        {
            _textInfo = new TMP_TextInfo
            {
                characterCount = _text.Length,
                pageCount = 1,
                pageInfo = new[] { new TMP_PageInfo { firstCharacterIndex = 0, lastCharacterIndex = _text.Length - 1 } }
            };
        }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int pageCount;
        public TMP_PageInfo[] pageInfo;
    }

    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
