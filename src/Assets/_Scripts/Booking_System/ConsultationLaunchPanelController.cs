using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;


/// <summary>
/// Loading panel while load check booking status on backend
/// </summary>
public class ConsultationLaunchPanelController : BasePanelController {
    ConsultationSceneManager manager;
    public ManageBookingPanelController manageBookingPanel;
    /// <summary>
    /// loading title
    /// </summary>
    public UnityEngine.UI.Text statusText;

    /// <summary>
    /// Init or bookking system with the given manager delegate
    /// </summary>
    /// <param name="manager">Manager.</param>
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        this.manager = (ConsultationSceneManager)manager;
    }

    protected override void Start()
    {
        base.Start();
        // init the opacity to 0
        Color titleColor = statusText.color;
        titleColor.a = 0;
        statusText.color = titleColor;

    }
    /// <summary>
    /// Show and start the animation
    /// </summary>
    /// <param name="fromPanel">From panel.</param>
    public override DG.Tweening.Sequence showPanel(BasePanelController fromPanel)
    {
        // show animation for textGroup
        float duration = 0.50f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, statusText.DOFade(1, duration));
        seq.SetEase(Ease.OutBounce);
        seq.OnComplete(() => {
            BookingManager.I.getReservedBooking(onBookingLoaded);
        });
        return seq;
    }

    private void onBookingLoaded(bool succss, string msg, BookingManager.Booking reservedBooking){

        if(!succss){
            // the booking could not be looked up: say so, rather than offer a new booking
            statusText.text = LocalizationManager.I.getVal("connectToServerFail");
        }else if(reservedBooking == null){
            // no reserve
            manager.toOpenBookingPanels();
        }else{
            // compare with current time
            if(DateTime.Compare(reservedBooking.startTime, DateTime.Now) > 0){
                // show the reserved booking info
                manageBookingPanel.consultationBooking = reservedBooking;
                manager.toBookedBookingPanels();
            }else{
                // the booking is end, show the completed message
                manager.toCompletedBookingPanels();
            }
        }
    }

    /// <summary>
    /// Leave with animation
    /// </summary>
    /// <param name="toPanel">To panel.</param>
    /// <param name="isForward">If set to <c>true</c> is forward.</param>
    public override DG.Tweening.Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.50f;
        seq.Insert(0, statusText.DOFade(0, duration));
        return seq;
    }
}
