/*
 * Builds and maintains the scene side of Kittyville from game state. Setup lays roads from the
 * map, then places a KittyvilleBuilding for each stored Building and sets its facing. Placement
 * goes through the build area, links the scene object to its Building and registers it in a
 * private list that lookups, removal and proximity updates walk. Linking roads, removal and Setup
 * each end by flagging every building's proximity list. While enabled, it listens for map size
 * changes and repositions the building stored under the out-of-town key.
 */
using UnityEngine;

public class KittyvilleBuilder : MonoBehaviour
{
    public KittyvilleBuildArea buildArea;
    public KittyvilleRoadBuilder roadBuilder;
    public Camera kittyvilleCamera;
    private KittyvilleInput kittyvilleInput;   
    /// <summary>
    /// Scene buildings placed through this class, in placement order; lookups and proximity updates
    /// walk it linearly.
    /// </summary>
    private BetterList<KittyvilleBuilding> kittyvilleBuildingList = new BetterList<KittyvilleBuilding>();

    /// <summary>
    /// Returns the road builder's own decoration list, so changes made through it affect the road
    /// builder.
    /// </summary>
    public BetterList<KittyvilleDecoration> kittyvilleDecorationList
    {
        get { return roadBuilder.decorations; }
    }

    public delegate void KittyvilleBuildHandler();

    private void Awake()
    {
        kittyvilleInput = GetComponent<KittyvilleInput>();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled builder gets no resize callbacks.
        GameWorld.GameState.map.onMapSizeChanged += OnMapSizeChanged;
    }

    private void OnDisable()
    {
        GameWorld.GameState.map.onMapSizeChanged -= OnMapSizeChanged;
    }

    private void OnMapSizeChanged()
    {
        // After a resize, the out-of-town building's scene object is snapped back to the grid
        // position stored in game state; nothing happens if either side is missing.
        Building townHallBuilding = GameWorld.GameState.GetBuilding(LocationHelper.outOfTownLocationKey);
        KittyvilleBuilding kittyvilleBuilding = FindKittyvilleBuildingForBuilding(townHallBuilding);
        if (townHallBuilding != null && kittyvilleBuilding != null)
        {
            kittyvilleBuilding.IsoObject.positionX = townHallBuilding.gridPositionX;
            kittyvilleBuilding.IsoObject.positionY = townHallBuilding.gridPositionY;
        }
    }

    public KittyvilleBuilding PlaceBuildingAtFloorGridIndex(int gridPositionX, int gridPositionY, Building building, bool updateFacing)
    {
        // CreateBuildingAtPosition sets the build area's current building, which
        // PlaceCurrentBuilding then places and returns, so the two calls must stay in this order.
        buildArea.CreateBuildingAtPosition(building.spreadsheetKey, gridPositionX, gridPositionY);
        KittyvilleBuilding newBuilding = buildArea.PlaceCurrentBuilding();
        if (updateFacing)
        {
            // Facing is applied before the Building is linked, so the setter copies the footprint
            // of the resolved facing; without updateFacing, the setter resolves the still-unknown
            // facing to south-west.
            newBuilding.UpdateFacing(building.facing);
        }
        newBuilding.building = building;
        // Registration comes after linking because AddBuilding reads building.building.townKey.
        AddBuilding(newBuilding);
        return newBuilding;
    }

    public bool IsBuildableTile(Vector2 tilePos)
    {
        // Object lists are rebuilt first so the occupancy test sees current objects; coordinates
        // are truncated, so (3.7, 2.2) is tested as tile (3, 2).
        buildArea.RebuildObjectLists();
        bool isTileUsedByMisc = buildArea.IsTileUsed(buildArea.allIsoObjects, (int) tilePos.x, (int) tilePos.y);
        bool isTileAvailableOnMap = GameWorld.GameState.map.IsTileAvailable(new IntVector2(tilePos.x,tilePos.y));
        if (!isTileUsedByMisc && isTileAvailableOnMap)
        {
            return true;
        }
        return false;
    }

    public bool IsBuildingTile(Vector2 tilePos)
    {
        buildArea.RebuildObjectLists();
        return buildArea.IsTileUsed(buildArea.buildingsList, (int)tilePos.x, (int)tilePos.y);
    }

    public void AddBuilding(KittyvilleBuilding building)
    {
        SceneButton sceneButton = building.GetComponent<SceneButton>();
        GameObject buildingGO = building.gameObject;

        // The handler captures the GameObject, so a click selects this building through the input
        // component.
        sceneButton.OnClick += () => kittyvilleInput.OnBuildingSelected(buildingGO);
        kittyvilleBuildingList.Add(building);
        buildArea.BuildingsChanged();
        // Houses start with their characters away, which hides their objects when
        // disableObjectsWhenVacant is set.
        if (LocationHelper.IsLocationAHouse(building.building.townKey))
        {
            building.SetCharactersAtLocation(false);
        }
    }

