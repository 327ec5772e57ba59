/*
 * Runs the office sub-story in which the client schedules an interest activity with a friend.
 * Populate hooks this controller into the conversation handler and schedule picker, works out
 * which interests are doable, then loads and starts the "office schedule activity" story. The
 * story's "prototype" nodes come back through PrototypeNodeHandler, which opens the acquaintance
 * picker or creates the event. Choice bubbles are filled by SetupActivityChoices and answered by
 * OnActivityChosen, which push story variables. CreateEvent then rewrites both characters'
 * schedules and records the plan. The saved story context, node data, chosen character and chosen
 * activity carry state between these callbacks, so a node must be handled before the callbacks
 * that follow from it.
 */
using UnityEngine;
using FullSerializer;
using System;

public class ScheduleActivityController : MonoBehaviour
{
	public CharacterVisuals clientVisuals;
	public SceneConversationHandler conversationHandler;
	public UIFriendScheduleActivityItem friendScheduleActivityItemPrefab;
	public SelectAquaintenceScreen selectAcquaintenceScreen;

	/// <summary>
	/// Reset to false by Populate and set to true at the very start of CreateEvent, before any
	/// schedule change is attempted.
	/// </summary>
	[HideInInspector]
	public bool schedulingSucceeded = false;

	/// <summary>
	/// Interest key picked in OnActivityChosen; CreateEvent and the date picker's hour-disabling
	/// logic both read it.
	/// </summary>
	private	string chosenActivity = string.Empty;
	/// <summary>
	/// Set by OnCharacterChosen. SetupActivityChoices and OnActivityChosen dereference it, so a
	/// friend must be chosen before activity choices are shown.
	/// </summary>
	private Character chosenCharacter = null;
	private bool canScheduleInterestsWithContacts = false;

	/// <summary>
	/// Both saved by PrototypeNodeHandler so that later callbacks (character chosen, cancel, event
	/// created) can follow outputs of the node that started them.
	/// </summary>
	private StoryContext currentStoryContext = null;
	private fsData currentNodeData = null;
	/// <summary>
	/// Row items shown inside choice buttons; the pool is reset on every setup and every answer, so
	/// items never outlive one bubble.
	/// </summary>
	private ItemPool<UIFriendScheduleActivityItem> friendScheduleActivityItemPool = new ItemPool<UIFriendScheduleActivityItem>();
    /// <summary>
    /// Order matters: interest buttons are shown at indexes 0 to size-1 in this order, and
    /// OnActivityChosen maps the chosen button number straight back into this list.
    /// </summary>
    private BetterList<string> interestsThatCanBeDone = new BetterList<string>();

    /// <summary>
    /// Both are subsets of interestsThatCanBeDone, rebuilt together by
    /// UpdateInterestsThatCanBeDone.
    /// </summary>
    private BetterList<string> interestsblockedDueToLocation = new BetterList<string>();
    private BetterList<string> interestsblockedDueToScheduling = new BetterList<string>();

    /// <summary>
    /// Partner of an existing plan for the chosen interest; ProcessDialogString substitutes its
    /// display name into dialog.
    /// </summary>
    private Character otherCharacter = null;

    public bool CanScheduleInterestsWithContacts { get { return canScheduleInterestsWithContacts; } }

    private CharacterInterviewController parentController = null;
    /// <summary>
    /// Looked up lazily with GetComponentInParent and cached; while no parent is found, the lookup
    /// is repeated on each access.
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

    public void Awake()
    {
        selectAcquaintenceScreen.Hide();
    }

    /// <summary>
    /// Hides the picker first so a fresh entry never shows a stale acquaintance list, then
    /// recomputes the contact flag and pool.
    /// </summary>
    public void Init()
    {
        selectAcquaintenceScreen.Hide();
        RefreshData();
    }

