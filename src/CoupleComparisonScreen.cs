/*
 * Shows a couple side by side for comparison and lets the player move a pending couple into a
 * house. Populate renders the current couple from game state, links the two bio tab bars so a tab
 * change on one side is mirrored on the other, and pulses the move-in button. PopulateNewCouple
 * sets the current couple and runs Populate, then adds the house check, the move-in label,
 * pending-couple scrolling and the tutorial prompts. The scroll methods rerun it with
 * keepCurrentSettings set, and Hide detaches the tab handlers and stops the pulse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoupleComparisonScreen : KittyvilleScreenBase
{
	/// <summary>
	/// Holds the result of the empty-house scan, and MoveInButtonPressed reads houseAvailable to
	/// pick the flow.
	/// </summary>
	public class NewCouplesInfo
	{
		public ApplicationLetter letter;
		public bool houseAvailable;
	}
	
	/// <summary>
	/// A one-shot back handler: BackButtonClicked calls it once and then clears it, and a true
	/// return suppresses the default flow-back.
	/// </summary>
	public Func<bool> onCustomBackButtonClicked;

	public UICharacterVisuals		characterLeft;
	public UICharacterVisuals		characterRight;
	
	public UIBio					bioLeft;
	public UIBio					bioRight;

	public UIBioTabs				bioTabsLeft;
	public UIBioTabs				bioTabsRight;

	public RectTransform 			newCoupleRT;
	
	public Button					moveInButton;
	public TextMeshProUGUI			moveInButtonText;
	public Button					newCouplesFavouriteButton;
	public UIImage					newCouplesFavouriteButtonBackgroundImage;

	[SerializeField] private GameObject scrollCoupleUpButton;
	[SerializeField] private GameObject scrollCoupleDownButton;
	[SerializeField] private TextMeshProUGUI coupleIndexText;
	[SerializeField] private GameObject scrollCoupleObject;

	private NewCouplesInfo			newCouplesInfo = new NewCouplesInfo();
	private int						currentCoupleIndex;
	/// <summary>
	/// Set by the scroll methods so the next Populate skips the reset to tab 0, and Populate clears
	/// it once used.
	/// </summary>
	private bool					keepCurrentSettings;
	public GameObject backButton;

	public void Populate ()
	{
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(newCoupleRT.gameObject, false);
		Top.Instance.kittyPauseButton.Show();

		CharacterCouple couple = GameWorld.GameState.currentCouple;

		characterLeft.character = couple.character1;
		characterLeft.GenerateCharacter();
		
		characterRight.character = couple.character2;
		characterRight.GenerateCharacter();

		CharacterAnimator animator;
		animator = characterLeft.GetComponent<CharacterAnimator>();
		animator.LookAtPlayer();
		animator = characterRight.GetComponent<CharacterAnimator>();
		animator.LookAtPlayer();

		bioLeft.Populate(couple.character1);
		bioRight.Populate(couple.character2);
		
		// Removing before adding keeps one subscription per bar, even though Populate runs again
		// on every scroll.
		bioTabsLeft.TabChangedEvent -= OnBioTabChanged;
		bioTabsRight.TabChangedEvent -= OnBioTabChanged;
		bioTabsLeft.TabChangedEvent += OnBioTabChanged;
		bioTabsRight.TabChangedEvent += OnBioTabChanged;

		if (!keepCurrentSettings) { bioTabsLeft.ChangeTab(0, true); }

		bioLeft.UpdateComparisonUI(couple.character1, couple.character2);
		bioRight.UpdateComparisonUI(couple.character2, couple.character1);

		// Hidden by default; PopulateNewCouple shows it again when more than one couple is
		// pending.
		SceneToolbox.SetActive(scrollCoupleObject,false);
		keepCurrentSettings = false;
		
		int totalCouplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
		// The back button appears only after at least one couple has moved in, or when the debug
		// skip flag is set.
		SceneToolbox.SetActive(backButton, totalCouplesMovedIn > 0 || GameDebug.skipInitialStatup);
		
		// Pulses the button's parent toward 1.1 scale and back, 0.45 seconds each way, until Hide
		// cancels the tween.
		LTDescr scaleTween = LeanTween.scale(moveInButton.transform.parent.gameObject, new Vector3(1.1f, 1.1f, 1), 0.45f);
		scaleTween.setLoopPingPong();
	}
	
	public void PopulateNewCouple(CharacterCouple couple)
	{
		GameWorld.GameState.currentCouple = couple;
		Populate();
		
		SceneToolbox.SetActive(newCoupleRT.gameObject, true);
		
		// Check if we have an empty house
		this.newCouplesInfo.houseAvailable = false;
		for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
		{
			Building building = GameWorld.GameState.kittyvilleBuildings[i];
			
			if (building.buildingType != BuildingType.House)
				continue;

			// The first house without a couple ends the scan; if none is found, the button offers
			// to build a house instead.
			if (building.couple == null)
			{
				this.newCouplesInfo.houseAvailable = true;
				break;
			}
		}

		if (newCouplesInfo.houseAvailable)
		{
			// With a building already selected, the couple can move straight in; otherwise the
			// player must still choose a house.
			if (GameWorld.GameState.currentBuilding != null)
				moveInButtonText.text = GameText.GetString("#moveInOption");
			else
				moveInButtonText.text = GameText.GetString("#chooseHouseOption");
		}
		else
		{
			moveInButtonText.text = GameText.GetString("#buildHouseOption");
		}	
		
		SceneToolbox.SetActive(newCouplesFavouriteButton.gameObject, false);

		currentCoupleIndex = 0;
		// Matches by reference, and the index stays 0 if the couple is not in the pending list.
		for (int i = 0; i < GameWorld.GameState.pendingCouples.Count; i++)
		{
			if (GameWorld.GameState.pendingCouples[i] == couple)
			{
				currentCoupleIndex = i;
				break;
			}
		}

		if (GameWorld.GameState.pendingCouples.size > 1)
		{
			SceneToolbox.SetActive(scrollCoupleObject, true);
			
			// For example, the second of three pending couples shows "2/" above "3".
			coupleIndexText.text = currentCoupleIndex + 1 + "/" + "\n" + GameWorld.GameState.pendingCouples.Count;
			
			// Up is hidden at the first couple and down at the last.
			SceneToolbox.SetActive(scrollCoupleUpButton, currentCoupleIndex > 0);
			SceneToolbox.SetActive(scrollCoupleDownButton, currentCoupleIndex < GameWorld.GameState.pendingCouples.Count - 1);
		}

		int totalCouplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
		if (totalCouplesMovedIn == 0)
		{
			GameWorld.GameState.client = couple.character1;
			GameWorld.GameState.otherCharacter = couple.character2;
			Top.Instance.ShowTutorialMessage("#tutFirstCouple1");
		}
		else if (GameWorld.GameState.player.progression.unlockedSterotypes.Count == 2)
		{
			Top.Instance.ShowTutorialMessage("#tutRevealType1");
		}
	}

	/// <summary>
	/// Returns the first pending couple in which either character has the given ID, or null if none
	/// matches.
	/// </summary>
	private CharacterCouple GetPendingCoupleFromCharacterID(int characterID)
	{
		for (int i = 0; i < GameWorld.GameState.pendingCouples.size; i++)
		{
			if (GameWorld.GameState.pendingCouples[i].character1.GetCharacterID() == characterID ||
			    GameWorld.GameState.pendingCouples[i].character2.GetCharacterID() == characterID)
			{
				return GameWorld.GameState.pendingCouples[i];
			}
		}
		return null;
	}

	public override void Hide()
	{
		// Unsubscribing here pairs with the += in Populate, so no handler stays attached while
		// the screen is hidden.
		bioTabsLeft.TabChangedEvent -= OnBioTabChanged;
		bioTabsRight.TabChangedEvent -= OnBioTabChanged;
		
		LeanTween.cancel(moveInButton.transform.parent.gameObject);
		
		base.Hide();
	}
	
	public void ScrollCoupleUp()
	{
		// Clamping keeps the index inside the pending list, so pressing up on the first couple
		// reloads that same couple.
		currentCoupleIndex = Mathf.Clamp(currentCoupleIndex - 1, 0, GameWorld.GameState.pendingCouples.Count - 1);
		
		keepCurrentSettings = true;

		PopulateNewCouple(GameWorld.GameState.pendingCouples[currentCoupleIndex]);
	}
	
	public void ScrollCoupleDown()
	{
		currentCoupleIndex = Mathf.Clamp( currentCoupleIndex + 1, 0, GameWorld.GameState.pendingCouples.Count - 1);
		
		keepCurrentSettings = true;

		PopulateNewCouple(GameWorld.GameState.pendingCouples[currentCoupleIndex]);
	}
	
	public void BackButtonClicked()
	{
		bool fromCustomButtonClicked = false;
		if (onCustomBackButtonClicked != null)
		{
			// A true result means the custom handler dealt with the click.
			fromCustomButtonClicked = onCustomBackButtonClicked();
			onCustomBackButtonClicked = null;
		}
		if (!fromCustomButtonClicked)
		{
			SceneRoot.MoveFlowBack();
		}
	}

	public void MoveInButtonPressed()
	{
		// Move in
		onCustomBackButtonClicked = null;
		// Copies the displayed couple into movingCouple before the flow changes.
		GameWorld.GameState.movingCouple = GameWorld.GameState.currentCouple;
		if (newCouplesInfo.houseAvailable)
		{
			SceneRoot.Flow(KittyvilleSceneFlow.MoveIn);
		}
		else
		{
			SceneRoot.Flow(KittyvilleSceneFlow.BuildHouse);
		}
	}

	void OnBioTabChanged(UIBioTabs bioTabs, int tabIndex)
	{
		bioLeft.ShowPage(tabIndex);
		bioRight.ShowPage(tabIndex);
	
		// Mirrors the tab onto whichever bar did not raise the event, so both bars match.
		if (bioTabs != bioTabsLeft)
			bioTabsLeft.ChangeTab(tabIndex, false);
		else
			bioTabsRight.ChangeTab(tabIndex, false);
	}
}
