/*
 * Runs the happy-ever-after level-up conversation between the client and their partner, with a
 * dreams pairs mini-game inside it. Init finds or loads the game, wires its round callback, and
 * works out two location flags that SetupScriptingVariables passes to the story.
 * PrototypeNodeHandler handles the game nodes and the query nodes and hands every other node to
 * the base class. OnGameRoundComplete hides the game and resumes the stored node through its
 * correct or wrong output. OnStoryEnded turns the story's gameOutcome into makeover flags, an
 * achievement check, stats and a move to the results scene.
 */
using UnityEngine;

public class HappyEverAfterConversationController : RelationshipLevelUpConversationController {
	public SceneGiftHandler giftHandler;

	/// <summary>
	/// Searched among children, including inactive ones, before a copy is loaded dynamically; Init
	/// needs one of the two to produce a DreamsGame.
	/// </summary>
	private DreamsGame dreamsGame;
	/// <summary>
	/// True when the partner's location for the current hour has no building or is a house.
	/// </summary>
	private bool isLocationPartnersHouse;
	/// <summary>
	/// True when the location score for the partner is zero or more; for example, a score of 0
	/// gives true and -1 gives false.
	/// </summary>
	private bool locationBonus;

	public override void Init() {
		base.Init();
		var partner = GameWorld.GameState.otherCharacter;
		dreamsGame = GetComponentInChildren<DreamsGame>(true);
		if (dreamsGame == null) {
			var dream = LoadDynamicSceneObject("Dreams Game");
			if (dream != null) {
				dreamsGame = dream.GetComponent<DreamsGame>();
			}
		}

		dreamsGame.onRoundComplete = OnGameRoundComplete;
		// Kept hidden at start, and hidden again after each round by OnGameRoundComplete.
		SceneToolbox.SetActive(dreamsGame.gameObject, false);

		var schedule = partner.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		var location = schedule.location;
		var building = GameWorld.GameState.GetBuilding(location);
		if (building == null || building.buildingType == BuildingType.House) {
			isLocationPartnersHouse = true;
		}
		var score = LocationHelper.ScoreLocationForCharacter(partner, location);
		locationBonus = score >= 0;

		giftHandler.Load();
	}

