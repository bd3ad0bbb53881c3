/*
 * Manages a history scene whose selection bar switches panels by index. Each switch also recolours
 * the top bar title and back button to match the index. Back unloads the HistoryDetailScene.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex;
using MivaVik;

public class LogHistorySceneManager : BaseSceneManager {
	public LogHistorySelectionBarController selectionBarController;
	public Transform wholePage;
	public Text topBarTitle;
	public Image topBarBackBtn;

	protected override void Awake() {
		base.Awake ();
		BaseHomeSceneManager homeManager = GameObject.FindObjectOfType<BaseHomeSceneManager>();
		if (homeManager != null) {
		}
	}

	public void userDidSelectBar(int index) {
		selectionBarController.setSelection(index);
		showPanel(index);

		// Indexes 1 and 2 each get their own colour; 0 and any other index fall through to the
		// third colour.
		if (index == 1) {
			topBarTitle.color = new Color(35.0f / 255.0f, 113f / 255.0f, 180f / 255.0f);
			topBarBackBtn.color = new Color(35.0f / 255.0f, 113f / 255.0f, 180f / 255.0f);
		} else if (index == 2) {
			topBarTitle.color = new Color(238f / 255.0f, 65f / 255.0f, 127f / 255.0f);
			topBarBackBtn.color = new Color(238f / 255.0f, 65f / 255.0f, 127f / 255.0f);
		} else {
			topBarTitle.color = new Color(202f / 255.0f, 41f / 255.0f, 38f / 255.0f);
			topBarBackBtn.color = new Color(202f / 255.0f, 41f / 255.0f, 38f / 255.0f);
		}
	}

	public override void backClicked() {
		// Unloads by scene name asynchronously and returns without waiting for the unload to
		// finish.
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync ("HistoryDetailScene");
	}

}
