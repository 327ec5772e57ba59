using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The town's tile map. Tiles are whole-number positions; the town of map level 1 runs from -5 to
/// 4 on both axes and every level adds two tiles on each side, up to level 5. Around it lies the
/// outer land (GetTotalBounds), which holds obstacles and the road out of town but cannot be built
/// on until the town grows over it.
///
/// Saved with GameState: the map level, the buildings, the road tiles, the obstacles, the ground
/// types and the rock bonus spot. The tile graph (mapNodes), the decorations, the events and the
/// link to the game state are rebuilt after a load by SetGameState and MapLoaded.
/// </summary>
public class GameMap
{
    /// <summary>
    /// One tile of the graph the road planner searches. A tile is available (can be crossed by a
    /// planned road) while it is usable and holds no obstacle and no building, or is a road. On the
    /// town map a tile is usable inside the town bounds or when it is a road; the mini-games mark
    /// tiles unusable to keep a route off them.
    /// </summary>
    public class MapNode
    {
        public IntVector2 position;
        public int buildingId = -1;
        public bool isRoad = false;
        public bool isUsable = true;

        public MapNode up;
        public MapNode down;
        public MapNode left;
        public MapNode right;

        internal Obstacle obstacle;

        public MapNode(int x, int y)
        {
            position = new IntVector2(x, y);
        }

        public float x
        {
            get { return position.x; }
        }

        public float y
        {
            get { return position.y; }
        }

        public bool isAvailable
        {
            get { return isUsable && obstacle == null && (buildingId == -1 || isRoad); }
        }
    }

    /// <summary>
    /// Rocks, trees and abandoned buildings on the land. index picks the scene's obstacle prefab;
    /// the other settings are copied from that prefab when the obstacle is tapped.
    /// </summary>
    public class Obstacle
    {
        public IntVector2 position;
        public IntVector2 size = new IntVector2(1, 1);
        public int index;
        public bool isBuilding;
        public string POIKey = string.Empty;
        public string houseKey = string.Empty;
        public MapFacing facing;
    }

    /// <summary>
    /// Street furniture on a road tile. adjacentRoads holds the road neighbours in the order nw,
    /// se, sw, ne (that is +y, -y, -x, +x).
    /// </summary>
    public class Decoration
    {
        public enum DecorationType
        {
            Grate,
            Intersection,
            Manhole,
            Postbox,
            StreetLights
        }

        public DecorationType type;
        public IntVector2 position;
        public int seed;
        public bool[] adjacentRoads;
    }

    private const int startHalfSize = 5;
    private const int tilesAddedPerLevel = 2;
    private const int maxMapLevel = 5;
    private const int outerLandMargin = 8;

    /// <summary>
    /// Sizes of the scene's obstacle prefabs by index: three small ones and an abandoned building.
    /// </summary>
    private static readonly IntVector2[] obstacleSizes = new IntVector2[] { new IntVector2(1, 1), new IntVector2(1, 1), new IntVector2(1, 1), new IntVector2(2, 2) };
    private const float obstacleChance = 0.08f;
    private const int abandonedBuildingCount = 2;

    public int mapLevel = 1;
    public BetterList<Building> buildings = new BetterList<Building>();
    public BetterList<IntVector2> roads = new BetterList<IntVector2>();
    public BetterList<Obstacle> obstacles = new BetterList<Obstacle>();
    public IntVector2 rockCoinBonusPosition;

    /// <summary>
    /// Ground type of every tile of the total bounds, row by row from its minimum corner; -1 is
    /// plain grass.
    /// </summary>
    [fsProperty]
    private BetterList<int> groundTypes = new BetterList<int>();

    [fsIgnore]
    public Dictionary<IntVector2, MapNode> mapNodes = new Dictionary<IntVector2, MapNode>();

    [fsIgnore]
    public BetterList<Decoration> decorations = new BetterList<Decoration>();

    [fsIgnore]
    public Action onMapChanged;

    [fsIgnore]
    public Action onMapSizeChanged;

    [fsIgnore]
    private GameState gameState;

    [fsIgnore]
    private RoadPlanner roadPlanner = new RoadPlanner();

    private GameMap()
    {
    }

    public GameMap(GameState gameState)
    {
        SetGameState(gameState);
        BuildNodes();
    }

    public void SetGameState(GameState gameState)
    {
        this.gameState = gameState;
        roadPlanner.SetGameState(gameState);
    }

    /// <summary>
    /// An empty map of level 1: no buildings, roads, obstacles or ground details.
    /// </summary>
    public void Init()
    {
        mapLevel = 1;
        buildings.Clear();
        roads.Clear();
        obstacles.Clear();
        groundTypes.Clear();
        decorations.Clear();
        rockCoinBonusPosition = new IntVector2(0, 0);
        BuildNodes();
    }

