/*
 * Drives the on-screen game clock and routes pause, fast-forward, step and skip-time input to the
 * simulation controller. Update and the hour-changed event read the shared game time, and from it
 * redraw the time, date, elapsed text, hour ring, week pips and pips for later planned events.
 * SetTimePaused is the central switch. It can force a pause when the simulation is blocked, swaps
 * the main button image, drives the camera pause effect and ambient audio, and recolours the time.
 * A skip runs SkipTimeSequence, which jumps the simulation behind an overlay, then
 * EndTimeSkipCoroutine, which saves on a new day and either changes scene at week end or resumes;
 * the shared isSkippingTime flag keeps Update and SetTimePaused from restoring camera input or
 * starting pause audio mid-skip. Populate subscribes to hour changes once; OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;


public class UIGameClock : MonoBehaviour
{
    /// <summary>
    /// Controller whose pause and advance state this clock reads and drives; BlockingAlertPressed
    /// goes through sceneRoot.gameSimulationController instead.
    /// </summary>
    public GameSimulationController gameSimulationController;

    public RectTransform contentRegionRT;
    
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI amPmText;
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI elapsedText;
    public Image clockPauseImage;
    public Image clockFillImage;
    public Image clockHourRingImage;
    public RectTransform clockRT;
    public RectTransform clockBlockingPipsParentRT;
    public GameObject clockBlockingPipPrefab;
    public UIImage advanceTimeIconImage;
    public Color timeTextColor;

    public Button shopButton;
    public Image shopLockedImage;
    public GameObject shopNewGO;

    public Button eventButton;
    public UIButtonStateController playButton;
    public UIButtonStateController fastForwardButton;
    public Image playButtonIconImage;
    public Image fastForwardButtonImage;
    public Image fastForwardButtonBlockedImage;
    public Button fullscreenFastForwardStopButton;
    public UITimeSkipOverlay timeSkipOverlay;
    /// <summary>
    /// True from the start of SkipTimeSequence until EndTimeSkipCoroutine finishes; while set,
    /// Update leaves camera input alone and SetTimePaused stops the pause ambience rather than
    /// starting it.
    /// </summary>
    [HideInInspector]
    public bool isSkippingTime;

    public UILiveFeed liveFeed;

    public UIGameClockWeekPips weekPips;

    public Image mainButtonAppointmentImage;
    public Image mainButtonKittyboxImage;

    /// <summary>
    /// Width used when fast forward is unlocked; when it is locked Populate uses the small width,
    /// and RefreshPlayButtons hides both play and fast-forward buttons.
    /// </summary>
    public float contentRegionDefaultWidth = 276;
    public float contentRegionSmallWidth= 200;

    /// <summary>
    /// Guards the one-time hour-change subscription and week pip initialisation in Populate.
    /// </summary>
    bool initialised = false;
    /// <summary>
    /// Handles to playing sounds so later calls can stop, fade or replace them; null means there is
    /// nothing to stop.
    /// </summary>
    DarkTonic.MasterAudio.PlaySoundResult fastForwardSFX;
    DarkTonic.MasterAudio.PlaySoundResult endDaySFX;
    DarkTonic.MasterAudio.PlaySoundResult kittyWalkSFX;
    /// <summary>
    /// Last time drawn by UpdateTime, which compares minute, hour and day against it so the labels
    /// and fills are only rewritten on change.
    /// </summary>
    DateTime previousDisplayDateTime;
    
    /// <summary>
    /// Refreshed only inside SetTimePaused, so MainButtonPressed and BlockingAlertPressed act on
    /// the block found at the last pause toggle.
    /// </summary>
    ClockBlockingType currentBlockingType;
    LTDescr mainButtonScaleTween = null;

    KittyvilleSceneRoot sceneRoot;
    CameraEffectController cameraEffectController;

    public TextMeshProUGUI clockStatusText;

    void Awake()
    {
        sceneRoot = UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>();
        // Awake dereferences the scene root and its camera input at once, so the scene needs a
        // KittyvilleSceneRoot whose camera input carries a CameraEffectController.
        cameraEffectController = ((Component)sceneRoot.kittyvilleInput.cameraInput).GetComponent<CameraEffectController>();
    }

    /// <summary>
    /// Safe to call repeatedly: only the first call subscribes and initialises the week pips, while
    /// width, buttons and displayed time are refreshed on every call.
    /// </summary>
    public void Populate()
    {
        if (!initialised)
        {
            GameWorld.GameTime.HourChanged += OnGameTimeHourChanged;
            weekPips.Init();
            initialised = true;
        }

        if (GameWorld.GameView.fastForwardUnlocked)
        {
            contentRegionRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentRegionDefaultWidth);
        }
        else
        {
            contentRegionRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentRegionSmallWidth);
        }

        playButton.Highlight();
        UpdateButtonsForEvent(null);
        // Calls the hour handler directly so the display, and the 23:00 pulse, match the current
        // hour without waiting for the next change.
        OnGameTimeHourChanged(GameWorld.GameTime.CurrentHour);
    }

    public void MainButtonPressed()
    {
        // When a block is active the main button opens it instead of the towers flow.
        if (currentBlockingType != ClockBlockingType.None)
        {
            BlockingAlertPressed();
            return;
        }
        
        KittyTowersButtonPressed();
    }

    public void KittyTowersButtonPressed()
    {
        sceneRoot.Flow(KittyvilleSceneFlow.SetupForKittyTowers);
    }

    public void KittyShopButtonPressed()
    {
        sceneRoot.Flow(KittyvilleSceneFlow.Shop);
    }

    public void ApplicationsButtonPressed()
    {
        GameWorld.GameState.currentBuilding = null;
    }

    public void BlockingAlertPressed()
    {
        // EndOfWeek goes straight to the Weekly Update scene; every other type, None included,
        // asks the simulation controller to show its blocking event.
        ClockBlockingType blockType = currentBlockingType;

        switch (blockType)
        {
            case ClockBlockingType.EndOfWeek:
                Top.Instance.innerFlow = 0;
                Top.Instance.ChangeScene("Weekly Update", true);
                break;
            default:
                sceneRoot.gameSimulationController.ShowBlockingEvent();
                break;
        }
    }

    public void KittyboxButtonPressed()
    {
        sceneRoot.uiKittyvilleOverlay.socialTimeline.DirectoryTabButtonPressed();
    }

    public void KittyfeedButtonPressed()
    {
        sceneRoot.uiKittyvilleOverlay.socialTimeline.KittybookTabButtonPressed();
    }

    /// <summary>
    /// The paused argument is only a request: a block at the current time with no cars moving
    /// forces it to true, so a caller asking to resume can still end up paused.
    /// </summary>
    public void SetTimePaused(bool paused)
    {
        if (paused &&
            gameSimulationController.isAdvancing)
        {
            gameSimulationController.StopAdvancing();
        }

        // The status text shows only when pausing, though its text is set to PAUSED either way;
        // UpdateInRealTime replaces it for fast forward.
        SceneToolbox.SetActive(clockStatusText.gameObject, paused);
        clockStatusText.text = "PAUSED";
        
        // Cancelling first stops a second ping-pong alpha tween stacking on the same text every
        // time this runs.
        LeanTween.cancel(clockStatusText.gameObject);
        clockStatusText.alpha = 1.0f;

        LeanTween.value(clockStatusText.gameObject, 1.0f, 0.5f, 0.6f).setOnUpdate((float f) =>
           {
               clockStatusText.alpha = f;
           }).setLoopPingPong();

        // Stops any pulse on the main button's parent and resets its scale before deciding whether
        // a block should start it again.
        LeanTween.cancel(eventButton.transform.parent.gameObject, false);
        mainButtonScaleTween = null;
        eventButton.transform.parent.transform.localScale = SceneToolbox.UIVec3One();

        currentBlockingType = GameWorld.GameState.gameSimulation.GetSimulationBlockTypeAtTime(GameWorld.GameTime.CurrentDateTime);

        // While traffic is still moving the block is ignored, so time can keep running; the block
        // is checked again on the next SetTimePaused call.
        if (currentBlockingType != ClockBlockingType.None && sceneRoot.kittyvilleController.traffic.areCarsMoving == false)
        {
            paused = true;

            // Starter events or other things which should block time like results from something that takes a lot of time.
            if (currentBlockingType == ClockBlockingType.MajorEvent)
            {
                // MajorEvent shows the appointment image and EventResults the kittybox image;
                // other blocking types leave the event button as it was but still pulse it.
                UpdateButtonsForEvent(mainButtonAppointmentImage);
            }
            else if (currentBlockingType == ClockBlockingType.EventResults)
            {
                UpdateButtonsForEvent(mainButtonKittyboxImage);
            }

            eventButton.transform.parent.transform.localScale = Vector3.one;
            // Ping-pongs between scale 1 and 1.15 every 0.3 s until the next SetTimePaused cancels
            // it.
            mainButtonScaleTween = LeanTween.scale(eventButton.transform.parent.gameObject, new Vector3(1.15f, 1.15f, 1.0f), 0.3f);
            mainButtonScaleTween.setEase(LeanTweenType.linear);
            mainButtonScaleTween.setLoopPingPong();
        }
        else
        {
            UpdateButtonsForEvent(null);
        }

        // Written after the block check so a forced pause reaches the controller.
        gameSimulationController.IsPaused = paused;

        // Even with UsePauseEffect on, the camera effect is skipped in any of the listed flows.
        bool canApplyCameraPauseEffect = sceneRoot.UsePauseEffect &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.MoveIn &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.DemolishBuilding &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.KittyTowers &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.KittyTowersWithBlackBook &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.SetupForKittyTowers &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.AvatarCreation &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.Progression &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.ExpandMap;

        if (gameSimulationController.IsPaused && canApplyCameraPauseEffect)
        {
            cameraEffectController.StartPauseEffect();
        }
        else
        {
            cameraEffectController.StopPauseEffect();
        }

        // Resuming cancels a pending pause-loop start and, if the loop is audible, stops it with
        // its closing sound before map music comes back.
        if (paused == false)
        { 
            if (ambientPauseSFXCoroutine != null) {
                AutoSingletonBehaviour<CoroutineUtils>.instance.StopCoroutine(ambientPauseSFXCoroutine);
                ambientPauseSFXCoroutine = null;
            }

            if (DarkTonic.MasterAudio.MasterAudio.GrabGroup("amb_pause_loop").ActiveVoices > 0)
            {
                DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("amb_pause_loop");
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("amb_pause_loop_stop");
            }

            sceneRoot.PlayMapMusic();
        }
        else 
        {
            // When map music may stop, the pause loop starts only outside a skip and only if
            // neither the loop nor its starter coroutine is running; during a skip both are
            // stopped.
            if (sceneRoot.CanStopMapMusic) {
                sceneRoot.StopMapMusic();

                if (!isSkippingTime) {
                    if (DarkTonic.MasterAudio.MasterAudio.GrabGroup("amb_pause_loop").ActiveVoices == 0 && ambientPauseSFXCoroutine == null) {
                        ambientPauseSFXCoroutine = AutoSingletonBehaviour<CoroutineUtils>.instance.StartCoroutine(PlayPauseSFXCoroutine());
                    }
                }
                else {
                    if (ambientPauseSFXCoroutine != null)
                    {
                        AutoSingletonBehaviour<CoroutineUtils>.instance.StopCoroutine(ambientPauseSFXCoroutine);
                        ambientPauseSFXCoroutine = null;
                    }

                    DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("amb_pause_loop");
                }
            }
            else {
                // If map music must keep playing, any pause loop is stopped and map music
                // restarted even though time is paused.
                if (DarkTonic.MasterAudio.MasterAudio.GrabGroup("amb_pause_loop").ActiveVoices > 0)
                {
                    if (ambientPauseSFXCoroutine != null)
                    {
                        AutoSingletonBehaviour<CoroutineUtils>.instance.StopCoroutine(ambientPauseSFXCoroutine);
                        ambientPauseSFXCoroutine = null;
                    }

                    DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("amb_pause_loop");
                }

                sceneRoot.PlayMapMusic();
            }
        }

        if (paused)
        {
            // Paused: icon on, time in red, fast forward off and any end-of-day ping faded over
            // 0.5 s. Running: colours restored, an existing ping replayed and pips rebuilt.
            SceneToolbox.SetActive(clockPauseImage.gameObject, true);
            timeText.color = Color.red;
            amPmText.color = Color.red;
            fastForwardButton.interactable = false;

            if (endDaySFX != null) {
                AudioHelper.FadeOutAndStop(endDaySFX, 0.5f);
            }
        }
        else
        {
            SceneToolbox.SetActive(clockPauseImage.gameObject, false);
            timeText.color = timeTextColor;
            amPmText.color = timeTextColor;

            if (endDaySFX != null) {
                PlayEndOfDaySFX();
            }

            fastForwardButton.interactable = true;

            // Pips are rebuilt only when time resumes, counting from the hour after the current
            // one.
            SetupBlockingPips();
        }
    }

    public void PauseTimeButtonPressed()
    {
        // Toggles: a running clock is paused, a paused one asked to resume.
        SetTimePaused(gameSimulationController.IsPaused == false);
    }

    public void StepButton1Pressed()
    {
        // JumpSimulation leaves time paused, so each step button resumes afterwards; false keeps
        // open panels as they are.
        JumpSimulation(1.0f, false);
        SetTimePaused(false);
    }

    public void StepButton6Pressed()
    {
        JumpSimulation(6.0f, false);
        SetTimePaused(false);
    }

    public void StepButton24Pressed()
    {
        JumpSimulation(24.0f, false);
        SetTimePaused(false);
    }

    public void AdvanceSimulationButtonPressed()
    {
        // Toggles between starting fast forward and stopping it; stopping here does not return the
        // display to real time.
        if (!gameSimulationController.isAdvancing)
        {
            AdvanceSimulation();
        }
        else
        {
            gameSimulationController.StopAdvancing();
        }
    }

    public void SkipTimeButtonPressed()
    {
        // Fast forward is stopped and the display returned to real time before the skip starts.
        if (gameSimulationController.isAdvancing)
        {
            gameSimulationController.StopAdvancing();
            UpdateInRealTime(true);
        }

        RefreshPlayButtons();
        // Hours to 05:00 next morning: (23 - hour) whole hours after the current one up to midnight,
        // plus 5, plus the rest of the current hour as a fraction. At 14:20 that is
        // 9 + 5 + 40/60 = 14.67 hours, landing on 05:00.
        StartCoroutine(SkipTimeSequence(23 - GameWorld.GameTime.CurrentHour + 5 + (60 - GameWorld.GameTime.CurrentDateTime.Minute) / 60.0f, false));
    }

    public void EndOfDaySequence(bool endOfWeek)
    {
        // Same sum without the extra 5 hours, landing on midnight: at 21:30, 2 + 30/60 = 2.5
        // hours.
        StartCoroutine(SkipTimeSequence(23 - GameWorld.GameTime.CurrentHour + (60 - GameWorld.GameTime.CurrentDateTime.Minute) / 60.0f, endOfWeek));
    }
    
    IEnumerator SkipTimeSequence(float hours, bool endOfWeek)
    {
        // Holds the live feed while the skip runs; only the non-week-end ending turns it back on.
        liveFeed.updateFeed = false;

        // Cancels the end-of-day pulse from Pulse so the clock sits at normal scale under the
        // overlay.
        LeanTween.cancel(clockRT.gameObject);
        clockRT.localScale = Vector3.one;

        // Set before SetTimePaused so the pause ambience is stopped rather than started.
        isSkippingTime = true;
        SetTimePaused(true);
        yield return StartCoroutine(timeSkipOverlay.FadeInCoroutine());

        // Game time stands still while the overlay shows; both endings in EndTimeSkipCoroutine
        // restore scale 1.
        GameWorld.GameTime.timeScale = 0.0f;

        yield return new WaitForSeconds(0.5f);

        DateTime timeBefore = GameWorld.GameTime.CurrentDateTime;
        JumpSimulation(hours, true);
        DateTime timeAfter = GameWorld.GameTime.CurrentDateTime;
        // Compares dates only, so any jump past midnight counts as a new day.
        bool isNewDay = timeAfter.Date > timeBefore.Date;

        if (isNewDay)
        {
            timeSkipOverlay.SetButtonState(true);
        }

        DateTime currentDateTime = GameWorld.GameTime.CurrentDateTime;
        // DayOfWeek numbers Sunday as 0; remapping gives Monday 1 through Sunday 7 for the string
        // keys and the inspection count.
        int dayOfWeek = (int)currentDateTime.DayOfWeek;
        if (dayOfWeek == 0)
            dayOfWeek = 7;

        string dayString = GameText.GetString("#days" + dayOfWeek).ToUpperInvariant();

        if(endOfWeek)
        {
            dayString = GameText.GetString("#timeAdvanceEndOfWeek");
        }

        float volume = 1.0f;

        if (!endOfWeek)
        {
            // Volume grows through the week: Tuesday 0, Thursday 0.3, Sunday 0.75; a week-end skip
            // keeps 1.
            volume = (dayOfWeek - 2) * 0.15f;
        }
        
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_kitty_clock_start", volume: volume);
        // The group starts at zero so the fade below ramps the loop up to the chosen volume over
        // 1.5 s.
        DarkTonic.MasterAudio.MasterAudio.SetGroupVolume("ui_kitty_clock_tick_slow_loop", 0.0f);
        kittyWalkSFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_kitty_clock_tick_slow_loop", volume: volume);
        DarkTonic.MasterAudio.MasterAudio.FadeSoundGroupToVolume("ui_kitty_clock_tick_slow_loop", volume, 1.5f, null);

        // Handle kept so EndTimeSkipCoroutine can stop the eight-second fade timer if the skip
        // ends first.
        stopEndOfDayKittySFXCoroutine = StartCoroutine(StopTimeSkipKittySFX());

        timeSkipOverlay.SetMainText(dayString, string.Format("{0} {1}", ToolBox.GetNumberAsOrdinal(currentDateTime.Day), GameText.GetString("#monthsLong" + currentDateTime.Month)));
        yield return StartCoroutine(timeSkipOverlay.FadeInMainTextCoroutine(!endOfWeek));

        if (isNewDay && !endOfWeek)
        {
            if (!timeSkipOverlay.Skipped)
            {
                yield return new WaitForSeconds(0.35f);
            }

            // Monday gives 7 - 1 = 6, shown as 7 days counting tonight; Sunday gives 0 and the
            // inspection-day text instead.
            int daysUntilInspection = 7 - dayOfWeek;

            string untilInspectionText = GameText.GetString("#timeAdvanceUntilInspection");

            if (daysUntilInspection > 0)
            {
                int daysUntilInspectionPlusTonight = daysUntilInspection + 1;

                untilInspectionText = untilInspectionText.Replace("@days", string.Format("{0} {1}", daysUntilInspectionPlusTonight, daysUntilInspectionPlusTonight <= 1 ? GameText.Hardcoded("day") : GameText.Hardcoded("days")));
            }
            else
            {
                untilInspectionText = GameText.GetString("#timeAdvanceInspectionDay");
            }

            yield return StartCoroutine(timeSkipOverlay.FadeInInspectionTextCoroutine(untilInspectionText));
        }
        else
        {
            // Kitties are coming.
            string kittysComingText = GameText.GetString("#timeAdvanceEndOfWeekKitty");
            // Reached at week end and also when the jump did not cross midnight.
            yield return StartCoroutine(timeSkipOverlay.FadeInInspectionTextCoroutine(kittysComingText));
        }

        // Holds the text for a second unless the player skipped the overlay or it is week end.
        if (!timeSkipOverlay.Skipped && !endOfWeek)
        {
            yield return new WaitForSeconds(1.0f);
        }

        UpdateTime();

        TimeSpan gameTimeElapsed = GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.gameTimeStartTime;
        
        // Less than one game day since the start means the first night, so a tutorial message is
        // shown and the sequence polls every 0.1 s until it closes.
        if (gameTimeElapsed.TotalDays < 1)
        {
            Top.Instance.ShowTutorialMessage("#tutEndOfFirstDay1");

            while (Top.Instance.IsKittyMessageOpen())
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        // Started rather than yielded, so the ending runs on its own coroutine and this one
        // finishes straight away.
        StartCoroutine(EndTimeSkipCoroutine(isNewDay, endOfWeek));
    }

    IEnumerator EndTimeSkipCoroutine(bool isNewDay, bool endOfWeek)
    {
        if (isNewDay)
        {
            // Saves and waits for the overlay's input only when a new day began.
            SaveHelper.SaveGame("GameA", true);

            timeSkipOverlay.ShowContinueText();

            while(timeSkipOverlay.WaitingForInput)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        isSkippingTime = false;

        // Stops the fade timer and fades the ticking loop over 0.25 s so neither outlives the
        // skip.
        if (stopEndOfDayKittySFXCoroutine != null)
        {
            StopCoroutine(stopEndOfDayKittySFXCoroutine);
            stopEndOfDayKittySFXCoroutine = null;
        }

        if (kittyWalkSFX != null)
        {
            AudioHelper.FadeOutAndStop(kittyWalkSFX, 0.25f);
            kittyWalkSFX = null;
        }

        if (endOfWeek)
        {
            // At week end, time scale is restored and the simulation controller disabled before
            // switching to Weekly Update; the overlay and live feed are not restored here.
            GameWorld.GameTime.timeScale = 1.0f;
            gameSimulationController.enabled = false;
           
            Top.Instance.innerFlow = 0;
            Top.Instance.ChangeScene("Weekly Update", true);
        }
        else
        {
            yield return StartCoroutine(timeSkipOverlay.FadeOutTextCoroutine());

            yield return new WaitForSeconds(0.2f);

            // Recentres and rezooms the camera while the overlay still covers the map.
            sceneRoot.kittyvilleInput.zoomCamera.ZoomToOptimalSizeForMapAndAspectRatio(10000);
            sceneRoot.kittyvilleInput.dragCamera.MoveToCenterOfMap(10000, sceneRoot.kittyvilleInput.zoomCamera.maxZoomSize);

            yield return StartCoroutine(timeSkipOverlay.FadeOutCoroutine());

            GameWorld.GameTime.timeScale = 1.0f;

            // Resumes only when no kitty message is open; otherwise time stays paused.
            if (Top.Instance.IsKittyMessageOpen() == false)
            {
                SetTimePaused(false);
            }

            yield return new WaitForSeconds(0.5f);

            liveFeed.updateFeed = true;
        }
    }

    IEnumerator StopTimeSkipKittySFX()
    {
        // Started when the ticking loop begins, so the loop fades out eight seconds into the skip
        // if EndTimeSkipCoroutine has not stopped this first.
        yield return new WaitForSeconds(8.0f);

        if (kittyWalkSFX != null)
        {
            kittyWalkSFX.ActingVariation.FadeOutNow(1.0f);

        }

        // Clears its own handle so EndTimeSkipCoroutine does not try to stop a finished coroutine.
        stopEndOfDayKittySFXCoroutine = null;
    }
    
    public void PlayButtonPressed()
    {
        // The play button only shows while advancing, so pressing it returns to real time and ends
        // the fast-forward sound.
        if (gameSimulationController.isAdvancing)
        {
            gameSimulationController.StopAdvancing();
            UpdateInRealTime(true);
            StopFastForward();
        }

        RefreshPlayButtons();
    }
    
    public void FastforwardButtonPressed()
    {
        if (!gameSimulationController.isAdvancing)
        {
            // Frames the whole map before fast forward starts; Update then disables camera zoom
            // and drag.
            sceneRoot.kittyvilleInput.zoomCamera.ZoomToOptimalSizeForMapAndAspectRatio(7.5f);
            sceneRoot.kittyvilleInput.dragCamera.MoveToCenterOfMap(7.5f, sceneRoot.kittyvilleInput.zoomCamera.maxZoomSize);
            AdvanceSimulation();
        }

        RefreshPlayButtons();
    }

    void RefreshPlayButtons()
    {
        // Both buttons hide while the event button shows or fast forward is locked; otherwise one
        // shows: play while advancing, fast forward otherwise.
        if (eventButton.gameObject.activeSelf || !GameWorld.GameView.fastForwardUnlocked)
        {
            SceneToolbox.SetActive(playButton.gameObject, false);
            SceneToolbox.SetActive(fastForwardButton.gameObject, false);
        }
        else
        {
            if (gameSimulationController.isAdvancing)
            {
                SceneToolbox.SetActive(playButton.gameObject, true);
                SceneToolbox.SetActive(fastForwardButton.gameObject, false);

                // Update calls this every frame, so the isTweening checks keep the icon pulse from
                // restarting each frame and cancel it only once.
                if (!LeanTween.isTweening(playButtonIconImage.gameObject))
                {
                    playButtonIconImage.transform.localScale = Vector3.one;

                    LTDescr pulse = LeanTween.scale(playButtonIconImage.gameObject, new Vector3(1.15f, 1.15f), 0.2f);
                    pulse.setLoopPingPong();
                }
            }
            else
            {
                SceneToolbox.SetActive(playButton.gameObject, false);
                SceneToolbox.SetActive(fastForwardButton.gameObject, true);

                // Swaps in the blocked image when SetTimePaused has made fast forward
                // non-interactable.
                SceneToolbox.SetActive(fastForwardButtonImage.gameObject, fastForwardButton.interactable);
                SceneToolbox.SetActive(fastForwardButtonBlockedImage.gameObject, !fastForwardButton.interactable);

                if (LeanTween.isTweening(playButtonIconImage.gameObject))
                {
                    LeanTween.cancel(playButtonIconImage.gameObject);
                    playButtonIconImage.transform.localScale = Vector3.one;
                }
            }
        }
    }

    public void UpdateInRealTime(bool update)
    {
        // true returns to real time: icon back to fast forward, sound ended, status hidden. false
        // enters fast forward and shows FAST FORWARD when running.
        if (update)
        {
            advanceTimeIconImage.ChangeSprite("fast_forward_icon");
            StopFastForward();
            SceneToolbox.SetActive(clockStatusText.gameObject, false);
        }
        else
        {
            // Reapplies the current pause state so blocking, audio and colours match; the PAUSED
            // blink it sets is replaced below with a faster 0.3 s blink when running.
            SetTimePaused(gameSimulationController.IsPaused);

            if (gameSimulationController.IsPaused == false)
            {
                LeanTween.cancel(clockStatusText.gameObject);
                clockStatusText.alpha = 1f;

                LeanTween.value(clockStatusText.gameObject, 1.0f, 0.5f, 0.3f).setOnUpdate((float f) =>
                 {
                     clockStatusText.alpha = f;
                 }).setLoopPingPong();

                clockStatusText.text = "FAST FORWARD";
                SceneToolbox.SetActive(clockStatusText.gameObject, true);
            }
        }

        RefreshPlayButtons();
    }

    public void Pulse()
    {
        // Pulse the clock at the end of the day
        LeanTween.cancel(clockRT.gameObject);

        // Ping-pongs the clock between scale 1 and 1.1 until SkipTimeSequence cancels it.
        LTDescr pulse = LeanTween.scale(clockRT.gameObject, new Vector3(1.1f, 1.1f, 1.0f), 0.25f);
        pulse.setLoopPingPong();


        PlayEndOfDaySFX();
    }

    public void PlayEndOfDaySFX() {
        // Stops any previous ping first so only one plays; the last day of the week gets its own
        // ping.
        if (endDaySFX != null) {
            endDaySFX.ActingVariation.Stop();
        }

        if (GameWorld.GameState.isLastDayOfWeek) {
            endDaySFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_clock_end_of_week_ping");
        }
        else {
            endDaySFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_clock_end_of_day_ping");
        }
    }

    /// <summary>
    /// Simulates forward in one synchronous call and leaves time paused; callers that want time
    /// running must unpause afterwards.
    /// </summary>
    internal void JumpSimulation(float skipAheadHours, bool closeGUI = true)
    {
        if (gameSimulationController.IsPaused == false)
        {
            SetTimePaused(true);
        }

        // Score is reset before the jump, then notifications and live view updates stay off
        // through SimulateToTime and come back after it, so the two SuspendViewUpdates calls must
        // stay paired.
        gameSimulationController.gameSimulation.ResetUpdateScore();

        SuspendViewUpdates(true);

        // For example 2.5 hours from 21:30 ends at 00:00 the next day.
        DateTime endTime = GameWorld.GameTime.CurrentDateTime + TimeSpan.FromHours(skipAheadHours);
        gameSimulationController.SimulateToTime(endTime);

        SuspendViewUpdates(false);

        UpdateTimeAndDate();

        gameSimulationController.kittyvilleController.traffic.ResetTraffic();

        // Clear the feed after jumping time.
        liveFeed.ClearPosts(false);

        if (closeGUI)
        {
            // Closing passes true, the same flag AdvanceSimulation passes as false.
            CloseGUIElements(true);
        }

        gameSimulationController.kittyvilleController.RefreshMapIndicators();
    }

    private void CloseGUIElements(bool pauseClock)
    {
        UIKittyvilleOverlay overlay = GetComponentInParent<UIKittyvilleOverlay>();

        // pauseClock goes to the overlay as the second argument of SetActiveAndInteractable.
        overlay.SetActiveAndInteractable(true, pauseClock);
        overlay.socialTimeline.Close();
        sceneRoot.mapOverlay.HideLocationPopup();
        sceneRoot.mapOverlay.HideRoadPopup();
    }

    void AdvanceSimulation()
    {
        // Resume before the controller starts advancing; UpdateInRealTime(false) afterwards
        // reapplies pause state and shows the fast-forward status.
        SetTimePaused(false);

        gameSimulationController.AdvanceSimulation(true);
        UpdateTime();

        CloseGUIElements(false);

        UpdateInRealTime(false);
        advanceTimeIconImage.ChangeSprite("play_icon");

        // Stops a previous fast-forward sound so only one start sound plays.
        if (fastForwardSFX != null) {
            fastForwardSFX.ActingVariation.Stop();
            fastForwardSFX = null;
        }

        fastForwardSFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("gui_fastforward_clock_start");

        // Half a second later PlayFastForwardLoopSFX switches from the start sound to the loop.
        CoroutineUtils.AfterGameSecondsCoroutine(0.5f, PlayFastForwardLoopSFX);
    }

    void PlayFastForwardLoopSFX() {
        if (fastForwardSFX != null) {
            // Continue playing the looping sound if we're still using the same FF SFX as is set above.
            if (ToolBox.StringCompare(fastForwardSFX.ActingVariation.SoundGroupName, "gui_fastforward_clock_start")) {
                fastForwardSFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("gui_fastforward_clock_loop");
            }
        }
    }

    void StopFastForwardSFX(bool fadeOut = false) {

        if (fastForwardSFX != null) {
            // fadeOut true stops the current sound and puts the end sound in the handle; false
            // only stops it and keeps the handle.
            if (fadeOut) {
                fastForwardSFX.ActingVariation.Stop();
                fastForwardSFX = DarkTonic.MasterAudio.MasterAudio.PlaySound("gui_fastforward_clock_end");
            }
            else {
                fastForwardSFX.ActingVariation.Stop();
            }
        }
    }

    void StopFastForward() {
        // Acts only while a fast-forward sound is still playing.
        if (fastForwardSFX != null && fastForwardSFX.ActingVariation.IsPlaying) {
            StopFastForwardSFX(true);
        }
    }

    /// <summary>
    /// Non-null while a pause loop start is pending; SetTimePaused checks it so two starts cannot
    /// be queued.
    /// </summary>
    Coroutine ambientPauseSFXCoroutine = null;
    IEnumerator PlayPauseSFXCoroutine()
    {
        // Waits one fixed update, giving a quick resume in SetTimePaused the chance to stop this
        // before the loop starts; the KittyTowers flows get no loop.
        yield return new WaitForFixedUpdate();

        if (sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.KittyTowers &&
            sceneRoot.CurrentScreenFlow != KittyvilleSceneFlow.KittyTowersWithBlackBook)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("amb_pause_loop");
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("amb_pause_loop_start");
        }

        ambientPauseSFXCoroutine = null;
    }

    void SuspendViewUpdates(bool suspend)
    {
        // true silences simulation notifications and stops the social timeline and map from
        // following game time; false restores them.
        gameSimulationController.gameSimulation.SupressNotifications(suspend);

        UIKittyvilleOverlay overlay = GetComponentInParent<UIKittyvilleOverlay>();
        overlay.socialTimeline.timeline.SetUpdateInRealTime(!suspend);
        
        // Looked up on every call rather than cached.
        KittyvilleController mapController = UnityEngine.Object.FindObjectOfType<KittyvilleController>();
        mapController.UpdateWithGameTime(!suspend);
    }

    void UpdateTimeAndDate()
    {
        DateTime currentTime = GameWorld.GameTime.CurrentDateTime;

        int dayOfWeek = (int)currentTime.DayOfWeek;
        if (dayOfWeek == 0)
            dayOfWeek = 7;
        
        // This string contains no hardcoded or formatting characters as a single string so it's fine to divide up like this.
        dateText.text = string.Format("{0}, {1} {2}",
            GameText.GetString("#daysShort" + dayOfWeek),
            GameText.GetString("#months" + currentTime.Month),
            ToolBox.GetNumberAsOrdinal(currentTime.Day));

        TimeSpan gameTimeElapsed = GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.gameTimeStartTime;

        // Exactly one hour uses the singular text; from two days on whole days are shown, so 2
        // days 13 hours gives 2; otherwise whole hours, so 30 hours gives 30.
        if (gameTimeElapsed.TotalHours == 1)
        {
            elapsedText.text = GameText.GetString("#elapsedTime1");
        }
        else
        {
            if (gameTimeElapsed.TotalDays >= 2)
            {
                elapsedText.text = ((int)gameTimeElapsed.TotalDays) + " " + GameText.GetString("#elapsedTime3");
            }
            else
            {
                elapsedText.text = ((int)gameTimeElapsed.TotalHours) + " " + GameText.GetString("#elapsedTime2");
            }
        }

        // Week pips take the Monday 1 to Sunday 7 number.
        weekPips.SetCurrentDay(dayOfWeek);

        UpdateTime();
    }

    void UpdateTime()
    {
        DateTime currentTime = GameWorld.GameTime.CurrentDateTime;

        // Update calls this every frame, so labels and fills are only rewritten when minute, hour
        // or day changes.
        if ((currentTime.Minute != previousDisplayDateTime.Minute || currentTime.Hour != previousDisplayDateTime.Hour) || currentTime.Day != previousDisplayDateTime.Day)
        {
            timeText.text = DateHelper.Convert24HourToStandard(currentTime.Hour).ToString();
            amPmText.text = DateHelper.Convert24HourToAMPM(currentTime.Hour);

            // Minute fill: 15 minutes gives 0.25.
            float minuteAngle = (currentTime.Minute / 60.0f);
            clockFillImage.fillAmount = minuteAngle;

            // The hour ring shows the part of the day left: at 18:00, 6 / 24 = 0.25; at 00:00 it
            // is full.
            int hoursLeftUntilMidnight = 24 - currentTime.Hour;
            float indicatorAmount = hoursLeftUntilMidnight / 24.0f;
            clockHourRingImage.fillAmount = indicatorAmount;

            previousDisplayDateTime = currentTime;
        }
    }

    void SetupBlockingPips()
    {
        // Every pooled pip is returned first, so pips from earlier calls do not pile up.
        ObjectPool.ResetPool(clockBlockingPipPrefab);

        // Hours after the current one up to 23; events in the current hour or on other days get no
        // pip, and each hour gets at most one.
        for (int i = GameWorld.GameTime.CurrentDateTime.Hour + 1; i < 24; ++i)
        {
            PlannedEvent foundEvent = ToolBox.Find(GameWorld.GameState.plannedEvents, findEvent => findEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date && findEvent.specificDate.TimeOfDay.Hours == i);

            if (foundEvent != null)
            {
                GameObject newPip = ObjectPool.Instantiate(clockBlockingPipPrefab, clockBlockingPipsParentRT);
                SceneToolbox.SetActive(newPip, true);

                newPip.transform.localPosition = Vector3.zero;
                // 15 degrees per hour on a 24-hour dial; 18:00 gives -270 degrees.
                newPip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -(15.0f * i));
            }
        }
    }

    Coroutine stopEndOfDayKittySFXCoroutine = null;
    /// <summary>
    /// At 23:00 the clock pulses and pings; at any other hour a leftover ping is faded and
    /// released. Every call redraws the date, elapsed text and time.
    /// </summary>
    void OnGameTimeHourChanged(int hour)
    {
        if (hour == 23)
        {
            Pulse();
        }
        else if(endDaySFX != null)
        {
            AudioHelper.FadeOutAndStop(endDaySFX, 0.5f);
            endDaySFX = null;
        }

        UpdateTimeAndDate();
    }

    void UpdateButtonsForEvent(Image imageToEnable)
    {
        // null hides the event button and restores the shop and its new marker; otherwise only the
        // given image shows on the event button and the shop is locked.
        if (imageToEnable == null)
        {
            SceneToolbox.SetActive(eventButton.gameObject, false);
            shopButton.interactable = GameWorld.GameState.player.progression.shopUnlocked;
            SceneToolbox.SetActive(shopNewGO, sceneRoot.shopScreen.ShowNewIcons() && shopButton.interactable);
        }
        else
        {
            SceneToolbox.SetActive(eventButton.gameObject, true);
            SceneToolbox.SetActive(mainButtonAppointmentImage.gameObject, false);
            SceneToolbox.SetActive(mainButtonKittyboxImage.gameObject, false);
            SceneToolbox.SetActive(imageToEnable.gameObject, true);

            shopButton.interactable = false;
        }

        // The lock image follows progression in both cases, and play buttons refresh because they
        // hide while the event button shows.
        SceneToolbox.SetActive(shopLockedImage.gameObject, !GameWorld.GameState.player.progression.shopUnlocked);

        RefreshPlayButtons();
    }

    void OnDisable()
    {
        // Leaves the camera unlocked and without the fast-forward effect when the clock is
        // disabled.
        cameraEffectController.StopFastForwardEffect();

        sceneRoot.kittyvilleInput.zoomCamera.zoomEnabled = true;
        sceneRoot.kittyvilleInput.dragCamera.dragEnabled = true;
    }

    void Update()
    {
        if (gameSimulationController.isAdvancing)
        {
            // StartFastForwardEffect runs every frame; input is turned off only while the effect
            // has not begun.
            if (!cameraEffectController.isDoingFastForwardEffect)
            {
                sceneRoot.kittyvilleInput.zoomCamera.zoomEnabled = false;
                sceneRoot.kittyvilleInput.dragCamera.dragEnabled = false;
            }

            cameraEffectController.StartFastForwardEffect();
        }
        else if (!isSkippingTime)
        {
            sceneRoot.kittyvilleInput.zoomCamera.zoomEnabled = true;
            sceneRoot.kittyvilleInput.dragCamera.dragEnabled = true;
            cameraEffectController.StopFastForwardEffect();
        }

        UpdateTime();
        RefreshPlayButtons();
    }

    void OnDestroy()
    {
        // Pairs with the subscription in Populate so the static event does not keep calling a
        // destroyed clock.
        GameWorld.GameTime.HourChanged -= OnGameTimeHourChanged;
    }
}
