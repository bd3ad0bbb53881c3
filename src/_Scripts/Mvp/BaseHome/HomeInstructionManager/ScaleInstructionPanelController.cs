/*
 * Shows and hides an instruction popup. showPanel resets the popup to zero scale and a transparent
 * background, then scales it up and fades the background in together over 0.3 seconds with an
 * elastic ease. leavePanel runs the same two tweens back to zero and deactivates the object when
 * done. showPanel does not activate the GameObject itself, and setInstruction replaces the
 * displayed text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScaleInstructionPanelController : BasePanelController
{
    public Text instructionText;
    public RawImage bg;
    public RectTransform instructionPanelBg;

    public void setInstruction(string instruction)
    {
        instructionText.text = instruction;
    }

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
    }

    #region AnimateTransition
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence sequence = DOTween.Sequence();
        float animDuration = 0.3f;
        sequence.Insert(0, bg.DOFade(0, animDuration));
        sequence.Insert(0, instructionPanelBg.DOScale(0, animDuration));
        sequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        return sequence;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        instructionPanelBg.localScale = Vector3.zero;
        var tmpColor = bg.color;
        tmpColor.a = 0;
        bg.color = tmpColor;
        float animDuration = 0.3f;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, bg.DOFade(1, animDuration));
        sequence.Insert(0, instructionPanelBg.DOScale(1, animDuration));
        sequence.SetEase(Ease.OutElastic);
        return sequence;
    }
    #endregion
}
