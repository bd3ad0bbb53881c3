/*
 * First goal-setting panel, offering a choice between losing weight and living healthier. init
 * hides the title and pushes the two buttons a full canvas width off opposite sides. showPanel
 * fades the title in and slides both buttons to x 0; leavePanel reverses this. Each click first
 * tells SetGoalSceneManager which branch was chosen, then fires the action-done event.
 */
using UnityEngine;
using TaldeDor;
using DG.Tweening;
using UnityEngine.UI;
using AlreDex.Utils;

public class SetGoalHomePanelController : BasePanelController
{
    public SetGoalSceneManager _manager;
    public CanvasGroup titleText;
    public CustomButton LoseWeightButton;
    public CustomButton LiveHealthierButton;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        titleText.alpha = 0;
        // The lose-weight button starts off to the right and the live-healthier button off to the
        // left, and leavePanel sends them back the same way.
        setObjectX(LoseWeightButton.gameObject, canvasWidth);
        setObjectX(LiveHealthierButton.gameObject, -canvasWidth);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        float duration = 0.5f;
        // show view
        Sequence seq;
        seq = DOTween.Sequence();
        seq.Insert(0, titleText.DOFade(1, duration));
        seq.Insert(0, LoseWeightButton.GetComponent<RectTransform>().DOAnchorPosX(0, duration).SetEase(Ease.OutExpo));
        seq.Insert(0, LiveHealthierButton.GetComponent<RectTransform>().DOAnchorPosX(0, duration).SetEase(Ease.OutExpo));

        return seq;
    }

    public override Sequence leavePanel(BasePanelController fromPanel, bool isForward)
    {
        float duration = 0.5f;

        Sequence seq;
        seq = DOTween.Sequence();
        seq.Insert(0, titleText.DOFade(0, duration));
        seq.Insert(0, LoseWeightButton.GetComponent<RectTransform>().DOAnchorPosX(canvasWidth, duration).SetEase(Ease.OutExpo));
        seq.Insert(0, LiveHealthierButton.GetComponent<RectTransform>().DOAnchorPosX(-canvasWidth, duration).SetEase(Ease.OutExpo));
        return seq;
    }

    public void didClickLoseWeightButton()
    {
        // The manager is told the branch before the action-done event, so the choice is already
        // recorded when the panel change happens.
        _manager.panelWillChangeToLoseWeight();
        fireOnActionDoneEvent();
    }

    public void didClickLiveHealthierButton()
    {
        _manager.panelWillChangeToLiveHealthier();
        fireOnActionDoneEvent();
    }
}
