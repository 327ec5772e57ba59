/*
 * Shows the lobby of the headquarters building, wires the lobby's callbacks to scene flows, and
 * switches between the lobby UI and the black book. Populate reloads the lobby and its day or
 * night art unless the previous action was opening the black book. BlackBookButtonPressed signals
 * that case by setting dontReloadLobby before flowing to the black-book view. Choosing a character
 * in the lobby saves, sets the client and innerFlow, and loads the Office scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class KittyHQScreen : KittyvilleScreenBase
{
	public LobbyController lobbyController;

	public BlackBookScreen blackBookScreen;
	public Button blackBookButton;
	public RectTransform lobbyUIRT;

	/// <summary>
	/// Set by BlackBookButtonPressed so the next Populate keeps the already-built lobby; Populate
	/// resets it to false at its end, so it applies to one call only.
	/// </summary>
	private bool dontReloadLobby = false;

	public void Populate(bool startWithBlackBook)
	{
		SceneToolbox.SetActive(gameObject, true);

		int totalMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);

		lobbyController.ToggleBlackbook(GameWorld.GameState.player.progression.hasUnlockedBlackbook);

		lobbyController.onBackToMap = BackButtonPressed;
		lobbyController.onCharacterSelected = OnCharacterSelectedInLobby;
		lobbyController.onEditAvatar = OnEditAvatar;

		if (!dontReloadLobby)
		{
			lobbyController.Populate();

			bool nightTime = LocationHelper.IsNightTime();
			SetDayNightAssets(lobbyController.gameObject, nightTime);
		}

		// currentBuilding is cleared on every Populate, whether or not the lobby was reloaded.
		GameWorld.GameState.currentBuilding = null;

		if (startWithBlackBook)
		{
			ShowBlackBook();
		}
		else
		{
			SceneToolbox.SetActive(blackBookScreen.gameObject, false);
			SceneToolbox.SetActive(lobbyUIRT.gameObject, true);
		}

		dontReloadLobby = false;

		MasterAudio.StopAllOfSound("amb_pause_loop");

		SceneRoot.StopMapMusic();
	}

	void OnEditAvatar()
	{
		(Top.Instance.sceneRoot as KittyvilleSceneRoot).Flow(KittyvilleSceneFlow.AvatarCreation);
	}

	void OnCharacterSelectedInLobby(Character character)
	{
		// All lobby buttons are disabled first, so a second selection cannot start another scene
		// change.
		foreach (Button button in lobbyController.GetComponentsInChildren<Button>())
		{
			button.interactable = false;
		}
		
		SaveHelper.SaveDebugAutosave();

		GameWorld.GameState.client = character;
		// The kitty gets innerFlow 2; every other client gets 1.
		if (GameWorld.GameState.client == GameWorld.GameState.kitty)
		{
			Top.Instance.innerFlow = 2;
		}
		else
		{
			Top.Instance.innerFlow = 1;
		}

		Top.Instance.ChangeScene("Office", true);
	}

	void ShowLobby()
	{
		lobbyController.Populate();
	}

	public void BackButtonPressed()
	{
		// Starts from transparent white and fades in over 0.25 seconds; the completion callback
		// resets the map camera, fades back out, flows to the map and clears itself so it runs
		// only once.
		Top.Instance.fader.SetColor(new Color(1, 1, 1, 0));
		Top.Instance.fader.Fade(1, 0.25f);
		Top.Instance.fader.onFadeComplete = delegate
		{
			KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
			sceneRoot.kittyvilleController.ReturnToPreviousZoomSize();
			sceneRoot.kittyvilleInput.dragCamera.MoveToCenterOfMap(7.5f, sceneRoot.kittyvilleInput.zoomCamera.maxZoomSize);
			sceneRoot.kittyvilleInput.zoomCamera.ZoomToOptimalSizeForMapAndAspectRatio(7.5f);
			Top.Instance.fader.Fade(0, 0.25f);
			SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
			Top.Instance.fader.onFadeComplete = null;
		};
	}

	void ShowBlackBook()
	{
		Top.Instance.Kitty.Hide();

		SceneToolbox.SetActive(lobbyUIRT.gameObject, false);
		blackBookScreen.Populate();
	}

	public void BlackBookButtonPressed()
	{
		dontReloadLobby = true;
		SceneRoot.Flow(KittyvilleSceneFlow.KittyTowersWithBlackBook);
	}

	public void ReturnToLobbyFromBlackBook()
	{
		SceneRoot.MoveFlowBack();
	}

	public void ShopButtonPressed()
	{
		SceneRoot.Flow(KittyvilleSceneFlow.Shop);
	}

	public override void Hide()
	{
		base.Hide();
		lobbyController.StopMusicAndAmbient();
	}

	public void HelpButtonPressed()
	{
		ShowLobby();
	}

	void SetDayNightAssets(GameObject go, bool useNightAssets)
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

		DayNightObject[] objects = go.GetComponentsInChildren<DayNightObject>();

		for (int i = 0; i < objects.Length; i++)
		{
			// Objects for the other phase are destroyed rather than hidden, so a later call with
			// the opposite setting cannot bring them back.
			if ((!useNightAssets && objects[i].dayOrNight == DayNightObject.DayOrNight.Night) ||
				(useNightAssets && objects[i].dayOrNight == DayNightObject.DayOrNight.Day))
			{
				Destroy(objects[i].gameObject);
			}
		}
	}
}
