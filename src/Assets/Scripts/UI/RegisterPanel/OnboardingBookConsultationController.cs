/*
 * Runs the onboarding step where a user books a consultation. Picking a calendar date clears and
 * disables the time-slot dropdown, fetches that day's slots from BookingManager, then re-enables
 * it, and the next button is clickable only while a slot is selected. onUserDidClickBook fills a
 * Booking from the slot, language field and user data, shows a loading indicator and submits it;
 * success swaps in the success panel and failure shows an alert. Skipping or finishing sets
 * isAllowBackToConsultation on the onboarding manager and fires the action-done event.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class OnboardingBookConsultationController: BasePanelController
{
    /// <summary>
    /// The manager passed to init, cast so isAllowBackToConsultation can be set on it.
    /// </summary>
    OnboardingSceneManager _wireframe;

    public RectTransform consultationDetailsPanel;
    public RectTransform bookSuccessPanel;
    public LoadingAnimation loadingIndicator;
    public LoadingAnimation timeslotLoadingIndicator;
    public Text consultationSuccessText;
    public Button nextButton;
    [Space(20)]
    public KCalendar calendar;
    public BookingTimeSlotList bookingTimeSlotList;
    public RegisterOptionsFieldController languageField;
    [Space(10)]
    public GameObject getToKnowYouBackButton;
    public GameObject bookConsultationPopup;
    public Text bookConsultationPopupText;
    [HideInInspector]
    public string language;

    /// <summary>
    /// One instance reused for every attempt; its fields are overwritten on each click before it is
    /// handed to BookingManager.
    /// </summary>
    BookingManager.Booking booking = new BookingManager.Booking();
    /// <summary>
    /// Kept so hideLoadingIndicator can stop the show animation.
    /// </summary>
    Sequence loadingSeq;

    /// <summary>
    /// Places this panel one canvas width to the right, off screen, with the details panel at 0 and
    /// the success panel hidden one width further right. The dropdown stays disabled until a date
    /// is chosen.
    /// </summary>
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        _wireframe = (OnboardingSceneManager)manager;

        setObjectX(gameObject, canvasWidth);

        setObjectX(consultationDetailsPanel, 0);
        setObjectX(bookSuccessPanel, canvasWidth);
        bookSuccessPanel.gameObject.SetActive(false);

        loadingIndicator.gameObject.SetActive(false);
        timeslotLoadingIndicator.gameObject.SetActive(false);

        Debug.Log("onboarding selected coach: " + User.I.selectedCoach);
        this.consultationSuccessText.text = string.Format(Singleton<LocalizationManager>.I.getVal("consultationBookSuccessTextFormat"), getCoachName(User.I.selectedCoach));
        this.bookConsultationPopupText.text = string.Format(Singleton<LocalizationManager>.I.getVal("haventBookedIntro"), getCoachName(User.I.selectedCoach));

        bookingTimeSlotList.GetComponent<Dropdown>().interactable = false;
		// After each dropdown change, the next button follows whether the list reports a selected
		// slot.
		bookingTimeSlotList.GetComponent<Dropdown>().onValueChanged.AddListener((int v) => { 
			Debug.Log("selected " + v);
            nextButton.interactable = (bookingTimeSlotList.selectedCode != null);
		});
        calendar.UserDidSelectDate += Calendar_UserDidSelectDate;

        nextButton.interactable = false;
	}

    /// <summary>
    /// Empties the slot list and disables booking before the request, so a slot from an earlier
    /// date cannot be booked while the new list loads. The callback enables the dropdown and shows
    /// the returned list whatever the success flag is.
    /// </summary>
    private void Calendar_UserDidSelectDate(DateTime date)
    {
        bookingTimeSlotList.GetComponent<Dropdown>().interactable = false;
        bookingTimeSlotList.updateAvaliableTimeslot(new List<BookingManager.BookingTimeSlot>());
        this.nextButton.interactable = false;
        bookingTimeSlotList.GetComponent<Dropdown>().RefreshShownValue();
        timeslotLoadingIndicator.gameObject.SetActive(true);
        BookingManager.I.getAvaialableTimeslots(date, (bool success, List<BookingManager.BookingTimeSlot> timeslots) =>
        {
            timeslotLoadingIndicator.gameObject.SetActive(false);
            bookingTimeSlotList.GetComponent<Dropdown>().interactable = true;
            bookingTimeSlotList.updateAvaliableTimeslot(timeslots);
        });
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        calendar.UserDidSelectDate -= Calendar_UserDidSelectDate;
    }

    /// <summary>
    /// Back first closes the booking popup and returns false; only with the popup already closed
    /// does it return true.
    /// </summary>
    public override bool shouldHandleBackButton()
    {
        if (bookConsultationPopup.activeSelf)
        {
            bookConsultationPopup.gameObject.SetActive(false);
            return false;
        }
        return true;
    }

	/// <summary>
	/// Recomputes both texts from the current selectedCoach and reopens the popup each time the
	/// panel appears, then slides the panel to x 0 over 0.5 s.
	/// </summary>
	public override Sequence showPanel(BasePanelController fromPanel)
	{
        this.consultationSuccessText.text = string.Format(Singleton<LocalizationManager>.I.getVal("consultationBookSuccessTextFormat"), getCoachName(User.I.selectedCoach));
        this.bookConsultationPopupText.text = string.Format(Singleton<LocalizationManager>.I.getVal("haventBookedIntro"), getCoachName(User.I.selectedCoach));
        this.bookConsultationPopup.gameObject.SetActive(true);
		Sequence mainSeq =  DOTween.Sequence();
		mainSeq.Insert(0,this.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f));
        
		return mainSeq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
	{
		Sequence mainSeq =  DOTween.Sequence();
        // Forward exits to the left at -canvasWidth, backward to the right.
        mainSeq.Insert(0, this.GetComponent<RectTransform>().DOAnchorPosX(isForward ? -canvasWidth : canvasWidth, 0.5f));

		return mainSeq;
	}

	/// <summary>
	/// Needs a selected slot. Its Unix timestamps are converted to local DateTimes, and the coach
	/// id is stored in the note field.
	/// </summary>
	public void onUserDidClickBook()
	{
        booking.startTime = AlreDex.Helper.UnixTimeStampToDateTime(bookingTimeSlotList.selectedCode.startUnixTime).ToLocalTime();
		booking.endTime =AlreDex.Helper.UnixTimeStampToDateTime(bookingTimeSlotList.selectedCode.endUnixTime).ToLocalTime();
        booking.language = languageField.getValue().ToString();
        booking.contactPhone = User.I.phone;
        booking.note = User.I.selectedCoach;

        // The booking is stored on BookingManager before createBooking, which takes only the
        // callback.
        BookingManager.I.creatingBooking = booking;
		showLoadingIndicator();

		BookingManager.I.createBooking(createBookingCallback);
	}

    /// <summary>
    /// Skipping keeps the way back open: isAllowBackToConsultation becomes true and the back button
    /// is shown.
    /// </summary>
    public void skipConsultation()
	{
        _wireframe.isAllowBackToConsultation = true;
        bookConsultationPopup.gameObject.SetActive(false);
        getToKnowYouBackButton.gameObject.SetActive(true);
		fireOnActionDoneEvent();
	}

	private void createBookingCallback(bool success, string response)
	{
        hideLoadingIndicator();

		if(success)
		{
            NativePlugin.I.track("consultation_booked_on_sign_in", null);
            getToKnowYouBackButton.gameObject.SetActive(false);
			showSuccessPanel();
		}
		else
		{
			NativePlugin.I.showAlertDialog(string.Empty, response,
			null, Singleton<LocalizationManager>.I.getVal("backToEdit"), null);
		}
	}

	/// <summary>
	/// Shrinks the next button and grows the indicator from zero over 0.15 s, and blocks input
	/// through the CanvasGroup until the reply arrives.
	/// </summary>
	private void showLoadingIndicator()
	{
		Sequence mainSeq = loadingSeq = DOTween.Sequence();
        this.loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
		this.loadingIndicator.gameObject.SetActive(true);

		mainSeq.Insert(0, this.nextButton.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f) );
        mainSeq.Insert(0, this.loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f) );

        this.GetComponent<CanvasGroup>().interactable = false;
		mainSeq.Play();
	}

	private void hideLoadingIndicator()
	{
		// Kill(true) completes the show animation first, so its end state cannot overwrite the
		// reverse tweens that follow.
		loadingSeq.Kill(true);
        this.GetComponent<CanvasGroup>().interactable = true;

		Sequence mainSeq = DOTween.Sequence();
		mainSeq.Insert(0, this.nextButton.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f) );
        mainSeq.Insert(0, this.loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f) );

		// The indicator is deactivated only after it has shrunk to zero.
		mainSeq.OnComplete(() => this.loadingIndicator.gameObject.SetActive(false));
		mainSeq.Play();
	}

	private void showSuccessPanel()
	{
        // With the booking made, going back to this step is blocked.
        _wireframe.isAllowBackToConsultation = false;
        getToKnowYouBackButton.gameObject.SetActive(false);

		this.consultationDetailsPanel.gameObject.SetActive(false);
		this.bookSuccessPanel.gameObject.SetActive(true);
		this.setObjectX(this.bookSuccessPanel, 0);
	}

	public void onNextClicked()
	{
        _wireframe.isAllowBackToConsultation = false;
		fireOnActionDoneEvent();
	}

    /// <summary>
    /// Reads the localized value whose key is the coach id followed by "_name"; coach "x" reads
    /// "x_name".
    /// </summary>
    public static string getCoachName(string coach)
    {
        return Singleton<LocalizationManager>.I.getVal(coach + "_name");
    }
}
