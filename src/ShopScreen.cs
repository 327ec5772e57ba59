/*
 * Switches the shop's panels (front page, building shop, stereotype shop and subpage, utilities
 * shop, gift shop, and the building and utility pop-ups) and remembers where the back button
 * should lead. The populate methods show the screen, hide the other panels, show their own and set
 * a header. All but the gift shop also record a BackButtonBehaviour. BackButtonPressed dispatches
 * on that value to rebuild the matching earlier page or step the scene flow back. The house and
 * gift shop locks and the new-item badges come from player progression, and Awake wires the
 * stereotype shop's selection callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopScreen : KittyvilleScreenBase
{
	public RectTransform backgroundRT;
	public RectTransform webpageRT;
	public Button buildLocationButton;
	public RectTransform frontpageRT;
	public RectTransform buildingShopRT;
	public StereotypeShop stereotypeShop;
	public StereotypeSubpage stereotypeSubpage;
	public UtilitiesShop utiltiesShop;
	public UIGiftShop giftShop;
	public Button houseShopButton;
	public Image houseShopLockedImage;
	public Button giftShopButton;
	public Image giftShopLockedImage;
	public TextMeshProUGUI shopHeaderText;
	/// <summary>
	/// Chooses what BackButtonPressed does.
	/// </summary>
	private BackButtonBehaviour backButtonBehaviour;
	public GameObject backButton;
	public BuildingPopUp buildingPopUp;
	public ItemPopUp utilityPopUp;
	public RectTransform newHousesIconRT;
	public RectTransform newLocationsIconRT;
	public RectTransform newUtilitiesIconRT;
	/// <summary>
	/// Frontpage has no branch of its own in BackButtonPressed and falls to the final else, which
	/// rebuilds the front page.
	/// </summary>
	public enum BackButtonBehaviour
	{
		Frontpage,
		MoveFlowBack,
		StereotypePage,
		BuildingHousePopUp,
		BuildingPOIPopUp,
		UtilityPopUp
	}
	private void Awake()
	{
		stereotypeShop.onTypeSelected = OnTypeSelected;
	}
	public override void Show()
	{
		base.Show();
		SceneToolbox.SetActive(backButton, true);
		SceneToolbox.SetActive(backgroundRT.gameObject, true);
		SceneToolbox.SetActive(webpageRT.gameObject, true);
	}
	public void Populate()
	{
		Show();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		SceneToolbox.SetActive(frontpageRT.gameObject, true);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		SceneToolbox.SetActive(giftShop.gameObject, false);
		// The house shop opens once maxCouples is above 1, or when the debug unlock flag is on;
		// the lock image mirrors the button.
		houseShopButton.interactable = (GameWorld.GameState.player.progression.maxCouples > 1 || GameDebug.unlockEverything);
		SceneToolbox.SetActive(houseShopLockedImage.gameObject, !houseShopButton.interactable);
		buildLocationButton.interactable = SceneRoot.buildLocationScreen.CanBuildPlacesOfInterest();
		giftShopButton.interactable = GameWorld.GameState.player.progression.hasGiftShop;
		SceneToolbox.SetActive(giftShopLockedImage.gameObject, !giftShopButton.interactable);
		shopHeaderText.text = GameText.Hardcoded("Welcome to the Kitty Shop!");
		ShowNewIcons();
		backButtonBehaviour = BackButtonBehaviour.MoveFlowBack;
		Top.Instance.Kitty.Hide();
		// The shop tutorial shows only once, and only when no other tutorial message is active.
		if (string.IsNullOrEmpty(Top.Instance.Kitty.CurrentTutorialKey) && !GameWorld.GameState.player.tutorial.HasSeenMessage("#tutShop1"))
		{
			Top.Instance.ShowTutorialMessage("#tutShop1");
		}
	}
	/// <summary>
	/// Sets the three "new" badges from pending shop unlocks and returns true if any is on. A house
	/// unlock counts only when maxCouples is above 1, matching the house shop lock in Populate.
	/// </summary>
	public bool ShowNewIcons()
	{
		Progression progression = GameWorld.GameState.player.progression;
		bool hasNewHouses = false;
		bool hasNewPlaces = false;
		bool hasNewUtilities = false;
		for (int i = 0; i < progression.notificationsRequired.newShopUnlockList.Count; i++)
		{
			Progression.ShopUnlockData shopUnlockData = progression.notificationsRequired.newShopUnlockList[i];
			if (shopUnlockData.category == Progression.ShopUnlockData.Category.Houses && GameWorld.GameState.player.progression.maxCouples > 1)
			{
				hasNewHouses = true;
			}
			else if (shopUnlockData.category == Progression.ShopUnlockData.Category.Places)
			{
				hasNewPlaces = true;
			}
			else if (shopUnlockData.category == Progression.ShopUnlockData.Category.Utilities)
			{
				hasNewUtilities = true;
			}
		}
		SceneToolbox.SetActive(newHousesIconRT.gameObject, hasNewHouses);
		SceneToolbox.SetActive(newLocationsIconRT.gameObject, hasNewPlaces);
		SceneToolbox.SetActive(newUtilitiesIconRT.gameObject, hasNewUtilities);
		return hasNewHouses || hasNewPlaces || hasNewUtilities;
	}
	private void OnBuyButtonPressed()
	{
		PopulateStereotypeShop(true);
	}
	public void SetupForBuildingShop()
	{
		Show();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, true);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		shopHeaderText.text = GameText.Hardcoded("Welcome to the Kitty Estate Agency!");
		backButtonBehaviour = BackButtonBehaviour.MoveFlowBack;
	}
	/// <summary>
	/// Opens the subpage for the chosen stereotype and makes the back button return to the
	/// stereotype list.
	/// </summary>
	private void OnTypeSelected(StereotypeShopItem stereotypeShopItem)
	{
		Top.Instance.Kitty.Hide();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		backButtonBehaviour = BackButtonBehaviour.StereotypePage;
		SceneToolbox.SetActive(backButton.gameObject, true);
		stereotypeSubpage.Populate(stereotypeShopItem);
		shopHeaderText.text = GameText.Hardcoded("Welcome to the Kitty Advertising Agency!");
	}
	/// <summary>
	/// Backing out from here lands on the front page through the final else of BackButtonPressed.
	/// </summary>
	public void PopulateStereotypeShop(bool unlockType)
	{
		Show();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		SceneToolbox.SetActive(stereotypeShop.gameObject, true);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		stereotypeShop.Populate(unlockType);
		backButtonBehaviour = BackButtonBehaviour.Frontpage;
		shopHeaderText.text = GameText.Hardcoded("Welcome to the Kitty Advertising Agency!");
	}
	public void PopulateUtilitiesShop()
	{
		Show();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		SceneToolbox.SetActive(utiltiesShop.gameObject, true);
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		utiltiesShop.Populate(true);
		backButtonBehaviour = BackButtonBehaviour.MoveFlowBack;
		shopHeaderText.text = GameText.Hardcoded("Welcome to the Kitty Utilities Shop!");
	}
	public void PopulateGiftShop()
	{
		Show();
		SceneToolbox.SetActive(buildingPopUp.gameObject, false);
		// The gift shop hides the shared background and webpage; Show turns them on again for the
		// other pages. The back behaviour is left as it is, and GiftShopButtonPressed sets it to
		// Frontpage first.
		SceneToolbox.SetActive(backgroundRT.gameObject, false);
		SceneToolbox.SetActive(webpageRT.gameObject, false);
		giftShop.Populate(true);
	}
	/// <summary>
	/// The caller's back behaviour is used unless the flow overrides it. The BuildHouse flow
	/// returns to the house build screen, and the BuildingInShop flow steps the flow back and opens
	/// the pop-up with buying off. The building pop-up isn't hidden here because its own Populate
	/// shows it.
	/// </summary>
	public void PopulateBuildingPopUp(BuildingInformation information, Action onBuildPressed, BackButtonBehaviour backButtonLogic = BackButtonBehaviour.BuildingPOIPopUp)
	{
		Show();
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		bool canBuy = true;
		backButtonBehaviour = backButtonLogic;
		if (SceneRoot.CurrentScreenFlow == KittyvilleSceneFlow.BuildHouse)
		{
			backButtonBehaviour = BackButtonBehaviour.BuildingHousePopUp;
		}
		else if (SceneRoot.CurrentScreenFlow == KittyvilleSceneFlow.BuildingInShop)
		{
			backButtonBehaviour = BackButtonBehaviour.MoveFlowBack;
			canBuy = false;
		}
		buildingPopUp.Populate(information, onBuildPressed, canBuy);
	}
	public void PopulateUtilityPopUp(string name, string image, string descriptionKey, int cost, bool filter = false)
	{
		Show();
		SceneToolbox.SetActive(stereotypeShop.gameObject, false);
		stereotypeSubpage.Hide();
		SceneToolbox.SetActive(frontpageRT.gameObject, false);
		SceneToolbox.SetActive(buildingShopRT.gameObject, false);
		SceneToolbox.SetActive(utiltiesShop.gameObject, false);
		bool canBuy = true;
		backButtonBehaviour = BackButtonBehaviour.UtilityPopUp;
		// The description is column 8 of the "progression" row for descriptionKey. A null row
		// leaves the description empty.
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("progression");
		SpreadsheetTableRow descriptionRow = table.GetRowByKey(descriptionKey);
		string description = string.Empty;
		if (descriptionRow != null)
		{
			description = descriptionRow.GetValueFromColumnIndex(8);
		}
		utilityPopUp.Populate(name, image, description, cost, canBuy, filter);
	}
	public void BackButtonPressed()
	{
		if (backButtonBehaviour == BackButtonBehaviour.MoveFlowBack)
		{
			SceneRoot.MoveFlowBack();
		}
		else if (backButtonBehaviour == BackButtonBehaviour.StereotypePage)
		{
			// Rebuilds the stereotype list with the unlock mode it already had.
			PopulateStereotypeShop(stereotypeShop.UnlockType);
		}
		else if (backButtonBehaviour == BackButtonBehaviour.BuildingHousePopUp)
		{
			buildingPopUp.Hide();
			SceneRoot.buildHouseScreen.Populate();
		}
		else if (backButtonBehaviour == BackButtonBehaviour.BuildingPOIPopUp)
		{
			buildingPopUp.Hide();
			SceneRoot.buildLocationScreen.Populate();
		}
		else if (backButtonBehaviour == BackButtonBehaviour.UtilityPopUp)
		{
			// Reset before rebuilding the utilities shop, which also records MoveFlowBack.
			backButtonBehaviour = BackButtonBehaviour.MoveFlowBack;
			utilityPopUp.Hide();
			SceneRoot.shopScreen.PopulateUtilitiesShop();
		}
		else
		{
			// Covers Frontpage and returns to the shop's front page.
			Top.Instance.Kitty.Hide();
			Populate();
		}
	}
	public void BuildHousePressed()
	{
		SceneRoot.Flow(KittyvilleSceneFlow.BuildHouse);
	}
	public void BuildPlaceOfInterestPressed()
	{
		// Resets the static build mode, which ItemPopUp may have left set to Road or
		// SpecificBuilding.
		BuildLocationScreen.mode = BuildLocationScreen.BuildMode.Normal;
		SceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
	}
	public void BuyStereotypeAdvertPressed()
	{
		backButtonBehaviour = BackButtonBehaviour.Frontpage;
		PopulateStereotypeShop(false);
	}
	public void UtilitiesButtonPressed()
	{
		BuildLocationScreen.mode = BuildLocationScreen.BuildMode.Normal;
		SceneRoot.Flow(KittyvilleSceneFlow.UtilitiesShop);
	}
	public void GiftShopButtonPressed()
	{
		backButtonBehaviour = BackButtonBehaviour.Frontpage;
		PopulateGiftShop();
	}
}
