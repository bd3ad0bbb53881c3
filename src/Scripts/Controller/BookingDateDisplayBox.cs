/*
 * Shows the start date of the booking being created as three texts: the day number, the month and
 * year, and the weekday name. Each is formatted with the culture from LocalizationManager.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

[RequireComponent(typeof(RectTransform))]
public class BookingDateDisplayBox : MonoBehaviour
{

    public Text dayText;
    public Text monthYearText;
    public Text weekText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void updateTextContent()
    {
        BookingManager.Booking booking = BookingManager.I.creatingBooking;
        // With no booking in progress, the texts keep whatever they showed before.
        if (booking != null)
        {
            System.Globalization.CultureInfo curCulture = LocalizationManager.I.currentCulture;
            dayText.text = booking.startTime.ToString("dd", curCulture);
            monthYearText.text = booking.startTime.ToString("MMM yyyy", curCulture);
            weekText.text = booking.startTime.ToString("dddd", curCulture);
        }
    }
}
