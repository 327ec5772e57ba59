// The salon job as the program joins it: a new game in the town, a couple moved in and a salon built, then the
// "Location" scene with the salon flow that the help screen sets; the player reads each line, and in the salon
// (loaded over the conversation) hires the hair stylist, picks a type and the first of its looks, pays for it and
// leaves; the story ends and the town is back, with the client wearing the new hairstyle; no exception logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SalonJobTests : GameTests
    {
        public SalonJobTests() : base(11)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        // The player reads on (and closes kitty's messages) until the salon's home screen shows.
        private static void ReadUntilTheSalonOpens()
        {
            float end = Time.time + 120f;
            SalonScreenController salon = null;
            while (Time.time < end && (salon == null || !salon.homeScreenRT.gameObject.activeInHierarchy))
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                Program.Wait(1f);
                salon = UnityEngine.Object.FindObjectOfType<SalonScreenController>();
            }
            Assert.True(salon != null && salon.homeScreenRT.gameObject.activeInHierarchy);
        }

        // A salon is built and the player has 500 coins; the couple's first resident is the client, as
        // HelpCharacterScreen.EventButtonClicked sets it for a salon event, and the player reads on until the salon opens.
        private static void OpenTheSalonFor(CharacterCouple couple)
        {
            GameState gameState = GameWorld.GameState;
            gameState.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.PlaceOfInterest, LocationHelper.salon, true);
            gameState.player.coins = 500;
            gameState.client = couple.character1;
            gameState.otherCharacter = couple.character2;
            Top.Instance.innerFlow = (int)LocationSceneFlow.Salon;
            Top.Instance.ChangeScene("Location");
            ReadUntilTheSalonOpens();
        }

        // A salon button pressed (the player's command), after closing kitty's tutorial message if one is up.
        private static void Press(string command)
        {
            if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
            {
                Program.Wait(1f);
                Program.Run("call TopKittyMessage.ContinueButtonPressed");
                Program.Wait(1f);
            }
            Program.Run(command);
            Program.Wait(1f);
        }

        // The player reads on to the end of the story, until the town is back.
        private static void ReadUntilTown()
        {
            float end = Time.time + 120f;
            while (Time.time < end && SceneManager.GetActiveScene().name != "Kittyville")
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                Program.Wait(1f);
            }
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AClientGetsANewHairstyleAtTheSalonAndWearsItBackInTown()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            Character client = couple.character1;
            int hairstyle = client.Appearance.hairstyle;
            OpenTheSalonFor(couple);

            // The player hires the hair stylist (kitty's question asks first), picks the client's type and the first look,
            // pays for it and leaves, each by its button.
            Press("click unlockButton 0");
            Press("click Confirm Question");
            Assert.True(gameState.player.progression.salonUnlocks[0]);
            Assert.Equal(500u - PriceHelper.GetPrice("#cost_salon_unlock_hairstyle"), gameState.player.coins);
            Assert.False(UnityEngine.Object.FindObjectOfType<SalonScreenController>().hairStyleButton.unlockCostText.gameObject.activeInHierarchy);
            Press("click button 0");
            Press("click Type " + client.outerTypeNumber);
            Press("click confirmButton");
            Press("click Look 1");
            SalonConfirmScreen confirm = UnityEngine.Object.FindObjectOfType<SalonConfirmScreen>();
            int newHairstyle = confirm.characterVisuals.character.Appearance.hairstyle;
            uint coins = gameState.player.coins;
            Press("click confirmButton");
            Assert.Equal(coins - uint.Parse(confirm.costText.text), gameState.player.coins);
            Press("click exitButton");
            ReadUntilTown();

            Assert.NotEqual(hairstyle, newHairstyle);
            Assert.Equal(newHairstyle, client.Appearance.hairstyle);
            Assert.Equal(newHairstyle, client.Appearances.GetAppearance("main").hairstyle);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.makeovers));
            Assert.Empty(exceptions);
        }

        // The colourist (hired from the start) is opened from the home screen; the player picks the second colour, confirms
        // it and pays for it on the confirm screen, and the client's hair takes that colour.
        [Fact]
        public void TheColouristChangesTheClientsHairColourForItsPrice()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            Character client = couple.character1;
            int colour = client.Appearance.colour_hair;
            OpenTheSalonFor(couple);
            SalonScreenController salon = UnityEngine.Object.FindObjectOfType<SalonScreenController>();

            Press("click Colourist");
            Press("click Colour 2");
            int newColour = salon.colouristScreen.hairColourButtons[1].colourNumber;
            Press("click Confirm Colour");
            uint coins = gameState.player.coins;
            Press("click confirmButton");

            Assert.NotEqual(colour, newColour);
            Assert.Equal(newColour, client.Appearance.colour_hair);
            Assert.True(coins > gameState.player.coins);
            Assert.Equal(coins - uint.Parse(salon.confirmScreen.costText.text), gameState.player.coins);
            Assert.Empty(exceptions);
        }

        // The facial stylist (facial hair for a man, make-up for a woman) offers three looks for the edgy type, each a
        // style of the table other than the client's own and the other looks'.
        [Theory]
        [InlineData(Gender.Male)]
        [InlineData(Gender.Female)]
        public void TheFacialStylistOffersThreeNewLooks(Gender gender)
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            Character client = couple.character1;
            client.genderNumber = (int)gender;
            client.Appearance.facial_hair = client.Appearance.make_up = 2;
            OpenTheSalonFor(couple);
            Press("click unlockButton 1");
            Press("click Confirm Question");
            Press("click button 0");
            Press("click Type 0");
            Press("click confirmButton");

            HashSet<int> styles = new HashSet<int> { 2 };
            foreach (UICharacterVisuals look in UnityEngine.Object.FindObjectOfType<SalonStylesScreen>().characterVisualsArray)
            {
                Assert.True(styles.Add(gender == Gender.Male ? look.character.Appearance.facial_hair : look.character.Appearance.make_up));
            }
            Assert.Equal(4, styles.Count);
            Assert.Empty(exceptions);
        }
    }
}
