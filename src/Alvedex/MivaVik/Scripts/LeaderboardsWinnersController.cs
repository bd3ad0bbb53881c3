/*
 * Shows a winners leaderboard panel of ten placeholder rows, ranked 1 to 10, with "???" for each
 * name and points value. init places the panel one canvas width to the right. showPanel slides it
 * to x = 0 over 0.3 seconds, and leavePanel slides it off to one side. Start hides the row
 * template, builds the rows and sizes the parent layout to fit them.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using AlreDex;
using AlreDex.Utils;
using System;
using BestHTTP;
using SimpleJSON;
using MivaVik;

[System.Serializable]
public class LeaderboardsWinnersController : BasePanelController {

	public GameObject playerPrefab;
	public RectTransform container;

	#region Public Function

	public override void init (BaseSceneManager manager) {
		base.init(manager);
		// Starts off-screen to the right so that showPanel's tween slides it into view.
		setObjectX(gameObject, canvasWidth);
	}

	protected override void Start () {
		base.Start();
		
		// The template stays inactive in the scene, and each clone is activated on its own.
		playerPrefab.gameObject.SetActive(false);

		refreshUI();
	}
	
	public override Sequence showPanel(BasePanelController fromPanel) {
		Sequence resultSequence = DOTween.Sequence();

		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(0, 0.3f));

		return resultSequence;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
		Sequence resultSequence = DOTween.Sequence();
		// It leaves to the right when the next panel is a LeaderboardsPlayerController and to the
		// left for any other panel.
		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX((toPanel is LeaderboardsPlayerController) ? canvasWidth : -canvasWidth, 0.3f));
		return resultSequence;
	}

	#endregion

	#region Private Function

	void refreshUI() {
		// Rows are added to the container and none are removed first, so each call adds another
		// ten; here it is called only from Start.
		for (var i = 1; i <= 10; i++) {

			var newPlayer = Instantiate(playerPrefab);
			newPlayer.gameObject.SetActive(true);
			
			newPlayer.transform.SetParent(container, false);
			newPlayer.transform.localScale = Vector3.one;
			LeaderboardPlayerItemController controller = newPlayer.GetComponent<LeaderboardPlayerItemController>();
			controller.nameText.text = "???";
			controller.rankText.text = i.ToString();
			controller.pointsText.text = "???";
			newPlayer.gameObject.name = i.ToString();

			newPlayer.gameObject.SetActive(true);
		}

		LayoutElement currentLayout = GetComponentInParent<LayoutElement>();
		// Fixes the parent's height to ten template rows, so a row height of 80 gives 800. The
		// minimum height and the rect height are set to the same value so the layout keeps exactly
		// that space.
		currentLayout.preferredHeight = playerPrefab.GetComponent<LayoutElement>().preferredHeight*10;
		currentLayout.minHeight = currentLayout.preferredHeight;
		
		Vector2 currentSizeDelta = currentLayout.GetComponent<RectTransform>().sizeDelta;
		currentSizeDelta.y = currentLayout.minHeight;
		currentLayout.GetComponent<RectTransform>().sizeDelta = currentSizeDelta;
	}

	#endregion
}
