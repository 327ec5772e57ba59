/*
 * Shows one pending couple's application letter with both characters' visuals and offers delete,
 * compare and move-in actions. Populate records whether any house is free, and MoveInButtonPressed
 * uses that cached result to pick between the move-in and build-house flows. Deleting goes through
 * a confirmation box before the letter and couple are removed from the game state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LetterScreenApplicationUI : MonoBehaviour
{
	public Button deleteButton;
	public Button moveInButton;
	public Button favouriteButton;
	public UIImage favouriteButtonBackgroundImage;

	public TextMeshProUGUI moveInText;

	public CharacterVisuals characterVisuals1;
	public CharacterVisuals characterVisuals2;

	public GameObject confirmDeleteObject;

	ApplicationLetter letter;
	
	/// <summary>
	/// Computed in Populate and not refreshed afterwards, so it reflects the houses at the time the
	/// letter was opened.
	/// </summary>
	bool houseAvailable = false;

	bool isSimulationApplication = false;

	public void Populate(ApplicationLetter letter, bool isSimulationApplication)
	{
		this.letter = letter;
		this.isSimulationApplication = isSimulationApplication;
		
		SceneToolbox.SetActive(gameObject, true);

		characterVisuals1.character = GameWorld.GameState.currentCouple.character1;
		characterVisuals1.GenerateCharacter();

		characterVisuals2.character = GameWorld.GameState.currentCouple.character2;
		characterVisuals2.GenerateCharacter();

		//Check if any houses are available
		houseAvailable = false;
		// Stops at the first House building that has no couple.
		for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
		{
			Building building = GameWorld.GameState.kittyvilleBuildings[i];
			if (building.buildingType == BuildingType.House && building.couple == null)
			{
				houseAvailable = true;
				break;
			}
		}

		// Three labels: move in when a building is already selected, choose a house when none is,
		// and build a house when no house is free.
		if (houseAvailable)
		{
			if (GameWorld.GameState.currentBuilding != null)
			{
				moveInText.text = GameText.GetString("#moveInOption");
			}
			else
			{
				moveInText.text = GameText.GetString("#chooseHouseOption");
			}
		}
		else
		{
			moveInText.text = GameText.GetString("#buildHouseOption");
		}

        SetupDeleteButton();

		confirmDeleteObject.SetActive(false);

		Top.Instance.ShowTutorialMessage("#tutorial02");
	}

	public void DeleteButtonPressed()
	{
		// Only opens the confirmation box; DeleteLetter does the removal.
		confirmDeleteObject.SetActive(true);
	}

	public void DeleteLetter()
	{
		// The letter is found by the first character's ID; the couple is then dropped from
		// pendingCouples, and both current and moving couple are cleared before the letter screen
		// is hidden.
		GameWorld.GameState.letterInbox.RemoveApplicationLetter(GameWorld.GameState.currentCouple.character1.GetCharacterID());
		GameWorld.GameState.pendingCouples.Remove(GameWorld.GameState.currentCouple);
		GameWorld.GameState.currentCouple = null;
		GameWorld.GameState.movingCouple = null;
		LetterScreen letterScreen = GetComponentInParent<LetterScreen>();
		SceneToolbox.SetActive(letterScreen.gameObject, false);
	}

	public void CloseConfirmDeleteBox()
	{
		confirmDeleteObject.SetActive(false);
	}

	public void CompareButtonPressed()
	{
		LetterScreen letterScreen = GetComponentInParent<LetterScreen>();
		SceneToolbox.SetActive(letterScreen.gameObject, false);
		KittyvilleSceneRoot sceneRoot = FindObjectOfType<KittyvilleSceneRoot>();
		sceneRoot.Flow(KittyvilleSceneFlow.CoupleComparison);
	}

	public void MoveInButtonPressed()
	{
		LetterScreen letterScreen = GetComponentInParent<LetterScreen>();
		SceneToolbox.SetActive(letterScreen.gameObject, false);
		KittyvilleSceneRoot sceneRoot = FindObjectOfType<KittyvilleSceneRoot>();
		// movingCouple is set before either flow starts.
		GameWorld.GameState.movingCouple = GameWorld.GameState.currentCouple;
		if (houseAvailable)
		{
			sceneRoot.Flow(KittyvilleSceneFlow.MoveIn);
		}
		else
		{
			sceneRoot.Flow(KittyvilleSceneFlow.BuildHouse);
		}
	}

    void SetupDeleteButton()
    {
        // Applications from the simulation get no delete button.
        SceneToolbox.SetActive(deleteButton.gameObject, !isSimulationApplication);
    }
}
