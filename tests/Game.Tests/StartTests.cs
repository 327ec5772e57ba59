// The start as the program joins it: the example's scenes, "Title Scene" with Top, a new game, StartGame into the
// town's intro; and the save and load of a whole GameState (FullSerializer, the binary save, the SQLite database).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            Program.RegisterScenes();
            EngineHost.LoadScene("Title Scene");
            Program.Wait(1f);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void TopBuildsANewGameAndStartGameOpensTheTownIntro()
        {
            GameState state = GameWorld.GameState;
            Assert.Same(Top.Instance, UnityEngine.Object.FindObjectOfType<Top>());
            Assert.Contains(state.map.buildings, b => b.townKey == "#locationKittyHQ");
            Assert.Contains(state.map.buildings, b => b.townKey == "#location033");
            Assert.NotNull(state.kitty);
            Assert.False(string.IsNullOrEmpty(state.townName));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TitleSceneRoot>());

            Program.Call("TitleSceneRoot.StartGame");
            Program.Wait(20f);

            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            KittyvilleSceneRoot town = UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>();
            Assert.NotNull(town);
            Assert.Same(town, Top.Instance.sceneRoot);
            Assert.True(town.progressionScreen.gameObject.activeInHierarchy);
            Assert.Same(state, GameWorld.GameState);
        }

        [Fact]
        public void ASavedGameComesBackWithItsTownCharactersMapAndDatabase()
        {
            GameState state = GameWorld.GameState;
            state.dbAccess.InsertNode(new DBNode(DBObjectType.User, "{\"saved\":true}"));
            state.database.Commit();
            string[] characters = state.GetFullListOfCharacters().Select(c => c.GetDisplayName()).ToArray();
            string[] buildings = state.map.buildings.Select(b => b.townKey).ToArray();
            int nodes = state.database.Connection.Table<DBNode>().Count();

            SaveHelper.SaveGame("GameA");
            Assert.True(File.Exists(Path.Combine(dataPath, "GameA.txt")));
            SaveData data;
            Assert.True(SaveHelper.LoadGame("GameA", out data));

            GameState loaded = data.gameState;
            Assert.NotSame(state, loaded);
            Assert.Equal(state.townName, loaded.townName);
            Assert.Equal(state.kitty.GetDisplayName(), loaded.kitty.GetDisplayName());
            Assert.Equal(characters, loaded.GetFullListOfCharacters().Select(c => c.GetDisplayName()).ToArray());
            Assert.Equal(buildings, loaded.map.buildings.Select(b => b.townKey).ToArray());
            Assert.NotEqual(state.database.dbName, loaded.database.dbName);
            Assert.Equal(nodes, loaded.database.Connection.Table<DBNode>().Count());
            Assert.Contains(loaded.database.Connection.Table<DBNode>().ToList(), n => n.Data == "{\"saved\":true}");
        }
    }
}
