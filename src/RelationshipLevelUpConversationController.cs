/*
 * Runs the conversation in which a couple tries to raise their relationship level. Init records
 * the attempt on both characters' partner relationships. PrototypeNodeHandler handles the two
 * outcome nodes and passes the rest to chooseStoryOutput. "Split Up Couple" clears the couple's
 * pending events and goes to the results scene. "Do Save Relationship" also restores the client's
 * appearance, sends both characters home, logs the failed level in weekly progress and returns to
 * the location scene. The protected helpers for event cleanup, appearance restore and change
 * counting are available to subclasses. CreateTestDataAffair sets up an affair for test runs.
 */
using FullSerializer;
using UnityEngine;

public class RelationshipLevelUpConversationController : LocationConversationController
{
	/// <summary>
	/// Chooses which member of the test couple CreateTestDataAffair gives an affair to; None skips
	/// it.
	/// </summary>
	public AffairTestType testAffairType = AffairTestType.None;

	public enum AffairTestType
	{
		None,
		Client,
		Partner
	}

	public override void Init()
	{
		base.Init();

		// Record the time that relationship level up was attempted once again
		StoryDataStoreContainer characterDataStore = Top.Instance.StoryManager.dataStore.GetCharacterContainer(GameWorld.GameState.client.GetCharacterID().ToString());
		// The container can be null; then the flag is not written, but the timestamps and counters
		// below still update.
		if (characterDataStore != null)
		{
			characterDataStore.AddVariable("failedRelationshipLevelUp", StoryVariableHelper.boolString, false);
		}

		// Both sides' partner relationships get the same timestamp and attempt increment, so the
		// two copies stay in step.
		GameWorld.GameState.client.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;
		GameWorld.GameState.otherCharacter.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;

		GameWorld.GameState.client.Relationships.PartnerRelationship.levelUpAttempts++;
		GameWorld.GameState.otherCharacter.Relationships.PartnerRelationship.levelUpAttempts++;
	}

	protected override void SetupScriptingVariables(StoryContext storyContext,
													Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

		if (ToolBox.StringCompare(nodeName, "Split Up Couple"))
		{
			// Level-up events and threshold messages for the couple are cleared before the scene
			// changes to "Character Results" with innerFlow 2.
			UpdateMessagesAndEventsForCharacters(false);
			Top.Instance.innerFlow = 2;
			Top.Instance.ChangeScene("Character Results", true);
		}
		else if (ToolBox.StringCompare(nodeName, "Do Save Relationship"))
		{
			UpdateMessagesAndEventsForCharacters(false);

			// Passing true saves the client's current look as the new "main" before switching back
			// to it.
			UpdateAppearancesAfterEvent(GameWorld.GameState.client, true);

			Character clientCharacter = GameWorld.GameState.client;
			ScheduleActivity activity = clientCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
			// Each character's activity for the current hour is moved to their own house key, so
			// both end the hour at home.
			activity.location = LocationHelper.GetHouseKeyForCharacter(clientCharacter);

			Character partnerCharacter = GameWorld.GameState.otherCharacter;
			activity = partnerCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
			activity.location = LocationHelper.GetHouseKeyForCharacter(partnerCharacter);

			CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
			relationshipUpdater.SendRelationshipResolvedPM(clientCharacter, partnerCharacter, true, false, false, GameWorld.GameTime.CurrentDateTime);

			// A nonzero affairID on the partner swaps the client and otherCharacter roles in game
			// state. The locals keep the pre-swap characters, so the progress entry below still
			// lists the original client first.
			if (partnerCharacter.Relationships.affairID != 0)
			{
				GameWorld.GameState.client = partnerCharacter;
				GameWorld.GameState.otherCharacter = clientCharacter;
			}

			WeeklyProgress wProgress = GameWorld.GameState.weeklyProgress;
			BetterList<WeeklyProgressCharacterPair> failedKittLevels = null;

			// The list depends on the client's current level: 0 selects failed engagements, 1
			// failed marriage, 2 failed fully levelled.
			if (clientCharacter.Relationships.PartnerRelationship.level == 0)
			{
				failedKittLevels = wProgress.partnersFailedEngagements;
			}
			else if (clientCharacter.Relationships.PartnerRelationship.level == 1)
			{
				failedKittLevels = wProgress.partnersFailedMarriage;
			}
			else if (clientCharacter.Relationships.PartnerRelationship.level == 2)
			{
				failedKittLevels = wProgress.partnersFailedFullyLevelled;
			}

			// Each entry records both character IDs with their occupation success levels.
			failedKittLevels.Add(new WeeklyProgressCharacterPair(clientCharacter.GetCharacterID(),
																clientCharacter.Occupation.successLevel,
																partnerCharacter.GetCharacterID(),
																partnerCharacter.Occupation.successLevel));
			Top.Instance.innerFlow = 1;
			Top.Instance.ChangeScene("Location", true);
		}
		else
		{
			// Any other prototype node is handed to chooseStoryOutput under the "Prototype" label.
			conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
		}
	}

