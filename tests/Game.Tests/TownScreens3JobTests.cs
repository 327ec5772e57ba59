// The town's ground, gift shop and eviction as the program joins them, from a game whose intro is done (set up as in
// TownGameTests: the game's own skip, its first applicants moved into the starter house, saved and continued).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TownScreens3JobTests : TownGameTests
    {
        // A tap on an obstacle of the ground: the scene's input presses and releases its scene button.
        private static void Tap(KittyvilleObstacle obstacle)
        {
            SceneButton button = obstacle.GetComponent<SceneButton>();
            button.Pressed();
            button.Released();
        }

        private static KittyvilleObstacle ObstacleAt(Predicate<KittyvilleObstacle> match)
        {
            return UnityEngine.Object.FindObjectsOfType<KittyvilleObstacle>().FirstOrDefault(o => o.gameObject.activeInHierarchy && match(o));
        }

        [Fact]
        public void TheMapIsExpandedAnObstacleDemolishedAndAnAbandonedBuildingMadeAHouse()
        {
            GameState state = GameWorld.GameState;
            GameMap map = state.map;
            state.AddCoins(1000, false);
            Assert.Equal(map.obstacles.size, UnityEngine.Object.FindObjectsOfType<KittyvilleObstacle>().Length);

            // Shop, utilities, expand map and its pop-up's buy button: the town grows a level once the fences have blinked.
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.UtilitiesButtonPressed");
            Program.Run("call UtilitiesShop.ExpandMapButtonPressed");
            uint coins = state.player.coins;
            Program.Run("call ItemPopUp.BuyButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.ExpandMap, town.CurrentScreenFlow);
            Assert.Equal(coins - PriceHelper.GetPrice("#cost_map_level2"), state.player.coins);
            for (int second = 0; second < 30 && town.CurrentScreenFlow == KittyvilleSceneFlow.ExpandMap; second++)
            {
                Program.Wait(1f);
            }
            Assert.Equal(2, map.mapLevel);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            // A tap on a rock, tree or bush now inside the town, and the demolish screen's confirm: it is gone.
            KittyvilleObstacle small = ObstacleAt(o => !o.isBuilding && map.IsPositionInBounds(o.GetComponent<IsoTools.IsoObject>().tilePositionXY));
            Assert.NotNull(small);
            Vector2 tile = small.GetComponent<IsoTools.IsoObject>().tilePositionXY;
            Tap(small);
            Assert.Equal(KittyvilleSceneFlow.DemolishBuilding, town.CurrentScreenFlow);
            coins = state.player.coins;
            Program.Run("click Confirm Demolish");
            Program.Wait(2f);
            Assert.Null(map.GetObstacleAtPosition(tile));
            Assert.Equal(coins - PriceHelper.GetPrice("#cost_demolish_obstacle"), state.player.coins);
            Assert.False(small.gameObject.activeInHierarchy);

            // The town grown a level holds the abandoned buildings that the map scattered: a tap on one opens its screen;
            // convert to a house and the confirm build the mansion on its tiles.
            KittyvilleObstacle abandoned = ObstacleAt(o => o.isBuilding && map.IsPositionInBounds(o.GetComponent<IsoTools.IsoObject>().tilePositionXY));
            Assert.NotNull(abandoned);
            IntVector2 corner = (IntVector2)abandoned.GetComponent<IsoTools.IsoObject>().tilePositionXY;
            Tap(abandoned);
            Assert.Equal(KittyvilleSceneFlow.AbandonedBuilding, town.CurrentScreenFlow);
            Assert.Equal(PriceHelper.GetPrice("#cost_convert_mansion_to_house").ToString(), town.abandonedBuildingScreen.houseCostText.text);
            Program.Run("click convertToHouseButton");
            coins = state.player.coins;
            town.abandonedBuildingScreen.confirmBuildButton.onClick.Invoke();
            Program.Wait(2f);
            Building mansion = Assert.Single(map.buildings.ToList(), b => b.spreadsheetKey == "#house004");
            Assert.Equal(BuildingType.House, mansion.buildingType);
            Assert.Equal((Vector2)corner, new Vector2(mansion.gridPositionX, mansion.gridPositionY));
            Assert.Null(map.GetObstacleAtPosition(corner));
            Assert.Equal(coins - PriceHelper.GetPrice("#cost_convert_mansion_to_house"), state.player.coins);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnAbandonedBuildingMadeAPlacePaysItsRentAtMidnight()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(1000, false);
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.UtilitiesButtonPressed");
            Program.Run("call UtilitiesShop.ExpandMapButtonPressed");
            Program.Run("call ItemPopUp.BuyButtonPressed");
            for (int second = 0; second < 30 && town.CurrentScreenFlow == KittyvilleSceneFlow.ExpandMap; second++)
            {
                Program.Wait(1f);
            }

            // Convert to a place and the confirm build the abandoned mansion; the clock's skip runs through the night.
            Tap(ObstacleAt(o => o.isBuilding && state.map.IsPositionInBounds(o.GetComponent<IsoTools.IsoObject>().tilePositionXY)));
            Program.Run("click convertToPOIButton");
            town.abandonedBuildingScreen.confirmBuildButton.onClick.Invoke();
            Program.Wait(2f);
            Building mansion = Assert.Single(state.map.buildings.ToList(), b => b.spreadsheetKey == LocationHelper.abandonedMansion);
            DateTime start = GameWorld.GameTime.CurrentDateTime;
            Program.Run("call UIGameClock.SkipTimeButtonPressed");
            Program.Wait(15f);
            Program.Run("call UIGameClock.SkipTimeButtonPressed");
            Program.Wait(15f);

            Assert.Equal(start.Date.AddDays(1), GameWorld.GameTime.CurrentDateTime.Date);
            RentalIncome rent = state.gameSimulation.lastRentalIncome;
            Assert.NotNull(rent);
            Assert.Contains(rent.incomes, income => income.buildingKey == mansion.townKey && income.GetRent() > 0);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheGiftShopIsBoughtAndAGiftSoldInIt()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(500, false);

            // Shop, utilities, the gift shop and its pop-up's buy button unlock it.
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.UtilitiesButtonPressed");
            Program.Run("call UtilitiesShop.GiftShopButtonPressed");
            uint coins = state.player.coins;
            Program.Run("call ItemPopUp.BuyButtonPressed");
            Assert.True(state.player.progression.hasGiftShop);
            Assert.Equal(coins - PriceHelper.GetPrice("#cost_gift_shop"), state.player.coins);

            // Two silver rings won; the shop's gift shop opens on the coin gifts, priced and viewed only.
            state.player.gifts.AddGift("#gift004");
            state.player.gifts.AddGift("#gift004");
            town.Flow(KittyvilleSceneFlow.Kittyville);
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.GiftShopButtonPressed");
            Program.Wait(0.5f);
            UIGiftShop shop = town.shopScreen.giftShop;
            Assert.False(town.shopScreen.frontpageRT.gameObject.activeInHierarchy);
            UIGiftShopItem coinGift = UnityEngine.Object.FindObjectsOfType<UIGiftShopItem>().First(i => i.gameObject.activeInHierarchy);
            Assert.Equal("50", coinGift.costText.text);
            coinGift.Pressed();
            Assert.False(shop.detailsPage.buyButton.interactable);
            Program.Run("call UIGiftShopDetailsPage.BackButtonPressed");

            // The two-star tab lists the ring; its page sells one for the two-star price.
            shop.tabControl.buttons[2].onClick.Invoke();
            Program.Wait(0.5f);
            UIGiftShopItem ring = UnityEngine.Object.FindObjectsOfType<UIGiftShopItem>().First(i => i.gameObject.activeInHierarchy && i.nameText.text == "silver ring");
            Assert.Equal("2", ring.ownedText.text);
            ring.Pressed();
            Assert.Equal("2 owned", shop.detailsPage.amountOwnedText.text);
            coins = state.player.coins;
            Program.Run("click sellOneButton");
            Assert.Equal(coins + RewardHelper.GetReward("#sellTwoStarGift", 1), state.player.coins);
            Assert.Equal(1, state.player.gifts.ownedGiftsDict["#gift004"]);
            Assert.Equal("1 owned", shop.detailsPage.amountOwnedText.text);
            Program.Run("call UIGiftShopDetailsPage.BackButtonPressed");
            Program.Wait(0.5f);
            ring = UnityEngine.Object.FindObjectsOfType<UIGiftShopItem>().First(i => i.gameObject.activeInHierarchy && i.nameText.text == "silver ring");
            Assert.Equal("1", ring.ownedText.text);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheEvictionScreenClosesAfterTheCoupleWalksOut()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(500, false);
            CharacterCouple couple = state.couples[0];

            // The house's pop-up's evict button and the evict button: the couple walks out, the reputation drops on the
            // name badge and the screen goes back to the town.
            town.kittyvilleController.OpenBuildingIndicator(town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(state.GetBuilding(LocationHelper.GetHouseKeyForCharacter(couple.character1))));
            Program.Run("call UILocationPopup.KickButtonPressed");
            Program.Wait(3f);
            Program.Run("call EvictCoupleScreen.EvictButtonClicked");
            Assert.DoesNotContain(couple, state.couples.ToList());
            Program.Wait(12f);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Assert.False(town.evictCoupleScreen.gameObject.activeSelf);
            Assert.Empty(exceptions);
        }
    }
}
