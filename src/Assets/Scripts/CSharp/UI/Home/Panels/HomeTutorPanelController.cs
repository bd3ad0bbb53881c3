/*
 * Runs a paged tutorial overlay. Each page has children named "ButtonIcon", which pop in by scale,
 * and children named "ArrowImage", whose fill sweeps in. OnEnable resets every page to hidden and
 * runs the fade-in and first-page pop. The scroll view's start event shrinks the current page, and
 * its page-changed event records the new index, pops that page in and recolours the dots. The last
 * page also pulses the "got it" button, which fades the overlay out and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
using TaldeDor;
using DG.Tweening;

public class HomeTutorPanelController : BasePanelController {
	public List<GameObject> tutorPanels;
	public List<UICircle> pageIndicator;
	/// <summary>
	/// Current page index, written only by the page-changed event. It picks which page animates and
	/// which indicator dot is white.
	/// </summary>
	private int showingIndex = 0;
	public RectTransform oriSnapRT;
	public RectTransform firstPanelSnapIcon;

	public RectTransform gotitBtnRT;

	public override void init (BaseSceneManager manager) {
		base.init (manager);

		Debug.Log ("init manager");
	}

	/// <summary>
	/// Every page is set back to zero scale and empty arrows each time the object is enabled, so
	/// the pop animations grow from nothing on every reopening.
	/// </summary>
	void OnEnable () {
		foreach (GameObject tutorPanel in tutorPanels) {
			foreach (RectTransform rt in tutorPanel.GetComponentsInChildren<RectTransform> ()) {
				if (rt.name.Equals ("ButtonIcon")) {
					rt.localScale = Vector3.zero;
				}
				if (rt.name.Contains ("ArrowImage")) {
					Image arrrowImage = rt.GetComponent<Image> ();
					if (arrrowImage != null) {
						arrrowImage.fillAmount = 0;
					}
				}
			}
		}
		// Starting at alpha 0 makes the first step of showPanel a real fade-in.
		GetComponent<CanvasGroup> ().alpha = 0;
		showPanel (null);
	}
	protected override void Update () {
		base.Update ();
		// Each frame firstPanelSnapIcon copies the size and x position of oriSnapRT but keeps its
		// own y.
		firstPanelSnapIcon.sizeDelta = oriSnapRT.sizeDelta;
		Vector2 temp = firstPanelSnapIcon.anchoredPosition;
		temp.x = oriSnapRT.anchoredPosition.x;
		firstPanelSnapIcon.anchoredPosition = temp;
	}
	public override Sequence showPanel (BasePanelController fromPanel) {
		setPageIndicator ();
		Sequence showSeq = DOTween.Sequence ();
		float animationTime = 0.5f;
		// The 0.5 s fade runs first, and popSeq is appended after it, so the first page pops at
		// 0.5–0.7 s.
		showSeq.Append (GetComponent<CanvasGroup> ().DOFade (1f, animationTime));
		float popAnimationTime = 0.2f;
		Sequence popSeq = DOTween.Sequence ();
		popSeq.Insert (0, firstPanelSnapIcon.DOScale (Vector3.one, popAnimationTime));
		popSeq.SetEase (Ease.InOutCubic);
		// Only page 0's arrows fill here; its icon pop comes from firstPanelSnapIcon, not from its
		// ButtonIcon children.
		foreach (Image im in tutorPanels [0].GetComponentsInChildren<Image> ()) {
			if (im.name.Contains ("ArrowImage")) {
				popSeq.Insert (0, im.DOFillAmount (1f, popAnimationTime));
			}
		}
		showSeq.Append (popSeq);
		showSeq.SetEase (Ease.InOutCubic);
		return showSeq;
	}
	/// <summary>
	/// No leave animation; the overlay closes itself through the "got it" button.
	/// </summary>
	public override Sequence leavePanel (BasePanelController toPanel, bool isForward) {
		return DOTween.Sequence ();

	}
	/// <summary>
	/// The fade ends by deactivating the object, which makes the next enable run the OnEnable
	/// reset.
	/// </summary>
	private Sequence hidePanelAnimation () {
		Sequence seq = DOTween.Sequence ();
		float animationTime = 0.5f;
		Tweener tw = GetComponent<CanvasGroup> ().DOFade (0f, animationTime);
		tw.OnComplete (() => {
			gameObject.SetActive (false);
		});
		seq.Insert (0, tw);
		seq.SetEase (Ease.OutElastic);
		return seq;
	}

	public void scrollViewSelectionChangeStartEvent () {
		// KillAll(false) stops every running DOTween tween in the app, not only this panel's,
		// without jumping to their end values.
		DOTween.KillAll (false);
		// An index at or past the page count skips all animation.
		if (showingIndex < tutorPanels.Count) {
			GameObject tutorPanel = tutorPanels [showingIndex];
			foreach (RectTransform rt in tutorPanel.GetComponentsInChildren<RectTransform> ()) {
				if (rt.name.Equals ("ButtonIcon")) {
					float popAnimationTime = 0.2f;
					Sequence popSeq = DOTween.Sequence ();
					popSeq.Insert (0, rt.DOScale (Vector3.zero, popAnimationTime));
					popSeq.SetEase (Ease.InOutCubic);
					popSeq.Play ();
				}
				if (rt.name.Contains ("ArrowImage")) {
					Image arrrowImage = rt.GetComponent<Image> ();
					if (arrrowImage != null) {
						float popAnimationTime = 0.2f;
						Sequence popSeq = DOTween.Sequence ();
						popSeq.Insert (0, arrrowImage.DOFillAmount (0f, popAnimationTime));
						popSeq.SetEase (Ease.InOutCubic);
						popSeq.Play ();
					}
				}
			}
		}
	}

	public void scrollViewSelectionPageChangedEvent (int index) {
		showingIndex = index;
		if (showingIndex < tutorPanels.Count) {
			GameObject tutorPanel = tutorPanels [showingIndex];
			foreach (RectTransform rt in tutorPanel.GetComponentsInChildren<RectTransform> ()) {
				if (rt.name.Equals ("ButtonIcon")) {
					float popAnimationTime = 0.2f;
					Sequence popSeq = DOTween.Sequence ();
					popSeq.Insert (0, rt.DOScale (Vector3.one, popAnimationTime));
					popSeq.SetEase (Ease.InOutCubic);
					popSeq.Play ();
				}
				if (rt.name.Contains ("ArrowImage")) {
					Image arrrowImage = rt.GetComponent<Image> ();
					if (arrrowImage != null) {
						float popAnimationTime = 0.2f;
						Sequence popSeq = DOTween.Sequence ();
						popSeq.Insert (0, arrrowImage.DOFillAmount (1f, popAnimationTime));
						popSeq.SetEase (Ease.InOutCubic);
						popSeq.Play ();
					}
				}
			}

			// Only the last page pulses the button, for example index 2 of 3 pages: scale 0.9 over
			// 0–0.2 s, 1.05 over 0.2–0.4 s, then 1 over 0.4–0.6 s.
			if (showingIndex == tutorPanels.Count - 1) {
				float popAnimationTime = 0.2f;
				Sequence popSeq = DOTween.Sequence ();
				popSeq.Insert (0, gotitBtnRT.DOScale (new Vector3 (0.9f, 0.9f), popAnimationTime));
				popSeq.Insert (popAnimationTime, gotitBtnRT.DOScale (new Vector3 (1.05f, 1.05f), popAnimationTime));
				popSeq.Insert (popAnimationTime * 2f, gotitBtnRT.DOScale (Vector3.one, popAnimationTime));
				popSeq.SetEase (Ease.InOutCubic);
				popSeq.Play ();
			}
		}

		// This also runs for an out-of-range index, in which case no dot matches and all stay
		// grey.
		setPageIndicator ();
	}
	void setPageIndicator () {
		foreach (UICircle circle in pageIndicator) {
			// Each dot is first painted grey (100/255 per channel), and only the dot whose list
			// position equals showingIndex is repainted white.
			circle.color = new Color (100f / 255f, 100f / 255f, 100f / 255f);
			if (pageIndicator.IndexOf (circle).Equals (showingIndex)) {
				circle.color = Color.white;
			}
		}
	}

	public void didClickGotitButton () {
		Sequence seq = hidePanelAnimation ();
		seq.Play ();
	}
}
