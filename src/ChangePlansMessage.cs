/*
 * Produces a private message telling the player that plans with another character have changed.
 * Create stores the sender, the subject, the time and a MessageData record. On the first GetText
 * call the text is built from that record: it picks one of four templates and fills in the
 * activity, the weekday and a 12-hour time.
 */
using System;
using System.Text;
using FullSerializer;

using UnityEngine;

public class ChangePlansMessage : PrivateSubjectMessage {
    public MessageData messageData;

    public ChangePlansMessage() {}

    public void Create(Character sender, Character subject, MessageData messageData, DateTime dateTime) {
        this.senderCharacterID = sender.GetCharacterID();
        this.subjectCharacterID = subject.GetCharacterID();

        this.messageData = messageData;

        this.messageSendDateTime = dateTime;
    }

    public override string GetText() {
        if(cachedText == null) {
            MakeMessageText();
        }

        return cachedText;
    }

    void MakeMessageText() {
        Character sender = GameWorld.GameState.GetCharacterByID(this.senderCharacterID);
        Character subject = GameWorld.GameState.GetCharacterByID(this.subjectCharacterID);

        StringBuilder sb = new StringBuilder();

        // Two flags pick the template: cancelled with a planned event gives 03, cancelled without
        // one gives 01, not cancelled with a planned event gives 04, and not cancelled without one
        // gives 02.
        if(messageData.senderCancelledPlans) {
            if(messageData.hadAssociatedPlannedEvent) {
                sb.Append(GameText.GetString("#changePlansMessage03"));
            } else {
                sb.Append(GameText.GetString("#changePlansMessage01"));
            }
        } else {
            if(messageData.hadAssociatedPlannedEvent) {
                sb.Append(GameText.GetString("#changePlansMessage04"));
            } else {
                sb.Append(GameText.GetString("#changePlansMessage02"));
            }
        }

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, messageData.relationshipLevel);

        // Interest activities take their wording from the interest lookup and all others from the
        // activity lookup; the _pp token gets the true form and _inf the false form.
        if(messageData.activityType == ScheduleActivityType.Interest) {
            sb.Replace("@activity_pp", InterestOccupationHelper.GetActiveInterestString(messageData.activityKey, true));
            sb.Replace("@activity_inf", InterestOccupationHelper.GetActiveInterestString(messageData.activityKey, false));

        } else {
            sb.Replace("@activity_pp", ActivityHelper.GetActivityString(messageData.activityKey, true));
            sb.Replace("@activity_inf", ActivityHelper.GetActivityString(messageData.activityKey, false));
        }

        int plannedDayNum = DateHelper.DayOfWeekAsInt(messageData.plannedDayOfWeek);
        sb.Replace("@plannedActivityDay", GameText.GetString("#days" + plannedDayNum));

        // Converts a 24-hour value to 12-hour form: 0 becomes 12 AM, 9 stays 9 AM, 12 stays 12 PM
        // and 13 becomes 1 PM.
        int plannedTime = messageData.plannedHour;
        if(messageData.plannedHour >= 12) {
            plannedTime = messageData.plannedHour != 12 ? messageData.plannedHour - 12 : 12;
            sb.Replace("@plannedActivityTime", GameText.GetString("#timePM"));
        } else {
            plannedTime = messageData.plannedHour != 0 ? messageData.plannedHour : 12;
            sb.Replace("@plannedActivityTime", GameText.GetString("#timeAM"));
        }
        sb.Replace("@time", plannedTime.ToString());

        cachedText = sb.ToString();
    }

    public class MessageData {
        public ScheduleActivityType activityType;
        public string activityKey;
        public DayOfWeek plannedDayOfWeek;
        public int plannedHour;
        public int relationshipLevel;

        public bool hadAssociatedPlannedEvent;

        /// <summary>
        /// Defaults to true, so a record that never sets this flag produces a cancellation
        /// template.
        /// </summary>
        public bool senderCancelledPlans = true;

    }
}
