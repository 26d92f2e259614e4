/*
 * Plays the progression jingle on the global music player, then requests the map music with the
 * jingle's length as the final argument, so both are set up in one call.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using EvtaTix.Enumerations;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class PlayProgressionJingle : FsmStateAction
  {
    public override void OnEnter()
    {
      SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(
        AudioIdentifier.PROGRESSION_JINGLE);
      SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(AudioIdentifier.MAP_MUSIC, true, null, true,
        SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.GetMusicLength((AudioIdentifier.PROGRESSION_JINGLE)));
      Finish();
    }
  }
}
