/*
 * Builds the text of a character's message that rescheduling an event. Create snapshots the event,
 * the sender and the relationship state at send time into serialized fields. GetText later builds
 * the text once from that snapshot and caches it. Text comes from localized templates whose
 * placeholders are replaced in order. The event phrase goes in first, because it can itself
 * contain @subjectDetailed.
 */
using System;
using System.Text;
using FullSerializer;

public class ScheduleChangeMessage : PrivateMessage
{

	[fsProperty]
	PlannedEvent eventCopy;

	[fsProperty]
	int relationshipLevel;

	[fsProperty]
	bool alreadyFriends;

	public ScheduleChangeMessage ()
	{
	}

	public void Create ( Character sender,
						PlannedEvent plannedEvent, 
						DateTime dateTime)
	{
		senderCharacterID = sender.GetCharacterID();

		// Deep copy so later edits to the live event do not change what this message says.
		eventCopy = Cloner.DeepCopy<PlannedEvent>( plannedEvent );

		Character otherCharacter = GameWorld.GameState.GetCharacterByID( eventCopy.otherCharacterID );

		// Without another character, relationshipLevel stays 0 and alreadyFriends stays false.
		if ( otherCharacter != null) {

			CharacterRelationship relationship = sender.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID() );

			relationshipLevel = relationship.level;

			// Marks an existing level‑1 friendship so the wording becomes arranging a new activity
			// instead of befriending.
			if ( eventCopy.eventType == PlannedEventType.MakeFriends && relationship.relationshipType == CharacterRelationshipType.Friend && relationship.level == 1) {

				alreadyFriends = true;
			}
		}

		messageSendDateTime = dateTime;
	}

	public override string GetText()
	{
		// Built on first request only, so later changes to characters do not alter the shown text.
		if ( cachedText == null) {
			MakeMessageText();
		}
		return cachedText;
	}

	void MakeMessageText()
	{

		Character sender = GameWorld.GameState.GetCharacterByID( senderCharacterID);

		Character subject = GameWorld.GameState.GetCharacterByID( eventCopy.otherCharacterID);

		StringBuilder sb = new StringBuilder();


		sb.Append( DialogueHelper.GetStringForVoiceType( "#scheduleChangeMessage01", sender.speechVoice));
		sb.Append(" ");


		if ( eventCopy.eventType == PlannedEventType.OfficeAppointment) {

			sb.Append(
				DialogueHelper.GetStringForVoiceType( "#scheduleChangeEnding02", sender.speechVoice));
		} else if(eventCopy.eventType == PlannedEventType.JobInterview) {

			sb.Append(
				DialogueHelper.GetStringForVoiceType( "#scheduleChangeEnding03", sender.speechVoice));
		} else {

			sb.Append(
				DialogueHelper.GetStringForVoiceType( "#scheduleChangeEnding01", sender.speechVoice));
		}


		// Must precede the relationship replacement, since the event phrase inserts
		// @subjectDetailed placeholders that it fills.
		sb.Replace("@plannedEvent", GetTextForPlannedEvent());

		if (subject != null) {
			RelationshipMessageHelper.ReplaceText( sb, sender, subject, relationshipLevel);
		} else {
			sb.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
		}

		// Compares calendar dates only, so any time on the send day reads "today"; otherwise "on "
		// plus the weekday name.
		if (eventCopy.specificDate.Date == messageSendDateTime.Date) {
			sb.Replace("@plannedDay", GameText.Hardcoded ( "today" ) );
		} else {
			int specificDateWeekday = DateHelper.DayOfWeekAsInt( eventCopy.specificDate.DayOfWeek);
			sb.Replace("@plannedDay", GameText.Hardcoded ( "on " ) + GameText.GetString( "#days" + specificDateWeekday ) );
		}


		// Converts 24-hour to 12-hour: 0 → 12 AM, 9 → 9 AM, 12 → 12 PM, 17 → 5 PM.
		int hourOfDay = eventCopy.specificDate.Hour;
		if ( hourOfDay >= 12) {
			// PM
			if ( hourOfDay != 12) {
				hourOfDay = hourOfDay - 12;
			} else {
				hourOfDay = 12;
			}
			sb.Replace("@plannedTime", GameText.GetString( "#timePM"));
		} else {
			// AM
			hourOfDay = (hourOfDay != 0) ? hourOfDay : 12;
			sb.Replace("@plannedTime", GameText.GetString( "#timeAM"));
		}

		sb.Replace("@time", hourOfDay.ToString());

		cachedText = sb.ToString();
	}

	string GetTextForPlannedEvent()
	{
		switch ( eventCopy.eventType) {

		case PlannedEventType.AffairResolution:
			return GameText.Hardcoded ( "resolve my affair with @subjectDetailed" );

		case PlannedEventType.ComingOut:
			return GameText.Hardcoded ( "come out to @subjectDetailed" );

		case PlannedEventType.Salon:
		case PlannedEventType.EventSalon:
			return GameText.Hardcoded ( "attend my salon appointment" );

		case PlannedEventType.Hypnotherapy:
			return GameText.Hardcoded ( "attend my hypnotherapy session" );

		case PlannedEventType.JobInterview:
			return GameText.Hardcoded ( "attend my job interview" );

		case PlannedEventType.MakeFriends:
			if( alreadyFriends) {
				return GameText.Hardcoded ( "try to sort out a new weekly activity with @subjectDetailed" );
			} else {
				return GameText.Hardcoded ( "try to become friends with @subjectDetailed" );
			}

		case PlannedEventType.OfficeAppointment:
			return GameText.Hardcoded ( "attend my office appointment" );

		case PlannedEventType.PartnerIntervention:
			return GameText.Hardcoded ( "confront @subjectDetailed" );

		case PlannedEventType.RelationshipDown:
			return GameText.Hardcoded ( "try to save my relationship with @subjectDetailed" );

		// Phrase depends on the relationship level recorded at Create: 0 propose, 1 marry, 2
		// happy-ever-after, and any other level gives an empty phrase.
		case PlannedEventType.RelationshipUp:
			if ( relationshipLevel == 0) {
				return GameText.Hardcoded ( "propose to @subjectDetailed" );
			} else if ( relationshipLevel == 1) {
				return GameText.Hardcoded ( "get married to @subjectDetailed" );
			} else if ( relationshipLevel == 2) {
				return GameText.Hardcoded ( "discuss my happy-ever-after with @subjectDetailed" );
			} else {
				return string.Empty;
			}

		// Event types not listed leave @plannedEvent replaced by nothing.
		default:
			return string.Empty;
		}
	}

	public int GetSubjectCharacterID()
	{
		return eventCopy.otherCharacterID;
	}
}
