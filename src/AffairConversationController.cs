/*
 * Runs an affair-resolution conversation by wiring two mini-games, pachinko and thin ice, into the
 * story graph and turning named prototype nodes into game calls, branches or a recorded outcome.
 * Init must run first: it finds or loads each game, hides it and subscribes its completion
 * callback. Those callbacks continue the story from the node that PrototypeNodeHandler saved in
 * currentStoryContext and currentNodeData. Outcome nodes only set the breakUp and becomeEnemies
 * flags. OnStoryEnded reads the flags to change the relationship, clear affair opinions, problems
 * and planned events, and pick the next scene.
 */
using FullSerializer;
using System;
using UnityEngine;

public class AffairConversationController : LocationConversationController
{
	/// <summary>
	/// Found among this object's children or loaded on demand in Init. Its round callback continues
	/// the story at the node saved in currentNodeData.
	/// </summary>
	private PachinkoGame pachinkoGame;

	private ThinIceGame thinIceGame;

	/// <summary>
	/// Set by UpdateOutcomeAndContinueFlow and read only in OnStoryEnded. It decides whether
	/// relationship levels are zeroed and whether Kittyville or Character Results loads next.
	/// </summary>
	private bool breakUp;

	/// <summary>
	/// When true, OnStoryEnded makes the pair enemies instead of removing the affair, and the
	/// zeroing of levels is skipped.
	/// </summary>
	private bool becomeEnemies;

	/// <summary>
	/// Overwritten in Init from MiniGameHelper, then passed to both games' Populate.
	/// </summary>
	private int difficultyLevel = 1;

