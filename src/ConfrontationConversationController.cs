using FullSerializer;
using System;
using UnityEngine;

/// <summary>
/// Scene where the client confronts their partner. The outcome comes from the story variable
/// "success", which the confrontation game drives.
/// </summary>
public class ConfrontationConversationController : LocationConversationController
{
	/// <summary>
	/// Assigned in the scene. HideAll in Init uses it, so it must not be null.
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
		ScheduleActivity scheduleActivityForHour = otherCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		this.locationKey = scheduleActivityForHour.location;
		int num = LocationHelper.ScoreLocationForCharacter(otherCharacter, scheduleActivityForHour.location);
		// A location score of zero or more counts as the character liking the location.
		this.candidateLikesLocation = (num >= 0);
		Building building = GameWorld.GameState.GetBuilding(this.locationKey);
		// A missing building, meaning a home that is not a registered building, or group quarters
		// is treated as a house. It counts as the invited character's house only when that
		// character is the client's partner.
		if (building == null || building.buildingType == BuildingType.House)
		{
			this.isLocationAHouse = true;
			this.isLocationInvitedCharactersHouse = (client.Relationships.partnerID == otherCharacter.GetCharacterID());
		}
		this.conversationHandler.conversationTools.ProcessDialogString = new ConversationTools.ProcessedStringHandler(this.ProcessDialogString);
		// Both partner relationships get their last level-change time stamped to now.
		GameWorld.GameState.client.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;
		GameWorld.GameState.otherCharacter.Relationships.PartnerRelationship.lastLevelChangeEventDateTime = GameWorld.GameTime.CurrentDateTime;
		this.HideAll();
	}

	public override void Populate()
	{
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string dictionaryString = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(dictionaryString, "Setup Confrontation Game"))
		{
			MiniGameHelper.SetCharacterAsOtherCharacter();
			int difficulty = MiniGameHelper.GetDifficulty();
			this.confrontationGame.Populate(difficulty);
			context.GoToDefaultOutput(nodeData);
		}
		else if (!this.confrontationGame.HandlePrototypeNode(context, nodeData, inputData, dictionaryString))
		{
			this.conversationHandler.chooseStoryOutput.Setup("Prototype", dictionaryString, context, nodeData);
		}
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
	{
		base.SetupScriptingVariables(storyContext, client, partner);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);
		storyContext.SetVariable("hasGift", false);
		storyContext.SetVariable("partnerLikesGift", false);
		storyContext.SetVariable("partnerLikesLocation", this.candidateLikesLocation);
		storyContext.SetVariable("isPartnersHouse", this.isLocationInvitedCharactersHouse);
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		// The story must define "success", with its bool under "value".
		this.gameSuccess = context.GetVariable("success").AsDictionary["value"].AsBool;
		this.UpdateMessagesAndEventsForCharacters();
		// This flag is cleared for the client so a later story does not see a failed level-up.
		StoryDataStoreContainer characterContainer = Top.Instance.StoryManager.dataStore.GetCharacterContainer(GameWorld.GameState.client.GetCharacterID().ToString());
		if (characterContainer != null)
		{
			characterContainer.AddVariable("failedRelationshipLevelUp", StoryVariableHelper.boolString, false);
		}
		this.UpdateAffairStatus(GameWorld.GameState.client);
		this.UpdateAffairStatus(GameWorld.GameState.otherCharacter);
		if (this.gameSuccess)
		{
			// innerFlow is 3 on success and 2 on failure, and both go to Character Results.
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

	/// <summary>
	/// Any affair the character has ends with the pair made enemies. The resolution event between
	/// them, in either direction, is removed and the schedules of both are rebuilt. Only the last
	/// matching event removed has its slot cleared.
	/// </summary>
	private void UpdateAffairStatus(Character character)
	{
		if (character.Relationships.affairID != 0)
		{
			Character characterByID = GameWorld.GameState.GetCharacterByID(character.Relationships.affairID);
			PlannedEvent plannedEvent = null;
			if (characterByID != null)
			{
				for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
				{
					PlannedEvent plannedEvent2 = GameWorld.GameState.plannedEvents[i];
					if (plannedEvent2.eventType == PlannedEventType.AffairResolution)
					{
						if (plannedEvent2.clientCharacterID == character.GetCharacterID())
						{
							if (plannedEvent2.otherCharacterID == character.Relationships.affairID)
							{
								plannedEvent = GameWorld.GameState.plannedEvents[i];
								GameWorld.GameState.plannedEvents.RemoveAt(i);
							}
						}
						else if (plannedEvent2.clientCharacterID == character.Relationships.affairID && plannedEvent2.otherCharacterID == character.GetCharacterID())
						{
							plannedEvent = GameWorld.GameState.plannedEvents[i];
							GameWorld.GameState.plannedEvents.RemoveAt(i);
						}
					}
				}
				if (plannedEvent != null)
				{
					ScheduleDay dayByDate = character.schedule.GetDayByDate(plannedEvent.specificDate.Date);
					ScheduleActivity scheduleActivityForHour = dayByDate.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
					dayByDate.RemoveAndResolveActivity(scheduleActivityForHour, plannedEvent.specificDate.Hour);
					GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character);
					GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(characterByID);
				}
				this.UpdateAffairProblemStatus(character);
				this.UpdateAffairProblemStatus(characterByID);
				CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
				characterRelationshipUpdater.MakeEnemies(GameWorld.GameState, character, characterByID, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			}
		}
	}

	private void UpdateAffairProblemStatus(Character character)
	{
		CharacterOpinion characterOpinion = character.Relationships.personalOpinions.Find("personal", OpinionType.Affair);
		CharacterProblem characterProblem = null;
		if (characterOpinion != null)
		{
			characterOpinion.Reset();
			characterOpinion.lastUpdated = GameWorld.GameTime.CurrentDateTime;
			characterProblem = character.Relationships.problems.GetProblemForOpinion(characterOpinion);
		}
		// Falls back to a type lookup when no opinion exists or the opinion has no linked problem.
		if (characterProblem == null)
		{
			characterProblem = character.Relationships.problems.GetProblemForOpinionType(OpinionType.Affair, false);
		}
		if (characterProblem != null)
		{
			characterProblem.problemOpinion.Reset();
			// Undiscovered or disappeared problems are reset silently. Others are recorded as
			// inaction and produce a feedback message.
			if (characterProblem.problemStatus != ProblemStatus.Undiscovered && characterProblem.problemStatus != ProblemStatus.Disappeared)
			{
				characterProblem.ActionTaken(CharacterProblem.ProblemActionType.Inaction, character.Relationships.loveScore, character.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
				ProblemFeedbackMessage problemFeedbackMessage = new ProblemFeedbackMessage();
				problemFeedbackMessage.Create(character, GameWorld.GameTime.CurrentDateTime, characterProblem, false);
				PrivateMessageThread threadForCharacter = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
				GameWorld.GameState.privateMessageInbox.AddMessageToThread(threadForCharacter, problemFeedbackMessage);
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
				// SpeakingCharacter is compared by reference. The client's lines say "own house"
				// and everyone else's say "other house".
				text = text.Replace("@location", ((object)this.conversationHandler.conversationTools.SpeakingCharacter != (object)client) ? GameText.GetString("#otherHouse") : GameText.GetString("#ownHouse"));
			}
			else
			{
				text = text.Replace("@location", GameText.GetString("#home"));
			}
		}
		else
		{
			// The first replace consumes every "@location", so the second replace, which uses the
			// location name, has nothing left to match.
			text = text.Replace("@location", GameText.GetString("#publicLocation"));
			text = text.Replace("@location", LocationHelper.GetLocationNameFromKey(this.locationKey));
		}
		// The game's own placeholders are replaced last.
		text = this.confrontationGame.ProcessDialogString(text);
		return text;
	}

	private void UpdateMessagesAndEventsForCharacters()
	{
		int characterID = GameWorld.GameState.client.GetCharacterID();
		int characterID2 = GameWorld.GameState.otherCharacter.GetCharacterID();
		// Pending relationship-down events between the pair, in either direction, are dropped.
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.eventType == PlannedEventType.RelationshipDown)
			{
				if (plannedEvent.clientCharacterID == characterID)
				{
					if (plannedEvent.otherCharacterID == characterID2)
					{
						GameWorld.GameState.plannedEvents.RemoveAt(i);
					}
				}
				else if (plannedEvent.clientCharacterID == characterID2 && plannedEvent.otherCharacterID == characterID)
				{
					GameWorld.GameState.plannedEvents.RemoveAt(i);
				}
			}
		}
		PrivateMessageThread threadForCharacter = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(characterID);
		// Marks the client's threshold messages about the other character as Finished. They are
		// not removed.
		for (int j = 0; j < threadForCharacter.messages.size; j++)
		{
			if (threadForCharacter.messages[j] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage relationshipThresholdMessage = threadForCharacter.messages[j] as RelationshipThresholdMessage;
				if (relationshipThresholdMessage.subjectCharacterID == characterID2)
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
	/// One couple where the client and other character are partners. The partner's low love score
	/// sets up the confrontation.
	/// </summary>
	protected override void CreateTestData()
	{
		CharacterCreateParameters characterCreateParameters = new CharacterCreateParameters();
		CharacterCreateParameters characterCreateParameters2 = new CharacterCreateParameters();
		characterCreateParameters.FullRandom();
		characterCreateParameters2.FullRandom();
		CharacterCoupleMaker characterCoupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = characterCoupleMaker.GetCouple(characterCreateParameters, characterCreateParameters2);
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
