// Stand-in for Graph Maker (WMG_Series): one series of a graph, holding its point values, per-point data,
// colours and name, with one node per point. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Series : MonoBehaviour
{
    public string seriesName;
    public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
    public List<object> pointData = new List<object>();
    public Color pointColor = Color.white;
    public Color lineColor = Color.white;
    public WMG_Axis_Graph theGraph;

    private readonly List<WMG_Node> nodes = new List<WMG_Node>();

    private void Awake()
    {
        pointValues.onChanged = CreateOrDeleteSpritesBasedOnPointValues;
    }

    public Vector2 getNodeValue(WMG_Node node)
    {
        return pointValues[nodes.IndexOf(node)];
    }

    /// <summary>
    /// The data given for the node's point in pointData, or null when there is none.
    /// </summary>
    public object getNodeData(WMG_Node node)
    {
        int index = nodes.IndexOf(node);
        return index >= 0 && index < pointData.Count ? pointData[index] : null;
    }

    public void pointValuesListChanged(bool editorChange, bool countChanged, bool oneValChanged, int index)
    {
        if (countChanged)
        {
            CreateOrDeleteSpritesBasedOnPointValues();
        }
    }

    /// <summary>
    /// Makes or removes nodes so that there is one for each point value.
    /// </summary>
    public void CreateOrDeleteSpritesBasedOnPointValues()
    {
        while (nodes.Count < pointValues.Count)
        {
            nodes.Add(new WMG_Node());
        }
        while (nodes.Count > pointValues.Count)
        {
            nodes.RemoveAt(nodes.Count - 1);
        }
    }
}
