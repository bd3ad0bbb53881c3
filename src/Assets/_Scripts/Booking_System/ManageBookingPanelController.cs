using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;


/// <summary>
/// When there is an reserved booking, this panel allow user change/cancel the booking
/// </summary>
public class ManageBookingPanelController : BasePanelController
{
    ConsultationSceneManager _manager;
    [HideInInspector]
    public BookingManager.Booking consultationBooking;

    public CanvasGroup detailGroup;
    public UnityEngine.UI.Text bookingDateText, timeText, languageText, phoneText;
    public LoadingAnimation loadingIndicator;
    public CustomButton changeBookingbtn;
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (ConsultationSceneManager)manager;
    }
    private void resetPanel(){
        var culture = LocalizationManager.I.currentCulture;
        bookingDateText.text = consultationBooking.startTime.ToString("dd MMM", culture);
        // time
        timeText.text = consultationBooking.startTime.ToString("HH:mm", culture);
        // language
        if (consultationBooking.language.Equals("zh_HK")){
            languageText.text = "廣東話";
        }else if (consultationBooking.language.Equals("zh_CN")){
            languageText.text = "普通话";
        }else{
            // other language truen to English
            languageText.text = "English";
        }
        
        // phone number
        phoneText.text = consultationBooking.contactPhone;
    }

    #region Unicode converion
    /** 转码函数   
    * @param  srcText 需要转码的目标文本
    * @return 返回转码后的文本
    */
    private string UnicodeToString(string srcText)
    {
        if (!srcText.Contains("\\u"))
        {
            return srcText;
        }
        string retStr = $"";
        string tmpStr = srcText;
        int len = srcText.Length / 6;
        for (int i = 0; i <= len - 1; i++)
        {
            string str = "";
            str = tmpStr.Substring(0, 6).Substring(2);
            tmpStr=tmpStr.Substring(6);
            byte[] bytes = new byte[2];
            bytes[ 1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
            bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
            retStr += System.Text.Encoding.Unicode.GetString(bytes);
        }
        return retStr;
    } 
    #endregion
    /// <summary>
    /// Show panel animation
    /// </summary>
    /// <param name="fromPanel">From panel.</param>
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        float duration = 0.50f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, detailGroup.DOFade(1, duration));
        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        seq.Insert(0, detailGroup.DOFade(0, duration));
        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    #region Booking manipulation
    private void cancelReservedBooking()
    {
        BookingManager.I.cancelBooking(consultationBooking.bookingId, DidCancelBooking);
    }

    private void DidCancelBooking(bool isSuccess, string msg)
    {
        Debug.Log("DidCancelBooking: " + isSuccess);
        showLoadingIndicator(false);

        if (isSuccess)
        {
            // 取消请求成功，进入New Booking流程
            // Go to this Consultation Section again, it will be in flow of create new booking
            fireOnActionDoneEvent();
        }
        else
        {
            // at issue, show issue panel reminding user, retry or exit
            TaldeDor.NativePlugin.I.showAlertDialog(string.Empty
                , msg
                , LocalizationManager.I.getVal("cancel")
                , LocalizationManager.I.getVal("retry")
                , (buttonPressed, dummy) =>
                {
                    if (LocalizationManager.I.getVal("retry").Equals(buttonPressed))
                    {
                        showLoadingIndicator(true);
                        cancelReservedBooking();
                    }
                });
        }

    }
    #endregion
    public void didClickChangeButton()
    {
        
        // a confirmation first
        TaldeDor.NativePlugin.I.showAlertDialog(string.Empty
            , LocalizationManager.I.getVal("confirmChangeBookingAlertMsg")
            , LocalizationManager.I.getVal("yesChange")
            , LocalizationManager.I.getVal("noGoBack")
            , (buttonPressed, dummy) =>
            {
                if (LocalizationManager.I.getVal("yesChange").Equals(buttonPressed))
                {
                    showLoadingIndicator(true);
                    cancelReservedBooking();
                }else{
                    showLoadingIndicator(false);
                }
            });
    }


    private void showLoadingIndicator(bool isShow)
    {
        // reset since the loading indicator might be shown again
        DOTween.KillAll(true);

        // this will prevent touch passing to the panelGameObject when loading indicator show
        GetComponent<CanvasGroup>().interactable = !isShow;
        float delaySeconds = 0.15f;
        Sequence seq = DOTween.Sequence();
        if (isShow){
            // set the scale to zero once only
            loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
            loadingIndicator.gameObject.SetActive(true);
        }
        seq.Insert(0, changeBookingbtn.GetComponent<RectTransform>().DOScale(!isShow ? Vector3.one : Vector3.zero, delaySeconds));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(!isShow ? Vector3.zero : Vector3.one, delaySeconds));
        seq.OnComplete(()=> {
            if(!isShow){
                loadingIndicator.gameObject.SetActive(false);
            }
        });
        seq.Play();
    }
}
