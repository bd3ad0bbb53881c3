/*
 * Builds a seven-day step chart and a matching list for the log history screen. init parks the
 * panel off-screen, caches the graph and the health data, and then runs initUI once. For each day
 * from six days ago to today, initUI takes the first stored step count whose date matches that
 * day. It adds a capped bar, a point on the goal line, an axis label and a list row. It colours
 * the bar and shows the row's badge by comparing the count with the step goal, then fills the
 * header with the weekly total. showPanel and leavePanel slide the panel horizontally, and the
 * direction depends on whether the other panel is the food panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using DG.Tweening;
using AlreDex.Utils;

public class LogHistoryStepsPanelController : BasePanelController
{
    private WMG_Axis_Graph graph;
    private UserHealthData userHealthData;
    private WMG_Series series;
    public Color overTargetBarColor;
    public Color belowTargetBarColor;

    public GameObject groupHeader;
    public GameObject groupBodyPrefab;
    public Canvas canvas;

    public RectTransform dataListingContainer;

    public override void init(BaseSceneManager manager)
    {

        base.init(manager);

        // Starts the panel far to the right, out of view, until showPanel slides it to x = 0.
        float originalX = 2000;

        Vector2 pos = GetComponent<RectTransform>().anchoredPosition;
        pos.x = originalX;
        GetComponent<RectTransform>().anchoredPosition = pos;

        graph = GetComponentInChildren<WMG_Axis_Graph>();

        userHealthData = HealthManager.I.userHealthData;

        initUI();
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence mySequence = DOTween.Sequence();

        float startX = 0;

        // Coming from the food panel, this panel enters from the right edge (+canvas width); from
        // any other panel it enters from the left.
        if (fromPanel is LogHistoryFoodPanelController)
        {
            startX = canvas.GetComponent<RectTransform>().rect.width;
        }
        else
        {
            startX = -canvas.GetComponent<RectTransform>().rect.width;
        }

        Vector2 pos = GetComponent<RectTransform>().anchoredPosition;
        pos.x = startX;
        GetComponent<RectTransform>().anchoredPosition = pos;

        mySequence.Insert(0f, GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f));

        return mySequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence mySequence = DOTween.Sequence();

        // Leaving toward the food panel slides out to the right, mirroring showPanel, so the two
        // panels appear to move as one strip.
        if (toPanel is LogHistoryFoodPanelController)
        {
            mySequence.Insert(0f, GetComponent<RectTransform>().DOAnchorPosX(canvas.GetComponent<RectTransform>().rect.width, 0.5f));
        }
        else
        {
            mySequence.Insert(0f, GetComponent<RectTransform>().DOAnchorPosX(-canvas.GetComponent<RectTransform>().rect.width, 0.5f));
        }


        return mySequence;
    }

    void initUI()
    {
        // Each call adds two new series, and initUI is only called from init here, so the graph
        // ends up with one bar series and one target line.
        series = graph.addSeries();

        WMG_Series seriesTarget = graph.addSeries();

        List<Vector2> pointValues = new List<Vector2>();
        List<Vector2> pointTargetValues = new List<Vector2>();

        // Groups are cleared so the category labels match exactly the seven days added below.
        graph.groups.Clear();

        series.pointColors.Clear();

        float minValue = float.MaxValue;
        float maxValue = float.MinValue;

        float totalSteps = 0;

        // i = 0 is six days before now and i = 6 is today, so the chart and list run oldest to
        // newest.
        for (int i =0; i < 7; i++){

            int val = 0;
            bool foundValue = false;
            DateTime targetDate = DateTime.Now.AddDays(-6 + i);

            // Linear search that stops at the first match; a day with no stored entry keeps the
            // value 0.
            for (int j = 0; j < userHealthData.stepHistoryDates.Length && !foundValue; j++)
            {
                // The helper returns a UTC time, so the UTC calendar date of each entry is
                // compared with the local date of targetDate.
                DateTime histDate = UnixTimeStampToDateTime(userHealthData.stepHistoryDates[j]);

                DateTime histDateOnly = histDate.Date;

                if (histDateOnly.CompareTo(targetDate.Date) == 0)
                {
                    val = userHealthData.stepHistorValues[j];
                    foundValue = true;
                }

            }

            if(val < minValue)
            {
                minValue = val;
            }
            if(val > maxValue)
            {
                maxValue = val;
            }

            totalSteps += val;

            // Bars are capped at 10000 to fit the fixed axis. For example, 12,500 steps plots as
            // 10000, while the list row and the total still use 12,500.
            if(val < 10000)
            {
                pointValues.Add(new Vector2((i + 1), val));
            }else
            {
                pointValues.Add(new Vector2((i + 1), 10000));
            }

            pointTargetValues.Add(new Vector2((i + 1), User.I.goalData.goalSteps));

            string dateString = string.Empty;

            if (i == 6)
            {
                dateString = LocalizationManager.I.getVal("today").ToUpper();
            }
            else
            {
                var culture = LocalizationManager.I.currentCulture;
                // English uses the abbreviated day name ("ddd"), and other languages use the full
                // name ("dddd"), formatted with the current culture.
                var format = LocalizationManager.I.currentLanguage.Equals(AppLanguage.English) ? "ddd" : "dddd";
                dateString = targetDate.ToString(format, culture).ToUpper();
            }
            graph.groups.Add(dateString);

            GameObject groupBody = Instantiate(groupBodyPrefab);
            groupBody.transform.SetParent(dataListingContainer, false);
            // Each new row is moved to the top, so after the loop today's row is first and the
            // oldest day is last.
            groupBody.transform.SetAsFirstSibling();

            groupBody.transform.Find("date").GetComponent<Text>().text = (dateString);
            groupBody.transform.Find("description").GetComponent<Text>().text = "<size=80>" + val.ToString("#,##0") + "</size> " + LocalizationManager.I.getVal("steps");

            // The comparison is strict, so a count exactly equal to the goal gets the below-target
            // colour and no badge. Adding one colour per point keeps pointColors aligned with the
            // bars by index.
            if (val > User.I.goalData.goalSteps)
            {
                series.pointColors.Add(overTargetBarColor);
                groupBody.transform.Find("Image").gameObject.SetActive(true);
            }
            else
            {
                series.pointColors.Add(belowTargetBarColor);
                groupBody.transform.Find("Image").gameObject.SetActive(false);
            }

        }

        groupHeader.transform.Find("value").GetComponent<Text>().text = string.Format(LocalizationManager.I.getVal("X_steps"), totalSteps.ToString("#,##0"));
        // Moved to the top after all rows were inserted, so the header sits above today's row.
        groupHeader.transform.SetAsFirstSibling();

        // A fixed range of 0 to 10000 with 6 ticks puts a tick every 2000, which matches the six
        // manual labels below.
        graph.yAxis.AxisMaxValue = 10000;
        graph.yAxis.AxisNumTicks = 6;

        series.comboType = WMG_Series.comboTypes.bar;
        series.pointValues.SetList(pointValues);
        series.usePointColors = true;


        seriesTarget.comboType = WMG_Series.comboTypes.line;
        seriesTarget.hidePoints = true;
        seriesTarget.pointValues.SetList(pointTargetValues);
        seriesTarget.pointColor = overTargetBarColor;
        seriesTarget.lineColor = overTargetBarColor;

        List<string> tickValues = new List<string>();
        tickValues.Add("0K");
        tickValues.Add("2K");
        tickValues.Add("4K");
        tickValues.Add("6K");
        tickValues.Add("8K");
        tickValues.Add("10K");

        // Manual labels replace computed ones, so the axis shows the "0K" to "10K" strings
        // whatever the data range is.
        graph.yAxis.LabelType = WMG_Axis.labelTypes.manual;
        graph.yAxis.SetLabelsUsingMaxMin = false;
        graph.yAxis.axisLabels.SetList(tickValues);
        graph.yAxis.AxisLabelDistBetween = 80;
        graph.yAxis.UpdateAxesLabels();
        
    }

    /// <summary>
    /// Adds the seconds to the Unix epoch in UTC and returns a UTC DateTime.
    /// </summary>
    System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
        return dtDateTime;
    }
}
