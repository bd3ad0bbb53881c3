/*
 * Fills a consultation chat text from a localized intro template that names the selected coach. It
 * fades that text in and out with DOTween sequences when the panel is shown or left. The book
 * button is reported through the base panel's action-done event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PhoneConsultationPanelController : BasePanelController
{
    public Text chatBoxText;
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (ConsultationSceneManager)manager;
    }

    protected override void Start()
    {
        base.Start();
        // The coach's display name is looked up under the key formed from the selected coach plus
        // "_name", then inserted into the intro template's format placeholder.
        chatBoxText.text = string.Format(AlreDex.Utils.Singleton<LocalizationManager>.I.getVal("haventBookedIntro"), AlreDex.Utils.Singleton<LocalizationManager>.I.getVal(User.I.selectedCoach + "_name"));
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // A zero-duration fade sets alpha to 0 at once, so the text starts hidden before the
        // sequence fades it to full.
        chatBoxText.DOFade(0.0f, 0.0f);
        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0.0f, chatBoxText.DOFade(1.0f, duration));

        if (fromPanel != null)
        {
            // When arriving from another panel, the fade waits one second; with no previous panel
            // it starts immediately.
            seq.SetDelay(1.0f);
        }
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.5f;
        seq.Insert(0.0f, chatBoxText.DOFade(0.0f, duration));
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }

    public void didClickBookConsultationButton(){
        fireOnActionDoneEvent();
    }
    private ConsultationSceneManager _manager;
}
