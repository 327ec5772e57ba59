using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

// Used to coordinate the level up/down/no change scenes
// Requires an outer framework to properly pass scene data since it is loading multiple scenes on top of one another
public class CharacterResultsSceneRoot : SceneRoot
{
	public GameObject sceneBackgroundGO;
	public GameObject sceneForegroundGO;

	public AnimationCollection animationCollection;
	public CharacterAnimator characterAnimator1;
	public CharacterAnimator characterAnimator2;

	public RelationshipUpdateScreen resultsUpdate;
	public Image faderImage;

	private bool sceneLoaded;
	private bool showEngagementRingAtLevelOne;
	private bool showDoubleDumpedScreenOnContinue;

	private int originalPlayerLevel;

	private PlaySoundResult backgroundMusic;

	// SceneRoot overrides
	// Used by the MiniGameCoordinator to determine if this scene is ready for use
	public override bool IsLoaded()
	{
		return sceneLoaded;
	}

	// Used to prepare any characters, dialog, music, and animation data after the scene is loaded
	public override void SceneLoaded(int flow)
	{
		base.SceneLoaded(flow);

		// Captured before any change so every level gained here can be announced on return.
		originalPlayerLevel = GameWorld.GameState.player.GetLevel();

		SceneToolbox.SetActive(faderImage.gameObject, false);

		if (GameWorld.GameState.client == null)
		{
			CreateTestData();
		}

		CharacterResultsSceneFlow flowType = (CharacterResultsSceneFlow)flow;
		string backgroundAudioClip = string.Empty;

		// The level read here is the one before this result, so level 0 picks Level_Up_1 and the
		// engagement ring.
		CharacterRelationship clientToOtherRelationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.otherCharacter.GetCharacterID());
		switch (flowType)
		{
			case CharacterResultsSceneFlow.LevelUp:
				if (clientToOtherRelationship.level == 0)
				{
					LoadScene("Level_Up_1");
					showEngagementRingAtLevelOne = true;
					PositionClientForEngagement();
				}
				else if (clientToOtherRelationship.level == 1)
				{
					LoadScene("Level_Up_2");
				}
				else
				{
					LoadScene("Level_Up_3");
				}

				backgroundAudioClip = "level_up";
				resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.LevelUp, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
				break;
			case CharacterResultsSceneFlow.FailedLevelUp:
				LoadScene("Level_Down");
				backgroundAudioClip = "level_down";
				resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.Failed, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
				break;
			case CharacterResultsSceneFlow.LevelDown:
				LoadScene("Level_Down");
				backgroundAudioClip = "level_down";
				resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.LevelDown, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
				break;
			case CharacterResultsSceneFlow.SavedRelationship:
				LoadScene("Level_Up_1");
				backgroundAudioClip = "level_up";
				resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.Saved, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
				break;
			case CharacterResultsSceneFlow.NewCouple:
				LoadScene("Level_Up_1");
				showDoubleDumpedScreenOnContinue = true;
				backgroundAudioClip = "level_up";
				resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.NewCouple, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
				break;
		}

		// Scene loads run asynchronously, so characters start animating before the background
		// arrives.
		SetCharacterToAnimate(characterAnimator1);
		SetCharacterToAnimate(characterAnimator2);

		if (!string.IsNullOrEmpty(backgroundAudioClip))
		{
			backgroundMusic = MasterAudio.PlaySound(backgroundAudioClip);
		}

