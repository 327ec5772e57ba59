using UnityEngine;
using IsoTools;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class KittyvilleBuildArea : MonoBehaviour {

    /// <summary>
    /// Optional check called with the building's rounded tile x, tile y and footprint size, only in
    /// build mode and only when buildSettingsRT is set; returning false hides the settings panel
    /// for that position.
    /// </summary>
    public Func<int, int, IntVector2, bool> onValidateBuildPosition;

	/// <summary>
	/// Panel placed just below the clicked tile after each placement; PlaceBuildingAtPosition and
	/// CreateRoadTileAtPosition toggle the two buttons below on it.
	/// </summary>
	public RectTransform buildSettingsRT;
	public Button buildSettingsRotateButton;
	public Button buildSettingsNextRoadButton;

    public IsoWorld isoWorld;
    public IsoObject overlayPrefab;
    public GameObject roadsParent;
    public GameObject housesParent;
    /// <summary>
    /// Searched linearly by key in SetBuilding and SetPreviewBuilding; the first entry is the
    /// fallback when no key matches.
    /// </summary>
    public KittyvilleBuildingPrefabPair[] buildingPrefabPairs;
    public KittyTowersMapManager kittyTowersManager;
	public bool southWestOnly = false;
	/// <summary>
	/// When set, PlaceBuildingAtPosition reduces the valid orientations to lockedFacing alone and
	/// keeps the rotate button hidden; Deactivate clears it again.
	/// </summary>
	public bool lockRotation = false;
	public MapFacing lockedFacing;
    /// <summary>
    /// Set by SetBuilding or by the explicit-prefab CreateBuildingAtPosition overload; RebuildTiles
    /// treats null as a 1x1 building.
    /// </summary>
    private KittyvilleBuildingPrefabPair currentPrefabPair;

    /// <summary>
    /// Filled lazily in Activate from isoWorld; Update and placement read it, so clicks must not be
    /// processed before Activate.
    /// </summary>
    private Camera isoCamera;
    
    /// <summary>
    /// Instance being positioned; while it is non-null, a click moves it instead of spawning
    /// another one. PlaceCurrentBuilding and CancelCurrentBuilding reset it to null.
    /// </summary>
    public KittyvilleBuilding currentBuilding;

    /// <summary>
    /// Index into validOrientationList; RotateCurrentBuilding advances it and wraps to 0, and
    /// placement recomputes it from the chosen facing.
    /// </summary>
    private int orientationIndex = 0;
    
    public KittyvilleRoadBuilder roadBuilder;
    /// <summary>
    /// Passed to the map's road search to pick an alternative road path; placement resets it to 0
    /// whenever the building's origin changes.
    /// </summary>
    public int currentRoadIndex = 0;

    public bool debug = false;
    private BuildMode buildMode = BuildMode.Building;
    public enum BuildMode {
        Building,
        Road
    }


    public Transform previewBuildingRoot;
    private KittyvilleBuilding previewBuilding;

    /// <summary>
    /// Tiles RebuildTiles found buildable for the current prefab; IsValidBuildLocation scans this
    /// list linearly, so it is empty, and every tile invalid, between DestroyOverlayTiles and the
    /// next rebuild.
    /// </summary>
    private BetterList<IntVector2> availableLocationList = new BetterList<IntVector2>();
    /// <summary>
    /// Overlay tiles spawned from the pool for positions that are not buildable; it doubles as the
    /// duplicate check when new overlays are created.
    /// </summary>
    private BetterList<IsoObject> blockedTilesList = new BetterList<IsoObject>();

    public KittyvilleBuilding currentKittyvilleBuilding {
        get { return currentPrefabPair.prefab; }
    }
	
    /// <summary>
    /// Houses other than the pending building, so the building being moved never counts as blocking
    /// its own tiles.
    /// </summary>
    public BetterList<IsoObject> buildingsList = new BetterList<IsoObject>();
	/// <summary>
	/// Set by BuildingsChanged and SetBuildingSize; RebuildTiles returns early while it is false.
	/// </summary>
	bool rebuildTiles = true;
    /// <summary>
    /// Footprint of the facing last tried by GetBestOriginForPlacement; UpdateValidOrientationList
    /// takes the larger of the two as the number of road tiles to test along a side.
    /// </summary>
    int buildingSizeX = 2;
    int buildingSizeY = 1;

    /// <summary>
    /// validOrientationList holds facings that fit at the click; bestOrientationList holds the
    /// subset that also touches a real or ghost road and has buildable tiles along that side.
    /// </summary>
    private BetterList<MapFacing> validOrientationList = new BetterList<MapFacing>();
    private BetterList<MapFacing> fallbackOrientationList = new BetterList<MapFacing>();
    private BetterList<MapFacing> bestOrientationList = new BetterList<MapFacing>();
    /// <summary>
    /// Roads first, then buildingsList; rebuilt only when hasMapChanged is set.
    /// </summary>
    public BetterList<IsoObject> allIsoObjects = new BetterList<IsoObject>();
    private BetterList<IntVector2> potentialBuildLocations = BetterList<IntVector2>.Create(5000);
    /// <summary>
    /// Guards RefreshPotentialBuildLocationsList so the free-tile list is recomputed only after
    /// BuildingsChanged.
    /// </summary>
    private bool buildLocationsDirty = true;

    /// <summary>
    /// Whole-map results of GetPotentialBuildPositions keyed by a prefab's south-west size and
    /// footprint; the stored list itself is returned to callers, and BuildingsChanged empties the
    /// dictionary.
    /// </summary>
    private Dictionary<CachedBuildingPositionsKey, BetterList<IntVector2>> cachedBuildingPositions 
        = new Dictionary<CachedBuildingPositionsKey, BetterList<IntVector2>>();
    
    #region Events

    /// <summary>
    /// Subscribed here and removed in OnDestroy, so the map stops calling into this component once
    /// it is destroyed.
    /// </summary>
    void Awake() {
        GameWorld.GameState.map.onMapChanged += OnMapChanged;
        GameWorld.GameState.map.onMapSizeChanged += OnMapSizeChanged;
    }

    void OnDestroy() {
        currentPrefabPair = null;
        availableLocationList.Clear();
        blockedTilesList.Clear();
        GameWorld.GameState.map.onMapChanged -= OnMapChanged;
        GameWorld.GameState.map.onMapSizeChanged -= OnMapSizeChanged;
    }

    /// <summary>
    /// The order matters: BuildingsChanged raises hasMapChanged and buildLocationsDirty so the next
    /// two calls rescan the scene and recompute free tiles from the fresh object list, and only
    /// then can RebuildTiles filter them for the prefab.
    /// </summary>
    public void OnMapChanged()
    {
        roadBuilder.OnMapChanged();
        BuildingsChanged();
        RebuildObjectLists();
        RefreshPotentialBuildLocationsList();
        RebuildTiles();
    }

    /// <summary>
    /// Only marks everything dirty; the lists are rebuilt lazily the next time RebuildTiles or
    /// GetPotentialBuildPositions runs.
    /// </summary>
    public void OnMapSizeChanged()
    {
        BuildingsChanged();
    }

    public bool hasMapChanged = true;
    /// <summary>
    /// Starts at (-100, -100) so the first placement at any other origin counts as a move and
    /// resets currentRoadIndex.
    /// </summary>
    IntVector2 lastPlacedPosition = new IntVector2(-100, -100);
    /// <summary>
    /// Reused by RotateCurrentBuilding and ScrollToNextRoad to redo the placement at the same
    /// click.
    /// </summary>
    IntVector2 lastClickedPosition = new IntVector2();

    void Update()
    {
        // Acts only on a left-button release while no UI element is selected, so clicks on the
        // settings panel do not also place a building.
        if (Input.GetMouseButtonUp(0) && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null){

            KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
            // A release that ends a camera drag is ignored, so panning never places anything.
            if (!sceneRoot.kittyvilleInput.dragCamera.isDragging) {

                Vector3 worldPosition = isoWorld.MouseIsoTilePosition (isoCamera);
                // The casts truncate toward zero, so an iso position of (3.7, 5.2) gives tile (3,
                // 5), and -0.5 gives 0 rather than -1.
                IntVector2 normalizedPosition = new IntVector2 ((int)worldPosition.x, (int)worldPosition.y);
            
                // Only tiles in availableLocationList are accepted; any other tile plays the
                // rejection sound at a quarter of the volume.
                if (IsValidBuildLocation (normalizedPosition.x, normalizedPosition.y)) {

                    if (buildMode == BuildMode.Building) {
                        if (currentBuilding == null) {
                            CreateBuildingAtPosition (normalizedPosition.x, normalizedPosition.y, true);
                        } else {
                            PlaceBuildingAtPosition (currentBuilding, normalizedPosition.x, normalizedPosition.y, true);
                        }
                    } else {
                        CreateRoadTileAtPosition (normalizedPosition.x, normalizedPosition.y);
                    }

                    MasterAudio.PlaySoundAndForget("gui_make_selection");

                } else {
                    MasterAudio.PlaySoundAndForget("gui_iscorrect_no", 0.25f);
                }
            }
        }
    }

	#endregion
	
	#region Placement
    /// <summary>
    /// Looks up the prefab by key and swaps the shown copy; the old preview is destroyed even when
    /// no key matches. Returns the prefab's size for its current facing, or Vector2.zero when the
    /// key is unknown.
    /// </summary>
    public Vector2 SetPreviewBuilding (string key) {
        KittyvilleBuilding prefab = null;
        for (int i = 0; i < buildingPrefabPairs.Length; i++) {
            if (ToolBox.StringCompare(buildingPrefabPairs[i].key, key)){
                prefab = buildingPrefabPairs[i].prefab;
                break;
            }
        }
        if (previewBuilding != null)
        {
            Destroy(previewBuilding.gameObject);
        }
        if (prefab != null)
        {
            previewBuilding = Instantiate(prefab);
            previewBuilding.transform.parent = previewBuildingRoot;
            // Removes the IsoObject component from the copy so it is positioned only as a plain
            // child of previewBuildingRoot.
            Destroy(previewBuilding.gameObject.GetComponent<IsoObject>());
            previewBuilding.transform.localPosition = Vector3.zero;
            previewBuilding.SetCharactersAtLocation(false);
            return previewBuilding.GetBuildingSizeFromFacing(previewBuilding.GetFacing());
        }
        return Vector2.zero;
    }

	/// <summary>
	/// Resolves a key to currentPrefabPair. A null or empty key, or one containing the home string,
	/// becomes "#house001"; "#locationKittyHQ" gets a fresh pair holding the tower for the current
	/// level; an unmatched key falls back to the first pair, and stays null only when the array is
	/// empty.
	/// </summary>
	public void SetBuilding (string key) {
        currentPrefabPair = null;
        if (string.IsNullOrEmpty(key) || key.Contains(LocationHelper.homeString)) {
            key = "#house001";
        }

        if (ToolBox.StringCompare(key, "#locationKittyHQ")) {
            KittyvilleBuildingPrefabPair pair = new KittyvilleBuildingPrefabPair();
            pair.key = "#locationKittyHQ";
            pair.prefab = kittyTowersManager.GetTowerForCurrentLevel();
            currentPrefabPair = pair;
        } else {
            for (int i = 0; i < buildingPrefabPairs.Length; i++) {
                if (ToolBox.StringCompare(buildingPrefabPairs[i].key, key)){
                    currentPrefabPair = buildingPrefabPairs[i];
                    break;
                }
            }
        }
        if (currentPrefabPair == null && buildingPrefabPairs.Length > 0) {
            currentPrefabPair = buildingPrefabPairs[0];
        }
    }

	/// <summary>
	/// Also marks the overlay tiles dirty; because GetBestOriginForPlacement calls this for every
	/// facing it tries, each placement leaves the tiles flagged for rebuild.
	/// </summary>
	public void SetBuildingSize (int width, int height) {
		buildingSizeX = width;
		buildingSizeY = height;
		rebuildTiles = true;
	}


	#endregion
	
	#region Tile Management
	/// <summary>
	/// Sets the mode before RebuildTiles and resets the road choice, so each activation starts with
	/// the first road alternative.
	/// </summary>
	public void Activate (BuildMode mode = BuildMode.Building) {
        SceneToolbox.SetActive(this.gameObject, true);

		buildMode = mode;
		if (isoCamera == null) {
			isoCamera = isoWorld.GetComponent<Camera>();
		}

		RebuildTiles ();

        currentRoadIndex = 0;
	}

    /// <summary>
    /// Picks a random buildable tile as the origin and writes it to x and y even when it then
    /// returns false. The sizeX by sizeY rectangle from there is rejected when any of its tiles is
    /// both in availableLocationList and covered by allIsoObjects; for size 2x1 at (4, 7) it checks
    /// (4, 7) and (5, 7).
    /// </summary>
    public bool GetValidBuildPosition(int sizeX, int sizeY, ref int x, ref int y) {
        RebuildTiles();

        if (availableLocationList.size > 0) {
            int index = UnityEngine.Random.Range(0, availableLocationList.size);
            x = availableLocationList[index].x;
            y = availableLocationList[index].y;

            for (int i = 0; i < sizeX; i++) {
                for (int j = 0; j < sizeY; j++) {
                    if (IsValidBuildLocation(x + i, y + j) && IsTileUsed(allIsoObjects, x + i, y + j)) {
                        return false;
                    }
                }
            }
            return true;
        }

        // No buildable tile at all: x and y are left unchanged.
        return false;
    }

    public void HideOverlayTiles() {
        SceneToolbox.SetActive(this.gameObject, false);
    }

	/// <summary>
	/// Hides the panel and ghost road and clears the rotation lock so the next Activate starts
	/// unrestricted.
	/// </summary>
	public void Deactivate () {
        SceneToolbox.SetActive(this.gameObject, false);

        SceneToolbox.SetActive(buildSettingsRT.gameObject, false);

        roadBuilder.HideGhostRoad();

		southWestOnly = false;
		lockRotation = false;
	}

    /// <summary>
    /// Detaches the pending building before the other calls, so the next RebuildObjectLists counts
    /// it as an ordinary house that blocks its tiles. The selection resets to the default house at
    /// size 1x1 and all caches are invalidated.
    /// </summary>
    public KittyvilleBuilding PlaceCurrentBuilding(bool instantPlacement = false) {
        KittyvilleBuilding building = currentBuilding;
        currentBuilding = null;
        Deactivate();

        SetBuilding(null);
        SetBuildingSize(1, 1);

        BuildingsChanged();

        isoWorld.MarkDirty();

        // Bounce effect: the sprite rises to 0.75 in 0.2 seconds, then, after a 0.2 second delay,
        // falls back to 0 over 0.5 seconds with a bounce ease.
        if (instantPlacement == false) {
            LeanTween.moveLocalY(building.buildingSR.gameObject, 0.75f, 0.2f);
            LeanTween.moveLocalY(building.buildingSR.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutBounce).setDelay(0.2f);
        }
        return building;
    }

	/// <summary>
	/// Central invalidation: every cached list is marked for rebuild and the per-prefab position
	/// cache is emptied, but nothing is recomputed here.
	/// </summary>
	public void BuildingsChanged () {
		rebuildTiles = true;
        buildLocationsDirty = true;
        hasMapChanged = true;
        cachedBuildingPositions.Clear();
	}

    public void CancelCurrentBuilding() {
        if (currentBuilding != null) {
            SceneToolbox.Destroy(currentBuilding.gameObject);
            currentBuilding = null;
        }

        Deactivate();
    }

	/// <summary>
	/// Wraps the index, e.g. with three valid facings index 2 becomes 3 and then 0. The footprint
	/// is updated before replacing, and changeToBest is false so placement keeps the rotated facing
	/// instead of snapping back to a road-facing one.
	/// </summary>
	public void RotateCurrentBuilding () {
        orientationIndex++;
        
        if (orientationIndex > validOrientationList.size - 1) {
            orientationIndex = 0;
        }

        currentBuilding.UpdateFacing(validOrientationList[orientationIndex]);

        currentBuilding.building.footprintSize = (IntVector2)currentBuilding.GetBuildingFootprintFromFacing(currentBuilding.GetFacing());

        roadBuilder.HideGhostRoad();

        PlaceBuildingAtPosition(currentBuilding, lastClickedPosition.x, lastClickedPosition.y, true, false);
    }

    /// <summary>
    /// Placement keeps the incremented index only when the origin does not move; the value selects
    /// which road path the map returns.
    /// </summary>
    public void ScrollToNextRoad () {
        currentRoadIndex++;
        PlaceBuildingAtPosition(currentBuilding, lastClickedPosition.x, lastClickedPosition.y, true);
    }

    public KittyvilleBuilding CreateBuildingAtPosition(string buildingKey, int tilePositionX, int tilePositionY, bool inBuildMode = false) {
        SetBuilding(buildingKey);
        return CreateBuildingAtPosition(tilePositionX, tilePositionY, inBuildMode);
    }

    /// <summary>
    /// Bypasses the key lookup by wrapping the given prefab in a new pair, and places outside build
    /// mode, so no ghost road, panel or camera move follows.
    /// </summary>
    public KittyvilleBuilding CreateBuildingAtPosition(string buildingKey, KittyvilleBuilding building, int tilePositionX, int tilePositionY) {
        KittyvilleBuildingPrefabPair pair = new KittyvilleBuildingPrefabPair();
        pair.key = buildingKey;
        pair.prefab = building;
        currentPrefabPair = pair;
        return CreateBuildingAtPosition(tilePositionX, tilePositionY, false);
    }

    /// <summary>
    /// Rescans only when hasMapChanged is set: roadBuilder.roadList is rebuilt from roadsParent's
    /// children that have an IsoObject, and buildingsList from housesParent's children minus the
    /// pending building. Returns the shared allIsoObjects list, not a copy.
    /// </summary>
    public BetterList<IsoObject> RebuildObjectLists()
    {
        if (hasMapChanged) {
            allIsoObjects.Clear();
            roadBuilder.roadList.Clear();

            for (int i = 0; i < roadsParent.transform.childCount; i++) {
                IsoObject road = roadsParent.transform.GetChild(i).GetComponent<IsoObject>();
                if (road != null) {
                    roadBuilder.roadList.Add(road);
                }
            }

            IsoObject currentBuildingIsoObj = null;
            if (currentBuilding != null) {
                currentBuildingIsoObj = currentBuilding.IsoObject;
            }

            buildingsList.Clear();
            for (int i = 0; i < housesParent.transform.childCount; i++) {
                IsoObject building = housesParent.transform.GetChild(i).GetComponent<IsoObject>();
                if (building != null && building != currentBuildingIsoObj) {
                    buildingsList.Add(building);
                }
            }

            this.allIsoObjects.AddRange(roadBuilder.roadList);
            this.allIsoObjects.AddRange(buildingsList);

            hasMapChanged = false;
        }
        return allIsoObjects;
    }

    bool IsVectorContainedInList (BetterList<IntVector2> list, IntVector2 vec) {
        for (int i = 0; i < list.size; i++) {
            if (list[i] == vec) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Recomputes the free tiles only when dirty: starts from the map's available locations and
    /// removes every tile covered by an object in allIsoObjects, so it depends on
    /// RebuildObjectLists having run first.
    /// </summary>
    public void RefreshPotentialBuildLocationsList()
    {
        if (buildLocationsDirty)
        {
            BetterList<IntVector2> validPositions = this.potentialBuildLocations;
            BetterList<IntVector2> availablePositions = GameWorld.GameState.map.GetAvailableMapLocations(false, false, false);
            validPositions.Clear();
            validPositions.AddRange(availablePositions);
            
            BetterList<IntVector2> occupiedPositions = new BetterList<IntVector2>();
            for (int i = 0; i < allIsoObjects.size; i++)
            {
                IsoObject isoObject = allIsoObjects[i];
                // Sizes are rounded, so an object of size 2 by 1 at (5, 3) marks (5, 3) and (6, 3)
                // as occupied.
                for (int x = 0; x < Mathf.Round(isoObject.sizeX); x++)
                {
                    for (int y = 0; y < Mathf.Round(isoObject.sizeY); y++)
                    {
                        occupiedPositions.Add(new IntVector2(isoObject.tilePositionX + x, isoObject.tilePositionY + y));
                    }
                }
            }
            for (int i = 0; i < occupiedPositions.size; i++)
            {
                // Walks backward so RemoveAt does not skip the element that shifts into the
                // removed slot; all duplicates of an occupied tile are removed.
                for (int j = validPositions.size - 1; j >= 0; j--)
                {
                    if (validPositions[j] == occupiedPositions[i]) 
                    {
                        validPositions.RemoveAt(j);
                    }
                }
            }
            buildLocationsDirty = false;
        }
    }

    /// <summary>
    /// Without a position, returns every origin where the building fits and caches the list; with a
    /// position, tests only the origins whose footprint would cover that tile. A null building
    /// counts as 1x1.
    /// </summary>
    private BetterList<IntVector2> GetPotentialBuildPositions(KittyvilleBuilding building = null, int posX = int.MaxValue, int posY = int.MaxValue)
    {
        IntVector2 footprintSize = new IntVector2(1, 1);
        IntVector2 buildingSize = new IntVector2(1, 1);
        if (building != null)
        {
            // Variable names stand as written: footprintSize holds the south-west size and
            // buildingSize the south-west footprint, and both go into the cache key.
            footprintSize = (IntVector2)building.GetBuildingSizeFromFacing(MapFacing.SouthWest);
            buildingSize = (IntVector2)building.GetBuildingFootprintFromFacing(MapFacing.SouthWest);
        }

        CachedBuildingPositionsKey key = new CachedBuildingPositionsKey(footprintSize, buildingSize);
        // A cached key returns the whole-map list even for a positioned query;
        // CanBuildingBePlacedHere(string, ...) then searches that list for the exact tile.
        if (cachedBuildingPositions.ContainsKey(key))
        {
            return cachedBuildingPositions[key];
        }

       
        RefreshPotentialBuildLocationsList();
        BetterList<IntVector2> possiblePositions = new BetterList<IntVector2>();
        
        // check for position only 
        if(posX == int.MaxValue && posY == int.MaxValue) {
            possiblePositions.AddRange(potentialBuildLocations);

        // check for building with specific position
        } else {
			// Candidate origins step back from the tile across the footprint: footprint 2x2 at
			// (10, 10) gives (10, 10), (10, 9), (9, 10) and (9, 9), kept only when they are free
			// tiles.
			for (int i = 0; i < buildingSize.x; i++) {
	            for (int j = 0; j < buildingSize.y; j++) {
	                IntVector2 origin = new IntVector2(posX - i, posY - j);
	                if (potentialBuildLocations.Contains(origin)) {
	                    possiblePositions.Add(origin);
	                }
	            }
        	}
        }

        if (building != null) {
            // Backward loop so removals keep indices valid; the check uses the size for occupancy
            // and the footprint for map availability.
            for (int i = possiblePositions.size - 1; i >= 0; i--) {
                if (!CanBuildingBePlacedHere(building, buildingsList, possiblePositions[i].x, possiblePositions[i].y, false)) {
                    possiblePositions.RemoveAt(i);
                }
            }
        }

        // Only whole-map queries are cached, because positioned results depend on the tile.
        if (posX == int.MaxValue && posY == int.MaxValue)
        {
            cachedBuildingPositions.Add(key, possiblePositions);
        }

        return possiblePositions;
    }

	/// <summary>
	/// Skips all work unless flagged. Otherwise it clears overlays and availableLocationList,
	/// filters free tiles for the current prefab, puts blocked overlays on map locations that are
	/// not buildable origins, and stores the buildable origins for IsValidBuildLocation.
	/// </summary>
	public void RebuildTiles () {
		if (rebuildTiles == false) {
			return;
		}

        DestroyOverlayTiles ();

        RebuildObjectLists();

        KittyvilleBuilding building = null;
        if (currentPrefabPair != null) {
            building = currentPrefabPair.prefab;
        }

        BetterList<IntVector2> possiblePositions = GetPotentialBuildPositions(building);

        // Starts from the map's location list (arguments true, true, false) and removes each
        // buildable origin, leaving the positions that get overlays.
        BetterList<IntVector2> unavailablePositions = GameWorld.GameState.map.GetAvailableMapLocations(true, true, false);
        for (int i = 0; i < possiblePositions.size; i++) {
            unavailablePositions.Remove(possiblePositions[i]);
        }

        for (int i = 0; i < unavailablePositions.size; i++)
        {
            TryToCreateNewBlockedOverlayTile(blockedTilesList, unavailablePositions[i].x, unavailablePositions[i].y);
        }

        availableLocationList.AddRange(possiblePositions);

		rebuildTiles = false;
	}

    /// <summary>
    /// Side effect: changes currentPrefabPair to the given key. True only when (posX, posY) itself
    /// is in the resulting origin list.
    /// </summary>
    public bool CanBuildingBePlacedHere(string buildingKey, int posX, int posY) {
        SetBuilding(buildingKey);

        BetterList<IntVector2> possibleLocations = GetPotentialBuildPositions(currentPrefabPair.prefab, posX, posY);

        for (int i = 0; i < possibleLocations.size; i++) {
            IntVector2 location = possibleLocations[i];
            if (location.x == posX) {
                if (possibleLocations[i].y == posY) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Side effect as above; true when the selected prefab fits anywhere, which uses and fills the
    /// whole-map cache.
    /// </summary>
    public bool CanBuildingBePlaced(string buildingKey) {
        SetBuilding(buildingKey);

        BetterList<IntVector2> possibleLocations = GetPotentialBuildPositions(currentPrefabPair.prefab);        
        if (possibleLocations.size > 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The origin tile must be free on the map and not covered by objectsList. South-west is always
    /// tried, then south-east, north-west and north-east only if the building defines them,
    /// returning true at the first facing that fits. With useFootprint false, occupancy is tested
    /// over the facing's size and map availability over its footprint.
    /// </summary>
    bool CanBuildingBePlacedHere (KittyvilleBuilding building, BetterList<IsoObject> objectsList, int posX, int posY, bool useFootprint = true) {
        if ((GameWorld.GameState.map.IsTileAvailable (new IntVector2 (posX, posY), false) == true) && IsTileUsed (objectsList, posX, posY) == false) {
            Vector2 size = Vector2.zero;
            Vector2 footprint = Vector2.zero;

            if (debug) {
                Debug.Log("checking building " + building.name);
                Debug.Log("checking south west");
            }

            footprint = building.GetBuildingFootprintFromFacing(MapFacing.SouthWest);
            if (!useFootprint) {
                size = building.GetBuildingSizeFromFacing(MapFacing.SouthWest);
            } else {
                size = footprint;
            }

            if (debug) {
                Debug.Log("using footprint: " + useFootprint);
                Debug.Log("footprint: " + footprint);
                Debug.Log("size: " + size);
            }

            if (CanBuildingBePlacedHere (objectsList, posX, posY, (int)size.x, (int)size.y, (int)footprint.x, (int)footprint.y)) {
                return true;
            }

            if (building.DoesBuildingContainFacingDefinition(MapFacing.SouthEast)) {
                if (debug) {
                    Debug.Log("checking south east");
                }

                footprint = building.GetBuildingFootprintFromFacing(MapFacing.SouthEast);
                if (!useFootprint) {
	                size = building.GetBuildingSizeFromFacing(MapFacing.SouthEast);
	            } else {
	                size = footprint;
	            }

                if (CanBuildingBePlacedHere (objectsList, posX, posY, (int)size.x, (int)size.y, (int)footprint.x, (int)footprint.y)) {
                    return true;
                }
            }

            if (building.DoesBuildingContainFacingDefinition(MapFacing.NorthWest)) {
                if (debug) {
                    Debug.Log("checking north west");
                }

                footprint = building.GetBuildingFootprintFromFacing(MapFacing.NorthWest);
                if (!useFootprint) {
	                size = building.GetBuildingSizeFromFacing(MapFacing.NorthWest);
	            } else {
	                size = footprint;
	            }

                if (CanBuildingBePlacedHere (objectsList, posX, posY, (int)size.x, (int)size.y, (int)footprint.x, (int)footprint.y)) {
                    return true;
                }
            }

            if (building.DoesBuildingContainFacingDefinition(MapFacing.NorthEast)) {
                if (debug) {
                    Debug.Log("checking north east");
                }

                footprint = building.GetBuildingFootprintFromFacing(MapFacing.NorthEast);
                if (!useFootprint) {
	                size = building.GetBuildingSizeFromFacing(MapFacing.NorthEast);
	            } else {
	                size = footprint;
	            }

                if (CanBuildingBePlacedHere (objectsList, posX, posY, (int)size.x, (int)size.y, (int)footprint.x, (int)footprint.y)) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tries each origin shifted back by up to footprint-1 tiles in x and y. For an origin to pass,
    /// no tile of the sizeX by sizeY area may be covered by objectsList, and the tiles inside the
    /// footprint must be available on the map. Only the verdict is returned, not the origin.
    /// </summary>
    private bool CanBuildingBePlacedHere (BetterList<IsoObject> objectsList, int posX, int posY, int sizeX, int sizeY, int footprintX = 0, int footprintY = 0) {
        bool canPlaceHere = false;
        
        if (sizeX == 0 || sizeY == 0) {
            if (debug) {
                Debug.Log("bailing due to zero size");
            }
            return false;
        }

        // A zero footprint, the default, means the footprint equals the size.
        if (footprintX == 0 || footprintY == 0) {
            footprintX = sizeX;
            footprintY = sizeY;
        }

        int x = posX;
        int y = posY;

        if (debug) {
            Debug.Log("Checking size : " + new IntVector2(sizeX, sizeY));
        }

        // Example: size 3x2, footprint 2x2 at (8, 8) tries origins (8, 8), (8, 7), (7, 8) and (7,
        // 7); for (7, 7) occupancy covers x 7 to 9 and y 7 to 8, while map availability is checked
        // only for x 7 to 8.
        for (int i = 0; i < footprintX; i++) {
            for (int j = 0; j < footprintY; j++) {
                x = posX - i;
                y = posY - j;
                canPlaceHere = true;

                if (debug) {
                    Debug.Log("origin: " + x + "," + y);
                }

                // The loop conditions stop at the first failing tile.
                for (int k = 0; k < sizeX && canPlaceHere != false; k++) {
                    for (int l = 0; l < sizeY && canPlaceHere != false; l++) {

                        if (ListContainsTile (objectsList, x + k, y + l)) {
                            canPlaceHere = false;
                        }
                        if (debug) {
                            Debug.Log("checking: " + (x + k) + "," + (y + l));

                            if (debug) {
                                for (int m = 0; m < objectsList.size; m++) {
                                    if (objectsList[m].tilePositionX == x + k && objectsList[m].tilePositionY == y + l) {
                                        Debug.Log("found that tile!");
                                    }
                                }
                            }
                        }

                        if (k < footprintX && l < footprintY) {
                            if (GameWorld.GameState.map.IsTileAvailable (new IntVector2 (x + k, y + l), debug) == false) {
                                canPlaceHere = false;
                                if (debug) {
                                    Debug.Log("not available on map");
                                }
                            }
                        }

                        if (canPlaceHere) {
                            if (IsTileUsed (objectsList, x + k, y + l)) {
                                if (debug) {
                                    Debug.Log("used");
                                }
                                canPlaceHere = false;
                            }
                        }
                    }
                }

                if (canPlaceHere) {
                    if (debug) {
                        Debug.Log("can be placed");
                    }
                    return true;
                }
            }
        }

        if (debug) {
            Debug.Log("nope");
        }
        return false;
    }

    public bool IsTileUsed (BetterList<IsoObject> objectsList, int posX, int posY) {
        bool listHasTile = ListContainsTile(objectsList, posX, posY);
        if (!listHasTile) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike ListContainsTile, the size loops here use the raw float sizes, so a size of 2.5
    /// checks offsets 0, 1 and 2; positions are compared with Mathf.Approximately.
    /// </summary>
    public bool IsTileUsed(IsoObject isoObject, int posX, int posY) {
        if (Mathf.Approximately(isoObject.tilePositionX, posX) && Mathf.Approximately(isoObject.tilePositionY, posY)) {
            if (debug) {
                Debug.Log(isoObject, isoObject.gameObject);
            }
            return true;
        } else {
            if (isoObject.sizeX > 1 || isoObject.sizeY > 1) {
                for (int i = 0; i < isoObject.sizeX; i++) {
                    for (int j = 0; j < isoObject.sizeY; j++) {
                        if (Mathf.Approximately((isoObject.tilePositionX + i), posX) && Mathf.Approximately((isoObject.tilePositionY + j), posY)) {
                            if (debug) {
                                Debug.Log(isoObject, isoObject.gameObject);
                            }
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Tries the current facing first, then the others in a fixed order. A facing replaces the best
    /// so far only with strictly higher coverage and when it is valid at its new origin, so the
    /// current facing wins ties. If none qualifies, the click position is returned.
    /// </summary>
    void GetBestOriginForPlacement(KittyvilleBuilding building, BetterList<IsoObject> objectsList, int posX, int posY, out int newOriginX, out int newOriginY) {
        // sort orientations, current orientation first
        BetterList<MapFacing> orientations = new BetterList<MapFacing>();
        orientations.AddRange(new MapFacing[]{MapFacing.SouthWest, MapFacing.SouthEast,
            MapFacing.NorthWest, MapFacing.NorthEast});
        MapFacing prevFacing = building.GetFacing();
        orientations.Remove(prevFacing);
        orientations.Insert(0, prevFacing);

        int newx = 0;
        int newy = 0;
        int coverage = 0;
        int outX = posX;
        int outY = posY;
        for (int i = 0; i < orientations.size; i++) {
            MapFacing newFacing = orientations[i];
            if (building.DoesBuildingContainFacingDefinition(newFacing)) {
                Vector2 size = building.GetBuildingSizeFromFacing(newFacing);
                Vector2 footprint = building.GetBuildingFootprintFromFacing(newFacing);

                // Side effect: buildingSizeX/Y and validOrientationList are left as set by the
                // last facing tried, and later UpdateValidOrientationList calls read them.
                SetBuildingSize((int)footprint.x, (int)footprint.y);
                int newCoverage = GetBestOriginForPlacement(objectsList, posX, posY, (int)footprint.x, (int)footprint.y, (int)size.x, (int)size.y, out newx, out newy);
                if (newCoverage > coverage) {
                    UpdateValidOrientationList(newx, newy, building);
                    if (validOrientationList.Contains(newFacing)) {
                        coverage = newCoverage;
                        outX = newx;
                        outY = newy;
                    }
                }
            }
        }

        newOriginX = outX;
        newOriginY = outY;
    }

    /// <summary>
    /// Picks, among origins shifted back within the footprint, the closest one to the click whose
    /// footprint tiles are all map-available and buildable and whose size area misses
    /// buildingsList. Returns the footprint tile count for a hit, -1 when no origin fits, and 0 for
    /// a zero footprint.
    /// </summary>
    int GetBestOriginForPlacement(BetterList<IsoObject> objectsList, int posX, int posY, int footprintX, int footprintY, int sizeX, int sizeY, out int newOriginX, out int newOriginY) {
        newOriginX = posX;
        newOriginY = posY;

        if (footprintX == 0 || footprintY == 0) {
            return 0;
        }

        int x = posX;
        int y = posY;
        int maxCoveredTilesCount = -1;
        int bestX = posX;
        int bestY = posY;
        float shortestDistance = Mathf.Infinity;

        for (int i = 0; i < footprintX; i++) {
            for (int j = 0; j < footprintY; j++) {
                x = posX - i;
                y = posY - j;

                int coveredTilesCount = 0;
                bool canPlaceHere = true;

                // collect coverage
                for (int k = 0; k < footprintX && canPlaceHere != false; k++) {
                    for (int l = 0; l < footprintY && canPlaceHere != false; l++) {
                        if (GameWorld.GameState.map.IsTileAvailable (new IntVector2 (x + k, y + l), false) == true && IsValidBuildLocation(x + k, y + l)) {
                            coveredTilesCount++;
                        } else {
                            canPlaceHere = false;
                            continue;
                        }
                    }
                }

                // check for overlaping
                for (int k = 0; k < sizeX && canPlaceHere != false; k++) {
                    for (int l = 0; l < sizeY && canPlaceHere != false; l++) {
                        if (IsTileUsed(buildingsList, x + k, y + l)) {
                            canPlaceHere = false;
                            continue;
                        }
                    }
                }

                if (canPlaceHere) {
                    Vector2 current = new Vector2(posX, posY);
                    Vector2 newPos = new Vector2(x, y);
                    float distance = (current - newPos).sqrMagnitude;

                    // Example: footprint 2x2 at click (5, 5) gives squared distances 0, 1, 1 and 2
                    // for (5, 5), (5, 4), (4, 5) and (4, 4). If (5, 5) fails, (5, 4) wins, and (4,
                    // 5) at the same distance and coverage does not replace it.
                    if ((distance < shortestDistance && coveredTilesCount >= maxCoveredTilesCount) ||
                        (Mathf.Approximately(distance, shortestDistance) && coveredTilesCount > maxCoveredTilesCount)) {
                        
                        maxCoveredTilesCount = coveredTilesCount;
                        shortestDistance = distance;
                        bestX = x;
                        bestY = y;
                    }
                }
            }
        }

        newOriginX = bestX;
        newOriginY = bestY;
        return maxCoveredTilesCount;
    }

    /// <summary>
    /// Skips tiles already covered by an overlay in the given list, so a position listed twice gets
    /// one overlay. A tile gets an overlay only if the map reports it available, obstacle or
    /// blocked.
    /// </summary>
    void TryToCreateNewBlockedOverlayTile(BetterList<IsoObject> objectsList, int posX, int posY) {
        if (IsTileUsed(objectsList, posX, posY) == false) {
            if (GameWorld.GameState.map.IsTileAvailable(new IntVector2(posX, posY), false) || 
                GameWorld.GameState.map.IsObstacleTile(new IntVector2(posX, posY)) ||
                GameWorld.GameState.map.IsBlockedTile(new IntVector2(posX, posY))) {
                
                IsoObject isoObject = ObjectPool.Instantiate(overlayPrefab.gameObject, overlayPrefab.transform.position).GetComponent<IsoObject>();
                SceneToolbox.SetParent(isoObject.gameObject, this.gameObject, false);
                SceneToolbox.SetActive(isoObject.gameObject, true);

                isoObject.tilePositionX = posX;
                isoObject.tilePositionY = posY;
                isoObject.transform.localScale = new Vector3(0.95f, 0.95f, 1);

                blockedTilesList.Add(isoObject);
			}
		}
	}
    /// <summary>
    /// Replaces the whole ghost road with this single tile, shows the panel one unit below it with
    /// both buttons hidden, and pans the camera there.
    /// </summary>
    public void CreateRoadTileAtPosition(int tilePositionX, int tilePositionY) {
        roadBuilder.HideGhostRoad();
        roadBuilder.AddGhostRoadTile(new IntVector2(tilePositionX, tilePositionY));

        Vector3 localPosition = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen (new IntVector2(tilePositionX, tilePositionY)), 0);
        
		if (buildSettingsRT != null) {
            SceneToolbox.SetActive(buildSettingsRT.gameObject, true);
			
            Vector3 offset = new Vector3(0f, -1, 0);
            buildSettingsRT.transform.position = localPosition + offset;

            SceneToolbox.SetActive(buildSettingsRotateButton.gameObject, false);
            SceneToolbox.SetActive(buildSettingsNextRoadButton.gameObject, false);
		}

        DragCamera cam = isoCamera.GetComponent<DragCamera>();
        if (cam != null) {
            cam.MoveToPosition(localPosition, 2.5f);
        }
	}

	/// <summary>
	/// Resets the rotation and road choice for the new instance, creates it under housesParent and
	/// makes it currentBuilding before placing it; with no prefab chosen, SetBuilding falls back to
	/// the default house.
	/// </summary>
	private KittyvilleBuilding CreateBuildingAtPosition(int tilePositionX, int tilePositionY, bool inBuildMode) {
        if (currentPrefabPair == null) {
            SetBuilding(string.Empty);
        }

		currentRoadIndex = 0;
		orientationIndex = 0;
		GameObject kittyObject = Instantiate(currentPrefabPair.prefab.gameObject);

        SceneToolbox.SetParent(kittyObject, housesParent.gameObject, false);
        SceneToolbox.SetActive(kittyObject, true);

		KittyvilleBuilding building = kittyObject.GetComponent<KittyvilleBuilding>();
		currentBuilding = building;
		
		PlaceBuildingAtPosition(building, tilePositionX, tilePositionY, inBuildMode);

        return building;
	}

    /// <summary>
    /// Two passes: the best origin and the valid facings are computed once to choose a facing, then
    /// again with that facing first, before the origin is committed. In build mode it also builds a
    /// Building record at the origin, draws the ghost road and positions the panel and camera at
    /// the click.
    /// </summary>
    void PlaceBuildingAtPosition(KittyvilleBuilding kittyvilleBuilding, int tilePositionX, int tilePositionY, bool inBuildMode, bool changeToBest = true) {
        lastClickedPosition.x = tilePositionX;
        lastClickedPosition.y = tilePositionY;
        kittyvilleBuilding.IsoObject.tilePositionX = tilePositionX;
        kittyvilleBuilding.IsoObject.tilePositionY = tilePositionY;

        validOrientationList.Clear();

        int newOriginX = 0;
        int newOriginY = 0;
        // First pass, with the building provisionally at the clicked tile, just to settle
        // buildingSizeX/Y and the orientation lists.
        GetBestOriginForPlacement(kittyvilleBuilding, allIsoObjects, tilePositionX, tilePositionY, out newOriginX, out newOriginY);
        kittyvilleBuilding.IsoObject.tilePositionX = newOriginX;
        kittyvilleBuilding.IsoObject.tilePositionY = newOriginY;
        
        if (inBuildMode) {
            roadBuilder.HideGhostRoad();
        }

        UpdateValidOrientationList(tilePositionX, tilePositionY, kittyvilleBuilding);

        if (lockRotation) {
            validOrientationList.Clear();
			validOrientationList.Add(lockedFacing);
        }

        MapFacing startFacing = kittyvilleBuilding.GetFacing();
        Vector2 size = kittyvilleBuilding.GetBuildingSizeFromFacing(startFacing);
        bool sizeOne = size.x == 1 && size.y == 1;

        // For multi-tile buildings: when road-facing orientations exist and changeToBest is set,
        // it keeps the current facing if it is among them, otherwise takes the first one, then
        // finds it in the valid list (index 0 if absent). Otherwise it keeps the current facing if
        // valid, else the first.
        if (validOrientationList.size > 0 && sizeOne == false) {
            if (bestOrientationList.size > 0 && changeToBest != false) {
                int prevFacing = bestOrientationList.IndexOf(kittyvilleBuilding.GetFacing());
                prevFacing = Mathf.Max(prevFacing, 0);
                orientationIndex = validOrientationList.IndexOf(bestOrientationList[prevFacing]);
                orientationIndex = Mathf.Max(orientationIndex, 0);
                kittyvilleBuilding.UpdateFacing(validOrientationList[orientationIndex]);
            } else {
                orientationIndex = validOrientationList.IndexOf(kittyvilleBuilding.GetFacing());
		        orientationIndex = Mathf.Max(orientationIndex, 0);
                kittyvilleBuilding.UpdateFacing(validOrientationList[orientationIndex]);
            }
		} else {
            kittyvilleBuilding.UpdateFacing(MapFacing.SouthWest);
        }
        
        GetBestOriginForPlacement(kittyvilleBuilding, allIsoObjects, tilePositionX, tilePositionY, out newOriginX, out newOriginY);
        UpdateValidOrientationList(tilePositionX, tilePositionY, kittyvilleBuilding);
        kittyvilleBuilding.IsoObject.tilePositionX = newOriginX;
        kittyvilleBuilding.IsoObject.tilePositionY = newOriginY;
        kittyvilleBuilding.UpdateFacing(kittyvilleBuilding.GetFacing());
        kittyvilleBuilding.SetCharactersAtLocation(false);

        // Moving to a different origin invalidates the chosen road alternative.
        if (lastPlacedPosition != new IntVector2(newOriginX, newOriginY)) {
            currentRoadIndex = 0;
        }

        lastPlacedPosition = new IntVector2(newOriginX, newOriginY);

        int roadsCount = 0;
        if (inBuildMode) {
            roadBuilder.HideGhostRoad();
            // The road search starts from the map node closest to the kitty towers position and
            // ends at a temporary Building at the chosen origin; roadsCount receives the number of
            // alternatives and stays 0 outside build mode.
            Building kittyTowers = GameWorld.GameState.GetBuilding(LocationHelper.kittyTowers);
            Building heroBuilding = new Building();
            heroBuilding.position = new IntVector2(newOriginX, newOriginY);
            heroBuilding.footprintSize = (IntVector2)kittyvilleBuilding.GetBuildingFootprintFromFacing(kittyvilleBuilding.GetFacing());
            kittyvilleBuilding.building = heroBuilding;

            IntVector2 towersEntry = GameWorld.GameState.map.GetClosestAvailableMapNodeToPoint(kittyTowers.position, true);
            BetterList<IntVector2> path = GameWorld.GameState.map.GetPotentialRoadToBuilding(towersEntry, kittyvilleBuilding.building, currentRoadIndex, ref roadsCount);            
            for (int i = 0; i < path.size; i++) {
                roadBuilder.AddGhostRoadTile(path[i]);
            }
        }

        // For a 1x1 building, only road-facing orientations are offered; the index is clamped to
        // that list, and if it is empty the facing stays south-west.
        if (sizeOne){
            validOrientationList.Clear();
			UpdateValidOrientationList(tilePositionX, tilePositionY, kittyvilleBuilding);
            
	        validOrientationList.Clear();
			validOrientationList.AddRange(bestOrientationList);

			if (validOrientationList.Count > 0) {
				orientationIndex = Mathf.Clamp(orientationIndex, 0, validOrientationList.Count - 1);
			    kittyvilleBuilding.UpdateFacing(validOrientationList[orientationIndex]);
			} 
		}
        
		if (inBuildMode) {
			if (buildSettingsRT != null) {
                bool isValid = true;
                if (onValidateBuildPosition != null) {
                    isValid = onValidateBuildPosition(Mathf.RoundToInt(kittyvilleBuilding.IsoObject.tilePositionX),
                        Mathf.RoundToInt(kittyvilleBuilding.IsoObject.tilePositionY), kittyvilleBuilding.building.footprintSize);
                }
                if (!isValid) {
                    SceneToolbox.SetActive(buildSettingsRT.gameObject, false);
                } else {

		            SceneToolbox.SetActive(buildSettingsRT.gameObject, true);
		            Vector3 offset = new Vector3(0f, -1.5f, 0);
                    Vector3 localPosition = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(lastClickedPosition.x, lastClickedPosition.y, 0)), 0);
		            buildSettingsRT.transform.position = localPosition + offset;

                    // The rotate button appears only with more than one valid facing and no lock,
                    // and the next-road button only when the map reported more than one road.
                    SceneToolbox.SetActive(buildSettingsRotateButton.gameObject, validOrientationList.size > 1 && !lockRotation);
                    SceneToolbox.SetActive(buildSettingsNextRoadButton.gameObject, roadsCount > 1);
                }
			}

            DragCamera cam = isoCamera.GetComponent<DragCamera>();
            if (cam != null) {
                Vector3 localPosition = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(lastClickedPosition.x, lastClickedPosition.y, 0)), 0);
                cam.MoveToPosition(localPosition, 2.5f);
            }
		}
    }

    /// <summary>
    /// Checks the four edge neighbours against roadList, including tiles covered by multi-tile
    /// roads; diagonal roads do not count.
    /// </summary>
    public bool IsPositionNextToRoad(int tilePositionX, int tilePositionY) {
        if (ListContainsTile(roadBuilder.roadList, tilePositionX + 1, tilePositionY)) {
            return true;
        }
        if (ListContainsTile(roadBuilder.roadList, tilePositionX - 1, tilePositionY)) {
            return true;
        }
        if (ListContainsTile(roadBuilder.roadList, tilePositionX, tilePositionY + 1)) {
            return true;
        }
        if (ListContainsTile(roadBuilder.roadList, tilePositionX, tilePositionY - 1)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Number of road tiles tested along a side is the larger of buildingSizeX and buildingSizeY,
    /// e.g. 3 for a 3x2 footprint. South-west looks for a road at x-1 stepping along +y, south-east
    /// at y-1 stepping along +x, and the north facings test the opposite sides.
    /// </summary>
    void UpdateValidOrientationList(int tilePositionX, int tilePositionY, KittyvilleBuilding building) {        
        int adjacentRoadTiles = buildingSizeX <= buildingSizeY ? buildingSizeY : buildingSizeX;
        validOrientationList.Clear();
        fallbackOrientationList.Clear();
        bestOrientationList.Clear();

        CheckForValidOrientation (building, MapFacing.SouthWest, tilePositionX, tilePositionY, new Vector2(-1, 0),
            new Vector2(building.facingSW.sizeX, building.facingSW.sizeY), adjacentRoadTiles, new Vector2(0, 1));

        CheckForValidOrientation (building, MapFacing.SouthEast, tilePositionX, tilePositionY, new Vector2(0, -1), 
            new Vector2(building.facingSE.sizeX, building.facingSE.sizeY), adjacentRoadTiles, new Vector2(1, 0));

        // secondary orientations are fallbacks where facings can have more orientations that depend on their counterparts
        // from the matching primary orientation
        if (building.DoesBuildingContainFacingDefinition(MapFacing.NorthEast)) {
            CheckForValidOrientation (building, MapFacing.NorthEast, tilePositionX, tilePositionY, new Vector2(building.facingNE.sizeX, 0), 
            new Vector2(building.facingNE.sizeX, building.facingNE.sizeY), adjacentRoadTiles, new Vector2(0, 1));
        } else {
            CheckForValidOrientation (building, MapFacing.SouthWest, tilePositionX, tilePositionY, new Vector2(building.facingSW.sizeX, 0), 
            new Vector2(building.facingSW.sizeX, building.facingSW.sizeY), adjacentRoadTiles, new Vector2(0, 1));
        }

        if (building.DoesBuildingContainFacingDefinition(MapFacing.NorthWest)) {
            CheckForValidOrientation (building, MapFacing.NorthWest, tilePositionX, tilePositionY, new Vector2(0, building.facingNW.sizeY), 
            new Vector2(building.facingNW.sizeX, building.facingNW.sizeY), adjacentRoadTiles, new Vector2(1, 0));
        } else {
            CheckForValidOrientation (building, MapFacing.SouthEast, tilePositionX, tilePositionY, new Vector2(0, building.facingSE.sizeY), 
            new Vector2(building.facingSE.sizeX, building.facingSE.sizeY), adjacentRoadTiles, new Vector2(1, 0));
        }
    }

    /// <summary>
    /// A defined facing is valid when its size fits at the best origin near the click; it is also
    /// best when any tested side tile is a real or ghost road and the tiles stepping from the
    /// origin along the side are buildable. The Contains checks stop the fallback calls from adding
    /// a facing twice.
    /// </summary>
    void CheckForValidOrientation (KittyvilleBuilding building, MapFacing facing, int tilePositionX, int tilePositionY,
        Vector2 tileOffset, Vector2 size, int adjacentRoadTiles, Vector2 adjacentRoadFactor) {
        if (building.DoesBuildingContainFacingDefinition(facing)) {
            tempObectList.Clear();

            int originX = 0;
            int originY = 0;
            // The size is passed as both footprint and size; when nothing fits, the origin stays
            // at the click and the next check still tries shifted origins from there.
            GetBestOriginForPlacement(allIsoObjects, tilePositionX, tilePositionY, (int)size.x, (int)size.y, (int)size.x, (int)size.y, out originX, out originY);

            if (CanBuildingBePlacedHere (allIsoObjects, originX, originY, (int)size.x, (int)size.y)) {
                bool hasRoad = false;
                for (int i = 0; i < adjacentRoadTiles; i++) {
                    if (ListContainsTile(roadBuilder.roadList, (int)(originX + tileOffset.x) + (int)(i * adjacentRoadFactor.x),
                        (int)(originY + tileOffset.y) + (int)(i * adjacentRoadFactor.y)) ||
                        ListContainsTile(roadBuilder.ghostRoadList, (int)(originX + tileOffset.x) + (int)(i * adjacentRoadFactor.x),
                        (int)(originY + tileOffset.y) + (int)(i * adjacentRoadFactor.y))) {
                        hasRoad = true;
                    }
                }
                if (hasRoad) {
                    bool validFootprint = true;
                    // Starts at 1 because the origin tile itself was already checked through the
                    // placement test above.
                    for (int i = 1; i < adjacentRoadTiles; i++) {
                        int testPosX = originX + (int)(i * adjacentRoadFactor.x);
                        int testPosY = originY + (int)(i * adjacentRoadFactor.y);
                        if (!IsValidBuildLocation(testPosX, testPosY)) {
                            validFootprint = false;
                            break;
                        }
                    }
                    if (validFootprint) {
                        if (!bestOrientationList.Contains(facing)) {
                            bestOrientationList.Add(facing);
                        }
                    }
                }
                if (validOrientationList.Contains(facing) == false) {
                    validOrientationList.Add(facing);
                }
            }
        }
    }

    BetterList<IsoObject> tempObectList = new BetterList<IsoObject>();
    /// <summary>
    /// Tile positions are compared exactly with the ints. Multi-tile objects cover their rounded
    /// size, so a 2x2 object at (3, 3) matches x 3 to 4 and y 3 to 4.
    /// </summary>
    private bool ListContainsTile(BetterList<IsoObject> isoObjectList, int x, int y) {
        for (int i = 0; i < isoObjectList.size; i++) {
            IsoObject iso = isoObjectList[i];
            if (iso.tilePositionX == x && iso.tilePositionY == y) {
                if (debug) {
                    Debug.Log(iso, iso.gameObject);
                }
                return true;
            } else {
                if (iso.sizeX > 1 || iso.sizeY > 1) {
                    for (int j = 0; j < Mathf.Round(iso.sizeX); j++) {
                        for (int k = 0; k < Mathf.Round(iso.sizeY); k++) {
                            if ((iso.tilePositionX + j) == x && (iso.tilePositionY + k) == y) {
                                if (debug) {
                                    Debug.Log(iso, iso.gameObject);
                                }
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

	/// <summary>
	/// Returns the pooled overlays and empties both lists, so every tile counts as unbuildable
	/// until RebuildTiles runs with rebuildTiles set.
	/// </summary>
	public void DestroyOverlayTiles () {
        ObjectPool.ResetPool(overlayPrefab.gameObject);

        availableLocationList.Clear();
        blockedTilesList.Clear();
    }

    /// <summary>
    /// True only for positions that currently carry a blocked overlay, which is not the same as not
    /// being buildable.
    /// </summary>
    public bool IsInvalidBuildLocation(int x, int y) {
        for (int i = 0; i < blockedTilesList.size; i++) {
            if (blockedTilesList[i].tilePositionX == x && blockedTilesList[i].tilePositionY == y) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear scan of availableLocationList, which holds origins valid for the current prefab
    /// rather than merely free tiles.
    /// </summary>
    private bool IsValidBuildLocation(int x, int y) {
        for (int i = 0; i < availableLocationList.size; i++) {
            IntVector2 vec = availableLocationList[i];
            if (vec.x == x) {
                if (availableLocationList[i].y == y) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool CheckTileIsValid(IsoObject tileObject) {
        int validTilesInXAxis = 1;
        int validTilesInYAxis = 1;
        int minEntriesRequired = buildingSizeX <= buildingSizeY ? buildingSizeY : buildingSizeX;

        for (int i = 1; i < minEntriesRequired; i++) {
            if (IsValidBuildLocation((int)tileObject.tilePositionX + i, (int)tileObject.tilePositionY)) {
                validTilesInXAxis++;
            }
            if (IsValidBuildLocation((int)tileObject.tilePositionX - i, (int)tileObject.tilePositionY)) {
                validTilesInXAxis++;
            }
            if (IsValidBuildLocation((int)tileObject.tilePositionX, (int)tileObject.tilePositionY + i)) {
                validTilesInYAxis++;
            }
            if (IsValidBuildLocation((int)tileObject.tilePositionX, (int)tileObject.tilePositionY - i)) {
                validTilesInYAxis++;
            }
        }

        if (validTilesInXAxis >= minEntriesRequired || validTilesInYAxis >= minEntriesRequired) {
            return true;
        } else {
            return false;
        }
    }
    #endregion
}
