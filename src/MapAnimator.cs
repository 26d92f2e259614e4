/*
 * Provides static LeanTween helpers for map objects. Bounce squashes the y scale and then springs
 * it back, and Enter lowers an object into place and ends with a silent Bounce. Both return at
 * once if the object already has a tween running.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapAnimator : MonoBehaviour
{
  public static void Bounce(GameObject go, float scaleTime = 0.15f, float scaleAmount = 0.9f, float bounceTime = 1f, bool playAudio = true)
  {
    if (LeanTween.isTweening(go))
    {
      return;
    }

    if (playAudio)
    {
      SingletonGameObject<AudioManager>.Instance.PlaySound(EvtaTix.Enumerations.AudioIdentifier.PROP_INTERACT);
    }
    // With the defaults, a y scale of 1 shrinks to 0.9 over 0.15 s and then springs back to 1 over
    // 1 s.
    float _scaleY = go.transform.localScale.y;
    LeanTween.scaleY(go, _scaleY * scaleAmount, scaleTime).setOnComplete(() =>
    {
      LeanTween.scaleY(go, _scaleY, bounceTime).setEaseOutElastic();
    });
  }

  public static void Enter(GameObject go, float distance = 1.25f, float enterTime = 0.5f, LeanTweenType enterEase = LeanTweenType.easeInQuad)
  {
    if (LeanTween.isTweening(go))
    {
      return;
    }

    float y = go.transform.localPosition.y;
    // Translate moves the object up in its own space, and the tween below brings it back to the
    // stored local y.
    go.transform.Translate(0, distance, 0);
    
    LeanTween.value(go, new Color(1, 1, 1, 0), Color.white, enterTime).setEase(enterEase);
    LeanTween.moveLocalY(go, y, enterTime).setEase(enterEase).setOnComplete(() =>
    {
      Bounce(go, playAudio:false);
    });
  }
}