	public override void Populate() {
		// The gift is attached only when the scene root offers a positioner; otherwise it stays
		// where Load left it.
		var gp = sceneRoot.GetGiftPositioner();
		if (gp != null) {
			giftHandler.AttachGiftToPositioner(gp);
		}
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner) {
		base.SetupScriptingVariables(storyContext, client, partner);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);
		// Exposes the location flags computed in Init so the conversation script can branch on
		// them.
		storyContext.SetVariable("partnerLikesLocation", locationBonus);
		storyContext.SetVariable("isPartnersHouse", isLocationPartnersHouse);
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData) {
		var nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		// Stored so that OnGameRoundComplete, raised later by the game, resumes from the Do Next
		// Round node.
		currentStoryContext = context;
		currentNodeData = nodeData;

		if (ToolBox.StringCompare(nodeName, "Setup Game")) {
			MiniGameHelper.SetCharacterAsOtherCharacter();
			dreamsGame.Populate(GetPairsGameTopicList(), MiniGameHelper.GetDifficulty());
			// Setup Game continues at once, while Do Next Round waits for the round callback
			// before the story moves on.
			context.GoToDefaultOutput(nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Do Next Round")) {
			dreamsGame.NewRound();
		}
		else if (ToolBox.StringCompare(nodeName, "Get Topic")) {
			// The game's last topic name picks the output, so topic names must match the node's
			// output names.
			context.GoToNamedOutput(nodeData, dreamsGame.LastTopicName);
		}
		else if (ToolBox.StringCompare(nodeName, "Character Outer Type")) {
			var typeNumber = GameWorld.GameState.otherCharacter.outerTypeNumber;
			StoryVariableHelper.MakeNodeOutputVariable(nodeData, "typeNumber", StoryVariableHelper.intString, new FullSerializer.fsData(typeNumber));
			// Query nodes act like function calls: they set an output variable and then return to
			// the caller with PopCallStack.
			context.PopCallStack();
		}
		else if (ToolBox.StringCompare(nodeName, "Bio Revealed")) {
			var cid = inputData.AsDictionary["character"].AsString;
			// The character input arrives as a string id; int.Parse throws if it is not numeric.
			var characterID = int.Parse(cid);
			var character = GameWorld.GameState.GetCharacterByID(characterID);
			var isBioRevealed = false;
			if (character != null) {
				// All three reveals must hold; an id with no matching character gives false.
				isBioRevealed = character.Personality.hasRevealedInnerType && character.Personality.horoscopeBeliefRevealed && character.Personality.IsPersonalityRevealed();
			}
			StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", StoryVariableHelper.boolString, new FullSerializer.fsData(isBioRevealed));
			context.PopCallStack();
		}
		else {
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	/// <summary>
	/// Builds a fresh list on each call, with eight topics, each paired with an icon name.
	/// </summary>
	private BetterList<PairsGameTopic> GetPairsGameTopicList() {
		var topicsList = new BetterList<PairsGameTopic>();
		topicsList.Add(new PairsGameTopic("external", "ambitions_trophy_icon"));
		topicsList.Add(new PairsGameTopic("internal", "ambitions_internal_icon"));
		topicsList.Add(new PairsGameTopic("world", "ambitions_globe_icon"));
		topicsList.Add(new PairsGameTopic("training", "ambitions_training_icon"));
		topicsList.Add(new PairsGameTopic("breakthrough", "ambitions_breakthrough_icon"));
		topicsList.Add(new PairsGameTopic("establish", "ambitions_establish_icon"));
		topicsList.Add(new PairsGameTopic("home", "ambitions_house_icon"));
		topicsList.Add(new PairsGameTopic("random", "ambitions_money_icon"));
		return topicsList;
	}

	private void OnGameRoundComplete(bool correct) {
		SceneToolbox.SetActive(dreamsGame.gameObject, false);
		if (correct) {
			// Named outputs "correct" and "wrong" continue the node that started the round.
			currentStoryContext.GoToNamedOutput(currentNodeData, "correct");
		}
		else {
			currentStoryContext.GoToNamedOutput(currentNodeData, "wrong");
		}
	}

	protected override void OnStoryEnded(StoryContext context) {
		// Reads gameOutcome from the context stored by the last prototype node; any count above
		// zero counts as success.
		var count = (int)currentStoryContext.GetVariable("gameOutcome").AsDictionary["value"].AsInt64;
		var success = count > 0;
		UpdateMessagesAndEventsForCharacters(success);
		if (success) {
			var appearanceChangeCount = NumberOfChangedAppearanceCategories(GameWorld.GameState.client);
			if (appearanceChangeCount > 0) {
				// The flags are ORed into the client's state, so they build up across events: four
				// changed categories set the full flag, one to three set the partial flag, and
				// zero sets neither.
				if (appearanceChangeCount == 4) {
					GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.HappyEverAfterFull;
				}
				else {
					GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.HappyEverAfterPartial;
				}
			}

			// Runs after the flags are updated, so a full makeover in this event counts toward the
			// achievement.
			CheckLevelUpMakeoversAchievement(GameWorld.GameState.client);

			// Checked before UpdateTownStat increments the total, so the tutorial message goes out
			// only on the first success.
			if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalHappyEverAfters, null) == 0) {
				GameWorld.GameState.gameSimulation.SendTutorialMessage("#tutPostHEA1");
			}
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalHappyEverAfters);
			StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.successfulLevelUps, 1);
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "dreams", MiniGameHelper.GetDifficulty());
			// Set before the scene change: 0 on success and 1 on failure.
			Top.Instance.innerFlow = 0;
		}
		else {
			Top.Instance.innerFlow = 1;
		}
		// Runs on both outcomes, after the makeover count has been taken from the client.
		UpdateAppearancesAfterEvent(GameWorld.GameState.client, true);
		Top.Instance.ChangeScene("Character Results", true);
	}

	/// <summary>
	/// Unlocks only when all three full-makeover flags are set; for example, EngagementFull with
	/// HappyEverAfterFull alone is not enough. The check is skipped once the achievement is
	/// unlocked.
	/// </summary>
	private void CheckLevelUpMakeoversAchievement(Character character) {
		var achievements = GameWorld.GameState.player.achievements;
		if (!achievements.IsUnlocked("#achievement11")) {
			LevelUpMakeovers levelUpMakeOveris = LevelUpMakeovers.EngagementFull | LevelUpMakeovers.WeddingFull | LevelUpMakeovers.HappyEverAfterFull;
			bool unlockAchievement = (character.State.levelUpMakeovers & levelUpMakeOveris) == levelUpMakeOveris;
			if (unlockAchievement) {
				achievements.UnlockAchievement("#achievement11");
			}
		}
	}

	/// <summary>
	/// Builds one random couple as client and partner, puts them in a house, sends both to the
	/// debug location for the current hour, and adds several problems shared with the player, some
	/// with actions already taken, before adding affair data.
	/// </summary>
	protected override void CreateTestData() {
		var p1p = new CharacterCreateParameters();
		var p2p = new CharacterCreateParameters();
		p1p.FullRandom();
		p2p.FullRandom();
		var coupleMaker = new CharacterCoupleMaker();
		var couple = coupleMaker.GetCouple(p1p, p2p);
		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		var relationshipUpdater = new CharacterRelationshipUpdater();
		relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

		couple.character2.Relationships.SetLoveScore(20);

		var building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);

		var locationKey = GameDebug.locationKey;
		GameWorld.GameState.AddBuildingToKittyville(-3, -3, Vector2.one, BuildingType.PlaceOfInterest, locationKey, true);
		couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = locationKey;
		couple.character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = locationKey;

		var problemRelationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());

		var horoscopeOpinion = OpinionHelper.UpdateJudgementOpinion(couple.character1, couple.character2, problemRelationship, CharacterInfoCategory.Horoscope, -40, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem horoscopeProblem =
			couple.character1.Relationships.problems.AddNewProblem(horoscopeOpinion,
				couple.character1.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		horoscopeProblem.problemStatus = ProblemStatus.SharedWithPlayer;

		// The love score is raised between the horoscope and bad habit problems, so the two
		// problems may be recorded with different score values.
		couple.character2.Relationships.UpdateLoveScore(60);
		var badHabitOpinion = OpinionHelper.UpdateJudgementOpinion(couple.character1, couple.character2, problemRelationship, CharacterInfoCategory.BadHabit, -100, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem badHabitProblem =
			couple.character1.Relationships.problems.AddNewProblem(badHabitOpinion,
				couple.character1.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		badHabitProblem.problemOpinion.LogValueChange(-16, GameWorld.GameTime.CurrentDateTime);
		badHabitProblem.problemStatus = ProblemStatus.SharedWithPlayer;
		couple.character1.Personality.badHabitRevealed = true;
		couple.character1.Personality.goodHabitRevealed = true;
		couple.character2.Personality.badHabitRevealed = true;
		couple.character2.Personality.goodHabitRevealed = true;
		badHabitProblem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowed, -16, 1, GameWorld.GameTime.CurrentDateTime);

		var clientWorkOpinion = OpinionHelper.UpdateWorkOpinion(couple.character1, -60, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem clientWorkProblem =
			couple.character1.Relationships.problems.AddNewProblem(clientWorkOpinion,
				couple.character1.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		clientWorkProblem.problemStatus = ProblemStatus.SharedWithPlayer;

		var clientChoresOpinion = OpinionHelper.UpdateChoresOpinion(couple.character1, couple.character2, problemRelationship, -50, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem clientChoresProblem =
			couple.character1.Relationships.problems.AddNewProblem(clientChoresOpinion,
				couple.character1.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		clientChoresProblem.problemStatus = ProblemStatus.SharedWithPlayer;

		var partnerWorkOpinion = OpinionHelper.UpdateWorkOpinion(couple.character2, -60, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem partnerWorkProblem =
			couple.character2.Relationships.problems.AddNewProblem(partnerWorkOpinion,
				couple.character2.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		partnerWorkProblem.problemStatus = ProblemStatus.SharedWithPlayer;

		var partnerChoresOpinion = OpinionHelper.UpdateChoresOpinion(couple.character2, couple.character1, problemRelationship, -50, GameWorld.GameTime.CurrentDateTime);
		CharacterProblem partnerChoresProblem =
			couple.character2.Relationships.problems.AddNewProblem(partnerChoresOpinion,
				couple.character2.Relationships.loveScore, problemRelationship.level, GameWorld.GameTime.CurrentDateTime);
		partnerChoresProblem.problemStatus = ProblemStatus.SharedWithPlayer;
		partnerChoresProblem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, 1, 1, GameWorld.GameTime.CurrentDateTime);

		// Reuses the same couple maker and parameters for the affair data.
		CreateTestDataAffair(relationshipUpdater, coupleMaker, couple, p1p, p2p);
		GameDebug.SetMiniGameDifficulty();
	}
}
