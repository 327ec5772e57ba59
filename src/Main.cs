/*
 * Keeps one persistent game-wide object alive across scene loads, owns the shared UI pieces,
 * starts a new game or loads a saved one, drives scene changes through the loading screen, and
 * fits every camera to the screen's aspect ratio. Awake claims the singleton and builds the first
 * game state; Start applies saved volumes and begins the scene already open once its SceneRoot
 * reports loaded. LoadSaveData and StartNewGame rebuild achievements, weekly missions and story
 * handlers around GameWorld.GameState. ChangeScene tears down the current SceneRoot, and
 * NewSceneLoaded and NewSceneStart then attach to the next one, reapplying the aspect ratio and
 * notifying onAspectRatioChanged listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;
using UnityEngine.Audio;


/// <summary>
/// SetupAspectRatios maps every value except Unknown to its width over height rounded to two
/// decimals; Unknown is also the default value, so the AspectRatio property reads Unknown until
/// CorrectAspectRatio first runs.
/// </summary>
public enum AspectRatio 
{
	Unknown,

	// Computers
	ThreeByTwo,
	FourByThree,	
	SixteenByNine,
	SixteenByTen,
	
	// Tablets
	FiveByFour,
	SixtyFourByFourtyFive,

	// Phones
	EighteenPointFiveByNine
}

public class Top : MonoBehaviour 
{
	/// <summary>
	/// The first Top to run Awake claims this; any later copy, such as one in a newly loaded scene,
	/// destroys itself.
	/// </summary>
	private static Top instance =  null;

	/// <summary>
	/// Invoked at the end of each CorrectAspectRatio run while updateAspectRatio is set, with the
	/// newly detected ratio.
	/// </summary>
	public System.Action<AspectRatio> onAspectRatioChanged = null;

	public LoadingScreen loadingScreen;
	public SpriteMaker spriteMaker;
	public CharacterPictureMaker characterPictureMaker;
	public TopKittyMessage kittyMessage;
	public KittyPauseButton kittyPauseButton;
	public UIDifficultyPopup difficultyPopup;
	public UIAchievementPopup achievementPopup;
	public UIWeeklyMissionsPopup weeklyMissionsPopup;

	public AchievementManager achievementManager;
	public AudioMixerGroup alienAudioMixer = null;

	/// <summary>
	/// Consumed once by LoadSaveData when it has no save data, and reset to empty before use, so
	/// the next new game falls back to default initialisation unless this is set again.
	/// </summary>
	[System.NonSerialized]
	public string newGameConfigJson = string.Empty;	// This is so I can have an embedded button (not the top button) to start a new game. 
													// Note: I cannot plug a json TextAsset into a button but I can plug a file name

	public int innerFlow;	// This is for my own chapter or flow, different from scene
	public Camera uiCamera;
	public Camera clearCamera;
	public AudioListener audioListener = null;

	[System.NonSerialized]
	public bool useAlienMode = false;
	[System.NonSerialized]
	public OnlineMatchmakerCoupleInfo matchmakerCoupleInfo;

	/// <summary>
	/// When false, CorrectAspectRatio does nothing, leaving cameras and the AspectRatio property as
	/// they were.
	/// </summary>
	public bool updateAspectRatio = true;

	public PauseMenu pauseMenu;

	public Fader fader;
	/// <summary>
	/// Start sets this to false, so the inspector value only holds until the first frame.
	/// </summary>
	public bool isDebug = true;

	SceneRoot currentSceneRoot = null;
	UIMousePointer mousePointer;
	TopOnline online;



	/// <summary>
	/// Filled once by SetupAspectRatios; Add throws on a repeated key, which is why that call sits
	/// only in the surviving instance's Awake.
	/// </summary>
	Dictionary<AspectRatio /*key*/, float /*value*/> aspectRatioLookupDict = new Dictionary<AspectRatio, float>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);

			SpreadsheetDatabase.Instance.Initialise();
			PriceHelper.Init();

			SocialManager.Initialise();

			loadingScreen.Init();

