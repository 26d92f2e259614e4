/*
 * On state entry, checks whether questID is in the player's completed quests and writes that
 * result, or its inverse, to boolParameter. When the quest is complete it also jumps to
 * completeState. An empty or null name skips the matching step.
 */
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
    bool complete = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CompletedQuests.Contains(questID);
    
    if (!string.IsNullOrEmpty(boolParameter))
    {
      bool paramValue = complete;
      if (setFalseOnComplete)
      {
        // Only the parameter value is inverted; the completeState check below
        // still uses the actual completion state.
        paramValue = !complete;
      }
      animator.SetBool(boolParameter, paramValue);
    }
    
    if (!string.IsNullOrEmpty(completeState) && complete)
    {
      animator.Play(completeState);
    }
  }
}
