// The level-1 intro as the program joins it: from StartGame through the progression screen's messages, the avatar's
// creation, the first type bought, the first couple's applications and their moving in, to the save the intro
// makes at its end, with no exception logged; then the map's tutorial that follows it opens the clock's shop.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IntroJobTests : GameTests
    {
        private static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Program.Run(line);
            }
        }

        private const string tap = "call ProgressionScreen.FullscreenButtonPressed";

        // From the title through the progression screen's first messages and the avatar's creation.
        private static void CreateTheAvatar()
        {
            const string next = "call CreateCharacterFlow.NextScreen";
            Run("call TitleSceneRoot.StartGame", "wait 20", tap, "wait 1", tap, "wait 1");

            // The avatar: name, birthday (Feb 2) and gender (a man), likes (men, green eyes), beliefs, outer and inner type, a
            // look edited (its facial hair removed on the fourth appearance screen), the fifteen questions, the card.
            Run("type firstNameInput anna", "type lastNameInput lee", "click Month Up", "click Day Up", "click Gender Up", next,
                "click Likes Down", "click Eye Colour Up", next,
                "call CreateScreenBeliefs.VegetarianNoPressed", "call CreateScreenBeliefs.HoroscopeNoPressed", next,
                "call CreateScreenStereotype.SelectStereotype 2", next, "call CreateScreenInnerType.SelectStereotype 3", next,
                "call CreateScreenChoice.SelectCharacter 0", "click Edit Look", next, next, next, "click Remove Facial", next, next, next);
            for (int question = 0; question < 15; question++)
            {
                Run("call CreateScreenPersonality.ChooseLeft", next);
            }
            Run("call CreateScreenAreYouSure.Continue", "wait 2", next, next, next, next, "wait 1");
        }

        // The first type bought brings the first couple's application.
        private static void BuyTheFirstType()
        {
            Run(tap, "wait 1", tap, "wait 1", tap, "wait 1", "click Website Hippy", "call StereotypeShop.OnConfirmPurchase", "wait 3",
                "click Confirm Website", "wait 1");
        }

        // The applicants move into the empty house; the intro's last message follows.
        private static void MoveTheApplicantsIn()
        {
            Run(tap, "wait 1", "call CoupleComparisonScreen.MoveInButtonPressed", "click #house001(Clone)", "wait 5", tap, "wait 1");
        }

        [Fact]
        public void TheIntroCreatesTheAvatarMovesTheFirstCoupleInAndSaves()
        {
            CreateTheAvatar();
            Player player = GameWorld.GameState.player;
            Assert.Equal("Anna Lee", player.avatar.GetDisplayName());
            Assert.Equal(2, player.avatar.outerTypeNumber);
            Assert.Equal(3, player.avatar.innerTypeNumber);
            Assert.Equal(new[] { 2, 2, 2 }, new[] { player.avatar.birthdayMonth, player.avatar.birthdayDay, player.avatar.Personality.eyeColourPreference });
            Assert.Equal(LikesGender.Men, player.avatar.GetLikesGender());
            // Its summary showed the sign and the beliefs' ticks (neither vegetarian nor a believer) by their pictures.
            CreateScreenAreYouSure summary = UnityEngine.Object.FindObjectsOfType<CreateScreenAreYouSure>(true)[0];
            Assert.Equal(new[] { "Aquarius", "cancel", "cancel" }, Array.ConvertAll(new[] { summary.horoscopeSprite, summary.horoscopeTick, summary.vegetarianTick }, image => image.sprite?.name));
            Assert.True(player.coins > 0);

            BuyTheFirstType();
            Assert.Contains(StereoType.Hippy, player.progression.unlockedSterotypes);
            CharacterCouple couple = Assert.Single(GameWorld.GameState.pendingCouples);
            MoveTheApplicantsIn();
            Assert.Empty(GameWorld.GameState.pendingCouples);
            Assert.Contains(couple, GameWorld.GameState.couples);
            Assert.True(player.progression.hasCompletedInitialSetup);

            // The intro's own save, made when its last message ends.
            SaveData saved;
            Assert.True(SaveHelper.LoadGame("GameA", out saved));
            Assert.True(saved.gameState.player.progression.hasCompletedInitialSetup);
            Assert.Equal("Anna Lee", saved.gameState.player.avatar.GetDisplayName());
            Assert.Equal(1, saved.gameState.player.avatar.Appearance.facial_hair);
            Assert.Equal(couple.character1.GetDisplayName(), saved.gameState.couples[0].character1.GetDisplayName());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ThePlayedIntroEndsWithTheClocksShopButtonInteractable()
        {
            CreateTheAvatar();
            BuyTheFirstType();
            MoveTheApplicantsIn();
            UIGameClock clock = UnityEngine.Object.FindObjectOfType<UIGameClock>();
            Assert.False(clock.shopButton.interactable);

            // The map's tutorial follows the intro; its last part opens the shop at the clock.
            Assert.Equal("#tutFirstMap1", Top.Instance.Kitty.CurrentTutorialKey);
            Run("wait 2", "call TopKittyMessage.ContinueButtonPressed", "wait 1", "call TopKittyMessage.ContinueButtonPressed", "wait 1");
            Assert.True(clock.shopButton.interactable);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheShopsPlacesOpenBeforeTheFirstPlaceIsBuilt()
        {
            CreateTheAvatar();
            BuyTheFirstType();
            MoveTheApplicantsIn();

            // The map's tutorial ends on the clock's shop button; the shop's places button opens the places on sale on the
            // shop's page, its back button hidden until the first place is built (#tutBuildPOI2 not yet seen).
            Run("wait 2", "click backgroundButton", "wait 1", "click backgroundButton", "wait 1", "click tutorialButton", "wait 1",
                "click buildLocationButton", "wait 1");
            ShopScreen shop = UnityEngine.Object.FindObjectOfType<ShopScreen>();
            Assert.True(shop.buildingShopRT.gameObject.activeInHierarchy);
            Assert.False(shop.backButton.activeSelf);
            Assert.Empty(exceptions);
        }
    }
}
