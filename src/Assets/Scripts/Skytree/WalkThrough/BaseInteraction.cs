/*
 * Shared base for walkthrough exercises. A subclass calls processAllCorrect when the learner
 * succeeds, which notifies code listening on the event or the serialized UnityEvent, but only
 * while shouldBlock is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BaseInteraction : MonoBehaviour {
	[SerializeField]
	private UnityEvent onInteractionCompleted = new UnityEvent();
	public UnityEvent OnInteractionCompleted {
		get {
			return onInteractionCompleted;
		}
		set {
			onInteractionCompleted = value;
		}
	}
	
	public delegate void OnInteractionPassed(int currentPageNumner);
	public event OnInteractionPassed onInteractionPassed;

	public bool shouldBlock;
	public int currentPageNumber;

	public void invokeInteractionPassed() {
		if (onInteractionPassed != null) {
			onInteractionPassed (currentPageNumber);
		}
	}

	public void processAllCorrect() {
		// Clearing the flag before notifying means success is reported at most once until
		// something sets shouldBlock again.
		if (shouldBlock) {
			shouldBlock = false;
			invokeInteractionPassed ();
			OnInteractionCompleted.Invoke ();
		}
	}
}
