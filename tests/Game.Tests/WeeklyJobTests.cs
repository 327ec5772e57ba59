// The weekly group of jobs as the program joins them: the credits from the title; the end of a week, reached the way
// the clock reaches it in a game that the game's own config loader set up, through the weekly results and back to
// the town.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class WeeklyJobTests : GameTests
    {
        // A game on the last day of its first week (Sunday noon) at level 2, with one couple in a house.
        private const string SundayConfig = "{\"game\":{\"days_elapsed\":6,\"unlocks\":\"skip\"},\"player\":{\"level\":2}," +
            "\"town\":{\"houses\":[{\"name\":\"h1\",\"data\":{\"key\":\"#house001\",\"pos_x\":3,\"pos_y\":5}}]}," +
            "\"couples\":[{\"character1\":{},\"character2\":{},\"house\":\"h1\",\"rel_level\":2}]}";

        private static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Program.Run(line);
            }
        }

        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // A new game from a config, as the debug menu's config loader starts one (Top.NewGame with newGameConfigJson).
        private static void NewGameFromConfig(string config)
        {
            Run("call TitleSceneRoot.StartTitleScene", "wait 10");
            Top.Instance.newGameConfigJson = config;
            Top.Instance.NewGame(true);
            Program.Wait(20f);
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
        }

        // Lets the clock run on to the end of the day; the last day of the week ends in the weekly update.
        private static void RunToEndOfWeek()
        {
            Assert.True(GameWorld.GameState.isLastDayOfWeek);
            Run("call UIGameClock.AdvanceSimulationButtonPressed");
            for (int i = 0; i < 20 && GameWorld.GameTime.CurrentDateTime.DayOfWeek != DayOfWeek.Monday; i++)
            {
                Program.Wait(10f);
            }
            Program.Wait(5f);
            Run("call UITimeSkipOverlay.MainButtonPressed", "wait 30");
            Assert.Equal("Weekly Update", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCreditsRollFromTheTitleAndGoBackToIt()
        {
            Run("call TitleSceneRoot.StartTitleScene", "wait 10", "call TitleSceneRoot.ShowCredits", "wait 40");

            Assert.Equal("Credits", SceneManager.GetActiveScene().name);
            CreditsSceneRoot credits = Find<CreditsSceneRoot>();
            Assert.False(credits.isEndOfGame);
            Assert.True(credits.controller.thanksForPlayingText.gameObject.activeInHierarchy);
            Assert.Equal("Thanks for watching the credits!", credits.controller.thanksForPlayingText.text);
            Assert.True(credits.tapToContinue.gameObject.activeInHierarchy);

            Run("click tapToContinue", "wait 10");
            Assert.Equal("Title Scene", SceneManager.GetActiveScene().name);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheEndOfAWeekShowsItsResultsPaysTheRentAndGoesBackToTown()
        {
            NewGameFromConfig(SundayConfig);
            uint coinsBefore = GameWorld.GameState.player.coins;

            RunToEndOfWeek();
            WeeklyResultsScreen results = Find<WeeklyResultsScreen>();
            Assert.True(results.continueButton.gameObject.activeInHierarchy);
            Assert.True(GameWorld.GameState.player.coins > coinsBefore);

            Run("call WeeklyResultsScreen.ContinueButtonPressed", "wait 20");
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.False(GameWorld.GameState.isLastDayOfWeek);
            Assert.Equal(DayOfWeek.Monday, GameWorld.GameTime.CurrentDateTime.DayOfWeek);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AConfigCoupleWithNeitherCharacterGivenIsMadeAndMovesIn()
        {
            NewGameFromConfig(SundayConfig.Replace("{\"character1\":{},\"character2\":{},", "{\"compatibility_level\":2,"));
            Assert.Equal(1, GameWorld.GameState.couples.size);
            Assert.NotNull(GameWorld.GameState.couples[0].character1);
            Assert.NotNull(GameWorld.GameState.couples[0].character2);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AConfigPlayerAtAFractionalLevelGetsTheXPOfThatFraction()
        {
            NewGameFromConfig(SundayConfig.Replace("\"level\":2", "\"level\":2.5"));
            Player player = GameWorld.GameState.player;
            Assert.Equal(player.GetLevelXP(2) + (player.GetLevelXP(3) - player.GetLevelXP(2)) / 2, player.xpTotal);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AWeeksGiftOfEachRarityComesFromAPlaceTheTownHas()
        {
            // A town whose only place is the restaurant, the first place the shop offers: the gift that one, two or three
            // missions unlock is one of the restaurant's.
            NewGameFromConfig(SundayConfig);
            GameWorld.GameState.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.PlaceOfInterest, "#location017", true);
            RunToEndOfWeek();
            WeeklyResultsGiftUnlock giftUnlock = Find<WeeklyResultsGiftUnlock>();
            System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            for (int missionsComplete = 1; missionsComplete <= 3; missionsComplete++)
            {
                typeof(WeeklyResultsGiftUnlock).GetMethod("ChooseGiftToUnlock", hidden).Invoke(giftUnlock, new object[] { missionsComplete });
                Assert.Equal("#location017", typeof(WeeklyResultsGiftUnlock).GetField("giftLocation", hidden).GetValue(giftUnlock));
            }
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AWeekWithAnEngagementRaisesTheReputationOnTheBadge()
        {
            NewGameFromConfig(SundayConfig);
            CharacterCouple couple = GameWorld.GameState.couples[0];
            GameWorld.GameState.weeklyProgress.partnerEngagements.Add(new WeeklyProgressCharacterPair(couple.character1.GetCharacterID(), 1, couple.character2.GetCharacterID(), 1));
            int reputationBefore = GameWorld.GameState.player.reputationTotal;

            RunToEndOfWeek();
            Program.Wait(20f);
            Assert.True(GameWorld.GameState.player.reputationTotal > reputationBefore);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void FromLevelThreeTheNewWeekSetsMissionsAndAFinishedOnePaysItsBonus()
        {
            NewGameFromConfig(SundayConfig.Replace("\"level\":2", "\"level\":3"));
            RunToEndOfWeek();
            Run("call WeeklyResultsScreen.ContinueButtonPressed", "wait 20");

            WeeklyMissions missions = GameWorld.GameState.player.weeklyMissions;
            Assert.True(GameWorld.GameState.player.progression.weeklyMissionsUnlocked);
            Assert.Equal(3, missions.missionList.Count);
            Assert.Equal(0, missions.NumberOfMissionsComplete());
            KittyvilleSceneRoot town = Find<KittyvilleSceneRoot>();
            Assert.Equal(KittyvilleSceneFlow.Progression, town.CurrentScreenFlow);
            // Kitty's progression screen lists the three missions.
            string[] headers = missions.missionList.ToArray().Select(m => GameText.GetString(m.key)).ToArray();
            for (int i = 0; i < 5 && !town.progressionScreen.weeklyMissionsParentRT.gameObject.activeInHierarchy; i++)
            {
                Run("call ProgressionScreen.FullscreenButtonPressed", "wait 3");
            }
            Assert.Equal(headers, town.progressionScreen.weeklyMissionsList.items.Where(m => m.gameObject.activeInHierarchy).Select(m => m.headerText.text));
            for (int i = 0; i < 5 && town.CurrentScreenFlow == KittyvilleSceneFlow.Progression; i++)
            {
                Run("call ProgressionScreen.FullscreenButtonPressed", "wait 3");
            }
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            // The first mission's stat is counted as the game counts it, up to its target; the popup shows it and pays its bonus.
            uint coins = GameWorld.GameState.player.coins;
            int target = int.Parse(SpreadsheetDatabase.Instance.GetTable("weekly_missions").GetValue(missions.missionList[0].key, "count"));
            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, missions.missionList[0].statName, target);
            Program.Wait(1f);
            Assert.True(missions.missionList[0].complete);
            Assert.True(Top.Instance.weeklyMissionsPopup.gameObject.activeSelf);
            Assert.Equal(GameText.GetString(missions.missionList[0].key), Top.Instance.weeklyMissionsPopup.descriptionText.text);
            Program.Wait(5f);
            uint bonus = uint.Parse(SpreadsheetDatabase.Instance.GetTable("weekly_missions").GetValue(missions.missionList[0].key, "bonus"));
            Assert.Equal(coins + bonus, GameWorld.GameState.player.coins);
            // The player info's missions tab lists them too, the first one complete.
            Run("call UIGameClock.KittyTowersButtonPressed", "wait 5", "click playerInfoButton", "wait 1", "click Missions Tab", "wait 1");
            UIWeeklyMissionsItem[] shown = Array.FindAll(UnityEngine.Object.FindObjectsOfType<UIWeeklyMissionsItem>(), m => m.gameObject.activeInHierarchy);
            Assert.Equal(headers, shown.Select(m => m.headerText.text));
            Assert.True(shown[0].completeImage.gameObject.activeSelf);
            Assert.False(Find<PlayerInfoScreen>().townNameText.gameObject.activeInHierarchy);
            Assert.False(Find<PlayerInfoScreen>().incomeScreen.gameObject.activeInHierarchy);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ALevelUpShowsItsUnlocksAfterTheNewTypeIsChosen()
        {
            NewGameFromConfig("{\"game\":{\"unlocks\":\"skip\"},\"player\":{\"level\":2}}");
            // The XP for the next level, and its notice, as the game's level-up debug action gives them.
            Player player = GameWorld.GameState.player;
            player.UpdateXP(player.GetLevelXP(3) - player.xpTotal);
            Assert.Equal(3, player.GetLevel());
            player.progression.notificationsRequired.LevelUnlocked(3);
            int types = player.progression.unlockedSterotypes.Count;

            Run("call KittyvilleSceneRoot.CheckProgression", "wait 5", "call ProgressionScreen.FullscreenButtonPressed", "wait 3",
                "call ProgressionScreen.FullscreenButtonPressed", "wait 3");
            KittyvilleSceneRoot town = Find<KittyvilleSceneRoot>();
            Assert.Equal(KittyvilleSceneFlow.StereotypeShopUnlock, town.CurrentScreenFlow);
            Assert.Equal(types + 1, player.progression.maxUnlockableStereoTypes);

            StereotypeShopItem website = Array.Find(UnityEngine.Object.FindObjectsOfType<StereotypeShopItem>(), item => !player.progression.IsStereotypeUnlocked(item.stereoType));
            // A place key that the places table lacks is queued ahead of the places that the new type unlocks.
            ProgressionUnlockScreen unlockScreen = town.progressionScreen.unlockScreen;
            unlockScreen.AddLocationUnlock("#locationNotInPlaces");
            List<string> placesBefore = player.progression.unlockedPOIs.ToList();
            Run("click " + website.name, "wait 2", "call StereotypeShop.OnConfirmPurchase", "wait 5", "click Confirm Website", "wait 5");
            Assert.True(player.progression.IsStereotypeUnlocked(website.stereoType));
            string[] newPlaces = player.progression.unlockedPOIs.Except(placesBefore).Select(key => GameText.GetString(key)).ToArray();
            Assert.Equal(4, newPlaces.Length);
            Run("call ProgressionScreen.FullscreenButtonPressed", "wait 3");
            Assert.True(town.progressionScreen.unlockScreen.gameObject.activeInHierarchy);

            // One tap an unlock of the level (progression.csv), then back to the map. The type's four new places fill the
            // first batch of places, each grown in to full size with its name; the key with no place is left out.
            string[] firstPlaces = null;
            for (int tap = 0; tap < 10 && town.CurrentScreenFlow != KittyvilleSceneFlow.Kittyville; tap++)
            {
                string[] shown = unlockScreen.locationItemGridRT.GetComponentsInChildren<ProgressionUnlockItem>()
                    .Where(item => item.transform.localScale == Vector3.one).Select(item => item.itemText.text).ToArray();
                firstPlaces = firstPlaces ?? (shown.Length > 0 ? shown : null);
                Run("call ProgressionScreen.FullscreenButtonPressed", "wait 3");
            }
            Assert.Equal(newPlaces, firstPlaces);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnAchievementReachedByItsStatShowsItsPopupAndPaysItsCoins()
        {
            NewGameFromConfig(SundayConfig);
            Achievements achievements = GameWorld.GameState.player.achievements;
            uint coins = GameWorld.GameState.player.coins;

            // Problems solved are counted as the game counts them, up to the achievement's target.
            StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.problemsSolved, achievements.GetAchievementTarget("#achievement12"));
            Program.Wait(1f);
            Assert.True(achievements.IsUnlocked("#achievement12"));
            Assert.True(Top.Instance.achievementPopup.gameObject.activeSelf);
            Assert.Equal(GameText.GetString("#achievement12"), Top.Instance.achievementPopup.titleText.text);
            Program.Wait(8f);
            uint reward = uint.Parse(SpreadsheetDatabase.Instance.GetTable("achievements").GetValue("#achievement12", "Coins"));
            Assert.Equal(coins + reward, GameWorld.GameState.player.coins);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheFinalAchievementWaitsForTheLastOrdinaryOne()
        {
            NewGameFromConfig(SundayConfig);
            Achievements achievements = GameWorld.GameState.player.achievements;

            // 29 of the 30 ordinary achievements.
            for (int i = 1; i < 30; i++)
            {
                achievements.UnlockAchievement("#achievement" + i.ToString("00"));
            }
            Assert.False(achievements.IsUnlocked("#achievement31"));

            achievements.UnlockAchievement("#achievement30");
            Assert.True(achievements.IsUnlocked("#achievement31"));
            Assert.Empty(exceptions);
        }
    }
}
