/*
 * Builds the ground around the town map: a fence ring along the map bounds, pooled obstacle
 * objects matching the map's obstacle list, and ground-detail sprites, plus a Generate pass that
 * scatters grass prefabs over a rectangle. Awake caches the detail renderers and their tile
 * positions and hides the fence templates. Start and the map's size-changed event rebuild the
 * fence pieces, regenerate the grass overlay, then run MapChanged. MapChanged, also run on every
 * map change, shows or hides fence pieces, reconciles obstacle objects with the map and re-picks
 * each detail sprite and tint.
 */
using UnityEngine;
using System.Collections.Generic;
using IsoTools;

public class KittyvilleGrassGen : MonoBehaviour
{
	public GameObject grassParent;
	public GameObject detailParent;
	public IsoObject grassPrefab;

	public IsoWorld isoWorld;

	public GameObject[] avoidObjectParents;
	public Sprite defaultGrassSprite;
	public Sprite[] alternateGrassSprites;
	public Sprite[] groundSprites;
	public IsoObject[] obstaclePrefabs;

	public int minX;
	public int maxX;
	public int minY;
	public int maxY;

	public int outerRegionMinX;
	public int outerRegionMinY;
	public int outerRegionMaxX;
	public int outerRegionMaxY;

	public int hollowMiddleX = 10;
	public int hollowMiddleY = 10;

	/// <summary>
	/// Obstacle objects currently placed, matched to map obstacles by position in MapChanged.
	/// </summary>
	private BetterList<IsoObject> obstacles = new BetterList<IsoObject>();
	/// <summary>
	/// Scratch list that MapChanged fills and then swaps with obstacles.
	/// </summary>
	private BetterList<IsoObject> newObstacleList = new BetterList<IsoObject>();
	/// <summary>
	/// Buttons that already have the click handler, so a reused pooled obstacle does not get a
	/// second one.
	/// </summary>
	private HashSet<SceneButton> wiredObstacleButtons = new HashSet<SceneButton>();

	private SpriteRenderer[] detailRenderers;
	/// <summary>
	/// Tile positions of the detail renderers, gathered once in SetupDetailPositions.
	/// </summary>
	private BetterList<IntVector2> validDetailPositions = new BetterList<IntVector2>();
	/// <summary>
	/// False until the first MapChanged finishes; out-of-bounds tiles that are not grain field get
	/// their ground sprite only on that first pass.
	/// </summary>
	private bool updatedOOBGroundRenderers;

	public BetterList<IntVector2> ValidDetailsPositions
	{
		get { return validDetailPositions; }
	}

	void Awake()
	{
		SetupDetailPositions();
		// The four fence templates stay hidden; MapSizeChanged clones them through ObjectPool.
		SceneToolbox.SetActive(fenceSW, false);
		SceneToolbox.SetActive(fenceSE, false);
		SceneToolbox.SetActive(fenceNW, false);
		SceneToolbox.SetActive(fenceNE, false);
	}

	void OnEnable()
	{
		GameWorld.GameState.map.onMapSizeChanged += new System.Action(this.MapSizeChanged);
		GameWorld.GameState.map.onMapChanged += new System.Action(this.MapChanged);
	}

	void OnDisable()
	{
		GameWorld.GameState.map.onMapSizeChanged -= new System.Action(this.MapSizeChanged);
		GameWorld.GameState.map.onMapChanged -= new System.Action(this.MapChanged);
	}

	void Start()
	{
		this.MapSizeChanged();
	}
	
	/// <summary>
	/// Linear search returning the first obstacle at the tile, or null.
	/// </summary>
	GameObject GetObstacle(IntVector2 pos)
	{
		for (int i = 0; i < this.obstacles.size; i++)
		{
			if (Mathf.Approximately(this.obstacles[i].position.x, pos.x) && Mathf.Approximately((float)this.obstacles[i].position.y, pos.y))
			{
				return this.obstacles[i].gameObject;
			}
		}

		return null;
	}

	public void SetupDetailPositions()
	{
		// Runs only once; every SpriteRenderer under detailParent is expected to carry an
		// IsoObject.
		if (this.detailRenderers == null)
		{
			this.detailRenderers = this.detailParent.GetComponentsInChildren<SpriteRenderer>();
			this.validDetailPositions.Clear();

			for(int i = 0; i < this.detailRenderers.Length; i++)
			{
				IsoObject isoObject = this.detailRenderers[i].GetComponent<IsoObject>();
				this.validDetailPositions.Add(new IntVector2(isoObject.positionX, isoObject.positionY));
			}
		}
	}

