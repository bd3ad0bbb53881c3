using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

/// <summary>
/// Consultation success panel controller.
/// </summary>
public class ConsultationSuccessPanelController : BasePanelController
{
    /// <summary>
    /// The text and backbtn group.
    /// </summary>
    public CanvasGroup textAndBackbtnGroup;
    /// <summary>
    /// The success text.
    /// </summary>
    public UnityEngine.UI.Text successText;
    private ConsultationSceneManager _manager;
    /// <summary>
    /// Init the specified manager.
    /// </summary>
    /// <param name="manager">Manager.</param>
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (ConsultationSceneManager)manager;
        successText.text = string.Format(LocalizationManager.I.getVal("bookSuccess"), LocalizationManager.I.getVal(User.I.selectedCoach+"_name"));
    }
    /// <summary>
    /// Show the specified fromPanel.
    /// </summary>
    /// <param name="fromPanel">From panel.</param>
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        textAndBackbtnGroup.alpha = 0;
        float duration = 0.50f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, textAndBackbtnGroup.DOFade(1, duration));
        seq.SetDelay(0.30f);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        //animation
        seq.Insert(0, textAndBackbtnGroup.DOFade(0, duration));
        return seq;
    }

    public void didClickBackToHomeButton()
    {
        _manager.backToLoadingPanel();
    }
}
