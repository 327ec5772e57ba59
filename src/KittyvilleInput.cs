/*
 * Turns camera input into map events. While the map accepts building clicks, each frame reports
 * the tile under the pointer and whether it can be built on. A click on empty space becomes a tile
 * selection followed by onEmptySpaceClicked. Building and obstacle selections come in through
 * public methods and are passed on only while input is enabled. cameraInput and a
 * KittyvilleBuilder on the same object are needed from Awake on.
 */
using UnityEngine;

public class KittyvilleInput : MonoBehaviour
{
    public delegate void KittyvilleTileSelectedHandler(int x, int y, bool buildable);
    public delegate void KittyvilleObjectSelectedHandler(GameObject selectedGO);

    public KittyvilleTileSelectedHandler TileSelected;
    public KittyvilleObjectSelectedHandler BuildingSelected;
    public KittyvilleObjectSelectedHandler ObstacleSelected;
    public System.Action onEmptySpaceClicked;
    public System.Action<int,int,bool, bool> onTileHovered;

    public SceneInput cameraInput;
    public DragCamera dragCamera;
    public ZoomCamera zoomCamera;

    KittyvilleBuilder builder;

    bool inputEnabled = true;
    bool wasUsingTouchscreen = false;

    private void Awake()
    {
        if(dragCamera == null)
        {
            dragCamera = cameraInput.GetComponent<DragCamera>();
        }

        // zoomCamera is always taken from cameraInput, overwriting any inspector value; dragCamera
        // is filled in only when empty.
        zoomCamera = cameraInput.GetComponent<ZoomCamera>();
        // Removed again in OnDestroy so cameraInput stops calling this component after it is gone.
        cameraInput.onClickedOnEmptySpace += OnClickedOnEmptySpace;

        builder = GetComponent<KittyvilleBuilder>();
    }

    private void OnDestroy()
    {
        cameraInput.onClickedOnEmptySpace -= OnClickedOnEmptySpace;
    }

    private void Update()
    {
        if(GameWorld.GameView.canClickMapToBuild)
        {
            Vector3 tilePos = builder.buildArea.isoWorld.MouseIsoTilePosition(cameraInput.Camera);
            bool isBuildable = builder.IsBuildableTile(tilePos);

            // do this weird usingTouchscreen bit since you can't know where you're hovering in any way when touching so need to trigger on just the down
            if(!cameraInput.UsingTouchscreen)
            {
                if (onTileHovered != null)
                    onTileHovered((int)tilePos.x, (int)tilePos.y, isBuildable, !cameraInput.IsPointerOverUI() && !cameraInput.isDragging);
            }
            else if(!wasUsingTouchscreen && cameraInput.UsingTouchscreen)
            {
                if (onTileHovered != null)
                    onTileHovered((int)tilePos.x, (int)tilePos.y, isBuildable, false);
            }    
        }

        // This runs every frame, even when map clicks are off, so the touch edge is always
        // measured against the previous frame.
        wasUsingTouchscreen = cameraInput.UsingTouchscreen;
    }

    private void OnClickedOnEmptySpace()
    {
        Vector3 tilePos = builder.buildArea.isoWorld.MouseIsoTilePosition(cameraInput.Camera);

        if(TileSelected != null)
        {
            TileSelected((int)tilePos.x, (int)tilePos.y, builder.IsBuildableTile(tilePos));
        }

        if(onEmptySpaceClicked != null)
        {
            onEmptySpaceClicked();
        }
    }

    public void OnBuildingSelected(GameObject buildingGO)
    {
        if(inputEnabled && BuildingSelected != null)
        {
            BuildingSelected(buildingGO);
        }
    }

    public void OnObstacleSelected(GameObject obstacleGO)
    {
        if (inputEnabled && ObstacleSelected != null)
        {
            ObstacleSelected(obstacleGO);
        }
    }

    public void SetInputEnabled(bool enabled)
    {
        inputEnabled = enabled;
        cameraInput.enabled = enabled;
    }

    public void ResetSelectionHandlers()
    {
        // Only the three selection delegates are cleared; onEmptySpaceClicked and onTileHovered
        // keep their subscribers.
        TileSelected = null;
        BuildingSelected = null;
        ObstacleSelected = null;
    }
}