	public override void Init()
	{
		base.Init();
		// Passing true includes inactive children, so a disabled game already in the scene is
		// found before falling back to a dynamic load.
		this.pachinkoGame = base.GetComponentInChildren<PachinkoGame>(true);
		if (this.pachinkoGame == null)
		{
			GameObject pachinkoObject = base.LoadDynamicSceneObject("Pachinko Machine");
			if (pachinkoObject != null)
			{
				this.pachinkoGame = pachinkoObject.GetComponent<PachinkoGame>();
			}
			else
			{
				Debug.LogError("Failed to load pachinko game.");
			}
		}
		if (this.pachinkoGame != null)
		{
			SceneToolbox.SetActive(this.pachinkoGame.gameObject, false);
			// Assignment replaces any handler already set on the game rather than adding another
			// one.
			this.pachinkoGame.onRoundComplete = new Action<bool>(this.OnPachinkoGameRoundComplete);
		}
		this.thinIceGame = base.GetComponentInChildren<ThinIceGame>(true);
		if (this.thinIceGame == null)
		{
			GameObject thinIceObject = base.LoadDynamicSceneObject("Thin Ice Game");
			if (thinIceObject != null)
			{
				this.thinIceGame = thinIceObject.GetComponent<ThinIceGame>();
			}
			else
			{
				Debug.LogError("Failed to load thin ice game.");
			}
		}
		if (this.thinIceGame != null)
		{
			SceneToolbox.SetActive(this.thinIceGame.gameObject, false);
			this.thinIceGame.onGameComplete = new Action<bool>(this.OnThinIceGameComplete);
		}
		// Points MiniGameHelper at the other character before the next line reads the difficulty.
		MiniGameHelper.SetCharacterAsOtherCharacter();
		this.difficultyLevel = MiniGameHelper.GetDifficulty();
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
	{
		base.SetupScriptingVariables(storyContext, client, partner);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "affairPartner", partner);
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		// Dispatch goes by the "node name" string inside the node's "data" dictionary.
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		// Saved so the mini-game callbacks, which fire later, can choose an output of this same
		// node.
		this.currentStoryContext = context;
		this.currentNodeData = nodeData;
		if (ToolBox.StringCompare(nodeName, "Start Pachinko"))
		{
			// This branch and the next two pick no output themselves; the story waits until a
			// completion callback chooses "success" or "fail".
			this.pachinkoGame.Populate(this.difficultyLevel, 5);
		}
		else if (ToolBox.StringCompare(nodeName, "Next Pachinko Round"))
		{
			this.pachinkoGame.NewRound(true);
		}
		else if (ToolBox.StringCompare(nodeName, "Is Pachinko Finished"))
		{
			// Chooses output "yes" or "no" from the game's finished flag.
			if (this.pachinkoGame.IsGameFinished)
			{
				context.GoToNamedOutput(nodeData, "yes");
			}
			else
			{
				context.GoToNamedOutput(nodeData, "no");
			}
		}
		else if (ToolBox.StringCompare(nodeName, "Thin Ice Game"))
		{
			this.thinIceGame.Populate(this.difficultyLevel);
		}
		else if (ToolBox.StringCompare(nodeName, "New Couple Success"))
		{
			// A successful new couple counts as a resolved affair and logs a pachinko play at the
			// current difficulty.
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.successfulAffairResolutions);
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "pachinko", MiniGameHelper.GetDifficulty());
			// With false/false, OnStoryEnded removes the affair, keeps relationship levels and
			// loads Character Results.
			this.UpdateOutcomeAndContinueFlow(context, nodeData, false, false);
		}
		else if (ToolBox.StringCompare(nodeName, "New Couple Fail"))
		{
			// A failed match breaks up without enmity: the affair is removed, both relationship
			// levels become 0, and Kittyville loads.
			this.UpdateOutcomeAndContinueFlow(context, nodeData, true, false);
		}
		else if (ToolBox.StringCompare(nodeName, "New Couple Enemies"))
		{
			// Enemies also sets breakUp, so MakeEnemies replaces affair removal and the scene
			// still returns to Kittyville.
			this.UpdateOutcomeAndContinueFlow(context, nodeData, true, true);
		}
		else if (ToolBox.StringCompare(nodeName, "Good Break Up"))
		{
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.successfulAffairResolutions);
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "thinIce", MiniGameHelper.GetDifficulty());
			this.UpdateOutcomeAndContinueFlow(context, nodeData, true, false);
		}
		else if (ToolBox.StringCompare(nodeName, "Bad Break Up"))
		{
			this.UpdateOutcomeAndContinueFlow(context, nodeData, true, true);
		}
		else
		{
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	/// <summary>
	/// Hides the game, then continues from the node saved in currentNodeData on output "success" or
	/// "fail".
	/// </summary>
	private void OnPachinkoGameRoundComplete(bool success)
	{
		SceneToolbox.SetActive(this.pachinkoGame.gameObject, false);
		if (success)
		{
			this.currentStoryContext.GoToNamedOutput(this.currentNodeData, "success");
		}
		else
		{
			this.currentStoryContext.GoToNamedOutput(this.currentNodeData, "fail");
		}
	}

	private void OnThinIceGameComplete(bool success)
	{
		SceneToolbox.SetActive(this.thinIceGame.gameObject, false);
		if (success)
		{
			this.currentStoryContext.GoToNamedOutput(this.currentNodeData, "success");
		}
		else
		{
			this.currentStoryContext.GoToNamedOutput(this.currentNodeData, "fail");
		}
	}

	/// <summary>
	/// The flags take effect only when the story ends. If several outcome nodes run, the last one
	/// wins.
	/// </summary>
	private void UpdateOutcomeAndContinueFlow(StoryContext context, fsData nodeData, bool breakUp, bool becomeEnemies)
	{
		this.breakUp = breakUp;
		this.becomeEnemies = becomeEnemies;
		// Continues the story immediately; the outcome is applied later in OnStoryEnded.
		context.GoToDefaultOutput(nodeData);
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		Character client = GameWorld.GameState.client;
		Character otherCharacter = GameWorld.GameState.otherCharacter;
		CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
		if (this.becomeEnemies)
		{
			characterRelationshipUpdater.MakeEnemies(GameWorld.GameState, client, otherCharacter, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		}
		else
		{
			characterRelationshipUpdater.RemoveAffair(GameWorld.GameState, client, otherCharacter, GameWorld.GameTime.CurrentDateTime);
			if (this.breakUp)
			{
				// Reached only on a break-up without enmity. Both directions of the relationship
				// are set to level 0.
				CharacterRelationship clientRelationship = client.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
				CharacterRelationship otherRelationship = otherCharacter.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
				clientRelationship.level = 0;
				otherRelationship.level = 0;
			}
		}
		// Resets the client's personal affair opinion, stamps it with the current time, and marks
		// its problem, if any, as AdviceFollowed.
		CharacterOpinion affairOpinion = client.Relationships.personalOpinions.Find("personal", OpinionType.Affair);
		if (affairOpinion != null)
		{
			affairOpinion.Reset();
			affairOpinion.lastUpdated = GameWorld.GameTime.CurrentDateTime;
			CharacterProblem affairOpinionProblem = client.Relationships.problems.GetProblemForOpinion(affairOpinion);
			if (affairOpinionProblem != null)
			{
				affairOpinionProblem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowed, client.Relationships.loveScore, client.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
			}
		}
		// Also looks up an affair problem by opinion type, resets its opinion and records
		// AdviceFollowed.
		CharacterProblem affairProblem = client.Relationships.problems.GetProblemForOpinionType(OpinionType.Affair, false);
		if (affairProblem != null)
		{
			affairProblem.problemOpinion.Reset();
			affairProblem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowed, client.Relationships.loveScore, client.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
		}
		// Walks backwards so RemoveAt does not shift entries not yet visited. It removes
		// AffairResolution events between the two characters in either direction: client→other or
		// other→client.
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.eventType == PlannedEventType.AffairResolution)
			{
				if (plannedEvent.clientCharacterID == client.GetCharacterID())
				{
					if (plannedEvent.otherCharacterID == otherCharacter.GetCharacterID())
					{
						GameWorld.GameState.plannedEvents.RemoveAt(i);
					}
				}
				else if (plannedEvent.clientCharacterID == otherCharacter.GetCharacterID() && plannedEvent.otherCharacterID == client.GetCharacterID())
				{
					GameWorld.GameState.plannedEvents.RemoveAt(i);
				}
			}
		}
		// A break-up returns to Kittyville. Otherwise partner problems and pending threshold
		// messages are cleared for both characters, and Character Results loads.
		if (this.breakUp)
		{
			Top.Instance.innerFlow = -1;
			Top.Instance.ChangeScene("Kittyville", true);
		}
		else
		{
			this.RemoveProblemsWithPartner(client);
			this.RemoveProblemsWithPartner(otherCharacter);
			this.RemoveActiveMessagesAboutPartner(client);
			this.RemoveActiveMessagesAboutPartner(otherCharacter);
			Top.Instance.innerFlow = 4;
			Top.Instance.ChangeScene("Character Results", true);
		}
	}

	/// <summary>
	/// Removes each problem whose opinion targets the character's current partnerID. Iterating
	/// backwards keeps indices valid during removal.
	/// </summary>
	private void RemoveProblemsWithPartner(Character character)
	{
		int partnerID = character.Relationships.partnerID;
		for (int i = character.Relationships.problems.problemList.Count - 1; i >= 0; i--)
		{
			if (character.Relationships.problems.problemList[i].problemOpinion.targetCharacterID == partnerID)
			{
				character.Relationships.problems.problemList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Removes each RelationshipThresholdMessage in the character's inbox thread whose actionState
	/// is not Finished.
	/// </summary>
	private void RemoveActiveMessagesAboutPartner(Character character)
	{
		int partnerID = character.Relationships.partnerID;
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
		for (int i = thread.messages.Count - 1; i >= 0; i--)
		{
			if (thread.messages[i] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage relationshipThresholdMessage = thread.messages[i] as RelationshipThresholdMessage;
				if (relationshipThresholdMessage.actionState != ActionMessageState.Finished)
				{
					thread.messages.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Builds two random couples, each in its own house. Client and other character are the first
	/// member of each couple, and both are scheduled at the debug location this hour. The two are
	/// made friends, and their affairIDs are set to point at each other.
	/// </summary>
	protected override void CreateTestData()
	{
		CharacterCreateParameters firstParameters = new CharacterCreateParameters();
		CharacterCreateParameters secondParameters = new CharacterCreateParameters();
		firstParameters.FullRandom();
		secondParameters.FullRandom();
		CharacterCoupleMaker characterCoupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
		characterRelationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		Building building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);
		couple.character2.Relationships.SetLoveScore(20);
		string locationKey = GameDebug.locationKey;
		GameWorld.GameState.AddBuildingToKittyville(-3, -3, Vector2.one, BuildingType.PlaceOfInterest, locationKey, true);
		CharacterCouple couple2 = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		characterRelationshipUpdater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		Building building2 = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple2, building2);
		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple2.character1;
		couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = locationKey;
		couple2.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = locationKey;
		characterRelationshipUpdater.MakeFriends(GameWorld.GameState, couple.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		// Set on both sides so each character's affairID names the other.
		couple.character1.Relationships.affairID = couple2.character1.GetCharacterID();
		couple2.character1.Relationships.affairID = couple.character1.GetCharacterID();
		GameDebug.SetMiniGameDifficulty();
	}
}
