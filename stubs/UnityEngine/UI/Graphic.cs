// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, Text): they hold what is set
// (colour, sprite, fill, text) for the game and the player to read; nothing is drawn.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private Coroutine _fade;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(true); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }

        public virtual void SetNativeSize() { }

        /// <summary>Fades the CanvasRenderer's alpha to alpha over duration seconds.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (_fade != null) StopCoroutine(_fade);
            _fade = null;
            if (duration <= 0f || !gameObject.activeInHierarchy) { canvasRenderer.SetAlpha(alpha); return; }
            _fade = StartCoroutine(FadeAlpha(alpha, duration, ignoreTimeScale));
        }
        private IEnumerator FadeAlpha(float target, float duration, bool ignoreTimeScale)
        {
            float from = canvasRenderer.GetAlpha();
            for (float t = 0f; t < duration; t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                canvasRenderer.SetAlpha(Mathf.Lerp(from, target, t / duration));
                yield return null;
            }
            canvasRenderer.SetAlpha(target);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

        public override void SetNativeSize()
        {
            // The sprite's pixel size is used as it is; Unity also divides it by the sprite's
            // pixels per unit over the canvas's reference pixels per unit.
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }
}