    /// <summary>
    /// Rebuilds the tile graph from the loaded state.
    /// </summary>
    public void MapLoaded()
    {
        BuildNodes();
        MarkProximityDirty();
    }

    #region Bounds

    private static int GetHalfSize(int level)
    {
        return startHalfSize + tilesAddedPerLevel * (level - 1);
    }

    private static int totalMin
    {
        get { return -GetHalfSize(maxMapLevel) - outerLandMargin; }
    }

    private static int totalMax
    {
        get { return GetHalfSize(maxMapLevel) - 1 + outerLandMargin; }
    }

    private int boundsMin
    {
        get { return -GetHalfSize(mapLevel); }
    }

    private int boundsMax
    {
        get { return GetHalfSize(mapLevel) - 1; }
    }

    /// <summary>
    /// Width and height of the town in tiles.
    /// </summary>
    public IntVector2 size
    {
        get { return new IntVector2(boundsMax - boundsMin + 1, boundsMax - boundsMin + 1); }
    }

    private static Bounds MakeBounds(int min, int max)
    {
        Vector3 minV = new Vector3(min, min, 0f);
        Vector3 maxV = new Vector3(max, max, 0f);
        return new Bounds((minV + maxV) * 0.5f, maxV - minV);
    }

    /// <summary>
    /// The town: min and max are the first and last tile on each axis.
    /// </summary>
    public Bounds GetBounds()
    {
        return MakeBounds(boundsMin, boundsMax);
    }

    /// <summary>
    /// The town with the outer land around it.
    /// </summary>
    public Bounds GetTotalBounds()
    {
        return MakeBounds(totalMin, totalMax);
    }

    public bool IsPositionInBounds(IntVector2 position)
    {
        return position.x >= boundsMin && position.x <= boundsMax && position.y >= boundsMin && position.y <= boundsMax;
    }

    public bool IsPositionInBounds(Vector2 position)
    {
        return IsPositionInBounds((IntVector2)position);
    }

    /// <summary>
    /// Grows (or shrinks) the town to the level. The out-of-town building stays just past the
    /// edge it lies beyond, moving out along its road.
    /// </summary>
    public void SetMapSizeToLevel(int level, bool notify)
    {
        level = Mathf.Clamp(level, 1, maxMapLevel);

        int oldMin = boundsMin;
        int oldMax = boundsMax;
        mapLevel = level;

        Building outOfTown = GetBuilding(LocationHelper.outOfTownLocationKey);
        if (outOfTown != null)
        {
            IntVector2 position = outOfTown.position;
            if (position.x > oldMax)
            {
                position.x = boundsMax + 1;
            }
            else if (position.x < oldMin)
            {
                position.x = boundsMin - outOfTown.footprintSize.x;
            }
            if (position.y > oldMax)
            {
                position.y = boundsMax + 1;
            }
            else if (position.y < oldMin)
            {
                position.y = boundsMin - outOfTown.footprintSize.y;
            }

            if (position != outOfTown.position)
            {
                SetBuildingTiles(outOfTown, -1);
                outOfTown.position = position;
                SetBuildingTiles(outOfTown, outOfTown.locationId);
            }
        }

        UpdateUsableTiles();
        MarkProximityDirty();

        if (notify)
        {
            if (onMapSizeChanged != null)
            {
                onMapSizeChanged();
            }
            if (onMapChanged != null)
            {
                onMapChanged();
            }
        }
    }

    #endregion

    #region Tiles

    private void BuildNodes()
    {
        mapNodes = new Dictionary<IntVector2, MapNode>();

        for (int y = totalMin; y <= totalMax; y++)
        {
            for (int x = totalMin; x <= totalMax; x++)
            {
                GetOrCreateNode(new IntVector2(x, y));
            }
        }

        for (int i = 0; i < roads.size; i++)
        {
            GetOrCreateNode(roads[i]).isRoad = true;
        }

        for (int i = 0; i < buildings.size; i++)
        {
            SetBuildingTiles(buildings[i], buildings[i].locationId);
        }

        for (int i = 0; i < obstacles.size; i++)
        {
            SetObstacleTiles(obstacles[i], obstacles[i]);
        }

        UpdateUsableTiles();
        GenerateDecorations();
    }