#region Force Updating Aspect Ratio
			uiCamera.enabled = false;
			CoroutineUtils.AfterGameSecondsCoroutine(0.25f, () => {
				uiCamera.enabled = true;
			});

			// The listener stays off while a scene runs; ChangeScene switches it on for the
			// loading period and NewSceneLoaded switches it off again.
			audioListener.enabled = false;

			// Must come before CorrectAspectRatio, which reads the SixteenByNine entry from the
			// lookup and would throw a KeyNotFoundException on an empty dictionary.
			SetupAspectRatios();
			CorrectAspectRatio();		// It's a crude way to make the transitions look more or less seamless with CamAspect. It turns off the camera, updates the aspect ratio, and then turns the camera back on.
#endregion

			mousePointer = GetComponentInChildren<UIMousePointer>(true);
			online = GetComponent<TopOnline>();

			// An empty config makes StartNewGame take its default path through
			// GameWorld.Instance.Initialise.
			string configJson = string.Empty;
			StartNewGame(configJson);
			
			kittyPauseButton.UpdateCoins(GameWorld.GameState.player.coins, false);
			
			Input.simulateMouseWithTouches = true;
			
			characterPictureMaker.MakeCharacterUIPortraits();
			
			// True when the scene active at startup is Kittyville or Title Scene, using the
			// project's StringCompare extension.
			StartedFromMainScene = SceneManager.GetActiveScene().name.StringCompare("Kittyville") || SceneManager.GetActiveScene().name.StringCompare("Title Scene");
		} else 
		{
			Destroy(gameObject);
		}
	}
	
	public SceneRoot sceneRoot {
		get {
			return currentSceneRoot;
		}
	}

	public TopKittyMessage Kitty {
		get {
			return kittyMessage;
		}
	}

	public UIMousePointer MousePointer {
		get {
			return mousePointer;
		}
	}

	public TopOnline Online {
		get {
			return online;
		}
	}

	public AspectRatio  AspectRatio { get; private set; } 

	
	public static Top Instance {
		get { return instance; }
	}

	/// <summary>
	/// Reads through to the current GameState, so once LoadSaveData swaps the state this returns
	/// the new state's manager.
	/// </summary>
	public StoryManager  StoryManager {
		get { return GameWorld.GameState.storyManager; }
	}

	public bool StartedFromMainScene { get; private set; } = false;

	void Start()
	{
		isDebug = false;

		// Hack
		Kitty.Hide();

		// Hack. Sound is being set at the very start of the game (before settings are loaded)
		float volume = PlayerPrefs.GetFloat("MusicVolume", 1f);
		MasterAudio.SetBusVolumeByName("MusicBus", volume);

		// Saved volumes default to 1 when never stored; the SFX value drives both the SFX and
		// ambient buses, and the vocal value drives both vocal buses.
		volume = PlayerPrefs.GetFloat("SfxVolume", 1f);
		MasterAudio.SetBusVolumeByName("SFXBus", volume);
		MasterAudio.SetBusVolumeByName("AmbientBus", volume);

		volume = PlayerPrefs.GetFloat("VoxVolume", 1f);
		MasterAudio.SetBusVolumeByName("VocalBus", volume);
		MasterAudio.SetBusVolumeByName("KittyVocalBus", volume);


		// The scene open at launch goes through the same loaded and begin steps that a scene
		// loaded later goes through.
		NewSceneLoaded();

		// With a SceneRoot present, SceneBegin waits until that root reports loaded; without one,
		// NewSceneStart does nothing.
		if (currentSceneRoot != null) {
			StartCoroutine(NewSceneStartCoroutine());
		}
		else {
			NewSceneStart();
		}

		SceneToolbox.SetActive(pauseMenu.gameObject, false);
	}
	/// <summary>
	/// Polls every 0.1 seconds and never finishes if IsLoaded stays false.
	/// </summary>
	private IEnumerator NewSceneStartCoroutine()
	{
		while(currentSceneRoot.IsLoaded() == false)
			yield return new WaitForSeconds(0.1f);

		NewSceneStart();
	}



