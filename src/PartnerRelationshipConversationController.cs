/*
 * Runs the office conversation in which a client acts on a relationship threshold message about
 * their partner, to level the relationship up or to save it. RefreshData picks the message, and
 * Populate then starts the "office change relationship convo" story with variables taken from it.
 * The story's prototype nodes come back here to describe dates and to book salon and relationship
 * events. Schedule picker callbacks limit which days and hours can be chosen. When the story ends,
 * control goes back to the parent interview controller.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using FullSerializer;
public class PartnerRelationshipConversationController : MonoBehaviour
{
	private RelationshipThresholdMessage partnerRelThresholdMessage;
	private bool isLevelUpMessage;
	private CharacterInterviewController parentController;
	private PlannedEvent scheduledRelationshipEvent;
	private bool firstTimeShowingSchedulePicker = true;

	/// <summary>
	/// Looked up once from the parent hierarchy and cached.
	/// </summary>
	public CharacterInterviewController ParentController
	{
		get
		{
			if (parentController == null)
			{
				parentController = GetComponentInParent<CharacterInterviewController>();
			}
			return parentController;
		}
	}

	public bool HasPartnerRelationshipChangeMessage => partnerRelThresholdMessage != null;

	public RelationshipThresholdMessage PartnerMessage => partnerRelThresholdMessage;

	public void Init()
	{
		RefreshData();
	}

	/// <summary>
	/// Keeps the first NotStarted threshold message in the client's thread. If there is none, the
	/// field stays null and HasPartnerRelationshipChangeMessage is false. Requires a current
	/// client.
	/// </summary>
	public void RefreshData()
	{
		partnerRelThresholdMessage = null;
		PrivateMessageThread threadForCharacter = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(GameWorld.GameState.client.GetCharacterID());
		for (int i = 0; i < threadForCharacter.messages.size; i++)
		{
			if (threadForCharacter.messages[i] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage relationshipThresholdMessage = threadForCharacter.messages[i] as RelationshipThresholdMessage;
				if (relationshipThresholdMessage.actionState == ActionMessageState.NotStarted)
				{
					partnerRelThresholdMessage = relationshipThresholdMessage;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Requires partnerRelThresholdMessage to be set, since the partner is looked up from it.
	/// SetupScriptingVariables runs before the label choice below because it sets isLevelUpMessage.
	/// </summary>
	public void Populate()
	{
		StoryContext storyContext = new StoryContext();
		storyContext.LoadStory("office change relationship convo", Top.Instance.StoryManager);
		storyContext.StoryEnded = ConversationEnded;
		storyContext.SetProcessNodeHandler("prototype", PrototypeNodeHandler);
		SetupScriptingVariables(storyContext);
		storyContext.Start();
		// These picker callbacks stay attached until the conversation ends; only onCustomSetup is
		// cleared there.
		ParentController.schedulePickerHandler.onDateChosen = OnSchedulePickerDateChosen;
		ParentController.schedulePickerHandler.onCancel = OnSchedulePickerCancel;
		ParentController.schedulePickerHandler.onCustomSetup = OnSchedulePickerCustomSetup;
		firstTimeShowingSchedulePicker = true;
		ParentController.informationOverlay.Populate(GameWorld.GameState.client);
		Character partner = GameWorld.GameState.GetCharacterByID(partnerRelThresholdMessage.subjectCharacterID);
		ParentController.informationOverlay.characterChanger.Populate(GameWorld.GameState.client, partner);
		string text = string.Empty;
		// For a level-up, partner levels 0, 1 and 2 give "Engagement", "Wedding" and
		// "Happy-ever-after". Any other level leaves the label empty.
		if (isLevelUpMessage)
		{
			if (GameWorld.GameState.client.Relationships.PartnerRelationship.level == 0)
			{
				text = GameText.Hardcoded("Engagement");
			}
			else if (GameWorld.GameState.client.Relationships.PartnerRelationship.level == 1)
			{
				text = GameText.Hardcoded("Wedding");
			}
			else if (GameWorld.GameState.client.Relationships.PartnerRelationship.level == 2)
			{
				text = GameText.Hardcoded("Happy-ever-after");
			}
		}
		else
		{
			text = GameText.Hardcoded("Save relationship");
		}
		ParentController.infoMessageBox.Populate(GameText.Hardcoded(text));
	}

	private void SetupScriptingVariables(StoryContext storyContext)
	{
		Character client = GameWorld.GameState.client;
		Character otherCharacter = GameWorld.GameState.GetCharacterByID(partnerRelThresholdMessage.subjectCharacterID);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);
		// The message counts as a level-up when its score is at least the mid love threshold; a
		// lower score means the relationship needs saving.
		isLevelUpMessage = (partnerRelThresholdMessage.relationshipScore >= Thresholds.MidLoveScore());
		storyContext.SetVariable("isLevelUp", isLevelUpMessage);
		// Looks for an up or down relationship event that the partner, as client, has already
		// booked with this client. The story reads the result as partnerAlreadyPlannedEvent.
		PlannedEvent plannedEvent = ToolBox.Find(GameWorld.GameState.plannedEvents, (PlannedEvent ev) => ev.clientCharacterID == otherCharacter.GetCharacterID() && ev.otherCharacterID == client.GetCharacterID() && (ev.eventType == PlannedEventType.RelationshipDown || ev.eventType == PlannedEventType.RelationshipUp));
		storyContext.SetVariable("partnerAlreadyPlannedEvent", plannedEvent != null);
		storyContext.SetVariable("salonExists", GameWorld.GameState.GetBuilding(LocationHelper.salon) != null);
	}

	/// <summary>
	/// Each node names its action under "node name", and each branch moves the story on through an
	/// output. A name that matches no branch moves it nowhere.
	/// </summary>
	private void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string dictionaryString = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(dictionaryString, "Scheduled Activity Day"))
		{
			DateTime dateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
			// Compares calendar days only. A difference of 0 or less gives "today" and exactly 1
			// gives "tomorrow". Otherwise plannedDate is set to the weekday text: a Thursday
			// chosen on a Monday is 3 days away and goes to "other".
			TimeSpan timeSpan = dateTime.Date - GameWorld.GameTime.CurrentDateTime.Date;
			if (timeSpan.TotalDays <= 0.0)
			{
				context.GoToNamedOutput(nodeData, "today");
				return;
			}
			if (timeSpan.TotalDays == 1.0)
			{
				context.GoToNamedOutput(nodeData, "tomorrow");
				return;
			}
			int dayOfWeek = DateHelper.DayOfWeekAsInt(dateTime);
			context.SetVariable("plannedDate", GameText.GetString($"#days{dayOfWeek}"));
			context.GoToNamedOutput(nodeData, "other");
		}
		else if (ToolBox.StringCompare(dictionaryString, "Create Salon and Event"))
		{
			// Books a salon visit for the sender at the chosen time, then the relationship event
			// one hour later at the chosen location. A salon at 14:00 puts the event at 15:00.
			DateTime specificDate = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
			string locationKey = inputData.AsDictionary["location"].AsString;
			PlannedEvent plannedEvent = new PlannedEvent();
			plannedEvent.clientCharacterID = partnerRelThresholdMessage.senderCharacterID;
			plannedEvent.specificDate = specificDate;
			plannedEvent.locationKey = LocationHelper.salon;
			plannedEvent.eventType = PlannedEventType.EventSalon;
			ParentController.AddPlannedEventToSchedule(plannedEvent, GameWorld.GameState.client, null);
			CreateEvent(specificDate.AddHours(1.0), locationKey);
			context.GoToDefaultOutput(nodeData);
		}
		else if (ToolBox.StringCompare(dictionaryString, "Create Event"))
		{
			DateTime eventDate = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
			string locationKey = inputData.AsDictionary["location"].AsString;
			CreateEvent(eventDate, locationKey);
			context.GoToDefaultOutput(nodeData);
		}
	}

	/// <summary>
	/// The sender becomes the event's client and the subject its other character. The type is up or
	/// down to match the message. Marking the message Started stops RefreshData from picking it
	/// again. The stored event is what the "salon" picker setup reads.
	/// </summary>
	private void CreateEvent(DateTime dateTime, string locationKey)
	{
		PlannedEvent plannedEvent = new PlannedEvent();
		plannedEvent.clientCharacterID = partnerRelThresholdMessage.senderCharacterID;
		plannedEvent.otherCharacterID = partnerRelThresholdMessage.subjectCharacterID;
		plannedEvent.specificDate = dateTime;
		plannedEvent.locationKey = locationKey;
		if (isLevelUpMessage)
		{
			plannedEvent.eventType = PlannedEventType.RelationshipUp;
		}
		else
		{
			plannedEvent.eventType = PlannedEventType.RelationshipDown;
		}
		ParentController.AddPlannedEventToSchedule(plannedEvent, GameWorld.GameState.client, GameWorld.GameState.GetCharacterByID(partnerRelThresholdMessage.subjectCharacterID));
		scheduledRelationshipEvent = plannedEvent;
		partnerRelThresholdMessage.actionState = ActionMessageState.Started;
	}

	private void OnSchedulePickerDateChosen(DateTime dateTime)
	{
		// Reset so the next picker opening counts as a first showing again, and the tutorial check
		// is detached.
		firstTimeShowingSchedulePicker = true;
		ParentController.scheduleDatePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotClickedDuringTutorial;
	}

	private void OnSchedulePickerCancel()
	{
		firstTimeShowingSchedulePicker = true;
		ParentController.scheduleDatePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotClickedDuringTutorial;
	}

	/// <summary>
	/// "notToday" blocks the rest of today. "notTodayWithSalon" also blocks hours when the salon is
	/// closed. "salon" needs scheduledRelationshipEvent from CreateEvent and keeps the salon visit
	/// no later than that event.
	/// </summary>
	private void OnSchedulePickerCustomSetup(string setupId, string locationKey, UIScheduleDatePicker datePicker)
	{
		if (ToolBox.StringCompare(setupId, "notToday"))
		{
			DisableTodayOnSchedule(datePicker);
		}
		else if (ToolBox.StringCompare(setupId, "notTodayWithSalon"))
		{
			DisableTodayOnSchedule(datePicker);
			datePicker.uiSchedulePage.uiSchedule.DisableScheduleTimesWhenLocationIsClosed(LocationHelper.salon);
		}
		else if (ToolBox.StringCompare(setupId, "salon"))
		{
			DateTime specificDate = scheduledRelationshipEvent.specificDate;
			TimeSpan timeSpan = specificDate.Date - GameWorld.GameTime.CurrentDateTime.Date;
			// Hides day buttons after the event day: an event 2 days ahead hides offsets 3 to 6.
			for (int i = timeSpan.Days + 1; i < 7; i++)
			{
				datePicker.uiSchedulePage.HideButtonForDayOffset(i);
			}
			if (ParentController.scheduleDatePicker.uiSchedulePage.CurrentDate.Date == specificDate.Date)
			{
				// On the event day, hours after the event hour are disabled: an event at 15:00
				// disables 16 to 23.
				for (int j = specificDate.Hour + 1; j < 24; j++)
				{
					datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(j, GameText.Hardcoded("after proposal"), false);
				}
			}
		}
		// While no engagement has happened yet, slot clicks are checked against the first-week
		// rule. It is attached once, even when the page is rebuilt, and removed when a date is chosen
		// or the picker is cancelled.
		if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalEngagements, null) == 0)
		{
			datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotClickedDuringTutorial;
			datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked += OnScheduleSlotClickedDuringTutorial;
		}
		// Cleared after each setup, so DisableTodayOnSchedule calls SetupUISchedule(1) at most
		// once per picker opening.
		firstTimeShowingSchedulePicker = false;
	}

	private void DisableTodayOnSchedule(UIScheduleDatePicker datePicker)
	{
		DateTime currentDate = datePicker.uiSchedulePage.CurrentDate;
		if (currentDate.Date == GameWorld.GameTime.CurrentDateTime.Date)
		{
			// Disables every hour after the current one on today's page: at hour 10, hours 11 to
			// 23 become unavailable.
			for (int i = GameWorld.GameTime.CurrentDateTime.Hour + 1; i < 24; i++)
			{
				datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(i, GameText.Hardcoded("can't schedule for today"), false);
			}
		}
		if (firstTimeShowingSchedulePicker && datePicker.uiSchedulePage.CurrentDate == GameWorld.GameTime.CurrentDateTime.Date)
		{
			datePicker.uiSchedulePage.SetupUISchedule(1);
		}
	}

	/// <summary>
	/// The hour is not used. A page date more than 6 days after the game's start date is rejected:
	/// with a start on day 1, a date on day 8 is 7 days on and is cancelled with a kitty message,
	/// while day 7 is allowed.
	/// </summary>
	private void OnScheduleSlotClickedDuringTutorial(int hour)
	{
		DateTime currentDate = ParentController.scheduleDatePicker.uiSchedulePage.CurrentDate;
		if ((currentDate - GameWorld.GameState.gameTimeStartTime.Date).TotalDays > 6.0)
		{
			string messageKey = "#kittyScheduleProposalDateWrong";
			Top.Instance.Kitty.ShowMessage(messageKey, GameText.GetString(messageKey), KittyUIHelper.GetKittyFaceForMessageKey(messageKey), KittyMessageUI.MakeDefault());
			ParentController.scheduleDatePicker.CancelDate();
		}
	}

	private void ConversationEnded(StoryContext context)
	{
		// Cleared so later picker uses outside this conversation do not run its custom setup.
		ParentController.schedulePickerHandler.onCustomSetup = null;
		ParentController.informationOverlay.Hide();
		ParentController.ContinueStoryAfterSubStory();
	}
}
