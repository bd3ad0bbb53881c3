/*
 * Runs a consent step in a panel flow. The title, terms, agree toggle and next button start
 * off-screen to the right. They slide in to x 0 one after another when the panel is shown, and
 * slide out when it is left. The show and leave methods return DOTween sequences to the caller.
 * Submitting reports completion through fireOnActionDoneEvent only when the toggle is on.
 * Otherwise it shows a localized error and shakes the toggle.
 */
using UnityEngine;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine.UI;

public class CustomerConsentPanelController : BasePanelController
{

    public Text title;
    public Text term;
    public Toggle agreeToggle;
    public CustomButton nextButton;
    public Text errorMessageText;

    private void Start()
    {
        errorMessageText.text = string.Empty;
        // Starting each element at x 2000 makes the slide to 0 in showPanel come in from the
        // right.
        setObjectX(title.gameObject, 2000);
        setObjectX(term.gameObject, 2000);
        setObjectX(agreeToggle.gameObject, 2000);
        setObjectX(nextButton.gameObject, 2000);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        errorMessageText.text = string.Empty;
        return animationToX(0);
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isFoward)
    {
        errorMessageText.text = string.Empty;
        // Going forward sends the elements out to the left at -2000, and going back sends them to
        // the right at 2000.
        float toX = isFoward?-2000: 2000;
        return animationToX(toX);
    }

    Sequence animationToX(float x)
    {
        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, title.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        // The start times of 0, 0.1, 0.2 and 0.3 seconds, each with a 0.5 second tween, stagger
        // the elements so the whole sequence lasts 0.8 seconds.
        seq.Insert(0.1f, term.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.Insert(0.2f, agreeToggle.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.Insert(0.3f, nextButton.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.SetEase(Ease.OutQuart);
        return seq;
    }

    public void submitForm()
    {
        if (agreeToggle.isOn)
        {
            fireOnActionDoneEvent();
        }
        else
        {
            // Passing true completes every active tween at its end value before the shake starts,
            // so an unfinished slide or an earlier shake cannot leave the toggle part-way.
            DOTween.KillAll(true);
            errorMessageText.text = Singleton<LocalizationManager>.I.getVal("accept_tAndC");
            // Shakes horizontally only, with a strength of 50 units and a vibrato of 10, for 0.5
            // seconds.
            agreeToggle.GetComponent<RectTransform>().DOShakePosition(0.5f, new Vector3(50, 0, 0), 10);
        }
    }

    public void privacyPolicyClicked()
    {
        // Hands the privacy policy address to the platform to open outside the app.
        Application.OpenURL("https://www.insurer.example/privacy-policy");
    }
}
