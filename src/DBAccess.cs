/*
 * Runs graph queries over the SQLite database, where DBNode rows are linked by typed, timestamped
 * DBEdge rows. Each query method clears and then replaces the public nodes and edges lists, and
 * callers read those lists instead of a return value. DoTimelineUpdate selects nodes reached by
 * edges inside a time window. FinishTimelineUpdateQuery then widens that set by following outgoing
 * edges until no new nodes appear, and loads the edges that leave it. Inserts and updates go
 * through Database, which holds them in an open transaction until they are committed.
 */
using UnityEngine;
using System.Collections.Generic;
using SQLite4Unity3d;
using System;
using System.Text;

public class DBAccess
{
	/// <summary>
	/// When true, FinishTimelineUpdateQuery logs every loaded node and edge.
	/// </summary>
	public bool printDebug = false;

	/// <summary>
	/// Hold the results of the latest query. They are null until a query runs, and most queries
	/// assign a new list.
	/// </summary>
	public List<DBNode> nodes = null;
	public List<DBEdge> edges = null;

    private Database database = null;

    private string edgesDataEdgeStr = "";
    
    public DBAccess(Database db)
    {
        database = db;

        // The edge type values that the timeline edge query keeps, formatted as 1,2,4 for an SQL
        // IN list.
        edgesDataEdgeStr = string.Format("{0},{1},{2}", 1, 2, 4);
    }

    public void InsertNode(DBNode node)
    {
        database.Insert(node);
    }

    public void InsertEdge(DBEdge edge)
    {
        // Each edge is stored twice: once as given, and once reversed with its paired type from
        // DBTypes. For example, an Authored edge from node 5 to 9 also stores an AuthoredBy edge
        // from 9 to 5. Clone leaves Id unset, so the copy gets its own key.
        DBEdge edgeCopy = edge.Clone();
        edgeCopy.EdgeType = (int)DBTypes.GetAssociatedEdge((DBEdgeType)edge.EdgeType);
        edgeCopy.Destination = edge.Origin;
        edgeCopy.Origin = edge.Destination;

        database.Insert(edge);
        database.Insert(edgeCopy);
	}

    public void UpdateNode(DBNode node)
    {
        database.Update(node);
    }

    public void DoTimelineUpdate(DateTime startTime, DateTime endTime, int limit, bool sortDescending)
    {
        DoTimelineUpdate(startTime, endTime, limit, 0, sortDescending);
    }
    public void DoTimelineUpdate(DateTime startTime, DateTime endTime, int limit, int offset, bool sortDescending)
    {
        DoTimelineUpdate(startTime, endTime, limit, offset, sortDescending, null);
    }

    /// <summary>
    /// The filter text starts with AND and is placed before ORDER BY, so it narrows the WHERE
    /// clause. LIMIT and OFFSET page only this first node query; the expansion that follows can add
    /// more nodes beyond the limit.
    /// </summary>
    public void DoTimelineUpdate(DateTime startTime, DateTime endTime, int limit, int offset, bool sortDescending, DBTimelineUpdateFilter filter)
    {
        ResetData();

        string sortingString = GetSortString(sortDescending);
        string filteringString = string.Empty;

        if (filter != null)
        {
            filteringString = filter.GetQueryString();
        }

        // Attached edges to nodes that exist in the time period
        string queryStr = string.Format("SELECT DISTINCT DBNode.* FROM DBEdge JOIN DBNode ON DBEdge.Destination = DBNode.Id WHERE DBEdge.Timestamp >= '{0}' AND DBEdge.Timestamp < '{1}' AND DBNode.ObjectType NOT IN(0) {5} ORDER BY DBEdge.Timestamp {2} LIMIT {3} OFFSET {4}", DateHelper.ToDatabaseString(startTime), DateHelper.ToDatabaseString(endTime), sortingString, limit, offset, filteringString);

        // These seed nodes are replaced by the widened set in FinishTimelineUpdateQuery.
        nodes = database.Connection.Query<DBNode>(queryStr);

        FinishTimelineUpdateQuery(sortDescending);
    }

    /// <summary>
    /// Counts distinct nodes whose type is not 0 and that are reached by edges in the window. No
    /// filter, paging or expansion is applied, so the count can differ from what DoTimelineUpdate
    /// leaves in nodes.
    /// </summary>
    public int CountTimelineUpdates(DateTime startTime, DateTime endTime)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("SELECT COUNT(DISTINCT DBNode.Id) AS Count");
        sb.Append(" FROM DBNode JOIN DBEdge ON DBEdge.Destination = DBNode.Id ");
        sb.AppendFormat(" WHERE DBEdge.Timestamp >= '{0}' AND DBEdge.Timestamp < '{1}'", DateHelper.ToDatabaseString(startTime), DateHelper.ToDatabaseString(endTime));
        sb.Append(" AND DBNode.ObjectType NOT IN(0)");

