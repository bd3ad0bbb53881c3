/*
 * Drives the registration scene's page counter, localized title and top navbar as panels change.
 * Back, from the button or the Escape key, moves to the previous panel. On the first panel it
 * instead animates the panel and navbar out and then loads LoginScene.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using UnityEngine.SceneManagement;
using TaldeDor;
using DG.Tweening;

public class RegisterSceneManager : BaseSceneManager {
	public Text pageIndicator;
	public Text titleText;
	public RectTransform topNavbar;
	public static Color BackgroundColor = new Color (0.9f, 0.9f, 0.9f, 1);

	protected override void Awake () {
		base.Awake ();
		// The navbar starts shifted by its own height, which keeps it out of view until
		// animateNavigationPanel moves it.
		Vector2 t = topNavbar.anchoredPosition;
		t.y = topNavbar.sizeDelta.y;
		topNavbar.anchoredPosition = t;
	}
	protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq) {
		base.onPanelWillChange (fromIndex, toIndex, seq);
		// For example, toIndex 1 with 4 panels shows "2 / 4".
		this.pageIndicator.text = (toIndex + 1) + " / " + this.panelControllers.Count;

		switch (toIndex) {
		case 0:
			this.titleText.text = Singleton<LocalizationManager>.I.getVal ("gettingStart");
			break;
		case 1:
			this.titleText.text = Singleton<LocalizationManager>.I.getVal ("tellUsYourselves");
			break;
		case 2:
			this.titleText.text = Singleton<LocalizationManager>.I.getVal ("dietAndExercise");
			break;
		// Every index from 3 upward shares this title.
		default:
			this.titleText.text = Singleton<LocalizationManager>.I.getVal ("mindTitle");
			break;

		}
		animateNavigationPanel (toIndex, fromIndex < toIndex);
	}

	void animateNavigationPanel (int index, bool isForward) {
		float duration = 0.5f;
		Sequence seq = DOTween.Sequence ();
		// The navbar moves to 0 on every panel except the last, where it moves back to its own
		// height.
		seq.Insert (0, topNavbar.GetComponent<RectTransform> ().DOAnchorPosY (index >= this.panelControllers.Count - 1 ? this.topNavbar.sizeDelta.y : 0, duration));
		seq.SetEase(Ease.InOutCubic);
		seq.Play ();
	}

	public override void backClicked () {
		if (activePanelIndex == 0) {
			Debug.Log ("backClicked backToLoginScene");
			backToLoginScene();
		} else {
			Debug.Log ("backClicked activePanelIndex");
			showPanel (activePanelIndex - 1);
		}
	}

	void backToLoginScene() {
		float duration = 0.5f;
		BasePanelController nowController = panelControllers [activePanelIndex];
		// With isFoward false the content slides out to the right, while the navbar moves away at
		// the same moment. LoginScene starts loading only after the sequence completes.
		Sequence seq = nowController.leavePanel (null, false);
		seq.Insert (0, this.topNavbar.DOAnchorPosY (topNavbar.sizeDelta.y, duration)).AppendCallback (()=> {
			SceneManager.LoadSceneAsync ("LoginScene");
		});
		seq.Play ();
	}

	public void TermsOfUseClicked() {
		Application.OpenURL (Singleton<LocalizationManager>.I.getVal ("termsOfServiceURL"));
	}

	public void privacyPolicyClicked() {
		Application.OpenURL (Singleton<LocalizationManager>.I.getVal ("termsOfPrivacyURL"));
	}

	void Update() {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			this.backClicked ();		
		}
	}
}
