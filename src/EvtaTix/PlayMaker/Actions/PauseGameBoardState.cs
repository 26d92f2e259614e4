/*
 * Raises a BoardStatePauseEvent built from the Pause flag on the shared event hub and finishes
 * within the same call.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class PauseGameBoardState : FsmStateAction
  {
    [RequiredField]
    public FsmBool Pause;
        
    public override void OnEnter()
    {
      Events.Instance.Raise(new BoardStatePauseEvent(Pause.Value));
      Finish();
    }
  }
}
