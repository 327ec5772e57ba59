/*
 * Row type for the DBEdge table: a timestamped, typed link from an origin node ID to a destination
 * node ID, with an auto-incremented primary key. DBAccess stores each edge alongside a reversed
 * copy.
 */
using UnityEngine;
using System;
using SQLite4Unity3d;

public class DBEdge{
    public DBEdge()
    {

    }

    public DBEdge(DateTime timestamp, int edgeType, int originNodeId, int destinationNodeId)
    {
        Timestamp = timestamp;
        EdgeType = edgeType;
        Origin = originNodeId;
        Destination = destinationNodeId;
    }

    /// <summary>
    /// Stores the enum edge type as its int value.
    /// </summary>
    public DBEdge(DateTime timestamp, DBEdgeType edgeType, int originNodeId, int destinationNodeId) : this(timestamp, (int)edgeType, originNodeId, destinationNodeId)
    {
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    
    public DateTime Timestamp { get; set; }
    public int EdgeType { get; set; }
    public int Origin { get; set; }
    public int Destination { get; set; }

    /// <summary>
    /// Copies every field except Id, so inserting the clone creates a new row with its own key.
    /// </summary>
    public DBEdge Clone()
    {
        DBEdge edge = new DBEdge();

        edge.Timestamp = this.Timestamp;
        edge.EdgeType = this.EdgeType;
        edge.Origin = this.Origin;
        edge.Destination = this.Destination;

        return edge;
    }
}
