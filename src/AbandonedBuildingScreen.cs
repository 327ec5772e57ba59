/*
 * Lets the player spend currency to demolish the currently selected abandoned obstacle or replace
 * it with a place of interest or a house. Populate shows the three priced choices. A convert
 * handler records the cost, obstacle, building key and type, then StartBuildMode lifts the
 * obstacle off the map and opens the builder locked to its footprint, position and facing, wiring
 * the confirm and cancel buttons. Confirming adds the building to game state and to the scene,
 * then returns to the town view; cancelling puts the obstacle back and reopens the choices.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AbandonedBuildingScreen : KittyvilleScreenBase
{
    public Button confirmBuildButton;
    public Button cancelBuildButton;
    public TextMeshProUGUI costText;
    public GameObject content; 
    public UIChoiceButton demolishButton;
    public UIChoiceButton convertToPOIButton;
    public UIChoiceButton convertToHouseButton;
    public TextMeshProUGUI demolishCostText;
    public TextMeshProUGUI poiCostText;
    public TextMeshProUGUI houseCostText;

    /// <summary>
    /// Re-read from PriceHelper on every Populate, so the shown text and the purchase checks use
    /// the same values.
    /// </summary>
    private uint demolishCost;
    private uint poiCost;
    private uint houseCost;

    private KittyvilleInput kittyvilleInput;
    private KittyvilleBuilder kittyvilleBuilder;

    /// <summary>
    /// Set by the chosen convert handler, shown in costText, and charged again in
    /// ConfirmLocationButtonClicked.
    /// </summary>
    private uint currentCost;
    private GameMap.Obstacle obstacle;
    private string buildingKey = string.Empty;
    private BuildingType buildingType;

    public void Populate()
    {
        Show();
        SceneToolbox.SetActive(content, true);
        Top.Instance.kittyPauseButton.Show();
        demolishCost = PriceHelper.GetPrice("#cost_demolish_obstacle");
        poiCost = PriceHelper.GetPrice("#cost_convert_mansion_to_poi");
        houseCost = PriceHelper.GetPrice("#cost_convert_mansion_to_house");

        // The place-of-interest option is offered only while the abandoned mansion location key is
        // not already in the game world.
        SceneToolbox.SetActive(convertToPOIButton.gameObject, !LocationHelper.IsLocationKeyInGameWorld(LocationHelper.abandonedMansion));
        demolishCostText.text = demolishCost.ToString();
        poiCostText.text = poiCost.ToString();
        houseCostText.text = houseCost.ToString();
    }

    public void DemolishButtonPressed()
    {
        // Demolishing has no placement step, so a successful purchase check goes straight to the
        // demolish scene flow.
        if (Top.Instance.TryToMakePurchase(demolishCost, false) == true)
        {
            SceneRoot.Flow(KittyvilleSceneFlow.DemolishBuilding);
        }
    }

    public void ConvertToPOIButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(poiCost, false) == true)
        {
            currentCost = poiCost;
            // Kept in a field so CancelLocationButtonClicked can put this same obstacle back on
            // the map.
            obstacle = GameWorld.GameState.currentObstacle;
            buildingKey = obstacle.POIKey;
            buildingType = BuildingType.PlaceOfInterest;
            StartBuildMode(obstacle, obstacle.POIKey);
        }
    }

    public void ConvertToHouseButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(houseCost, false) == true)
        {
            currentCost = houseCost;
            obstacle = GameWorld.GameState.currentObstacle;
            buildingKey = obstacle.houseKey;
            buildingType = BuildingType.House;
            StartBuildMode(obstacle, obstacle.houseKey);
        }
    }

    public void CancelButtonClicked()
    {
        // we don't want to put any buildings down at this point 
        GameWorld.GameState.currentBuilding = null;
        GameWorld.GameState.currentObstacle = null;
        SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
    }

    public void StartBuildMode(GameMap.Obstacle obstacle, string buildingKey)
    {
        // The obstacle is removed first so its tiles are free for the new building.
        GameWorld.GameState.map.RemoveObstacle(obstacle);

        costText.text = currentCost.ToString();
        kittyvilleInput = SceneRoot.kittyvilleInput;
        kittyvilleBuilder = SceneRoot.kittyvilleBuilder;
        // The building takes the obstacle's size, position and facing, and rotation is locked, so
        // it can only stand where the obstacle stood.
        kittyvilleBuilder.buildArea.SetBuildingSize(obstacle.size.x, obstacle.size.y);
        kittyvilleBuilder.buildArea.SetBuilding(buildingKey);
        kittyvilleBuilder.buildArea.southWestOnly = false;
        kittyvilleBuilder.buildArea.lockRotation = true;
        kittyvilleBuilder.buildArea.lockedFacing = obstacle.facing;
        kittyvilleBuilder.buildArea.Activate(KittyvilleBuildArea.BuildMode.Building);
        kittyvilleBuilder.buildArea.CreateBuildingAtPosition(buildingKey, obstacle.position.x, obstacle.position.y, true);

        SceneRoot.SetKittyvilleInput(false);
        SceneRoot.kittyvilleController.ReturnToPreviousZoomSize();
        kittyvilleInput.ResetSelectionHandlers();
        // The choice panel stays hidden while placing, and Populate shows it again if placement is
        // cancelled.
        SceneToolbox.SetActive(content, false);
        // Listeners are added on every StartBuildMode call, so both exit paths call
        // ResetButtonHandlers first; without that, a later build would fire each handler more than
        // once.
        confirmBuildButton.onClick.AddListener(ConfirmLocationButtonClicked);
        cancelBuildButton.onClick.AddListener(CancelLocationButtonClicked);
    }

    void ConfirmLocationButtonClicked()
    {
        // Unlike the checks in the convert handlers, this call uses the method's default second
        // argument instead of false.
        if(Top.Instance.TryToMakePurchase(currentCost) == true)
        {
            ResetButtonHandlers();

            KittyvilleBuilding currentBuilding = kittyvilleBuilder.buildArea.PlaceCurrentBuilding(false);
            // The game-state building is created from the placed view's tile position and its
            // footprint for the current facing, then linked back to the view.
            Building building = GameWorld.GameState.AddBuildingToKittyville(currentBuilding.GetTilePositionX(), currentBuilding.GetTilePositionY(), 
                currentBuilding.GetBuildingFootprintFromFacing(currentBuilding.GetFacing()), buildingType, buildingKey, true);

            currentBuilding.building = building;

            SceneRoot.kittyvilleBuilder.AddBuilding(currentBuilding);
            SceneRoot.kittyvilleBuilder.CreateLinkingRoad(currentBuilding);

            building.facing = currentBuilding.GetFacing();

            // Lighting is set for the current hour so the new building matches the rest of the
            // town.
            SceneRoot.kittyvilleController.dayNightManager.SetBuildingNightTime(currentBuilding, GameWorld.GameTime.CurrentHour);

            SceneRoot.kittyvilleBuilder.buildArea.RebuildTiles();
            SceneRoot.kittyvilleController.dayNightManager.UpdateBuildingsInGameWorld(GameWorld.GameTime.CurrentHour, true);
            StartCoroutine(BuildingErectedFeedback());
        }
    }

    System.Collections.IEnumerator BuildingErectedFeedback()
    {
        Top.Instance.Kitty.Hide(true);

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("map_erect_house");
        // Only place-of-interest conversions run the all-POI achievement check.
        if (buildingType == BuildingType.PlaceOfInterest)
        {
            LocationHelper.CheckBuildAllPOIAchievement();
        }

        yield return new WaitForSeconds(0.25f);

        SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
    }

    void CancelLocationButtonClicked()
    {
        ResetButtonHandlers();
        // Restores the obstacle removed in StartBuildMode, so the map is as it was before the
        // conversion began.
        GameWorld.GameState.map.AddObstacle(obstacle);

        kittyvilleBuilder.buildArea.CancelCurrentBuilding();
        kittyvilleBuilder.buildArea.Deactivate();
        Top.Instance.Kitty.Hide();
        // Re-shows this screen and its choice panel so the player can pick again.
        Populate();
    }

    void ResetButtonHandlers()
    {
        confirmBuildButton.onClick.RemoveAllListeners();
        cancelBuildButton.onClick.RemoveAllListeners();
    }
}
