/*
 * A date picker built from three snapping selectors for day, month and year. show positions them
 * from selectedDate, or from a fixed default when it is null, before calling the base show.
 * selectOptions reads the indices back into a DateTime and fires the base class's selection event
 * only for dates no later than today. Day and month use zero-based indices, while the year index
 * is offset by the YearGameObjectCreator's minValue, and the two methods apply the same offset in
 * opposite directions.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class DateSelectorUIController : RegisterSelectorUIController
{
    public SnapItemToSelection daySelector;
    public SnapItemToSelection monthSelector;
    public SnapItemToSelection yearSelector;

    [HideInInspector]
    public DateTime? selectedDate;

    public override void show()
    {
        try
        {
            YearGameObjectCreator yearGameObjectCreator = yearSelector.GetComponent<YearGameObjectCreator>();
            if (selectedDate != null)
            {
                // The ?? only unwraps the nullable; the null case is handled by the else branch.
                DateTime date = selectedDate ?? DateTime.Today;
                daySelector.defaultSelectedItemIndex = date.Day - 1;
                monthSelector.defaultSelectedItemIndex = date.Month - 1;
                // Example: minValue 1950 and year 2000 give index 51, which selectOptions turns
                // back into 51 + 1950 - 1 = 2000.
                yearSelector.defaultSelectedItemIndex = (date.Year - yearGameObjectCreator.minValue) + 1;

                daySelector.selectItemWithIndex(date.Day - 1, false);
                monthSelector.selectItemWithIndex(date.Month - 1, false);
				yearSelector.selectItemWithIndex((date.Year - yearGameObjectCreator.minValue) + 1, false);
            }
            else
            {
                daySelector.defaultSelectedItemIndex = 0;
                monthSelector.defaultSelectedItemIndex = 0;
                yearSelector.defaultSelectedItemIndex = (1985 - yearGameObjectCreator.minValue) + 1;

                daySelector.selectItemWithIndex(0, false);
                monthSelector.selectItemWithIndex(0, false);
                yearSelector.selectItemWithIndex((1985 - yearGameObjectCreator.minValue) + 1, false);
            }
        }
        catch (Exception)
        {

        }
        // Runs even if positioning threw, for instance when the year selector has no
        // YearGameObjectCreator, so the selectors then keep their previous positions.
        base.show();
    }

    public override void selectOptions()
    {
        // Indices map back as 0 to day 1 and 0 to January.
        int day = daySelector.selectingIndex + 1;
        int month = monthSelector.selectingIndex + 1;
        YearGameObjectCreator yearGameObjectCreator = yearSelector.GetComponent<YearGameObjectCreator>();
        int year = yearSelector.selectingIndex + yearGameObjectCreator.minValue - 1;
        try
        {
            // An impossible combination such as 31 April throws here, so selectedDate keeps its
            // previous value and no event fires.
            selectedDate = new DateTime(year, month, day);
            DateTime dt = DateTime.MaxValue;
            if (selectedDate != null)
            {
                dt = selectedDate ?? DateTime.MaxValue;
            }
            // A future date stays stored in selectedDate but is not reported to listeners.
            if (DateTime.Compare(dt , DateTime.Today) <= 0) {
                var items = new List<object>();
                items.Add(selectedDate);
                fireUserDidSelectEvent(items);
            }
        }
        catch (Exception)
        {

        }
    }

}
