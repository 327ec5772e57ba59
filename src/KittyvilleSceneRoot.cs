/*
 * Drives the Kittyville scene as a state machine of screen flows. SceneLoaded sets up the
 * simulation and tutorials and enters the flow it is given. Each Flow call turns screens off and
 * disables map input, then sets up what the new flow needs. A stack of earlier flows lets
 * MoveFlowBack return without pushing again, and entering the main Kittyville flow clears that
 * stack. The first main flow runs a progression check and a flagged-tutorial check before the
 * simulation and live feed start. Tutorials and Kitty messages share one pending completion
 * callback, which runs after input and the game clock are restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic;
using DarkTonic.MasterAudio;

public class KittyvilleSceneRoot : SceneRoot
{
    /// <summary>
    /// Static, so it stays set across later loads of this scene and CheckBuggedAchievements acts at
    /// most once per run of the game.
    /// </summary>
    private static bool checkedBuggedAchievements = false;
    
    public GameSimulationController gameSimulationController;
    public KittyvilleController kittyvilleController;
    public KittyvilleInput kittyvilleInput;
    public KittyvilleBuilder kittyvilleBuilder;
    
    public KittyvilleMapOverlay mapOverlay;
    public UIKittyvilleOverlay uiKittyvilleOverlay;

    public CoupleComparisonScreen coupleComparisonScreen;
    public BuildHouseScreen buildHouseScreen;
    public BuildLocationScreen buildLocationScreen;

    public BuildingShopScreen buildingShopScreen;
    public UtilitiesShop utilityShopScreen;
    public MoveInScreen moveInScreen;
    public CharacterOverviewScreen characterOverviewScreen;
    public KittyHQScreen kittyHQScreen;
    public ShopScreen shopScreen;

    public HelpCharacterScreen helpCharacterScreen;
    public DemolishBuildingScreen demolishBuildingScreen;
    public ScheduleEventScreen scheduleEventScreen;

    public AbandonedBuildingScreen abandonedBuildingScreen;

    public ProgressionScreen progressionScreen;
    public ExpandMapScreen expandMapScreen;
    public EvictCoupleScreen evictCoupleScreen;

    public CreateCharacterFlow avatarCreationFlow;
    public QuestionBox questionBoxScreen;

    public SpriteCollection uiSpriteCollection;
    public Vector2 BuildLocation = Vector2.zero;
    public Camera uiCamera;

    /// <summary>
    /// The flow currently shown. previousScreenStack holds the flows that Flow(screenFlow) left;
    /// MoveFlowBack pops them, and entering Kittyville empties the stack.
    /// </summary>
    KittyvilleSceneFlow currentScreenFlow;
    Stack<KittyvilleSceneFlow> previousScreenStack = new Stack<KittyvilleSceneFlow>();
    /// <summary>
    /// Payload for flows that need extra data: a CharacterCouple for CoupleComparisonNewCouple, and
    /// a building key string for BuildingInShop and MoveLocation. Only the two-argument Flow
    /// replaces it, so it keeps its last value.
    /// </summary>
    private object flowObject;

    public bool BuildLocationSet;
    public IsoTools.IsoWorld isoWorld;
    
    /// <summary>
    /// True until CheckProgression finds nothing to wait for. While it is true, entering Kittyville
    /// runs CheckProgression instead of starting the simulation.
    /// </summary>
    bool checkProgressionOnKittyvilleFlow = true;

    /// <summary>
    /// Set by SceneBegin. CloudTransition waits on it, so input and the clouds timing don't start
    /// before the scene has begun.
    /// </summary>
    bool sceneBeginCalled = false;
    /// <summary>
    /// Stays false until a Kittyville flow finds no flagged tutorial messages, so each such flow
    /// shows the first flagged one and checks again next time.
    /// </summary>
    bool checkedFlaggedTutorials = false;

    public KittyvilleSceneFlow CurrentScreenFlow
    {
        get { return currentScreenFlow; }
    }

    /// <summary>
    /// Only to be used by components within the map display that need to know whether
    /// tutorials are active or not. Does NOT take into account the kitty map being open
    /// or other pop-ups that disable map input.
    /// </summary>
    public bool CanBuild
    {
        get
        {
            // buildings can be placed only if we are on the primary Kittyville screen
            return (currentScreenFlow == KittyvilleSceneFlow.Kittyville || kittyvilleBuilder.buildArea.gameObject.activeSelf) &&
                   !mapOverlay.uiLocationPopup.gameObject.activeSelf; // no tutorials or other
        }
    }

    private PlaySoundResult mapMusicSound;
    /// <summary>
    /// False when music was never started. Otherwise it reports whether the stored variation is
    /// still playing, which is false after StopMapMusic pauses it.
    /// </summary>
    public bool IsPlayingMapMusic { get { return mapMusicSound != null && mapMusicSound.ActingVariation.IsPlaying; } }
    public bool CanStopMapMusic { get; set; }
    public bool UsePauseEffect { get; private set; }

    public override void PreSceneChange()
    {
        // The overlay is deactivated first, then the controller's parameters are saved.
        SceneToolbox.SetActive(mapOverlay.gameObject, false);
        SaveSceneData();
    }

    public override void SaveSceneData()
    {
        kittyvilleController.SaveParameters();
    }

    public override bool IsLoaded()
    {
        return true;
    }

    public override void SceneLoaded(int flow)
    {
        SceneToolbox.SetActive(Top.Instance.kittyPauseButton.gameObject, true);
        gameSimulationController.Init();
        gameSimulationController.enabled = false; // this will be enabled by the screen flow
        CanStopMapMusic = false;
        
        // Unsubscribed in OnDestroy. Simulation tutorial events are routed through
        // ShowTutorialThenEnableInput.
        GameWorld.GameState.gameSimulation.SimulationTutorialEvent += OnSimulationTutorialMessage;
        uiKittyvilleOverlay.liveFeed.delayBeforeFeedUpdate = 3.0f;
        // KittyvilleSceneTutorials must sit on the same GameObject. Populate subscribes it to
        // Kitty's message actions before any flow can show a tutorial.
        KittyvilleSceneTutorials tutorials = GetComponent<KittyvilleSceneTutorials>();
        tutorials.Populate();

		// The flow arrives as an int and is cast to the enum. It runs last, so all of the setup
		// above is in place.
		Flow((KittyvilleSceneFlow)flow);
    }
    
    public override void SceneBegin()
    {
        base.SceneBegin();
        sceneBeginCalled = true;
    }

    /// <summary>
    /// Runs every frame: the live feed shrinks while the camera is dragged or pressed, and grows
    /// back as soon as neither is true.
    /// </summary>
    void Update()
    {
        // hide the kitty feed if we're dragging the camera
        if (kittyvilleInput.dragCamera.isDragging || kittyvilleInput.dragCamera.isPressed)
        {
            uiKittyvilleOverlay.liveFeed.Minimize();
        }
        else
        {
            uiKittyvilleOverlay.liveFeed.Maximize();
        }
    }
    
    public void SetKittyvilleInput( bool inputEnabled )
    {
        kittyvilleInput.SetInputEnabled(inputEnabled);
    }

    /// <summary>
    /// Common reset before each flow. Each case in Flow then turns on only what its screen needs.
    /// </summary>
    public void PreFlowChange()
    {
        TurnOffAllScreens();
        SetKittyvilleInput( false );
        uiKittyvilleOverlay.SetActiveAndInteractable(false, true);
    }

    public void Flow(KittyvilleSceneFlow screenFlow)
    {
        Flow(screenFlow, true);
    }

    /// <summary>
    /// Stores the payload first so the switch in Flow can read it; for example, Flow(MoveLocation,
    /// key) hands the building key to the build location screen.
    /// </summary>
    public void Flow(KittyvilleSceneFlow screenFlow, object flowObject)
    {
        this.flowObject = flowObject;
        Flow(screenFlow);
    }

    private void Flow(KittyvilleSceneFlow screenFlow, bool updatePreviousStack)
    {
        // Leaving SetupForKittyTowers is never recorded, so a later MoveFlowBack never lands on
        // that setup step.
        if (updatePreviousStack && currentScreenFlow != KittyvilleSceneFlow.SetupForKittyTowers)
        {
            previousScreenStack.Push(currentScreenFlow);
        }

        PreFlowChange();
        // Any flow other than Kittyville hides the live feed and stops the simulation from
        // advancing.
        if (screenFlow != KittyvilleSceneFlow.Kittyville)
        {
            uiKittyvilleOverlay.liveFeed.Hide();
            gameSimulationController.StopAdvancing();
        }
        // Set before the switch, so CanBuild and nested calls such as CheckProgression see the new
        // flow while screens populate.
        currentScreenFlow = screenFlow;

        // flow items here
        switch (screenFlow)
        {
            case KittyvilleSceneFlow.CloudsTransition:
                // The map is built with false and the overlay is populated but kept inactive.
                // CloudTransition later brings the overlay in and enters Kittyville.
                kittyvilleController.Populate(false);
                uiKittyvilleOverlay.Populate();
                uiKittyvilleOverlay.SetActiveAndInteractable(false, true);
                CheckBuggedAchievements();
                StartCoroutine(CloudTransition());
                break;

            case KittyvilleSceneFlow.Kittyville:
                kittyvilleController.Populate(true);
                Top.Instance.kittyPauseButton.Show();
                // Reaching Kittyville drops all back history, so MoveFlowBack does nothing until
                // another flow has been entered.
                ClearScreenStack();
                // On first entry, CheckProgression either moves to Progression (the flag stays
                // true) or clears the flag and calls Flow(Kittyville) again, which takes the else
                // branch. The outer call still runs the two resets after the if.
                if (checkProgressionOnKittyvilleFlow)
                {
                    CheckProgression();
                }
                else
                {
                    CanStopMapMusic = true;
                    UsePauseEffect = true;
                    gameSimulationController.enabled = true;
                    uiKittyvilleOverlay.liveFeed.Show();
                    uiKittyvilleOverlay.Populate();
                    // If flagged tutorials exist, the first one is shown and the method returns
                    // before the BuildLocationSet and movingCouple resets. The flag stays false,
                    // so the list is read again on the next Kittyville flow.
                    if (!checkedFlaggedTutorials)
                    {
                        BetterList<string> messageKeys = GameWorld.GameState.player.tutorial.GetFlaggedMessageList();
                        if (messageKeys != null && messageKeys.Count > 0)
                        {
                            ShowTutorialThenEnableInput(messageKeys[0]);
                            return;
                        }
                        checkedFlaggedTutorials = true;
                    }
                }

                BuildLocationSet = false;
                GameWorld.GameState.movingCouple = null;
                break;

            case KittyvilleSceneFlow.BuildHouse:
                buildHouseScreen.Populate();
                break;

            case KittyvilleSceneFlow.CoupleComparison:
                coupleComparisonScreen.Populate();
                break;
            case KittyvilleSceneFlow.CoupleComparisonNewCouple:
                // Needs a CharacterCouple passed through Flow(screenFlow, flowObject). Anything
                // else only logs an error, and the screens stay off.
                if (flowObject is CharacterCouple)
                {
                    coupleComparisonScreen.PopulateNewCouple(flowObject as CharacterCouple);
                }
                else
                {
                    Debug.LogError("Tried to open couple comparison for new couples without an application letter.");
                }
                break;
            case KittyvilleSceneFlow.MoveIn:
                moveInScreen.Populate();
                break;
            case KittyvilleSceneFlow.BuildLocation:
                // The camera pause effect is stopped before the build location screen shows;
                // MoveLocation does the same.
                kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StopPauseEffect();

                buildLocationScreen.Populate();
                break;
            case KittyvilleSceneFlow.Shop:
                shopScreen.Populate();
                break;
            case KittyvilleSceneFlow.CharacterOverview:
                characterOverviewScreen.Populate();
                break;
            case KittyvilleSceneFlow.CharacterOverviewWithComparison:
                characterOverviewScreen.Populate();
                // Opens the overview already comparing against GameState.otherCharacter, with the
                // comparison's back button closing the screen.
                characterOverviewScreen.MakeComparisonBackButtonCloseScreen();
                characterOverviewScreen.CompareWithCharacter(GameWorld.GameState.otherCharacter);
                break;
            case KittyvilleSceneFlow.CharacterOverviewWithCaseFile:
                characterOverviewScreen.Populate();
                characterOverviewScreen.tabControlDetailView.ChangeTab(2); //Case File
                break;
            case KittyvilleSceneFlow.SetupForKittyTowers:
                kittyvilleController.SetupMapForKittyTowersUI();
                break;
            case KittyvilleSceneFlow.KittyTowers:
                kittyHQScreen.Populate(false);
                break;
            case KittyvilleSceneFlow.KittyTowersWithBlackBook:
                kittyHQScreen.Populate(true);
                break;
            case KittyvilleSceneFlow.HelpCharacter:
                helpCharacterScreen.Populate();
                break;
            case KittyvilleSceneFlow.DemolishBuilding:
                demolishBuildingScreen.Populate();
                break;
            case KittyvilleSceneFlow.ScheduleEvent:
                scheduleEventScreen.Populate();
                break;
            case KittyvilleSceneFlow.StereotypeShop:
                shopScreen.PopulateStereotypeShop(false);
                break;
            case KittyvilleSceneFlow.StereotypeShopUnlock:
                shopScreen.PopulateStereotypeShop(true);
                break;
            case KittyvilleSceneFlow.BuildingInShop:
                {
                    // This is hackish but flow and getting POI data to the shop screen is a little complicated
                    BuildingInformation buildingInfo = new BuildingInformation();
                    // flowObject as string yields null when the payload is not a string. Only the
                    // key is filled in.
                    buildingInfo.key = flowObject as string;
                    shopScreen.PopulateBuildingPopUp(buildingInfo, null, ShopScreen.BackButtonBehaviour.BuildingPOIPopUp);
                }
                break;
            case KittyvilleSceneFlow.AbandonedBuilding:
                abandonedBuildingScreen.Populate();
                break;
            case KittyvilleSceneFlow.QuestionBox:
                questionBoxScreen.Show();
                break;
            case KittyvilleSceneFlow.Progression:
                progressionScreen.Populate();
                break;
            case KittyvilleSceneFlow.AvatarCreation:
                CanStopMapMusic = false;
                // Avatar creation and ExpandMap both pause the game clock; avatar creation also
                // clears CanStopMapMusic.
                uiKittyvilleOverlay.gameClock.SetTimePaused(true);
                avatarCreationFlow.Populate();
                break;
            case KittyvilleSceneFlow.ExpandMap:
                expandMapScreen.Populate();
                uiKittyvilleOverlay.gameClock.SetTimePaused(true);
                break;
            case KittyvilleSceneFlow.UtilitiesShop:
                shopScreen.PopulateUtilitiesShop();
                break;
            case KittyvilleSceneFlow.MoveLocation:
                kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StopPauseEffect();

                // The key and the MoveBuilding mode are written to BuildLocationScreen's static
                // fields before Populate, so the same build location screen serves for moving a
                // building.
                string moveBuildingKey = flowObject as string;
                BuildLocationScreen.specificBuildingKey = moveBuildingKey;
                BuildLocationScreen.mode = BuildLocationScreen.BuildMode.MoveBuilding;
                
                buildLocationScreen.Populate();
                break;
            case KittyvilleSceneFlow.EvictCouple:
                evictCoupleScreen.Populate(GameWorld.GameState.currentCouple);
                break;
        }
    }

    /// <summary>
    /// Pops with updatePreviousStack false, so the screen being left is not pushed; otherwise
    /// repeated back presses would bounce between two flows. An empty stack does nothing.
    /// </summary>
    public void MoveFlowBack()
    {
        if (previousScreenStack.Count > 0)
        {
            Flow(previousScreenStack.Pop(), false);
        }
    }

    public void ClearScreenStack()
    {
        previousScreenStack.Clear();
    }

    /// <summary>
    /// The first call starts "map_music_loop" through MasterAudio and keeps the result. Later calls
    /// resume that same variation if it is silent, re-enabling its updater, instead of starting a
    /// second copy.
    /// </summary>
    public void PlayMapMusic()
    {
        if (mapMusicSound == null)
        {
            mapMusicSound = MasterAudio.PlaySound("map_music_loop", 1.0f);
        }
        else if (mapMusicSound.ActingVariation.VarAudio.isPlaying == false)
        {
            mapMusicSound.ActingVariation.VarAudio.Play();
            mapMusicSound.ActingVariation.VariationUpdater.enabled = true;
        }
    }

    /// <summary>
    /// Pauses rather than stops, keeping mapMusicSound so PlayMapMusic can resume the same
    /// variation. Does nothing if music never started or is already silent.
    /// </summary>
    public void StopMapMusic()
    {
        if (mapMusicSound != null && mapMusicSound.ActingVariation.VarAudio.isPlaying)
        {
            mapMusicSound.ActingVariation.Pause();
        }
    }

    /// <summary>
    /// One pending completion callback shared by tutorials and Kitty messages. A new tutorial or
    /// message replaces any callback still waiting.
    /// </summary>
    private System.Action onTutorialOrMessageComplete;
    public void ShowTutorialThenEnableInput(string key, System.Action onTutorialComplete = null)
    {   
        onTutorialOrMessageComplete = onTutorialComplete;

        // While the clock is skipping time, the tutorial waits until skipping ends. Simulation
        // advancing is blocked at once in either case.
        if (uiKittyvilleOverlay.gameClock.isSkippingTime)
        {
            StartCoroutine(ShowTutorialWhenSkippingTimeIsDone(key));
        }
        else
        {
            DisableMapAndShowTutorial(key);
        }

        gameSimulationController.blockAdvancingForTutorial = true;
    }

    public void ShowMessage(string textKey, KittyMessageUI messageUI, Action onMessageComplete = null)
    {
        onTutorialOrMessageComplete = onMessageComplete;
        SetKittyvilleInput(false);
        uiKittyvilleOverlay.gameClock.SetTimePaused(true);
        mapOverlay.HideAll();
        Top.Instance.Kitty.ShowMessage(textKey, GameText.GetString(textKey), KittyUIHelper.GetKittyFaceForMessageKey(textKey), messageUI, ResumeControlAfterTutorialOrMessage);
    }
    
    /// <summary>
    /// yield return 0 waits one frame, so this polls isSkippingTime every frame.
    /// </summary>
    private IEnumerator ShowTutorialWhenSkippingTimeIsDone(string key)
    {
        while (uiKittyvilleOverlay.gameClock.isSkippingTime)
        {
            yield return 0;
        }

        DisableMapAndShowTutorial(key);
    }

    private void DisableMapAndShowTutorial(string key)
    {
        // When the game time's seconds are exactly zero, game time is first advanced by 3.0
        // through GameTime.Update.
        if (GameWorld.GameTime.CurrentDateTime.Second == 0)
        {
            GameWorld.GameTime.Update(3.0f);
        }
        // Map input, the clock and the map overlay are all stopped before Top shows the tutorial,
        // which calls ResumeControlAfterTutorialOrMessage when it is done.
        SetKittyvilleInput(false);
        uiKittyvilleOverlay.gameClock.SetTimePaused(true);
        mapOverlay.HideAll();
        Top.Instance.ShowTutorialMessage(key, ResumeControlAfterTutorialOrMessage);
    }

    private void ResumeControlAfterTutorialOrMessage()
    {
        // Input and the clock are restored only on the Kittyville flow; other screens keep the
        // state they set. The clock also stays paused while the social timeline is open.
        if (currentScreenFlow == KittyvilleSceneFlow.Kittyville)
        {
            kittyvilleInput.SetInputEnabled(true);
            kittyvilleController.RefreshMapIndicators();
            if (!uiKittyvilleOverlay.socialTimeline.isOpen)
            {
                uiKittyvilleOverlay.gameClock.SetTimePaused(false);
            }
        }

        if (onTutorialOrMessageComplete != null)
        {
            // The field is cleared before the call, so a callback that starts another tutorial can
            // store its own callback without it being wiped afterwards.
            Action callback = onTutorialOrMessageComplete;
            onTutorialOrMessageComplete = null;
            callback();
        }
    }
    
    /// <summary>
    /// If the player has already seen the message, the callback (if any) runs immediately, with no
    /// pause or input change.
    /// </summary>
    public void ShowTutorialIfNotSeen(string key, System.Action onTutorialComplete)
    {
        Player player = GameWorld.GameState.player;
        if (player.tutorial.HasSeenMessage(key) == false)
        {
            ShowTutorialThenEnableInput(key, onTutorialComplete);
        }
        else
        {
            if (onTutorialComplete != null)
            {
                onTutorialComplete();
            }
        }
    }

    public void CheckProgression()
    {
        Progression progression = GameWorld.GameState.player.progression;

        // True sends the player to the Progression screen and leaves the flag set. False clears
        // the flag and enters Kittyville in its normal mode.
        bool requiredWaiting = progressionScreen.CheckProgression();
        if (requiredWaiting)
        {
            Flow(KittyvilleSceneFlow.Progression);
        }
        else
        {
            checkProgressionOnKittyvilleFlow = false;
            Flow(KittyvilleSceneFlow.Kittyville);
        }
    }
    
    private void OnForcedTypePurchased()
    {
        Progression progression = GameWorld.GameState.player.progression;

        // Unsubscribes itself from the stereotype shop before returning to Kittyville, so it runs
        // once per subscription.
        shopScreen.stereotypeShop.onTypePurchased -= OnForcedTypePurchased;
        Flow(KittyvilleSceneFlow.Kittyville);
    }

    private void OnSimulationTutorialMessage(string key)
    {
        ShowTutorialThenEnableInput(key);
    }
    
    private IEnumerator CloudTransition()
    {
        mapOverlay.StartCloudsTransition();
        uiKittyvilleOverlay.Hide(true);
        // Flow can run from SceneLoaded before SceneBegin. The clouds start at once, but input and
        // the timed part wait for SceneBegin.
        while (sceneBeginCalled == false)
        {
            yield return 0;
        }
        SetKittyvilleInput( false );
        float transitionLength = mapOverlay.DoCloudsTransition();
        // The overlay starts coming in 0.75 s before the clouds finish; with a 2.0 s transition,
        // BringIn gets 1.25.
        uiKittyvilleOverlay.BringIn( transitionLength - 0.750f );

        yield return new WaitForSeconds(transitionLength);

        // This pushes CloudsTransition, but the Kittyville case clears the stack right away.
        Flow( KittyvilleSceneFlow.Kittyville );
    }

    private void TurnOffAllScreens()
    {
        uiKittyvilleOverlay.Hide();
        mapOverlay.HideAll();
        // The couple comparison screen is deactivated directly rather than through a Hide method.
        SceneToolbox.SetActive(coupleComparisonScreen.gameObject, false);
        buildHouseScreen.Hide();
        buildLocationScreen.Hide();
        moveInScreen.Hide();
        characterOverviewScreen.Hide();
        kittyHQScreen.Hide();
        buildingShopScreen.Hide();
        shopScreen.Hide();
        helpCharacterScreen.Hide();
        demolishBuildingScreen.Hide();
        scheduleEventScreen.Hide();
        abandonedBuildingScreen.Hide();
        questionBoxScreen.Hide();
        progressionScreen.Hide();
        avatarCreationFlow.Hide();
        evictCoupleScreen.Hide();
    }

    private void CheckBuggedAchievements()
    {
        if (!checkedBuggedAchievements)
        {
            // If the player has completed the game at least once and "#achievement27" is not
            // unlocked, it is unlocked. The social platform sync runs either way, once per run.
            if (GameWorld.GameState.player.gameCompletedCount > 0 && 
                !GameWorld.GameState.player.achievements.IsUnlocked("#achievement27"))
            {
                GameWorld.GameState.player.achievements.UnlockAchievement("#achievement27");
            }
            Top.Instance.achievementManager.SynchronizeWithSocialPlatform();
            checkedBuggedAchievements = true;
        }
    }

    private void OnDestroy()
    {
        // Pairs with the subscription in SceneLoaded, so the simulation stops calling into this
        // destroyed scene.
        GameWorld.GameState.gameSimulation.SimulationTutorialEvent -= OnSimulationTutorialMessage;
    }
}
