using System;
using System.Collections.Generic;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class KCalendar : MonoBehaviour
{
    // public components
    public Text MonthYearText;
    public GameObject DateContent;
    public GameObject loadingIndicator;
    public CustomButton leftArrow;
    public CustomButton rightArrow;
    public KCalendarWeek WeekObject;


    // public variables
    public int postponeDayCount = 1;
    public DateTime anyDateInChosenMonth = DateTime.Today;
    [HideInInspector] public KCalendarDate chosenDate;
    [HideInInspector] public DateTime chosenDateTime;
    [HideInInspector] public List<DateTime> availableDates = new List<DateTime>();
    public Color dateUpperLineColor = Color.white;
    public Color availableDateColor = Color.white;
    public Color notAvailableDateColor = Color.white;
    public Color selectedDateTextColor = Color.white;
    public Color selectedDateCircleColor = Color.white;

    public event Action<DateTime> UserDidSelectDate;
    public event Action CalendarWillUpdate;
    public event Action CalendarDidUpdate;

    // Start is called before the first frame update
    void Start()
    {
        // hide loading indicator
        if (loadingIndicator != null)
        {
            loadingIndicator.gameObject.SetActive(false);
        }

        availableDates = new List<DateTime>();
        anyDateInChosenMonth = DateTime.Now;
        // Today plus the postpone count, at midnight, so it compares equal to the grid cells,
        // which are built from day 1 of a month.
        chosenDateTime = DateTime.Today.AddDays(postponeDayCount);

        // if loaded in weekend, load on behalf of the first available day after postpone
        if (chosenDateTime.DayOfWeek == DayOfWeek.Saturday)
        {
            // Saturday plus 2 lands on Monday.
            chosenDateTime = chosenDateTime.AddDays(2);
        }
        else if (chosenDateTime.DayOfWeek == DayOfWeek.Sunday)
        {
            // Sunday plus 1 lands on Monday.
            chosenDateTime = chosenDateTime.AddDays(1);
        }

        // update to move calendar to the currect month
        updateCalendar();
    }

    public void hideCalendar()
    {
    }


    // update calendar with date in chosen month
    public void updateCalendar() {
        // callback
        if (CalendarWillUpdate != null)
        {
            CalendarWillUpdate();
        }

        // show loading indicator
        if (loadingIndicator != null)
        {
            loadingIndicator.gameObject.SetActive(true);
        }
        // delete old UI
        for (int i = 1; i < DateContent.transform.childCount; i++)
        {
            Transform child = DateContent.transform.GetChild(i);
            Destroy(child.gameObject);
        }

        // prepare calendar data
        DateTime firstDayOfMonth = new DateTime(anyDateInChosenMonth.Year, anyDateInChosenMonth.Month, 1);
        // Day 1 plus one month minus one day gives the month's last day, e.g. day 30 for a 30-day
        // month.
        DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);
        CultureInfo cultureInfo = LocalizationManager.I.currentCulture;
        // Four or more M's give the full month name in the given culture.
        string month = anyDateInChosenMonth.ToString("MMMMM", cultureInfo);
        string year = anyDateInChosenMonth.ToString("yyyy", cultureInfo);

        // update month and year
        MonthYearText.text = month.ToUpper() + " " + year;

        // animation
        Color tempColor = MonthYearText.color;
        // Alpha starts at 0 so the DOFade below runs from invisible to 1.
        tempColor.a = 0f;
        MonthYearText.color = tempColor;

        Sequence mySequence = DOTween.Sequence();

        mySequence.Insert(0, MonthYearText.DOFade(1f, 0.1f));

        if (leftArrow != null) 
        {
            // Month navigation stays locked until the availability callback returns, so two
            // requests for different months cannot overlap.
            leftArrow.interactable = false;
        }

        if (rightArrow != null) 
        {
            rightArrow.interactable = false;
        }

        // request to update date
        BookingManager.I.getAvaialableDates(firstDayOfMonth, lastDayOfMonth, (sucess, avaliableDates) =>
        {

            // hide loading indicator
            if (loadingIndicator != null) {
                loadingIndicator.gameObject.SetActive(false);
            }
        if (leftArrow != null) {
            leftArrow.interactable = true;
        }

        if (rightArrow != null) {
            rightArrow.interactable = true;
        }
        // calculate how many weeks needed to show
        for (int week = 1; week <= getWeeksInMonth(anyDateInChosenMonth); week++)
        {
            // add weeks from plugin
            KCalendarWeek weekUI = Instantiate(WeekObject);
            // The clone copies the template's active state and disabled components, so both are
            // switched on here.
            weekUI.gameObject.SetActive(true);

            foreach (MonoBehaviour behaviour in weekUI.GetComponents<MonoBehaviour>()) {
                behaviour.enabled = true;
            }
            weekUI.name = "Week " + week;
            // Setting parent directly keeps the world transform, which changes the local scale; it
            // is reset to one next.
            weekUI.transform.parent = DateContent.transform;
            weekUI.transform.localScale = Vector3.one;

            // animation
            Sequence daySequence = DOTween.Sequence();
            // existance of the starting day in the week
            DateTime firstDayInWeek = getFirstDateInWeek(week);

            foreach (KCalendarDate date in weekUI.dates)
            {
                // The index in the week is the column, 0 to 6, counted from the week's Sunday.
                DateTime dayDateTime = firstDayInWeek.AddDays(weekUI.dates.IndexOf(date));
                // assgin DateTime propertu to a clone of object
                date.dateTime = dayDateTime;
                date.gameObject.SetActive(true);
                date.name = dayDateTime.ToString("yy-MM-dd") + dayDateTime.DayOfWeek;
                date.dateText.text = dayDateTime.Day.ToString();
                // Cells from the previous or next month that fill the first and last rows.
                date.isDummy = !(dayDateTime.Month == anyDateInChosenMonth.Month);


                date.dateUpperLineColor = this.dateUpperLineColor;
                date.availableDateColor = this.availableDateColor;
                date.notAvailableDateColor = this.notAvailableDateColor;
                date.selectedDateTextColor = this.selectedDateTextColor;
                date.selectedDateCircleColor = this.selectedDateCircleColor;

                // custom available dates
                date.isAvailable = avaliableDates != null && avaliableDates.Contains(dayDateTime);

                // set chosen date
                if (DateTime.Compare(chosenDateTime, dayDateTime) == 0) {
                    chosenDate = date;
                }

                date.Init();
                // Days of one week are inserted at 0 so they fade together. Weeks are appended to
                // mySequence, so rows appear one after another.
                daySequence.Insert(0, date.ShowDate());
            }
            mySequence.Append(daySequence);
        } // week end

        mySequence.OnComplete(() =>
        {

            // default selected date
            if (chosenDateTime.Year == anyDateInChosenMonth.Year && chosenDateTime.Month == anyDateInChosenMonth.Month) {
                // This runs only after every fade has finished, and only when the chosen date is
                // in the month shown.
                didSelectDate(chosenDate);
            }

            // callback
            if (CalendarDidUpdate != null)
            {
                CalendarDidUpdate();
            }
        });

        mySequence.SetEase(Ease.InOutCubic);

        mySequence.Play();
         });
    }

    /// <summary>
    /// Rows needed for Sunday-first weeks: leading blank days plus days in the month, rounded up to
    /// whole weeks.
    /// </summary>
    static private int getWeeksInMonth(DateTime date)
    {
        int numOfDays = DateTime.DaysInMonth(date.Year, date.Month);
        //Creates date with 1st day of month and year mentioned in current month
        DateTime TempDate = new DateTime(date.Year, date.Month, 1);
        //returns first day of week for the month, in which the date you passed as parameter falls
        int DayOfWeek = (int)TempDate.DayOfWeek;
        // A 31-day month starting on Saturday (6) needs ceil(37/7) = 6 rows. A 28-day month
        // starting on Sunday (0) needs 4.
        int Week = (int)Math.Ceiling((double)(DayOfWeek + numOfDays) / (double)7);
        return Week;

    }

    DateTime getFirstDayInChosenMonth()
    {
        return new DateTime(anyDateInChosenMonth.Year, anyDateInChosenMonth.Month, 1);
    }

    // For example, you select ??Tue?? and
    // week number is 2 that means you want first date in the week,
    // then findfirstDayofWeek = Sun
    DateTime getFirstDateInWeek(int weekNumber)
    {
        DateTime firstDayInChosenMonth = getFirstDayInChosenMonth();
        // add days to select the week
        firstDayInChosenMonth = firstDayInChosenMonth.AddDays((7 * (weekNumber - 1)));
        // calculate the delta between target date and Sunday
        int totalNumOfDaysBackToSunday = -(int)firstDayInChosenMonth.DayOfWeek;
        // If the 1st is a Wednesday (3), week 1 starts 3 days earlier, and every later week starts
        // 7 days after the previous one.
        return firstDayInChosenMonth.AddDays(totalNumOfDaysBackToSunday);
    }

    // reaction to any selection of day
    public void didSelectDate(KCalendarDate kDate)
    {
        // relay in the case first time is null
        // animation controls
        if (chosenDate != null && DateTime.Compare(kDate.dateTime, chosenDate.dateTime) != 0)
        {
            chosenDate.didDeselectDate();
        }

        chosenDate = kDate;
        chosenDateTime = kDate.dateTime;
        kDate.didSelectDate();


        // callbacks
        if (this.UserDidSelectDate != null)
        {
            this.UserDidSelectDate(kDate.dateTime);
        }
    }

    public void didChangeToLastMonth()
    {
        // The month is pinned to day 1, so repeated moves cannot drift the day. Without that,
        // AddMonths would clamp the 31st to the 30th and keep it there.
        anyDateInChosenMonth = new DateTime(anyDateInChosenMonth.AddMonths(-1).Year,
                                            anyDateInChosenMonth.AddMonths(-1).Month, 1);
        updateCalendar();
    }

    public void didChangeToNextMonth()
    {
        // Pinned to day 1 for the same reason as the previous-month move.
        anyDateInChosenMonth = new DateTime(anyDateInChosenMonth.AddMonths(1).Year,
                                            anyDateInChosenMonth.AddMonths(1).Month, 1);
        updateCalendar();
    }

    
}
