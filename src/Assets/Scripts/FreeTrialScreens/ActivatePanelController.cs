/*
 * Slide-and-fade transitions for the activation panel, built as DOTween sequences. init puts both
 * buttons off-screen on opposite sides, sets the canvas group's starting opacity, and hides the
 * overlay and nav bar. showPanel and leavePanel return sequences that move the buttons in or out
 * and fade the title and logo. toRegisterScene runs its own exit animation and then loads the
 * register scene. toLoginPanel only raises the base class's action-done event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AlreDex.Utils;

/**
 * Controller for Activate Panel
 */
public class ActivatePanelController : BasePanelController
{
    public RectTransform signupButton;
    public RectTransform registerButton;
    public Text titleText;
    public Image logo;
    public GameObject navBar;
    public Image backgroundOverlay;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Calls the base init first, so canvasWidth and the set helpers can be used to push the signup
    /// button one canvas width left and the register button one canvas width right.
    /// </summary>
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        setObjectX(signupButton, -canvasWidth);
        setObjectX(registerButton, canvasWidth);
        setAlpha(backgroundOverlay, 0f);
        setObjectY(navBar.gameObject, 200);
        setAlpha(titleText, 1f);
        setAlpha(logo, 1f);
        backgroundOverlay.gameObject.SetActive(false);
        navBar.gameObject.gameObject.SetActive(false);
        // Reads the launch-scene flag once and then clears it. Only the first init after the
        // launch scene starts fully visible; every later init starts at alpha 0.
        canvasGroup.alpha = LoginSceneManager.isLoadFromLaunchScene ? 1 : 0;
        LoginSceneManager.isLoadFromLaunchScene = false;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var duration = 0.15f;
        var seq = DOTween.Sequence();

        var delay = 0f;

        // When the canvas starts hidden, it fades in first and the title, logo and register button
        // wait for it. Example: canvas fades 0–0.15s, then the other three animate 0.15–0.3s. The
        // signup button always starts at 0.
        if (canvasGroup.alpha == 0f)
        {
            seq.Insert(0, canvasGroup.DOFade(1f, duration));
            delay = duration;
        }
        seq.Insert(0, signupButton.DOAnchorPosX(0, duration));
        seq.Insert(delay, titleText.DOFade(1f, duration));
        seq.Insert(delay, logo.DOFade(1f, duration));

        seq.Insert(delay, registerButton.DOAnchorPosX(0, duration));

		// A 0.2s delay before the whole sequence applies only when arriving from another panel.
		if (fromPanel != null)
			seq.SetDelay(0.2f);

		return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        // The overlay and nav bar are switched on before the exit tweens, so they are already
        // active while this panel animates out.
        backgroundOverlay.gameObject.SetActive(true);
        navBar.gameObject.gameObject.SetActive(true);

        var seq = DOTween.Sequence();
        var duration = 0.15f;
        seq.Insert(0, signupButton.DOAnchorPosX(-canvasWidth, duration));
        seq.Insert(0, titleText.DOFade(0f, duration));
        seq.Insert(0, logo.DOFade(0f, duration));
        seq.Insert(0, registerButton.DOAnchorPosX(canvasWidth, duration));

        return seq;
    }

    public void toRegisterScene()
    {
        var mySequence = DOTween.Sequence();

        var duration = 0.15f;

        mySequence.Insert(0, signupButton.DOAnchorPosX(-canvasWidth, duration));
        mySequence.Insert(0, registerButton.DOAnchorPosX(canvasWidth, duration));
        // The canvas fade starts once the 0.15s slide ends, and the appended callback runs after
        // it. The scene load therefore begins at about 0.35s.
        mySequence.Insert(duration, canvasGroup.DOFade(0, 0.2f));
        mySequence.AppendCallback(() =>
        {
            SceneManager.LoadSceneAsync ("RegisterScene");
        });
        mySequence.Play ();
    }

	public void toLoginPanel()
	{
		fireOnActionDoneEvent ();
	}

	/// <summary>
	/// A 0.2s OutExpo slide of both buttons off-screen that logs when it completes.
	/// </summary>
	private Sequence getToLoginPanelSequence()
	{
		Sequence sq = DOTween.Sequence();
		var duration = 0.2f;
		sq.Insert(0, signupButton.DOAnchorPosX(-canvasWidth, duration));
		sq.Insert(0, registerButton.DOAnchorPosX(canvasWidth, duration));
		sq.SetEase (Ease.OutExpo);
		sq.OnComplete(() =>
			{
				Debug.Log ("Activation Panel leave done");
			});
		
		return sq;
	}
}
