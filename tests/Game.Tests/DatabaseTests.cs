// The game's social database (Database and DBAccess over a real SQLite file): nodes and edges are stored, a
// time-window query finds them, and the database survives being saved inside an object and loaded again.
using System;
using FullSerializer;
using Xunit;

namespace Game.Tests
{
    public class DatabaseTests
    {
        private static readonly DateTime PostTime = new DateTime(2020, 1, 5, 10, 0, 0);

        // A user (object type 0) authors a post; DBAccess stores the edge and its reverse.
        private static DBNode StoreUserAndPost(Database database, DBAccess access)
        {
            DBNode user = new DBNode(DBObjectType.User, "{}");
            DBNode post = new DBNode(DBObjectType.Post, "{\"text\":\"hello\"}");
            access.InsertNode(user);
            access.InsertNode(post);
            access.InsertEdge(new DBEdge(PostTime, DBEdgeType.Authored, user.Id, post.Id));
            database.Commit();
            return post;
        }

        [Fact]
        public void StoredNodesAndEdgesAreFoundByATimeWindowQuery()
        {
            Database database = new Database();
            database.Init();
            try
            {
                DBAccess access = new DBAccess(database);
                DBNode post = StoreUserAndPost(database, access);
                Assert.True(post.Id > 0);

                access.DoTimelineUpdate(PostTime.AddHours(-1), PostTime.AddHours(1), 10, true);
                Assert.Contains(access.nodes, n => n.Id == post.Id && n.Data == "{\"text\":\"hello\"}");
                DBEdge edge = Assert.Single(access.edges);
                Assert.Equal((int)DBEdgeType.AuthoredBy, edge.EdgeType);
                Assert.Equal(post.Id, edge.Origin);
                Assert.Equal(PostTime, edge.Timestamp);
                Assert.Equal(1, access.CountTimelineUpdates(PostTime.AddHours(-1), PostTime.AddHours(1)));

                // An hour later the window holds nothing.
                access.DoTimelineUpdate(PostTime.AddHours(1), PostTime.AddHours(2), 10, true);
                Assert.Empty(access.edges);
                Assert.Equal(0, access.CountTimelineUpdates(PostTime.AddHours(1), PostTime.AddHours(2)));

                // An update finds its row by the primary key.
                post.Data = "{\"text\":\"edited\"}";
                access.UpdateNode(post);
                database.Commit();
                access.DoGetNodeById(post.Id);
                Assert.Equal("{\"text\":\"edited\"}", Assert.Single(access.nodes).Data);
            }
            finally
            {
                database.DeleteDBFile();
            }
        }

        [Fact]
        public void TheDatabaseFileTravelsInsideTheSaveAndOpensAgainAfterLoading()
        {
            Database database = new Database();
            database.Init();
            Database loaded = new Database();
            try
            {
                DBAccess access = new DBAccess(database);
                StoreUserAndPost(database, access);

                fsData data;
                Assert.True(new fsSerializer().TrySerialize(database, out data).Succeeded);
                Assert.True(data.AsDictionary.ContainsKey("data"));

                Assert.True(new fsSerializer().TryDeserialize(data, ref loaded).Succeeded);
                Assert.NotEqual(database.GetFullPath(), loaded.GetFullPath());
                loaded.Connect(false);

                DBAccess loadedAccess = new DBAccess(loaded);
                loadedAccess.DoTimelineUpdate(PostTime.AddHours(-1), PostTime.AddHours(1), 10, true);
                Assert.Single(loadedAccess.edges);

                // The saved connection was opened again after the save.
                access.DoTimelineUpdate(PostTime.AddHours(-1), PostTime.AddHours(1), 10, true);
                Assert.Single(access.edges);
            }
            finally
            {
                database.DeleteDBFile();
                loaded.DeleteDBFile();
            }
        }
    }
}
