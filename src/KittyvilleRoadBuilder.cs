/*
 * Keeps road tile objects in step with the game map and picks each tile's sprite by comparing its
 * eight neighbours with a set of templates. Tiles are added through CreateRoad or AddRoadTile, or
 * loaded once from legacy scene tiles in Start. They are removed in OnMapChanged, and every change
 * ends in RefreshRoadTiles, which also rebuilds roadside decorations from the map's decoration
 * list. Ghost tiles form a separate preview list; their sprites are matched against both real and
 * ghost roads.
 */
using System;
using UnityEngine;

public class KittyvilleRoadBuilder : MonoBehaviour {
	public IsoTools.IsoWorld isoWorld;
	private Camera isoCamera;
	public IsoTools.IsoObject roadPrefab;
	public GameObject roadsParent;
	public BetterList<IsoTools.IsoObject> roadList = new BetterList<IsoTools.IsoObject>();
	public IsoTools.IsoObject ghostRoadPrefab;
	public BetterList<IsoTools.IsoObject> ghostRoadList = new BetterList<IsoTools.IsoObject>();

	public TileSprite[] tileSprites;

	public GameObject oldRoadTilesParent;
	public DragCamera dragCamera;

	/// <summary>
	/// Only removes tiles the map no longer marks as road; it never adds any.
	/// </summary>
	public void OnMapChanged() {
		var hasUpdated = false;
		// Iterates backwards so that RemoveAt does not shift unvisited entries and skip one.
		for (var i = roadList.size - 1; i >= 0; i--) {
			if (!GameWorld.GameState.map.IsRoadTile((IntVector2)roadList [i].tilePositionXY)) {
				ObjectPool.Destroy(roadList [i].gameObject);
				roadList.RemoveAt (i);
				hasUpdated = true;
			}
		}

		if (hasUpdated) {
			RefreshRoadTiles ();
		}
	}

	void Start() {
		if (isoCamera == null) {
			isoCamera = isoWorld.GetComponent<Camera>();
		}

		// Legacy tiles placed by hand in the scene are turned into pooled road tiles, registered
		// as a road in the map, and then hidden.
		if (oldRoadTilesParent != null) {
			var oldRoadNodes = new BetterList<IntVector2>();
			for (var i = 0; i < oldRoadTilesParent.transform.childCount; i++) {
				var tile = oldRoadTilesParent.transform.GetChild (i).GetComponent<IsoTools.IsoObject> ();
				if (tile != null) {
					AddRoadTile (new IntVector2((int)tile.tilePositionX, (int)tile.tilePositionY));
					oldRoadNodes.Add (new IntVector2((int)tile.tilePositionX, (int)tile.tilePositionY));
				}
			}
			GameWorld.GameState.map.CreateRoad (oldRoadNodes, true);

			RefreshRoadTiles ();

			SceneToolbox.SetActive (oldRoadTilesParent, false);
		}
	}

	/// <summary>
	/// Lays tiles along the straight run from p1 to p2 inclusive and then re-matches every road
	/// sprite.
	/// </summary>
	public void CreateRoad(IntVector2 p1, IntVector2 p2) {
		BetterList<IntVector2> path = GetPathBetweenPoints (p1, p2);
		for (var i = 0; i < path.size; i++) {
			AddRoadTile (path [i]);
		}

		RefreshRoadTiles ();
	}

	/// <summary>
	/// Steps by the sign of each axis. For example, (2,3) to (5,3) steps by (1,0) and gives four
	/// tiles. The loop ends only when a step lands on p2, which holds when p2 - p1 lies along an
	/// axis or on an exact diagonal.
	/// </summary>
	BetterList<IntVector2> GetPathBetweenPoints(IntVector2 p1, IntVector2 p2) {
		var path = new BetterList<IntVector2>();

		IntVector2 dir = p2 - p1;
		if (dir.x != 0) {
			dir.x = dir.x / Mathf.Abs (dir.x);
		}
		if (dir.y != 0) {
			dir.y = dir.y / Mathf.Abs (dir.y);
		}

		var pos = p1;
		path.Add (pos);
		while (pos != p2) {
			pos += dir;
			path.Add (pos);
		}

		return path;
	}

