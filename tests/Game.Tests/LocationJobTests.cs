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

        // Blackjack, when its buttons wait for the player: hits below 17, else stands.
        private bool PlayBlackjack()
        {
            BlackjackGame blackjack = UnityEngine.Object.FindObjectOfType<BlackjackGame>();
            if (blackjack == null || !blackjack.buttonsCanvasGroup.interactable)
            {
                return false;
            }
            playedBlackjack = true;
            Program.Run(blackjack.PlayerTotal < 17 ? "call BlackjackGame.HitButtonPressed" : "call BlackjackGame.StandButtonPressed");
            return true;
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
            PlayUntil("Kittyville", PlayBlackjack);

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
            PlayUntil("Kittyville", PlayBlackjack);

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
            PlayUntil("Character Results", PlayBlackjack);
            Assert.Equal(1, relationship.level);
            PlayUntil("Kittyville", PlayBlackjack);

            Assert.True(gameState.player.xpTotal > 0);
            Assert.Empty(exceptions);
        }
    }
}
