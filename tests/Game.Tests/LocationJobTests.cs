// The location jobs as the program joins them: a new game in the town, a couple moved in as the game moves couples
// in, then the "Location" scene with the flow that the help screen (or the debug scenario list) sets; the player
// reads each line, takes the first choice and plays the mini-game, until the scene changes; no exception logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LocationJobTests : GameTests
    {
        private bool playedBlackjack;

        public LocationJobTests() : base(11)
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

        // The player: closes kitty's messages, reads on, takes the first choice, plays blackjack (hits below 17) and
        // continues from the results, until the scene is the one expected.
        private void PlayUntil(string sceneName)
        {
            float end = Time.time + 120f;
            while (Time.time < end && SceneManager.GetActiveScene().name != sceneName)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                RelationshipUpdateScreen results = UnityEngine.Object.FindObjectOfType<RelationshipUpdateScreen>();
                BlackjackGame blackjack = UnityEngine.Object.FindObjectOfType<BlackjackGame>();
                if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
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
                else if (UnityEngine.Object.FindObjectOfType<UIChoiceBubble>() != null)
                {
                    Program.Run("call UIChoiceBubble.Button1Clicked");
                }
                else if (blackjack != null)
                {
                    playedBlackjack = true;
                    Program.Run(blackjack.PlayerTotal < 17 ? "call BlackjackGame.HitButtonPressed" : "call BlackjackGame.StandButtonPressed");
                }
                Program.Wait(1f);
            }
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void APartnerPanicArgumentIsPlayedOutAtTheBlackjackTableAndTheCoupleGoBackToTown()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            // As the debug scenario list queues "partner panic - argument".
            gameState.doPanicScenarioList.Add(true);
            gameState.potentialPanicScenario.Add("panic - argument");

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.PartnerChat);
            PlayUntil("Kittyville");

            Assert.True(playedBlackjack);
            Assert.Equal("panic - argument", gameState.lastPanicScenario);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.partnerPanicEvents));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TwoAcquaintancesFromNeighbouringHousesBecomeFriends()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple first = MoveCoupleIn(gameState);
            CharacterCouple second = MoveCoupleIn(gameState);
            CharacterRelationship relationship = first.character1.Relationships.GetRelationshipWithCharacter(second.character1.GetCharacterID());
            Assert.Equal(0, relationship.level);

            GoToLocation(first.character1, second.character1, LocationSceneFlow.MakeFriends);
            PlayUntil("Kittyville");

            Assert.Equal(1, relationship.level);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnAcceptedProposalLevelsTheCoupleUpInTheResultsAndReturnsToTown()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            CharacterRelationship relationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
            Assert.Equal(0, relationship.level);

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.Engagement);
            PlayUntil("Character Results");
            Assert.Equal(1, relationship.level);
            PlayUntil("Kittyville");

            Assert.True(gameState.player.xpTotal > 0);
            Assert.Empty(exceptions);
        }
    }
}
