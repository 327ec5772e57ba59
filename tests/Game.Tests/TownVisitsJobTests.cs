// The town's ways into Kitty Towers and to a location as the program joins them, from a game whose intro is done: a new
// game is started, the intro's end state is set by the game's own skip (ProgressionScreen.SkipInitialStartup) with its
// first applicants moved into the starter house (GameState.MoveCoupleIntoBuilding), saved by the game, and continued
// from the next boot's title.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class TownVisitsJobTests : TownGameTests
    {
        [Fact]
        public void KittyTowersOpensFromTheClockAndItsAvatarInfoDeletesTheSaveIntoANewGame()
        {
            // The clock's Kitty Towers button zooms into the lobby, which shows the player's badge and info.
            Program.Run("call UIGameClock.KittyTowersButtonPressed");
            Program.Wait(3f);
            Assert.Equal(KittyvilleSceneFlow.KittyTowers, town.CurrentScreenFlow);
            // Its player info button, then the info's avatar button.
            Program.Run("click playerInfoButton");
            Program.Run("click Avatar Button");
            UIAvatarInfo info = town.kittyHQScreen.lobbyController.avatarInfo;
            Assert.Equal(GameWorld.GameState.player.avatar.GetDisplayName(), info.characterName.text);

            // Its edit button goes through the avatar's screens again; the quiz's skip keeps the personality, and the likes
            // screen the liked eye and hair colours (green, blonde).
            CharacterPersonality personality = GameWorld.GameState.player.avatar.Personality;
            personality.pRom = true;
            personality.eyeColourPreference = personality.hairColourPreference = 3;
            foreach (string tap in new[] { "Edit Button", "Confirm Edit", "nextButton", "nextButton", "nextButton", "nextButton",
                "nextButton", "nextButton", "skipButton", "Yes Button", "nextButton" })
            {
                Program.Run("click " + tap);
                Program.Wait(2f);
            }
            personality = GameWorld.GameState.player.avatar.Personality;
            Assert.True(personality.pRom);
            Assert.Equal(new[] { 3, 3 }, new[] { personality.eyeColourPreference, personality.hairColourPreference });
            Program.Run("click playerInfoButton");
            Program.Run("click Avatar Button");

            // Its delete button and the confirmation start a new game from the intro.
            Program.Run("click Delete Button");
            Program.Run("click Confirm Delete");
            Program.Wait(20f);
            KittyvilleSceneRoot newTown = Object.FindObjectOfType<KittyvilleSceneRoot>();
            Assert.Equal(KittyvilleSceneFlow.Progression, newTown.CurrentScreenFlow);
            Assert.False(GameWorld.GameState.player.progression.hasCompletedInitialSetup);
            Assert.Empty(GameWorld.GameState.couples);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ADoneTownsLobbyStartsANewTownAndKittysMessagesNameTheOldOne()
        {
            // The town inspection passed (the end of the game): Kitty Towers' lobby offers a new town.
            GameState state = GameWorld.GameState;
            string oldTown = state.townName;
            state.endGameScenarioComplete = true;
            Program.Run("call UIGameClock.KittyTowersButtonPressed");
            Program.Wait(3f);

            // Its new-village button, kitty's two messages tapped on, her pop-up's start button: the weekly update's
            // final messages name the town that is done.
            foreach (string tap in new[] { "newVillageButton", "backgroundButton", "backgroundButton", "Start New Village" })
            {
                Program.Run("click " + tap);
                Program.Wait(2f);
            }
            WeeklyResultsScreen results = null;
            for (int second = 0; second < 40 && (results == null || !results.tapToContinueButton.gameObject.activeInHierarchy); second++)
            {
                Program.Wait(1f);
                results = Object.FindObjectOfType<WeeklyResultsScreen>();
            }
            Assert.Equal(oldTown + " is all set, and its couples are happy.", results.kittyMessageHorizontalFinal.speechText.text);
            Program.Run("click tapToContinueButton");
            Program.Wait(2f);
            Assert.Equal("Another town needs a matchmaker. Let us pack our bags!", results.kittyMessageHorizontalFinal.speechText.text);

            // The last tap starts the new town, where kitty greets the player.
            Program.Run("click tapToContinueButton");
            Program.Wait(10f);
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.NotEqual(oldTown, GameWorld.GameState.townName);
            Assert.Equal("A new town is waiting for you.", Object.FindObjectOfType<KittyvilleSceneRoot>().progressionScreen.kittySpeechBubble.speechText.text);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void APartnerChatAtTheHouseIsTakenFromTheHelpScreenToItsLocation()
        {
            GameState state = GameWorld.GameState;
            Building house = state.map.buildings.ToList().First(b => b.couple == couple);
            state.gameSimulation.playerEventList.Add(new PlayerEvent { eventType = PlayerEventType.PartnerChat, location = house.townKey,
                clientCharacterID = couple.character1.GetCharacterID(), otherCharacterID = couple.character2.GetCharacterID() });
            state.currentBuilding = house;
            town.Flow(KittyvilleSceneFlow.HelpCharacter);

            // The help screen's first entry takes its event: the camera's snapshot of the house, the loading screen's
            // camera sequence for the client, the location scene, then the loading screen closes.
            Program.Run("click Help Entry 1");
            Program.Wait(3f);
            Assert.True(Top.Instance.loadingScreen.gameObject.activeSelf);
            Assert.Equal(couple.character1.GetDisplayName(), Top.Instance.loadingScreen.clientName.text);
            Assert.Equal("relationship_partner", Top.Instance.loadingScreen.relationshipLevelImage.sprite?.name);
            Program.Wait(10f);
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
            Assert.False(Top.Instance.loadingScreen.gameObject.activeSelf);
            Assert.Same(couple.character1, state.client);
            Assert.Equal(4, Top.Instance.innerFlow);
            Assert.Empty(exceptions);
        }
    }
}
