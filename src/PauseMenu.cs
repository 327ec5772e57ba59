/*
 * Runs the pause overlay as a single persistent instance. Paused shows it and freezes either the
 * in-game clock or the global time scale, depending on the current scene flow; UnPaused hides it
 * and restores what was frozen. The overlay switches between a main screen and sub-screens
 * (options, quit, screenshot, debug) by toggling their GameObjects. The options and quit screens
 * return to the main screen through onCloseScreen callbacks hooked up in Awake. It also browses
 * tips from the kitty_tips table, grouping rows by category once per player level and cycling
 * through either all rows or one category's rows.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using IsoTools;
using TMPro;

public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its own GameObject.
	/// </summary>
	static PauseMenu Instance;

	public GameObject pcButtons;
	public GameObject mobileButtons;
	public GameObject pauseScreen;
	public TopDebugScreen debugScreen;
	public ScreenshotScreen screenshotScreen;
	public QuitGameScreen quitGameScreen;
	public OptionsPauseScreen optionsScreen;
	public KittyMessage kitty;
	public Toggle largeTextToggle;
	public UIImage largeTextIcon;
	public TextMeshProUGUI tipCategoryLabel;
	public Button privacyPolicyButton;
	public Button rateGameButton;
	public Button quitGameButton;
	public TextMeshProUGUI bundleVersion;

	public AudioClip backAudio;
	public AudioClip screenshotAudio;
	public AudioClip[] toggleSoundOptionsAudio;
	public AudioClip[] changeKittyTipAudio;
	public AudioClip openAudio;
	public AudioClip[] musicClip;
	public AudioClip[] selectionClip;
	public AudioClip[] voxClip;
	int musicClipNo;

	public Button debugMenuButton;

	/// <summary>
	/// Fetched on first access, then cached for the life of the object.
	/// </summary>
	SpreadsheetTable _table;
	public SpreadsheetTable table
	{
		get
		{
			if(_table == null)
			{
				_table = SpreadsheetDatabase.Instance.GetTable("kitty_tips");
			}

			return _table;
		}
	}
	/// <summary>
	/// Maps a category name from column 1 of the table to the row indices in it that the tip
	/// generator allows; tipCategoryList keeps the same names in first-seen order for index-based
	/// cycling.
	/// </summary>
	Dictionary<string, List<int>> tipDictionary = new Dictionary<string, List<int>>();
	List<string> tipCategoryList = new List<string>();

	int[] musicClips = {0, 1, 2, 3, 4};
	KittyTipGenerator tipGenerator = new KittyTipGenerator();

	bool initialUnpause = true;
	/// <summary>
	/// -1 means all tips; 0 and above index tipCategoryList.
	/// </summary>
	int currentTipCategory = -1;
	/// <summary>
	/// Player level the tip lists were built for; the starting value of -1 forces a build on the
	/// first SetupTips.
	/// </summary>
	int tipLevel = -1;
	/// <summary>
	/// Shared by both modes: a table row index when showing all tips, and an index into the
	/// category's row list otherwise, so its value carries over when the mode changes.
	/// </summary>
	int currentTipIndex = 0;

	void Awake ()
	{
		if(PauseMenu.Instance)
		{
			DestroyImmediate(this.gameObject);
		}
		else
		{
			Instance = this;
			// The close handlers are subscribed only once, by the surviving instance.
			DontDestroyOnLoad(this);
			SetupTips();
			optionsScreen.onCloseScreen += OnCloseOptions;
			quitGameScreen.onCloseScreen += OnCloseQuit;
		}
	}

	void OnCloseQuit ()
	{
		MainScreen ();
	}

	void OnCloseOptions ()
	{
		MainScreen ();
	}

	/// <summary>
	/// Simulation pause state captured when pausing in the Kittyville flow, so unpausing restores
	/// it instead of forcing the clock to run.
	/// </summary>
	bool wasPaused;
	public void Paused()
	{
		SceneToolbox.SetActive (gameObject, true);
		MainScreen ();
		SceneToolbox.SetActive (debugMenuButton.gameObject, Top.Instance.isDebug);

		ToolBox.Shuffle (musicClips);

		// Rebuilds the tip lists only if the player's level has changed since the last build.
		SetupTips ();

		SetPaused(true);
	}

	void SetPaused(bool paused)
	{
		KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;

		if(paused)
		{
			MasterAudio.PlaySoundAndForget("dial_kittyphone");
		}

		// In the Kittyville flow only the game clock is stopped and the pause ambience group
		// muted; other flows stop global time and pause the music and ambient buses.
		if(sceneRoot != null && sceneRoot.CurrentScreenFlow == KittyvilleSceneFlow.Kittyville)
		{
			if(paused)
			{
				wasPaused = sceneRoot.gameSimulationController.IsPaused;
			}

			if(paused)
			{
				sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused (paused);
				MasterAudio.MuteGroup("amb_pause_loop", true);
			}
			else
			{
				sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused (wasPaused);
				MasterAudio.UnmuteGroup("amb_pause_loop", true);
			}
		}
		else
		{
			if(paused)
			{
				// Scaled time stops here, but Time.realtimeSinceStartup, which the options
				// countdown reads, keeps advancing.
				Time.timeScale = 0;
				MasterAudio.PauseBus("MusicBus");
				MasterAudio.PauseBus("AmbientBus");
			}
			else
			{
				Time.timeScale = 1;
				MasterAudio.UnpauseBus("MusicBus");
				MasterAudio.UnpauseBus("AmbientBus");
			}

			// Map music is stopped on both pause and unpause in every flow except avatar creation
			// and progression.
			if(sceneRoot != null && 
				sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.AvatarCreation && 
				sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.Progression)
			{
				sceneRoot.StopMapMusic();
			}
		}
	}

	public void UnPaused ()
	{
		SceneToolbox.SetActive (gameObject, false);

		// The first unpause plays no back sound; every later one does.
		if(initialUnpause)
		{
			initialUnpause = false;
		}
		else
		{
			PlayBackSFX ();
		}

		VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
		if(vocalTools != null)
		{
			vocalTools.AllowKittyVOToBeReplayed("kittyPauseBubble");
		}

		SetPaused (false);
	}

	public void PrivacyPolicy ()
	{
		Application.OpenURL(URL.privacyPolicy);
	}

	public void RateGame ()
	{
		Debug.Log ("Rate My Game Pressed: " + Application.platform);
		SocialManager.RateGame ();
		GameWorld.GameState.player.ratedGameStatus = Rated_Game_Status.STATUS.RATE_THEY_CAN;
	}

	void SetupTips()
	{
		if(GameWorld.GameState.player.GetLevel() != tipLevel)
		{
			tipDictionary.Clear();
			tipCategoryList.Clear();

			int count = table.arrayData.Length;
			// Starts at 1 because row 0 of the table is the header.
			for(int i = 1; i < count; i++)
			{
				bool showRow = tipGenerator.CanShowRow(i);

				if(showRow)
				{
					string row = table.arrayData[i][1];
					if(!tipDictionary.ContainsKey(row))
					{
						tipDictionary.Add(row, new List<int>());
						tipCategoryList.Add(row);
					}

					tipDictionary[row].Add(i);
				}
			}

			tipLevel = GameWorld.GameState.player.GetLevel();
		}
	}

	public void MainScreen()
	{
		SceneToolbox.SetActive (mobileButtons, true);
		SceneToolbox.SetActive (pcButtons, false);

		largeTextToggle.isOn = GameWorld.GameView.largeTextMode;
		largeTextIcon.ChangeSprite(largeTextToggle.isOn ? "accept" : "cancel");

		SceneToolbox.SetActive(pauseScreen.gameObject, true);
		SceneToolbox.SetActive(debugScreen.gameObject, false);
		SceneToolbox.SetActive(screenshotScreen.gameObject, false);
		SceneToolbox.SetActive(quitGameScreen.gameObject, false);
		SceneToolbox.SetActive(optionsScreen.gameObject, false);

		tipGenerator.ShowTip(kitty, GameText.GetString("#kittyPauseBubble"), "positive");

		VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
		if(vocalTools != null)
		{
			vocalTools.PlayKittyVoice("positive", "kittyPauseBubble");
		}
		bundleVersion.text = GameText.GetString("#pauseVersionText") + " " + CurrentBundleVersion.version + CurrentBundleVersion.build;
	}

	public void ToggleLargeTextMode ()
	{
		largeTextIcon.ChangeSprite(largeTextToggle.isOn ? "accept" : "cancel");
		GameWorld.GameView.largeTextMode = largeTextToggle.isOn;
	}

	public void ChangeTipCategoryUp()
	{
		// With three categories, repeated presses go -1, 0, 1, 2, -1, cycling back to all tips.
		currentTipCategory++;
		if(currentTipCategory >= tipCategoryList.Count)
		{
			currentTipCategory = -1;
		}

		ChangeTipCategory();
	}

	public void ChangeTipCategoryDown()
	{
		// Down from all tips jumps to the last category, and down from category 0 returns to all
		// tips; with no categories, Count - 1 is also -1.
		if(currentTipCategory == -1)
		{
			currentTipCategory = tipCategoryList.Count - 1;
		}
		else
		{
			currentTipCategory--;

			if(currentTipCategory < 0)
			{
				currentTipCategory = -1;
			}
		}
		ChangeTipCategory();
	}

	public void ChangeTipCategory()
	{
		if(currentTipCategory == -1)
		{
			tipCategoryLabel.text = GameText.GetString("#pauseTipAll");
			tipGenerator.ShowTip(kitty);
		}
		else
		{
			string key = tipCategoryList[currentTipCategory];
			List<int> tipIndexList = tipDictionary[key];

			// Starts on a random tip in the chosen category; the excluded upper bound keeps the
			// pick a valid list index.
			currentTipIndex = UnityEngine.Random.Range(0, tipIndexList.Count);
			tipGenerator.ShowTip(kitty, tipIndexList[currentTipIndex]);
			tipCategoryLabel.text = GameText.GetString(key);
		}

		MasterAudio.PlaySoundAndForget("sfx_gui_continue_profile_question");
	}

	public void NextTip()
	{
		currentTipIndex++;
		if(currentTipCategory == -1)
		{
			// In this mode every table row is stepped through in order, without the CanShowRow
			// filter used to build the category lists.
			if(currentTipIndex >= table.arrayData.Length)
			{
				currentTipIndex = 1; //skip the header
			}

			tipGenerator.ShowTip(kitty, currentTipIndex);
		}
		else
		{
			string key = tipCategoryList[currentTipCategory];
			List<int> tipIndexList = tipDictionary[key];

			// Wraps to the category's first tip after its last.
			if(currentTipIndex >= tipIndexList.Count)
			{
				currentTipIndex = 0;
			}

			tipGenerator.ShowTip(kitty, tipIndexList[currentTipIndex]);
		}

		MasterAudio.PlaySoundAndForget("sfx_gui_continue_profile_question");
	}

	public void TakeScreenShot ()
	{
		SceneToolbox.SetActive (pauseScreen.gameObject, false);
		SceneToolbox.SetActive (debugScreen.gameObject, false);
		SceneToolbox.SetActive (quitGameScreen.gameObject, false);
		SceneToolbox.SetActive (optionsScreen.gameObject, false);
		SceneToolbox.SetActive (screenshotScreen.gameObject, true);

		screenshotScreen.Populate ();
	}

	public void QuitGameScreen ()
	{
		SceneToolbox.SetActive (pauseScreen.gameObject, false);
		SceneToolbox.SetActive (debugScreen.gameObject, false);
		SceneToolbox.SetActive (quitGameScreen.gameObject, true);
		SceneToolbox.SetActive (optionsScreen.gameObject, false);
		SceneToolbox.SetActive (screenshotScreen.gameObject, false);

		quitGameScreen.Populate ();

		PlaySelectSFX (0);
	}

	public void OptionsScreen ()
	{
		SceneToolbox.SetActive (pauseScreen.gameObject, false);
		SceneToolbox.SetActive (debugScreen.gameObject, false);
		SceneToolbox.SetActive (quitGameScreen.gameObject, false);
		SceneToolbox.SetActive (optionsScreen.gameObject, true);
		SceneToolbox.SetActive (screenshotScreen.gameObject, false);

		optionsScreen.Populate ();

		PlaySelectSFX (1);
	}

	public void DebugScreen ()
	{
		SceneToolbox.SetActive (debugScreen.gameObject, true);

		debugScreen.OnShowDebugPressed();
	}

	public void PlaySelectSFX (int sfxNumber)
	{
		MasterAudio.PlaySoundAndForget("gui_continue_default");
	}

	public void PlayBackSFX ()
	{
		MasterAudio.PlaySoundAndForget("gui_back_generic");
	}
}
