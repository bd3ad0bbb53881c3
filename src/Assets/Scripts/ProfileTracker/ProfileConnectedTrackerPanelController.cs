/*
 * Shows a success tick: each show restores the tick and circle to full opacity with an empty tick,
 * then fills the tick in over half a second, and leaving fades both out. The Done button hands
 * control back to the scene manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProfileConnectedTrackerPanelController : BasePanelController {

	StepsTrackerSceneManager _manager;
	
	public Image successTickImg;
	public RawImage successCircleImg;

	public override void init(BaseSceneManager manager) {
		base.init(manager);
		// The cast throws InvalidCastException unless the manager is a StepsTrackerSceneManager.
		_manager = (StepsTrackerSceneManager)manager;
	}

	void resetPanel() {
        successTickImg.fillAmount = 0;
		setAlpha(successCircleImg, 1);
		setAlpha(successTickImg, 1);
        successTickImg.fillAmount = 0;
    }

	public override Sequence showPanel(BasePanelController fromPanel) {
		// leavePanel fades both images to zero, so without this reset a second showing would stay
		// invisible.
		resetPanel();

        float time = 0.5f;

		Sequence seq = DOTween.Sequence();
        seq.Insert(0f, successTickImg.DOFillAmount(1, time));
        seq.SetEase(Ease.OutCirc);
        return seq;
	}

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
        float time = 0.5f;
        int delay = 0;

		Sequence seq = DOTween.Sequence();
        seq.Insert(0f, successTickImg.DOFade(0, time));
        seq.Insert(0f, successCircleImg.DOFade(0, time));
        seq.SetEase(Ease.OutCirc);
        return seq;
    }

	public void didClickDoneButton() {
		_manager.userDidSetTrackerDone();
	}
}
