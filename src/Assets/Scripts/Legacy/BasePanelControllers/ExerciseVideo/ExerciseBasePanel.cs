/*
 * Gives the exercise panels a shared horizontal slide. Showing jumps the panel one canvas width to
 * the right and eases it to 0 over 0.5 seconds; leaving snaps it to local x 0 and eases it one
 * canvas width to the left.
 */
using UnityEngine;
using DG.Tweening;

public class ExerciseBasePanel : BasePanelController
{
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        setObjectX(gameObject, canvasWidth);
        float animTime = 0.5f;
        Sequence mSequence = DOTween.Sequence();
        mSequence.Append(GetComponent<RectTransform>().DOAnchorPosX(0, animTime));
        mSequence.SetEase(Ease.OutCubic);
        return mSequence;

    }
    
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float animTime = 0.5f;
        Sequence mSequence = DOTween.Sequence();
        // A zero-length move puts the panel at 0 before the slide, so it always leaves from the
        // same place. This uses local position, while showPanel uses anchored position.
        mSequence.Append(transform.DOLocalMoveX(0, 0));
        mSequence.Append(transform.DOLocalMoveX(-canvasWidth, animTime));
        mSequence.SetEase(Ease.OutCubic);
        return mSequence;
    }
}
