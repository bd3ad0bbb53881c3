/*
 * Shows a confirmation panel filled with the current user's name, email and kit code, and offers a
 * support email link and a move to the tracking scene. showPanel and leavePanel return DOTween
 * sequences built by animationToX that slide the panel horizontally.
 */
using UnityEngine;
using DG.Tweening;
using TaldeDor;
using UnityEngine.SceneManagement;
using AlreDex.Utils;

[RequireComponent(typeof(CanvasGroup))]
public class ThankyouPanelController : BasePanelController
{

    public UnityEngine.UI.Text nameLabel;
    public UnityEngine.UI.Text emailLabel;
    public UnityEngine.UI.Text barcodeLabel;

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        if (nameLabel != null)
        {
            // Last name comes before first name.
            nameLabel.text = User.I.lastname+" "+User.I.firstname;
        }
        if (emailLabel != null)
        {
            emailLabel.text = User.I.email;
        }
        if (barcodeLabel != null)
        {
            barcodeLabel.text = User.I.kitcode;
        }


		// The panel is placed one canvas width to the right and then slides to x 0.
		Vector2 targetPos = GetComponent<RectTransform>().anchoredPosition;
        targetPos.x = canvasWidth;
        GetComponent<RectTransform>().anchoredPosition = targetPos;

        return animationToX(0);
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isFoward)
    {
        // Moving forward exits to the left (-2000), and moving back exits to the right (+2000).
        return animationToX(isFoward?-2000:2000);
    }

    private Sequence animationToX(float x)
    {
		float duration = 0.5f;
        var tween = DOTween.Sequence();
        tween.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        return tween;

    }

    public void emailButtonClicked()
    {
		Application.OpenURL("mailto:" + Singleton<SystemConfigManager>.I.currentConfiguration.supportEmail);
    }

    public void gotoTrackingScene()
    {
        float duration = 1f;
        var tween = DOTween.Sequence();
        // The whole panel fades out over one second, and only then does ResultsTrackingScene start
        // loading.
        tween.Insert(0, GetComponent<CanvasGroup>().DOFade(0, duration));
        tween.AppendCallback(() =>
        {
            SceneManager.LoadSceneAsync("ResultsTrackingScene");
        });
        tween.Play();
    }
}
