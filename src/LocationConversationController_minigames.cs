/*
 * Conversation controllers that run minigames from story graph nodes: a combination lock,
 * blackjack, a photofit, a pipe puzzle and a treasure hunt. Each controller's Init finds or loads
 * its game object and hides it, and each PrototypeNodeHandler matches the node's "node name"
 * string against a fixed set of names. Handlers store the current StoryContext and node data
 * before dispatching, so callbacks that the game raises later can leave that same node through a
 * named or default output. Wins are recorded through miniGameTracking. The two abstract bases flag
 * the parent controller when the scene is revealed and set the client, partner and
 * isSharedActivity story variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

/// <summary>
/// Combination lock game. It picks random digits, offers a four-button choice for each round's
/// digit, builds a spoken clue for that digit from spreadsheet phrases, and ends with the full
/// number being typed on a phone that allows a limited number of attempts.
/// </summary>
public class OpenLockController : PartnerPanicConversationController
{
	/// <summary>
	/// Zero-based index into combination. The story variable "round" shows it one higher.
	/// </summary>
	private int round;
	private Phone phone;
	/// <summary>
	/// Phrase lists keyed by the integer in column 0 of the combination_lock table. Clue building
	/// looks them up both by a starting number and by the size of a step between two numbers.
	/// </summary>
	private Dictionary<int, BetterList<string>> hints = new Dictionary<int, BetterList<string>>();
	private int[] combination = new int[4];
	/// <summary>
	/// Display text of the correct digit for the current choice. SetupDatasetChoice sets it and
	/// OnChoiceAnswered compares the chosen text against it.
	/// </summary>
	private string correctAnswer = string.Empty;
	private int attemptsRemaining = 3;
	/// <summary>
	/// Pairs of (hint key, phrase index) already handed out, kept across rounds so that later clues
	/// try to pick phrases not yet seen.
	/// </summary>
	private BetterList<IntVector2> usedClues = new BetterList<IntVector2>();
	private Dictionary<int, string> roundClues = new Dictionary<int, string>();

	public override void Init()
	{
		base.Init();
		
		// A Phone already under this object is preferred; the dynamic scene object is loaded only
		// when none is found.
		phone = GetComponentInChildren<Phone>();
        
		if(phone == null)
		{
			GameObject phoneObject = LoadDynamicSceneObject("Phone");
			if(phoneObject != null)
			{
				phone = phoneObject.GetComponent<Phone>();
			}
			else
			{
				Debug.LogError("Failed to load Phone.");
			}
		}
		SceneToolbox.SetActive(phone.gameObject, false);

		// Each Init starts again with three attempts; OnNumberEntered counts them down.
		attemptsRemaining = 3;
	}

	/// <summary>
	/// Registered as onChoiceSetup. Returns true only for the "numberChoices" dataset, and false
	/// leaves the bubble to other handling. For example, with digit 7 and random draws 3, 7, 0, 9,
	/// the repeated 7 is skipped and buttons show 7, 3, 0 and 9 in shuffled order.
	/// </summary>
	private bool SetupDatasetChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
	{
		if(ToolBox.StringCompare(dataset, "numberChoices"))
		{
			Debug.Log(combination[round]);

			BetterList<int> numbers = new BetterList<int>();
			numbers.Add(combination[round]);

			// There are ten possible digits for four slots, so the loop always finds enough
			// distinct values.
			while(numbers.size < 4)
			{
				int number = UnityEngine.Random.Range(0, 10);
				if(!numbers.Contains(number))
				{
					numbers.Add(number);
				}
			}

			// Shuffling keeps the correct digit from always landing on the first button.
			ToolBox.Shuffle(numbers);

			for(int n = 0; n < numbers.size; n++)
			{
				string numberDisplay = GameText.GetString("#number" + numbers[n]);
				if(numbers[n] == combination[round])
				{
					correctAnswer = numberDisplay;
				}
				
				UIChoiceButton button = bubble.ShowButton(n, numberDisplay);
				// The button's tag carries its display text, which is how OnChoiceAnswered learns
				// what was picked.
				button.tag = numberDisplay;
			}
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Registered as onSetupChoiceAnswered. It writes the picked text and whether it matched as
	/// node output variables, then puts the tag back to "default".
	/// </summary>
	private void OnChoiceAnswered(UIChoiceBubble bubble, string dataset, FullSerializer.fsData nodeData)
	{
		string chosenAnswer = (string)bubble.chosenButton.tag;
		StoryVariableHelper.MakeNodeOutputVariable(nodeData, "chosenAnswer", StoryVariableHelper.stringString, new FullSerializer.fsData(chosenAnswer));

		bool correct = ToolBox.StringCompare(chosenAnswer, correctAnswer);
		StoryVariableHelper.MakeNodeOutputVariable(nodeData, "correct", StoryVariableHelper.boolString, new FullSerializer.fsData(correct));
		bubble.chosenButton.tag = "default";
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{	
		currentStoryContext = context;
		currentNodeData = nodeData;

		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		// Setup reads the table from row index 1 onward. Every cell after the first is appended to
		// the list for that row's key, so rows that share a key merge into one list.
		if(ToolBox.StringCompare(nodeName, "Setup Combination Lock Game"))
		{
			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("combination_lock");
			SpreadsheetTableRow row = new SpreadsheetTableRow();
			for(int r = 1; r < table.arrayData.Length; r++)
			{
				if(table.TryGetRowByIndex(r, ref row))
				{
					int key = int.Parse(row.GetValueFromColumnIndex(0));
					if(!hints.ContainsKey(key))
					{
						hints.Add(key, new BetterList<string>());
					}

					int cellCount = row.GetRowArrayData().Length;
					for(int c = 1; c < cellCount; c++)
					{
						hints[key].Add(row.GetValueFromColumnIndex(c));
					}
				}
			}

			// A fresh random combination; digits may repeat.
			int digits = (int)inputData.AsDictionary["numberOfDigits"].AsInt64;
			combination = new int[digits];
			for(int d = 0; d < digits; d++)
			{
				combination[d] = UnityEngine.Random.Range(0, 10);
			}

			conversationHandler.onChoiceSetup = SetupDatasetChoice;
			conversationHandler.onSetupChoiceAnswered = OnChoiceAnswered;
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Get Clue For Current Number"))
		{
			int parts = (int)inputData.AsDictionary["parts"].AsInt64;
			string clue = GetClueForCurrentNumber(parts);
			StoryVariableHelper.MakeNodeOutputVariable(nodeData, "clue", StoryVariableHelper.stringString, new FullSerializer.fsData(clue));
			
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Start New Round"))
		{		
			// Advances to the next digit. Its clue and choices are built only when their nodes
			// run.
			round++;
			context.SetVariable("round", round+1); // convert to human numbering
			context.GoToDefaultOutput(nodeData);	
		}
		else if(ToolBox.StringCompare(nodeName, "Start Again"))
		{
			// The combination and each round's stored clue are kept, so starting again replays the
			// same clues.
			round = 0;
			context.SetVariable("round", round+1);
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Do Phone Entry"))
		{
			// Removing each handler before adding it keeps one subscription when this node is
			// visited again. No output is taken here; the phone's callbacks move the story on.
			phone.Populate(combination);
			phone.onNumberEntered -= OnNumberEntered;
			phone.onNumberEntered += OnNumberEntered;
			phone.onCheatUsed -= OnCheatUsed;
			phone.onCheatUsed += OnCheatUsed;
		}
		else
		{
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	private void OnCheatUsed()
	{
		currentStoryContext.GoToNamedOutput(currentNodeData, "cheat");
	}

	/// <summary>
	/// Every entry costs an attempt, right or wrong. The story variable is updated before the jump
	/// so the next nodes see the new count.
	/// </summary>
	private void OnNumberEntered(bool success)
	{
		attemptsRemaining--;
		currentStoryContext.SetVariable("attemptsRemaining", attemptsRemaining);
		if(success)
		{
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "phoneLock", MiniGameHelper.GetDifficulty());
			currentStoryContext.GoToNamedOutput(currentNodeData, "success");
		}
		else
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "failure");
		}
		phone.attemptsRemaining = attemptsRemaining;
	}

	/// <summary>
	/// Builds a chain of parts numbers that ends at the current digit and describes it in words: a
	/// phrase for the first number, then PLUS or MINUS and a phrase for each step's size. If parts
	/// is 1, the chain is only the digit itself.
	/// </summary>
	private string GetClueForCurrentNumber(int parts)
	{
		// A round that already has a clue repeats it. usedClues also gains one entry per PLUS or
		// MINUS step, so the clue built for each round is kept separately by round number.
		if(roundClues.ContainsKey(round))
		{
			return roundClues[round];
		}

		int combo = combination[round];
		BetterList<string> phrases = new BetterList<string>();
		
		int[] possibleCorrectAnswer = new int[parts];
		// The last link of the chain is always the real digit.
		possibleCorrectAnswer[parts-1] = combo;
		
		if(parts > 1)
		{
			// The chain starts at a random digit from 0 to 9, so its phrase key always lies in
			// that range.
			possibleCorrectAnswer[0] = UnityEngine.Random.Range(0, 10);
			
			if(parts > 2)
			{
				// for 3 or more parts,fiddle with the middle digits to make it easier to reach the correct answer
				for(int m = 1; m < parts-1; m++)
				{
					int stepsLeft = parts-1-m;
					// These bounds keep each step within 9 of the previous link and keep the final
					// digit reachable in the remaining steps. Example: parts 3, digit 5, start 8:
					// min = max(-1, -4) = -1 and max = min(17, 14) = 14; picking 2 gives 8 MINUS 6
					// PLUS 3. Middle links may be negative, but only step sizes from 0 to 9 are
					// looked up.
					int min = Mathf.Max(possibleCorrectAnswer[m-1]-9, possibleCorrectAnswer[parts-1]-9*stepsLeft);
					int max = Mathf.Min(possibleCorrectAnswer[m-1]+9, possibleCorrectAnswer[parts-1]+9*stepsLeft);
					possibleCorrectAnswer[m] = UnityEngine.Random.Range(min, max+1);
				}
			}
		}
		
		BetterList<string> hintsForNumber = hints[possibleCorrectAnswer[0]];
		int hintIndex = UnityEngine.Random.Range(0, hintsForNumber.Count);
		IntVector2 usedHint = new IntVector2(possibleCorrectAnswer[0], hintIndex);
		// If every phrase for this number has been used, the 1000 tries run out and a repeated
		// phrase is accepted.
		for(int h = 0; usedClues.Contains(usedHint) && h < 1000; h++) // should loop infinitely rarely without the < 1000 
		{
			hintIndex = UnityEngine.Random.Range(0, hintsForNumber.Count);
			usedHint = new IntVector2(possibleCorrectAnswer[0], hintIndex);
		}
		
		string phrase = hintsForNumber[hintIndex];
		phrases.Add(phrase);
		usedClues.Add(usedHint);
		
		// Equal neighbours produce PLUS with a step of 0.
		for(int n = 1; n < possibleCorrectAnswer.Length; n++)
		{
			if(possibleCorrectAnswer[n] < possibleCorrectAnswer[n-1])
			{
				phrases.Add("MINUS");
			}
			else
			{
				phrases.Add("PLUS");
			}
			
			int difference = Mathf.Abs(possibleCorrectAnswer[n] - possibleCorrectAnswer[n-1]);
			hintsForNumber = hints[difference];
			int index = 0;
			usedHint = new IntVector2();
			int hintTries = 0;
			do
			{
				index = UnityEngine.Random.Range(0, hintsForNumber.Count);
				phrase = hintsForNumber[index];
				usedHint = new IntVector2(difference, index);
				hintTries++;
			}
			while(usedClues.Contains(usedHint) && hintTries < 50); // try to get a new hint if it's already been used
			
			usedClues.Add(usedHint);
			phrases.Add(phrase);
		}
		
		string hintResult = string.Empty;
		// Phrases are joined with a leading space each, and Trim removes the first one.
		for(int p = 0; p < phrases.size; p++)
		{
			hintResult += " " + phrases[p];
		}
		
		hintResult = hintResult.Trim();
		
		// make the first letter upper case
		char[] hintChars = hintResult.ToCharArray();
		hintChars[0] = Char.ToUpper(hintChars[0]);
		hintResult = new string(hintChars);
		// Stored so that asking again in the same round returns this exact text.
		roundClues[round] = hintResult;
		
		return hintResult;
	}

	/// <summary>
	/// The friend decides the difficulty, and the round and attempt variables are set before any
	/// node runs.
	/// </summary>
	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);

        MiniGameHelper.SetCharacter(friend);

		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
		storyContext.SetVariable("round", 1); // for display purposes round number
		storyContext.SetVariable("attemptsRemaining", attemptsRemaining); // for display purposes attemptsRemaining
	}

	/// <summary>
	/// Test setup that builds a random couple, makes them partners and sets character2's love
	/// score. It is the same as in the other controllers except for the order of steps.
	/// </summary>
	protected override void CreateTestData()
	{
		CharacterCreateParameters play = new CharacterCreateParameters();
		CharacterCreateParameters npc = new CharacterCreateParameters();
		play.FullRandom();
		npc.FullRandom();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = coupleMaker.GetCouple(play, npc);

		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;
		GameWorld.GameState.couples.Add(couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		CharacterRelationshipUpdater relationshipMaker = new CharacterRelationshipUpdater();
		relationshipMaker.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		// enforce character2's love score to be 20
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);

	}
}

/// <summary>
/// Base for panic conversations. It does not bind its node handlers to the story manager, and it
/// tells the enclosing conversation controller when the scene may be revealed.
/// </summary>
public abstract class PanicConversationController : LocationConversationController
{
	protected LocationConversationController parentController;
	protected override bool BindNodeHandlersToStoryManager {get {return false;}}

	public override void Init()
	{
		base.Init();

		if(transform.parent != null)
		{
			// The search starts at the parent transform, so this object's own controller is never
			// found as its parent.
			parentController = transform.parent.GetComponentInParent<LocationConversationController>();
		}
	}

	protected override void RevealSceneHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		// The parent is flagged before the base handler runs.
		parentController.readyToRevealScene = true;
		base.RevealSceneHandler(context, nodeData, inputData);
	}
}

/// <summary>
/// Blackjack minigame. The player must complete as many rounds as the difficulty level, and a
/// failed attempt replays the same round instead of counting a new one.
/// </summary>
public class PartnerArgumentController : PartnerPanicConversationController
{
	private BlackjackGame blackjackGame;
	private UIGameRounds gameRoundsUI;
	/// <summary>
	/// Count of rounds started, not counting replays after a failed attempt.
	/// </summary>
	private int roundNumber;
	private int difficultyLevel = 1;
	private bool failedLastAttempt;

	public override void Init()
	{
		base.Init();

		GameObject gameObject = LoadDynamicSceneObject("Blackjack Game");
		if(gameObject != null)
		{		
			blackjackGame = gameObject.GetComponent<BlackjackGame>();
			SceneToolbox.SetActive(blackjackGame.gameObject, false);
			// With this off, a failed attempt reaches OnGameFailedAttempt and the story decides
			// what comes next.
			blackjackGame.continueOnFailedAttempt = false;
			blackjackGame.onRoundComplete = OnGameRoundComplete;
			blackjackGame.onFailedAttempt = OnGameFailedAttempt;
		}
		else
		{
			Debug.LogError("Failed to load blackjack game.");
		}

		MiniGameHelper.SetCharacterAsOtherCharacter();
		difficultyLevel = MiniGameHelper.GetDifficulty();

		// The rounds display is loaded only when more than one round is needed.
		if(difficultyLevel > 1)
		{
			gameObject = LoadDynamicSceneObject("Game Rounds UI");
			if(gameObject != null)
			{
				gameRoundsUI = gameObject.GetComponent<UIGameRounds>();
				SceneToolbox.SetActive(gameRoundsUI.gameObject, false);
			}
			else
			{
				Debug.LogError("Failed to load game rounds UI.");
			}
		}
	}

	/// <summary>
	/// Node names other than the five below are not passed to the base handler.
	/// </summary>
	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

		currentStoryContext = context;
		currentNodeData = nodeData;

		if(ToolBox.StringCompare(nodeName, "Start Game"))
		{
			blackjackGame.Populate();
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Do Next Round"))
		{
			SceneToolbox.SetActive(blackjackGame.gameObject, true);

			// A retry resets the game and plays the round again without raising roundNumber or
			// updating the rounds display.
			if(failedLastAttempt)
			{
				failedLastAttempt = false;
				blackjackGame.Reset(true);
				blackjackGame.DoNextRound();
			}
			else
			{
				roundNumber++;
				blackjackGame.DoNextRound();

				if(difficultyLevel > 1 && gameRoundsUI != null)
				{
					gameRoundsUI.Populate(difficultyLevel, roundNumber);
				}
			}
		}
		else if(ToolBox.StringCompare(nodeName, "Is Game Finished"))
		{			
			// Example: at difficulty 3, this returns "yes" only once the third round has been
			// started and finished.
			int minimumRoundsToPass = difficultyLevel;
			if(roundNumber == minimumRoundsToPass)
			{
				SceneToolbox.SetActive(blackjackGame.gameObject, false);
                GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "blackjack", MiniGameHelper.GetDifficulty());
				context.GoToNamedOutput(nodeData, "yes");
			}
			else
			{
				context.GoToNamedOutput(nodeData, "no");
			}
		}
		else if(ToolBox.StringCompare(nodeName, "Pre Fart SFX"))
		{
			MasterAudio.PlaySoundAndForget("pre_fart");
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Fart SFX"))
		{
			MasterAudio.PlaySoundAndForget("fart");
			context.GoToDefaultOutput(nodeData);
		}
	}

	/// <summary>
	/// The outcome of a round leaves through the node that was current when it ended, and the game
	/// is hidden only on failure.
	/// </summary>
	private void OnGameRoundComplete(bool success)
	{
		if(gameRoundsUI != null)
		{
			gameRoundsUI.Hide();
		}

		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "roundNumber", StoryVariableHelper.intString, new FullSerializer.fsData(roundNumber));

		if(success)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "success");
		}
		else
		{
			SceneToolbox.SetActive(blackjackGame.gameObject, false);

			currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
		}
	}

	/// <summary>
	/// Sets the flag that makes the next "Do Next Round" a replay of the same round.
	/// </summary>
	private void OnGameFailedAttempt()
	{
		failedLastAttempt = true;
		SceneToolbox.SetActive(blackjackGame.gameObject, false);
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "roundNumber", StoryVariableHelper.intString, new FullSerializer.fsData(roundNumber));
		currentStoryContext.GoToNamedOutput(currentNodeData, "failedAttempt");
	}

	protected override void CreateTestData()
	{
		CharacterCreateParameters play = new CharacterCreateParameters();
		CharacterCreateParameters npc = new CharacterCreateParameters();
		play.FullRandom();
		npc.FullRandom();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = coupleMaker.GetCouple(play, npc);

		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		CharacterRelationshipUpdater relationshipMaker = new CharacterRelationshipUpdater();
		relationshipMaker.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		GameWorld.GameState.couples.Add(couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		// enforce character2's love score to be 20
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);
	}
}

/// <summary>
/// Adds the client and partner variables, and isSharedActivity, which is true when the two
/// characters' activities for the current hour compare equal with ==.
/// </summary>
public abstract class PartnerPanicConversationController : PanicConversationController
{
	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character otherCharacter)
	{
		base.SetupScriptingVariables(storyContext, client, otherCharacter);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", otherCharacter);

		// check if this is a shared activity
		ScheduleActivity clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		ScheduleActivity otherActivity = otherCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		storyContext.SetVariable("isSharedActivity", clientActivity == otherActivity);
	}
}

/// <summary>
/// Photofit minigame. A temporary random character runs across the screen and the player then
/// rebuilds its face. The character is registered in temporaryCharacters during Init and removed
/// when the story ends.
/// </summary>
public class PhotofitController : NPCPanicConversationController
{
	private PhotofitGame photofitGame;
	private Character subjectCharacter;
	private int difficultyLevel;

	public AnimationClip runAcrossScreenAnim;

	public override void Init()
	{
		base.Init();

		GameObject gameObject = LoadDynamicSceneObject("Photofit Game");
		if(gameObject != null)
		{		
			photofitGame = gameObject.GetComponent<PhotofitGame>();
			SceneToolbox.SetActive(photofitGame.gameObject, false);
			photofitGame.onGameComplete = OnGameComplete;
		}
		else
		{
			Debug.LogError("Failed to load photofit game.");
		}

		subjectCharacter = Character.Create();
		subjectCharacter.NewRandomCharacter(true);
		GameWorld.GameState.temporaryCharacters.Add(subjectCharacter);

		MiniGameHelper.SetCharacterAsClient();
		// Difficulty is taken from the client here, while the partner controllers take it from the
		// friend.
		difficultyLevel = MiniGameHelper.GetDifficulty();
	}

	public override void Populate()
	{
		base.Populate();

		ConversationCharacter subject = conversationHandler.GetConversationCharacter(subjectCharacter.GetCharacterID());
		// The clip is attached in Populate so that "Animate Subject" can later play it by name.
		subject.Anim.Animation.AddClip(runAcrossScreenAnim, runAcrossScreenAnim.name);
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character npc)
	{
		base.SetupScriptingVariables(storyContext, client, npc);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "subject", subjectCharacter);
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{	
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

		currentStoryContext = context;
		currentNodeData = nodeData;

		if(ToolBox.StringCompare(nodeName, "Animate Subject"))
		{
			ConversationCharacter subject = conversationHandler.GetConversationCharacter(subjectCharacter.GetCharacterID());
			SceneToolbox.SetActive(subject.gameObject, true);

			// slow down the animation
			subject.Anim.Player.playbackSpeed = 0.8F;

			// The completion callback restores normal speed and only then leaves the node.
			subject.Anim.Player.Play(runAcrossScreenAnim.name, AnimationDirection.Forward, RunAcrossScreenAnimComplete);
		}
		else if(ToolBox.StringCompare(nodeName, "Photofit Game"))
		{			
			// No output is taken here; OnGameComplete leaves the node.
			photofitGame.Populate(subjectCharacter, difficultyLevel);
		}
		else
		{
			// Unmatched node names go to the NPCLocationChatController above this object, not to
			// the base handler.
			NPCLocationChatController npcLocationChatController = this.GetComponentInParent<NPCLocationChatController>();
			npcLocationChatController.ControllerPrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	private void RunAcrossScreenAnimComplete(string animName)
	{
		ConversationCharacter subject = conversationHandler.GetConversationCharacter(subjectCharacter.GetCharacterID());
		subject.Anim.Player.playbackSpeed = 1F;
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	private void OnGameComplete(bool success)
	{
		if(success)
		{
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "photofit", MiniGameHelper.GetDifficulty());
			currentStoryContext.GoToNamedOutput(currentNodeData, "success");
		}
		else
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
		}
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		// The subject is removed before the base ends the story.
		GameWorld.GameState.temporaryCharacters.Remove(subjectCharacter);
		base.OnStoryEnded(context);
	}
}

/// <summary>
/// Pipe puzzle minigame. Its callbacks for the intro, the countdown, cheating and completion are
/// what move the story past each node.
/// </summary>
public class PipeProblemsController : PartnerPanicConversationController
{
	private PipeProblems pipeGame;

	public override void Init()
	{
		base.Init();

		pipeGame = GetComponentInChildren<PipeProblems>();
		if(pipeGame == null)
		{
			GameObject gameObject = LoadDynamicSceneObject("Pipe Problems Game");
			if(gameObject != null)
			{		
				pipeGame = gameObject.GetComponent<PipeProblems>();
			}
			else
			{
				Debug.LogError("Failed to load Pipe Problems game.");
			}
		}
		SceneToolbox.SetActive(pipeGame.gameObject, false);
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;

		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if(ToolBox.StringCompare(nodeName, "Start Pipe Problems Game"))
		{
			pipeGame.onGameComplete = OnWireGameCompleted;
			pipeGame.onCheatPressed = OnCheatUsed;
			int difficulty = (int)inputData.AsDictionary["difficulty"].AsInt64;
			int startingPipes = 0;
			// Difficulty 0–1 gives 2 starting pipes, 2 gives 3, and 3–4 give 4; any other value
			// leaves startingPipes at 0.
			switch(difficulty)
			{
			case 0:
			case 1:
				startingPipes = 2;
				break;
			case 2:
				startingPipes = 3;
				break;
			case 3:
			case 4:
				startingPipes = 4;
				break;
			}
			pipeGame.onIntroComplete = OnPipeGameIntroComplete;
			pipeGame.Populate(startingPipes, 1);
		}
		else if(ToolBox.StringCompare(nodeName, "Start New Round"))
		{
			pipeGame.StartNewRound();
		}
		else if(ToolBox.StringCompare(nodeName, "Start Countdown"))
		{
			float seconds = (float)inputData.AsDictionary["seconds"].AsDouble;
			// The handler is added for each countdown and removed when that countdown ends, so
			// each one moves the story forward once.
			pipeGame.onCountdownComplete += OnGameCountdownComplete;
			pipeGame.StartCountdown(seconds);
		}
		else if(ToolBox.StringCompare(nodeName, "Show Grid"))
		{
			pipeGame.ShowGrid();
		}
		else
		{
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	public void OnCheatUsed()
	{
		currentStoryContext.GoToNamedOutput(currentNodeData, "cheat");
	}

	public void OnWireGameCompleted(bool success, int movesTaken)
	{
		if(success)
		{
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "pipeProblems", MiniGameHelper.GetDifficulty());
		}
		currentStoryContext.GoToNamedOutput(currentNodeData, success ? "success" : "failure");
	}

	private void OnPipeGameIntroComplete()
	{
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	private void OnGameCountdownComplete()
	{
		pipeGame.onCountdownComplete -= OnGameCountdownComplete;
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);

        MiniGameHelper.SetCharacter(friend);

		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
	}

	protected override void CreateTestData()
	{
		CharacterCreateParameters play = new CharacterCreateParameters();
		CharacterCreateParameters npc = new CharacterCreateParameters();
		play.FullRandom();
		npc.FullRandom();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = coupleMaker.GetCouple(play, npc);

		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		GameWorld.GameState.couples.Add(couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		CharacterRelationshipUpdater relationshipMaker = new CharacterRelationshipUpdater();
		relationshipMaker.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		// enforce character2's love score to be 20
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);
	}
}

/// <summary>
/// Treasure hunt minigame tinted to the friend's skin colour. Each round reports an offset as story
/// outputs, and story-flow logging is off from the first round until the game ends.
/// </summary>
public class ScratchTheItchController : PartnerPanicConversationController
{
	private TreasureHunt huntGame;

	public override void Init()
	{		
		base.Init();

		huntGame = GetComponentInChildren<TreasureHunt>();
		if(huntGame == null)
		{
			GameObject huntGameObject = LoadDynamicSceneObject("Treasure Hunt Game");
			if(huntGameObject != null)
			{
				huntGame = huntGameObject.GetComponent<TreasureHunt>();
			}
			else
			{
				Debug.LogError("Failed to load Treasure Hunt game.");
			}
		}
		else
		{
			// Only a hunt game found under this object gets its canvas pointed at the scene's main
			// camera; a copy that is loaded dynamically skips this.
			Canvas huntCanvas = huntGame.gameObject.GetComponentInChildren<Canvas>();
			if(huntCanvas != null)
			{
				huntCanvas.worldCamera = sceneRoot.mainCamera;
				
				UIResizeCanvasToScreen canvasResize = huntCanvas.GetComponent<UIResizeCanvasToScreen>();
				canvasResize.renderCamera = sceneRoot.mainCamera;
			}
		}

		SceneToolbox.SetActive(huntGame.gameObject, false);
	}

	protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;

		Character friend = friendVisuals.character;

		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if(ToolBox.StringCompare(nodeName, "Setup Treasure Hunt Game"))
		{
			int lives = (int)inputData.AsDictionary["lives"].AsInt64;
			string skinID = inputData.AsDictionary["skin"].AsString;

			int skinColor = friend.Appearance.colour_skin;
			if(Top.Instance.useAlienMode)
			{
				// In alien mode, the colour is read from a row 6 further down the same table.
				skinColor += 6;
			}

			SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(2, friend);
			// Column 1 of the row holds three integers separated by '/', used as red, green and
			// blue.
			string[] column = table.arrayData[skinColor][1].Split("/"[0]);
			Color col = ToolBox.MakeColorRGB(int.Parse(column[0]), int.Parse(column[1]), int.Parse(column[2]));
			huntGame.SetSkin(skinID, col);
			huntGame.Populate(lives);
			// The handlers are added with +=, each time this setup node runs.
			huntGame.onRoundComplete += OnRoundComplete;
			huntGame.onGameComplete += OnGameComplete;
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "DEBUG text")){
		
			Debug.Log(context.GetVariable("verticalDirection"));
			Debug.Log(context.GetVariable("horizontalDirection"));
			Debug.Log(context.GetVariable("verticalClue"));
			Debug.Log(context.GetVariable("horizontalClue"));
			Debug.Log(context.GetVariable("clue"));
			
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName, "Treasure Hunt Game Round"))
		{
			huntGame.StartNewRound();
			// Stays off until OnGameComplete turns it back on.
			StoryContext.logStoryFlow = false;
		}
		else
		{
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	private void OnGameComplete(bool success)
	{
		if(success)
		{
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "scratchItch", MiniGameHelper.GetDifficulty());
			currentStoryContext.GoToNamedOutput(currentNodeData, "success");
		}
		else
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "failure");
		}

		StoryContext.logStoryFlow = true;
	}

	/// <summary>
	/// The offset's y goes to "vertical" and its x to "horizontal", and the story continues through
	/// the "continue" output.
	/// </summary>
	private void OnRoundComplete(bool complete, IntVector2 offset)
	{
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "vertical", StoryVariableHelper.intString, new FullSerializer.fsData(offset.y));
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "horizontal", StoryVariableHelper.intString, new FullSerializer.fsData(offset.x));
		currentStoryContext.GoToNamedOutput(currentNodeData, "continue");
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);

        MiniGameHelper.SetCharacter(friend);

		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
	}

	protected override void CreateTestData()
	{
		CharacterCreateParameters play = new CharacterCreateParameters();
		CharacterCreateParameters npc = new CharacterCreateParameters();
		play.FullRandom();
		npc.FullRandom();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = coupleMaker.GetCouple(play, npc);

		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		GameWorld.GameState.couples.Add(couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		CharacterRelationshipUpdater relationshipMaker = new CharacterRelationshipUpdater();
		relationshipMaker.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		// enforce character2's love score to be 20
		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);
	}
}
