// Stand-in for Graph Maker (WMG_List, WMG_Node, WMG_Link): the list type of graph values, a point's node
// of a series, and a link between nodes (named only by the game's IWMG_Path_Finding interface).
using System.Collections.Generic;

public class WMG_List<T>
{
    private readonly List<T> items = new List<T>();

    // Told when the values are replaced (the series keeps its nodes in line with them).
    internal System.Action onChanged;

    public int Count
    {
        get { return items.Count; }
    }

    public T this[int index]
    {
        get { return items[index]; }
    }

    public void SetList(IEnumerable<T> values)
    {
        items.Clear();
        items.AddRange(values);
        if (onChanged != null)
        {
            onChanged();
        }
    }
}

public class WMG_Node
{
}

public class WMG_Link
{
}
