// What the job tests share: each test a game of its own (a new data folder), the engine stand-in reset and the title
// scene loaded as the program starts it; each exception the game logs is kept, with its stack, for the test to check;
// a location entered as the help screen enters it.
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