        List<DBCount> queryResult = database.Connection.Query<DBCount>(sb.ToString());

        if (queryResult.Count > 0)
        {
            return queryResult[0].Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The inner query picks nodes of object type 1 or 3 that the user reaches through type 0 edges
    /// inside the window. The result is every type 2 edge starting from those nodes, whatever its
    /// timestamp; nodes is left empty.
    /// </summary>
    public void DoUserMentions(int userID, DateTime startTime, DateTime endTime)
    {
        ResetData();

        StringBuilder sb = new StringBuilder();
        sb.Append("SELECT DBEdge.* FROM DBEdge WHERE DBEdge.Origin IN (");
        sb.Append("SELECT DISTINCT DBNode.Id FROM DBEdge JOIN DBNode ON DBEdge.Destination = DBNode.Id");
        sb.AppendFormat(" WHERE DBEdge.EdgeType=0 AND DBEdge.Origin={0}", userID);
        sb.AppendFormat(" AND DBEdge.Timestamp >= '{0}' AND DBEdge.Timestamp < '{1}'", DateHelper.ToDatabaseString(startTime), DateHelper.ToDatabaseString(endTime));
        sb.Append(" AND DBNode.ObjectType IN (1,3)");
        sb.Append(") AND DBEdge.EdgeType=2");

        edges = database.Connection.Query<DBEdge>(sb.ToString());
    }

    /// <summary>
    /// The inner query picks type 3 nodes that the user reaches through type 3 edges inside the
    /// window. The result is every type 0 edge ending at those nodes, whatever its timestamp.
    /// </summary>
    public void DoUserSharedActivities(int userID, DateTime startTime, DateTime endTime)
    {
        ResetData();

        StringBuilder sb = new StringBuilder();
        sb.Append("SELECT DBEdge.* FROM DBEdge WHERE DBEdge.Destination IN (");
        sb.Append("SELECT DISTINCT DBNode.Id FROM DBEdge JOIN DBNode ON DBEdge.Destination = DBNode.Id");
        sb.AppendFormat(" WHERE DBEdge.EdgeType=3 AND DBEdge.Origin={0}", userID);
        sb.AppendFormat(" AND DBEdge.Timestamp >= '{0}' AND DBEdge.Timestamp < '{1}'", DateHelper.ToDatabaseString(startTime), DateHelper.ToDatabaseString(endTime));
        sb.Append(" AND DBNode.ObjectType=3");
        sb.Append(") AND DBEdge.EdgeType=0");

        edges = database.Connection.Query<DBEdge>(sb.ToString());
    }
    
    /// <summary>
    /// Leaves nodes holding the matching row, or empty if no node has that ID.
    /// </summary>
    public void DoGetNodeById(int nodeID)
    {
        ResetData();

        string queryStr = string.Format("SELECT * FROM DBNode WHERE DBNode.Id={0}", nodeID);

        nodes = database.Connection.Query<DBNode>(queryStr);
    }

    /// <summary>
    /// Loads every type 4 node and keeps those whose JSON Data matches the given town key. It then
    /// deletes those nodes and every edge touching them, and afterwards nodes holds the deleted
    /// nodes.
    /// </summary>
    public void DeleteAllJobAdsForLocation(string locationKey)
    {
        ResetData();

        string queryStr = string.Format("SELECT * FROM DBNode WHERE DBNode.ObjectType={0}", 4);

        nodes = database.Connection.Query<DBNode>(queryStr);
        
        BetterList<DBNode> usedNodes = new BetterList<DBNode>();

        // A fresh object is made for each node, so fields missing from a node's JSON keep their
        // defaults.
        DBJobAdvertData jobAdvertData = new DBJobAdvertData();

        for (int i = 0; i < nodes.Count; i++)
        {
            jobAdvertData = new DBJobAdvertData();
            JsonUtility.FromJsonOverwrite(nodes[i].Data, jobAdvertData);
            
            // Test if this node should be deleted
            if (ToolBox.StringCompare(jobAdvertData.locationTownKey, locationKey))
            {
                usedNodes.Add(nodes[i]);
            }
        }

        // nodes is narrowed to the matches, so MakeNodesIDString builds the delete list from them
        // alone.
        nodes.Clear();
        nodes.AddRange(usedNodes);
		
		StringBuilder sb = new StringBuilder();
        // Type 0 nodes would be skipped here, but every node in this list is type 4, so none are
        // dropped.
        MakeNodesIDString(sb, false);
        string nodeIDStr = sb.ToString();

        // Delete all of the nodes
        string deleteQueryStr = string.Format("DELETE FROM DBNode WHERE DBNode.Id IN ({0})",nodeIDStr);

        // Query runs the DELETE statements; any rows it returns are ignored.
        database.Connection.Query<DBNode>(deleteQueryStr);

        // Delete all of the edges
        string deleteEdgesQueryStr = string.Format("DELETE FROM DBEdge WHERE DBEdge.Origin IN ({0}) OR DBEdge.Destination IN ({0})", nodeIDStr);

        database.Connection.Query<DBNode>(deleteEdgesQueryStr);
    }

    // Private funcs

    private void FinishTimelineUpdateQuery(bool sortDescending)
    {
        // Widens the node set to everything reachable through outgoing edges of nodes whose type
        // is not 0. Each pass fetches the destinations of edges from the current IDs, plus any
        // current node that is the destination of some edge. It stops when a pass returns the same
        // count: 3 seed nodes might grow to 5, then stay at 5, and the loop ends.
        string sortingString = GetSortString(sortDescending);

        StringBuilder idBuilder = new StringBuilder();

        int lastNodeCount = nodes.Count;

        while (true)
        {
            MakeNodesIDString(idBuilder, false);

            string queryStr2 = string.Format("SELECT DISTINCT DBNode.* FROM DBEdge JOIN DBNode ON DBEdge.Destination = DBNode.Id WHERE DBEdge.Origin IN ({0}) OR DBNode.Id IN ({0})", idBuilder.ToString());

            nodes = database.Connection.Query<DBNode>(queryStr2);

            // If we haven't found any new nodes, then we can confidently say that we don't need to search for further nodes that have 
            // this node as  a parrent
            if (nodes.Count == lastNodeCount)
            {
                break;
            }

            lastNodeCount = nodes.Count;
        }

        // The ID list is rebuilt from the final set, so the edge query covers every node found.
        // Those edges are limited to the types in edgesDataEdgeStr and sorted by timestamp in the
        // requested direction.
        MakeNodesIDString(idBuilder, false);

        
        string queryStrEdges = string.Format("SELECT DISTINCT DBEdge.* FROM DBEdge JOIN DBNode ON DBEdge.Destination = DBNode.Id WHERE DBEdge.Origin IN ({0}) AND DBEdge.EdgeType IN ({1}) ORDER BY DBEdge.Timestamp {2}", idBuilder.ToString(), edgesDataEdgeStr, sortingString);

        edges = database.Connection.Query<DBEdge>(queryStrEdges);


        if (printDebug)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Debug.Log(string.Format("{0}, {1}, {2}", nodes[i].Id, (DBObjectType)nodes[i].ObjectType, nodes[i].Data));
            }
            for (int i = 0; i < edges.Count; i++)
            {
                Debug.Log(string.Format("{0}, {1}, {2}, {3}, {4}", edges[i].Id, edges[i].Timestamp, (DBEdgeType)edges[i].EdgeType, edges[i].Origin, edges[i].Destination));
            }
        }
    }

    /// <summary>
    /// Clears the lists in place, so a caller still holding the previous nodes or edges list sees
    /// it emptied.
    /// </summary>
    private void ResetData()
    {
        if (edges != null)
        {
            edges.Clear();
        }
        if (nodes != null)
        {
            nodes.Clear();
        }
    }

    /// <summary>
    /// Replaces the contents of sb with the node IDs, separated by commas. Type 0 nodes are skipped
    /// unless includeUsers is true: IDs 4 (type 0), 7 and 9 give 7,9, and no eligible nodes give an
    /// empty string.
    /// </summary>
    private void MakeNodesIDString(StringBuilder sb, bool includeUsers)
    {
        // Add in all of the IDs
        sb.Length = 0;

        bool addedFirst = false;

        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].ObjectType != 0 || includeUsers)
            {
                if (addedFirst)
                {
                    sb.Append(",");
                }
                else
                {
                    addedFirst = true;
                }
                
                sb.Append(nodes[i].Id);
            }
        }
    }

    private string GetSortString(bool sortDescending)
    {
        if (sortDescending)
        {
            return "DESC";
        }
        return "ASC";
    }

}
