// The office interview's remaining topics as the program joins them: a new game in town, a couple moved in
// (CreateCharacters, GameState), the client's circumstances for the topic set up as the game's own code makes them
// (CharacterRelationshipUpdater...), the client taken to the office (client, innerFlow 1, "Office"); then the topic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class OfficeTopics2JobTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "office-topics2-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> exceptions = new List<string>();

        public OfficeTopics2JobTests()
        {
            Application.logMessageReceived += OnLog;
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            Program.RegisterScenes();
            EngineHost.LoadScene("Title Scene");
            Program.Wait(1f);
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

        // The player's tap on the shown choice whose option id is that.
        private static void Pick(string option)
        {
            UIChoiceBubble bubble = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
            Assert.NotNull(bubble);
            int index = Array.FindIndex(bubble.buttons, b => b.gameObject.activeInHierarchy && (string)b.tag == option);
            Assert.True(index >= 0, "no choice " + option);
            Program.Run("call UIChoiceBubble.Button" + (index + 1) + "Clicked");
            Program.Wait(3f);
        }

        // A new game and a couple moved into a house.
        private static Character MoveIn()
        {
            GameState state = GameWorld.GameState;
            CharacterCouple couple = new CreateCharacters().MakeNewApplicantCouple(state);
            Building house = state.map.buildings.FirstOrDefault(b => b.buildingType == BuildingType.House && b.couple == null)
                ?? state.AddBuildingToKittyville(3 + state.couples.size * 2, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
            state.MoveCoupleIntoBuilding(couple, house);
            return couple.character1;
        }

        // The client, with an office appointment, taken into the office.
        private static void ToOffice(Character client)
        {
            GameState state = GameWorld.GameState;
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), locationKey = LocationHelper.kittyTowers,
                eventType = PlannedEventType.OfficeAppointment, specificDate = GameWorld.GameTime.CurrentDateTime });
            state.client = client;
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);
            Assert.Equal("Office", SceneManager.GetActiveScene().name);
        }

        private static Character NewGameWithClient()
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
            return MoveIn();
        }

        [Fact]
        public void AnActivityWithAnAcquaintanceIsScheduled()
        {
            Character client = NewGameWithClient();
            Character acquaintance = MoveIn();
            new CharacterRelationshipUpdater().MakeAcquaintances(GameWorld.GameState, client, acquaintance, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            ToOffice(client);
            Pick("friends");
            // The acquaintance's row in the contacts list, then the first activity, then tomorrow at 18:00.
            UnityEngine.Object.FindObjectsOfType<UIFriendsListItem>().First(i => i.GetComponentInParent<UIFriendsList>() != null).ViewDelegatePressed();
            Program.Wait(3f);
            Program.Run("call UIChoiceBubble.Button1Clicked");
            Program.Wait(5f);
            UIScheduleDatePicker picker = UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>();
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 1");
            picker.uiSchedulePage.uiSchedule.slots[18].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(5f);

            PlannedActivity plan = Assert.Single(client.State.plannedActivities);
            Assert.Equal(acquaintance.GetCharacterID(), plan.otherCharacterID);
            Assert.Equal(18, plan.hour);
            Assert.Equal(GameWorld.GameTime.CurrentDateTime.AddDays(1).DayOfWeek, plan.dayOfWeek);
            Assert.Contains(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.MakeFriends && e.otherCharacterID == acquaintance.GetCharacterID());
            Assert.Empty(exceptions);
        }
    }
}