    /// <summary>
    /// Sets canScheduleInterestsWithContacts from the client's friend relationships. A level-0
    /// friend counts only when no activity is planned with them yet; any friend above level 0
    /// counts regardless. For example, one level-0 friend who already has a planned activity, and
    /// no other friends, gives false.
    /// </summary>
    public void RefreshData()
    {
        // look for individual friends that have not been met
        int unscheduledActivitiesCount = 0;
        int friendsScheduledWithCount = 0;
        BetterList<CharacterRelationship> relationships = GameWorld.GameState.client.Relationships.GetListOfRelationships();
        for (int i = 0; i < relationships.size; i++)
        {
            CharacterRelationship cr = relationships[i];
            if (cr.relationshipType == CharacterRelationshipType.Friend &&
                cr.level == 0 &&
				!GameWorld.GameState.client.State.HasPlannedActivityWithCharacter(cr.characterID))
            {
                unscheduledActivitiesCount++;
            }

            if (cr.relationshipType == CharacterRelationshipType.Friend &&
                cr.level > 0)
            {
                friendsScheduledWithCount++;
            }
        }

        if (unscheduledActivitiesCount > 0 || friendsScheduledWithCount > 0)
        {
            canScheduleInterestsWithContacts = true;
        }
        else
        {
            canScheduleInterestsWithContacts = false;
        }

		// Binds the pool to the prefab and takes back every item handed out before.
		friendScheduleActivityItemPool.Setup(friendScheduleActivityItemPrefab);
		friendScheduleActivityItemPool.ResetPool();
	}

	/// <summary>
	/// Clears the previous selection and success flag, wires callbacks, then starts the story.
	/// </summary>
	public void Populate()
	{
		chosenCharacter = null;
		chosenActivity = string.Empty;

		schedulingSucceeded = false;

        Character client = GameWorld.GameState.client;

        // Installs the date-picker hook; ConversationEnded removes it again.
        ParentController.schedulePickerHandler.onCustomSetup = OnSchedulePickerCustomSetup;

		conversationHandler.Reset();
		conversationHandler.Setup(Top.Instance.StoryManager);
		conversationHandler.conversationTools.ProcessDialogString = ProcessDialogString;
		conversationHandler.onChoiceSetup = SetupActivityChoices;
		conversationHandler.onSetupChoiceAnswered = OnActivityChosen;

        // Must run before SetupScriptingVariables, which reads the resulting list size.
        UpdateInterestsThatCanBeDone(client, "activities");
        
		StoryContext storyContext = new StoryContext();
		storyContext.LoadStory("office schedule activity", Top.Instance.StoryManager);
		storyContext.StoryEnded = ConversationEnded;
		SetupScriptingVariables(storyContext, client);
		// The node handler is registered on the shared StoryManager before Start, so "prototype"
		// nodes in this story are routed to this controller.
		Top.Instance.StoryManager.SetNodeHandler("prototype", PrototypeNodeHandler);
		storyContext.Start();
	}

	private void SetupScriptingVariables(StoryContext storyContext, Character client)
	{
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);

