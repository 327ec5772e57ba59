// Stand-in for Graph Maker (WMG_Axis_Graph): an axis graph that holds its series, axes and tooltip
// settings as values. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis();
    public WMG_Axis yAxis = new WMG_Axis();
    public WMG_Graph_Tooltip theTooltip = new WMG_Graph_Tooltip();
    public Vector2 tooltipOffset;

    /// <summary>
    /// The GameObjects of the graph's series, in the order they were added.
    /// </summary>
    public List<GameObject> lineSeries = new List<GameObject>();

    public WMG_Series addSeries()
    {
        GameObject seriesObject = new GameObject("Series" + lineSeries.Count);
        seriesObject.transform.SetParent(transform, false);
        WMG_Series series = seriesObject.AddComponent<WMG_Series>();
        series.theGraph = this;
        lineSeries.Add(seriesObject);
        return series;
    }

    public void deleteSeriesAt(int index)
    {
        GameObject seriesObject = lineSeries[index];
        lineSeries.RemoveAt(index);
        Destroy(seriesObject);
    }

    /// <summary>
    /// Brings every series' nodes in line with its point values.
    /// </summary>
    public void Init()
    {
        foreach (GameObject seriesObject in lineSeries)
        {
            seriesObject.GetComponent<WMG_Series>().CreateOrDeleteSpritesBasedOnPointValues();
        }
    }
}

/// <summary>
/// One axis of a graph: its range, tick count and labels.
/// </summary>
public class WMG_Axis
{
    public float AxisMinValue;
    public float AxisMaxValue;
    public int AxisNumTicks;
    public WMG_List<string> axisLabels = new WMG_List<string>();
}

/// <summary>
/// The graph's tooltip: the labeler gives the text shown for a node.
/// </summary>
public class WMG_Graph_Tooltip
{
    public delegate string TooltipLabeler(WMG_Series series, WMG_Node node);

    public TooltipLabeler tooltipLabeler;
}
