/*
 * Runs a dial-turning mini-game. Init builds a random sequence of difficulty + 2 distinct dial
 * numbers and picks the time limit. Populate then resets state and plays the intro, and input
 * opens only after the tutorial step calls MessageFinishedDelegate. Dragging rotates the jar,
 * UpdateNumber turns that rotation into a number, and releasing or holding still starts a
 * selection timer that ends in SaveNumber. CheckForGameComplete lights the slot green or rolls
 * back a wrong entry, and GameComplete runs once per game, on a full sequence or when time runs
 * out, before GameFinished pays any jackpot and reports through onGameComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JarOpener : MonoBehaviour
{
    /// <summary>
    /// Invoked at the end of GameFinished with whether the sequence was completed and a fixed
    /// second argument of 1.
    /// </summary>
    public Action<bool, int> onGameComplete;
    KittyMessageUI kittyUI;

    public UIResultsText resultsText;
    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;
    GameObject cheatButtonObject;
    uint cheatCost;
    /// <summary>
    /// Set by a paid cheat; it keeps the cheat button hidden and rules out the jackpot.
    /// </summary>
    bool hasCheated = false;
    /// <summary>
    /// Set on the first press; Update skips all game logic until then.
    /// </summary>
    bool hasTouchedLid = false;

    public Transform jarContainer;
    public Transform jar;
    public Canvas canvas;

    int livesLost;
    public GameObject inputCover;
    public RectTransform timerFill;
    public RectTransform jackpotFill;
    /// <summary>
    /// Share of the time bar drawn as the jackpot zone. A jackpot needs at least (1 - factor) of
    /// the game time left, so 30 s with 0.75 needs 7.5 s remaining.
    /// </summary>
    public float jackpotTimeFactor = 0.75f;
    float timerWidth;

    public float easyGameTimeLength = 30.0f;
    public float mediumGameTimeLength = 30.0f;
    public float hardGameTimeLength = 30.0f;
    float gameTimeLength;

    float timer;
    int currentIndex;
    int currentNumber;
    int lastNumber;
    /// <summary>
    /// Ten degrees per number over 36 numbers covers the full 360 degrees, giving numbers 0 to 35.
    /// </summary>
    float anglePerNumber = 10f;
    int maxNumber = 36;
    /// <summary>
    /// Target numbers, one per light; enteredSequence is kept the same length and holds what was
    /// saved at each slot.
    /// </summary>
    BetterList<int> requiredSequence = new BetterList<int>();
    BetterList<int> enteredSequence = new BetterList<int>();
    int lives = 3;

    float cumulativeAngle = 0f;

    public LoadingScreenWindow audioWindow;
    public JarOpenerAudioGraph audioGraph;
    public JarOpenerLights lights;
    public Image selectionTimerFill;
    public float selectionTime = 1f;
    private float selectionTimer = 0f;
    public bool isSelecting;
    public float pauseBeforeSelection = 1f;
    private float pauseBeforeSelectionTimer;
    /// <summary>
    /// Blocks starting a selection. A press or a turn onto a new number clears it, and SaveNumber
    /// sets it again.
    /// </summary>
    bool dontStartSelection = true;

    PlaySoundResult openingLoopSound;
    Coroutine openingSFXCoroutine;
    public float pauseBeforeOpeningSFX = 0.5f;

    public Color fillNormalColor;
    public Color fillIncorrectColor;
    public Color fillCorrectColor;

    Vector2 lastPressedPosition = new Vector2();
    Vector2 lastPressedVector = new Vector2();

    bool isDragging = false;
    /// <summary>
    /// Starts true so input and Update are ignored until the intro finishes. It is set true again
    /// at game end, which is what makes GameComplete run only once.
    /// </summary>
    bool hasCompleted = true;
    uint bonusCoins = 10;
    float cumulativePositive = 0f;
    float cumulativeNegative = 0f;

    void Awake()
    {
        kittyUI = KittyMessageUI.MakeHUD();
        kittyUI.position = KittyMessageScreenPosition.Explicit;
        // The kitty message HUD is placed 40 units above the top-center spot.
        kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition + new Vector3(0, 40, 0);
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Draws numbers in 0..35, since the int Range excludes maxNumber, until one is not already in
    /// requiredSequence. After 1000 tries it gives up and returns the last draw.
    /// </summary>
    int GetUnusedNumber()
    {
        int number = 0;
        bool usedInSequence = false;
        int attempts = 0;
        do
        {
            usedInSequence = false;
            number = UnityEngine.Random.Range(0, maxNumber);
            for (int i = 0; i < requiredSequence.size; i++)
            {
                if (number == requiredSequence[i])
                {
                    usedInSequence = true;
                }
            }
            attempts++;
        } while (usedInSequence && attempts < 1000);
        return number;
    }

    /// <summary>
    /// Must run before Populate, which starts the countdown from gameTimeLength. Difficulty 1 gives
    /// three numbers, and values other than 1 to 3 leave gameTimeLength unchanged. Returns the
    /// sequence as text, for example "4 , 17 , 30 ".
    /// </summary>
    public string Init(int difficulty)
    {
        int direction = ((UnityEngine.Random.value > 0.5f) ? (-1) : 1);
        int i;
        requiredSequence.Clear();
        enteredSequence.Clear();
        for (i = 0; i < difficulty + 2; i++)
        {
            requiredSequence.Add(GetUnusedNumber());
            enteredSequence.Add(0);
            direction *= -1;
        }
        string debugSequence = string.Empty;
        for (int j = 0; j < requiredSequence.size; j++)
        {
            debugSequence = debugSequence + requiredSequence[j] + " ";
            if (j != requiredSequence.size - 1)
            {
                debugSequence += ", ";
            }
        }
        switch (difficulty)
        {
            case 1:
                gameTimeLength = easyGameTimeLength;
                break;
            case 2:
                gameTimeLength = mediumGameTimeLength;
                break;
            case 3:
                gameTimeLength = hardGameTimeLength;
                break;
        }
        // The jackpot zone is sized as a fraction of the full timer bar width, read before Update
        // shrinks the bar.
        this.jackpotFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.timerFill.rect.width * this.jackpotTimeFactor);
        Debug.Log((object)("sequence: " + debugSequence));
        // The full bar width is kept so Update can scale it by the fraction of time left.
        timerWidth = timerFill.rect.width;
        lights.Populate(requiredSequence.size);
        selectionTimer = 0f;
        audioWindow.ShowWindow(show: false);
        selectionTimerFill.color = fillNormalColor;
        return debugSequence;
    }

    void OnEnable()
    {
        audioGraph.Init();
    }

    public void Populate()
    {
        SceneToolbox.SetActive(this.gameObject, true);

        // The cost must be known before LoadObjects, which writes it onto the cheat button when
        // creating it.
        this.cheatCost = PriceHelper.GetPrice("#cheat_jar_opener");
        bonusCoins = RewardHelper.GetReward("#jarOpenerJackpotBonus", MiniGameHelper.GetDifficulty());

        LoadObjects();

        AnimationPlayer anim = this.GetComponentInChildren<AnimationPlayer>();
        anim.Play(AnimationDirection.Forward, EnterAnimationComplete);

        MasterAudio.PlaySound("safecracker_game_appear");

        // Per-game reset; the countdown starts from the length chosen in Init.
        lives = 3;
        hasCheated = false;
        SceneToolbox.SetActive(this.jackpotFill.gameObject, true);
        livesLost = 0;
        timer = gameTimeLength;
        currentIndex = 0;

        lights.SetActiveLight(currentIndex);

        CoroutineUtils.OnNextFrameCoroutine(() =>
		{
			RefreshNumbers();
		});

        RefreshNumbers();

        selectionTimer = 0f;
        // Keeps input closed until IntroTutorialFinished calls MessageFinishedDelegate.
        hasCompleted = true;

        SceneToolbox.SetActive(inputCover, false);
        SceneToolbox.SetActive(cheatButtonObject, false);
    }

    void MessageFinishedDelegate()
    {
        hasCompleted = false;
    }

    void RefreshNumbers()
    {
        Debug.Log(currentIndex);
        lights.SetActiveLight(currentIndex);
    }

    /// <summary>
    /// After the entry animation the tutorial message shows, then IntroTutorialFinished starts the
    /// audio graph and opens input.
    /// </summary>
    void EnterAnimationComplete(string clipName)
    {
        Top.Instance.ShowTutorialMessage("#tutLockCrackerGame1", IntroTutorialFinished);
    }

    void IntroTutorialFinished()
    {
        audioWindow.ShowWindow(show: true);
        audioGraph.SetUpdating(updating: true);

        string kittyKey = "#kittyJarOpenerGame01";
        Top.Instance.kittyMessage.ShowMessageAndTitle(kittyKey, GameText.GetString(kittyKey), GameText.GetString("#kittyJarOpenerGame02"), KittyUIHelper.GetKittyFaceForUIKey(kittyKey), kittyUI, true);
        Top.Instance.Kitty.SetScale(0.8f);

        MessageFinishedDelegate();
    }

    /// <summary>
    /// A successful purchase adds half the game time, 15 s of 30 for example, and gives up the
    /// jackpot by setting hasCheated.
    /// </summary>
    void CheatButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            SceneToolbox.SetActive(this.jackpotFill.gameObject, false);
            timer += gameTimeLength * 0.5f;
            hasCheated = true;
            SceneToolbox.SetActive(cheatButtonObject, false);
        }
    }

    /// <summary>
    /// The first of success or timeout wins and later calls do nothing. Input is covered and the
    /// opening sounds are stopped before the results coroutine starts.
    /// </summary>
    void GameComplete(bool success)
    {
        if (!hasCompleted)
        {
            SceneToolbox.SetActive(inputCover, true);
            isDragging = false;
            hasCompleted = true;
            StopOpeningSounds();
            StartCoroutine(GameFinished(success));
        }
    }

    void StopOpeningSounds()
    {
        if (openingLoopSound != null)
        {
            openingLoopSound.ActingVariation.Stop();
            openingLoopSound = null;
        }

        if (openingSFXCoroutine != null)
        {
            StopCoroutine(openingSFXCoroutine);
            openingSFXCoroutine = null;
        }
    }

    IEnumerator GameFinished(bool completed)
    {
        Top.Instance.Kitty.Hide(true);

        // The jackpot is judged from the time left at the end, since Update stops counting down
        // once hasCompleted is set. Timeout is the only failing path here, so with
        // jackpotTimeFactor below 1 a jackpot follows only success.
        bool jackpotWin = !hasCheated && timer >= (gameTimeLength * (1f - jackpotTimeFactor));

        if (completed)
        {
            resultsText.Play(GameText.Hardcoded("Success!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Green);
            MasterAudio.PlaySoundAndForget("events_result_positive_02");
        }
        else
        {
            resultsText.Play(GameText.Hardcoded("Fail!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Red);
            MasterAudio.PlaySoundAndForget("events_result_negative_01");
        }

        yield return new WaitForSeconds(1f);

        if (jackpotWin)
        {
            MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");

            string key = "#kittyGame06";
            string coinString = GameText.GetString(key);
            coinString = coinString.Replace("@Coins", bonusCoins.ToString());

            // Coins are added at once; UpdateCoins after the message refreshes the shown total.
            GameWorld.GameState.AddCoins(bonusCoins, true);

            if (Top.Instance.Kitty != null)
            {
                string faceKey = KittyUIHelper.GetKittyFaceForUIKey(key);
                Top.Instance.Kitty.ShowTitle(key, coinString, faceKey, kittyUI, true);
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

        // The object is deactivated before the callback runs.
        SceneToolbox.SetActive(this.gameObject, false);

        if (onGameComplete != null)
        {
            onGameComplete(completed, 1);
        }
    }

    /// <summary>
    /// Records the press point in the jar container's local space. Update measures later pointer
    /// positions against this direction to turn the jar.
    /// </summary>
    public void OnJarPressed(BaseEventData data)
    { 
        hasTouchedLid = true;

        if (!hasCompleted)
        {
            dontStartSelection = false;
            PointerEventData pointer = data as PointerEventData;
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(jarContainer.GetComponent<RectTransform>(), pointer.position, canvas.worldCamera, out pos);
            lastPressedPosition = pos;
            lastPressedVector = lastPressedPosition.normalized;
            isDragging = true;
        }
    }

    public void OnJarReleased(BaseEventData data)
    {
        if (!hasCompleted)
        {
            isDragging = false;

            cumulativeNegative = 0f;
            cumulativePositive = 0f;

            // A press clears dontStartSelection, so a release after a press in a running game
            // starts the selection timer on whatever number the dial shows.
            if (!dontStartSelection)
            {
                isSelecting = true;
            }
        }
    }

    public void ResetButtonPressed()
    {
        Reset();
    }

    /// <summary>
    /// Returns to the first slot and clears every saved entry.
    /// </summary>
    void Reset()
    {
        currentIndex = 0;
        lights.SetActiveLight(0);

        for (int i = 0; i < enteredSequence.size; i++)
        {
            enteredSequence[i] = 0;
        }

        RefreshNumbers();
    }

    /// <summary>
    /// Delays the opening loop; StopOpeningSounds or a finished selection stops it.
    /// </summary>
    IEnumerator OpeningSFXCoroutine()
    {
        yield return new WaitForSeconds(pauseBeforeOpeningSFX);
        openingLoopSound = MasterAudio.PlaySound("safecracker_opening");
    }

    void Update()
    {
        // The time bar is resized every frame, even before play starts or after it ends.
        this.timerFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.timerWidth * Mathf.Clamp01(timer / gameTimeLength));

        if (hasCompleted || !hasTouchedLid)
        {
            return;
        }

        if (isSelecting)
        {
            // The opening loop is started at most once per selection, after pauseBeforeOpeningSFX.
            if (openingLoopSound == null && openingSFXCoroutine == null)
            {
                openingSFXCoroutine = StartCoroutine(OpeningSFXCoroutine());
            }

            selectionTimer += Time.deltaTime;

            // Keeping a selection going for selectionTime seconds saves the current number.
            if (selectionTimer >= selectionTime)
            {
                if (openingLoopSound != null)
                {
                    openingLoopSound.ActingVariation.Stop();
                    openingLoopSound = null;
                }
                selectionTimerFill.fillAmount = 1f;

                SaveNumber();
            }
        }
        else
        {
            StopOpeningSounds();
        }

        float progress = Mathf.Clamp01(selectionTimer / selectionTime);
        // The fill eases toward the true progress; at 60 fps each frame closes about a sixth of
        // the gap.
        selectionTimerFill.fillAmount = Mathf.Lerp(selectionTimerFill.fillAmount, progress, Time.deltaTime * 10f);

        timer -= Time.deltaTime;

        if (timer <= 0f)
        {
            GameComplete(false);
        }

        // Past half time the cheat button appears, unless a cheat was already bought.
        if (timer < (gameTimeLength * 0.5f) && !hasCheated)
        {
            SceneToolbox.SetActive(cheatButtonObject, true);
        }

        // The inputCover check pauses turning during the 0.75 s feedback after each saved entry.
        if (isDragging && !inputCover.activeSelf)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(jarContainer.GetComponent<RectTransform>(), Input.mousePosition, canvas.worldCamera, out pos);
            Vector2 normalized = pos.normalized;
            float angle = Vector2.Angle(lastPressedVector, normalized);

            // Vector2.Angle is unsigned, so the sign of the cross product's z gives the direction.
            // A counterclockwise pointer move gives positive z and the angle is negated, so
            // rotating by -angle turns the jar counterclockwise with the pointer.
            Vector3 cross = Vector3.Cross(lastPressedVector, normalized);
            if (cross.z > 0)
            {
                angle = -angle;
            }

            lastPressedPosition = pos;
            lastPressedVector = normalized;

            cumulativeAngle += angle;
            UpdateNumber();

            jar.localRotation *= Quaternion.Euler(0, 0, -angle);
        }

        // Holding the dial on one number while dragging for pauseBeforeSelection seconds also
        // starts a selection.
        if (pauseBeforeSelectionTimer >= pauseBeforeSelection && !dontStartSelection)
        {
            isSelecting = true;
        }
    }

    /// <summary>
    /// Reads the dial number from the jar's rotation. The angle from world up runs 0 to 180, and a
    /// counterclockwise tilt maps to 360 minus it. A 47 degree clockwise turn gives round(4.7) = 5,
    /// and 358 degrees rounds to 36, which wraps to 0.
    /// </summary>
    void UpdateNumber()
    {
        float angle = Vector3.Angle(jar.up, Vector3.up);
        Vector3 cross = Vector3.Cross(Vector3.up, jar.up);
        if (cross.z > 0.0f)
        {
            angle = 360 - angle;
        }
        int number = Mathf.RoundToInt(angle / anglePerNumber);
        if (Mathf.Approximately(number, maxNumber))
        {
            number = 0;
        }
        currentNumber = number;

        // A new number restarts both selection timers and cancels any selection in progress. It
        // plays a distinct sound and a taller graph spike when it matches the current target.
        if (lastNumber != number)
        {
            selectionTimer = 0f;
            pauseBeforeSelectionTimer = 0f;
            isSelecting = false;
            dontStartSelection = false;
            
            if (number == requiredSequence[currentIndex])
            {
                MasterAudio.PlaySoundAndForget("safecracker_event_dial_correct");
                audioGraph.SetAudioValue(80f, true);
            }
            else
            {
                MasterAudio.PlaySoundAndForget("safecracker_event_dial_turned");
                audioGraph.SetAudioValue(30f, true);
            }
        }
        else if (!dontStartSelection)
        {
            // Counts how long the dial has rested on one number; Update compares this with
            // pauseBeforeSelection.
            pauseBeforeSelectionTimer += Time.deltaTime;
        }
        lastNumber = number;
    }

    void SaveNumber()
    {
        float angle = Vector3.Angle(jar.up, Vector3.up);
        Vector3 cross = Vector3.Cross(Vector3.up, jar.up);
        if (cross.z > 0.0f)
        {
            angle = 360 - angle;
        }
        float hourNumber = Mathf.Round(angle / 30f);
        if (Mathf.Approximately(hourNumber, 0f))
        {
            hourNumber = 12f;
        }
        Vector2 value = new Vector2(hourNumber, ((cumulativePositive > Mathf.Abs(cumulativeNegative)) ? 1 : (-1)));
        // Stores the number shown at the current slot and advances. dontStartSelection then stops
        // an immediate re-selection until the dial is turned or pressed again.
        enteredSequence[currentIndex] = currentNumber;
        cumulativeNegative = 0.0f;
        cumulativePositive = 0.0f;
        currentIndex++;
        isSelecting = false;
        dontStartSelection = true;

        CheckForGameComplete();
    }

    /// <summary>
    /// Only slots below currentIndex are checked, so a wrong value left behind by a rollback is
    /// ignored. On the first mismatch IncorrectEntryAdded takes over and the method returns.
    /// Otherwise the newest slot lights green, and the game succeeds once every slot is filled.
    /// </summary>
    void CheckForGameComplete()
    {
        bool success = true;
        if (currentIndex < requiredSequence.size)
        {
            Debug.Log("sequence too short - " + enteredSequence.size + " - " + requiredSequence.size);
            success = false;
        }
        for (int i = 0; i < enteredSequence.size; i++)
        {
            if (enteredSequence[i] != requiredSequence[i] && i < currentIndex)
            {
                Debug.Log("one incorrect entry: " + enteredSequence[i] + " - " + requiredSequence[i] + " - " + i);
                IncorrectEntryAdded();
                success = false;
                return;
            }
        }

        lights.SetLightState(currentIndex - 1, true);

        LeanTween.color(selectionTimerFill.rectTransform, fillCorrectColor, 0.25f).setEase(LeanTweenType.easeOutQuad);

        if (success)
        {
            isDragging = false;
            GameComplete(true);
        }
        else
        {
            // On partial progress, input is covered for 0.75 s while "Correct!" shows. Then the
            // next light pulses and the selection fill resets.
            SceneToolbox.SetActive(inputCover, true);
            resultsText.Play(GameText.Hardcoded("Correct!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Green);
            CoroutineUtils.AfterSecondsCoroutine(0.75f, () =>
            {
                SceneToolbox.SetActive(inputCover, false);
                lights.SetActiveLight(currentIndex);
                selectionTimer = 0f;
                selectionTimerFill.fillAmount = 0f;
                LeanTween.color(selectionTimerFill.rectTransform, fillNormalColor, 0.25f).setEase(LeanTweenType.easeOutQuad);
                pauseBeforeSelectionTimer = 0f;
            });
            MasterAudio.PlaySoundAndForget("safecracker_event_correct");
        }
    }

    /// <summary>
    /// Rolls currentIndex back so the same slot is entered again, marks it red and covers input for
    /// 0.75 s; the countdown keeps running.
    /// </summary>
    void IncorrectEntryAdded()
    {
        SceneToolbox.SetActive(inputCover, true);
        MasterAudio.PlaySoundAndForget("safecracker_event_incorrect");
        currentIndex--;
        RefreshNumbers();

        LeanTween.color(selectionTimerFill.rectTransform, fillIncorrectColor, 0.25f).setEase(LeanTweenType.easeOutQuad);
        resultsText.Play(GameText.Hardcoded("Incorrect!"), 1f, Vector3.zero, 200f, UIResultsText.TextColor.Orange);

        lights.SetLightState(currentIndex, correct: false);

        CoroutineUtils.AfterSecondsCoroutine(0.75f, () =>
        {
            SceneToolbox.SetActive(inputCover, false);
            lights.SetActiveLight(currentIndex);
            selectionTimer = 0f;
            selectionTimerFill.fillAmount = 0f;

            LeanTween.color(selectionTimerFill.rectTransform, fillNormalColor, 0.25f).setEase(LeanTweenType.easeOutQuad);

            pauseBeforeSelectionTimer = 0f;
        });
    }

    /// <summary>
    /// Creates the cheat button only once and writes the cost into each child text whose name
    /// contains "Coin". The button stays hidden until Update shows it past half time.
    /// </summary>
    private void LoadObjects()
    {
        if (cheatButtonObject == null)
        {
            cheatButtonObject = GameObject.Instantiate(cheatButtonPrefab);
            SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, worldPositionStays: false);
            cheatButtonObject.transform.localPosition = Vector3.zero;

            Button cheatButton = cheatButtonObject.GetComponent<Button>();
            cheatButton.onClick.AddListener(CheatButtonPressed);

            var texts = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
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
