/*
 * Drives the booking-details step: animating the panel in and out, checking the time, phone and
 * language fields, and copying the chosen values into the booking being created. Each of showPanel
 * and leavePanel returns a DOTween sequence that starts all its tweens at time zero with a cubic
 * ease. didClickNextButton clears the error text, runs the field checks, and writes to
 * BookingManager.I.creatingBooking only if no check set an error. Fields are located by their
 * GameObject names, "TimeInput", "Mobile" and "Language", and the validation matches the same
 * names.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BookingDetailsPanelController : BasePanelController
{
    public BookingDateDisplayBox dateGroup;
    public CanvasGroup detailContentGroup;
    public List<GameObject> fieldObjects;

    public Text errMsgText;

    /// <summary>
    /// Content is hidden and stale error text cleared before the tweens start, so the fade always
    /// runs from fully transparent.
    /// </summary>
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        detailContentGroup.alpha = 0;
        errMsgText.text = string.Empty;
        dateGroup.updateTextContent();
        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();
        // A panel earlier in panelControllers counts as forward navigation. List.IndexOf returns
        // -1 for a panel not in the list, so that case also counts as forward.
        if (ControllingSceneManager.panelControllers.IndexOf(fromPanel) < ControllingSceneManager.panelControllers.IndexOf(this))
        {
            // Parks the date group one canvas width to the right so it slides in to x = 0.
            setObjectX(dateGroup.gameObject, canvasWidth);
            seq.Insert(0, dateGroup.GetComponent<RectTransform>().DOAnchorPosX(0, duration));
        }
        seq.Insert(0, dateGroup.GetComponent<RectTransform>().DOAnchorPosX(0, duration));
        seq.Insert(0, detailContentGroup.DOFade(1, duration));
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.5f;
        // Going back slides the date group off to the right; going forward leaves it in place, and
        // the content fades out in both cases.
        if (!isForward)
        {
            seq.Insert(0, dateGroup.gameObject.GetComponent<RectTransform>().DOAnchorPosX(canvasWidth, duration));
        }
        seq.Insert(0, detailContentGroup.DOFade(0, duration));
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }

    public void didClickNextButton()
    {
        // Validation only ever writes a message, never clears one, so the text is reset here; an
        // empty text afterwards means every check passed.
        errMsgText.text = string.Empty;
        foreach (GameObject field in fieldObjects)
        {
            checkValidation(field);
        }
        if (errMsgText.text.Length == 0)
        {
            BookingTimeSlotList timeSlotList = GameObject.Find("TimeInput").GetComponentInChildren<BookingTimeSlotList>();
            BookingManager.Booking build = BookingManager.I.creatingBooking;
            // Start and end times are Unix seconds turned into local DateTimes.
            if (timeSlotList.selectedCode != null)
            {
                build.startTime = AlreDex.Helper.UnixTimeStampToDateTime(timeSlotList.selectedCode.startUnixTime).ToLocalTime();
                build.endTime = AlreDex.Helper.UnixTimeStampToDateTime(timeSlotList.selectedCode.endUnixTime).ToLocalTime();
            }

            MobileCountryCodeList mcCodeList = GameObject.Find("Mobile").GetComponentInChildren<MobileCountryCodeList>();
            InputField phoneInput = GameObject.Find("Mobile").GetComponentInChildren<InputField>();
            if (mcCodeList.selectedCode != null)
            {
                // For example, a code value of 44 and input "1234" give "+44 1234".
                build.contactPhone = "+" + mcCodeList.selectedCode.value + " " + phoneInput.text;
            }

            Toggle[] langTogs = GameObject.Find("Language").GetComponentsInChildren<Toggle>();
            // The first toggle's name sets the mapping: if it is "English", the second toggle
            // means "中文", otherwise the two labels swap.
            if (langTogs[1].isOn)
            {
                build.language = langTogs[0].name == "English" ? "中文" : "English";
            }
            else if (langTogs[0].isOn)
            {
                build.language = langTogs[0].name == "English" ? "English" : "中文";
            }
            fireOnActionDoneEvent();
        }
    }


    /// <summary>
    /// Walks fieldObjects in list order up to and including the given field, so the result covers
    /// every field before it as well.
    /// </summary>
    private bool performLocalValidation(GameObject field)
    {
        bool hasError = false;
        for (int i = 0; i < fieldObjects.Count; i++)
        {
            GameObject check = fieldObjects[i];
            Debug.Log("checking " + check.name);
            if (check.gameObject.name == "Language")
            {
                bool val = true;
                Toggle[] langTogs = check.GetComponentsInChildren<Toggle>();
                foreach (var tog in langTogs)
                {
                    if (tog.isOn)
                    {
                        val = false;
                    }
                }
                // For the Language field the flag is replaced by whether no toggle is on. Mobile
                // and TimeInput can only raise it.
                hasError = val;
            }
            else if (check.gameObject.name == "Mobile")
            {

                MobileCountryCodeList mcCodeList = check.GetComponentInChildren<MobileCountryCodeList>();
                InputField phoneInput = check.GetComponentInChildren<InputField>();
                // A missing country code or an empty number is enough to fail.
                if (mcCodeList.selectedCode == null || phoneInput.text.Length == 0)
                {
                    hasError = true;
                }
            }
            else if (check.gameObject.name == "TimeInput")
            {
                BookingTimeSlotList timeSlotList = check.GetComponentInChildren<BookingTimeSlotList>();
                if (timeSlotList.selectedCode == null)
                {
                    hasError = true;
                }
            }
            if (check == field)
            {
                break;
            }
        }


        // The message comes from LocalizationManager under the "checkFields" key.
        if (hasError)
        {
            errMsgText.text = LocalizationManager.I.getVal("checkFields");
        }
        return hasError;
    }


    /// <summary>
    /// The boolean result is dropped; callers read errMsgText instead.
    /// </summary>
    public void checkValidation(GameObject field)
    {
        performLocalValidation(field);
    }
}
