using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;

public class CalendarPanelController : BasePanelController
{
    public KCalendar kCalendar;
    public BookingTimeSlotList bookingTimeSlotList;
    public RegisterOptionsFieldController languageField;
    public CustomButton nextButton;
    public CanvasGroup timeSlotCanvas;
    public CanvasGroup languageCanvas;
    public LoadingAnimation loadingIndicator;
    public LoadingAnimation timeslotLoadingIndicator;
    Sequence loadingSeq;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        timeslotLoadingIndicator.gameObject.SetActive(false);
        nextButton.interactable = bookingTimeSlotList.selectedCode != null;
        kCalendar.UserDidSelectDate += KCalendar_UserDidSelectDate;
        bookingTimeSlotList.GetComponent<Dropdown>().onValueChanged.AddListener((int v) => 
        {
            Debug.Log("selected " + v);
            nextButton.interactable = bookingTimeSlotList.selectedCode != null;
        });
    }

    private void KCalendar_UserDidSelectDate(DateTime date)
	{
        timeslotLoadingIndicator.gameObject.SetActive(true);
        bookingTimeSlotList.GetComponent<Dropdown>().interactable = false;
        bookingTimeSlotList.updateAvaliableTimeslot(new List<BookingManager.BookingTimeSlot>());
        nextButton.interactable = false;
        bookingTimeSlotList.GetComponent<Dropdown>().RefreshShownValue();

        timeslotLoadingIndicator.gameObject.SetActive(true);
        BookingManager.I.getAvaialableTimeslots(date, (success, timeslots) =>
        {
            timeslotLoadingIndicator.gameObject.SetActive(false);
            bookingTimeSlotList.GetComponent<Dropdown>().interactable = true;
            bookingTimeSlotList.updateAvaliableTimeslot(timeslots);
        });
    }

    private void resetPanel()
    {
        timeSlotCanvas.alpha = languageCanvas.alpha = 0;
        kCalendar.UserDidSelectDate += ((DateTime obj) =>
        {
            userDidSelectDate(obj);
            BookingManager.I.creatingBooking.startTime =  obj;
        });
        nextButton.interactable = bookingTimeSlotList.selectedCode != null;
    }
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();

        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, timeSlotCanvas.DOFade(1, duration));
        seq.Insert(0, languageCanvas.DOFade(1, duration));
        seq.SetDelay(0.5f);
        seq.SetEase(Ease.OutBounce);
        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, timeSlotCanvas.DOFade(0, duration));
        seq.Insert(0, languageCanvas.DOFade(0, duration));
        seq.SetEase(Ease.OutBounce);
        return seq;
    }

    private void loadAvailableDates()
    {
        // show the days with bookin
        kCalendar.updateCalendar();
    }

    private void userDidSelectDate(DateTime selectedDate)
    {
#if DEBUG_VERBOSE
        Debug.Log("user selected date: " + selectedDate.ToShortDateString());
#endif
    }

    public void didClickNextButton()
    {
        showLoadingIndicator(true);
        // create a new booking and pass the new value before we move to next panel
        BookingManager.Booking newbooking = new BookingManager.Booking();
        // timeslot
        newbooking.startTime = AlreDex.Helper.UnixTimeStampToDateTime(bookingTimeSlotList.selectedCode.startUnixTime).ToLocalTime();
        newbooking.endTime = AlreDex.Helper.UnixTimeStampToDateTime(bookingTimeSlotList.selectedCode.endUnixTime).ToLocalTime();
        // language
        newbooking.language = languageField.getValue().ToString();
        //phone number
        newbooking.contactPhone = User.I.phone;
        // selected coach
        newbooking.note = User.I.selectedCoach;
        Debug.Log("note: " + newbooking.note);
        // add the new value back to singleton manager
        BookingManager.I.creatingBooking = newbooking;
        BookingManager.I.createBooking(bookingDidCreate);
    }


    private void bookingDidCreate(bool success, string msg)
    {
        showLoadingIndicator(false);
        if (success)
        {
            TaldeDor.NativePlugin.I.track("consultation_booked", null);
            fireOnActionDoneEvent();
        }
        else
        {
            // create failed, show alert
            showLoadingIndicator(false);
            TaldeDor.NativePlugin.I.showAlertDialog(string.Empty
                , LocalizationManager.I.getVal("createConsultationError")
                , LocalizationManager.I.getVal("backToEdit")
                , null
                , (buttonPressed, dummy) =>
                {
                    if (LocalizationManager.I.getVal("backToEdit").Equals(buttonPressed))
                    {
                        // show edit pannel
                        ConsultationSceneManager manager = (ConsultationSceneManager)this.ControllingSceneManager;
                        manager.backClicked();
                    }
                });
        }
    }


    private void showLoadingIndicator(bool isShow)
    {
        // reset since the loading indicator might be shown again
        loadingSeq.Kill(true);

        // this will prevent touch passing to the panelGameObject when loading indicator show
        GetComponent<CanvasGroup>().interactable = !isShow;
        float delaySeconds = 0.15f;
        Sequence seq = loadingSeq = DOTween.Sequence();
        if (isShow){
            // set the scale to zero once only
            loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
            loadingIndicator.gameObject.SetActive(true);
        }
        seq.Insert(0, nextButton.GetComponent<RectTransform>().DOScale(!isShow ? Vector3.one : Vector3.zero, delaySeconds));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(!isShow ? Vector3.zero : Vector3.one, delaySeconds));
        seq.OnComplete(()=> {
            if(!isShow){
                loadingIndicator.gameObject.SetActive(false);
            }
        });
        seq.Play();
    }
}
