using UnityEngine;

namespace UIStyles
{
    #region Layout groups

    /// <summary>
    /// Serializable so Unity can store this as a field of a component or asset and show it in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class VerticalLayoutGroupValues
    {
        public RectOffset padding = new RectOffset();
        public bool paddingDropdown;
        public bool paddingEnabled;

        public float spacing;
        public bool spacingEnabled;

        public TextAnchor childAlignment;
        public bool childAlignmentEnabled;

        public bool childControlWidth;
        public bool childControlWidthEnabled;

        public bool childControlHeight;
        public bool childControlHeightEnabled;

        public bool childForceExpandWidth;
        public bool childForceExpandWidthEnabled;

        public bool childForceExpandHeight;
        public bool childForceExpandHeightEnabled;

        public VerticalLayoutGroupValues CloneValues()
        {
            // padding is a RectOffset, a reference type, so the clone gets its own copy of it.
            var clone = new VerticalLayoutGroupValues
            {
                padding = new RectOffset(padding.left, padding.right, padding.top, padding.bottom),
                paddingEnabled = paddingEnabled,
                spacing = spacing,
                spacingEnabled = spacingEnabled,
                childAlignment = childAlignment,
                childAlignmentEnabled = childAlignmentEnabled,
                childControlWidth = childControlWidth,
                childControlWidthEnabled = childControlWidthEnabled,
                childControlHeight = childControlHeight,
                childControlHeightEnabled = childControlHeightEnabled,
                childForceExpandWidth = childForceExpandWidth,
                childForceExpandWidthEnabled = childForceExpandWidthEnabled,
                childForceExpandHeight = childForceExpandHeight,
                childForceExpandHeightEnabled = childForceExpandHeightEnabled
            };

            return clone;
        }
    }

    #endregion

    #region Images

    public class Gradient : MonoBehaviour
    {
        public Color topColor = Color.white;
        public Color bottomColor = Color.black;
    }

    /// <summary>
    /// The base is fully qualified because inside this namespace the plain name Outline resolves to
    /// this class.
    /// </summary>
    public class Outline : UnityEngine.UI.Outline
    {
        public Outline()
        {
        }
    }

    /// <summary>
    /// Fully qualified for the same reason: plain Shadow here means this class.
    /// </summary>
    public class Shadow : UnityEngine.UI.Shadow
    {
        public Shadow()
        {
        }
    }

    #endregion
}
