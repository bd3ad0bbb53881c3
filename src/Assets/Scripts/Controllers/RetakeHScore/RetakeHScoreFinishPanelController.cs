/*
 * Shows the outcome of a score retake. showPanel first makes the text and both indicator groups
 * transparent. It then calls showHScore, which compares the current score with the newest entry of
 * the loaded history and picks the improve or decrease message. A 0.2-second fade reveals the text
 * and only the matching group, while leavePanel fades all three out together.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class RetakeHScoreFinishPanelController : BasePanelController {
	private CanvasGroup canvasGroup;
	public CustomButton nextButton;
	public CanvasGroup improveCanvas;
	public CanvasGroup decreaseCanvas;
	public Text finishPanelText;
	bool isIncrease = true;
	
	private void showHScore()
	{
		float diff = 0.0f;
		// Reset on every show so a previous result cannot leak in; with no history, diff stays 0
		// and the improve message is used.
		isIncrease = true;
		List<HScoreHistory> history = HScoreManager.I.lastLoadedHScoreHistory;
		Debug.Log ("his: " + (history != null ? history.Count : 0));
		if(history != null && history.Count > 0){
			float previous = history[history.Count - 1].hScore;
			diff = HScoreManager.I.currentHScore.hScore - previous;
			Debug.Log("h score diff: " + diff);
			// A zero difference counts as an improvement.
			isIncrease = diff >= 0.0f;
		}

		canvasGroup = GetComponent<CanvasGroup> ();
		string text = LocalizationManager.I.getVal("retakeReportDecrease");
		if(isIncrease){
			text = LocalizationManager.I.getVal("retakeReportImprove");
		}

		// The localized text needs a {0} slot; N0 rounds to a whole number, so a drop from 72 to
		// 70.6 shows as -1.
		finishPanelText.text = string.Format(text, diff.ToString("N0"));
	}


	public override Sequence showPanel(BasePanelController fromPanel)
	{
		setAlpha(finishPanelText, 0.0f);
		setAlpha(improveCanvas, 0.0f);
		setAlpha(decreaseCanvas, 0.0f);

		showHScore ();
		float duration = 0.2f;
		Sequence seq = DOTween.Sequence ();
		seq.Insert (0.0f, finishPanelText.DOFade (1.0f, duration));
		seq.Insert (0.0f, improveCanvas.DOFade (isIncrease ? 1.0f : 0.0f, duration));
		seq.Insert (0.0f, decreaseCanvas.DOFade (isIncrease ? 0.0f : 1.0f, duration));

		return seq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward){
		Debug.Log ("register getting start show panel: " + canvasWidth);
		float duration = 0.2f;

		Sequence seq = DOTween.Sequence ();
		seq.Insert (0.0f, finishPanelText.DOFade (0.0f, duration));
		seq.Insert (0.0f, improveCanvas.DOFade (0.0f, duration));
		seq.Insert (0.0f, decreaseCanvas.DOFade (0.0f, duration));

		return seq;
	}
}
