/*
 * Builds extra WHERE conditions for DBAccess.DoTimelineUpdate from whichever options are switched
 * on and have a list. Each condition starts with AND and they are joined by spaces. When nothing
 * applies the result is an empty string, which leaves the query unchanged.
 */
using UnityEngine;
using System.Text;

public class DBTimelineUpdateFilter
{
    public bool useEdgeOrigin;
    public BetterList<int> edgeOriginList;

    public bool useEdgeType;

    public BetterList<int> edgeTypeList;

    public bool useNodeDataSearch;
    public bool useNotLikeNodeSearch;
    public BetterList<string> nodeDataSearchList; 

    public bool useNodeFiltering;
    public bool useNotInNodeFiltering;
    /// <summary>
    /// Only this list starts non-null. A null list makes its option's flag be ignored.
    /// </summary>
    public BetterList<int> nodeFilterList = new BetterList<int>();

    public DBTimelineUpdateFilter()
    {

    }

    public string GetQueryString()
    {
        // The count only decides whether a separating space is needed.
        int whereFiltersAppliedCount = 0;

        StringBuilder sb = new StringBuilder();

        // Unlike the data-search and node-type options, this condition is added even when its list
        // is empty.
        if (useEdgeOrigin && edgeOriginList != null)
        {
            sb.Append("AND DBEdge.Origin IN (");
            AddListToQuery(edgeOriginList, sb);
            sb.Append(")");
            whereFiltersAppliedCount++;
        }

        if (useEdgeType && edgeTypeList != null)
        {
            if (whereFiltersAppliedCount > 0)
            {
                sb.Append(' ');
            }
            sb.Append("AND DBEdge.EdgeType IN (");
            AddListToQuery(edgeTypeList, sb);
            sb.Append(")");
            whereFiltersAppliedCount++;
        }

        // Terms are LIKE patterns, so % and _ act as wildcards. Plain LIKE joins them with OR, so
        // any match passes; NOT LIKE joins them with AND, so the data must match none of them. The
        // terms a% and b% give AND ( DBNode.Data LIKE 'a%' OR DBNode.Data LIKE 'b%').
        if (useNodeDataSearch && nodeDataSearchList != null && nodeDataSearchList.Count > 0)
        {
            if (whereFiltersAppliedCount > 0)
            {
                sb.Append(' ');
            }
            sb.Append("AND (");
            for (int i = 0; i < nodeDataSearchList.Count; i++)
            {
                if (i > 0)
                {
                    if (useNotLikeNodeSearch)
                    {
                        sb.Append(" AND");
                    }
                    else
                    {
                        sb.Append(" OR");
                    }
                }
                sb.Append(" DBNode.Data");
                if (useNotLikeNodeSearch)
                {
                    sb.Append(" NOT LIKE ");
                }
                else
                {
                    sb.Append(" LIKE ");
                }
                sb.Append('\'');
                // Doubles single quotes so a term stays inside its SQL string: O'Neil becomes
                // O''Neil. A null term appends nothing.
                sb.Append(EscapeSqlString(nodeDataSearchList[i]));
                sb.Append('\'');
            }
            sb.Append(")");
            whereFiltersAppliedCount++;
        }

        if (useNodeFiltering && nodeFilterList != null && nodeFilterList.Count > 0)
        {
            if (whereFiltersAppliedCount > 0)
            {
                sb.Append(' ');
            }
            sb.Append("AND DBNode.ObjectType ");
            // Chooses whether node types are kept or excluded.
            if (useNotInNodeFiltering)
            {
                sb.Append("NOT IN (");
            }
            else
            {
                sb.Append("IN (");
            }
            AddListToQuery(nodeFilterList, sb);
            sb.Append(")");
            whereFiltersAppliedCount++;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes list.size values separated by commas with no trailing comma: 3, 5 and 8 give 3,5,8.
    /// </summary>
    private void AddListToQuery(BetterList<int> list, StringBuilder sb)
    {
        // Add in all of the IDs
        for (int i = 0; i < list.size; i++)
        {
            sb.Append(list[i]);
            if (i < list.size - 1)
            {
                sb.Append(',');
            }
        }
    }

    private static string EscapeSqlString(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }

}
