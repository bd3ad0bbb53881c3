/*
 * Turns raw dated values into a fixed-length bar or line chart for one of the home pages, with a
 * goal line and axis labels. Refresh is the entry point: it records the page type, period and
 * color, seeds the goal and y-axis maximum through fillDefaultValues, buckets the input into 7
 * days, 28 days or 12 months ending now, and then calls refreshGraphData. That method builds the
 * data points, goal points and x-axis labels and pushes them into the two series created in Start.
 * It ends with refreshGoalObject, which styles the goal line and places its label. Start must run
 * before Refresh, since the graph and both series are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class FitChartController : MonoBehaviour
{
    public UnityEngine.UI.Text maxValueText;
    public UnityEngine.UI.Text minValueText;
    public GameObject goalGameObject;
    public GameObject maxGameObject;
    
    /// <summary>
    /// Found among the children in Start; series carries the data and targetSeries the goal line,
    /// both added to this graph there.
    /// </summary>
    WMG_Axis_Graph graph;
    WMG_Series series;

    WMG_Series targetSeries;

    /// <summary>
    /// Top of the y-axis. fillDefaultValues seeds it from the goal, and Refresh only raises it when
    /// a bucket exceeds it, rounding up each time.
    /// </summary>
    private float defaultMaxValue = 0;
    private float defaultMinValue = 0;
    private float defaultGoal = 0f;

    /// <summary>
    /// Bucket count for the current period (7, 28 or 12); refreshGraphData loops over exactly this
    /// many entries of processedValues.
    /// </summary>
    private int numberOfDataEntry;

    List<float> processedValues;
    /// <summary>
    /// 1-based positions in the data series of points interpolated to fill weight gaps;
    /// clearEmptyDataDots hides these nodes.
    /// </summary>
    List<int> numberOfManualAddData = new List<int>();

    bool isLineGraph;

    HomeMainPage pageType;
    Color themeColor;

    HomeHistoryPeriod datePeriodNow;
    
    // Use this for initialization
    void Start () 
    {
        // Both labels stay hidden until refreshGoalObject decides which one to show.
        goalGameObject.gameObject.SetActive(false);
        maxGameObject.gameObject.SetActive(false);
        graph = GetComponentInChildren<WMG_Axis_Graph>();

        // The first series added is the data and the second the goal line; refreshGraphData and
        // refreshGoalObject rely on these two references.
        series = graph.addSeries();
        targetSeries = graph.addSeries();

        // test
        drawTestGraph();
    }
    
    /// <summary>
    /// Expects valuesArray and datesArray to be parallel: the value at j belongs to the date at j.
    /// Dates are matched by calendar day or month only, so the time of day is ignored.
    /// </summary>
    public void Refresh(float[] valuesArray, DateTime[] datesArray, HomeHistoryPeriod datePeriod, HomeMainPage graphType, Color themeColor)
    {
        pageType = graphType;
        this.themeColor = themeColor;
        datePeriodNow = datePeriod;
        // Runs after pageType is set because the defaults depend on it; for the four handled page
        // types it also resets defaultMaxValue, so a previous chart's maximum doesn't carry over.
        fillDefaultValues();

        // refresh processed values;
        processedValues = new List<float>();
        if (datePeriod == HomeHistoryPeriod.Year)
        {
            numberOfDataEntry = 12;
            DateTime oneYearPast;
            // Starts eleven months back so the 12 buckets end with the current month, e.g. in
            // March they run from April of last year through March.
            oneYearPast = DateTime.Now.AddMonths(-11);

            for (int i = 0; i < numberOfDataEntry; ++i)
            {
                float sum = 0;
                int count = 0;

                // Calculate the total and number of data entry in a month
                for (int j = 0; j < datesArray.Length; ++j)
                {
                    if (oneYearPast.Month == datesArray[j].Month && oneYearPast.Year == datesArray[j].Year)
                    {
                        sum += valuesArray[j];
                        // Only positive values count as entries, so zero placeholders don't lower
                        // the weight average.
                        if (valuesArray[j] > 0)
                            count++;
                    }
                }

                // Average (by the number of data) of a month
                if (count > 0 && graphType == HomeMainPage.Weight)
                {
                    sum /= (float)count;
                }
                // Average (by the number of days) of a month
                else
                {
                    sum /= (float)DateTime.DaysInMonth(oneYearPast.Year, oneYearPast.Month);
                }

                // The maximum only grows, and each raise is rounded by CeilDefaultMaxVal, e.g. a
                // bucket of 1234 lifts it to 1300.
                if (sum > defaultMaxValue)
                {
                    defaultMaxValue = sum;
                    CeilDefaultMaxVal();
                }
                processedValues.Add(sum);

                // Next month
                oneYearPast = oneYearPast.AddMonths(1);
            }
        }
        else if (datePeriod == HomeHistoryPeriod.Month)
        {
            numberOfDataEntry = 28;
            for (int i = 0; i < numberOfDataEntry; i++)
            {
                float val = 0;
                bool hasValue = false;
                // i = 0 is 27 days ago and i = 27 is today, so the last bucket is the current day.
                var date = DateTime.Now.AddDays(-numberOfDataEntry + 1 + i);
                // Stops at the first date on the same day, so later entries for that day are
                // ignored; days with no entry stay 0.
                for (int j = 0; j < datesArray.Length && !hasValue; j++)
                {
                    if (date.DayOfYear == datesArray[j].DayOfYear && date.Year == datesArray[j].Year)
                    {
                        val = valuesArray[j];
                        hasValue = true;
                    }
                }


                if (val > defaultMaxValue)
                {
                    defaultMaxValue = val;
                    CeilDefaultMaxVal();
                }

                processedValues.Add(val);
            }
        }
        else
        {
            // Any other period is treated as a week: 7 daily buckets ending today, filled the same
            // way as the month branch.
            numberOfDataEntry = 7;
            for (int i = 0; i < numberOfDataEntry; i++)
            {
                float val = 0;
                bool hasValue = false;
                var date = DateTime.Now.AddDays(-numberOfDataEntry + 1 + i);
                for (int j = 0; j < datesArray.Length && !hasValue; j++)
                {
                    if (date.DayOfYear == datesArray[j].DayOfYear && date.Year == datesArray[j].Year)
                    {
                        val = valuesArray[j];
                        hasValue = true;
                    }

                }

                if (val > defaultMaxValue)
                {
                    defaultMaxValue = val;
                    CeilDefaultMaxVal();
                }

                processedValues.Add(val);
            }
        }


        graph.Refresh();
        refreshGraphData();
    }

    /// <summary>
    /// Rounds defaultMaxValue up to a step that grows with its size: below 999 to the next 10,
    /// below 9999 to the next 100, otherwise to the next 1000. Examples: 845 becomes 850, 1234
    /// becomes 1300, 12345 becomes 13000.
    /// </summary>
    void CeilDefaultMaxVal()
    {
        if (defaultMaxValue < 999)
        {
            defaultMaxValue = Mathf.Ceil(defaultMaxValue / 10.0f) * 10.0f;
        }
        else if (defaultMaxValue < 9999)
        {
            defaultMaxValue = Mathf.Ceil(defaultMaxValue / 100.0f) * 100.0f;
        }
        else
        {
            defaultMaxValue = Mathf.Ceil(defaultMaxValue / 1000.0f) * 1000.0f;
        }
    }

    /// <summary>
    /// Sets the goal before the starting maximum because adjustMaxVal compares against defaultGoal.
    /// Page types outside these four cases leave both values as they were. Food, Exercise and
    /// Weight read the goal from the user's goal data; Diary uses a fixed 1000.
    /// </summary>
    void fillDefaultValues()
    {
        switch (pageType)
        {
            case (HomeMainPage.Diary):
                defaultGoal = 1000f;
                defaultMaxValue = adjustMaxVal(1300f);
                break;
            case (HomeMainPage.Food):
                defaultGoal = User.I.goalData.goalCaloriesPerDay;
                defaultMaxValue = adjustMaxVal(1500f);
                break;
            case (HomeMainPage.Exercise):
                defaultGoal = User.I.goalData.goalSteps;
                defaultMaxValue = adjustMaxVal(User.I.goalData.goalSteps * 1.2f);
                break;
            case (HomeMainPage.Weight):
                defaultGoal = User.I.goalData.goalWeight;
                defaultMaxValue = adjustMaxVal(User.I.goalData.goalWeight * 1.2f);
                // Weight rounds here as well: a goal of 60 gives adjustMaxVal(72) = 86.4, which
                // rounds up to 90.
                CeilDefaultMaxVal();
                break;
        }

    }

    /// <summary>
    /// Returns the goal when it exceeds val, otherwise val times 1.2. Example: a Food goal of 2000
    /// against 1500 gives 2000; a goal of 1200 gives 1800.
    /// </summary>
    float adjustMaxVal(float val)
    {
        if (defaultGoal > val)
            return defaultGoal;
        CeilDefaultMaxVal();
        return val * 1.2f;
    }

    /// <summary>
    /// Must follow Refresh, which fills processedValues and numberOfDataEntry for the same period.
    /// X positions are 1-based bucket numbers, and zero buckets produce no data point, so bars and
    /// line points appear only where there is data.
    /// </summary>
    void refreshGraphData()
    {

        List<Vector2> dataPoints = new List<Vector2>();
        List<Vector2> targetPoints = new List<Vector2>();

        // Cleared so labels, colors and hide positions from a previous call don't accumulate.
        graph.groups.Clear();
        series.pointColors.Clear();
        numberOfManualAddData.Clear();

        int consecutiveDaysWithoutData = 0;
        float prevVal = User.I.weight;
        bool weightHasPrevVal = false;
        for (int i = 0; i < processedValues.Count; ++i)
        {
            Debug.Log("value: " + processedValues[i]);
        }
        for (int i = 0; i < numberOfDataEntry; i++)
        {

            if (processedValues[i] > 0)
            {
                //Include missing data entries in between two existing data 
                if (consecutiveDaysWithoutData > 0 && pageType == HomeMainPage.Weight)
                {
                    // Weight gaps between two recorded values are filled with evenly spaced points
                    // on the straight line between them. Example: 60, 0, 0, 63 adds (2, 61) and
                    // (3, 62) before (4, 63) and records positions 2 and 3 for hiding.
                    if (weightHasPrevVal)
                    {
                        for (int j = 0; j < consecutiveDaysWithoutData; ++j)
                        {
                            dataPoints.Add(new Vector2(i + 1 - (consecutiveDaysWithoutData - j), prevVal + (j + 1) * (processedValues[i] - prevVal) / (consecutiveDaysWithoutData + 1)));
                            // Stores the 1-based position of the point just added;
                            // clearEmptyDataDots subtracts 1 to get the node index.
                            numberOfManualAddData.Add(dataPoints.Count);
                        }
                        consecutiveDaysWithoutData = 0;
                    }
                    
                }

                dataPoints.Add(new Vector2(i + 1, processedValues[i]));

                weightHasPrevVal = true;
                prevVal = processedValues[i];

            }
            else
            {
                // Gaps only count after the first recorded value, so leading empty buckets are
                // never filled, and a trailing gap stays empty because no later value closes it.
                if (weightHasPrevVal)
                {
                    consecutiveDaysWithoutData++;
                }
            }

            // The goal line gets a point for every bucket, empty or not, so it spans the full
            // width.
            targetPoints.Add(new Vector2(i + 1, defaultGoal));

            string displayText = i.ToString();

            if (datePeriodNow == HomeHistoryPeriod.Year)
            {
                var date = DateTime.Today.AddMonths(-numberOfDataEntry + 1 + i);

                // Month abbreviation in the app's culture; the replace moves a 月 character onto
                // its own line in cultures whose abbreviation contains it.
                displayText = date.ToString("MMM", LocalizationManager.I.currentCulture).Replace("月", "\n月");
            }
            else if (datePeriodNow == HomeHistoryPeriod.Month)
            {
                var date = DateTime.Today.AddDays(-numberOfDataEntry + 1 + i);

                // Labels today and every seventh day from the start (indexes 0, 7, 14 and 21); the
                // rest stay blank.
                if (i == numberOfDataEntry - 1) {
                    displayText = LocalizationManager.I.getVal("today");
                } else if (i % 7 == 0) {
                    displayText = date.ToString("d MMM", LocalizationManager.I.currentCulture);
                } else {
                    displayText = string.Empty;
                }

            }
            else
            {
                // Week view: today at the end, the full date on the first bucket, and bare day
                // numbers in between.
                if (i == numberOfDataEntry - 1) {
                    displayText = LocalizationManager.I.getVal("today");
                } else if (i == 0) {
                    var date = DateTime.Today.AddDays(-numberOfDataEntry + 1 + i);
                    displayText = date.ToString("d MMM", LocalizationManager.I.currentCulture);
                } else {
                    var date = DateTime.Today.AddDays(-numberOfDataEntry + 1 + i);
                    displayText = date.Day.ToString();
                }
            }

            graph.groups.Add(displayText);
        }

        // Only real and interpolated points go into the series, so their count can be smaller than
        // numberOfDataEntry.
        series.pointValues.SetList(dataPoints);

        // Hide the dots that has no data
        clearEmptyDataDots();


        //Set series type and line color
        if(pageType == HomeMainPage.Weight) {
            series.comboType = WMG_Series.comboTypes.line;
            // Weight is drawn as a line with smaller dots in the 28-day view; other pages are
            // drawn as bars that use per-point colors.
            series.pointWidthHeight = datePeriodNow != HomeHistoryPeriod.Month ? 28 : 25;
            series.lineColor = themeColor;
        } else {
            series.comboType = WMG_Series.comboTypes.bar;
            series.usePointColors = true;
        }

        // "####0" prints a whole number without group separators, e.g. 1560 as 1560.
        maxValueText.text = defaultMaxValue.ToString("####0");
        minValueText.text = defaultMinValue.ToString("####0");

        targetSeries.comboType = WMG_Series.comboTypes.line;
        targetSeries.pointValues.SetList(targetPoints); // dotted line
        targetSeries.hidePoints = true;


        // The axis top matches the value shown in maxValueText.
        graph.yAxis.AxisMaxValue = defaultMaxValue;
        graph.xAxis.HideAxisArrowTopRight = true;
        graph.xAxis.HideAxisArrowBotLeft = true;

        graph.Refresh();
        refreshGoalObject();
    }

    /// <summary>
    /// Hides the interpolated weight nodes so the line passes through them without a dot. It then
    /// widens every node narrower than 20 units to 20 for bar charts and for the 28-day weight
    /// view. An exception on one position is logged and the loop moves on.
    /// </summary>
    void clearEmptyDataDots()
    {
        List<GameObject> points = series.getPoints();
        Debug.Log("points cnt: " + points.Count);


        // Remove the bar or line node for missing data entries
        // e.g. If in 2017-06-01 has user has inputted weight on June 1 but not June 3, June 2 weight
        // the weight for June 2 does not exist, it is base on June 1 and June 3 data
        // Therefore June 2 should be displayed as invisible dot

        foreach (int hideIndex in numberOfManualAddData)
        {
            try
            {
                // Converts the 1-based position to an index and skips positions beyond the nodes
                // that exist.
                if (points.Count > hideIndex - 1)   //hideIndex start at 1
                {
                    points[hideIndex - 1].gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.StackTrace);
                Debug.LogError("hideIndex: " + hideIndex);
            }
        }

        if (pageType != HomeMainPage.Weight || datePeriodNow == HomeHistoryPeriod.Month)
        {
            foreach (WMG_Node node in series.nodeParent.GetComponentsInChildren<WMG_Node>())
            {
                var rectTransform = node.GetComponent<RectTransform>();
                Vector2 sizeDelta = rectTransform.sizeDelta;
                if (sizeDelta.x < 20)
                {
                    node.GetComponent<RectTransform>().sizeDelta = new Vector2(20, node.GetComponent<RectTransform>().sizeDelta.y);
                }
            }
        }
    }

    /// <summary>
    /// Runs after graph.Refresh, so clearEmptyDataDots is applied again to the nodes as they stand
    /// after that refresh. It then places a goal label beside the goal line: the Food page uses
    /// maxGameObject and a line in the theme color, and other pages use goalGameObject and a fixed
    /// line color.
    /// </summary>
    void refreshGoalObject()
    {
        clearEmptyDataDots();

        if (pageType == HomeMainPage.Food)
        {
            targetSeries.lineColor = themeColor;
            
            Image[] images = targetSeries.linkParent.GetComponentsInChildren<Image>();
            
            maxGameObject.SetActive(true);
            goalGameObject.SetActive(false);

            // The label is parented to the last segment image of the goal line and offset, then
            // moved back under this object. Unity keeps its world position when reparenting, so
            // the label keeps the height it got from the line, and its x is then set to half the
            // graph width.
            maxGameObject.transform.parent = images[images.Length - 1].transform;
            maxGameObject.transform.localPosition = new Vector3(0, -140, 0);
            maxGameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = defaultGoal.ToString("####0");
            maxGameObject.transform.parent = this.transform;
            maxGameObject.transform.localPosition = new Vector3(graph.GetComponent<RectTransform>().rect.width / 2, maxGameObject.transform.localPosition.y, 0);
        }
        else
        {
            targetSeries.lineColor = new Color(1, 200 / 255f, 26 / 255f);

            Image[] images = targetSeries.linkParent.GetComponentsInChildren<Image>();
            maxGameObject.SetActive(false);
            goalGameObject.SetActive(true);

            // Without segment images the label keeps its current parent, and the offset is applied
            // relative to that parent instead.
            if (images.Length > 0)
            {
                goalGameObject.transform.parent = images[images.Length - 1].transform;
            }
            goalGameObject.transform.localPosition = new Vector3(0, -140, 0);
            goalGameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = defaultGoal.ToString("####0");
            goalGameObject.transform.parent = this.transform;
            goalGameObject.transform.localPosition = new Vector3(graph.GetComponent<RectTransform>().rect.width / 2 + 20, goalGameObject.transform.localPosition.y, 0);
        }

        // On bar pages every node image is switched to Filled type and given the theme color.
        if (pageType != HomeMainPage.Weight)
        {
            foreach (Image image in series.nodeParent.GetComponentsInChildren<Image>())
            {
                image.type = Image.Type.Filled;
                image.color = themeColor;
            }
        }

    }


    public void drawTestGraph()
    {
        var testValues = new float[7];
        var testDates = new DateTime[7];

        for (int i = 0; i < 7; i++)
        {
            testValues[i] = i * 1000;
            testDates[i] = DateTime.Today.AddDays(-i);
        }
    }
}