	public void MapSizeChanged()
	{
		// Reset fence objects.
		ObjectPool.ResetPool(this.fenceSW);
		ObjectPool.ResetPool(this.fenceNW);
		ObjectPool.ResetPool(this.fenceSE);
		ObjectPool.ResetPool(this.fenceNE);
		GameMap map = GameWorld.GameState.map;
		// The pool reset above leaves old references stale, so the tile list is rebuilt from
		// scratch.
		this.fencePieces.Clear();
		Bounds mapBounds = map.GetBounds();
		IntVector2 min = new IntVector2(mapBounds.min.x, mapBounds.min.y);
		IntVector2 max = new IntVector2(mapBounds.max.x, mapBounds.max.y);
		// Every tile in the inclusive bounds is visited but only edge tiles get pieces; a corner
		// such as (min.x, min.y) gets two, SW and SE.
		for (int ix = min.x; ix <= max.x; ix++)
		{
			for (int jx = min.y; jx <= max.y; jx++)
			{
				float fenceHeight = 0.65f;
				IsoObject isoObjectFence = null;
				// Fixed per tile, value 0 to 2, e.g. (3, 5) gives 6 % 3 = 0 and (-2, 0) gives |-2
				// % 3| = 2, so each sprite array needs at least three entries.
				int randomIndex = Mathf.Abs((ix ^ jx) % 3);
				Sprite[] sprites = this.fenceSESprite;
				if (ix == min.x)
				{
					isoObjectFence = ObjectPool.Instantiate(this.fenceSW, base.transform).GetComponent<IsoObject>();
					isoObjectFence.tilePosition = new Vector3(ix - 0.25f, jx, fenceHeight);
					this.fencePieces.Add(new KeyValuePair<IntVector2, IsoObject>(new IntVector2(ix, jx), isoObjectFence));
					sprites = this.fenceSWSprite;
					isoObjectFence.GetComponentInChildren<SpriteRenderer>().sprite = sprites[randomIndex];
				}
				if (ix == max.x)
				{
					isoObjectFence = ObjectPool.Instantiate(this.fenceNE, base.transform).GetComponent<IsoObject>();
					isoObjectFence.tilePosition = new Vector3(ix + 0.25f, jx, -fenceHeight);
					this.fencePieces.Add(new KeyValuePair<IntVector2, IsoObject>(new IntVector2(ix, jx), isoObjectFence));
					// NE pieces reuse the SW sprite set and NW pieces the SE set.
					sprites = this.fenceSWSprite;
					isoObjectFence.GetComponentInChildren<SpriteRenderer>().sprite = sprites[randomIndex];
				}
				if (jx == min.y)
				{
					isoObjectFence = ObjectPool.Instantiate(this.fenceSE, base.transform).GetComponent<IsoObject>();
					isoObjectFence.tilePosition = new Vector3(ix, jx - 0.25f, fenceHeight);
					this.fencePieces.Add(new KeyValuePair<IntVector2, IsoObject>(new IntVector2(ix, jx), isoObjectFence));
					sprites = this.fenceSESprite;
					isoObjectFence.GetComponentInChildren<SpriteRenderer>().sprite = sprites[randomIndex];
				}
				if (jx == max.y)
				{
					isoObjectFence = ObjectPool.Instantiate(this.fenceNW, base.transform).GetComponent<IsoObject>();

					isoObjectFence.tilePosition = new Vector3(ix, jx + 0.25f, -fenceHeight);
					this.fencePieces.Add(new KeyValuePair<IntVector2, IsoObject>(new IntVector2(ix, jx), isoObjectFence));
					sprites = this.fenceSESprite;
					isoObjectFence.GetComponentInChildren<SpriteRenderer>().sprite = sprites[randomIndex];
				}
			}
		}
		// A KittyvilleGrassOverlay child is required here.
		KittyvilleGrassOverlay kittyvilleGrassOverlay = this.GetComponentInChildren<KittyvilleGrassOverlay>();
		kittyvilleGrassOverlay.Generate();
		// The freshly placed pieces get their per-tile visibility from MapChanged.
		this.MapChanged();
	}

