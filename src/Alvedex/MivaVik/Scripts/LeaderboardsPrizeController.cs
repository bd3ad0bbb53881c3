/*
 * Keeps a leaderboard prize panel parked at x = canvasWidth and shows only the prize list that
 * matches the current app language. On show it slides to x = 0, and on leave it slides back to
 * canvasWidth, each over 0.3 seconds.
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
public class LeaderboardsPrizeController : BasePanelController {

	public GameObject prizeListEn;
	public GameObject prizeListTra;
	public GameObject prizeListSim;
	
	public override void init (BaseSceneManager manager) {
		base.init(manager);
		// Starting at canvasWidth gives the showPanel slide to 0 a starting point.
		setObjectX(gameObject, canvasWidth);

		// At most one list is turned on; any language other than these three leaves all three
		// hidden.
		prizeListEn.SetActive(LocalizationManager.I.currentLanguage.Equals(AppLanguage.English));
		prizeListTra.SetActive(LocalizationManager.I.currentLanguage.Equals(AppLanguage.TraditionalChinese));
		prizeListSim.SetActive(LocalizationManager.I.currentLanguage.Equals(AppLanguage.SimplifiedChinese));
	}

	public override Sequence showPanel(BasePanelController fromPanel) {
		Sequence resultSequence = DOTween.Sequence();

		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(0, 0.3f));

		return resultSequence;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
		Sequence resultSequence = DOTween.Sequence();
		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(canvasWidth, 0.3f));
		return resultSequence;
	}
}
