/*
 * Sends the owner's CharacterMover toward a point and finishes either at once or when the mover's
 * callback fires, depending on waitForMoveComplete.
 */
using HutongGames.PlayMaker;
using EvtaTix.Playmaker;
using UnityEngine;

namespace EvtaTix.PlayMaker.Actions
{
  [ActionCategory("Studio")]
  [HutongGames.PlayMaker.Tooltip("Set destination for character to a target vector position")]
  public class MoveCharacterToPosition : FsmStateAction
  {
    [RequiredField]
    [CheckForComponent(typeof(PolyNavAgent))]
    public FsmOwnerDefault agent;
    public FsmVector3 targetPosition;
    public FsmGameObject targetObject;
    public bool everyFrame;
    public bool waitForMoveComplete = true;
    public bool hurry;

    private CharacterMover character;

    public override void Reset()
    {
      agent = null;
      targetPosition = null;
    }

    public override void OnEnter()
    {

      GameObject go = Fsm.GetOwnerDefaultTarget(agent);
      // A missing owner target means there is nothing to move, so the action ends without touching
      // character.
      if (go == null)
      {
        Finish();
        return;
      }

      character = go.GetComponent<CharacterMover>();
      Do();
      if (!waitForMoveComplete)
      {
        Finish();
      }
    }

    private void Do()
    {
      Vector3 position = targetPosition.Value;
      // A set targetObject overrides targetPosition; its world position is read once, when the
      // move starts.
      if (targetObject.Value != null)
      {
        position = targetObject.Value.transform.position;
      }
      character.MoveCharacter(position, hurry, Callback);
    }

    /// <summary>
    /// Finishes whether or not destinationReached is true.
    /// </summary>
    private void Callback(bool destinationReached)
    {
      Finish();
    }
  }
}