	public void MapChanged()
	{
		KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
		IsoWorld isoWorld = sceneRoot.isoWorld;
		GameMap map = GameWorld.GameState.map;
		Bounds mapBounds = map.GetBounds();
		IntVector2 min = new IntVector2(mapBounds.min.x, mapBounds.min.y);
		IntVector2 max = new IntVector2(mapBounds.max.x, mapBounds.max.y);

		for(int i = min.x; i <= max.x; i++)
		{
			for(int j = min.y; j <= max.y; j++)
			{
				// A fence piece is shown unless its tile holds a house or is a road tile one step
				// straight from the out-of-town travel door.
				bool buildingFencesDisplaying = true;

				if(map.IsBuildingTile(new IntVector2(i,j)))
				{
					int tempBuildingID = map.mapNodes[new IntVector2(i, j)].buildingId;
					Building tempBuilding = null;

					// An id of -1 is treated as no building.
					if(tempBuildingID != -1)
					{
						tempBuilding = map.GetBuildingByID(tempBuildingID);
					}

					if(tempBuilding != null && LocationHelper.IsLocationAHouse(tempBuilding.townKey))
					{
						buildingFencesDisplaying = false;
					}
				}
				
				if(map.IsRoadTile(new IntVector2(i,j)))
				{
					// E.g. with the door at (10, 0), road tiles (9, 0) and (11, 0) hide their
					// fence so the road can leave town.
					Building travelDoor = map.GetBuilding(LocationHelper.outOfTownLocationKey);
					
					if(Mathf.Abs(travelDoor.gridPositionX - i) == 1 && travelDoor.gridPositionY == j)
					{
						buildingFencesDisplaying = false;
					}
					else if(Mathf.Abs(travelDoor.gridPositionY - j) == 1 && travelDoor.gridPositionX == i)
					{
						buildingFencesDisplaying = false;
					}
				}

				// All pieces on this tile are toggled; corner tiles have two.
				for(int k = 0; k < this.fencePieces.size; k++)
				{
					KeyValuePair<IntVector2, IsoObject> fencePiece = this.fencePieces[k];
					if(fencePiece.Key == new IntVector2(i,j))
					{
						SceneToolbox.SetActive(fencePiece.Value.gameObject, buildingFencesDisplaying);
					}
				}
			}
		}

		// Reconciliation: an object already at an obstacle's truncated position is reused,
		// otherwise one is pooled from obstaclePrefabs by the obstacle's index; everything kept
		// lands in newObstacleList.
		this.newObstacleList.Clear();
		for (int y = 0; y < map.obstacles.size; y++)
		{
			Vector2 screenPos = map.obstacles[y].position;
			int index = map.obstacles[y].index;
			GameObject obstacleObject = this.GetObstacle(new IntVector2((int)screenPos.x, (int)screenPos.y));
			if (obstacleObject == null)
			{
				obstacleObject = ObjectPool.Instantiate(this.obstaclePrefabs[index].gameObject);
				SceneToolbox.SetParent(obstacleObject, base.gameObject, false);
				SceneButton sceneButton = obstacleObject.GetComponent<SceneButton>();
				// HashSet.Add is false for a button already wired, so a reused object keeps a
				// single click handler.
				if (this.wiredObstacleButtons.Add(sceneButton))
				{
					sceneButton.OnClick += () =>
					{
						sceneRoot.kittyvilleInput.OnObstacleSelected(sceneButton.gameObject);
					};
				}
			}
			
			IsoObject isoObject = obstacleObject.GetComponent<IsoObject>();
			isoObject.positionX = (int)screenPos.x;
			isoObject.positionY = (int)screenPos.y;
			SpriteRenderer[] spriteRenderers = obstacleObject.GetComponentsInChildren<SpriteRenderer>();

			// Obstacles outside the map bounds are tinted grey at 0.8.
			bool isInBounds = map.IsPositionInBounds(screenPos);

			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				if(isInBounds)
				{
					spriteRenderers[i].color = Color.white;
				}
				else
				{
					spriteRenderers[i].color = new Color(0.8f, 0.8f, 0.8f, 1f);
				}
			}

			this.newObstacleList.Add(isoObject);
		}
		
		// Kept objects leave the old list, so only obstacles no longer on the map remain to be
		// destroyed.
		for (int z = 0; z < this.newObstacleList.size; z++)
		{
			this.obstacles.Remove(this.newObstacleList[z]);
		}
		