	/// <summary>
	/// Skips positions that already hold a road, so calling it twice for one tile is harmless. It
	/// does not refresh sprites; callers do that afterwards.
	/// </summary>
	public void AddRoadTile(IntVector2 pos) {
		// check for existing ghosts/road/decoration tiles here
		for (var i = 0; i < roadList.size; i++) {
			if (Mathf.Approximately (roadList [i].positionX, pos.x) && Mathf.Approximately (roadList [i].positionY, pos.y)) {
				// found an existing road, get out of here
				return;
			}
		}

		var road = ObjectPool.Instantiate (roadPrefab.gameObject).GetComponent<IsoTools.IsoObject>();
		SceneToolbox.SetParent (road.gameObject, roadsParent, false);
		road.positionX = pos.x;
		road.positionY = pos.y;
		roadList.Add (road);
	}

	public void AddGhostRoadTile(IntVector2 pos) {
		// check for existing ghosts/road/decoration tiles here
		if (!GameWorld.GameState.map.IsTileAvailable(pos, false)) {
			return;
		}
		for (var i = 0; i < ghostRoadList.size; i++) {
			if (Mathf.Approximately (ghostRoadList [i].positionX, pos.x) && Mathf.Approximately (ghostRoadList [i].positionY, pos.y)) {
				// found an existing
				return;
			}
		}
		for (var i = 0; i < roadList.size; i++) {
			if (Mathf.Approximately (roadList [i].positionX, pos.x) && Mathf.Approximately (roadList [i].positionY, pos.y)) {
				return;
			}
		}

		var road = ObjectPool.Instantiate (ghostRoadPrefab.gameObject).GetComponent<IsoTools.IsoObject>();
		SceneToolbox.SetParent (road.gameObject, this.gameObject, false);
		road.positionX = pos.x;
		road.positionY = pos.y;
		ghostRoadList.Add (road);

		RefreshGhostRoadTiles();
	}

	/// <summary>
	/// Ghost sprites are matched against real roads and ghosts together, so a preview joins
	/// visually onto existing road. Real road sprites are left unchanged.
	/// </summary>
	private void RefreshGhostRoadTiles () {
		var tiles = new BetterList<IsoTools.IsoObject>();
		tiles.AddRange (roadList);
		tiles.AddRange (ghostRoadList);

		for (var i = 0; i < ghostRoadList.size; i++) {
			RefreshRoadTile (ghostRoadList [i], tiles);
		}
	}

	/// <summary>
	/// Real roads are matched only against other real roads, so ghosts never change a committed
	/// tile's sprite.
	/// </summary>
	public void RefreshRoadTiles () {
		for (var i = 0; i < roadList.size; i++) {
			RefreshRoadTile (roadList [i], roadList);
		}

		GenerateDecorations ();
	}

	[System.Serializable]
	public class DecorationsDetails {
		public KittyvilleIntersection kittyvilleIntersectionPrefab;
		public KittyvilleStreetLights kittyvilleStreetLightsPrefab;
		public KittyvilleDecoration kittyvilleManholePrefab;
		public KittyvilleGrate kittyvilleGratePrefab;
		public KittyvillePostboxes kittyvillePostboxPrefab;
	}
	public DecorationsDetails decorationDetails = new DecorationsDetails();
	public BetterList<KittyvilleDecoration> decorations = new BetterList<KittyvilleDecoration>();

	/// <summary>
	/// Rebuilds the scene objects from the map's decoration list. Each object that matches by tile
	/// and type is reused, and anything left over in the old list is returned to the pool.
	/// </summary>
	void GenerateDecorations() {
		var gameMap = GameWorld.GameState.map;
		var updatedDecorations = new BetterList<KittyvilleDecoration>();

		for (var i = 0; i < gameMap.decorations.size; i++) {
			var decoration = gameMap.decorations [i];
			bool keepGoing = false;

			if (decoration.type == GameMap.Decoration.DecorationType.Intersection) {
				var decorationObject = GetOrCreateDecoration (decoration.position, decoration.seed, decoration.adjacentRoads, decoration.type, decorationDetails.kittyvilleIntersectionPrefab, ref updatedDecorations) as KittyvilleIntersection;
				// An intersection that is not showing signals also gets street lights on the same
				// tile.
				if (!decorationObject.showingSignals) {
					keepGoing = true;
				}
			}

			if (decoration.type == GameMap.Decoration.DecorationType.StreetLights || keepGoing) {
				GetOrCreateDecoration (decoration.position, decoration.seed, decoration.adjacentRoads, GameMap.Decoration.DecorationType.StreetLights, decorationDetails.kittyvilleStreetLightsPrefab, ref updatedDecorations);
			}

			if (decoration.type == GameMap.Decoration.DecorationType.Manhole) {
				GetOrCreateDecoration (decoration.position, decoration.seed, decoration.adjacentRoads, decoration.type, decorationDetails.kittyvilleManholePrefab, ref updatedDecorations);
			}

			if (decoration.type == GameMap.Decoration.DecorationType.Grate) {
				GetOrCreateDecoration (decoration.position, decoration.seed, decoration.adjacentRoads, decoration.type, decorationDetails.kittyvilleGratePrefab, ref updatedDecorations);
			}

			if (decoration.type == GameMap.Decoration.DecorationType.Postbox) {
				GetOrCreateDecoration (decoration.position, decoration.seed, decoration.adjacentRoads, decoration.type, decorationDetails.kittyvillePostboxPrefab, ref updatedDecorations);
			}
		}

		// After this removal, decorations holds only the objects no map entry asked for.
		for (var i = 0; i < updatedDecorations.size; i++) {
			decorations.Remove (updatedDecorations [i]);
		}

		for (var i = 0; i < decorations.size; i++) {
			ObjectPool.Destroy (decorations [i].gameObject);
		}

		decorations = updatedDecorations;
	}

