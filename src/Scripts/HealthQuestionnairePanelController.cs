/*
 * Runs a questionnaire step whose scroll view and next button slide together, to x 0 when shown
 * and off-screen when left. Clicking next reports completion with no checks on the answers.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HealthQuestionnairePanelController : BasePanelController
{
    public ScrollRect scrollRect;
    public CustomButton nextButton;
    public GameObject loadingIndicator;

    private void Start()
    {

    }

    protected override void Update()
    {
        base.Update();
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        return animationAllFieldToX(0);
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isFoward)
    {
        Debug.Log("leavePanel");
        // Forward exits go left to -2000 and backward exits go right to 2000.
        return animationAllFieldToX(isFoward ? -2000 : 2000);
    }

    Sequence animationAllFieldToX(float x)
    {
        Sequence seq = DOTween.Sequence();

        float duration = 0.5f;
        // Both tweens are inserted at time 0, so the two elements move in step over 0.5 seconds.
        seq.Insert(0, scrollRect.gameObject.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.Insert(0, nextButton.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.SetEase(Ease.OutQuart);
        return seq;
    }

    public void didClickNextButton()
    {
        Debug.Log("didClickNextButton");
        fireOnActionDoneEvent();
    }
}
