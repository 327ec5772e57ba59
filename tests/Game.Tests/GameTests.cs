// What the job tests share: each test a game of its own (a new data folder), the engine stand-in reset and the title
// scene loaded as the program starts it; each exception the game logs is kept, with its stack, for the test to check;
// a location entered as the help screen enters it, a couple moved in, and the player playing on to a scene.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public abstract class GameTests : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly List<string> exceptions = new List<string>();
        private readonly int? seed;

        // seed: the random state that the title scene starts from, where a test's game depends on it.
        protected GameTests(int? seed = null)
        {
            this.seed = seed;
            Application.logMessageReceived += OnLog;
            Boot();
        }

        protected void Boot()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            if (seed.HasValue)
            {
                UnityEngine.Random.InitState(seed.Value);
            }
            Program.RegisterScenes();
            EngineHost.LoadScene("Title Scene");
            Program.Wait(1f);
        }

        protected virtual void OnLog(string text, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                exceptions.Add(text + "\n" + stackTrace);
            }
        }

        // As HelpCharacterScreen.EventButtonClicked: the client and the other character, the flow, then the scene.
        protected static void GoToLocation(Character client, Character other, LocationSceneFlow flow)
        {
            GameWorld.GameState.client = client;
            GameWorld.GameState.otherCharacter = other;
            Top.Instance.innerFlow = (int)flow;
            Top.Instance.ChangeScene("Location");
            for (int i = 0; i < 30 && SceneManager.GetActiveScene().name != "Location"; i++)
            {
                Program.Wait(1f);
            }
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
        }

        // A couple from the applicants (the edgy and vintage types unlocked), moved into a house: the first into the town's
        // empty house, a later one into a new house.
        protected static CharacterCouple MoveCoupleIn(GameState gameState)
        {
            gameState.player.progression.StereotypeUnlocked(StereoType.Edgy);
            gameState.player.progression.StereotypeUnlocked(StereoType.Vintage);
            CharacterCouple couple = new CreateCharacters().MakeCoupleWithCompatibility(gameState, 2);
            new CreateCharacters().SetupCoupleForMoveIn(gameState, couple);
            Building house = null;
            for (int i = 0; i < gameState.map.buildings.size && house == null; i++)
            {
                Building building = gameState.map.buildings[i];
                if (building.buildingType == BuildingType.House && building.couple == null)
                {
                    house = building;
                }
            }
            house = house ?? gameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.House, "#house001", true);
            gameState.MoveCoupleIntoBuilding(couple, house);
            return couple;
        }

        // One of the character's compromise slots taken by an advice of their own (chores, three days from now).
        protected static void FillACompromiseSlot(Character character, DateTime now)
        {
            Advice advice = ProblemHelper.GetAdviceForProblem(character, character, character.Relationships.PartnerRelationship.opinions.UpdateOpinion(character, "domestic", OpinionType.Chores, -10f, now));
            advice.startDate = now;
            advice.endDate = now.AddDays(3);
            character.State.adviceTracking.currentAdviceList.Add(advice);
        }

        // The player, once a second: the mini-game's move where one waits for the player (its kitty hints stay up while
        // the player plays); else closes kitty's messages, continues from the results, reads on and answers (the choice
        // that choose picks, else the first); until the scene is the one expected.
        protected static void PlayUntil(string sceneName, Func<bool> gameMove, Func<UIChoiceBubble, int> choose = null)
        {
            float end = Time.time + 300f;
            while (Time.time < end && SceneManager.GetActiveScene().name != sceneName)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                RelationshipUpdateScreen results = UnityEngine.Object.FindObjectOfType<RelationshipUpdateScreen>();
                UIChoiceBubble choice = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
                if (gameMove())
                {
                }
                else if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (results != null && results.continueButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call CharacterResultsSceneRoot.ContinueButtonPressed");
                }
                else if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                else if (choice != null)
                {
                    Program.Run("call UIChoiceBubble.Button" + ((choose == null ? 0 : choose(choice)) + 1) + "Clicked");
                }
                Program.Wait(1f);
            }
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
        }

        // The player's tap on the shown choice whose option id is that.
        protected static void Pick(string option)
        {
            UIChoiceBubble bubble = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
            Assert.NotNull(bubble);
            int index = Array.FindIndex(bubble.buttons, b => b.gameObject.activeInHierarchy && (string)b.tag == option);
            Assert.True(index >= 0, "no choice " + option);
            Program.Run("call UIChoiceBubble.Button" + (index + 1) + "Clicked");
            Program.Wait(3f);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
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
    }
}
