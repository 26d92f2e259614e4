using UnityEngine;

/// <summary>
/// Sits on a state of a popup's or UI component's animator and tells that popup or component, by
/// this state's value, when the state is entered and left.
/// </summary>
public class UIStateBehaviour : StateMachineBehaviour
{
    public string stringValue;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        PopupController popup = animator.GetComponentInParent<PopupController>();
        if (popup != null)
        {
            popup.StateBehaviorOnEnter(stringValue, stateInfo);
            return;
        }

        ComponentController component = animator.GetComponentInParent<ComponentController>();
        if (component != null)
        {
            component.StateBehaviorOnEnter(stringValue, stateInfo);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        PopupController popup = animator.GetComponentInParent<PopupController>();
        if (popup != null)
        {
            popup.StateBehaviorOnExit(stringValue, stateInfo);
            return;
        }

        ComponentController component = animator.GetComponentInParent<ComponentController>();
        if (component != null)
        {
            component.StateBehaviorOnExit(stringValue, stateInfo);
        }
    }
}
