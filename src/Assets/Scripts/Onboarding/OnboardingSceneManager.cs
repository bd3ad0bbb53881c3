/*
 * Sends the onboarding flow to the first unfinished step: goal data verification, coach selection,
 * consultation booking, then goal setting. Each step is judged from User.I fields, except booking,
 * which is fetched from BookingManager the first time it is needed. The booking callback stores
 * the result in two flags and calls redirectUserToNextPage again, so routing resumes once the data
 * arrives. A failed fetch shows a retry dialog that either reloads the booking or treats it as
 * done.
 */
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnboardingSceneManager : BaseSceneManager
{
    [HideInInspector]
    public bool isAllowBackToConsultation;

    /// <summary>
    /// Stays false until a successful fetch finds a reservation or the user cancels the error
    /// dialog.
    /// </summary>
    bool _isUserDidBookConsultation;
    /// <summary>
    /// Records that a booking fetch has answered, so redirectUserToNextPage does not start another
    /// fetch.
    /// </summary>
    bool _didLoadConsultationData;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Awake()
    {
        base.Awake();
        // Flags User.I to show the tutor panel each time this scene manager wakes.
        User.I.shouldShowTutorPanel = true;
    }

    bool isUserDidVerifyGoalData()
    {
        return User.I.goalData != null;
    }

    bool isUserDidSelectCoach()
    {
        return !string.IsNullOrEmpty(User.I.selectedCoach);
    }

    bool isUserDidBookConsultation()
    {
        return _isUserDidBookConsultation;
    }

    void onBookingLoaded(bool succss, string msg, BookingManager.Booking reservedBooking)
    {
        // Set before redirecting, so the redirect below opens a panel instead of requesting the
        // booking again.
        _didLoadConsultationData = true;
        if (succss)
        {
            if (reservedBooking == null)
            {
                _isUserDidBookConsultation = false;
            }
            else
            {
                _isUserDidBookConsultation = true;
            }

            redirectUserToNextPage();
        }
        else
        {

            NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("bookConsultationErrMsg"),
                    LocalizationManager.I.getVal("cancel"), LocalizationManager.I.getVal("retry"), (buttonPressed, b) =>
                    {
                        // The pressed button arrives as its label, so it is matched against the
                        // localized "retry" text.
                        if (LocalizationManager.I.getVal("retry").Equals(buttonPressed))
                        {
                            // Clearing the flag restores the state from before the first fetch
                            // while the retry is in flight.
                            _didLoadConsultationData = false;
                            BookingManager.I.getReservedBooking(onBookingLoaded);
                        }
                        else
                        {
                            // Cancelling counts as booked, so the redirect moves on to goal
                            // setting instead of returning to booking.
                            _isUserDidBookConsultation = true;
                            redirectUserToNextPage();
                        }
                    });
        }
    }

    void toVerifyDataPanel()
    {
        toPage(typeof(OnboardingVerifyDataController));
    }

    void toSearchCoachResultPanel()
    {
        toPage(typeof(OnboardingSearchCoachPanelController));
    }

    void toBookConsultationPanel()
    {
        toPage(typeof(OnboardingBookConsultationController));
    }

    void toGetToKnowYouPanel()
    {
        toPage(typeof(OnboardingGetToKnowYouPanelController));
    }

    void toGoalSettingPanel()
    {
        toPage(typeof(OnboardingSetGoalPanelController));
    }

    public void redirectUserToNextPage()
    {
        if (!isUserDidVerifyGoalData())
        {
            toVerifyDataPanel();
        }
        else if (!isUserDidSelectCoach())
        {
            toSearchCoachResultPanel();
        }
        else if (!isUserDidBookConsultation())
        {
            // The first pass fetches the booking asynchronously and returns. onBookingLoaded then
            // re-enters this method with the flag set, and if there is no reservation the user
            // lands on the booking panel.
            if (_didLoadConsultationData)
            {
                toBookConsultationPanel();
            }
            else
            {
                BookingManager.I.getReservedBooking(onBookingLoaded);
            }
        }
        else
        {
            toGoalSettingPanel();
        }
    }
}
