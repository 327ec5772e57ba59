// The location mini-games as the program joins them: a new game in the town, a couple moved in, then the "Location"
// scene with the flow that the help screen sets; the player reads each line, takes the first choice and plays the
// mini-game through its own handlers until the game reaches its result and the scene goes back to the town.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MiniGameJobTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "minigame-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> exceptions = new List<string>();

        public MiniGameJobTests()
        {
            Application.logMessageReceived += OnLog;
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            UnityEngine.Random.InitState(11);
            Program.RegisterScenes();
            EngineHost.LoadScene("Title Scene");
            Program.Wait(1f);
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        private void OnLog(string text, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                exceptions.Add(text);
            }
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

        // A couple from the applicants, moved into the town's empty house, and the location scene with the flow.
        private static CharacterCouple CoupleAtLocation(LocationSceneFlow flow)
        {
            GameState gameState = GameWorld.GameState;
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
            gameState.MoveCoupleIntoBuilding(couple, house);
            gameState.client = couple.character1;
            gameState.otherCharacter = couple.character2;
            // As the debug scenario list queues a partner panic.
            gameState.doPanicScenarioList.Add(true);
            Top.Instance.innerFlow = (int)flow;
            Top.Instance.ChangeScene("Location");
            for (int i = 0; i < 30 && SceneManager.GetActiveScene().name != "Location"; i++)
            {
                Program.Wait(1f);
            }
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
            return couple;
        }

        // The player, once a second: the mini-game's move if it asks for one; else closes kitty's messages, reads on,
        // takes the first choice; until the scene is the one expected.
        private void PlayUntil(string sceneName, Func<bool> gameMove)
        {
            float end = Time.time + 120f;
            while (Time.time < end && SceneManager.GetActiveScene().name != sceneName)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                if (gameMove())
                {
                }
                else if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                else if (UnityEngine.Object.FindObjectOfType<UIChoiceBubble>() != null)
                {
                    Program.Run("call UIChoiceBubble.Button1Clicked");
                }
                Program.Wait(1f);
            }
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheFirstPartnerPanicIsAPipeProblemThatThePlayerFixesByPickingTheMissingSection()
        {
            GameState gameState = GameWorld.GameState;
            CoupleAtLocation(LocationSceneFlow.PartnerChat);
            // The pipe game: while kitty points at the answers (the first panic ever), the player tries them in turn.
            int picks = 0;
            PlayUntil("Kittyville", () =>
            {
                PipeProblems pipes = UnityEngine.Object.FindObjectOfType<PipeProblems>();
                if (pipes == null || pipes.GetComponentInChildren<UIPointer>() == null)
                {
                    return false;
                }
                Program.Run("call PipeProblems.SectionPipeButtonClicked " + picks++ % 3);
                return true;
            });

            Assert.InRange(picks, 1, 3);
            Assert.Equal("panic - pipe problems", gameState.lastPanicScenario);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.partnerPanicEvents));
            // The game was won: it is tracked at the partner's difficulty.
            Assert.Equal(1, gameState.player.miniGameTracking.GetNumberOfMiniGamesAtLevel(MiniGameHelper.GetDifficulty()));
            Assert.Empty(exceptions);
        }
    }
}