		for (int aa = 0; aa < this.obstacles.size; aa++)
		{
			ObjectPool.Destroy(this.obstacles[aa].gameObject);
		}
		
		// Swapping reuses both lists, leaving the cleared one as next call's scratch buffer.
		BetterList<IsoObject> betterList = this.obstacles;
		this.obstacles = this.newObstacleList;
		this.newObstacleList = betterList;
		this.newObstacleList.Clear();

		Color inBoundsColor = new Color(1f, 1f, 1f, 1f);
		Color outBoundsColor = new Color(0.8f, 0.8f, 0.8f, 1f);

		// Each renderer's screen position is converted to iso space and rounded to its tile.
		for(int i = 0; i < this.detailRenderers.Length; i++)
		{
			Vector3 screenPos = this.detailRenderers[i].transform.position;
			Vector3 isoPos = isoWorld.ScreenToIso(screenPos, 0f);
			isoPos.x = Mathf.RoundToInt(isoPos.x);
			isoPos.y = Mathf.RoundToInt(isoPos.y);

			IntVector2 position = new IntVector2(isoPos.x, isoPos.y);

			bool isRoad = map.IsRoadTile(position);
			bool isObstacle = map.IsObstacleTile(position);

			// Roads and in-bounds building tiles get no ground sprite; the rest take groundSprites
			// indexed by ground type.
			if(isRoad)
			{
				this.detailRenderers[i].sprite = null;
			}
			else
			{
				bool isInBounds = map.IsPositionInBounds(position);
				bool isBuilding = map.IsBuildingTile(position);

				if(isInBounds && isBuilding)
				{
					this.detailRenderers[i].sprite = null;
				}
				else
				{
					int tileDetail = map.GetGroundType(new IntVector2(position.x, position.y));
					// Types 11 and 15 count as grain field, which is refreshed even outside the
					// bounds.
					bool isGrainField = tileDetail == 11 || tileDetail == 15;
					// After the first pass, out-of-bounds tiles that are not grain field keep
					// whatever sprite they already have.
					if(isInBounds || updatedOOBGroundRenderers == false || isGrainField)
					{
						// A ground type of -1 falls back to sprite index 0.
						if(tileDetail == -1)
						{
							tileDetail = 0;
						}

						this.detailRenderers[i].sprite = this.groundSprites[tileDetail];

						if(isInBounds)
						{
							if(this.detailRenderers[i].color != inBoundsColor)
							{
								this.detailRenderers[i].color = inBoundsColor;
							}
						}
						else if(this.detailRenderers[i].color != outBoundsColor)
						{
							this.detailRenderers[i].color = outBoundsColor;
						}
						
						this.detailRenderers[i].sortingOrder = 10;
						
						if(tileDetail >= 12 && tileDetail < 15)
						{
							this.detailRenderers[i].sortingOrder = 10;
						}
						
						this.detailRenderers[i].transform.position = screenPos;
					}
				}
			}

			// Renderers left without a sprite are deactivated, and reactivated once a later pass
			// gives them one.
			SceneToolbox.SetActive(this.detailRenderers[i].gameObject, this.detailRenderers[i].sprite != null);
		}

