/*
 * Seeds the game database with a small test graph and logs what it reads back. Start inserts user,
 * post, comment and information-reveal nodes, links them with authored, comment and tagged edges,
 * and runs DoTimelineUpdate over a time window. It then walks dBAccess.edges for AuthoredBy edges,
 * prints posts with their comments and reveal events, and commits. The helper methods share no
 * state; each one takes the DBAccess and searches its node and edge lists linearly.
 */
using UnityEngine;
using System;

public class DBTesting : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        var db = GameWorld.GameState.database;
        DBAccess dBAccess = new DBAccess(db);
        // One data object of each kind is reused for several nodes. Each node's JSON is made right
        // after its fields are set, so earlier nodes keep the values from before the next change.
        DBUserData user1 = new DBUserData();
        DBPostData post = new DBPostData();
        DBInformationRevealEventData eventD = new DBInformationRevealEventData();

        user1.gameID = 3;
        DBNode node1 = new DBNode();
        node1.ObjectType = (int)DBObjectType.User;
        node1.Data = JsonUtility.ToJson(user1);
        dBAccess.InsertNode(node1);

        // node1 already holds JSON with gameID 3; changing the shared object now affects only
        // node2, which stores gameID 10.
        user1.gameID = 10;
        DBNode node2 = new DBNode();
        node2.ObjectType = (int)DBObjectType.User;
        node2.Data = JsonUtility.ToJson(user1);
        dBAccess.InsertNode(node2);

        post.text = "Squirrels are so funny";
        DBNode node3 = new DBNode();
        node3.ObjectType = (int)DBObjectType.Post;
        node3.Data = JsonUtility.ToJson(post);
        dBAccess.InsertNode(node3);

        post.text = "I thought squirrels were extinct?";
        DBNode node4 = new DBNode();
        node4.ObjectType = (int)DBObjectType.Comment;
        node4.Data = JsonUtility.ToJson(post);
        dBAccess.InsertNode(node4);

        post.text = "You noob, they are very real!";
        DBNode node5 = new DBNode();
        node5.ObjectType = (int)DBObjectType.Comment;
        node5.Data = JsonUtility.ToJson(post);
        dBAccess.InsertNode(node5);

        eventD.revealingCharacterID = 10;
        eventD.infoRevealed = CharacterInfoCategory.BadHabit;
        DBNode node6 = new DBNode();
        node6.ObjectType = (int)DBObjectType.InformationRevealEvent;
        node6.Data = JsonUtility.ToJson(eventD);
        dBAccess.InsertNode(node6);

        // The edges read node Id values, so every node is inserted before any edge is built.
        DBEdge edgeUserPost1 = new DBEdge();
        edgeUserPost1.Origin = node1.Id;
        edgeUserPost1.Destination = node3.Id;
        edgeUserPost1.EdgeType = (int)DBEdgeType.Authored;
        edgeUserPost1.Timestamp = new DateTime(2016, 1, 10, 8, 0, 0);
        dBAccess.InsertEdge(edgeUserPost1);
        DBEdge edgeUserPost2 = new DBEdge();
        edgeUserPost2.Origin = node2.Id;
        edgeUserPost2.Destination = node4.Id;
        edgeUserPost2.EdgeType = (int)DBEdgeType.Authored;
        edgeUserPost2.Timestamp = new DateTime(2016, 1, 10, 9, 0, 0);
        dBAccess.InsertEdge(edgeUserPost2);

        // Each comment node points at the post it replies to with CommentOn, while its author
        // points at it with Authored.
        DBEdge edgeComment1 = new DBEdge();
        edgeComment1.Origin = node4.Id;
        edgeComment1.Destination = node3.Id;
        edgeComment1.EdgeType = (int)DBEdgeType.CommentOn;
        edgeComment1.Timestamp = new DateTime(2016, 1, 10, 9, 0, 0);
        dBAccess.InsertEdge(edgeComment1);

        DBEdge edgeUserPost3 = new DBEdge();
        edgeUserPost3.Origin = node1.Id;
        edgeUserPost3.Destination = node5.Id;
        edgeUserPost3.EdgeType = (int)DBEdgeType.Authored;
        edgeUserPost3.Timestamp = new DateTime(2016, 1, 10, 11, 0, 0);
        dBAccess.InsertEdge(edgeUserPost3);

        DBEdge edgeComment2 = new DBEdge();
        edgeComment2.Origin = node5.Id;
        edgeComment2.Destination = node3.Id;
        edgeComment2.EdgeType = (int)DBEdgeType.CommentOn;
        edgeComment2.Timestamp = new DateTime(2016, 1, 10, 11, 0, 0);
        dBAccess.InsertEdge(edgeComment2);

        // The reveal event is tagged to both users, with one edge each and the same timestamp.
        DBEdge edgeEvent = new DBEdge();
        edgeEvent.Origin = node6.Id;
        edgeEvent.Destination = node1.Id;
        edgeEvent.EdgeType = (int)DBEdgeType.Tagged;
        edgeEvent.Timestamp = new DateTime(2016, 1, 19, 16, 32, 00);
        dBAccess.InsertEdge(edgeEvent);

        DBEdge edgeEvent2 = new DBEdge();
        edgeEvent2.Origin = node6.Id;
        edgeEvent2.Destination = node2.Id;
        edgeEvent2.EdgeType = (int)DBEdgeType.Tagged;
        edgeEvent2.Timestamp = new DateTime(2016, 1, 19, 16, 32, 00);
        dBAccess.InsertEdge(edgeEvent2);

        // The timeline update runs on the inserted graph before the edges are scanned, so the scan
        // below sees the edge list as it stands after this call.
        dBAccess.DoTimelineUpdate(new DateTime(2016, 1, 10, 0, 0, 0), new DateTime(2016, 2, 20, 8, 0, 0), 50, true);

        // For an AuthoredBy edge, the origin is the created content; its destination is read later
        // as the author.
        for (int j = 0; j < dBAccess.edges.Count; j++)
        {
            if (dBAccess.edges[j].EdgeType == (int)DBEdgeType.AuthoredBy || dBAccess.edges[j].EdgeType == (int)DBEdgeType.AuthoredBy)
            {
                DBNode createdNode = GetNodeFromList(dBAccess.edges[j].Origin, dBAccess.nodes);
                if (createdNode != null)
                {
                    if (createdNode.ObjectType != (int)DBObjectType.User || createdNode.ObjectType != (int)DBObjectType.Comment)
                    {
                        // Only posts and information-reveal events are printed from here; comments
                        // are printed through their post.
                        if (createdNode.ObjectType == (int)DBObjectType.Post)
                            PrintPost(createdNode, dBAccess.edges[j], dBAccess);
                        else if (createdNode.ObjectType == (int)DBObjectType.InformationRevealEvent)
                        {
                            PrintInformationRevealEvent(createdNode, dBAccess.edges[j], dBAccess);
                        }
                    }
                }
            }
        }
        // Commit runs last, after all inserts and the timeline update.
        GameWorld.GameState.database.Commit();
    }

    /// <summary>
    /// Linear search by Id that returns the first match, or null when no node has that Id.
    /// </summary>
    DBNode GetNodeFromList(int nodeID, System.Collections.Generic.List<DBNode> nodes)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].Id == nodeID)
                return nodes[i];
        }
        return null;
    }

    void PrintPost(DBNode postNode, DBEdge edge, DBAccess dbAccess)
    {
        // The post's author is taken from the edge's destination node and printed as its raw JSON.
        DBNode userNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
        Debug.Log(string.Format("Post made on {0} by {1}\n{2}", edge.Timestamp, userNode.Data, postNode.Data));

        //Print comments on this post
        for (int j = dbAccess.edges.Count - 1; j >= 0; j--)
        {
            // The loop walks the edges from the end, so comments are printed newest-inserted
            // first.
            if (dbAccess.edges[j].Origin == postNode.Id && dbAccess.edges[j].EdgeType == (int)DBEdgeType.Comment)
                PrintComment(GetNodeFromList(dbAccess.edges[j].Destination, dbAccess.nodes), dbAccess.edges[j], dbAccess);
        }
    }

    void PrintComment(DBNode commentNode, DBEdge edge, DBAccess dbAccess)
    {
        DBNode userNode = null;
        // Scanning backwards with a break makes the most recently inserted AuthoredBy edge of the
        // comment decide the author.
        for (int j = dbAccess.edges.Count - 1; j >= 0; j--)
        {
            if (dbAccess.edges[j].Origin == commentNode.Id && dbAccess.edges[j].EdgeType == (int)DBEdgeType.AuthoredBy)
            {
                userNode = GetNodeFromList(dbAccess.edges[j].Destination, dbAccess.nodes);
                break;
            }
        }
        Debug.Log(string.Format("Comment made on {0} by {1}\n{2}", edge.Timestamp, userNode.Data, commentNode.Data));
    }

    void PrintInformationRevealEvent(DBNode eventNode, DBEdge edge, DBAccess dbAccess)
    {
        DBNode toNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
        // The event payload is deserialized from its JSON to print the revealing character ID and
        // the revealed category; the recipient is the edge's destination node.
        DBInformationRevealEventData data = JsonUtility.FromJson<DBInformationRevealEventData>(eventNode.Data);
        Debug.Log(string.Format("Event! {0}\nUser {1} revealed {2} to User {3}", edge.Timestamp, data.revealingCharacterID, data.infoRevealed, toNode.Data));
    }
}
