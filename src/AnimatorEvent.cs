/*
 * Reports an Animator state change: which animator, state and layer entered or left a state.
 */
using UnityEngine;

public class AnimatorEvent : GameEvent
{
	public AnimatorEvent() { }

	public enum EventType
	{
		STATE_ENTER,
		STATE_EXIT
	};

	public EventType Event { get; set; }
	public Animator SourceAnimator { get; set; }
	public AnimatorStateInfo SourceStateInfo { get; set; }
	public int SourceLayerIndex { get; set; }
}
