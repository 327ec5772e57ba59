// Runs the game's own code on the shipped data in src/Resources, including the game text tables the messages read.
using System;
using Xunit;

namespace Game.Tests
{
    public class MessageTests
    {
        private static GameState NewGame()
        {
            SpreadsheetDatabase.Instance.Initialise();
            GameWorld.Instance.Initialise();
            return GameWorld.GameState;
        }

        private static CharacterCouple MoveInCouple(GameState gameState)
        {
            CreateCharacters creator = new CreateCharacters();
            CharacterCouple couple = creator.MakeCoupleWithCompatibility(gameState, 2);
            creator.SetupCoupleForMoveIn(gameState, couple);
            // As the game moves a couple in: a house of their own, their schedules, the town's stats.
            gameState.MoveCoupleIntoBuilding(couple, StarterHouse(gameState));
            return couple;
        }

        // A new game has one empty house, beside the office (GameState.SetupStartBuildings).
        private static Building StarterHouse(GameState gameState)
        {
            for (int i = 0; i < gameState.map.buildings.size; i++)
            {
                Building building = gameState.map.buildings[i];
                if (building.buildingType == BuildingType.House && building.couple == null)
                {
                    return building;
                }
            }

            return null;
        }

        [Fact]
        public void AThresholdMessageLandsInTheSendersThreadWithItsTextAndSurvivesSaveAndLoad()
        {
            GameState gameState = NewGame();
            CharacterCouple couple = MoveInCouple(gameState);
            Character sender = couple.character1;
            Character partner = couple.character2;
            DateTime now = gameState.gameTime.CurrentDateTime;
            PrivateMessageInbox inbox = gameState.privateMessageInbox;
            int unreadBefore = inbox.CountInboxUnreadMessages();

            // The simulation's message when a love score reaches the top.
            sender.Relationships.SetLoveScore(Thresholds.PerfectLoveScore());
            new CharacterRelationshipUpdater().SendRelationshipThresholdPM(sender, partner, true, now);

            PrivateMessageThread thread = inbox.GetThreadForCharacter(sender.GetCharacterID());
            RelationshipThresholdMessage message = thread.Find<RelationshipThresholdMessage>(m => m.subjectCharacterID == partner.GetCharacterID());
            Assert.NotNull(message);
            Assert.Equal(sender.GetCharacterID(), message.senderCharacterID);
            Assert.True(message.relationshipScore >= Thresholds.MidLoveScore());
            Assert.True(thread.DoesContainRelationshipThresholdMessageForCharacter(partner));
            Assert.True(inbox.DoesInboxContainMessageWhichNeedsAction());
            Assert.True(sender.Relationships.GetRelationshipWithCharacter(partner.GetCharacterID()).needsResolving);
            Assert.Empty(inbox.GetThreadForCharacter(partner.GetCharacterID()).messages);

            // Its text is the sender's voiced line from the game text, with the subject filled in.
            string text = message.GetText();
            Assert.DoesNotContain("ERROR", text);
            Assert.DoesNotContain("@subject", text);
            Assert.Contains(partner.firstName, text);

            // A bad mood message from the simulation goes to the same thread.
            BadMoodMessage badMood = new BadMoodMessage();
            badMood.Create(sender, now);
            inbox.AddMessageToThread(thread, badMood);
            Assert.False(string.IsNullOrEmpty(badMood.GetText()));
            Assert.Equal(unreadBefore + 2, inbox.CountInboxUnreadMessages());

            // Reading one message lowers the count.
            message.messageRead = true;
            Assert.Equal(unreadBefore + 1, inbox.CountInboxUnreadMessages());
            Assert.Equal(1, thread.CountUnreadMessages());

            // Save and load the game state: the messages come back as the same subclasses.
            FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
            FullSerializer.fsData data;
            Assert.True(serializer.TrySerialize(gameState, out data).Succeeded);
            GameState loaded = null;
            Assert.True(new FullSerializer.fsSerializer().TryDeserialize(data, ref loaded).Succeeded);

            PrivateMessageThread loadedThread = loaded.privateMessageInbox.GetThreadForCharacter(sender.GetCharacterID());
            RelationshipThresholdMessage loadedMessage = loadedThread.Find<RelationshipThresholdMessage>(m => m.subjectCharacterID == partner.GetCharacterID());
            Assert.NotNull(loadedMessage);
            Assert.True(loadedMessage.messageRead);
            Assert.Equal(message.relationshipScore, loadedMessage.relationshipScore);
            Assert.Equal(text, loadedMessage.GetText());
            Assert.NotNull(loadedThread.Find<BadMoodMessage>(m => true));
            Assert.Equal(unreadBefore + 1, loaded.privateMessageInbox.CountInboxUnreadMessages());
        }