		// The foreground is only kept for the engagement ring case.
		if (!showEngagementRingAtLevelOne)
		{
			SceneToolbox.SetActive(sceneForegroundGO, false);
		}
	}

	// Used by MiniGameCoordinator to trigger any 'intro' animation while the scene fades in when appropriate
	public override void SceneBegin()
	{
		resultsUpdate.StartAnimation();
	}

	// Listener for continue button
	public void ContinueButtonPressed()
	{
		if (showDoubleDumpedScreenOnContinue)
		{
			StartCoroutine(DoubleDumpedCoroutine());
		}
		else
		{
			ReturnToKittyville();
		}
	}

	// Return to Kittyville when done
	// Inform leveling system that the scene is over
	// Pass data into game state or through the outer framework as appropriate
	private void ReturnToKittyville()
	{
		if (backgroundMusic != null)
		{
			backgroundMusic.ActingVariation.FadeOutNow(0.5f);
		}

		// Save last seen player level when returning to Kittyville
		// Add it to the list of new notifications
		int newPlayerLevel = GameWorld.GameState.player.GetLevel();
		if (newPlayerLevel > originalPlayerLevel)
		{
			// Announces each level gained, e.g. 3 to 5 unlocks 4 and 5.
			for (int i = originalPlayerLevel + 1; i <= newPlayerLevel; i++)
			{
				GameWorld.GameState.player.progression.notificationsRequired.LevelUnlocked(i);
			}
		}

		resultsUpdate.ContinueButtonPressed();
		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene("Kittyville", true);
	}

	// Load the new scene asyncronously (to prevent pause)
	// When done loading, move its background and foreground into this scene and unload the loaded scene
	private void LoadScene(string sceneName)
	{
		StartCoroutine(LoadSceneCoroutine(sceneName));
	}

	IEnumerator LoadSceneCoroutine(string sceneName)
	{
		AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

		if (async != null)
		{
			yield return async;

			Scene loadedScene = SceneManager.GetSceneByName(sceneName);
			if (loadedScene.IsValid())
			{
				GameObject[] rootObjects = loadedScene.GetRootGameObjects();

				// Only the first root with LoadedSceneRoot is used; its parents are reparented
				// before the loaded scene is unloaded so they survive it.
				foreach (GameObject rootObject in rootObjects)
				{
					LoadedSceneRoot loadedRoot = rootObject.GetComponent<LoadedSceneRoot>();
					if (loadedRoot != null)
					{
						if (loadedRoot.backgroundParentGO != null)
						{
							SceneToolbox.SetParent(loadedRoot.backgroundParentGO, sceneBackgroundGO, false);
							sceneBackgroundGO.GetComponent<SetSortingLayer>().Refresh();
						}

						if (loadedRoot.foregroundParentGO != null)
						{
							SceneToolbox.SetParent(loadedRoot.foregroundParentGO, sceneForegroundGO, false);
							sceneForegroundGO.GetComponent<SetSortingLayer>().Refresh();
						}
						
						break;
					}
				}

				async = SceneManager.UnloadSceneAsync(loadedScene.name);
				
				if (async != null)
				{
					yield return async;
				}

				// Stays false when the scene name is invalid, so anything waiting on it waits
				// forever.
				sceneLoaded = true;
			}
		}
	}

	// Tell the animators to trigger
	// Animator locks (ie scene root will not move onto next state until characters are idle)
	private void SetCharacterToAnimate(CharacterAnimator characterAnimator)
	{
		CharacterAnimation characterAnimation = characterAnimator.GetComponentInChildren<CharacterAnimation>();
		characterAnimation.AddAnimations(animationCollection.animationList);
		characterAnimator.SetAnimate(true);
		characterAnimator.varyIdleAnimation = false;
	}

	// Let us 'double dump' a new couple
	// Fade out the level up scene, load the level down scene and show the two dumped characters
	private IEnumerator DoubleDumpedCoroutine()
	{
		MasterAudio.FadeOutAllOfSound("level_up", 0.5f);

		SceneToolbox.SetActive(faderImage.gameObject, true);
		faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, 0.0f);
		LTDescr tween = LeanTween.alpha(faderImage.rectTransform, 1.0f, 0.25f);

		// Waits for the fade to black so the scene swap below is hidden.
		yield return new WaitForSeconds(tween.time);

		float holdTimeStart = Time.realtimeSinceStartup;

		for (int i = 0; i < sceneBackgroundGO.transform.childCount; i++)
		{
			SceneToolbox.SetActive(sceneBackgroundGO.transform.GetChild(i).gameObject, false);
		}
		for (int i = 0; i < sceneForegroundGO.transform.childCount; i++)
		{
			SceneToolbox.SetActive(sceneForegroundGO.transform.GetChild(i).gameObject, false);
		}

		// Reset before loading so the wait below tracks this load, not the first.
		sceneLoaded = false;
		LoadScene("Level_Down");

		while(sceneLoaded == false)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Assumes the temporary characters are dumped/second dumped in order
		Character dumpedCharacter1 = GameWorld.GameState.temporaryCharacters[GameWorld.GameState.temporaryCharacters.Count - 1];
		Character dumpedCharacter2 = GameWorld.GameState.temporaryCharacters[GameWorld.GameState.temporaryCharacters.Count - 2];
		resultsUpdate.Populate(RelationshipUpdateScreen.DisplayStatus.DoubleDumped, dumpedCharacter1, dumpedCharacter2);

		float holdTimeEnd = Time.realtimeSinceStartup;
		// The black screen lasts at least 1.5 s: if loading took 0.4 s, it holds 1.1 s more.
		float totalHoldTime = 1.5f;

		float holdTimeDelta = holdTimeEnd - holdTimeStart;
		float extraTimeToHold = totalHoldTime - holdTimeDelta;

		if (extraTimeToHold > 0.0f)
		{
			yield return new WaitForSeconds(extraTimeToHold);
		}
		
		backgroundMusic = MasterAudio.PlaySound("level_down");
		tween = LeanTween.alpha(faderImage.rectTransform, 0.0f, 0.25f);

		yield return new WaitForSeconds(tween.time);

		SceneToolbox.SetActive(faderImage.gameObject, false);
		// Cleared so the next continue press returns to the town.
		showDoubleDumpedScreenOnContinue = false;
		resultsUpdate.StartAnimation();
	}

	// Move the client up in the scene for the engagement ring animation
	private void PositionClientForEngagement()
	{
		characterAnimator1.transform.position = new Vector3(characterAnimator1.transform.position.x, -5.0f, characterAnimator1.transform.position.z);
	}

	// In case this is used without data from the game
	// In the case of the scene being built but relationship function not being used
	private void CreateTestData()
	{
		CharacterCreateParameters character1Params = new CharacterCreateParameters();
		CharacterCreateParameters character2Params = new CharacterCreateParameters();

		character1Params.FullRandom();
		character2Params.FullRandom();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCouple characterCouple = coupleMaker.GetCouple(character1Params, character2Params);

		GameWorld.GameState.client = characterCouple.character1;
		GameWorld.GameState.otherCharacter = characterCouple.character2;

		CharacterRelationshipUpdater relationshipUpdate = new CharacterRelationshipUpdater();
		relationshipUpdate.MakePartners(characterCouple.character1, characterCouple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		Building building = GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.House, "house001", false);
		GameWorld.GameState.MoveCoupleIntoBuilding(characterCouple, building);

		character1Params.FullRandom();
		character2Params.FullRandom();

		CharacterCouple characterCouple2 = coupleMaker.GetCouple(character1Params, character2Params);
		relationshipUpdate.MakePartners(characterCouple2.character1, characterCouple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		Building building2 = GameWorld.GameState.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.House, "house001", false);
		GameWorld.GameState.MoveCoupleIntoBuilding(characterCouple2, building2);

		relationshipUpdate.MakeFriends(GameWorld.GameState, characterCouple.character1, characterCouple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		CharacterRelationship relationship = characterCouple.character1.Relationships.GetRelationshipWithCharacter(characterCouple.character2.GetCharacterID());
		CharacterRelationship relationship2 = characterCouple.character2.Relationships.GetRelationshipWithCharacter(characterCouple.character1.GetCharacterID());

		characterCouple.character2.Relationships.SetLoveScore(-60);

		Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();

		if (GameWorld.GameState.player.avatar == null)
		{
			Character avatar = Character.Create();
			avatar.NewRandomCharacter(false);
			GameWorld.GameState.player.avatar = avatar;
		}
	}
}
