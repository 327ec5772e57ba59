/*
 * Runs a pipe-repair minigame on a 5×5 grid. A random route of pipe cells is planned from the left
 * edge to the right edge, a short run of it is hidden, and the player picks which of three
 * floating pieces fills the gap. Populate must be called first: it builds the route, the grid
 * tiles and the hidden run. The public methods IntroButtonPressed, StartCountdown, StartNewRound,
 * ShowGrid and SectionPipeButtonClicked then switch between showing the grid and showing the
 * choices, and progress is reported through the four Action callbacks. redPath (the ordered route
 * cells) and redWires (the tile drawn in each cell) are the state shared by path building, tile
 * building and the final wire trace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PipeProblems : MonoBehaviour
{
	/// <summary>
	/// Raised once the grid's enter animation finishes and input is unblocked, after
	/// IntroButtonPressed or ShowGrid.
	/// </summary>
	public Action onIntroComplete;
	/// <summary>
	/// Raised 0.5 game seconds after the countdown started by StartCountdown reaches zero.
	/// </summary>
	public Action onCountdownComplete;
	/// <summary>
	/// Raised at the end of GameFinished, after the game object is deactivated, with whether the
	/// correct piece was picked and movesTaken.
	/// </summary>
	public Action<bool, int> onGameComplete;
	/// <summary>
	/// Raised only when the cheat purchase succeeds.
	/// </summary>
	public Action onCheatPressed;

	public const int gridWidth = 5;
	public const int gridHeight = 5;

	/// <summary>
	/// Scale range for the choice pieces: y is used for sections of two cells or fewer and x for
	/// four or more, with a linear blend between them, e.g. three cells gives 0.5 with these
	/// defaults.
	/// </summary>
	public Vector2 choiceScalingMinMax = new Vector2( 0.4f, 0.6f );

	public Transform buttonsParent;
	public Transform grid;
	public Transform startPointGrid;
	public Transform endPointGrid;

	public RotateTile buttonTilePrefab;
	public RotateTile straightTilePrefab;
	public RotateTile cornerTilePrefab;
	public RotateTile blankTilePrefab;
	public RotateTile endPointPrefab;
	public RotateTile emptyTilePrefab;

	public GameObject cheatButtonPrefab;
	public GameObject cheatButtonParent;
	private GameObject cheatButtonObject;
	/// <summary>
	/// Read in Populate, but written into the cheat button's coin label only when that button is
	/// first created.
	/// </summary>
	private uint cheatCost;

	public Button fullscreenButton;

	public UIPointer helpPointerPrefab;
	private UIPointer helpPointer;

	private int movesTaken;
	/// <summary>
	/// Length in cells of the hidden run of pipe that the player must replace.
	/// </summary>
	private int pipeSectionsCount;

	public GameObject blockInput;

	private bool inited;
	/// <summary>
	/// Init overwrites this with "pipes" before any tile is skinned.
	/// </summary>
	private string skin = "wires";

	public Sprite pipesAttemptIcon;
	public Sprite wiresAttemptIcon;

	public UIResultsText resultsText;

	public GameObject[] buttonPipeParents;
	public Button[] pipeButtons;
	/// <summary>
	/// Which of the three choice buttons, 0 to 2, carries the real section; it is drawn in
	/// CreateChoiceButtons.
	/// </summary>
	private int correctChoiceIndex;
	/// <summary>
	/// True while the partnerPanicEvents stat is zero; a wrong pick then shows a help message and
	/// the pointer instead of ending the game.
	/// </summary>
	private bool isKittyHelping;
	public AnimationPlayer gridAnimation;
	public AnimationPlayer sectionButtonsAnimation;

	public TextMeshProUGUI countdownText;

	/// <summary>
	/// Tile drawn in each grid cell, indexed [x, y]; rebuilt by CreateTilesForPath and walked by
	/// FollowWire.
	/// </summary>
	private RotateTile[,] redWires = new RotateTile[gridWidth, gridHeight];
	/// <summary>
	/// Index 0 is an off-grid entry cell left of the start, the last entry is an off-grid exit cell
	/// right of the end, and every cell between them lies on the grid.
	/// </summary>
	private BetterList<IntVector2> redPath = new BetterList<IntVector2>();

	private KittyMessageUI kittyTitleUI = new KittyMessageUI();
	private KittyMessageUI kittyMessageUI = new KittyMessageUI();

	/// <summary>
	/// Index into redPath of the first hidden cell; it is at least 1, so the cell before the gap
	/// exists.
	/// </summary>
	private int sectionStartIndex;
	private bool correctSectionChosen;
	/// <summary>
	/// Reset by Populate so the choice pieces are built once per game rather than on every
	/// StartNewRound.
	/// </summary>
	private bool hasCreatedButtons;
	/// <summary>
	/// Original layout of the three choice parents, captured on first use so later games can undo
	/// the tweens that TestSectionSequence applied.
	/// </summary>
	private Vector3[] choiceParentPositions;
	private Vector3[] choiceParentScales;
	/// <summary>
	/// Start-column and end-column edge tiles, kept so that a rebuild can destroy them.
	/// </summary>
	private List<RotateTile> edgeTiles = new List<RotateTile>();

	/// <summary>
	/// Neighbour graph for RoadPlanner; y grows downward, so a node's up neighbour is at y - 1.
	/// </summary>
	private Dictionary<IntVector2, GameMap.MapNode> nodes = new Dictionary<IntVector2, GameMap.MapNode>();
	/// <summary>
	/// Button for each cell; cells holding a blank decoy tile are made non-interactable.
	/// </summary>
	private Dictionary<IntVector2, Button> buttons = new Dictionary<IntVector2, Button>();
	/// <summary>
	/// Shapes used in the current set of choices, with the correct one first, so that duplicate
	/// distractors can be rejected.
	/// </summary>
	private BetterList<BetterList<IntVector2>> chosenPaths = new BetterList<BetterList<IntVector2>>();

	/// <summary>
	/// Seconds left in the countdown, decremented in Update while the component is enabled.
	/// </summary>
	private float timer;
	/// <summary>
	/// Whole-second mark at which the last tick sound was played.
	/// </summary>
	private float lastTimeDisplayed;

	/// <summary>
	/// Blank decoy tiles placed in the last grid build; once this reaches 4, no more blanks are
	/// drawn.
	/// </summary>
	private int emptyTiles;

	/// <summary>
	/// Builds the per-cell buttons and the neighbour graph once; later calls return at once because
	/// the grid size is fixed.
	/// </summary>
	private void Init()
	{
		if( inited )
			return;

		skin = "pipes";

		for( int y = 0; y < gridHeight; y++ )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				RotateTile tile = Instantiate( buttonTilePrefab, buttonsParent );
				tile.position = new IntVector2( x, y );
				tile.transform.localScale = Vector3.one;

				buttons.Add( new IntVector2( x, y ), tile.GetComponent<Button>() );
			}
		}

		//build graph
		for( int y = 0; y < gridHeight; y++ )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				IntVector2 pos = new IntVector2( x, y );
				nodes.Add( pos, new GameMap.MapNode( x, y ) );
			}
		}

		// Links each node to its four neighbours in both directions; edge nodes lack off-grid
		// links because the ContainsKey checks skip them.
		for( int y = 0; y < gridHeight; y++ )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				IntVector2 pos = new IntVector2( x, y );
				GameMap.MapNode node = nodes[pos];

				IntVector2 up = pos + new IntVector2( 0, -1 );
				IntVector2 down = pos + new IntVector2( 0, 1 );
				IntVector2 left = pos + new IntVector2( -1, 0 );
				IntVector2 right = pos + new IntVector2( 1, 0 );

				if( nodes.ContainsKey( up ) )
				{
					node.up = nodes[up];
					node.up.down = node;
				}

				if( nodes.ContainsKey( down ) )
				{
					node.down = nodes[down];
					node.down.up = node;
				}

				if( nodes.ContainsKey( left ) )
				{
					node.left = nodes[left];
					node.left.right = node;
				}

				if( nodes.ContainsKey( right ) )
				{
					node.right = nodes[right];
					node.right.left = node;
				}
			}
		}

		inited = true;
	}

	/// <summary>
	/// Resets and builds a new puzzle, then shows either the tutorial message, whose close leads
	/// into IntroButtonPressed, or the start kitty title. The order matters: the route must exist
	/// before tiles are built from it, and the tiles must exist before ChoosePipeSection hides some
	/// of them.
	/// </summary>
	public void Populate( int pipeSections, int allowedMoves )
	{
		Init();

		kittyTitleUI = KittyMessageUI.MakeHUD();
		kittyTitleUI.position = KittyMessageScreenPosition.Explicit;
		kittyTitleUI.explicitPosition = TopKittyMessage.TopCenterPosition;
		kittyTitleUI.explicitPosition.y = 250f;

		kittyMessageUI = KittyMessageUI.MakeDefault();
		kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;

		this.cheatCost = PriceHelper.GetPrice( "#cheat_pipe_problems" );

		this.pipeSectionsCount = pipeSections;
		this.movesTaken = 0;
		hasCreatedButtons = false;

		CreatePath();
		CreateTilesForPath( redPath );

		ChoosePipeSection();

		SceneToolbox.SetActive( gameObject, true );

		LoadObjects();

		// The grid animator found on a child replaces whatever was assigned in the field, and both
		// animated panels are parked at fixed offsets before their animations play.
		gridAnimation = GetComponentInChildren<AnimationPlayer>();
		gridAnimation.transform.localPosition = new Vector3( 2000, 0, 0 );
		sectionButtonsAnimation.transform.localPosition = new Vector3( 0, -750, 0 );

		// Input stays blocked until the grid's enter animation completes.
		SceneToolbox.SetActive( blockInput, true );
		SceneToolbox.SetActive( ( fullscreenButton ).gameObject, true );
		SceneToolbox.SetActive( ( resultsText ).gameObject, false );

		SceneToolbox.SetActive( ( helpPointer ).gameObject, false );

		isKittyHelping = GameWorld.GameState.stats.GetIntStatValue( StatStrings.partnerPanicEvents, null ) == 0;

		if( !GameWorld.GameState.player.tutorial.HasSeenMessage( "#tutPipeProblemsGame1" ) )
		{
			Top.Instance.ShowTutorialMessage( "#tutPipeProblemsGame1", IntroButtonPressed );
		}
		else
		{
			ShowStartKitty();
		}
	}

	private void ShowStartKitty()
	{
		ShowKittyHUD( "#kittyPipeGame01" );
	}

	private void ShowChoiceKitty()
	{
		ShowKittyHUD( "#kittyPipeGame02" );
	}

	private void ShowKittyHUD( string key )
	{
		Top.Instance.Kitty.ShowTitle( key, kittyTitleUI, TopKittyMessage.MessageType.UI, true );
		Top.Instance.Kitty.SetScale( 0.85f );
	}

	/// <summary>
	/// Picks where the hidden run starts and hides those tiles' images. Range's upper bound is
	/// exclusive, so the start is 1 to size - pipeSectionsCount - 2, and the cells just before and
	/// just after the run always exist. For example, a 12-cell route with 3 sections draws starts 1
	/// to 7, and start 7 checks cells 6 through 10. Up to 1000 draws are tried to avoid a run that,
	/// together with those two neighbours, lies on one row or column; if none is found, the last
	/// draw stands.
	/// </summary>
	private void ChoosePipeSection()
	{
		//determine where section is on path
		int max = redPath.size - pipeSectionsCount;

		sectionStartIndex = UnityEngine.Random.Range( 1, max - 1 );

		bool goAgain = true;
		for( int i = 0; goAgain && i < 1000; i++ )
		{
			sectionStartIndex = UnityEngine.Random.Range( 1, max - 1 );
			bool straightOnX = true;
			bool straightOnY = true;
			// Compares each consecutive pair, from the cell before the run up to the cell after
			// it.
			for( int j = sectionStartIndex - 1; j < sectionStartIndex + pipeSectionsCount; j++ )
			{
				IntVector2 pos = redPath[j];
				if( pos.x != redPath[j + 1].x )
				{
					straightOnX = false;
				}

				if( pos.y != redPath[j + 1].y )
				{
					straightOnY = false;
				}
			}

			if( straightOnX || straightOnY )
			{
				goAgain = true;
			}
			else
			{
				goAgain = false;
			}
		}

		for( int i = sectionStartIndex; i < sectionStartIndex + pipeSectionsCount; i++ )
		{
			IntVector2 pos = redPath[i];
			redWires[pos.x, pos.y].ShowImage( false );
		}
	}

	/// <summary>
	/// Starts the grid's entrance; EnterAnimationComplete then unblocks input and raises
	/// onIntroComplete.
	/// </summary>
	public void IntroButtonPressed()
	{
		SceneToolbox.SetActive( fullscreenButton.gameObject, false );
		MasterAudio.PlaySoundAndForget( "pipes_appear" );
		gridAnimation.Play( AnimationDirection.Forward, EnterAnimationComplete );
	}

	/// <summary>
	/// The cheat button is hidden and onCheatPressed raised only if the purchase of cheatCost goes
	/// through.
	/// </summary>
	public void CheatButtonPressed()
	{
		if( Top.Instance.TryToMakePurchase( cheatCost ) )
		{
			SceneToolbox.SetActive( cheatButtonObject, false );

			if( onCheatPressed != null )
			{
				onCheatPressed();
			}
		}
	}

	/// <summary>
	/// Switches back from the choices to the grid: the grid animation plays forward and the choice
	/// panel's animation plays in reverse.
	/// </summary>
	public void ShowGrid()
	{
		Top.Instance.Kitty.Hide();
		helpPointer.Hide();

		MasterAudio.PlaySoundAndForget( "pipes_appear" );

		gridAnimation.Play( AnimationDirection.Forward, EnterAnimationComplete );
		sectionButtonsAnimation.Play( AnimationDirection.Reverse );
	}

	/// <summary>
	/// Enabling the component is what lets Update run the countdown; Update disables it again at
	/// zero.
	/// </summary>
	public void StartCountdown( float seconds )
	{
		timer = seconds;
		lastTimeDisplayed = timer;

		// F0 rounds the value, so a start of 5 shows "5" until Update starts showing the floor.
		countdownText.text = timer.ToString( "F0" );

		this.enabled = true;
		SceneToolbox.SetActive( countdownText.gameObject, true );

		MasterAudio.PlaySoundAndForget( "clocktick_normal" );
	}

	/// <summary>
	/// Swaps the grid for the three choice pieces. The pieces are built only on the first round
	/// after Populate, and the choice kitty and help pointer appear when the panel's animation
	/// ends.
	/// </summary>
	public void StartNewRound()
	{
		Top.Instance.Kitty.Hide( true );

		if( !hasCreatedButtons )
		{
			CreateChoiceButtons();
		}

		MasterAudio.PlaySoundAndForget( "pipes_disappear" );

		gridAnimation.Play( AnimationDirection.Reverse );
		sectionButtonsAnimation.Play( AnimationDirection.Forward, OnSectionButtonsAnimationComplete );
	}

	private void CreateChoiceButtons()
	{
		// Range's int upper bound is exclusive, so the correct piece lands on button 0, 1 or 2.
		correctChoiceIndex = UnityEngine.Random.Range( 0, 3 );

		// Seeding the list with the correct shape stops any distractor from matching it.
		chosenPaths.Clear();
		chosenPaths.Add( GetPathForSection( true, sectionStartIndex ) );

		if( choiceParentPositions == null )
		{
			choiceParentPositions = new Vector3[3];
			choiceParentScales = new Vector3[3];
			for( int i = 0; i < 3; i++ )
			{
				choiceParentPositions[i] = buttonPipeParents[i].transform.localPosition;
				choiceParentScales[i] = buttonPipeParents[i].transform.localScale;
			}
		}

		for( int i = 0; i < 3; i++ )
		{
			// Clears tiles from the previous game and undoes the move, scale and fade that
			// TestSectionSequence may have applied to the parent and button.
			foreach( RotateTile oldTile in buttonPipeParents[i].GetComponentsInChildren<RotateTile>( true ) )
			{
				Destroy( oldTile.gameObject );
			}
			buttonPipeParents[i].transform.localPosition = choiceParentPositions[i];
			buttonPipeParents[i].transform.localScale = choiceParentScales[i];
			SceneToolbox.SetActive( buttonPipeParents[i], true );
			pipeButtons[i].interactable = true;
			pipeButtons[i].GetComponent<CanvasGroup>().alpha = 1f;
			pipeButtons[i].image.GetComponent<CanvasGroup>().alpha = 1f;

			CreateSectionPossibility( i == correctChoiceIndex, sectionStartIndex, buttonPipeParents[i] );

			// t = (pipeSectionsCount - 2) / 2, so with the defaults 2 cells gives 0.6, 3 gives 0.5
			// and 4 gives 0.4; Lerp clamps t, so longer sections stay at x. This is set after
			// CreateSectionPossibility, so it replaces the cached scale.
			float scaling = Mathf.Lerp( choiceScalingMinMax.y, choiceScalingMinMax.x, ( pipeSectionsCount - 2f ) / 2f );
			buttonPipeParents[i].transform.localScale = new Vector3( scaling, scaling, 1 );
		}

		hasCreatedButtons = true;
	}

	/// <summary>
	/// A correct pick, or any pick when the kitty isn't helping, locks in the choice and plays it
	/// out. A wrong pick while the kitty is helping only shows the help message, and the buttons
	/// stay clickable for another try.
	/// </summary>
	public void SectionPipeButtonClicked( int choice )
	{
		Top.Instance.Kitty.Hide();
		helpPointer.Hide();

		this.correctSectionChosen = false;

		if( choice == correctChoiceIndex )
		{
			this.correctSectionChosen = true;
		}

		if( correctSectionChosen || !isKittyHelping )
		{
			SceneToolbox.SetActive( cheatButtonObject, false );

			StartCoroutine( TestSectionSequence( choice ) );
		}
		else
		{
			//not correct choice
			string key = "#kittyPipeProblemsGameHelp";
			Top.Instance.Kitty.ShowMessage( key, GameText.GetString( key ), KittyUIHelper.GetKittyFaceForMessageKey( key ), kittyMessageUI, OnKittyHelpMessageFinished );
		}
	}

	private void OnKittyHelpMessageFinished()
	{
		ShowChoiceKitty();

		ShowHelpPointer();
	}

	private void OnSectionButtonsAnimationComplete( string animName )
	{
		ShowChoiceKitty();

		if( isKittyHelping )
		{
			ShowHelpPointer();
		}
	}

	private void ShowHelpPointer()
	{
		//move to the top-center of correct button
		Rect buttonRect = ( pipeButtons[correctChoiceIndex].image ).rectTransform.rect;
		Vector2 buttonRectCenter = buttonRect.center;
		// Aims 20 units below the top edge of the correct button's image, centred horizontally, in
		// the image's local space, then converts that point to world space for the pointer.
		Vector3 pointerTarget = new Vector3( buttonRectCenter.x, pipeButtons[correctChoiceIndex].image.rectTransform.rect.max.y - 20f );
		Vector3 pos = pipeButtons[correctChoiceIndex].image.rectTransform.localToWorldMatrix.MultiplyPoint( pointerTarget );

		helpPointer.Show( pos );
	}

	/// <summary>
	/// Plays out a pick: it fades and disables the buttons, brings the grid back and flies the
	/// chosen piece onto the gap. It then either drops the piece in and lights the wire, or bumps
	/// the piece and plays failure sounds, and finally hands over to GameFinished.
	/// </summary>
	private IEnumerator TestSectionSequence( int choice )
	{
		for( int i = 0; i < 3; i++ )
		{
			if( choice != i )
			{
				LeanTween.alphaCanvas( pipeButtons[i].GetComponent<CanvasGroup>(), 0, 0.5f );
			}
			pipeButtons[i].interactable = false;
		}

		gridAnimation.Play( AnimationDirection.Forward );
		yield return new WaitForSeconds( 0.6f );

		Vector3 sectionCenter = Vector3.zero;
		Vector3 firstPipePosition = new Vector3();

		for( int i = sectionStartIndex; i < sectionStartIndex + pipeSectionsCount; i++ )
		{
			IntVector2 pos = redPath[i];
			sectionCenter += redWires[pos.x, pos.y].transform.position;

			if( i == sectionStartIndex )
			{
				firstPipePosition = redWires[pos.x, pos.y].transform.localPosition;
			}
		}

		sectionCenter /= pipeSectionsCount;

		// The chosen parent has its first tile at its own origin, so moving the parent to the
		// first hidden cell's position lines that tile up with the gap once the rotation is zero
		// and the scale matches the grid.
		firstPipePosition = grid.TransformPoint( firstPipePosition );
		firstPipePosition = buttonPipeParents[choice].transform.parent.InverseTransformPoint( firstPipePosition );

		IntVector2 pos1 = redPath[sectionStartIndex - 1];
		IntVector2 pos2 = redPath[sectionStartIndex];
		// Step from the cell before the gap into the gap, e.g. (1, 0) when the route enters from
		// the left.
		IntVector2 dir = pos2 - pos1;

		float size = redWires[0, 0].GetComponent<RectTransform>().rect.width;
		// Grid rows grow downward while local y grows upward, hence the sign flip; the piece is
		// first held a quarter tile further along the entry direction before it settles.
		Vector3 direction = new Vector3( dir.x * size, -dir.y * size, 0 );
		direction *= 0.25f;
		direction = grid.TransformVector( direction );
		direction = buttonPipeParents[choice].transform.parent.InverseTransformVector( direction );

		LeanTween.rotateLocal( buttonPipeParents[choice], Vector3.zero, 0.4f ).setDelay( 0.5f );
		LeanTween.moveLocal( buttonPipeParents[choice], firstPipePosition + direction, 0.4f ).setEase( LeanTweenType.easeOutQuart );
		LeanTween.scale( buttonPipeParents[choice], grid.transform.localScale + new Vector3( 0.1f, 0.1f ), 0.4f ).setEase( LeanTweenType.easeOutQuart );
		LeanTween.alphaCanvas( pipeButtons[choice].image.GetComponent<CanvasGroup>(), 0, 0.5f );

		yield return new WaitForSeconds( 1.25f );

		if( correctSectionChosen )
		{
			// The piece settles onto the gap exactly: the extra scale and the offset are removed.
			LeanTween.scale( buttonPipeParents[choice], grid.transform.localScale, 0.25f ).setEase( LeanTweenType.easeOutQuart );
			LeanTween.moveLocal( buttonPipeParents[choice], firstPipePosition, 0.25f ).setEase( LeanTweenType.easeOutQuart );

			yield return new WaitForSeconds( 0.25f );

			for( int i = sectionStartIndex; i < sectionStartIndex + pipeSectionsCount; i++ )
			{
				IntVector2 pos = redPath[i];
				// The grid's own tiles are shown again and the floating copy is hidden, so
				// TestPath traces the real grid tiles.
				redWires[pos.x, pos.y].ShowImage( true );
			}

			SceneToolbox.SetActive( buttonPipeParents[choice].gameObject, false );
			TestPath();
			MasterAudio.PlaySoundAndForget( "plumbing_repaired" );
		}
		else
		{
			// Ping-pong tweens bump the piece a short way toward the gap and back before the
			// failure sounds play.
			LeanTween.scale( buttonPipeParents[choice], grid.transform.localScale + new Vector3( 0.025f, 0.025f ), 0.25f ).setLoopPingPong( 1 ).setEase( LeanTweenType.easeInQuart );
			LeanTween.moveLocal( buttonPipeParents[choice], firstPipePosition + direction * 0.25f, 0.25f ).setLoopPingPong( 1 ).setEase( LeanTweenType.easeInQuart );

			yield return new WaitForSeconds( 0.2f );

			MasterAudio.PlaySoundAndForget( "gui_iscorrect_no" );
			MasterAudio.PlaySoundAndForget( "plumbing_broken" );

			yield return new WaitForSeconds( 1.0f );
		}

		// Input is blocked while the result is shown.
		SceneToolbox.SetActive( blockInput, true );

		StartCoroutine( GameFinished( correctSectionChosen, movesTaken ) );
	}

	/// <summary>
	/// After a short pause, shows the success or fail text with its sound, then deactivates the
	/// game and reports the result.
	/// </summary>
	private IEnumerator GameFinished( bool completed, int movesTaken )
	{
		yield return new WaitForSeconds( 0.5f );

		if( completed )
		{
			resultsText.Play( "Success!", 1, resultsText.transform.localPosition, 200, UIResultsText.TextColor.Green );

			MasterAudio.PlaySoundAndForget( "events_result_positive_02" );
		}
		else
		{
			resultsText.Play( "Fail!", 1, resultsText.transform.localPosition, 200, UIResultsText.TextColor.Red );

			MasterAudio.PlaySoundAndForget( "events_result_negative_01" );
		}

		yield return new WaitForSeconds( 1f );

		SceneToolbox.SetActive( gameObject, false );

		if( onGameComplete != null )
		{
			onGameComplete( completed, movesTaken );
		}
	}

	/// <summary>
	/// Builds the cell list for one choice: the cell before the gap, the pipeSectionsCount gap
	/// cells and the cell after it, e.g. 5 cells for a 3-cell gap. The correct version is that
	/// slice of redPath. A distractor keeps the first two cells and replaces the rest with a random
	/// walk that does not revisit a cell.
	/// </summary>
	private BetterList<IntVector2> GetPathForSection( bool correctSection, int startIndex )
	{
		BetterList<IntVector2> fullPath = new BetterList<IntVector2>();
		BetterList<IntVector2> newPath = new BetterList<IntVector2>();

		int count = 0;
		for( int i = startIndex - 1; i < startIndex + pipeSectionsCount + 1; i++ )
		{
			fullPath.Add( redPath[i] );

			if( count < 2 )
			{
				newPath.Add( redPath[i] );
			}
			else
			{
				// Placeholder far from any real cell, so the walk's Contains check never matches a
				// slot that has not been filled yet.
				newPath.Add( new IntVector2( int.MaxValue, int.MaxValue ) );
			}

			count++;
		}

		BetterList<IntVector2> lines = new BetterList<IntVector2>();
		if( !correctSection )
		{
			for( int i = 2; i < fullPath.size; i++ )
			{
				lines.Clear();
				lines.AddRange( new IntVector2[] { new IntVector2( 1, 0 ), new IntVector2( -1, 0 ), new IntVector2( 0, 1 ), new IntVector2( 0, -1 ) } );

				IntVector2 dir = new IntVector2( 0, 0 );
				// dir starts at zero and newPath contains its own previous cell, so at least one
				// random direction is drawn; draws repeat until a step lands on an unused cell.
				// The walk is not limited to the grid.
				while( newPath.Contains( newPath[i - 1] + dir ) )
				{
					dir = lines[UnityEngine.Random.Range( 0, lines.size )];
				}

				newPath[i] = newPath[i - 1] + dir;
			}
		}
		else
		{
			newPath = fullPath;
		}

		return newPath;
	}

	/// <summary>
	/// Distractors are regenerated until IsNewPath accepts them, so each differs in shape from the
	/// correct piece and from earlier distractors.
	/// </summary>
	private void CreateSectionPossibility( bool correctSection, int startIndex, GameObject parent )
	{
		BetterList<IntVector2> newPath = GetPathForSection( correctSection, startIndex );
		if( !correctSection )
		{
			while( !IsNewPath( newPath ) )
			{
				newPath = GetPathForSection( correctSection, startIndex );
			}
		}

		chosenPaths.Add( newPath );

		CreateTilesForPathSection( newPath, parent );
	}

	private bool IsNewPath( BetterList<IntVector2> newPath )
	{
		bool isNewPath = true;
		for( int i = 0; i < chosenPaths.size; i++ )
		{
			if( IsSamePath( chosenPaths[i], newPath ) )
			{
				isNewPath = false;
			}
		}

		return isNewPath;
	}

	/// <summary>
	/// Compares shapes by their step vectors, so position does not matter. A match under any
	/// quarter-turn rotation or reversed step order counts as the same shape, which fits the choice
	/// pieces being shown at a random quarter-turn. newPath must have at least as many cells as
	/// currentPath; all paths built here have pipeSectionsCount + 2 cells.
	/// </summary>
	private bool IsSamePath( BetterList<IntVector2> currentPath, BetterList<IntVector2> newPath )
	{
		BetterList<Vector2> diff = new BetterList<Vector2>();
		BetterList<Vector2> diff2 = new BetterList<Vector2>();
		for( int i = 0; i < currentPath.size - 1; i++ )
		{
			diff.Add( new Vector2( currentPath[i + 1].x - currentPath[i].x, currentPath[i + 1].y - currentPath[i].y ) );
			diff2.Add( new Vector2( newPath[i + 1].x - newPath[i].x, newPath[i + 1].y - newPath[i].y ) );
		}

		// Rotations accumulate in place: successive passes add 0, 90, 180 and 270 degrees, so the
		// totals tried are 0, 90, 270 and 180, covering all four.
		for( int i = 0; i < 4; i++ )
		{
			for( int j = 0; j < diff2.size; j++ )
			{
				diff2[j] = Quaternion.Euler( 0, 0, 90 * i ) * diff2[j];
			}

			bool same = true;
			for( int j = 0; j < diff.size; j++ )
			{
				// Unity's Vector2 inequality test tolerates the tiny float error that the rotation
				// leaves.
				if( diff[j] != diff2[j] )
				{
					same = false;
				}
			}

			if( same )
			{
				return true;
			}

			// A reversed step order, combined with the 180-degree total, also matches the same
			// path walked backwards; the order is restored afterwards so the next rotation applies
			// to the original order.
			diff2.Reverse();

			same = true;
			for( int j = 0; j < diff.size; j++ )
			{
				if( diff[j] != diff2[j] )
				{
					same = false;
				}
			}

			if( same )
			{
				return true;
			}
			diff2.Reverse();
		}

		return false;
	}

	/// <summary>
	/// Creates straight or corner tiles for the interior cells of a choice path, using the two end
	/// cells only to orient the first and last pieces. It then tilts the parent by 45 degrees plus
	/// a random quarter-turn and moves it so the tiles' centroid sits where the parent was placed.
	/// </summary>
	private BetterList<RotateTile> CreateTilesForPathSection( BetterList<IntVector2> path, GameObject parent )
	{
		BetterList<RotateTile> tiles = new BetterList<RotateTile>();

		Vector3 pos = new Vector3();
		for( int y = 1; y < path.size - 1; y++ )
		{
			int x = path[y].x;
			int newy = path[y].y;

			RotateTile correctTile = null;
			IntVector2 curPos = new IntVector2( x, newy );
			IntVector2 prevPos = path[0];
			IntVector2 nextPos = path[path.size - 1];

			int ind = path.IndexOf( curPos );
			int rotateNum = 0;
			if( ind > 0 )
			{
				prevPos = path[ind - 1];
			}
			if( ind < path.size - 1 )
			{
				nextPos = path[ind + 1];
			}

			// A tile is straight when both neighbours share its column (rotation 1) or its row
			// (rotation 0).
			if( ( prevPos.x == curPos.x && curPos.x == nextPos.x ) || ( prevPos.y == curPos.y && curPos.y == nextPos.y ) ) //straight piece
			{
				correctTile = Instantiate( straightTilePrefab, grid );
				if( prevPos.x == curPos.x && curPos.x == nextPos.x )
				{
					rotateNum = 1;
				}
				else
				{
					rotateNum = 0;
				}
			}
			else //corner pieces
			{
				correctTile = Instantiate( cornerTilePrefab, grid );

				// Corner rotation depends only on which two sides the neighbours occupy, in either
				// order, with larger y meaning below: 0 for left and below, 1 for left and above,
				// 2 for above and right, and 3 for the remaining pair, right and below.
				if( ( prevPos.x < curPos.x && nextPos.y > curPos.y ) || ( prevPos.y > curPos.y && nextPos.x < curPos.x ) )
				{
					rotateNum = 0;
				}
				else if( ( prevPos.x < curPos.x && nextPos.y < curPos.y ) || ( prevPos.y < curPos.y && nextPos.x < curPos.x ) )
				{
					rotateNum = 1;
				}
				else if( ( prevPos.y < curPos.y && nextPos.x > curPos.x ) || ( prevPos.x > curPos.x && nextPos.y < curPos.y ) )
				{
					rotateNum = 2;
				}
				else
				{
					rotateNum = 3;
				}
			}

			correctTile.Rotate( rotateNum, false, -1 );
			SceneToolbox.SetParent( correctTile.gameObject, parent, false );

			correctTile.position = curPos;
			correctTile.transform.localScale = Vector3.one;

			// Tiles are placed 126 units apart per cell, with the row index turned into downward
			// local y.
			correctTile.transform.localPosition = new Vector3( x * 126, -newy * 126, 0 );
			pos += correctTile.transform.localPosition;

			correctTile.rotationCount = 0;
			correctTile.SetSkin( skin );

			tiles.Add( correctTile );
		}

		parent.transform.localRotation = Quaternion.Euler( 0, 0, 45 + 90 * UnityEngine.Random.Range( 0, 4 ) );

		pos /= pipeSectionsCount;

		Vector3 newCenter = Vector3.zero;
		// Shifting every tile by the first tile's offset puts tiles[0] at the parent's origin,
		// which TestSectionSequence relies on when it docks the piece.
		Vector3 oldPosition = tiles[0].transform.localPosition;
		for( int i = 0; i < tiles.size; i++ )
		{
			tiles[i].transform.localPosition = tiles[i].transform.localPosition - oldPosition;
			newCenter += tiles[i].transform.localPosition;
		}

		// tiles.size equals pipeSectionsCount, because the path's two end cells get no tiles.
		newCenter /= pipeSectionsCount;

		// For example, a 3-cell horizontal piece has its centroid at (126, 0) before conversion;
		// once that centroid is rotated and scaled into the parent's parent space, subtracting it
		// from the parent's position centres the piece on that spot.
		newCenter = parent.transform.TransformVector( newCenter ); //change coordinate systems
		newCenter = parent.transform.parent.InverseTransformVector( newCenter );

		Vector3 newLocalCenter = newCenter - parent.transform.localPosition;
		parent.transform.localPosition = -newLocalCenter;

		return tiles;
	}

	private void EnterAnimationComplete( string clipName )
	{
		SceneToolbox.SetActive( blockInput, false );

		if( onIntroComplete != null )
		{
			onIntroComplete();
		}
	}

	/// <summary>
	/// Plans the route. The start is in column 0 and the end in the last column, on a random row at
	/// least two rows from the start, and a pivot is drawn; RoadPlanner then joins the start to the
	/// pivot and the pivot to the end. Cells of the first leg are marked unusable before the second
	/// leg is planned.
	/// </summary>
	private void CreatePath()
	{
		// Every node is reset to usable, clearing the marks left by the previous game.
		for( int y = 0; y < gridHeight; y++ )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				IntVector2 pos = new IntVector2( x, y );
				nodes[pos].isUsable = true;
			}
		}

		IntVector2 start = new IntVector2( 0, UnityEngine.Random.Range( 0, gridHeight ) );
		IntVector2 end = start;
		// For example, a start in row 1 leaves only rows 3 and 4 for the end.
		while( Mathf.Abs( end.y - start.y ) < 2 )
		{
			end = new IntVector2( gridWidth - 1, UnityEngine.Random.Range( 0, gridHeight ) );
		}

		nodes[start].isRoad = true;
		nodes[end].isRoad = true;

		RoadPlanner planner = new RoadPlanner();

		float totalCost = 0.0f;
		IntVector2 pivot = start;
		// The pivot's x is 0 to gridWidth - 2. It must have a magnitude greater than 1 from both
		// the start and the end, and lie on neither of their rows; because it begins equal to
		// start, at least one draw is made.
		while( ( pivot - start ).magnitude <= 1 || ( pivot - end ).magnitude <= 1 || pivot.y == start.y || pivot.y == end.y )
		{
			pivot = new IntVector2( UnityEngine.Random.Range( 0, gridWidth - 1 ), UnityEngine.Random.Range( 0, gridHeight ) );
		}

		BetterList<IntVector2> path = new BetterList<IntVector2>();
		planner.FindBestRouteBetweenPoints( start, pivot, nodes, ref totalCost, path );

		redPath.Clear();

		// The entry cell is at column -1; TestPath starts the trace at redPath[1], entering from
		// the left.
		redPath.Add( start + new IntVector2( -1, 0 ) ); //add an entry path
		// The first leg's last cell is dropped before marking, so that cell stays usable for the
		// second leg.
		path.RemoveAt( path.size - 1 );

		GameMap.MapNode pathNode = null;

		for( int i = 0; i < path.size; i++ )
		{
			pathNode = nodes[path[i]];
			pathNode.isUsable = false;
		}

		redPath.AddRange( path );

		planner.FindBestRouteBetweenPoints( pivot, end, nodes, ref totalCost, path );

		redPath.AddRange( path );

		// The exit cell is at column gridWidth; FollowWire reports success when it reaches this
		// cell.
		redPath.Add( end + new IntVector2( 1, 0 ) ); //add an exit path
	}

	/// <summary>
	/// Rebuilds every grid tile and both edge columns for the given route, destroying the previous
	/// set first. Route cells get straight or corner tiles turned to join their neighbours, and
	/// other cells get random decoys. In the start and end columns, the row of the entry or exit
	/// cell gets an end-point tile and other rows an empty one.
	/// </summary>
	private void CreateTilesForPath( BetterList<IntVector2> path )
	{
		emptyTiles = 0;
		for( int y = 0; y < gridHeight; y++ )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				if( redWires[x, y] != null )
				{
					Destroy( redWires[x, y].gameObject );
				}
			}
		}
		for( int i = 0; i < edgeTiles.Count; i++ )
		{
			Destroy( edgeTiles[i].gameObject );
		}
		edgeTiles.Clear();
		for( int y = 0; y < gridHeight; y++ )
		{
			RotateTile tilePrefab = emptyTilePrefab;
			if( y == path[0].y )
			{
				tilePrefab = endPointPrefab;
			}
			RotateTile edgeTile = Instantiate( tilePrefab, startPointGrid );
			edgeTiles.Add( edgeTile );
			
			edgeTile.SetSkin( skin );
			edgeTile.transform.localScale = Vector3.one;

			for( int x = 0; x < gridWidth; x++ )
			{
				RotateTile tile = null;
				IntVector2 curPos = new IntVector2( x, y );
				// Every button is re-enabled first; only cells that end up with a blank tile are
				// locked again below.
				buttons[curPos].interactable = true;
				buttons[curPos].GetComponent<RotateTile>().canBeMoved = true;
				IntVector2 prevPos = path[0];
				IntVector2 nextPos = path[path.size - 1];

				int ind = path.IndexOf( curPos );
				if( ind >= 0 ) //It's a path tile
				{
					int rotateNum = 0;
					if( ind > 0 )
					{
						prevPos = path[ind - 1];
					}
					if( ind < path.size - 1 )
					{
						nextPos = path[ind + 1];
					}

					// Uses the same straight and corner rotation rules as
					// CreateTilesForPathSection.
					if( ( prevPos.x == curPos.x && curPos.x == nextPos.x ) || ( prevPos.y == curPos.y && curPos.y == nextPos.y ) ) //straight piece
					{
						tile = Instantiate( straightTilePrefab, grid );
						if( prevPos.x == curPos.x && curPos.x == nextPos.x )
						{
							rotateNum = 1;
						}
						else
						{
							rotateNum = 0;
						}
					}
					else //corner pieces
					{
						tile = Instantiate( cornerTilePrefab, grid );

						if( ( prevPos.x < curPos.x && nextPos.y > curPos.y ) || ( prevPos.y > curPos.y && nextPos.x < curPos.x ) )
						{
							rotateNum = 0;
						}
						else if( ( prevPos.x < curPos.x && nextPos.y < curPos.y ) || ( prevPos.y < curPos.y && nextPos.x < curPos.x ) )
						{
							rotateNum = 1;
						}
						else if( ( prevPos.y < curPos.y && nextPos.x > curPos.x ) || ( prevPos.x > curPos.x && nextPos.y < curPos.y ) )
						{
							rotateNum = 2;
						}
						else
						{
							rotateNum = 3;
						}
					}

					tile.Rotate( rotateNum, false, -1 );
				}
				else
				{
					// Range(0, 3) gives decoy rotations 0 to 2 only.
					int rotateNum = UnityEngine.Random.Range( 0, 3 );
					tilePrefab = blankTilePrefab;
					// Draws 0 to 9: 0–2 gives a blank (30%), 3 a straight (10%) and 4–9 a corner
					// (60%). After four blanks the draw is forced to 10, so the default corner
					// case applies and no more than four blanks appear.
					int randomInt = UnityEngine.Random.Range( 0, 10 );

					if( emptyTiles >= 4 )
					{
						randomInt = 10;
					}

					switch( randomInt )
					{
						case 0:
						case 1:
						case 2:
							{
								tilePrefab = blankTilePrefab;
								break;
							}
						case 3:
							{
								tilePrefab = straightTilePrefab;
								break;
							}
						default:
							{
								tilePrefab = cornerTilePrefab;
								break;
							}
					}

					tile = Instantiate( tilePrefab, grid );
					tile.Rotate( rotateNum, false, -1 );

					if( tilePrefab == blankTilePrefab )
					{
						emptyTiles++;
						buttons[curPos].interactable = false;
						buttons[curPos].GetComponent<RotateTile>().canBeMoved = false;
					}
				}

				tile.position = curPos;
				tile.transform.localScale = Vector3.one;

				redWires[x, y] = tile;

				tile.rotationCount = 0;
				tile.SetSkin( skin );
			}

			tilePrefab = emptyTilePrefab;
			if( y == path[path.size - 1].y )
			{
				tilePrefab = endPointPrefab;
			}

			edgeTile = Instantiate( tilePrefab, endPointGrid );
			edgeTiles.Add( edgeTile );
			if( tilePrefab != emptyTilePrefab )
			{
				// Only the exit end-point is turned, by two rotation steps; the entry one keeps
				// rotation 0.
				edgeTile.Rotate( 2, false, -1 );
			}
			edgeTile.transform.localScale = Vector3.one;
			edgeTile.SetSkin( skin );
		}
	}

	/// <summary>
	/// Traces the wire from the first grid cell, entering from the left because the entry cell lies
	/// to its left, and marks the tiles it passes. The marks are kept only if the trace reaches the
	/// exit cell; otherwise all are cleared, and then every tile refreshes its image.
	/// </summary>
	private bool TestPath()
	{
		IntVector2 nextPos = redPath[1];
		RotateTile.ConnectionDirection inputDir = RotateTile.ConnectionDirection.Left;

		for( int x = 0; x < gridWidth; x++ )
		{
			for( int y = 0; y < gridHeight; y++ )
			{
				// These loops index [y, x] while redWires is [x, y]; because the grid is a square
				// 5×5, they still cover every tile.
				redWires[y, x].isCorrect = false;
			}
		}

		bool complete = FollowWire( redWires, redPath, inputDir, nextPos );
		if( !complete )
		{
			for( int x = 0; x < gridWidth; x++ )
			{
				for( int y = 0; y < gridHeight; y++ )
				{
					redWires[y, x].isCorrect = false;
				}
			}
		}

		for( int x = 0; x < gridWidth; x++ )
		{
			for( int y = 0; y < gridHeight; y++ )
			{
				redWires[y, x].UpdateImage();
			}
		}

		return complete;
	}

	/// <summary>
	/// Recursively follows connections from pos, which is entered on side inputDirection. Reaching
	/// the last route cell, the off-grid exit, succeeds; leaving the grid anywhere else, or meeting
	/// a tile with no opening on the entry side, fails. Each tile passed is marked isCorrect.
	/// </summary>
	private bool FollowWire( RotateTile[,] tiles, BetterList<IntVector2> path, RotateTile.ConnectionDirection inputDirection, IntVector2 pos )
	{
		if( pos.x == path[path.size - 1].x && pos.y == path[path.size - 1].y )
		{
			return true;
		}

		if( pos.x < 0 || pos.x >= gridWidth || pos.y < 0 || pos.y >= gridHeight )
		{
			return false;
		}

		RotateTile.ConnectionDirection nextInputDir = RotateTile.ConnectionDirection.Left;
		if( tiles[pos.x, pos.y].IsConnection( inputDirection ) )
		{
			RotateTile.ConnectionDirection nextDir = tiles[pos.x, pos.y].GetExitConnectionDirection( inputDirection );
			IntVector2 nextPos = new IntVector2();

			// Up is y - 1 because rows grow downward, and the next tile is entered on the side
			// opposite the exit; e.g. leaving (2, 1) to the Right enters (3, 1) from its Left.
			switch( nextDir )
			{
				case RotateTile.ConnectionDirection.Left:
					{
						nextPos = new IntVector2( -1, 0 );
						nextInputDir = RotateTile.ConnectionDirection.Right;
						break;
					}
				case RotateTile.ConnectionDirection.Up:
					{
						nextPos = new IntVector2( 0, -1 );
						nextInputDir = RotateTile.ConnectionDirection.Down;
						break;
					}
				case RotateTile.ConnectionDirection.Right:
					{
						nextPos = new IntVector2( 1, 0 );
						nextInputDir = RotateTile.ConnectionDirection.Left;
						break;
					}
				case RotateTile.ConnectionDirection.Down:
					{
						nextPos = new IntVector2( 0, 1 );
						nextInputDir = RotateTile.ConnectionDirection.Up;
						break;
					}
			}

			tiles[pos.x, pos.y].isCorrect = true;
			return FollowWire( tiles, path, nextInputDir, pos + nextPos );
		}

		return false;
	}

	/// <summary>
	/// Runs the countdown only while the component is enabled, and disables it again at zero.
	/// </summary>
	private void Update()
	{
		timer -= Time.deltaTime;
		if( timer <= 0 )
		{
			this.enabled = false;
			SceneToolbox.SetActive( this.countdownText.gameObject, false );
			this.countdownText.transform.localScale = Vector3.one;
			// The countdown end is reported half a second later, in game time.
			CoroutineUtils.AfterGameSecondsCoroutine( 0.5f, () =>
			{
				if( onCountdownComplete != null )
				{
					onCountdownComplete();
				}
			} );
		}
		else
		{
			// The text pulses with the fractional part: scale = 1 + 0.25 f², e.g. 1.0625 at 3.5
			// seconds. It jumps to about 1.25 right after each whole second passes and shrinks
			// toward 1 over that second.
			float f = timer - Mathf.Floor( timer );
			float scale = 1.0f + 0.25f * ( f * f );
			this.countdownText.transform.localScale = new Vector3( scale, scale, 1 );
			this.countdownText.text = Mathf.Floor( timer ).ToString( "F0" );

			// Ticks once per elapsed second: starting from 5, the tick fires once the timer drops
			// to 4.0 or below, and lastTimeDisplayed becomes the ceiling, e.g. 4 at 3.98, so the
			// next tick waits for 3.
			if( ( lastTimeDisplayed - timer ) >= 1 )
			{
				lastTimeDisplayed = Mathf.Ceil( timer );
				MasterAudio.PlaySoundAndForget( "clocktick_normal" );
			}
		}
	}

	/// <summary>
	/// Creates the cheat button and the help pointer once and reuses them in later games.
	/// </summary>
	private void LoadObjects()
	{
		if( cheatButtonObject == null )
		{
			cheatButtonObject = Instantiate( cheatButtonPrefab );
			SceneToolbox.SetParent( cheatButtonObject, cheatButtonParent, false );
			cheatButtonObject.transform.localPosition = Vector3.zero;

			Button button = cheatButtonObject.GetComponent<Button>();
			button.onClick.AddListener( CheatButtonPressed );

			TextMeshProUGUI[] tmps = button.GetComponentsInChildren<TextMeshProUGUI>();
			for( int i = 0; i < tmps.Length; i++ )
			{
				// The price is written into every text child whose object name contains "Coin".
				if( tmps[i].name.Contains( "Coin" ) )
				{
					tmps[i].text = cheatCost.ToString();
				}
			}
		}

		if( helpPointer == null )
		{
			// The pointer is placed under the same parent as the choice buttons.
			var go = Instantiate( ( helpPointerPrefab ).gameObject, ( pipeButtons[0] ).transform.parent );
			helpPointer = go.GetComponent<UIPointer>();
		}
	}
}
