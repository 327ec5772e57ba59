/*
 * Maps each edge type to its reverse, so the reversed copy that DBAccess.InsertEdge stores gets
 * the matching type. The pairs swap in both directions, and None or any unlisted type maps to
 * None.
 */
using UnityEngine;

public static class DBTypes
{
    public static DBEdgeType GetAssociatedEdge(DBEdgeType edgeType)
    {
        switch (edgeType)
        {
            case DBEdgeType.AuthoredBy:
                return DBEdgeType.Authored;
            case DBEdgeType.Authored:
                return DBEdgeType.AuthoredBy;
            case DBEdgeType.Tagged:
                return DBEdgeType.TaggedIn;
            case DBEdgeType.TaggedIn:
                return DBEdgeType.Tagged;
            case DBEdgeType.Comment:
                return DBEdgeType.CommentOn;
            case DBEdgeType.CommentOn:
                return DBEdgeType.Comment;
            case DBEdgeType.None:
            default:
                return DBEdgeType.None;
        }
    }
}
