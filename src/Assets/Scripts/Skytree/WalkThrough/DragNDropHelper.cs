/*
 * Runs a drag-and-drop sorting exercise. Each drop pool is sized to the number of draggables whose
 * correctAnswer matches it. While an item is dragged, every pool is told whether the pointer is
 * over it. On release, a drop onto the matching pool marks the item correct and counts it. When
 * every draggable has been placed correctly, success is reported through the base class.
 */
using UnityEngine;

public class DragNDropHelper : BaseInteraction {
	public DraggableObject[] draggableObjects;
	public DroppableObject[] droppableObjects;

	public bool allCorrect;

	private int answeredCount;

	void Start() {
		foreach (DroppableObject item in droppableObjects) {
			int capacity = 0;
			foreach (DraggableObject draggable in draggableObjects) {
				// Example: if two of five draggables name pool A, pool A is initialised with
				// capacity 2.
				if (draggable.correctAnswer == item.pool) {
					capacity++;
				}
			}
			item.init (capacity);
		}
	}

	void OnEnable() {
		foreach (DraggableObject item in draggableObjects) {
			item.onDragEnded += objOnEndDrag;
			item.onDragging += objOnDrag;
		}
	}

	void OnDisable() {
		foreach (DraggableObject item in draggableObjects) {
			item.onDragEnded -= objOnEndDrag;
			item.onDragging -= objOnDrag;
		}
	}

	void objOnDrag(Vector2 pointerPosition) {
		for (int i = 0 ; i<droppableObjects.Length ; i++) {
			// Every pool gets a true or false on each drag update, so only the pool under the
			// pointer stays highlighted.
			droppableObjects [i].onObjEnter (droppableObjects [i].rectOppose2LocalPos.Contains (pointerPosition, true));
		}
	}

	void objOnEndDrag(DraggableObject currentObject, Vector2 anchoredPosition) {
		for (int i = 0 ; i < droppableObjects.Length ; i++) {
			if (droppableObjects [i].rectOppose2LocalPos.Contains (anchoredPosition, true)) {
				droppableObjects [i].onObjEnter (false);
				if (currentObject.correctAnswer == droppableObjects [i].pool) {
					currentObject.OnDragFinished.Invoke();
					currentObject.setCorrect (true);
					droppableObjects [i].objectDropped ();

					answeredCount += 1;
					// Completion is reached when the count of correct drops equals the number of
					// draggables.
					if (answeredCount >= draggableObjects.Length) {
						allCorrect = true;
						processAllCorrect ();
					}
					// The loop stops at the first matching pool, so a single drop is never counted
					// twice.
					break;
				}
			}
		}
	}
}
