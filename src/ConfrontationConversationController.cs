/*
 * Runs a confrontation between the client and the other character, who is bound to the story as
 * partner. Init reads where the other character is this hour to set the location flags, installs a
 * dialog placeholder replacer and hides the game. PrototypeNodeHandler sets up the
 * ConfrontationGame on one node and passes other nodes to it. OnStoryEnded reads the story's
 * "success" variable, clears pending RelationshipDown events and finishes threshold messages. It
 * then turns each character's affair into enmity and loads Character Results with an innerFlow
 * chosen by success.
 */
using FullSerializer;
using System;
using UnityEngine;

public class ConfrontationConversationController : LocationConversationController
{
	/// <summary>
	/// Not found or loaded in this class; it must be assigned before Init, which hides it.
	/// </summary>
	public ConfrontationGame confrontationGame;

	private string locationKey;

	private bool isLocationAHouse;

	private bool isLocationInvitedCharactersHouse;

	private bool candidateLikesLocation;

	private bool gameSuccess;

	public override void Init()
	{
		base.Init();
		Character client = GameWorld.GameState.client;
		Character otherCharacter = GameWorld.GameState.otherCharacter;
		// The location is taken from the other character's schedule activity for the current hour.
		ScheduleActivity currentActivity = otherCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		this.locationKey = currentActivity.location;
		int locationScore = LocationHelper.ScoreLocationForCharacter(otherCharacter, currentActivity.location);
		// A score of 0 or more counts as liked, so a neutral 0 still sets partnerLikesLocation.
		this.candidateLikesLocation = (locationScore >= 0);
		Building building = GameWorld.GameState.GetBuilding(this.locationKey);
		// A key with no building is treated as a house. It counts as the invited character's house
		// only when the other character is the client's partner.
		if (building == null || building.buildingType == BuildingType.House)
		{
			this.isLocationAHouse = true;
			this.isLocationInvitedCharactersHouse = (client.Relationships.partnerID == otherCharacter.GetCharacterID());
		}
		// Every dialog string shown by the conversation passes through ProcessDialogString.
		this.conversationHandler.conversationTools.ProcessDialogString = new ConversationTools.ProcessedStringHandler(this.ProcessDialogString);
		// Stamps both characters' partner relationships with the current time as their last
		// level-change event.
		GameWorld.GameState.client.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;
		GameWorld.GameState.otherCharacter.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;
		this.HideAll();
	}

