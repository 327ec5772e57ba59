// The office interview's remaining topics as the program joins them: a new game in town, a couple moved in
// (CreateCharacters, GameState), the client's circumstances for the topic set up as the game's own code makes them
// (CharacterRelationshipUpdater...), the client taken to the office (client, innerFlow 1, "Office"); then the topic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test drives the running game through Program.Run commands and Program.Wait pauses, then
    /// checks GameState and the inherited exceptions list; the helpers depend on order:
    /// NewGameWithClient starts the game before any MoveIn, and ToOffice comes only after the
    /// client's circumstances are set, since the office reads them on entry.
    /// </summary>
    public class OfficeTopics2JobTests : GameTests
    {
        // A new game and a couple moved into a house.
        private static Character MoveIn()
        {
            GameState state = GameWorld.GameState;
            CharacterCouple couple = new CreateCharacters().MakeNewApplicantCouple(state);
            // A free house is reused first, and only if none is left is one added; its x position
            // grows with the couple count (0 couples gives 3, 2 couples give 7), so houses added
            // on later calls need not share a position.
            Building house = state.map.buildings.FirstOrDefault(b => b.buildingType == BuildingType.House && b.couple == null)
                ?? state.AddBuildingToKittyville(3 + state.couples.size * 2, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
            state.MoveCoupleIntoBuilding(couple, house);
            // Only character1 is returned; the tests reach the other member of the couple through
            // Relationships.partnerID.
            return couple.character1;
        }

        // The client, with an office appointment, taken into the office.
        private static void ToOffice(Character client)
        {
            GameState state = GameWorld.GameState;
            // The appointment is dated now and added on every call, so a test that visits the
            // office twice gets a fresh appointment each time.
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), locationKey = LocationHelper.kittyTowers,
                eventType = PlannedEventType.OfficeAppointment, specificDate = GameWorld.GameTime.CurrentDateTime });
            state.client = client;
            // innerFlow and state.client must both be set before ChangeScene, so the office scene
            // starts a client interview for this character.
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            // The 10 s wait lets the scene load, and the assertion stops the test at once if it
            // did not.
            Program.Wait(10f);
            Assert.Equal("Office", SceneManager.GetActiveScene().name);
        }

        private static Character NewGameWithClient()
        {
            // The 20 s wait lets the town load before MoveIn reads GameWorld.GameState.
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
            return MoveIn();
        }

        [Fact]
        public void AnActivityWithAnAcquaintanceIsScheduled()
        {
            Character client = NewGameWithClient();
            Character acquaintance = MoveIn();
            // Making them acquaintances gives the client a row in the friends list that the
            // booking below selects.
            new CharacterRelationshipUpdater().MakeAcquaintances(GameWorld.GameState, client, acquaintance, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            ToOffice(client);
            Pick("friends");
            // The row's selection button in the contacts list, then the first activity, then tomorrow at 18:00.
            void BookTheFirstActivityTomorrowAt18()
            {
                // Only items inside a UIFriendsList are used, so list items elsewhere in the scene
                // are skipped; First throws if there is no row.
                UnityEngine.Object.FindObjectsOfType<UIFriendsListItem>().First(i => i.GetComponentInParent<UIFriendsList>() != null).selectionButton.onClick.Invoke();
                Program.Wait(3f);
                Program.Run("call UIChoiceBubble.Button1Clicked");
                Program.Wait(5f);
                // Argument 1 moves the page one day ahead, and slots[18] is the 18:00 slot, the
                // hour and next-day weekday asserted below.
                Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 1");
                UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[18].Button.onClick.Invoke();
                Program.Run("call UIScheduleDatePicker.ConfirmDate");
                Program.Wait(5f);
            }
            BookTheFirstActivityTomorrowAt18();

            // Assert.Single both returns the plan and fails unless there is exactly one.
            PlannedActivity plan = Assert.Single(client.State.plannedActivities);
            Assert.Equal(acquaintance.GetCharacterID(), plan.otherCharacterID);
            Assert.Equal(18, plan.hour);
            // The plan stores a weekday and an hour, not a date, so only the weekday of tomorrow
            // is compared.
            Assert.Equal(GameWorld.GameTime.CurrentDateTime.AddDays(1).DayOfWeek, plan.dayOfWeek);
            Assert.Contains(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.MakeFriends && e.otherCharacterID == acquaintance.GetCharacterID());

            // The visit ends; their meeting takes place and makes them friends (set up here).
            Program.Run("call UIChoiceBubble.Button1Clicked");
            Program.Wait(10f);
            // Single fails unless exactly one MakeFriends event was booked; removing it and
            // calling MakeFriends directly turns the two into friends without waiting for the
            // meeting hour.
            GameWorld.GameState.plannedEvents.Remove(GameWorld.GameState.plannedEvents.ToList().Single(e => e.eventType == PlannedEventType.MakeFriends));
            new CharacterRelationshipUpdater().MakeFriends(GameWorld.GameState, client, acquaintance, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            // At the next visit, the friend and the same activity booked again at the same hour of the same day: the
            // earlier plan gives way to the new one (its removal emptied that hour, which the booking then cleared).
            ToOffice(client);
            Pick("friends");
            // The panel Pick opened is dismissed and the tab clicked before the shared booking
            // steps run again.
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            Program.Run("click Tab 2 1");
            BookTheFirstActivityTomorrowAt18();
            // One plan left, still at 18, shows the second booking replaced the first instead of
            // adding beside it.
            Assert.Equal(18, Assert.Single(client.State.plannedActivities).hour);
            Assert.Empty(exceptions);
        }
        // An hour on that day when neither of the two shares an activity with someone else (booking over a shared
        // activity stops in CharacterInterviewController.AddPlannedEventToSchedule: see the report).
        private static int HourAlone(int days, params Character[] characters)
        {
            // Range(9, 13) tries hours 9 to 21 in order and returns the first where every given
            // character's activity on that day has no other participants; if the client shares 9
            // and 10, the result is 11, and First throws when no hour is free.
            return Enumerable.Range(9, 13).First(hour => characters.All(c =>
                c.schedule.GetDayByDate(GameWorld.GameTime.CurrentDateTime.Date.AddDays(days)).GetScheduleActivityForHour(hour).otherCharacterIDs.size == 0));
        }

        // The partner relationship message asks for a proposal; in the office it is picked, at the client's home (the
        // picker's first place), and the picker turns to the day after tomorrow.
        private static RelationshipThresholdMessage ProposalPickerForTheDayAfterTomorrow(Character client, Character partner)
        {
            RelationshipThresholdMessage message = new RelationshipThresholdMessage();
            // The message goes into the client's own inbox thread, which is what gives the office
            // interview its proposal topic.
            message.Create(client, partner, true, GameWorld.GameTime.CurrentDateTime);
            PrivateMessageInbox inbox = GameWorld.GameState.privateMessageInbox;
            inbox.AddMessageToThread(inbox.GetThreadForCharacter(client.GetCharacterID()), message);
            ToOffice(client);
            Pick("proposal");
            Program.Run("call UILocationPickerItem.Selected");
            Program.Wait(3f);
            // Argument 2 moves the picker to the day after tomorrow, matching HourAlone(2, ...)
            // and AddDays(2) in the caller.
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 2");
            // The message is returned so the caller can check its action state after booking.
            return message;
        }

        [Fact]
        public void AProposalIsBookedAtHomeFromTheRelationshipMessage()
        {
            Character client = NewGameWithClient();
            Character partner = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
            RelationshipThresholdMessage message = ProposalPickerForTheDayAfterTomorrow(client, partner);
            // The free hour is looked up on the same day the picker shows, so the slot pressed
            // avoids a shared activity.
            int hour = HourAlone(2, client, partner);
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(8f);

            PlannedEvent proposal = Assert.Single(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.RelationshipUp);
            Assert.Equal(partner.GetCharacterID(), proposal.otherCharacterID);
            // The booked date is midnight of the day after tomorrow plus the chosen hour, e.g.
            // hour 11 gives that day at 11:00.
            Assert.Equal(GameWorld.GameTime.CurrentDateTime.Date.AddDays(2).AddHours(hour), proposal.specificDate);
            Assert.Equal(LocationHelper.GetHouseKeyForCharacter(client), proposal.locationKey);
            // Booking moves the message's action state to Started.
            Assert.Equal(ActionMessageState.Started, message.actionState);
            Assert.Empty(exceptions);
        }
        [Fact]
        public void ACancelledProposalPickerLeavesNoFirstWeekCheckOnTheSchedule()
        {
            Character client = NewGameWithClient();
            Character partner = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
            ProposalPickerForTheDayAfterTomorrow(client, partner);
            // The picker is cancelled.
            UISchedule schedule = UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule;
            // The delegate counts the handlers on onScheduleSlotClicked named
            // OnScheduleSlotClickedDuringTutorial; when there are no subscribers the event is null
            // and the empty array gives 0.
            Func<int> checks = () => (schedule.onScheduleSlotClicked?.GetInvocationList() ?? new Delegate[0]).Count(d => d.Method.Name == "OnScheduleSlotClickedDuringTutorial");
            // One such handler is attached while the picker is open; after cancelling, none may
            // remain.
            Assert.Equal(1, checks());
            Program.Run("call UIScheduleDatePicker.CancelPressed");
            Program.Wait(3f);

            Assert.Equal(0, checks());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ASaveIsBookedAtHomeFromTheFallingOutMessage()
        {
            Character client = NewGameWithClient();
            Character partner = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
            // The partner's love has fallen to the bottom; the client writes that they keep falling out.
            partner.Relationships.SetLoveScore(Thresholds.VeryBadLoveScore());
            new CharacterRelationshipUpdater().SendRelationshipThresholdPM(client, partner, false, GameWorld.GameTime.CurrentDateTime);
            ToOffice(client);
            Pick("confrontation");
            // The client's home, the day after tomorrow; the client answers as for a save, not a next step.
            Program.Run("call UILocationPickerItem.Selected");
            Program.Wait(3f);
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 2");
            // The free hour is computed on the same day the picker was moved to.
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[HourAlone(2, client, partner)].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(2f);

            // The reply text is looked for among every speech bubble in the scene, so its position
            // among them does not matter.
            Assert.Contains("Thank you. I hope we can sort things out.", UnityEngine.Object.FindObjectsOfType<UISpeechBubble>().Select(bubble => bubble.speechText.text));
            Assert.Single(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.RelationshipDown && e.otherCharacterID == partner.GetCharacterID());
            Assert.Empty(exceptions);
        }

        // The client's hypnotherapy, booked for now, taken in the office; its game shown.
        private static PlannedEvent Hypnotherapy(Character client)
        {
            // The therapy is dated now and names the partner, so it is due at the moment the
            // client enters the office.
            PlannedEvent therapy = new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = client.Relationships.partnerID,
                locationKey = LocationHelper.kittyTowers, eventType = PlannedEventType.Hypnotherapy, specificDate = GameWorld.GameTime.CurrentDateTime };
            GameWorld.GameState.plannedEvents.Add(therapy);
            ToOffice(client);
            Pick("doHypno");
            Program.Wait(5f);
            return therapy;
        }

        // The player sets each of the three guesses to its symbol (the n-th of the code shifted by that) and submits.
        private static Mastermind Guess(int shift)
        {
            // The game is looked up after Hypnotherapy's wait, when its object is in the scene.
            Mastermind game = UnityEngine.Object.FindObjectOfType<Mastermind>();
            MastermindGuessItem[] guesses = game.guessesParent.GetComponentsInChildren<MastermindGuessItem>();
            Assert.Equal(3, guesses.Length);
            for (int i = 0; i < 3; i++)
            {
                // Each guess item is pressed before its symbol is chosen, so the choice goes to
                // that item.
                guesses[i].OnPressed();
                // With shift 0 every position gets its own code symbol; with shift 1 the symbols
                // rotate (position 0 gets the code's second, position 2 its first), so no position
                // gets its own symbol unless code symbols repeat.
                guesses[i].OnNewChoicePressed(game.correctSequence[(i + shift) % 3]);
            }
            Program.Run("call Mastermind.OnSubmitButtonPressed");
            // The long wait lets the game score the guess and play out its result before the
            // caller checks it.
            Program.Wait(20f);
            return game;
        }

        [Fact]
        public void HypnotherapyWithTheRightSymbolsCuresTheBadHabit()
        {
            Character client = NewGameWithClient();
            PlannedEvent therapy = Hypnotherapy(client);
            Mastermind game = Guess(0);

            // A right guess ends the habit, sets habitControl to 100, removes the therapy event
            // and hides the game.
            Assert.True(client.State.stoppedDoingBadHabit);
            Assert.Equal(100f, client.Personality.habitControl);
            Assert.DoesNotContain(therapy, GameWorld.GameState.plannedEvents);
            Assert.False(game.gameObject.activeSelf);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AfterAWrongGuessInHypnotherapyThePaidHintGivesTheGuessBack()
        {
            Character client = NewGameWithClient();
            Hypnotherapy(client);
            Mastermind game = Guess(1);
            // The wrong guess uses one of the three guesses.
            Assert.Equal(2, game.GuessesLeft);
            // Fifteen coins are added so the hint can be paid for, and the balance is read
            // afterwards so the expected total is coins - 15, which cannot go below zero.
            GameWorld.GameState.AddCoins(15);
            uint coins = GameWorld.GameState.player.coins;
            Program.Run("click cheatButton");

            // The paid hint restores the lost guess, takes 15 coins and hides its button.
            Assert.Equal(3, game.GuessesLeft);
            Assert.Equal(coins - 15, GameWorld.GameState.player.coins);
            Assert.False(game.cheatButton.activeSelf);
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AMeetingToEndTheAffairIsBookedAtAPlaceInTown()
        {
            Character client = NewGameWithClient();
            // A place of interest is added at (8, 8) so the picker has a town place; its key
            // "#location001" is asserted below.
            GameWorld.GameState.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.PlaceOfInterest, "#location001", true);
            Character lover = MoveIn();
            // The affair fields are set on both characters so each side points at the other.
            client.Relationships.affairID = lover.GetCharacterID();
            lover.Relationships.affairID = client.GetCharacterID();
            client.Relationships.hadAffair = lover.Relationships.hadAffair = true;
            client.Relationships.revealedAffair = lover.Relationships.revealedAffair = true;
            ToOffice(client);
            Pick("affair");
            // The library (the only place in town), then tomorrow.
            Program.Run("call UILocationPickerItem.Selected");
            Program.Wait(3f);
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 1");
            int hour = HourAlone(1, client, lover);
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(8f);

            PlannedEvent meeting = Assert.Single(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.AffairResolution);
            Assert.Equal(client.GetCharacterID(), meeting.clientCharacterID);
            Assert.Equal(lover.GetCharacterID(), meeting.otherCharacterID);
            Assert.Equal("#location001", meeting.locationKey);
            Assert.Equal(GameWorld.GameTime.CurrentDateTime.Date.AddDays(1).AddHours(hour), meeting.specificDate);
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AComingOutToAFriendIsBooked()
        {
            Character client = NewGameWithClient();
            Character partner = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
            Character friend = MoveIn();
            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
            updater.MakeFriends(GameWorld.GameState, client, friend, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            // HandlePartnerLevelUpAttempt is called twice with true before the office visit.
            updater.HandlePartnerLevelUpAttempt(client, partner, true, GameWorld.GameTime.CurrentDateTime);
            updater.HandlePartnerLevelUpAttempt(client, partner, true, GameWorld.GameTime.CurrentDateTime);
            client.Personality.hasRevealedInnerTypeToPlayer = true;
            // The revealed inner type and the -100 opinion give the problem that is then shared
            // with the player and taken up through the repressed topic.
            CharacterOpinion opinion = OpinionHelper.UpdateInnerTypeNotRevealedOpinion(client, -100f, GameWorld.GameTime.CurrentDateTime);
            CharacterProblem problem = client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, client.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
            problem.problemStatus = ProblemStatus.SharedWithPlayer;
            ToOffice(client);
            Pick("repressed");
            // The friend's row's selection button in the contact picker, then tomorrow.
            UnityEngine.Object.FindObjectsOfType<UIFriendsListItem>().First(i => i.GetComponentInParent<UIFriendsList>() != null).selectionButton.onClick.Invoke();
            Program.Wait(3f);
            Program.Run("call UISchedulePage.ChangeScheduleDayButtonPressed 1");
            int hour = HourAlone(1, client, friend);
            UnityEngine.Object.FindObjectOfType<UIScheduleDatePicker>().uiSchedulePage.uiSchedule.slots[hour].Button.onClick.Invoke();
            Program.Run("call UIScheduleDatePicker.ConfirmDate");
            Program.Wait(8f);

            PlannedEvent comingOut = Assert.Single(GameWorld.GameState.plannedEvents, e => e.eventType == PlannedEventType.ComingOut);
            Assert.Equal(friend.GetCharacterID(), comingOut.otherCharacterID);
            Assert.Equal(GameWorld.GameTime.CurrentDateTime.Date.AddDays(1).AddHours(hour), comingOut.specificDate);
            // Booking the coming out also records ComingOutScheduled as the problem's last action.
            Assert.Equal(CharacterProblem.ProblemActionType.ComingOutScheduled, problem.GetLastActionTaken().actionType);
            Assert.Empty(exceptions);
        }
    }
}
