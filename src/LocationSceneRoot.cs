/*
 * Builds a location scene for one conversation flow. SceneLoaded turns the flow number into a
 * LocationSceneFlow, picks the matching conversation controller, then starts it and reloads the
 * location art. The art comes from a location scene loaded additively, whose background and
 * foreground roots are moved under this object's holders before that scene is unloaded. SceneBegin
 * populates the controller and waits for its readyToRevealScene flag before revealing, while
 * IsLoaded waits for both that flag and the location coroutine. After the art is placed, play-mode
 * steps may add a bonus cat, hide items for level-up scenes and start rain and ambient audio,
 * whose handles OnDestroy stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using DarkTonic.MasterAudio;


/// <summary>
/// Overrides SceneRoot's IsLoaded, SceneLoaded and SceneBegin, which together set up, load and
/// reveal the location.
/// </summary>
public class LocationSceneRoot : SceneRoot {
	
	
	/// <summary>
	/// Inspector-assigned controllers. SceneLoaded copies at most one of them into
	/// conversationController, chosen by the flow it receives.
	/// </summary>
	public InterventionConversationController interventionController;
	public ConfrontationConversationController confrontationController;
	public FriendChatController friendChatController;
	public MakeFriendsConversationController makeFriendsController;
	public PartnerChatController partnerChatController;
	public JobInterviewController jobInterviewController;
	public PartnerPersonalityConversationController partnerPersonalityController;
	public FriendConfrontationController friendConfrontationController;
	public FriendReconciliationController friendReconciliationController;
	public ComingOutController comingOutController;
	public EngagementConversationController engagementController;
	public WeddingConversationController weddingController;
	public HappyEverAfterConversationController happyEverAfterController;
	public SalonConversationController salonController;
	public AffairConversationController affairController;
	public NPCLocationChatController npcLocationChatController;
	public TownInspectionController townInspectionController;
	/// <summary>
	/// Used by PictureFrameControl to switch on a single or dual portrait frame when the interior
	/// has a matching wall.
	/// </summary>
	public HomePictureFrameController pictureFrameController;
	
	/// <summary>
	/// Controller for the current flow. It stays null for a flow with no case in SceneLoaded, and
	/// IsLoaded and SceneBegin then skip all conversation work.
	/// </summary>
	private LocationConversationController conversationController;
	
	
	// Locations
	public GameObject sceneBackgroundGO;
	/// <summary>
	/// Holders for the loaded location art. LoadLocation's coroutine reparents the loaded roots
	/// under them, and UnloadLocation destroys all their children.
	/// </summary>
	public GameObject sceneForegroundGO;
	
	// UI
	public CommonLocationUI commonUI;
	
	// Effects
	public PositiveScoringEffects candidatePositiveEffects;
	public NegativeScoringEffects candidateNegativeEffects;

	// Camera
	public Camera mainCamera;
	
	// Bonus cat
	public CatBonus catBonus;
	/// <summary>
	/// Set true in SceneLoaded for a subset of flows only. For NPCLocationChat,
	/// FinishRuntimeLevelLoad narrows it further with the controller's own SupportsCatBonus answer.
	/// </summary>
	private bool scenarioSupportsCatBonus = false;
	
	// Fader
	public UILocationSceneFader sceneFader;
	
	//Rain visuals
	public RainVisualsController rainVisualController;

	// Gift positioner reference, used for conversations that don't have one,
	// like NPCLocationChat scenarios
	public GiftPositioner giftPositioner;

	// State
	private bool loadedLocation = false;
	/// <summary>
	/// Filled by HideSceneVisuals so that ShowSceneVisuals turns the same characters back on. It is
	/// null until HideSceneVisuals has run once.
	/// </summary>
	private CharacterVisuals[] characterVisuals = null;

	// MasterAudio
	private PlaySoundResult backgroundAudio = null;
	/// <summary>
	/// MasterAudio handles kept so OnDestroy can stop them. A non-null backgroundAudio after the
	/// rain step also makes FinishRuntimeLevelLoad skip the day and night ambient groups.
	/// </summary>
	private PlaySoundResult backgroundRainAudio = null;

	/// <summary>
	/// Kept so the loading coroutine, which runs after SceneLoaded returns, can choose a layout
	/// resource and level-up handling.
	/// </summary>
	private LocationSceneFlow flow;

	private BetterList<int> workingList = BetterList<int>.Create(256);
	
	
	/// <summary>
	/// True only when the location coroutine has finished and any selected controller reports
	/// readyToRevealScene. For example, finished art with a controller that is not yet ready gives
	/// false.
	/// </summary>
	public override bool IsLoaded() {
		bool conversationReady = true;
		if (conversationController != null) {
			conversationReady &= conversationController.readyToRevealScene;
		}

		return loadedLocation && conversationReady;
	}
	
	
	/// <summary>
	/// Clears the previous controller and cat flag first, so nothing from an earlier flow carries
	/// over. It then starts the conversation before the location art, whose loading runs on as a
	/// coroutine after this method returns.
	/// </summary>
	public override void SceneLoaded(int flow) {
		HideAll();
		conversationController = null;
		scenarioSupportsCatBonus = false;

		LocationSceneFlow locationFlow = (LocationSceneFlow)flow;
		this.flow = locationFlow;
		
		switch (locationFlow) {
			case LocationSceneFlow.Intervention:
				this.conversationController = interventionController;
				break;
			case LocationSceneFlow.Confrontation:
				this.conversationController = confrontationController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.FriendChat:
				this.conversationController = friendChatController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.MakeFriends:
				this.conversationController = makeFriendsController;
				break;
			case LocationSceneFlow.PartnerChat:
				this.conversationController = partnerChatController;
				break;
			case LocationSceneFlow.JobInterview:
				this.conversationController = jobInterviewController;
				break;
			case LocationSceneFlow.PartnerPersonalityReveal:
				this.conversationController = partnerPersonalityController;
				break;
			case LocationSceneFlow.FriendConfrontation:
				this.conversationController = friendConfrontationController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.FriendReconciliation:
				this.conversationController = friendReconciliationController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.ComingOut:
				this.conversationController = comingOutController;
				break;
			case LocationSceneFlow.Engagement:
				this.conversationController = engagementController;
				break;
			case LocationSceneFlow.Wedding:
				this.conversationController = weddingController;
				break;
			case LocationSceneFlow.HappyEverAfter:
				this.conversationController = happyEverAfterController;
				break;
			case LocationSceneFlow.Salon:
				this.conversationController = salonController;
				break;
			case LocationSceneFlow.AffairResolution:
				this.conversationController = affairController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.NPCLocationChat:
				this.conversationController = npcLocationChatController;
				this.scenarioSupportsCatBonus = true;
				break;
			case LocationSceneFlow.TownInspection:
				this.conversationController = townInspectionController;
				break;
		}
		
		// Init runs before StartStory. Populate is left for SceneBegin.
		if (this.conversationController != null) {
			SceneToolbox.SetActive(this.conversationController.gameObject, true);
			this.conversationController.Init();
			this.conversationController.StartStory();
		}
		
		this.commonUI.Init();
		
		// Load background location
		UnloadLocation();
		bool useNightAssets = LocationHelper.IsNightTime();
		// The Salon flow always uses the salon key. Every other flow takes its location from
		// GetCurrentLocationKey.
		if (locationFlow == LocationSceneFlow.Salon) {
			LoadLocation(LocationHelper.salon, useNightAssets);
		} else {
			LoadLocation(this.GetCurrentLocationKey(), useNightAssets);
		}
		
		// Reveal customer mugshot
		if ((GameWorld.GameState.client != GameWorld.GameState.kitty)) {
			// Portrait frames are handled only when the client is not kitty.
			PictureFrameControl();
		}
		

		// setup event notifcations
		// check simulation for tutorial events
		GameWorld.GameState.gameSimulation.SimulationTutorialEvent += OnSimulationTutorialMessage;
	}
	
	
	/// <summary>
	/// Does nothing when SceneLoaded chose no controller. Otherwise Populate runs first, and the
	/// reveal waits on the coroutine.
	/// </summary>
	public override void SceneBegin() {
		if (conversationController != null) {
			conversationController.Populate();
			StartCoroutine(RevealSceneWhenReady());
		}
	}

	/// <summary>
	/// Checks the flag once per frame, since yield return 0 resumes on the next frame. It keeps
	/// waiting as long as the flag stays false.
	/// </summary>
	private IEnumerator RevealSceneWhenReady() {
		while (!conversationController.readyToRevealScene) {
			yield return 0;
		}
		conversationController.RevealScene();
	}
	
	
	/// <summary>
	/// Both holders are emptied with SceneToolbox.EditorDestroy, background first and then
	/// foreground.
	/// </summary>
	public void UnloadLocation() {
		// Clear out old location assets. Start from the end of the list to avoid
		// the disconnection issue the iterator to iterator 0.
		for (int i = sceneBackgroundGO.transform.childCount - 1; i >= 0; --i) {
			SceneToolbox.EditorDestroy(sceneBackgroundGO.transform.GetChild(i).gameObject);
		}

		for (int i = sceneForegroundGO.transform.childCount - 1; i >= 0; --i) {
			SceneToolbox.EditorDestroy(sceneForegroundGO.transform.GetChild(i).gameObject);
		}
	}
	
	
	/// <summary>
	/// Outside play mode no coroutine starts, so loadedLocation stays false.
	/// </summary>
	public void LoadLocation(string locationKey, bool useNightAssets = false) {
		if (Application.isPlaying) {
			StartCoroutine(LoadLocationCoroutine(locationKey, useNightAssets));
		}
	}


	/// <summary>
	/// Collects the CharacterVisuals under this object at call time. GetComponentsInChildren skips
	/// inactive objects by default, so characters already hidden are not recorded and
	/// ShowSceneVisuals will not restore them.
	/// </summary>
	public void HideSceneVisuals() {
		SceneToolbox.SetActive(this.sceneBackgroundGO.gameObject, false);
		SceneToolbox.SetActive(this.sceneForegroundGO.gameObject, false);
		SceneToolbox.SetActive(commonUI.gameObject, false);

		this.characterVisuals = base.gameObject.GetComponentsInChildren<CharacterVisuals>();
		for (int i = 0; i < this.characterVisuals.Length; i++) {
			SceneToolbox.SetActive(characterVisuals[i].gameObject, false);
		}
	}


	/// <summary>
	/// Each recorded character is activated and then rebuilt with GenerateCharacter.
	/// </summary>
	public void ShowSceneVisuals() {
		SceneToolbox.SetActive(this.sceneBackgroundGO.gameObject, true);
		SceneToolbox.SetActive(this.sceneForegroundGO.gameObject, true);
		SceneToolbox.SetActive(commonUI.gameObject, true);

		if (characterVisuals != null) {
			for (int i = 0; i < characterVisuals.Length; i++) {
				SceneToolbox.SetActive(characterVisuals[i].gameObject, true);
				characterVisuals[i].GenerateCharacter();
			}
		}
	}

	
	/// <summary>
	/// Prefers a GiftPositioner found inside the loaded foreground art, and falls back to the
	/// inspector reference. The result is null if neither exists.
	/// </summary>
	public GiftPositioner GetGiftPositioner() {
		GiftPositioner positioner = sceneForegroundGO.GetComponentInChildren<GiftPositioner>();

		if (positioner == null) {
			positioner = giftPositioner;
		}
		
		return positioner;
	}


	/// <summary>
	/// loadedLocation is set at the end whichever branch runs, so IsLoaded does not wait on it
	/// forever. Yielding the nested IEnumerator makes Unity run FinishLocationLoadCoroutine to
	/// completion first.
	/// </summary>
	private IEnumerator LoadLocationCoroutine(string locationKey, bool useNightAssets) {
		AsyncOperation async = null;
		string loadSceneName = GetSceneNameFromKey(locationKey);
		if (loadSceneName != null) {
			async = SceneManager.LoadSceneAsync(loadSceneName, LoadSceneMode.Additive);
			if (async != null) {
				yield return async;

				// The scene is looked up by name once the async load has completed, then handed on
				// for reparenting.
				Scene loadedScene = SceneManager.GetSceneByName(loadSceneName);
				yield return FinishLocationLoadCoroutine(loadedScene, loadSceneName, useNightAssets);
			}
		}

		loadedLocation = true;
	}

	
	/// <summary>
	/// Does nothing for an invalid scene, including not unloading it. Roots are scanned in order,
	/// and the scan stops at the first root carrying LoadedSceneRoot.
	/// </summary>
	private IEnumerator FinishLocationLoadCoroutine(Scene loadedScene, string sceneName, bool useNightAssets) {
		if (loadedScene.IsValid()) {
			GameObject[] loadedObjects = loadedScene.GetRootGameObjects();
			for (int i = 0; i < loadedObjects.Length; i++) {
				if (Application.isPlaying) {
					HomeSceneController homeSceneController = loadedObjects[i].GetComponent<HomeSceneController>();
					if (homeSceneController != null) {
						homeSceneController.LoadHouse();
						// Polls every 0.1 seconds until the house reports FinishedLoading, so the
						// house is built before any art is moved.
						while (!homeSceneController.FinishedLoading) {
							yield return new WaitForSeconds(0.1f);
						}
					}
				}

				LoadedSceneRoot loadedSceneRoot = loadedObjects[i].GetComponent<LoadedSceneRoot>();
				if (loadedSceneRoot != null) {
					// The day or night choice is applied while everything is still under the
					// loaded root, so the whole hierarchy is covered, including objectsToKeep.
					SetDayNightAssets(loadedSceneRoot.gameObject, useNightAssets);
					
					if (loadedSceneRoot.backgroundParentGO != null) {
						SceneToolbox.SetParent(loadedSceneRoot.backgroundParentGO, sceneBackgroundGO, false);
						// Each holder's SetSortingLayer is refreshed right after new children are
						// parented under it.
						sceneBackgroundGO.GetComponent<SetSortingLayer>().Refresh();
					}
					
					if (loadedSceneRoot.foregroundParentGO != null) {
						SceneToolbox.SetParent(loadedSceneRoot.foregroundParentGO, sceneForegroundGO, false);
						sceneForegroundGO.GetComponent<SetSortingLayer>().Refresh();
					}

					if (loadedSceneRoot.objectsToKeep != null) {
						// Moving these under this object takes them out of the loaded scene, so
						// UnloadScene at the end does not remove them.
						SceneToolbox.SetParent(loadedSceneRoot.objectsToKeep, base.gameObject, false);
					}
					break;
				}
			}

			// Only Wedding and HappyEverAfter add a layout prefab from Resources. Every other flow
			// leaves the string empty and skips the step.
			string resourceToLoad = string.Empty;
			if (this.flow == LocationSceneFlow.Wedding) {
				resourceToLoad = "Wedding Scene Layout";
			} else if (this.flow == LocationSceneFlow.HappyEverAfter) {
				resourceToLoad = "True Love Scene Layout";
			}
			
			if (!string.IsNullOrEmpty(resourceToLoad)) {
				ResourceRequest async = Resources.LoadAsync(resourceToLoad);
				if (async != null) {
					yield return async;
					GameObject loadedGO = (async.asset) as GameObject;
					// The instance is passed both holders through Setup and is not parented here.
					GameObject instanceGO = Instantiate(loadedGO) as GameObject;
					LocationLevelUpLayout sceneLayout = instanceGO.GetComponent<LocationLevelUpLayout>();
					sceneLayout.Setup(sceneBackgroundGO, sceneForegroundGO);
				}
			}

			if (Application.isPlaying) {
				// Runtime extras run while the loaded scene still exists, then the scene is
				// unloaded. Anything not reparented is removed along with it.
				FinishRuntimeLevelLoad(sceneName);
			}

			UnloadScene(loadedScene);
		}
	}


	/// <summary>
	/// Same reparenting as the coroutine, without house loading, layout prefab, objectsToKeep or
	/// runtime extras.
	/// </summary>
	private void FinishLocationLoadInEditor(Scene loadedScene, string sceneName, bool useNightAssets) {
		GameObject[] loadedObjects = loadedScene.GetRootGameObjects();
		for (int i = 0; i < loadedObjects.Length; i++) {
			LoadedSceneRoot loadedSceneRoot = loadedObjects[i].GetComponent<LoadedSceneRoot>();
			if (loadedSceneRoot != null) {
				SetDayNightAssets(loadedSceneRoot.gameObject, useNightAssets);
				
				if (loadedSceneRoot.backgroundParentGO != null) {
					SceneToolbox.SetParent(loadedSceneRoot.backgroundParentGO, sceneBackgroundGO, false);
					sceneBackgroundGO.GetComponent<SetSortingLayer>().Refresh();
				}
				
				if (loadedSceneRoot.foregroundParentGO != null) {
					SceneToolbox.SetParent(loadedSceneRoot.foregroundParentGO, sceneForegroundGO, false);
					sceneForegroundGO.GetComponent<SetSortingLayer>().Refresh();
				}
				break;
			}
		}

		UnloadScene(loadedScene);
	}


	/// <summary>
	/// Runs after the art is in place because several steps search the new background and
	/// foreground. The order is: cat, rain visuals, level-up hiding, house audio, rain audio,
	/// ambient audio and then footsteps.
	/// </summary>
	private void FinishRuntimeLevelLoad(string sceneName) {
		if (scenarioSupportsCatBonus && this.conversationController == npcLocationChatController) {
			scenarioSupportsCatBonus = npcLocationChatController.SupportsCatBonus();
		}

		if (scenarioSupportsCatBonus) {
			TimeSpan timeSinceLastCat = GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.lastTimeCatAppearedAtLocation;
			// The cat needs more than two game days since it last appeared and a passing
			// ProbabilityCheck(1, 2) roll. For example, 3.0 days passes on to the roll, while
			// exactly 2.0 days stops here. The background must also contain a CatBonusPositioner.
			if (timeSinceLastCat.TotalDays > 2d) {
				if (ToolBox.ProbabilityCheck(1, 2)) {
					CatBonusPositioner bonusPositioner = this.sceneBackgroundGO.GetComponentInChildren<CatBonusPositioner>();
					if (bonusPositioner != null) {
						SceneToolbox.SetActive(this.catBonus.gameObject, true);
						// The cat sits at the positioner's origin at unit scale and takes its exit
						// direction from the positioner.
						SceneToolbox.SetParent(this.catBonus.gameObject, bonusPositioner.gameObject, false);
						this.catBonus.transform.localScale = Vector3.one;
						this.catBonus.transform.localPosition = Vector3.zero;
						this.catBonus.jumpLeft = bonusPositioner.catExitsLeft;
						this.catBonus.Populate();
					}
				}
			}
		}

		this.rainVisualController.Populate(gameObject);
		
		// In the three level-up flows, a non-empty levelUpGift story variable on the client hides
		// every foreground HideSceneItem flagged hideForLevelUps.
		if (this.flow == LocationSceneFlow.Engagement ||
		   	this.flow == LocationSceneFlow.Wedding ||
		   	this.flow == LocationSceneFlow.HappyEverAfter) {
			StoryDataStore store = GameWorld.GameState.storyManager.dataStore;
			int clientCharacterID = GameWorld.GameState.client.GetCharacterID();
			StoryDataStoreContainer clientContainer = store.GetCharacterContainer(clientCharacterID.ToString());
			string levelUpGiftResourcePath = clientContainer.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString);

			if (!string.IsNullOrEmpty(levelUpGiftResourcePath)) {
				HideSceneItem[] hideItems = sceneForegroundGO.GetComponentsInChildren<HideSceneItem>();
				for (int i = 0; i < hideItems.Length; ++i) {
					if (hideItems[i].hideForLevelUps) {
						hideItems[i].Hide();
					}
				}
			}
		}

		// The Home_Location scene, which is also GetSceneNameFromKey's fallback, gets an ambient
		// audio prefab instantiated under this transform.
		if (ToolBox.StringCompare(sceneName, "Home_Location")) {
			GameObject houseAudio = (GameObject)Resources.Load("Audio/House Ambient Audio 1");
			int audioIndex = UnityEngine.Random.Range(0, 3);
			GameObject instantiation = Instantiate(houseAudio) as GameObject;
			instantiation.transform.parent = this.transform;
		}

		// If the global ambient_rain group exists, it plays at full volume into backgroundAudio,
		// which skips the ambient block below. Otherwise a per-location volume picks an exterior
		// or interior rain layer, and a volume of 0 plays nothing.
		float rainVolume = 0f;
		if (GameWorld.GameState.isRaining) {
			bool isRainAudioGroup = MasterAudio.SoundGroupExists("ambient_rain");
			if (isRainAudioGroup) {
				// play the global rain sound group
				backgroundAudio = MasterAudio.PlaySound("ambient_rain");
				rainVolume = 1f;
			} else {
				string locationKey = this.GetCurrentLocationKey();
				rainVolume = LocationHelper.GetLocationRainVolume(locationKey);
				if (rainVolume > 0f) {
					if (LocationHelper.IsLocationBackgroundExterior(locationKey)) {
						backgroundRainAudio = MasterAudio.PlaySound("amb_rain_exterior_layer", rainVolume);
					} else {
						backgroundRainAudio = MasterAudio.PlaySound("amb_rain_interior_layer", rainVolume);
					}
				}
			}	
		}

		if (backgroundAudio == null) {
			float ambientVolume = 1f;
			// Ambient is lowered to 1 - rainVolume but never below 0.5. For example, rain 0.3
			// gives 0.7, and rain 0.8 gives max(0.2, 0.5) = 0.5.
			if (backgroundRainAudio != null) {
				// whether playing rain as a layer or a single audio group, we need to turn down our
				// ambient volume for day/night audio groups.
				ambientVolume = Mathf.Max((1f - rainVolume), 0.5f);
			}
			
			// The night or day group is tried first, and the generic ambient group is used only if
			// neither played.
			if (LocationHelper.IsNightTime()) {
				if (MasterAudio.SoundGroupExists("ambient_night")) {
					backgroundAudio = MasterAudio.PlaySound("ambient_night", ambientVolume);
				}
			} else {
				if (MasterAudio.SoundGroupExists("ambient_day")) {
					backgroundAudio = MasterAudio.PlaySound("ambient_day", ambientVolume);
				}
			}
			
			if (backgroundAudio == null && MasterAudio.SoundGroupExists("ambient")) {
				backgroundAudio = MasterAudio.PlaySound("ambient", ambientVolume);
			}
		}
		
		// Footsteps use exterior sounds when the current location's background is exterior.
		CharacterFootsteps characterFootsteps = FindObjectOfType<CharacterFootsteps>();
		if (characterFootsteps != null) {
			characterFootsteps.useExterior = LocationHelper.IsLocationBackgroundExterior(this.GetCurrentLocationKey());
		}
	}


	/// <summary>
	/// Sprites with both variants are switched, while objects built for only one time of day are
	/// destroyed when they do not match. Destroy is deferred until the end of the frame.
	/// </summary>
	private void SetDayNightAssets(GameObject go, bool useNightAssets) {
		// Set the proper visibility on day and night sprites.
		DayNightSprite[] daynightSprites = go.GetComponentsInChildren<DayNightSprite>();
		int i = 0;
		for (i = 0; i < daynightSprites.Length; ++i) {
			if (useNightAssets) {
				daynightSprites[i].SetAsNightSprite();
			} else {
				daynightSprites[i].SetAsDaySprite();
			}
		}

		// Always destroy stray daynight assets.
		DayNightObject[] daynightAssets = go.GetComponentsInChildren<DayNightObject>();
		for (i = 0; i < daynightAssets.Length; ++i) {
			if (!useNightAssets && daynightAssets[i].dayOrNight == DayNightObject.DayOrNight.Night ||
				useNightAssets && daynightAssets[i].dayOrNight == DayNightObject.DayOrNight.Day) {
				Destroy(daynightAssets[i].gameObject);
			}
		}
	}


	/// <summary>
	/// Only unloads in play mode.
	/// </summary>
	private void UnloadScene(Scene scene) {
		if (Application.isPlaying) {
			SceneManager.UnloadSceneAsync(scene.name);
		}
	}


	/// <summary>
	/// Uses the interior stored for the current building's townKey, or builds one with an empty key
	/// from the client's and otherCharacter's outer types. The single portrait wins over the dual
	/// one, and neither is shown unless townKey is a house location.
	/// </summary>
	private void PictureFrameControl() {
		Building buildingHome = GameWorld.GameState.currentBuilding;
		HouseInterior houseInterior = buildingHome == null ? null : GameWorld.GameState.GetHouseInterior(buildingHome.townKey);

		if (houseInterior == null) {
			houseInterior = HouseInteriorCreator.CreateInterior(string.Empty, (StereoType)GameWorld.GameState.client.outerTypeNumber, (StereoType)GameWorld.GameState.otherCharacter.outerTypeNumber);
		}
		
		bool hasSinglePortraitWall = false;
		bool hasDualPortraitWall = false;
		for(int i = 0; i < houseInterior.definitionList.Count; i ++)
		{
			if(houseInterior.definitionList[i].identifier == "wall")
			{
				if(houseInterior.definitionList[i].key == "#hdWall01")
				{
					hasSinglePortraitWall = true;
				}
				if(houseInterior.definitionList[i].key == "#hdWall04")
				{
					hasDualPortraitWall = true;
				}
			}
		}
		
		if (hasSinglePortraitWall && LocationHelper.IsLocationAHouse(houseInterior.townKey)) {
			pictureFrameController.ActivateSinglePortrait();
		} else if(hasDualPortraitWall && LocationHelper.IsLocationAHouse(houseInterior.townKey)) {
			pictureFrameController.ActivateDualPortrait();
		}
	}


	/// <summary>
	/// Returns true when clothing_inner is one of four values. genderNumber 0 checks one set of
	/// values and any other number checks another.
	/// </summary>
	private bool CheckCharacterSportyOutfit(Character character) {
		//Checks for sporty clothing for Todd or Tiffany that don't clash with walking outside.
		if (character.genderNumber == 0) {
			if (character.Appearance.clothing_inner == 14 || character.Appearance.clothing_inner == 15
				|| character.Appearance.clothing_inner == 4 || character.Appearance.clothing_inner == 5)
			{
				return true;
			}
		}
		else {
			if (character.Appearance.clothing_inner == 17 || character.Appearance.clothing_inner == 18
				|| character.Appearance.clothing_inner == 3 || character.Appearance.clothing_inner == 4)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Records the tutorial key sent by the simulation on the player's tutorial.
	/// </summary>
	private void OnSimulationTutorialMessage(string key)
	{
		GameWorld.GameState.player.tutorial.SetMessageFlagged(key);
	}
	
	
	/// <summary>
	/// For kitty, returns the location of the first planned TownInspection event with kitty's ID.
	/// Otherwise, and when no such event exists, returns the location of the client's schedule
	/// activity for the current hour.
	/// </summary>
	private string GetCurrentLocationKey() {
		// Check to see if kitty made an appointment to check out the town.
		if (GameWorld.GameState.client == GameWorld.GameState.kitty) {
			for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; ++i) {
				PlannedEvent pEvent = GameWorld.GameState.plannedEvents[i];
				bool foundInspectionEvent = pEvent.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID() && pEvent.eventType == PlannedEventType.TownInspection;
				if (foundInspectionEvent) {
					return pEvent.locationKey;
				}
			}
		}
		
		ScheduleActivity currentActivity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);	
		return currentActivity.location;
	}
	
	
	/// <summary>
	/// Checked in order against fixed keys. Any key that matches none, null included, yields
	/// Home_Location.
	/// </summary>
	private string GetSceneNameFromKey(string key) {
		if (ToolBox.StringCompare(key, "#location001")) { return "Library_POI"; }
		if (ToolBox.StringCompare(key, "#location003")) { return "Shopping_Mall_POI"; }
		if (ToolBox.StringCompare(key, "#location004")) { return "Salon_POI"; }
		if (ToolBox.StringCompare(key, "#location005")) { return "Auditorium_POI"; }
		if (ToolBox.StringCompare(key, "#location006")) { return "Nightclub_POI"; }
		if (ToolBox.StringCompare(key, "#location007")) { return "Cinema_POI"; }
		if (ToolBox.StringCompare(key, "#location008")) { return "Cemetery_POI"; }
		if (ToolBox.StringCompare(key, "#location009")) { return "Fairground_POI"; }
		if (ToolBox.StringCompare(key, "#location010")) { return "Park_POI"; }
		if (ToolBox.StringCompare(key, "#location011")) { return "Museum_POI"; }
		if (ToolBox.StringCompare(key, "#location012")) { return "Gallery_POI"; }
		if (ToolBox.StringCompare(key, "#location013")) { return "Laboratory_POI"; }
		if (ToolBox.StringCompare(key, "#location014")) { return "Beach_POI"; }
		if (ToolBox.StringCompare(key, "#location015")) { return "Woods_POI"; }
		if (ToolBox.StringCompare(key, "#location016")) { return "Gym_POI"; }
		if (ToolBox.StringCompare(key, "#location017")) { return "Restaurant_POI"; }
		if (ToolBox.StringCompare(key, "#location018")) { return "Business_Centre_POI"; }
		if (ToolBox.StringCompare(key, "#location019")) { return "Farm_POI"; }
		if (ToolBox.StringCompare(key, "#location020")) { return "Craft_Centre_POI"; }
		if (ToolBox.StringCompare(key, "#location021")) { return "University_POI"; }
		if (ToolBox.StringCompare(key, "#location022")) { return "Wellness_Centre_POI"; }
		if (ToolBox.StringCompare(key, "#location023")) { return "Casino_Hotel_POI"; }
		if (ToolBox.StringCompare(key, "#location024")) { return "Animal_Sanctuary_POI"; }
		if (ToolBox.StringCompare(key, "#location025")) { return "Town_Hall_POI"; }
		if (ToolBox.StringCompare(key, "#location026")) { return "Hospital_POI"; }
		if (ToolBox.StringCompare(key, "#location027")) { return "Pub_POI"; }
		if (ToolBox.StringCompare(key, "#location028")) { return "Cafe_POI"; }
		if (ToolBox.StringCompare(key, "#location029")) { return "Bar_POI"; }
		if (ToolBox.StringCompare(key, "#location030")) { return "Abandoned_Mansion_POI"; }
		if (ToolBox.StringCompare(key, "#location031")) { return "Lake_POI"; }
		if (ToolBox.StringCompare(key, "#location032")) { return "Sports_Field_POI"; }
		if (ToolBox.StringCompare(key, "#location034")) { return "Race_Track_POI"; }
		if (ToolBox.StringCompare(key, "#location035")) { return "Transport_Hub_POI"; }
		if (ToolBox.StringCompare(key, "#location036")) { return "Workshop_POI"; }
		if (ToolBox.StringCompare(key, "#location037")) { return "Broadcasting_POI"; }
		if (ToolBox.StringCompare(key, "#location038")) { return "Recruitment_Centre_POI"; }
		return "Home_Location";
	}
	
	
	/// <summary>
	/// Deactivates the cat and four of the controllers, and SceneLoaded then activates the one it
	/// chose.
	/// </summary>
	private void HideAll() {
		SceneToolbox.SetActive(this.catBonus.gameObject, false);
		SceneToolbox.SetActive(this.interventionController.gameObject, false);
		SceneToolbox.SetActive(this.confrontationController.gameObject, false);
		SceneToolbox.SetActive(this.makeFriendsController.gameObject, false);
		SceneToolbox.SetActive(this.partnerChatController.gameObject, false);
	}

	/// <summary>
	/// Removes the tutorial handler added in SceneLoaded, and stops any rain or ambient variation
	/// still playing.
	/// </summary>
	private void OnDestroy() {
		GameWorld.GameState.gameSimulation.SimulationTutorialEvent -= OnSimulationTutorialMessage;
		if ((this.backgroundAudio != null) && (this.backgroundAudio.ActingVariation != null)) {
			this.backgroundAudio.ActingVariation.Stop(false, false);
		}
		
		if ((this.backgroundRainAudio != null) && (this.backgroundRainAudio.ActingVariation != null)) {
			this.backgroundRainAudio.ActingVariation.Stop(false, false);
		}
	}
}