    public void CreateLinkingRoad(KittyvilleBuilding building)
    {
        Building kittyTowers = GameWorld.GameState.GetBuilding(LocationHelper.kittyTowers);
        // The road starts at the map node closest to the kitty towers building and runs to the
        // given building, using the build area's current road index.
        IntVector2 closestNode = GameWorld.GameState.map.GetClosestAvailableMapNodeToPoint(kittyTowers.position, true);

        BetterList<IntVector2> road = GameWorld.GameState.map.CreateRoadToBuilding(closestNode, building.building, buildArea.currentRoadIndex);
        CreateRoad(road);
        UpdateBuildingProximityLists();
    }

    public void UpdateBuildingProximityLists()
    {
        for (int i = 0; i < kittyvilleBuildingList.size; i++)
        {
            kittyvilleBuildingList[i].UpdateBuildingProximityList(kittyvilleBuildingList);
        }
    }

    public void RemoveBuilding(KittyvilleBuilding building, bool updateGameState = true, bool destroyBuildingGO = true)
    {
        // Detaching happens first because Destroy only takes effect after the current frame; with
        // updateGameState false, the Building stays in game state and only the scene side is
        // removed.
        SceneToolbox.SetParent(building.gameObject, null);
        if (destroyBuildingGO)
        {
            Destroy(building.gameObject);
        }
        kittyvilleBuildingList.Remove(building);
        if (updateGameState)
        {
            GameWorld.GameState.RemoveBuildingFromKittyville(building.building);
        }
        UpdateBuildingProximityLists();
        // The build area is refreshed after the list change so its object lists and potential
        // build locations reflect the removal.
        buildArea.BuildingsChanged();
        buildArea.RebuildObjectLists();
        buildArea.RefreshPotentialBuildLocationsList();
    }

    public void CreateRoad(BetterList<IntVector2> road)
    {
        for (int i = 0; i < road.size; i++)
        {
            roadBuilder.AddRoadTile(road[i]);
        }
        // All tiles are added before a single refresh runs.
        roadBuilder.RefreshRoadTiles();
        buildArea.BuildingsChanged();
    }

    /// <summary>
    /// Linear search that returns the first scene building whose linked Building equals the
    /// argument, or null when none does.
    /// </summary>
    public KittyvilleBuilding FindKittyvilleBuildingForBuilding(Building building)
    {
        for (int i = 0; i < kittyvilleBuildingList.size; i++)
        {
            if (kittyvilleBuildingList[i].building == building)
            {
                return kittyvilleBuildingList[i];
            }
        }
        return null;
    }

    public KittyvilleBuilding GetKittyTowersBuilding()
    {
        // Takes the first KittyHQ Building in game state and maps it to its scene object; returns
        // null if there is none or it has not been placed.
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.KittyHQ)
            {
                return FindKittyvilleBuildingForBuilding(GameWorld.GameState.kittyvilleBuildings[i]);
            }
        }
        return null;
    }

    public void MoveCameraToCenterOfMap()
    {
        kittyvilleInput.dragCamera.MoveToCenterOfMap(1e+4f, kittyvilleInput.zoomCamera.maxZoomSize);
    }

    public void Setup()
    {
        // Roads are laid before any building is placed.
        CreateRoad(GameWorld.GameState.map.roads);

        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            Building building = GameWorld.GameState.kittyvilleBuildings[i];
            KittyvilleBuilding kittyvilleBuilding = PlaceBuildingAtFloorGridIndex(building.gridPositionX, building.gridPositionY, building, true);

            // The out-of-town building faces according to which map bound it lies outside: outside
            // the x range gives south-east, outside the y range gives south-west, and when both
            // apply the y check runs last, so south-west wins. Bounds are truncated, so a max.x of
            // 20.9 is compared as 20. If the building is inside both ranges, it keeps the facing
            // applied at placement.
            if (building.spreadsheetKey == LocationHelper.outOfTownLocationKey)
            {
                Bounds mapBounds = GameWorld.GameState.map.GetBounds();

                if (building.position.x > (int)mapBounds.max.x || building.position.x < (int)mapBounds.min.x)
                {
                    kittyvilleBuilding.UpdateFacing(MapFacing.SouthEast);
                }
                if (building.position.y > (int)mapBounds.max.y || building.position.y < (int)mapBounds.min.y)
                {
                    kittyvilleBuilding.UpdateFacing(MapFacing.SouthWest);
                }
            }
            else
            {
                // Other buildings reapply their stored facing.
                kittyvilleBuilding.UpdateFacing(building.facing);
            }
        }

        // Proximity lists are flagged once, after all buildings exist.
        UpdateBuildingProximityLists();
    }
}
