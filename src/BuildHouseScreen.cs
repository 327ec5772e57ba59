/*
 * Runs the house-building flow: the building shop is filled with houses read from the "houses"
 * table, and choosing one starts build mode for that house. In build mode the build area is sized
 * for the chosen house and listeners are attached to the confirm and cancel buttons. Confirming
 * charges the stored cost, places the building, records it in the game state, links a road,
 * refreshes day/night lighting, then a coroutine plays a sound and moves the scene flow on.
 * Cancelling removes the pending placement and reopens the shop. The fields currentCost and
 * currentBuildingInfo are set when a house is chosen and read again at confirm, so a house must be
 * chosen before confirming.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class BuildHouseScreen : KittyvilleScreenBase
{
    public Button confirmHouseButton;
    public Button cancelHouseButton;
    public TextMeshProUGUI costText;
    public UIResidentsPermit residentsPermit;
    public Button cancelBuildingButton;

    /// <summary>
    /// Cached from SceneRoot on the first Populate call; ShowShop dereferences it, so Populate has
    /// to run before ShowShop.
    /// </summary>
    private BuildingShopScreen shopScreen;

    private KittyvilleInput kittyvilleInput;
    private KittyvilleBuilder kittyvilleBuilder;

    BuildingInformation currentBuildingInfo;

    /// <summary>
    /// Price of the last chosen house; the same value is checked at selection and charged again at
    /// confirm.
    /// </summary>
    private uint currentCost;

    public void Populate()
    {
        SceneToolbox.SetActive(this.gameObject, true);

        // Keeping the Kitty visible in build mode (JIRA 1040)
        Top.Instance.kittyPauseButton.Show();

        if (shopScreen == null)
        {
            shopScreen = this.SceneRoot.buildingShopScreen;
        }

        // In case this came up after a game save
        SceneRoot.shopScreen.buildingPopUp.Hide();

        ShowShop();
        SceneToolbox.SetActive(this.residentsPermit.gameObject, false);
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void ShowShop()
    {
        shopScreen.sceneRoot = this.SceneRoot;
        SceneToolbox.SetActive(this.cancelBuildingButton.gameObject, false);
        // The callbacks are assigned with =, so each ShowShop call replaces whatever handlers the
        // shop held before.
        shopScreen.Populate(GetHouseList(), true, true);
        shopScreen.Cancelled = OnShopCancelled;
        shopScreen.BuildingSelected = OnShopBuildingSelected;
    }

    public void StartBuildMode(BuildingInformation buildingInformation)
    {
		// The tutorial appears only when more than one couple is allowed and at least two couples
		// have moved in.
		if (GameWorld.GameState.player.progression.maxCouples > 1 && GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn) > 1)
		{
			Top.Instance.ShowTutorialMessage("#tutBuildHouse01", OnBuildHouseTutorialFinished);
		}
		

        currentBuildingInfo = buildingInformation;
        
        kittyvilleInput = SceneRoot.kittyvilleInput;
        kittyvilleBuilder = this.SceneRoot.kittyvilleBuilder;

        kittyvilleBuilder.buildArea.SetBuildingSize(buildingInformation.buildingWidth, buildingInformation.buildingHeight);
        kittyvilleBuilder.buildArea.SetBuilding(buildingInformation.key);
        kittyvilleBuilder.buildArea.Activate(KittyvilleBuildArea.BuildMode.Building);

        // If the map was tapped before moving on, go ahead and create it, so user can move its position before confirming.
        if (this.SceneRoot.BuildLocationSet)
        {
            // The casts truncate the stored location to whole tile coordinates, e.g. 3.7 becomes
            // tile 3.
            kittyvilleBuilder.buildArea.CreateBuildingAtPosition(buildingInformation.key, (int)this.SceneRoot.BuildLocation.x, (int)this.SceneRoot.BuildLocation.y, true);
        }
        else if (!Top.Instance.IsKittyMessageOpen())
        {
            ShowKittySelectSpaceMessage();
        }

        residentsPermit.Populate();

        SceneRoot.kittyvilleController.ReturnToPreviousZoomSize();
        
        kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StopPauseEffect();

        SceneRoot.SetKittyvilleInput(true);

        kittyvilleInput.ResetSelectionHandlers();

        // Listeners are added on every entry to build mode; ResetButtonHandlers removes them on
        // confirm or cancel, otherwise a second entry would stack duplicates and one click would
        // run twice.
        this.confirmHouseButton.onClick.AddListener(ConfirmHouseButtonClicked);
        this.cancelHouseButton.onClick.AddListener(CancelHouseButtonClicked);

        // The cancel-building button is shown only while no location has been chosen yet.
        SceneToolbox.SetActive(cancelBuildingButton.gameObject, !this.SceneRoot.BuildLocationSet);
    }

    private void ShowKittySelectSpaceMessage()
    {
		KittyMessageUI hud = KittyMessageUI.MakeHUD();
		hud.position = KittyMessageScreenPosition.TopCenter;
		Top.Instance.Kitty.ShowTitle("#kittyUIBuildMessage01", hud, TopKittyMessage.MessageType.UI, true);
	}

	private void OnBuildHouseTutorialFinished()
	{
		// The prompt is skipped if a build location was already set while the tutorial was
		// showing.
		if (!this.SceneRoot.BuildLocationSet)
		{
			ShowKittySelectSpaceMessage();
		}
	}

    #region Button Handlers
    private void OnShopCancelled()
    {
        Hide();
        SceneRoot.MoveFlowBack();
    }

    private void OnShopBuildingSelected(BuildingInformation buildingInformation)
    {
        // The price key is the building key followed by PriceHelper.COST_SUFFIX_STR.
        currentCost = PriceHelper.GetPrice(buildingInformation.key + PriceHelper.COST_SUFFIX_STR);

        if (Top.Instance.TryToMakePurchase(currentCost, false))
        {
            shopScreen.Hide();
            StartBuildMode(buildingInformation);
            costText.text = currentCost.ToString();
        }
    }

    private void ConfirmHouseButtonClicked()
    {
        // On a failed purchase the handlers stay attached, so the player can try again.
        if (Top.Instance.TryToMakePurchase(currentCost))
        {
            ResetButtonHandlers();

            KittyvilleBuilding building = kittyvilleBuilder.buildArea.PlaceCurrentBuilding(false);

            // The footprint is computed from the current facing, so a rotated house is recorded on
            // the tiles it actually covers.
            Building cgBuilding = GameWorld.GameState.AddBuildingToKittyville(
                building.GetTilePositionX(), building.GetTilePositionY(),
                building.GetBuildingFootprintFromFacing(building.GetFacing()), BuildingType.House, currentBuildingInfo.key, true);

            // The view is linked to its game-state record before the builder registers it and
            // builds a road to it.
            building.building = cgBuilding;
            SceneRoot.kittyvilleBuilder.AddBuilding(building);
            SceneRoot.kittyvilleBuilder.CreateLinkingRoad(building);
            
            cgBuilding.facing = building.GetFacing();
            SceneRoot.kittyvilleController.dayNightManager.SetBuildingNightTime(building, GameWorld.GameTime.CurrentHour);

            // Tiles are rebuilt after the linking road is added, so the new road appears in the
            // rebuilt tiles.
            SceneRoot.kittyvilleBuilder.buildArea.RebuildTiles();
            SceneRoot.kittyvilleController.dayNightManager.UpdateBuildingsInGameWorld(GameWorld.GameTime.CurrentHour, true);
            StartCoroutine(BuildingErectedFeedback());
        }
    }

    private void CancelHouseButtonClicked()
    {
        ResetButtonHandlers();
        
        kittyvilleBuilder.buildArea.CancelCurrentBuilding();        
        kittyvilleBuilder.buildArea.Deactivate();
        
        ShowShop();
        SceneToolbox.SetActive(this.residentsPermit.gameObject, false);
		Top.Instance.Kitty.Hide();
    }

    public void CancelButtonPressed()
    {
        CancelHouseButtonClicked();
    }

    void ResetButtonHandlers()
    {
        this.confirmHouseButton.onClick.RemoveAllListeners();
        this.cancelHouseButton.onClick.RemoveAllListeners();
    }

    IEnumerator BuildingErectedFeedback()
    {
        SceneToolbox.SetActive(cancelBuildingButton.gameObject, false);
        // The cancel button and Kitty are hidden first, so neither can be used during the short
        // delay before the flow changes.
        Top.Instance.Kitty.Hide(true);
        MasterAudio.PlaySoundAndForget("map_erect_house");
        // The quarter-second wait lets the sound start before the scene flow switches screens.
        yield return new WaitForSeconds(0.25f);
        
        // if returning from main menu move in couple screen
        if (GameWorld.GameState.movingCouple != null)
        {
            // show move in couple screen
            SceneRoot.Flow(KittyvilleSceneFlow.MoveIn);
        }
        else
        {
            // return to kittyville
            SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
        }
    }
    #endregion

    private BetterList<BuildingInformation> GetHouseList()
    {
        BetterList<BuildingInformation> buildingList = new BetterList<BuildingInformation>();

        SpreadsheetTable housesTable = SpreadsheetDatabase.Instance.GetTable("houses");
        SpreadsheetTableRow housesTableRow = new SpreadsheetTableRow();

        // Indices 1 to 4 are tried and row 0 is never offered; a row that TryGetRowByIndex cannot
        // find is skipped, so the list can hold fewer than four houses.
        for (int i = 1; i < 5; i++) // only rows 1 to 4 are offered
        {
            if (housesTable.TryGetRowByIndex(i, ref housesTableRow))
            {
                string key = housesTableRow.GetValueFromColumnIndex(0);
                buildingList.Add(MakeBuildingInformationFromKey(key, housesTable));
            }
        }

        return buildingList;
    }

    private BuildingInformation MakeBuildingInformationFromKey(string key, SpreadsheetTable housesTable)
    {
        BuildingInformation buildingInformation = new BuildingInformation();

        buildingInformation.key = key;
        SpreadsheetTableRow housesTableRow = housesTable.GetRowByKey(key);
        string[] data = housesTableRow.GetRowArrayData();

        // Columns 4 and 5 hold the width and height; int.Parse throws on a blank or non-numeric
        // cell.
        buildingInformation.buildingWidth = int.Parse(data[4]);
        buildingInformation.buildingHeight = int.Parse(data[5]);

        buildingInformation.imageName = data[2];

        // A "House Tier" value of 2 gives the unlock value "house tier 2".
        string unlockValue = "house tier " + housesTableRow.GetValueFromColumn("House Tier");

        buildingInformation.unlockValue = unlockValue;

        return buildingInformation;
    }
}
