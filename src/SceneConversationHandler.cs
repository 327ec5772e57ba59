/*
 * Runs the conversation side of a node-based story scene. Setup binds each node type name to a
 * handler, and each handler reads the node's "data" dictionary and the input data, then drives
 * scene characters, the choice bubble, the love meter or a popup. Handlers that finish at once
 * call GoToDefaultOutput. Handlers that wait for a held line, a choice, an animation, the love
 * meter or a popup store the node in currentStoryContext and currentNodeData, and a later callback
 * resumes from there. storyCharacterToSceneCharacterDict links names given by setSceneCharacter
 * nodes to slots of conversationCharacterArray, and most character nodes resolve through it. A
 * playStory node runs another story on a LocationConversationController and resumes the calling
 * story when that one ends.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;


public class SceneConversationHandler : SceneNodeHandler
{
	/// <summary>
	/// Invoked from ChoiceQuestionAnswered only when the answered node's name is "choiceGameSetup".
	/// It receives the bubble, that node's dataset string and the whole node data.
	/// </summary>
	public delegate void AnswerChoiceHandler (UIChoiceBubble bubble, string dataset, fsData nodeData);
	/// <summary>
	/// Called by ChoiceHandler for each option that the input data did not already hide, and only
	/// when the node has a non-empty dataset. Its return value replaces the option's display type,
	/// so it can also hide, disable or mark an option as truth or lie.
	/// </summary>
	public delegate ChoiceButtonDisplayType CheckChoiceOptionHandler (string dataset, string optionName);
	/// <summary>
	/// Lets ChoiceGameSetupHandler fill the bubble's buttons itself. Returning false, or leaving it
	/// unassigned, makes the handler fall back to one button per node output.
	/// </summary>
	public delegate bool SetupChoiceHandler (UIChoiceBubble bubble, string dataset, string stringFormat);
	public SetupChoiceHandler onChoiceSetup;
	public AnswerChoiceHandler onSetupChoiceAnswered;
	public CheckChoiceOptionHandler onCheckChoiceOption;
	/// <summary>
	/// Fired for every answered choice except "choiceGameSetup" nodes, which use
	/// onSetupChoiceAnswered instead. Personality choices fire it too.
	/// </summary>
	public System.Action onChoiceAnswered;


	/// <summary>
	/// Scene character slots. A setSceneCharacter node picks one by its "index" value, and Awake
	/// hides every slot.
	/// </summary>
	public ConversationCharacter[] conversationCharacterArray;
	public SceneLoveScoreController loveScoreController;
	public ConversationTools conversationTools;
	public UIChoiceBubble choiceBubble;
	public UIChooseStoryOutput chooseStoryOutput;
	/// <summary>
	/// Passed to IdleAtPlayer each time a story character is assigned to a slot.
	/// </summary>
	public bool charactersIdleAtPlayer;

	/// <summary>
	/// Character whose non-auto-advance animation is waiting for CharacterAnimComplete or
	/// CharacterExitAnimComplete. A second AnimateCharacter call before the callback replaces it.
	/// </summary>
	private ConversationCharacter currentConvCharacter;
	/// <summary>
	/// Non-null only while a story started by a playStory node is running. It blocks a second
	/// nested story and tells OnStoryFromNodeEnded which story to resume.
	/// </summary>
	private StoryContext callingStoryContext;
	private fsData callingNodeData;
	/// <summary>
	/// Controller whose storyName matches the calling story. Its node handlers are bound again when
	/// the nested story ends.
	/// </summary>
	private LocationConversationController currentController;
	private LocationConversationController controller;
	/// <summary>
	/// True when no controller matched the requested story and the one with an empty storyName was
	/// borrowed. Its name is cleared again afterwards.
	/// </summary>
	private bool usingBlankController;

	/// <summary>
	/// Keys are the exact "character" strings from setSceneCharacter nodes. Other nodes look up
	/// their own variable name string, so the two must match. Assigning the same key again
	/// overwrites it, and several keys may point to one slot.
	/// </summary>
	private Dictionary<string, ConversationCharacter> storyCharacterToSceneCharacterDict = new Dictionary<string, ConversationCharacter>();


	/// <summary>
	/// Hides every character slot and the choice bubble before any node runs, so a character
	/// appears only after a node activates it.
	/// </summary>
	private void Awake ()
	{
		for (int i = 0; i < conversationCharacterArray.Length; ++i) {
			SceneToolbox.SetActive(conversationCharacterArray[i].gameObject, false);
		}
		SceneToolbox.SetActive(choiceBubble.gameObject, false);
		loveScoreController.Init();
	}


	/// <summary>
	/// The base Setup runs first. Each SetNodeHandler call ties a story node type name to a method
	/// here. "choice" and "choiceSetupOptions" share ChoiceHandler.
	/// </summary>
	public override void Setup (StoryManager storyManager)
	{
		base.Setup(storyManager);

		SetNodeHandler("characterDialogue", SayDialogueHandler);
		SetNodeHandler("characterRandomDialogue", SayRandomDialogueHandler);

		SetNodeHandler("choice", ChoiceHandler);
		SetNodeHandler("choiceGameSetup", ChoiceGameSetupHandler);
		SetNodeHandler("choiceSetupOptions", ChoiceHandler);
		SetNodeHandler("choicePersonality", ChoicePersonalityHandler);
		SetNodeHandler("choiceTruthOrLieScore", ChoiceTruthOrLieScoringHandler);

		SetNodeHandler("setSceneCharacter", SetSceneCharacterHandler);
		SetNodeHandler("moveCharacterOffscreen", MoveCharacterOffscreenHandler);
		SetNodeHandler("animateCharacter", AnimateCharacterHandler);
		SetNodeHandler("animateCharacterEnter", AnimateCharacterEnterHandler);
		SetNodeHandler("animateCharacterExit", AnimateCharacterExitHandler);
		SetNodeHandler("characterFacing", CharacterFacingHandler);
		SetNodeHandler("characterHeadFacing", CharacterHeadFacingHandler);
		SetNodeHandler("playCharacterEffect", PlayCharacterEffectHandler);
		SetNodeHandler("characterEarpiece", CharacterEarpieceHandler);

		SetNodeHandler("delay", DelayHandler);

		SetNodeHandler("animateLoveMeterInOut", AnimateLoveMeterInOutHandler);
		SetNodeHandler("updateLoveScore", UpdateLoveScoreNodeHandler);

		SetNodeHandler("difficultyPopup", ShowDifficultyPopupHandler);
		SetNodeHandler("playStory", PlayStoryHandler);
	}


	/// <summary>
	/// Clears the name-to-slot mapping and the pending node. It leaves character visibility and the
	/// nested-story fields unchanged.
	/// </summary>
	public void Reset ()
	{
		storyCharacterToSceneCharacterDict.Clear();

		currentStoryContext = null;
		currentNodeData = null;
	}


	private void PlayStoryHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		// Only one level of nesting is allowed. While callingStoryContext is set, another
		// playStory node logs an error and continues past itself.
		if (callingStoryContext != null) {
			Debug.LogError("Played story is attempting to play another story. This is not supported functionality.");
			context.GoToDefaultOutput(nodeData);
			return;
		}

		// The calling node is kept in both field pairs. OnStoryFromNodeEnded uses
		// callingStoryContext/callingNodeData to resume.
		currentStoryContext = context;
		currentNodeData = nodeData;
		callingStoryContext = context;
		callingNodeData = nodeData;

		fsData dataData = nodeData.AsDictionary["data"];
		// First check if the node data specifies a story name
		string nodeDataStoryName = dataData.AsDictionary["storyName"].AsString;
		// Then see if we should override
		string storyName = string.Empty;
		// A "storyName" entry in the input data overrides the node's own name, unless it compares
		// equal to empty. Example: node "intro" with input "outro" plays "outro", while node
		// "intro" with input "" plays "intro".
		if (inputData.AsDictionary.ContainsKey("storyName")) {
			storyName = inputData.AsDictionary["storyName"].AsString;
		}
		if (ToolBox.StringCompare(storyName, string.Empty)) {
			// No story name was setup in input data so just use what was specified by the story graph
			storyName = nodeDataStoryName;
		}

		if (string.IsNullOrEmpty(storyName)) {
			// Didn't find a story name. Just go to the default output
			Debug.LogError("No story name provided for Play Story node");
			context.GoToDefaultOutput(nodeData);
			return;
		}

		// Each controller in the scene is tested for three roles: the one matching the requested
		// story, the blank one with no storyName, and the one running the current story. When
		// several match a role, the last found wins.
		LocationConversationController[] convControllers = GameObject.FindObjectsOfType<LocationConversationController>();
		controller = null;
		LocationConversationController blankController = null;

		for (int i = 0; i < convControllers.Length; ++i) {
			if (ToolBox.StringCompare(convControllers[i].storyName, storyName)) {
				controller = convControllers[i];
			}
			if (string.IsNullOrEmpty(convControllers[i].storyName)) {
				blankController = convControllers[i];
			}
			if (ToolBox.StringCompare(convControllers[i].storyName, context.StoryName)) {
				currentController = convControllers[i];
			}
		}

		// The blank controller is given the requested name for the duration of the nested story.
		if (controller == null) {
			// Didn't find a conversation controller that matched the story name, so just use the generic one
			Debug.Log("Using blank controller for Play Story node (" + storyName + ")");

			controller = blankController;
			usingBlankController = true;
			controller.storyName = storyName;
		}
		else {
			usingBlankController = false;
		}

		// Subscribing before StartStory ensures the end of the nested story is caught even if it
		// ends during start-up.
		controller.Init();
		controller.onStoryEnded += OnStoryFromNodeEnded;
		controller.StartStory();
	}


	/// <summary>
	/// Unsubscribes first so a controller reused by a later playStory node does not call back
	/// twice.
	/// </summary>
	private void OnStoryFromNodeEnded (StoryContext context)
	{
		controller.onStoryEnded -= OnStoryFromNodeEnded;
		if (usingBlankController) {
			// If we used the blank controller reset the story name so it doesn't carry over to the next Play Story node that find this controller
			controller.storyName = string.Empty;
		}
		controller = null;

		// Calls BindNodeHandlers on the calling story's controller before that story continues.
		currentController.BindNodeHandlers();

		// The calling node is copied to locals and the fields are cleared before advancing. That
		// way a playStory node reached in the resumed story is not rejected as nested.
		StoryContext storyContext = callingStoryContext;
		fsData nodeData = callingNodeData;
		callingStoryContext = null;
		callingNodeData = null;
		storyContext.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// "player" speaks as the player avatar; any other speaker must resolve to a scene character,
	/// otherwise the handler returns without advancing. The line comes from the "dialogue" resource
	/// in the speaker's voice, with story variables substituted.
	/// </summary>
	private void SayDialogueHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterVarName = dataData.AsDictionary["speaker"].AsString;

		Character character = null;
		string conversationCharId = string.Empty;
		if (ToolBox.StringCompare(characterVarName, "player")) {
			character = GameWorld.GameState.player.avatar;
			conversationCharId = "player";
		}
		else {
			ConversationCharacter convCharacter = GetConversationCharacter(characterVarName, context);
			if (convCharacter == null) {
				return;
			}
			character = convCharacter.Character;
			conversationCharId = convCharacter.nameIdentifier;
		}

		fsData linkData = context.GetResource(dataData.GetDictionaryString("dialogue"));
		if (linkData == fsData.Null) {
			context.LogError("Failed to get resource for story with id " + dataData.GetDictionaryString("dialogue"), true);
			return;
		}

		string text = GameTextNodeHandler.GetStringFromCharacterSpeechResource(linkData, character.speechVoice);
		text = context.ReplaceStoryVariablesInString(text);
		// Get character's animation name to play
		string animationName = dataData.AsDictionary["animation"].AsString;
		// Get character's bubble name to play
		string bubbleName = dataData.AsDictionary["bubble"].AsString;

		// Lines are held by default. A true "autoAdvance" clears the hold, and then the story
		// moves on as soon as the line starts.
		bool holdTextOnScreen = true;
		if (dataData.AsDictionary.ContainsKey("autoAdvance")) {
			holdTextOnScreen = !dataData.AsDictionary["autoAdvance"].AsBool;
		}
		
		// Start the conversation with new data
		conversationTools.SetTarget(gameObject);
		conversationTools.DoLine(text, conversationCharId, animationName, bubbleName, string.Empty, holdTextOnScreen);

		// A held line keeps the node pending so a later call can continue the story from it.
		if (holdTextOnScreen) {
			currentStoryContext = context;
			currentNodeData = nodeData;
		}
		else {
			context.GoToDefaultOutput(nodeData);
		}
	}


	/// <summary>
	/// Same flow as SayDialogueHandler, but the line is drawn at random from the "dialogueChoices"
	/// resource ids.
	/// </summary>
	private void SayRandomDialogueHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterVarName = dataData.AsDictionary["speaker"].AsString;

		Character character = null;
		string conversationCharId = string.Empty;
		if (ToolBox.StringCompare(characterVarName, "player")) {
			character = GameWorld.GameState.player.avatar;
			conversationCharId = "player";
		}
		else {
			ConversationCharacter convCharacter = GetConversationCharacter(characterVarName, context);
			if (convCharacter == null) {
				return;
			}
			character = convCharacter.Character;
			conversationCharId = convCharacter.nameIdentifier;
		}

		fsData dialogueChoicesData = dataData.AsDictionary["dialogueChoices"];
		if (dialogueChoicesData.AsList.Count > 0) {
			bool validDialoguePicked = false;
			// Unity's integer Random.Range excludes its maximum, so rand indexes the current list.
			// Entries with no resource are removed and the draw repeats. Example: with three ids
			// where id 1 is missing, a draw of 1 removes it and the next draw is from 0..1. The
			// loop ends on the first valid line or an empty list.
			while (!validDialoguePicked && dialogueChoicesData.AsList.Count > 0) {
				int rand = Random.Range(0, dialogueChoicesData.AsList.Count);
				fsData textData = context.GetResource(dialogueChoicesData.AsList[rand].AsString);
				if (textData == fsData.Null) {
					// Remove this entry and go around again
					dialogueChoicesData.AsList.RemoveAt(rand);
					continue;
				}

				string text = GameTextNodeHandler.GetStringFromCharacterSpeechResource(textData, character.speechVoice);
				text = context.ReplaceStoryVariablesInString(text);
				// Get character's animation name to play
				string animationName = dataData.AsDictionary["animation"].AsString;
				// Get character's bubble name to play
				string bubbleName = dataData.AsDictionary["bubble"].AsString;

				bool holdTextOnScreen = true;
				if (dataData.AsDictionary.ContainsKey("autoAdvance")) {
					holdTextOnScreen = !dataData.AsDictionary["autoAdvance"].AsBool;
				}
		
				validDialoguePicked = true;
				// Start the conversation with new data
				conversationTools.SetTarget(gameObject);
				conversationTools.DoLine(text, conversationCharId, animationName, bubbleName, string.Empty, holdTextOnScreen);

				if (holdTextOnScreen) {
					currentStoryContext = context;
					currentNodeData = nodeData;
				}
				else {
					context.GoToDefaultOutput(nodeData);
				}
			}

			// When every entry lacked a resource, only a log is written and the story does not
			// advance.
			if (!validDialoguePicked) {
				Debug.Log("No valid options set up for random dialogue node " + nodeData.AsDictionary["id"].AsString);
			}
		}
		else {
			Debug.Log("No options set up for random dialogue node " + nodeData.AsDictionary["id"].AsString);
		}
	}


	/// <summary>
	/// With no "character" key the chooser is "player". The nervous animation plays only when the
	/// name is mapped to a scene character.
	/// </summary>
	public void ChoiceHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = !dataData.AsDictionary.ContainsKey("character") ? "player" : dataData.AsDictionary["character"].AsString;
		Character character = null;
		if (ToolBox.StringCompare(characterName, "player")) {
			character = GameWorld.GameState.player.avatar;
		}
		else {
			character = CharacterNodeHandler.GetCharacter(characterName, context);
		}
		if (character == null) {
			return;
		}
		ConversationCharacter convCharacter = null;
		if (storyCharacterToSceneCharacterDict.ContainsKey(characterName)) {
			convCharacter = storyCharacterToSceneCharacterDict[characterName];
			if (convCharacter != null) {
				// Play the nervous animation
				convCharacter.Anim.Animation.Play("characterAnim_nervous_player");
			}
		}

		// Show options
		fsData headerData = context.GetResource(dataData.GetDictionaryString("header"));
		if (headerData == fsData.Null) {
			context.LogError("Failed to get resource for header with id " + dataData.GetDictionaryString("header"), true);
			return;
		}

		string headerText = GameTextNodeHandler.GetStringFromCharacterSpeechResource(headerData, character.speechVoice);
		headerText = context.ReplaceStoryVariablesInString(headerText);
		choiceBubble.Populate(headerText);

		// Non-empty only when the node has a "dataset" key. Only then is onCheckChoiceOption
		// consulted.
		string dataset = string.Empty;	// A dataset sort of meta data to use when doing specialized button population and display rules
		if (dataData.AsDictionary.ContainsKey("dataset")) {
			dataset = dataData.GetDictionaryString("dataset");
		}

		fsData options = dataData.AsDictionary["options"];
		int buttonIndex = 0;
		int totDisplayedChoices = 0;
		// Options are taken in order until every bubble button is used, so extra options are
		// dropped. Example: 5 options, 4 buttons and option 1 hidden shows options 0, 2, 3 and 4.
		for (int i = 0; i < options.AsList.Count; ++i) {
			if (totDisplayedChoices >= choiceBubble.buttons.Length) {
				break;
			}
			fsData optionData = options.AsList[i];

			string optionName = optionData.GetDictionaryString("id");

			ChoiceButtonDisplayType displayType = ChoiceButtonDisplayType.Display;

			// First determine whether this choice should be displayed
			if (inputData.AsDictionary.ContainsKey(optionName) && !inputData.AsDictionary[optionName].AsBool) {
				displayType = ChoiceButtonDisplayType.Hidden;
			}

			// Now do some custom dataset checking to override the display type
			if (displayType != ChoiceButtonDisplayType.Hidden && !string.IsNullOrEmpty(dataset) && onCheckChoiceOption != null) {
				displayType = onCheckChoiceOption(dataset, optionName);
			}

			if (displayType != ChoiceButtonDisplayType.Hidden) {
				// Get option name from data and then look that up in conversation strings and get string from appropriate character's voice
				string choiceDisplay = string.Empty;
				// The label comes from the option's "display" resource. If that resource is
				// missing, the option id is used as the label.
				fsData linkData = context.GetResource(optionData.GetDictionaryString("display"));
				if (linkData == fsData.Null) {
					context.LogError("Failed to get resource for choice with id " + optionData.GetDictionaryString("display") + ". Output name is used instead.", true);
					choiceDisplay = optionName;
				}
				else {
					choiceDisplay = GameTextNodeHandler.GetStringFromSimpleDialogueResource(linkData);
					choiceDisplay = context.ReplaceStoryVariablesInString(choiceDisplay);
				}
				
				// buttonIndex advances only for shown options, so buttons fill from slot 0 with no
				// gaps. The tag holds the option id, which ChoiceQuestionAnswered uses as the
				// output name.
				UIChoiceButton button = choiceBubble.ShowButton(buttonIndex++, choiceDisplay);
				button.tag = optionName;

				if (displayType == ChoiceButtonDisplayType.Disabled) {
					button.SetButtonEnabled(false);
				}
				else if (displayType == ChoiceButtonDisplayType.Truth) {
					button.SetAsTruthOrLie(true);
				}
				else if (displayType == ChoiceButtonDisplayType.Lie) {
					button.SetAsTruthOrLie(false);
				}

				totDisplayedChoices++;
			}
		}

		currentStoryContext = context;
		currentNodeData = nodeData;

		// Assigned after the pending node is stored, because the answer callback reads
		// currentNodeData.
		choiceBubble.QuestionAnswered = ChoiceQuestionAnswered;
	}


	/// <summary>
	/// Same flow as ChoiceHandler, but "character" and "dataset" are required keys. Button
	/// population is left to onChoiceSetup.
	/// </summary>
	public void ChoiceGameSetupHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.AsDictionary["character"].AsString;
		Character character = null;
		if (ToolBox.StringCompare(characterName, "player")) {
			character = GameWorld.GameState.player.avatar;
		}
		else {
			character = CharacterNodeHandler.GetCharacter(characterName, context);
		}
		if (character == null) {
			return;
		}
		ConversationCharacter convCharacter = null;
		if (storyCharacterToSceneCharacterDict.ContainsKey(characterName)) {
			convCharacter = storyCharacterToSceneCharacterDict[characterName];
			if (convCharacter != null) {
				// Play the nervous animation
				convCharacter.Anim.Animation.Play("characterAnim_nervous_player");
			}
		}

		// Show options
		fsData headerData = context.GetResource(dataData.GetDictionaryString("header"));
		if (headerData == fsData.Null) {
			context.LogError("Failed to get resource for header with id " + dataData.GetDictionaryString("header"), true);
			return;
		}

		string headerText = GameTextNodeHandler.GetStringFromCharacterSpeechResource(headerData, character.speechVoice);
		headerText = context.ReplaceStoryVariablesInString(headerText);
		choiceBubble.Populate(headerText);

		// Use the node data to setup the button choices completely custom (followed by animation showing choices)
		string dataset = dataData.AsDictionary["dataset"].AsString;
		string stringFormat = dataData.AsDictionary["stringFormat"].AsString;
		bool setupComplete = false;
		if (onChoiceSetup != null) {
			setupComplete = onChoiceSetup(choiceBubble, dataset, stringFormat);
		}
		// Fallback: one button per entry in the node's "outputs", labelled and tagged with the
		// output name, so any button leads to the output of the same name.
		if (!setupComplete) {
			// Fallback if they haven't assigned a button setup handler
			fsData options = nodeData.AsDictionary["outputs"];
			int buttonIndex = 0;
			for (int i = 0; i < options.AsList.Count; ++i) {
				fsData optionData = options.AsList[i];
				string optionName = optionData.GetDictionaryString("name");
				UIChoiceButton button = choiceBubble.ShowButton(buttonIndex++, optionName);
				button.tag = optionName;
			}
		}

		currentStoryContext = context;
		currentNodeData = nodeData;

		choiceBubble.QuestionAnswered = ChoiceQuestionAnswered;
	}


	/// <summary>
	/// Shows a two-way trait question about a character. The answer is scored later by
	/// PersonalityChoiceQuestionAnswered.
	/// </summary>
	public void ChoicePersonalityHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];

		string characterName = dataData.AsDictionary["speaker"].AsString;
		Character character = null;
		if (ToolBox.StringCompare(characterName, "player")) {
			character = GameWorld.GameState.player.avatar;
		}
		else {
			character = CharacterNodeHandler.GetCharacter(characterName, context);
		}
		if (character == null) {
			return;
		}
		ConversationCharacter convCharacter = null;
		if (storyCharacterToSceneCharacterDict.ContainsKey(characterName)) {
			convCharacter = storyCharacterToSceneCharacterDict[characterName];
			if (convCharacter != null) {
				// Play the nervous animation
				convCharacter.Anim.Animation.Play("characterAnim_nervous_player");
			}
		}

		// Show options
		fsData headerData = context.GetResource(dataData.GetDictionaryString("header"));
		if (headerData == fsData.Null) {
			context.LogError("Failed to get resource for header with id " + dataData.GetDictionaryString("header"), true);
			return;
		}

		string trait = dataData.GetDictionaryString("trait");
		string spriteFrameGroupA = string.Empty;
		string spriteFrameGroupB = string.Empty;

		// Each known trait picks a sprite group for choice A and one for choice B. An unknown
		// trait leaves both empty.
		if (ToolBox.StringCompare(trait, "activity")) {
			spriteFrameGroupA = "active";
			spriteFrameGroupB = "relaxed";
		}
		else if (ToolBox.StringCompare(trait, "organisation")) {
			spriteFrameGroupA = "control";
			spriteFrameGroupB = "free";
		}
		else if (ToolBox.StringCompare(trait, "social")) {
			spriteFrameGroupA = "introvert";
			spriteFrameGroupB = "extrovert";
		}
		else if (ToolBox.StringCompare(trait, "tradition")) {
			spriteFrameGroupA = "oldschool";
			spriteFrameGroupB = "experimental";
		}
		else if (ToolBox.StringCompare(trait, "spiciness")) {
			spriteFrameGroupA = "romantic";
			spriteFrameGroupB = "spicy";
		}

		string headerText = GameTextNodeHandler.GetStringFromCharacterSpeechResource(headerData, character.speechVoice);
		headerText = context.ReplaceStoryVariablesInString(headerText);
		choiceBubble.Populate(headerText);

		// Get choices from node data
		fsData choiceAData = context.GetResource(dataData.GetDictionaryString("choiceA"));
		string choiceAString = GameTextNodeHandler.GetStringFromSimpleDialogueResource(choiceAData);
		choiceAString = context.ReplaceStoryVariablesInString(choiceAString);
		// Exactly two buttons are used: slot 0 tagged "choiceA" and slot 1 tagged "choiceB". The
		// tags are also the output names taken after the answer.
		UIChoiceButton choiceAButton = choiceBubble.ShowButton(0, choiceAString);
		choiceAButton.tag = "choiceA";
		choiceAButton.SetAnswerImageSprite(spriteFrameGroupA);

		// Get option name from data and then look that up in conversation strings and get string from appropriate character's voice
		fsData choiceBData = context.GetResource(dataData.GetDictionaryString("choiceB"));
		string choiceBString = GameTextNodeHandler.GetStringFromSimpleDialogueResource(choiceBData);
		choiceBString = context.ReplaceStoryVariablesInString(choiceBString);
		UIChoiceButton choiceBButton = choiceBubble.ShowButton(1, choiceBString);
		choiceBButton.tag = "choiceB";
		choiceBButton.SetAnswerImageSprite(spriteFrameGroupB);

		currentStoryContext = context;
		currentNodeData = nodeData;

		// Uses the personality callback, so onSetupChoiceAnswered never fires for this node.
		choiceBubble.QuestionAnswered = PersonalityChoiceQuestionAnswered;
	}


	public void ChoiceTruthOrLieScoringHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		int lieScore = (int)dataData.AsDictionary["lieScore"].AsInt64;
		int score = (int)inputData.AsDictionary["score"].AsInt64;
		// Clamp the score between -2 and lie score
		if (lieScore < 0) {
			// For a negative lieScore the clamp range is lieScore to 2 instead. Example: lieScore
			// 1 with score 3 clamps to 1, which equals lieScore, so the story takes "truth"
			// without asking. Score -1 stays -1 and the question is shown.
			score = Mathf.Clamp(score, lieScore, 2);
		}
		else {
			score = Mathf.Clamp(score, -2, lieScore);
		}
		// Check if it is time to tell the truth
		if (score == lieScore) {
			// Tell the truth!
			context.GoToNamedOutput(nodeData, "truth");
		}
		else {
			// Clamp the score between -2 and 2
			score = Mathf.Clamp(score, -2, 2);

			// The chooser and nervous animation are resolved as in the other choice handlers, and
			// only when the question is actually shown.
			string characterName = dataData.AsDictionary["speaker"].AsString;
			Character character = null;
			if (ToolBox.StringCompare(characterName, "player")) {
				character = GameWorld.GameState.player.avatar;
			}
			else {
				character = CharacterNodeHandler.GetCharacter(characterName, context);
			}
			if (character == null) {
				return;
			}
			ConversationCharacter convCharacter = null;
			if (storyCharacterToSceneCharacterDict.ContainsKey(characterName)) {
				convCharacter = storyCharacterToSceneCharacterDict[characterName];
				if (convCharacter != null) {
					// Play the nervous animation
					convCharacter.Anim.Animation.Play("characterAnim_nervous_player");
				}
			}

			// Shall I tell the truth or a lie?
			string headerText = GameText.Hardcoded("Shall I tell them the truth?");
			choiceBubble.Populate(headerText);

			// The truth button shows the reaction for the clamped score, and the lie button the
			// reaction for lieScore. The buttons are tagged "truth" and "lie", which
			// ChoiceQuestionAnswered uses as output names.
			UIChoiceButton truthButton = AddButtonForScore(score, 0);
			truthButton.tag = "truth";
			truthButton.SetAsTruthOrLie(true);

			UIChoiceButton lieButton = AddButtonForScore(lieScore, 1);
			lieButton.tag = "lie";
			lieButton.SetAsTruthOrLie(false);

			currentStoryContext = context;
			currentNodeData = nodeData;

			choiceBubble.QuestionAnswered = ChoiceQuestionAnswered;

			// The tutorial message is requested each time this question is shown.
			Top.Instance.ShowTutorialMessage("#tutTruthOrLie1");
		}
	}


	/// <summary>
	/// Maps a score of -2..2 to a reaction label and sprite frame. Any other value leaves both as
	/// empty strings. The caller sets the tag on the returned button.
	/// </summary>
	UIChoiceButton AddButtonForScore (int score, int buttonIndex)
	{
		// Based on the score and answer state show a certain emotion
		// Check the score range and show different response text
		string choiceAString = string.Empty;
		string spriteFrameName = string.Empty;
		switch (score) {
		case 2:
			choiceAString = GameText.Hardcoded("I love it!");
			spriteFrameName = "happy_2";
			break;
		case 1:
			choiceAString = GameText.Hardcoded("I like it!");
			spriteFrameName = "happy_1";
			break;
		case 0:
			choiceAString = GameText.Hardcoded("Meh...");
			spriteFrameName = "neutral";
			break;
		case -1:
			choiceAString = GameText.Hardcoded("I dislike it!");
			spriteFrameName = "angry_1";
			break;
		case -2:
			choiceAString = GameText.Hardcoded("I hate it!");
			spriteFrameName = "angry_2";
			break;
		}
		UIChoiceButton button = choiceBubble.ShowButton(buttonIndex, choiceAString);
		button.SetAnswerImageSprite(spriteFrameName);
		return button;
	}


	/// <summary>
	/// Shows only a header and makes the answer follow the chosen button's tag, so the caller
	/// supplies the buttons and their tags.
	/// </summary>
	public void CustomChoiceHandler (StoryContext context, fsData nodeData, string title)
	{
		choiceBubble.Populate(title);

		currentStoryContext = context;
		currentNodeData = nodeData;

		choiceBubble.QuestionAnswered = ChoiceQuestionAnswered;
	}


	// This can be used to forcefully skip a choice node.
	public void ForceCurrentNodeOutput (string outputName)
	{
		// Acts only while a node is pending. It hides a visible bubble, then leaves the node
		// through the given output.
		if (currentStoryContext != null && currentNodeData != null) {
			if (choiceBubble.gameObject.activeSelf) {
				choiceBubble.Hide ();
			}
			currentStoryContext.GoToNamedOutput (currentNodeData, outputName);
		}
	}


	/// <summary>
	/// The "index" value is used directly as the slot in conversationCharacterArray.
	/// </summary>
	private void SetSceneCharacterHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.GetDictionaryString("character");
		int index = (int)dataData.AsDictionary["index"].AsInt64;

		// Get the character
		Character character = CharacterNodeHandler.GetCharacter(characterName, context);
		if (character == null) {
			context.LogError("No character with the name " + characterName + " could be found.", true);
			return;
		}

		// Assign the character to the specified index, refresh the character visuals and position the character gameobject
		conversationCharacterArray[index].Visuals.character = character;
		conversationCharacterArray[index].Visuals.GenerateCharacter();
		conversationCharacterArray[index].Animator.IdleAtPlayer(charactersIdleAtPlayer);
		storyCharacterToSceneCharacterDict[characterName] = conversationCharacterArray[index];

		SceneToolbox.SetActive(conversationCharacterArray[index].gameObject, true);

		context.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// Advances the story even when the character is not mapped; MoveCharacterOffscreen ignores
	/// null.
	/// </summary>
	private void MoveCharacterOffscreenHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.GetDictionaryString("character");

		ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);
		MoveCharacterOffscreen(convCharacter);

		context.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// Turns off idle variation so it does not restart, plays the offscreen clip and deactivates
	/// the character.
	/// </summary>
	private void MoveCharacterOffscreen (ConversationCharacter convCharacter)
	{
		if (convCharacter != null) {
			convCharacter.Animator.varyIdleAnimation = false;
			convCharacter.Anim.Player.Play("characterAnim_offscreen", AnimationDirection.Forward);
			SceneToolbox.SetActive(convCharacter.gameObject, false);
		}
	}


	private void AnimateCharacterHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];

		string animationName = dataData.AsDictionary["animation"].AsString;

		AnimateCharacter(context, nodeData, animationName, false);
	}


	/// <summary>
	/// With a "mood", the mood picks an enter prefix; "normal" and unknown moods both use the plain
	/// prefix. Example: "sad" on a background character gives "enter_location_sad_back". Without a
	/// mood, the "animation" value is used.
	/// </summary>
	private void AnimateCharacterEnterHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];

		// Check the node data for mood setting
		if (dataData.AsDictionary.ContainsKey("mood")) {
			string mood = dataData.AsDictionary["mood"].AsString;
			string animationName = string.Empty;

			switch (mood) {
			case "happy":
				{
					animationName = "enter_location_happy_";
					break;
				}
			case "ecstatic":
				{
					animationName = "enter_location_ecstatic_";
					break;
				}
			case "sad":
				{
					animationName = "enter_location_sad_";
					break;
				}
			case "irritated":
				{
					animationName = "enter_location_irritated_";
					break;
				}
			case "worried":
				{
					animationName = "enter_location_worried_";
					break;
				}
			case "distraught":
				{
					animationName = "enter_location_distraught_";
					break;
				}
			case "normal":
				animationName = "enter_location_";
				break;
			default:
				animationName = "enter_location_";
				break;
			}

			// Get the scene character so we can determine if we should use the front or back animation
			string characterName = dataData.GetDictionaryString("character");
			ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);
			// If the character is not mapped, nothing plays and this handler does not advance the
			// story.
			if (convCharacter != null) {
				if (convCharacter.isForegroundCharacter) {
					animationName += "front";
				}
				else {
					animationName += "back";
				}
				AnimateCharacter(context, nodeData, animationName, false);
			}
		}
		else {
			AnimateCharacterHandler(context, nodeData, inputData);
		}
	}


	/// <summary>
	/// Mirrors AnimateCharacterEnterHandler with exit prefixes. It passes isExitAnim so the
	/// character is moved offscreen once the clip finishes.
	/// </summary>
	private void AnimateCharacterExitHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		// Check the node data for mood setting
		if (dataData.AsDictionary.ContainsKey("mood")) {
			string mood = dataData.AsDictionary["mood"].AsString;
			string animationName = string.Empty;

			switch (mood) {
			case "happy":
				{
					animationName = "exit_location_happy_";
					break;
				}
			case "ecstatic":
				{
					animationName = "exit_location_ecstatic_";
					break;
				}
			case "sad":
				{
					animationName = "exit_location_sad_";
					break;
				}
			case "irritated":
				{
					animationName = "exit_location_irritated_";
					break;
				}
			case "worried":
				{
					animationName = "exit_location_worried_";
					break;
				}
			case "distraught":
				{
					animationName = "exit_location_distraught_";
					break;
				}
			case "normal":
				animationName = "exit_location_";
				break;
			default:
				animationName = "exit_location_";
				break;
			}
			// Get the scene character so we can determine if we should use the front or back animation
			string characterName = dataData.GetDictionaryString("character");
			ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);
			if (convCharacter != null) {
				if (convCharacter.isForegroundCharacter) {
					animationName += "front";
				}
				else {
					animationName += "back";
				}
				AnimateCharacter(context, nodeData, animationName, true);
			}
		}
		else {
			string animationName = dataData.AsDictionary["animation"].AsString;
			AnimateCharacter(context, nodeData, animationName, true);
		}
	}


	/// <summary>
	/// Activates the character and plays the clip named "characterAnim_" plus animName.
	/// "autoAdvance" is read without a key check, so every animate node needs it.
	/// </summary>
	private void AnimateCharacter (StoryContext context, fsData nodeData, string animName, bool isExitAnim)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.GetDictionaryString("character");
		ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);
		if (convCharacter != null) {
			SceneToolbox.SetActive(convCharacter.gameObject, true);

			string animClipName = "characterAnim_" + animName;

			currentConvCharacter = convCharacter;       
			bool autoAdvance = dataData.AsDictionary["autoAdvance"].AsBool;

			convCharacter.Animator.varyIdleAnimation = false;

			// Auto-advance moves the story on at once. An exit clip still hides the character
			// through its own completion lambda, and a non-exit clip sets
			// enableAnimComponentOnComplete instead.
			if (autoAdvance) {
				// Don't wait for the animation to finish, just move on immediately to the next node
				if (isExitAnim) {
					convCharacter.Anim.Player.Play(animClipName, AnimationDirection.Forward, delegate (string clipName) {
						MoveCharacterOffscreen(convCharacter);
					});
				}
				else {
					convCharacter.Anim.Player.Play(animClipName, AnimationDirection.Forward);
					convCharacter.Anim.Player.enableAnimComponentOnComplete = true;
				}
				context.GoToDefaultOutput(nodeData);
			}
			else {
				// Store context details to use for going to the next node after the animation completes
				currentStoryContext = context;
				currentNodeData = nodeData;
				
				if (isExitAnim) {
					convCharacter.Anim.Player.Play(animClipName, AnimationDirection.Forward, CharacterExitAnimComplete);
				}
				else {
					convCharacter.Anim.Player.Play(animClipName, AnimationDirection.Forward, CharacterAnimComplete);
				}
			}
		}
		else {
			// A missing character is logged but does not stall the story.
			context.LogError("The character named " + characterName + " has not been assigned to the scene.", false);
			context.GoToDefaultOutput(nodeData);
		}
	}


	/// <summary>
	/// Re-enables the Animation component if it is off, clears the waiting character, then resumes
	/// the pending node.
	/// </summary>
	private void CharacterAnimComplete (string clipName)
	{
		if (!currentConvCharacter.Anim.Animation.enabled) {
			currentConvCharacter.Anim.Animation.enabled = true;
		}
		currentConvCharacter = null;
		// Animation has finished, so move on to the next node
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}


	/// <summary>
	/// Hides the finished exit character before resuming, so it does not stay on screen.
	/// </summary>
	private void CharacterExitAnimComplete (string clipName)
	{
		MoveCharacterOffscreen(currentConvCharacter);
		currentConvCharacter = null;
		// Animation has finished, so move on to the next node
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}


	/// <summary>
	/// Sets facing by the sign of the body's x scale while keeping its size. Example: x scale 1.5
	/// with faceLeft becomes -1.5.
	/// </summary>
	private void CharacterFacingHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.GetDictionaryString("character");
		ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);

		bool faceLeft = dataData.AsDictionary["faceLeft"].AsBool;
		float dir = faceLeft ? -1 : 1;

		if (convCharacter == null) {
			context.LogError("The character named " + characterName + " has not been assigned to the scene.", false);
			context.GoToDefaultOutput(nodeData);
			return;
		}

		// Body flip
		convCharacter.transform.localScale = new Vector3(Mathf.Abs(convCharacter.transform.localScale.x) * dir, convCharacter.transform.localScale.y, convCharacter.transform.localScale.z);

		// If player is leaving the bar, book or home we need to move the character sprite local position offsetX as well
		if (convCharacter.isForegroundCharacter == false) {
			Vector3 tempPos = convCharacter.transform.localPosition;
			float oppositeDir = dir * -1;
			tempPos.x = Mathf.Abs(tempPos.x) * oppositeDir;
			convCharacter.transform.localPosition = tempPos;
		}

		context.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// Flips only the head, found by a fixed child path. A missing head is skipped, but the node
	/// still advances.
	/// </summary>
	private void CharacterHeadFacingHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.GetDictionaryString("character");
		ConversationCharacter convCharacter = GetConversationCharacter(characterName, context);

		bool faceLeft = dataData.AsDictionary["faceLeft"].AsBool;
		float dir = faceLeft ? -1 : 1;

		if (convCharacter == null) {
			context.LogError("The character named " + characterName + " has not been assigned to the scene.", false);
			context.GoToDefaultOutput(nodeData);
			return;
		}

		Vector3 convCharacterScale = convCharacter.transform.localScale;
		// The head's scale is relative to the body, so a mirrored body inverts dir. Example: body
		// x -1 with faceLeft gives head x positive, and the combined result faces left.
		if (convCharacterScale.x < 0) {
			dir *= -1;
		}

		string headTransformName = "Animation/BodyPIVOT/BodySprites/Neck/HeadPIVOT";
		Transform headTransform = convCharacter.transform.Find(headTransformName);

		// Head flip
		if (headTransform != null) {
			headTransform.localScale = new Vector3(Mathf.Abs(headTransform.localScale.x) * dir, headTransform.localScale.y, headTransform.localScale.z);
		}

		context.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// Waits the node's "seconds" through CoroutineUtils, then advances from the captured context
	/// and node rather than from the pending fields.
	/// </summary>
	public void DelayHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];

		float delay = (float)dataData.AsDictionary["seconds"].AsDouble;
		CoroutineUtils.AfterGameSecondsCoroutine(delay, () => {
			context.GoToDefaultOutput(nodeData);
		});
	}


	private void AnimateLoveMeterInOutHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];

		// Get the associated character
		string characterName = dataData.AsDictionary["character"].AsString;
		ConversationCharacter character = GetConversationCharacter(characterName, context);
		if (character == null) {
			return;
		}

		bool slideIn = dataData.AsDictionary["slideIn"].AsBool;
		bool autoAdvance = dataData.AsDictionary["autoAdvance"].AsBool;

		System.Action onCompleteAction = null;

		// Without auto-advance, ContinueAfterLoveMeterAnimation is the completion action and the
		// node stays pending. With auto-advance, the action is null and the story moves on right
		// after the animation starts.
		if (!autoAdvance) {
			onCompleteAction = ContinueAfterLoveMeterAnimation;

			// Store context details to use for going to the next node after the animation completes
			currentStoryContext = context;
			currentNodeData = nodeData;
		}

		if (slideIn) {
			loveScoreController.AnimateLoveMeterOnscreen(character, onCompleteAction);
		}
		else {
			loveScoreController.AnimateLoveMeterOffscreen(character, onCompleteAction);
		}

		if (autoAdvance) {
			context.GoToDefaultOutput(nodeData);
		}
	}


	/// <summary>
	/// The amount comes from the input data and the effects come from the node data. The story
	/// always waits for the score animation to finish.
	/// </summary>
	private void UpdateLoveScoreNodeHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.AsDictionary["character"].AsString;
		ConversationCharacter character = GetConversationCharacter(characterName, context);
		if (character == null) {
			return;
		}

		int amount = (int)inputData.AsDictionary["amount"].AsInt64;
		string effects = dataData.GetDictionaryString("effects");

		// Store context details to use for going to the next node after the animation completes
		currentStoryContext = context;
		currentNodeData = nodeData;

		loveScoreController.AnimateLoveScoreUpdate(character, amount, effects, ContinueAfterLoveMeterAnimation);
	}


	/// <summary>
	/// Plays the node's effects on the character and advances at once.
	/// </summary>
	private void PlayCharacterEffectHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		string characterName = dataData.AsDictionary["character"].AsString;
		ConversationCharacter effectCharacter = GetConversationCharacter(characterName, context);
		if (effectCharacter == null) {
			return;
		}

		string effects = dataData.GetDictionaryString("effects");

		loveScoreController.PlayEffect(effectCharacter, effects);

		context.GoToDefaultOutput(nodeData);
	}


	private void CharacterEarpieceHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData dataData = nodeData.AsDictionary["data"];
		// Get the associated character
		string characterName = dataData.AsDictionary["character"].AsString;
		ConversationCharacter character = GetConversationCharacter(characterName, context);
		if (character == null) {
			return;
		}
		// Only a character whose nameIdentifier is "client" plays the earpiece; any other
		// character only logs a warning. The story advances in both cases.
		if (ToolBox.StringCompare(character.nameIdentifier, "client")) {
			conversationTools.clientEarpiece.Play();
		}
		else {
			Debug.LogWarning("Trying to play earpiece animation for invalid character - " + characterName);
		}

		context.GoToDefaultOutput(nodeData);
	}


	/// <summary>
	/// Shared continuation for the love meter handlers; it resumes from the pending node.
	/// </summary>
	private void ContinueAfterLoveMeterAnimation ()
	{
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}


	private void ShowDifficultyPopupHandler (StoryContext context, fsData nodeData, fsData inputData)
	{
		// The node is stored before the character lookup. If the lookup fails, the handler returns
		// with the node pending and the popup not shown.
		currentStoryContext = context;
		currentNodeData = nodeData;

		fsData data = nodeData.AsDictionary["data"].AsDictionary["character"];
		Character character = CharacterNodeHandler.GetCharacter(data.AsString, context);
		if (character == null) {
			return;
		}
		UIDifficultyPopup.ScreenPosition screenPosition = UIDifficultyPopup.ScreenPosition.Center;
		Top.Instance.difficultyPopup.Populate(character, screenPosition, true);
		Top.Instance.difficultyPopup.onDisappeared = OnDifficultyPopupDisappeared;
	}


	private void OnDifficultyPopupDisappeared ()
	{
		// Unhooks itself first so a later popup cannot resume this node again.
		Top.Instance.difficultyPopup.onDisappeared = null;

		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}


	/// <summary>
	/// Linear search over every slot, including inactive ones, by character ID. It returns the
	/// first match or null.
	/// </summary>
	public ConversationCharacter GetConversationCharacter (int characterId)
	{
		for (int i = 0; i < conversationCharacterArray.Length; ++i) {
			if (conversationCharacterArray[i].Character.GetCharacterID() == characterId) {
				return conversationCharacterArray[i];
			}
		}
		return null;
	}


	/// <summary>
	/// Requires the story variable to exist and hold a non-empty "value", and logs an error
	/// otherwise. The slot itself is looked up by the variable name, not by that value. An unmapped
	/// name returns null without logging.
	/// </summary>
	private ConversationCharacter GetConversationCharacter (string characterVarName, StoryContext context)
	{
		if (CharacterNodeHandler.IsNull(characterVarName)) {
			return null;
		}

		fsData characterNameData = context.GetVariable(characterVarName);
		if (characterNameData == fsData.Null) {
			context.LogError("No character variable with the name " + characterVarName + " exists. Check the story.", true);
			return null;
		}

		string characterName = characterNameData.AsDictionary["value"].AsString;
		if (string.IsNullOrEmpty(characterName)) {
			context.LogError("Character variable named + " + characterVarName + " has an empty reference. Make sure the character variable has been set.", true);
			return null;
		}

		if (storyCharacterToSceneCharacterDict.ContainsKey(characterVarName)) {
			return storyCharacterToSceneCharacterDict[characterVarName];
		}

		return null;
	}




	/// <summary>
	/// Leaves the pending node through the output named "default".
	/// </summary>
	private void NextLine ()
	{
		currentStoryContext.GoToNamedOutput(currentNodeData, "default");
	}


	private void ChoiceQuestionAnswered ()
	{
		string nodeName = currentNodeData.GetDictionaryString("name");
		// The node's "name" selects which delegate fires. Only "choiceGameSetup" nodes reach
		// onSetupChoiceAnswered, with the dataset from their data.
		if (ToolBox.StringCompare(nodeName, "choiceGameSetup")) {
			// Fire off delegate
			if (onSetupChoiceAnswered != null) {
				string dataset = currentNodeData.AsDictionary["data"].GetDictionaryString("dataset");
				onSetupChoiceAnswered(choiceBubble, dataset, currentNodeData);
			}
		}
		else {
			if (onChoiceAnswered != null) {
				onChoiceAnswered();
			}
		}

		// The chosen button's tag, cast to string, names the output. The earpiece plays for every
		// answer except "lie", and only when one is assigned.
		string nextOutputName = (string)choiceBubble.chosenButton.tag;
		if (conversationTools.clientEarpiece != null && !ToolBox.StringCompare(nextOutputName, "lie")) {
			conversationTools.clientEarpiece.Play();
		}

		currentStoryContext.GoToNamedOutput(currentNodeData, nextOutputName);
	}


	/// <summary>
	/// Fires onChoiceAnswered and the earpiece, then scores the answer against the subject
	/// character's personality. If the subject cannot be found, it returns before advancing.
	/// </summary>
	private void PersonalityChoiceQuestionAnswered ()
	{
		if (onChoiceAnswered != null) {
			onChoiceAnswered();
		}

		if (conversationTools.clientEarpiece != null) {
			conversationTools.clientEarpiece.Play();
		}

		fsData dataData = currentNodeData.AsDictionary["data"];
		string subject = dataData.AsDictionary["subject"].AsString;		
		Character character = CharacterNodeHandler.GetCharacter(subject, currentStoryContext);
		if (character == null) {
			return;
		}

		// True when the first button, choice A, was picked.
		bool playerChoice = ToolBox.StringCompare((string)choiceBubble.chosenButton.tag, "choiceA");

		string trait = dataData.GetDictionaryString("trait");
		bool correct = false;
		// An answer is correct when choice A meets a true trait flag or choice B meets a false
		// one. Example: trait "social" with pIntro true makes choiceA correct and choiceB wrong.
		// An unknown trait is always scored false.
		if (ToolBox.StringCompare(trait, "activity")) {
			correct = (playerChoice && character.Personality.pActive || !playerChoice && !character.Personality.pActive);
		}
		else if (ToolBox.StringCompare(trait, "organisation")) {
			correct = (playerChoice && character.Personality.pControl || !playerChoice && !character.Personality.pControl);
		}
		else if (ToolBox.StringCompare(trait, "social")) {
			correct = (playerChoice && character.Personality.pIntro || !playerChoice && !character.Personality.pIntro);
		}
		else if (ToolBox.StringCompare(trait, "tradition")) {
			correct = (playerChoice && character.Personality.pOld || !playerChoice && !character.Personality.pOld);
		}
		else if (ToolBox.StringCompare(trait, "spiciness")) {
			correct = (playerChoice && character.Personality.pRom || !playerChoice && !character.Personality.pRom);
		}

		// The result is stored as the node's "correct" output variable before the story follows
		// the "choiceA" or "choiceB" output.
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "correct", StoryVariableHelper.boolString, new fsData(correct));

		currentStoryContext.GoToNamedOutput(currentNodeData, (string)choiceBubble.chosenButton.tag);
	}
}
