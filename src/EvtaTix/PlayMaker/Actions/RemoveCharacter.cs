/*
 * Asks the character manager to remove the character picked in characterName and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class RemoveCharacter : FsmStateAction
  {
    [RequiredField]
    public Characters characterName;

    public override void OnEnter()
    {
      SingletonGameObject<CharacterManager>.Instance.RemoveCharacter(characterName);
      Finish();
    }
  }
}
