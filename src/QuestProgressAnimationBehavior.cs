using UnityEngine;

public class QuestProgressAnimationBehavior : StateMachineBehaviour
{
  public string questID;
  public string boolParameter;
  [Tooltip("Toggle if parameter needs to be set false on quest complete")]
  public bool setFalseOnComplete;
  public string completeState;
  
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    // On entering the state, mirrors quest completion into the bool and jumps to completeState
    // when the quest is done.
    bool complete = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CompletedQuests.Contains(questID);
    
    if (!string.IsNullOrEmpty(boolParameter))
    {
      if (setFalseOnComplete)
      {
        // The inverted value is also used for the completeState check below, so with
        // setFalseOnComplete that jump happens only when the quest is incomplete.
        complete = !complete;
      }
      animator.SetBool(boolParameter, complete);
    }
    
    if (!string.IsNullOrEmpty(completeState) && complete)
    {
      animator.Play(completeState);
    }
  }
}
