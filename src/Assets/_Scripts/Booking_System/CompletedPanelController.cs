using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;



/// <summary>
/// Completed panel for booking phone consultation
/// </summary>
public class CompletedPanelController : BasePanelController
{
    public CanvasGroup textGroup;
    public UnityEngine.UI.Text contactText;
    protected override void Start()
    {
        base.Start();

        textGroup.alpha = 0;
        // set text
        // description
        contactText.text = LocalizationManager.I.getVal("completedBookingContact") + "\n<color=#23AE9F>" + AlreDex.Utils.Singleton<SystemConfigManager>.I.currentConfiguration.supportEmail + "</color>";

    }
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        seq.Insert(0, textGroup.DOFade(1, duration));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController fromPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        seq.Insert(0, textGroup.DOFade(0, duration));
        return seq;
    }

    public void didClickEmail()
    {
        Application.OpenURL("mailto:" + AlreDex.Utils.Singleton<SystemConfigManager>.I.currentConfiguration.supportEmail);
    }
}
