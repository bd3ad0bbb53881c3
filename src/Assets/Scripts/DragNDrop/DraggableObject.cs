/*
 * Lets a UI element be dragged through pointer events routed from an EventTrigger, moving its
 * RectTransform and reporting positions to subscribers through C# events. When a drag ends, the
 * element returns to the anchored position captured in Awake, so an onDragEnded listener has to
 * handle any placement. setCorrect locks dragging and shows the linked objects once the item is
 * marked correct.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.Events;


[RequireComponent(typeof(EventTrigger))]
public class DraggableObject : MonoBehaviour {
	public delegate void OnDragEnded (DraggableObject currentObject, Vector2 anchoredPosition);
	public event OnDragEnded onDragEnded;

	public delegate void OnDragging (Vector2 anchoredPosition);
	public event OnDragging onDragging;

	[SerializeField]
	UnityEvent onDragFinished = new UnityEvent ();
	public l2DragNDropChoices correctAnswer;
	public GameObject objsShownOnCorrect;

	public UnityEvent OnDragFinished {
		get {
			return onDragFinished;
		}

		set {
			onDragFinished = value;
		}
	}

	bool draggable = true;

	EventTrigger thisEventTrigger;
	Vector2 initialAnchoredPos;
	RectTransform thisRectTransform;

	void Awake () {
		objsShownOnCorrect.SetActive (false);

		thisRectTransform = GetComponent<RectTransform> ();
		initialAnchoredPos = thisRectTransform.anchoredPosition;
		setCorrect (false);
	}

	public void OnBeginDrag (BaseEventData rawData) {
		var eventData = rawData as PointerEventData;
		if (draggable) {
			EventSystem.current.SetSelectedGameObject (gameObject, eventData);

		}
	}

	public void OnDrag (BaseEventData rawData) {
		var eventData = rawData as PointerEventData;
		if (draggable) {
			// Adds half the pointer delta, so the element moves at half the pointer's speed; e.g.
			// a delta of (10, 4) shifts it by (5, 2).
			thisRectTransform.anchoredPosition += (eventData.delta / 2.0f);
			if (onDragging != null) onDragging (transform.localPosition);
		}
	}

	public void OnEndDrag (BaseEventData rawData) {
		var eventData = rawData as PointerEventData;
		if (draggable) {
			// Listeners get the local position before the next line resets the element to its
			// start.
			if (onDragEnded != null) onDragEnded (this, transform.localPosition);
			thisRectTransform.anchoredPosition = initialAnchoredPos;
		}
	}

	public void setCorrect (bool isCorrect) {
		// Marking the object correct disables dragging, so the begin, drag and end handlers then
		// do nothing for it.
		draggable = !isCorrect;
		objsShownOnCorrect.SetActive (isCorrect);
	}
}
