/*
 * Runs a customer feedback minigame from story nodes. Init finds or loads the game object, wires
 * its three callbacks to this controller, hides it and keeps three random topics. Story nodes then
 * start the game, pick topics, run rounds, reveal results and branch on the outcome. Nodes that
 * wait on the game store the story context and node data, so the callbacks can later choose that
 * node's output. Node names this class does not handle are passed to the parent
 * NPCLocationChatController.
 */
using UnityEngine;

public class CustomerFeedbackController : NPCPanicConversationController {
	CustomerFeedbackGame customerFeedbackGame;

	int difficultyLevel = 1;
	BetterList<string> topicList = new BetterList<string> ();
	string currentTopic;
	bool roundCorrect;

	public override void Init ()
	{
		base.Init ();

		customerFeedbackGame = GetComponentInChildren<CustomerFeedbackGame> ();
		if (customerFeedbackGame == null) {
			GameObject loadedGame = LoadDynamicSceneObject ("Customer Feedback Game");
			if (loadedGame != null) {
				customerFeedbackGame = loadedGame.GetComponent<CustomerFeedbackGame> ();
			} else {
				Debug.LogError ("Failed to load customer feedback game.");
			}
		}

		if (customerFeedbackGame != null) {
			customerFeedbackGame.onRoundComplete = OnGameRoundComplete;
			customerFeedbackGame.onResultsPrepared = OnGameResultsPrepared;
			customerFeedbackGame.onResultRevealed = OnGameResultRevealed;
			// The game object starts hidden after its callbacks are wired.
			SceneToolbox.SetActive (customerFeedbackGame.gameObject, false);
		}

		MiniGameHelper.SetCharacterAsClient ();
		difficultyLevel = MiniGameHelper.GetDifficulty ();

		// Setup the topic list.
		topicList.Clear ();
		topicList.Add ("hygiene");
		topicList.Add ("facilities");
		topicList.Add ("staff");
		topicList.Add ("fun");
		topicList.Add ("size");
		topicList.Add ("recommend");
		topicList.Add ("suggestion");
		// Shuffling and then popping down to three keeps three random topics out of the seven.
		ToolBox.Shuffle (topicList);
		while (topicList.Count > 3) {
			topicList.Pop ();
		}
	}

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		string nodeName = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");
		// Stored so that OnGameRoundComplete, OnGameResultsPrepared and OnGameResultRevealed can
		// advance this same node later.
		currentStoryContext = context;
		currentNodeData = nodeData;

		if (ToolBox.StringCompare (nodeName, "Start Game")) {
			customerFeedbackGame.Populate (difficultyLevel);
			context.GoToDefaultOutput (nodeData);
		} else if (ToolBox.StringCompare (nodeName, "Choose Topic")) {
			// Pop takes from the end of the shuffled list, and the topic name is also used as the
			// output name, so the story needs one output per topic. After three "Choose Topic"
			// nodes the list is empty and "Is Game Finished" answers "yes".
			currentTopic = topicList.Pop ();
			context.GoToNamedOutput (nodeData, currentTopic);
		} else if (ToolBox.StringCompare (nodeName, "Do Next Round")) {
			// No output is chosen here; the story waits until the game calls OnGameRoundComplete.
			customerFeedbackGame.NextRound (currentTopic);
		} else if (ToolBox.StringCompare (nodeName, "Is Game Finished")) {
			if (topicList.Count == 0) {
				context.GoToNamedOutput (nodeData, "yes");
			} else {
				context.GoToNamedOutput (nodeData, "no");
			}
		} else if (ToolBox.StringCompare (nodeName, "Prepare Results")) {
			// The story waits here until OnGameResultsPrepared moves it on.
			customerFeedbackGame.StartResultsReveal ();
		} else if (ToolBox.StringCompare (nodeName, "Show Next Result")) {
			// OnGameResultRevealed later picks the output named after the revealed topic.
			customerFeedbackGame.RevealNextResult ();
		} else if (ToolBox.StringCompare (nodeName, "Hide Current Envelope")) {
			customerFeedbackGame.HideCurrentEnvelope ();
			context.GoToDefaultOutput (nodeData);
		} else if (ToolBox.StringCompare (nodeName, "Is Round Correct")) {
			// Reports roundCorrect, as last set by OnGameResultRevealed, as the node's "result"
			// output, then returns through the call stack instead of following an output.
			StoryVariableHelper.MakeNodeOutputVariable (nodeData, "result", StoryVariableHelper.boolString, new FullSerializer.fsData (roundCorrect));
			context.PopCallStack ();
		} else if (ToolBox.StringCompare (nodeName, "Finished Results")) {
			if (customerFeedbackGame.feedbackBar.FinishedResults) {
				SceneToolbox.SetActive (customerFeedbackGame.gameObject, false);
				context.GoToNamedOutput (nodeData, "yes");
			} else {
				context.GoToNamedOutput (nodeData, "no");
			}
		} else if (ToolBox.StringCompare (nodeName, "Game Success")) {
			// Either a win or a jackpot counts as success and records the minigame at the current
			// difficulty.
			if (customerFeedbackGame.feedbackBar.WinResult || customerFeedbackGame.feedbackBar.JackpotResult) {
				GameWorld.GameState.player.miniGameTracking.AddMiniGame (GameWorld.GameState, "custFeed", MiniGameHelper.GetDifficulty ());
				context.GoToNamedOutput (nodeData, "yes");
			} else {
				context.GoToNamedOutput (nodeData, "no");
			}
		} else {
			NPCLocationChatController chatController = GetComponentInParent<NPCLocationChatController> ();
			chatController.ControllerPrototypeNodeHandler (context, nodeData, inputData);
		}
	}

	void OnGameRoundComplete ()
	{
		currentStoryContext.GoToDefaultOutput (currentNodeData);
	}

	void OnGameResultsPrepared ()
	{
		currentStoryContext.GoToDefaultOutput (currentNodeData);
	}

	void OnGameResultRevealed (string topic, bool isCorrect)
	{
		// Saved before the story moves on, so a following "Is Round Correct" node can report it.
		roundCorrect = isCorrect;
		currentStoryContext.GoToNamedOutput (currentNodeData, topic);
	}
}