        // True when at least one of the client's hobbies has a row in the "interests" table, even
        // if that hobby is blocked.
        storyContext.SetVariable("canDoInterests", (interestsThatCanBeDone.size > 0));
    }

    /// <summary>
    /// Rebuilds the doable and blocked lists for the client. "activities" takes all hobbies;
    /// "guilty pleasures" takes only those whose revealed flag at the same index is true; any other
    /// type leaves all three lists empty. An interest with no row in the "interests" table is left
    /// out entirely. Every other interest goes into the doable list even when it is also blocked,
    /// so the blocked lists stay subsets of it.
    /// </summary>
    private void UpdateInterestsThatCanBeDone(Character character, string interestType)
    {
        interestsThatCanBeDone.Clear();
        interestsblockedDueToLocation.Clear();
        interestsblockedDueToScheduling.Clear();

        // A single row object is reused as the ref target of each TryGetRowByKey call.
        SpreadsheetTableRow interestRow = new SpreadsheetTableRow();
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
        int colLocation = interestsTable.GetColumnIndexByName("Location");

        BetterList<string> interests = new BetterList<string>();
        if (ToolBox.StringCompare(interestType, "activities"))
        {
            interests.AddRange(character.Personality.hobbies);
        }
        else if (ToolBox.StringCompare(interestType, "guilty pleasures"))
        {
            for (int i = 0; i < character.Personality.guiltyPleasureRevealed.Length; i++)
            {
                if (character.Personality.guiltyPleasureRevealed[i])
                {
                    interests.Add(character.Personality.guiltyPleasures[i]);
                }
            }
        }

        for (int i = 0; i < interests.size; i++)
        {
            if (interestsTable.TryGetRowByKey(interests[i], ref interestRow))
            {
                // Scheduling-blocked means a planned Interest activity with the same key exists
                // whose partner is still at level 0, or whose partner is above level 0 but has a
                // MakeFriends event matching the plan's weekday, hour and both character IDs.
                bool otherInterestedCharacterExists = false;
                for (int j = 0; j < character.State.plannedActivities.size; j++)
                {
                    PlannedActivity plannedActivity = character.State.plannedActivities[j];
                    if (plannedActivity.activityType == ScheduleActivityType.Interest &&
                        ToolBox.StringCompare(plannedActivity.associatedKey, interests[i]))
                    {
                        CharacterRelationship rel = character.Relationships.GetRelationshipWithCharacter(plannedActivity.otherCharacterID);
                        if (rel.level == 0)
                        {
                            otherInterestedCharacterExists = true;
                            // One blocking plan is enough, so the scan of planned activities stops
                            // here.
                            break;
                        }
                        else
                        {
                            for (int k = 0; k < GameWorld.GameState.plannedEvents.size; k++)
                            {
                                PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[k];
                                if (plannedEvent.eventType == PlannedEventType.MakeFriends &&
                                    plannedEvent.specificDate.DayOfWeek == plannedActivity.dayOfWeek &&
                                    plannedEvent.specificDate.Hour == plannedActivity.hour &&
                                    plannedEvent.clientCharacterID == plannedActivity.clientCharacterID &&
                                    plannedEvent.otherCharacterID == plannedActivity.otherCharacterID)
                                {
                                    otherInterestedCharacterExists = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                interestsThatCanBeDone.Add(interests[i]);

                // Location-blocked when none of the comma-separated locations in the Location
                // column exists in the game world.
                if (!LocationHelper.DoesAnyLocationInStringExistInGameWorld(interestRow.GetValueFromColumnIndex(colLocation)))
                {
                    interestsblockedDueToLocation.Add(interests[i]);
                }

                if (otherInterestedCharacterExists)
                {
                    interestsblockedDueToScheduling.Add(interests[i]);
                }
            }
        }
    }

	/// <summary>
	/// Handles custom story nodes by name. "Choose Acquaintence" opens the picker and leaves the
	/// story waiting until OnCharacterChosen or the cancel callback moves it on. "Create Event"
	/// reads the picked date and hour and creates the event. Any other node name is ignored.
	/// </summary>
	private void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(nodeName, "Choose Acquaintence"))
		{
			// get a friend (any whatsoever) to schedule something with
			selectAcquaintenceScreen.Populate();
			selectAcquaintenceScreen.onCancelPressed = CancelChooseAcquaintanceSelection;
			selectAcquaintenceScreen.onCharacterChosen = OnCharacterChosen;
		}
		else if (ToolBox.StringCompare(nodeName, "Create Event"))
		{
			// The input carries the DateTime as an Int64 in the form DateTime.ToBinary produces,
			// so FromBinary restores it, including its Kind.
			DateTime dateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
			CreateEvent(dateTime);
			context.GoToDefaultOutput(nodeData);
		}
	}

	/// <summary>
	/// Fills a choice bubble for the dataset the story passes ("activities" or "guilty pleasures").
	/// Doable interests take buttons 0 to n-1, an optional "switch" button comes next, and "cancel"
	/// is always last. For example, three interests plus a revealed guilty pleasure give buttons 0,
	/// 1 and 2 for interests, 3 for switch and 4 for cancel. Returning true reports that the
	/// choices were set up here.
	/// </summary>
	private bool SetupActivityChoices(UIChoiceBubble bubble, string dataset, string stringFormat)
	{
        UpdateInterestsThatCanBeDone(GameWorld.GameState.client, dataset);

        friendScheduleActivityItemPool.ResetPool();

		// Requires chosenCharacter to be set, which OnCharacterChosen does earlier in the story.
		CharacterRelationship chosenRelationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(chosenCharacter.GetCharacterID());
        int buttonIndex = 0;
		for (int i = 0; i < interestsThatCanBeDone.size; i++)
		{
            UIChoiceButton newButton = bubble.ShowButton(buttonIndex++, InterestOccupationHelper.GetActiveInterestString(interestsThatCanBeDone[i], true));

			UIFriendScheduleActivityItem newItem = friendScheduleActivityItemPool.GetItemFromPool();

            // Status checks run in priority order: location, then scheduling, then an earlier
            // failure with this friend, then any current partner. Only the first match decides the
            // item shown.
            if (interestsblockedDueToLocation.Contains(interestsThatCanBeDone[i]))
            {
				// no location available
				SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
				SpreadsheetTableRow interestRow = interestsTable.GetRowByKey(interestsThatCanBeDone[i]);
				string location = interestRow.GetValueFromColumn("Location");
				string[] locations = ToolBox.GetArrayFromCommaSeperatedString(location);
				// Only the first listed location is named in the item, even when several are
				// listed.
				newItem.SetupAsNoLocationAvailable(locations[0]);
			}
			else if (interestsblockedDueToScheduling.Contains(interestsThatCanBeDone[i]))
            {
                // friend has been invited to something
                newItem.SetupAsAlreadyScheduled();
            }
            else if (chosenRelationship.unsuccessfulScheduledActivities.Contains(interestsThatCanBeDone[i]))
            {
				// we already tried and failed, therefore the character is now invalid
				newItem.SetupAsInvalidCharacter(chosenCharacter);
            }
            else
            {
                // need to display character that already invited
                PlannedActivity plan = null;
				for (int j = 0; j < GameWorld.GameState.client.State.plannedActivities.Count; j++)
				{
					PlannedActivity plannedActivity = GameWorld.GameState.client.State.plannedActivities[j];
                    if (plannedActivity.activityType == ScheduleActivityType.Interest &&
                        ToolBox.StringCompare(plannedActivity.associatedKey, interestsThatCanBeDone[i]))
                    {
                        plan = plannedActivity;
                        break;
                    }
                }

                if (plan != null)
                {
                    newItem.SetupAsValidCharacter(GameWorld.GameState.GetCharacterByID(plan.otherCharacterID));
                }
                else
                {
                    // With no status to show, the item goes back to the pool and the button
                    // carries no extra item.
                    friendScheduleActivityItemPool.ReturnItemToPool(newItem);
                    newItem = null;
                }
            }
			

            if (newItem != null)
            {
                SceneToolbox.SetActive(newItem.gameObject, true);
                newButton.AddItem(newItem.gameObject, true);
            }
		}

        if (ToolBox.StringCompare(dataset, "activities"))
        {
            // Offered when any guilty pleasure of the client has been revealed.
            if (Array.Exists(GameWorld.GameState.client.Personality.guiltyPleasureRevealed, revealed => revealed))
            {
                UIChoiceButton newButton = bubble.ShowButton(buttonIndex++, GameText.Hardcoded("actually let's choose a guilty pleasure instead"));
                // The "switch" tag lets OnActivityChosen skip the interest lookup for this button.
                newButton.tag = "switch";
            }
        }
        else if (ToolBox.StringCompare(dataset, "guilty pleasures"))
        {
            UIChoiceButton newButton = bubble.ShowButton(buttonIndex++, GameText.Hardcoded("actually maybe an activity instead"));
            newButton.tag = "switch";
        }

        // The cancel button takes the next free index, right after the switch button when one was
        // shown.
        UIChoiceButton cancelButton = bubble.ShowButton(buttonIndex, GameText.Hardcoded("never mind..."));
		cancelButton.tag = "cancel";
		return true;
	}

    /// <summary>
    /// Records the friend, exposes it to the story as "friend", closes the picker and follows the
    /// saved node's "choose" output.
    /// </summary>
    private void OnCharacterChosen(Character character)
	{
		chosenCharacter = character;
		StoryVariableHelper.SetCharacterVariableValue(currentStoryContext, "friend", character);
		selectAcquaintenceScreen.Hide();
		currentStoryContext.GoToNamedOutput(currentNodeData, "choose");
	}

	/// <summary>
	/// For cancel and switch buttons, only the pool is reset. For an interest button,
	/// chosenButtonNumber indexes interestsThatCanBeDone, which works because interest buttons
	/// occupy the first indexes. It then sets the story variables the dialog branches on and retags
	/// the button "choose".
	/// </summary>
	private void OnActivityChosen(UIChoiceBubble bubble, string dataset, fsData nodeData)
	{
		friendScheduleActivityItemPool.ResetPool();
        if (!ToolBox.StringCompare((string)bubble.chosenButton.tag, "cancel") &&
            !ToolBox.StringCompare((string)bubble.chosenButton.tag, "switch"))
		{
			chosenActivity = interestsThatCanBeDone[bubble.chosenButtonNumber];
            currentStoryContext.SetVariable("activity", InterestOccupationHelper.GetActiveInterestString(chosenActivity, true));
            currentStoryContext.SetVariable("activity_inf", InterestOccupationHelper.GetActiveInterestString(chosenActivity, false));

            Character client = GameWorld.GameState.client;

            // Finds an existing plan for this interest under the "#activityName02" key; its
            // partner becomes otherCharacter for dialog text.
            PlannedActivity plan = client.State.GetPlannedActivity("#activityName02", chosenActivity);
            currentStoryContext.SetVariable("alreadyDoingChosenActivity", plan != null);
            if (plan != null)
            {
                otherCharacter = GameWorld.GameState.GetCharacterByID(plan.otherCharacterID);
                currentStoryContext.SetVariable("otherFriendName", otherCharacter.GetDisplayName());
            }
            
            CharacterRelationship chosenRelationship = client.Relationships.GetRelationshipWithCharacter(chosenCharacter.GetCharacterID());
            bool locationAvailable = !interestsblockedDueToLocation.Contains(chosenActivity);
            bool waitingForEvent = interestsblockedDueToScheduling.Contains(chosenActivity);
            // Doable only if this friend has not failed at this activity before, a location
            // exists, and no MakeFriends event is pending for it.
            bool canDoActivity = !chosenRelationship.unsuccessfulScheduledActivities.Contains(chosenActivity) &&
                                 (locationAvailable != false) &&
                                 !waitingForEvent;
            currentStoryContext.SetVariable("canDoActivity", canDoActivity);
            // True when this activity was done with the friend before, whether it succeeded or
            // failed.
            currentStoryContext.SetVariable("doneActivityBefore", chosenRelationship.successfulScheduledActivities.Contains(chosenActivity) ||
                                                                  chosenRelationship.unsuccessfulScheduledActivities.Contains(chosenActivity));
            currentStoryContext.SetVariable("locationAvailable", locationAvailable);
            currentStoryContext.SetVariable("waitingForEvent", waitingForEvent);

            // Tells the story whether the friend already has a planned activity with the client,
            // and whether that activity is the one just chosen.
            if (client.State.HasPlannedActivityWithCharacter(chosenCharacter.GetCharacterID()))
            {
                PlannedActivity activity = client.State.GetPlannedActivityWithCharacter(chosenCharacter.GetCharacterID());
                currentStoryContext.SetVariable("alreadyDoingActivityWithCharacter", true);
                currentStoryContext.SetVariable("currentActivity_inf", InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, false));
                currentStoryContext.SetVariable("alreadyDoingChosenActivityWithCharacter", ToolBox.StringCompare(activity.associatedKey, chosenActivity));
            }
            else
            {
                currentStoryContext.SetVariable("alreadyDoingActivityWithCharacter", false);
            }

            ParentController.infoMessageBox.Populate(InterestOccupationHelper.GetActiveInterestString(chosenActivity, true));
            bubble.chosenButton.tag = "choose";
        }
	}

    /// <summary>
    /// Schedules chosenActivity with chosenCharacter at dateTime. It first drops any existing plan
    /// for the same interest, or failing that, any plan with the same friend, from both the
    /// client's plan list and its next occurrence on the schedule. It then clears the event hour
    /// for both characters, adds and places a new weekly plan, and may add a MakeFriends event.
    /// Finally it resets strikes, updates all schedules, sets location story variables and follows
    /// the "choose" output.
    /// </summary>
    private void CreateEvent(DateTime dateTime)
    {
        schedulingSucceeded = true;

        Character client = GameWorld.GameState.client;

        // see if activity or guilty pleasure is already scheduled with another character
        PlannedActivity plan = null;
		for (int i = 0; i < client.State.plannedActivities.size; i++)
		{
            PlannedActivity clientPlan = client.State.plannedActivities[i];
            if (clientPlan.activityType == ScheduleActivityType.Interest &&
                ToolBox.StringCompare(clientPlan.activityKey, "#activityName02") &&
                ToolBox.StringCompare(clientPlan.associatedKey, chosenActivity))
            {
                plan = clientPlan;
                break;
			}
		}

        // see if chosen character is already scheduled with another activity
        if (plan == null && client.State.HasPlannedActivityWithCharacter(chosenCharacter.GetCharacterID()))
        {
            plan = client.State.GetPlannedActivityWithCharacter(chosenCharacter.GetCharacterID());
        }

        if (plan != null)
        {
            DateTime dateToSchedule = GameWorld.GameTime.CurrentDateTime;
            // Days until the plan's next weekday, counting today. For example, a Monday plan (1)
            // seen on a Thursday (4) gives -3, plus 7 is 4, so the next Monday; the same weekday
            // gives 0, which means today.
            int daysMissing = plan.dayOfWeek - dateToSchedule.DayOfWeek;
            if (daysMissing != 0)
            {
                if (daysMissing < 0)
		        {
			        daysMissing += 7;
		        }
                dateToSchedule = dateToSchedule.AddDays(daysMissing);
            }

			// remove from schedule (if present)
			ScheduleDay dayLastPlanned = client.schedule.GetDayByDate(dateToSchedule);
			ScheduleActivity scheduled = dayLastPlanned.GetScheduleActivityForHour(plan.hour);
			// The slot is cleared only if it still holds this exact plan, matched by type,
			// activity key and associated key.
			if (scheduled.scheduleType == plan.activityType &&
				ToolBox.StringCompare(scheduled.activityKey, plan.activityKey) &&
				ToolBox.StringCompare(scheduled.associatedKey, plan.associatedKey))
			{
				dayLastPlanned.RemoveAndResolveActivity(scheduled, plan.hour);
			}

			client.State.plannedActivities.Remove(plan);
        }

        // Remove conflicting activities for client (make sure there are no activities at the same time)
        ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
        // Whole days between the two dates with the time of day dropped; an event two calendar
        // days ahead gives 2 at any hour.
        int daysTillEvent = (int)(dateTime.Date - GameWorld.GameTime.CurrentDateTime.Date).TotalDays;

		// Clears whatever holds the event hour on both schedules. Chores also get
		// ActivityWasCancelled, so they count as cancelled rather than just moved. The hour is
		// already empty when the plan removed above held it (the same weekday and hour).
		ScheduleDay existingPlansDay = client.schedule.GetDayByDate(dateTime.Date);
        ScheduleActivity activityToRemove = existingPlansDay.GetScheduleActivityForHour(dateTime.Hour);
        if (activityToRemove != null)
        {
            existingPlansDay.RemoveAndResolveActivity(activityToRemove, dateTime.Hour);
            if (activityToRemove.scheduleType == ScheduleActivityType.Chores)
            {
                existingPlansDay.ActivityWasCancelled(activityToRemove);
            }
        }

		// Does the same clearing on the friend's schedule for the same date and hour.
		ScheduleDay currentFriendsDay = chosenCharacter.schedule.GetDayByDate(dateTime.Date);
		activityToRemove = currentFriendsDay.GetScheduleActivityForHour(dateTime.Hour);
        if (activityToRemove != null)
        {
            currentFriendsDay.RemoveAndResolveActivity(activityToRemove, dateTime.Hour);
            if (activityToRemove.scheduleType == ScheduleActivityType.Chores)
            {
                currentFriendsDay.ActivityWasCancelled(activityToRemove);
            }
        }

        // Then both characters go through the ScheduleUpdater's removal at that day offset and
        // hour, with RetainInvitedActivitiesRemovalFunction as the filter.
        scheduleUpdater.RemoveActivitiesForCharacterOnDay(client, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, daysTillEvent, dateTime.Hour);
        scheduleUpdater.RemoveActivitiesForCharacterOnDay(chosenCharacter, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, daysTillEvent, dateTime.Hour);

		// The plan repeats weekly by weekday and hour, and it is added to the client's list before
		// placement is attempted.
		PlannedActivity plannedActivity = new PlannedActivity();
		plannedActivity.activityKey = "#activityName02";
		plannedActivity.associatedKey = chosenActivity;
		plannedActivity.activityType = ScheduleActivityType.Interest;
		plannedActivity.clientCharacterID = client.GetCharacterID();
		plannedActivity.otherCharacterID = chosenCharacter.GetCharacterID();
		plannedActivity.dayOfWeek = dateTime.DayOfWeek;
		plannedActivity.hour = dateTime.Hour;
		client.State.plannedActivities.Add(plannedActivity);
		// An activity slot of null is logged, and the event creation stops here.
		ScheduleActivity activity = GameWorld.GameState.gameSimulation.SchedulePlanner.PutPlannedActivityOnSchedule(existingPlansDay, plannedActivity);
		if (activity == null)
		{
			Debug.LogError("Didn't place shared activity on schedule in office");
			return;
		}

		// add planned event if this activity hasn't succeeded with the character before
		CharacterRelationship chosenRelationship = client.Relationships.GetRelationshipWithCharacter(chosenCharacter.GetCharacterID());
		// The MakeFriends event falls at 45 minutes past the event hour (14:00 gives 14:45), at
		// the location the placed activity received.
		if (!chosenRelationship.successfulScheduledActivities.Contains(chosenActivity))
		{
			PlannedEvent newEvent = new PlannedEvent();
			newEvent.clientCharacterID = client.GetCharacterID();
			newEvent.otherCharacterID = chosenCharacter.GetCharacterID();
			newEvent.specificDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 45, 0);
			newEvent.locationKey = activity.location;
			newEvent.eventType = PlannedEventType.MakeFriends;
			GameWorld.GameState.plannedEvents.Add(newEvent);
		}

		// scheduled for a new activity so wipe out strike out counter in case we make mistakes
		CharacterRelationship otherRelationship = chosenCharacter.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
		otherRelationship.ResetStrikes();
        
		// Runs once, after all plans and slots above have changed.
		scheduleUpdater.FullUpdateForAllCharacters();

		// see if any location advice is affected
		int adviceIndex = 0;
		LocationAdvice locationAdvice = null;
        while (client.State.adviceTracking.TryGetAdviceForCategory<LocationAdvice>(AdviceCategory.Location, adviceIndex, out locationAdvice))
        {
            adviceIndex++;
            if (ToolBox.StringCompare(locationAdvice.locationKey, activity.location))
            {
                if (locationAdvice.rule == LocationAdvice.LocationAdviceRule.GoMore)
                {
                    currentStoryContext.SetVariable("locationContradictsAdvice", true);
                }
                break;
            }
        }

		// A house shows the "#home" text; any other place fills "@location" in "#publicLocation"
		// with the location's name.
		if (LocationHelper.IsLocationAHouse(activity.location))
		{
			currentStoryContext.SetVariable("location", GameText.GetString("#home"));
		}
		else
		{
			string locationText = GameText.GetString("#publicLocation");
            locationText = locationText.Replace("@location", LocationHelper.GetLocationNameFromKey(activity.location));
            currentStoryContext.SetVariable("location", locationText);
		}
        currentStoryContext.GoToNamedOutput(currentNodeData, "choose");
	}

	/// <summary>
	/// Closes the picker, then follows the saved node's "cancel" output.
	/// </summary>
	void CancelChooseAcquaintanceSelection()
	{
		selectAcquaintenceScreen.Hide();
		CancelSelection();
	}

	void CancelScheduleActivitySelection()
	{
		CancelSelection();
	}

	void CancelSelection()
	{
		currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
	}

	/// <summary>
	/// Removes the date-picker hook that Populate installed, then hands control back to the parent
	/// story.
	/// </summary>
	void ConversationEnded(StoryContext context)
	{
        ParentController.schedulePickerHandler.onCustomSetup = null;

        ParentController.ContinueStoryAfterSubStory();
	}

	private string ProcessDialogString(string inputString)
	{
        if (otherCharacter != null)
        {
            inputString = inputString.Replace("@otherFriendName", otherCharacter.GetDisplayName());
        }
		return inputString;
	}

    /// <summary>
    /// Only the "checkDisabledTimes" setup is handled; the location key is not consulted.
    /// </summary>
    private void OnSchedulePickerCustomSetup(string setupId, string locationKey, UIScheduleDatePicker datePicker)
    {
        if (ToolBox.StringCompare(setupId, "checkDisabledTimes"))
        {
            DisableScheduleTimesWhenActivityCannotBeDone(datePicker.uiSchedulePage.CurrentDate, datePicker);
        }
    }

    /// <summary>
    /// Greys out hours on the date picker. For today, every hour after the current one is disabled,
    /// so at 15:xx hours 16 to 23 go. For other days, the client's sleep hours are disabled, then,
    /// unless home is among the interest's locations, every hour when no listed in-world location
    /// is open.
    /// </summary>
    private void DisableScheduleTimesWhenActivityCannotBeDone(DateTime datetime, UIScheduleDatePicker datePicker)
    {
        DateTime now = datePicker.uiSchedulePage.CurrentDate;
        if (now.Date == GameWorld.GameTime.CurrentDateTime.Date)
        {
            for (int i = GameWorld.GameTime.CurrentDateTime.Hour + 1; i < 24; i++)
            {
                datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(i, GameText.Hardcoded("can't schedule for today"), false);
            }
        }
        else
        {
            // handle sleep
            ScheduleDay activeDay = GameWorld.GameState.client.schedule.GetDayByDate(datetime.Date);
            int lookupIndex = 0;
            ScheduleActivity scheduled = activeDay.GetActivityByType(ScheduleActivityType.Sleep, lookupIndex++);
            while (scheduled != null)
            {
                int preStart = activeDay.GetActivityStartTime(scheduled);
                int extraDuration = scheduled.duration;
                // A sleep block that began the day before has a negative start. It is clipped to
                // midnight and shortened to match, so a start of -2 with duration 8 disables hours
                // 0 to 5.
                if (preStart < 0)
                {
                    extraDuration += preStart;
                    preStart = 0;
                }

                for (int i = preStart; i < preStart + extraDuration; i++)
                {
                    string customText = GameText.Hardcoded(string.Format("{0} is sleeping", GameWorld.GameState.client.firstName));
                    datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(i, customText, false);
                }

                scheduled = activeDay.GetActivityByType(ScheduleActivityType.Sleep, lookupIndex++);
            }

            // locations not available, therefore disable
            SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
            SpreadsheetTableRow interestRow = interestsTable.GetRowByKey(chosenActivity);
            int colLocation = interestsTable.GetColumnIndexByName("Location");
            string location = interestRow.GetValueFromColumnIndex(colLocation);
            
            // Home is treated as always available, so no opening-hour limit applies when it is
            // listed.
            if (!ToolBox.DelimitedStringContains(location, ",", LocationHelper.homeString))
            {
                // get opening times
                bool[] openingTimes = new bool[24];
                string[] locations = ToolBox.GetArrayFromCommaSeperatedString(location);
                for (int i = 0; i < locations.Length; i++)
                {
                    if (ToolBox.StringCompare(locations[i], LocationHelper.homeString))
                    {
                        continue;
                    }

                    if (LocationHelper.IsLocationInGameWorld(locations[i]))
                    {
                        int openTime = LocationHelper.GetLocationOpeningTime(locations[i]);
                        int endTime = LocationHelper.GetLocationClosingTime(locations[i]);
                        // An overnight opening wraps past midnight. For example, open 20 and close
                        // 2 becomes 20 to 26, and the modulo marks hours 20 to 23, then 0 and 1.
                        if (endTime < openTime)
                        {
                            endTime += 24;
                        }

                        for (int j = openTime; j < endTime; j++)
                        {
                            int index = j % 24;
                            openingTimes[index] = true;
                        }
                    }
                }

                // disable all non-opening times
                for (int i = 0; i < openingTimes.Length; i++)
                {
                    if (!openingTimes[i])
                    {
                        string customText = GameText.Hardcoded(string.Format("No location open for {0}", InterestOccupationHelper.GetActiveInterestString(chosenActivity, true)));
                        datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(i, customText, false);
                    }
                }
            }
        }
    }
}
