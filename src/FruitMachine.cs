/*
 * Drives a three-wheel fruit machine that either lets the player pick a conversation topic
 * (LoveHandle mode) or runs a short spin-and-nudge game (FunTimes mode). Populate resets the
 * wheels and starts the intro. SpinWheels launches every unheld wheel, and Update scrolls them
 * each frame, braking one wheel at a time from left to right before snapping each onto a cell.
 * Once all three wheels are stopped or held, FinishedSpinning either pays a jackpot or pulses and
 * gathers nudge bonuses. Every path then reaches PostGameInteraction, which prompts for another
 * spin or nudge, or ends the game. Results leave through onTopicChosen or onGameComplete.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spin state is kept in per-wheel arrays of length 3, indexed like wheel, wheelClass and
/// buttonSelected; every loop here assumes exactly three wheels.
/// </summary>
public class FruitMachine : MonoBehaviour {
    /// <summary>
    /// Handed to every wheel in Populate, replacing whatever handler the wheel held before.
    /// </summary>
    public delegate bool CheckNewTopicHandler ( string topic );
    public CheckNewTopicHandler onCheckNewTopic;

    /// <summary>
    /// Raised by ContinueButtonPressed with wheel 0's subject and whether all three wheels show the
    /// same subject.
    /// </summary>
    public delegate void GameCompleteHandler ( string topic, bool success );
    public GameCompleteHandler onGameComplete;

    /// <summary>
    /// Invoked 0.25 seconds after ChooseConversation, with the chosen item's topic.
    /// </summary>
    public System.Action<string> onTopicChosen;

    LTDescr moveTween;

    public Animation fruitMachineAnim;
    /// <summary>
    /// Kept so Update can stop the drum roll once every wheel is ready.
    /// </summary>
    PlaySoundResult drumRollSound;

    public Transform[] wheel;
    public FruitMachineWheel[] wheelClass;
    public FruitMachineLever lever;

    /// <summary>
    /// Seconds the current wheel must spin before it starts braking, indexed by how many spun
    /// wheels have already stopped (0 to 2), so it needs three entries.
    /// </summary>
    public float[] wheelStopInterval;
    public float wheelStartDelay = 0.25f;
    /// <summary>
    /// Speed given to each unheld wheel in StartWheelSpinning; Update moves a wheel velocity * 100
    /// units per scaled second.
    /// </summary>
    public float wheelStartVelocity;
    /// <summary>
    /// Distance past the chosen cell that a wheel overshoots before it snaps back.
    /// </summary>
    public int wheelStopPositionOffset = 10;
    /// <summary>
    /// Seconds of scaled time the snap back to the cell takes.
    /// </summary>
    public float wheelSnapbackTime = 0.2f;

    /// <summary>
    /// True while a wheel is moving; set in StartWheelSpinning and cleared when its snapback ends.
    /// </summary>
    public bool[] wheelSpun;

    private float[] wheelVelocity = new float[3];
    /// <summary>
    /// Braking per scaled second, set to 20 for each wheel by SetupWheelFrictionMultipliers.
    /// </summary>
    private float[] wheelFrictionMultiplier = new float[3];
    /// <summary>
    /// Absolute local y of the cell a wheel will stop on; 0 means not chosen yet, so Update
    /// recomputes it every slow frame until the value is nonzero.
    /// </summary>
    private int[] wheelEndPosition = new int[3];
    private float[] wheelSnapbackTimer = new float[3];
    private bool[] wheelSnapback = new bool[3];

    /// <summary>
    /// Index of the button each wheel shows after stopping, as read from the wheel; -1 if it could
    /// not be found.
    /// </summary>
    public int[] buttonSelected;
    /// <summary>
    /// Subjects that have already paid a LoveHandle jackpot since the last Populate or Reset;
    /// CheckJackpot refuses these subjects.
    /// </summary>
    private BetterList < string > jackpotTopics = new BetterList < string > ();

    /// <summary>
    /// wheelTimer times the wheel named by wheelTimerIndex, which is the only wheel allowed to
    /// brake. finishedSpinning counts spun wheels that have stopped; readyForResult also counts
    /// held wheels and reaches 3 when the result can be read.
    /// </summary>
    private float wheelTimer;
    private int finishedSpinning;
    private int readyForResult;
    private int wheelTimerIndex;

    /// <summary>
    /// Jackpot payout; Populate replaces it with the reward for the chosen difficulty.
    /// </summary>
    private uint bonusCoins = 10;

    [System.NonSerialized]
    public string conversationTopic;

    public GameObject gameUIParent;
    public TextMeshProUGUI gameSpinsText;
    public TextMeshProUGUI gameNudgesText;
    public Button continueButton;
    public Button cheatButton;
    public TextMeshProUGUI cheatButtonCostText;

    private KittyMessageUI kittyOnMachineUI = new KittyMessageUI();
    private KittyMessageUI kittyAboveMachineUI = new KittyMessageUI();

    /// <summary>
    /// Read from the price table in Populate and shown on the cheat button.
    /// </summary>
    private uint cheatCost;

    /// <summary>
    /// Spins and nudges at the start of a FunTimes game, and those left now; set by
    /// SetGameDifficulty and restored by Reset.
    /// </summary>
    private int gameStartingSpins;
    private int gameStartingNudges;
    private int gameSpinsRemaining;
    private int gameNudgesRemaining;
    
    private Color buttonOffColor = Color.gray;
    /// <summary>
    /// The running button-flash loop; kept so SpinWheels and the end of the game can stop it, and
    /// so PostGameInteraction never starts a second one.
    /// </summary>
    private Coroutine flashButtonsCoroutine;

    private bool cheatRestart;
    private bool bonusesGathered = true;

    private bool gameSuccess;

    /// <summary>
    /// Set in Populate. It chooses between topic picking and the spins-and-nudges game, and also
    /// sets the Update speed multiplier.
    /// </summary>
    public FruitMachineMode mode {
        get ;
        private set ;
    }

    // Use this for initialization
    public void Start () {
        // One-time wheel setup and braking values come first. Then the two kitty layouts are set
        // up: one at the top centre, and one 32 units above it. Neither layout waits for a tap.
        wheelClass[0].FirstRun ();
        wheelClass[1].FirstRun ();
        wheelClass[2].FirstRun ();
        SetupWheelFrictionMultipliers ();

        kittyOnMachineUI.position = KittyMessageScreenPosition.TopCenter;
        kittyOnMachineUI.tapToContinue = false;
        kittyOnMachineUI.textWidth = TopKittyMessage.DefaultTextWidth;

        kittyAboveMachineUI.position = KittyMessageScreenPosition.Explicit;
        kittyAboveMachineUI.explicitPosition = TopKittyMessage.TopCenterPosition + new Vector3 ( 0, 32, 0 );
        kittyAboveMachineUI.tapToContinue = false;
        kittyAboveMachineUI.textWidth = TopKittyMessage.DefaultTextWidth;

    }

    // Populate wheels
    public void Populate ( BetterList < string > topics, int difficulty, FruitMachineMode mode ) {
        // Mode is stored first because ShowStartKitty and the FunTimes setup below both read it.
        this. mode = mode;

        SceneToolbox.SetActive ( gameObject, true );
        SceneToolbox.SetActive ( gameUIParent, false );
        SceneToolbox.SetActive ( cheatButton.gameObject, true );
        SceneToolbox.SetActive ( continueButton.gameObject, false );

        fruitMachineAnim.Play ( "fruitMachineEnter" );

        // Wheels return to y 0 and z 0 and their end positions clear, so Update picks a fresh stop
        // cell on the next spin.
        for ( int i = 0; i < 3; i++ ) {
            wheel[i].localPosition = new Vector3 ( wheel[i].localPosition.x, 0, 0 );
            wheelEndPosition[i] = 0;
        }

        wheelTimer = 0;
        wheelTimerIndex = 0;
        SetupWheelFrictionMultipliers ();

        BetterList < string > topicList;

        // Each wheel gets its own copy of the topic list, so no two wheels hold the same list
        // instance.
        topicList = new BetterList < string > ();
        topicList.AddRange ( topics );
        wheelClass[0].Populate ( topicList );
        wheelClass[0].onCheckNewTopic = onCheckNewTopic;

        topicList = new BetterList < string > ();
        topicList.AddRange ( topics );
        wheelClass[1].Populate ( topicList );
        wheelClass[1].onCheckNewTopic = onCheckNewTopic;

        topicList = new BetterList < string > ();
        topicList.AddRange ( topics );
        wheelClass[2].Populate ( topicList );
        wheelClass[2].onCheckNewTopic = onCheckNewTopic;

        // The cheat price is read fresh on every Populate.
        cheatCost = PriceHelper.GetPrice("#price_fruit_machine_cheat");
        cheatButtonCostText.text = cheatCost.ToString ();

        if ( lever != null ) {
            lever.Reset ();
        }

        // The start kitty shows 0.5 seconds later. FunTimes also sets 3 spins and 0 nudges and
        // scales in the counter panel.
        StartCoroutine ( ShowStartKitty ( 0.5f ) );

        if ( mode == FruitMachineMode.FunTimes ) {
            SetGameDifficulty ( difficulty );
            StartCoroutine ( ShowGameUICoroutine () );
        }

        // The jackpot payout depends on difficulty in both modes, and subjects that paid earlier
        // jackpots are forgotten.
        bonusCoins = RewardHelper.GetReward("#fruitMachineJackpotBonus", difficulty);
        jackpotTopics.Clear ();

        MasterAudio.PlaySoundAndForget ( "gui_love_handle_appear" );
    }

    /// <summary>
    /// Restarts a game on the same wheel contents. The wheels, lever and jackpot record are reset,
    /// spins and nudges go back to their starting counts, and the start kitty shows at once instead
    /// of after a delay.
    /// </summary>
    private void Reset () {
        Top.Instance.Kitty.Hide();
        SceneToolbox.SetActive(continueButton.gameObject, false);

        if ( lever != null ) {
            lever.Reset ();
        }
        jackpotTopics.Clear ();
        wheelClass[0].Reset ();
        wheelClass[1].Reset ();
        wheelClass[2].Reset ();

        SceneToolbox.SetActive ( cheatButton.gameObject, true );

        gameSpinsRemaining = gameStartingSpins;
        gameNudgesRemaining = gameStartingNudges;
        if ( mode == FruitMachineMode.FunTimes ) {
            UpdateGameUI ();
        }

        StartCoroutine ( ShowStartKitty ( 0 ) );
    }

    public void SpinWheels() {
        // Re-enables Update, which switches itself off once all three wheels are ready. Every spin
        // costs one spin and throws away any nudges left, so nudges can only be used between
        // spins.
        enabled = true;
        ResetUnseenNudges();

        Top.Instance.Kitty.Hide();

        gameSpinsRemaining--;
        gameNudgesRemaining = 0;

        UpdateGameUI();

        drumRollSound = MasterAudio.PlaySound ( "gui_love_handle_pull_drumroll" );

        // Held wheels keep their cell, and their button is read now because Update will never stop
        // them.
        for ( int i = 0; i < 3; i++ ) {
            wheelEndPosition[i] = 0;

            if ( !wheelClass[i].hold ) {
                StartWheelSpinning( i );
            } else {
                buttonSelected[i] = wheelClass[i].GetSelectedButtonOnWheelStop ();
            }
        }

        if ( flashButtonsCoroutine != null ) {
            StopCoroutine ( flashButtonsCoroutine );
            flashButtonsCoroutine = null;
        }

        // Buttons go grey and inert while the wheels move; PostGameInteraction restarts the
        // flashing.
        UpdateHoldAndNudgeButtons ( false, false, false );

        // The counters restart so that wheel 0 is the first wheel allowed to brake.
        readyForResult = 0;
        finishedSpinning = 0;
        wheelTimerIndex = 0;

        if ( Top.Instance.Kitty != null ) {
            Top.Instance.Kitty.Hide( true );
        }
    }

    void Update () {
        // FunTimes runs 1.75 times faster than LoveHandle; all timers and movement below use this
        // scaled time.
        float timeMultiplier = mode == FruitMachineMode.LoveHandle ? 1f : 1.75f;
        float time = Time.deltaTime * timeMultiplier;

        for ( int i = 0; i < 3; i++ ) {

            if ( wheelSpun[i] ) {
                // Snapback phase: eases the wheel from its overshoot back to -wheelEndPosition
                // over wheelSnapbackTime.
                if ( wheelSnapback[i] ) {
                    wheelSnapbackTimer[i] -= time;
                    if ( wheelSnapbackTimer[i] <= 0 ) {
                        wheelSnapbackTimer[i] = 0;
                        wheelSnapback[i] = false;
                        // Lands exactly on the cell before asking the wheel which button it shows.
                        wheel[i].localPosition = new Vector3 ( wheel[i].localPosition.x, -wheelEndPosition[i], wheel[i].localPosition.z );

                        buttonSelected[i] = wheelClass[i].GetSelectedButtonOnWheelStop ();

                        if ( buttonSelected[i] == -1 ) {
                            Debug.LogWarning ( "Could not find index for wheel " + i );
                        }

                        finishedSpinning++;
                        readyForResult++;
                        wheelSpun[i] = false;

                        // Hands braking to the next wheel and times its stop interval from this
                        // moment; with finishedSpinning now higher, that wheel reads the next
                        // wheelStopInterval entry.
                        wheelTimer = 0;
                        wheelTimerIndex++;

                        MasterAudio.PlaySoundAndForget ( "gui_love_handle_reel_0" + ( i + 1 ) );
                    } else {
                        float currentTimePercentile = wheelSnapbackTimer[i] / wheelSnapbackTime;
                        // Lerping from the current position each frame with t = 1 -
                        // timer/snapbackTime closes a growing share of the remaining gap. For
                        // example, at t 0.5 half the gap is covered, and at t 1 the wheel arrives.
                        float yPosition = Mathf.Lerp ( wheel[i].localPosition.y, -wheelEndPosition[i], 1f - currentTimePercentile );
                        wheel[i].localPosition = new Vector3 ( wheel[i].localPosition.x, yPosition, wheel[i].localPosition.z );
                    }
                } else {
                    if ( wheelTimerIndex == i ) {
                        wheelTimer += time;
                    }

                    // Wheels scroll downward, so y falls. Min keeps each step at least 4 units per
                    // frame, so a nearly stopped wheel still reaches its overshoot point. For
                    // example, velocity 10 at 1/60 s in LoveHandle gives a step of about -16.7.
                    float movement = - ( wheelVelocity[i] * 100 * time );
                    movement = Mathf.Min ( movement, -4 );

                    // Above velocity 4, a wheel only brakes when it is the current wheel and has
                    // spun longer than its interval, so wheels slow strictly left to right.
                    if ( wheelVelocity[i] > 4 ) {
                        if ( wheelTimerIndex == i && wheelTimer > wheelStopInterval[finishedSpinning] ) {
                            wheelVelocity[i] -= wheelFrictionMultiplier[i] * time;
                        }
                    } else {
                        // At velocity 4 or less, the nearest cell is picked. For example, y -537
                        // with cellHeight 100 rounds 5.37 to 5, giving end 500. y -560 rounds to
                        // 600, so the wheel carries on to the next cell.
                        if ( wheelEndPosition[i] == 0 ) {
                            wheelEndPosition[i] = ( int ) ( Mathf.Round ( Mathf.Abs ( wheel[i]. localPosition.y ) / wheelClass[i].cellHeight ) * wheelClass[i].cellHeight );
                        }

                        // Once the wheel passes its cell by more than wheelStopPositionOffset (for
                        // example |y| 511 for end 500 and offset 10), it stops moving and the
                        // snapback begins.
                        if ( Mathf.Abs ( Mathf.RoundToInt ( wheel[i].localPosition.y ) ) > ( wheelEndPosition[i] + wheelStopPositionOffset ) ) {
                            movement = 0;
                            wheelSnapbackTimer[i] = wheelSnapbackTime;
                            wheelSnapback[i] = true;
                        }
                    }
                    wheel[i].localPosition = new Vector3 ( wheel[i].localPosition.x, wheel[i].localPosition.y + movement, wheel[i].localPosition.z );
                }
            } else if ( wheelClass[i].hold && wheelTimerIndex == i ) {
                readyForResult++;
                wheelTimerIndex++;
            }
        }

        // With every wheel stopped or held, Update switches itself off until the next SpinWheels.
        if ( readyForResult == 3 ) {
            enabled = false;
            FinishedSpinning ();

            if ( drumRollSound != null ) {
                drumRollSound.ActingVariation.Stop ( false, false );
            }
        }
    }

    /// <summary>
    /// Compares the three wheels' subjects: returns 3 when all are equal, 2 when any two are equal,
    /// and otherwise 0; it never returns 1.
    /// </summary>
    public int CheckMatch () {
        if ( ( wheelClass[0].buttonSubject == wheelClass[1].buttonSubject )
        && ( wheelClass[1].buttonSubject == wheelClass[2].buttonSubject ) ) {
            return 3;
        }

        if ( ( wheelClass[0].buttonSubject == wheelClass[1].buttonSubject )
        || ( wheelClass[0].buttonSubject == wheelClass[2].buttonSubject )
        || ( wheelClass[1].buttonSubject == wheelClass[2].buttonSubject ) ) {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// A three-way match pays only if its subject has not already paid a jackpot since the last
    /// Populate or Reset.
    /// </summary>
    public bool CheckJackpot () {
        if ( CheckMatch () == 3 && !jackpotTopics.Contains ( wheelClass[0].buttonSubject ) ) {
            return true;
        }
        return false;
    }

    public void ChooseConversation ( GameObject buttonPressed ) {
        // The pressed object must carry a FruitMachineItem; its topic becomes conversationTopic.
        FruitMachineItem item = buttonPressed.GetComponent < FruitMachineItem > ();
        conversationTopic = item.buttonTopic;

        // Play your sound effect on exit no matter what
        SceneToolbox.SetActive ( gameObject, false );

        if ( Top.Instance.Kitty != null ) {
            Top.Instance.Kitty.Hide();
        }

        MasterAudio.PlaySoundAndForget ( "gui_make_selection" );

        // The callback runs 0.25 seconds after the machine has been hidden.
        CoroutineUtils.AfterSecondsCoroutine ( 0.25f, () => {
            Debug.Log ( "Conversation choice made: " + conversationTopic );
            onTopicChosen?.Invoke ( conversationTopic );
        });
    }

    public int GetRemainingSpins () {
        return gameSpinsRemaining;
    }

    public int GetRemainingNudges () {
        return gameNudgesRemaining;
    }

    /// <summary>
    /// Decrements without a lower bound, and leaves the on-screen count unchanged until
    /// UpdateGameUI runs.
    /// </summary>
    public void DecrementNudges() {
        gameNudgesRemaining--;
    }

    /// <summary>
    /// Shows the #kittyGame05 line, except in FunTimes with three matching wheels. There, an
    /// untouched spin count gives a jackpot line with a fixed 10 coins, and any other count gives a
    /// success line.
    /// </summary>
    public void ShowPostGameKitty() {
        string message = GameText.GetString ( "#kittyGame05" );
        string expression = KittyUIHelper.GetKittyFaceForUIKey("#kittyGame05");

        if ( mode == FruitMachineMode.FunTimes && CheckMatch () == 3 ) {
            if ( gameSpinsRemaining == gameStartingSpins ) {
                expression = "superpositive";
                message = GameText.Hardcoded( "Jackpot! +@coins coins!" );
                message = message.Replace( "@coins", "10" );
            } else {
                expression = "positive";
                message = GameText.Hardcoded( "Success!" );
            }
        }

        ShowKittyMessageAfterSpin( expression, message );
    }

    /// <summary>
    /// Chooses the end-of-game face and line: a jackpot with the bonusCoins amount, a plain
    /// success, or a fail.
    /// </summary>
    private void ShowEndOfGameKitty( bool success, bool jackpot ) {
        string message = string.Empty;
        string expression = string.Empty;

        if ( success ) {
            if ( jackpot ) {
                expression = "superpositive";
                message = GameText.Hardcoded( "Jackpot! +@coins coins!" );
                message = message.Replace( "@coins", bonusCoins.ToString() );
            } else {
                expression = "positive";
                message = GameText.Hardcoded( "Success!" );
            }
        } else {
            expression = "negative";
            message = GameText.Hardcoded( "Fail!" );
        }

        ShowKittyMessageAfterSpin( expression, message );
    }

    /// <summary>
    /// Both post-spin messages use the layout above the machine, at 0.9 scale with the glitzy
    /// effect.
    /// </summary>
    private void ShowKittyMessageAfterSpin ( string expression, string text ) {
        Top.Instance.Kitty.ShowTitle( text, expression, kittyAboveMachineUI, true );
        Top.Instance.Kitty.SetScale( 0.9f );
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
    }

    /// <summary>
    /// Velocity restarts at full speed on each spin; held wheels never come here.
    /// </summary>
    private void StartWheelSpinning ( int wheelIndex ) {
        wheelVelocity[wheelIndex] = wheelStartVelocity;
        wheelSpun[wheelIndex] = true;
    }

    /// <summary>
    /// Only spun wheels take their new selection, since held wheels already show theirs. A new
    /// LoveHandle jackpot runs the payout first; every other result goes to PostGameWithDelay after
    /// 0.25 seconds.
    /// </summary>
    void FinishedSpinning () {
        for ( int i = 0; i < 3; i++ ) {
            if ( !wheelClass[i].hold ) {
                wheelClass[i].SetSelectedItem ( buttonSelected[i] );
            }
        }

        if ( mode == FruitMachineMode.LoveHandle && CheckJackpot () ) {
            StartCoroutine ( MatchCoroutine () );
        } else {
            StartCoroutine ( PostGameWithDelay( 0.25f ) );
        }
    }

    private void DisableUnseenNudges () {
        for ( int i = 0; i < 3; i ++ ) {
            wheelClass[i].DisableUnseenNudges ();
        }
    }

    private void ResetUnseenNudges () {
        for ( int i = 0; i < 3; i++ ) {
            wheelClass[i].ResetUnseenNudges ();
        }
    }

    /// <summary>
    /// Pulses each nudge icon on the selected, top and bottom rows of every unheld wheel, one at a
    /// time. Each icon scales up to 1.3 and back over 0.25 seconds per step, with a sound.
    /// GatherBonuses then collects the icons.
    /// </summary>
    private IEnumerator PulseBonuses () {
        DisableUnseenNudges ();

        yield return new WaitForSeconds ( 0.3f );
        for ( int i = 0; i < 3; i++ ) {
            if ( wheelClass[i].GetSelectedItem ().nudge && !wheelClass[i].hold ) {
                moveTween = LeanTween.scale ( wheelClass[i].GetSelectedItem ().nudgeSprite.gameObject, new Vector3 ( 1.3f, 1.3f, 1.3f ), 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                yield return new WaitForSeconds ( moveTween.time );

                moveTween = LeanTween.scale ( wheelClass[i].GetSelectedItem ().nudgeSprite.gameObject, Vector3.one, 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "rewards_reward_bulge" );
                yield return new WaitForSeconds ( moveTween.time );
            }
            if ( wheelClass[i].GetTopItem ().nudge && !wheelClass[i].hold ) {
                moveTween = LeanTween.scale ( wheelClass[i].GetTopItem ().nudgeSprite.gameObject, new Vector3 ( 1.3f, 1.3f, 1.3f ), 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                yield return new WaitForSeconds ( moveTween.time );

                moveTween = LeanTween.scale ( wheelClass[i].GetTopItem ().nudgeSprite.gameObject, Vector3.one, 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "rewards_reward_bulge" );
                yield return new WaitForSeconds ( moveTween.time );

            }
            if ( wheelClass[i].GetBottomItem ().nudge && !wheelClass[i].hold ) {
                moveTween = LeanTween.scale ( wheelClass[i].GetBottomItem ().nudgeSprite.gameObject, new Vector3 ( 1.3f, 1.3f, 1.3f ), 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                yield return new WaitForSeconds ( moveTween.time );

                moveTween = LeanTween.scale ( wheelClass[i].GetBottomItem ().nudgeSprite.gameObject, Vector3.one, 0.25f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "rewards_reward_bulge" );
                yield return new WaitForSeconds ( moveTween.time );
            }
        }

        StartCoroutine ( GatherBonuses() );
    }

    /// <summary>
    /// Flies each nudge icon found by PulseBonuses to a fixed local point on the left, each row
    /// aimed at its own height, and adds one nudge per icon. It clears the item's nudge flag and
    /// hides the icon so it cannot be counted again, then ends in PostGameInteraction with the new
    /// total.
    /// </summary>
    private IEnumerator GatherBonuses () {
        yield return new WaitForSeconds ( 0.3f );
        for ( int i = 0; i < 3; i++ ) {
            if ( wheelClass[i].GetSelectedItem ().nudge && !wheelClass[i].hold ) {
                Vector3 target = new Vector3 ( -600, -100, 0 );
                moveTween = LeanTween.moveLocal ( wheelClass[i].GetSelectedItem ().nudgeSprite.gameObject, target, 0.4f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "fruit_machine_nudge_fly" );
                yield return new WaitForSeconds ( moveTween.time + 0.1f );

                gameNudgesRemaining++;
                UpdateGameUI ();
                // The two 0.13-second counter tweens are waited only 0.1 and 0.03 seconds, so the
                // counter pop overlaps the next step.
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 2f, 2f, 2f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.03f );
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 1f, 1f, 1f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.1f );

                wheelClass[i].GetSelectedItem ().nudge = false;
                SceneToolbox.SetActive ( wheelClass[i].GetSelectedItem ().nudgeSprite.gameObject, false );
            }
            if ( wheelClass[i].GetTopItem ().nudge && !wheelClass[i].hold ) {
                Vector3 target = new Vector3 ( -600, -225, 0 );
                moveTween = LeanTween.moveLocal ( wheelClass[i].GetTopItem ().nudgeSprite.gameObject, target, 0.4f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "fruit_machine_nudge_fly" );
                yield return new WaitForSeconds ( moveTween.time + 0.1f );

                gameNudgesRemaining++;
                UpdateGameUI ();
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 2f, 2f, 2f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.03f );
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 1f, 1f, 1f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.1f );

                wheelClass[i].GetTopItem ().nudge = false;
                SceneToolbox.SetActive ( wheelClass[i].GetTopItem ().nudgeSprite.gameObject, false );

            }
            if ( wheelClass[i].GetBottomItem ().nudge && !wheelClass[i].hold ) {
                Vector3 target = new Vector3 ( -600, 50, 0 );
                moveTween = LeanTween.moveLocal ( wheelClass[i].GetBottomItem ().nudgeSprite.gameObject, target, 0.4f );
                moveTween.setEase ( LeanTweenType.easeInOutSine );
                MasterAudio.PlaySoundAndForget ( "fruit_machine_nudge_fly" );
                yield return new WaitForSeconds ( moveTween.time + 0.1f );

                gameNudgesRemaining++;
                UpdateGameUI ();
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 2f, 2f, 2f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.03f );
                moveTween = LeanTween.scale ( gameNudgesText.gameObject, new Vector3 ( 1f, 1f, 1f ), 0.13f );
                yield return new WaitForSeconds ( moveTween.time - 0.1f );

                wheelClass[i].GetBottomItem ().nudge = false;
                SceneToolbox.SetActive ( wheelClass[i].GetBottomItem ().nudgeSprite.gameObject, false );
            }
        }

        PostGameInteraction();
    }

    /// <summary>
    /// Freezes all wheel buttons and coroutines, then resumes the normal result flow. If the wheels
    /// now match three ways, PostGameWithDelay goes straight to PostGameInteraction.
    /// </summary>
    public void MatchAfterNudge() {
        for ( int i = 0; i < wheel.Length; i++ ) {
            wheelClass[i].DeactivateAllButtons ();
            wheelClass[i].StopAllCoroutines ();
        }

        StartCoroutine ( PostGameWithDelay ( 0.25f ) );
    }

    /// <summary>
    /// Acts only if the purchase succeeds. With no spins left, it grants one spin and reruns
    /// PostGameInteraction so the lever and prompts come back, leaving the cheat button visible.
    /// Otherwise it adds one spin and hides the button until Reset or Populate shows it again.
    /// </summary>
    public void CheatButtonPressed () {
        if ( Top.Instance.TryToMakePurchase ( cheatCost ) ) {
            if ( gameSpinsRemaining == 0 ) {
                cheatRestart = true;
                gameSpinsRemaining = 1;

                PostGameInteraction();
                UpdateGameUI ();
            } else {
                gameSpinsRemaining++;

                UpdateGameUI ();
                SceneToolbox.SetActive ( cheatButton.gameObject, false );
            }
        }
    }

    /// <summary>
    /// Success here means all three wheels show the same subject; it is reported with wheel 0's
    /// subject.
    /// </summary>
    public void ContinueButtonPressed () {
        Top.Instance.Kitty.Hide();
        SceneToolbox.SetActive(gameObject, false);
        if ( onGameComplete != null ) {
            bool success = CheckMatch () == 3;
            onGameComplete ( wheelClass[0].buttonSubject, success );
        }
    }

    /// <summary>
    /// LoveHandle jackpot payout. Coins are added at once, and the subject is recorded so it cannot
    /// pay again. The coin display updates after 2 seconds, and about 2.7 seconds in (2 + 0.5 +
    /// 0.2), the topic buttons appear through PostGameInteraction.
    /// </summary>
    IEnumerator MatchCoroutine () {
        MasterAudio.PlaySoundAndForget ( "gui_love_handle_win_jackpot" );

        string key = "#kittyGame06";
        string coinString = GameText.GetString(key);
        coinString = coinString.Replace( "@Coins", bonusCoins.ToString() );

        GameWorld.GameState.AddCoins ( bonusCoins, true );

        if ( Top.Instance.Kitty != null ) {
            string expression = KittyUIHelper.GetKittyFaceForUIKey( key );
            Top.Instance.Kitty.ShowTitle( key, coinString, expression, kittyOnMachineUI, true );
        }

        jackpotTopics.Add ( wheelClass[0].buttonSubject );

        yield return new WaitForSeconds ( 2f );

        Top.Instance.UpdateCoins ( true );

        MasterAudio.PlaySoundAndForget ( "rewards_money_banking" );
        yield return new WaitForSeconds ( 0.5f );

        if ( Top.Instance.Kitty != null ) {
            Top.Instance.Kitty.Hide();
        }

        yield return new WaitForSeconds ( 0.2f );
        PostGameInteraction();
    }

    /// <summary>
    /// A three-way match goes straight on; otherwise nudge bonuses are pulsed and gathered first,
    /// and that chain then calls PostGameInteraction.
    /// </summary>
    IEnumerator PostGameWithDelay ( float delay ) {
        yield return new WaitForSeconds ( delay );

        if ( CheckMatch () != 3 ) {
            StartCoroutine ( PulseBonuses() );
        } else {
            PostGameInteraction ();
        }
    }

    /// <summary>
    /// In LoveHandle, lets the player pick one of the three shown topics. In FunTimes, it releases
    /// every hold and ends the game on a three-way match (success) or when no spins and no nudges
    /// remain (fail); otherwise it prompts for the next move and keeps the buttons flashing.
    /// </summary>
    public void PostGameInteraction () {
        if ( mode == FruitMachineMode.LoveHandle ) {
            for ( int i = 0; i < 3; i ++ ) {
                wheelClass[i].ActivateButton ();
            }

            if ( Top.Instance.Kitty != null ) {
                ShowPostGameKitty();
            }

            MasterAudio.PlaySoundAndForget ( "gui_love_handle_choose_a_topic" );
        } else {
            for ( int i = 0; i < 3; i ++ ) {
                // Holds last for a single spin only.
                wheelClass[i].hold = false;
            }

            bool showEndOfGame = false;
            bool success = false;

            if ( CheckMatch () == 3 ) {
                success = true;
                showEndOfGame = true;
            } else if ( gameSpinsRemaining <= 0 && gameNudgesRemaining <= 0 ) {
                showEndOfGame = true;
            }

            if ( showEndOfGame ) {
                lever.HideLever();

                if ( flashButtonsCoroutine != null ) {
                    StopCoroutine ( flashButtonsCoroutine );
                    flashButtonsCoroutine = null;
                }

                UpdateHoldAndNudgeButtons ( false, false, false );

                // Jackpot means the match came on the first spin (for example 3 starting spins, 2
                // left) and the cheat button is still up. It is computed before the success branch
                // hides that button.
                bool jackpot = gameSpinsRemaining == gameStartingSpins - 1 && cheatButton.IsActive();

                if ( success ) {
                    gameSuccess = true;
                    SceneToolbox.SetActive(cheatButton.gameObject, false);
                    if ( jackpot ) {
                        GameWorld.GameState.AddCoins(bonusCoins, true);
                        Top.Instance.UpdateCoins(true);
                        MasterAudio.PlaySoundAndForget ( "gui_love_handle_win_jackpot" );
                    } else {
                        MasterAudio.PlaySoundAndForget ( "events_result_positive_01" );
                    }

                    ShowEndOfGameKitty( success, jackpot );

                    var gameWaitTime = mode == FruitMachineMode.LoveHandle ? 2.5f : 1f;

                    // On this FunTimes path, the callback reveals the continue button after 1
                    // second of game time.
                    CoroutineUtils.AfterGameSecondsCoroutine ( gameWaitTime, () => {
                        if ( mode == FruitMachineMode.LoveHandle ) {
                            Top.Instance.Kitty.Hide();
                            SceneToolbox.SetActive( gameObject, false );
                            if ( onGameComplete != null ) {
                                onGameComplete ( wheelClass[0].buttonSubject, success );
                            }
                        } else {
                            SceneToolbox.SetActive( continueButton.gameObject, true );
                        }
                    });
                } else {
                    MasterAudio.PlaySoundAndForget ( "events_result_negative_01" );

                    if ( gameNudgesRemaining <= 0 ) {
                        ShowEndOfGameKitty( success, jackpot );
                        var waitTime = mode == FruitMachineMode.LoveHandle ? 2.5f : 1f;
                        CoroutineUtils.AfterGameSecondsCoroutine ( waitTime, () => {
                            if ( mode == FruitMachineMode.LoveHandle ) {
                                Top.Instance.Kitty.Hide();
                                SceneToolbox.SetActive( gameObject, false );
                                if ( onGameComplete != null ) {
                                    onGameComplete ( wheelClass[0].buttonSubject, success );
                                }
                            } else {
                                SceneToolbox.SetActive( continueButton.gameObject, true );
                            }
                        });
                    }
                }
            } else {

                // The prompt depends on what is left: nudge or spin when both remain, nudge only
                // when spins have run out, and spin again when no nudges remain.
                if ( gameNudgesRemaining > 0 && gameSpinsRemaining > 0 ) {
                    ShowPostSpinKitty ( true );
                } else if ( gameNudgesRemaining > 0 ) {
                    ShowPostSpinKitty ( false );
                } else {
                    ShowSpinAgainKitty ();
                }

                // Only one flash loop runs at a time.
                if ( flashButtonsCoroutine == null ) {
                    flashButtonsCoroutine = StartCoroutine ( FlashHoldAndNudgeButtonsCoroutine () );
                }

                if ( gameSpinsRemaining > 0 ) {
                    lever.ShowLever();
                }
            }
        }
    }



    /// <summary>
    /// Re-enters the post-spin flow once a tutorial message has finished.
    /// </summary>
    void OnTutorialMessageFinished ( string hash ) {
        PostGameInteraction();
    }

    /// <summary>
    /// With 20 per scaled second, a FunTimes wheel loses 35 velocity per real second once it is
    /// allowed to brake.
    /// </summary>
    void SetupWheelFrictionMultipliers () {
        wheelFrictionMultiplier[0] = 20;
        wheelFrictionMultiplier[1] = 20;
        wheelFrictionMultiplier[2] = 20;
    }

    /// <summary>
    /// After the delay, LoveHandle shows the intro kitty directly, while FunTimes first shows a
    /// tutorial message and shows the same intro from its callback. Nothing shows if there is no
    /// kitty.
    /// </summary>
    private IEnumerator ShowStartKitty(float time) {
        yield return new WaitForSeconds(time);

        if (Top.Instance.Kitty != null) {
            if(mode == FruitMachineMode.LoveHandle ) {
                string faceName = KittyUIHelper.GetKittyFaceForUIKey("#kittyGame01");
                Top.Instance.Kitty.ShowMessageAndTitle( "#kittyGame01", GameText.GetString("#kittyGame01"), GameText.GetString("#kittyGame02"), faceName, kittyOnMachineUI, true );
            } else {
                Top.Instance.ShowTutorialMessage ( "#tutFruitMachineGame1", ShowFunTimesStartKitty );
            }
        }
    }

    private void ShowFunTimesStartKitty () {
        string faceName = KittyUIHelper.GetKittyFaceForUIKey("#kittyGame01");
        Top.Instance.Kitty.ShowMessageAndTitle("#kittyGame01", GameText.GetString("#kittyGame01"), GameText.GetString("#kittyGame02"), faceName, kittyOnMachineUI, true);
    }
    
    /// <summary>
    /// Shown when no nudges remain but spins do.
    /// </summary>
    public void ShowSpinAgainKitty() {
        Top.Instance.Kitty.ShowTitle("#kittyFTFMSpinAgain", kittyAboveMachineUI, TopKittyMessage.MessageType.UI, true );
        Top.Instance.Kitty.SetScale( 0.9f );
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
    }

    /// <summary>
    /// hasSpins picks between the nudge-or-spin prompt and the nudge-only prompt.
    /// </summary>
    public void ShowPostSpinKitty( bool hasSpins ) {
        if ( hasSpins ) {
            Top.Instance.Kitty.ShowTitle( "#kittyFTFMNudgeOrSpinAgain", kittyAboveMachineUI, TopKittyMessage.MessageType.UI, true );
        } else {
            string key = "#kittyWODNudge";
            Top.Instance.Kitty.ShowTitle( key, kittyAboveMachineUI, TopKittyMessage.MessageType.UI, true );
        }
        Top.Instance.Kitty.SetScale( 0.9f );
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
    }

    /// <summary>
    /// The counts are written before the panel appears; the panel then scales up from zero over 0.4
    /// seconds with an overshooting ease.
    /// </summary>
    IEnumerator ShowGameUICoroutine () {
        UpdateGameUI ();

        yield return new WaitForSeconds ( 0.5f );
        SceneToolbox.SetActive ( gameUIParent, true );
        gameUIParent.transform.localScale = SceneToolbox.UIVec3Zero();
        LTDescr tween = LeanTween.scale ( gameUIParent, SceneToolbox.UIVec3One(), 0.4f );
        tween.setEase ( LeanTweenType.easeOutBack );
    }

    /// <summary>
    /// Enables each wheel's down button component only while nudges remain; pressability and colour
    /// are set separately by UpdateHoldAndNudgeButtons.
    /// </summary>
    public void UpdateGameUI () {
        gameSpinsText.text = gameSpinsRemaining.ToString();
        gameNudgesText.text = gameNudgesRemaining.ToString();

        for ( int i = 0; i < 3; i++ ) {
            if ( gameNudgesRemaining > 0 ) {
                wheelClass[i].downButton.enabled = true;
            } else {
                wheelClass[i].downButton.enabled = false;
            }
        }
    }

    /// <summary>
    /// Shows all hold and down buttons, then toggles between white and grey every 0.35 seconds with
    /// no exit of its own. It re-reads the counts on each tick, so a spent nudge or spin greys its
    /// buttons by the next tick. Only StopCoroutine ends it.
    /// </summary>
    IEnumerator FlashHoldAndNudgeButtonsCoroutine () {
        bool on = true;

        for ( int i = 0; i < 3; i++ ) {
            SceneToolbox.SetActive ( wheelClass[i].holdButton.gameObject, true );
            SceneToolbox.SetActive ( wheelClass[i].downButton.gameObject, true );
        }

        while ( true ) {
            bool canNudge = gameNudgesRemaining > 0;
            bool canHold = gameSpinsRemaining > 0;

            UpdateHoldAndNudgeButtons ( on, canHold, canNudge );

            yield return new WaitForSeconds ( 0.35f );
            on = !on;
        }
    }

    /// <summary>
    /// A held wheel keeps a steady white hold button, pressable only while spins remain. An unheld
    /// wheel flashes its hold button when canHold and goes grey and inert otherwise. A down button
    /// flashes only when nudges remain and its wheel is not held.
    /// </summary>
    private void UpdateHoldAndNudgeButtons ( bool on, bool canHold, bool canNudge ) {
        Color color = on ? Color.white : buttonOffColor;

        for ( int i = 0; i < 3; i++ ) {
            Button holdButton = wheelClass[i].holdButton.gameObject.GetComponent < Button > ();

            if ( wheelClass[i].hold ) {
                holdButton.image.color = Color.white;
                wheelClass[i].holdButton.interactable = canHold;
            } else if ( canHold ) {
                holdButton.image.color = color;
                wheelClass[i].holdButton.interactable = true;
            } else {
                holdButton.image.color = buttonOffColor;
                wheelClass[i].holdButton.interactable = false;
            }

            Button downButton = wheelClass[i].downButton;

            if ( canNudge && !wheelClass[i].hold ) {
                downButton.image.color = color;
                downButton.interactable = true;
            } else {
                downButton.image.color = buttonOffColor;
                downButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Every FunTimes game starts with 3 spins and 0 nudges, so nudges come only from gathered
    /// bonuses.
    /// </summary>
    private void SetGameDifficulty ( int difficulty ) {
        gameStartingSpins = 3;
        gameSpinsRemaining = gameStartingSpins;

        gameStartingNudges = 0;
        gameNudgesRemaining = gameStartingNudges;
    }
}
