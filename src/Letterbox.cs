/*
 * Fires the letterbox animator's enter trigger when a dialog sequence starts and its exit trigger
 * when the sequence completes, listening from Awake until destroyed.
 */
using UnityEngine;

public class Letterbox : MonoBehaviour {
	public Animator animator;

	private void Awake() {
		Events.Instance.AddListener<DialogSequenceEvent>(OnDialogSequenceEvent);
	}

	private void OnDestroy() {
		Events.Instance.RemoveListener<DialogSequenceEvent>(OnDialogSequenceEvent);
	}

	private void OnDialogSequenceEvent(DialogSequenceEvent ev) {
		if (ev.Type == DialogSequenceEvent.EventType.SequenceStart) {
			animator.SetTrigger("enter");
		}

		if (ev.Type == DialogSequenceEvent.EventType.SequenceComplete) {
			animator.SetTrigger("exit");
		}
	}
}
