/*
 * Runs a hypnotherapy session as a scripted story conversation with a Mastermind guessing
 * minigame. RefreshData picks the first Hypnotherapy planned event for the client at the
 * LocationHelper.kittyTowers building at the current time. Populate needs that event: it finds the
 * other character's bad-habit problem about the client, loads or reuses the Mastermind and starts
 * the "office hypnotherapy convo" story. The story drives play through PrototypeNodeHandler, which
 * dispatches on node name, while guess and evaluation callbacks resume the story from the node
 * saved in currentStoryContext and currentNodeData. When the story ends, the event is removed from
 * the game state and control returns to the parent interview controller.
 */
using UnityEngine;
using FullSerializer;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class HypnotherapyController : MonoBehaviour
{
	PlannedEvent hypnotherapyEvent;
	CharacterInterviewController parentController;

	/// <summary>
	/// The node currently being handled. Nodes that do not call GoTo leave the story paused here
	/// until OnGuessSubmitted or OnItemEvaluated moves it on.
	/// </summary>
	protected StoryContext currentStoryContext;
	protected fsData currentNodeData;

	Character otherCharacter;
	CharacterProblem targetProblem;
	CharacterRelationship relationship;
	public Camera mainCamera;
	Mastermind mastermind;

	PlaySoundResult hypnotherapyMusic;
	/// <summary>
	/// The last guess from the Mastermind, indexed by item position. Evaluate Item, Set Item Status
	/// and Check Answer read it, so a guess must be submitted before those nodes run.
	/// </summary>
	int[] lastGuess;

	/// <summary>
	/// True only after RefreshData has found a Hypnotherapy event.
	/// </summary>
	public bool NeedsHypnotherapy{
		get{
			return(hypnotherapyEvent != null);
		}
	}
	public CharacterInterviewController ParentController
	{
		// Looked up from the parents on first use and then cached.
		get{
			if(parentController == null)
				parentController = GetComponentInParent<CharacterInterviewController>();
			return parentController;
		}
	}

	public void Init()
	{
		RefreshData();
	}

	public void RefreshData()
	{
		// Cleared first so an event from an earlier refresh does not survive when none is planned
		// now; the loop keeps only the first match.
		hypnotherapyEvent = null;
		BetterList<PlannedEvent> plannedEvents = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(GameWorld.GameState.client, GameWorld.GameState.GetBuilding(LocationHelper.kittyTowers));
		for(int i = 0; i < plannedEvents.size; i++)
		{
			PlannedEvent plannedEvent = plannedEvents[i];
			if(plannedEvent.eventType == PlannedEventType.Hypnotherapy)
			{
				hypnotherapyEvent = plannedEvent;
				break;
			}
		}
	}

	/// <summary>
	/// Reads hypnotherapyEvent.otherCharacterID, so RefreshData must have found an event
	/// (NeedsHypnotherapy true) before this is called.
	/// </summary>
	public void Populate()
	{
		// The search includes inactive children because the minigame is kept hidden; it is loaded
		// only when none exists yet, then hidden until the story needs it.
		mastermind = GetComponentInChildren<Mastermind>(true);
		if(mastermind == null)
			mastermind = SceneToolbox.LoadDynamicSceneObject<Mastermind>("Mastermind Game",gameObject,mainCamera);
		SceneToolbox.SetActive(mastermind.gameObject,false);

		otherCharacter = GameWorld.GameState.GetCharacterByID(hypnotherapyEvent.otherCharacterID);
		relationship = otherCharacter.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.GetCharacterID());
		BetterList<CharacterProblem> characterProblems = otherCharacter.Relationships.problems.problemList;
		targetProblem = null;
		//find specified habit
		for(int i = 0; i < characterProblems.size; i++)
		{
			CharacterProblem characterProblem = characterProblems[i];
			// Takes the first bad-habit problem the other character holds about the client;
			// targetProblem stays null if none match, which the outcome nodes check for.
			if(characterProblem.problemOpinion.targetCharacterID == GameWorld.GameState.client.GetCharacterID() && characterProblem.problemOpinion.opinionType == OpinionType.BadHabit)
			{
				targetProblem = characterProblem;
				break;
			}
		}

		// Makes the shared conversation tools substitute @badHabit while this story runs;
		// ConversationEnded clears it again.
		ParentController.conversationHandler.conversationTools.ProcessDialogString = ProcessDialogString;

		StoryContext storyContext = new StoryContext();
		storyContext.LoadStory("office hypnotherapy convo", Top.Instance.StoryManager);
		storyContext.StoryEnded = ConversationEnded;
		storyContext.SetProcessNodeHandler("prototype",PrototypeNodeHandler);
		// Variables are set before Start so the first nodes can read them.
		SetupScriptingVariables(storyContext);
		storyContext.Start();
	}

	public void SetupScriptingVariables(StoryContext storyContext)
	{
		StoryVariableHelper.SetCharacterVariableValue(storyContext,"client",GameWorld.GameState.client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext,"player",GameWorld.GameState.player.avatar);
		storyContext.SetVariable("guessesLeft",mastermind.GuessesLeft);
	}

	public void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		StoryContext.logStoryFlow = false;
		Character client = GameWorld.GameState.client;
		currentStoryContext = context;
		currentNodeData = nodeData;
		// Every branch below first relies on the context and node saved above, which the callbacks
		// use to continue the story.
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if(ToolBox.StringCompare(nodeName,"Therapy Success"))
		{
			// Full habit control, reset counters and a recorded "hypno" minigame at the current
			// difficulty mark the habit as broken.
			GameWorld.GameState.client.Personality.habitControl = 100f;
			if(targetProblem != null)
				targetProblem.ActionTaken(CharacterProblem.ProblemActionType.HypnotherapyApplied,otherCharacter.Relationships.loveScore,relationship.level,GameWorld.GameTime.CurrentDateTime);
			GameWorld.GameState.client.State.stoppedDoingBadHabit = true;
			GameWorld.GameState.client.State.newProblemsSinceResolvingBadHabit = 0;
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState,"hypno",MiniGameHelper.GetDifficulty());
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Therapy Fail"))
		{
			if(targetProblem != null)
				targetProblem.ActionTaken(CharacterProblem.ProblemActionType.CompromiseExpired,otherCharacter.Relationships.loveScore,relationship.level,GameWorld.GameTime.CurrentDateTime);
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Play Music"))
		{
			PlayHypnotherapyMusic();
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Start Hypnotherapy"))
		{
			MiniGameHelper.SetCharacterAsClient();
			int difficulty = MiniGameHelper.GetDifficulty();
			mastermind.Populate(difficulty);
			// The Mastermind is reused from one session to the next, so the handler is taken off
			// before it is added; a guess advances the story once.
			mastermind.onGuessSubmitted -= OnGuessSubmitted;
			mastermind.onGuessSubmitted += OnGuessSubmitted;
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"New Hypnotherapy Round"))
		{
			// Does not advance the story; it waits on this node until OnGuessSubmitted follows the
			// default output.
			mastermind.SetupForNewRound(mastermind.GuessesLeft);
		}
		else if(ToolBox.StringCompare(nodeName,"Highlight Item"))
		{
			// The item index arrives as a 64-bit integer and is cast to int; the output is named
			// after the item's id, so the story branches per item.
			int itemIndex = (int)inputData.AsDictionary["item"].AsInt64;
			mastermind.HighlightItem(itemIndex);
			string itemId = mastermind.GetItemId(itemIndex);
			context.GoToNamedOutput(nodeData,itemId);
		}
		else if(ToolBox.StringCompare(nodeName,"Evaluate Item"))
		{
			int itemIndex = (int)inputData.AsDictionary["item"].AsInt64;
			// Does not advance here; the result comes back through OnItemEvaluated, which chooses
			// the output.
			mastermind.EvaluateItem(itemIndex,lastGuess[itemIndex],OnItemEvaluated);
		}
		else if(ToolBox.StringCompare(nodeName,"Set Item Status"))
		{
			int itemIndex = (int)inputData.AsDictionary["item"].AsInt64;
			mastermind.SetItemStatus(itemIndex,lastGuess[itemIndex]);
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Check Answer"))
		{
			// Every position is compared. Example: correct sequence 2,0,3 and guess 2,3,0 differ
			// at index 1, so isCorrect is false, one guess is removed, guessesLeft is updated and
			// the "no" output is taken.
			bool isCorrect = true;
			for(int i = 0; i < mastermind.correctSequence.size; i++)
			{
				if(lastGuess[i] != mastermind.correctSequence[i])
				{
					isCorrect = false;
				}
			}
			if(!isCorrect)
			{
				//remove the failed guess
				mastermind.RemoveGuess();
				// Keeps the story's guessesLeft variable in step so the script can react to the
				// remaining guesses.
				context.SetVariable("guessesLeft",mastermind.GuessesLeft);
				mastermind.ShowGuesses(mastermind.GuessesLeft);
			}

			if(isCorrect)
				context.GoToNamedOutput(nodeData,"yes");
			else
				context.GoToNamedOutput(nodeData,"no");
		}
		else if(ToolBox.StringCompare(nodeName,"Hide Minigame"))
		{
			// Play Music must have run earlier in the story, because ResumeOfficeMusic fades the
			// sound it started.
			mastermind.Hide();
			ResumeOfficeMusic();
			context.GoToDefaultOutput(nodeData);
		}
	}

	/// <summary>
	/// Maps the status to an output: PartiallyRight gives "partiallyCorrect", TotallyRight gives
	/// "correct", anything else "wrong".
	/// </summary>
	private void OnItemEvaluated(MastermindGuessStatus status)
	{
		string outputName = "wrong";
		if(status == MastermindGuessStatus.PartiallyRight)
			outputName = "partiallyCorrect";
		if(status == MastermindGuessStatus.TotallyRight)
			outputName = "correct";
		currentStoryContext.GoToNamedOutput(currentNodeData,outputName);
	}

	private void OnGuessSubmitted(int[] guess)
	{
		lastGuess = guess;
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	string ProcessDialogString(string text)
	{
		// Replaces the marker with the localized text of the client's bad habit.
		text = text.Replace("@badHabit",GameText.GetString(GameWorld.GameState.client.Personality.badHabit));
		return text;
	}

	void ConversationEnded(StoryContext context)
	{
		// The dialog hook is cleared before control returns to the parent, so later conversations
		// are not rewritten.
		GameWorld.GameState.plannedEvents.Remove(hypnotherapyEvent);
		ParentController.conversationHandler.conversationTools.ProcessDialogString = null;
		ParentController.ContinueStoryAfterSubStory();
	}

	void PlayHypnotherapyMusic()
	{
		OfficeSceneRoot officeSceneRoot = GetComponentInParent<OfficeSceneRoot>();
		// Office music stops first so the two tracks do not overlap; the returned result is kept
		// for ResumeOfficeMusic to fade out.
		officeSceneRoot.StopOfficeMusic();
		hypnotherapyMusic = MasterAudio.PlaySound("amb_hypnotherapy");
	}

	void ResumeOfficeMusic()
	{
		hypnotherapyMusic.ActingVariation.FadeOutNow(1f);
		hypnotherapyMusic = null;
		OfficeSceneRoot officeSceneRoot = GetComponentInParent<OfficeSceneRoot>();
		officeSceneRoot.PlayOfficeMusic();
	}
}
