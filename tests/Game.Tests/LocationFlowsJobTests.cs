// The relationship flows of the "Location" scene as the program joins them: a new game in the town, a couple moved in
// as the game moves couples in, the relationship brought to where the game plans the event, then the "Location" scene
// with the flow that the help screen sets; the player reads each line, takes the first choice and plays the mini-game
// (remembering where each card lies), until the scene changes; no exception logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LocationFlowsJobTests : GameTests
    {
        private readonly HashSet<string> gamesPlayed = new HashSet<string>();

        public LocationFlowsJobTests() : base(11)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        // A couple from the applicants, moved into a house: the first into the town's empty house, a later one into a
        // new house.
        private static CharacterCouple MoveCoupleIn(GameState gameState)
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

        // The couple's partner relationship at that level on both sides, as a past proposal or wedding left it.
        private static void SetPartnerLevel(CharacterCouple couple, int level)
        {
            couple.character1.Relationships.PartnerRelationship.level = level;
            couple.character2.Relationships.PartnerRelationship.level = level;
        }

        // The player: closes kitty's messages, reads on, takes the first choice, plays the mini-games and continues
        // from the results, until the scene is the one expected.
        private void PlayUntil(string sceneName)
        {
            float end = Time.time + 300f;
            while (Time.time < end && SceneManager.GetActiveScene().name != sceneName)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                RelationshipUpdateScreen results = UnityEngine.Object.FindObjectOfType<RelationshipUpdateScreen>();
                if (PlayMiniGames())
                {
                    // A game's move first: its kitty hint stays up while the player plays.
                }
                else if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (results != null && results.continueButton.gameObject.activeInHierarchy)
                {
                    Program.Run("click continueButton");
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

        // A move in the mini-game on the screen, if one waits for the player.
        private bool PlayMiniGames()
        {
            WeddingVowsGame vows = UnityEngine.Object.FindObjectOfType<WeddingVowsGame>();
            if (vows != null)
            {
                gamesPlayed.Add("vows");
                if (vows.fullscreenButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call WeddingVowsGame.DoIntro");
                    return true;
                }
                foreach (WeddingVowsGameItem item in vows.itemsArray)
                {
                    if (item.gameObject.activeInHierarchy && item.GetComponent<UnityEngine.UI.Button>().interactable && item.topic == vows.CurrentTopic)
                    {
                        item.Selected();
                        return true;
                    }
                }
            }
            DreamsGame dreams = UnityEngine.Object.FindObjectOfType<DreamsGame>();
            if (dreams != null && dreams.uiParentRT.gameObject.activeInHierarchy && dreams.confirmButton.gameObject.activeInHierarchy)
            {
                gamesPlayed.Add("dreams");
                if (dreams.confirmButton.interactable)
                {
                    Program.Run("call DreamsGame.ConfirmButtonPressed");
                }
                else
                {
                    Array.Find(dreams.topRowButtonArray, button => button.gameObject.activeInHierarchy).Selected();
                }
                return true;
            }
            return false;
        }

        [Fact]
        public void AMarriedCoupleShareTheirDreamsAndTheResultsShowTheOutcome()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            SetPartnerLevel(couple, 2);

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.HappyEverAfter);
            PlayUntil("Character Results");
            PlayUntil("Kittyville");

            Assert.Contains("dreams", gamesPlayed);
            Assert.Equal(1, couple.character1.Relationships.PartnerRelationship.levelUpAttempts);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AClientComesOutToTheirPartnerAndTheTownCarriesOn()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            Character client = couple.character1;
            // A partner whose outer type scores the client's inner type well.
            client.innerTypeNumber = couple.character2.outerTypeNumber;

            GoToLocation(client, couple.character2, LocationSceneFlow.ComingOut);
            PlayUntil("Kittyville");

            Assert.True(client.Personality.hasRevealedInnerType);
            Assert.Contains(couple.character2.GetCharacterID(), client.State.charactersCameOutToo);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnEngagedCoupleSayTheirVowsAndAreMarriedInTheResults()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            SetPartnerLevel(couple, 1);

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.Wedding);
            PlayUntil("Character Results");
            Assert.Equal(2, couple.character1.Relationships.PartnerRelationship.level);
            PlayUntil("Kittyville");

            Assert.Contains("vows", gamesPlayed);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.totalMarriages));
            Assert.Empty(exceptions);
        }
    }
}