		// From here on only in-bounds and grain-field tiles are repainted.
		updatedOOBGroundRenderers = true;
	}

	/// <summary>
	/// Toggles every piece with no per-tile rules; the next MapChanged reapplies the house and door
	/// hiding.
	/// </summary>
	public void ShowFencePieces(bool show)
	{
		for(int i = 0; i < this.fencePieces.Count; i++)
		{
			SceneToolbox.SetActive(this.fencePieces[i].Value.gameObject, show);
		}
	}

	public GameObject fenceSW;
	public GameObject fenceNW;
	public GameObject fenceNE;
	public GameObject fenceSE;
	public Sprite[] fenceSWSprite;
	public Sprite[] fenceSESprite;
	/// <summary>
	/// Each piece paired with its edge tile; corner tiles appear twice.
	/// </summary>
	private BetterList<KeyValuePair<IntVector2, IsoObject>> fencePieces = new BetterList<KeyValuePair<IntVector2, IsoObject>>();

	/// <summary>
	/// Scatters grass over columns minX to maxX - 1 and rows minY to maxY - 1, skipping a hollow
	/// middle, thinning out beyond the outer region, and avoiding tiles held by direct children of
	/// avoidObjectParents.
	/// </summary>
	public void Generate(bool removeISOComponents)
	{
		// Clear the parent object.
		this.Remove();

		// Verify the region bounds.
		if (this.maxX < this.minX)
		{
			// E.g. minX 5 and maxX 3 becomes maxX 6, a single column.
			this.maxX = this.minX + 1;
		}
		if (this.maxY < this.minY)
		{
			this.maxY = this.minY + 1;
		}

		// Find the objects we want to avoid.
		BetterList<IsoObject> avoidObjects = new BetterList<IsoObject>();
		for (int i = 0; i < this.avoidObjectParents.Length; i++)
		{
			for (int j = 0; j < this.avoidObjectParents[i].transform.childCount; j++)
			{
				IsoObject isoObject = this.avoidObjectParents[i].transform.GetChild(j).GetComponent<IsoObject>();
				if (isoObject != null)
				{
					avoidObjects.Add(isoObject);
				}
			}
		}

		// Generate the object.
		BetterList<IsoObject> grassIsoObjects = new BetterList<IsoObject>();
		int hollowHalfWidth = this.hollowMiddleX / 2;
		int hollowHalfHeight = this.hollowMiddleY / 2;
		// Integer Random.Range excludes its upper bound, so both steps are 2, 3 or 4.
		int columnStep = Random.Range(2, 5);
		int rowStep = Random.Range(2, 5);

		for (int k = this.minX; k < this.maxX; k++)
		{
			for (int l = this.minY; l < this.maxY; l++)
			{
				bool placeGrass = true;
				
				// Skips the hollow middle, e.g. hollowMiddleX 10 gives hollowHalfWidth 5 and excludes k from -5
				// to 4.
				if (k > -hollowHalfWidth - 1 && k < hollowHalfWidth && l > -hollowHalfHeight - 1 && l < hollowHalfHeight)
				{
					continue;
				}

				// Outside the outer region a tile is skipped unless k is a multiple of columnStep
				// or l a multiple of rowStep; e.g. steps 3 and 2 skip (4, 5) but keep (6, 5),
				// after which both steps are rolled again.
				if (k <= this.outerRegionMinX || k >= this.outerRegionMaxX || l <= this.outerRegionMinY || l >= this.outerRegionMaxY)
				{
					if(k % columnStep != 0 && l % rowStep != 0)
					{
						continue;
					}
					else
					{
						columnStep = Random.Range(2, 5);
						rowStep = Random.Range(2, 5);
					}
				}

				// Check for avoid objects.
				for (int i = 0; i < avoidObjects.size; i++)
				{
					if (avoidObjects[i].tilePositionX == k && avoidObjects[i].tilePositionY == l)
					{
						placeGrass = false;
						break;
					}
				}

				// Spawn a grass prefab.
				if(placeGrass)
				{
					GameObject grassObject = Object.Instantiate(this.grassPrefab.gameObject);
					grassObject.SetActive(true);
					SceneToolbox.SetParent(grassObject, this.grassParent, false);
					IsoObject isoObject = grassObject.GetComponent<IsoObject>();
					isoObject.tilePositionX = k;
					isoObject.tilePositionY = l;
					grassIsoObjects.Add(isoObject);
					
					// Alternate sprites are picked uniformly, and only when the array is not
					// empty.
					if(ToolBox.ProbabilityCheck(1,15) && alternateGrassSprites.Length > 0)
					{
						SpriteRenderer renderer = grassObject.GetComponent<SpriteRenderer>();
						int randomIndex = Random.Range(0, alternateGrassSprites.Length);
						renderer.sprite = alternateGrassSprites[randomIndex];
					}
				}
			}
		}

		// Remove all iso object components.
		if (removeISOComponents)
		{
			// Only the IsoObject components go; the grass objects and their sprites remain in
			// place.
			for (int i = 0; i < grassIsoObjects.size; i++)
			{
				Object.DestroyImmediate(grassIsoObjects[i]);
			}
		}
	}

	// Completely remove all generated object.
	private void Remove()
	{
		// Iterating backwards keeps indices valid while DestroyImmediate removes each child at
		// once.
		for (int i = grassParent.transform.childCount-1; i >= 0; i--)
		{
			Object.DestroyImmediate(this.grassParent.transform.GetChild(i).gameObject);
		}
	}

}
