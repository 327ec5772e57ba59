/*
 * Builds a test isometric town layout and lets clicks add more buildings. On Start the camera zoom
 * is set to the middle of its range and the build area is hidden. If a builder is assigned, the
 * code places an HQ, a road stub, an edge building with its own road, a road joining the two, and
 * one place of interest. PlaceBuilding creates the view building, registers its definition with
 * the game state and adds it to the builder. Each road is recorded in the game map and also passed
 * to the builder. CreateRoadToBuilding links any building to the HQ, so it depends on
 * InitBuildings having placed the HQ.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using IsoTools;

public class TileTesting : MonoBehaviour
{
    /// <summary>
    /// Bounds for the orthographic size; Start uses their midpoint.
    /// </summary>
    private const float minOrtho = 3.2f;
    private const float maxOrtho = 9.6f;

    public KittyvilleBuildArea buildArea;
    public KittyvilleBuilder kittyvilleBuilder;

    public Camera mainCamera;
    private const int gridWidth = 10;
    private const int gridHeight = 10;

    public IsoWorld isoWorld;
    Camera isoCamera;
    public DragCamera dragCamera;

    void Start()
    {
        if (isoCamera == null)
        {
            // This camera is used to turn the mouse position into an iso tile in Update.
            isoCamera = isoWorld.GetComponent<Camera>();
        }

        // 3.2 + (9.6 - 3.2) * 0.5 = 6.4.
        mainCamera.orthographicSize = minOrtho + (maxOrtho - minOrtho) * 0.5f;

        SceneToolbox.SetActive(buildArea.gameObject, false);

        if (kittyvilleBuilder != null)
        {
            InitBuildings();
        }
    }

    void Update()
    {

        if (dragCamera != null)
        {
            // A building is placed only on button release, with no UI element selected and no
            // camera drag in progress.
            if (Input.GetMouseButtonUp(0) && EventSystem.current.currentSelectedGameObject == null && !dragCamera.isDragging)
            {
                // The int casts truncate toward zero, so a tile position of (2.7, -1.3) becomes
                // (2, -1).
                Vector2 mousePosition = isoWorld.MouseIsoTilePosition(isoCamera);
                KittyvilleBuilding newBuilding = PlaceBuilding((int)mousePosition.x, (int)mousePosition.y, BuildingType.PlaceOfInterest, "#location003");
                CreateRoadToBuilding(newBuilding);
            }
        }
    }

    private void InitBuildings()
    {
        // The map is initialised before its bounds are read.
        GameWorld.GameState.map.Init();

        Bounds mapBounds = GameWorld.GameState.map.GetBounds();

        IntVector2 kittyHQPos = new IntVector2(Random.Range(-mapBounds.extents.x, mapBounds.extents.x) * 0.3f, Random.Range(-mapBounds.extents.y, mapBounds.extents.y) * 0.3f);
        // This replaces the random value from the line above, so the HQ is placed at (0, 0).
        kittyHQPos = new IntVector2(0, 0);
        KittyvilleBuilding kittyHQBuilding = PlaceBuilding(kittyHQPos.x, kittyHQPos.y, BuildingType.KittyHQ, "#locationKittyHQ");


        //Create road to edge of map

        BetterList<IntVector2> path = new BetterList<IntVector2>();
        // With the HQ at (0, 0), the five tiles are (-1, 2), (-1, 1), (-1, 0), (-1, -1) and (-1,
        // -2).
        IntVector2 roadPosition = kittyHQPos;
        roadPosition.x -= 1;
        roadPosition.y += 2;

        for (int i = 0; i < 5; i++)
        {
            path.Add(new IntVector2(roadPosition.x, roadPosition.y - i));
        }

        GameWorld.GameState.map.CreateRoad(path, true);
        kittyvilleBuilder.CreateRoad(path);

        IntVector2 randomPosition = new IntVector2(Random.Range(-mapBounds.extents.x, mapBounds.extents.x), Random.Range(-mapBounds.extents.y, mapBounds.extents.y));

        bool isX = false;

        if (Random.value > 0.5f)
        {
            isX=true;
            // Random.Range(-1, 2) gives -1, 0 or 1, and Mathf.Sign returns 1 for 0, so the
            // positive edge comes up two times in three.
            randomPosition.x = (int)(mapBounds.extents.x * Mathf.Sign(Random.Range(-1, 2)));
        }
        else
        {
            randomPosition.y = (int)(mapBounds.extents.y * Mathf.Sign(Random.Range(-1, 2)));
        }

        // These assignments replace the random edge choice: the building goes on the +x edge at y
        // = 2. For example, extents.x = 12 gives (12, 2).
        randomPosition.x = (int)mapBounds.extents.x;

        randomPosition.y = 2;
        isX = true;

        KittyvilleBuilding randomBuilding = PlaceBuilding(randomPosition.x, randomPosition.y, BuildingType.PlaceOfInterest, LocationHelper.outOfTownLocationKey);
        // isX here means the building sits on an x edge, and the facing is chosen to match that
        // edge.
        randomBuilding.UpdateFacing(isX ? MapFacing.SouthEast : MapFacing.SouthWest);

        path.Clear();
        roadPosition = randomPosition;

        if (isX)
        {
            // The road starts one tile in from the building toward the centre; for x = 12 it
            // starts at 11.
            roadPosition.x -= (int)(1* Mathf.Sign(roadPosition.x));
        }
        else
        {
            roadPosition.y -= (int)(1 * Mathf.Sign(roadPosition.y));
        }

        // Ten tiles running inward against the sign of the building's position; with the forced values
        // they run in -x from extents.x - 1.
        for (int i = 0; i < 10; i++)
        {
            if (isX)
            {
                // For x = 12 the tiles run (11, 2), (10, 2) and so on down to (2, 2).
                path.Add(new IntVector2(roadPosition.x - i * Mathf.Sign(randomPosition.x), roadPosition.y));
            }
            else
            {
                path.Add(new IntVector2(roadPosition.x, roadPosition.y - i * Mathf.Sign(randomPosition.y)));
            }
            
        }

        GameWorld.GameState.map.CreateRoad(path, false);
        kittyvilleBuilder.CreateRoad(path);

        // The returned path joins the HQ to the edge building, and it is passed to the builder
        // like the other roads.
        path = GameWorld.GameState.map.CreateRoadBetweenPoints(kittyHQPos, randomPosition);
        kittyvilleBuilder.CreateRoad(path);

        int xPos = -6;
        int yPos = 5;

        // A fixed place of interest at (-6, 5), linked to the HQ by road.
        KittyvilleBuilding placeOfInterest = PlaceBuilding(xPos, yPos, BuildingType.PlaceOfInterest, "#location003");

        CreateRoadToBuilding(placeOfInterest);
    }

    /// <summary>
    /// The building is created at the requested tile, its footprint is taken from its facing, and
    /// it is registered with the game state at the building's own tile position. The returned
    /// definition is linked back before the builder gets the building, and CreateRoadToBuilding
    /// reads that link.
    /// </summary>
    KittyvilleBuilding PlaceBuilding(int x, int y, BuildingType type, string key)
    {
        KittyvilleBuilding newBuilding = buildArea.CreateBuildingAtPosition(key, x, y, false);

        Vector2 footprint = newBuilding.GetBuildingFootprintFromFacing(newBuilding.GetFacing());

        Building buildingDefinition = GameWorld.GameState.AddBuildingToKittyville(newBuilding.GetTilePositionX(), newBuilding.GetTilePositionY(), footprint, type, key, true);
        newBuilding.building = buildingDefinition;

        kittyvilleBuilder.AddBuilding(newBuilding);
        

        return newBuilding;
    }

    void CreateRoadToBuilding(KittyvilleBuilding building)
    {
        // The HQ is looked up by the key that InitBuildings used.
        Building kittyHQ = GameWorld.GameState.GetBuilding("#locationKittyHQ");
        BetterList<IntVector2> path = GameWorld.GameState.map.CreateRoadToBuilding(kittyHQ.position, building.building);
        kittyvilleBuilder.CreateRoad(path);
    }

    /// <summary>
    /// When the building already has road tiles next to it, the code counts them per side.
    /// Otherwise it picks a side facing the nearest open map node, lays a road along that side and
    /// joins it to the HQ.
    /// </summary>
    void CreateRoadToBuilding2(KittyvilleBuilding building)
    {
        BetterList<IntVector2> adjacentPositions = GameWorld.GameState.map.GetRoadTilesNextToBuilding(building.building);

        IntVector2 buildingPos = new IntVector2(building.building.gridPositionX, building.building.gridPositionY);

        if (adjacentPositions.size != 0)
        { 
            // Index 0 is below the footprint, 1 above, 2 left and 3 right.
            BetterList<int> edgeCounts = new BetterList<int>();
            edgeCounts.Add(0);
            edgeCounts.Add(0);
            edgeCounts.Add(0);
            edgeCounts.Add(0);

            int topEdgeCount = 0;
            int bottomEdgeCount = 0;
            int leftEdgeCount = 0;
            int rightEdgeCount = 0;

            for (int i = 0; i < adjacentPositions.size; i++)
            {
                IntVector2 pos = adjacentPositions[i];

                // A diagonal corner tile such as (X - 1, Y - 1) matches both a row test and a
                // column test, so it counts for two sides.
                if (pos.y == building.GetTilePositionY() - 1)
                {
                    edgeCounts[0]++;
                }

                if (pos.y == building.GetTilePositionY() + building.building.footprintSize.y)
                {
                    edgeCounts[1]++;
                }

                if (pos.x == building.GetTilePositionX() - 1)
                {
                    edgeCounts[2]++;
                }

                if (pos.x == building.GetTilePositionX() + building.building.footprintSize.x)
                {
                    edgeCounts[3]++;
                }
            }

            int maxCountDir = 0;
            int maxDir = 0;

            // Ties keep the lower index, and if every count is zero, side 0 stays selected.
            for (int i = 0; i < edgeCounts.size; i++)
            {
                if (edgeCounts[i] > maxCountDir)
                {
                    maxCountDir = edgeCounts[i];
                    maxDir = i;
                }
            }
           
        }
        else
        {
            IntVector2 buildingStart = new IntVector2(building.GetTilePositionX(), building.GetTilePositionY());
            IntVector2 bestRoadTile = GameWorld.GameState.map.GetClosestAvailableMapNodeToPoint(buildingStart, true);

            float minDist = Mathf.Infinity;

            IntVector2 buildingTile = buildingStart;

            // Each footprint tile is scored by its squared distance to a road node. Squaring keeps
            // the order without a square root, and the strict < keeps the first tile found on a
            // tie.
            for (int i = 0; i < building.building.footprintSize.x; i++)
            {
                for (int j = 0; j < building.building.footprintSize.y; j++)
                {
                    IntVector2 newTile = buildingStart;
                    newTile.x += i;
                    newTile.y += j;

                    IntVector2 newRoadTile = GameWorld.GameState.map.GetClosestAvailableMapNodeToPoint(buildingStart, true);

                    IntVector2 distance = newTile - newRoadTile;

                    float dist = (distance.x *distance.x) + (distance.y* distance.y);

                    if (dist < minDist)
                    {
                        minDist = dist;
                        buildingTile = newTile;
                        bestRoadTile = newRoadTile;
                    }
                }
            }

            // The debug line runs between tile centres (+0.5) and stays visible for 10000 seconds.
            GameMap.DrawLine(new Vector3(buildingTile.x + 0.5f, buildingTile.y + 0.5f), new Vector3(bestRoadTile.x + 0.5f, bestRoadTile.y + 0.5f), Color.magenta, 10000.0f);

            // The offset from the chosen footprint tile to the road node decides which side of the
            // building gets the road.
            IntVector2 roadConnectionEdge = bestRoadTile - buildingTile;

            bool isX = true;

            Debug.Log(roadConnectionEdge);
            // A road offset with no y, or with x larger than y, is mapped to the left or right
            // side; otherwise to the bottom or top side.
            if (Mathf.Abs(roadConnectionEdge.x) > Mathf.Abs(roadConnectionEdge.y) || roadConnectionEdge.y == 0)
            {

                
                // For an offset of (-3, 1) the side is the left one (x = -1, y = 0). For (2, 0)
                // with a footprint width of 3 it is x = 3, just past the right edge.
                if (roadConnectionEdge.x <= 0)
                {
                    roadConnectionEdge.x = -1;
                }
                else
                {
                    roadConnectionEdge.x = building.building.footprintSize.x;
                }

                roadConnectionEdge.y = 0;

                

                // A left or right side means the road runs along y, so isX is cleared.
                isX = false;
            }
            else
            {
                // For an offset of (0, 2) the road goes along the top, at y = footprintSize.y.
                if (roadConnectionEdge.y < 0)
                {
                    roadConnectionEdge.y = -1;
                }
                else
                {
                    roadConnectionEdge.y = building.building.footprintSize.y;
                }

                roadConnectionEdge.x = 0;
            }

            // Marks the start tile of the chosen side with a short diagonal debug line.
            GameMap.DrawLine(new Vector3(building.GetTilePositionX()+ roadConnectionEdge.x + 0.25f, building.GetTilePositionY()+ roadConnectionEdge.y+ 0.25f), new Vector3(building.GetTilePositionX()+roadConnectionEdge.x+0.75f, building.GetTilePositionY()+ roadConnectionEdge.y+ 0.75f), Color.magenta, 10000.0f);

            BetterList<IntVector2> path = new BetterList<IntVector2>();
            path.Add(buildingStart + roadConnectionEdge);

            // The road is as long as the side it runs along: the width for the top or bottom, the
            // height for the left or right.
            int count = building.building.footprintSize.x;

            if (!isX)
            {
                count = building.building.footprintSize.y;
            }
            
            // For a footprint of (2, 3) on the left side, the loop adds (X - 1, Y), (X - 1, Y + 1)
            // and (X - 1, Y + 2).
            for (int i = 0; i< count; i++)
            {
                IntVector2 start = buildingStart+ roadConnectionEdge;

                if (isX)
                {
                    start.x += i;
                    path.Add(start);
                }
                else
                {
                    start.y += i;
                    path.Add(start);
                }

            }

            GameWorld.GameState.map.CreateRoad(path, true);
            kittyvilleBuilder.CreateRoad(path);

            // The HQ road ends at the first tile of the new side road, so the two roads join
            // there.
            buildingPos = buildingStart + roadConnectionEdge;

            Building kittyHQ = GameWorld.GameState.GetBuilding("#locationKittyHQ");

            // The static debug flag is on only for this one planning call.
            RoadPlanner.debug = true;
            BetterList<IntVector2> roadFromHQ = GameWorld.GameState.map.CreateRoadBetweenPoints(new IntVector2(kittyHQ.gridPositionX, kittyHQ.gridPositionY), buildingPos);
            RoadPlanner.debug = false;

            kittyvilleBuilder.CreateRoad(roadFromHQ);
        }
    }
}
