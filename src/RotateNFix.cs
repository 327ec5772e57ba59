/*
 * Runs a 5×5 wire-or-pipe repair puzzle. The player drags tiles to swap them until a connected
 * route runs from a cap on the left edge to a cap on the right edge. Populate drives each round:
 * it runs Init once, plans a random route across the node graph, builds tiles that match it, then
 * swaps some route tiles with off-route ones. Every counted swap runs TestPath and adds a move.
 * The round ends when the route connects or the moves run out, optionally via a rating box that
 * records the seed; GameFinished then pays any jackpot and raises onGameComplete.
 */
using DarkTonic.MasterAudio;
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RotateNFix : MonoBehaviour
{
	/// <summary>
	/// Seed lists per difficulty, serialized with FullSerializer to a JSON file by SaveSeeds and
	/// read back by LoadSeeds; YesRatingPressed adds the current seed to the list for difficulty 1,
	/// 2 or 3.
	/// </summary>
	public class DifficultySeeds
	{
		public BetterList<int> easySeeds = new BetterList<int>();

		public BetterList<int> mediumSeeds = new BetterList<int>();

		public BetterList<int> hardSeeds = new BetterList<int>();
	}

	/// <summary>
	/// Raised at the end of GameFinished with whether the route was connected and the move count
	/// passed into that coroutine.
	/// </summary>
	public Action<bool, int> onGameComplete;

	public const int gridWidth = 5;

	public const int gridHeight = 5;

	public Transform buttonsParent;

	public Transform grid;

	public Transform startPointGrid;

	public Transform endPointGrid;

	public RotateTile buttonTilePrefab;

	public RotateTile straightTilePrefab;

	public RotateTile cornerTilePrefab;

	public RotateTile blockerTilePrefab;

	public RotateTile endPointPrefab;

	public RotateTile emptyTilePrefab;

	public RotateTile blankTilePrefab;

	/// <summary>
	/// Move budget for the round; OnTileRotated ends the round once movesTaken reaches it.
	/// </summary>
	private int allowedMoves;

	/// <summary>
	/// Counted swaps this round. CheatButtonPressed can lower it by two, giving moves back.
	/// </summary>
	private int movesTaken;

	/// <summary>
	/// Number of route tiles ScramblePathMove tries to displace. It is also the jackpot threshold:
	/// finishing in this many moves or fewer, without cheating, earns bonusCoins.
	/// </summary>
	private int changes;

	/// <summary>
	/// Input blocker kept active from Populate until the intro tutorial ends, and again once the
	/// round is over.
	/// </summary>
	public GameObject blockInput;

	/// <summary>
	/// Set at the end of Init so that buttons, nodes and neighbour links are built only once across
	/// repeated Populate calls.
	/// </summary>
	private bool inited;

	public GameObject cheatButtonPrefab;

	public GameObject cheatButtonParent;

	private GameObject cheatButtonObject;

	private uint cheatCost;

	/// <summary>
	/// Once true, the cheat button is not shown again and GameFinished withholds the jackpot.
	/// </summary>
	private bool hasCheated;

	public GameObject draggedButtonParent;

	/// <summary>
	/// Grid cell whose button and wire follow the pointer in Update while isDraggingButton is set.
	/// </summary>
	private IntVector2 draggedButton;

	private bool isDraggingButton;

	/// <summary>
	/// World positions captured when a drag begins; on release, the tile being swapped in is
	/// tweened back to these spots.
	/// </summary>
	private Vector3 dragStartPositionButton;

	private Vector3 dragStartPositionWire;

	public GameObject attemptBarParent;

	private AttemptBar attemptBar;

	private Sprite attemptIcon;

	public Sprite pipesAttemptIcon;

	public Sprite wiresAttemptIcon;

	public UIResultsText resultsText;

	/// <summary>
	/// Count of blocker tiles placed by CreateTilesForPath.
	/// </summary>
	private int emptyTiles;

	/// <summary>
	/// Jackpot reward; Init replaces the default with the value RewardHelper gives for the current
	/// mini-game difficulty.
	/// </summary>
	private uint bonusCoins = 10u;

	/// <summary>
	/// The live tile at each cell, indexed [x, y] with y growing downward (FollowWire maps Up to y
	/// - 1). Swaps move entries in this array, and each tile's position is rewritten to its new
	/// cell.
	/// </summary>
	private RotateTile[,] redWires = new RotateTile[gridWidth, gridHeight];

	/// <summary>
	/// Planned route. Entry 0 sits one cell left of column 0 and the last entry one cell right of
	/// column 4, so both end entries lie outside the grid; the entries between them are real cells.
	/// </summary>
	private BetterList<IntVector2> redPath = new BetterList<IntVector2>();

	private KittyMessageUI kittyUI = new KittyMessageUI();

	/// <summary>
	/// Path-planning graph with one node per cell, linked to its four neighbours in Init.
	/// </summary>
	private Dictionary<IntVector2, GameMap.MapNode> nodes = new Dictionary<IntVector2, GameMap.MapNode>();

	/// <summary>
	/// Route cells already displaced during scrambling. It stops a cell being picked twice and
	/// keeps GetValidSwappableTile off those cells.
	/// </summary>
	private BetterList<IntVector2> changesList = new BetterList<IntVector2>();

	/// <summary>
	/// Buttons keyed by cell, built once in Init. The keys never change; only the tiles in redWires
	/// are swapped.
	/// </summary>
	private Dictionary<IntVector2, Button> buttons = new Dictionary<IntVector2, Button>();

	/// <summary>
	/// Drives the attempt icon, the tile art, and whether the rating box may appear; only "wires"
	/// allows the rating box.
	/// </summary>
	private string skin = "wires";

	public bool canGenerateStraightPieces = true;

	private int difficulty = 1;

	private DifficultySeeds seeds = new DifficultySeeds();

	public GameObject ratingBox;

	public TextMeshProUGUI difficultyText;

	public bool enablePuzzleRating = true;

	private string seedsFilename;

	/// <summary>
	/// Seed for UnityEngine.Random this round; the (int) cast of DateTime.Now.Ticks keeps only the
	/// low 32 bits.
	/// </summary>
	private int seed;

	private void OnDestroy()
	{
		SaveSeeds();
	}

	/// <summary>
	/// Serializes the seed lists and writes the compressed JSON over seedsFilename; the file is
	/// created empty first if it doesn't exist.
	/// </summary>
	private void SaveSeeds()
	{
		fsSerializer serializer = new fsSerializer();
		serializer.TrySerialize(seeds, out fsData data);
		if (!File.Exists(seedsFilename))
		{
			StreamWriter streamWriter = File.CreateText(seedsFilename);
			streamWriter.Close();
		}
		string path = seedsFilename;
		string contents = fsJsonPrinter.CompressedJson(data);
		File.WriteAllText(path, contents);
	}

	/// <summary>
	/// Replaces seeds with the file's contents when the file exists; otherwise the in-memory lists
	/// are kept as they are.
	/// </summary>
	private void LoadSeeds(string filename)
	{
		if (File.Exists(filename))
		{
			string json = File.ReadAllText(filename);
			fsSerializer serializer = new fsSerializer();
			fsData data = fsJsonParser.Parse(json);
			fsResult result = serializer.TryDeserialize(data, ref seeds);
		}
	}

	/// <summary>
	/// Records the current seed under the current difficulty, skipping duplicates; other difficulty
	/// values record nothing. It then re-tests the route so the result matches the board as it
	/// stands, and finishes the round.
	/// </summary>
	public void YesRatingPressed()
	{
		if (difficulty == 1 && !seeds.easySeeds.Contains(seed))
		{
			seeds.easySeeds.Add(seed);
		}
		if (difficulty == 2 && !seeds.mediumSeeds.Contains(seed))
		{
			seeds.mediumSeeds.Add(seed);
		}
		if (difficulty == 3 && !seeds.hardSeeds.Contains(seed))
		{
			seeds.hardSeeds.Add(seed);
		}
		bool success = TestPath();
		StartCoroutine(GameFinished(success, movesTaken));
		SceneToolbox.SetActive(ratingBox, false);
	}

	/// <summary>
	/// Same finish as YesRatingPressed without recording the seed.
	/// </summary>
	public void NoRatingPressed()
	{
		bool success = TestPath();
		StartCoroutine(GameFinished(success, movesTaken));
		SceneToolbox.SetActive(ratingBox, false);
	}

	/// <summary>
	/// One-time setup: picks the seed file, seeds the RNG, creates the 25 buttons in row-major
	/// order, and builds the node graph. The difficulty field must already be set because it is
	/// shown here; Populate sets it before calling.
	/// </summary>
	private void Init()
	{
		if (inited)
		{
			return;
		}
		// The file name includes the device identifier and sits under the project's
		// Resources/Data/Games folder.
		seedsFilename = "WireWorries_" + SystemInfo.deviceUniqueIdentifier + ".json";
		seedsFilename = Application.dataPath + "/Resources/Data/Games/" + seedsFilename;
		LoadSeeds(seedsFilename);
		seed = (int)DateTime.Now.Ticks;
		UnityEngine.Random.InitState(seed);
		SceneToolbox.SetActive(ratingBox, false);
		difficultyText.text = difficulty + string.Empty;
		attemptBar = SceneToolbox.LoadDynamicSceneObject("Attempts Bar Vertical", attemptBarParent).GetComponent<AttemptBar>();
		int buttonCount = 0;
		for (int i = 0; i < gridHeight; i++)
		{
			for (int j = 0; j < gridWidth; j++)
			{
				RotateTile buttonTile = UnityEngine.Object.Instantiate(buttonTilePrefab, buttonsParent);
				buttonTile.position = new IntVector2(j, i);
				buttonTile.transform.localScale = Vector3.one;
				buttonTile.onButtonDragged = OnButtonDragged;
				buttonCount++;
				buttons.Add(new IntVector2(j, i), buttonTile.GetComponent<Button>());
			}
		}
		for (int k = 0; k < gridHeight; k++)
		{
			for (int l = 0; l < gridWidth; l++)
			{
				IntVector2 key = new IntVector2(l, k);
				nodes.Add(key, new GameMap.MapNode(l, k));
			}
		}
		// Links every node to the neighbours that exist inside the 5×5 grid, setting both
		// directions of each link; edge nodes keep null links on their open sides.
		for (int m = 0; m < gridHeight; m++)
		{
			for (int n = 0; n < gridWidth; n++)
			{
				IntVector2 nodeKey = new IntVector2(n, m);
				GameMap.MapNode node = nodes[nodeKey];
				IntVector2 upKey = nodeKey + new IntVector2(0, -1);
				IntVector2 downKey = nodeKey + new IntVector2(0, 1);
				IntVector2 leftKey = nodeKey + new IntVector2(-1, 0);
				IntVector2 rightKey = nodeKey + new IntVector2(1, 0);
				if (nodes.ContainsKey(upKey))
				{
					node.up = nodes[upKey];
					node.up.down = node;
				}
				if (nodes.ContainsKey(downKey))
				{
					node.down = nodes[downKey];
					node.down.up = node;
				}
				if (nodes.ContainsKey(leftKey))
				{
					node.left = nodes[leftKey];
					node.left.right = node;
				}
				if (nodes.ContainsKey(rightKey))
				{
					node.right = nodes[rightKey];
					node.right.left = node;
				}
			}
		}
		bonusCoins = RewardHelper.GetReward("#wireWorriesJackpotBonus", MiniGameHelper.GetDifficulty());
		inited = true;
	}

	/// <summary>
	/// Picks the attempt icon: "wires" selects the wires icon and any other string selects the
	/// pipes icon. Populate passes attemptIcon to the attempt bar, so this must run before Populate
	/// for that bar to get an icon.
	/// </summary>
	public void SetSkin(string skin)
	{
		this.skin = skin;
		if (ToolBox.StringCompare(skin, "wires"))
		{
			attemptIcon = wiresAttemptIcon;
		}
		else
		{
			attemptIcon = pipesAttemptIcon;
		}
	}

	/// <summary>
	/// Starts a round. The order of calls matters: CreatePath fills redPath, CreateTilesForPath
	/// builds a solved board from it, ScramblePathMove breaks it, and TestPath lights up whatever
	/// still connects. Input then stays blocked until the tutorial closes.
	/// </summary>
	public void Populate(int changes, int allowedMoves, int difficulty)
	{
		this.difficulty = difficulty;
		Init();
		difficultyText.text = difficulty + string.Empty;
		// Reseeds on every round, even though Init seeded once already, so each round gets its own
		// seed for the rating box to record.
		seed = (int)DateTime.Now.Ticks;
		UnityEngine.Random.InitState(seed);
		SceneToolbox.SetActive(base.gameObject, true);
		cheatCost = PriceHelper.GetPrice("#cheat_rotate_n_fix");
		LoadObjects();
		kittyUI = KittyMessageUI.MakeHUD();
		kittyUI.position = KittyMessageScreenPosition.Explicit;
		kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition;
		kittyUI.explicitPosition.y = 264f;
		SceneToolbox.SetActive(cheatButtonObject, false);
		hasCheated = false;
		this.allowedMoves = allowedMoves;
		this.changes = changes;
		movesTaken = 0;
		CreatePath();
		CreateTilesForPath(redPath);
		ScramblePathMove();
		TestPath();
		SceneToolbox.SetActive(blockInput, true);
		// Debug-only lines, one frame later, joining consecutive in-grid route tiles. The loop
		// starts at index 2 and stops before the last entry so the two off-grid end entries are
		// never read from redWires.
		CoroutineUtils.OnNextFrameCoroutine(delegate
		{
			for (int j = 2; j < redPath.size - 1; j++)
			{
				RotateTile previousTile = redWires[redPath[j - 1].x, redPath[j - 1].y];
				RotateTile currentTile = redWires[redPath[j].x, redPath[j].y];
				Vector3 currentPosition = currentTile.transform.position;
				Vector3 previousPosition = previousTile.transform.position;
				Debug.DrawLine(previousPosition, currentPosition, Color.red, 1000000f);
			}
		});
		EnterAnimationComplete(string.Empty);
		attemptBar.Populate(allowedMoves, changes, attemptIcon);
		RefreshRemainingMovesDisplay();
	}

	/// <summary>
	/// Plans the route. The "end" cap is in column 0 on row 0–3 (Random.Range on ints excludes the
	/// top). The "start" cap is in column 4, at least two rows away. A midpoint in columns 0–3 is
	/// kept off both cap rows and not adjacent to either cap. Example: end (0,1) and start (4,3)
	/// allow midpoint (2,0) but not (1,1), (3,3) or (0,2).
	/// </summary>
	private void CreatePath()
	{
		for (int i = 0; i < gridHeight; i++)
		{
			for (int j = 0; j < gridWidth; j++)
			{
				IntVector2 key = new IntVector2(j, i);
				// Marks every cell usable again, because the previous round left its first-leg
				// cells marked unusable.
				nodes[key].isUsable = true;
			}
		}
		IntVector2 end = new IntVector2(0, UnityEngine.Random.Range(0, 4));
		IntVector2 start = end;
		while (Mathf.Abs(start.y - end.y) < 2)
		{
			start = new IntVector2(4, UnityEngine.Random.Range(0, gridHeight));
		}
		nodes[end].isRoad = true;
		nodes[start].isRoad = true;
		RoadPlanner roadPlanner = new RoadPlanner();
		float routeCost = 0f;
		IntVector2 midPoint = end;
		while ((midPoint - end).magnitude <= 1f || (midPoint - start).magnitude <= 1f || midPoint.y == end.y || midPoint.y == start.y)
		{
			midPoint = new IntVector2(UnityEngine.Random.Range(0, 4), UnityEngine.Random.Range(0, gridHeight));
		}
		BetterList<IntVector2> path = new BetterList<IntVector2>();
		roadPlanner.FindBestRouteBetweenPoints(end, midPoint, nodes, ref routeCost, path);
		redPath.Clear();
		redPath.Add(end + new IntVector2(-1, 0));
		// Drops the final entry of the first leg before appending the second leg. The first leg's
		// cells are then flagged unusable for the second search.
		path.RemoveAt(path.size - 1);
		GameMap.MapNode node = null;
		for (int k = 0; k < path.size; k++)
		{
			node = nodes[path[k]];
			node.isUsable = false;
		}
		redPath.AddRange(path);
		roadPlanner.FindBestRouteBetweenPoints(midPoint, start, nodes, ref routeCost, path);
		redPath.AddRange(path);
		// Adds off-grid sentinels on both sides of the route; the right one is FollowWire's
		// success target.
		redPath.Add(start + new IntVector2(1, 0));
	}

	/// <summary>
	/// Displaces up to `changes` distinct route cells, never the two sentinels, by swapping each
	/// with a movable off-route tile. The swap happens only when the two tiles differ in corner
	/// type or in connections. The loop gives up after 5000 attempts, so fewer swaps are possible
	/// on a crowded board.
	/// </summary>
	private void ScramblePathMove()
	{
		int scrambled = 0;
		int attempts = 0;
		changesList.Clear();
		for (; scrambled < changes && attempts < 5000; attempts++)
		{
			int index = UnityEngine.Random.Range(1, redPath.size - 1);
			IntVector2 pathPos = redPath[index];
			RotateTile pathTile = redWires[pathPos.x, pathPos.y];
			if (changesList.Contains(pathPos))
			{
				continue;
			}
			IntVector2 swapPos = GetValidSwappableTile();
			RotateTile swapTile = redWires[swapPos.x, swapPos.y];
			bool connectionsDiffer = false;
			// Compares connection slots one by one, so a straight and a corner with the same kind
			// but a different rotation still count as different.
			for (int i = 0; i < pathTile.connections.Length; i++)
			{
				if (pathTile.connections[i] != swapTile.connections[i])
				{
					connectionsDiffer = true;
				}
			}
			if (!pathTile.canBeMoved || !swapTile.canBeMoved)
			{
				continue;
			}
			if (pathTile.isCornerPiece != swapTile.isCornerPiece || connectionsDiffer)
			{
				SwapTiles(pathPos, swapPos);
				scrambled++;
				changesList.Add(new IntVector2(pathPos.x, pathPos.y));
			}
		}
		RefreshButtonPositions();
	}

	/// <summary>
	/// Called when a drag starts and again when it ends. On start, it turns off both layout groups
	/// and lifts the button and wire onto the drag parent so they can follow the pointer. On
	/// release, it finds the button under the pointer, swaps the two tiles in redWires and tweens
	/// both pairs into place. The swap counts as a move only when the target is another cell.
	/// </summary>
	private void OnButtonDragged(IntVector2 pos, bool dragged)
	{
		// Blocker cells have their buttons turned off in CreateTilesForPath, so they can never be
		// picked up.
		if (!buttons[pos].interactable)
		{
			isDraggingButton = false;
			return;
		}
		isDraggingButton = dragged;
		draggedButton = pos;
		if (dragged)
		{
			grid.GetComponent<GridLayoutGroup>().enabled = false;
			buttonsParent.GetComponent<GridLayoutGroup>().enabled = false;
			dragStartPositionButton = buttons[pos].transform.position;
			dragStartPositionWire = redWires[pos.x, pos.y].transform.position;
			SceneToolbox.SetParent(buttons[pos].gameObject, draggedButtonParent, worldPositionStays: false);
			SceneToolbox.SetParent(redWires[pos.x, pos.y].gameObject, draggedButtonParent, worldPositionStays: false);
			MasterAudio.PlaySound("minigame_grab_object");
			return;
		}
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3 localPoint = draggedButtonParent.transform.InverseTransformPoint(worldPoint);
		localPoint.z = 0f;
		IntVector2 target = pos;
		// Hit-tests every other interactable button's rect, shifted by its local position, against
		// the pointer. If more than one rect contains the pointer, the last one found in the loop
		// is used; with no hit, target stays pos and the tile tweens back.
		foreach (KeyValuePair<IntVector2, Button> button in buttons)
		{
			if (button.Value != buttons[pos])
			{
				Rect rect = button.Value.image.rectTransform.rect;
				rect.position = rect.position + (Vector2)button.Value.transform.localPosition;
				if (rect.Contains(localPoint) && button.Value.interactable)
				{
					target = button.Key;
				}
			}
		}
		RotateTile draggedTile = redWires[pos.x, pos.y];
		redWires[pos.x, pos.y] = redWires[target.x, target.y];
		redWires[pos.x, pos.y].position = new IntVector2(pos.x, pos.y);
		redWires[target.x, target.y] = draggedTile;
		redWires[target.x, target.y].position = new IntVector2(target.x, target.y);
		float time = 0.1f;
		// After the swap, redWires[pos] holds the target's tile, so the dragged tile flies to that
		// tile's position while the target's tile flies to where the drag began. The layout is
		// rebuilt once the dragged tile's tween ends.
		LeanTween.move(draggedTile.gameObject, redWires[pos.x, pos.y].transform.position, time).setEase(LeanTweenType.easeInQuad).setOnComplete((Action)RefreshButtonPositions);
		LeanTween.move(redWires[pos.x, pos.y].gameObject, dragStartPositionWire, time).setEase(LeanTweenType.easeInQuad);
		LeanTween.move(buttons[new IntVector2(pos.x, pos.y)].gameObject, buttons[new IntVector2(target.x, target.y)].transform.position, time).setEase(LeanTweenType.easeInQuad);
		LeanTween.move(buttons[new IntVector2(target.x, target.y)].gameObject, dragStartPositionButton, time).setEase(LeanTweenType.easeInQuad);
		if (target != pos)
		{
			OnTileRotated();
		}
		MasterAudio.PlaySound("minigame_release_object");
	}

	/// <summary>
	/// Detaches every wire and button, then reparents them in grid order so that sibling order, and
	/// with it the re-enabled GridLayoutGroup, places each one at its cell. Wire sibling indices
	/// skip slots around each row: row 0 gets indices 1–5 and row 1 gets 8–12.
	/// </summary>
	private void RefreshButtonPositions()
	{
		for (int i = 0; i < gridHeight; i++)
		{
			for (int j = 0; j < gridWidth; j++)
			{
				redWires[j, i].transform.SetParent(null, worldPositionStays: true);
				buttons[new IntVector2(j, i)].transform.SetParent(null, worldPositionStays: true);
			}
		}
		int wireIndex = 0;
		int buttonIndex = 0;
		for (int k = 0; k < gridHeight; k++)
		{
			wireIndex++;
			for (int l = 0; l < gridWidth; l++)
			{
				SceneToolbox.SetParent(redWires[l, k].gameObject, grid.gameObject, worldPositionStays: true);
				redWires[l, k].transform.SetSiblingIndex(wireIndex);
				redWires[l, k].transform.localScale = Vector3.one;
				IntVector2 key = new IntVector2(l, k);
				buttons[key].transform.SetParent(buttonsParent, worldPositionStays: true);
				buttons[key].transform.SetSiblingIndex(buttonIndex);
				buttons[key].transform.localScale = Vector3.one;
				buttonIndex++;
				wireIndex++;
			}
			wireIndex++;
		}
		grid.GetComponent<GridLayoutGroup>().enabled = true;
		buttonsParent.GetComponent<GridLayoutGroup>().enabled = true;
	}

	/// <summary>
	/// While a drag is active, the dragged button and its wire are kept under the pointer in the
	/// drag parent's local space, with z flattened to 0.
	/// </summary>
	private void Update()
	{
		if (isDraggingButton)
		{
			Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 localPosition = draggedButtonParent.transform.InverseTransformPoint(worldPoint);
			localPosition.z = 0f;
			buttons[draggedButton].transform.localPosition = localPosition;
			RotateTile draggedWire = redWires[draggedButton.x, draggedButton.y];
			localPosition = draggedButtonParent.transform.InverseTransformPoint(worldPoint);
			localPosition.z = 0f;
			draggedWire.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Tries up to 5000 random cells for one that is movable, off the route, and not already
	/// displaced. If none is found, it returns a random cell without those checks.
	/// </summary>
	private IntVector2 GetValidSwappableTile()
	{
		for (int i = 0; i < 5000; i++)
		{
			IntVector2 candidate = new IntVector2(UnityEngine.Random.Range(0, gridWidth), UnityEngine.Random.Range(0, gridHeight));
			if (!changesList.Contains(candidate) && !redPath.Contains(candidate) && redWires[candidate.x, candidate.y].canBeMoved)
			{
				return candidate;
			}
		}
		return new IntVector2(UnityEngine.Random.Range(0, gridWidth), UnityEngine.Random.Range(0, gridHeight));
	}

	/// <summary>
	/// Swaps the array entries and rewrites each tile's position to its new cell; the transforms
	/// are moved later by RefreshButtonPositions.
	/// </summary>
	private void SwapTiles(IntVector2 tile1, IntVector2 tile2)
	{
		RotateTile temp = redWires[tile1.x, tile1.y];
		redWires[tile1.x, tile1.y] = redWires[tile2.x, tile2.y];
		redWires[tile1.x, tile1.y].position = new IntVector2(tile1.x, tile1.y);
		redWires[tile2.x, tile2.y] = temp;
		redWires[tile2.x, tile2.y].position = new IntVector2(tile2.x, tile2.y);
	}

	/// <summary>
	/// Scrambles by rotation instead of by swapping: it rotates random interior route tiles one
	/// step, allowing corners up to two rotations and straights one. It stops after `changes`
	/// rotations or 50 attempts.
	/// </summary>
	private void ScramblePathRotate()
	{
		int scrambled = 0;
		int attempts = 0;
		while (scrambled < changes && attempts < 50)
		{
			int index = UnityEngine.Random.Range(1, redPath.size - 1);
			IntVector2 pathPos = redPath[index];
			RotateTile pathTile = redWires[pathPos.x, pathPos.y];
			if ((pathTile.isCornerPiece && pathTile.rotationCount < 2) || (!pathTile.isCornerPiece && pathTile.rotationCount < 1))
			{
				redWires[pathPos.x, pathPos.y].Rotate(1, false, 1);
				scrambled++;
				changesList.Add(new IntVector2(pathPos.x, pathPos.y));
			}
			attempts++;
		}
	}

	/// <summary>
	/// Shows the intro tutorial; IntroTutorialFinished then shows the hint and removes the input
	/// blocker Populate set.
	/// </summary>
	private void EnterAnimationComplete(string clipName)
	{
		Top.Instance.ShowTutorialMessage("#tutWireWorriesGame1", IntroTutorialFinished);
	}

	private void IntroTutorialFinished()
	{
		ShowKitty();
		SceneToolbox.SetActive(blockInput, false);
	}

	private void OnButtonClicked(IntVector2 postion, bool clockwise)
	{
		redWires[postion.x, postion.y].Rotate(1, reportRotation: true, clockwise ? (-1) : 1);
	}

	/// <summary>
	/// On a successful purchase, it gives back two moves and refills the attempt bar with no change
	/// markers. It also hides the cheat button for good and forfeits the jackpot for this round.
	/// </summary>
	public void CheatButtonPressed()
	{
		if (Top.Instance.TryToMakePurchase(cheatCost))
		{
			movesTaken -= 2;
			attemptBar.Populate(allowedMoves, 0, attemptIcon);
			RefreshRemainingMovesDisplay();
			SceneToolbox.SetActive(cheatButtonObject, false);
			hasCheated = true;
		}
	}

	/// <summary>
	/// Walks the wire from the first in-grid route cell, entering from its left, toward the
	/// right-hand sentinel. Tiles stay highlighted only if the whole route connects, because a
	/// partial walk's marks are cleared again. Every tile's image is then refreshed.
	/// </summary>
	private bool TestPath()
	{
		IntVector2 startPos = redPath[1];
		RotateTile.ConnectionDirection inputDirection = RotateTile.ConnectionDirection.Left;
		for (int i = 0; i < gridHeight; i++)
		{
			for (int j = 0; j < gridWidth; j++)
			{
				redWires[j, i].isCorrect = false;
			}
		}
		bool connected = FollowWire(redWires, redPath, inputDirection, startPos);
		if (!connected)
		{
			for (int k = 0; k < gridHeight; k++)
			{
				for (int l = 0; l < gridWidth; l++)
				{
					redWires[l, k].isCorrect = false;
				}
			}
		}
		for (int m = 0; m < gridHeight; m++)
		{
			for (int n = 0; n < gridWidth; n++)
			{
				redWires[n, m].UpdateImage();
			}
		}
		return connected;
	}

	/// <summary>
	/// Move handler: it re-tests the board and counts a move. From the second move on, it offers
	/// the cheat until one is bought. The round ends on a connection or when the budget runs out;
	/// otherwise it shows what is left, e.g. 6 allowed with 2 taken shows "4 Moves Remaining".
	/// </summary>
	private void OnTileRotated()
	{
		bool connected = TestPath();
		movesTaken++;
		if (movesTaken >= 2 && !hasCheated)
		{
			SceneToolbox.SetActive(cheatButtonObject, true);
		}
		if (connected || movesTaken >= allowedMoves)
		{
			RefreshRemainingMovesDisplay();
			SceneToolbox.SetActive(blockInput, true);
			// Only the wires skin with rating enabled goes through the rating box, whose buttons
			// start GameFinished themselves.
			if (skin == "wires" && enablePuzzleRating)
			{
				SceneToolbox.SetActive(ratingBox, true);
			}
			else
			{
				StartCoroutine(GameFinished(connected, movesTaken));
			}
		}
		else
		{
			attemptBar.DoTextNotification(GameText.Hardcoded(allowedMoves - movesTaken + " Moves Remaining"), movesTaken, null, true);
		}
	}

	private void RefreshRemainingMovesDisplay()
	{
		attemptBar.UpdateValues(movesTaken);
	}

	private void ShowKitty()
	{
		Top.Instance.Kitty.ShowMessageAndTitle("#kittyWiresGame01", GameText.GetString("#kittyWiresGame01"), GameText.GetString("#kittyWiresGame02"), KittyUIHelper.GetKittyFaceForUIKey("#kittyWiresGame01"), kittyUI, true);
		Top.Instance.Kitty.SetScale(0.8f);
	}

	/// <summary>
	/// Plays the result, and pays bonusCoins when the move count is at or under `changes` without a
	/// cheat. Example: with changes = 3, solving in 3 moves pays and solving in 4 does not. It then
	/// hides the game and raises onGameComplete. The parameter hides the field of the same name.
	/// </summary>
	private IEnumerator GameFinished(bool completed, int movesTaken)
	{
		Top.Instance.Kitty.Hide(true);
		yield return new WaitForSeconds(0.5f);
		bool jackpotWin = movesTaken <= changes && !hasCheated;
		if (completed)
		{
			MasterAudio.PlaySoundAndForget("power_repaired");
			if (!jackpotWin)
			{
				MasterAudio.PlaySoundAndForget("events_result_positive_02");
			}
			else
			{
				MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");
			}
			resultsText.Play(GameText.Hardcoded("Success!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Green);
		}
		else
		{
			MasterAudio.PlaySoundAndForget("power_broken");
			MasterAudio.PlaySoundAndForget("events_result_negative_01");
			resultsText.Play(GameText.Hardcoded("Fail!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Red);
		}
		yield return new WaitForSeconds(1f);
		if (jackpotWin)
		{
			string key = "#kittyGame06";
			string coinString = GameText.GetString(key);
			// Puts the reward amount in place of the @Coins token in the localized text.
			coinString = coinString.Replace("@Coins", bonusCoins.ToString());
			GameWorld.GameState.AddCoins(bonusCoins, true);
			if (Top.Instance.Kitty != null)
			{
				string kittyFace = KittyUIHelper.GetKittyFaceForUIKey(key);
				Top.Instance.Kitty.ShowTitle(key, coinString, kittyFace, kittyUI, true);
			}
			yield return new WaitForSeconds(2f);
			Top.Instance.UpdateCoins(true);
			MasterAudio.PlaySoundAndForget("rewards_money_banking");
			yield return new WaitForSeconds(0.5f);
			if (Top.Instance.Kitty != null)
			{
				Top.Instance.Kitty.Hide();
			}
			yield return new WaitForSeconds(0.2f);
		}
		SceneToolbox.SetActive(base.gameObject, false);
		if (this.onGameComplete != null)
		{
			this.onGameComplete(completed, movesTaken);
		}
	}

	/// <summary>
	/// Destroys the previous board and caps, then builds a tile for every cell. Route cells get the
	/// straight or corner piece that links their neighbours on the route; other cells get random
	/// filler. Caps are added beside each row, and the route's rows get end-point caps.
	/// </summary>
	private void CreateTilesForPath(BetterList<IntVector2> path)
	{
		emptyTiles = 0;
		foreach (Transform cap in startPointGrid)
		{
			UnityEngine.Object.Destroy(cap.gameObject);
		}
		foreach (Transform cap in endPointGrid)
		{
			UnityEngine.Object.Destroy(cap.gameObject);
		}
		foreach (RotateTile oldTile in redWires)
		{
			if (oldTile != null)
			{
				oldTile.transform.SetParent(null, worldPositionStays: false);
				UnityEngine.Object.Destroy(oldTile.gameObject);
			}
		}
		int cornerCount = 0;
		// Random.Range(0, 3) gives 0–2; with the optional +1 below, filler rotations fall in 0–3.
		int baseRotation = UnityEngine.Random.Range(0, 3);
		for (int i = 0; i < gridHeight; i++)
		{
			RotateTile prefab = emptyTilePrefab;
			if (i == path[0].y)
			{
				prefab = endPointPrefab;
			}
			RotateTile endPoint = UnityEngine.Object.Instantiate(prefab, startPointGrid);
			endPoint.SetSkin(skin);
			endPoint.transform.localScale = Vector3.one;
			int blockerCount = 0;
			for (int j = 0; j < gridWidth; j++)
			{
				RotateTile tile = null;
				IntVector2 pos = new IntVector2(j, i);
				// Resets every button from the prefab's settings, undoing blocker lockouts from
				// the last round.
				buttons[pos].interactable = buttonTilePrefab.GetComponent<Button>().interactable;
				buttons[pos].GetComponent<RotateTile>().canBeMoved = buttonTilePrefab.canBeMoved;
				IntVector2 previous = path[0];
				IntVector2 next = path[path.size - 1];
				int pathIndex = path.IndexOf(pos);
				if (pathIndex >= 0)
				{
					int rotation = 0;
					if (pathIndex > 0)
					{
						previous = path[pathIndex - 1];
					}
					if (pathIndex < path.size - 1)
					{
						next = path[pathIndex + 1];
					}
					// Straight when the previous and next cells line up on one axis: rotation 1
					// for vertical, 0 for horizontal.
					if ((previous.x == pos.x && pos.x == next.x) || (previous.y == pos.y && pos.y == next.y))
					{
						tile = UnityEngine.Object.Instantiate(straightTilePrefab, grid);
						rotation = ((previous.x == pos.x && pos.x == next.x) ? 1 : 0);
					}
					else
					{
						tile = UnityEngine.Object.Instantiate(cornerTilePrefab, grid);
						// Corner rotation from where the neighbours lie. Example: previous (1,2),
						// pos (2,2), next (2,3) means coming from the left and leaving downward,
						// which gives rotation 0.
						if ((previous.x < pos.x && next.y > pos.y) || (previous.y > pos.y && next.x < pos.x))
						{
							rotation = 0;
						}
						else if ((previous.x < pos.x && next.y < pos.y) || (previous.y < pos.y && next.x < pos.x))
						{
							rotation = 1;
						}
						else if ((previous.y < pos.y && next.x > pos.x) || (previous.x > pos.x && next.y < pos.y))
						{
							rotation = 2;
						}
						else
						{
							rotation = 3;
						}
					}
					tile.Rotate(rotation, false, -1);
				}
				else
				{
					int tileRotation = baseRotation;
					if (UnityEngine.Random.value > 0.5f)
					{
						tileRotation++;
						tileRotation %= 4;
					}
					RotateTile tilePrefab = blankTilePrefab;
					// Random values 0–9 map to tile types: 3 is straight (blank if straight pieces
					// are off), 4 is corner, 5–7 are blockers, and all others are blank. The
					// forced values below can override this roll.
					int tileType = UnityEngine.Random.Range(0, 10);
					if (cornerCount < difficulty + 2)
					{
						// Corners are forced while the board has fewer than difficulty + 2 of
						// them, with probability 1 − cellIndex/25. Cell (0,0) is forced every
						// time; cell (4,4) only 4% of the time.
						float t = (i * gridWidth + j) / 25f;
						if (UnityEngine.Random.value >= t)
						{
							tileType = 4;
						}
					}
					if (blockerCount == 0)
					{
						// Until a row has a blocker, one is forced with probability 1 − (j+1)/5:
						// 80% in column 0 and close to none in column 4. This check runs after the
						// corner check and overrides it.
						float blockerChance = Mathf.Clamp01((j + 1) / 5f);
						if (UnityEngine.Random.value >= blockerChance)
						{
							tileType = 7;
						}
					}
					switch (tileType)
					{
					case 3:
						if (canGenerateStraightPieces)
						{
							tilePrefab = straightTilePrefab;
						}
						break;
					case 4:
						tilePrefab = cornerTilePrefab;
						cornerCount++;
						break;
					case 5:
					case 6:
					case 7:
						tilePrefab = blockerTilePrefab;
						blockerCount++;
						break;
					}
					tile = UnityEngine.Object.Instantiate(tilePrefab, grid);
					tile.Rotate(tileRotation, false, -1);
					// Blockers get their buttons disabled and made immovable, so they cannot be
					// dragged or chosen as swap targets.
					if (tilePrefab == blockerTilePrefab)
					{
						emptyTiles++;
						buttons[pos].interactable = false;
						buttons[pos].GetComponent<RotateTile>().canBeMoved = false;
					}
				}
				tile.position = pos;
				tile.transform.localScale = Vector3.one;
				tile.onTileRotated = OnTileRotated;
				redWires[j, i] = tile;
				// Zeroes the rotation counter after the setup rotation, so only later rotations
				// are counted.
				tile.rotationCount = 0;
				tile.SetSkin(skin);
			}
			prefab = emptyTilePrefab;
			if (i == path[path.size - 1].y)
			{
				prefab = endPointPrefab;
			}
			endPoint = UnityEngine.Object.Instantiate(prefab, endPointGrid);
			if (prefab != emptyTilePrefab)
			{
				// Turns the right-hand end-point cap half a turn so it faces back into the grid.
				endPoint.Rotate(2, false, -1);
			}
			endPoint.transform.localScale = Vector3.one;
			endPoint.SetSkin(skin);
		}
	}

	/// <summary>
	/// Recursive walk. It succeeds when the position equals the final off-grid route entry; that
	/// check comes before the bounds check so the sentinel can be reached. The walk fails on
	/// leaving the grid any other way, or on a tile that doesn't accept input from that side. Each
	/// tile passed through is marked correct, and the next call enters from the side opposite the
	/// exit.
	/// </summary>
	private bool FollowWire(RotateTile[,] tiles, BetterList<IntVector2> path, RotateTile.ConnectionDirection inputDirection, IntVector2 pos)
	{
		if (pos.x == path[path.size - 1].x && pos.y == path[path.size - 1].y)
		{
			return true;
		}
		if (pos.x < 0 || pos.x >= gridWidth || pos.y < 0 || pos.y >= gridHeight)
		{
			return false;
		}
		RotateTile.ConnectionDirection nextInputDirection = RotateTile.ConnectionDirection.Left;
		if (tiles[pos.x, pos.y].IsConnection(inputDirection))
		{
			RotateTile.ConnectionDirection exitConnectionDirection = tiles[pos.x, pos.y].GetExitConnectionDirection(inputDirection);
			IntVector2 offset;
			switch (exitConnectionDirection)
			{
			default:
				offset = default(IntVector2);
				break;
			case RotateTile.ConnectionDirection.Left:
				offset = new IntVector2(-1, 0);
				nextInputDirection = RotateTile.ConnectionDirection.Right;
				break;
			case RotateTile.ConnectionDirection.Up:
				offset = new IntVector2(0, -1);
				nextInputDirection = RotateTile.ConnectionDirection.Down;
				break;
			case RotateTile.ConnectionDirection.Right:
				offset = new IntVector2(1, 0);
				nextInputDirection = RotateTile.ConnectionDirection.Left;
				break;
			case RotateTile.ConnectionDirection.Down:
				offset = new IntVector2(0, 1);
				nextInputDirection = RotateTile.ConnectionDirection.Up;
				break;
			}
			tiles[pos.x, pos.y].isCorrect = true;
			return FollowWire(tiles, path, nextInputDirection, pos + offset);
		}
		return false;
	}

	/// <summary>
	/// Creates the cheat button only on the first call and writes the price into its child texts
	/// whose names contain "Coin". Populate reads cheatCost just before calling this, so the price
	/// shown is the one read on that first call.
	/// </summary>
	private void LoadObjects()
	{
		if (cheatButtonObject == null)
		{
			cheatButtonObject = UnityEngine.Object.Instantiate(cheatButtonPrefab);
			SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, worldPositionStays: false);
			cheatButtonObject.transform.localPosition = Vector3.zero;
			Button cheatButton = cheatButtonObject.GetComponent<Button>();
			cheatButton.onClick.AddListener(CheatButtonPressed);
			TextMeshProUGUI[] texts = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
			for (int i = 0; i < texts.Length; i++)
			{
				if (texts[i].name.Contains("Coin"))
				{
					texts[i].text = cheatCost.ToString();
				}
			}
		}
	}
}
