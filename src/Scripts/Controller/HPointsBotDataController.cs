/*
 * Fills the summary texts under the points chart. It averages calories from the food logs last
 * loaded by FoodLogManager over a window of recent days. It also highlights the page indicator dot
 * for the current page. A static helper converts Unix timestamps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class HPointsBotDataController : MonoBehaviour
{
    public Text averageCaloriesText;
    public Text averageStepsText;
    public Text weightChangeText;
    public Text foodGoalText;
    public Text exerciseGoalText;
    public Text weightGoalText;

    public List<UICircle> indicatorDots;

    private void Start()
    {
    }

    private void fillDefaultValues()
    {
        averageCaloriesText.text = "-- ";
        averageStepsText.text = "0";
        weightChangeText.text = "-- ";
        foodGoalText.text = "1,500";
        exerciseGoalText.text = "10,000";
        weightGoalText.text = "N/A";
    }

    public void updateAverageData(int days)
    {
        List<FoodLog> foodLogs = FoodLogManager.I.lastLoadedFoodlog;
        DateTime now = DateTime.Today;
        DateTime from;
        // With days = 7, from is midnight six days ago, so the window covers today plus the six
        // days before it.
        from = DateTime.Today.AddDays(-days + 1);
        int sumCalories = 0;
        int countCalories = 0;
        if (foodLogs != null)
        {
            foreach (FoodLog foodlog in foodLogs)
            {
                Debug.Log("foodlog.calories" + foodlog.calories);
                // Only logs created strictly after from and reporting calories count. A log
                // stamped exactly at that midnight is left out.
                if (foodlog.createDate.CompareTo(from) > 0 && foodlog.hasCalories)
                {
                    sumCalories += foodlog.calories;
                    countCalories++;
                }
            }
        }
        if (countCalories > 0)
        {
            // Integer division truncates, so 1000 kcal over 3 logs gives 333. N0 adds group
            // separators.
            averageCaloriesText.text = (sumCalories / countCalories).ToString("N0");
        }
        else
        {
            // No loaded logs, or none in the window, shows 0.
            averageCaloriesText.text = "0";
        }
    }

    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // Seconds are added to the UTC epoch, so 86400 gives one day past it.
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
        return dtDateTime;
    }

    public void onSelectionPageChanged(int selectedIndex)
    {
        foreach (var item in indicatorDots)
        {
            // Only the dot at selectedIndex takes the hScore colour. An out-of-range index leaves
            // every dot gray.
            item.color = (indicatorDots.IndexOf(item) == selectedIndex ? Colors.hScore : Colors.disabledGray);
        }
    }
}
