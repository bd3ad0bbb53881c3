/*
 * Plays each tracking-status row's animation one after another. If any DNA sample has a completed
 * report, it then fades in a start button. Pressing that button records a tracking event and fades
 * out the enclosing canvas group over half a second. Only then does it load OnboardingScene
 * asynchronously.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultsTrackingStatusPanelController : MonoBehaviour {
	public List<ResultsTrackingStatusController> status;
	public CustomButton startButton;

	// Use this for initialization
	void Start () {
		
	}

	public void showStatusAnimation(System.Action onCompleteAction = null){
		Sequence seq = DOTween.Sequence ();
		foreach (ResultsTrackingStatusController controller in status) {
			// Append chains the rows, so each row's animation starts only after the previous one
			// ends.
			seq.Append (controller.showAnimation ());
		}

		if (isReportComplete ()) {
			startButton.gameObject.SetActive (true);
			// The new CanvasGroup starts fully transparent and fades in over 0.2s after all rows
			// have played.
			CanvasGroup cg = startButton.gameObject.AddComponent<CanvasGroup> ();
			Sequence sqc = DOTween.Sequence ();
			cg.alpha = 0.0f;
			sqc.Insert (0.0f, cg.DOFade (1.0f, 0.2f));
			seq.Append (sqc);
		}
		// The callback runs after the whole sequence, including the button fade when one was
		// added.
		seq.OnComplete (() => {
			if (onCompleteAction != null) {
				onCompleteAction ();
			}
		}).Play ();


	}

	/// <summary>
	/// Returns true if any sample is in ReportComplete, and false for an empty list.
	/// </summary>
	private bool isReportComplete () {
		bool isReportComplete = false;
		foreach (DNASampleStatus sampleStatus in User.I.dnaSampleStatus) {
			if (sampleStatus.state == DNASampleStatus.State.ReportComplete) {
				isReportComplete = true;
			}
		}
		return isReportComplete;
	}



	public void didClickStartNowButton () {
		NativePlugin.I.track ("clicked_started_on_kit_received");

		// The scene load waits for the 0.5s fade to finish.
		CanvasGroup canvasGroup = GetComponentInParent<CanvasGroup> ();
		canvasGroup.DOFade (0f, 0.5f).OnComplete (() => {
			NativePlugin.I.track ("clicked_started_on_kit_received");
			SceneManager.LoadSceneAsync ("OnboardingScene");
		});
	}
}
