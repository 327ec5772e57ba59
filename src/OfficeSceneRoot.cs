/*
 * Runs the office scene, which switches between a client lobby, a character interview and a kitty
 * interview, with ambient sound and rain to match. SceneLoaded wires the lobby and interview
 * callbacks, registers the "revealScene" story node handler and opens the sub-scene chosen by the
 * flow number. The scene reports itself loaded only after that story node has run; SceneBegin then
 * resumes the story from the stored node. Interview completion either fades back to the lobby,
 * while other clients wait there, or returns to the Kittyville map.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using DG.Tweening;
using Facebook.Unity;
using FullSerializer;
public class OfficeSceneRoot : SceneRoot
{
	public CharacterInterviewController characterInterviewController;
	public KittyInterviewController kittyInterviewController;
	public LobbyController lobbyController;
	public SceneConversationHandler conversationHandler;
	/// <summary>
	/// -1 means no sub-scene has been shown yet, so ShowScene skips SceneBegin on the first call
	/// from SceneLoaded.
	/// </summary>
	private int currentScene = -1;
	private StoryContext currentStoryContext;
	private fsData currentNodeData;
	private bool readyToRevealScene;
	public CreateCharacterFlow createAvatar;
	public RainVisualsController officeRainVisualsController;
	private PlaySoundResult ambientOfficeSound;
	private PlaySoundResult ambientOfficeRainSound;

	/// <summary>
	/// Stays false until RevealSceneHandler has run, so the scene is not revealed before the story
	/// reaches its "revealScene" node.
	/// </summary>
	public override bool IsLoaded()
	{
		return readyToRevealScene;
	}

	public override void SceneLoaded(int flow)
	{
		lobbyController.onCharacterSelected += TakeCharacterToOffice;
		lobbyController.onBackToMap += OnBackToMap;
		characterInterviewController.onInterviewComplete += InterviewComplete;
		kittyInterviewController.onInterviewComplete += InterviewComplete;
		Top.Instance.StoryManager.SetNodeHandler("revealScene", RevealSceneHandler);
		// Flow 0 opens the lobby, 1 the character interview for the current client, and 2 the
		// kitty interview.
		switch (flow)
		{
		case 0:
			if (GameWorld.GameState.couples.size == 0)
			{
				lobbyController.CreateTestData();
			}
			ShowScene(0);
			break;
		case 1:
			ShowScene(1);
			break;
		case 2:
			// Makes the kitty the client and adds her building only when she is not already the
			// client, so loading this flow again does not add the building twice.
			if (GameWorld.GameState.client != GameWorld.GameState.kitty)
			{
				GameWorld.GameState.client = GameWorld.GameState.kitty;
				GameWorld.GameState.AddBuildingToKittyville(4, 4, new Vector2(1f, 1f), BuildingType.PlaceOfInterest, "#location001", true);
			}
			ShowScene(2);
			break;
		}
		bool isNightAssets = LocationHelper.IsNightTime();
		// Runs after ShowScene so that objects placed by the sub-scenes are also switched or
		// removed.
		SetDayNightAssets(base.gameObject, isNightAssets);
		createAvatar.Hide();
		lobbyController.onEditAvatar = OnEditAvatar;
		createAvatar.onComplete = OnAvatarEditingComplete;
		GameWorld.GameState.gameSimulation.SimulationTutorialEvent += OnSimulationTutorialMessage;
	}

	private void OnAvatarEditingComplete()
	{
		createAvatar.Hide();
		lobbyController.Populate();
		lobbyController.ShowStats();
	}

	private void OnEditAvatar()
	{
		lobbyController.HideAll();
		createAvatar.Populate();
	}

	private void OnBackToMap()
	{
		GameWorld.GameState.client = null;
		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene("Kittyville", true);
	}

	private void TakeCharacterToOffice(Character character)
	{
		GameWorld.GameState.client = character;
		// Starts from fully transparent black so the fade to 1 darkens the screen over 0.25 s
		// before the scene switches.
		Top.Instance.fader.SetColor(new Color(0f, 0f, 0f, 0f));
		Top.Instance.fader.Fade(1f, 0.25f);
		Top.Instance.fader.onFadeComplete = delegate
		{
			Top.Instance.fader.Fade(0f, 0.25f);
			ShowScene(1);
			// Cleared so that completing the fade back to 0 does not run this callback again.
			Top.Instance.fader.onFadeComplete = null;
		};
	}

	/// <summary>
	/// Stops both ambient loops, then checks whether any lobby client other than the one just
	/// interviewed remains. With at least one, it fades back to the lobby; with none, it leaves for
	/// the map.
	/// </summary>
	private void InterviewComplete()
	{
		if (ambientOfficeSound != null)
		{
			ambientOfficeSound.ActingVariation.Stop();
			ambientOfficeSound = null;
		}
		if (ambientOfficeRainSound != null)
		{
			ambientOfficeRainSound.ActingVariation.Stop();
			ambientOfficeRainSound = null;
		}
		lobbyController.UpdateClientsInLobby();
		bool otherClientsInLobby = false;
		for (int i = 0; i < lobbyController.clients.size; i++)
		{
			if (lobbyController.clients[i] != GameWorld.GameState.client)
			{
				otherClientsInLobby = true;
			}
		}
		lobbyController.lastChosenCharacter = GameWorld.GameState.client;
		// The client is cleared only after the lobby check, which compares lobby clients against
		// it.
		GameWorld.GameState.client = null;
		if (otherClientsInLobby)
		{
			Top.Instance.fader.SetColor(new Color(0f, 0f, 0f, 0f));
			Top.Instance.fader.Fade(1f, 0.25f);
			Top.Instance.fader.onFadeComplete = delegate
			{
				Top.Instance.fader.Fade(0f, 0.25f);
				ShowScene(0);
				Top.Instance.fader.onFadeComplete = null;
			};
		}
		else
		{
			Top.Instance.innerFlow = -1;
			Top.Instance.ChangeScene("Kittyville", true);
		}
	}

	private void ShowScene(int scene)
	{
		// The lobby (scene 0) has no office ambience; both interview scenes start the rain visuals
		// and office sound.
		bool startOfficeAmbience = true;
		switch (scene)
		{
		case 0:
			startOfficeAmbience = false;
			characterInterviewController.Hide();
			lobbyController.Populate();
			break;
		case 1:
			conversationHandler.Setup(Top.Instance.StoryManager);
			lobbyController.Hide();
			characterInterviewController.Populate();
			if (currentScene != -1)
			{
				SceneBegin();
			}
			break;
		case 2:
			conversationHandler.Setup(Top.Instance.StoryManager);
			lobbyController.Hide();
			characterInterviewController.HideAll();
			kittyInterviewController.Populate();
			if (currentScene != -1)
			{
				SceneBegin();
			}
			break;
		}
		currentScene = scene;
		if (startOfficeAmbience)
		{
			officeRainVisualsController.Populate(characterInterviewController.gameObject);
			PlayOfficeMusic();
		}
	}

	public override void SceneBegin()
	{
		base.SceneBegin();
		if (readyToRevealScene)
		{
			currentStoryContext.GoToDefaultOutput(currentNodeData);
		}
	}

	/// <summary>
	/// Starts the rain layer first so its group volume can damp the office loop. Office volume is
	/// max(1 - rain group volume, 0.5): a group volume of 0.3 gives 0.7, and 0.8 gives 0.5. With no
	/// rain it is 1.
	/// </summary>
	public void PlayOfficeMusic()
	{
		PlayOfficeRainAmbientSFX();
		if (ambientOfficeSound != null)
		{
			ambientOfficeSound.ActingVariation.Stop();
			ambientOfficeSound = null;
		}
		float officeVolume = 1f;
		if (ambientOfficeRainSound != null)
		{
			float groupVolume = MasterAudio.GetGroupVolume("amb_rain_interior_layer");
			officeVolume = Mathf.Max(1f - groupVolume, 0.5f);
		}
		ambientOfficeSound = MasterAudio.PlaySound("amb_kitty_towers_office", officeVolume);
	}

	/// <summary>
	/// The rain loop stops only when stopRain is set. A fadeTime of 0 stops the office loop at
	/// once; any other value fades it out over that many seconds.
	/// </summary>
	public void StopOfficeMusic(bool stopRain = false, float fadeTime = 1f)
	{
		if (stopRain && ambientOfficeRainSound != null)
		{
			ambientOfficeRainSound.ActingVariation.Stop();
			ambientOfficeRainSound = null;
		}
		if (ambientOfficeSound == null)
		{
			return;
		}
		if (fadeTime == 0f)
		{
			ambientOfficeSound.ActingVariation.Stop();
		}
		else
		{
			ambientOfficeSound.ActingVariation.FadeOutNow(fadeTime);
		}
		ambientOfficeSound = null;
	}

	/// <summary>
	/// Holds the story at this node. Storing the context and node lets SceneBegin continue from it
	/// later through GoToDefaultOutput.
	/// </summary>
	protected virtual void RevealSceneHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;
		readyToRevealScene = true;
	}

	/// <summary>
	/// Swaps every DayNightSprite to its day or night image and destroys each DayNightObject that
	/// belongs to the other time of day.
	/// </summary>
	private void SetDayNightAssets(GameObject go, bool useNightAssets)
	{
		DayNightSprite[] dayNightSprites = go.GetComponentsInChildren<DayNightSprite>();
		for (int i = 0; i < dayNightSprites.Length; i++)
		{
			if (useNightAssets)
			{
				dayNightSprites[i].SetAsNightSprite();
			}
			else
			{
				dayNightSprites[i].SetAsDaySprite();
			}
		}
		DayNightObject[] dayNightObjects = go.GetComponentsInChildren<DayNightObject>();
		foreach (DayNightObject dayNightObject in dayNightObjects)
		{
			if ((!useNightAssets && dayNightObject.dayOrNight == DayNightObject.DayOrNight.Night) || (useNightAssets && dayNightObject.dayOrNight == DayNightObject.DayOrNight.Day))
			{
				UnityEngine.Object.Destroy(dayNightObject.gameObject);
			}
		}
	}

	private void PlayOfficeRainAmbientSFX()
	{
		// Starts the rain loop only while it is raining and no rain loop is playing, so repeated
		// calls do not stack loops.
		if ((ambientOfficeRainSound == null || !ambientOfficeRainSound.ActingVariation.IsPlaying) && GameWorld.GameState.isRaining)
		{
			float locationRainVolume = LocationHelper.GetLocationRainVolume("#locationKittyHQ");
			ambientOfficeRainSound = MasterAudio.PlaySound("amb_rain_interior_layer", locationRainVolume);
		}
	}

	private void OnSimulationTutorialMessage(string key)
	{
		GameWorld.GameState.player.tutorial.SetMessageFlagged(key);
	}

	private void OnDestroy()
	{
		GameWorld.GameState.gameSimulation.SimulationTutorialEvent -= OnSimulationTutorialMessage;
	}
}
