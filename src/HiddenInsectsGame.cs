/*
 * Runs a timed spray minigame. Populate picks a difficulty layout, tints its obstacles from the
 * current house interior, places each insect on an obstacle node and builds the cheat button, then
 * waits for StartGameButton. After the start, Update runs MoveSprayBarCoroutine once to animate
 * the spray bar in; from then on each frame it moves insects between obstacle nodes, drains spray
 * while the pointer is held, and damages exposed moving insects under the cursor. Parallel
 * per-insect arrays indexed like bug[] hold the shared state. Running out of spray fails the game,
 * and a victory is checked after each kill; both end on a results animation whose completion
 * callback reports the outcome through onGameComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class HiddenInsectsGame : MonoBehaviour {
	//Callback for when results are passed back to the game
	public Action<bool> onGameComplete;

	//ref to cheat button
	public GameObject cheatButtonPrefab;

	//ref to spray effect prefab
	public GameObject sprayPrefab;

	//ref to where spray effect gets parented
	public GameObject cheatButtonParent;
	/// <summary>
	/// Created once by LoadObjects; shown while spray is under 70 and hidden after a purchase or
	/// when the game ends.
	/// </summary>
	private GameObject cheatButtonObject;

	//ref to cursor
	public GameObject sprayCursor;

	//ref to results text class
	[Header("Kitty Results Integration")]
	public UIResultsText resultsText;
	public GameObject resultsBacking;

	//ref to the object 'sprayFill'
	[Header("Spray Fill Animations")]
	public RectTransform sprayFill;
	/// <summary>
	/// Sized in Populate to jackpotSprayFactor of the full fill width.
	/// </summary>
	public RectTransform jackpotSprayFill;
	/// <summary>
	/// Scaled to zero in Populate and animated into view by MoveSprayBarCoroutine.
	/// </summary>
	public GameObject fullSprayBar;
	/// <summary>
	/// Width of sprayFill captured in Populate while the bar is full; the fill is later resized to
	/// this width times sprayAmount/100, so 50 spray shows half of it.
	/// </summary>
	private float fullSprayFillWidth;

	//ref to start game button
	[Header("Play Game Button")]
	public Button startGameButton;

	//ref to the black backdrop
	public GameObject backdropParent;

	//How much the cheat button cost
	private uint cheatCost;
	
	//ref to the kitty
	private KittyMessageUI kittyMessageUI;

	/// <summary>
	/// Handed to the kitty HUD as its explicit screen position.
	/// </summary>
	public Vector3 kittyPosition;
	/// <summary>
	/// Holds whichever bar tween is running, so the coroutine can wait for its duration.
	/// </summary>
	private LTDescr moveTween;

	[Header("Difficulties")]
	private GameObject difficultyParent;
	public GameObject easyDifficultyParent;
	public GameObject mediumDifficultyParent;
	public GameObject hardDifficultyParent;

	public GameObject backgroundParent;
	private GameObject backgroundObject;

	/// <summary>
	/// Read from the interior definitions in Populate; an identifier that is not found leaves its
	/// colour at the default Color value.
	/// </summary>
	private Color floorColour;
	private Color seatingColour;
	private Color tableColour;
	private Color decorationColour;

	//To keep track of how much health the insects have
	[Header("Insect Values")]
	private float[] bugHealth;
	/// <summary>
	/// Per-insect state: a living insect is either waiting at a node, counting bugCurrentWaitTime
	/// up to bugMaxWaitTime, or moving toward bugTarget; bugSafe is true while a moving insect
	/// overlaps an obstacle.
	/// </summary>
	private Vector3[] bugTarget;
	private bool[] bugWaiting;
	private bool[] bugSafe;
	private float[] bugMaxWaitTime;
	private float[] bugCurrentWaitTime;
	/// <summary>
	/// Replaced in Populate by the jackpot bonus reward for the current difficulty.
	/// </summary>
	private uint bonusCoins = 10;

	/// <summary>
	/// Two nodes per obstacle: entries 2k and 2k+1 belong to obstacle k.
	/// </summary>
	private Vector3[] obstacleNodes;

	//The amount of insects and obstacles
	private int numberOfInsects;
	private int numberOfObstacles;

	//Used for obstacle pathing
	private bool[] obstacle1Path;
	private bool[] obstacle2Path;
	private bool[] obstacle3Path;
	private bool[] obstacle4Path;

	//To keep track if game has started
	private bool gameStarted;

	//To keep track if the spray bar is off screen
	private bool barMoved;
	/// <summary>
	/// Non-null once the bar animation has started, so Update starts it only once.
	/// </summary>
	private Coroutine barMovedCoroutine;
	/// <summary>
	/// Set on failure or victory; it stops damage, spraying and new movement sounds, while the
	/// insects keep wandering.
	/// </summary>
	private bool gameEnd;
	/// <summary>
	/// Set only on victory and read when the results animation finishes.
	/// </summary>
	private bool success;

	//Reference to the bug and obstacle array
	public GameObject[] bug;
	public GameObject[] obstacle;

	public GameObject sprayParent;

	/// <summary>
	/// Tells whether the pointer is held over the play area; the spray position itself comes from
	/// Input.mousePosition.
	/// </summary>
	private InputDetection inputData;

	[Header("Spray Values")]
	private float sprayAmount = 100.0f;
	/// <summary>
	/// Added per cheat purchase; it also sets the threshold, since the cheat button shows once
	/// spray is under 100 minus this, that is 70.
	/// </summary>
	private float cheatSprayAmount = 30.0f;
	private Vector3 sprayPos;
	/// <summary>
	/// The defaults here are the easy values, which Populate overrides for medium and hard; at 180
	/// local units per second and 60 frames, an insect moves 3 units a frame.
	/// </summary>
	private float bugSpeed = 180.0f;
	/// <summary>
	/// Spray lost per second held: a full 100 lasts 6.25 s at 16, about 7.1 s at 14 and about 8.3 s
	/// at 12.
	/// </summary>
	private float sprayRate = 16.0f;
	/// <summary>
	/// Health lost per second under spray, so a 100-health insect dies after about 0.83 s of
	/// continuous hits.
	/// </summary>
	private float sprayDamageRate = 120.0f;
	/// <summary>
	/// World-space distance from the cursor within which the spray hits an insect.
	/// </summary>
	private float sprayRadius = 0.8f;
	private int currentMovingBugs = 0;
	/// <summary>
	/// Cap on insects moving at once; a ready insect stays waiting while the cap is reached.
	/// </summary>
	private int maxMovingBugs = 2;
	/// <summary>
	/// Victory counts as a jackpot when more than 100 × (1 − factor) spray remains, which is above
	/// 40 at 0.6.
	/// </summary>
	private float jackpotSprayFactor = 0.6f;
	/// <summary>
	/// Paused while the pointer is up and resumed on the next hold; nulled when spray runs out.
	/// </summary>
	private PlaySoundResult spraySound = null;
    /// <summary>
    /// One movement sound per insect, cleared when that insect arrives or dies.
    /// </summary>
    private PlaySoundResult[] bugMoveSoundArray = null;

	/// <summary>
	/// Must run before play. It applies the difficulty values (1 easy, 2 medium, 3 hard), activates
	/// only that layout, builds node and insect state from its children, tints the layout, then
	/// shows the start button and a tutorial message whose close callback shows the kitty.
	/// </summary>
	public void Populate (int difficulty)
	{
		switch (difficulty)
		{
			case 1:
				difficultyParent = easyDifficultyParent;
				numberOfInsects = 4;
				numberOfObstacles = 3;
			    break;
			case 2:
				difficultyParent = mediumDifficultyParent;
				numberOfInsects = 5;
				numberOfObstacles = 4;
				bugSpeed = 200.0f;
				sprayRate = 14.0f;
				jackpotSprayFactor = 0.6f;
				maxMovingBugs = 3;
				break;
			case 3:
				difficultyParent = hardDifficultyParent;
				numberOfInsects = 6;
				numberOfObstacles = 4;
				bugSpeed = 220.0f;
				sprayRate = 12.0f;
				jackpotSprayFactor = 0.6f;
				maxMovingBugs = 3;
				break;
		}

		SceneToolbox.SetActive(easyDifficultyParent, easyDifficultyParent == difficultyParent);
		SceneToolbox.SetActive(mediumDifficultyParent, mediumDifficultyParent == difficultyParent);
		SceneToolbox.SetActive(hardDifficultyParent, hardDifficultyParent == difficultyParent);

		easyDifficultyParent.transform.SetAsLastSibling();
		mediumDifficultyParent.transform.SetAsLastSibling();
		hardDifficultyParent.transform.SetAsLastSibling();

		//Insect Variable Definitions
		bugHealth = new float[numberOfInsects];
		bugTarget = new Vector3[numberOfInsects];
		bugWaiting = new bool[numberOfInsects];
		bugSafe = new bool[numberOfInsects];
		bugMaxWaitTime = new float[numberOfInsects];
		bugCurrentWaitTime = new float[numberOfInsects];

		bug = new GameObject[numberOfInsects];
		obstacle = new GameObject[numberOfObstacles];

		//Two nodes for each obstacle
		obstacleNodes = new Vector3[numberOfObstacles * 2];

		//I tried to make this so its easy to add more obstacles
		obstacle1Path = new bool[numberOfObstacles * 2 - 2];
		obstacle2Path = new bool[numberOfObstacles * 2 - 2];
		obstacle3Path = new bool[numberOfObstacles * 2 - 2];
		obstacle4Path = new bool[numberOfObstacles * 2 - 2];

		for(int i = 0; i < numberOfObstacles; ++i)
		{
			obstacle[i] = difficultyParent.transform.GetChild(1).GetChild(i).gameObject;
		}

		// Later siblings draw on top in the UI, so this order puts the chosen layout above the
		// others, the input catcher above the layout and the start button above everything.
		difficultyParent.transform.SetAsLastSibling();

		//Getting data from input class
		inputData = GetComponentInChildren<InputDetection>();
		inputData.transform.SetAsLastSibling();

		startGameButton.transform.SetAsLastSibling();

		Building building = GameWorld.GameState.currentBuilding;
		// Uses the current building's interior; without one, it generates an interior from the
		// client and other character types, or from a default pair when there is no client.
		HouseInterior interior = building == null ? null : GameWorld.GameState.GetHouseInterior(building.townKey);
		if (interior == null)
		{
			if (GameWorld.GameState.client != null)
			{
				interior = HouseInteriorCreator.CreateInterior(string.Empty, (StereoType)GameWorld.GameState.client.outerTypeNumber, (StereoType)GameWorld.GameState.otherCharacter.outerTypeNumber);
			}
			else
			{
				interior = HouseInteriorCreator.CreateInterior(string.Empty, StereoType.Edgy, StereoType.Edgy);
			}
		}

		SpreadsheetTable interiorColoursTable = SpreadsheetDatabase.Instance.GetTable("interior_colours");
		// Picks colours by definition identifier; a table's second colour tints decorations unless
		// it is white, in which case the decorations match the table.
		for (int i = 0; i < interior.definitionList.Count; ++i)
        {
			string asset = interior.definitionList[i].key;
            if (interior.definitionList[i].identifier == "seating")
			{
                seatingColour = GetColorForHouseAssetSprite(interior.definitionList[i].colorNumber1, interiorColoursTable);
            }

            else if (interior.definitionList[i].identifier == "floor")
            {
                floorColour = GetColorForHouseAssetSprite(interior.definitionList[i].colorNumber1, interiorColoursTable);
            }

			if(interior.definitionList[i].identifier == "table")
			{
				tableColour = GetColorForHouseAssetSprite(interior.definitionList[i].colorNumber1, interiorColoursTable);

				decorationColour = GetColorForHouseAssetSprite(interior.definitionList[i].colorNumber2, interiorColoursTable);
				if (decorationColour == Color.white) 
					decorationColour = tableColour;
			}
		}

		backdropParent.GetComponent<Image>().color = floorColour;

		//Obstacle Variable Definitions
		switch (difficulty)
		{
			// Each node is the obstacle's local position plus the local offset of its first or
			// second child.
			case 1:
				obstacleNodes[0] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(0).transform.localPosition;
				obstacleNodes[1] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(1).transform.localPosition;

				obstacleNodes[2] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(0).transform.localPosition;
				obstacleNodes[3] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(1).transform.localPosition;
        
				obstacleNodes[4] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(0).transform.localPosition;
				obstacleNodes[5] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(1).transform.localPosition;

				for(int i = 0; i < numberOfObstacles * 2 - 2; ++i)
				{
					obstacle1Path[i] = false;
					obstacle2Path[i] = false;
					obstacle3Path[i] = false;
				}
				obstacle[0].GetComponent<Image>().color = seatingColour;
				obstacle[1].GetComponent<Image>().color = seatingColour;
				obstacle[2].GetComponent<Image>().color = seatingColour;
				break;
			case 2:
				obstacleNodes[0] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(0).transform.localPosition;
				obstacleNodes[1] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(1).transform.localPosition;

				obstacleNodes[2] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(0).transform.localPosition;
				obstacleNodes[3] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(1).transform.localPosition;
        
				obstacleNodes[4] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(0).transform.localPosition;
				obstacleNodes[5] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(1).transform.localPosition;

				obstacleNodes[6] = obstacle[3].transform.localPosition + obstacle[3].transform.GetChild(0).transform.localPosition;
				obstacleNodes[7] = obstacle[3].transform.localPosition + obstacle[3].transform.GetChild(1).transform.localPosition;

				for(int i = 0; i < numberOfObstacles * 2 - 2; ++i)
				{
					obstacle1Path[i] = false;
					obstacle2Path[i] = false;
					obstacle3Path[i] = false;
					obstacle4Path[i] = false;
				}
				obstacle[0].GetComponent<Image>().color = seatingColour;
				obstacle[1].GetComponent<Image>().color = seatingColour;
				obstacle[2].GetComponent<Image>().color = seatingColour;
				// In medium the fourth obstacle is a table whose third child takes the decoration
				// colour.
				obstacle[3].GetComponent<Image>().color = tableColour;
				obstacle[3].transform.GetChild(2).GetComponent<Image>().color = decorationColour;
				break;
			case 3:
				obstacleNodes[0] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(0).transform.localPosition;
				obstacleNodes[1] = obstacle[0].transform.localPosition + obstacle[0].transform.GetChild(1).transform.localPosition;

				obstacleNodes[2] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(0).transform.localPosition;
				obstacleNodes[3] = obstacle[1].transform.localPosition + obstacle[1].transform.GetChild(1).transform.localPosition;
        
				obstacleNodes[4] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(0).transform.localPosition;
				obstacleNodes[5] = obstacle[2].transform.localPosition + obstacle[2].transform.GetChild(1).transform.localPosition;

				obstacleNodes[6] = obstacle[3].transform.localPosition + obstacle[3].transform.GetChild(0).transform.localPosition;
				obstacleNodes[7] = obstacle[3].transform.localPosition + obstacle[3].transform.GetChild(1).transform.localPosition;

				for(int i = 0; i < numberOfObstacles * 2 - 2; ++i)
				{
					obstacle1Path[i] = false;
					obstacle2Path[i] = false;
					obstacle3Path[i] = false;
					obstacle4Path[i] = false;
				}
				// In hard the two middle obstacles are tables with decorations, and the outer two
				// are seating.
				obstacle[0].GetComponent<Image>().color = seatingColour;
				obstacle[3].GetComponent<Image>().color = seatingColour;
				obstacle[1].GetComponent<Image>().color = tableColour;
				obstacle[2].GetComponent<Image>().color = tableColour;
				obstacle[1].transform.GetChild(2).GetComponent<Image>().color = decorationColour;
				obstacle[2].transform.GetChild(2).GetComponent<Image>().color = decorationColour;
				break;
		}

		SceneToolbox.SetActive(gameObject, true);

        bugMoveSoundArray = new PlaySoundResult[numberOfInsects];

        //Initializing the bug array
        for (int i = 0; i < numberOfInsects; ++i)
		{
			// Insects come from the layout's first child in order, and each animator gets its
			// index as bugID.
			bug[i] = difficultyParent.transform.GetChild(0).GetChild(i).gameObject;

			SceneToolbox.SetActive(bug[i], true);

			Animator insectAnim = bug[i].transform.GetChild(0).GetComponent<Animator>();
			insectAnim.SetInteger("bugID", i);
			
		}

		// Each insect starts on the first node of a random obstacle (an even index), and bugTarget
		// set here is replaced when the insect first moves.
		for(int i = 0; i < numberOfInsects; ++i)
		{
			//NOTE: YOU CANT SPAWN THE BUGS ON THE PATH, OR IT GETS AWK
			//This first one dictates the node they start, which also determines the path they are on
			int insectStartNo = UnityEngine.Random.Range(0, numberOfObstacles);

			int insectTargetNo = UnityEngine.Random.Range(0, numberOfObstacles);
			
			bug[i].transform.localPosition = obstacleNodes[insectStartNo * 2];
			bugHealth[i] = 100.0f;
			bugTarget[i] = obstacleNodes[insectTargetNo * 2];
			bugWaiting[i] = true;
			bugSafe[i] = true;
			// The integer Random.Range excludes its maximum, so the first wait is 1, 2 or 3 whole
			// seconds.
			bugMaxWaitTime[i] = UnityEngine.Random.Range(1, 4);
			bugCurrentWaitTime[i] = 0.0f;
		}

		if(resultsBacking != null)
		{
			resultsText.backing = resultsBacking;
		}

		SceneToolbox.SetActive(resultsText.gameObject, false);
		SceneToolbox.SetActive(sprayCursor, false);
		SceneToolbox.SetActive(sprayPrefab, false);
		SceneToolbox.SetActive(startGameButton.gameObject, true);

		// Completion of the results animation ends the game through
		// OnResultsTextAnimationFinished.
		resultsText.AnimationCompleteDelegate = OnResultsTextAnimationFinished;

		// Example: a 500-wide fill gives a 300-wide jackpot marker at 0.6.
		jackpotSprayFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprayFill.rect.width * jackpotSprayFactor);
		fullSprayFillWidth = sprayFill.rect.width;

		fullSprayBar.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

		kittyMessageUI = KittyMessageUI.MakeHUD();	
		kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
		kittyMessageUI.explicitPosition = kittyPosition;

		// The price is read before LoadObjects so the new cheat button can display it.
		cheatCost = PriceHelper.GetPrice("#cheat_hidden_insects");
		bonusCoins = RewardHelper.GetReward("#hiddenInsectsJackpotBonus", MiniGameHelper.GetDifficulty());

		LoadObjects();
		SceneToolbox.SetActive(cheatButtonObject.gameObject, false);

		
		// ShowKitty runs when the tutorial message closes.
		Top.Instance.ShowTutorialMessage("#tutInsectsGame1", ShowKitty);
	}

	/// <summary>
	/// Bound to the start button: it hides the kitty and sets gameStarted, which makes Update begin
	/// the bar animation.
	/// </summary>
	public void StartGameButton()
	{
		//Kitty starts to not give hints after the game starts
		Top.Instance.Kitty.Hide();

		gameStarted = true;
		SceneToolbox.SetActive(startGameButton.gameObject, false);
	}

	/// <summary>
	/// The cursor follows the mouse every frame, even before the start; insect logic waits for both
	/// gameStarted and barMoved.
	/// </summary>
	void Update ()
	{
		//Get mouse position for cursor
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		mousePos.z = 0.0f;
		sprayCursor.transform.position = mousePos;

		if (gameStarted)
		{
			if(!barMoved)
			{
				if(barMovedCoroutine == null)
				{
					barMovedCoroutine = StartCoroutine(MoveSprayBarCoroutine());
				}
			}

			else
			{
				// Dead insects fail both health checks below, so they never move or take damage
				// again.
				for(int i = 0; i < numberOfInsects; ++i)
				{
					//To ramp in how long the bugs will wait until moving
					if(bugWaiting[i] && bugHealth[i] > 0)
					{
						bugCurrentWaitTime[i] += Time.deltaTime;

						//Checks max wait time, and also that max number of insects are not moving
						if(bugCurrentWaitTime[i] >= bugMaxWaitTime[i] && currentMovingBugs < maxMovingBugs)
						{
							bugWaiting[i] = false;
							bugCurrentWaitTime[i] = 0.0f;
							bugMaxWaitTime[i] = 0.0f;

							//To make sure the bug doesnt target the same node it already was
							int currentBug;
							int nodeToTarget;
							do
							{
								currentBug = UnityEngine.Random.Range(0, numberOfObstacles);
								nodeToTarget = UnityEngine.Random.Range(0,2);
							}
							while(bug[i].transform.localPosition == obstacleNodes[currentBug * 2 + nodeToTarget]);

							bugTarget[i] = obstacleNodes[currentBug * 2 + nodeToTarget];

							// Atan2 gives the heading from the +x axis in degrees; for example, a
							// target straight above gives 90, which becomes 180 after the offset.
							Vector3 bugDir = bugTarget[i] - bug[i].transform.localPosition;
							float bugAngle = Mathf.Atan2(bugDir.y, bugDir.x) * Mathf.Rad2Deg;
							bugAngle += 90;
							bug[i].transform.GetChild(0).transform.rotation = Quaternion.AngleAxis(bugAngle, Vector3.forward);

							currentMovingBugs += 1;
							
							if(!gameEnd)
							{
                                bugMoveSoundArray[i] = MasterAudio.PlaySound("bugs_critter_movement", 1.0f);
							}
						}
					}

					else if (bugHealth[i] > 0)
					{
						// Only moving insects reach here, so an insect waiting at a node cannot be
						// sprayed.
						CircleCollider2D circle = bug[i].GetComponent<CircleCollider2D>();

						//Resets safety every frame for each bug
						bugSafe[i] = false;
            
						//Checks whether obstacle collider is inside the circle collider
						for(int j = 0; j < numberOfObstacles; ++j)
						{
							//Gets the closest point and collider, if the two functions return a value of 0, that means the points are touching
							if(circle.Distance(obstacle[j].GetComponent<PolygonCollider2D>()).distance <= 0)
							{
								bugSafe[i] = true;
							}
						}

						//1 node to the next, different distance changes make the bugs move too fast or too slow
						float bugMoveDistance = bugSpeed* Time.deltaTime;
                
						// MoveTowards never overshoots and returns the target exactly once it is
						// within one step, which the arrival check below relies on.
						bug[i].transform.localPosition = Vector3.MoveTowards(bug[i].transform.localPosition, bugTarget[i], bugMoveDistance);

						//Checking to see if they have reached their target node yet
						if(bug[i].transform.localPosition == bugTarget[i])
						{
							// On arrival the insect waits 1 or 2 seconds and frees its moving
							// slot.
							bugWaiting[i] = true;
							bugCurrentWaitTime[i] = 0.0f;
							bugMaxWaitTime[i] = UnityEngine.Random.Range(1, 3);
							currentMovingBugs -= 1;
							if(bugMoveSoundArray[i] != null)
								bugMoveSoundArray[i].ActingVariation.Stop();
							bugMoveSoundArray[i] = null;
						}

						//Checking to see if player has hit insects
						if(inputData.GetDownState() && !bugSafe[i] && !gameEnd)
						{
							// Both points are in world space; a hit needs less than 0.8 units, and
							// insects overlapping an obstacle were already excluded.
							float distanceFromInsect = Vector3.Distance(mousePos, bug[i].transform.position);
							if(distanceFromInsect < sprayRadius)
							{
								DamageInsect(i);
							}
						} 

					}
				}
			}
			
		}

		//Spraying when mouse button is down
		if (inputData.GetDownState() && !gameEnd)
		{
			// Before the bar is in place, a held pointer neither sprays nor drains.
			if (gameStarted && barMoved)
			{
				//Creating the spray effect
				GameObject newSprayCloudObject = ObjectPool.Instantiate<GameObject>(sprayPrefab);
				// A pooled cloud spawns at the cursor on every held frame and returns to the pool
				// when its fade ends.
				SceneToolbox.SetParent(newSprayCloudObject, sprayParent, false);
				HiddenInsectsSprayCloud sprayEffect = newSprayCloudObject.GetComponent<HiddenInsectsSprayCloud>();
				sprayEffect.Spawn(mousePos);

				// The first hold starts the sound; later holds unpause it after the release branch
				// paused it.
				if(spraySound == null)
				{
					spraySound = MasterAudio.PlaySound("bugs_aerosol_spray", 1.0f); 
				}

				else if(spraySound != null && spraySound.ActingVariation.VarAudio.isPlaying == false)
				{
					spraySound.ActingVariation.VarAudio.UnPause();
				}

				//Reducing spray amount
				sprayAmount -= Time.deltaTime * sprayRate;
				// Below zero the game fails: sounds stop, gameEnd blocks further spraying and
				// damage, and the red result's completion reports false because success stays
				// unset.
				if(sprayAmount < 0)
				{
					spraySound.ActingVariation.Stop();
					spraySound = null;

					for(int i = 0; i < numberOfInsects; ++i)
					{
						if(bugMoveSoundArray[i] != null)
							bugMoveSoundArray[i].ActingVariation.Stop();
					}

					gameEnd = true;
					resultsText.PlayWithBacking(GameText.Hardcoded("Fail!"), 1.0f, new Vector3(0.0f,0.0f,0.0f), 200.0f, UIResultsText.TextColor.Red);
					//Failure sound
					MasterAudio.PlaySoundAndForget("events_result_negative_01");

					SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
				}
				
				else if (sprayAmount < ((100 - cheatSprayAmount)))
				{
					// Between 0 and 70 the button is reshown every frame, so after a purchase it
					// returns once spray falls under 70 again.
					SceneToolbox.SetActive(cheatButtonObject.gameObject, true);
				}

				//Changing fill amount of bar
				sprayFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fullSprayFillWidth * (sprayAmount / 100.0f));
			}
            
		}

		else
		{
			//Pause spraying sound
			if (spraySound != null)
			{
				// Releasing pauses rather than stops, so the next hold resumes the same sound.
				spraySound.ActingVariation.Pause();
			}
		}
	}

	/// <summary>
	/// Runs each frame that an exposed moving insect is under the held cursor. Death handling runs
	/// once, because an insect at zero health no longer reaches this call.
	/// </summary>
	private void DamageInsect(int index)
	{
		if(bug[index].activeInHierarchy)
		{
			bugHealth[index] -= Time.deltaTime * sprayDamageRate;
			Slider healthbar = bug[index].GetComponentInChildren<Slider>();
			
			healthbar.value = bugHealth[index];

			if (bugHealth[index] <= 0)
			{
				// A moving insect still holds a moving slot, so the count is released here.
				if(!bugWaiting[index])
					currentMovingBugs -= 1;
				Debug.Log("Bug " + index + " Killed.");
				// Moving it first among its siblings draws the dead insect beneath the living
				// ones.
				bug[index].transform.SetAsFirstSibling();

				SceneToolbox.SetActive(healthbar.gameObject, false);
			
				Animator insectAnim = bug[index].transform.GetChild(0).GetComponent<Animator>();
				insectAnim.SetBool("dead", true);

                MasterAudio.PlaySoundAndForget("bugs_critter_pop");
                if(bugMoveSoundArray[index] != null)
                    bugMoveSoundArray[index].ActingVariation.Stop();
                bugMoveSoundArray[index] = null;

                // Each kill rechecks every insect, so the last kill ends the game.
                CheckForVictory();
			}
		}
	}

	//Spray bar and results text is a bit confusing to animate
	private IEnumerator MoveSprayBarCoroutine()
	{
		// Takes about 0.55 + 0.5 + 1.3 = 2.35 s, and barMoved is set only at the end, which
		// unlocks insect movement, spraying and the cursor.
		MasterAudio.PlaySound("bugs_spray_ui_appear");

		//Scaling UI
		moveTween = LeanTween.scale(fullSprayBar.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.55f);
		moveTween.setEase(LeanTweenType.easeSpring);

		yield return new WaitForSeconds(moveTween.time + 0.5f);

		MasterAudio.PlaySound("bugs_spray_ui_move");

		//Moving UI after a pause
		moveTween = LeanTween.moveLocal(fullSprayBar.gameObject, new Vector3(0.0f, 320.0f, 0.0f), 1.3f);
		moveTween.setEase(LeanTweenType.easeSpring);

		yield return new WaitForSeconds(moveTween.time);

			
		barMoved = true;
		SceneToolbox.SetActive(sprayCursor, true);
	}

	IEnumerator WaitForTwoSeconds(bool success)
	{
		yield return new WaitForSeconds(2.0f);
	}

	
	
	/// <summary>
	/// Victory requires every insect's health to be at or below zero.
	/// </summary>
	private void CheckForVictory()
	{
		//Using bool because doesnt make sense to keep fill amount 
		//up to date with other bugs hp holdings, also for healthbars
		bool allInsectsDead = true;
		for(int i = 0; i < numberOfInsects; ++i)
		{
			if(bugHealth[i] > 0.0f)
			{
				allInsectsDead = false;
			}
		}

		if(allInsectsDead)
		{
			gameEnd = true;
			success = true;

			SceneToolbox.SetActive(cheatButtonObject.gameObject, false);

			// Example: ending with 45 spray at factor 0.6 beats the threshold of 40 and pays
			// bonusCoins; 40 or less gives a plain success.
			if (sprayAmount > (100 * (1.0f - jackpotSprayFactor)))
			{
				resultsText.PlayWithBacking(GameText.Hardcoded("Jackpot!"), 1.0f, new Vector3(0.0f,0.0f,0.0f), 200.0f, UIResultsText.TextColor.Pink);
				
				MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");

				string kittyMessage = GameText.GetString("#kittyGame06");
				kittyMessage = kittyMessage.Replace("@Coins", bonusCoins.ToString());
				GameWorld.GameState.AddCoins(bonusCoins, true);

				Top.Instance.UpdateCoins(true);

			}

			else
			{
				resultsText.PlayWithBacking(GameText.Hardcoded("Success!"), 1.0f, new Vector3(0.0f,0.0f,0.0f), 200.0f, UIResultsText.TextColor.Green);

				MasterAudio.PlaySoundAndForget("events_result_positive_02");
			}
			
			// Restores the normal pointer, since play is over.
			Top.Instance.MousePointer.Show();
			SceneToolbox.SetActive(sprayCursor, false);
		}


	}
	/// <summary>
	/// Row colorNumber, column 1 holds a slash-separated red/green/blue triple; for example,
	/// "12/34/56" gives MakeColorRGB(12, 34, 56). Int32.Parse throws on a part that is not a
	/// number.
	/// </summary>
	private Color GetColorForHouseAssetSprite(int colorNumber, SpreadsheetTable houseInteriorColoursTable)
    {
        string[][] houseInteriorColoursArray = houseInteriorColoursTable.arrayData;
        string[] colorsToParse = houseInteriorColoursArray[colorNumber][1].Split('/');
        return ToolBox.MakeColorRGB(Int32.Parse(colorsToParse[0]), Int32.Parse(colorsToParse[1]), Int32.Parse(colorsToParse[2]));
    }

	/// <summary>
	/// Shows the kitty's title message at kittyPosition through the HUD made in Populate.
	/// </summary>
	void ShowKitty()
	{
		Top.Instance.Kitty.ShowTitle("#kittyHiddenInsectsGame01", kittyMessageUI, TopKittyMessage.MessageType.UI, true);
		Top.Instance.Kitty.MakeCurrentMessageGlitzy();
		Top.Instance.Kitty.SetScale(0.85f);
	}

	/// <summary>
	/// Creates the cheat button only once, wires its click to Cheat, and writes cheatCost into each
	/// child text whose object name contains Coin.
	/// </summary>
	private void LoadObjects()
	{
		if(cheatButtonObject == null)
		{
			cheatButtonObject = Instantiate(cheatButtonPrefab);
			SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, false);
			cheatButtonObject.transform.localPosition = Vector3.zero;

			Button button = cheatButtonObject.GetComponent<Button>();
			button.onClick.AddListener(Cheat);

			TextMeshProUGUI[] texts = button.GetComponentsInChildren<TextMeshProUGUI>();
			for (int i = 0; i < texts.Length; ++i)
			{
				if (texts[i].name.Contains("Coin"))
				{
					texts[i].text = cheatCost.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Adds 30 spray only if the purchase succeeds; because the button shows only under 70, spray
	/// stays below 100 afterwards.
	/// </summary>
	void Cheat()
	{
		if(Top.Instance.TryToMakePurchase(cheatCost))
		{
			SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
			sprayAmount += cheatSprayAmount;
			sprayFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fullSprayFillWidth * (sprayAmount / 100.0f));
		}
	}

	/// <summary>
	/// Deactivates the game, then reports the outcome; onGameComplete must be assigned by this
	/// point.
	/// </summary>
	void OnResultsTextAnimationFinished()
	{
		SceneToolbox.SetActive(gameObject, false);

		if (success)
		{
			onGameComplete(true);
		}
		else
		{
			onGameComplete(false);
		}
	}
}