        [Fact]
        public void AChangeOfPlansMessageIsDeliveredWhenItsTimeComes()
        {
            GameState gameState = NewGame();
            CharacterCouple couple = MoveInCouple(gameState);
            Character character = couple.character1;

            PlannedActivity plannedActivity = new PlannedActivity();
            plannedActivity.clientCharacterID = character.GetCharacterID();
            plannedActivity.otherCharacterID = couple.character2.GetCharacterID();
            plannedActivity.activityType = ScheduleActivityType.Interest;
            plannedActivity.associatedKey = character.Personality.hobbies[0];
            plannedActivity.dayOfWeek = gameState.gameTime.CurrentDateTime.DayOfWeek;
            plannedActivity.hour = 18;

            MessageHelper.MakeChangePlansMessage(character, plannedActivity, null, character.schedule.Today);
            PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
            Assert.Null(thread.Find<ChangePlansMessage>(m => true));

            gameState.gameTime.StepMinutes(60);
            gameState.privateMessageInbox.UpdateFutureMessages();
            ChangePlansMessage message = thread.Find<ChangePlansMessage>(m => true);
            Assert.NotNull(message);
            Assert.DoesNotContain("ERROR", message.GetText());
        }

        [Fact]
        public void AChoreReadsInItsPlainFormInTheFeedsPlansAndInItsIngFormInTheDirectory()
        {
            GameState gameState = NewGame();
            Character character = MoveInCouple(gameState).character1;
            // A chore as the schedule planner gives it: the activities table's chores row, the chore's key.
            ScheduleActivity chores = new ScheduleActivity(10, 1) { scheduleType = ScheduleActivityType.Chores, associatedKey = "#chore002",
                activityKey = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "chores").GetValueFromColumnIndex(0) };

            // The feed's line for a put-off chore (as GetReplacedActivityPrefix fills it) and the directory's activity.
            Assert.Equal("I will hoover later.", ActivityHelper.ReplaceActivityStringsInText("I will @activity_inf later.", chores.activityKey, chores.associatedKey));
            Assert.Equal("hoovering", UICharacterActivity.GetActivityText(chores, character));
        }

        [Fact]
        public void ACancelledChoresPostStillToComeWhenTheGameSavesIsPostedInTheLoadedGame()
        {
            GameState gameState = NewGame();
            Character character = MoveInCouple(gameState).character1;
            DateTime postTime = gameState.gameTime.CurrentDateTime.AddMinutes(2);
            ScheduleActivity chores = new ScheduleActivity(postTime.Hour, 1);
            chores.scheduleType = ScheduleActivityType.Chores;
            chores.eventOwnerID = character.GetCharacterID();
            ScheduleActivity appointment = new ScheduleActivity(postTime.Hour, 1);
            appointment.scheduleType = ScheduleActivityType.PlannedEvent;
            appointment.activityKey = "#activityOfficeAppointment";
            gameState.gameSimulation.AddSimulationEvent(new GameSimulationChoresCancelledByPlayerEvent(postTime, character.GetCharacterID(), appointment, chores));

            // Save and load the game state with the post still to come (its two activities are private fields).
            FullSerializer.fsData data;
            Assert.True(new FullSerializer.fsSerializer().TrySerialize(gameState, out data).Succeeded);
            GameState loaded = null;
            Assert.True(new FullSerializer.fsSerializer().TryDeserialize(data, ref loaded).Succeeded);

            // As the continued game runs on: the loaded state in place, the simulation up to the post's time.
            GameWorld.SetNewGameState(loaded);
            loaded.gameSimulation.UpdateSimulation(postTime);
            DBAccess access = new DBAccess(loaded.database);
            access.DoTimelineUpdate(postTime.AddHours(-1), postTime.AddHours(1), 10, true);
            Assert.Contains(access.nodes, n => n.Data.Contains("No time for chores today. I have an appointment."));
        }
    }
}
