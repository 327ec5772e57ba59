/*
 * Runs the town map scene. It routes clicks on buildings, obstacles and tiles from the input
 * component into handlers that set the current building or obstacle in the shared game state and
 * ask the scene root to switch flow. It also moves and zooms the map camera, keeps location
 * indicators and house occupancy in step with the game clock's hour changes, and manages the
 * ambient, alert and panic sounds. Two fields carry state between calls. previousMapZoomSize is
 * saved when zooming into a location and restored by Populate. mapCameraViewportCenter is set from
 * a blocking UI panel and offsets every camera pan. Populate relies on Awake having already
 * fetched the sibling components.
 */
using UnityEngine;
using IsoTools;
using System;
using DarkTonic.MasterAudio;

public class KittyvilleController : MonoBehaviour
{
	public KittyvilleDayNightManager dayNightManager;
	
	/// <summary>
	/// Flashed briefly on the tapped tile on touchscreens before the shop opens for that tile.
	/// </summary>
	public IsoObject buildOverlay;
	/// <summary>
	/// Flashed briefly on touchscreens when the tapped tile is neither buildable nor a road.
	/// </summary>
	public IsoObject buildingBlockedOverlay;
	public IsoWorld isoWorld;
    public KittyvilleTraffic traffic;
	public Vector2 kittyTowersZoomOffset = Vector2.zero;
	/// <summary>
	/// Viewport point treated as the centre of the visible map. It is (0.5, 0.5) when no panel
	/// covers the screen and is recomputed by UpdateMapCameraCenterWithBlockingRT.
	/// </summary>
	private Vector3 mapCameraViewportCenter = new Vector3(0.5f, 0.5f);

	private KittyvilleInput input;
	private KittyvilleBuilder builder;
	private KittyvilleSceneRoot sceneRoot;

	private bool initialised;
	/// <summary>
	/// Zoom size to return to later. Zero means nothing is stored; it is cleared again after being
	/// restored.
	/// </summary>
	private float previousMapZoomSize;
    /// <summary>
    /// Handle to the ambient loop now playing, or null when none has been started or it was
    /// stopped.
    /// </summary>
    private PlaySoundResult ambientMapSound;
    /// <summary>
    /// Null means the panic loop is not playing, so the loop is started at most once until it is
    /// stopped.
    /// </summary>
    private PlaySoundResult panicAlarmSound;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first alert with any later time always plays.
    /// </summary>
    private DateTime lastAlertSFXDateTime;
    /// <summary>
    /// Blocks a second tap from starting another overlay fade and shop opening while one is still
    /// in progress.
    /// </summary>
    private bool isOpeningShop;

	void Awake()
	{
		// Input and builder must sit on the same GameObject as this controller.
		this.input = this.GetComponent<KittyvilleInput>();
		this.builder = this.GetComponent<KittyvilleBuilder>();

		// A scene root assigned beforehand is kept; otherwise the nearest one among the parents is
		// used.
		if(sceneRoot == null)
		{
			sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
		}
	}

	// Use this for initialization
	void Start()
	{
		GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
	}

	void OnDestroy()
	{
		GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
	}

	/// <summary>
	/// Removing before adding keeps exactly one subscription even if one already exists. The direct
	/// call then brings the map up to the current hour without waiting for the next change.
	/// </summary>
	public void UpdateWithGameTime(bool update)
	{
		if(update == true)
		{
			GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
			GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
			OnGameTimeHourChanged(GameWorld.GameTime.CurrentHour);
		}
		else
		{
			GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
		}
	}

	public void Populate(bool showIndicators)
	{
		// Handlers are reset and reassigned on every call. Builder setup and the first camera
		// placement run only once.
		input.ResetSelectionHandlers();
		input.BuildingSelected = OnBuildingSelected;
		input.ObstacleSelected = OnObstacleSelected;
		input.TileSelected = OnBuildableTileSelected;
		input.onTileHovered = OnTileHovered;

		if(initialised == false)
		{
			builder.Setup();
			SetupFromParameters();
			initialised = true;
		}

		if(showIndicators == true)
		{
			ShowHouseIndicators();
		}

		input.SetInputEnabled(true);
		// Restores any zoom saved by ZoomToLocation or SetupMapForKittyTowersUI before the map was
		// left.
		ReturnToPreviousZoomSize();

        StartMapAudio();
        RefreshBuildingsWithCharacters();
	}