    /// <summary>
    /// Tiles beyond the total bounds are made only for roads that run past it.
    /// </summary>
    private MapNode GetOrCreateNode(IntVector2 position)
    {
        MapNode node;
        if (mapNodes.TryGetValue(position, out node))
        {
            return node;
        }

        node = new MapNode(position.x, position.y);
        node.isUsable = IsPositionInBounds(position);
        mapNodes.Add(position, node);

        MapNode neighbour;
        if (mapNodes.TryGetValue(position + new IntVector2(0, -1), out neighbour))
        {
            node.up = neighbour;
            neighbour.down = node;
        }
        if (mapNodes.TryGetValue(position + new IntVector2(0, 1), out neighbour))
        {
            node.down = neighbour;
            neighbour.up = node;
        }
        if (mapNodes.TryGetValue(position + new IntVector2(-1, 0), out neighbour))
        {
            node.left = neighbour;
            neighbour.right = node;
        }
        if (mapNodes.TryGetValue(position + new IntVector2(1, 0), out neighbour))
        {
            node.right = neighbour;
            neighbour.left = node;
        }

        return node;
    }

    private MapNode GetNode(IntVector2 position)
    {
        MapNode node;
        mapNodes.TryGetValue(position, out node);
        return node;
    }

    private void UpdateUsableTiles()
    {
        foreach (MapNode node in mapNodes.Values)
        {
            node.isUsable = node.isRoad || IsPositionInBounds(node.position);
        }
    }

    private static bool IsFree(MapNode node)
    {
        return node != null && node.buildingId == -1 && !node.isRoad && node.obstacle == null;
    }

    /// <summary>
    /// A town tile that nothing stands on, where a building or road can go.
    /// </summary>
    public bool IsTileAvailable(IntVector2 position, bool debug = false)
    {
        MapNode node = GetNode(position);
        bool available = IsPositionInBounds(position) && IsFree(node);

        if (debug && !available)
        {
            if (node == null || !IsPositionInBounds(position))
            {
                Debug.Log("Tile " + position + " is outside the town");
            }
            else
            {
                Debug.Log("Tile " + position + " is taken: building " + node.buildingId + ", road " + node.isRoad + ", obstacle " + (node.obstacle != null));
            }
        }

        return available;
    }

    public bool IsRoadTile(IntVector2 position)
    {
        MapNode node = GetNode(position);
        return node != null && node.isRoad;
    }

    public bool IsBuildingTile(IntVector2 position)
    {
        MapNode node = GetNode(position);
        return node != null && node.buildingId != -1;
    }

    public bool IsObstacleTile(IntVector2 position)
    {
        MapNode node = GetNode(position);
        return node != null && node.obstacle != null;
    }

    /// <summary>
    /// A tile a building stands on.
    /// </summary>
    public bool IsBlockedTile(IntVector2 position)
    {
        MapNode node = GetNode(position);
        return node != null && node.buildingId != -1 && !node.isRoad;
    }

    /// <summary>
    /// Town tiles in rows from the lowest corner: the free ones, and those taken by buildings,
    /// roads or obstacles when asked for.
    /// </summary>
    public BetterList<IntVector2> GetAvailableMapLocations(bool includeBuildings = false, bool includeRoads = false, bool includeObstacles = false)
    {
        BetterList<IntVector2> locations = new BetterList<IntVector2>();

        for (int y = boundsMin; y <= boundsMax; y++)
        {
            for (int x = boundsMin; x <= boundsMax; x++)
            {
                MapNode node = GetNode(new IntVector2(x, y));
                if (node == null)
                {
                    continue;
                }

                bool include = IsFree(node)
                    || (includeBuildings && node.buildingId != -1)
                    || (includeRoads && node.isRoad)
                    || (includeObstacles && node.obstacle != null);

                if (include)
                {
                    locations.Add(node.position);
                }
            }
        }

        return locations;
    }

    /// <summary>
    /// The nearest available tile to the point: with roadOnly a road tile, otherwise a free one.
    /// The point itself comes back when there is none.
    /// </summary>
    public IntVector2 GetClosestAvailableMapNodeToPoint(IntVector2 point, bool roadOnly)
    {
        IntVector2 closest = point;
        int closestDistance = int.MaxValue;

        foreach (MapNode node in mapNodes.Values)
        {
            if (!node.isAvailable)
            {
                continue;
            }
            if (roadOnly ? !node.isRoad : !IsFree(node))
            {
                continue;
            }

            int distance = (node.position - point).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = node.position;
            }
        }

