/*
 * On state entry, restores every Animator parameter to its controller default. Float, int and bool
 * parameters take their default values and triggers are reset, all addressed by name hash; any
 * other parameter type is left unchanged.
 */
using UnityEngine;

public class ResetAnimationParameters : StateMachineBehaviour
{
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    for (int i = 0; i < animator.parameters.Length; i++)
    {
      switch (animator.parameters[i].type)
      {
        case AnimatorControllerParameterType.Float:
          animator.SetFloat(animator.parameters[i].nameHash, animator.parameters[i].defaultFloat);
          break;
        case AnimatorControllerParameterType.Int:
          animator.SetInteger(animator.parameters[i].nameHash, animator.parameters[i].defaultInt);
          break;
        case AnimatorControllerParameterType.Bool:
          animator.SetBool(animator.parameters[i].nameHash, animator.parameters[i].defaultBool);
          break;
        case AnimatorControllerParameterType.Trigger:
          animator.ResetTrigger(animator.parameters[i].nameHash);
          break;
        default:
          break;
      }

    }
  }
}