#region API
	public void SaveSceneData()
	{
		if(currentSceneRoot != null)
			currentSceneRoot.SaveSceneData();
	}
	
	public void ShowPauseMenu()
	{
		pauseMenu.Paused();
	}

	/// <summary>
	/// Passing null sends LoadSaveData down its new-game branch, which uses and clears
	/// newGameConfigJson.
	/// </summary>
	public void NewGame(bool reloadGame)
	{
		LoadSaveData(null, reloadGame);
	}

	/// <summary>
	/// Replaces the whole game state: it resets the kitty, debug logs and missions of the outgoing
	/// state, installs saved or fresh state, then rebuilds portraits, coins, map listeners,
	/// achievements, missions and story handlers for it. With reloadGame it may upload the player
	/// avatar and then changes to Kittyville.
	/// </summary>
	public void LoadSaveData(SaveData saveData, bool reloadGame = true)
	{
		Kitty.Hide();
		Kitty.Reset();

		SaveHelper.PreGameChange();
		RelationshipDebug.Clear();
		SimulationDebug.Clear();
		
		achievementManager = null;
		// Missions are detached from the outgoing state here, before SetNewGameState or
		// StartNewGame replaces it.
		weeklyMissionsPopup.ClearGameState(GameWorld.GameState);

		if(saveData != null) {
			RelationshipDebug.LoadData(saveData.relationshipDebug);
			SimulationDebug.LoadData(saveData.simulationDebug);

			GameWorld.SetNewGameState(saveData.gameState);
			GameWorld.SetNewGameView(saveData.gameView);
		} else {
			string configJson = newGameConfigJson;
			newGameConfigJson = string.Empty;
			StartNewGame(configJson);
		}

		characterPictureMaker.MakeCharacterUIPortraits();
		UpdateCoins(false);

		// Lets map listeners refresh for the map of the newly installed state.
		if(GameWorld.GameState.map.onMapChanged != null)
			GameWorld.GameState.map.onMapChanged();

		// Achievements
		achievementManager = new AchievementManager();
		achievementManager.Initialise();

		// Missions
		weeklyMissionsPopup.InitGameState(GameWorld.GameState);

		SetupStoryManager();
		// Restores normal time speed whatever the previous game left it at.
		Time.timeScale = 1.0f;

		if (reloadGame)
		{
			// The avatar is uploaded only when the player opted in and has no online ID yet.
			if (GameWorld.GameState.player.onlineOptIn)
			{
				if (string.IsNullOrEmpty(GameWorld.GameState.player.onlineID))
				{
					Online.UploadPlayerAvatar(GameWorld.GameState.player);
				}
			}

			// Kittyville's SceneRoot receives -1 through NewSceneLoaded.
			innerFlow = -1;
			ChangeScene("Kittyville");
		}
	}
	
	/// <summary>
	/// Builds the state for a new game: a non-empty config is parsed by GameConfigLoader, and only
	/// an empty config or a null result from the loader falls back to
	/// GameWorld.Instance.Initialise. It then wires achievements, missions and story handlers and,
	/// if the player has no avatar, creates a random one with voice 0.
	/// </summary>
	private void StartNewGame(string configJson)
	{		
		weeklyMissionsPopup.ClearGameState(GameWorld.GameState);
		
		GameState configState = null;

		if (string.IsNullOrEmpty(configJson) == false)
		{
			GameConfigLoader configLoader = new GameConfigLoader();
			configState = configLoader.Load(configJson);
		}

		if (configState == null)
		{
			GameWorld.Instance.Initialise();
			SimulationDebug.StartNewGame();
		}
		
		// Achievements
		achievementManager = new AchievementManager();
		achievementManager.Initialise();

		//  Missions
		weeklyMissionsPopup.InitGameState(GameWorld.GameState);

		SetupStoryManager();
		
		if(GameWorld.GameState.player.avatar == null)
		{
			Character avatar = Character.Create();
			avatar.NewRandomCharacter(false);
			GameWorld.GameState.player.avatar = avatar;
			GameWorld.GameState.player.avatar.speechVoice = 0;
		}
	}

	/// <summary>
	/// Shuts down the current scene in order (PreSceneChange, cameras set to clear only depth so
	/// they stop painting their background, root deactivated, optional save), drops its event
	/// handlers and pooled objects, then hands the new scene to the loading screen.
	/// </summary>
	public void ChangeScene(string sceneName, bool doFadeIn=true)
	{		
		if(currentSceneRoot != null)
		{
			currentSceneRoot.PreSceneChange();
		
			Camera[] cameras = currentSceneRoot.GetComponentsInChildren<Camera>();
			foreach(Camera cam in cameras) 
				cam.clearFlags = CameraClearFlags.Depth;
		
			SceneToolbox.SetActive(currentSceneRoot.gameObject, false);

			// Force save when returning to the main scene
			if (currentSceneRoot is TitleSceneRoot == false && sceneName.StringCompare("Kittyville"))
			{
				SaveHelper.SaveGame("GameA");
			}

			currentSceneRoot = null;
		}
		
		// Handlers registered by the outgoing scene would otherwise keep firing on game time and
		// simulation events.
		GameWorld.GameTime.ClearEventHandlers();
		GameWorld.GameState.gameSimulation.ClearEventHandlers();
		
		audioListener.enabled = true;

		// HACK : Prevent object pool steal game objects for reuse when changing scenes. Due to scene dependencies on sprite gameobjects.
		// Clears everything from the object pool to prevent stealing.
		ObjectPool.DestroyObjectPool();
		
		loadingScreen.LoadScene(sceneName, doFadeIn);
	}
	
	/// <summary>
	/// Finds the new scene's SceneRoot with FindObjectOfType, passes it innerFlow and refits the
	/// new scene's cameras to the screen.
	/// </summary>
	public void NewSceneLoaded() {
		Instance.kittyPauseButton.Show();

		audioListener.enabled = false;

		currentSceneRoot = FindObjectOfType<SceneRoot>();
		if(currentSceneRoot != null)
			currentSceneRoot.SceneLoaded(innerFlow);

		CorrectAspectRatio();
	}
	
	public void NewSceneStart() {
		if(currentSceneRoot != null)
			currentSceneRoot.SceneBegin();
	}