	/// <summary>
	/// Uses the client and otherCharacter currently in game state. success only affects office
	/// appointments; level-up events between the two are removed either way.
	/// </summary>
	protected void UpdateMessagesAndEventsForCharacters(bool success)
	{
		int clientID = GameWorld.GameState.client.GetCharacterID();
		int partnerID = GameWorld.GameState.otherCharacter.GetCharacterID();
		bool clientScheduleChanged = false;

		// Clear planned events
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent pEvent = GameWorld.GameState.plannedEvents[i];

			// Level up event, remove all level up events between the two of them
			if (pEvent.eventType == PlannedEventType.RelationshipUp)
			{
				// Matches the pair in either order, so events planned from either side are
				// removed.
				if ((pEvent.clientCharacterID == clientID && pEvent.otherCharacterID == partnerID) ||
					(pEvent.clientCharacterID == partnerID && pEvent.otherCharacterID == clientID))
				{
					GameWorld.GameState.plannedEvents.RemoveAt(i);
				}
			}
			else if (pEvent.eventType == PlannedEventType.OfficeAppointment) // If the partner has an office appointment, remove it
			{
				if (success && pEvent.clientCharacterID == partnerID)
				{
					Character partner = GameWorld.GameState.otherCharacter;

					// Check the partner doesn't have any action quests
					bool activeActionQuest = false;
					BetterList<CharacterRelationship> relationships = partner.Relationships.GetListOfRelationships();
					// Any Friend relationship above level 0 counts as an active action quest and
					// keeps the appointment.
					for (int j = 0; j < relationships.Count; j++)
					{
						if (relationships[j].relationshipType == CharacterRelationshipType.Friend &&
							relationships[j].level > 0)
						{
							activeActionQuest = true;
							break;
						}
					}

					// The appointment is dropped only if the partner also has no active problems.
					// Its activity at that date and hour is then removed from the partner's
					// schedule.
					if (partner.Relationships.problems.GetNumberOfActiveProblems() == 0 && !activeActionQuest)
					{
						ScheduleDay scheduleDay = partner.schedule.GetDayByDate(pEvent.specificDate.Date);
						ScheduleActivity scheduleActivity = scheduleDay.GetScheduleActivityForHour(pEvent.specificDate.Hour);
						scheduleDay.RemoveActivity(scheduleActivity);

						GameWorld.GameState.plannedEvents.RemoveAt(i);

						// The flag is set after the partner's schedule changes, and the full
						// update below runs for otherCharacter.
						clientScheduleChanged = true;
					}
				}
			}
		}

		if (clientScheduleChanged)
		{
			GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(GameWorld.GameState.otherCharacter);
		}

