/*
 * Lets other Unity objects call Raise to publish a fresh AnimationTriggerEvent.
 */
using UnityEngine;

public class RaiseAnimationTriggerEvent : MonoBehaviour {
	
	public void Raise()
	{
		Events.Instance.Raise(new AnimationTriggerEvent());
	}
}
