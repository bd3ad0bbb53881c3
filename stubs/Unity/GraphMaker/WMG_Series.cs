// Stand-in for Graph Maker's WMG_Series: holds the values the code sets and, whenever they change, lays out
// one node (WMG_Node + Image, with a data label Text) per point under nodeParent and, for a line, one link
// (Image) between each pair of points under linkParent. A node's or label's active state is left as the code
// sets it, except when hidePoints or dataLabelsEnabled change.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class WMG_Series : MonoBehaviour
{
    public enum comboTypes { line, bar }
    public enum areaShadingTypes { None, Solid, Gradient }

    internal WMG_Axis_Graph graph;
    GameObject nodes, links;
    readonly WMG_List<Vector2> values = new WMG_List<Vector2>();
    readonly WMG_List<Color> colors = new WMG_List<Color>();
    comboTypes combo;
    Color line = Color.white, point = Color.white, labelColor = Color.white;
    bool usePerPointColors, hide, labelsOn;
    float pointSize = 10;
    int labelFontSize = 14;

    public WMG_Series() { values.changed = Refresh; colors.changed = Refresh; }

    public WMG_List<Vector2> pointValues => values;
    public WMG_List<Color> pointColors => colors;
    public comboTypes comboType { get => combo; set { combo = value; Refresh(); } }
    public Color lineColor { get => line; set { line = value; Refresh(); } }
    public Color pointColor { get => point; set { point = value; Refresh(); } }
    public bool usePointColors { get => usePerPointColors; set { usePerPointColors = value; Refresh(); } }
    public float pointWidthHeight { get => pointSize; set { pointSize = value; Refresh(); } }
    public Color dataLabelsColor { get => labelColor; set { labelColor = value; Refresh(); } }
    public int dataLabelsFontSize { get => labelFontSize; set { labelFontSize = value; Refresh(); } }
    /// <summary>
    /// Graph Maker draws shading under the series from these area-shading settings, but this stub
    /// only stores them and Refresh never reads them.
    /// </summary>
    public areaShadingTypes areaShadingType { get; set; }
    public Color areaShadingColor { get; set; }
    public float areaShadingAxisValue { get; set; }
    public int areaShadingTextureResolution { get; set; }

    public bool hidePoints
    {
        get => hide;
        set { hide = value; Refresh(); foreach (var n in getPoints()) n.SetActive(!hide); }
    }

    public bool dataLabelsEnabled
    {
        get => labelsOn;
        set { labelsOn = value; Refresh(); foreach (var l in getDataLabels()) l.SetActive(labelsOn); }
    }

    public GameObject nodeParent { get { if (nodes == null) nodes = Child("nodeParent"); return nodes; } }
    public GameObject linkParent { get { if (links == null) links = Child("linkParent"); return links; } }

    GameObject Child(string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(transform, false);
        return go;
    }

    /// <summary>The nodes, one per point value, in order.</summary>
    public List<GameObject> getPoints()
    {
        var list = new List<GameObject>();
        foreach (Transform t in nodeParent.transform) list.Add(t.gameObject);
        return list;
    }

    /// <summary>The data labels, one per point value, in order.</summary>
    public List<GameObject> getDataLabels()
    {
        var list = new List<GameObject>();
        foreach (Transform t in nodeParent.transform) list.Add(t.GetChild(0).gameObject);
        return list;
    }

    internal void Refresh()
    {
        if (gameObject == null) return;
        int n = values.Count;
        Sync(nodeParent.transform, n, i =>
        {
            var go = new GameObject("Node" + i);
            go.AddComponent<WMG_Node>();
            go.AddComponent<Image>();
            var label = new GameObject("DataLabel");
            label.transform.SetParent(go.transform, false);
            label.AddComponent<Text>();
            label.SetActive(labelsOn);
            go.SetActive(!hide);
            return go;
        });
        Sync(linkParent.transform, combo == comboTypes.line ? Mathf.Max(0, n - 1) : 0, i =>
        {
            var go = new GameObject("Link" + i);
            go.AddComponent<Image>();
            return go;
        });

        Vector2 size = graph != null ? graph.Size : new Vector2(100, 100);
        float xMin = graph != null ? graph.xAxis.AxisMinValue : 0, xMax = graph != null ? graph.xAxis.AxisMaxValue : 1;
        float yMin = graph != null ? graph.yAxis.AxisMinValue : 0, yMax = graph != null ? graph.yAxis.AxisMaxValue : 1;
        var at = new Vector2[n];
        for (int i = 0; i < n; i++)
        {
            Vector2 v = values[i];
            at[i] = new Vector2(Scale(v.x, xMin, xMax) * size.x, Scale(v.y, yMin, yMax) * size.y);
            var node = nodeParent.transform.GetChild(i);
            var rt = (RectTransform)node;
            if (combo == comboTypes.bar)
            {
                rt.sizeDelta = new Vector2(size.x / Mathf.Max(1, n) / 2, at[i].y);
                rt.localPosition = new Vector3(at[i].x, at[i].y / 2, 0);
            }
            else
            {
                rt.sizeDelta = new Vector2(pointSize, pointSize);
                rt.localPosition = at[i];
            }
            node.GetComponent<Image>().color = usePerPointColors && i < colors.Count ? colors[i] : point;
            var text = node.GetChild(0).GetComponent<Text>();
            text.text = v.y.ToString("0.##", CultureInfo.CurrentCulture);
            text.color = labelColor;
            text.fontSize = labelFontSize;
        }
        for (int i = 0; i < linkParent.transform.childCount; i++)
        {
            var rt = (RectTransform)linkParent.transform.GetChild(i);
            Vector2 a = at[i], b = at[i + 1];
            rt.localPosition = (a + b) / 2;
            rt.sizeDelta = new Vector2((float)System.Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y)), 2);
            rt.GetComponent<Image>().color = line;
        }
    }

    static float Scale(float v, float min, float max) => max > min ? (v - min) / (max - min) : 0;

    static void Sync(Transform parent, int count, System.Func<int, GameObject> make)
    {
        while (parent.childCount > count) DestroyImmediate(parent.GetChild(parent.childCount - 1).gameObject);
        while (parent.childCount < count) make(parent.childCount).transform.SetParent(parent, false);
    }
}
