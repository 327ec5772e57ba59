// The location events that the office books or the simulation raises, as the program joins them, from a game whose
// intro is done (TownGameTests): the event's circumstances set up as the game's own code makes them, then the event
// taken from the town's help screen where it is due now (or, for one due on a later day, the "Location" scene with the
// flow that the help screen sets for it); the player reads each line, answers, plays the mini-games and continues from
// the results, until the scene changes; no exception logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LocationEventsJobTests : TownGameTests
    {
        private readonly HashSet<string> gamesPlayed = new HashSet<string>();
        private readonly List<string> logs = new List<string>();
        private readonly List<string> pachinkoResults = new List<string>();
        private bool inspectorsRight;
        // What kitty said as each of the inspector's questions on residents was shown.
        private readonly List<string> kittySaid = new List<string>();

        private static DateTime Now
        {
            get { return GameWorld.GameTime.CurrentDateTime; }
        }

        // From the town: the player opens the help screen at the building where the event is due and takes its first entry.
        private static void FromTown(Building building)
        {
            GameWorld.GameState.currentBuilding = building;
            UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>().Flow(KittyvilleSceneFlow.HelpCharacter);
            Program.Run("click Help Entry 1");
            for (int i = 0; i < 30 && SceneManager.GetActiveScene().name != "Location"; i++)
            {
                Program.Wait(1f);
            }
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
        }

        // A move in the mini-game on the screen, if one waits for the player.
        private bool PlayMiniGames()
        {
            CompromiseGame compromise = UnityEngine.Object.FindObjectOfType<CompromiseGame>();
            if (compromise != null && compromise.golfMeter.gameObject.activeInHierarchy && compromise.GetComponent<CanvasGroup>().interactable)
            {
                // The player taps as the sweeping indicator passes over the pink zone.
                gamesPlayed.Add("compromise");
                RectTransform pink = compromise.golfMeter.pinkAreaRT;
                for (int frame = 0; frame < 300 && !(compromise.golfMeter.indicatorRT.localPosition.x >= pink.offsetMin.x && compromise.golfMeter.indicatorRT.localPosition.x < pink.offsetMax.x); frame++)
                {
                    EngineHost.Step(1f / 30f);
                }
                Program.Run("click Stop Button");
                return true;
            }
            TownInspectionObjects picks = UnityEngine.Object.FindObjectOfType<TownInspectionObjects>();
            if (picks != null && !picks.characterInputCover.gameObject.activeInHierarchy)
            {
                // The inspector's pick of residents: the game prints the answer's name as it sets the question; the player
                // picks another.
                gamesPlayed.Add("residents");
                kittySaid.AddRange(UnityEngine.Object.FindObjectsOfType<KittyMessage>().Select(message => message.speechText.text));
                UIChoiceButton[] buttons = picks.chooseCharacterRT.gameObject.activeInHierarchy ? picks.characterButtons : picks.coupleButtons;
                string answer = logs.Last(line => buttons.Any(button => button.displayText.text.Contains(line.Split(" : ")[0]))).Split(" : ")[0];
                Program.Run("click " + buttons.First(button => button.displayText.text.Contains(answer) == inspectorsRight).name);
                return true;
            }
            PachinkoGame pachinko = UnityEngine.Object.FindObjectOfType<PachinkoGame>();
            if (pachinko != null && pachinko.canvasGroup.interactable && pachinko.dropBallButton.interactable)
            {
                // The player drops the heart as the dropper passes over a bin that shows a heart (or continues after a lost
                // round) and watches it fall.
                gamesPlayed.Add("pachinko");
                bool drop = pachinko.dropBallText.text.StartsWith("Drop");
                float target = pachinko.GetComponentsInChildren<PachinkoBin>().First(bin => bin.iconImage.sprite.name == "heart").iconImage.transform.position.x;
                for (int frame = 0; drop && frame < 300 && Math.Abs(pachinko.dropperObject.transform.position.x - target) > 0.05f; frame++)
                {
                    EngineHost.Step(1f / 30f);
                }
                Program.Run("click Drop Heart");
                for (int frame = 0; drop && frame < 300 && !pachinko.resultsText.gameObject.activeInHierarchy; frame++)
                {
                    EngineHost.Step(1f / 30f);
                }
                if (drop)
                {
                    pachinkoResults.Add(pachinko.resultsText.GetComponent<TMPro.TextMeshProUGUI>().text);
                }
                return true;
            }
            ThinIceGame ice = UnityEngine.Object.FindObjectOfType<ThinIceGame>();
            if (ice != null && ice.gameCanvasGroup.interactable)
            {
                // The player who knows the ice: the sound tile furthest across, one not stepped on first.
                gamesPlayed.Add("thin ice");
                Program.Run("click " + ice.tileArray.Where(tile => tile.Button.interactable && !tile.isBadTile)
                    .OrderByDescending(tile => Array.IndexOf(ice.tileArray, tile) / ice.tilesX).ThenBy(tile => tile.visited).First().name);
                return true;
            }
            TownInspectionController inspection = UnityEngine.Object.FindObjectOfType<TownInspectionController>();
            UIScheduleDatePicker picker = inspection == null ? null : inspection.schedulePicker.scheduleDatePicker;
            if (picker != null && picker.gameObject.activeInHierarchy)
            {
                // The inspectors' next visit: the first day the picker shows, at noon.
                picker.uiSchedulePage.uiSchedule.slots[12].Button.onClick.Invoke();
                Program.Run("call UIScheduleDatePicker.ConfirmDate");
                return true;
            }
            return false;
        }

        [Fact]
        public void AnInterventionTalksThePartnerIntoACompromise()
        {
            GameState state = GameWorld.GameState;
            Character client = couple.character1;
            Character partner = couple.character2;
            // The client's problem with the partner's chores, taken up with the partner as the office's intervention books it:
            // at the couple's house, where they are now.
            CharacterRelationship relationship = client.Relationships.GetRelationshipWithCharacter(partner.GetCharacterID());
            CharacterOpinion opinion = OpinionHelper.UpdateChoresOpinion(client, partner, relationship, -60f, Now);
            CharacterProblem problem = client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, relationship.level, Now);
            problem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, client.Relationships.loveScore, relationship.level, Now);
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = partner.GetCharacterID(),
                specificDate = Now, locationKey = LocationHelper.GetHouseKeyForCharacter(client), eventType = PlannedEventType.PartnerIntervention });
            // The partner has a problem of their own not yet found, which their case file lists as unknown.
            partner.Relationships.problems.AddNewProblem(OpinionHelper.UpdateHouseOpinion(partner, LocationHelper.homeString, -60f, Now), partner.Relationships.loveScore, 1, Now);
            int advice = partner.State.adviceTracking.currentAdviceList.size;

            FromTown(LocationHelper.GetHouseBuildingForCharacter(client));
            PlayUntil("Kittyville", PlayMiniGames);

            Assert.Contains("compromise", gamesPlayed);
            Assert.Equal(advice + 1, partner.State.adviceTracking.currentAdviceList.size);
            // The case file names the advice the partner took on.
            Assert.DoesNotContain("ERROR", AdviceHelper.GetAdviceDisplayText(partner.State.adviceTracking.currentAdviceList[advice], partner));
            Assert.Equal(CharacterProblem.ProblemActionType.AdviceFollowedByOtherCharacter, problem.GetLastActionTaken().actionType);
            Assert.DoesNotContain(state.plannedEvents, e => e.eventType == PlannedEventType.PartnerIntervention);
            Assert.Empty(exceptions);
        }

        // The partner's compromise slots filled since the office booked the intervention (an advice of their own in each):
        // the client lets it wait, with no compromise (the partner's case file would have no row for the new advice).
        [Fact]
        public void AnInterventionWithThePartnersCompromiseSlotsFullEndsWithoutACompromise()
        {
            Character client = couple.character1;
            Character partner = couple.character2;
            CharacterRelationship relationship = client.Relationships.GetRelationshipWithCharacter(partner.GetCharacterID());
            CharacterOpinion opinion = OpinionHelper.UpdateChoresOpinion(client, partner, relationship, -60f, Now);
            client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, relationship.level, Now)
                .ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, client.Relationships.loveScore, relationship.level, Now);
            GameWorld.GameState.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = partner.GetCharacterID(),
                specificDate = Now, locationKey = LocationHelper.GetHouseKeyForCharacter(client), eventType = PlannedEventType.PartnerIntervention });
            while (partner.GetAvailableCompromiseSlots() > 0)
            {
                FillACompromiseSlot(partner, Now);
            }
            int advice = partner.State.adviceTracking.currentAdviceList.size;

            FromTown(LocationHelper.GetHouseBuildingForCharacter(client));
            PlayUntil("Kittyville", PlayMiniGames);

            Assert.DoesNotContain("compromise", gamesPlayed);
            Assert.Equal(advice, partner.State.adviceTracking.currentAdviceList.size);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnEventAtTheCouplesHouseTakesPlaceInTheirFurnishedHouse()
        {
            Character client = couple.character1;
            Building house = LocationHelper.GetLocationOfCharacter(client);
            Assert.Equal(BuildingType.House, house.buildingType);
            List<string> loaded = new List<string>();
            SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
            // An intervention due now at the house the couple are in, taken from the town.
            GameWorld.GameState.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = couple.character2.GetCharacterID(),
                specificDate = Now, locationKey = house.townKey, eventType = PlannedEventType.PartnerIntervention });

            FromTown(house);
            Program.Wait(5f);

            Assert.Equal(new[] { "Home_Location", "Home_Location_BG_" + LocationHelper.GetLocationAffluenceLevel(house.townKey) }, loaded.Where(name => name.StartsWith("Home")));
            // The house's background sits in the location's background, inside the home scene's own parent.
            LocationSceneRoot location = UnityEngine.Object.FindObjectOfType<LocationSceneRoot>();
            Transform houseBackground = location.sceneBackgroundGO.GetComponentsInChildren<Transform>(true).Single(t => t.name == "houseBackgroundParentGO");
            Assert.Equal(1, houseBackground.childCount);
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AGiftChosenForTheProposalIsRevealedAtTheEngagement()
        {
            GameState state = GameWorld.GameState;
            Character client = couple.character1;
            Character partner = couple.character2;
            // The player owns a two-star gift; the client's love has grown to where they message about the next step.
            state.player.progression.hasGiftShop = true;
            state.player.gifts.AddGift("#gift004");
            RelationshipThresholdMessage message = new RelationshipThresholdMessage();
            message.Create(client, partner, true, Now);
            state.privateMessageInbox.AddMessageToThread(state.privateMessageInbox.GetThreadForCharacter(client.GetCharacterID()), message);
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), locationKey = LocationHelper.kittyTowers,
                eventType = PlannedEventType.OfficeAppointment, specificDate = Now });
            state.client = client;
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);
            // The proposal at the client's home, the day after tomorrow, then the gift: the two-star tab, its row, then give it.
            Program.Run("call UIChoiceBubble.Button" + (Array.FindIndex(UnityEngine.Object.FindObjectOfType<UIChoiceBubble>().buttons, b => b.gameObject.activeInHierarchy && (string)b.tag == "proposal") + 1) + "Clicked");
            Program.Wait(3f);
            Program.Run("call UILocationPickerItem.Selected");
            Program.Wait(3f);
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 2");
            // An hour when neither shares an activity with someone else (see OfficeTopics2JobTests.HourAlone).
            int hour = Enumerable.Range(9, 13).First(h => new[] { client, partner }.All(c =>
                c.schedule.GetDayByDate(Now.Date.AddDays(2)).GetScheduleActivityForHour(h).otherCharacterIDs.size == 0));
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(8f);
            Assert.Single(UnityEngine.Object.FindObjectOfType<UIGiftShop>().GetComponentsInChildren<UITabControl>(true));
            Program.Run("click Tab 2");
            Program.Wait(1f);
            UnityEngine.Object.FindObjectsOfType<UIGiftShopItem>().Single(item => item.gameObject.activeInHierarchy && item.nameText.text == "silver ring").Pressed();
            // Its details page gives it, with no sell button beside the give button.
            Assert.False(UnityEngine.Object.FindObjectOfType<UIGiftShopDetailsPage>().sellOneButton.gameObject.activeInHierarchy);
            Program.Run("call UIGiftShopDetailsPage.BuyButtonPressed");
            Program.Wait(5f);
            StoryDataStoreContainer store = state.storyManager.dataStore.GetCharacterContainer(client.GetCharacterID().ToString());
            Assert.Equal("#gift004", store.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString));
            Assert.False(state.player.gifts.ownedGiftsDict.ContainsKey("#gift004") && state.player.gifts.ownedGiftsDict["#gift004"] > 0);

            // The proposal, as the help screen starts it when its time has come.
            GoToLocation(client, partner, LocationSceneFlow.Engagement);
            GiftReveal reveal = null;
            float end = Time.time + 60f;
            while (Time.time < end && (reveal == null || !reveal.presentParent.activeInHierarchy))
            {
                reveal = UnityEngine.Object.FindObjectOfType<GiftReveal>();
                if (UnityEngine.Object.FindObjectOfType<ConversationTools>().nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                Program.Wait(1f);
            }
            Assert.Equal("gift004", reveal.presentImage.sprite.name);
            PlayUntil("Character Results", PlayMiniGames);

            Assert.Equal("", store.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString));
            Assert.Empty(exceptions);
        }
        // The town inspection that kitty books in the office, at the library this hour.
        private static PlannedEvent BookTheInspection()
        {
            GameState state = GameWorld.GameState;
            Character kitty = state.kitty;
            // By then the town has a place to meet (a library).
            state.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.PlaceOfInterest, "#location001", true);
            // Kitty's own appointment, as the level-20 progression books it, taken from the office lobby.
            state.plannedEvents.Add(new PlannedEvent { eventType = PlannedEventType.OfficeAppointment, clientCharacterID = kitty.GetCharacterID(),
                specificDate = Now, locationKey = LocationHelper.kittyTowers });
            state.client = kitty;
            Top.Instance.innerFlow = 2;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);
            // The library, then this hour.
            Program.Run("call UILocationPickerItem.Selected");
            Program.Wait(3f);
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[Now.Hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            // Kitty's "Booked!" waits for the next button, which hides it and ends her visit.
            Program.Wait(3f);
            Program.Run("call ConversationTools.NextButtonPressed");
            Program.Wait(10f);
            PlannedEvent inspection = Assert.Single(state.plannedEvents, e => e.eventType == PlannedEventType.TownInspection);
            Assert.Equal(Now.Date.AddHours(Now.Hour), inspection.specificDate);
            Assert.DoesNotContain(state.plannedEvents, e => e.eventType == PlannedEventType.OfficeAppointment);
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            return inspection;
        }

        [Fact]
        public void KittyBooksTheTownInspectorsAndIsAssessedAgainAfterFailing()
        {
            GameState state = GameWorld.GameState;
            PlannedEvent inspection = BookTheInspection();

            // The inspection, taken from the help screen at the library: the statistics questions answered with the first
            // answer, every resident picked wrong, so the town fails and the inspectors are booked to come back.
            Application.LogCallback onLog = (text, stackTrace, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            FromTown(state.GetBuilding(inspection.locationKey));
            // The town has too few residents for a question on their hobbies: the inspector's first is on a former one's.
            object residents = typeof(TownInspectionController).GetField("residentsHandler", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<TownInspectionController>());
            BetterList<string> topics = (BetterList<string>)typeof(TownInspectionControllerBaseHandler).GetField("topics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(residents);
            topics.Remove("previousInterest");
            topics.Add("previousInterest");
            PlayUntil("Kittyville", PlayMiniGames);
            Application.logMessageReceived -= onLog;

            Assert.Contains("residents", gamesPlayed);
            Assert.Contains("Which former resident likes this?", kittySaid);
            Assert.True(state.hasFailedEndGameScenario);
            PlannedEvent again = Assert.Single(state.plannedEvents, e => e.eventType == PlannedEventType.TownInspection);
            Assert.Equal(inspection.locationKey, again.locationKey);
            Assert.True(again.specificDate.Date >= Now.Date.AddDays(4));
            Assert.Empty(exceptions);
        }
        [Fact]
        public void KittyPassesTheTownInspectionAndTheEndCreditsRollBackToTheDoneTown()
        {
            GameState state = GameWorld.GameState;
            // Four couples of the level-20 town's types have lived in town and left at their happy ever after, a day apart, as
            // the weekly update lets them go.
            foreach (StereoType type in Enum.GetValues(typeof(StereoType)))
            {
                state.player.progression.StereotypeUnlocked(type);
            }
            for (int day = 0; day < 4; day++)
            {
                CharacterCouple happy = MoveIn(state);
                new CharacterRelationshipUpdater().HandleFullyLevelledCouple(happy.character1, happy.character2, Now);
                Program.Run("call UIGameClock.SkipTimeButtonPressed");
                Program.Wait(15f);
                Program.Run("call UIGameClock.SkipTimeButtonPressed");
                Program.Wait(15f);
            }
            PlannedEvent inspection = BookTheInspection();

            // The inspection answered right: each statistic as the inspector holds it, each resident the game names.
            inspectorsRight = true;
            Application.LogCallback onLog = (text, stackTrace, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            FromTown(state.GetBuilding(inspection.locationKey));
            object stats = typeof(TownInspectionController).GetField("statsHandler", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<TownInspectionController>());
            FieldInfo answer = typeof(TownInspectionControllerBaseHandler).GetField("correctAnswer", BindingFlags.NonPublic | BindingFlags.Instance);
            PlayUntil("Credits", PlayMiniGames, bubble => Math.Max(0, Array.FindIndex(bubble.buttons, button => (button.tag as string) == (string)answer.GetValue(stats))));
            Application.logMessageReceived -= onLog;
            Assert.False(state.hasFailedEndGameScenario);

            // The end credits, the town's name on their leaving sign, roll to their tap to continue, back to the town, where
            // kitty's congratulations end the game (the lobby then offers a new town: TownVisitsJobTests).
            CreditsSceneRoot credits = UnityEngine.Object.FindObjectOfType<CreditsSceneRoot>();
            Assert.True(credits.isEndOfGame);
            Assert.Equal(state.townName, credits.creditsBackground.oldTownNameText.text);
            for (int second = 0; second < 120 && !credits.tapToContinue.gameObject.activeInHierarchy; second++)
            {
                Program.Wait(1f);
            }
            Program.Run("click tapToContinue");
            for (int second = 0; second < 30 && !state.endGameScenarioComplete; second++)
            {
                Program.Wait(1f);
            }
            Program.Wait(3f);
            Assert.Equal("The town passed the inspection. What a result!", UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>().progressionScreen.kittySpeechBubble.speechText.text);
            Assert.True(state.endGameScenarioComplete);
            Assert.Empty(exceptions);
        }

        // A couple from the applicants, moved into a new house on the first free tile.
        private static CharacterCouple MoveIn(GameState state)
        {
            CharacterCouple applicants = new CreateCharacters().MakeNewApplicantCouple(state);
            IntVector2 tile = Enumerable.Range(0, 400).Select(i => new IntVector2(i % 20, i / 20)).First(t => state.map.IsTileAvailable(t));
            state.MoveCoupleIntoBuilding(applicants, state.AddBuildingToKittyville(tile.x, tile.y, Vector2.one, BuildingType.House, "#house001", true));
            return applicants;
        }

        // An affair between friends, as the simulation starts one, revealed and met over as the office books it.
        private static void Affair(Character client, Character lover)
        {
            GameState state = GameWorld.GameState;
            new CharacterRelationshipUpdater().MakeFriends(state, client, lover, Now, ActivityHelper.characterScoring);
            client.Relationships.affairID = lover.GetCharacterID();
            lover.Relationships.affairID = client.GetCharacterID();
            client.Relationships.hadAffair = lover.Relationships.hadAffair = true;
            client.Relationships.revealedAffair = lover.Relationships.revealedAffair = true;
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = lover.GetCharacterID(),
                specificDate = Now, locationKey = LocationHelper.GetHouseKeyForCharacter(client), eventType = PlannedEventType.AffairResolution });
        }

        [Fact]
        public void AnAffairEndsOnThinIceOrTheLoversTryTheirLuckAtPachinko()
        {
            GameState state = GameWorld.GameState;
            Func<UIChoiceBubble, int> decide(string option) => bubble => Array.FindIndex(bubble.buttons, button => (string)button.tag == option);

            // The client ends it, stepping carefully over the thin ice: a good break-up.
            Character lover = MoveIn(state).character1;
            Affair(couple.character1, lover);
            GoToLocation(couple.character1, lover, LocationSceneFlow.AffairResolution);
            PlayUntil("Kittyville", PlayMiniGames, decide("endIt"));
            Assert.Contains("thin ice", gamesPlayed);
            Assert.Equal(0, couple.character1.Relationships.affairID);
            Assert.Equal(0, couple.character1.Relationships.GetRelationshipWithCharacter(lover.GetCharacterID()).level);
            Assert.Equal(1, state.stats.GetIntStatValue(StatStrings.successfulAffairResolutions));
            Assert.DoesNotContain(state.plannedEvents, e => e.eventType == PlannedEventType.AffairResolution);

            // Another affair: the lovers drop five hearts; three that land well make them a new couple, none make enemies.
            Character secondLover = MoveIn(state).character1;
            Affair(couple.character2, secondLover);
            GoToLocation(couple.character2, secondLover, LocationSceneFlow.AffairResolution);
            PlayUntil("Kittyville", PlayMiniGames, decide("together"));
            Assert.Equal(5, pachinkoResults.Count);
            int wins = pachinkoResults.Count(result => result == "Success!");
            CharacterRelationship relationship = couple.character2.Relationships.GetRelationshipWithCharacter(secondLover.GetCharacterID());
            Assert.Equal(wins >= 3 ? 2 : 1, state.stats.GetIntStatValue(StatStrings.successfulAffairResolutions));
            // A new couple after the results; no longer friends after a break-up; enemies after none.
            Assert.Equal(wins >= 3, couple.character2.Relationships.partnerID == secondLover.GetCharacterID());
            Assert.Equal(wins >= 3 ? relationship.level : wins > 0 ? 0 : -1, relationship.level);
            Assert.Empty(exceptions);
        }
    }
}