	public void UpdateMapCameraCenterWithBlockingRT(RectTransform blockingRT)
	{
		if(blockingRT != null)
		{
			// The panel's rect corners are taken to world space, then to the canvas camera's
			// viewport, to learn which horizontal band it covers.
			Vector3 minPoint = blockingRT.localToWorldMatrix.MultiplyPoint(blockingRT.rect.min);
			Vector3 maxPoint = blockingRT.localToWorldMatrix.MultiplyPoint(blockingRT.rect.max);

			Camera camera = blockingRT.GetComponentInParent<Canvas>().worldCamera;

			Vector3 minViewportPoint = camera.WorldToViewportPoint(minPoint);
			Vector3 maxViewportPoint = camera.WorldToViewportPoint(maxPoint);
			float viewportLeft = 0f;
			float viewportRight = 1f;
			// A panel whose right edge lies left of 95% of the width is treated as covering the
			// left side; otherwise it is treated as covering the right side.
			if(maxViewportPoint.x < 0.95f)
			{
				viewportLeft = maxViewportPoint.x;
				// Example: a panel ending at 0.3 gives left 0.3 and right 1.
				viewportRight = 1.0f;
			}
			else
			{
				// Example: a right-hand panel starting at 0.6 gives left 0 and right 0.6.
				viewportRight = minViewportPoint.x;
			}

			// Example: left 0.3 and right 1 give a centre x of 0.65; with no panel the centre is
			// 0.5.
			mapCameraViewportCenter = new Vector3((viewportRight + viewportLeft) / 2f, 0.5f);		
			
			// Camera input also receives the visible band, so dragging limits match the uncovered
			// area.
			input.cameraInput.viewportLeft = viewportLeft;
			input.cameraInput.viewportRight = viewportRight;	
		}
		else
		{
			mapCameraViewportCenter = new Vector3(0.5f, 0.5f);
			input.cameraInput.viewportLeft = 0f;
			input.cameraInput.viewportRight = 1f;
		}
	}

	public void ReturnToPreviousZoomSize()
	{
		// Zero is the "nothing saved" marker, so restoring happens at most once per saved size.
		if(previousMapZoomSize != 0f)
		{
			ZoomCamera zoomCam = input.dragCamera.GetComponent<ZoomCamera>();
			zoomCam.ZoomToSize(previousMapZoomSize);
			previousMapZoomSize = 0f;
		}
	}

	public void ShowHouseIndicators()
	{
		// An indicator is added for each tracked building that has a map object, anchored at its
		// UI transform when it has one.
		for(int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
		{
			KittyvilleBuilding map_building = builder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.kittyvilleBuildings[i]);
			if(map_building != null)
			{
				Vector3 position = map_building.transform.position;
				if(map_building.uiTransform != null)
				{
					position =  map_building.uiTransform.position;
				}
				sceneRoot.mapOverlay.AddLocationIndicator(position, map_building.building);
			}
		}

		sceneRoot.mapOverlay.ReorderLocationIndicators();
	}

	public void RefreshMapIndicators()
	{
		// Existing indicators are hidden first, then rebuilt from the current building list.
		if(sceneRoot.mapOverlay.AreIndicatorsShowing() == true)
		{
			sceneRoot.mapOverlay.HideIndicators();
		}
		ShowHouseIndicators();
	}
	
