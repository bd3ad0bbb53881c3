/*
 * Abstract base for home chart panels. Subclasses supply the panel-to-panel transition sequences.
 * The base class provides fade sequences for the stat and history canvas groups. Each fade is a
 * DOTween sequence holding one alpha tween that starts at time 0 and lasts toggleModeDuration, and
 * it is returned so the caller can combine or control it.
 */
using DG.Tweening;
using UnityEngine;

public abstract class BaseHomeChartPanelController : BaseHomePanelController
{
	public CanvasGroup statGroup;
	public CanvasGroup historyGroup;

    public abstract Sequence showPanel(BaseHomeChartPanelController fromPanel);

    public abstract Sequence leavePanel(BaseHomeChartPanelController toPanel, bool isForward);

	public virtual Sequence showHistoryPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.historyGroup.DOFade(1, toggleModeDuration));
		return seq;
	}
	public virtual Sequence hideHistoryPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.historyGroup.DOFade(0, toggleModeDuration));
		return seq;
	}
	public virtual Sequence showStatPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.statGroup.DOFade(1, toggleModeDuration));
		return seq;
	}
	public virtual Sequence hideStatPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.statGroup.DOFade(0, toggleModeDuration));
		return seq;
	}
}
