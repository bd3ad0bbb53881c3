/*
 * Offers list panel that waits one canvas width to the left and slides in to anchored x 0 over
 * half a second. On leaving it slides back to the left, the opposite side from the detail panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;

public class OffersListPanel : BasePanelController {
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        this.setObjectX(this.gameObject, -canvasWidth);
    }

	public override Sequence showPanel(BasePanelController fromPanel)
	{
		float duration = 0.5f;
		Sequence mainSeq =  DOTween.Sequence();
		
        mainSeq.Append(GetComponent<RectTransform>().DOAnchorPosX(0, duration) );
		
		mainSeq.SetEase(Ease.OutQuad);
		
		return mainSeq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
	{
		float duration = 0.5f;

		Sequence mainSeq =  DOTween.Sequence();
		
        // This zero-duration step snaps to local x 0, so the exit slide always starts from the
        // centre.
        mainSeq.Append(transform.DOLocalMoveX(0, 0));
        mainSeq.Append(transform.DOLocalMoveX(-canvasWidth, duration));

		mainSeq.SetEase(Ease.OutQuad);

		return mainSeq;
	}


}
