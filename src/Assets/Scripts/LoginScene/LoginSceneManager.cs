/*
 * Adds login-specific panel behaviour on top of BaseSceneManager. Finishing the email-sent panel
 * returns to the login panel, each panel change cross-fades two background images, and pressing
 * back on the first panel loads LoginScene again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine.EventSystems;

public class LoginSceneManager : BaseSceneManager {

	public static bool isLoadFromLaunchScene;

	public EmailSentPanelController emailSentPanelController;

	public Image blurBgImg;
	public Image bgImg;

	protected override void onPanelActionDone () {
		if (activePanelController == emailSentPanelController) {
			showPanel((int)ControllingScenePanels.LoginPanel);
		} else {
			base.onPanelActionDone();
		}
	}

	protected override void onPanelWillChange (int fromIndex, int toIndex, Sequence seq) {
		base.onPanelWillChange(fromIndex, toIndex, seq);
		Sequence s = DOTween.Sequence();
		// The activate panel shows the plain background and every other panel shows the blurred
		// one, with both fades running together over half a second.
		if (panelControllers[toIndex] is ActivatePanelController) {
			s.Insert(0, blurBgImg.DOFade(0, 0.5f));
			s.Insert(0, bgImg.DOFade(1, 0.5f));
		} else {
			s.Insert(0, blurBgImg.DOFade(1, 0.5f));
			s.Insert(0, bgImg.DOFade(0, 0.5f));
		}
		s.Play();
	}

	/// <summary>
	/// Cached in a static field, so every back press reuses one delegate.
	/// </summary>
	static TweenCallback loadLoginSceneCallback;
	void backToLoginScene () {
		float time = 0.5f;
		Sequence s = DOTween.Sequence();
		s.OnComplete(loadLoginSceneCallback ?? (loadLoginSceneCallback = ()=>{SceneManager.LoadScene("LoginScene");}));
	}

	 public override void backClicked() {
		// Back only moves between panels when not on the first panel.
		if (activePanelIndex > 0) {
			base.backClicked();
		} else {
			this.backToLoginScene();
		}
    }
}
