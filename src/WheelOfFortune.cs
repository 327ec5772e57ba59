/*
 * Runs a spinnable prize wheel in two modes, Misfortune and Destiny, chosen by the setup
 * definition. Populate picks the 12-segment or 6-segment layout, stores the definition and hooks
 * the arrow's peg callback. Reset then fills the segments and restores the starting state; it
 * reads both the definition and the layout, so it must run after they are set. A spin sets
 * spinVelocity, which Update turns into pivot rotation and decays each frame. Every peg the arrow
 * passes refreshes the current segment through CheckWheelPosition, and once the wheel and arrow
 * have stopped, Update resolves the outcome a single time. ContinueButtonPressed then pays coins
 * and reports a GameResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class WheelOfFortune : MonoBehaviour
{

    /// <summary>
    /// Spin direction derived from the sign of the spin speed; it drives the nudge direction and
    /// the mirroring of nudge icons.
    /// </summary>
    public enum Direction
    {
        Unknown,
        Clockwise,
        Counter_Clockwise,
    }

    /// <summary>
    /// States reported to listeners through onWheelStateChanged as the wheel moves from intro to
    /// spin to outcome.
    /// </summary>
    public enum WheelState
    {
        Idle,
        CanSpin,
        Spinning,
        Success,
        Fail,
        NudgeCW,
        NudgeCCW,
    }

    // Public are set in editor 
    public System.Action onGameCancelled;
    /// <summary>
    /// Invoked from ContinueButtonPressed with the segment type mapped to a GameResult; Neutral and
    /// any unmapped type report Average.
    /// </summary>
    public System.Action<GameResult> onGameComplete;
    public System.Action<WheelState> onWheelStateChanged;
    public WheelOfFortuneWheel wheel;
    public WheelOfFortuneArrow arrow;
    public WheelOfFortuneSegmentManager segmentManager;
    public Button continueButton;
    public Button backButton;
    public Button cheatButton;
    public WheelOfFortuneSpinButton spinWheelButton;
    public TextMeshProUGUI cheatCostText;
    public TextMeshProUGUI spinButtonText;
    public UIImage wheelCenterIconImage;
    public UIImage wheelCenterLampImage;
    /// <summary>
    /// Layout used when the definition has more than 6 entries; GetSegmentIndexFromRotation treats
    /// it as twelve 30-degree segments.
    /// </summary>
    public WheelOfFortuneSegment[] segmentArray;
    /// <summary>
    /// Layout used for 6 or fewer entries, treated as six 60-degree segments; it may be empty,
    /// which Populate checks before touching it.
    /// </summary>
    public WheelOfFortuneSegment[] smallerSegmentArray;
    public GameObject segmentHighlight;
    /// <summary>
    /// These five colours are returned by GetColorFromWheelSegmentType and tint both the segments
    /// and the centre lamp.
    /// </summary>
    public Color fabulousColor = Color.white;
    public Color goodColor = Color.white;
    public Color neutralColor = Color.white;
    public Color poorColor = Color.white;
    public Color badColor = Color.white;

    // Private variables 
    private bool spun = false;
    /// <summary>
    /// One-shot gate for outcome resolution in Update; it is cleared when an outcome is handled and
    /// re-armed by the nudge coroutine so the new segment gets resolved.
    /// </summary>
    private bool start = true;
    private bool isKittyOnscreen = true;
    /// <summary>
    /// Scale applied to nudge (Kick) icons: identity for clockwise spins, mirrored on X for
    /// counter-clockwise ones, so the icon points the way the wheel will be nudged.
    /// </summary>
    private Vector3 nudgeImageScale = Vector3.one;
    private KittyMessageUI kittyMessageResultUI;
    /// <summary>
    /// True after a paid respin; it stops the cheat button from being offered again and changes how
    /// Reset enables input and shows messages.
    /// </summary>
    private bool hasRespun = false;
    private bool doingIntro = false;
    private bool waitingForStopHighlightInput = false;
    /// <summary>
    /// Signed spin speed; Update rotates the pivot by half this value per second, so -1000 turns it
    /// at 500 degrees per second clockwise.
    /// </summary>
    private float spinVelocity = 0;
    private Direction direction;
    private WheelOfFortuneSetupDefinition definition;
    /// <summary>
    /// Segment currently under the arrow, written by CheckWheelPosition and read to decide the
    /// outcome, the reward and the messages.
    /// </summary>
    private WheelOfFortuneSegmentData currentSegmentData;
    /// <summary>
    /// Points at either segmentArray or smallerSegmentArray; reference comparison with
    /// smallerSegmentArray decides whether segments are 60 or 30 degrees.
    /// </summary>
    private WheelOfFortuneSegment[] currentSegmentArray;
    private int currentSegmentIndex;
    private PlaySoundResult shuffleSound;
    private uint cheatCost;

    public float SpinVelocity
    {
        get { return spinVelocity; }
    }

    /// <summary>
    /// Inspector flag separate from definition.wheelType; Populate only reads it to decide whether
    /// to steer the spin.
    /// </summary>
    public bool isWheelOfDestiny = false;
    /// <summary>
    /// When true, SpinWheel replaces the player's speed with a computed one, and Update stops the
    /// wheel faster once it slows over a Good or Fabulous segment.
    /// </summary>
    private bool shouldFixSpin = false;

    // Gameplay functions

    public void Start()
    {
    }

    /// <summary>
    /// Uses the default setup definition.
    /// </summary>
    public void Populate()
    {
        Populate(WheelOfFortuneSetupDefinition.MakeDefault());
    }

    public void Populate(WheelOfFortuneSetupDefinition definition)
    {
        SceneToolbox.SetActive(gameObject, true);
        this.definition = definition;
        SceneToolbox.SetActive(backButton.gameObject, true);

        cheatCost = PriceHelper.GetPrice("#cheat_wheel_of_misfortune");
        cheatCostText.text = cheatCost.ToString();

        // More than 6 entries uses the large layout; 6 or fewer uses the small one. The other
        // layout's parent object is hidden so only one wheel face shows.
        if (definition.definitionList.Count > 6)
        {
            currentSegmentArray = segmentArray;
            SceneToolbox.SetActive(segmentArray[0].transform.parent.gameObject, true);
            if (smallerSegmentArray.Length > 0)
            {
                SceneToolbox.SetActive(smallerSegmentArray[0].transform.parent.gameObject, false);
            }
        }
        else
        {
            currentSegmentArray = smallerSegmentArray;
            SceneToolbox.SetActive(segmentArray[0].transform.parent.gameObject, false);
            if (smallerSegmentArray.Length > 0)
            {
                SceneToolbox.SetActive(smallerSegmentArray[0].transform.parent.gameObject, true);
            }
        }

        hasRespun = false;

        // Reset calls StopAllCoroutines, so the Destiny intro coroutine below has to be started
        // after it or it would be cancelled straight away.
        Reset();

        // Removes any earlier subscription first so repeated Populate calls keep a single handler.
        arrow.onMovedPastPeg -= OnArrowMovedPastPeg;
        arrow.onMovedPastPeg += OnArrowMovedPastPeg;

        // Reset left Destiny input disabled; the intro coroutine shuffles the wheel and enables
        // input when it finishes.
        if (definition.wheelType == WheelOfFortuneType.Destiny)
        {
            doingIntro = true;

            StartCoroutine(StartWheelOfDestinyCoroutine());

            if (onWheelStateChanged != null)
                onWheelStateChanged(WheelState.Idle);
        }

        if (isWheelOfDestiny)
        {
            // A debug session not started from the main scene turns steering off; otherwise it
            // turns on for the client's first couple. In any other case shouldFixSpin keeps its
            // earlier value.
            if (Top.Instance.isDebug && !Top.Instance.StartedFromMainScene)
            {
                shouldFixSpin = false;
            }
            else if (GameWorld.GameState.IsCharacterInFirstCouple(GameWorld.GameState.client))
            {
                shouldFixSpin = true;
            }
        }

        // Created once and reused by ShowKittyResultMessage on later Populate calls.
        if (kittyMessageResultUI == null)
        {
            kittyMessageResultUI = KittyMessageUI.MakeHUD();
            kittyMessageResultUI.position = KittyMessageScreenPosition.Explicit;
            kittyMessageResultUI.horizontalLayout = false;
        }

        if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_appear");
        }
        else
        {
            MasterAudio.PlaySoundAndForget("gui_wheel_destiny_appear");
        }
    }

    public void Reset()
    {
        SceneToolbox.SetActive(continueButton.gameObject, false);
        SceneToolbox.SetActive(cheatButton.gameObject, false);
        SceneToolbox.SetActive(segmentHighlight.gameObject, false);
        wheel.enabled = true;

        // A Destiny wheel that has not been respun waits for its intro to enable input, so the
        // spin button and drag stay off here.
        if (definition.wheelType == WheelOfFortuneType.Destiny && !hasRespun)
        {
            SceneToolbox.SetActive(spinWheelButton.gameObject, false);
            wheel.enabled = false;
        }
        else
        {
            EnableWheelInput();
        }
        spinButtonText.text = GameText.Hardcoded("Spin");

        spinVelocity = 0;
        wheel.transform.localEulerAngles = new Vector3(0, 0, 0);
        spun = false;
        start = true;
        isKittyOnscreen = true;
        doingIntro = false;

        // Misfortune gets a fresh layout on every Reset, including the Reset done before a paid
        // respin.
        if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            definition.definitionList = ToolBox.ShuffleWithoutClumping(definition.definitionList);
        }

        FillWheelSegments();

        arrow.Reset();

        // Cancels any shuffle or nudge coroutine still running from the previous round; callers
        // that need a coroutine start it after Reset.
        StopAllCoroutines();

        // Only Misfortune can be backed out of; Update hides the button again once a spin is under
        // way.
        SceneToolbox.SetActive(backButton.gameObject, definition.wheelType == WheelOfFortuneType.Misfortune);

        // The first Misfortune showing plays the enter animation, which leads to a tutorial and
        // then the start message. Destiny and respins go straight to the start message. Nothing is
        // shown while a kitty message is already open.
        if (!Top.Instance.IsKittyMessageOpen())
        {
            if (!hasRespun && definition.wheelType != WheelOfFortuneType.Destiny)
            {
                AnimationPlayer ap = GetComponent<AnimationPlayer>();
                ap.Play(AnimationDirection.Forward, EnterAnimationComplete);
            }
            else
            {
                ShowStartKitty();
            }
        }
    }

    private void Update()
    {
        // Speeds within plus or minus 5 count as stopped and snap to zero, which ends the spin.
        if (spinVelocity > 5f || spinVelocity < -5f)
        {
            SceneToolbox.SetActive(backButton.gameObject, false);

            // Rotation per frame is half the velocity times the frame time, the same rate
            // CalculateVelocityForFirstCouple simulates.
            wheel.pivot.Rotate(Vector3.forward, spinVelocity / 2f * Time.smoothDeltaTime);
            float decayAmount = 2f;

            // Fix spin if back in original couple for intro
            if (Mathf.Abs(spinVelocity) < 30 && shouldFixSpin)
            {
                if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Fabulous ||
                    currentSegmentData.segmentType == WheelOfFortuneSegmentType.Good)
                {
                    decayAmount = 0.5f;
                }
            }

            // Exponential decay: each frame removes velocity / decayAmount * dt, so -1000 at a
            // 1/60 s frame becomes about -991.7.
            spinVelocity -= spinVelocity / decayAmount * Time.smoothDeltaTime;
            spun = true;
        }
        else
        {
            spinVelocity = 0;
        }

        // Resolves once the wheel has spun, come to rest, the arrow has settled and the start gate
        // is still open.
        if (spinVelocity == 0 && spun && !arrow.IsMoving && start)
        {
            start = false;
            // Neutral never ends the game; the wheel is nudged one segment along and the landing
            // segment is resolved on a later frame.
            if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Neutral)
            {
                StartCoroutine(NudgeWheelToNextSegmentCoroutine());
            }
            else
            {
                if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor ||
                    currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad)
                {
                    if (onWheelStateChanged != null)
                        onWheelStateChanged(WheelState.Fail);

                    // The paid respin is offered only on the first failure.
                    if (!hasRespun)
                    {
                        SceneToolbox.SetActive(cheatButton.gameObject, true);
                    }

                    if (definition.wheelType == WheelOfFortuneType.Misfortune)
                    {
                        MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_outcome_fail");
                    }
                    else
                    {
                        MasterAudio.PlaySoundAndForget("gui_wheel_destiny_outcome_fail");
                    }
                }
                else
                {
                    if (onWheelStateChanged != null)
                        onWheelStateChanged(WheelState.Success);

                    // Good plays the plain success sound; the remaining success type, Fabulous,
                    // plays the jackpot sound.
                    if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Good)
                    {
                        if (definition.wheelType == WheelOfFortuneType.Misfortune)
                        {
                            MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_outcome_success");
                        }
                        else
                        {
                            MasterAudio.PlaySoundAndForget("gui_wheel_destiny_outcome_success");
                        }
                    }
                    else
                    {
                        if (definition.wheelType == WheelOfFortuneType.Misfortune)
                        {
                            MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_jackpot");
                        }
                        else
                        {
                            MasterAudio.PlaySoundAndForget("gui_wheel_destiny_jackpot");
                        }
                    }
                }

                ShowKittyResultMessage();
                SceneToolbox.SetActive(continueButton.gameObject, true);
            }
        }

        // The first drag of the wheel hides the kitty message a single time.
        if (isKittyOnscreen && wheel.IsDragging)
        {
            if (Top.Instance.Kitty != null)
            {
                Top.Instance.Kitty.Hide(true);
            }

            isKittyOnscreen = false;
        }
    }

    /// <summary>
    /// A positive speed spins counter-clockwise and a negative one clockwise; turning the wheel
    /// component off blocks further drag input until input is enabled again.
    /// </summary>
    public void SpinWheel(float speed)
    {
        SceneToolbox.SetActive(backButton.gameObject, false);

        SceneToolbox.SetActive(wheelCenterLampImage.gameObject, true);
        SceneToolbox.SetActive(wheelCenterIconImage.gameObject, true);

        // fix spin
        if (shouldFixSpin)
        {
            // Only the sign of the player's speed is kept; the magnitude is replaced so the wheel
            // decays onto a favoured segment.
            var sign = Mathf.Sign(speed);
            speed = CalculateVelocityForFirstCouple(sign);
        }

        spinVelocity = speed;
        if (speed > 0)
        {
            direction = Direction.Counter_Clockwise;
        }
        else
        {
            direction = Direction.Clockwise;
        }
        UpdateNudgeSegmentDirection(direction);
        wheel.enabled = false;

        if (onWheelStateChanged != null)
            onWheelStateChanged(WheelState.Spinning);

        if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_rotate_start");
        }
        else
        {
            MasterAudio.PlaySoundAndForget("gui_wheel_destiny_rotate_start");
        }
    }

    /// <summary>
    /// Targets the first Good or Fabulous segment in array order, or a random one if there is none.
    /// It then works out a start velocity whose decay in Update ends near that segment's centre.
    /// </summary>
    private int CalculateVelocityForFirstCouple(float sign)
    {
        int targetSegmentIndex = -1;
        for (int i = 0; i < currentSegmentArray.Length; i++)
        {
            if (currentSegmentArray[i].segmentData.segmentType == WheelOfFortuneSegmentType.Good ||
                currentSegmentArray[i].segmentData.segmentType == WheelOfFortuneSegmentType.Fabulous)
            {
                targetSegmentIndex = i;
                break;
            }
        }

        if (targetSegmentIndex == -1)
            targetSegmentIndex = Random.Range(0, currentSegmentArray.Length);

        // Target angle is the centre of the chosen segment: on the 30-degree wheel index 2 gives
        // 15 + 60 = 75 degrees. The six-segment wheel uses 60-degree segments.
        float segmentSize = (currentSegmentArray == smallerSegmentArray) ? 60f : 30f;
        float target = segmentSize / 2f + segmentSize * targetSegmentIndex;

        Quaternion rotation = wheel.pivot.transform.localRotation;
        Vector3 currentAngle = rotation.eulerAngles;
        // Normalises the remaining angle to 0..360 degrees.
        float t = target - currentAngle.z;
        if (t < 0)
            t = t + 360;
        if (t > 360)
            t = t - 360;

        // Runs the Update decay backwards from a velocity of 4, just under the stop threshold of
        // 5. Each step divides v by (1 - dt/2), undoing v -= v/2*dt, and subtracts that step's
        // rotation v/2*dt from t.
        float v = 4f * sign;
        float step = Time.smoothDeltaTime;
        int done = 0;
        // Stops once |v| is at least 900 and t is within 15 degrees of a whole number of turns, or
        // after 10000 steps. It assumes every frame lasts as long as the current smoothDeltaTime,
        // and the result is truncated to int.
        while ((Mathf.Abs(v) < 900 || Mathf.Abs(t % 360) > 15) && done < 10000)
        {
            done++;
            v = v / (1 - step / 2);
            t = t - (v / 2 * step);
        }
        return (int)v;
    }

    public void SpinWheelButton()
    {
        if (Top.Instance.Kitty != null)
        {
            Top.Instance.Kitty.Hide(true);
        }

        if (!waitingForStopHighlightInput)
        {
            isKittyOnscreen = false;
            spinWheelButton.Clicked();

            // Lerp clamps the power to 0..1, so the speed lies between -800 and -1400 and is
            // always a clockwise spin; for example a power of 0.5 gives -1100.
            float spinSpeed = Mathf.Lerp(-800, -1400, spinWheelButton.GetSpinPower());
            SpinWheel(spinSpeed);
        }
        else
        {
            // When waiting for the stop-highlight input, the press only hides the spin button and
            // does not spin.
            waitingForStopHighlightInput = false;
            SceneToolbox.SetActive(spinWheelButton.gameObject, false);
        }
    }

    public void CheatButtonPressed()
    {
        // OnKittyCheatMessageFinished is handed to the purchase as its callback. On success Reset
        // runs first and its StopAllCoroutines has already fired, so the coroutine started next
        // survives.
        if (Top.Instance.TryToMakePurchase(cheatCost, true, OnKittyCheatMessageFinished))
        {
            Reset();
            StartCoroutine(CheatCoroutine());
        }
    }

    public void BackButtonPressed()
    {
        SceneToolbox.SetActive(gameObject, false);

        Top.Instance.Kitty.Hide();

        if (onGameCancelled != null)
        {
            onGameCancelled();
        }
    }

    public void ContinueButtonPressed()
    {
        SceneToolbox.SetActive(gameObject, false);

        Top.Instance.Kitty.Hide();

        // Coins are truncated to int and paid only when positive.
        int earnedCoins = (int)currentSegmentData.coins;
        if (earnedCoins > 0)
        {
            GameWorld.GameState.AddCoins(earnedCoins, true);
            Top.Instance.UpdateCoins(true);
            MasterAudio.PlaySoundAndForget("rewards_money_banking");
        }

        // Only Misfortune records the mini-game, and only for Good or Fabulous outcomes.
        if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Good ||
            currentSegmentData.segmentType == WheelOfFortuneSegmentType.Fabulous)
            {
                GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState,
                    "WOM", MiniGameHelper.GetDifficulty());
            }
        }

        if (onGameComplete != null)
        {
            GameResult result = GameResult.Average;
            if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad)
                result = GameResult.Bad;
            else if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor)
                result = GameResult.Poor;
            else if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Good)
                result = GameResult.Good;
            else if (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Fabulous)
                result = GameResult.Great;
            onGameComplete(result);
        }
    }

    /// <summary>
    /// Applies the direction's icon scale to every Kick segment's icon; CheckWheelPosition reuses
    /// the same scale for the centre icon.
    /// </summary>
    public void UpdateNudgeSegmentDirection(Direction spinDirection)
    {
        if (spinDirection == Direction.Clockwise)
        {
            nudgeImageScale = Vector3.one;
        }
        else
        {
            nudgeImageScale = new Vector3(-1, 1, 1);
        }

        for (int i = 0; i < currentSegmentArray.Length; i++)
        {
            if (currentSegmentArray[i].segmentData.contentType == WheelOfFortuneSegmentContentType.Kick)
            {
                var segmentContent = currentSegmentArray[i].contentRT.GetComponentInChildren<WheelOfFortuneSegmentContent>();
                if (segmentContent != null)
                {
                    segmentContent.iconImage.transform.localScale = nudgeImageScale;
                }
            }
        }
    }

    /// <summary>
    /// Tweens the pivot from the current segment's centre to its neighbour in the spin direction.
    /// </summary>
    System.Collections.IEnumerator NudgeWheelToNextSegmentCoroutine()
    {
        if (onWheelStateChanged != null)
            onWheelStateChanged(direction == Direction.Clockwise ? WheelState.NudgeCW : WheelState.NudgeCCW);

        Top.Instance.Kitty.ShowTitle("#kittyWODNudge", KittyMessageUI.MakeHUD(), TopKittyMessage.MessageType.UI, true);
        yield return new WaitForSeconds(0.75f);

        float segmentSize = 30f;
        if (currentSegmentArray == smallerSegmentArray)
        {
            segmentSize = 60f;
        }

        // For example, on the 12-segment wheel index 3 is centred at 105 degrees, so a clockwise
        // nudge targets 75 and a counter-clockwise one 135; LeanTween rotates to that absolute
        // angle.
        float currentSegmentCenterRotPos = currentSegmentIndex * segmentSize + segmentSize / 2f;
        float nextSegmentCenterRotPos = (direction == Direction.Clockwise ?
            currentSegmentCenterRotPos - segmentSize :
            currentSegmentCenterRotPos + segmentSize);
        LTDescr tween = LeanTween.rotateZ(wheel.pivot.gameObject, nextSegmentCenterRotPos, 0.75f);

        // The start gate stays closed during the tween; opening it afterwards lets Update resolve
        // whatever segment is now under the arrow.
        start = false;
        yield return new WaitForSeconds(tween.time);

        yield return new WaitForSeconds(0.1f);
        Top.Instance.Kitty.Hide(true);
        start = true;
    }

    void DisableWheelInput()
    {
        SceneToolbox.SetActive(spinWheelButton.gameObject, false);
        wheel.enabled = false;
    }

    /// <summary>
    /// Input here means dragging the wheel; the spin button stays hidden. Listeners are told the
    /// wheel can be spun.
    /// </summary>
    void EnableWheelInput()
    {
        SceneToolbox.SetActive(spinWheelButton.gameObject, false);
        wheel.enabled = true;
        if (onWheelStateChanged != null)
            onWheelStateChanged(WheelState.CanSpin);
    }

    /// <summary>
    /// Maps the pivot angle to a segment, then colours the lamp and picks a centre icon. A coin
    /// reward overrides the content icon, and the two wheel types use different icon sets.
    /// </summary>
    void CheckWheelPosition()
    {
        float wheelAngle;
        Vector3 wheelAngles;
        wheelAngles = wheel.pivot.localEulerAngles;
        wheelAngle = wheelAngles.z;

        currentSegmentIndex = GetSegmentIndexFromRotation(wheelAngle);
        currentSegmentData = currentSegmentArray[currentSegmentIndex].segmentData;

        wheelCenterLampImage.color = GetColorFromWheelSegmentType(currentSegmentData.segmentType);
        string centerIconKey = null;
        Vector3 imageScale = Vector3.one;
        if (currentSegmentData.coins > 0)
        {
            centerIconKey = "coin";
        }
        else if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            switch (currentSegmentData.contentType)
            {
                case WheelOfFortuneSegmentContentType.Correct:
                    centerIconKey = "good_icon";
                    break;
                case WheelOfFortuneSegmentContentType.Wrong:
                    centerIconKey = "bad_icon";
                    break;
                case WheelOfFortuneSegmentContentType.Kick:
                    centerIconKey = "kick";
                    break;
                case WheelOfFortuneSegmentContentType.Heart:
                    centerIconKey = "heart_wheel_segment";
                    break;
                case WheelOfFortuneSegmentContentType.BrokenHeart:
                    centerIconKey = "heart_broken";
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (currentSegmentData.contentType)
            {
                case WheelOfFortuneSegmentContentType.Correct:
                    centerIconKey = "wheel_green_icon";
                    break;
                case WheelOfFortuneSegmentContentType.Wrong:
                    centerIconKey = "wheel_orange_icon";
                    break;
                case WheelOfFortuneSegmentContentType.Kick:
                    centerIconKey = "wheel_nudge_icon";
                    // The Destiny nudge icon is mirrored to match the spin direction.
                    imageScale = nudgeImageScale;
                    break;
                case WheelOfFortuneSegmentContentType.Heart:
                    centerIconKey = "wheel_purple_icon";
                    break;
                case WheelOfFortuneSegmentContentType.BrokenHeart:
                    centerIconKey = "wheel_red_icon";
                    break;
                default:
                    break;
            }
        }

        wheelCenterIconImage.ChangeSprite(centerIconKey);
        wheelCenterIconImage.transform.localScale = imageScale;
        wheelCenterIconImage.SetNativeSize();
    }

    /// <summary>
    /// Called by the arrow each time it passes a peg, so the current segment follows the arrow
    /// during the spin and the nudge.
    /// </summary>
    void OnArrowMovedPastPeg()
    {
        CheckWheelPosition();
    }

    /// <summary>
    /// Copies definition entries onto segments in order, stopping at whichever runs out first;
    /// extra entries are ignored. Each segment gets its type colour, a content object chosen by
    /// content type, and its coin amount.
    /// </summary>
    void FillWheelSegments()
    {
        segmentManager.Reset();

        for (int i = 0; i < definition.definitionList.size; i++)
        {
            WheelOfFortuneSegmentData segmentData = definition.definitionList[i];

            if (i < currentSegmentArray.Length)
            {

                currentSegmentArray[i].segmentData = segmentData;

                WheelOfFortuneSegmentContent contentObject = null;

                Color segmentColor = GetColorFromWheelSegmentType(segmentData.segmentType);

                switch (segmentData.contentType)
                {
                    case WheelOfFortuneSegmentContentType.Correct:
                        contentObject = segmentManager.GetGoodIconContent();
                        break;
                    case WheelOfFortuneSegmentContentType.Wrong:
                        contentObject = segmentManager.GetBadIconContent();
                        break;
                    case WheelOfFortuneSegmentContentType.Kick:
                        contentObject = segmentManager.GetKickIconContent();
                        break;
                    case WheelOfFortuneSegmentContentType.Heart:
                        contentObject = segmentManager.GetHeartIconContent();
                        break;
                    case WheelOfFortuneSegmentContentType.BrokenHeart:
                        contentObject = segmentManager.GetBrokenHeartIconContent();
                        break;
                }

                currentSegmentArray[i].Setup(segmentColor, contentObject.gameObject);
                contentObject.SetCoins((int)segmentData.coins);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Mathf.Repeat maps any angle into 0..360, so -45 becomes 315. That is index 10 on the
    /// 30-degree layout and index 5 on the 60-degree layout; each index covers one band starting at
    /// index times the segment size.
    /// </summary>
    int GetSegmentIndexFromRotation(float rotation)
    {
        rotation = Mathf.Repeat(rotation, 360);
        if (currentSegmentArray == smallerSegmentArray)
        {
            if (rotation < 60)
                return 0;
            else if (rotation < 120)
                return 1;
            else if (rotation < 180)
                return 2;
            else if (rotation < 240)
                return 3;
            else if (rotation < 300)
                return 4;
            else
                return 5;
        }
        else if (rotation < 30)
        {
            return 0;
        }
        else if (rotation < 60)
        {
            return 1;
        }
        else if (rotation < 90)
        {
            return 2;
        }
        else if (rotation < 120)
        {
            return 3;
        }
        else if (rotation < 150)
        {
            return 4;
        }
        else if (rotation < 180)
        {
            return 5;
        }
        else if (rotation < 210)
        {
            return 6;
        }
        else if (rotation < 240)
        {
            return 7;
        }
        else if (rotation < 270)
        {
            return 8;
        }
        else if (rotation < 300)
        {
            return 9;
        }
        else if (rotation < 330)
        {
            return 10;
        }
        else
        {
            return 11;
        }
    }

    /// <summary>
    /// Any type not listed falls back to white.
    /// </summary>
    Color GetColorFromWheelSegmentType(WheelOfFortuneSegmentType segmentType)
    {
        switch (segmentType)
        {
            case WheelOfFortuneSegmentType.Fabulous:
                return fabulousColor;
            case WheelOfFortuneSegmentType.Good:
                return goodColor;
            case WheelOfFortuneSegmentType.Neutral:
                return neutralColor;
            case WheelOfFortuneSegmentType.Poor:
                return poorColor;
            case WheelOfFortuneSegmentType.Bad:
                return badColor;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Runs when the cheat purchase's kitty message finishes.
    /// </summary>
    void OnKittyCheatMessageFinished()
    {
        ShowKittyResultMessage();
    }

    /// <summary>
    /// The message position depends on the wheel type. Any coin reward shows the jackpot title
    /// whatever the type; otherwise the title is picked by wheel type and by whether the segment is
    /// Poor or Bad.
    /// </summary>
    void ShowKittyResultMessage()
    {
        if (Top.Instance.Kitty != null)
        {
            if (definition.wheelType == WheelOfFortuneType.Misfortune)
            {
                kittyMessageResultUI.explicitPosition = new Vector2(0, -50);
            }
            else if (definition.wheelType == WheelOfFortuneType.Destiny)
            {
                kittyMessageResultUI.explicitPosition = new Vector2(0, -64);
            }

            if (currentSegmentData.coins > 0)
            {
                Top.Instance.Kitty.ShowTitle("#kittyWheelJackpot", kittyMessageResultUI, TopKittyMessage.MessageType.UI, true);
            }
            else
            {
                if (definition.wheelType == WheelOfFortuneType.Misfortune &&
                    (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor ||
                    currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad))
                {
                    Top.Instance.Kitty.ShowTitle("#kittyWOMFail", kittyMessageResultUI, TopKittyMessage.MessageType.UI, true);
                }
                else if (definition.wheelType == WheelOfFortuneType.Misfortune &&
                   !(currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor ||
                   currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad))
                {
                    Top.Instance.Kitty.ShowTitle("#kittyWOMSuccess", kittyMessageResultUI, TopKittyMessage.MessageType.UI, true);
                }
                else if (definition.wheelType == WheelOfFortuneType.Destiny &&
                    (currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor ||
                    currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad))
                {
                    Top.Instance.Kitty.ShowTitle("#kittyWODFail", kittyMessageResultUI, TopKittyMessage.MessageType.UI, true);
                }
                else if (definition.wheelType == WheelOfFortuneType.Destiny &&
                   !(currentSegmentData.segmentType == WheelOfFortuneSegmentType.Poor ||
                   currentSegmentData.segmentType == WheelOfFortuneSegmentType.Bad))
                {
                    Top.Instance.Kitty.ShowTitle("#kittyWODSuccess", kittyMessageResultUI, TopKittyMessage.MessageType.UI, true);
                }
            }
            Top.Instance.Kitty.SetScale(0.9f);
        }
    }

    /// <summary>
    /// After the enter animation the arrow is reset and the intro tutorial runs, and only then the
    /// start message.
    /// </summary>
    void EnterAnimationComplete(string animName)
    {
        arrow.Reset();
        Top.Instance.ShowTutorialMessage("#tutWOM1", ShowStartKitty);
    }

    void WheelOfMisfortuneIntroTutorialFinished()
    {
        ShowStartKitty();
    }

    /// <summary>
    /// Misfortune starts with the spin prompt and Destiny with its appearance message; nothing
    /// shows if there is no kitty.
    /// </summary>
    void ShowStartKitty()
    {
        if (Top.Instance.Kitty != null)
        {
            if (definition.wheelType == WheelOfFortuneType.Misfortune)
            {
                ShowKittySpinMessage();
            }
            else if (definition.wheelType == WheelOfFortuneType.Destiny)
            {
                ShowKittyMessage("#kittyWODAppear01", "#kittyWODAppear02");
            }
        }
    }

    void ShowKittySpinMessage()
    {
        if (definition.wheelType == WheelOfFortuneType.Misfortune)
        {
            ShowKittyMessage("#kittyWOMSpin01", "#kittyWOMSpin02");
        }
        else if (definition.wheelType == WheelOfFortuneType.Destiny)
        {
            ShowKittyMessage("#kittyWODSpin01", "#kittyWODSpin02");
        }
    }

    /// <summary>
    /// The message key also selects the kitty face and is passed as the message identifier.
    /// </summary>
    void ShowKittyMessage(string messageKey, string titleKey)
    {
        KittyMessageUI kittyMessage = KittyMessageUI.MakeHUD();
        kittyMessage.position = KittyMessageScreenPosition.TopCenter;
        Top.Instance.Kitty.ShowMessageAndTitle(
            messageKey,
            GameText.GetString(messageKey),
            GameText.GetString(titleKey),
            KittyUIHelper.GetKittyFaceForUIKey(messageKey),
            kittyMessage,
            true);
        Top.Instance.Kitty.SetScale(0.95f);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
    }

    #region Coroutines

    /// <summary>
    /// Paid respin sequence: mark the respin, lock input, hide the centre lamp and icon, shuffle 10
    /// times at 0.1 s, prompt the player to spin, then unlock after a short delay.
    /// </summary>
    IEnumerator CheatCoroutine()
    {
        hasRespun = true;

        DisableWheelInput();

        Top.Instance.Kitty.Hide();

        SceneToolbox.SetActive(wheelCenterLampImage.gameObject, false);
        SceneToolbox.SetActive(wheelCenterIconImage.gameObject, false);

        if (onWheelStateChanged != null)
            onWheelStateChanged(WheelState.Idle);

        // First Shuffle
        yield return StartCoroutine(ShuffleWheelCoroutine(10, 0.1f));

        ShowKittySpinMessage();

        // wait so cheat button click doesn't count as throw
        yield return new WaitForSeconds(0.25f);
        EnableWheelInput();
    }

    /// <summary>
    /// Destiny intro: after a 1.5 s pause the wheel shuffles 15 times at 0.15 s. The tutorial shows
    /// only if it has not been seen, and both paths end in WheelOfDestinyIntroFinished.
    /// </summary>
    IEnumerator StartWheelOfDestinyCoroutine()
    {
        SceneToolbox.SetActive(wheelCenterLampImage.gameObject, false);
        SceneToolbox.SetActive(wheelCenterIconImage.gameObject, false);

        yield return new WaitForSeconds(1.5f);

        KittyMessageUI ui = KittyMessageUI.MakeHUD();
        ui.position = KittyMessageScreenPosition.TopCenter;

        // First Shuffle
        yield return StartCoroutine(ShuffleWheelCoroutine(15, 0.15f));

        Top.Instance.Kitty.Hide(true);
        yield return new WaitForSeconds(0.5f);

        if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutWheelOfDestiny1"))
        {
            Top.Instance.ShowTutorialMessage("#tutWheelOfDestiny1", WheelOfDestinyIntroFinished);
        }
        else
        {
            WheelOfDestinyIntroFinished();
        }
    }

    /// <summary>
    /// Ends the Destiny intro by restoring the button label, prompting the player and enabling drag
    /// input.
    /// </summary>
    void WheelOfDestinyIntroFinished()
    {
        spinButtonText.text = GameText.Hardcoded("Spin");
        ShowKittySpinMessage();

        EnableWheelInput();

        doingIntro = false;
    }

    void UpdateSegmentHighlight(int segmentNumber)
    {
        // Rotates the highlight 30 degrees clockwise per index, so segment 3 sits at -90 degrees.
        float targetRotationZ = segmentNumber * -30;
        segmentHighlight.transform.rotation = Quaternion.Euler(0, 0, targetRotationZ);
    }

    /// <summary>
    /// Shuffles and refills the segments repeatedly for a visible churn while a drumroll plays. The
    /// layout that stays is the final ShuffleWithoutClumping result, after which the sound is
    /// stopped.
    /// </summary>
    IEnumerator ShuffleWheelCoroutine(int numberOfShuffles, float delayPerShuffle)
    {
        shuffleSound = MasterAudio.PlaySound("gui_love_handle_pull_drumroll", ignoreTimeScale: false);

        int shuffles = 0;
        while (shuffles < numberOfShuffles)
        {
            shuffles++;
            ToolBox.Shuffle(definition.definitionList);
            FillWheelSegments();

            yield return new WaitForSeconds(delayPerShuffle);
        }

        definition.definitionList = ToolBox.ShuffleWithoutClumping(definition.definitionList);
        FillWheelSegments();

        if (shuffleSound != null)
        {
            shuffleSound.ActingVariation.Stop(stopSustainLoop: false, fadeOut: false);
        }
    }

    #endregion
}