        return closest;
    }

    public int GetGroundType(IntVector2 position)
    {
        int index = GetGroundIndex(position);
        if (index < 0 || index >= groundTypes.size)
        {
            return -1;
        }
        return groundTypes[index];
    }

    private static int GetGroundIndex(IntVector2 position)
    {
        if (position.x < totalMin || position.x > totalMax || position.y < totalMin || position.y > totalMax)
        {
            return -1;
        }
        int width = totalMax - totalMin + 1;
        return (position.y - totalMin) * width + (position.x - totalMin);
    }

    /// <summary>
    /// Picks the ground detail of every tile of the land; generateObstacles also scatters rocks,
    /// trees and abandoned buildings over the free land outside the town.
    /// </summary>
    public void GenerateGroundTiles(bool generateObstacles)
    {
        groundTypes.Clear();
        int maxLevelHalfSize = GetHalfSize(maxMapLevel);

        for (int y = totalMin; y <= totalMax; y++)
        {
            for (int x = totalMin; x <= totalMax; x++)
            {
                bool farLand = x < -maxLevelHalfSize || x >= maxLevelHalfSize || y < -maxLevelHalfSize || y >= maxLevelHalfSize;
                int groundType = -1;

                if (farLand && UnityEngine.Random.value < 0.4f)
                {
                    // Grain fields.
                    groundType = UnityEngine.Random.value < 0.5f ? 11 : 15;
                }
                else if (UnityEngine.Random.value < 0.15f)
                {
                    groundType = UnityEngine.Random.Range(1, 15);
                    if (groundType == 11)
                    {
                        groundType = 12;
                    }
                }

                groundTypes.Add(groundType);
            }
        }

        if (generateObstacles)
        {
            for (int i = obstacles.size - 1; i >= 0; i--)
            {
                SetObstacleTiles(obstacles[i], null);
            }
            obstacles.Clear();

            // Abandoned buildings stand on the land that the town's first expansion takes in, so a grown town finds them.
            int placed = 0;
            int townHalfSize = GetHalfSize(2);
            int abandonedSize = obstacleSizes[obstacleSizes.Length - 1].x;
            for (int attempt = 0; attempt < 200 && placed < abandonedBuildingCount; attempt++)
            {
                IntVector2 position = new IntVector2(UnityEngine.Random.Range(-townHalfSize, townHalfSize - abandonedSize + 1), UnityEngine.Random.Range(-townHalfSize, townHalfSize - abandonedSize + 1));
                if (TryPlaceObstacle(position, obstacleSizes.Length - 1))
                {
                    placed++;
                }
            }

            for (int y = totalMin; y <= totalMax; y++)
            {
                for (int x = totalMin; x <= totalMax; x++)
                {
                    if (UnityEngine.Random.value < obstacleChance)
                    {
                        TryPlaceObstacle(new IntVector2(x, y), UnityEngine.Random.Range(0, obstacleSizes.Length - 1));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Obstacles go only on free land outside the starting town, and not beside a road, so no
    /// road or building entrance is ever cut off. Small ones also keep off the ring of tiles around
    /// the starting town; an abandoned building may stand on it, as that ring and the next are all
    /// the first expansion takes in.
    /// </summary>
    private bool TryPlaceObstacle(IntVector2 position, int index)
    {
        IntVector2 obstacleSize = obstacleSizes[index];
        int margin = (index == obstacleSizes.Length - 1) ? 0 : 1;
        int startMin = -GetHalfSize(1) - margin;
        int startMax = GetHalfSize(1) - 1 + margin;

        for (int i = 0; i < obstacleSize.x; i++)
        {
            for (int j = 0; j < obstacleSize.y; j++)
            {
                IntVector2 tile = new IntVector2(position.x + i, position.y + j);
                MapNode node = GetNode(tile);
                if (!IsFree(node) || tile.x > totalMax || tile.y > totalMax)
                {
                    return false;
                }
                if (tile.x >= startMin && tile.x <= startMax && tile.y >= startMin && tile.y <= startMax)
                {
                    return false;
                }
                if (HasRoadNeighbour(node))
                {
                    return false;
                }
            }
        }

        Obstacle obstacle = new Obstacle();
        obstacle.position = position;
        obstacle.size = obstacleSize;
        obstacle.index = index;
        obstacles.Add(obstacle);
        SetObstacleTiles(obstacle, obstacle);
        return true;
    }

    private static bool HasRoadNeighbour(MapNode node)
    {
        return (node.up != null && node.up.isRoad) || (node.down != null && node.down.isRoad)
            || (node.left != null && node.left.isRoad) || (node.right != null && node.right.isRoad);
    }

    #endregion

    #region Buildings

    private void SetBuildingTiles(Building building, int buildingId)
    {
        for (int i = 0; i < building.footprintSize.x; i++)
        {
            for (int j = 0; j < building.footprintSize.y; j++)
            {
                IntVector2 tile = new IntVector2(building.gridPositionX + i, building.gridPositionY + j);
                MapNode node = (buildingId == -1) ? GetNode(tile) : GetOrCreateNode(tile);
                if (node != null && (buildingId != -1 || node.buildingId == building.locationId))
                {
                    node.buildingId = buildingId;
                }
            }
        }
    }

    private bool CanPlaceBuilding(int gridX, int gridY, IntVector2 footprint)
    {
        for (int i = 0; i < footprint.x; i++)
        {
            for (int j = 0; j < footprint.y; j++)
            {
                if (!IsFree(GetNode(new IntVector2(gridX + i, gridY + j))))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Makes a building of the type on the land at (gridX, gridY) and enters it in the game's
    /// database as a location. A house gets its own town key (containing "home"); other buildings
    /// are known by their spreadsheet key. Every tile of the footprint must be free.
    /// </summary>
    public Building CreateBuildingInKittyville(int gridX, int gridY, Vector2 size, BuildingType buildingType, string spreadsheetKey, bool debug)
    {
        Building building = new Building();
        building.buildingType = buildingType;
        building.spreadsheetKey = spreadsheetKey;
        building.locationId = NewBuildingId();
        building.townKey = (buildingType == BuildingType.House) ? LocationHelper.homeString + building.locationId : spreadsheetKey;

        if (gameState != null)
        {
            building.buildDate = gameState.gameTime.CurrentDateTime;
            building.lastNPCChatEventDateTime = gameState.gameTime.CurrentDateTime;

            if (gameState.dbAccess != null)
            {
                DBLocationData locationData = new DBLocationData();
                locationData.gameID = building.locationId;
                locationData.townKey = building.townKey;
                locationData.spreadsheetKey = building.spreadsheetKey;

                DBNode locationNode = new DBNode(DBObjectType.Location, JsonUtility.ToJson(locationData));
                gameState.dbAccess.InsertNode(locationNode);
                building.SetDatabaseID(locationNode.Id);
            }
        }

        if (debug)
        {
            Debug.Log("Creating " + buildingType + " " + spreadsheetKey + " at " + gridX + "," + gridY + " size " + size);
        }

        AddBuilding(building, gridX, gridY, size);
        return building;
    }

    private int NewBuildingId()
    {
        if (gameState != null)
        {
            return gameState.GenerateID();
        }

        int id = 1;
        while (GetBuildingByID(id) != null)
        {
            id++;
        }
        return id;
    }

    /// <summary>
    /// Puts the building on the land at (gridX, gridY) with the footprint. Throws when a tile of
    /// the footprint is off the land or taken.
    /// </summary>
    public void AddBuilding(Building building, int gridX, int gridY, Vector2 footprint)
    {
        IntVector2 footprintSize = (IntVector2)footprint;

        if (!CanPlaceBuilding(gridX, gridY, footprintSize))
        {
            throw new InvalidOperationException("GameMap: the tiles at " + gridX + "," + gridY + " (" + footprintSize.x + "x" + footprintSize.y + ") for " + building.spreadsheetKey + " are taken or off the land");
        }

        if (building.locationId == -1)
        {
            building.locationId = NewBuildingId();
        }

        building.gridPositionX = gridX;
        building.gridPositionY = gridY;
        building.footprintSize = footprintSize;

        if (!buildings.Contains(building))
        {
            buildings.Add(building);
        }
        SetBuildingTiles(building, building.locationId);

        MarkProximityDirty();
        if (onMapChanged != null)
        {
            onMapChanged();
        }
    }

    public void RemoveBuilding(Building building)
    {
        if (building == null || !buildings.Remove(building))
        {
            return;
        }

        SetBuildingTiles(building, -1);

        MarkProximityDirty();
        if (onMapChanged != null)
        {
            onMapChanged();
        }
    }

    /// <summary>
    /// The building with the town key, or null.
    /// </summary>
    public Building GetBuilding(string townKey)
    {
        for (int i = 0; i < buildings.size; i++)
        {
            if (ToolBox.StringCompare(buildings[i].townKey, townKey))
            {
                return buildings[i];
            }
        }
        return null;
    }

    public Building GetBuildingByID(int id)
    {
        for (int i = 0; i < buildings.size; i++)
        {
            if (buildings[i].locationId == id)
            {
                return buildings[i];
            }
        }
        return null;
    }

    private void MarkProximityDirty()
    {
        for (int i = 0; i < buildings.size; i++)
        {
            buildings[i].proximityListIsDirty = true;
        }
    }

    #endregion

    #region Obstacles

    private void SetObstacleTiles(Obstacle obstacle, Obstacle value)
    {
        for (int i = 0; i < obstacle.size.x; i++)
        {
            for (int j = 0; j < obstacle.size.y; j++)
            {
                MapNode node = GetNode(new IntVector2(obstacle.position.x + i, obstacle.position.y + j));
                if (node != null && (value != null || node.obstacle == obstacle))
                {
                    node.obstacle = value;
                }
            }
        }
    }

    public void AddObstacle(Obstacle obstacle)
    {
        if (obstacle == null || obstacles.Contains(obstacle))
        {
            return;
        }

        obstacles.Add(obstacle);
        SetObstacleTiles(obstacle, obstacle);

        if (onMapChanged != null)
        {
            onMapChanged();
        }
    }

    public void RemoveObstacle(Obstacle obstacle)
    {
        if (obstacle == null || !obstacles.Remove(obstacle))
        {
            return;
        }

        SetObstacleTiles(obstacle, null);

        if (onMapChanged != null)
        {
            onMapChanged();
        }
    }

    public Obstacle GetObstacleAtPosition(Vector2 tile)
    {
        MapNode node = GetNode((IntVector2)tile);
        return (node != null) ? node.obstacle : null;
    }

    #endregion

    #region Roads

    /// <summary>
    /// Makes the tiles road. With checkAvailable, tiles with a building or an obstacle on them are
    /// left out; without it the road is laid over them (as the road out of town runs through the
    /// out-of-town building), and past the edge of the land.
    /// </summary>
    public void CreateRoad(BetterList<IntVector2> road, bool checkAvailable = true)
    {
        bool changed = false;

        for (int i = 0; i < road.size; i++)
        {
            IntVector2 position = road[i];
            MapNode node = GetNode(position);

            if (node != null && node.isRoad)
            {
                continue;
            }

            if (checkAvailable && (node == null || node.buildingId != -1 || node.obstacle != null))
            {
                continue;
            }

            node = GetOrCreateNode(position);
            node.isRoad = true;
            node.isUsable = true;
            roads.Add(position);
            changed = true;
        }

        if (changed)
        {
            RoadsChanged();
        }
    }

    public void RemoveRoad(IntVector2 position)
    {
        MapNode node = GetNode(position);
        if (node == null || !node.isRoad)
        {
            return;
        }

        node.isRoad = false;
        node.isUsable = IsPositionInBounds(position);
        roads.Remove(position);

        RoadsChanged();
    }

    private void RoadsChanged()
    {
        GenerateDecorations();
        MarkProximityDirty();
        if (onMapChanged != null)
        {
            onMapChanged();
        }
    }

    /// <summary>
    /// A road tile in town can go unless it is under a building, or some building that reaches the
    /// out-of-town building by road now would no longer reach it without this tile.
    /// </summary>
    public bool CanRemoveRoadTile(IntVector2 position)
    {
        MapNode node = GetNode(position);
        if (node == null || !node.isRoad || !IsPositionInBounds(position) || node.buildingId != -1)
        {
            return false;
        }

        HashSet<IntVector2> reachedBefore = GetRoadTilesReachingOutOfTown(null);
        HashSet<IntVector2> reachedAfter = GetRoadTilesReachingOutOfTown(node);

        for (int i = 0; i < buildings.size; i++)
        {
            BetterList<IntVector2> access = GetRoadTilesNextToBuilding(buildings[i]);
            bool connectedBefore = false;
            bool connectedAfter = false;
            for (int j = 0; j < access.size; j++)
            {
                connectedBefore |= reachedBefore.Contains(access[j]);
                connectedAfter |= access[j] != position && reachedAfter.Contains(access[j]);
            }

            if (connectedBefore && !connectedAfter)
            {
                return false;
            }
        }

        return true;
    }

    private HashSet<IntVector2> GetRoadTilesReachingOutOfTown(MapNode without)
    {
        HashSet<IntVector2> reached = new HashSet<IntVector2>();
        Building outOfTown = GetBuilding(LocationHelper.outOfTownLocationKey);
        if (outOfTown == null)
        {
            return reached;
        }

        Queue<MapNode> open = new Queue<MapNode>();
        BetterList<IntVector2> starts = GetRoadTilesNextToBuilding(outOfTown);
        MapNode own = GetNode(outOfTown.position);
        if (own != null && own.isRoad)
        {
            starts.Add(own.position);
        }

        for (int i = 0; i < starts.size; i++)
        {
            MapNode start = GetNode(starts[i]);
            if (start != without && reached.Add(start.position))
            {
                open.Enqueue(start);
            }
        }

        while (open.Count > 0)
        {
            MapNode node = open.Dequeue();
            MapNode[] neighbours = { node.up, node.down, node.left, node.right };
            for (int i = 0; i < neighbours.Length; i++)
            {
                MapNode next = neighbours[i];
                if (next != null && next != without && next.isRoad && reached.Add(next.position))
                {
                    open.Enqueue(next);
                }
            }
        }

        return reached;
    }

    /// <summary>
    /// Road tiles touching the building's sides (not its corners): the row below, the row above,
    /// the column left and the column right.
    /// </summary>
    public BetterList<IntVector2> GetRoadTilesNextToBuilding(Building building)
    {
        BetterList<IntVector2> tiles = new BetterList<IntVector2>();

        for (int i = 0; i < building.footprintSize.x; i++)
        {
            AddIfRoad(tiles, new IntVector2(building.gridPositionX + i, building.gridPositionY - 1));
            AddIfRoad(tiles, new IntVector2(building.gridPositionX + i, building.gridPositionY + building.footprintSize.y));
        }
        for (int i = 0; i < building.footprintSize.y; i++)
        {
            AddIfRoad(tiles, new IntVector2(building.gridPositionX - 1, building.gridPositionY + i));
            AddIfRoad(tiles, new IntVector2(building.gridPositionX + building.footprintSize.x, building.gridPositionY + i));
        }

        return tiles;
    }

    private void AddIfRoad(BetterList<IntVector2> tiles, IntVector2 position)
    {
        if (IsRoadTile(position) && !tiles.Contains(position))
        {
            tiles.Add(position);
        }
    }

    /// <summary>
    /// Plans a road from start to end (over existing road where it can) and lays it. Returns the
    /// planned tiles from start to end.
    /// </summary>
    public BetterList<IntVector2> CreateRoadBetweenPoints(IntVector2 start, IntVector2 end)
    {
        float cost = 0f;
        roadPlanner.onlyUseRoads = false;
        BetterList<IntVector2> route = roadPlanner.FindBestRouteBetweenPoints(start, end, mapNodes, ref cost);
        CreateRoad(route, true);
        return route;
    }

    /// <summary>
    /// The road a building at its position would get: a route from start to the nearest tile of
    /// one side of the building, plus that side's strip. roadsCount is how many sides could take
    /// the road, and roadIndex picks one of them (cycling).
    /// </summary>
    public BetterList<IntVector2> GetPotentialRoadToBuilding(IntVector2 start, Building building, int roadIndex, ref int roadsCount)
    {
        BetterList<IntVector2> path = new BetterList<IntVector2>();

        // The footprint is shut off while planning, so the road does not run through the
        // building itself (which may not be on the map yet).
        BetterList<MapNode> footprintNodes = new BetterList<MapNode>();
        BetterList<bool> footprintUsable = new BetterList<bool>();
        for (int i = 0; i < building.footprintSize.x; i++)
        {
            for (int j = 0; j < building.footprintSize.y; j++)
            {
                MapNode node = GetNode(new IntVector2(building.gridPositionX + i, building.gridPositionY + j));
                if (node != null)
                {
                    footprintNodes.Add(node);
                    footprintUsable.Add(node.isUsable);
                    node.isUsable = false;
                }
            }
        }

        try
        {
            roadPlanner.onlyUseRoads = false;
            BetterList<BetterList<MapNode>> sides = roadPlanner.GetPotentialNodesForAdjacentRoad(building, mapNodes);

            BetterList<BetterList<MapNode>> options = new BetterList<BetterList<MapNode>>();
            for (int i = 0; i < sides.size; i++)
            {
                if (sides[i].size > 0)
                {
                    options.Add(sides[i]);
                }
            }

            roadsCount = options.size;
            if (options.size == 0)
            {
                return path;
            }

            BetterList<MapNode> side = options[Mathf.Abs(roadIndex) % options.size];

            MapNode nearest = side[0];
            for (int i = 1; i < side.size; i++)
            {
                if ((side[i].position - start).sqrMagnitude < (nearest.position - start).sqrMagnitude)
                {
                    nearest = side[i];
                }
            }

            float cost = 0f;
            BetterList<IntVector2> route = roadPlanner.FindBestRouteBetweenPoints(start, nearest.position, mapNodes, ref cost);
            path.AddRange(route);

            for (int i = 0; i < side.size; i++)
            {
                if (!path.Contains(side[i].position))
                {
                    path.Add(side[i].position);
                }
            }
        }
        finally
        {
            for (int i = 0; i < footprintNodes.size; i++)
            {
                footprintNodes[i].isUsable = footprintUsable[i];
            }
        }

        return path;
    }

    public BetterList<IntVector2> CreateRoadToBuilding(IntVector2 start, Building building, int roadIndex = 0)
    {
        int roadsCount = 0;
        BetterList<IntVector2> path = GetPotentialRoadToBuilding(start, building, roadIndex, ref roadsCount);
        CreateRoad(path, true);
        return path;
    }

    /// <summary>
    /// The way by road between two tiles: from the road tile nearest the first to the road tile
    /// nearest the second, on road only. Just the start tile when there is no such way.
    /// </summary>
    public BetterList<IntVector2> GetRoadPathBetweenPositions(IntVector2 position1, IntVector2 position2)
    {
        IntVector2 start = IsRoadTile(position1) ? position1 : GetClosestAvailableMapNodeToPoint(position1, true);
        IntVector2 end = IsRoadTile(position2) ? position2 : GetClosestAvailableMapNodeToPoint(position2, true);

        float cost = 0f;
        roadPlanner.onlyUseRoads = true;
        BetterList<IntVector2> route = roadPlanner.FindBestRouteBetweenPoints(start, end, mapNodes, ref cost);
        roadPlanner.onlyUseRoads = false;
        return route;
    }

    /// <summary>
    /// Tiles travelled between the two buildings: one step out onto the road at each end plus the
    /// road tiles between. Buildings not joined by road are measured straight across in whole
    /// tiles.
    /// </summary>
    public float GetRoadDistanceBetweenBuildings(Building building1, Building building2)
    {
        BetterList<IntVector2> access1 = GetRoadTilesNextToBuilding(building1);
        BetterList<IntVector2> access2 = GetRoadTilesNextToBuilding(building2);

        if (access1.size > 0 && access2.size > 0)
        {
            BetterList<IntVector2> route = GetRoadPathBetweenPositions(access1[0], access2[0]);
            if (route.size > 0 && route[route.size - 1] == access2[0])
            {
                return route.size + 1;
            }
        }

        IntVector2 difference = building1.position - building2.position;
        return Mathf.Abs(difference.x) + Mathf.Abs(difference.y);
    }

    /// <summary>
    /// Street furniture follows from the road layout, and each tile's seed from its position, so
    /// the same roads always get the same decorations.
    /// </summary>
    private void GenerateDecorations()
    {
        decorations.Clear();

        for (int i = 0; i < roads.size; i++)
        {
            MapNode node = GetNode(roads[i]);
            if (node == null)
            {
                continue;
            }

            // nw, se, sw, ne
            bool[] adjacent = new bool[]
            {
                IsRoadTile(node.position + new IntVector2(0, 1)),
                IsRoadTile(node.position + new IntVector2(0, -1)),
                IsRoadTile(node.position + new IntVector2(-1, 0)),
                IsRoadTile(node.position + new IntVector2(1, 0))
            };

            int connections = 0;
            for (int j = 0; j < adjacent.Length; j++)
            {
                if (adjacent[j])
                {
                    connections++;
                }
            }

            int seed = node.position.GetHashCode() & 0x7fffffff;
            bool straight = connections == 2 && ((adjacent[0] && adjacent[1]) || (adjacent[2] && adjacent[3]));

            if (connections >= 3)
            {
                AddDecoration(Decoration.DecorationType.Intersection, node.position, seed, adjacent);
            }
            else if (straight)
            {
                switch (seed % 10)
                {
                    case 0:
                    case 1:
                        AddDecoration(Decoration.DecorationType.StreetLights, node.position, seed, adjacent);
                        break;
                    case 2:
                        AddDecoration(Decoration.DecorationType.Manhole, node.position, seed, adjacent);
                        break;
                    case 3:
                        AddDecoration(Decoration.DecorationType.Grate, node.position, seed, adjacent);
                        break;
                    case 4:
                        AddDecoration(Decoration.DecorationType.Postbox, node.position, seed, adjacent);
                        break;
                }
            }
        }
    }

    private void AddDecoration(Decoration.DecorationType type, IntVector2 position, int seed, bool[] adjacentRoads)
    {
        Decoration decoration = new Decoration();
        decoration.type = type;
        decoration.position = position;
        decoration.seed = seed;
        decoration.adjacentRoads = adjacentRoads;
        decorations.Add(decoration);
    }

    #endregion

    #region Rock coin bonus

    /// <summary>
    /// Moves the rock bonus to a random free tile in town.
    /// </summary>
    public void NewRockCoinBonusPosition()
    {
        BetterList<IntVector2> free = GetAvailableMapLocations();
        if (free.size > 0)
        {
            rockCoinBonusPosition = free[UnityEngine.Random.Range(0, free.size)];
        }
    }

    /// <summary>
    /// A collected bonus moves on, so it shows somewhere else next time.
    /// </summary>
    public void RockCoinBonusCollected()
    {
        NewRockCoinBonusPosition();
    }

    #endregion

    public static void DrawLine(Vector3 from, Vector3 to, Color color, float duration = 0f)
    {
        Debug.DrawLine(from, to, color, duration);
    }
}
