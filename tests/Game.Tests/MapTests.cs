/*
 * Each test builds its own town through NewTown, so no test depends on another's map. The xUnit
 * collection attribute keeps these tests from running in parallel with others in the "Engine"
 * collection. AssertOnMap is the shared check that each tile under a building's footprint points
 * back to that same building instance. It runs on start buildings just placed and on buildings
 * read back from a save. The save test sends the map through the serializer, a string store and
 * binary bytes, then back. It then compares the loaded map with the live one building by building
 * and tile by tile.
 */
using System;
using FullSerializer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A new town's start layout is placed on its GameMap through GameState's own
    /// SetupStartBuildings, the map refuses a building on a taken tile, and the map's state comes
    /// back from a save made the way SaveHelper makes it.
    /// Needs the data that GameSimulation.Init reads (SchedulePlanner.Setup: the activities and
    /// places tables) in src/Resources.
    /// </summary>
    [Collection("Engine")]
    public class MapTests
    {
        /// <summary>
        /// Resets the engine host and seeds Unity's random generator, so one seed gives the same
        /// layout on each run. The new state is registered with GameWorld before its time and
        /// simulation are initialised. The map is created after that, and the start buildings are
        /// placed on it last.
        /// </summary>
        private static GameState NewTown(int seed)
        {
            EngineHost.Reset();
            UnityEngine.Random.InitState(seed);

            GameState gameState = new GameState();
            GameWorld.SetNewGameState(gameState);
            gameState.gameTime.Init(12);
            gameState.gameSimulation.Init(gameState);
            gameState.map = new GameMap(gameState);
            gameState.SetupStartBuildings(true);
            return gameState;
        }

        /// <summary>
        /// The footprint is walked from the building's grid origin, x in the outer loop and y in
        /// the inner one: a 2 by 2 building at (0, 0) checks (0,0), (0,1), (1,0) and (1,1). Each
        /// tile must be a building tile whose node's buildingId resolves to this very object
        /// (Assert.Same), not merely an equal one.
        /// </summary>
        private static void AssertOnMap(GameMap map, Building building)
        {
            for (int i = 0; i < building.footprintSize.x; i++)
            {
                for (int j = 0; j < building.footprintSize.y; j++)
                {
                    IntVector2 tile = new IntVector2(building.gridPositionX + i, building.gridPositionY + j);
                    Assert.True(map.IsBuildingTile(tile), "building tile " + tile);
                    Assert.Same(building, map.GetBuildingByID(map.mapNodes[tile].buildingId));
                }
            }
        }

        /// <summary>
        /// Four seeds run the same checks, so the layout rules are tested on more than one random
        /// town.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void NewTownGetsItsStartBuildingsAndRoads(int seed)
        {
            GameState gameState = NewTown(seed);
            GameMap map = gameState.map;
            Bounds bounds = map.GetBounds();

            // The three buildings are the HQ, the way out of town and the starter house, each
            // looked up below.
            Assert.Equal(3, map.buildings.size);

            Building hq = gameState.GetBuilding(LocationHelper.kittyTowers);
            Assert.NotNull(hq);
            Assert.Equal(BuildingType.KittyHQ, hq.buildingType);
            Assert.Equal(new IntVector2(0, 0), hq.position);
            Assert.Equal(new IntVector2(2, 2), hq.footprintSize);
            AssertOnMap(map, hq);

            // The way out of town lies just past the town's edge, with the road running through it.
            Building outOfTown = gameState.GetBuilding(LocationHelper.outOfTownLocationKey);
            Assert.NotNull(outOfTown);
            Assert.Equal(BuildingType.PlaceOfInterest, outOfTown.buildingType);
            Assert.False(map.IsPositionInBounds(outOfTown.position));
            // The exit lies one tile past the map's maximum edge on x or on y, so it is out of
            // bounds while still being a road tile.
            Assert.True(outOfTown.position.x == (int)bounds.max.x + 1 || outOfTown.position.y == (int)bounds.max.y + 1);
            Assert.True(map.IsRoadTile(outOfTown.position));

            // The starter house stands beside a road, on a tile of its own.
            Building house = null;
            // Scans every building and keeps the last House found.
            for (int i = 0; i < map.buildings.size; i++)
            {
                if (map.buildings[i].buildingType == BuildingType.House)
                {
                    house = map.buildings[i];
                }
            }
            Assert.NotNull(house);
            Assert.Equal("#house001", house.spreadsheetKey);
            Assert.True(LocationHelper.IsLocationAHouse(house.townKey));
            Assert.True(map.IsPositionInBounds(house.position));
            AssertOnMap(map, house);
            Assert.True(map.GetRoadTilesNextToBuilding(house).size > 0);

            // The HQ is joined by road to the way out of town.
            Assert.True(map.GetRoadTilesNextToBuilding(hq).size > 0);
            // The path's last entry must be the exit itself, and each step along the path must be
            // road.
            BetterList<IntVector2> way = map.GetRoadPathBetweenPositions(hq.position, outOfTown.position);
            Assert.Equal(outOfTown.position, way[way.size - 1]);
            for (int i = 0; i < way.size; i++)
            {
                Assert.True(map.IsRoadTile(way[i]));
            }

            // Every road tile is known to the map's tile graph.
            Assert.True(map.roads.size >= 28);
            // Each position in the roads list must be marked as road in the tile graph, so the
            // list and the nodes agree.
            for (int i = 0; i < map.roads.size; i++)
            {
                Assert.True(map.mapNodes[map.roads[i]].isRoad);
            }
        }

        [Fact]
        public void BuildingCannotBePlacedOnATakenTile()
        {
            GameState gameState = NewTown(5);
            GameMap map = gameState.map;
            Building hq = gameState.GetBuilding(LocationHelper.kittyTowers);
            int buildingCount = map.buildings.size;

            // Both the HQ's position and a road tile report unavailable. Placing a 1 by 1 building
            // on either throws InvalidOperationException. The first attempt goes one tile in on
            // both axes from the HQ's grid origin, which is still under its 2 by 2 footprint.
            Assert.False(map.IsTileAvailable(hq.position));
            Assert.False(map.IsTileAvailable(map.roads[0]));
            Assert.Throws<InvalidOperationException>(() => map.CreateBuildingInKittyville(hq.gridPositionX + 1, hq.gridPositionY + 1, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location003", false));
            Assert.Throws<InvalidOperationException>(() => map.CreateBuildingInKittyville(map.roads[0].x, map.roads[0].y, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location003", false));
            // Failed placements must leave the building count unchanged and the HQ still owning
            // its tile.
            Assert.Equal(buildingCount, map.buildings.size);
            Assert.Same(hq, map.GetBuildingByID(map.mapNodes[hq.position].buildingId));

            // A free tile takes it, and is then taken.
            BetterList<IntVector2> free = map.GetAvailableMapLocations();
            // The first available location is used; a second building there, even with another
            // key, also throws.
            IntVector2 spot = free[0];
            Assert.True(map.IsTileAvailable(spot));
            Building placed = map.CreateBuildingInKittyville(spot.x, spot.y, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location003", false);
            Assert.Equal(buildingCount + 1, map.buildings.size);
            Assert.False(map.IsTileAvailable(spot));
            Assert.Throws<InvalidOperationException>(() => map.CreateBuildingInKittyville(spot.x, spot.y, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location001", false));

            // Once it is gone the tile is free again.
            map.RemoveBuilding(placed);
            // Removing the building frees its tile again.
            Assert.True(map.IsTileAvailable(spot));
        }

        [Fact]
        public void MapStateSurvivesSaveAndLoad()
        {
            GameState gameState = NewTown(6);
            GameMap map = gameState.map;
            // Level 2 gives the map obstacles. Removing one before saving checks that the removal
            // is saved too, since the loaded map must not show an obstacle on that tile.
            map.SetMapSizeToLevel(2, true);
            Assert.True(map.obstacles.size > 0);
            GameMap.Obstacle removed = map.obstacles[0];
            map.RemoveObstacle(removed);

            // As SaveHelper.SaveGame and LoadGame do it.
            fsData data;
            // The map passes through the serializer, a string store and binary bytes, then is
            // parsed and converted back, the same stages a save file goes through.
            Assert.True(new fsSerializer().TrySerialize(map, out data).Succeeded);
            byte[] bytes = fsBinaryPrinter.ToBinary(fsDataStringStore.ConvertToStringStore(data));
            fsData loadedData = fsDataStringStore.ConvertFromStringStore(fsBinaryParser.Parse(bytes));
            GameMap loaded = null;
            Assert.True(new fsSerializer().TryDeserialize<GameMap>(loadedData, ref loaded).Succeeded);

            // As GameStateProcessor re-links it.
            loaded.SetGameState(gameState);
            loaded.MapLoaded();

            Assert.Equal(2, loaded.mapLevel);
            Assert.Equal(map.GetBounds().min, loaded.GetBounds().min);
            Assert.Equal(map.buildings.size, loaded.buildings.size);
            for (int i = 0; i < map.buildings.size; i++)
            {
                Building before = map.buildings[i];
                // Buildings are matched by townKey rather than by index, so the check does not
                // depend on the loaded list keeping the same order.
                Building after = loaded.GetBuilding(before.townKey);
                Assert.NotNull(after);
                Assert.Equal(before.position, after.position);
                Assert.Equal(before.footprintSize, after.footprintSize);
                Assert.Equal(before.buildingType, after.buildingType);
                Assert.Equal(before.spreadsheetKey, after.spreadsheetKey);
                Assert.Equal(before.facing, after.facing);
                AssertOnMap(loaded, after);
            }

            Assert.Equal(map.roads.size, loaded.roads.size);
            Assert.Equal(map.obstacles.size, loaded.obstacles.size);
            Assert.False(loaded.IsObstacleTile(removed.position));

            // Every tile in the live map's total bounds, inclusive at both ends, must give the
            // same road, building, obstacle, availability and ground answers on both maps.
            Bounds total = map.GetTotalBounds();
            for (int x = (int)total.min.x; x <= (int)total.max.x; x++)
            {
                for (int y = (int)total.min.y; y <= (int)total.max.y; y++)
                {
                    IntVector2 tile = new IntVector2(x, y);
                    Assert.Equal(map.IsRoadTile(tile), loaded.IsRoadTile(tile));
                    Assert.Equal(map.IsBuildingTile(tile), loaded.IsBuildingTile(tile));
                    Assert.Equal(map.IsObstacleTile(tile), loaded.IsObstacleTile(tile));
                    Assert.Equal(map.IsTileAvailable(tile), loaded.IsTileAvailable(tile));
                    Assert.Equal(map.GetGroundType(tile), loaded.GetGroundType(tile));
                }
            }
            Assert.Equal(map.decorations.size, loaded.decorations.size);
            Assert.Equal(map.rockCoinBonusPosition, loaded.rockCoinBonusPosition);
        }
    }
}
