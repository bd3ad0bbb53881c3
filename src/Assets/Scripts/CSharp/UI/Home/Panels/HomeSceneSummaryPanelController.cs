/*
 * Moves a scrolling summary panel between a shown and a hidden vertical position when a button is
 * pressed, and keeps the button's arrow turned to match where the content actually sits. The
 * button press only starts a half-second tween. Update reads the content's anchored y every frame
 * and flips the arrow when it crosses showSectionScrollY, so the arrow also follows scrolling that
 * does not come from the button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeDor;
using DG.Tweening;
using UnityEngine.EventSystems;

public class HomeSceneSummaryPanelController : MonoBehaviour, IDragHandler {
	public RectTransform scrollContent;
	public float showSectionScrollY;
	public float hideSectionY;
	private bool showPanelDetailsButtonPointingUpward = true;
	public RectTransform showPanelDetailsButton;

	private static Vector3 zAxis = new Vector3 (0, 0, 1);

	/// <summary>
	/// The flag chooses the target: an upward arrow scrolls to the shown position, and a downward
	/// arrow scrolls back to hideSectionY.
	/// </summary>
	public void showPanelDetailsButtonPressed () {
		if (showPanelDetailsButtonPointingUpward) {
			scrollContent.DOAnchorPosY (showSectionScrollY, 0.5f);
		} else {
			scrollContent.DOAnchorPosY (hideSectionY, 0.5f);
		}
	}


	#region Implementation of IDragHandler
	public void OnDrag(PointerEventData eventData) {
		Debug.Log ("onDrag");
	}
	#endregion Implementation of IDragHandler
	void Update () {
		Vector2 currentScrollContentPos = scrollContent.anchoredPosition;
		// The flag checks make the 0.25 s rotation start only on the frame the threshold is
		// crossed, not again on every frame after it.
		if (currentScrollContentPos.y >= showSectionScrollY && showPanelDetailsButtonPointingUpward) {
			showPanelDetailsButtonPointingUpward = false;
			showPanelDetailsButton.DOLocalRotate (new Vector3 (0, 0, 180), 0.25f);
		} else if (scrollContent.anchoredPosition.y < showSectionScrollY && !showPanelDetailsButtonPointingUpward) {
			showPanelDetailsButtonPointingUpward = true;
			showPanelDetailsButton.DOLocalRotate (new Vector3 (0, 0, 0), 0.25f);
		}
	}
}
