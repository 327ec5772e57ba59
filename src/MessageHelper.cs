using System;

/// <summary>
/// Builds and sends private messages for the simulation.
/// </summary>
public static class MessageHelper
{
    /// <summary>
    /// Tells the player that a planned activity no longer fits on the character's schedule for
    /// that day. The character answers a little later (within the hour), so the message is dated
    /// ahead and the inbox delivers it when that time comes.
    /// </summary>
    public static void MakeChangePlansMessage(Character character, PlannedActivity plannedActivity, PlannedEvent plannedEvent, ScheduleDay scheduleDay)
    {
        GameState gameState = GameWorld.GameState;

        Character subject = character;
        if (plannedActivity.otherCharacterID != 0)
        {
            Character otherCharacter = gameState.GetCharacterByID(plannedActivity.otherCharacterID);
            if (otherCharacter != null)
            {
                subject = otherCharacter;
            }
        }

        ChangePlansMessage.MessageData messageData = new ChangePlansMessage.MessageData();
        messageData.activityType = plannedActivity.activityType;
        // Interest plans keep the interest in associatedKey.
        messageData.activityKey = plannedActivity.activityType == ScheduleActivityType.Interest ? plannedActivity.associatedKey : plannedActivity.activityKey;
        messageData.plannedDayOfWeek = scheduleDay != null ? scheduleDay.date.DayOfWeek : plannedActivity.dayOfWeek;
        messageData.plannedHour = plannedActivity.hour;
        messageData.hadAssociatedPlannedEvent = plannedEvent != null;
        if (subject != character)
        {
            messageData.relationshipLevel = character.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID()).level;
        }

        DateTime sendDateTime = gameState.gameTime.CurrentDateTime + TimeSpan.FromMinutes(UnityEngine.Random.Range(5f, 55f));

        ChangePlansMessage message = new ChangePlansMessage();
        message.Create(character, subject, messageData, sendDateTime);

        PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
        gameState.privateMessageInbox.AddMessageToThread(thread, message);
    }
}
