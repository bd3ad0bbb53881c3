/*
 * Acts as a drop target: it tints its background while an item hovers, and shows a localized
 * dropped-over-total count that init sets up and objectDropped advances.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DroppableObject : MonoBehaviour {
	public l2DragNDropChoices pool;
	public Text XOverXCorrect;
	public Image bg;
	Color initialColor;
	RectTransform thisRectTransform;
	public Rect rectOppose2LocalPos;

	int totalObjBelong2ThisPool;
	int ObjsDragged2ThisPool;

	private void Awake () {
		thisRectTransform = GetComponent<RectTransform> ();
		initialColor = bg.color;
		// The rect's minimum corner is placed at the local position, which is the pivot point, and
		// its size comes from the RectTransform.
		rectOppose2LocalPos = new Rect (thisRectTransform.localPosition, thisRectTransform.rect.size);
	}

	public void onObjEnter (bool isHovering) {
		if (isHovering) {
			// Fades to half alpha over 0.2 seconds while hovered; the else branch sets alpha to 1
			// rather than the starting alpha.
			bg.DOColor (new Color (initialColor.r, initialColor.g, initialColor.b, 0.5f), 0.2f);
		} else {
			bg.DOColor (new Color (initialColor.r, initialColor.g, initialColor.b, 1f), 0.2f);
		}
	}

	public void init (int totalObj) {
		totalObjBelong2ThisPool = totalObj;
		refreshText ();
	}

	public void objectDropped () {
		// Each drop adds one, so the text reads, for example, 2 of 5 after two drops into a pool
		// initialized with 5.
		ObjsDragged2ThisPool++;
		refreshText ();
	}

	void refreshText () {
		XOverXCorrect.text = string.Format (Singleton<LocalizationManager>.I.getVal ("LESSON2_PAGE15_CONTENT1"), ObjsDragged2ThisPool, totalObjBelong2ThisPool);
	}
}
