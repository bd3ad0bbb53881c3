/*
 * Draws health-score history as bar or line charts on a set of graph objects, with tab-like
 * buttons that choose which graph is visible. Clicking a button deactivates every graph, shows the
 * one at that index and asks hPointsBotDataController to average 7, 30 or 365 days. drawGraph
 * plots one value per day for the last N days, matching stored Unix timestamps to local calendar
 * dates. drawGraphYear plots 30-day averages on the graph at index 2. Both set the y-axis maximum
 * to a rounded ceiling from getCustomMaxValue, and each call stores its new series in the shared
 * series field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class SimpleGraphController : MonoBehaviour
{
    public HPointsBotDataController hPointsBotDataController;

    public enum DiaryTypes
    {
        food, exercise, weight, hScore
    };

    /// <summary>
    /// graphs, buttons and texts are parallel arrays that share one index per tab. deselectAllBtn
    /// loops over buttons.Length, so the other two arrays must be at least that long.
    /// </summary>
    public WMG_Axis_Graph[] graphs;
    private WMG_Series series;

    public GameObject groupHeader;

    public GameObject groupBodyPrefab;

    public RectTransform dataListingContainer;

    private UserHealthData userHealthData;

    public UnityEngine.UI.Button[] buttons;
    public UnityEngine.UI.Text[] texts;

    public void ButtonOnClick(int index)
    {
        deselectAllBtn();
        selectBtn(index);
    }

    private void deselectAllBtn()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = true;
            texts[i].color = Color.white;
            graphs[i].gameObject.SetActive(false);
        }
    }

    private void selectBtn(int i)
    {
        buttons[i].interactable = false;
        texts[i].color = Colors.getColor(ColorsUsed.hScore);
        graphs[i].gameObject.SetActive(true);
        // Tabs 0, 1 and 2 request 7-, 30- and 365-day averages; any other index only changes the
        // visible graph.
        if (i == 0)
        {
            hPointsBotDataController.updateAverageData(7);
        }
        else if (i == 1)
        {
            hPointsBotDataController.updateAverageData(30);
        }
        else if (i == 2)
        {
            hPointsBotDataController.updateAverageData(365);
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Builds one bar per day for the last `days` days and labels each with its date, or with the
    /// localized "today" for the last bar.
    /// </summary>
    public void drawGraph(int days = 7, int graphIndex = 0)
    {
        series = graphs[graphIndex].addSeries();
        series.areaShadingTextureResolution = 2;
        List<Vector2> values = new List<Vector2>();
        graphs[graphIndex].groups.Clear();
        graphs[graphIndex].xAxis.axisLabels.Clear();
        float minValue = float.MaxValue;
        float maxValue = float.MinValue;
        float pointValue = 0.0f;
        float daysF = days;
        for (int i = 0; i < daysF; i++)
        {
            pointValue = 0;
            // With days = 7, i = 0 gives six days ago and i = 6 gives today.
            DateTime date = DateTime.Now.AddDays(-daysF + 1 + i);

            //loop to look for dateString in array
            bool hasData = false;
            // Takes the first history entry on the same local calendar date. Days with no entry
            // plot as 0.
            for (int j = 0; j < userHealthData.healthScoreHistoryDates.Length && hasData == false; j++)
            {
                DateTime tempDate = UnixTimeStampToDateTime(userHealthData.healthScoreHistoryDates[j]);
                DateTime tempDateOnly = tempDate.Date;
                if (tempDateOnly.CompareTo(date.Date) == 0)
                {
                    pointValue = userHealthData.healthScoreHistoryValues[j];
                    hasData = true;
                }
            }
            // minValue is tracked but only maxValue feeds the axis and labels.
            if (pointValue < minValue)
            {
                minValue = pointValue;
            }
            if (pointValue > maxValue)
            {
                maxValue = pointValue;
            }
            values.Add(new Vector2(i + 1, pointValue));
            string axisLabel = String.Empty;
            if (i == daysF - 1)
            {
                axisLabel = LocalizationManager.I.getVal("today");

            }
            else
            {
                axisLabel = date.ToString("dd-MM");
            }
            graphs[graphIndex].groups.Add(axisLabel);
            graphs[graphIndex].xAxis.axisLabels.Add(axisLabel);
        }
        groupHeader.transform.SetAsFirstSibling();
        // SETING X AXIS
        graphs[graphIndex].xAxis.AxisMaxValue = daysF;
        graphs[graphIndex].xAxis.AxisLabelDistBetween = 5f;

        //SETING Y AXIS
        graphs[graphIndex].yAxis.AxisMaxValue = getCustomMaxValue(maxValue);
        // Six ticks on a rounded maximum, for example 300, give evenly spaced values.
        graphs[graphIndex].yAxis.AxisNumTicks = 6;

        series.pointValues.SetList(values);
        series.areaShadingType = WMG_Series.areaShadingTypes.Gradient;
        series.areaShadingColor = Colors.getColor(ColorsUsed.white);
        series.pointColor = Colors.getColor(ColorsUsed.white);
        series.dataLabelsColor = Colors.getColor(ColorsUsed.white);
        series.lineColor = Colors.getColor(ColorsUsed.white);
        series.comboType = WMG_Series.comboTypes.bar;

        series.dataLabelsEnabled = true;
        series.dataLabelsColor = Color.white;
        series.dataLabelsFontSize = 40;

        // Hides every data label whose text differs from maxValue.ToString(), leaving visible only
        // those that read as the maximum.
        foreach (var obj in series.getDataLabels())
        {
            Text txt = obj.GetComponent<Text>();
            if (txt != null)
            {
                if (!txt.text.Equals(maxValue.ToString()))
                {
                    txt.gameObject.SetActive(false);
                }
                else 
                {
                    txt.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Sums daily values and emits a point whenever i % 30 == 4, then resets the sum. Over 365 days
    /// this gives 13 points, at i = 4, 34, …, 364.
    /// </summary>
    public void drawGraphYear()
    {
        int days = 365;
        int graphIndex = 2;
        series = graphs[graphIndex].addSeries();
        List<Vector2> values = new List<Vector2>();
        graphs[graphIndex].groups.Clear();
        graphs[graphIndex].xAxis.axisLabels.Clear();
        float minValue = float.MaxValue;
        float maxValue = float.MinValue;
        float pointValue = 0.0f;
        float daysF = days;
        float sumPointValue = 0;
        for (int i = 0; i < daysF; i++)
        {
            pointValue = 0;
            DateTime date = DateTime.Now.AddDays(-daysF + 1 + i);

            //loop to look for dateString in array
            bool hasData = false;
            for (int j = 0; j < userHealthData.healthScoreHistoryDates.Length && hasData == false; j++)
            {
                DateTime tempDate = UnixTimeStampToDateTime(userHealthData.healthScoreHistoryDates[j]);
                DateTime tempDateOnly = tempDate.Date;
                if ((tempDateOnly.CompareTo(date.Date) == 0))
                {
                    pointValue = userHealthData.healthScoreHistoryValues[j];
                    hasData = true;
                }
            }
            sumPointValue += pointValue;



            if (i % 30 == 4)
            {
                // The first point averages only days 0 to 4, dividing by 5. Every later point
                // averages the 30 days since the last reset, for example i = 5 to 34 for the point
                // at i = 34.
                float averageHScoreMonth = sumPointValue / Mathf.Min(i + 1, 30);
                Debug.Log("averageHScoreMonth: " + averageHScoreMonth);
                if (averageHScoreMonth < minValue)
                {
                    minValue = averageHScoreMonth;
                }
                if (averageHScoreMonth > maxValue)
                {
                    maxValue = averageHScoreMonth;
                }
                values.Add(new Vector2(i + 1, averageHScoreMonth));
                string axisLabel = String.Empty;
                // Because 364 % 30 == 4, the final point falls on the last day and gets the
                // "today" label; the others show the upper-case month abbreviation.
                if (i == daysF - 1)
                {
                    axisLabel = LocalizationManager.I.getVal("today");
                }
                else
                {
                    axisLabel = date.ToString("MMM").ToUpper();
                }
                graphs[graphIndex].groups.Add(axisLabel);
                graphs[graphIndex].xAxis.axisLabels.Add(axisLabel);
                sumPointValue = 0;
            }
        }

        groupHeader.transform.SetAsFirstSibling();

        // SETING X AXIS
        graphs[graphIndex].xAxis.AxisMaxValue = days;

        //SETING Y AXIS
        graphs[graphIndex].yAxis.AxisMaxValue = getCustomMaxValue(maxValue);
        graphs[graphIndex].yAxis.AxisNumTicks = 6;

        series.pointValues.SetList(values);
        series.areaShadingType = WMG_Series.areaShadingTypes.Gradient;
        series.areaShadingColor = Colors.getColor(ColorsUsed.white);
        series.pointColor = Colors.getColor(ColorsUsed.white);
        series.dataLabelsColor = Colors.getColor(ColorsUsed.white);
        series.lineColor = Colors.getColor(ColorsUsed.white);
        series.comboType = WMG_Series.comboTypes.line;
    }

    /// <summary>
    /// Adds the seconds to the UTC epoch and converts to local time, so the date comparisons above
    /// use local calendar days.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }

    /// <summary>
    /// Values under 10, 50 and 100 snap to those limits. Below 1000 the value rounds up to the next
    /// hundred, for example 237 to 300. Above that it rounds up to the next thousand, for example
    /// 1500 to 2000.
    /// </summary>
    int getCustomMaxValue(float maxValue)
    {
        int val = 0;
        if (maxValue < 10)
        {
            val = 10;
        }
        else if (maxValue < 50)
        {
            val = 50;
        }
        else if (maxValue < 100)
        {
            val = 100;
        }
        else if (maxValue < 1000)
        {
            val = Mathf.CeilToInt(maxValue / 100) * 100;
        }
        else
        {
            val = Mathf.CeilToInt(maxValue / 1000) * 1000;
        }
        return val;
    }
}
