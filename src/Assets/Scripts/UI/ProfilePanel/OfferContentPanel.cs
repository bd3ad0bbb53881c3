/*
 * Offer detail panel that waits one canvas width to the right and slides in to anchored x 0 over
 * half a second with an OutQuad ease. It slides back out to the right when it leaves. Its URL
 * opener turns a localization key into the address it opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using AlreDex;

public class OfferContentPanel : BasePanelController {
    public Text redeemCode;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        // Starting at canvasWidth, the same x leavePanel returns it to, makes the first showPanel
        // slide in from the right.
        setObjectX(gameObject, canvasWidth);
    }

	public override Sequence showPanel(BasePanelController fromPanel)
	{
		float duration = 0.5f;
		Sequence mainSeq =  DOTween.Sequence();

        try
        {
            mainSeq.Append(transform.GetComponent<RectTransform>().DOAnchorPosX(0, duration));

		    mainSeq.SetEase(Ease.OutQuad);
        }
        catch(Exception e) 
        { 
            // When an error occurs it is logged, and the sequence is still returned, possibly
            // empty.
            Debug.LogError(e.Message + ", " + e.StackTrace); 
        }

		return mainSeq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
	{
		float duration = 0.5f;

		Sequence mainSeq =  DOTween.Sequence();
		
        mainSeq.Append(transform.DOLocalMoveX(canvasWidth, duration));

		mainSeq.SetEase(Ease.OutQuad);
		return mainSeq;
	}

    public void openURL(string urlKey)
    {
        Application.OpenURL(Singleton<LocalizationManager>.I.getVal(urlKey));
    }
}
