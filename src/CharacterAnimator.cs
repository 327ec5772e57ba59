/*
 * Drives a character's face and body from code. Eyebrow, mouth and eye sprites are picked by name
 * through the visuals component, pupil transforms are moved toward target positions, and the body
 * and head are turned by flipping their X scale. It also blinks on random timers and queues idle
 * clips on the child CharacterAnimation. Setup must run first: it finds those components, sets the
 * position scale and calls Reset. Expressions come from rows of the "expressions" spreadsheet
 * table. The look methods only set targets: while animating outside UI, Update eases the pupils
 * toward them each frame; otherwise the pupils snap at once.
 */
using System;
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{ 
    /// <summary>
    /// Blink lengths and gaps in seconds are drawn from these ranges on Reset and again after every
    /// blink reopens the eyes.
    /// </summary>
    public float minBlinkLength = 0.2f;
	public float maxBlinkLength = 0.35f;
	public float minTimeBetweenBlinks = 3.0f;
	public float maxTimeBetweenBlinks = 5.0f;
	
	/// <summary>
	/// Filled lazily by ExpressionSheet on first access.
	/// </summary>
	private SpreadsheetTable expressionSpreadsheet;
	
	/// <summary>
	/// If false, it will always play idle01
	/// </summary>
	public bool varyIdleAnimation = true;
	
	/// <summary>
	/// Visuals that this script drives.
	/// </summary>
	private CharacterVisualsBase visuals;
	private CharacterAnimation characterAnimation;
	
	/// <summary>
	/// Root of the body.
	/// X scale expected 1 (facing player) or -1 (facing away).
	/// </summary>
	public Transform bodyRootTransform;
	
	/// <summary>
	/// Root of the head.
	/// X scale expected 1 (facing player) or -1 (facing away).
	/// </summary>
	public Transform headRootTransform;
	
	/// <summary>
	/// The left pupil. 
	/// </summary>
	public Transform pupilLeft;
	
	/// <summary>
	/// The right pupil. 
	/// </summary>
	public Transform pupilRight;
	
	/// <summary>
	/// Y position of the pupils when looking down.
	/// </summary>
	private const float PUPILS_LOOK_DOWN_Y_POS = -0.03f;
	
	/// <summary>
	/// Y position of the pupils when looking up.
	/// </summary>
	private const float PUPILS_LOOK_UP_Y_POS = 0.04f;
	
	/// <summary>
	/// Whether or not the graphics exist in UI space or not. 
	/// </summary>
	public bool isUI;
	
	/// <summary>
	/// Setup uses this as positionScale when isUI, so a pupil offset such as eyeLeftLookAtPlayer
	/// -0.1 becomes -10 local units.
	/// </summary>
	private const float UI_POSITION_SCALE = 100;
	
	/// <summary>
	/// Keep track of whether the eyes are currently closed or not.
	/// </summary>
	private EyesClosedState eyesClosedState = EyesClosedState.Open;
	/// <summary>
	/// Update's blink logic closes only Open eyes and reopens only BlinkClosed ones, so Closed eyes
	/// stay shut until some call reaches ChangeEyes.
	/// </summary>
	public enum EyesClosedState
	{
		Open,
		BlinkClosed,
		Closed
	}
	
	/// <summary>
	/// Unscaled local X limits of the left pupil (-0.2 to 0); every use multiplies them by
	/// positionScale.
	/// </summary>
	private float eyeLeftMaxX = 0;
	private float eyeLeftMinX = -0.2f;
	
	/// <summary>
	/// Unscaled local X limits of the right pupil (-0.07 to 0.06), also multiplied by positionScale
	/// when used.
	/// </summary>
	private float eyeRightMinX = -0.07f;
	private float eyeRightMaxX = 0.06f;
	
	private float eyeLeftLookAtPlayer = -0.1f;
	private float eyeRightLookAtPlayer = -0.01f;
	
	/// <summary>
	/// Lerp factor applied once per frame, so each frame covers 20% of the remaining distance; the
	/// speed therefore depends on frame rate.
	/// </summary>
	private float pupilMoveSpeed = 0.2f;
	
	/// <summary>
	/// Targets already include positionScale; they are read by AnimatePupilPositions and
	/// SnapPupilsIntoPosition.
	/// </summary>
	private float pupilLeftTargetX = 0;
	private float pupilRightTargetX = 0;
	
	/// <summary>
	/// Both pupils share this one Y target.
	/// </summary>
	private float pupilTargetY = 0;
	
	/// <summary>
	/// Set only through SetAnimate; while false, every look method snaps the pupils immediately.
	/// </summary>
	private bool animate = false;
	
	/// <summary>
	/// Seconds since the last ChangeEyes call, which zeroes it, so both the open gap and the closed
	/// length are measured from the latest eye change.
	/// </summary>
	private float blinkTimer = 0;
	/// <summary>
	/// Placeholder values; Reset replaces both with random draws.
	/// </summary>
	private float timeBetweenBlinks = 0.3f;
	private float blinkLength = 0.5f;
	
	private bool idleAtPlayer = true;
	private bool playIdleAnimations = true;
	
	private SpreadsheetTableRow expressionDataRow;
	
	private float positionScale = 1;
	
	/// <summary>
	/// idleAnims points at this array or idlePlayerAnimNames, chosen in IdleAtPlayer; index 0 is
	/// the base idle clip.
	/// </summary>
	private string[] idleDateAnimNames = new string[4] {"characterAnim_idle01", "characterAnim_idle02", "characterAnim_idle03", "characterAnim_idle04"};
	private string[] idleAnims;
	
	private string[] idlePlayerAnimNames = new string[4] {"characterAnim_idle01_player", "characterAnim_idle02_player", "characterAnim_idle03_player", "characterAnim_idle04_player"};
	
	/// <summary>
	/// Last eye number other than 11, restored by BlinkOpen so a blink returns to the current eyes
	/// rather than the default ones.
	/// </summary>
	int currentOpenEyes = 1;
	
	public SpreadsheetTable ExpressionSheet
	{
		get
		{
			if(expressionSpreadsheet == null)
			{
				// If GetTable returns null, the lookup is simply tried again on the next access.
				expressionSpreadsheet = SpreadsheetDatabase.Instance.GetTable("expressions");
			}
			return expressionSpreadsheet;
		}
	}
	
	// Use this for initialization
	void Start () 
	{	
		// Only snaps when Setup has already run and found the visuals.
		if(visuals != null)
		{
			SnapPupilsIntoPosition();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Only animate if animation is enabled, and this is not a UI canvas.
		if(animate && !isUI)
		{
			blinkTimer += Time.deltaTime;			 
			// With timeBetweenBlinks 4.2, open eyes close once blinkTimer reaches 4.2; ChangeEyes
			// zeroes the timer, and after blinkLength (say 0.3) they reopen. The else-if keeps
			// closing and reopening from happening in the same frame.
			if(blinkTimer >= timeBetweenBlinks && eyesClosedState == EyesClosedState.Open)
			{
				BlinkClose();
			}
			else if(blinkTimer >= blinkLength && eyesClosedState == EyesClosedState.BlinkClosed)
			{
				BlinkOpen();
			}
			
			// Pupils ease toward their targets every animated frame, whatever the blink state.
			AnimatePupilPositions();
			
			if(playIdleAnimations)
			{
				AnimateIdle();
			}
		}
		else if(visuals != null)
		{
			// When not animating, or in UI, the pupils are pinned to their targets every frame.
			SnapPupilsIntoPosition();
		}
	}

	/// <summary>
	/// USE THIS BEFORE Start().
	/// Initializes the animator and resets the character to its default state.
	/// </summary>
	public void Setup()
	{
		visuals = GetComponent<CharacterVisualsBase>();
		characterAnimation = GetComponentInChildren<CharacterAnimation>();
		
		// Must be set before Reset, because Reset and every look method scale their offsets by
		// positionScale.
		if(isUI)
		{
			positionScale = UI_POSITION_SCALE;
		}
		else
		{
			positionScale = 1;
		}
		
		// Reset needs visuals and the pupil transforms, so it has to come after the lookups above.
		Reset();
	}
	
	/// <summary>
	/// Brings all the emotes back to their default position and expression.
	/// </summary>
	public void Reset()
	{
		blinkLength =  UnityEngine.Random.Range(minBlinkLength, maxBlinkLength);
		timeBetweenBlinks = UnityEngine.Random.Range(minTimeBetweenBlinks, maxTimeBetweenBlinks);
		
		// Force looking at player
		this.pupilLeft.localPosition = new Vector3(eyeLeftLookAtPlayer * positionScale, pupilLeft.localPosition.y, pupilLeft.localPosition.z);
		// Pupil X is forced at once and Y is left as it is; the zero Y target is applied on the
		// next snap or animated frame.
		this.pupilRight.localPosition = new Vector3(eyeRightLookAtPlayer * positionScale, pupilRight.localPosition.y, pupilRight.localPosition.z);
		pupilLeftTargetX = eyeLeftLookAtPlayer * positionScale;
		pupilRightTargetX = eyeRightLookAtPlayer * positionScale;
		pupilTargetY = 0;
		
		// Force eyes open
		DefaultEyes();
		
		// Also calls LookAtPlayer, which opens the eyes, resets the pupil targets and picks the
		// player idle set.
		IdleAtPlayer(true);
		FacingForward();
		
		// Applies table row 1, whose gaze column may then override the look-at-player set above.
		ResetExpression();
	}
	
	public void SetAnimate(bool shouldAnimate)
	{
		animate = shouldAnimate;
		
		// Stopping the clip leaves the idle chain empty; AnimateIdle restarts it only once
		// animation and idle play are both on again.
		if(!shouldAnimate && characterAnimation != null)
		{
			characterAnimation.Animation.Stop();
		}
	}
	
	public void IdleAtPlayer(bool lookAtPlayerDuringIdle)
	{
		idleAtPlayer = lookAtPlayerDuringIdle;
		
		if(idleAtPlayer)
		{
			LookAtPlayer();
			idleAnims = idlePlayerAnimNames;
		}
		else
		{
			LookForwards();
			idleAnims = idleDateAnimNames;
		}
	}
	
	/// <summary>
	/// Unlike SetAnimate, this reaches characterAnimation without a null check.
	/// </summary>
	public void SetPlayIdleAnimations(bool play)
	{
		playIdleAnimations = play;
		if(!play)
		{
			characterAnimation.Animation.Stop();
		}
		else
		{
			// Passing true makes AnimateIdle use Play instead of PlayQueued, but only when nothing
			// is playing.
			AnimateIdle(true);
		}
	}
	
	/// <summary>
	/// Returns the character's face to the default state.
	/// </summary>
	public void ResetExpression()
	{
		ChangeExpression(1);
	}
	
	public void ChangeExpression(int expressionNumber)
	{   
		// The index is passed straight to the table; a null row leaves the face unchanged.
		expressionDataRow = ExpressionSheet.GetRowByIndex(expressionNumber);
		ChangeExpressionImpl(expressionDataRow);
	}
	
	public void ChangeExpression(string expressionName)
	{   
		// Looks up the row whose "Expression" column equals the name; when none matches,
		// ChangeExpressionImpl returns without changes.
		expressionDataRow = ExpressionSheet.GetRowWithColumnValue("Expression", expressionName);
		ChangeExpressionImpl(expressionDataRow);
	}
	
	public void DefaultMouth()
	{
		visuals.ChangeMouth(visuals.defaultMouth + "_01");
	}
	
	public void ChangeMouth(int mouthNumber)
	{
		// Clamped to 1..12, then zero-padded to two digits: 7 gives "_07", 12 gives "_12", 20
		// becomes "_12".
		if(mouthNumber > 12) mouthNumber = 12;
		else if(mouthNumber < 1) mouthNumber = 1;
		
		if(mouthNumber < 10)
		{
			visuals.ChangeMouth(visuals.defaultMouth + "_0" + mouthNumber);
		}
		else
		{
			visuals.ChangeMouth(visuals.defaultMouth + "_" + mouthNumber);
		}
	}
	
	public void DefaultEyebrows()
	{
		visuals.ChangeEyebrows(visuals.defaultEyebrows + "_01");
	}
    
    public void ChangeEyebrows(int eyebrowsNumber)
    {  
		// Clamped to 1..6, so the number always has a single digit and the "_0" prefix always
		// gives two digits.
		if(eyebrowsNumber > 6) eyebrowsNumber = 6;
		else if(eyebrowsNumber < 1) eyebrowsNumber = 1;
		
		visuals.ChangeEyebrows(visuals.defaultEyebrows + "_0" + eyebrowsNumber);
    }
	
    public void DefaultEyes()
    {  
		ChangeEyes(visuals.defaultEyesNumber);
    }
	
	public void OpenEyes()
	{
		DefaultEyes();
	}
	
	public void CloseEyes()
	{
		CloseEyes(false);
	}
	
	public void CloseEyes(bool blinking)
	{
		// 11 is the eye number that ChangeEyes treats as closed. ChangeEyes resets the state to
		// Open, so it has to run before the state is set here.
		ChangeEyes(11);
		if(blinking)
		{
			eyesClosedState = EyesClosedState.BlinkClosed;
		}
		else
		{
			eyesClosedState = EyesClosedState.Closed;
		}
	}
	
	public void SnapPlayer()
	{
		OpenEyes();
		
		// Unlike ResetPupils, this always snaps, even while animating.
		this.pupilLeftTargetX = eyeLeftLookAtPlayer * positionScale;
		this.pupilRightTargetX = eyeRightLookAtPlayer * positionScale;
		this.pupilTargetY = 0;
		
		SnapPupilsIntoPosition();
	}
    
    public void SnapPupilsIntoPosition()
    {
		pupilLeft.localPosition = new Vector3(pupilLeftTargetX, pupilTargetY, pupilLeft.localPosition.z);
		pupilRight.localPosition = new Vector3(pupilRightTargetX, pupilTargetY, pupilRight.localPosition.z);
    }
    
	public void ResetPupils()
	{
		pupilLeftTargetX = eyeLeftLookAtPlayer * positionScale;
		pupilRightTargetX = eyeRightLookAtPlayer * positionScale;
		pupilTargetY = 0;
		
		// While animating, Update eases the pupils toward the new targets instead.
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void CrazyEyed()
	{
		OpenEyes();
		
		// Moves the pupils apart: the left one to its minimum X and the right one to its maximum.
		pupilLeftTargetX = eyeLeftMinX * positionScale;
		pupilRightTargetX = eyeRightMaxX * positionScale;
		pupilTargetY = 0;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void CrossEyed()
	{
		OpenEyes();
		
		// Moves the pupils together: the left one to its maximum X and the right one to its
		// minimum.
		pupilLeftTargetX = eyeLeftMaxX * positionScale;
		pupilRightTargetX = eyeRightMinX * positionScale;
		pupilTargetY = 0;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookBackwards()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMinX * positionScale;
		pupilRightTargetX = eyeRightMinX * positionScale;
		pupilTargetY = 0;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookBackwardsUp()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMinX * positionScale;
		pupilRightTargetX = eyeRightMinX * positionScale;
		pupilTargetY = PUPILS_LOOK_UP_Y_POS * positionScale;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookBackwardsDown()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMinX * positionScale;
		pupilRightTargetX = eyeRightMinX * positionScale;
		pupilTargetY = PUPILS_LOOK_DOWN_Y_POS * positionScale;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookForwards()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMaxX * positionScale;
		pupilRightTargetX = eyeRightMaxX * positionScale;
		pupilTargetY = 0;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookForwardsUp()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMaxX * positionScale;
		pupilRightTargetX = eyeRightMaxX * positionScale;
		pupilTargetY = PUPILS_LOOK_UP_Y_POS * positionScale;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookForwardsDown()
	{
		OpenEyes();
		
		pupilLeftTargetX = eyeLeftMaxX * positionScale;
		pupilRightTargetX = eyeRightMaxX * positionScale;
		pupilTargetY = PUPILS_LOOK_DOWN_Y_POS * positionScale;
		
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookAtPlayer()
	{
		OpenEyes();
		
		ResetPupils();
	}
	
	public void LookStraightUp()
	{
		OpenEyes();
		ResetPupils();		
		// When not animating, ResetPupils has already snapped with Y 0; this overrides Y and snaps
		// again.
		pupilTargetY = PUPILS_LOOK_UP_Y_POS * positionScale;
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void LookStraightDown()
	{
		OpenEyes();
		ResetPupils();		
		pupilTargetY = PUPILS_LOOK_DOWN_Y_POS * positionScale;
		if(!animate)
		{
			SnapPupilsIntoPosition();
		}
	}
	
	public void ChangeEyes(int eyesNumber)
    {
		// Every eye change, including a closing one, reopens the state and restarts the blink
		// timer; CloseEyes sets the closed state afterwards.
		eyesClosedState = EyesClosedState.Open;
		blinkTimer = 0;
		
		string eyesName = string.Empty;
		
		if(visuals != null)
		{
			// In alien mode only the closed eyes (11) and the default eyes are used.
			bool alienMode = visuals.testAlienMode || (Top.Instance != null && Top.Instance.useAlienMode);
			// Example: with default eyes 3, a request for 5 becomes 3, while 11 and 3 pass through
			// unchanged.
			if(alienMode && eyesNumber != 11 && eyesNumber != visuals.defaultEyesNumber)
			{
				eyesNumber = visuals.defaultEyesNumber;
			}
			
			if(visuals.character.genderNumber == 0)
			{
				// Formats two digits, e.g. 3 gives "eyes01_03"; gender 0 uses the eyes01 set and
				// any other value uses eyes02.
				eyesName = string.Format("eyes01_{0:00}", eyesNumber);
			}
			else
			{
				eyesName = string.Format("eyes02_{0:00}", eyesNumber);
			}

			// Remember last open eyes, not eyes closed.
			bool notClosed = (eyesNumber != 11); // If not closed, it is open.
			// Closing never overwrites currentOpenEyes, so BlinkOpen can restore the eyes that
			// were showing.
			if (notClosed)
			{
				this.currentOpenEyes = eyesNumber;
			}
			
			visuals.ChangeEyes(eyesName, notClosed);
		}
    }
    
    public void HeadForward()
    {
		// Only the X scale changes; 1 and -1 mirror the head, and Y and Z are kept.
		headRootTransform.localScale = new Vector3(1, headRootTransform.localScale.y, headRootTransform.localScale.z);
    }
    
    public void HeadBackward()
    {
		headRootTransform.localScale = new Vector3(-1, headRootTransform.localScale.y, headRootTransform.localScale.z);
    }
    
    public void FacingForward()
    {
		bodyRootTransform.localScale = new Vector3(1, bodyRootTransform.localScale.y, bodyRootTransform.localScale.z);
    }
    
    public void FacingBackward()
    {
		bodyRootTransform.localScale = new Vector3(-1, bodyRootTransform.localScale.y, bodyRootTransform.localScale.z);
    }
	
	/// <summary>
	/// Makes the Mouth, Eyebrows, and Eyes change to the given expression.
	/// Change properties of face:
	/// - mouth
	/// - eyebrow
	/// - eye
	/// </summary>
	/// <param name="expressionRow">
	/// A <see cref="SpreadsheetTableRow"/>
	/// </param>
	private void ChangeExpressionImpl(SpreadsheetTableRow expressionRow)
	{
		if(expressionRow == null)
		{
			return;
		}
		
		// Columns 1 to 4 hold mouth, eyebrows, eyes and gaze. A non-numeric value other than the
		// keywords below makes int.Parse throw.
		string[] data = expressionRow.GetRowArrayData();
		
		// Mouth
		if(ToolBox.StringCompare(data[1], "default"))
		{
			DefaultMouth();
		}
		else
		{
			ChangeMouth(int.Parse(data[1]));
		}

		// Eyebrows
		if(ToolBox.StringCompare(data[2], "default"))
		{
			DefaultEyebrows();
		}
		else
		{
			ChangeEyebrows(int.Parse(data[2]));
		}
		
		// Eyes
		if(ToolBox.StringCompare(data[3], "default"))
		{
			DefaultEyes();
		}
		else if(ToolBox.StringCompare(data[3], "closed"))
		{
			CloseEyes();
		}
		else
		{
			ChangeEyes(int.Parse(data[3]));
		}
		
		// Direction
		if(ToolBox.StringCompare(data[4], "player"))
		{
			LookAtPlayer();
		}
		else if(ToolBox.StringCompare(data[4], "forward"))
		{
			LookForwards();
		}
		else if(ToolBox.StringCompare(data[4], "backward"))
		{
			LookBackwards();
		}
		else if(ToolBox.StringCompare(data[4], "backwardUp"))
		{
			LookBackwardsUp();
		}
		else if(ToolBox.StringCompare(data[4], "straightUp"))
		{
			LookStraightUp();
		}
		else if(ToolBox.StringCompare(data[4], "forwardUp"))
		{
			LookForwardsUp();
		}
		else if(ToolBox.StringCompare(data[4], "backwardDown"))
		{
			LookBackwardsDown();
		}
		else if(ToolBox.StringCompare(data[4], "straightDown"))
		{
			LookStraightDown();
		}
		else if(ToolBox.StringCompare(data[4], "forwardDown"))
		{
			LookForwardsDown();
		}
		else if(ToolBox.StringCompare(data[4], "eyescrossed"))
		{
			CrossEyed();
		}
		else if(ToolBox.StringCompare(data[4], "eyescrazy"))
		{
			CrazyEyed();
		}
		else
		{
			// An unknown gaze value falls back to SnapPlayer, which snaps the pupils even while
			// animating.
			SnapPlayer();
		}
	}
	
	#region Private Methods
	/// <summary>
	/// Animation control require for each frame.
	/// </summary>
	private void AnimatePupilPositions()
	{
		float x;
	    x = pupilLeft.localPosition.x;
	    // Within 0.01 of the target, X is set exactly; otherwise it lerps. Example: x 0 toward
	    // -0.2 goes to -0.04, then -0.072, and so on, until it is close enough to land on -0.2.
	    if(!MathToolbox.Approx(x, pupilLeftTargetX, 0.01f))
	    {
	        x = Mathf.Lerp(x, pupilLeftTargetX, pupilMoveSpeed);
	    }
	    else
	    {
	        x = pupilLeftTargetX;
	    }
	    pupilLeft.localPosition = new Vector3(x, pupilLeft.localPosition.y, pupilLeft.localPosition.z);
	
		x = pupilRight.localPosition.x;
	    if(!MathToolbox.Approx(x, pupilRightTargetX, 0.01f))
	    {
	        x = Mathf.Lerp(x, pupilRightTargetX, pupilMoveSpeed);
	    }
	    else
	    {
	        x = pupilRightTargetX;
	    }
	    pupilRight.localPosition = new Vector3(x, pupilRight.localPosition.y, pupilRight.localPosition.z);
	
		
		float y;
		// Y is read from the left pupil only and written to both, so the two pupils always share a
		// height.
		y = pupilLeft.localPosition.y;
	    if(!MathToolbox.Approx(y, pupilTargetY, 0.01f))
	    {
	        y = Mathf.Lerp(y, pupilTargetY, pupilMoveSpeed);
	    }
	    else
	    {
	        y = pupilTargetY;
	    }
	    
	    pupilLeft.localPosition = new Vector3(pupilLeft.localPosition.x, y, pupilLeft.localPosition.z);
	    pupilRight.localPosition = new Vector3(pupilRight.localPosition.x, y, pupilRight.localPosition.z);
	}
	
	private void BlinkClose()
	{
		CloseEyes(true);
	}
	
	private void BlinkOpen()
	{
		// Restores the last open eyes and draws a fresh blink length and gap for the next cycle.
		ChangeEyes(currentOpenEyes);
		
		blinkLength = UnityEngine.Random.Range(minBlinkLength, maxBlinkLength);
		timeBetweenBlinks = UnityEngine.Random.Range(minTimeBetweenBlinks, maxTimeBetweenBlinks);
	}
	
	/// <summary>
	/// Anim control required for each frame.
	/// </summary>
	private void AnimateIdle(bool firstIdle = false)
	{
		Animation dialogCharsAnimation = this.characterAnimation.Animation;
	    
	    // New clips are queued only once the whole chain has finished, so this per-frame call is
	    // cheap while a clip is running.
	    if(!dialogCharsAnimation.isPlaying)
	    {
			if(firstIdle)
			{
				dialogCharsAnimation.Play(this.idleAnims[0]);
			}
			else
			{
				dialogCharsAnimation.PlayQueued(this.idleAnims[0]);
			}
			
			// The base idle starts at a random time within its length.
			dialogCharsAnimation[this.idleAnims[0]].time = UnityEngine.Random.Range(0.0f, dialogCharsAnimation[this.idleAnims[0]].length);
			
			bool mostlyIdle01 = ToolBox.ProbabilityCheck(8, 10);
	        // With varyIdleAnimation off, idle01 is always queued; otherwise the ProbabilityCheck
	        // result chooses between idle01 and another idle.
	        bool playIdle01 = !varyIdleAnimation || mostlyIdle01;
			if(playIdle01)
			{
				dialogCharsAnimation.PlayQueued(this.idleAnims[0]);
			}
			else
			{
				// Random.Range on ints excludes the maximum, so with four clips the index is 1 to
				// 3 and never the base idle.
				int index = UnityEngine.Random.Range(1, idleAnims.Length);
				dialogCharsAnimation.PlayQueued(idleAnims[index]);
			}
		}
	}

	#endregion

	public void FadeToIdle()
	{
		// Blends into the base idle of the current set over 0.2 seconds.
		this.characterAnimation.Animation.CrossFade(idleAnims[0], 0.2f);
	}
}
