/*
 * Plays the sound named by audioString through the audio manager and finishes immediately, without
 * waiting for playback.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class PlayAudio : FsmStateAction
  {
    public FsmString audioString;

    public override void OnEnter()
    {
      SingletonGameObject<AudioManager>.Instance.PlaySound(audioString.Value);
      Finish();
    }
  }
}
