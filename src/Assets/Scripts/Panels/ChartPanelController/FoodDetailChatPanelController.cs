/*
 * Panel controller whose transitions return empty DOTween sequences, so showing or leaving it runs
 * no tween. It holds serialized references to pros and cons scroll views, their comment box lists
 * and template boxes.
 */
using DG.Tweening;
using AlreDex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class FoodDetailChatPanelController : BasePanelController
{
    public GameObject prosScrollView;
    public List<CommentBox> prosCommentItems;
    public CommentBox sampleProsCommentItem;

    public GameObject consImagesScrollView;
    public List<CommentBox> consCommentItems;
    public CommentBox sampleConsCommentItem;

    private int mealKcalCount = 3555;
    private int ratingNumber = 3;
    private int prosCommentCnt = 5;
    private int consCommentCnt = 6;

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        float animTime = 1f;
        Sequence seq = DOTween.Sequence();

        return seq;
    }

    /// <summary>
    /// Ignores both the target panel and the direction; nothing is inserted into the returned
    /// sequence.
    /// </summary>
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();

        return seq;
    }
}