		// Find any relationship threshold messages for this couple to say that they have been resolved
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(clientID);
		// Only the client's thread is scanned; each threshold message whose subject is the partner
		// is marked Finished.
		for (int i = 0; i < thread.messages.size; i++)
		{
			if (thread.messages[i] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage m = thread.messages[i] as RelationshipThresholdMessage;
				if (m.subjectCharacterID == partnerID)
				{
					m.actionState = ActionMessageState.Finished;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing if the current appearance is already "main". Otherwise it can replace "main"
	/// with client.Appearance, then deletes the current named appearance, switches to "main" and
	/// clears storedAppearanceName.
	/// </summary>
	protected void UpdateAppearancesAfterEvent(Character client, bool updateMainAppearance)
	{
		if (!ToolBox.StringCompare(client.Appearances.CurrentName, "main"))
		{
			if (updateMainAppearance)
			{
				client.Appearances.RemoveAppearance("main");
				client.Appearances.AddAppearance("main", client.Appearance);
			}

			client.Appearances.RemoveAppearance(client.Appearances.CurrentName);
			client.Appearances.SetCurrentAppearance("main");
			client.Appearances.storedAppearanceName = string.Empty;
		}
	}

	/// <summary>
	/// Counts how many of four categories differ from the stored appearance: hair colour, hair,
	/// facial and clothes. Returns 0 when no name is stored or it equals the current one. A new
	/// hair colour plus new clothes gives 2.
	/// </summary>
	protected int NumberOfChangedAppearanceCategories(Character character)
	{
		int changeNumber = 0;

		string storedAppearanceName = character.Appearances.storedAppearanceName;
		if (!string.IsNullOrEmpty(storedAppearanceName) && !ToolBox.StringCompare(storedAppearanceName, character.Appearances.CurrentName))
		{
			CharacterAppearance oldAppearance = character.Appearances.GetAppearance(storedAppearanceName);

			if (!character.Appearance.HairColourMatch(oldAppearance))
			{
				changeNumber++;
			}

			if (!character.Appearance.HairMatch(oldAppearance, false))
			{
				changeNumber++;
			}

			if (!character.Appearance.FacialMatch(oldAppearance))
			{
				changeNumber++;
			}

			if (!character.Appearance.ClothesMatch(oldAppearance))
			{
				changeNumber++;
			}
		}

		return changeNumber;
	}

	protected void CreateTestDataAffair(CharacterRelationshipUpdater relationshipUpdater, CharacterCoupleMaker coupleMaker,
		CharacterCouple couple, CharacterCreateParameters parameters1, CharacterCreateParameters parameters2)
	{
		if (testAffairType != AffairTestType.None)
		{
			CharacterCouple affairParternerCouple;
			// Reuses the second couple in game state when one exists. Otherwise it builds one from
			// the given parameters and makes them partners.
			if (GameWorld.GameState.couples.Count > 1)
			{
				affairParternerCouple = GameWorld.GameState.couples[1];
			}
			else
			{
				affairParternerCouple = coupleMaker.GetCouple(parameters1, parameters2);
				relationshipUpdater.MakePartners(affairParternerCouple.character1, affairParternerCouple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			}

			// The affair couple is moved into a house added at fixed map values.
			Building affairHouse = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(3, 3), BuildingType.House, "#house001", true);

			GameWorld.GameState.MoveCoupleIntoBuilding(affairParternerCouple, affairHouse);

			// Client picks couple.character1 and Partner picks character2. That character
			// befriends the affair couple's character1, and both get the other's ID as affairID
			// and hadAffair set.
			Character affairMissionOfferer = testAffairType == AffairTestType.Client ? couple.character1 : couple.character2;
			relationshipUpdater.MakeFriends(GameWorld.GameState, affairMissionOfferer, affairParternerCouple.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

			affairMissionOfferer.Relationships.affairID = affairParternerCouple.character1.GetCharacterID();
			affairParternerCouple.character1.Relationships.affairID = affairMissionOfferer.GetCharacterID();
			affairMissionOfferer.Relationships.hadAffair = true;
			affairParternerCouple.character1.Relationships.hadAffair = true;
		}
	}

}
