/*
 * Runs a three-round timing mini game: the player stops an indicator sweeping across a coloured
 * bar, and the segment it stops in adds or removes points on a results bar. Populate must run
 * first, because it shows the object, caches the canvas group, loads the segment weights for the
 * target character's difficulty and wires the results-text callback. A story graph drives the
 * rounds through HandlePrototypeNode, which records the current context and node so that
 * OnResultsTextAnimationComplete can advance the story once a round's feedback text finishes. When
 * the game is judged finished, OnGameEnded notifies listeners, and a coroutine plays the final
 * text, any jackpot payout and then the story's continuation callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FullSerializer;

public class CompromiseGame : MonoBehaviour {
	public delegate void GameEndHandler(bool success);
	/// <summary>
	/// Raised from OnGameEnded with true when the result is Great, Good or Average, before the
	/// closing animation starts.
	/// </summary>
	public GameEndHandler GameEnded;
	
	/// <summary>
	/// Placed in Awake 40 units above the top-centre kitty position and used only for the jackpot
	/// title in GameFinished.
	/// </summary>
	KittyMessageUI kittyUI;

	public CompromiseGameGolfMeter golfMeter;
	public UIResultsText resultsText;
	public UIMiniGameResultBar miniGameResultsBar;
	public UIMiniGameBarUpdater miniGameBarUpdater;
	public UICompromiseResultsBar compromiseResultsBar;
	CanvasGroup canvasGroup;

	// Arrays to store each segment that the player hit in each of the 3 rounds
	CompromiseMeterSegment[] segmentResultArray;

	public GameObject cheatButton;
	bool hasCheated = false;
	/// <summary>
	/// Set while a round's meter is live and cleared once that round is scored; a "Do Next Round"
	/// node does nothing while it is true.
	/// </summary>
	bool roundInProgress = false;
	
	// These values are recalculated depending on difficulty by the mini game helper
	[SerializeField] float redScore = 10;
	[SerializeField] float orangeScore = 10;
	[SerializeField] float yellowScore = 10;
	[SerializeField] float greenScore = 10;
	[SerializeField] float pinkScore = 10;

	/// <summary>
	/// Counts scored rounds: Populate resets it to 0, each scored round adds one up to a cap of 3,
	/// and "Is Game Finished" treats 3 as the end.
	/// </summary>
	int roundNumber = 1;

	// Default values are set here
	float startingRedScore = 20;
	float startingOrangeScore = 20;
	float startingYellowScore = 20;
	float startingGreenScore = 20;
	float startingPinkScore = 20;

	// Cheat scores are set in the spreadsheet
	float cheatRedScore = 15;
	float cheatOrangeScore = 15;
	float cheatYellowScore = 15;
	float cheatGreenScore = 15;
	float cheatPinkScore = 40;

	/// <summary>
	/// Overwritten in Populate from the reward table for the current difficulty, and paid out only
	/// on a Great result.
	/// </summary>
	uint bonusCoins = 10;
	StoryContext currentStoryContext;
	/// <summary>
	/// The node being handled when a round starts, kept so the scoring callback can follow its
	/// default output later.
	/// </summary>
	fsData currentNodeData;


	void Awake() {
		kittyUI = KittyMessageUI.MakeHUD();
		kittyUI.position = KittyMessageScreenPosition.Explicit;
		kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition + new Vector3(0, 40, 0);
	}
	
	public void Populate(Advice advice) {
		SceneToolbox.SetActive(this.gameObject, true);
		SceneToolbox.SetActive(this.resultsText.gameObject, false);
		SceneToolbox.SetActive(this.golfMeter.gameObject, false);
		SceneToolbox.SetActive(this.miniGameResultsBar.gameObject, true);


		canvasGroup = GetComponent<CanvasGroup>();
		// Must follow the GetComponent call above, since SetCanInteract writes to canvasGroup;
		// input stays blocked until a round starts.
		SetCanInteract(false);

		//CALCULATE SCORES BASED ON DIFFICULTY SPREADSHEET
		int difficulty = 1; // default to easy
		// If the target character is not found, the row for difficulty 1 is used.
		Character character = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
		if (character != null) {
			MiniGameHelper.SetCharacter(character);
			difficulty = MiniGameHelper.GetDifficulty();
			print(difficulty);
		}

		// Get spreadsheet data
		SpreadsheetTable difficultyTable = SpreadsheetDatabase.Instance.GetTable("compromise_game_difficulty");
		// Row 0 is skipped, and each difficulty uses two rows: the matching row holds the normal
		// weights in columns 2 to 6 (pink, green, yellow, orange, red), and the row after it holds
		// the cheat weights in the same columns. Only the first matching row is read, and if none
		// match, the field defaults stay.
		for (int i = 1; i < difficultyTable.arrayData.Length; i++) {
			int gameDiff = int.Parse(difficultyTable.arrayData[i][0]);
			if (gameDiff == difficulty) {
				startingPinkScore = ToolBox.ParseFloat(difficultyTable.arrayData[i][2]);
				startingGreenScore = ToolBox.ParseFloat(difficultyTable.arrayData[i][3]);
				startingYellowScore = ToolBox.ParseFloat(difficultyTable.arrayData[i][4]);
				startingOrangeScore = ToolBox.ParseFloat(difficultyTable.arrayData[i][5]);
				startingRedScore = ToolBox.ParseFloat(difficultyTable.arrayData[i][6]);

				cheatPinkScore = ToolBox.ParseFloat(difficultyTable.arrayData[i + 1][2]);
				cheatGreenScore = ToolBox.ParseFloat(difficultyTable.arrayData[i + 1][3]);
				cheatYellowScore = ToolBox.ParseFloat(difficultyTable.arrayData[i + 1][4]);
				cheatOrangeScore = ToolBox.ParseFloat(difficultyTable.arrayData[i + 1][5]);
				cheatRedScore = ToolBox.ParseFloat(difficultyTable.arrayData[i + 1][6]);

				break;
			}
		}

		// Each game starts from the normal weights, which also undoes a cheat bought in a previous
		// game.
		redScore = startingRedScore;
		orangeScore = startingOrangeScore;
		yellowScore = startingYellowScore;
		greenScore = startingGreenScore;
		pinkScore = startingPinkScore;
		// This callback scores each round; GameFinished clears it so that the last Success or Fail
		// text does not score again.
		resultsText.AnimationCompleteDelegate = new UIResultsText.AnimationCompleteHandler(OnResultsTextAnimationComplete);
		

		//INITIALIZE RESULT BAR
		miniGameResultsBar.Populate();

		roundNumber = 0;
		bonusCoins = RewardHelper.GetReward("#golfMeterJackpotBonus", MiniGameHelper.GetDifficulty()); // reward variable, tabled in spreadsheet

		SceneToolbox.SetActive(this.cheatButton, false);
		// Allows one paid cheat per game again.
		hasCheated = false;
	}

	public void StartGame(Character compromiseCharacter) {
		roundInProgress = true;
		
		//BEGIN GAME with a message on original case. Otherwise just start game
		if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutorialCompromiseGame1")) {
			// The hook puts the character's first name into the tutorial text; StartFirstRound
			// clears it before play begins.
			Top.Instance.Kitty.ProcessString = delegate(string str) {
				str = str.Replace("@characterFirstName", compromiseCharacter.firstName);
				return str;
			};
			// The first round starts through this callback only after the tutorial message is
			// dismissed, or at once when the message was already seen.
			Top.Instance.ShowTutorialMessage("#tutorialCompromiseGame1", StartFirstRound);
		}
		else {
			StartFirstRound();
		}
	}
	
	public void StopIndicatorPressed() {
		Top.Instance.Kitty.Hide(true);
		
		// Input and the cheat button are turned off at once, so the stop cannot be pressed twice
		// and the bar cannot be reconfigured while the feedback text plays.
		SetCanInteract(false);
		SceneToolbox.SetActive(this.cheatButton, false);
		
		// Get the segment where the indicator was stopped.  Show results.
		float resultsTweenTime = 1.0f;
		// Converts the bar's position into its own local space and zeroes x, so the feedback text
		// is centred horizontally over the bar.
		Vector3 resultsTextPosition = golfMeter.barRT.worldToLocalMatrix.MultiplyVector(golfMeter.barRT.position);
		resultsTextPosition.x = 0;
		float resultsTextMoveDistance = 300.0f;
		
		// Stopping cancels the indicator tween, so the indicator stays put;
		// OnResultsTextAnimationComplete reads the same segment again when this text's animation
		// ends.
		switch(golfMeter.StopAndGetSegment()) {
			case CompromiseMeterSegment.Pink:
				resultsText.Play(GameText.Hardcoded("Fabulous!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Pink);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_positive_02");
				break;

			case CompromiseMeterSegment.Green:
				resultsText.Play(GameText.Hardcoded("Good!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Green);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_positive_01");
				break;
				
			case CompromiseMeterSegment.Yellow:
				resultsText.Play(GameText.Hardcoded("Average!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Yellow);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_iscorrect_no");
				break;
		
			case CompromiseMeterSegment.Orange:
				resultsText.Play(GameText.Hardcoded("Poor!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Orange);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_negative_01");
				break;
				
			case CompromiseMeterSegment.Red:
				resultsText.Play(GameText.Hardcoded("Bad!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Red);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_negative_02");
				break;
		}
	}

	public int GetGameResultsPoints() {
		// Return points earned based on mini game bar
		return compromiseResultsBar.GetPoints();
	}
	
	public int GetGameRewardAmount() {
		// Return coins earned from Compromise Results based on reward variable
		return compromiseResultsBar.GetRewardAmount(compromiseResultsBar.GetPoints());
	}

	public GameResult GetGameResult() {
		// Return GameResult based on main results bar. Great if max points reached early
		return miniGameResultsBar.GetGameResult();
	}



	void StartFirstRound() {
		// Clears the name-substitution hook installed in StartGame.
		Top.Instance.Kitty.ProcessString = null;
		StartNextRound(false);
	}

	/// <summary>
	/// With reconfigureOnly true, as used by Cheat, the bar is resized while the indicator keeps
	/// sweeping from where it is, and no kitty message is shown; otherwise the indicator restarts
	/// from the left edge.
	/// </summary>
	void StartNextRound(bool reconfigureOnly) {
		roundInProgress = true;

		// Sweep time shrinks as rounds are scored: 1.6 seconds for round 0, 1.5 for round 1, and
		// 1.4 for round 2.
		float animationTime = 1.6f;
		
		//animate faster, based on scale per round
		if(roundNumber == 1) {
			animationTime = 1.5f;
		} else if(roundNumber == 2) {
			animationTime = 1.4f;
		}

		// Show "golf meter" indicator and area
		SceneToolbox.SetActive(this.golfMeter.gameObject, true);

		// Green's width includes pink's, yellow's includes both, and orange's includes all three,
		// all placed at one random position, with red as whatever lies outside; for example,
		// weights of 15, 15, 15, 15 and 40 give pink 40 / 100 = 0.4 of the width.
		golfMeter.SetupBarSegments(redScore, orangeScore, yellowScore, greenScore, pinkScore);
		golfMeter.AnimateIndicator(animationTime, !reconfigureOnly);
		SetCanInteract(true);

		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("compromise_meter_appear");

		// Once a cheat has been bought, the button stays hidden for the rest of the game.
		if (!hasCheated) {
			SceneToolbox.SetActive(this.cheatButton, true);		
		}
		
		if (!reconfigureOnly) {
			ShowKittyMessage();
		}
	}
	
	
	void OnResultsTextAnimationComplete() {

		SceneToolbox.SetActive(this.golfMeter.gameObject, false);

		// Reads the segment where the indicator was left; Yellow, or any segment not listed,
		// leaves points at 0 and the results bar untouched.
		CompromiseMeterSegment stopSegment = golfMeter.StopAndGetSegment();
		int points = 0;
		switch (stopSegment) {
			case CompromiseMeterSegment.Pink: {
				points = 2;
				break;
			}
				
			case CompromiseMeterSegment.Green: {
				points = 1;
				break;
			}

			case CompromiseMeterSegment.Orange: {
				points = -1;
				break;
			}

			case CompromiseMeterSegment.Red: {
				points = -2;
				break;
			}
		}
		
		if (points != 0) {
			miniGameResultsBar.UpdatePoints(points);
		}

		// Caps the count at 3, which "Is Game Finished" treats as the last round.
		if (roundNumber < 3) {
			roundNumber = roundNumber+1;
		}
		
		roundInProgress = false;

		// Returns control to the story graph through the node stored by the most recent
		// HandlePrototypeNode call.
		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}
	
	void SetCanInteract(bool canInteract) {
		// When off, the canvas group's controls neither respond nor catch raycasts.
		canvasGroup.interactable = canInteract;
		canvasGroup.blocksRaycasts = canInteract;
	}
	
	void ShowKittyMessage() {
		// This local HUD shadows the field made in Awake and uses the plain top-centre position.
		KittyMessageUI kittyUI = KittyMessageUI.MakeHUD();
		kittyUI.position = KittyMessageScreenPosition.TopCenter;
		string firstString = "#kittyUICompromiseGame01";
		// The introductory first string is passed only in round 0; later rounds show just the
		// title and body.
		if(roundNumber > 0) {
			firstString = String.Empty;
		}
		Top.Instance.Kitty.ShowMessageAndTitle(firstString, GameText.GetString ("#kittyUICompromiseGame01"), GameText.GetString ("#kittyUICompromiseGame02"), KittyUIHelper.GetKittyFaceForUIKey("#kittyUICompromiseGame01"), kittyUI, true);
	}
	
	
	void OnGameEnded(System.Action onSequenceComplete) {
		GameResult gameResult = GetGameResult();
		// Poor, and any other result not listed, counts as failure.
		bool completed = (gameResult == GameResult.Great || gameResult == GameResult.Good || gameResult == GameResult.Average);
		// Tell delegates that the game ended
		if (GameEnded != null) {
			GameEnded(completed);
		}
		
		StartCoroutine(GameFinished(completed, onSequenceComplete));
	}
	
	// Hide the message, show the results text, show jackpot, tell the delegate we're done
	IEnumerator GameFinished(bool completed, System.Action onSequenceComplete) {
		// Hides any round prompt immediately before the final text appears.
		Top.Instance.Kitty.Hide(true);	// fastskip
		
		// Show "Success!" or "Fail!" text
		float resultsTweenTime = 1.0f;
		Vector3 resultsTextPosition = miniGameResultsBar.transform.worldToLocalMatrix.MultiplyVector(miniGameResultsBar.transform.position);
		resultsTextPosition.x = 0;
		float resultsTextMoveDistance = 250.0f;
		
		resultsText.AnimationCompleteDelegate = null;	// We don't need to know about the completion of this results text because this is the end
		if (completed) {
			resultsText.Play (GameText.Hardcoded("Success!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Green);
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_positive_02");
		} else {
			resultsText.Play (GameText.Hardcoded("Fail!"), resultsTweenTime, resultsTextPosition, resultsTextMoveDistance, UIResultsText.TextColor.Red);
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_negative_02");
		}
		
		// Show jackpot if available
		GameResult result = GetGameResult ();
		// Repeats the completed test on a fresh read of the result, while the jackpot needs Great
		// specifically.
		bool success = (result == GameResult.Average) || (result == GameResult.Good) || (result == GameResult.Great);
		Debug.Log (result);
		bool jackpotWin = (result == GameResult.Great);
		
		// Lets the Success or Fail text play before any jackpot.
		yield return new WaitForSeconds(1.5f);
		
		if (jackpotWin) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");
			
			string key = "#kittyGame06";
			string coinString = GameText.GetString(key);
			coinString = coinString.Replace("@Coins", this.bonusCoins.ToString());	// need to pass in a string here because this switch must happen dynamically
			
				// Coins are added to the game state at once, while the on-screen total refreshes
				// only after the 2-second title display.
				GameWorld.GameState.AddCoins(this.bonusCoins, true);
				
				if (Top.Instance.Kitty != null) {
					string kittyFace = KittyUIHelper.GetKittyFaceForUIKey(key);
					Top.Instance.Kitty.ShowTitle(key, coinString, kittyFace, this.kittyUI, true);
				}
				
				yield return new WaitForSeconds(2.0f);
				
				Top.Instance.UpdateCoins(true);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("rewards_money_banking");
				
				yield return new WaitForSeconds(0.5f);
				if (Top.Instance.Kitty != null) {
					Top.Instance.Kitty.Hide();
				}

			yield return new WaitForSeconds(0.2f);
		}
		
		// Track completion of the game
		if (success) {
			// Only completed games are recorded, together with the difficulty.
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "compromise", MiniGameHelper.GetDifficulty());
		}

		// Clean up
		SceneToolbox.SetActive(this.gameObject, false);
		
		// Tell delegate that we're done.
		if (onSequenceComplete != null) {
			// Runs after the object is deactivated; for "Is Game Finished" this sends the story to
			// its "yes" output.
			onSequenceComplete();
		}
	}
	
	// Spend coins for cheating, which is your spot in the world economy.  Who do you think you are?!
	public void Cheat() {
		// Costs 20 coins; if the purchase fails, nothing changes and the button stays visible.
		if(Top.Instance.TryToMakePurchase(20)) {
			// Pulses the meter to 1.1 scale and back once as feedback.
			LeanTween.scale(this.golfMeter.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.15f).setLoopPingPong(1);
			
			redScore = cheatRedScore;
			orangeScore = cheatOrangeScore;
			yellowScore = cheatYellowScore;
			greenScore = cheatGreenScore;
			pinkScore = cheatPinkScore;
			
			// StartNextRound shows the cheat button again because hasCheated is still false at
			// this point, so the button is hidden after it and the flag is set last.
			StartNextRound(true);
			SceneToolbox.SetActive(this.cheatButton, false);
			
			hasCheated = true;
		}
	}



	/*
	 * STORY PROTOTYPE METHODS
	 */
	
	public bool HandlePrototypeNode(StoryContext context, fsData nodeData, fsData inputData, string nodeName) {
		// Stored on every call, so the scoring callback continues from whichever node was handled
		// last.
		currentStoryContext = context;
		currentNodeData = nodeData;
		
		// StoryLoveotron prototypes
		
		//	MG Compromise: Do Next Round
		if (ToolBox.StringCompare(nodeName, "Do Next Round")) {
			// If a round is already running, nothing happens here, and the story waits for that
			// round's scoring callback to follow the default output.
			if (!roundInProgress) {
				StartNextRound(false);
			}
		}
		
		//	MG Compromise: Get Compromise Game Round Number
		else if (ToolBox.StringCompare(nodeName, "Get Compromise Game Round Number")) {
			StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", "integer", new fsData(this.roundNumber));
			// The round number is written as the node's output variable before the call stack is
			// popped.
			context.PopCallStack();
		}
		
		//	MG Compromise: Get Round Result
		else if (ToolBox.StringCompare(nodeName, "Get Round Result")) {
			string result = "bad";
			// Stopping here also freezes the indicator; Red, or any segment not listed, leaves the
			// output as "bad".
			switch (this.golfMeter.StopAndGetSegment()) {
			case CompromiseMeterSegment.Pink:
				result = "fabulous";
				break;
				
			case CompromiseMeterSegment.Green:
				result = "good";
				break;
				
			case CompromiseMeterSegment.Yellow:
				result = "neutral";
				break;
				
			case CompromiseMeterSegment.Orange:
				result = "poor";
				break;
			}
			context.GoToNamedOutput(nodeData, result);
		}
		
		//	MG Compromise: Is Game Finished
		else if (ToolBox.StringCompare(nodeName, "Is Game Finished")) {
			// The game is finished when the results bar is full or after three scored rounds; the
			// "yes" output waits until the whole closing sequence in GameFinished has run.
			bool finished = this.miniGameResultsBar.IsAtMaxPoints() || (this.roundNumber == 3);
			if (finished) {
				OnGameEnded(() => {
					context.GoToNamedOutput(nodeData, "yes");
				});
			}
			else {
				context.GoToNamedOutput(nodeData, "no");
			}
		}
		
		//	MG Compromise: Is Game Finished Early
		else if (ToolBox.StringCompare(nodeName, "Is Game Finished Early")) {
			// Only a full results bar counts here; the round count is ignored.
			if (this.miniGameResultsBar.IsAtMaxPoints()) {
				context.GoToNamedOutput(nodeData, "yes");
			}
			else {
				context.GoToNamedOutput(nodeData, "no");
			}
		}
		
		//	MG Compromise: Get Game Result
		else if (ToolBox.StringCompare(nodeName, "Get Game Result")) {
			GameResult result = this.miniGameResultsBar.GetGameResult();
			string outputStr = "bad";
			switch (result) {
			case GameResult.Great:
				outputStr = "fabulous";
				break;
				
			case GameResult.Good:
				outputStr = "good";
				break;
				
			// Average and Poor share the "poor" output, and any other unlisted result gives "bad".
			case GameResult.Average:
			case GameResult.Poor:
				outputStr = "poor";
				break;
			}
			context.GoToNamedOutput(nodeData, outputStr);
		}
		else {
			// Unknown node names are left for other handlers; returning true means this class
			// handled the node.
			return false;
		}
		return true;
	}
	
	void PostGameAnimationFinished() {
		// Hides the results bar that Populate shows.
		SceneToolbox.SetActive(this.miniGameResultsBar.gameObject, false);
	}
}
