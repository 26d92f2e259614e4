/*
 * Animator state behaviour that republishes each state enter and exit as an AnimatorEvent on the
 * Events bus. The event carries the animator, state info and layer index, so listeners can tell
 * which state fired. The event is raised before the base callback runs.
 */
using UnityEngine;

public class SlideInTextAnimBehaviour : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Events.Instance.Raise(new AnimatorEvent
        {
            Event = AnimatorEvent.EventType.STATE_ENTER,
            SourceAnimator = animator,
            SourceStateInfo = stateInfo,
            SourceLayerIndex = layerIndex,
        });

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Events.Instance.Raise(new AnimatorEvent
        {
            Event = AnimatorEvent.EventType.STATE_EXIT,
            SourceAnimator = animator,
            SourceStateInfo = stateInfo,
            SourceLayerIndex = layerIndex,
        });

        base.OnStateExit(animator, stateInfo, layerIndex);
    }
}