	/// <summary>
	/// A newly made object is placed on its tile, its children's iso positions are fixed, and it is
	/// tracked in decorations. Both new and reused objects are re-initialised with the map's seed
	/// and neighbouring roads. Each object goes into updatedDecorations once.
	/// </summary>
	KittyvilleDecoration GetOrCreateDecoration(IntVector2 position, int seed, bool[] adjacentRoads, GameMap.Decoration.DecorationType type, KittyvilleDecoration prefab, ref BetterList<KittyvilleDecoration> updatedDecorations) {
		var decoration = GetDecoration (position, type);
		if (decoration == null) {
			decoration = ObjectPool.Instantiate (prefab.gameObject).GetComponent<KittyvilleDecoration> ();
			decoration.isoObject.tilePosition = position;
			SceneToolbox.SetParent(decoration.gameObject, this.gameObject, false);

			var isoObjects = decoration.GetComponentsInChildren<IsoTools.IsoObject>();
			foreach (var isoObject in isoObjects) {
				isoObject.FixIsoPosition();
			}

			decorations.Add(decoration);
		}

		decoration.Init (seed, adjacentRoads);

		if (!updatedDecorations.Contains (decoration)) {
			updatedDecorations.Add(decoration);
		}

		return decoration;
	}

	/// <summary>
	/// Linear search by tile and type; returns null when nothing matches.
	/// </summary>
	KittyvilleDecoration GetDecoration(IntVector2 pos, GameMap.Decoration.DecorationType type) {
		for (var i = 0; i < decorations.size; i++) {
			var decoration = decorations [i].isoObject;
			if (Mathf.Approximately (decoration.tilePositionX, pos.x) && Mathf.Approximately (decoration.tilePositionY, pos.y) && decorations[i].type == type) {
				return decorations [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Reused 3x3 neighbour buffer. The first index is the x offset plus 1, and the second is 1
	/// minus the y offset, so [0][0] is x-1, y+1. The centre cell stays false.
	/// </summary>
	bool[][] adjacentRoads;
	void RefreshRoadTile(IsoTools.IsoObject tile, BetterList<IsoTools.IsoObject> roads) {
		// set up initial array
		if (adjacentRoads == null) {
			adjacentRoads = new bool[3][];
			for (var i = 0; i < adjacentRoads.Length; i++) {
				adjacentRoads [i] = new bool[3];
			}
		}

		for(var i = 0; i < 3; i++) {
			for(var j = 0; j < 3; j++) {
				adjacentRoads[i][j] = false;
			}
		}

		adjacentRoads [1] [1] = false;

		// Every road in the list is tested against all eight neighbour offsets of this tile, so
		// the cost grows with the list's length for each tile refreshed.
		for (var i = 0; i < roads.size; i++) {
			var road = roads [i];

			// map the state of the surrounding tiles as booleans
			// 2, 1, 0
			// 1, 1, 0
			// 0, 0, 0

			// 2,2  1,2  0,2
			// 2,1  1,1  0,1
			// 2,0  1,0  0,0
			if (MathToolbox.Approx(road.positionX, tile.positionX - 1) && MathToolbox.Approx(road.positionY, tile.positionY + 1)) {
				adjacentRoads [0] [0] = true;
			}
			if (MathToolbox.Approx (road.positionX, tile.positionX) && MathToolbox.Approx (road.positionY, tile.positionY + 1)) {
				adjacentRoads [1] [0] = true;
			}
			if (MathToolbox.Approx (road.positionX, tile.positionX + 1) && MathToolbox.Approx (road.positionY, tile.positionY + 1)) {
				adjacentRoads [2] [0] = true;
			}

			if (MathToolbox.Approx (road.positionX, tile.positionX - 1) && MathToolbox.Approx (road.positionY, tile.positionY)) {
				adjacentRoads [0] [1] = true;
			}
			if (MathToolbox.Approx (road.positionX, tile.positionX + 1) && MathToolbox.Approx (road.positionY, tile.positionY)) {
				adjacentRoads [2] [1] = true;
			}

			if (MathToolbox.Approx (road.positionX, tile.positionX - 1) && MathToolbox.Approx (road.positionY, tile.positionY - 1)) {
				adjacentRoads [0] [2] = true;
			}
			if (MathToolbox.Approx (road.positionX, tile.positionX) && MathToolbox.Approx (road.positionY, tile.positionY - 1)) {
				adjacentRoads [1] [2] = true;
			}
			if (MathToolbox.Approx (road.positionX, tile.positionX + 1) && MathToolbox.Approx (road.positionY, tile.positionY - 1)) {
				adjacentRoads [2] [2] = true;
			}
		}

		var sprite = GetSpriteForTile (adjacentRoads);

		tile.GetComponent<SpriteRenderer> ().sprite = sprite;
		var roadTile = tile.GetComponent<RoadTile> ();
		roadTile.tileSprite.sprite = sprite;

		// Row 0 of the buffer, the y+1 side, is stored as the top row, indexed by x column.
		roadTile.tileSprite.adjacentTilesTop [0] = adjacentRoads [0] [0];
		roadTile.tileSprite.adjacentTilesTop [1] = adjacentRoads [1] [0];
		roadTile.tileSprite.adjacentTilesTop [2] = adjacentRoads [2] [0];

		roadTile.tileSprite.adjacentTilesCenter [0] = adjacentRoads [0] [1];
		roadTile.tileSprite.adjacentTilesCenter [1] = adjacentRoads [1] [1];
		roadTile.tileSprite.adjacentTilesCenter [2] = adjacentRoads [2] [1];

		roadTile.tileSprite.adjacentTilesBottom [0] = adjacentRoads [0] [2];
		roadTile.tileSprite.adjacentTilesBottom [1] = adjacentRoads [1] [2];
		roadTile.tileSprite.adjacentTilesBottom [2] = adjacentRoads [2] [2];
	}

	/// <summary>
	/// Each template scores +1 for each neighbour it needs that is present and -1 for each one it
	/// needs that is missing. Extra neighbours are not counted. For example, a tile with roads at
	/// x-1 and x+1 scores 2 on a template needing exactly those two, and 0 on one needing all four
	/// sides. The first highest score wins; if none is above 0, template 0 is used.
	/// </summary>
	Sprite GetSpriteForTile(bool[][] adjacentRoads) {
		int longestMatchIndex = 0;
		int longestMatchLength = 0;

		// loop through the templates
		for (var k = 0; k < this.tileSprites.Length; k++) {
			var tileSprite = this.tileSprites[k];
			int localMatch = 0;

			for(var i = 0; i < 3; i++) {
				bool[] tileSpriteData = tileSprite.adjacentTilesTop;
				if (i == 1) {
					tileSpriteData = tileSprite.adjacentTilesCenter;
					} else if (i == 2) {
					tileSpriteData = tileSprite.adjacentTilesBottom;
					}

				for(var j = 0; j < 3; j++) {
					if (tileSpriteData[j] && adjacentRoads[j][i]) {
						localMatch++;
					} else if (tileSpriteData[j] && !adjacentRoads[j][i]) {
						localMatch--;
					}
				}
			}

			if (localMatch > longestMatchLength) {
				longestMatchLength = localMatch;
				longestMatchIndex = k;
			}
		}

		return this.tileSprites[longestMatchIndex].sprite;
	}

	/// <summary>
	/// Passes the ghost prefab's pool to ObjectPool.ResetPool and empties the ghost list, so later
	/// previews start from nothing.
	/// </summary>
	public void HideGhostRoad() {
		ObjectPool.ResetPool (ghostRoadPrefab.gameObject);
		ghostRoadList.Clear ();
	}
}
