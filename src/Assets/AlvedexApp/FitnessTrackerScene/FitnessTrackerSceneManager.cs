/*
 * Shifts the top navigation bar up by its own height at start, then on the first panel change
 * (fromIndex -1) appends a 0.2-second slide back to Y 0 onto the shared transition sequence.
 */
using DG.Tweening;
using AlreDex;
using UnityEngine;
using UnityEngine.UI;

public class FitnessTrackerSceneManager : BaseSceneManager
{
	public GameObject topNavGroup;

	protected override void Start()
	{
		base.Start();
		Vector2 pos = topNavGroup.GetComponent<RectTransform>().anchoredPosition;
		// Using the rect height makes the offset match the bar's actual size.
		pos.y = topNavGroup.GetComponent<RectTransform>().rect.height;
		topNavGroup.GetComponent<RectTransform>().anchoredPosition = pos;
	}

	protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
	{
		base.onPanelWillChange(fromIndex, toIndex, seq);

		if (fromIndex == -1)
		{
			//first time load
			float dur = 0.2f;
			Sequence topNavSeq = DOTween.Sequence();
			topNavSeq.Insert(0f, topNavGroup.GetComponent<RectTransform>().DOAnchorPosY(0f, dur));
			seq.Append(topNavSeq);
		}
	}
}
