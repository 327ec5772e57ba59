/*
 * Runs the utilities tab of the shop. It fills one button per purchasable utility with its price,
 * lock state and a new-unlock flag, and routes presses to popups on the scene's shop screen.
 * Populate must run before any press handler, since it caches the scene root they all use.
 * Building purchases go through a popup whose callback charges the price and switches the scene
 * flow to placement. The new-unlock checks consume the notification entry they find, so a badge
 * shows only on the first Populate after the unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UtilitiesShop : MonoBehaviour 
{
	public delegate void BuildingHandler(BuildingInformation information);
	public delegate void CancelHandler();

    /// <summary>
    /// Set by MakePOIBuildingInformationFromKey to the last building info it made.
    /// </summary>
    private BuildingInformation currentBuilding;

	public CancelHandler Cancelled;

	private KittyvilleSceneRoot sceneRoot;


    #region new stuff

    public ScrollRect scrollRect;

    public UIBuildingShopItem recruitmentButton;
    public UIBuildingShopItem salonButton;
    public UIBuildingShopItem roadButton;

    public UIBuildingShopItem expandMapButton;

    public UIBuildingShopItem giftShopButton;
    public UIBuildingShopItem moodFiltersButton;
    public UIBuildingShopItem jobFiltersButton;

    #endregion


    /// <summary>
    /// Filled by TryGetRowWithColumnValue on each CheckAndUpdateNewUnlock call and reused instead
    /// of allocated per lookup.
    /// </summary>
    private SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();


    public void Populate(bool resetScrollPosition = true)
	{
        // Cached here for the press handlers. The as cast yields null when the scene root is not a
        // KittyvilleSceneRoot.
        sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
		Progression progression = GameWorld.GameState.player.progression;
		
		string recruitString = LocationHelper.recruitmentCenter;

        bool buildingIsBuilt = GameWorld.GameState.GetBuilding(LocationHelper.recruitmentCenter) != null;

        // Price keys join the location key and COST_SUFFIX_STR. The last argument consumes any
        // pending new-unlock notification.
        recruitmentButton.Populate(PriceHelper.GetPrice(LocationHelper.recruitmentCenter + PriceHelper.COST_SUFFIX_STR), progression.IsUnlocked(recruitString), "unlocked", recruitString, CheckAndUpdateNewUnlock(progression, recruitString));

        // An existing building takes priority; placement space is checked only when none is built.
        if (buildingIsBuilt)
        {
            recruitmentButton.SetDisabled("Already Built");
        }
        else
        {
            var canBuild = sceneRoot.kittyvilleBuilder.buildArea.CanBuildingBePlaced(LocationHelper.recruitmentCenter);

            if (!canBuild)
            {
                recruitmentButton.SetDisabled(GameText.Hardcoded("Not Enough Space"));
            }
        }

		// Salon
		string salon = LocationHelper.salon;

        bool salonIsBuilt = GameWorld.GameState.GetBuilding(LocationHelper.salon) != null;

        salonButton.Populate(PriceHelper.GetPrice(LocationHelper.salon + PriceHelper.COST_SUFFIX_STR), progression.IsUnlocked(salon), "unlocked", salon, CheckAndUpdateNewUnlock(progression, salon));

        if (salonIsBuilt)
        {
            salonButton.SetDisabled("Already Built");
        }
        else
        {
            var canBuild = sceneRoot.kittyvilleBuilder.buildArea.CanBuildingBePlaced(LocationHelper.salon);

            if (!canBuild)
            {
                salonButton.SetDisabled(GameText.Hardcoded("Not Enough Space"));
            }
        }

        // road
        string road = "build road";
        roadButton.Populate(PriceHelper.GetPrice("#cost_build_road"), progression.IsUnlocked(road), "unlocked", road, CheckAndUpdateNewUnlock(progression, road));

        // size
        string maxMapSize = progression.GetUnlockPoint("maxMapLevel", "" + (progression.currentMapLevel + 1));
        // No unlock point for the next level means the map is at its largest size.
        if (maxMapSize == null)
        {
            expandMapButton.SetEnabled(false, "Fully Upgraded");
        }
        else
        {
            var nextMapLevel = (progression.currentMapLevel + 1).ToString();

            // The button is enabled while the unlocked maximum level differs from the current
            // level.
            expandMapButton.Populate(PriceHelper.GetPrice("#cost_map_level" + (progression.currentMapLevel + 1)),
                                    progression.maxMapLevel != progression.currentMapLevel,
                                    "maxMapLevel",
                                    nextMapLevel,
                                    CheckAndUpdateNewMapSizeUnlock(progression, nextMapLevel)
                                    );
        }

		// Gift Shop
		string giftShop = "gift shop";

        giftShopButton.Populate(PriceHelper.GetPrice("#cost_gift_shop"), progression.IsUnlocked(giftShop), "unlocked", giftShop, CheckAndUpdateNewUnlock(progression, giftShop));
        // Purchased utilities stay listed but are disabled after Populate fills them.
        if (progression.hasGiftShop)
            giftShopButton.SetDisabled("Already Purchased");

        // Mood Feed Filters
        string moodFeedFilter = "mood feed filters";

        moodFiltersButton.Populate(PriceHelper.GetPrice("#cost_mood_filters"), progression.IsUnlocked(moodFeedFilter), "unlocked", moodFeedFilter, CheckAndUpdateNewUnlock(progression, moodFeedFilter));
        if (progression.hasUnlockedMoodFilters)
            moodFiltersButton.SetDisabled("Already Purchased");

        // job filter
        string jobFilter = "job feed filters";

        jobFiltersButton.Populate(PriceHelper.GetPrice("#cost_job_filters"), progression.IsUnlocked(jobFilter), "unlocked", jobFilter, CheckAndUpdateNewUnlock(progression, jobFilter));
        if (progression.hasUnlockedJobFilters)
            jobFiltersButton.SetDisabled("Already Purchased");

        // A vertical normalized position of 1 scrolls to the top.
        if (resetScrollPosition)
            scrollRect.verticalNormalizedPosition = 1;

        Top.Instance.kittyPauseButton.Show();
    }


	public void BuildRoadPressed()
	{
        // Opens a generic utility popup, with the road price cast from uint to int.
        sceneRoot.shopScreen.PopulateUtilityPopUp("Road", "build_road_icon", "#unlock030", (int)PriceHelper.GetPrice("#cost_build_road"));
	}

    public void BuildSalonButtonPressed()
	{
		SpreadsheetTable places = SpreadsheetDatabase.Instance.GetTable("places");
        // The places row for this key supplies the footprint and image.
        BuildingInformation buildingInfo = MakePOIBuildingInformationFromKey("#location004", places);

        sceneRoot.shopScreen.PopulateBuildingPopUp(buildingInfo, () => BuildSalonFromPopup(), ShopScreen.BackButtonBehaviour.UtilityPopUp);
    }

    private void BuildSalonFromPopup()
    {
        uint price = PriceHelper.GetPrice("#location004" + PriceHelper.COST_SUFFIX_STR);

        // Only when TryToMakePurchase returns true are the static BuildLocationScreen fields set
        // and the flow switched. The fields must be set before Flow so placement targets this
        // building.
        if (Top.Instance.TryToMakePurchase(price, false))
        {
            BuildLocationScreen.specificBuildingKey = LocationHelper.salon;
            BuildLocationScreen.mode = BuildLocationScreen.BuildMode.SpecificBuilding;
            sceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
        }
    }

	public void BuildRecruitmentCenterButtonPressed()
	{
		SpreadsheetTable places = SpreadsheetDatabase.Instance.GetTable("places");
        BuildingInformation buildingInfo = MakePOIBuildingInformationFromKey("#location038", places);

        sceneRoot.shopScreen.PopulateBuildingPopUp(buildingInfo, () => BuildRecruitmentCenterFromPopup(), ShopScreen.BackButtonBehaviour.UtilityPopUp);
    }

    private void BuildRecruitmentCenterFromPopup()
    {
        uint price = PriceHelper.GetPrice("#location038" + PriceHelper.COST_SUFFIX_STR);

        if (Top.Instance.TryToMakePurchase(price, false))
        {
            BuildLocationScreen.specificBuildingKey = LocationHelper.recruitmentCenter;
            BuildLocationScreen.mode = BuildLocationScreen.BuildMode.SpecificBuilding;
            sceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
        }
    }

	public void ExpandMapButtonPressed()
	{
        string unlock = "#unlock0";
        // Map level 1 gives #unlock017, up to level 4, which gives #unlock020. Any other level
        // leaves the bare prefix.
        switch (GameWorld.GameState.player.progression.currentMapLevel)
        {
            case 1: unlock += "17"; break;
            case 2: unlock += "18"; break;
            case 3: unlock += "19"; break;
            case 4: unlock += "20"; break;
		}

        // The price uses the next level, matching the cost Populate showed on the button.
        sceneRoot.shopScreen.PopulateUtilityPopUp("Expand Map Size", "expand_borders_icon", unlock, (int)PriceHelper.GetPrice("#cost_map_level" + (GameWorld.GameState.player.progression.currentMapLevel + 1)));
	}

	public void GiftShopButtonPressed()
	{
        sceneRoot.shopScreen.PopulateUtilityPopUp("Gift Shop", "gift_icon", "#unlock023", (int)PriceHelper.GetPrice("#cost_gift_shop"));
	}
	
	public void MoodFiltersButtonPressed()
	{
        sceneRoot.shopScreen.PopulateUtilityPopUp("Mood Filters", "neutral", "#unlock024", (int)PriceHelper.GetPrice("#cost_mood_filters"), true);
    }
	
	public void JobFiltersButtonPressed()
	{
        sceneRoot.shopScreen.PopulateUtilityPopUp("Job Filters", "occupation", "#unlock025", (int)PriceHelper.GetPrice("#cost_job_filters"), true);
    }

	/// <summary>
	/// Finds the first progression row whose Value column equals value and takes that row's first
	/// column as the unlock key. It then removes a matching entry from newShopUnlockList. Returns
	/// true only when an entry was removed, so a second call for the same unlock returns false.
	/// </summary>
	private bool CheckAndUpdateNewUnlock(Progression progression, string value)
	{
		SpreadsheetTable shopProgressTable = SpreadsheetDatabase.Instance.GetTable("progression");
		if(shopProgressTable.TryGetRowWithColumnValue("Value", value, ref reusableSpreadsheetRow))
		{
			Progression.ShopUnlockData unlockData = ToolBox.Find(progression.notificationsRequired.newShopUnlockList, findUnlockData => ToolBox.StringCompare(findUnlockData.key, reusableSpreadsheetRow.GetValueFromColumnIndex(0)));
			if(unlockData != null)
			{
				progression.notificationsRequired.newShopUnlockList.Remove(unlockData);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Scans progression rows for one whose third column is maxMapLevel and whose fourth is the
	/// level string, then consumes a notification keyed by that row's first column.
	/// </summary>
	private bool CheckAndUpdateNewMapSizeUnlock(Progression progression, string value)
	{
		SpreadsheetTable prog = SpreadsheetDatabase.Instance.GetTable("progression");
		for(int i = 0; i < prog.arrayData.Length; i++)
		{
            if (ToolBox.StringCompare(prog.arrayData[i][2], "maxMapLevel") && ToolBox.StringCompare(prog.arrayData[i][3], value))
            {
                Progression.ShopUnlockData unlockData = ToolBox.Find(progression.notificationsRequired.newShopUnlockList, findUnlockData => ToolBox.StringCompare(findUnlockData.key, prog.arrayData[i][0]));
                if (unlockData != null)
                {
                    progression.notificationsRequired.newShopUnlockList.Remove(unlockData);
                    return true;
                }
                else
                {
                    // Only the first matching row is checked; without a pending entry the search
                    // stops.
                    break;
                }
            }
		}

		return false;
	}

	/// <summary>
	/// Reads the image name from column 2, the width from column 3 and the height from column 4 of
	/// the places row. int.Parse throws on non-numeric sizes.
	/// </summary>
	private BuildingInformation MakePOIBuildingInformationFromKey(string key, SpreadsheetTable placesTable)
	{
        BuildingInformation newBuilding = new BuildingInformation();

        newBuilding.key = key;

		SpreadsheetTableRow row = placesTable.GetRowByKey(key);
		string[] arrayData = row.GetRowArrayData();

		newBuilding.buildingWidth = int.Parse(arrayData[3]);
		newBuilding.buildingHeight = int.Parse(arrayData[4]);
		newBuilding.imageName = arrayData[2];

		currentBuilding = newBuilding;
		return newBuilding;
	}
}
