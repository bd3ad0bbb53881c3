/*
 * Fills a Unity Dropdown with booking time slots and maps the selected entry back to its slot.
 * Option 0 is a localized prompt, so slot i sits at option i+1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using AlreDex.Utils;

[RequireComponent(typeof(Dropdown))]
public class BookingTimeSlotList : MonoBehaviour
{

    [HideInInspector]
    public Dropdown dropDown;
    List<BookingManager.BookingTimeSlot> timeslots;


    // Use this for initialization
    void Start()
    {
        // Start fills the dropdown with only the prompt. dropDown is set here, so
        // updateAvaliableTimeslot throws if called before Start.
        dropDown = this.GetComponent<Dropdown>();
        timeslots = new List<BookingManager.BookingTimeSlot>();
        updateAvaliableTimeslot(timeslots);
    }

    public BookingManager.BookingTimeSlot selectedCode
    {
        get
        {
            if (dropDown == null)
            {
                return null;
            }
            else if (dropDown.value > 0 && dropDown.value <= timeslots.Count)
            {
                return timeslots[dropDown.value - 1];
            }
            else
            {
                return null;
            }
        }
    }

    public void updateAvaliableTimeslot(List<BookingManager.BookingTimeSlot> timeslot)
    {
        dropDown.ClearOptions();
        // The caller's list is kept by reference, so selectedCode reads from that same list.
        timeslots = timeslot;
        List<string> options = new List<string>();
        options.Add(LocalizationManager.I.getVal("pleaseSelectATimeSlot"));
        foreach (var item in timeslot)
        {
            options.Add(item.displayStr);
        }
        // A blank entry follows the slots, and selectedCode maps it to null.
        options.Add(string.Empty);
        dropDown.AddOptions(options);
        // Every refill resets the selection to the prompt.
        dropDown.value = 0;
        dropDown.Select();
        dropDown.RefreshShownValue();

    }
}