	public override void Populate()
	{
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(nodeName, "Setup Confrontation Game"))
		{
			MiniGameHelper.SetCharacterAsOtherCharacter();
			int difficulty = MiniGameHelper.GetDifficulty();
			// The difficulty is taken after MiniGameHelper is pointed at the other character.
			this.confrontationGame.Populate(difficulty);
			context.GoToDefaultOutput(nodeData);
		}
		else if (!this.confrontationGame.HandlePrototypeNode(context, nodeData, inputData, nodeName))
		{
			this.conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
		}
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
	{
		base.SetupScriptingVariables(storyContext, client, partner);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);
		// The gift variables are always false in this conversation.
		storyContext.SetVariable("hasGift", false);
		storyContext.SetVariable("partnerLikesGift", false);
		storyContext.SetVariable("partnerLikesLocation", this.candidateLikesLocation);
		storyContext.SetVariable("isPartnersHouse", this.isLocationInvitedCharactersHouse);
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		// The story must have set "success" before it ends; its "value" entry is read as a bool.
		this.gameSuccess = context.GetVariable("success").AsDictionary["value"].AsBool;
		this.UpdateMessagesAndEventsForCharacters();
		StoryDataStoreContainer characterContainer = Top.Instance.StoryManager.dataStore.GetCharacterContainer(GameWorld.GameState.client.GetCharacterID().ToString());
		if (characterContainer != null)
		{
			// Resets failedRelationshipLevelUp to false in the client's story data store, if that
			// container exists.
			characterContainer.AddVariable("failedRelationshipLevelUp", StoryVariableHelper.boolString, false);
		}
		this.UpdateAffairStatus(GameWorld.GameState.client);
		this.UpdateAffairStatus(GameWorld.GameState.otherCharacter);
		if (this.gameSuccess)
		{
			Top.Instance.innerFlow = 3;
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalRelationshipsSaved);
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "confront", MiniGameHelper.GetDifficulty());
		}
		else
		{
			Top.Instance.innerFlow = 2;
		}
		Top.Instance.ChangeScene("Character Results", true);
	}

	private void UpdateAffairStatus(Character character)
	{
		// An affairID of 0 means no affair, and the method does nothing.
		if (character.Relationships.affairID != 0)
		{
			Character affairPartner = GameWorld.GameState.GetCharacterByID(character.Relationships.affairID);
			PlannedEvent resolutionEvent = null;
			if (affairPartner != null)
			{
				// Walks backwards while removing AffairResolution events between the pair in
				// either direction. resolutionEvent ends up as the last match visited.
				for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
				{
					PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
					if (plannedEvent.eventType == PlannedEventType.AffairResolution)
					{
						if (plannedEvent.clientCharacterID == character.GetCharacterID())
						{
							if (plannedEvent.otherCharacterID == character.Relationships.affairID)
							{
								resolutionEvent = GameWorld.GameState.plannedEvents[i];
								GameWorld.GameState.plannedEvents.RemoveAt(i);
							}
						}
						else if (plannedEvent.clientCharacterID == character.Relationships.affairID && plannedEvent.otherCharacterID == character.GetCharacterID())
						{
							resolutionEvent = GameWorld.GameState.plannedEvents[i];
							GameWorld.GameState.plannedEvents.RemoveAt(i);
						}
					}
				}
				if (resolutionEvent != null)
				{
					ScheduleDay eventDay = character.schedule.GetDayByDate(resolutionEvent.specificDate.Date);
					ScheduleActivity eventActivity = eventDay.GetScheduleActivityForHour(resolutionEvent.specificDate.Hour);
					// Removes the event's activity from this character's schedule day, then
					// rebuilds both characters' schedules.
					eventDay.RemoveAndResolveActivity(eventActivity, resolutionEvent.specificDate.Hour);
					GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character);
					GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(affairPartner);
				}
				// The affair is then settled for both sides, and the two are made enemies whether
				// or not an event was found.
				this.UpdateAffairProblemStatus(character);
				this.UpdateAffairProblemStatus(affairPartner);
				CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
				characterRelationshipUpdater.MakeEnemies(GameWorld.GameState, character, affairPartner, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			}
		}
	}

	/// <summary>
	/// Resets the personal affair opinion and finds its problem, falling back to a lookup by
	/// opinion type. Only problems that are neither Undiscovered nor Disappeared get an Inaction
	/// action and a feedback message in the character's inbox.
	/// </summary>
	private void UpdateAffairProblemStatus(Character character)
	{
		CharacterOpinion affairOpinion = character.Relationships.personalOpinions.Find("personal", OpinionType.Affair);
		CharacterProblem affairProblem = null;
		if (affairOpinion != null)
		{
			affairOpinion.Reset();
			affairOpinion.lastUpdated = GameWorld.GameTime.CurrentDateTime;
			affairProblem = character.Relationships.problems.GetProblemForOpinion(affairOpinion);
		}
		if (affairProblem == null)
		{
			affairProblem = character.Relationships.problems.GetProblemForOpinionType(OpinionType.Affair, false);
		}
		if (affairProblem != null)
		{
			affairProblem.problemOpinion.Reset();
			if (affairProblem.problemStatus != ProblemStatus.Undiscovered && affairProblem.problemStatus != ProblemStatus.Disappeared)
			{
				affairProblem.ActionTaken(CharacterProblem.ProblemActionType.Inaction, character.Relationships.loveScore, character.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
				ProblemFeedbackMessage problemFeedbackMessage = new ProblemFeedbackMessage();
				problemFeedbackMessage.Create(character, GameWorld.GameTime.CurrentDateTime, affairProblem, false);
				PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
				GameWorld.GameState.privateMessageInbox.AddMessageToThread(thread, problemFeedbackMessage);
			}
		}
	}

	private string ProcessDialogString(string text)
	{
		Character client = GameWorld.GameState.client;
		Character otherCharacter = GameWorld.GameState.otherCharacter;
		text = text.Replace("@clientFirstName", client.firstName);
		text = text.Replace("@friendFirstName", otherCharacter.firstName);
		if (this.isLocationAHouse)
		{
			if (!this.isLocationInvitedCharactersHouse)
			{
				text = text.Replace("@location", ((object)this.conversationHandler.conversationTools.SpeakingCharacter != (object)client) ? GameText.GetString("#otherHouse") : GameText.GetString("#ownHouse"));
			}
			else
			{
				text = text.Replace("@location", GameText.GetString("#home"));
			}
		}
		else
		{
			text = text.Replace("@location", GameText.GetString("#publicLocation"));
			text = text.Replace("@location", LocationHelper.GetLocationNameFromKey(this.locationKey));
		}
		text = this.confrontationGame.ProcessDialogString(text);
		return text;
	}

	/// <summary>
	/// Removes RelationshipDown events between the pair in either direction, walking backwards. It
	/// marks the client's threshold messages about the other character Finished rather than
	/// removing them, so a forward loop is fine.
	/// </summary>
	private void UpdateMessagesAndEventsForCharacters()
	{
		int clientID = GameWorld.GameState.client.GetCharacterID();
		int otherID = GameWorld.GameState.otherCharacter.GetCharacterID();
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.eventType == PlannedEventType.RelationshipDown)
			{
				if (plannedEvent.clientCharacterID == clientID)
				{
					if (plannedEvent.otherCharacterID == otherID)
					{
						GameWorld.GameState.plannedEvents.RemoveAt(i);
					}
				}
				else if (plannedEvent.clientCharacterID == otherID && plannedEvent.otherCharacterID == clientID)
				{
					GameWorld.GameState.plannedEvents.RemoveAt(i);
				}
			}
		}
		PrivateMessageThread clientThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(clientID);
		for (int j = 0; j < clientThread.messages.size; j++)
		{
			if (clientThread.messages[j] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage relationshipThresholdMessage = clientThread.messages[j] as RelationshipThresholdMessage;
				if (relationshipThresholdMessage.subjectCharacterID == otherID)
				{
					relationshipThresholdMessage.actionState = ActionMessageState.Finished;
				}
			}
		}
	}

	private void HideAll()
	{
		SceneToolbox.SetActive(this.confrontationGame.gameObject, false);
	}

	/// <summary>
	/// Makes the client and other character partners in one house, with the partner's love score at
	/// -60, and sets the mini-game difficulty.
	/// </summary>
	protected override void CreateTestData()
	{
		CharacterCreateParameters firstParameters = new CharacterCreateParameters();
		CharacterCreateParameters secondParameters = new CharacterCreateParameters();
		firstParameters.FullRandom();
		secondParameters.FullRandom();
		CharacterCoupleMaker characterCoupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;
		CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
		characterRelationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		Building building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(-60);
		GameDebug.SetMiniGameDifficulty();
	}
}
