/*
 * Runs the flow for placing places of interest and roads on the town map, including moving an
 * existing building. Populate reads the static mode and specificBuildingKey and then does one of
 * three things: opens the building shop, starts road placement, or starts placing or moving a
 * single building. StartBuildMode and BuildRoad set up the builder's build area and attach confirm
 * and cancel listeners to two shared buttons, and ResetButtonHandlers detaches them when confirm
 * or cancel completes. A successful confirm charges currentCost and writes the result both to the
 * scene builder and to GameWorld.GameState.map. For buildings, BuildingErectedFeedback then
 * animates the result and returns to the town flow. A move removes the building from the map and
 * builder up front and fades it; cancelling puts it back, while confirming destroys the old
 * object.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

/// <summary>
/// Plain description of one place, filled by MakeBuildingInformationFromKey from a row of the
/// places table.
/// </summary>
public class BuildingInformation
{
    public string key = null;
    /// <summary>
    /// Footprint size in tiles, parsed from columns 3 and 4 of the place's row and passed to the
    /// build area's SetBuildingSize.
    /// </summary>
    public int buildingWidth = 0;
    public int buildingHeight = 0;
    public string imageName = null;
    /// <summary>
    /// MakeBuildingInformationFromKey sets this to a fixed label rather than reading it from the
    /// table.
    /// </summary>
    public string unlockValue = null;
    
}

public class BuildLocationScreen : KittyvilleScreenBase
{
    /// <summary>
    /// Selects what Populate does; callers set the static mode before the screen is populated.
    /// </summary>
    public enum BuildMode
    {
        Normal,
        Road,
        SpecificBuilding,
        MoveBuilding
    }

    /// <summary>
    /// Static, so it keeps its last value across visits and instances until a caller changes it.
    /// </summary>
    public static BuildMode mode = BuildMode.Normal;
    /// <summary>
    /// Place key used by the SpecificBuilding and MoveBuilding modes; in MoveBuilding it is also
    /// the lookup key passed to GameState.GetBuilding.
    /// </summary>
    public static string specificBuildingKey = string.Empty;

    public UnityEngine.UI.Button confirmHouseButton;
    public UnityEngine.UI.Button cancelHouseButton;
    public UnityEngine.UI.Button cancelBuildingButton;
    public TMPro.TextMeshProUGUI costText;

    // Private vars
    BuildingShopScreen shopScreen = null;
    UtilitiesShop utilityShopScreen = null;

    KittyvilleInput kittyvilleInput = null;
    KittyvilleBuilder kittyvilleBuilder = null;
    /// <summary>
    /// Set by StartBuildMode; its key names the new building on confirm and is checked again in
    /// BuildingErectedFeedback.
    /// </summary>
    BuildingInformation currentBuildingInfo = null;

    /// <summary>
    /// Non-null only while a building is being moved; ValidateMoveLocation, CancelMoveBuilding and
    /// ConfirmLocationButtonClicked all branch on it.
    /// </summary>
    KittyvilleBuilding previousKittyvilleBuilding = null;
    /// <summary>
    /// Renderers of the building being moved, faded to 0.35 alpha during the move and restored to 1
    /// if the move is cancelled.
    /// </summary>
    SpriteRenderer[] previousKittyBuildingSRArray = null;

    SpreadsheetTable placesTable = null;

    /// <summary>
    /// Price of the current action, set when a mode starts and charged when the player confirms.
    /// </summary>
    uint currentCost = 0;

    /// <summary>
    /// Polled by the WaitWhile in BuildingErectedFeedback and cleared by
    /// OnCharacterTextureSpritesAdded.
    /// </summary>
    bool isCharacterTextureGenerating = false;


    /// <summary>
    /// Entry point for the screen; the static mode must already be set before this is called.
    /// </summary>
    public void Populate()
    {
        SceneToolbox.SetActive(this.gameObject, true);
        Top.Instance.kittyPauseButton.Show();

        // The shop screen reference is taken from SceneRoot on the first call only and reused
        // afterwards.
        if (shopScreen == null)
        {
            shopScreen = SceneRoot.buildingShopScreen;            
        }

        SceneRoot.shopScreen.buildingPopUp.Hide();

        placesTable = SpreadsheetDatabase.Instance.GetTable("places");
        // Cleared so a stale moved building cannot affect validation or the confirm branch of this
        // visit.
        previousKittyvilleBuilding = null;

        // The cancel-building button is hidden in Normal mode; in the other modes it is shown only
        // when no preset build location exists.
        if (BuildLocationScreen.mode == BuildLocationScreen.BuildMode.Normal)
        {
            SceneToolbox.SetActive(cancelBuildingButton.gameObject, false);
        }
        else
        {
            SceneToolbox.SetActive(cancelBuildingButton.gameObject, !SceneRoot.BuildLocationSet);
        }

        switch (BuildLocationScreen.mode)
        {
            case BuildLocationScreen.BuildMode.Road:
                BuildRoad();
                return;

            case BuildLocationScreen.BuildMode.Normal:
                {
                    ShowShop();
                    return;
                }
            case BuildLocationScreen.BuildMode.SpecificBuilding:
                {
                    // The price key is the place key plus PriceHelper.COST_SUFFIX_STR.
                    // Affordability is not checked here; the purchase is attempted when the player
                    // confirms.
                    currentCost = PriceHelper.GetPrice(specificBuildingKey + PriceHelper.COST_SUFFIX_STR);
                    shopScreen.Hide();
                    StartBuildMode(MakeBuildingInformationFromKey(BuildLocationScreen.specificBuildingKey, placesTable));
                    costText.text = currentCost.ToString();
                    return;
                }
            case BuildLocationScreen.BuildMode.MoveBuilding:
                {

                    // The building is removed from both the scene builder and the map so its tiles
                    // count as free, and ValidateMoveLocation is installed to reject the unchanged
                    // spot.
                    Building building = GameWorld.GameState.GetBuilding(specificBuildingKey);                                        
                    previousKittyvilleBuilding = SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(building);
                    SceneRoot.kittyvilleBuilder.RemoveBuilding(previousKittyvilleBuilding, false, false);                                        
                    SceneRoot.kittyvilleBuilder.buildArea.onValidateBuildPosition = ValidateMoveLocation;
                    GameWorld.GameState.map.RemoveBuilding(building);

                    // Get the spriteRenderer so we can mess with sprite colors
                    previousKittyBuildingSRArray = previousKittyvilleBuilding.GetComponentsInChildren<SpriteRenderer>();
                    // The old object stays visible at low alpha as a marker of the original
                    // position until the move is confirmed or cancelled.
                    UpdateSpritesAlphas(previousKittyBuildingSRArray, 0.35f);

                    float moveCostMultiplier = 0.75f;

                    // Moving costs three quarters of the build price, truncated by the cast: a
                    // price of 333 gives 249.75, which becomes 249.
                    currentCost = (uint)(PriceHelper.GetPrice(specificBuildingKey + PriceHelper.COST_SUFFIX_STR) * moveCostMultiplier);
                    StartBuildMode(MakeBuildingInformationFromKey(BuildLocationScreen.specificBuildingKey, placesTable));
                    costText.text = currentCost.ToString();

                    return;
                }
        }
    }

    public override void Hide()
    {
        // Also hides the kitty message that StartBuildMode or BuildRoad may have shown.
        base.Hide();
        Top.Instance.Kitty.Hide();
    }

    public bool CanBuildPlacesOfInterest()
    {
        // True when at least one row key in the places table has no matching built building.
        return GetListOfValidPlacesToBuild().size > 0;
    }

    public void ShowShop()
    {
        shopScreen.sceneRoot = this.SceneRoot;
        // The callbacks are assigned rather than added, so calling this repeatedly replaces them
        // instead of stacking them.
        shopScreen.Populate(GetLocationList(), false, true);
        shopScreen.Cancelled = OnShopCancelled;
        shopScreen.BuildingSelected = OnShopBuildingSelected;

    }

    public void StartBuildMode(BuildingInformation buildingInformation)
    {

        // Kept for the confirm handler and the feedback coroutine, both of which read its key.
        currentBuildingInfo = buildingInformation;

        // Cached in fields because the confirm and cancel handlers use kittyvilleBuilder directly.
        kittyvilleInput = SceneRoot.kittyvilleInput;
        kittyvilleBuilder = SceneRoot.kittyvilleBuilder;


        kittyvilleBuilder.buildArea.SetBuildingSize(buildingInformation.buildingWidth, buildingInformation.buildingHeight);
        kittyvilleBuilder.buildArea.SetBuilding(buildingInformation.key);
        kittyvilleBuilder.buildArea.southWestOnly = true;

        kittyvilleBuilder.buildArea.Activate(KittyvilleBuildArea.BuildMode.Building);

        // With a preset location, a ghost building is created at that tile at once; otherwise the
        // player is prompted to choose a tile.
        if (SceneRoot.BuildLocationSet == true)
        {            
            kittyvilleBuilder.buildArea.CreateBuildingAtPosition(buildingInformation.key, (int)SceneRoot.BuildLocation.x, (int)SceneRoot.BuildLocation.y);
        }        
        else 
        {
            UpdateTitle();    
            SceneToolbox.SetActive(cancelBuildingButton.gameObject, true);
        }

        // Map input is re-enabled and the zoom restored so the player can pan and pick a tile.
        SceneRoot.SetKittyvilleInput(true);
        SceneRoot.kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StopPauseEffect();

        SceneRoot.kittyvilleController.ReturnToPreviousZoomSize();
        kittyvilleInput.ResetSelectionHandlers();
        // AddListener appends. Every confirm and cancel path calls ResetButtonHandlers first, so
        // the next StartBuildMode or BuildRoad leaves only one listener per button.
        confirmHouseButton.onClick.AddListener(ConfirmLocationButtonClicked);
        cancelHouseButton.onClick.AddListener(CancelLocationButtonClicked);
    }

    void OnShopCancelled()
    {
        // Also the final step of every cancel path and of the road loop once it ends.
        Hide(); 
        SceneRoot.MoveFlowBack();       
    }

    // Road build mode
    void BuildRoad()
    {
        // Road cost comes from a fixed price key. Affordability is checked here with a false
        // second argument, and the purchase is attempted again with default arguments on confirm.
        // If this check fails, the screen closes through OnShopCancelled.
        currentCost = PriceHelper.GetPrice("#cost_build_road");
      
        bool enoughStars = Top.Instance.TryToMakePurchase(currentCost, false);
       
        if (enoughStars)
        {
            Top.Instance.kittyPauseButton.Show();
            costText.text = currentCost.ToString();
          
            KittyvilleBuilder kittyvilleBuilder = SceneRoot.kittyvilleBuilder;
            kittyvilleBuilder.buildArea.Activate(KittyvilleBuildArea.BuildMode.Road);


            // A preset location starts the road at that tile; otherwise the prompt is shown unless
            // a kitty message is already open.
            if (SceneRoot.BuildLocationSet == true)
            {
                kittyvilleBuilder.buildArea.CreateRoadTileAtPosition((int)SceneRoot.BuildLocation.x, (int)SceneRoot.BuildLocation.y);
            }
            else
            {
                if (Top.Instance.IsKittyMessageOpen() == false)
                {
                    KittyMessageUI kittyMessageUI = KittyMessageUI.MakeHUD();
                    kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;
                    Top.Instance.Kitty.ShowTitle("#kittyUIBuildMessage01", kittyMessageUI, TopKittyMessage.MessageType.UI); 
                }
            }

            SceneRoot.SetKittyvilleInput(true);

            SceneRoot.kittyvilleController.ReturnToPreviousZoomSize();
            SceneRoot.kittyvilleInput.ResetSelectionHandlers();
            confirmHouseButton.onClick.AddListener(ConfirmRoadButtonClicked);
            cancelHouseButton.onClick.AddListener(CancelRoadButtonClicked);
        }
        else
        {
            OnShopCancelled();
        }

    }

    void ConfirmRoadButtonClicked()
    {
        // If the purchase fails, the listeners and ghost tiles stay in place so the player can
        // cancel or retry.
        if (Top.Instance.TryToMakePurchase(currentCost))
        {
            ResetButtonHandlers();
            
            BetterList<IntVector2> roadPositions = new BetterList<IntVector2>();
            // Each ghost tile the player laid down becomes one road position, written to both the
            // scene builder and the map.
            foreach (IsoTools.IsoObject road in SceneRoot.kittyvilleBuilder.buildArea.roadBuilder.ghostRoadList)
            {
                roadPositions.Add(new IntVector2(road.positionX, road.positionY));
            }

            SceneRoot.kittyvilleBuilder.CreateRoad(roadPositions);
            GameWorld.GameState.map.CreateRoad(roadPositions);            
            SceneRoot.kittyvilleBuilder.buildArea.RebuildTiles();
            // Cleared so the re-entered BuildRoad shows the prompt instead of seeding a road at
            // the old tile.
            SceneRoot.BuildLocationSet = false;
            SceneRoot.kittyvilleBuilder.buildArea.Deactivate();          

            // Road placement repeats while the map still has free locations. Each round re-checks
            // affordability in BuildRoad, so running out of stars also ends the loop.
            if (GameWorld.GameState.map.GetAvailableMapLocations().size > 0)
            {
                BuildRoad();
            }
            else
            {
                OnShopCancelled();
            }
        }
    }

    /// <summary>
    /// Public cancel for the building modes; in move mode it restores the building to its original
    /// place before stepping back.
    /// </summary>
    public void CancelBuilding()
    {
        ResetButtonHandlers();
        SceneRoot.kittyvilleBuilder.buildArea.CancelCurrentBuilding();
        SceneRoot.kittyvilleBuilder.buildArea.Deactivate();

        if (BuildLocationScreen.mode == BuildMode.MoveBuilding)
        {
            CancelMoveBuilding();
        }

        OnShopCancelled();
    }

    void CancelRoadButtonClicked()
    {
        ResetButtonHandlers();
        SceneRoot.kittyvilleBuilder.buildArea.CancelCurrentBuilding();
        SceneRoot.kittyvilleBuilder.buildArea.Deactivate();

       
        OnShopCancelled();
    }


    public void OnShopBuildingSelected(BuildingInformation buildingInformation)
    {
        // If the building is not affordable nothing happens and the shop stays open.
        currentCost = PriceHelper.GetPrice(buildingInformation.key + PriceHelper.COST_SUFFIX_STR);
        bool enoughStars = Top.Instance.TryToMakePurchase(currentCost, false);        
        if (enoughStars)
        {
            shopScreen.Hide();
            StartBuildMode(buildingInformation);
            costText.text = currentCost.ToString();            
        }

    }

    void ConfirmLocationButtonClicked()
    {
        // New builds create a PlaceOfInterest record under currentBuildingInfo.key. Moves instead
        // reuse the existing Building record and re-add it to the map at the new tile. In both
        // cases the footprint is taken from the placed building's current facing.
        if (Top.Instance.TryToMakePurchase(currentCost))
        {
            ResetButtonHandlers();


            KittyvilleBuilding kittyvilleBuilding = kittyvilleBuilder.buildArea.PlaceCurrentBuilding();

            Building building = null;
            if (previousKittyvilleBuilding != null)
            {
                building = previousKittyvilleBuilding.building;
                GameWorld.GameState.map.AddBuilding(building, kittyvilleBuilding.GetTilePositionX(), kittyvilleBuilding.GetTilePositionY(), kittyvilleBuilding.GetBuildingFootprintFromFacing(kittyvilleBuilding.GetFacing()));
            }
            else
            {
                building = GameWorld.GameState.AddBuildingToKittyville(kittyvilleBuilding.GetTilePositionX(), kittyvilleBuilding.GetTilePositionY(), kittyvilleBuilding.GetBuildingFootprintFromFacing(kittyvilleBuilding.GetFacing()), BuildingType.PlaceOfInterest, currentBuildingInfo.key);
            }
            
           
            // The scene building must be linked to its record before it is registered with the
            // builder and the record's facing is set.
            kittyvilleBuilding.building = building;

            SceneRoot.kittyvilleBuilder.AddBuilding(kittyvilleBuilding);
            SceneRoot.kittyvilleBuilder.CreateLinkingRoad(kittyvilleBuilding);
            building.facing = kittyvilleBuilding.GetFacing();
            // The current hour's night-time state is applied so the new building matches the rest
            // of the scene.
            SceneRoot.kittyvilleController.dayNightManager.SetBuildingNightTime(kittyvilleBuilding, GameWorld.GameTime.CurrentHour);  
            SceneRoot.kittyvilleBuilder.buildArea.RebuildTiles();
            // The move validator is removed so later placements are not checked against the old
            // building.
            SceneRoot.kittyvilleBuilder.buildArea.onValidateBuildPosition = null;
            SceneRoot.kittyvilleController.dayNightManager.UpdateBuildingsInGameWorld(GameWorld.GameTime.CurrentHour, true);

            KittyvilleBuildingOpenController openController = kittyvilleBuilding.GetComponent<KittyvilleBuildingOpenController>();
            if (openController != null)
            {
                openController.ForceUpdate();
            }

            // The coroutine reads previousKittyvilleBuilding in move mode, so that field is left
            // set here and cleared only by the tween callback.
            StartCoroutine(BuildingErectedFeedback(kittyvilleBuilding));
        }

    }

    void CancelLocationButtonClicked()
    {
        ResetButtonHandlers();
        kittyvilleBuilder.buildArea.CancelCurrentBuilding();
        kittyvilleBuilder.buildArea.Deactivate();
        // Clearing the validator is needed for moves, because CancelMoveBuilding puts the building
        // back on its old tile.
        SceneRoot.kittyvilleBuilder.buildArea.onValidateBuildPosition = null;

        Top.Instance.Kitty.Hide();

        // Move and SpecificBuilding modes leave the screen, while Normal mode returns to the shop
        // so another place can be picked.
        if (BuildLocationScreen.mode == BuildMode.MoveBuilding)
        {
            CancelMoveBuilding();
            SceneRoot.MoveFlowBack();
        }
        else if (BuildLocationScreen.mode == BuildMode.SpecificBuilding)
        {
            SceneRoot.MoveFlowBack();
        }
        else
        {
            ShowShop();
        }
    }

    /// <summary>
    /// Undoes the removal done in Populate's MoveBuilding case: the building goes back onto the map
    /// at its original tile and footprint, is re-registered with the builder and regains full
    /// alpha. It does nothing when no move is in progress.
    /// </summary>
    void CancelMoveBuilding()
    {
        if (previousKittyvilleBuilding != null)
        {
            GameWorld.GameState.map.AddBuilding(previousKittyvilleBuilding.building, previousKittyvilleBuilding.GetTilePositionX(), previousKittyvilleBuilding.GetTilePositionY(), previousKittyvilleBuilding.GetBuildingFootprintFromFacing(previousKittyvilleBuilding.GetFacing()));
            SceneRoot.kittyvilleBuilder.AddBuilding(previousKittyvilleBuilding);
            UpdateSpritesAlphas(previousKittyBuildingSRArray, 1f);
            previousKittyvilleBuilding = null;
            previousKittyBuildingSRArray = null;
        }
    }

    void ResetButtonHandlers()
    {
        // The two buttons are shared by the road and building modes, so clearing them stops one
        // mode's handlers from firing in the other.
        confirmHouseButton.onClick.RemoveAllListeners();
        cancelHouseButton.onClick.RemoveAllListeners();
    }

    

    /// <summary>
    /// Hides the kitty message and cancel button first. A recruitment center waits until its
    /// character portraits are generated. A move zooms out and shrinks away the old object, while a
    /// new build bumps the weekly stat. The building then bounces, the flow returns to Kittyville,
    /// the tutorial is shown once, and the all-places achievement is checked.
    /// </summary>
    IEnumerator BuildingErectedFeedback(KittyvilleBuilding kittyvilleBuilding)
    {
        Top.Instance.Kitty.Hide(true);
        SceneToolbox.SetActive(cancelBuildingButton.gameObject, false);

        if (ToolBox.StringCompare(currentBuildingInfo.key, LocationHelper.recruitmentCenter))
        {
            GameWorld.GameState.CreatePlaceOfInterestCharacterForBuilding(currentBuildingInfo.key);
            isCharacterTextureGenerating = true;
            Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();

            // OnCharacterTextureSpritesAdded clears the flag, which releases the WaitWhile, and
            // unsubscribes itself.
            Top.Instance.spriteMaker.SpritesAddedEvent += OnCharacterTextureSpritesAdded;
            yield return new WaitWhile(() => { return isCharacterTextureGenerating; });
        }



        if (BuildLocationScreen.mode == BuildMode.MoveBuilding)
        {            
            SceneRoot.kittyvilleInput.SetInputEnabled(false);
            SceneRoot.kittyvilleInput.dragCamera.MoveToCenterOfMap(7.5f, SceneRoot.kittyvilleInput.zoomCamera.maxZoomSize);
            SceneRoot.kittyvilleInput.zoomCamera.ZoomToMax(7.5f);
            yield return new WaitForSeconds(0.5f);
            MasterAudio.PlaySoundAndForget("map_demolish_building");
            // The old object shrinks to zero over 0.5 seconds and is destroyed in the completion
            // callback, which also clears both move fields. The 1.25 second wait that follows
            // outlasts the tween.
            LTDescr scaleTween = LeanTween.scale(previousKittyvilleBuilding.gameObject, Vector3.zero, 0.5f);
            scaleTween.setEaseInBack();
            scaleTween.setOnComplete(() =>
            {
                GameObject.Destroy(previousKittyvilleBuilding.gameObject);
                previousKittyvilleBuilding = null;
                previousKittyBuildingSRArray = null;
            });
            yield return new WaitForSeconds(1.25f);
        }
        else
        {
            // Only new buildings count toward the weekly stat; moves do not.
            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.newLocationsBuilt, 1);
        }

        MasterAudio.PlaySoundAndForget("map_erect_house");
        
        // The building sprite rises 0.75 units over 0.2 seconds, then drops back with a bounce
        // over 0.5 seconds after a 0.2 second delay. The flow switches after 0.35 seconds while
        // the bounce is still playing.
        LeanTween.moveLocalY(kittyvilleBuilding.buildingSR.gameObject, 0.75f, 0.2f);
        LeanTween.moveLocalY(kittyvilleBuilding.buildingSR.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutBounce).setDelay(0.2f);
        yield return new WaitForSeconds(0.35f);
        SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);

        if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutBuildPOI2"))
        {
            SceneRoot.ShowTutorialThenEnableInput("#tutBuildPOI2", null);
        }

        LocationHelper.CheckBuildAllPOIAchievement();
    }

    /// <summary>
    /// Returns false only when the candidate tile and size both match the building being moved. For
    /// example, with the building at (4,7) and size 2×3, a candidate of (4,7) with size (2,3) is
    /// rejected, while (5,7) is accepted. It returns true whenever no move is in progress.
    /// </summary>
    bool ValidateMoveLocation(int posX, int posY, IntVector2 size)
    {
        if (previousKittyvilleBuilding != null)
        {
            Vector2 footprint = previousKittyvilleBuilding.GetBuildingFootprintFromFacing(previousKittyvilleBuilding.GetFacing());
            // The footprint is a Vector2, so it is rounded before being compared with the integer
            // size.
            int buildingWidth = Mathf.RoundToInt(footprint.x);
            int buildingHeight = Mathf.RoundToInt(footprint.y);

            if ((previousKittyvilleBuilding.GetTilePositionX() == posX) && (previousKittyvilleBuilding.GetTilePositionY() == posY) && (buildingWidth == size.x) && (buildingHeight == size.y))
            {

                return false;
            }
            else
            {
                return true;
            }


        }

        return true;

    }

    void OnCharacterTextureSpritesAdded()
    {
        // Acts as a one-shot handler: it releases the coroutine's wait and then detaches itself
        // from the event.
        isCharacterTextureGenerating = false;
        Top.Instance.spriteMaker.SpritesAddedEvent -= OnCharacterTextureSpritesAdded;
    }

#region Getters

    /// <summary>
    /// Shows the same top-centre build prompt that BuildRoad uses.
    /// </summary>
    void UpdateTitle()
    {

        KittyMessageUI kittyMessageUI = KittyMessageUI.MakeHUD();
        kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;
        Top.Instance.Kitty.ShowTitle("#kittyUIBuildMessage01", kittyMessageUI, TopKittyMessage.MessageType.UI);
    }


    BetterList<string> GetListOfValidPlacesToBuild()
    {
        BetterList<string> validPlacesToBuild = new BetterList<string>();

        // The places table is loaded lazily, because CanBuildPlacesOfInterest may be called before
        // Populate has set the field.
        if (placesTable == null)
        {
            placesTable = SpreadsheetDatabase.Instance.GetTable("places");
        }

        // Starting loop at index 1 to skip past the column titles in the array
        for (int i = 1; i < placesTable.arrayData.Length; i++)
        {
            string placeKey = placesTable.arrayData[i][0];
            bool hasBuilding = false;
            for (int j = 0; j < GameWorld.GameState.kittyvilleBuildings.size; j++)
            {
                // Each table key is compared against every built building's spreadsheetKey, so the
                // cost grows as rows times buildings.
                if (ToolBox.StringCompare(GameWorld.GameState.kittyvilleBuildings[j].spreadsheetKey, placeKey))
                {
                    hasBuilding = true;
                    break;
                }
            }

            if (hasBuilding == false)
            {
                validPlacesToBuild.Add(placeKey);
            }

        }

        return validPlacesToBuild;
    }

    /// <summary>
    /// Only the alpha channel changes; the colour channels of each renderer are kept.
    /// </summary>
    void UpdateSpritesAlphas(SpriteRenderer[] spriteRendererArray, float alpha)
    {
        for (int j = 0; j < spriteRendererArray.Length; j++)
        {

            Color tempColor = spriteRendererArray[j].color;
            tempColor.a = alpha;
            spriteRendererArray[j].color = tempColor;
        }

    }
    /// <summary>
    /// Fixed list of place keys offered in the shop, in this order, and not filtered against
    /// buildings already placed. Each key must exist in the places table for
    /// MakeBuildingInformationFromKey to read its row. The local placesTable shadows the field.
    /// </summary>
    BetterList<BuildingInformation> GetLocationList()
    {
        BetterList<BuildingInformation> locationList = new BetterList<BuildingInformation>();
        SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");

        locationList.Add(MakeBuildingInformationFromKey("#location001", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location003", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location005", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location006", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location007", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location008", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location009", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location010", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location011", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location012", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location013", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location014", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location015", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location016", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location017", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location018", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location019", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location020", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location021", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location022", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location023", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location024", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location025", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location026", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location027", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location028", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location029", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location031", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location032", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location034", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location035", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location036", placesTable));
        locationList.Add(MakeBuildingInformationFromKey("#location037", placesTable));

        return locationList;
    }

    BuildingInformation MakeBuildingInformationFromKey(string key, SpreadsheetTable placesTable)
    {
        BuildingInformation buildingInformation = new BuildingInformation();
        buildingInformation.key = key;

        // The expected row layout is column 2 for the image name, column 3 for width and column 4
        // for height. int.Parse throws if either size cell is not an integer.
        SpreadsheetTableRow poiRow = placesTable.GetRowByKey(key);
        string[] rowData = poiRow.GetRowArrayData();


        buildingInformation.buildingWidth = int.Parse(rowData[3]);
        buildingInformation.buildingHeight = int.Parse(rowData[4]);


        buildingInformation.imageName = rowData[2];
        string unlockValue = "poi tier 1";
        buildingInformation.unlockValue = unlockValue;


        return buildingInformation;
    }

#endregion
}
