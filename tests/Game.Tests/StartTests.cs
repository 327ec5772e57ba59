// The start as the program joins it: the example's scenes, "Title Scene" with Top, a new game, StartGame into the
// town's intro, with no exception logged; the game's own save on a new day, found at the next boot's title and
// continued; and the save and load of a whole GameState (FullSerializer, the binary save, the SQLite database).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTests
    {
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
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheNewDaySaveIsContinuedFromTheNextBootsTitle()
        {
            // The first evening's tutorials: the end of the day, then the kitty feed, whose button the player taps.
            foreach (string line in new[] { "call TitleSceneRoot.StartGame", "wait 20", "call UIGameClock.SkipTimeButtonPressed", "wait 15",
                "call TopKittyMessage.ContinueButtonPressed", "wait 3", "call TutorialController.TutorialButtonPressed", "wait 1",
                "call UIGameClock.SkipTimeButtonPressed", "wait 15" })
            {
                Program.Run(line);
            }
            Assert.True(File.Exists(Path.Combine(dataPath, "GameA.txt")));
            GameState saved = GameWorld.GameState;
            DateTime savedTime = GameWorld.GameTime.CurrentDateTime;

            Boot();
            Assert.NotSame(saved, GameWorld.GameState);
            Program.Run("call TitleSceneRoot.StartTitleScene");
            Program.Wait(10f);
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);

            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.Equal(saved.townName, GameWorld.GameState.townName);
            Assert.Equal(saved.player.avatar.GetDisplayName(), GameWorld.GameState.player.avatar.GetDisplayName());
            // The saved day goes on from the saved hour (nothing to read holds the clock at the title's return).
            Assert.InRange(GameWorld.GameTime.CurrentDateTime, savedTime, savedTime.Date.AddDays(1));
            Assert.Empty(exceptions);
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
