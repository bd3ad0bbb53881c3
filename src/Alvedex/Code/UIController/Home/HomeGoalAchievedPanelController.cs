/*
 * Shows a "goal achieved" panel each time its GameObject is enabled. resetPanel sets the
 * background fully transparent, moves the card off-screen below, and writes a gain or lose message
 * from the user's goal data. showPanel then fades the background in while the card slides up to
 * its resting position. Both buttons run the same hide animation. That animation deactivates the
 * GameObject when it finishes, so the next enable starts again from the reset state.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using AlreDex;
using AlreDex.Utils;
using AlreDex.UI;

public class HomeGoalAchievedPanelController : BasePanelController
{
    public Text goalAchievedText;
    public RawImage bgImg;
    public RectTransform weightGoalAchievedRT;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
    }

    private void resetPanel()
    {
        // A zero duration applies the start values at once, so the panel never shows stale
        // positions before the slide-in.
        this.bgImg.DOFade(0, 0);
        // -1980 puts the card below the visible area; hidePanelAnimation returns it to this same
        // offset.
        weightGoalAchievedRT.DOAnchorPosY(-1980, 0);

        var goalWeight = Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit);
        var weight = Helper.convertToSelectedWeightUnit(User.I.goalData.weight, User.I.goalData.weightUnit);
        // Both weights are converted to the selected unit first, so the difference is in one unit;
        // e.g. goal 60 and weight 65 give 5.
        var weightChange = Mathf.Abs(goalWeight - weight);
        var wk = User.I.goalData.reachWeek;
        var unit = Helper.getSelectedWeightUnitLocalizedText();
        // A goal above the current weight chooses the gain message, otherwise the lose message;
        // equal weights get the lose message with a change of 0.
        if (goalWeight > weight)
            this.goalAchievedText.text = string.Format(LocalizationManager.I.getVal("gainWeightUnitGoalAchieved"), weightChange + unit, wk);
        else
            this.goalAchievedText.text = string.Format(LocalizationManager.I.getVal("loseWeightUnitGoalAchieved"), weightChange + unit, wk);


    }

    private void OnEnable()
    {
        resetPanel();
        showPanel(null);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        float duration = 0.5f;
        Sequence ss = DOTween.Sequence();
        ss.Insert(0, bgImg.DOFade(1, duration));
        ss.Insert(0, weightGoalAchievedRT.DOAnchorPosY(0, duration));
        ss.SetEase(Ease.OutCubic);
        return ss;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        return hidePanelAnimation();
    }

    private Sequence hidePanelAnimation()
    {
        Sequence ss = DOTween.Sequence();
        float duration = 0.5f;
        ss.Insert(0, bgImg.DOFade(0, duration));
        ss.Insert(0, weightGoalAchievedRT.DOAnchorPosY(-1980, duration));
        ss.SetEase(Ease.OutElastic);
        // Deactivating on completion lets OnEnable reset and replay the panel the next time it is
        // shown.
        ss.OnComplete(() =>
        {
            this.gameObject.SetActive(false);
        });
        return ss;
    }

    public void didClickNewGoalButton()
    {
        Sequence s = hidePanelAnimation();
        s.Play();
    }

    public void didClickSkipButton()
    {
        Sequence s = hidePanelAnimation();
        s.Play();
    }
}
