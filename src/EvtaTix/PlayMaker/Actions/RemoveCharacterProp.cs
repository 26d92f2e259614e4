/*
 * Calls RemoveProps on the CharacterMover of the given character object; that object must carry a
 * CharacterMover.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class RemoveCharacterProp : FsmStateAction
  {
    public FsmGameObject character;

    public override void OnEnter()
    {
      CharacterMover mover = character.Value.GetComponent<CharacterMover>();
      mover.RemoveProps();
      Finish();
    }
  }
}