#endregion

#region Kitty
	public bool IsKittyMessageOpen() {
		return kittyMessage.gameObject.activeSelf;
	}
	public void ShowTutorialMessage(string key) {
		ShowTutorialMessage(key, null);
	}

	/// <summary>
	/// When the message was already seen, the callback runs at once, so callers can chain the next
	/// step either way.
	/// </summary>
	public void ShowTutorialMessage(string key, TopKittyMessage.MessageEventHandler messageFinishedCallback) {
		if (GameWorld.GameState.player.tutorial.HasSeenMessage(key) == false) {
			kittyMessage.ShowTutorial(key, messageFinishedCallback);
		}
		else {
			if (messageFinishedCallback != null) {
				messageFinishedCallback();
			}
		}
	}

#endregion

#region Shopping
	public bool TryToMakePurchase(uint cost)
	{ return TryToMakePurchase(cost, true); }
	
	public bool TryToMakePurchase(uint cost, bool spendPlayerCoins) 
	{ return TryToMakePurchase(cost, spendPlayerCoins, null); }

	/// <summary>
	/// Succeeds when the player has at least cost coins; with spendPlayerCoins false it only
	/// checks. The callback is handed to the not-enough-coins message and is never invoked on
	/// success.
	/// </summary>
	public bool TryToMakePurchase(uint cost, bool spendPlayerCoins, TopKittyMessage.MessageEventHandler messageFinishedCallback)
	{
		bool purchaseSuccessful = GameWorld.GameState.player.HasEnoughCoins(cost);

		if (purchaseSuccessful == true)
		{	
			// Remove Coins from player
			if(spendPlayerCoins) {
				MasterAudio.PlaySoundAndForget("sfx_add_money");
				GameWorld.GameState.player.RemoveCoins(cost);
				kittyPauseButton.UpdateCoins(GameWorld.GameState.player.coins);
			}
		}
		else {
			KittyMessageUI uiAction = KittyMessageUI.MakeDefault();
			uiAction.position = KittyMessageScreenPosition.MiddleCenter;

			Top.Instance.Kitty.ShowComment("#kitty_not_enough_coins", uiAction, messageFinishedCallback);
		}

		return purchaseSuccessful;
	}

	public void UpdateCoins(bool playAnim = true)
	{
		kittyPauseButton.UpdateCoins(GameWorld.GameState.player.coins, playAnim);
	}
