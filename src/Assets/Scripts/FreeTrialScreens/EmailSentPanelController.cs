/*
 * Animates the email-sent confirmation panel with DOTween. showPanel resets opacities, then fades
 * in the texts, moves the nav bar and draws the tick icon. leavePanel fades everything out. The
 * two click handlers open a mail link to the configured support address or ask the scene manager
 * to show the login panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AlreDex.Utils;

public class EmailSentPanelController : BasePanelController
{
    public RectTransform navBar;
    public Text titleText;
    public Image successCircleIcon;
    public Image successTickIcon;
    public Text text1;
    public Image backgroundMask;
    public Text backToHomeButtonText;

    /// <summary>
    /// The tick starts at zero fill with full alpha, so showPanel can draw it in. It must run
    /// before the sequence is built.
    /// </summary>
    private void resetPanel()
    {
        setAlpha(text1, 0f);
        setAlpha(titleText, 0f);
        setAlpha(successTickIcon, 1f);
        setAlpha(successCircleIcon, 1f);
        successTickIcon.fillAmount = 0f;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        var duration = .5f;
        var seq = DOTween.Sequence();
        seq.Insert(0, navBar.DOAnchorPosY(200, duration));
        seq.Insert(0, text1.DOFade(1f, duration));
        seq.Insert(0, titleText.DOFade(1f, duration));
        seq.Insert(0, backToHomeButtonText.DOFade(1f, duration));

        // The tick fill starts 0.5s in and lasts 2s. The 2s sequence delay pushes its finish to
        // 4.5s after play.
        seq.Insert(0.5f, successTickIcon.DOFillAmount(1f, 2.0f));
        seq.SetDelay(2f);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var seq = DOTween.Sequence();

        var duration = .5f;

        // The background mask fades only when leaving for the activation panel; for any other
        // target it stays as it is.
        if (toPanel is ActivatePanelController)
        {
            seq.Insert(0, backgroundMask.DOFade(0f, duration));
        }
        seq.Insert(0, text1.DOFade(0f, duration));
        seq.Insert(0, titleText.DOFade(0f, duration));
        seq.Insert(0, backToHomeButtonText.DOFade(0f, duration));
        seq.Insert(0, successCircleIcon.DOFade(0f, duration));
        seq.Insert(0, successTickIcon.DOFade(0f, duration));

        return seq;
    }

    public void didCLickEmail()
    {
        // Builds a mailto link from the support email held in the current system configuration.
        Application.OpenURL("mailto:"+SystemConfigManager.I.currentConfiguration.supportEmail);
    }

    public void didClickBackToHomeButton()
    {
        ControllingSceneManager.showPanel((int)ControllingScenePanels.LoginPanel);
    }
}
