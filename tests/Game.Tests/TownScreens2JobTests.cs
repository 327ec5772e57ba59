// More of the town's screens as the program joins them, from a game whose intro is done: a new game is started, the intro's end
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
    public class TownScreens2JobTests : TownGameTests
    {
        [Fact]
        public void AnOfficeAppointmentIsPlannedFromTheProfile()
        {
            GameState state = GameWorld.GameState;
            Character client = couple.character1;
            DateTime tomorrow = GameWorld.GameTime.CurrentDateTime.Date.AddDays(1);

            // The profile's invite button opens the date picker for its character; tomorrow's button, a free hour
            // and the confirm button book the office appointment.
            state.client = client;
            town.Flow(KittyvilleSceneFlow.CharacterOverview);
            Program.Run("call CharacterOverviewScreen.InviteToOfficeButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.ScheduleEvent, town.CurrentScreenFlow);
            UIScheduleDatePicker picker = UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>();
            picker.uiSchedulePage.changeDayButtons[2].onClick.Invoke();
            Assert.Equal(tomorrow, picker.uiSchedulePage.CurrentDate);
            UIScheduleSlot[] slots = picker.uiSchedulePage.uiSchedule.slots;
            int hour = Array.FindIndex(slots, slot => slot.Button.interactable);
            Assert.True(hour >= 0);
            slots[hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(1f);

            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            PlannedEvent planned = Assert.Single(state.plannedEvents.ToList(), e => e.clientCharacterID == client.GetCharacterID());
            Assert.Equal(PlannedEventType.OfficeAppointment, planned.eventType);
            Assert.Equal(tomorrow.AddHours(hour), planned.specificDate);
            ScheduleActivity activity = client.schedule.GetDayByDate(tomorrow).GetScheduleActivityForHour(hour);
            Assert.Equal(ScheduleActivityType.PlannedEvent, activity.scheduleType);
            Assert.Equal(LocationHelper.kittyTowers, activity.location);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void APlaceIsBuiltMovedAndDemolishedARoadLaidAndTheCoupleEvicted()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(1000, false);
            KittyvilleBuildArea area = town.kittyvilleBuilder.buildArea;
            int x = 0, y = 0;

            // Shop, places, a place on sale (the cinema, which the geeky residents' site brings, open until midnight) and its
            // pop-up's buy button start the build mode; a free tile and the confirm button build it.
            state.player.progression.StereotypeUnlocked(StereoType.Geeky);
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.BuildPlaceOfInterestPressed");
            Assert.Equal(KittyvilleSceneFlow.BuildLocation, town.CurrentScreenFlow);
            Assert.All(UnityEngine.Object.FindObjectsOfType<UIBuildingShopItem>().Where(i => i.gameObject.activeInHierarchy && !i.button.interactable), i => Assert.False(i.costText.gameObject.activeInHierarchy));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIBuildingShopItem>(), i => i.itemText.text == "Cinema" && i.itemImage.sprite?.name == "cinema");
            UnityEngine.Object.FindObjectsOfType<UIBuildingShopItem>().First(i => i.gameObject.activeInHierarchy && i.button.interactable && i.itemText.text == "Cinema").Selected();
            string label = UnityEngine.Object.FindObjectOfType<BuildingPopUp>().buildingLabel.text;
            Assert.Equal("11am - 12am", UnityEngine.Object.FindObjectOfType<BuildingPopUp>().openingTimesText.text);
            Program.Run("call BuildingPopUp.OnBuildButtonPressed");
            SpreadsheetTable places = SpreadsheetDatabase.Instance.GetTable("places");
            string key = places.arrayData.Skip(1).Select(row => row[0]).First(place => LocationHelper.GetLocationNameFromKey(place) == label);
            Assert.True(area.GetValidBuildPosition(int.Parse(places.GetValue(key, "Width")), int.Parse(places.GetValue(key, "Height")), ref x, ref y));
            area.CreateBuildingAtPosition(key, x, y, true);
            uint coins = state.player.coins;
            town.buildLocationScreen.confirmHouseButton.onClick.Invoke();
            Program.Wait(3f);
            Building placed = state.GetBuilding(key);
            Assert.NotNull(placed);
            Assert.Equal(new Vector2(x, y), new Vector2(placed.gridPositionX, placed.gridPositionY));
            Assert.Equal(coins - PriceHelper.GetPrice(key + PriceHelper.COST_SUFFIX_STR), state.player.coins);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            // Its pop-up's move button: with a resident there this hour, kitty says so; else the place goes to another free tile.
            town.kittyvilleController.OpenBuildingIndicator(town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(placed));
            ScheduleActivity hour = couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            string was = hour.location;
            hour.location = placed.townKey;
            Program.Run("call UILocationPopup.MovePOIButtonPressed");
            Program.Wait(1f);
            Assert.Contains("Someone is using this place right now.", UnityEngine.Object.FindObjectsOfType<KittyMessage>().Select(message => message.speechText.text));
            hour.location = was;
            Program.Run("call TopKittyMessage.ContinueButtonPressed");
            town.kittyvilleController.OpenBuildingIndicator(town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(placed));
            Program.Run("call UILocationPopup.MovePOIButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.MoveLocation, town.CurrentScreenFlow);
            int movedX = 0, movedY = 0;
            Assert.True(area.GetValidBuildPosition(placed.footprintSize.x, placed.footprintSize.y, ref movedX, ref movedY));
            area.CreateBuildingAtPosition(placed.spreadsheetKey, movedX, movedY, true);
            town.buildLocationScreen.confirmHouseButton.onClick.Invoke();
            Program.Wait(12f);
            Assert.Equal(new Vector2(movedX, movedY), new Vector2(placed.gridPositionX, placed.gridPositionY));
            Assert.NotEqual(new Vector2(x, y), new Vector2(movedX, movedY));

            // Its pop-up's demolish button and the confirm, at an hour when no resident is there: the place is gone, half
            // its price refunded.
            for (int i = 0; i < 600 && state.GetFullListOfCharacters().ToList().Any(c => c.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour)?.location == placed.townKey); i++)
            {
                Program.Wait(5f);
            }
            town.kittyvilleController.OpenBuildingIndicator(town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(placed));
            Program.Run("call UILocationPopup.DemolishButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.DemolishBuilding, town.CurrentScreenFlow);
            uint beforeDemolish = state.player.coins;
            Program.Run("click Confirm Demolish");
            Program.Wait(2f);
            Assert.Null(state.GetBuilding(placed.spreadsheetKey));
            Assert.Equal(beforeDemolish + PriceHelper.GetPrice(placed.spreadsheetKey + PriceHelper.COST_SUFFIX_STR) / 2, state.player.coins);

            // Shop, utilities, the road and its pop-up's buy button: a road tile on a free tile, confirmed.
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.UtilitiesButtonPressed");
            Program.Run("call UtilitiesShop.BuildRoadPressed");
            Program.Run("call ItemPopUp.BuyButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.BuildLocation, town.CurrentScreenFlow);
            IntVector2 road = state.map.GetAvailableMapLocations().ToList().First(tile =>
            {
                area.CreateRoadTileAtPosition(tile.x, tile.y);
                return area.roadBuilder.ghostRoadList.size > 0;
            });
            uint beforeRoad = state.player.coins;
            town.buildLocationScreen.confirmHouseButton.onClick.Invoke();
            Assert.True(state.map.IsRoadTile(road));
            Assert.Equal(beforeRoad - PriceHelper.GetPrice("#cost_build_road"), state.player.coins);
            town.buildLocationScreen.cancelHouseButton.onClick.Invoke();
            town.Flow(KittyvilleSceneFlow.Kittyville);

            // The house's pop-up's evict button, once no car is on the road, and the evict button: the couple leaves the town.
            for (int i = 0; i < 600 && town.kittyvilleController.traffic.areCarsMoving; i++)
            {
                Program.Wait(1f);
            }
            town.kittyvilleController.OpenBuildingIndicator(town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(state.GetBuilding(LocationHelper.GetHouseKeyForCharacter(couple.character1))));
            Program.Run("call UILocationPopup.KickButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.EvictCouple, town.CurrentScreenFlow);
            Program.Wait(3f);
            Program.Run("call EvictCoupleScreen.EvictButtonClicked");
            Assert.DoesNotContain(couple, state.couples.ToList());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheStarterHousesOnlyRoadIsNotDemolished()
        {
            GameState state = GameWorld.GameState;
            Building house = state.map.buildings.ToList().First(b => b.couple == couple);
            IntVector2 road = Assert.Single(new[] { new IntVector2(-1, 0), new IntVector2(1, 0), new IntVector2(0, -1), new IntVector2(0, 1) }
                .Select(side => house.position + side).Where(state.map.IsRoadTile));
            uint coins = state.player.coins;

            // A tap where the screen shows the house opens its pop-up (the camera moves to it), which its close button closes.
            Program.Run("press #house001(Clone)");
            Program.Run("release");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UILocationPopup>());
            Assert.Equal(house, state.currentBuilding);
            Program.Run("click Close Popup");
            Program.Wait(2f);

            // A tap on the house's only road opens its pop-up with no demolish button; the road stays, no coin is paid.
            Program.Run("tile " + road.x + " " + road.y);
            UIRoadPopup popup = UnityEngine.Object.FindObjectOfType<UIRoadPopup>();
            Assert.NotNull(popup);
            Assert.False(popup.demolishButton.gameObject.activeInHierarchy);
            Program.Run("click demolishButton");
            Assert.True(state.map.IsRoadTile(road));
            Assert.Equal(coins, state.player.coins);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheRecruitmentCentreCostsItsPriceOnce()
        {
            GameState state = GameWorld.GameState;
            state.AddCoins(2000, false);
            KittyvilleBuildArea area = town.kittyvilleBuilder.buildArea;
            string key = LocationHelper.recruitmentCenter;
            uint coins = state.player.coins;

            // Shop, utilities, the recruitment centre and its pop-up's build button start the build mode; a free tile and
            // the confirm button build it.
            Program.Run("call UIGameClock.KittyShopButtonPressed");
            Program.Run("call ShopScreen.UtilitiesButtonPressed");
            Program.Run("call UtilitiesShop.BuildRecruitmentCenterButtonPressed");
            Program.Run("call BuildingPopUp.OnBuildButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.BuildLocation, town.CurrentScreenFlow);
            Assert.Equal(coins, state.player.coins);
            int x = 0, y = 0;
            SpreadsheetTable places = SpreadsheetDatabase.Instance.GetTable("places");
            Assert.True(area.GetValidBuildPosition(int.Parse(places.GetValue(key, "Width")), int.Parse(places.GetValue(key, "Height")), ref x, ref y));
            area.CreateBuildingAtPosition(key, x, y, true);
            town.buildLocationScreen.confirmHouseButton.onClick.Invoke();
            Program.Wait(3f);
            Assert.NotNull(state.GetBuilding(key));
            Assert.Equal(coins - PriceHelper.GetPrice(key + PriceHelper.COST_SUFFIX_STR), state.player.coins);

            // The centre posts a job, as the simulation does; the feed shows the advert with its apply button.
            Job job = new Job { id = state.GenerateID(), createdDate = GameWorld.GameTime.CurrentDateTime, activeTimeInDays = 3f, occupationKey = "#occupation002", shift = "day" };
            job.postingCharacterId = state.GetPlaceOfInterestCharacter(key).GetCharacterID();
            state.AddPotentialJob(job);
            new GameSimulationPostJobAdEvent { job = job, dateTime = GameWorld.GameTime.CurrentDateTime }.ProcessEvent(state);
            Program.Run("call UIGameClock.KittyfeedButtonPressed");
            // Its apply button books the interview (a resident from the booking's list, an hour the centre is open); at that
            // hour the centre's help screen takes the interview to its location.
            Program.Run("click applyForJobButton");
            Program.Run("click itemPrefab(Clone)");
            UIScheduleSlot[] slots = UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots;
            Program.Run("click Slot(Clone) " + Array.FindIndex(slots, slot => slot.Button.interactable));
            Program.Run("click Confirm Date Button");
            PlannedEvent interview = Assert.Single(state.plannedEvents.ToList(), e => e.eventType == PlannedEventType.JobInterview);
            Assert.Equal(key, interview.locationKey);
            for (int i = 0; i < 100 && GameWorld.GameTime.CurrentDateTime < interview.specificDate; i++)
            {
                Program.Wait(1f);
            }
            state.currentBuilding = state.GetBuilding(key);
            town.Flow(KittyvilleSceneFlow.HelpCharacter);
            Assert.Equal("appointment_icon", town.helpCharacterScreen.entryArray[0].eventIconImage.sprite?.name);
            Program.Run("click Help Entry 1");
            Program.Wait(15f);
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
            Assert.Equal(LocationSceneFlow.JobInterview, (LocationSceneFlow)Top.Instance.innerFlow);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ACoupleMovesIntoAnEmptyHouseFromTheirHousesPopUp()
        {
            GameState state = GameWorld.GameState;
            // Moving house is unlocked (at level 5), and an empty house stands in the town.
            state.player.progression.unlocked.Add("houseMove");
            IntVector2 tile = state.map.GetAvailableMapLocations().ToList().Last();
            Building empty = state.AddBuildingToKittyville(tile.x, tile.y, Vector2.one, BuildingType.House, "#house002", true);
            Top.Instance.ChangeScene("Kittyville", true);
            Program.Wait(10f);
            KittyvilleSceneRoot reloaded = UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>();

            // The couple's house pop-up's move button, then the empty house: the couple moves in.
            Program.Run("click #house001(Clone)");
            Program.Run("click moveButton");
            Assert.Equal(KittyvilleSceneFlow.MoveIn, reloaded.CurrentScreenFlow);
            Program.Run("click #house002(Clone)");
            Program.Wait(5f);
            Assert.Same(couple, empty.couple);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheMusicIsTurnedDownFromThePauseMenusOptions()
        {
            float volume = PlayerPrefs.GetFloat("MusicVolume", 1f);

            // The pause button opens the pause menu; its options screen's music stepper turns the music bus down a step
            // and keeps the volume; closing the menu goes back to the town.
            // After a level-up (the XP for level 2, as the game's level-up gives it) the tips list each category once, and all
            // tips are kitty's tips, not the categories' labels.
            Player player = GameWorld.GameState.player;
            player.UpdateXP(player.GetLevelXP(2) - player.xpTotal);
            Program.Run("click kittyPauseButton");
            PauseMenu pause = Top.Instance.pauseMenu;
            Program.Run("click Tip Category Up");
            Program.Run("click Tip Category Up");
            Program.Run("click Tip Category Up");
            Assert.Equal("All tips", pause.tipCategoryLabel.text);
            for (int tip = 0; tip < pause.table.arrayData.Length; tip++)
            {
                Program.Run("click Next Tip");
                Assert.DoesNotContain(pause.kitty.speechText.text, new[] { "Town", "Couples" });
            }
            Program.Run("click Options Button");
            Program.Run("click Music Down");
            Assert.Equal(volume - 0.1f, DarkTonic.MasterAudio.MasterAudio.GrabBusByName("MusicBus").volume, 3);
            Assert.Equal(volume - 0.1f, PlayerPrefs.GetFloat("MusicVolume", 1f), 3);
            Program.Run("call OptionsPauseScreen.BackToPauseMenu");
            Program.Run("call PauseMenu.UnPaused");
            Program.Wait(1f);
            Assert.False(Top.Instance.pauseMenu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Assert.Empty(exceptions);
        }
    }
}
