/*
 * A test scene that launches each mini game from a menu at a chosen difficulty and drives it round
 * by round through callbacks until it finishes. Start builds a random character whose occupation
 * success level is the difficulty, hands it to MiniGameHelper, and caches any mini game components
 * already placed under this object. Each Test method hides the menu, loads its game by name if no
 * component is cached, populates it and assigns the callbacks that advance rounds or end the game.
 * The shared roundsRemaining counter is reset by whichever Test method uses it. ReturnToMenu
 * either reloads the scene or shows the menu again, depending on a flag that only the pinball,
 * pachinko and thin ice launchers clear.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MiniGamesTestingScene : MonoBehaviour
{
	public Camera mainCamera;
	public RectTransform mainMenuParent;

	public TextMeshProUGUI difficultyText;
	public Slider difficultySlider;
	
	/// <summary>
	/// Static so the chosen difficulty survives ReloadScene; every other field is rebuilt when the
	/// scene loads again.
	/// </summary>
	private static int miniGameDifficulty = 1;
	private PinballMachine pinballMachine;
	private PachinkoGame pachinkoGame;
	private ThinIceGame thinIceGame;
	private CustomerFeedbackGame customerFeedbackGame;
	private RotateNFix rotateNFixGame;
	private PipeProblems pipeProblemsGame;
	private TreasureHunt treasureHuntGame;
	private Phone phoneGame;
	private BlackjackGame blackjackGame;
	private JarOpener jarOpenerGame;
	private SmoothieMaker smoothieMakerGame;
	private HiddenInsectsGame hiddenInsectsGame;
	private Mastermind mastermindGame;
	private WeddingVowsGame weddingVowsGame;
	private DreamsGame dreamsGame;
	private Character difficultyCharacter;
	
	/// <summary>
	/// Read by ReturnToMenu: true means the scene is reloaded instead of just showing the menu.
	/// Launchers that never clear it always end in a reload.
	/// </summary>
	private bool miniGameRequiresSceneReload = true;
	/// <summary>
	/// Shared by every game that counts rounds or attempts, so each launcher that relies on it sets
	/// its own starting value.
	/// </summary>
	private int roundsRemaining = 5;

	/// <summary>
	/// Passed to the phone game on every populate, including each retry after a wrong entry.
	/// </summary>
	private int[] phoneGameCombination = new int[4] { 1, 2, 3, 4 };

	// mastermind (used for hypnotherapy)
	private int[] hypnotherapyGuesses;
	/// <summary>
	/// Position of the next guess item to evaluate; the evaluation callback reads and advances it
	/// until it reaches 3.
	/// </summary>
	private int hypnotherapyGuessIndex;

	private void Start()
	{
		// make sure the correct aspect ratio is used
		Top.Instance.CorrectAspectRatio();

		// create the character
		difficultyCharacter = Character.Create();
		difficultyCharacter.NewRandomCharacter(false);

		// set the character's difficulty
		difficultyCharacter.Occupation.successLevel = miniGameDifficulty;

		// put it into the mini game helper
		MiniGameHelper.SetCharacter(difficultyCharacter);

		// setup UI
		difficultySlider.value = miniGameDifficulty;
		// Shows the stored difficulty on the slider and label so they stay in step after a reload.
		difficultyText.text = miniGameDifficulty.ToString();

		// cache the GameObjects for faster loading between mini games
		pinballMachine = GetComponentInChildren<PinballMachine>(true);
		// Passing true includes inactive children. A game not placed in the scene leaves its field
		// null, and its launcher then loads it by name.
		pachinkoGame = GetComponentInChildren<PachinkoGame>(true);
		thinIceGame = GetComponentInChildren<ThinIceGame>(true);
		customerFeedbackGame = GetComponentInChildren<CustomerFeedbackGame>(true);
		rotateNFixGame = GetComponentInChildren<RotateNFix>(true);
		treasureHuntGame = GetComponentInChildren<TreasureHunt>(true);
		phoneGame = GetComponentInChildren<Phone>(true);
		blackjackGame = GetComponentInChildren<BlackjackGame>(true);
		jarOpenerGame = GetComponentInChildren<JarOpener>(true);
		smoothieMakerGame = GetComponentInChildren<SmoothieMaker>(true);
		hiddenInsectsGame = GetComponentInChildren<HiddenInsectsGame>(true);
		mastermindGame = GetComponentInChildren<Mastermind>(true);
		weddingVowsGame = GetComponentInChildren<WeddingVowsGame>(true);
		dreamsGame = GetComponentInChildren<DreamsGame>(true);

		// show the top bar so we can see how many coins we get
		SceneToolbox.SetActive(Top.Instance.kittyPauseButton.coinsObject.gameObject, true);
	}

	/// <summary>
	/// Called by every game's final callback, so this is the single exit path back to the menu.
	/// </summary>
	public void ReturnToMenu()
	{
		// return to the menu
		if (miniGameRequiresSceneReload)
		{
			// mini games can't currently be reinitialized if they've been destroyed, so reload the whole scene
			ReloadScene();
		}
		else
		{
			// otherwise show the menu
			SceneToolbox.SetActive(mainMenuParent.gameObject, true);
			// Set back to true so the next game reloads the scene unless its launcher clears the
			// flag again.
			miniGameRequiresSceneReload = true;
		}
	}

	public void TestPinball()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);
		// Cleared so that returning from pinball only shows the menu again and keeps the loaded
		// machine for reuse.
		miniGameRequiresSceneReload = false;

		// load the minigame if necessary
		if (pinballMachine == null)
		{
			// Loads the named object under this GameObject with the main camera, only when no
			// cached component was found.
			var pinballObject = SceneToolbox.LoadDynamicSceneObject("Pinball Machine", gameObject, mainCamera);
			if (pinballObject != null)
			{
				pinballMachine = pinballObject.GetComponent<PinballMachine>();
			}
			else
			{
				Debug.LogError("Failed to load Pinball Machine.");
			}
		}

		pinballMachine.Populate(miniGameDifficulty);
		// Removed before adding, so the handler stays attached once even when the game is reused
		// without a scene reload.
		pinballMachine.onGameComplete -= OnPinballGameComplete;
		pinballMachine.onGameComplete += OnPinballGameComplete;
	}

	/// <summary>
	/// Results are ignored; finishing pinball just returns to the menu.
	/// </summary>
	private void OnPinballGameComplete(bool success, int ballsLeft)
	{
		ReturnToMenu();
	}

	public void TestPachinko()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);
		miniGameRequiresSceneReload = false;

		// load the minigame if necessary
		if (pachinkoGame == null)
		{
			var pachinkoObject = LoadDynamicSceneObject("Pachinko Machine");
			if (pachinkoObject != null)
			{
				pachinkoGame = pachinkoObject.GetComponent<PachinkoGame>();
			}
			else
			{
				Debug.LogError("Failed to load pachinko game.");
			}
		}

		// Reset on each launch because the field is shared and a reused pachinko machine would
		// otherwise start from a leftover count.
		roundsRemaining = 5;

		// Assigned with = so relaunching the reused game replaces the handler instead of adding a
		// second one.
		pachinkoGame.onRoundComplete = OnPachinkoRoundComplete;
		pachinkoGame.Populate(miniGameDifficulty, roundsRemaining);
	}

	private void OnPachinkoRoundComplete(bool success)
	{
		// go to the next round until they're all complete
		roundsRemaining--;
		// With 5 rounds, the first four completions call NewRound (5→4…2→1) and the fifth brings
		// the count to 0, clears the bins and leaves.
		if (roundsRemaining > 0)
		{
			pachinkoGame.NewRound(true);
		}
		else
		{
			pachinkoGame.ResetBinObjects();
			ReturnToMenu();
		}
	}

	public void TestThinIce()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);
		miniGameRequiresSceneReload = false;

		// load the minigame if necessary
		if (thinIceGame == null)
		{
			var thinIceObject = LoadDynamicSceneObject("Thin Ice Game");
			if (thinIceObject != null)
			{
				thinIceGame = thinIceObject.GetComponent<ThinIceGame>();
			}
			else
			{
				Debug.LogError("Failed to load thin ice game.");
			}
		}

		// Plain assignment keeps one handler even though thin ice is reused without a reload.
		thinIceGame.onGameComplete = OnThinIceGameComplete;
		thinIceGame.Populate(miniGameDifficulty);
	}

	private void OnThinIceGameComplete(bool success)
	{
		ReturnToMenu();
	}

	public void TestCustomerFeedback()
	{
		// The reload flag is not cleared here, so ReturnToMenu reloads the scene after this game.
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (customerFeedbackGame == null)
		{
			var customerFeedbackObject = LoadDynamicSceneObject("Customer Feedback Game");
			if (customerFeedbackObject != null)
			{
				customerFeedbackGame = customerFeedbackObject.GetComponent<CustomerFeedbackGame>();
			}
			else
			{
				Debug.LogError("Failed to load customer feedback game.");
			}
		}

		customerFeedbackGame.onRoundComplete = OnCustomerFeedbackRoundComplete;
		customerFeedbackGame.onResultsPrepared = OnCustomerFeedbackResultsPrepared;
		customerFeedbackGame.onResultRevealed = OnCustomerFeedbackResultRevealed;

		customerFeedbackGame.Populate(miniGameDifficulty);

		// Starts the first round before the counter is set; the size round is not counted in
		// roundsRemaining.
		customerFeedbackGame.NextRound("size");
		roundsRemaining = 2;
	}

	private void OnCustomerFeedbackRoundComplete()
	{
		// With the counter at 2, the first two completions start staff rounds (2→1, 1→0) and the
		// third starts the results reveal, giving three rounds in all.
		if (roundsRemaining > 0)
		{
			// next round
			roundsRemaining--;
			customerFeedbackGame.NextRound("staff");
		}
		else
		{
			// start results
			customerFeedbackGame.StartResultsReveal();
		}
	}

	private void OnCustomerFeedbackResultsPrepared()
	{
		// The results reveal is a chain: preparing results reveals the first, and each reveal asks
		// for the next until the feedback bar reports it is finished.
		customerFeedbackGame.RevealNextResult();
	}

	private void OnCustomerFeedbackResultRevealed(string topic, bool isCorrect)
	{
		if (customerFeedbackGame.feedbackBar.FinishedResults)
		{
			// return to menu
			SceneToolbox.SetActive(customerFeedbackGame.gameObject, false);
			ReturnToMenu();
		}
		else
		{
			customerFeedbackGame.RevealNextResult();
		}
	}

	public void TestWireWorries()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (rotateNFixGame == null)
		{
			var rotateNFixObject = SceneToolbox.LoadDynamicSceneObject("Rotate'n'Fix Game", gameObject, mainCamera);
			if (rotateNFixObject != null)
			{
				rotateNFixGame = rotateNFixObject.GetComponent<RotateNFix>();
			}
			else
			{
				Debug.LogError("Failed to load Wire Worries.");
			}
		}

		// Stay 0 for any difficulty outside the cases below.
		int gridSize = 0;
		int pieces = 0;

		// Pieces are always grid size plus 2: difficulty 0 or 1 gives a 4 grid with 6 pieces, 2
		// gives 6 with 8, and 3 or 4 gives 8 with 10.
		switch(miniGameDifficulty)
		{
			case 0:
			case 1:
				gridSize = 4;
				pieces = gridSize + 2;
				break;
			case 2:
				gridSize = 6;
				pieces = gridSize + 2;
				break;
			case 3:
			case 4:
				gridSize = 8;
				pieces = gridSize + 2;
				break;
		}

		rotateNFixGame.SetSkin("wires");
		rotateNFixGame.Populate(gridSize, pieces, miniGameDifficulty);
		rotateNFixGame.onGameComplete = OnWireWorriesGameComplete;
	}

	private void OnWireWorriesGameComplete(bool success, int movesTaken)
	{
		ReturnToMenu();
	}

	public void TestPipeProblems()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (pipeProblemsGame == null)
		{
			var pipeProblemsObject = SceneToolbox.LoadDynamicSceneObject("Pipe Problems Game", gameObject, mainCamera);
			if (pipeProblemsObject != null)
			{
				pipeProblemsGame = pipeProblemsObject.GetComponent<PipeProblems>();
			}
			else
			{
				Debug.LogError("Failed to load Pipe Problems.");
			}
		}

		int gridWidthHeight = 0;

		// Difficulty 0 or 1 gives a 2×2 grid, 2 gives 3×3, and 3 or 4 gives 4×4; any other value
		// leaves 0.
		switch(miniGameDifficulty)
		{
			case 0:
			case 1: gridWidthHeight = 2; break;
			case 2: gridWidthHeight = 3; break;
			case 3:
			case 4: gridWidthHeight = 4; break;
		}

		pipeProblemsGame.Populate(gridWidthHeight, 1);
		pipeProblemsGame.onIntroComplete = OnPipeGameIntroComplete;
		// Added with += on each launch; the scene is reloaded after this game.
		pipeProblemsGame.onGameComplete += OnPipeProblemsGameComplete;
	}

	private void OnPipeGameIntroComplete()
	{
		// wait for a bit before starting first round
		CoroutineUtils.AfterGameSecondsCoroutine(2.0f, () =>
		{
			// Runs once the delay passes; the first round does not start until the intro has
			// completed.
			pipeProblemsGame.StartNewRound();
		});
	}

	private void OnPipeProblemsGameComplete(bool success, int movesTaken)
	{
		ReturnToMenu();
	}

	public void TestScratchTheItch()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (treasureHuntGame == null)
		{
			var treasureHuntObject = SceneToolbox.LoadDynamicSceneObject("Treasure Hunt Game", gameObject, mainCamera);
			if (treasureHuntObject != null)
			{
				treasureHuntGame = treasureHuntObject.GetComponent<TreasureHunt>();
			}
			else
			{
				Debug.LogError("Failed to load Treasure Hunt Game.");
			}
		}

		// Uses a fixed argument of 3 rather than the slider difficulty.
		treasureHuntGame.Populate(3);
		treasureHuntGame.onGameComplete = OnScratchTheItchGameComplete;
		treasureHuntGame.onRoundComplete = OnScratchTheItchRoundComplete;
		treasureHuntGame.StartNewRound();
	}

	private void OnScratchTheItchGameComplete(bool success)
	{
		ReturnToMenu();
	}

	/// <summary>
	/// Every finished round starts another, whatever its result, so only the game complete callback
	/// ends this test.
	/// </summary>
	private void OnScratchTheItchRoundComplete(bool success, IntVector2 offset)
	{
		treasureHuntGame.StartNewRound();
	}

	public void TestPhoneLock()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);
		
		// load the minigame if necessary
		if (phoneGame == null)
		{
			var phoneObject = SceneToolbox.LoadDynamicSceneObject("Phone", gameObject, mainCamera);
			if (phoneObject != null)
			{
				phoneGame = phoneObject.GetComponent<Phone>();
			}
			else
			{
				Debug.LogError("Failed to load Phone game.");
			}
		}

		// Three attempts: a wrong entry lowers this and tells the phone how many remain, and the
		// third wrong entry ends the test.
		roundsRemaining = 3;
		phoneGame.Populate(phoneGameCombination);
		phoneGame.onNumberEntered = OnPhoneGameNumberEntered;
	}

	private void OnPhoneGameNumberEntered(bool success)
	{
		roundsRemaining--;
		// Example: wrong, wrong, right goes 3→2 (retry), 2→1 (retry), then success returns to the
		// menu even though one attempt was left.
		if (roundsRemaining == 0 || success)
		{
			ReturnToMenu();
		}
		else
		{
			phoneGame.attemptsRemaining = roundsRemaining;
			// Re-populates after half a second so the phone resets for the next attempt.
			CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () => phoneGame.Populate(phoneGameCombination));
		}
	}

	public void TestArgument()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (blackjackGame == null)
		{
			var blackjackObject = SceneToolbox.LoadDynamicSceneObject("Blackjack Game", gameObject, mainCamera);
			if (blackjackObject != null)
			{
				blackjackGame = blackjackObject.GetComponent<BlackjackGame>();
			}
			else
			{
				Debug.LogError("Failed to load blackjack game.");
			}
		}

		blackjackGame.Populate();
		blackjackGame.onRoundComplete = OnBlackjackGameRoundComplete;
		blackjackGame.onFailedAttempt = OnBlackjackFailedAttempt;
		blackjackGame.DoNextRound();
	}

	/// <summary>
	/// Any round completion, won or lost, hides the game and ends the test.
	/// </summary>
	private void OnBlackjackGameRoundComplete(bool success)
	{
		SceneToolbox.SetActive(blackjackGame.gameObject, false);
		ReturnToMenu();
	}

	/// <summary>
	/// A failed attempt does not end the test; the game is reset with an expression change and the
	/// same flow starts again.
	/// </summary>
	private void OnBlackjackFailedAttempt()
	{
		// reset with expression change
		blackjackGame.Reset(true);
		blackjackGame.DoNextRound();
	}

	public void TestJarOpener()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (jarOpenerGame == null)
		{
			var jarOpenerObject = SceneToolbox.LoadDynamicSceneObject("Jar Opener Game", gameObject, mainCamera);
			if (jarOpenerObject != null)
			{
				jarOpenerGame = jarOpenerObject.GetComponent<JarOpener>();
			}
			else
			{
				Debug.LogError("Failed to load jar opener game.");
			}
		}

		// Init takes the difficulty before Populate, which takes no arguments.
		jarOpenerGame.Init(miniGameDifficulty);
		jarOpenerGame.Populate();
		jarOpenerGame.onGameComplete = OnJarOpenerGameComplete;
	}

	private void OnJarOpenerGameComplete(bool success, int movesTaken)
	{
		ReturnToMenu();
	}

	public void TestSmoothieMaker()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (smoothieMakerGame == null)
		{
			var smoothieMakerObject = SceneToolbox.LoadDynamicSceneObject("Smoothie Maker Game", gameObject, mainCamera);
			if (smoothieMakerObject != null)
			{
				smoothieMakerGame = smoothieMakerObject.GetComponent<SmoothieMaker>();
			}
			else
			{
				Debug.LogError("Failed to load smoothie maker game.");
			}
		}

		smoothieMakerGame.Populate(miniGameDifficulty);
		smoothieMakerGame.onGameComplete = OnSmoothieMakerGameComplete;
	}

	private void OnSmoothieMakerGameComplete(bool success, int movesTaken)
	{
		ReturnToMenu();
	}

	public void TestHiddenInsects()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (hiddenInsectsGame == null)
		{
			var hiddenInsectsObject = SceneToolbox.LoadDynamicSceneObject("Hidden Insects Game", gameObject, mainCamera);
			if (hiddenInsectsObject != null)
			{
				hiddenInsectsGame = hiddenInsectsObject.GetComponent<HiddenInsectsGame>();
			}
			else
			{
				Debug.LogError("Failed to load hidden insects game.");
			}
		}

		hiddenInsectsGame.Populate(miniGameDifficulty);
		hiddenInsectsGame.onGameComplete = OnHiddenInsectsGameComplete;
	}

	private void OnHiddenInsectsGameComplete(bool success)
	{
		ReturnToMenu();
	}

	public void TestHypnotherapy()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// Set before loading; it is the number of guesses the player gets and is passed to the
		// game for each new round.
		roundsRemaining = 3;

		// load the minigame if necessary
		if (mastermindGame == null)
		{
			var mastermindObject = SceneToolbox.LoadDynamicSceneObject("Mastermind Game", gameObject, mainCamera);
			if (mastermindObject != null)
			{
				mastermindGame = mastermindObject.GetComponent<Mastermind>();
			}
			else
			{
				Debug.LogError("Failed to load mastermind game.");
			}
		}

		mastermindGame.Populate(miniGameDifficulty);
		mastermindGame.onGuessSubmitted = OnHypnotherapyGuessSubmitted;
		mastermindGame.SetupForNewRound(roundsRemaining);
	}

	private void OnHypnotherapyGuessSubmitted(int[] guess)
	{
		// reveal the guesses and show if they are correct or not
		hypnotherapyGuesses = guess;
		hypnotherapyGuessIndex = 0;
		
		// kick off evaluation
		mastermindGame.EvaluateItem(0, guess[0], OnHypnotherapyItemEvaluated);
		// Advanced after the first request, so the callback continues at item 1.
		hypnotherapyGuessIndex++;
	}

	private void OnHypnotherapyItemEvaluated(MastermindGuessStatus status)
	{
		// Items 0, 1 and 2 are evaluated one after another, each started from the previous item's
		// callback; only then is the whole guess checked.
		if (hypnotherapyGuessIndex < 3)
		{
			// evaluate the next item
			mastermindGame.EvaluateItem(hypnotherapyGuessIndex, hypnotherapyGuesses[hypnotherapyGuessIndex], OnHypnotherapyItemEvaluated);
			hypnotherapyGuessIndex++;
		}
		else
		{
			// done with evaluation, so check if we won
			bool foundWrong = false;
			// The comparison runs over the correct sequence's size, while evaluation above always
			// stops after three items.
			for (int i = 0; i < mastermindGame.correctSequence.size; i++)
			{
				if (hypnotherapyGuesses[i] != mastermindGame.correctSequence[i])
				{
					foundWrong = true;
				}
			}

			// Rounds continue only while more than one remains: starting at 3, wrong guesses go
			// 3→2 and 2→1, and the third guess ends the test whether or not it is right.
			if (foundWrong && roundsRemaining > 1)
			{
				// prepare for the next round
				roundsRemaining--;
				mastermindGame.ShowGuesses(roundsRemaining);
				mastermindGame.SetupForNewRound(roundsRemaining);
			}
			else
			{
				// return to menu
				ReturnToMenu();
			}
		}
	}

	public void TestWeddingVows()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);

		// load the minigame if necessary
		if (weddingVowsGame == null)
		{
			var weddingVowsObject = SceneToolbox.LoadDynamicSceneObject("Wedding Vows Game", gameObject, mainCamera);
			if (weddingVowsObject != null)
			{
				weddingVowsGame = weddingVowsObject.GetComponent<WeddingVowsGame>();
			}
			else
			{
				Debug.LogError("Failed to load wedding vows game.");
			}
		}

		weddingVowsGame.Populate(miniGameDifficulty);
		// The first round starts only when the intro finishes; each later round starts from the
		// item chosen handler.
		weddingVowsGame.onIntroComplete = NextWeddingVowsRound;
		weddingVowsGame.onItemChosen = OnWeddingVowsItemChosen;
	}

	private void NextWeddingVowsRound()
	{
		weddingVowsGame.ChooseNextTopic();
		weddingVowsGame.DoNextRound();
	}

	private void OnWeddingVowsItemChosen(WeddingVowsGameTopic topic)
	{
		bool isCorrect = (topic == weddingVowsGame.CurrentTopic);

		// The game decides when it is over; until then every chosen item, right or wrong, moves on
		// to a new topic and round.
		if (weddingVowsGame.CheckGameFinished())
		{
			ReturnToMenu();
		}
		else
		{
			NextWeddingVowsRound();
		}
	}

	public void TestDreams()
	{
		SceneToolbox.SetActive(mainMenuParent.gameObject, false);
		roundsRemaining = 5;

		// load the minigame if necessary
		if (dreamsGame == null)
		{
			var dreamsObject = SceneToolbox.LoadDynamicSceneObject("Dreams Game", gameObject, mainCamera);
			if (dreamsObject != null)
			{
				dreamsGame = dreamsObject.GetComponent<DreamsGame>();
			}
			else
			{
				Debug.LogError("Failed to load dreams game.");
			}
		}

		// Eight topics, each a key paired with an icon name, make up the pool the dreams game is
		// populated from.
		BetterList<PairsGameTopic> topics = new BetterList<PairsGameTopic>();
		topics.Add(new PairsGameTopic("external", "ambitions_trophy_icon"));
		topics.Add(new PairsGameTopic("internal", "ambitions_internal_icon"));
		topics.Add(new PairsGameTopic("world", "ambitions_globe_icon"));
		topics.Add(new PairsGameTopic("training", "ambitions_training_icon"));
		topics.Add(new PairsGameTopic("breakthrough", "ambitions_breakthrough_icon"));
		topics.Add(new PairsGameTopic("establish", "ambitions_establish_icon"));
		topics.Add(new PairsGameTopic("home", "ambitions_house_icon"));
		topics.Add(new PairsGameTopic("random", "ambitions_money_icon"));
		
		dreamsGame.Populate(topics, miniGameDifficulty);
		dreamsGame.onRoundComplete = OnDreamsGameRoundComplete;
		dreamsGame.NewRound();
	}

	private void OnDreamsGameRoundComplete(bool success)
	{
		// Five rounds in all: one started at launch, then four more before the count reaches 0 and
		// the test returns to the menu.
		roundsRemaining--;
		if (roundsRemaining > 0)
		{
			dreamsGame.NewRound();
		}
		else
		{
			ReturnToMenu();
		}
	}

	public void OnDifficultySliderChanged(float value)
	{
		// Reads the slider itself instead of the passed value; the cast drops any fraction.
		miniGameDifficulty = (int)difficultySlider.value;
		difficultyText.text = miniGameDifficulty.ToString();
		// Updates the same character handed to MiniGameHelper in Start, so games populated later
		// see the new difficulty.
		difficultyCharacter.Occupation.successLevel = miniGameDifficulty;
	}

	public void ReturnToGame()
	{
		Top.Instance.NewGame(true);
	}

	public void ReloadScene()
	{
		// Reloading rebuilds every cached game and the menu, while the static difficulty carries
		// over.
		SceneManager.LoadScene("MiniGamesTesting");
	}
	
	/// <summary>
	/// Shorthand for loading a named game object under this GameObject with the main camera.
	/// </summary>
	protected GameObject LoadDynamicSceneObject(string name)
	{
		return SceneToolbox.LoadDynamicSceneObject(name, gameObject, mainCamera);
	}
}
