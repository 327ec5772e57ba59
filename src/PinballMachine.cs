/*
 * Runs a flipper pinball mini-game. Populate resets all state for a difficulty, loads per-voice
 * speech lines from the "pinball" table and picks that difficulty's target layout. An enter
 * animation, a tutorial and a hint then chain into ResetBallSequence, which places the ball for
 * launch. Collisions reported by the ball through OnBallEnteredTrigger add score and mark targets,
 * and either lose a ball or end the game once every ordinary target is hit and the enabled final
 * target is reached. Update reads the mouse into targetRotation and FixedUpdate turns both
 * flippers toward it, while hasCompleted and waitingForBallLaunch gate input and ball loss.
 * GameFinished pays any jackpot, hides the machine and reports through onGameComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;

public class PinballMachine : MonoBehaviour
{
    /// <summary>
    /// Invoked once at the end of GameFinished with whether the final target was reached and how
    /// many balls were lost.
    /// </summary>
    public Action<bool, int> onGameComplete;

    public GameObject easyDifficultyParent;
    public GameObject mediumDifficultyParent;
    public GameObject hardDifficultyParent;
    /// <summary>
    /// Set by Populate to one of the three difficulty parents; target and light lookups search only
    /// under it.
    /// </summary>
    private GameObject difficultyParent;

    public Rigidbody2D leftFlipper;
    public Rigidbody2D rightFlipper;
    public GameObject positiveTextParent;
    public GameObject negativeTextParent;
    /// <summary>
    /// Captured in Awake so AnimateSpeech can put each speech bubble back after its move and scale
    /// tweens.
    /// </summary>
    private Vector3 startingLeftTextPos;
    private Vector3 startingRightTextPos;
    private Vector3 startingTextScale;
    public Image[] dimmingImages;
    /// <summary>
    /// speechTexts and textShadow use index 0 for the positive bubble and index 1 for the negative
    /// one.
    /// </summary>
    public Image[] textShadow;
    public GameObject[] litRings;
    public TextMeshProUGUI[] speechTexts;
    public GameObject leftUICharacterFace;
    public GameObject rightUICharacterFace;
    private float minRotation;

    public Pinball ball;
    private KittyMessageUI kittyUI;

    private float timer;

    public GameObject attemptBarParent;
    public AttemptBar attemptBar;
    public Sprite attemptIcon;
    /// <summary>
    /// Populate sets it, ResetBall clears it and GameComplete sets it again; while it is true
    /// Update ignores input and BallLost returns at once, and GameComplete acts only on its
    /// false-to-true change.
    /// </summary>
    private bool hasCompleted = false;
    public UIResultsText resultsText;
    /// <summary>
    /// Counts drained balls, less one if the cheat was bought; passed to onGameComplete and used to
    /// pick the attempt bar icon the next ball flies from.
    /// </summary>
    private int ballsLost = 0;

    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;
    private GameObject cheatButtonObject;
    /// <summary>
    /// Read from the price table in Populate before LoadObjects, which writes it into the button's
    /// coin label.
    /// </summary>
    private uint cheatCost;
    private bool hasCheated = false;

    [NonSerialized]
    private int score = 0;

    private List<string> possiblePositiveMessages = new List<string>();
    private List<string> possibleNegativeMessages = new List<string>();
    private float maxRotation = 55.0f;

    public GameObject launchButton;
    public Collider2D chuteTopCollider;
    /// <summary>
    /// Angle FixedUpdate eases the left flipper toward; the right flipper is driven to the negated
    /// angle.
    /// </summary>
    public float targetRotation = -30.0f;
    public PinballChuteArrows chuteArrows;
    public GameObject ballLauncherGO;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI jackpotText;
    public GameObject jackpotBackingGO;
    public SuspenseMusicController suspenseMusicController;

    /// <summary>
    /// Starts at 3 on each Populate; BallLost decrements it and ends the game as a failure at 0,
    /// while the cheat adds one back.
    /// </summary>
    private int ballsRemaining = 3;
    
    public float positiveRotationSpeed = 1.0f;
    public float negativeRotationSpeed = 1.0f;
    /// <summary>
    /// While true Update ignores the mouse, so the flippers stay at rest until LaunchBall clears
    /// it.
    /// </summary>
    private bool waitingForBallLaunch = true;
    private uint bonusCoins = 10;
    /// <summary>
    /// Overwritten by Populate per difficulty; GameFinished pays bonusCoins only on a success whose
    /// score reaches it.
    /// </summary>
    private int scoreForJackpot = 2500;
    /// <summary>
    /// Lower and upper bounds of the random upward force LaunchBall applies to the ball.
    /// </summary>
    public Vector2 launchForce = new Vector2(2250f, 3000f);

    /// <summary>
    /// Holds every non-trigger target of the active layout; the trigger target is kept apart as
    /// finalTarget.
    /// </summary>
    private BetterList<PinballTarget> targetList = new BetterList<PinballTarget>();
    private PinballTarget finalTarget;
    private PinballFinalLights finalLights;
    /// <summary>
    /// Replaced in Awake by the ball's local position as laid out in the scene.
    /// </summary>
    private Vector3 ballStartPosition = new Vector3(630, -730, 0);

    /// <summary>
    /// Holds the running AnimateSpeech sequence so a new hit or loss can stop it before starting
    /// another.
    /// </summary>
    private Coroutine animateSpeechCoroutine = null;

    /// <summary>
    /// Subscribes to the ball's trigger reports once and records scene positions before any tween
    /// moves them; every later Populate relies on these values.
    /// </summary>
    private void Awake()
    {
        ball.onBallEnteredTrigger += OnBallEnteredTrigger;
        ballStartPosition = ball.transform.localPosition;
        // The kitty HUD created here is reused for each hint and for the jackpot message.
        kittyUI = KittyMessageUI.MakeHUD();
        kittyUI.position = KittyMessageScreenPosition.TopCenter;
        startingLeftTextPos = positiveTextParent.transform.localPosition;
        startingRightTextPos = negativeTextParent.transform.localPosition;
        startingTextScale = positiveTextParent.transform.localScale;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Resets the machine for a new game and must run before it is shown; difficulty 2 selects
    /// medium, 3 hard, and any other value easy.
    /// </summary>
    public void Populate( int difficulty )
    {
        SceneToolbox.SetActive( this.gameObject, true );

        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("pinball");
        // Column 0 of each row holds the key checked below, so the speech voice selects the column
        // one to its right, e.g. voice 0 reads column 1.
        int voiceColumn = GameWorld.GameState.client.speechVoice + 1;//This is the voice column index

        SpreadsheetTableRow positiveMessages = table.GetRowByKey("positive");
        SpreadsheetTableRow negativeMessages = table.GetRowByKey("negative");

        possiblePositiveMessages.Clear();
        possibleNegativeMessages.Clear();

        // Row 0 is skipped; a row counts as positive or negative if its key contains that word,
        // and other rows are ignored.
        for ( int i = 1; i < table.arrayData.Length; i++ )
        {
            if (table.arrayData[i][0].Contains("positive"))
            {//positive message
                // The lists are cleared above, so each Populate call starts from one full set.
                possiblePositiveMessages.Add(table.arrayData[i][voiceColumn]);
            }
            else if (table.arrayData[i][0].Contains("negative"))
            {//negative messages
                possibleNegativeMessages.Add(table.arrayData[i][voiceColumn]);
            }
        }

        targetRotation = minRotation;
        leftFlipper.rotation = minRotation;
        rightFlipper.rotation = -minRotation;

        // The cost must be read before LoadObjects, which copies it into the cheat button label
        // when the button is first built.
        cheatCost = PriceHelper.GetPrice("#cheat_pinball");

        bonusCoins = RewardHelper.GetReward("#pinballJackpotBonus", MiniGameHelper.GetDifficulty());

        LoadObjects();
        SetupFaceCharacter(GameWorld.GameState.client, leftUICharacterFace);
        SetupFaceCharacter(GameWorld.GameState.otherCharacter, rightUICharacterFace);

        // A target hit is worth 100, a bumper 50 and the final target 200, so on easy, for
        // example, five target hits plus the final target give 700 and miss the 1000 jackpot.
        switch ( difficulty )
        {
            case 2:// medium
                difficultyParent = mediumDifficultyParent;
                scoreForJackpot = 2000;
                break;
                
            case 3: // hard
                difficultyParent = hardDifficultyParent;
                scoreForJackpot = 2500;
                break;

            default: // easy
                difficultyParent = easyDifficultyParent;
                scoreForJackpot = 1000;
                break;
        }

        // Only the selected layout stays active, so the other layouts' targets and bumpers cannot
        // be hit.
        SceneToolbox.SetActive( easyDifficultyParent, difficultyParent == easyDifficultyParent );
        SceneToolbox.SetActive( mediumDifficultyParent, difficultyParent == mediumDifficultyParent );
        SceneToolbox.SetActive( hardDifficultyParent, difficultyParent == hardDifficultyParent );

        AnimationPlayer enterAnimPlayer = GetComponentInChildren<AnimationPlayer>();
        // The enter animation starts the chain EnterAnimationComplete, then the tutorial, then
        // IntroTutorialFinished, which places the first ball.
        enterAnimPlayer.Play( AnimationDirection.Forward, EnterAnimationComplete );

        waitingForBallLaunch = true;
        // Kept true until ResetBall places the first ball, so Update and BallLost do nothing
        // during the intro.
        hasCompleted = true;
        ballsLost = 0;
        ballsRemaining = 3;
        score = 0;

        targetList.Clear();
        PinballTarget[] pinballTargets = difficultyParent.GetComponentsInChildren<PinballTarget>();

        // Walks the targets from last to first: a target whose collider is a trigger becomes
        // finalTarget (if several are, the lowest index wins), and the rest go into targetList in
        // reverse order, reset to in play and unhit.
        for ( int i = pinballTargets.Length - 1; i >= 0; i-- )
        {
            if ( pinballTargets[i].collider.isTrigger == true )
            {
                finalTarget = pinballTargets[i];
            }
            else
            {
                targetList.Add( pinballTargets[i] );
                pinballTargets[i].SetTargetInPlay( true );
                pinballTargets[i].SetTargetHit( false );
            }
        }

        PlayIdleLightAnimationForTargets();

        SceneToolbox.SetActive( ball.gameObject, false );
        ShowLaunchButton(false);
        SceneToolbox.SetActive( cheatButtonObject, false );
        SceneToolbox.SetActive( resultsText.gameObject, false );
        SceneToolbox.SetActive( jackpotBackingGO, false );

        chuteArrows.TurnOffAllArrows();

        // create/refresh these bar notches
        attemptBar.Populate(ballsRemaining, 0, attemptIcon);
        // Passing 0 shows no balls used yet; ResetBallSequence later marks the ball about to be
        // played.
        RefreshRemainingBallsDisplay(0);
        UpdateScoreText();
        UpdateJackpotText(scoreForJackpot);

        // The final target stays disabled until TargetHit or LaunchBall finds every other target
        // hit.
        finalTarget.SetTargetEnabled(false);

        finalLights = difficultyParent.GetComponentInChildren<PinballFinalLights>();
        finalLights.TurnOffAllLights();
    }

    private void EnterAnimationComplete(string clipName)
    {
        Top.Instance.ShowTutorialMessage("#tutPinballGame1", IntroTutorialFinished);
    }

    private void IntroTutorialFinished()
    {
        SetupKittyAndBall();
        suspenseMusicController.PlaySuspenseMusic();
    }

    /// <summary>
    /// Shows the launch hint and starts moving a ball to the launcher; used for the first ball and
    /// after each loss that leaves balls remaining.
    /// </summary>
    void SetupKittyAndBall()
    {
        Top.Instance.kittyMessage.ShowMessageAndTitle("#kittyPinballGame01",GameText.GetString("#kittyPinballGame01"), GameText.GetString("#kittyPinballGame02"),KittyUIHelper.GetKittyFaceForUIKey("#kittyPinballGame01"), kittyUI, true);
        Top.Instance.kittyMessage.SetScale(0.8f);
        StartCoroutine(ResetBallSequence());
    }

    /// <summary>
    /// Toggles the launch button; ResetBallSequence shows it once the ball is at rest in the chute
    /// and LaunchButtonPressed hides it.
    /// </summary>
    void ShowLaunchButton(Boolean show)
    {
        UInt16 remainingTargets = 0;
        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i].isHit == false)
            {
                remainingTargets++;
            }
        }
        SceneToolbox.SetActive(launchButton, show);
    }

    public void LaunchButtonPressed()
    {
        Top.Instance.Kitty.Hide();
        ShowLaunchButton(false);
        LaunchBall();
    }

    /// <summary>
    /// Buys one extra ball if the purchase succeeds: after one loss (lost 1, remaining 2) it
    /// becomes lost 0, remaining 3, and the bar shows one ball used, the one now waiting.
    /// hasCheated stops ResetBallSequence from showing the button again.
    /// </summary>
    void CheatButtonPressed()
    {
        if ( Top.Instance.TryToMakePurchase( cheatCost ) )
        {
            ballsRemaining++;
            ballsLost--;
            RefreshRemainingBallsDisplay( ballsLost + 1 );

            hasCheated = true;
            SceneToolbox.SetActive( cheatButtonObject, false );
        }
    }

    /// <summary>
    /// Dispatches on the tag of whatever the ball touched: targets and bumpers score, the ball
    /// catcher loses the ball, and anything else only plays a hit sound.
    /// </summary>
    void OnBallEnteredTrigger( Collider2D collider2D )
    {
        if ( ToolBox.StringCompare( collider2D.tag, "Pinball Target" ) )
        {
            // An ordinary target scores 100 on every contact, including ones already lit; the
            // sound tells a first hit from a repeat.
            if ( collider2D != finalTarget.collider )
            {
                for ( int i = 0; i < targetList.Count; i++ )
                {
                    if ( collider2D == targetList[i].collider )
                    {
                        if ( targetList[i].isHit == false )
                        {
                            MasterAudio.PlaySoundAndForget( "events_target_hit" );
                        }
                        else
                        {
                            MasterAudio.PlaySoundAndForget( "events_bumper_hit" );
                        }
                        TargetHit( i );
                        score += 100;
                        UpdateScoreText();
                        break;
                    }
                }
            }
            else
            {
                // The final target counts only once enabled; the ball is made kinematic with its
                // collider off so physics cannot pull it away while it tweens into the target over
                // 0.2 seconds.
                if ( finalTarget.isEnabled == true )
                {
                    finalTarget.SetTargetHit( true );

                    MasterAudio.PlaySoundAndForget("events_target_hit");
                    MasterAudio.PlaySoundAndForget("events_final_target_hit");

                    ball.rigidbody.bodyType = RigidbodyType2D.Kinematic;
                    ball.rigidbody.velocity = Vector2.zero;
                    ball.GetComponent<Collider2D>().enabled = false;
                    LeanTween.move( ball.gameObject, finalTarget.transform.position, 0.2f ).setEase( LeanTweenType.easeOutCubic );
                    score += 200;
                    UpdateScoreText();
                    GameComplete(true);
                }
            }
        }
        else if (ToolBox.StringCompare(collider2D.tag, "Pinball Bouncer"))
        {
            MasterAudio.PlaySoundAndForget("events_bumper_hit");

            PinballBumper bumper = collider2D.GetComponent<PinballBumper>();
            if ( bumper != null )
            {
                bumper.Hit();
            }

            // Bumpers score 50 whether or not they carry a PinballBumper component.
            score += 50;
            UpdateScoreText();
        }
        else if ( ToolBox.StringCompare( collider2D.tag, "Pinball Ballcatcher" ) )
        {
            BallLost();
        }
        else
        {
            MasterAudio.PlaySoundAndForget("event_ball_hit");
        }
    }

    /// <summary>
    /// Shows one speech bubble, positive on index 0 and the left start position, negative on index
    /// 1 and the right one. It picks and removes a random line, so lines do not repeat until
    /// Populate refills the lists. It then moves the bubble to local Y -115 over 1 second while
    /// fading text and shadow in over 0.5 seconds, fades them out over 0.5 seconds, and hides and
    /// resets the bubble.
    /// </summary>
    private IEnumerator AnimateSpeech( bool positive )
    {

        if ( positive == true )
        {
            // The other bubble is hidden and this one's tweens cancelled so a restarted sequence
            // does not stack animations.
            SceneToolbox.SetActive( negativeTextParent, false );
            LeanTween.cancel( positiveTextParent );
            LeanTween.cancel( speechTexts[ 0 ].gameObject );
            LeanTween.cancel( textShadow[ 0 ].gameObject );

            ChangeFaceExpression( leftUICharacterFace, "ecstatic" );
            ChangeFaceExpression( rightUICharacterFace, "ecstatic" );

            int dialogueOption = UnityEngine.Random.Range( 0, possiblePositiveMessages.Count );
            speechTexts[0].text = possiblePositiveMessages[dialogueOption];
            possiblePositiveMessages.RemoveAt(dialogueOption);

            SceneToolbox.SetActive( positiveTextParent, true );

            LTDescr moveTween = LeanTween.moveLocalY( positiveTextParent, -115.0f, 1.0f );
            LTDescr scaleTween = LeanTween.scale( positiveTextParent, new Vector3( 1.2f, 1.2f, 1.2f ), 2.0f );
            LTDescr fadeTween = LeanTween.value( speechTexts[ 0 ].gameObject, speechTexts[ 0 ].GetComponent<TextMeshProUGUI>().color, new Color( 0f, 1f, 0f, 1f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    speechTexts[ 0 ].GetComponent<TextMeshProUGUI>().color = val;
                } );

            LTDescr fadeTween2 = LeanTween.value( textShadow[ 0 ].gameObject, textShadow[ 0 ].GetComponent<Image>().color, new Color( 0.2f, 0.05f, 0.25f, 0.5f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    textShadow[ 0 ].GetComponent<Image>().color = val;
                } );

            moveTween.setEaseOutCubic();
            scaleTween.setEaseOutCubic();
            // Waits out the 1-second move tween before starting the fade-out.
            yield return new WaitForSeconds( moveTween.time );

            fadeTween = LeanTween.value( speechTexts[ 0 ].gameObject, speechTexts[ 0 ].GetComponent<TextMeshProUGUI>().color, new Color( 0f, 1f, 0f, 0f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    speechTexts[ 0 ].GetComponent<TextMeshProUGUI>().color = val;
                } );

            fadeTween2 = LeanTween.value( textShadow[ 0 ].gameObject, textShadow[ 0 ].GetComponent<Image>().color, new Color( 0.2f, 0.05f, 0.25f, 0f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    textShadow[ 0 ].GetComponent<Image>().color = val;
                } );
            ChangeFaceExpression( leftUICharacterFace, "default" );
            ChangeFaceExpression( rightUICharacterFace, "default" );
            yield return new WaitForSeconds( fadeTween.time );

            SceneToolbox.SetActive( positiveTextParent, false );
            positiveTextParent.transform.localPosition = startingLeftTextPos;
            positiveTextParent.transform.localScale = startingTextScale;
        }
        else
        {
            SceneToolbox.SetActive( positiveTextParent, false );
            LeanTween.cancel(negativeTextParent);
            LeanTween.cancel( speechTexts[ 1 ].gameObject );
            LeanTween.cancel(textShadow[1].gameObject);

            // On a loss the two faces react differently, unlike the shared ecstatic face on a hit.
            ChangeFaceExpression(rightUICharacterFace, "distraught");
            ChangeFaceExpression(leftUICharacterFace, "irritated");

            int dialogueOption = UnityEngine.Random.Range( 0, possibleNegativeMessages.Count );
            speechTexts[1].text = possibleNegativeMessages[dialogueOption];
            possibleNegativeMessages.RemoveAt(dialogueOption);

            SceneToolbox.SetActive(negativeTextParent, true);

            LTDescr moveTween = LeanTween.moveLocalY( negativeTextParent, -115.0f, 1.0f );
            LTDescr scaleTween = LeanTween.scale( negativeTextParent, new Vector3( 1.2f, 1.2f, 1.2f ), 2.0f );
            LTDescr fadeTween = LeanTween.value( speechTexts[ 1 ].gameObject, speechTexts[ 1 ].GetComponent<TextMeshProUGUI>().color, new Color( 1f, 0f, 0f, 1f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    speechTexts[ 1 ].GetComponent<TextMeshProUGUI>().color = val;
                } );

            LTDescr fadeTween2 = LeanTween.value( textShadow[ 1 ].gameObject, textShadow[ 1 ].GetComponent<Image>().color, new Color( 0.2f, 0.05f, 0.25f, 0.5f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    textShadow[ 1 ].GetComponent<Image>().color = val;
                } );

            moveTween.setEaseOutCubic();
            scaleTween.setEaseOutCubic();
            yield return new WaitForSeconds( moveTween.time );

            fadeTween = LeanTween.value( speechTexts[ 1 ].gameObject, speechTexts[ 1 ].GetComponent<TextMeshProUGUI>().color, new Color( 1f, 0f, 0f, 0f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    speechTexts[ 1 ].GetComponent<TextMeshProUGUI>().color = val;
                } );

            fadeTween2 = LeanTween.value( textShadow[ 1 ].gameObject, textShadow[ 1 ].GetComponent<Image>().color, new Color( 0.2f, 0.05f, 0.25f, 0f ), 0.5f ).
                setOnUpdate( ( Color val ) => {
                    textShadow[ 1 ].GetComponent<Image>().color = val;
                } );
            ChangeFaceExpression( rightUICharacterFace, "default" );
            ChangeFaceExpression( leftUICharacterFace, "default" );
            yield return new WaitForSeconds( fadeTween.time );

            SceneToolbox.SetActive( negativeTextParent, false );
            negativeTextParent.transform.localPosition = startingRightTextPos;
            negativeTextParent.transform.localScale = startingTextScale;
        }
    }

    /// <summary>
    /// Flashes both faces without end, one cycle every 2 × delay; GameFinished starts it on success
    /// with 0.5, giving one flash per second.
    /// </summary>
    private IEnumerator FlashFaces( float delay )
    {
        while ( true )
        {
            StartCoroutine( ActivateFace( 0, delay ) );
            StartCoroutine( ActivateFace( 1, delay ) );
            yield return new WaitForSeconds( delay * 2 );
        }
    }

    /// <summary>
    /// Lights the face's ring and clears its dimming overlay for delay seconds, then turns the ring
    /// off and sets the overlay back to 0.25 alpha; the last wait adds another delay with no
    /// further effect.
    /// </summary>
    private IEnumerator ActivateFace( int face, float delay )
    {
        SceneToolbox.SetActive( litRings[ face ], true );
        Color dimmingColor = dimmingImages[ face ].color;
        dimmingColor.a = 0f;
        dimmingImages[ face ].color = dimmingColor;
        yield return new WaitForSeconds( delay );
        SceneToolbox.SetActive( litRings[ face ], false );
        dimmingColor.a = 0.25f;
        dimmingImages[ face ].color = dimmingColor;
        yield return new WaitForSeconds( delay );
    }

    public void ChangeFaceExpression(GameObject UICharacter, string expression)
    {
        UICharacter.GetComponent<CharacterAnimator>().ChangeExpression( expression);
    }

    /// <summary>
    /// The character is assigned before GenerateCharacter so the face is built from it; Populate
    /// calls this for both faces each game.
    /// </summary>
    public void SetupFaceCharacter(Character character, GameObject UICharacter )
    {
        UICharacter.GetComponent<UICharacterVisuals>().character = character;
        UICharacter.GetComponent<UICharacterVisuals>().GenerateCharacter();
    }

    /// <summary>
    /// Reached when the ball enters the catcher; ignored while hasCompleted is true.
    /// </summary>
    void BallLost()
    {
        if ( hasCompleted == false )
        {
            SceneToolbox.SetActive( ball.gameObject, false );
            ballsRemaining--;
            ballsLost++;

            // Returning the flippers to rest and setting waitingForBallLaunch stop flipper input
            // until the next launch.
            targetRotation = minRotation;
            waitingForBallLaunch = true;
            timer = 0.0f;

            MasterAudio.PlaySoundAndForget("event_lost_ball");

            StartCoroutine( ActivateFace( 0, 1.0f ) );
            StartCoroutine( ActivateFace( 1, 1.0f ) );
            if(animateSpeechCoroutine != null)
            {
                StopCoroutine(animateSpeechCoroutine);
            }
            animateSpeechCoroutine = StartCoroutine( AnimateSpeech( false ) );

            if ( ballsRemaining > 0 )
            {
                // With 2 remaining the bar shows "2 Balls Left", with 1 "1 Ball Left".
                string attemptWord = " Balls Left";
                if(ballsRemaining == 1)
                {
                    attemptWord = " Ball Left";
                }
                attemptBar.DoTextNotification(GameText.Hardcoded(ballsRemaining + attemptWord), ballsLost, null, false);
                PlayIdleLightAnimationForTargets();
                SetupKittyAndBall();
            }
            else
            {
                GameComplete( false );
            }
        }
    }

    /// <summary>
    /// Counts unhit targets n, then starts each unhit target's idle lights with an offset growing
    /// by 0.35 seconds and a delay shrinking by the same step from 0.35 × n. With three unhit
    /// targets the calls get (0, 0.35, 1.05), (0.35, 0.35, 0.7) and (0.7, 0.35, 0.35); hit targets
    /// are skipped.
    /// </summary>
    private void PlayIdleLightAnimationForTargets()
    {
        int targetIndex = 0;
        for ( int i = 0; i < targetList.Count; i++ )
        {
            if ( targetList[i].isHit == false )
            {
                targetIndex++;
            }
        }

        float accumAnimTime = 0;
        float staggerTime = 0.35f;
        float initialDelay = staggerTime * targetIndex;
        for ( int i = 0; i < targetList.Count; i++ )
        {
            if ( targetList[i].isHit == false )
            {
                targetList[i].PlayIdleLightAnimation( accumAnimTime, staggerTime, initialDelay - accumAnimTime );
                accumAnimTime += staggerTime;
            }
        }
    }

    /// <summary>
    /// After 0.5 seconds the bar marks the ball about to be used; after 0.15 more ResetBall
    /// activates the ball and clears hasCompleted, and the ball is flown from the attempt bar icon
    /// at index ballsLost to the chute.
    /// </summary>
    private IEnumerator ResetBallSequence()
    {
        yield return new WaitForSeconds( 0.5f );
        RefreshRemainingBallsDisplay( ballsLost + 1 );

        yield return new WaitForSeconds( 0.15f );
        ResetBall();

        ball.transform.position = attemptBar.GetIconPosition(ballsLost);
        // Zeroes local z after the world-space move, keeping the ball in the machine's plane.
        ball.transform.localPosition = new Vector3( ball.transform.localPosition.x, ball.transform.localPosition.y, 0.0f );
        // Kinematic with its collider off, the ball ignores gravity and triggers while tweening;
        // the completion callback restores both.
        ball.rigidbody.bodyType = RigidbodyType2D.Kinematic;
        ball.rigidbody.velocity = Vector2.zero;
        ball.GetComponent<Collider2D>().enabled = false;
        LeanTween.moveLocal( ball.gameObject, ballStartPosition, 0.5f ).setEase( LeanTweenType.easeOutCubic ).setOnComplete( () => 
        {
            ball.rigidbody.bodyType = RigidbodyType2D.Dynamic;
            ball.GetComponent<Collider2D>().enabled = true;

            ShowLaunchButton( true );
            chuteArrows.PlaySequence();

            // The cheat button appears only after at least one lost ball and only if it has not
            // been bought.
            if ( ballsLost > 0 && hasCheated == false )
            {
                SceneToolbox.SetActive( cheatButtonObject.gameObject, true );
            }
        } );
    }

    private void RefreshRemainingBallsDisplay( int ballsUsed )
    {
        attemptBar.UpdateValues(ballsUsed);
    }

    /// <summary>
    /// Called both when placing a ball and at launch, so every launch starts from ballStartPosition
    /// at rest.
    /// </summary>
    private void ResetBall()
    {
        ball.transform.localPosition = ballStartPosition;
        ball.rigidbody.velocity = new Vector2();

        SceneToolbox.SetActive( ball.gameObject, true );

        waitingForBallLaunch = true;
        hasCompleted = false;
    }

    /// <summary>
    /// ResetBall puts the ball at rest before the random upward force is applied, and clearing
    /// waitingForBallLaunch lets Update drive the flippers.
    /// </summary>
    public void LaunchBall()
    {
        MasterAudio.PlaySoundAndForget("event_launch_ball");
        chuteArrows.PlaySingleFlash();
        ResetBall();
        waitingForBallLaunch = false;
        ball.rigidbody.AddForce( Vector3.up * UnityEngine.Random.Range( launchForce.x, launchForce.y ) );
        // The chute top collider is switched off so the ball can leave the chute, and back on one
        // second later.
        SceneToolbox.SetActive( chuteTopCollider.gameObject, false );
        for ( int i = 0; i < targetList.Count; i++ )
        {
            targetList[i].SetTargetHit( targetList[i].isHit );//This should set the bulb to dim if not hit or bright if it IS hit
        }

        Vector3 originalLauncherPosition = ballLauncherGO.transform.localPosition;
        // Kicks the launcher up 30 units in 0.05 seconds, then returns it over 0.5 seconds after a
        // 0.2-second pause.
        Vector3 newLauncherPosition = originalLauncherPosition + new Vector3( 0, 30 );
        LTDescr tween = LeanTween.moveLocal( ballLauncherGO, newLauncherPosition, 0.05f );
        tween.setOnComplete( () => 
        {
            LTDescr returnTween = LeanTween.moveLocal( ballLauncherGO, originalLauncherPosition, 0.5f );
            returnTween.setDelay( 0.2f );
        } );

        // This will reenable the final target if all the other targets have been hit
        CoroutineUtils.AfterSecondsCoroutine( 1.0f, () => 
        {
            SceneToolbox.SetActive( chuteTopCollider.gameObject, true );
            // The final target is enabled only if every ordinary target is hit; with an empty
            // targetList this stays true.
            bool finalEnable = true;
            for ( int i = 0; i < targetList.Count; i++ )
            {
                finalEnable &= targetList[i].isHit;
            }

            finalTarget.SetTargetEnabled( finalEnable );
        } );
    }

    /// <summary>
    /// Marks an ordinary target hit; only its first hit flashes the faces and plays positive
    /// speech. It then counts the lit targets for the final lights and, once all are lit, enables
    /// the final target, playing the enable sound only if it was disabled.
    /// </summary>
    private void TargetHit( int index )
    {
        if ( targetList[ index ].isHit == false )
        {
            StartCoroutine( ActivateFace( 0, 1.0f ) );
            StartCoroutine( ActivateFace( 1, 1.0f ) );
            if(animateSpeechCoroutine != null)
            {
                StopCoroutine(animateSpeechCoroutine);
            }
            animateSpeechCoroutine = StartCoroutine( AnimateSpeech( true ) );
        }
        
        targetList[ index ].SetTargetHit( true );
        
        // Check for final target enable
        bool allHit = true;
        int numHit = 0;
        for ( int i = 0; i < targetList.Count; i++ )
        {
            allHit &= targetList[ i ].isHit;
            if (targetList[ i ].isHit == true)
            {
                numHit++;
            }
        }

        finalLights.TurnOnLights( numHit );

        if ( allHit == true )
        {
            if ( finalTarget.isEnabled == false )
            {
                MasterAudio.PlaySoundAndForget( "event_final_target_enabled" );
            }

            finalTarget.SetTargetEnabled(true);
            finalTarget.PulseHeart();
            finalLights.FlashLights();
        }
    }

    /// <summary>
    /// Only the first call per game runs GameFinished; later calls from the final target or the
    /// debug key are ignored until ResetBall clears hasCompleted.
    /// </summary>
    private void GameComplete( bool success )
    {
        if ( hasCompleted == false )
        {
            hasCompleted = true;
            StartCoroutine( GameFinished( success ) );
        }
    }

    /// <summary>
    /// Success requires the final target, and a jackpot also needs a score at or above
    /// scoreForJackpot. Without a jackpot the machine hides 2.5 seconds after the result; with one,
    /// after 3.7 seconds (1 + 2 + 0.5 + 0.2).
    /// </summary>
    private IEnumerator GameFinished( bool completed )
    {
        Top.Instance.Kitty.Hide( true );
        suspenseMusicController.StopSuspenseMusic();

        bool jackpotWin = completed && score >= scoreForJackpot;

        if (completed == true)
        {
            StartCoroutine( FlashFaces( 0.5f ) );
            ChangeFaceExpression( leftUICharacterFace, "ecstatic" );
            ChangeFaceExpression( rightUICharacterFace, "ecstatic" );
            finalLights.PlayLightSequence();
            resultsText.Play( GameText.Hardcoded( "Success!" ), 1.0f, Vector3.zero, 200, UIResultsText.TextColor.Green );
            MasterAudio.PlaySoundAndForget( "events_result_positive_02" );

            // Track the completed mini game
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "pinball", MiniGameHelper.GetDifficulty());
        }
        else
        {
            ChangeFaceExpression( leftUICharacterFace, "distraught" );
            ChangeFaceExpression( rightUICharacterFace, "distraught" );
            resultsText.Play( GameText.Hardcoded( "Fail!" ), 1.0f, Vector3.zero, 200, UIResultsText.TextColor.Red );
            MasterAudio.PlaySoundAndForget( "events_result_negative_01" );
        }

        if ( jackpotWin == true )
        {
            StartCoroutine( DisplayJackpotCoroutine() );
        }

        yield return new WaitForSeconds( 1.0f );

        if (jackpotWin == true)
        {
            MasterAudio.PlaySoundAndForget( "gui_love_handle_win_jackpot" );

            string kittyKey = "#kittyGame06";
            string kittyText = GameText.GetString(kittyKey);
            kittyText = kittyText.Replace("@Coins", bonusCoins.ToString());
            // Coins are added here; the UpdateCoins call two seconds later comes with the banking
            // sound.
            GameWorld.GameState.AddCoins(bonusCoins, true);
            if ( Top.Instance.Kitty != null )
            {
                string face = KittyUIHelper.GetKittyFaceForUIKey(kittyKey);
                Top.Instance.Kitty.ShowTitle(kittyKey, kittyText, face, kittyUI, true);
            }

            yield return new WaitForSeconds( 2.0f );

            Top.Instance.UpdateCoins( true );
            MasterAudio.PlaySoundAndForget( "rewards_money_banking" );

            yield return new WaitForSeconds( 0.5f );
            if ( Top.Instance.Kitty != null )
            {
                Top.Instance.Kitty.Hide();
            }
            yield return new WaitForSeconds( 0.2f );
        }
        else
        {
            yield return new WaitForSeconds( 1.5f );
        }

        // Hidden before onGameComplete is raised with the success flag and ballsLost.
        SceneToolbox.SetActive( this.gameObject, false );

        if ( onGameComplete != null )
        {
            onGameComplete( completed, ballsLost );
        }
    }

    /// <summary>
    /// Flipper input runs only while a launched ball is in play.
    /// </summary>
    void Update()
    {
        if ( hasCompleted == true || waitingForBallLaunch == true )
        {
            return;
        }

        // Holding the left button raises the flippers to maxRotation; the flipper sound plays only
        // on the frame the target leaves rest.
        if ( Input.GetMouseButton( 0 ) == true )
        {
            if ( targetRotation == minRotation )
            {
                MasterAudio.PlaySoundAndForget( "event_use_flipper" );
            }
            targetRotation = maxRotation;
        }
        else
        {
            targetRotation = minRotation;
        }

        // Debug only: R with a right click moves the ball to the cursor at rest, and W forces a
        // win.
        if ( Top.Instance.isDebug == true )
        {
            if ( Input.GetKey( KeyCode.R ) == true && Input.GetMouseButtonDown( 1 ) == true )
            {
                Canvas canvas = GetComponentInChildren<Canvas>();
                Camera cam = canvas.worldCamera;
                Vector3 mousePos = cam.ScreenToWorldPoint( Input.mousePosition );
                mousePos.z = 0;
                ball.transform.position = mousePos;
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                ball.GetComponent<Rigidbody2D>().angularVelocity = 0f;
            }

            if ( Input.GetKeyDown( KeyCode.W ) == true )
            {
                GameComplete(true);
            }
        }
    }

    /// <summary>
    /// Each physics step turns the left flipper toward targetRotation by sign × deltaTime × the
    /// rising or falling speed, and the right flipper by the mirrored amount. When the remaining
    /// gap is no larger than the step it snaps to the target, so it never overshoots: with speed
    /// 1000 and a 0.02-second step, going from 0 to 55 passes 20 and 40, then snaps to 55.
    /// </summary>
    void FixedUpdate()
    {
        float diff = targetRotation - leftFlipper.rotation;
        if ( Mathf.Approximately( diff, 0f ) == false )
        {
            float frameRot = Mathf.Sign( diff ) * Time.deltaTime;
            
            if ( diff > 0 )
            {
                frameRot *= positiveRotationSpeed;
            }
            else
            {
                frameRot *= negativeRotationSpeed;
            }

            if ( Mathf.Abs( diff ) > Mathf.Abs( frameRot ) )
            {
                leftFlipper.MoveRotation( leftFlipper.rotation + frameRot );
                rightFlipper.MoveRotation( rightFlipper.rotation - frameRot );
            }
            else
            {
                leftFlipper.MoveRotation( targetRotation );
                rightFlipper.MoveRotation( -targetRotation );
            }
        }
    }

    private void UpdateScoreText()
    {
        // Caps only the shown value at 99999; score itself keeps counting and is compared uncapped
        // for the jackpot.
        int scoreToShow = Mathf.Min( score, 99999 );
        scoreText.text = scoreToShow.ToString();
    }

    private void UpdateJackpotText( int jackpot )
    {
        jackpotText.text =  GameText.Hardcoded("JACKPOT:" + jackpot);
    }

    /// <summary>
    /// Alternates the JACKPOT! label and the score three times, half a second each, three seconds
    /// in all.
    /// </summary>
    private IEnumerator DisplayJackpotCoroutine()
    {
        int repeat = 0;
        while ( repeat < 3 )
        {
            SceneToolbox.SetActive( jackpotBackingGO, true );
            scoreText.text = GameText.Hardcoded("JACKPOT!");
            yield return new WaitForSeconds( 0.5f );
            SceneToolbox.SetActive( jackpotBackingGO, false );
            UpdateScoreText();
            yield return new WaitForSeconds( 0.5f );
            repeat++;
        }
    }

    /// <summary>
    /// Builds the cheat button once and reuses it in later games; its coin label is written only at
    /// that first build.
    /// </summary>
    private void LoadObjects()
    {
        if ( cheatButtonObject == null)
        {
            cheatButtonObject = Instantiate(cheatButtonPrefab);
            SceneToolbox.SetParent( cheatButtonObject, cheatButtonParent, false );
            cheatButtonObject.transform.localPosition = Vector3.zero;
            Button cheatButton = cheatButtonObject.GetComponent<Button>();
            cheatButton.onClick.AddListener( CheatButtonPressed );
            TextMeshProUGUI[] texts = cheatButton.GetComponentsInChildren< TextMeshProUGUI >();
            for ( int i = 0; i < texts.Length; i++ )
            {
                if ( texts[i].name.Contains( "Coin" ) == true )
                {
                    texts[i].text = cheatCost.ToString();
                }
            }
        }
    }
}
