/*
 * Fills a graph at startup with one red "Mood" series of nine sample points. It also gives the x
 * axis 24 ticks labelled by hour and builds each tooltip from the node's y value.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GraphTesting : MonoBehaviour {
    public WMG_Axis_Graph graph;

    void Start()
    {
        List<Vector2> samples = new List<Vector2>();
        samples.Add(new Vector2(2, 50));
        samples.Add(new Vector2(8.5f, 55));
        samples.Add(new Vector2(27, 75));
        samples.Add(new Vector2(36, 60));
        samples.Add(new Vector2(52, 38));
        samples.Add(new Vector2(60, 40));
        samples.Add(new Vector2(71, 52.5f));
        samples.Add(new Vector2(81, 60));
        samples.Add(new Vector2(85, 70));

        WMG_Series series = graph.addSeries();
        series.seriesName = "Mood";
        series.pointValues.SetList(samples);
        series.pointColor = Color.red;

        // 24 matches the number of labels GetHourlyLabels returns.
        graph.xAxis.AxisNumTicks = 24;
        graph.xAxis.axisLabels.SetList(GetHourlyLabels());

        graph.theTooltip.tooltipLabeler = TooltipLabelHandler;
    }

    List<string> GetHourlyLabels()
    {
        List<string> results = new List<string>();
        for (int i = 0; i < 24; i++)
        {
            // Zero-padded two-digit hour, e.g. i = 7 gives "07:00".
            results.Add($"{i:00}:00");
        }
        return results;
    }

    string TooltipLabelHandler(WMG_Series series, WMG_Node node)
    {
        // The tooltip shows only the y value, e.g. 52.5 for the point at x = 71.
        Vector2 pVal = series.getNodeValue(node);
        return $"Score = {pVal.y}\nFriend";
    }
}
