// The town's jobs as the program joins them, from a game whose intro is done: a new game is started, the intro's end
// state is set by the game's own skip (ProgressionScreen.SkipInitialStartup) with its first applicants moved into the
// starter house (GameState.MoveCoupleIntoBuilding), saved by the game, and continued from the next boot's title.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class TownJobTests : TownGameTests
    {
        [Fact]
        public void ADayPassesWithTheCoupleInTown()
        {
            GameState state = GameWorld.GameState;
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            DateTime start = GameWorld.GameTime.CurrentDateTime;
            int nodes = state.database.Connection.Table<DBNode>().Count();

            // The clock's skip button runs the simulation hour by hour up to the evening, then through the night.
            Program.Run("call UIGameClock.SkipTimeButtonPressed");
            Program.Wait(15f);
            Assert.True(GameWorld.GameTime.CurrentDateTime > start);
            Program.Run("call UIGameClock.SkipTimeButtonPressed");
            Program.Wait(15f);

            Assert.Equal(start.Date.AddDays(1), GameWorld.GameTime.CurrentDateTime.Date);
            // The night's skip ends at 05:00.
            Assert.Equal(5, GameWorld.GameTime.CurrentHour);
            Assert.Same(couple, state.couples[0]);
            foreach (Character character in new[] { couple.character1, couple.character2 })
            {
                Assert.True(character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour) != null);
            }
            Assert.True(state.database.Connection.Table<DBNode>().Count() > nodes);
            RentalIncome rent = state.gameSimulation.lastRentalIncome;
            Assert.NotNull(rent);
            Assert.Contains(rent.incomes, income => income.buildingKey == LocationHelper.GetHouseKeyForCharacter(couple.character1) && income.GetRent() > 0);
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AHouseIsBoughtFromTheShopAndBuiltOnTheMap()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(500, false);
            int houses = state.map.buildings.ToList().Count(b => b.buildingType == BuildingType.House);

            // Shop, houses, the first house on sale and its pop-up's buy button start the build mode; a tap on a tile
            // (KittyvilleBuildArea.Update) where the starter house stands puts nothing there, a tap on a free one puts the
            // house there, the confirm button builds it.
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.BuildHousePressed");
            Assert.Equal(KittyvilleSceneFlow.BuildHouse, town.CurrentScreenFlow);
            UnityEngine.Object.FindObjectsOfType<UIBuildingShopItem>().First(i => i.gameObject.activeInHierarchy && i.button.interactable).Selected();
            Program.Run("call BuildingPopUp.OnBuildButtonPressed");
            KittyvilleBuildArea area = town.kittyvilleBuilder.buildArea;
            Assert.True(area.gameObject.activeInHierarchy);
            Building starter = state.map.buildings.ToList().First(b => b.buildingType == BuildingType.House);
            Program.Run("tile " + starter.gridPositionX + " " + starter.gridPositionY);
            Assert.Null(area.currentBuilding);
            int x = 0, y = 0;
            Assert.True(area.GetValidBuildPosition(1, 1, ref x, ref y));
            Program.Run("tile " + x + " " + y);
            Assert.NotNull(area.currentBuilding);
            town.buildHouseScreen.confirmHouseButton.onClick.Invoke();
            Program.Wait(3f);

            Building built = state.currentBuilding;
            Assert.Equal("#house001", built.spreadsheetKey);
            Assert.Equal(new Vector2(x, y), new Vector2(built.gridPositionX, built.gridPositionY));
            Assert.Equal(houses + 1, state.map.buildings.ToList().Count(b => b.buildingType == BuildingType.House));
            Assert.Equal(500u - PriceHelper.GetPrice(built.spreadsheetKey + PriceHelper.COST_SUFFIX_STR), state.player.coins);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheStarterHouseIsUpgradedThroughTheQuestionBox()
        {
            GameState state = GameWorld.GameState;
            state.player.progression.unlocked.AddRange(new[] { "houseUpgrade", "house tier 2" });
            state.AddCoins(500, false);
            Building house = state.map.buildings.ToList().First(b => b.couple == couple);

            // The house's pop-up's upgrade button asks in the question box; its cancel goes back to the town, its confirm
            // buys the bigger house.
            Program.Run("click #house001(Clone)");
            Program.Run("click upgradeButton");
            Program.Run("click Cancel Question");
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Program.Run("click upgradeButton");
            Program.Run("click Confirm Question");
            Program.Wait(3f);
            Assert.Equal("#house002", house.spreadsheetKey);
            Assert.Equal(500u - LocationHelper.GetUpgradeCostForHouse("#house001"), state.player.coins);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheMapIsDraggedToATileOffTheScreen()
        {
            // The town grown a level, the camera's zoom kept, reaches past the screen's right edge: its free tile farthest
            // right can't be tapped until the map, pressed and dragged left, pans the town camera right.
            GameState state = GameWorld.GameState;
            state.map.SetMapSizeToLevel(2, true);
            Bounds bounds = state.map.GetBounds();
            Vector2 far = Enumerable.Range((int)bounds.min.x, (int)bounds.size.x + 1)
                .SelectMany(x => Enumerable.Range((int)bounds.min.y, (int)bounds.size.y + 1).Select(y => new Vector2(x, y)))
                .Where(town.kittyvilleBuilder.IsBuildableTile).OrderBy(t => t.y - t.x).First();
            Transform camera = town.kittyvilleInput.dragCamera.transform;
            float x0 = camera.position.x;
            Program.Run("tile " + far.x + " " + far.y);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            Program.Run("press 960 540");
            Program.Run("drag 400 540");
            Program.Run("release");
            Assert.True(camera.position.x > x0 + 3f);
            Program.Run("tile " + far.x + " " + far.y);
            Assert.Equal(KittyvilleSceneFlow.Shop, town.CurrentScreenFlow);
            Assert.Equal(far, town.BuildLocation);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheMapTakesNoTapUnderThePauseMenu()
        {
            // The pause menu covers the screen: a tap on the starter house under it opens nothing (the map's input asks
            // the event system whether the pointer is over the UI); resumed, the same tap opens the house's pop-up.
            Building house = GameWorld.GameState.map.buildings.ToList().First(b => b.couple == couple);
            Program.Run("click kittyPauseButton");
            Program.Run("tile " + house.gridPositionX + " " + house.gridPositionY);
            Program.Wait(1f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UILocationPopup>());
            Program.Run("click Resume Button");
            Program.Run("tile " + house.gridPositionX + " " + house.gridPositionY);
            Program.Wait(1f);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UILocationPopup>());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AFlyingCoinCaughtJustBeforeThePauseMenuKeepsItsStreak()
        {
            // The coin flies across the map and is tapped; the pause menu opens while its caught coin still rises.
            GameState state = GameWorld.GameState;
            KittyvilleFlyingCoinBonus coin = UnityEngine.Object.FindObjectOfType<KittyvilleFlyingCoinBonusManager>().coinBonus;
            state.flyingBonusStreak = 0;
            coin.StartMove(new Vector3(-5f, 0f, 0f), new Vector3(5f, 0f, 0f));
            coin.GetComponent<SceneButton>().Pressed();
            Program.Run("click kittyPauseButton");
            Program.Wait(0.5f);

            Assert.Equal(1, state.flyingBonusStreak);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheRockCatTappedTwiceQuicklyPaysItsBonusOnce()
        {
            // The cat sits by the rock; two quick taps (the second while it hops away) pay the day's bonus once.
            GameState state = GameWorld.GameState;
            KittyvilleRockCoinBonus rock = UnityEngine.Object.FindObjectOfType<KittyvilleRockCoinBonus>();
            state.hasMapRockBonusToday = false;
            SceneToolbox.SetActive(rock.catGO, true);
            uint coins = state.player.coins;
            SceneButton cat = rock.catGO.GetComponent<SceneButton>();
            cat.Pressed();
            cat.Released();
            cat.Pressed();
            cat.Released();
            Program.Wait(2f);

            uint bonus = uint.Parse(SpreadsheetDatabase.Instance.GetTable("rewards").GetValue("#mapRockCoinBonus", "Value"));
            Assert.Equal(coins + bonus, state.player.coins);
            Assert.True(state.hasMapRockBonusToday);
            Assert.Empty(exceptions);
        }
    }
}
