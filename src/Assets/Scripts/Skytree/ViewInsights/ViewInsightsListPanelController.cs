/*
 * Fades the panel's content group in when it is shown and out when it is left, using short DOTween
 * sequences the caller can play or chain. A star button click stores the chosen section index on
 * the scene manager and then raises the base panel's action-done event, so the manager already
 * holds the selection when it reacts.
 */
using UnityEngine;
using DG.Tweening;

public class ViewInsightsListPanelController : BasePanelController {
	ViewInsightsSceneManager _manager;
	public CanvasGroup content;

	public override void init (BaseSceneManager manager)
	{
		base.init (manager);
		// The cast throws if the panel is initialised with another manager type.
		// didClickStarButton relies on this reference.
		_manager = (ViewInsightsSceneManager)manager;
	}

	public override Sequence showPanel (BasePanelController fromPanel)
	{
		// Alpha is reset to zero first so the fade always starts from invisible, even if an
		// earlier leave tween did not finish.
		content.alpha = 0;

		float duration = 0.2f;

		Sequence seq = DOTween.Sequence ();

		seq.Insert (0, content.DOFade(1,duration));

		return seq;
	}

	public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
	{
		float duration = 0.2f;

		Sequence seq = DOTween.Sequence ();
		seq.Insert(0,content.DOFade(0,duration));

		return seq;
	}

	public void didClickStarButton(int index) {
		_manager.selectedStarSectionIndex = index;

		fireOnActionDoneEvent ();
	}
}