	public void PanCameraToLocation(KittyvilleBuilding kittyvilleBuilding, bool screenCenter = false )
	{
		Vector3 position = kittyvilleBuilding.transform.position;
		if(kittyvilleBuilding.uiTransform != null)
		{
			position = kittyvilleBuilding.uiTransform.position;
		}
		sceneRoot.mapOverlay.ShowLocationPopup(position, kittyvilleBuilding);

		// The offset is the world distance between the true screen centre and the visible map
		// centre. Adding it puts the target in the uncovered part of the screen. Example: with a
		// map centre x of 0.65, the offset points left, so the building appears at 0.65 of the
		// width.
		Vector3 screenViewCameraCenter = input.dragCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5f, 0.5f));

		Vector3 mapCameraCenter = input.dragCamera.GetComponent<Camera>().ViewportToWorldPoint(mapCameraViewportCenter);

		Vector3 cameraCenterOffset =  screenViewCameraCenter - mapCameraCenter;

		if(screenCenter)
		{
			// Centre of the isometric footprint (position plus half its size), taken to screen
			// space and then to world space through this transform. The offset is zeroed so the
			// building lands in the exact screen centre.
			Vector3 kittyvillBuildingCenter = IsoUtils.Vec3FromVec2(isoWorld.IsoToScreen(kittyvilleBuilding.IsoObject.position + (kittyvilleBuilding.IsoObject.size*0.5f)));
			position = this.transform.TransformPoint(kittyvillBuildingCenter);
			cameraCenterOffset = Vector3.zero;
		}
		else
		{
			// Lifting the target by 40% of the popup's height leaves room for the popup above the
			// building.
			cameraCenterOffset += Vector3.up*sceneRoot.mapOverlay.uiLocationPopup.size.y * 0.4f;
		}

		// The camera move waits one frame, after the popup has been shown.
		CoroutineUtils.OnNextFrameCoroutine(() => MoveCameraToPosition(position + cameraCenterOffset));
	}
	
	/// <summary>
	/// With the headquarters present, the map is centred and zoomed in while the screen fades to
	/// black. The fader's completion event then runs ShowKittyTowersUI, which fades back in and
	/// switches flow. Without it, the flow switches at once.
	/// </summary>
	public void SetupMapForKittyTowersUI()
	{
        MasterAudio.PlaySoundAndForget("map_kitty_towers_select");
        MasterAudio.PlaySoundAndForget("gui_transition_to_scene");

		KittyvilleBuilding kitty_towers = builder.GetKittyTowersBuilding();
		
		if(kitty_towers != null)
		{
			ZoomCamera zoomCam = input.dragCamera.GetComponent<ZoomCamera>();
			input.dragCamera.MoveToCenterOfMap(7.5f, input.zoomCamera.minZoomSize);

			// The larger zoom is kept, so returning restores the widest view seen before zooming
			// in.
			if(zoomCam.ZoomSize > previousMapZoomSize)
			{
				previousMapZoomSize = zoomCam.ZoomSize;
			}

			// The fader starts fully transparent and, after 0.1 seconds, fades to opaque over 0.25
			// seconds.
			Top.Instance.fader.SetColor(new Color(0f, 0f, 0f, 0f));
			Top.Instance.fader.onFadeComplete += ShowKittyTowersUI;
			CoroutineUtils.AfterRealSecondsCoroutine( 0.1f, (()=>{
				Top.Instance.fader.Fade(1f, 0.25f);
			}));

			zoomCam.ZoomToMin();

			this.sceneRoot.PreFlowChange();
		}
		else
		{
			this.sceneRoot.Flow(KittyvilleSceneFlow.KittyTowers);
		}
	}

	public void ZoomToLocation(Action onZoomComplete = null)
	{
		// Works from the current building in game state. If it has no map object, nothing happens
		// and onZoomComplete is never attached.
		KittyvilleBuilding specified_building = builder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.currentBuilding);
		
		if(specified_building != null)
		{
			ZoomCamera zoomCam = input.dragCamera.GetComponent<ZoomCamera>();
			
			if(zoomCam.ZoomSize > previousMapZoomSize)
			{
				previousMapZoomSize = zoomCam.ZoomSize;
			}
			
			zoomCam.ZoomToMin();
			// The callback is added to the zoom event and is not removed in this method.
			zoomCam.onZoomCompleted += onZoomComplete;
			
			// Zero alpha sets the fader's colour without making it visible yet.
			Top.Instance.fader.SetColor(new Color(0.95f, 0.467f, 0.85f, 0f));

			this.sceneRoot.PreFlowChange();
		}
	}

	public void SaveParameters()
	{
		KittyvilleSaveParameters kittyville_params = GameWorld.GameState.kittyvilleParameters;
		// Camera position and game time are written into the shared saved parameters object.
		kittyville_params.mapPosition = input.dragCamera.transform.position;
		kittyville_params.gameTimeWhenLastVisited = GameWorld.GameTime.CurrentDateTime;
	}
	
	public void SelectBuilding(Building building)
	{
		KittyvilleBuilding kittyvilleBuilding = builder.FindKittyvilleBuildingForBuilding(building);
		if(kittyvilleBuilding != null)
		{
			// Goes through the click handler, so the same clock and timeline rules apply as for a
			// direct click.
			OnBuildingSelected(kittyvilleBuilding.gameObject);
		}
	}
		
	/// <summary>
	/// Determine if the current clock state permits clicking or not.
	/// When skipping time, the user first needs to press the clock to end the skip.
	/// If the social timeline is open, the user can close that.
	/// If none of the above are true, don't allow clicking.
	/// </summary>
	/// <returns><c>true</c>, if clicking is allowed, <c>false</c> otherwise.</returns>
	private bool IsAllowedToClick()
	{
		if (!sceneRoot.gameSimulationController.IsPaused && 
			!sceneRoot.gameSimulationController.isAdvancing && 
			!sceneRoot.uiKittyvilleOverlay.socialTimeline.isOpen)
		{
			return true;
		}

		// A blocked click is used up by one action in this order: close the timeline, end a time
		// skip through the clock's play button, or play the rejection sound.
		if (sceneRoot.uiKittyvilleOverlay.socialTimeline.isOpen)
		{
			sceneRoot.uiKittyvilleOverlay.socialTimeline.Close();
		}
		else if (sceneRoot.gameSimulationController.isAdvancing)
		{
			sceneRoot.uiKittyvilleOverlay.gameClock.PlayButtonPressed();
		}
		else
		{
			MasterAudio.PlaySoundAndForget("gui_iscorrect_no", 0.25f);
		}

		return false;
	}

	private void OnObstacleSelected(GameObject selectedGO)
	{
		if (!IsAllowedToClick())
		{
			return;
		}
		
		IsoObject obstacle = selectedGO.GetComponent<IsoObject>();
		if(obstacle != null)
		{
			// A tile whose obstacle is missing or out of bounds is treated as a click on empty
			// space.
			GameMap.Obstacle kitty_obstacle = GameWorld.GameState.map.GetObstacleAtPosition(obstacle.tilePositionXY);

			if(kitty_obstacle != null && GameWorld.GameState.map.IsPositionInBounds(kitty_obstacle.position))
			{
				KittyvilleObstacle kv_obstacle = selectedGO.GetComponent<KittyvilleObstacle>();
				
				// Flags from the scene object are copied onto the game-state obstacle before the
				// flow switch, so the next screen reads them from game state.
				kitty_obstacle.isBuilding    = kv_obstacle.isBuilding;
				kitty_obstacle.POIKey        = kv_obstacle.POIKey;
				kitty_obstacle.houseKey      = kv_obstacle.houseKey;
				kitty_obstacle.facing        = kv_obstacle.facing;
				
				GameWorld.GameState.currentBuilding = null;
				GameWorld.GameState.currentObstacle = kitty_obstacle;
				
				if(kitty_obstacle.isBuilding)
				{
					sceneRoot.Flow(KittyvilleSceneFlow.AbandonedBuilding);
				}
				else
				{
					sceneRoot.Flow(KittyvilleSceneFlow.DemolishBuilding);
				}
			}
			else
			{
				if(input.onEmptySpaceClicked != null)
				{
					input.onEmptySpaceClicked();
				}
				
				sceneRoot.mapOverlay.HideRoadPopup();
				
				MasterAudio.PlaySoundAndForget("gui_iscorrect_no", 0.25f);
			}
		}
	}

	private void OnBuildingSelected(GameObject selectedGO)
	{
		KittyvilleBuilding selectedBuilding = selectedGO.GetComponent<KittyvilleBuilding>(); 
		// This call also performs its side effect, such as pressing play. A building other than
		// the headquarters still opens when the timeline is closed. Example: while time is
		// advancing, play is pressed, false comes back, and a house still opens.
		var clockState = IsAllowedToClick();
		if (clockState || (!sceneRoot.uiKittyvilleOverlay.socialTimeline.isOpen && 
		                       selectedBuilding.building.buildingType != BuildingType.KittyHQ))
		{
			if(selectedBuilding != null)
			{
				OpenBuildingIndicator(selectedBuilding);
			}
		}
	}

	public void OpenBuildingIndicator(KittyvilleBuilding kittyvilleBuilding )
	{
		if( kittyvilleBuilding == null )
		{
			return;
		}
		
		// Selecting a building makes its couple and the building current and clears any obstacle.
		GameWorld.GameState.currentCouple = kittyvilleBuilding.building.couple;
		GameWorld.GameState.currentBuilding = kittyvilleBuilding.building;
		GameWorld.GameState.currentObstacle = null;
		
		//If its the KittyHQ we open up the kitty towers ui in the next condition
		bool isKittTowerBuilding = false;
		if (kittyvilleBuilding.building.buildingType == BuildingType.KittyHQ)
		{
		}

		if( kittyvilleBuilding.building.buildingType != BuildingType.KittyHQ || isKittTowerBuilding )
		{
			Vector3 position = kittyvilleBuilding.transform.position;
			if(kittyvilleBuilding.uiTransform != null)
			{
				position = kittyvilleBuilding.uiTransform.position;
			}
			sceneRoot.mapOverlay.ShowLocationPopup(position, kittyvilleBuilding);

			// A fixed 0.65 is used here instead of the screen centre. With no panel the offset
			// points right, so the building ends up near 0.35 of the width.
			Vector3 screenViewCameraCenter = input.dragCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.65f, 0.5f));

			Vector3 mapCameraCenter = input.dragCamera.GetComponent<Camera>().ViewportToWorldPoint(mapCameraViewportCenter);

			Vector3 cameraCenterOffset =  screenViewCameraCenter - mapCameraCenter;

			CoroutineUtils.OnNextFrameCoroutine(() => MoveCameraToPosition(position + cameraCenterOffset + Vector3.up*sceneRoot.mapOverlay.uiLocationPopup.size.y * 0.4f));

			// pause clock when we select a building
			sceneRoot.gameSimulationController.StopAdvancing();
			// After time advancing is stopped, the clock is paused through the simulation
			// controller.
			sceneRoot.gameSimulationController.PauseTimeThenContinue();
            MasterAudio.PlaySoundAndForget("map_select_location");
		}
        else if( kittyvilleBuilding.building.buildingType == BuildingType.KittyHQ )
		{	
			// The headquarters opens its own flow instead of a location popup.
			sceneRoot.Flow(KittyvilleSceneFlow.SetupForKittyTowers);
		}
	}
	
	private void FadeInOverlay(IsoObject overlay, int x, int y, System.Action onComplete)
	{
		// The overlay is placed on the tile and starts fully transparent.
		SceneToolbox.SetActive(overlay.gameObject, true);
		overlay.tilePositionX = x;
		overlay.tilePositionY = y;
		
		SpriteRenderer overlay_sr = overlay.GetComponent<SpriteRenderer>();
		Color overlaySpriteColor = overlay_sr.color;
		overlaySpriteColor.a = 0f;
		overlay_sr.color = overlaySpriteColor;
		
		// The overlay fades up over 0.2 seconds and back once, then deactivates. Only after that
		// does onComplete run, so the shop opens after the flash ends.
		LeanTween.alpha(overlay.gameObject, 1f, 0.2f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1).setOnComplete( (object o)=>{
			SceneToolbox.SetActive(overlay.gameObject, false);
			
			if( onComplete != null )
			{
				onComplete();
			}
		} );
	}
	
	private void OnBuildableTileSelected(int x, int y, bool buildable)
	{
		if (!IsAllowedToClick())
		{
			return;
		}
		
		// Both popups close on any allowed tile click, even when building is not permitted.
		sceneRoot.mapOverlay.HideLocationPopup();
		sceneRoot.mapOverlay.HideRoadPopup();

		if ( sceneRoot.CanBuild && GameWorld.GameView.canClickMapToBuild )
		{
			if (buildable)
			{
				// Touchscreens show a confirming flash first, while the mouse opens the shop at
				// once.
				if(input.cameraInput.UsingTouchscreen)
				{
					if( !isOpeningShop )
					{
						isOpeningShop = true;
						
						FadeInOverlay(buildOverlay, x, y, ()=>{
							sceneRoot.BuildLocationSet = true;
							sceneRoot.BuildLocation = new Vector2(x, y);
							
							sceneRoot.Flow(KittyvilleSceneFlow.Shop);
							
							// The guard is cleared only inside the callback, so taps during the
							// flash are ignored.
							isOpeningShop = false;
						});
					}
				}
				else
				{
					sceneRoot.BuildLocationSet = true;
					sceneRoot.BuildLocation = new Vector2(x, y);

					sceneRoot.Flow(KittyvilleSceneFlow.Shop);
				}
			}
			else
			{
				IntVector2 cell_pos = new IntVector2(x, y);
				
				if(GameWorld.GameState.map.IsPositionInBounds(cell_pos) && GameWorld.GameState.map.IsRoadTile(cell_pos))
				{
					// The road popup sits one unit above the tile's screen position, with z set to
					// zero.
					Vector3 roadPopPosition = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(cell_pos), 0f) + Vector3.up;
					sceneRoot.mapOverlay.ShowRoadPopup(roadPopPosition, cell_pos);
					MasterAudio.PlaySoundAndForget("map_select_location");
					// Unlike a building selection, a road click only stops time advancing and does
					// not pause the clock.
					sceneRoot.gameSimulationController.StopAdvancing();
				}
				else if(input.cameraInput.UsingTouchscreen)
				{
					FadeInOverlay(buildingBlockedOverlay, x, y, null);
				}
				else
				{
					MasterAudio.PlaySoundAndForget("gui_iscorrect_no", 0.25f);
				}
			}
		}
	}
	
	private void OnTileHovered(int x, int y, bool buildable, bool shouldDisplay)
	{
	}

	public void MoveCameraToPosition(Vector3 position)
	{
		input.dragCamera.MoveToPosition(position);
	}
	
	public Vector3 GetCameraPosition()
	{
		return input.dragCamera.transform.position;
	}

	private void ShowKittyTowersUI()
	{
		// Reverses the fade started in SetupMapForKittyTowersUI.
		Top.Instance.fader.Fade(0f, 0.25f);
		Top.Instance.fader.onFadeComplete -= ShowKittyTowersUI;			
		
		ZoomCamera zoomCam = input.dragCamera.GetComponent<ZoomCamera>();
		// Removing a handler that was never added has no effect, so both events can be cleared
		// safely.
		zoomCam.onZoomCompleted -= ShowKittyTowersUI;			
		
		input.dragCamera.FinishedMovingToPositionDelegate = null;

		sceneRoot.Flow(KittyvilleSceneFlow.KittyTowers);
	}

	private void SetupFromParameters()
	{
		// On the first populate only, the camera starts centred on the map at the maximum zoom
		// size.
		input.dragCamera.MoveToCenterOfMap(10000f, input.zoomCamera.maxZoomSize);
	}
	
	private void OnGameTimeHourChanged(int hour)
	{
		// Car movement runs before indicators and occupancy are refreshed.
		ShowCharactersMovingToNewLocations(hour);
		
		RefreshMapIndicators();

        // The previous hour's day or night state, compared with the current one, finds the
        // boundary for swapping loops.
        bool oldHourIsNight = LocationHelper.IsNightTime(hour - 1);
        bool curHourIsNight = LocationHelper.IsNightTime(hour);
	    RefreshBuildingsWithCharacters();
        
        // Loops swap only after map audio has started and while it is not raining, so the rain
        // loop is not replaced.
        if (ambientMapSound != null && !GameWorld.GameState.isRaining)
        {
            if (!oldHourIsNight && curHourIsNight == true)
            {
                ambientMapSound.ActingVariation.Stop();
                ambientMapSound = MasterAudio.PlaySound("amb_map_nighttime_loop");
            }
            else if (oldHourIsNight == true && !curHourIsNight)
            {
                ambientMapSound.ActingVariation.Stop();
                ambientMapSound = MasterAudio.PlaySound("amb_map_daytime_loop");
            }
        }
	}
	
	private void ShowCharactersMovingToNewLocations(int hour)
	{
		for(int i = 0; i < GameWorld.GameState.couples.size; i++)
		{
			ShowCharacterMovingToNewLocation(GameWorld.GameState.couples[i].character1, hour);
			ShowCharacterMovingToNewLocation(GameWorld.GameState.couples[i].character2, hour);
		}
	}
	
	private void ShowCharacterMovingToNewLocation(Character character, int hour)
	{
		// Compares where the character was last hour with where they are now. A car is shown only
		// when the location key changed.
		ScheduleActivity lastTimeActivity = character.schedule.Today.GetScheduleActivityForHour(hour-1);

		// At hour 0 today has no hour -1, so yesterday's hour 23 is used instead.
		if(lastTimeActivity == null && (hour-1) < 0)
		{
			lastTimeActivity = character.schedule.Yesterday.GetScheduleActivityForHour(23);
		}

		ScheduleActivity currentTimeActivity = character.schedule.Today.GetScheduleActivityForHour (hour);
		
		if(lastTimeActivity == null)
		{
			// Logs the error and skips the move, so one bad schedule does not stop the other
			// characters.
			Debug.LogError( "Activity for " + character.GetDisplayName() + " is null at "+(hour-1) + ". Please Investigate!" );
		}
		else if(ToolBox.StringCompare(lastTimeActivity.location, currentTimeActivity.location) == false)
		{
			Building lastLocation = LocationHelper.GetLocationFromTownKey(lastTimeActivity.location);
			Building currentLocation = LocationHelper.GetLocationFromTownKey(currentTimeActivity.location);
			
			ShowCharacterMovingBetweenBuildings(character, lastLocation, currentLocation);
		}
	}
	
	public void ShowCharacterMovingBetweenBuildings( Character character, Building building, Building nextBuilding)
	{
		IntVector2 oldPosition = building.position;
		IntVector2 newPosition = nextBuilding.position;
		
		bool fromOutside = false;
		bool toOutside = false;
		
		// Town buildings use their first neighbouring road tile as the endpoint. The out-of-town
		// location keeps its building position and sets the matching outside flag.
		BetterList<IntVector2> nextRoadTiles = GameWorld.GameState.map.GetRoadTilesNextToBuilding(building);
		
		if(!ToolBox.StringCompare(building.townKey, LocationHelper.outOfTownLocationKey))
		{
			if(nextRoadTiles.size > 0)
			{
				oldPosition = nextRoadTiles[0];
			}
		}
		else
		{
			fromOutside = true;
		}
		
		if(!ToolBox.StringCompare(nextBuilding.townKey, LocationHelper.outOfTownLocationKey))
		{
			nextRoadTiles = GameWorld.GameState.map.GetRoadTilesNextToBuilding(nextBuilding);
			if(nextRoadTiles.size > 0)
			{
				newPosition = nextRoadTiles[0];
			}
		}
		else
		{
			toOutside = true;
		}
		
		// A squared distance of 0.25 or less (0.5 units) means the same spot. Example: both
		// buildings share one road tile, giving 0, so no car is sent.
		if((oldPosition-newPosition).sqrMagnitude > 0.25f)
		{
		    traffic.MoveCharacterCarBetweenPoints(character.GetCharacterID(), oldPosition, newPosition, fromOutside, toOutside);
		}
	}
	
	private void RefreshBuildingsWithCharacters()
	{
		for(int i = 0; i < GameWorld.GameState.map.buildings.size; i++)
		{
			Building map_building = GameWorld.GameState.map.buildings[i];
			
			if (LocationHelper.IsLocationAHouse(map_building.townKey))
			{
				if(map_building.couple != null)
				{
					// The second character is checked only if the first is not home. If neither
					// is, the null call marks the house empty.
					if(!RefreshBuildingWithCharacters(map_building, map_building.couple.character1) && !RefreshBuildingWithCharacters(map_building, map_building.couple.character2))
					{
						RefreshBuildingWithCharacters(map_building, null);
					}
				}
				else
				{
					RefreshBuildingWithCharacters(map_building, null);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns whether someone is home and marks the building occupied if so. Only a null character
	/// clears the mark, so a false result for one character leaves the state for the caller to
	/// settle.
	/// </summary>
	private bool RefreshBuildingWithCharacters(Building building, Character character)
	{
		bool isCharacterHere = false;
		
		if(character != null)
		{
		    ScheduleActivity currentTimeActivity = character.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
			if (currentTimeActivity != null && currentTimeActivity.IsLocationAtHome())
			{
				isCharacterHere = true;
			}
			
			currentTimeActivity = building.couple.character2.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
			if (currentTimeActivity != null && currentTimeActivity.IsLocationAtHome())
			{
				isCharacterHere = true;
			}
		}
		
		KittyvilleBuilding kittyvilleBuilding = builder.FindKittyvilleBuildingForBuilding(building);
		
		if(kittyvilleBuilding != null)
		{
			if(isCharacterHere)
			{
				kittyvilleBuilding.SetCharactersAtLocation(true);
			}
			else if(character == null)
			{
				kittyvilleBuilding.SetCharactersAtLocation(false);
			}
		}

		return isCharacterHere;
	}
    
    public void StartMapAudio()
    {
        // A new loop starts only when none is playing and the clock is not skipping time. Rain
        // takes priority over night and day.
        if (this.ambientMapSound == null || !this.ambientMapSound.ActingVariation.IsPlaying)
        {
            if(this.sceneRoot.uiKittyvilleOverlay.gameClock.isSkippingTime == false)
            {
                if (GameWorld.GameState.isRaining)
                {
                    this.ambientMapSound = MasterAudio.PlaySound("amb_map_rain_loop");
                }
                else if (LocationHelper.IsNightTime())
                {
                    this.ambientMapSound = MasterAudio.PlaySound("amb_map_nighttime_loop");
                }
                else
                {
                    this.ambientMapSound = MasterAudio.PlaySound("amb_map_daytime_loop");
                }
            }
        }
    }
    
    public void StopMapAudio()
    {
        if (this.ambientMapSound != null)
        {
            this.ambientMapSound.ActingVariation.Stop();
            // Clearing the handle lets the next StartMapAudio call begin a fresh loop.
            this.ambientMapSound = null;
        }
    }

    public void PlayEventAlertSFX(bool isMajorAlert, DateTime dateTime)
    {
        // Only an alert dated later than the last one that played makes a sound. Example: two
        // alerts for the same time give one sound.
        if (dateTime > this.lastAlertSFXDateTime)
        {
            if (isMajorAlert)
            {
                MasterAudio.PlaySoundAndForget("ui_clock_major_event");
            }
            else
            {
                MasterAudio.PlaySoundAndForget("ui_clock_minor_event");
            }

            this.lastAlertSFXDateTime = dateTime;
        }
    }

    public void PlayOrStopPanicAlarm(bool isPaused)
    {
        bool playAlarm = false;
        // The alarm plays only with pending player events, the main map flow showing, no cars
        // moving, no kitty message open and the game not paused.
        if (GameWorld.GameState.gameSimulation.playerEventList.Count > 0
            && this.sceneRoot.CurrentScreenFlow == KittyvilleSceneFlow.Kittyville
            && !this.traffic.areCarsMoving
            && !Top.Instance.IsKittyMessageOpen() && !isPaused)
        {
            playAlarm = true;
        }

        // The handle check means repeated calls neither restart a playing loop nor stop one that
        // is already stopped.
        if (playAlarm && this.panicAlarmSound == null)
        {
            this.panicAlarmSound = MasterAudio.PlaySound("map_panic_loop");
        }
        else if (!playAlarm && this.panicAlarmSound != null)
        {
            this.panicAlarmSound.ActingVariation.Stop();
            this.panicAlarmSound = null;
        }
    }
}
