/*
 * Draws a weight line chart covering every day from the first stored weight entry through today,
 * with an optional list of the recorded days. init parks the panel off-screen and builds the chart
 * and list once, and each later enable rebuilds only the chart, reusing the same two series. For
 * each day, initUI looks up the first matching entry, converts it from kg to the user's chosen
 * unit and plots only non-zero days. It also adds a goal-weight point and an axis label for every
 * day. The y-axis range and the shading floor are then derived from the smallest and largest
 * recorded values, and the goal line is set only when the user is not on a gain-weight goal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;

public class LogHistoryWeightPanelController : BasePanelController
{
    public Color sectionColor;
    private WMG_Axis_Graph graph;
    private UserHealthData userHealthData;
    private WMG_Series series, seriesTarget;

    public GameObject groupHeader;
    public GameObject groupBodyPrefab;
    public Color targetWeightColor;
    public Canvas canvas;

    public RectTransform dataListingContainer;

    public override void init(BaseSceneManager manager)
    {

        base.init(manager);

        float originalX = 2000;

        Vector2 pos = GetComponent<RectTransform>().anchoredPosition;
        pos.x = originalX;
        GetComponent<RectTransform>().anchoredPosition = pos;

        graph = GetComponentInChildren<WMG_Axis_Graph>();

        userHealthData = HealthManager.I.userHealthData;

        initUI();
    }

    /// <summary>
    /// Rebuilds the chart each time the panel is enabled, passing false so list rows created by
    /// init are not created again.
    /// </summary>
    void OnEnable()
    {
        initUI(false);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence mySequence = DOTween.Sequence();

        mySequence.Insert(0f, GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f));

        return mySequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence mySequence = DOTween.Sequence();

        mySequence.Insert(0f, GetComponent<RectTransform>().DOAnchorPosX(canvas.GetComponent<RectTransform>().rect.width, 0.5f));

        return mySequence;
    }

    void initUI(bool includeDataList = true)
    {
        // Series are created once and reused, so repeated initUI calls replace the points instead
        // of stacking new lines.
        if (series == null)
            series = graph.addSeries();

        if (seriesTarget == null)
            seriesTarget = graph.addSeries();

        List<Vector2> pointValues = new List<Vector2>();
        List<Vector2> pointTargetValues = new List<Vector2>();

        graph.groups.Clear();
        graph.xAxis.axisLabels.Clear();

        float minValue = float.MaxValue;
        float maxValue = float.MinValue;

        int ticksX = 30;

        DateTime startDateTime = DateTime.Today;

        // The first stored date is taken as the start of the range. With no entries the range
        // starts today, which gives a single tick.
        if (userHealthData.weightHistoryDates != null && userHealthData.weightHistoryDates.Length>0)
        {
            startDateTime = UnixTimeStampToDateTime(userHealthData.weightHistoryDates[0]);
        }

        DateTime dateToday = DateTime.Today;

        // One tick per calendar day. Example: a first entry 3 days ago at 08:00 is about 2.67 days
        // before today's midnight, which rounds up to 3, plus 1 gives 4 ticks.
        ticksX =Mathf.CeilToInt((float)dateToday.Subtract(startDateTime).TotalDays) + 1;

        for (int i = 0; i < ticksX; i++){

            float val = 0;

            // i = 0 is ticksX − 1 days ago and the last index is today, so x grows toward the
            // present.
            DateTime targetDate = DateTime.Now.AddDays(-ticksX+1+i);

            bool foundValue = false;

            for(int j=0; j<userHealthData.weightHistoryDates.Length && !foundValue; j++)
            {
                DateTime histDate = UnixTimeStampToDateTime(userHealthData.weightHistoryDates[j]);

                DateTime histDateOnly = histDate.Date;

                if (histDateOnly.CompareTo(targetDate.Date) == 0)
                {
                    // Stored weights are read as kilograms and converted to the unit the user has
                    // selected.
                    val = Helper.convertToSelectedWeightUnit(userHealthData.weightHistoryValues[j], WeightUnitType.kg);
                    foundValue = true;
                }
            }

            // A zero means no entry that day. It is excluded from the minimum so empty days don't
            // drag the axis down to 0.
            if(val < minValue && val != 0)
            {
                minValue = val;
            }
            if(val> maxValue)
            {
                maxValue = val;
            }

            // Days without an entry add no point, so the line joins the recorded days directly.
            if (val != 0)
            {
                pointValues.Add(new Vector2(i, val));
            }

            //1 day only keep current date
            if (ticksX == 1)
            {
                pointValues.Add(new Vector2(i+1, val));
            }

            string dateString = string.Empty;
            if (i == ticksX-1)
            {
                dateString = LocalizationManager.I.getVal("today");
            }
            else
            {
                // Custom "d/M" prints day and month, for example 5/3 for 5 March; the "/" is
                // replaced by the current culture's date separator.
                dateString = targetDate.ToString("d/M");
            }

            pointTargetValues.Add(new Vector2(i, Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit)));

            graph.groups.Add(dateString);
            graph.xAxis.axisLabels.Add(dateString);

            // Rows are made only for recorded days, and only on the init pass.
            if (val > 0)
            {
                if (includeDataList)
                {

                    GameObject groupBody = Instantiate(groupBodyPrefab);
                    groupBody.transform.SetParent(dataListingContainer, false);
                    groupBody.transform.SetAsFirstSibling();
                    groupBody.transform.Find("date").GetComponent<Text>().text = dateString;
                    groupBody.transform.Find("description").GetComponent<Text>().text = "<size=80>" + val.ToString("0.#") + "</size> " + Helper.getSelectedWeightUnitLocalizedText();
                }
            }
        }

        groupHeader.transform.SetAsFirstSibling();

        // Points start at x = 0, so the last one sits at ticksX − 1. With a single tick, the
        // maximum is 1 so that the extra point at x = 1 fits.
        graph.xAxis.AxisMaxValue = ticksX<=1 ? ticksX : ticksX-1;
        graph.xAxis.AxisLabelSkipInterval = ticksX<=1 ? 0 : ticksX - 2;

        // With no recorded weight, both bounds fall back to 50, giving an axis from 47 to 52.
        // Example with data: a maximum of 71.4 and a minimum of 68.2 give ceil(73.4) = 74 and
        // floor(65.2) = 65.
        if(maxValue == 0)
        {
            maxValue = 50;
            minValue = 50;
        }
        graph.yAxis.AxisMaxValue = Mathf.Ceil(maxValue + 2);
        graph.yAxis.AxisMinValue = Mathf.Floor(minValue - 3);
        graph.yAxis.AxisNumTicks = 6;

		series.pointValues.SetList(pointValues);

        series.lineColor = sectionColor;
		series.pointColor = sectionColor;
		series.comboType = WMG_Series.comboTypes.line;

		// Shading fills down to minValue − 3, the same offset used for the axis minimum before
		// flooring.
		series.areaShadingAxisValue = minValue-3;
		series.areaShadingType = WMG_Series.areaShadingTypes.Solid;
		series.areaShadingColor = sectionColor;

        // On a gain-weight goal this call leaves the second series untouched, so it keeps no
        // points unless set earlier.
        if (!User.I.isGainWeightGoal)
        {
            seriesTarget.comboType = WMG_Series.comboTypes.line;
            seriesTarget.hidePoints = true;
            seriesTarget.pointValues.SetList(pointTargetValues);
            seriesTarget.pointColor = targetWeightColor;
            seriesTarget.lineColor = targetWeightColor;
        }
    }

    /// <summary>
    /// Adds the seconds to the Unix epoch and converts to local time, so entries are matched by the
    /// local calendar date.
    /// </summary>
    System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }
}
