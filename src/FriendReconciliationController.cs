/*
 * Runs a reconciliation conversation between the client and another character around a fruit
 * machine mini-game. Init builds the topic list from the mini-game difficulty and subscribes to
 * the machine's completion event. PrototypeNodeHandler stores the current story context and node,
 * so that OnGameComplete, which fires later, can record the outcome and resume the story from the
 * same node. OnStoryEnded reads the story's becameFriends variable, updates the relationship and
 * mini-game tracking on success, removes the matching pending event and leaves for the town scene.
 */
using UnityEngine;

public class FriendReconciliationController : LocationConversationController {
	public FruitMachine fruitMachine;

	private int gameRound;
	/// <summary>
	/// Set by OnGameComplete and read by the Get Topic node; it stays null until a game has
	/// finished.
	/// </summary>
	private string currentTopic;
	private BetterList<string> topicsList = new BetterList<string>();
	/// <summary>
	/// Replaced in Init by the mini-game difficulty; it decides how many topics go into the
	/// machine.
	/// </summary>
	private int difficulty = 1;

	public override void Init() {
		base.Init();
		MiniGameHelper.SetCharacterAsOtherCharacter();
		difficulty = MiniGameHelper.GetDifficulty();
		// Four base topics. Difficulty 2 adds weather, for five topics; difficulty 3 adds weather
		// and adventure, for six.
		topicsList.Add("car");
		topicsList.Add("house");
		topicsList.Add("work");
		topicsList.Add("animal");
		if (difficulty >= 2) {
			topicsList.Add("weather");
		}
		if (difficulty == 3) {
			topicsList.Add("adventure");
		}
		// Init appends topics and adds this handler on every call, so it is meant to run once per
		// scene.
		fruitMachine.onGameComplete += OnGameComplete;
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend) {
		base.SetupScriptingVariables(storyContext, client, friend);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData) {
		// Stored so that OnGameComplete, which the fruit machine raises later, continues from the
		// node that started the game.
		currentStoryContext = context;
		currentNodeData = nodeData;
		// The raw node-name value, passed to the generic output chooser for nodes not handled
		// here.
		FullSerializer.fsData baseData = nodeData.AsDictionary["data"].AsDictionary["node name"];
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(nodeName, "Play Game")) {
			gameRound++;
			// The story does not advance here; it waits until the machine raises onGameComplete.
			fruitMachine.Populate(topicsList, difficulty, FruitMachineMode.FunTimes);
		}
		else if (ToolBox.StringCompare(nodeName, "Get Topic")) {
			// Branches on the output whose name equals the last game's topic, so topic strings
			// must match the node's output names.
			context.GoToNamedOutput(nodeData, currentTopic);
		}
		else {
			conversationHandler.chooseStoryOutput.Setup("Prototype", baseData.AsString, context, nodeData);
		}
	}

	private void OnGameComplete(string topic, bool success) {
		currentTopic = topic;
		// The result is published as a node output variable before the story moves on, so later
		// nodes can read it.
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "success", StoryVariableHelper.boolString, new FullSerializer.fsData(success));
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	protected override void OnStoryEnded(StoryContext context) {
		// The story must define becameFriends as a dictionary holding a boolean under "value".
		bool becameFriends = context.GetVariable("becameFriends").AsDictionary["value"].AsBool;

		if (becameFriends) {
			var relationshipUpdater = new CharacterRelationshipUpdater();
			relationshipUpdater.MakeFriends(GameWorld.GameState, GameWorld.GameState.client, GameWorld.GameState.otherCharacter, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "funFruit", MiniGameHelper.GetDifficulty());
		}

		base.OnStoryEnded(context);

		// Removes only the first FriendsReconciliation event for this client and other character;
		// the break stops the loop before indices shift after RemoveAt.
		for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++) {
			if (GameWorld.GameState.gameSimulation.playerEventList[i].eventType == PlayerEventType.FriendsReconciliation &&
			    GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID == GameWorld.GameState.client.GetCharacterID() &&
			    GameWorld.GameState.gameSimulation.playerEventList[i].otherCharacterID == GameWorld.GameState.otherCharacter.GetCharacterID()) {
				GameWorld.GameState.gameSimulation.playerEventList.RemoveAt(i);
				break;
			}
		}
		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene("Kittyville", true);
	}

	/// <summary>
	/// Builds two randomly generated couples, each in its own house, makes the first client and the
	/// second couple's first character enemies, and places the client at the debug location for the
	/// current hour.
	/// </summary>
	protected override void CreateTestData() {
		var p1p = new CharacterCreateParameters();
		var p2p = new CharacterCreateParameters();
		p1p.FullRandom();
		p2p.FullRandom();
		var coupleMaker = new CharacterCoupleMaker();
		var couple = coupleMaker.GetCouple(p1p, p2p);
		GameWorld.GameState.client = couple.character1;

		var relationshipUpdater = new CharacterRelationshipUpdater();
		relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		var building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);

		// Reuses the same parameter objects as the first couple.
		var couple2 = coupleMaker.GetCouple(p1p, p2p);
		relationshipUpdater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		var building2 = GameWorld.GameState.AddBuildingToKittyville(8, 8, new Vector2(1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding(couple2, building2);
		GameWorld.GameState.otherCharacter = couple2.character1;
		relationshipUpdater.MakeEnemies(GameWorld.GameState, couple.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

		couple.character2.Relationships.SetLoveScore(20);

		GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);
		var scheduleActivityL = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		scheduleActivityL.location = GameDebug.locationKey;
		GameDebug.SetMiniGameDifficulty();
	}
}
