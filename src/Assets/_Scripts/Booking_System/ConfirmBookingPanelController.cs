using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;


/// <summary>
/// confirm booking for phone consultation
/// </summary>
public class ConfirmBookingPanelController : BasePanelController
{
    public BookingDateDisplayBox dateGroup;
    public CanvasGroup detailGroup;

    public UnityEngine.UI.Text bookConsultationbtnText;
    public UnityEngine.UI.Text timeText, languageText, phoneText;
    public CustomButton bookConsultationbtn;

    public GameObject loadingIndicator;
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        detailGroup.alpha = 0f;
        var booking = BookingManager.I.creatingBooking;
        // time
        timeText.text = booking.startTime.ToString("HH:mm");
        // language
        languageText.text = booking.language;

        // phone number
        phoneText.text = booking.contactPhone;

        dateGroup.updateTextContent();
        float duration = 0.50f;
        Sequence seq = DOTween.Sequence();

        if(ControllingSceneManager.panelControllers.IndexOf(fromPanel) > ControllingSceneManager.panelControllers.IndexOf(this)){
            // the booking day box move from left
            setObjectX(dateGroup.gameObject, -canvasWidth);
            seq.Insert(0, dateGroup.GetComponent<RectTransform>().DOAnchorPosX(0, duration));
        }
        seq.Insert(0, detailGroup.DOFade(1, duration));
        seq.Insert(0, bookConsultationbtnText.DOText(LocalizationManager.I.getVal("bookConsultation").ToUpper(), duration));
        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        if(isForward){
            seq.Insert(0, dateGroup.gameObject.GetComponent<RectTransform>().DOAnchorPosX(-canvasWidth, duration));
        }
        seq.Insert(0, detailGroup.DOFade(0, duration));
        seq.Insert(0, bookConsultationbtnText.DOText(LocalizationManager.I.getVal("next").ToUpper(), duration));
        seq.SetEase(Ease.OutCubic);

        return seq;
    }

    public void didClickBookConsultation(){
        // show loading indicator
        Sequence seq = DOTween.Sequence();
        float delaySeconds = 0.15f;
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        seq.Insert(0, bookConsultationbtn.GetComponent<RectTransform>().DOScale(Vector3.zero, delaySeconds));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, delaySeconds));
        seq.Play();

        BookingManager.I.createBooking(bookingDidCreate);
    }


    private void bookingDidCreate(bool success, string msg)
    {
        hideLoadingIndicator();
        if (success)
        {
            fireOnActionDoneEvent();
        }
        else
        {
            // create failed, show alert
            TaldeDor.NativePlugin.I.showAlertDialog(string.Empty
                , LocalizationManager.I.getVal("createConsultationError")
                , LocalizationManager.I.getVal("backToEdit")
                , null
                , (buttonPressed, dummy) =>
                {
                    if(LocalizationManager.I.getVal("backToEdit").Equals(buttonPressed)){
                        // show edit pannel
                        ConsultationSceneManager manager = (ConsultationSceneManager)this.ControllingSceneManager;
                        manager.backClicked();
                    }
                });
        }
    }

    private void hideLoadingIndicator()
    {
        DOTween.KillAll(true);
        float delaySeconds = 0.15f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, bookConsultationbtn.GetComponent<RectTransform>().DOScale(Vector3.one, delaySeconds));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, delaySeconds));
        seq.OnComplete(()=> {
            loadingIndicator.gameObject.SetActive(false);
        });
        seq.Play();
    }
}
