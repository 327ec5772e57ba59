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
        // The size a dream cloud is spawned at, before its round resizes it.
        private float dreamCloudScale;

        public LocationFlowsJobTests() : base(11)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        // The couple's partner relationship at that level on both sides, as a past proposal or wedding left it.
        private static void SetPartnerLevel(CharacterCouple couple, int level)
        {
            couple.character1.Relationships.PartnerRelationship.level = level;
            couple.character2.Relationships.PartnerRelationship.level = level;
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
                    vows.fullscreenButton.onClick.Invoke();
                    return true;
                }
                foreach (WeddingVowsGameItem item in vows.itemsArray)
                {
                    if (item.gameObject.activeInHierarchy && item.GetComponent<UnityEngine.UI.Button>().interactable && item.topic == vows.CurrentTopic)
                    {
                        item.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                        return true;
                    }
                }
            }
            // The wheel of destiny, once its intro lets it be swung: pressed at its middle, pulled out and swung round a
            // quarter turn; once it stops, the player goes on from its result.
            WheelOfFortune wheel = UnityEngine.Object.FindObjectOfType<WheelOfFortune>();
            if (wheel != null && (wheel.wheel.enabled || wheel.continueButton.gameObject.activeSelf))
            {
                gamesPlayed.Add("wheel");
                if (wheel.continueButton.gameObject.activeSelf)
                {
                    Program.Run("click continueButton");
                    return true;
                }
                Program.Run("press wheel");
                Program.Run("drag 960 700");
                Program.Run("drag 1073 653");
                Program.Run("drag 1120 540");
                Program.Run("release");
                return true;
            }
            DreamsGame dreams = UnityEngine.Object.FindObjectOfType<DreamsGame>();
            if (dreams != null && dreams.uiParentRT.gameObject.activeInHierarchy && dreams.confirmButton.gameObject.activeInHierarchy)
            {
                gamesPlayed.Add("dreams");
                dreamCloudScale = dreams.cloudPrefab.transform.localScale.x;
                // A dream is picked and confirmed as a player clicks them.
                if (dreams.confirmButton.interactable)
                {
                    Program.Run("click confirmButton");
                }
                else
                {
                    Program.Run("click " + Array.Find(dreams.topRowButtonArray, button => button.gameObject.activeInHierarchy).name);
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
            PlayUntil("Character Results", PlayMiniGames);
            PlayUntil("Kittyville", PlayMiniGames);

            Assert.Contains("dreams", gamesPlayed);
            // A cloud that its round doesn't resize is smaller than the largest (1) and larger than the smallest (0.6).
            Assert.Equal(0.8f, dreamCloudScale, 3);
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
            PlayUntil("Kittyville", PlayMiniGames);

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
            PlayUntil("Character Results", PlayMiniGames);
            Assert.Equal(2, couple.character1.Relationships.PartnerRelationship.level);
            PlayUntil("Kittyville", PlayMiniGames);

            Assert.Contains("vows", gamesPlayed);
            Assert.Contains("wheel", gamesPlayed);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.totalMarriages));
            Assert.Empty(exceptions);
        }
    }
}
