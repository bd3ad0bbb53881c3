/*
 * Slides a detail panel in from the right edge of its parent. init, and showPanel when a previous
 * panel exists, park it at the parent's width; showPanel then tweens it to x = 0 and leavePanel
 * tweens it back to that width, each over 0.5 seconds with OutExpo easing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TaldeDor;
using AlreDex;
using AlreDex.Utils;

public class CheckInPanelController : BaseHomeDetailPanelController 
{

	public override void init(BaseHomeSceneManager manager)
	{
		base.init (manager);

		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 targetAnchorPos = rt.anchoredPosition;
		targetAnchorPos.x = transform.parent.GetComponent<RectTransform>().rect.width;
		rt.anchoredPosition = targetAnchorPos;
	}


	public override Sequence showPanel(BaseHomeDetailPanelController fromPanel)
	{
		// set the position
		if (fromPanel != null) 
		{
			// With no previous panel, the current position is kept, so the tween starts from
			// wherever init or the last leave left it.
			RectTransform rt = GetComponent<RectTransform> ();
			Vector2 targetAnchorPos = rt.anchoredPosition;
			targetAnchorPos.x = transform.parent.GetComponent<RectTransform>().rect.width;
			rt.anchoredPosition = targetAnchorPos;
		}


		Sequence showSeq = DOTween.Sequence ();
		
		float duration = 0.5f;

		showSeq.Append (GetComponent<RectTransform> ().DOAnchorPosX (0f, duration));
		showSeq.SetEase (Ease.OutExpo);
		
		return showSeq;
	}
	
	// override this method to get different leave animation
	public override Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward)
	{
		Sequence leaveSeq = DOTween.Sequence ();

		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 targetAnchorPos = rt.anchoredPosition;

		targetAnchorPos.x = transform.parent.GetComponent<RectTransform> ().rect.width;

		float duration = 0.5f;

		// The target is the same whatever isForward is, so the panel always leaves to the right.
		leaveSeq.Append (GetComponent<RectTransform> ().DOAnchorPosX (targetAnchorPos.x, duration));
		leaveSeq.SetEase (Ease.OutExpo);
		return leaveSeq;
	}

	public void gotoFit16Room()
	{
		SceneManager.LoadSceneAsync ("fit16Room");
	}

	public void gotoMissions()
	{
		NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("COMING_SOON"), null, Singleton<LocalizationManager>.I.getVal("confirm"), null);
	}
}
