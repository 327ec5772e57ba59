/*
 * Builds a sortable list of building shop rows from pooled items, marking each row buildable,
 * locked, out of space or already built. Populate deactivates the pool and sorts the caller's list
 * in place with one of three comparers. Every comparer puts unlocked buildings before locked ones.
 * Populate then fills one pooled row per entry and places the locked divider. The sort buttons
 * change the sort mode and re-run Populate on the stored list. Building keys flagged as new in
 * progression are collected while rows are filled, and are removed from progression when an item
 * is selected or the screen is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingShopScreen : MonoBehaviour
{
	/// <summary>
	/// Raised by OnBuildPressed with the building last passed to BuildingItemSelected; null
	/// subscribers are skipped.
	/// </summary>
	public BuildingShopScreen.BuildingHandler BuildingSelected;
	public BuildingShopScreen.CancelHandler Cancelled;

	public UIBuildingShopItem shopItemPrefab;
	public UnityEngine.UI.ScrollRect scrollRect;
	public UnityEngine.UI.VerticalLayoutGroup itemsLayoutGroup;

	/// <summary>
	/// Must be assigned before Populate, which dereferences it directly at its first step.
	/// </summary>
	[NonSerialized]
	public KittyvilleSceneRoot sceneRoot;

	public UIImage sortAlphabeticalButton;
	public UIImage sortCostButton;
	public UIImage sortSizeButton;

	public GameObject[] sortAlphabeticalArrows;
	public GameObject[] sortCostArrows;
	public GameObject[] sortSizeArrows;

	/// <summary>
	/// Direction flag read by every comparer: true keeps ascending order, false multiplies results
	/// by -1.
	/// </summary>
	private bool sortUp = false;
	
	/// <summary>
	/// Kept so the sort buttons can re-run Populate; the list is sorted in place, so the caller's
	/// order changes too.
	/// </summary>
	private BetterList<BuildingInformation> currentBuildingList;
	private bool allowDuplicates;
	/// <summary>
	/// Rows are reused: ResetPool deactivates all of them and GetItemFromPool hands out inactive
	/// ones.
	/// </summary>
	private BetterList<UIBuildingShopItem> buildingItemPool = new BetterList<UIBuildingShopItem>();
	/// <summary>
	/// 0 = alphabetical, 1 = cost, 2 = size, matching the switch in Populate and the arrows in
	/// SetSort.
	/// </summary>
	private int sortType = 1;

    public GameObject lockedDivider;


    public void Populate(BetterList<BuildingInformation> buildingInformationList, bool allowDuplicateBuildings, bool resetSortMode = true)
	{
        sceneRoot.kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StartPauseEffect();
        currentBuildingList = buildingInformationList;
		allowDuplicates = allowDuplicateBuildings;

		if (resetSortMode)
        {
			// Setting type 1 with sortUp false makes SetSort see the same type and toggle, so a
			// reset always ends as cost ascending (sortUp true).
			sortType = 1;
			sortUp = false;
			SetSort (sortType);
		}

		SceneToolbox.SetActive(gameObject, true);

		ShopScreen shopScreen = GetComponentInParent<ShopScreen>();
		if (shopScreen != null)
		{
			shopScreen.SetupForBuildingShop();
		}

		// Keeps the template itself from showing as a row; pooled copies are activated in AddItem.
		SceneToolbox.SetActive(shopItemPrefab.gameObject, false);

		// Resync list
		ResetPool();

		// Sort list
		switch (sortType)
		{
		case 0:
			buildingInformationList.Sort (SortAlphabet);
			break;
		case 1:
			buildingInformationList.Sort (SortCost);
			break;
		case 2:
			buildingInformationList.Sort (SortSize);
			break;
		default:
			break;
		}

        // Add everything
        bool addedLocked = false;
		// The comparers place all unlocked entries first, so the first locked entry marks the
		// boundary. For example, with three unlocked entries the first locked one is at i = 3 and
		// the divider moves to sibling index 4. The divider is moved once and hidden when no entry
		// is locked.
		for (int i = 0; i < buildingInformationList.size; i++)
		{
            // Show a new divider if we've switched from unlocked to locked
            if (!addedLocked && !IsBuildingUnlocked(buildingInformationList[i]))
            {
                lockedDivider.transform.SetSiblingIndex(i + 1);
                addedLocked = true;
            }
            AddItem(buildingInformationList[i], allowDuplicateBuildings);
		}
        SceneToolbox.SetActive(lockedDivider, addedLocked);

		// A normalized position of 1 scrolls the list to its top.
		scrollRect.verticalNormalizedPosition = 1f;

        // The back button stays hidden until the tutorial message has been seen.
        if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutBuildPOI2"))
        {
            SceneToolbox.SetActive(shopScreen.backButton.gameObject, false);
        }
    }

    /// <summary>
    /// Same two-part test used by SortLocked and AddItem: the unlock value and the building key
    /// must both be unlocked.
    /// </summary>
    private bool IsBuildingUnlocked(BuildingInformation buildingInformation)
    {
        return GameWorld.GameState.player.progression.IsUnlocked(buildingInformation.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(buildingInformation.key);
    }

    /// <summary>
    /// The direction flag is not applied here, so locked entries stay last in both directions. A
    /// result of 0 (both locked or both unlocked) lets the caller apply its own key.
    /// </summary>
    private int SortLocked(BuildingInformation left, BuildingInformation right)
    {
        bool leftUnlocked = GameWorld.GameState.player.progression.IsUnlocked(left.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(left.key);
        bool rightUnlocked = GameWorld.GameState.player.progression.IsUnlocked(right.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(right.key);

        if (leftUnlocked && !rightUnlocked)
        {
            return -1;
        }
        else if (rightUnlocked && !leftUnlocked)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

	/// <summary>
	/// Compares display names from LocationHelper using invariant culture and StringSort, so order
	/// does not depend on device locale; sortUp true gives A before Z.
	/// </summary>
	private int SortAlphabet(BuildingInformation left, BuildingInformation right)
	{
        int lockedSort = SortLocked(left, right);
        if (lockedSort != 0)
        {
            return lockedSort;
        }

        string leftName = LocationHelper.GetLocationNameFromKey(left.key);
		string rightName = LocationHelper.GetLocationNameFromKey(right.key);

		return (sortUp ? 1 : -1) * string.Compare(leftName, rightName, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.StringSort);
	}

	/// <summary>
	/// Costs are compared with explicit less/greater tests rather than subtraction, because
	/// subtracting two uints would wrap. For example, with prices 100 and 250 and sortUp true, the
	/// result is -1 and 100 comes first. Equal prices fall back to name order, which follows the
	/// same direction.
	/// </summary>
	private int SortCost(BuildingInformation left, BuildingInformation right)
	{
        int lockedSort = SortLocked(left, right);
        if (lockedSort != 0)
        {
            return lockedSort;
        }

        uint leftPrice = PriceHelper.GetPrice(left.key + PriceHelper.COST_SUFFIX_STR);
		uint rightPrice = PriceHelper.GetPrice(right.key + PriceHelper.COST_SUFFIX_STR);
		int result = 0;
		if (leftPrice < rightPrice)
		{
			result = -1;
		}
		if (leftPrice > rightPrice)
		{
			result = 1;
		}

		if (result != 0)
			return (sortUp ? 1 : -1) * result;

		// Tie - break alphabetically
		return SortAlphabet(left, right);
	}

	private int SortSize(BuildingInformation left, BuildingInformation right)
	{
        int lockedSort = SortLocked(left, right);
        if (lockedSort != 0)
        {
            return lockedSort;
        }

        // Footprint area is the sort key: a 2x3 building (6) follows a 4x1 building (4) when
        // ascending.
        int leftVol = left.buildingWidth * left.buildingHeight;
		int rightVol = right.buildingWidth * right.buildingHeight;
		int result = 0;
		if (leftVol < rightVol)
		{
			result = -1;
		}
		if (leftVol > rightVol)
		{
			result = 1;
		}


		if (result != 0)
			return (sortUp ? 1 : -1) * result;

		// Tie - break alphibetically
		return SortAlphabet(left, right);
	}

	/// <summary>
	/// Choosing a different type starts it ascending; choosing the same type again flips the
	/// direction.
	/// </summary>
	private void SetSort(int sortType)
	{
		if (this.sortType != sortType)
		{
			this.sortType = sortType;
			sortUp = true;
		}
		else
		{
			sortUp = !sortUp;
		}

		// The active type shows only the arrow for its direction, while each inactive type shows
		// both arrows; the active button also gets the green background.
		SceneToolbox.SetActive(sortAlphabeticalArrows[0], (sortType == 0 && sortUp) || sortType != 0);
		SceneToolbox.SetActive(sortAlphabeticalArrows[1], (sortType == 0 && !sortUp) || sortType != 0);
		SceneToolbox.SetActive(sortCostArrows[0], (sortType == 1 && sortUp) || sortType != 1);
		SceneToolbox.SetActive(sortCostArrows[1], (sortType == 1 && !sortUp) || sortType != 1);
		SceneToolbox.SetActive(sortSizeArrows[0], (sortType == 2 && sortUp) || sortType != 2);
		SceneToolbox.SetActive(sortSizeArrows[1], (sortType == 2 && !sortUp) || sortType != 2);

		sortAlphabeticalButton.ChangeSprite(sortType == 0 ? "background_green" : "background");
		sortCostButton.ChangeSprite(sortType == 1 ? "background_green" : "background");
		sortSizeButton.ChangeSprite(sortType == 2 ? "background_green" : "background");
	}

	public void SortAlphabetical()
	{
		SetSort(0);

		// Passes false so Populate keeps the mode SetSort just chose instead of resetting to cost.
		Populate(currentBuildingList, allowDuplicates, false);
	}

	public void SortCost()
	{
		SetSort(1);

		Populate(currentBuildingList, allowDuplicates, false);
	}

	public void SortSize()
	{
		SetSort(2);

		Populate(currentBuildingList, allowDuplicates, false);
	}

	public void Hide()
	{
		SceneToolbox.SetActive(gameObject, false);
	}

	public void BackButtonPressed()
	{
		if (Cancelled != null)
		{
			Cancelled();
		}
		Hide();
	}

	/// <summary>
	/// Held for the pop-up's build callback, which runs after this method returns.
	/// </summary>
	private BuildingInformation currentBuilding;
	public void BuildingItemSelected(BuildingInformation buildingInformation)
	{
        // Entries shown as new during earlier Populate calls lose their flag once any item is
        // picked.
        ClearNewUnlockData(GameWorld.GameState.player.progression);

        currentBuilding = buildingInformation;
		sceneRoot.shopScreen.PopulateBuildingPopUp(buildingInformation, OnBuildPressed, ShopScreen.BackButtonBehaviour.BuildingPOIPopUp);
	}

	private void OnBuildPressed()
	{
		if (BuildingSelected != null)
		{
			BuildingSelected(currentBuilding);
		}
	}

	/// <summary>
	/// Row state is chosen in priority order: locked, then buildable, then not enough space, then
	/// already built. Space is checked at the chosen build location when one is set, otherwise
	/// anywhere in the build area; with no sceneRoot, space is assumed. The duplicate check runs
	/// only when space exists and duplicates are not allowed.
	/// </summary>
	private void AddItem(BuildingInformation buildingInformation, bool allowDuplicateBuildings)
	{
		bool hasSpaceOnLayout = true;
		if (sceneRoot != null)
		{
			if (sceneRoot.BuildLocationSet)
            {
				hasSpaceOnLayout = sceneRoot.kittyvilleBuilder.buildArea.CanBuildingBePlacedHere(buildingInformation.key, (int) sceneRoot.BuildLocation.x, (int) sceneRoot.BuildLocation.y);
            }
			else
            {
				hasSpaceOnLayout = sceneRoot.kittyvilleBuilder.buildArea.CanBuildingBePlaced(buildingInformation.key);
            }
		}

		bool notSomethingWeHave = true;
		if (hasSpaceOnLayout && !allowDuplicateBuildings)
		{
			notSomethingWeHave = !LocationHelper.IsLocationInGameWorld(buildingInformation.key);
		}

		// Getting the UI element so we can populate it
		UIBuildingShopItem buildingShopItem = GetItemFromPool();
		SceneToolbox.SetActive(buildingShopItem.gameObject, true);
		SceneToolbox.SetParent(buildingShopItem.gameObject, scrollRect.content.gameObject, false);

		uint cost = PriceHelper.GetPrice(buildingInformation.key + PriceHelper.COST_SUFFIX_STR);
		uint rent = PriceHelper.GetPrice(buildingInformation.key + "_rent");

		Progression progression = GameWorld.GameState.player.progression;
		bool unlocked = progression.IsUnlocked(buildingInformation.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(buildingInformation.key);

        // Runs for every row on every Populate, so sort button presses also record new entries.
        bool isNew = CheckAndUpdateNewUnlock(progression, buildingInformation.key);

        buildingShopItem.Populate (buildingInformation, cost, rent, isNew);
		if (!unlocked)
        {
			// Passing false for unlocked sends the row to SetLocked unless the debug
			// unlock-everything flag is set.
			buildingShopItem.Populate (cost, unlocked, "unlocked", buildingInformation.unlockValue, false);
		}
		else if (hasSpaceOnLayout && notSomethingWeHave != false)
        {
			buildingShopItem.SetEnabled ();
		}
		else if (!hasSpaceOnLayout)
        {
			buildingShopItem.SetDisabled (GameText.Hardcoded("Not Enough Space"));
		}
		else if (!notSomethingWeHave)
        {
			buildingShopItem.SetDisabled (GameText.Hardcoded("Already Built"));
		}
	}

    /// <summary>
    /// A key still in progression's new-unlock list is queued for clearing and reported as new.
    /// Otherwise the queue is searched, so a key already queued still counts as new. Repeated
    /// Populate calls can queue the same entry more than once.
    /// </summary>
    private bool CheckAndUpdateNewUnlock(Progression progression, string buildingKey)
    {
        Progression.ShopUnlockData unlockData = ToolBox.Find(progression.notificationsRequired.newShopUnlockList, findUnlockData => ToolBox.StringCompare(findUnlockData.key, buildingKey));

        if (unlockData != null)
        {
            progressionUnlockDataToClearList.Add(unlockData);
            return true;
        }

        unlockData = ToolBox.Find(progressionUnlockDataToClearList, findUnlockData => ToolBox.StringCompare(findUnlockData.key, buildingKey));
        if (unlockData != null)
        {
            return true;
        }

        return false;
    }

    BetterList<Progression.ShopUnlockData> progressionUnlockDataToClearList = new BetterList<Progression.ShopUnlockData>();
    /// <summary>
    /// Removes each queued entry from progression's new-unlock list, then empties the queue.
    /// </summary>
    private void ClearNewUnlockData(Progression progression)
    {
        for (int i = 0; i < progressionUnlockDataToClearList.Count; i++)
        {
            progression.notificationsRequired.newShopUnlockList.Remove(progressionUnlockDataToClearList[i]);
        }
        progressionUnlockDataToClearList.Clear();
    }

    /// <summary>
    /// Returns the first inactive pooled row, or instantiates a new one and adds it to the pool.
    /// This relies on ResetPool having deactivated the rows first.
    /// </summary>
    private UIBuildingShopItem GetItemFromPool()
	{
		UIBuildingShopItem result = null;

		// find an item in the pool first
		for (int poolIdx = 0, size = buildingItemPool.size; poolIdx < size; ++poolIdx)
		{
			if (!buildingItemPool[poolIdx].gameObject.activeSelf)
			{
				result = buildingItemPool[poolIdx];
				break;
			}
		}

		// if no item was found, create one
		if (result == null)
		{
			GameObject itemObject = Instantiate(shopItemPrefab.gameObject);
			result = itemObject.GetComponent<UIBuildingShopItem>();
			buildingItemPool.Add(result);
		}

		return result;
	}

	private void ResetPool()
	{
		for (int poolIdx = 0, size = buildingItemPool.size; poolIdx < size; ++poolIdx)
		{
			SceneToolbox.SetActive(buildingItemPool[poolIdx].gameObject, false);
		}
	}

    /// <summary>
    /// Clears the queued new markers whenever the screen is disabled, including through Hide.
    /// </summary>
    private void OnDisable()
    {
        ClearNewUnlockData(GameWorld.GameState.player.progression);
    }

    public delegate void BuildingHandler (BuildingInformation information);
	public delegate void CancelHandler ();
}
