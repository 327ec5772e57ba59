/*
 * Runs a coming-out conversation. Init caches the client and other character from game state.
 * SetupScriptingVariables gives the story the client's inner stereotype, a partner flag and the
 * mini-game difficulty. PrototypeNodeHandler sends named nodes to ComingOutPrototypeHandler and
 * falls back to a manual output chooser for anything unhandled. Revealing the inner type removes
 * the client's coming-out events and can animate the removal of the inner-type problem before the
 * story continues. OnStoryEnded settles the remaining problem and events, then returns to
 * Kittyville.
 */
using FullSerializer;
using System;
using UnityEngine;

public class ComingOutController : LocationConversationController
{
	private Character client;

	private Character otherCharacter;

	private bool isPartner;

	public override void Init()
	{
		// Client and otherCharacter are read once here; SetupScriptingVariables and the node
		// handlers rely on them.
		base.Init();
		this.client = GameWorld.GameState.client;
		this.otherCharacter = GameWorld.GameState.otherCharacter;
	}

	/// <summary>
	/// Left empty, so the base Populate does not run for this conversation.
	/// </summary>
	public override void Populate()
	{
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);
		// Builds the localization key by appending innerTypeNumber to "#stereo0", for example 3
		// gives "#stereo03", and lowercases the text.
		storyContext.SetVariable("innerStereotype", GameText.GetString("#stereo0" + client.innerTypeNumber).ToLower());
		// Compares against the cached otherCharacter, not the friend parameter.
		this.isPartner = (client.Relationships.partnerID == this.otherCharacter.GetCharacterID());
		storyContext.SetVariable("isPartner", this.isPartner);
		// The difficulty is read only after MiniGameHelper is pointed at the friend.
		MiniGameHelper.SetCharacter(friend);
		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		this.currentStoryContext = context;
		this.currentNodeData = nodeData;
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		// Nodes the handler does not claim get a manual output chooser labelled "Prototype".
		if (!this.ComingOutPrototypeHandler(this.client, this.otherCharacter, context, nodeData, inputData))
		{
			this.conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
		}
	}

	/// <summary>
	/// Returns true when the node name matched one of the four handled nodes; each matched node
	/// picks or waits for an output.
	/// </summary>
	public bool ComingOutPrototypeHandler(Character client, Character otherCharacter, StoryContext context, fsData nodeData, fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		bool result = false;
		if (ToolBox.StringCompare(nodeName, "Score Inner Type"))
		{
			int score = 0;
			// The score compares the other character's outer type with the client's inner type. If
			// the other character has revealed their inner type, the higher of the two scores is
			// used. For example, outer 1 and inner 2 give output "2". The graph needs an output
			// named for each possible score.
			int outerTypeScore = CharacterPersonalityHelper.GetStereotypeScore(otherCharacter.outerTypeNumber, client.innerTypeNumber);
			if (otherCharacter.Personality.hasRevealedInnerTypeToPlayer)
			{
				int innerTypeScore = CharacterPersonalityHelper.GetStereotypeScore(otherCharacter.innerTypeNumber, client.innerTypeNumber);
				score = Mathf.Max(innerTypeScore, outerTypeScore);
			}
			else
			{
				score = outerTypeScore;
			}
			context.GoToNamedOutput(nodeData, score.ToString());
			result = true;
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Inner Type"))
		{
			client.Personality.RevealInnerType();
			GameWorld.GameState.weeklyProgress.comingOut.Add(new WeeklyProgressCharacter(client.GetCharacterID(), client.Occupation.successLevel));
			// didComeOut is true, so the characters involved in removed future events get their
			// schedules rebuilt.
			ComingOutController.RemoveComingOutEventsForClient(client, true);
			CharacterProblem innerTypeProblem = client.Relationships.problems.GetProblemForOpinionType(OpinionType.InnerTypeNotRevealed, false);
			if (innerTypeProblem != null)
			{
				// When the problem exists, the story continues from OnRemoveProblemPip after the
				// pip animation ends. Otherwise it continues at once through the default output.
				SceneLoveScoreController loveScoreController = this.sceneRoot.commonUI.loveScoreController;
				SceneCharacterLoveScoreItems clientItems = loveScoreController.GetItemsForCharacterIdentifier("client");
				clientItems.loveMeter.onAnimateProblemPipComplete = new Action<UIMoodRelationshipBar>(this.OnRemoveProblemPip);
				clientItems.loveMeter.AnimateProblemPipRemoval(innerTypeProblem);
				// The problem is reset, removed and reported solved right after the animation
				// starts, without waiting for it.
				innerTypeProblem.problemOpinion.Reset();
				client.Relationships.problems.RemoveProblem(innerTypeProblem, true);
				GameWorld.GameState.ProblemSolved(client, innerTypeProblem, GameWorld.GameTime.CurrentDateTime);
			}
			else
			{
				context.GoToDefaultOutput(nodeData);
			}
			result = true;
		}
		else if (ToolBox.StringCompare(nodeName, "Make Enemies"))
		{
			CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
			characterRelationshipUpdater.MakeEnemies(GameWorld.GameState, client, otherCharacter, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			context.GoToDefaultOutput(nodeData);
			result = true;
		}
		else if (ToolBox.StringCompare(nodeName, "Save Relationship"))
		{
			StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.enemyRelationshipsAvoided);
			context.GoToDefaultOutput(nodeData);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Clears its own subscription so later pip animations do not advance the story, then continues
	/// from the saved node.
	/// </summary>
	private void OnRemoveProblemPip(UIMoodRelationshipBar loveMeter)
	{
		loveMeter.onAnimateProblemPipComplete = null;
		this.currentStoryContext.GoToDefaultOutput(this.currentNodeData);
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		base.OnStoryEnded(context);
		// The problem is only still present if no reveal removed it during the story; it is then
		// recorded as ComingOutPassed.
		CharacterProblem innerTypeProblem = this.client.Relationships.problems.GetProblemForOpinionType(OpinionType.InnerTypeNotRevealed, false);
		if (innerTypeProblem != null)
		{
			Character character = GameWorld.GameState.client;
			innerTypeProblem.ActionTaken(CharacterProblem.ProblemActionType.ComingOutPassed, character.Relationships.loveScore, character.Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID).level, GameWorld.GameTime.CurrentDateTime);
		}
		// With didComeOut false, future events still lose their schedule activity, but no full
		// schedule update runs.
		ComingOutController.RemoveComingOutEventsForClient(GameWorld.GameState.client, false);
		GameWorld.GameState.client.State.charactersCameOutToo.Add(GameWorld.GameState.otherCharacter.GetCharacterID());
		Top.Instance.innerFlow = 0;
		Top.Instance.ChangeScene("Kittyville", true);
	}

	/// <summary>
	/// Removes every ComingOut event for the client. An event counts as future if its date is
	/// later, or it is the same date at a later hour. For example, at hour 14 an event at 15 today
	/// is future but one at 14 is not. Future events also lose the client's schedule activity. When
	/// didComeOut is true, the client and each invitee are collected without duplicates and
	/// rescheduled in one update.
	/// </summary>
	private static void RemoveComingOutEventsForClient(Character client, bool didComeOut)
	{
		BetterList<Character> charactersToReschedule = new BetterList<Character>();
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.eventType == PlannedEventType.ComingOut && plannedEvent.clientCharacterID == client.GetCharacterID())
			{
				GameWorld.GameState.plannedEvents.RemoveAt(i);
				if (plannedEvent.specificDate.Date > GameWorld.GameTime.CurrentDateTime.Date || (plannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date && plannedEvent.specificDate.Hour > GameWorld.GameTime.CurrentHour))
				{
					Character invitee = GameWorld.GameState.GetCharacterByID(plannedEvent.otherCharacterID);
					ScheduleDay eventDay = client.schedule.GetDayByDate(plannedEvent.specificDate.Date);
					ScheduleActivity activityAtHour = eventDay.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
					eventDay.RemoveAndResolveActivity(activityAtHour, GameWorld.GameTime.CurrentHour);
					if (didComeOut)
					{
						if (!charactersToReschedule.Contains(client))
						{
							charactersToReschedule.Add(client);
						}
						if (!charactersToReschedule.Contains(invitee))
						{
							charactersToReschedule.Add(invitee);
						}
					}
				}
			}
		}
		if (charactersToReschedule.Count > 0)
		{
			GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacters(charactersToReschedule);
		}
	}

	/// <summary>
	/// Builds two random couples in separate houses. The client and other character are their first
	/// members, made acquaintances, and a place of interest is added.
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
		CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
		characterRelationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		Building building = GameWorld.GameState.AddBuildingToKittyville(3, 3, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);
		CharacterCouple couple2 = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		characterRelationshipUpdater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		building = GameWorld.GameState.AddBuildingToKittyville(13, 13, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple2, building);
		GameWorld.GameState.otherCharacter = couple2.character1;
		characterRelationshipUpdater.MakeAcquaintances(GameWorld.GameState, couple.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);
		GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);
		GameDebug.SetMiniGameDifficulty();
	}
}