#endregion


	/// <summary>
	/// Each handler is created and registered on the story manager after Init, so every new or
	/// loaded state gets a fresh set.
	/// </summary>
	void SetupStoryManager()
	{
		// Handlers are listeners for Nodes
		StoryManager.Init();

		CharacterNodeHandler characterNodeHandler = new CharacterNodeHandler();
     	characterNodeHandler.Setup(this.StoryManager);

		ActivityNodeHandler activityNodeHandler = new ActivityNodeHandler();
     	activityNodeHandler.Setup(this.StoryManager);

		GameStateNodeHandler gameStateNodeHandler = new GameStateNodeHandler();
     	gameStateNodeHandler.Setup(this.StoryManager);
		
		KittyMessageNodeHandler kittyMessageNodeHandler = new KittyMessageNodeHandler();
		kittyMessageNodeHandler.Setup(this.StoryManager);
		
		PlayerNodeHandler playerNodeHandler = new PlayerNodeHandler();
		playerNodeHandler.Setup(this.StoryManager);

		GameTextNodeHandler gameTextNodeHandler = new GameTextNodeHandler();
		gameTextNodeHandler.Setup(this.StoryManager);
	}

#region Aspect Ratio
	/// <summary>
	/// Values are rounded to two decimals, for example 16/9 to 1.78, 4/3 to 1.33, 64/45 to 1.42 and
	/// 18.5/9 to 2.06, so that they can be matched exactly against the rounded screen ratio.
	/// </summary>
	void SetupAspectRatios()
	{
		aspectRatioLookupDict.Add(global::AspectRatio.ThreeByTwo,  (float)Math.Round((3.0/2.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.FourByThree,  (float)Math.Round((4.0/3.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.SixteenByNine,  (float)Math.Round((16.0/9.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.SixteenByTen,  (float)Math.Round((16.0/10.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.FiveByFour,  (float)Math.Round((5.0/4.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.SixtyFourByFourtyFive,  (float)Math.Round((64.0/45.0), 2));
		aspectRatioLookupDict.Add(global::AspectRatio.EighteenPointFiveByNine,  (float)Math.Round((18.5/9.0), 2));
	}
	
	/// <summary>
	/// Computes the ratio from Screen.width and Screen.height, rounded the same way as the lookup
	/// so exact equality works: 1920x1080 gives 1.78 and returns SixteenByNine, while 2560x1080
	/// gives 2.37 and returns Unknown.
	/// </summary>
	AspectRatio GetAspectRatio(float width, float height, out float ratio)
	{
		ratio = (float)Math.Round((float)Screen.width/(float)Screen.height, 2);

		foreach(KeyValuePair<AspectRatio, float> item in aspectRatioLookupDict)
		{
			if(ratio == item.Value)
				return item.Key;
		}
		
		return global::AspectRatio.Unknown;
	}

	/// <summary>
	/// Sets orthographic size to 3.6, or 3.84 for 4:3 and 5:4, and shrinks the viewport of screens
	/// wider than 16:9 to a centred 16:9 strip. For 2560x1080 the ratio 2.37 exceeds 1.78 by 0.59;
	/// 0.59/2.37 is about 0.249, so the viewport starts at x 0.124 with width 0.751, and 2.37 times
	/// 0.751 is about 1.78.
	/// </summary>
	public void CorrectAspectRatio()
	{
		if(updateAspectRatio)
		{
			float screenRatio;
			AspectRatio = GetAspectRatio(Screen.width, Screen.height, out screenRatio);
			
			Rect viewRect = new Rect(0,0,1,1);
			
			float cameraSize = 3.6f; // Default Desktop Size
			switch(AspectRatio)
			{
			case global::AspectRatio.FiveByFour:
			case global::AspectRatio.FourByThree:
				cameraSize = 3.84f;
				break;
			}
			
			// Use aspectRatio of 16x9 as a maximum. Wider screens get side bars from the clear camera.
			float maxAspect = aspectRatioLookupDict[global::AspectRatio.SixteenByNine];
			
			bool showClearCamera = screenRatio > maxAspect;
			SceneToolbox.SetActive(clearCamera.gameObject, showClearCamera);
			
			if (showClearCamera)
			{
				screenRatio = (float)Math.Round((float)Screen.width/(float)Screen.height, 2);
				float diff = screenRatio - maxAspect;
				float ratio = diff/screenRatio;
				viewRect.x = ratio/2;
				viewRect.width = 1.0f - ratio;
			}
			
			// Fix cameras to aspect ratio
			Camera[] allCamerasInScene = FindObjectsOfType<Camera>();
			for(int i = 0; i < allCamerasInScene.Length; ++i)
			{
				allCamerasInScene[i].ResetAspect();
				allCamerasInScene[i].orthographicSize = cameraSize;
				allCamerasInScene[i].rect = viewRect;
			}
			
			if (onAspectRatioChanged != null) {
				onAspectRatioChanged(this.AspectRatio);
			}
		}
	}
#endregion

	/// <summary>
	/// Runs the same SaveHelper step that LoadSaveData runs before a state change.
	/// </summary>
	void OnApplicationQuit()
	{
		SaveHelper.PreGameChange();
	}

	/// <summary>
	/// Converts the coin text position from the UI camera's world space to screen space and then
	/// into renderCamera's world space, so an object drawn by another camera can fly to where the
	/// coins appear.
	/// </summary>
	public Vector3 GetUICoinsWorldPosition(Camera renderCamera)
	{
		Vector3 screenPosition = Instance.uiCamera.WorldToScreenPoint(Instance.kittyPauseButton.GetCoinTextPosition());
		Vector3 worldPosition = renderCamera.ScreenToWorldPoint(screenPosition);
		return worldPosition;
	}

	/// <summary>
	/// Without renderCamera the target is the coin text position in UI space. The move lasts 0.5
	/// seconds and then refreshes the coin display with animation; the returned scale tween starts
	/// at 0.45 seconds and lasts 0.05, so the object vanishes as the move ends.
	/// </summary>
	public LTDescr AnimateObjectToCoins(GameObject go, Camera renderCamera = null)
	{
		Vector3 targetPosition = instance.kittyPauseButton.GetCoinTextPosition();
		if (renderCamera != null) {
			targetPosition = GetUICoinsWorldPosition(renderCamera);
		}

		// Note: LeanTween Added to go by SceneToolbox.SetActive extension
		LeanTween.move(go, targetPosition, 0.5f).setOnComplete(
			()=>{ UpdateCoins(); });

		// Note: Separate leanTween needed since can't chain delayed calls.
		return LeanTween.scale(go, SceneToolbox.UIVec3Zero(), 0.05f).setDelay(0.45f);	// Hide CoinBack before starting. Set at 0.45f because move starts at 0 and animates for 0.5f
	}
}
