/*
 * Runs one pachinko board: Populate sets up a game, each round the player drops a ball from a
 * moving dropper, and the board reports each round's result through onRoundComplete. The dropper
 * tween stays paused until the intro tutorial closes, and it pauses again on every drop.
 * PachinkoBin calls BallLandedInBin, and PachinkoPeg calls HitBonusPeg. When the results text
 * finishes, a loss on a round without a cheat offers the Continue or cheat choice, and every other
 * outcome ends the round. A successful cheat spends coins, adds a ball back and replays the round,
 * at most once per round.
 */
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class PachinkoGame : MonoBehaviour
{
    /// <summary>
    /// Drives the single drop button: only Drop and Continue react to presses, and Disabled and
    /// Cheating ignore them.
    /// </summary>
    public enum DropButtonState
    {
        Drop,
        Disabled,
        Continue,
        Cheating
    }

    /// <summary>
    /// Invoked only after the fade-out in EndRound has finished, with the last bin's isGoodBin
    /// value.
    /// </summary>
    public System.Action<bool> onRoundComplete; // passes roundWin

    public GameObject easyDifficultyParent;
    public GameObject mediumDifficultyParent;
    public GameObject hardDifficultyParent;
    public PachinkoNeon neon;
    public CanvasGroup canvasGroup;
    public GameObject ballObject;
    public GameObject dropperObject;
    
    /// <summary>
    /// Built in Populate as a looping ping-pong between the two X limits, then paused and resumed
    /// around each drop.
    /// </summary>
    public LTDescr dropperPositionTween;
    public AnimationCurve dropperMovementCurve;
    public float dropperPosMinX, dropperPosMaxX;
    public Transform ballSpawnTransform;

    public GameObject hitObjectParent;
    public GameObject hitObjectPrefab;
    public GameObject coinBonusObjectPrefab;
    public GameObject binsFrontObject;
    public UnityEngine.UI.Button dropBallButton;
    public TextMeshProUGUI dropBallText;
    public TextMeshProUGUI ballsRemainingLabel;
    public UIResultsText resultsText;
    public Vector2 resultsTextPosition;

    public AnimationPlayer cheatCoinAnimationPlayer;
    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;
    UnityEngine.UI.Button cheatButton;
    /// <summary>
    /// Read from the price table on every Populate, but written onto the button's coin label only
    /// when the button is first created.
    /// </summary>
    uint cheatCost;
    /// <summary>
    /// Cleared by Populate and NewRound, and set only after a paid cheat has replayed the round, so
    /// a round allows one cheat.
    /// </summary>
    bool cheatedThisRound;

    /// <summary>
    /// Filled by ConfigureForDifficulty with the bins of the active difficulty, so ResetBinObjects
    /// and NewRound rely on it having run.
    /// </summary>
    PachinkoBin[] binArray;

    DropButtonState dropButtonState;
    bool roundWin;
    int ballsRemaining = 1;
    /// <summary>
    /// Only ever set to false here; when true, a landing skips the results text and starts the next
    /// round without fading in.
    /// </summary>
    bool testMode;

    #region Public Methods
    /// <summary>
    /// Becomes true once drops have used up the balls, for example starting with 3 and dropping
    /// three times gives 0; a cheat can raise it back to 1.
    /// </summary>
    public bool IsGameFinished { get { return ballsRemaining <= 0; } }

    /// <summary>
    /// Any difficulty other than 2 or 3 selects the easy board.
    /// </summary>
    public void Populate(int difficulty, int startingBalls)
    {
        testMode = false;

        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(resultsText.gameObject, false);

        SceneToolbox.SetActive(ballObject, false);
        SceneToolbox.SetActive(cheatCoinAnimationPlayer.gameObject, false);

        cheatCost = PriceHelper.GetPrice("#cheat_pachinko");
        cheatedThisRound = false;

        // Must run before UpdateDropState, because the Drop state writes to cheatButton, which
        // LoadObjects creates the first time.
        LoadObjects();

        ballsRemaining = startingBalls;
        ballsRemainingLabel.text = ballsRemaining.ToString();

        neon.Populate();
        UpdateDropState(DropButtonState.Drop);

        LeanTween.cancel(dropperObject);
        // Snaps the dropper to the left limit so every game starts its sweep from the same place,
        // moving to the right limit over 1.9 seconds and back.
        dropperObject.transform.localPosition = new Vector3(dropperPosMinX, dropperObject.transform.localPosition.y, dropperObject.transform.localPosition.z);
        dropperPositionTween = LeanTween.moveLocalX(dropperObject, dropperPosMaxX, 1.9f);
        dropperPositionTween.setEase(dropperMovementCurve);
        dropperPositionTween.setLoopPingPong();
        // Held until IntroTutorialFinished resumes it after the enter animation and tutorial.
        dropperPositionTween.pause();

        resultsText.AnimationCompleteDelegate = OnResultsTextComplete;

        ConfigureForDifficulty(difficulty);

        canvasGroup.alpha = 1f;
        // Input stays blocked through the enter animation and the tutorial, until
        // IntroTutorialFinished.
        canvasGroup.interactable = false;

        PlayEnterAnimation();
    }

    /// <summary>
    /// Reverses the last step of ConfigureForDifficulty by moving every separator under
    /// binsFrontObject back under the bins' parent while keeping its world position, then resets
    /// each bin for the end of the game.
    /// </summary>
    public void ResetBinObjects()
    {
        PachinkoBinSeparator[] separatorArray = binsFrontObject.GetComponentsInChildren<PachinkoBinSeparator>();
        for (int i = 0; i < separatorArray.Length; ++i)
        {
            Vector3 pos = separatorArray[i].transform.position;
            SceneToolbox.SetParent(separatorArray[i].gameObject, binArray[0].transform.parent.gameObject);
            separatorArray[i].transform.position = pos;
        }

        for (int i = 0; i < binArray.Length; ++i)
        {
            binArray[i].ResetForEndOfGame();
        }
    }

    /// <summary>
    /// Re-arms the board for another drop; with animateIn false the alpha and interactable values
    /// are left as they are, which is how the cheat replay and test mode restart without a fade.
    /// </summary>
    public void NewRound(bool animateIn = true)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(cheatCoinAnimationPlayer.gameObject, false);

        dropperPositionTween.resume();
        UpdateDropState(DropButtonState.Drop);

        for (int i = 0; i < binArray.Length; ++i)
        {
            binArray[i].ResetForRound();
        }

        // Fades from alpha 0 to 1 over 0.2 seconds and enables input only once the fade has
        // finished.
        if (animateIn)
        {
            LTDescr descr = TweenHelper.TweenAlpha(canvasGroup, 0, 1, 0.2f);
            descr.setOnComplete(() => 
            {
                canvasGroup.interactable = true;
            });
        }

        // Cleared last, which is why OnCheatCoinDropped must set the flag after calling this
        // method.
        cheatedThisRound = false;
    }

    public void DropButtonPressed()
    {
        if (dropButtonState == DropButtonState.Drop)
        {
            DropBall();
        }
        else if (dropButtonState == DropButtonState.Continue)
        {
            EndRound();
        }
    }

    /// <summary>
    /// Reached when a bin reports the ball, so the ball is hidden before the result is shown.
    /// </summary>
    public void BallLandedInBin(PachinkoBin bin)
    {
        SceneToolbox.SetActive(ballObject, false);

        bin.SetLightOn(true);
        roundWin = bin.isGoodBin;

        MasterAudio.PlaySound("event_ball_in_hole");

        // The results text's completion callback, OnResultsTextComplete, decides what happens
        // after a win or a loss.
        if (!testMode)
        {
            if (roundWin)
            {
                resultsText.Play(GameText.Hardcoded("Success!"), 1f, resultsTextPosition, 200, UIResultsText.TextColor.Green);
                MasterAudio.PlaySoundAndForget("events_result_positive_02");
            }
            else
            {
                resultsText.Play(GameText.Hardcoded("Fail!"), 1f, resultsTextPosition, 200, UIResultsText.TextColor.Red);
                MasterAudio.PlaySoundAndForget("events_result_negative_01");
            }
        }
        else
        {
            NewRound(false);
        }
    }

    /// <summary>
    /// Spawns a pooled coin effect at the golden peg and awards the 5 coins at once, refreshing the
    /// top coin display.
    /// </summary>
    public void HitBonusPeg(PachinkoPeg peg)
    {
        GameObject coinObject = ObjectPool.Instantiate(coinBonusObjectPrefab);
        SceneToolbox.SetActive(coinObject, true);
        SceneToolbox.SetParent(coinObject, hitObjectParent, false);

        PachinkoBonusCoin coin = coinObject.GetComponent<PachinkoBonusCoin>();
        coin.Populate(5);
        coin.Spawn(peg.transform.position);

        GameWorld.GameState.AddCoins(5, true);
        Top.Instance.UpdateCoins();
    }
    #endregion

    #region Configuration
    /// <summary>
    /// Shows only the board for the chosen difficulty, sets up its pegs and bins, and moves its
    /// separators under binsFrontObject.
    /// </summary>
    void ConfigureForDifficulty(int difficulty)
    {
        GameObject difficultyParent;
        switch(difficulty)
        {
            case 3:
                difficultyParent = hardDifficultyParent;
                break;
            case 2:
                difficultyParent = mediumDifficultyParent;
                break;
            default:
                difficultyParent = easyDifficultyParent;
                break;
        }

        SceneToolbox.SetActive(easyDifficultyParent, (difficultyParent == easyDifficultyParent));
        SceneToolbox.SetActive(mediumDifficultyParent, (difficultyParent == mediumDifficultyParent));
        SceneToolbox.SetActive(hardDifficultyParent, (difficultyParent == hardDifficultyParent));

        // Setup pegs
        PachinkoPeg[] pegArray;
        pegArray = difficultyParent.GetComponentsInChildren<PachinkoPeg>();
        // Every peg first loses any golden mark from the previous game before the new golden pegs
        // are chosen.
        for (int i = 0; i < pegArray.Length; ++i)
        {
            pegArray[i].game = this;
            pegArray[i].isGoldenPeg = false;
            pegArray[i].Populate();
        }

        // Picks three different golden pegs by drawing random indices again until one that is not
        // yet golden comes up.
        for (int i = 0; i < 3; ++i)
        {
            while (true)
            {
                int random = Random.Range(0, pegArray.Length);
                if (!pegArray[random].isGoldenPeg) // this peg is not golden yet
                {
                    pegArray[random].isGoldenPeg = true;
                    pegArray[random].Populate();
                    break;
                }
            }
        }

        // Setup Bins
        binArray = difficultyParent.GetComponentsInChildren<PachinkoBin>();
        // Each bin is given this game as its owner and starts the game with its light off.
        for (int i = 0; i < binArray.Length; ++i)
        {
            binArray[i].game = this;
            binArray[i].Populate();
            binArray[i].SetLightOn(false);
        }

        PachinkoBinSeparator[] separatorArray = difficultyParent.GetComponentsInChildren<PachinkoBinSeparator>();
        for (int i = 0; i < separatorArray.Length; ++i)
        {
            // The world position is saved and restored so that moving the separator to a new
            // parent does not move it on screen.
            Vector3 pos = separatorArray[i].transform.position;
            SceneToolbox.SetParent(separatorArray[i].gameObject, binsFrontObject);
            separatorArray[i].transform.position = pos;
        }
    }
    #endregion

    #region Animation
    void PlayEnterAnimation()
    {
        AnimationPlayer player = GetComponentInChildren<AnimationPlayer>();
        player.Play(AnimationDirection.Forward, EnterAnimationComplete);
        MasterAudio.PlaySound("event_popup");
    }

    void EnterAnimationComplete(string clipName)
    {
        Top.Instance.ShowTutorialMessage("#tutPachinkoGame1", IntroTutorialFinished);
    }
    #endregion

    #region Private Methods
    void IntroTutorialFinished()
    {
        dropperPositionTween.resume();
        canvasGroup.interactable = true;
    }

    /// <summary>
    /// Syncs the button's interactivity, its label and the neon to the state; the cheat button and
    /// its neon are turned off in Drop and turned on in Continue only after an uncheated loss.
    /// </summary>
    void UpdateDropState(DropButtonState state)
    {
        dropButtonState = state;
        switch(state)
        {
            case DropButtonState.Drop:
                dropBallButton.interactable = true;
                dropBallText.text = GameText.Hardcoded("Drop<br>Heart");
                neon.AnimateDropNeon();

                cheatButton.interactable = false;
                neon.StopAnimatingCheatNeon();
                break;

            case DropButtonState.Disabled:
                dropBallButton.interactable = false;
                dropBallText.text = GameText.Hardcoded("Playing");
                neon.StopAnimatingDropNeon();
                break;
            
            case DropButtonState.Cheating:
                dropBallButton.interactable = false;
                dropBallText.text = GameText.Hardcoded("Cheating");
                neon.StopAnimatingDropNeon();
                break;

            case DropButtonState.Continue:
                dropBallButton.interactable = true;
                dropBallText.text = GameText.Hardcoded("Continue");

                if (!roundWin && !cheatedThisRound)
                {
                    cheatButton.interactable = true;
                    neon.AnimateCheatNeon();
                }
                break;
        }
    }

    /// <summary>
    /// Teleports the ball to the spawn point with zero velocity by making it kinematic while it
    /// moves, then hands it back to the physics.
    /// </summary>
    void DropBall()
    {
        SceneToolbox.SetActive(ballObject, true);

        Rigidbody2D rigidBody = ballObject.GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        ballObject.transform.position = ballSpawnTransform.position;
        rigidBody.isKinematic = false;

        dropperPositionTween.pause();
        UpdateDropState(DropButtonState.Disabled);

        // Counted at the drop, not at the landing, so IsGameFinished can already be true while the
        // ball is still falling.
        ballsRemaining--;
        ballsRemainingLabel.text = ballsRemaining.ToString();

        MasterAudio.PlaySound("event_drop_ball");

        // The cheat coin appears on each drop until a cheat has been used in this round.
        if (!cheatedThisRound)
        {
            SceneToolbox.SetActive(cheatCoinAnimationPlayer.gameObject, true);
            cheatCoinAnimationPlayer.Play("pachinkoCheatCoinEnter");
        }
    }

    /// <summary>
    /// Called when the results text finishes its animation.
    /// </summary>
    void OnResultsTextComplete()
    {
        if (!roundWin && !cheatedThisRound)
        {
            UpdateDropState(DropButtonState.Continue);
        }
        else
        {
            EndRound();
        }
    }

    /// <summary>
    /// Input is disabled before the 0.2-second fade-out so no press lands during it, and the
    /// callback fires only after the fade.
    /// </summary>
    void EndRound()
    {
        SceneToolbox.SetActive(resultsText.gameObject, false);

        canvasGroup.interactable = false;
        LTDescr descr = TweenHelper.TweenAlpha(canvasGroup, 1, 0, 0.2f);
        descr.setOnComplete(() => 
        {
            if (onRoundComplete != null)
            {
                onRoundComplete(roundWin);
            }
        });
    }

    /// <summary>
    /// Only a successful purchase changes anything; a failed one leaves the Continue state and its
    /// buttons as they were.
    /// </summary>
    void Cheat()
    {
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            UpdateDropState(DropButtonState.Cheating);
            cheatCoinAnimationPlayer.Play("pachinkoCheatCoinDrop", AnimationDirection.Forward, OnCheatCoinDropped);
        }
    }

    /// <summary>
    /// Refunds the ball spent on the lost drop and replays the round without a fade-in.
    /// </summary>
    void OnCheatCoinDropped(string clipName)
    {
        SceneToolbox.SetActive(cheatCoinAnimationPlayer.gameObject, false);

        ballsRemaining++;
        ballsRemainingLabel.text = ballsRemaining.ToString();

        NewRound(false);
        cheatedThisRound = true;
    }

    /// <summary>
    /// The cheat button is created once and reused by later Populate calls, so its click listener
    /// is added only once.
    /// </summary>
    void LoadObjects()
    {
        if (cheatButton == null)
        {
            GameObject button = Instantiate(cheatButtonPrefab);
            SceneToolbox.SetParent(button, cheatButtonParent);
            button.transform.localPosition = Vector3.zero;

            cheatButton = button.GetComponent<UnityEngine.UI.Button>();
            cheatButton.onClick.AddListener(Cheat);

            // Only text objects whose name contains "Coin" get the price.
            TextMeshProUGUI[] textObjects = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
            for (int i = 0; i < textObjects.Length; ++i)
            {
                if (textObjects[i].name.Contains("Coin"))
                {
                    textObjects[i].text = cheatCost.ToString();
                }
            }
        }
    }
    #endregion
}
