// Stand-in for Graph Maker's axis graph (WMG_Axis_Graph, WMG_Axis, WMG_Node): holds the axes, groups and
// series; the axes' labels are Text objects under each axis, rebuilt whenever the graph refreshes.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class WMG_Axis_Graph : MonoBehaviour
{
    WMG_Axis x, y;
    GameObject seriesParent;
    readonly WMG_List<string> groupList = new WMG_List<string>();

    public WMG_Axis_Graph() { groupList.changed = Refresh; }

    public WMG_Axis xAxis { get { if (x == null) x = MakeAxis("xAxis", WMG_Axis.labelTypes.groups); return x; } }
    public WMG_Axis yAxis { get { if (y == null) y = MakeAxis("yAxis", WMG_Axis.labelTypes.ticks); return y; } }
    public WMG_List<string> groups => groupList;

    WMG_Axis MakeAxis(string name, WMG_Axis.labelTypes type)
    {
        var go = new GameObject(name);
        go.transform.SetParent(transform, false);
        var axis = go.AddComponent<WMG_Axis>();
        axis.isY = name == "yAxis";
        axis.labelType = type;
        axis.graph = this;
        return axis;
    }

    /// <summary>Adds a series (an object under the graph holding its nodes and links).</summary>
    public WMG_Series addSeries()
    {
        if (seriesParent == null)
        {
            seriesParent = new GameObject("Series");
            seriesParent.transform.SetParent(transform, false);
        }
        var go = new GameObject("Series" + (seriesParent.transform.childCount + 1));
        go.transform.SetParent(seriesParent.transform, false);
        var series = go.AddComponent<WMG_Series>();
        series.graph = this;
        series.Refresh();
        return series;
    }

    /// <summary>Lays out every series and axis label again from the values that are set.</summary>
    public void Refresh()
    {
        if (seriesParent != null)
            foreach (var s in seriesParent.GetComponentsInChildren<WMG_Series>(true)) s.Refresh();
        xAxis.UpdateAxesLabels();
        yAxis.UpdateAxesLabels();
    }

    internal Vector2 Size => GetComponent<RectTransform>().sizeDelta;
}

public class WMG_Axis : MonoBehaviour
{
    public enum labelTypes { ticks, ticks_center, groups, manual }

    internal WMG_Axis_Graph graph;
    internal bool isY;
    readonly WMG_List<string> labels = new WMG_List<string>();
    float max = 100, min;
    int numTicks = 5, skip;
    internal labelTypes labelType;
    bool useMaxMin = true;

    public WMG_Axis() { labels.changed = Changed; }

    public float AxisMaxValue { get => max; set { max = value; Changed(); } }
    public float AxisMinValue { get => min; set { min = value; Changed(); } }
    public int AxisNumTicks { get => numTicks; set { numTicks = value; Changed(); } }
    public int AxisLabelSkipInterval { get => skip; set { skip = value; Changed(); } }
    public labelTypes LabelType { get => labelType; set { labelType = value; Changed(); } }
    public bool SetLabelsUsingMaxMin { get => useMaxMin; set { useMaxMin = value; Changed(); } }
    public float AxisLabelDistBetween { get; set; }
    public bool HideAxisArrowTopRight { get; set; }
    public bool HideAxisArrowBotLeft { get; set; }
    public WMG_List<string> axisLabels => labels;

    void Changed() { if (graph != null) graph.Refresh(); }

    /// <summary>The texts shown: the graph's groups, the manual labels, or tick values from min to max.</summary>
    List<string> Texts()
    {
        var list = new List<string>();
        if (labelType == labelTypes.groups && graph != null)
            for (int i = 0; i < graph.groups.Count; i++) list.Add(graph.groups[i]);
        else if (labelType == labelTypes.manual || !useMaxMin)
            for (int i = 0; i < labels.Count; i++) list.Add(labels[i]);
        else
            for (int i = 0; i < numTicks; i++)
                list.Add((min + (numTicks <= 1 ? 0 : (max - min) * i / (numTicks - 1))).ToString("0.##", CultureInfo.InvariantCulture));
        return list;
    }

    /// <summary>Rebuilds the label objects ("AxisLabels" under the axis), every (skip+1)th one shown.</summary>
    public void UpdateAxesLabels()
    {
        var texts = Texts();
        var holder = transform.Find("AxisLabels");
        if (holder == null)
        {
            var go = new GameObject("AxisLabels");
            go.transform.SetParent(transform, false);
            holder = go.transform;
        }
        while (holder.childCount > texts.Count) DestroyImmediate(holder.GetChild(holder.childCount - 1).gameObject);
        while (holder.childCount < texts.Count)
        {
            var go = new GameObject("Label" + holder.childCount);
            go.transform.SetParent(holder, false);
            go.AddComponent<Text>();
        }
        Vector2 size = graph != null ? graph.Size : new Vector2(100, 100);
        float length = isY ? size.y : size.x;
        for (int i = 0; i < texts.Count; i++)
        {
            var label = holder.GetChild(i);
            label.GetComponent<Text>().text = texts[i];
            float at = texts.Count <= 1 ? 0 : length * i / (texts.Count - 1);
            label.localPosition = isY ? new Vector3(-AxisLabelDistBetween, at, 0) : new Vector3(at, -AxisLabelDistBetween, 0);
            label.gameObject.SetActive(i % (Mathf.Max(0, skip) + 1) == 0);
        }
    }
}

/// <summary>A point of a series: a bar or a dot (with an Image), its data label a child Text.</summary>
public class WMG_Node : MonoBehaviour { }
