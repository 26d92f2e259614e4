/*
 * Plays AudioManager sounds by string id when the object is enabled, disabled or destroyed,
 * skipping any hook whose id is empty. Play can also be called directly with any id.
 */
using UnityEngine;
using EvtaTix.Enumerations;

public class SoundComponent : MonoBehaviour
{
  public string SoundToPlayOnEnable;
  public string SoundToPlayOnDisable;
  public string SoundToPlayOnDestroy;

  public void Play(string audioId)
  {
    SingletonGameObject<AudioManager>.Instance.PlaySound(audioId);
  }
  
  private void OnEnable()
  {
    if (!string.IsNullOrEmpty(SoundToPlayOnEnable))
    {
      Play(SoundToPlayOnEnable);
    }
  }

  private void OnDisable()
  {
    if (!string.IsNullOrEmpty(SoundToPlayOnDisable))
    {
      Play(SoundToPlayOnDisable);
    }
  }

  private void OnDestroy()
  {
    if (!string.IsNullOrEmpty(SoundToPlayOnDestroy))
    {
      Play(SoundToPlayOnDestroy);
    }
  }
}
