/*
 * Drives the game clock each frame from a Unity MonoBehaviour. Update first works out a speed cap.
 * The inputs are the target set through SetGameSpeed, feed posts on screen, whether any couple
 * member works this hour, fast-forward state, and whether this is the day's last hour. It then
 * eases gameSpeed toward that cap through an acceleration value. Next it advances
 * gameState.gameTime, stopping exactly at a blocking planned event or at the hour boundary. The
 * day's last hour is handed to the clock's end-of-day sequence. Hour changes come back through
 * OnGameTimeHourChanged, which resolves the simulation and can block time. Init must run before
 * Update does any work, and SimulateToTime replays time that passed while the player was away.
 */
using UnityEngine;
using System.Collections;

public class GameSimulationController : MonoBehaviour
{
    /// <summary>
    /// Speeds are game seconds per real second, because Update multiplies the speed by
    /// Time.deltaTime before advancing the clock.
    /// </summary>
    public const float DEFAULT_GAME_SPEED = 300f;
    public const float LAST_HOUR_FAST_GAME_SPEED = 750f;
    public const float FASTFORWARD_LAST_HOUR_FAST_GAME_SPEED = 1500f;

    public const float FAST_GAME_SPEED = 2000f;
    public const float FASTFORWARD_GAME_SPEED = 6000f;
    /// <summary>
    /// Each active feed post beyond the first lowers the speed by this amount while the game is not
    /// fast-forwarding.
    /// </summary>
    public const float SPEED_PENALTY_FOR_FEED_POST = 200f;

    public const float LAST_HOUR_SUPER_FAST_GAME_SPEED = FAST_GAME_SPEED;
    /// <summary>
    /// This works out to 3000.
    /// </summary>
    public const float FASTFORWARD_LAST_HOUR_SUPER_FAST_GAME_SPEED = FASTFORWARD_GAME_SPEED / 2f;

    public const float SUPER_FAST_GAME_SPEED = 9000f;
    public const float SUPER_FASTFORWARD_GAME_SPEED = 15000f;

    private GameState gameState;
    private GameSimulation simulation;

    /// <summary>
    /// gameSpeed is the eased value actually applied. targetGameSpeed is the request from
    /// SetGameSpeed, which Update clamps into a range before use.
    /// </summary>
    private float gameSpeed = 1f;
    private float targetGameSpeed = 1f;
    /// <summary>
    /// AdvanceSimulation always sets this to DEFAULT_GAME_SPEED, and StopAdvancing restores the
    /// target to it.
    /// </summary>
    private float previousGameSpeed;
    /// <summary>
    /// This is the change in speed per real second. Update adds a signed step to it each frame and
    /// resets it to 0 once the speed reaches its goal.
    /// </summary>
    private float acceleration = 1f;
    private bool advancing = false;
    public bool IsPaused = false;
    private float gameSpeedPenalty = 0;

    private System.DateTime currentDate;

    public KittyvilleController kittyvilleController;

    /// <summary>
    /// Set when a block is due while cars are moving. Update calls BlockTime once traffic has
    /// stopped.
    /// </summary>
    private bool blockTimeWhenAble = false;
    /// <summary>
    /// Read once in Init from stats. While false, any pending player event holds the clock still.
    /// </summary>
    private bool playerHasDoneFirstPanicEvent = false;
    /// <summary>
    /// Cleared on each hour change and set by CheckTutorialsForHour, so each hour's tutorial check
    /// runs once.
    /// </summary>
    private bool hasCheckedTutorialsForHour = false;
    public bool blockAdvancingForTutorial = false;
    public bool blockAdvancingForMinorEvents = false;

    private KittyvilleSceneRoot sceneRoot;

    public GameSimulation gameSimulation { get { return this.simulation; } }

    public bool isAdvancing { get { return this.advancing; } }

    public float currentGameSpeed { get { return this.gameSpeed; } }
    public float currentNormalizedGameSpeed
    {
        get
        {
            // Speeds below FAST_GAME_SPEED count as 1. Example: 6000 gives 3, and 300 gives 1.
            return Mathf.Max(this.gameSpeed, FAST_GAME_SPEED) / FAST_GAME_SPEED;
        }
    }

    /// <summary>
    /// Non-null while the two-second pause runs; during that time Update holds gameSpeed at 0.
    /// </summary>
    Coroutine pauseTimeCoroutine = null;

    /// <summary>
    /// Holds the player event count when fast-forward was last stopped, so the same events do not
    /// stop it again. It is reset each hour.
    /// </summary>
    int lastPlayerEventCount = 0;

    void Awake()
    {
        this.gameSpeed = DEFAULT_GAME_SPEED;
        this.targetGameSpeed = DEFAULT_GAME_SPEED;

        // The target becomes 0, but Update clamps the speed to at least DEFAULT_GAME_SPEED, so the
        // clock still runs at 300.
        this.SetGameSpeed(0f);
    }

    public void Init()
    {
        // Until this runs, sceneRoot is null and Update does nothing.
        this.sceneRoot = this.GetComponent<KittyvilleSceneRoot>();
        this.gameState = GameWorld.GameState;
        this.simulation = this.gameState.gameSimulation;
        this.simulation.SimulationStateChangedEvent += this.OnSimulationStateChanged;
        this.gameState.gameTime.HourChanged += this.OnGameTimeHourChanged;
        this.currentDate = this.gameState.gameTime.CurrentDateTime.Date;
        this.sceneRoot.uiKittyvilleOverlay.socialTimeline.onOpenStateChanged += this.OnPopoutOpenStateChanged;

        // The first panic event counts as done if either stat is above zero.
        this.playerHasDoneFirstPanicEvent = GameWorld.GameState.stats.GetIntStatValue(StatStrings.partnerPanicEvents) +
            GameWorld.GameState.stats.GetIntStatValue(StatStrings.partnerChatEvents) > 0;

        // simulate time between when the save happened to now - to make anything happen that should have happened while away
        if (this.gameState.kittyvilleParameters.gameTimeWhenLastVisited < this.gameState.gameTime.CurrentDateTime)
        {
            // The clock is rewound to the last visit time and replayed forward to now.
            // SimulateToTime may stop early at a blocking event, leaving the clock behind
            // startTime.
            var startTime = this.gameState.gameTime.CurrentDateTime;
            this.gameState.gameTime.SetupTimeFromBinary(this.gameState.kittyvilleParameters.gameTimeWhenLastVisited.ToBinary());
            this.SimulateToTime(startTime);
        }
    }

    void OnDestroy()
    {
        this.gameState.gameTime.HourChanged -= this.OnGameTimeHourChanged;
        this.simulation.SimulationStateChangedEvent -= this.OnSimulationStateChanged;
    }

    void Update()
    {
        if (sceneRoot != null)
        {
            // This resets every frame and is set again only on the frame that starts the first
            // panic tutorial.
            blockAdvancingForTutorial = false;
            this.gameSpeedPenalty = 0f;
            bool areFeedPostsActive = this.sceneRoot.uiKittyvilleOverlay.liveFeed.activePosts > 0;
            if (!this.isAdvancing)
            {
                if (areFeedPostsActive)
                {
                    // Example: three active posts give (3 - 1) * 200 = 400 less speed.
                    this.gameSpeedPenalty = Mathf.Max(0, this.sceneRoot.uiKittyvilleOverlay.liveFeed.activePosts - 1) * SPEED_PENALTY_FOR_FEED_POST;
                }
            }
            var specialMaxGameSpeed = FAST_GAME_SPEED;
            var specialMaxGameSpeedLastHour = LAST_HOUR_FAST_GAME_SPEED;
            bool hasWorkersThisHour = false;
            if (!this.IsPaused && GameWorld.GameState.couples.size > 0)
            {
                // The scan stops at the first character in any couple whose activity this hour is
                // work.
                for (int i = 0; i < GameWorld.GameState.couples.size; ++i)
                {
                    CharacterCouple couple = GameWorld.GameState.couples[i];
                    var schActivity = couple.character1.schedule.Today.GetScheduleActivityForHour(this.gameState.gameTime.CurrentHour);
                    // A character counts as a worker when their activity this hour is work.
                    if (schActivity.scheduleType != ScheduleActivityType.NoActivity
                        && schActivity.scheduleType == ScheduleActivityType.Work)
                    {
                        hasWorkersThisHour = true;
                        break;
                    }

                    schActivity = couple.character2.schedule.Today.GetScheduleActivityForHour(this.gameState.gameTime.CurrentHour);
                    if (schActivity.scheduleType != ScheduleActivityType.NoActivity
                        && schActivity.scheduleType == ScheduleActivityType.Work)
                    {
                        hasWorkersThisHour = true;
                        break;
                    }
                }
            }

            // While fast-forwarding, working hours raise the caps to 15000, and to 3000 for the
            // last hour. Otherwise the caps are 6000 and 1500.
            if (this.isAdvancing)
            {
                if (hasWorkersThisHour)
                {
                    specialMaxGameSpeed = SUPER_FASTFORWARD_GAME_SPEED;
                    specialMaxGameSpeedLastHour = FASTFORWARD_LAST_HOUR_FAST_GAME_SPEED * 2;
                }
                else
                {
                    specialMaxGameSpeed = FASTFORWARD_GAME_SPEED;
                    specialMaxGameSpeedLastHour = FASTFORWARD_LAST_HOUR_FAST_GAME_SPEED;
                }
            }
            else if (GameWorld.GameState.gameSimulation.playerEventList.size > 0)
            {
                // Pending player events cap normal play at 300, so the clock runs at default speed
                // while they exist.
                specialMaxGameSpeed = DEFAULT_GAME_SPEED;
            }
            else if (hasWorkersThisHour)
            {
                specialMaxGameSpeed = SUPER_FAST_GAME_SPEED;
                specialMaxGameSpeedLastHour = FAST_GAME_SPEED;
            }

            // Working hours replace the requested target, so work passes at super speed whatever
            // was requested.
            var gameSpeedToUse = this.targetGameSpeed;
            if (hasWorkersThisHour)
            {
                if (this.isAdvancing)
                {
                    gameSpeedToUse = SUPER_FASTFORWARD_GAME_SPEED;
                }
                else
                {
                    gameSpeedToUse = SUPER_FAST_GAME_SPEED;
                }
            }
            // Example: a target of 2000 with a 400 penalty gives 1600, which stays within [300,
            // 2000]. Any result below 300 is raised to 300.
            var newGameSpeed = Mathf.Clamp(gameSpeedToUse - this.gameSpeedPenalty, DEFAULT_GAME_SPEED, specialMaxGameSpeed);
            if (this.gameState.gameTime.CurrentHour == (GameTime.HOURS_PER_DAY - 1))
            {
                newGameSpeed = Mathf.Clamp(gameSpeedToUse - this.gameSpeedPenalty, DEFAULT_GAME_SPEED, specialMaxGameSpeedLastHour);
            }

            // Freezes the clock when feed posts are still showing in the day's last hour, unless
            // fast-forwarding.
            if (this.gameState.gameTime.CurrentHour == (GameTime.HOURS_PER_DAY - 1) && areFeedPostsActive && !this.isAdvancing)
            {
                this.gameSpeed = 0;
            }
            else if (this.pauseTimeCoroutine != null)
            {
                this.gameSpeed = 0;
            }
            else if (!Mathf.Approximately(this.gameSpeed, newGameSpeed))
            {
                // The speed moves by the current acceleration. The acceleration's sign follows the
                // distance to the goal, so the speed swings toward newGameSpeed and then snaps to
                // it once they are approximately equal.
                this.gameSpeed = (this.gameSpeed + (this.acceleration * Time.deltaTime));
                // keep within bounds no matter what the acceleration is
                this.gameSpeed = Mathf.Clamp(this.gameSpeed, DEFAULT_GAME_SPEED, specialMaxGameSpeed);
                if (this.gameState.gameTime.CurrentHour == (GameTime.HOURS_PER_DAY - 1))
                {
                    this.gameSpeed = Mathf.Clamp(this.gameSpeed, DEFAULT_GAME_SPEED, specialMaxGameSpeedLastHour);
                }

                // Determine how strong acceleration should be - much if this is a controlled gamestate
                // we're heading into.
                float accelerateValue = 1000f * Mathf.Sign(newGameSpeed - this.gameSpeed);
                if (accelerateValue < 0)
                {
                    // Slowing down to default speed uses the strongest braking, so the change back
                    // is close to instant.
                    if (this.targetGameSpeed == DEFAULT_GAME_SPEED)
                    {
                        accelerateValue = -100000f;
                    }
                    else
                    {
                        accelerateValue = -30000f;
                    }
                }
                else if (this.isAdvancing)
                {
                    accelerateValue = 30000f;
                }

                // The step is scaled by frame time, so easing depends on real seconds and not on
                // the frame count.
                this.acceleration += accelerateValue * Time.deltaTime;
            }
            else
            {
                this.gameSpeed = newGameSpeed;
                // Zeroing the acceleration lets the next change start from rest.
                this.acceleration = 0;
            }


            if (!this.IsPaused)
            {
                // Game time does not move while cars are moving, though the simulation update
                // below still runs.
                if (!kittyvilleController.traffic.areCarsMoving)
                {
                    if (this.blockTimeWhenAble)
                    {
                        BlockTime();
                    }
                    else
                    {
                        //get time or cap to next time event -- don't advance simulation w/ time yet
                        float timeToAdvance = float.MaxValue;
                        var nextEvent = this.gameSimulation.NextPlannedEvent;
                        // In a blocked hour, the time left is the seconds until the next planned
                        // event; otherwise it stays at float.MaxValue.
                        if (this.gameSimulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour) && nextEvent != null)
                        {
                            var diff = (nextEvent.specificDate - this.gameState.gameTime.CurrentDateTime);
                            timeToAdvance = (float)diff.TotalSeconds;
                        }
                        else if (ShouldBlockForFirstPanicEvent())
                        {
                            if(!blockAdvancingForTutorial && !GameWorld.GameState.player.tutorial.HasSeenMessage("#tutPanicEvent1"))
                            {
                                blockAdvancingForTutorial = true;
                                this.StartCoroutine(this.DoFirstPanicEventTutorialCoroutine());
                            }
                            // A zero time left makes the check below block time at once.
                            timeToAdvance = 0;
                        }

                        // cap advance time at an hour boundary before advancing game state time
                        float sAtHourEnd = (float)GameTime.SECONDS_PER_HOUR * (this.gameState.gameTime.CurrentHour + 1) - this.gameState.gameTime.Seconds;
                        float sPerFrame = Time.deltaTime * this.gameSpeed;

                        // cap to time next event
                        if ((timeToAdvance - sPerFrame) <= 0f)
                        {
                            this.gameState.gameTime.Update(timeToAdvance);
                            BlockTime();
                        }
                        else if ((sAtHourEnd - sPerFrame) <= 0f)
                        {
                            if (this.gameState.gameTime.CurrentHour == (GameTime.HOURS_PER_DAY - 1))
                            {
                                if (this.gameState.isLastDayOfWeek && !GameDebug.skipEndOfDayAndWeekBlock)
                                {
                                    this.sceneRoot.uiKittyvilleOverlay.gameClock.EndOfDaySequence(true);
                                }
                                else
                                {
                                    this.sceneRoot.uiKittyvilleOverlay.gameClock.EndOfDaySequence(false);
                                }
                            }
                            else
                            {
                                this.gameState.gameTime.StepHour();
                            }
                        }
                        else
                        {
                            this.gameState.gameTime.Update(sPerFrame);
                        }
                    }
                }

                bool shouldStopFastForwarding = false;
                var numEvents = GameWorld.GameState.gameSimulation.playerEventList.size;
                bool hasEvents = false;
                // Events are only checked again when the list has grown since the last stop.
                if (numEvents > this.lastPlayerEventCount)
                {
                    hasEvents = true;
                    for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; ++i)
                    {
                        var theEvent = GameWorld.GameState.gameSimulation.playerEventList[i];
                        var currTime = this.gameState.gameTime.CurrentDateTime;
                        // An event is active during minutes [minuteStart, minuteEnd) of the
                        // current hour.
                        if (currTime.Minute >= theEvent.minuteStart && this.gameState.gameTime.CurrentDateTime.Minute < theEvent.minuteEnd )
                        {
                            // A salesman visit stops fast-forward at once. Other events stop it
                            // only when neither involved character is travelling.
                            if (theEvent.eventType == PlayerEventType.SalesmanVisit)
                            {
                                shouldStopFastForwarding = true;
                                this.lastPlayerEventCount = numEvents;
                                break;
                            }
                            else
                            {
                                var character = this.gameState.GetCharacterByID(theEvent.clientCharacterID);
                                if (character != null && !this.kittyvilleController.traffic.IsCharacterTravelling(character) 
                                    && !this.kittyvilleController.traffic.IsCharacterTravelling(this.gameState.GetCharacterByID(theEvent.otherCharacterID)))
                                {
                                    shouldStopFastForwarding = true;
                                    this.lastPlayerEventCount = numEvents;
                                    break;
                                }
                            }
                        }
                    }
                }
                // With no couples, fast-forward always stops.
                shouldStopFastForwarding |= (this.gameState.couples.size== 0);
                if (this.isAdvancing && shouldStopFastForwarding == true)
                {
                    this.StopAdvancing();
                }
                else if (!this.isAdvancing && !shouldStopFastForwarding)
                {
                    // When neither branch applies, each frame sets the normal fast target again
                    // and resets the update score.
                    this.AdvanceSimulation();
                }

                // The simulation updates every unpaused frame, including while the clock is
                // blocked or cars are moving.
                this.simulation.UpdateSimulation(this.gameState.gameTime.CurrentDateTime);

                if (this.isAdvancing)
                {
                    this.kittyvilleController.StopMapAudio();
                }
                else
                {
                    this.kittyvilleController.StartMapAudio();
                }
            }
            else
            {
                // Pausing cancels fast-forward.
                if (this.advancing == true)
                {
                    this.StopAdvancing();
                }

                this.kittyvilleController.StopMapAudio();
            }

            // The alarm plays while paused, except during the first panic event block.
            this.kittyvilleController.PlayOrStopPanicAlarm(this.IsPaused && !ShouldBlockForFirstPanicEvent());

            // This covers the hour in which the scene starts, before any HourChanged has fired.
            if (!hasCheckedTutorialsForHour)
            {
                CheckTutorialsForHour(GameWorld.GameTime.CurrentHour);
            }
        }
    }

    private IEnumerator DoFirstPanicEventTutorialCoroutine()
    {
        // The tutorial appears half a second after the block begins.
        yield return new WaitForSeconds(0.5f);
        this.sceneRoot.ShowTutorialThenEnableInput("#tutPanicEvent1");
    }

    /// <summary>
    /// Stops fast-forward and pauses the clock UI. It then shows the first-time tutorial for an
    /// upcoming office appointment or relationship-up event, setting the client and other character
    /// first.
    /// </summary>
    private void BlockTime()
    {
        if (advancing)
        {
            StopAdvancing();
        }

        // Passing true also finds the overlay when it is inactive.
        var uiKittyvilleOverlay = this.GetComponentInChildren<UIKittyvilleOverlay>(true);
        uiKittyvilleOverlay.gameClock.SetTimePaused(true);

        // Clears the deferred block so Update does not call this again.
        blockTimeWhenAble = false;
        var nextEvent = this.gameSimulation.NextPlannedEvent;

        if (this.gameSimulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour) && nextEvent != null)
        {
            if (nextEvent.eventType == PlannedEventType.OfficeAppointment)
            {
                if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutScheduledEvent1"))
                {
                    GameWorld.GameState.client = GameWorld.GameState.GetCharacterByID(nextEvent.clientCharacterID);
                    // For appointments, the other character is the client's partner. For
                    // proposals, it is the event's other character.
                    GameWorld.GameState.otherCharacter = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
                    sceneRoot.ShowTutorialThenEnableInput("#tutScheduledEvent1");
                }
            }
            else if (nextEvent.eventType == PlannedEventType.RelationshipUp)
            {
                if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutFirstProposal1"))
                {
                    GameWorld.GameState.client = GameWorld.GameState.GetCharacterByID(nextEvent.clientCharacterID);
                    GameWorld.GameState.otherCharacter = GameWorld.GameState.GetCharacterByID(nextEvent.otherCharacterID);
                    sceneRoot.ShowTutorialThenEnableInput("#tutFirstProposal1");
                }
            }
        }
    }

    private bool ShouldBlockForFirstPanicEvent()
    {
        return this.gameState.gameSimulation.playerEventList.Count > 0 && !this.playerHasDoneFirstPanicEvent;
    }

    void OnGameTimeHourChanged(int hour)
    {
        // The previous hour is resolved before any blocking or tutorial logic for the new hour.
        this.simulation.ResolvePreviousHourAndPrepareNext();
        this.hasCheckedTutorialsForHour = false;

        if (hour == 0)
        {
            // An autosave is made only at midnight.
            SaveHelper.SaveDebugAutosave();
        }

        var nextEvent = this.gameSimulation.NextPlannedEvent;
        if (this.simulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour))
        {
            // Time blocks at the hour's start only when there is no next event or the event falls
            // on minute 0. Events later in the hour are reached through Update's time-to-event
            // cap.
            if(nextEvent == null || nextEvent.specificDate.Minute == 0)
            { 
                if (!kittyvilleController.traffic.areCarsMoving)
                {
                    BlockTime();
                }
                else
                {
                    // The block is deferred while cars move, and Update applies it once traffic
                    // stops.
                    blockTimeWhenAble = true;
                }
            }
        }

		CheckTutorialsForHour(hour);

        // The reset lets the new hour's player events stop fast-forward.
        this.lastPlayerEventCount = 0;
    }

    private void CheckTutorialsForHour(int hour)
	{
		// This is the time elapsed since the game started, and it selects which day's tutorial
		// applies.
		System.TimeSpan span = GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.gameTimeStartTime;

		// wait a day before showing deferred tutorials
		if (span.TotalHours < 24)
		{
			// On the first day, the feed tutorial shows at hour 19. The work tutorial shows at
			// hour 8, using the first couple as client and other character.
			if (hour == 19)
			{
				this.sceneRoot.ShowTutorialThenEnableInput ("#tutKittyFeed1");
			}
			else if (hour == 8 && GameWorld.GameState.couples.Count > 0)
			{
				GameWorld.GameState.client = GameWorld.GameState.couples [0].character1;
				GameWorld.GameState.otherCharacter = GameWorld.GameState.couples [0].character2;
				this.sceneRoot.ShowTutorialThenEnableInput ("#tutWork1");
			}
		}
		else if (span.TotalHours < 48)
		{
			if (hour == 0)
			{
				// On the second day, the box tutorial shows at midnight. On the third day, the
				// build tutorial shows at hour 20.
				this.sceneRoot.ShowTutorialThenEnableInput ("#tutKittyBox1");
			}
		}
		else if (span.TotalHours < 72)
		{
			if (hour == 20)
			{
				this.sceneRoot.ShowTutorialThenEnableInput ("#tutBuildPOI1");
			}
		}

		// This is set even when no tutorial showed, so Update does not call the check again this
		// hour.
		this.hasCheckedTutorialsForHour = true;
	}

    void OnSimulationStateChanged()
    {
        // The clock stops updating in real time during blocked hours.
        if (this.simulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour))
        {
            var uiKittyvilleOverlay = this.GetComponentInChildren<UIKittyvilleOverlay>();
            uiKittyvilleOverlay.gameClock.UpdateInRealTime(false);
        }
        else
        {
            var uiKittyvilleOverlay = this.GetComponentInChildren<UIKittyvilleOverlay>();
            uiKittyvilleOverlay.gameClock.UpdateInRealTime(true);
        }
    }

    public void ForceUpdateSimulation()
    {
        // This only runs while paused, because Update already updates the simulation every
        // unpaused frame.
        if (this.IsPaused)
        {
            this.gameSimulation.UpdateSimulation(this.gameState.gameTime.CurrentDateTime);
        }
    }

    public void SetGameSpeed(float newSpeed)
    {
        // Acceleration resets only when the target really changes. Repeated calls from Update with
        // the same value therefore leave the easing alone.
        if (!Mathf.Approximately(this.targetGameSpeed, newSpeed))
        {
            this.acceleration = 1f;
        }
        this.targetGameSpeed = newSpeed;
    }

    /// <summary>
    /// Traffic is reset first, then time moves hour by hour. The replay stops early at minor player
    /// events when blockAdvancingForMinorEvents is set, at a blocked hour, or at a tutorial block.
    /// Within the target hour, the clock is set exactly to the target time.
    /// </summary>
    public void SimulateToTime(System.DateTime simulationTargetTime)
    {
        this.kittyvilleController.traffic.ResetTraffic();
        System.DateTime initialTime = this.gameState.gameTime.CurrentDateTime;
        while (this.gameState.gameTime.CurrentDateTime < simulationTargetTime)
        {
            var currentTime = this.gameState.gameTime.CurrentDateTime;

            if (currentTime.Date != simulationTargetTime.Date || this.gameState.gameTime.CurrentHour != simulationTargetTime.Hour)
            {
                int blockingMinute = -1;
                if (blockAdvancingForMinorEvents && this.gameSimulation.playerEventList.Count > 0)
                {
                    for (int i = 0; i < this.gameSimulation.playerEventList.Count; ++i)
                    {
                        PlayerEvent ev = this.gameSimulation.playerEventList[i];
                        // Any event blocks once the replay has left its starting hour. In the
                        // starting hour, only events whose minuteStart is after the current minute
                        // block. Example: starting at 10:30, an event at minute 15 does not block.
                        if (this.gameState.gameTime.CurrentDateTime.Date != initialTime.Date 
                            || this.gameState.gameTime.CurrentDateTime.Hour != initialTime.Hour
                            || ev.minuteStart > this.gameState.gameTime.CurrentDateTime.Minute)
                        {
                            blockingMinute = ev.minuteStart;
                            break;
                        }
                    }
                }
                if (blockingMinute > -1)
                {
                    // Minute 0 needs no step, but the simulation is still updated.
                    if (blockingMinute > 0)
                    {
                        this.gameState.gameTime.StepMinutes(blockingMinute);
                    }
                    this.simulation.UpdateSimulation(this.gameState.gameTime.CurrentDateTime);
                    // Leaving the loop here keeps the clock short of the target time.
                    break;
                }
                
                if (this.simulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour) || this.blockAdvancingForTutorial)
                {
                    // A tutorial block uses minute 0.
                    int blockingMinute2 = 0; 
                    if (!blockAdvancingForTutorial)
                    {
                        var blockingEventForCurrHour = this.simulation.GetBlockingEvent(this.gameState.gameTime.CurrentHour);
                        if (blockingEventForCurrHour != null)
                        {
                            blockingMinute2 = blockingEventForCurrHour.specificDate.Minute;
                        }
                    }
                    this.gameState.gameTime.StepMinutes(blockingMinute2);
                    this.simulation.UpdateSimulation(this.gameState.gameTime.CurrentDateTime);
                    // The tutorial flag is cleared after use, so the next call does not stop at
                    // the same point again.
                    blockAdvancingForTutorial = false;
                    break;
                }
                else
                {
                    this.gameState.gameTime.StepHour();
                }
            }
            else
            {
                // Setting the exact target time ends the loop, since the current time no longer
                // lies before the target.
                this.gameState.gameTime.SetupTimeFromBinary(simulationTargetTime.ToBinary());
                this.simulation.UpdateSimulation(this.gameState.gameTime.CurrentDateTime);
            }
        }
    }

    public void AdvanceSimulation(bool fastForward = false)
    {
        // StopAdvancing always returns to default speed.
        this.previousGameSpeed = DEFAULT_GAME_SPEED;
        this.simulation.ResetUpdateScore();
        if (fastForward)
        {
            // Fast-forward cancels any running two-second pause.
            this.StopPauseTimeCoroutine();
            this.advancing = true;
            this.SetGameSpeed(FASTFORWARD_GAME_SPEED);
        }
        else
        {
            this.advancing = false;
            this.SetGameSpeed(FAST_GAME_SPEED);
        }
    }

    public void StopAdvancing()
    {
        // Calling this when not advancing has no effect.
        if (this.advancing)
        {
            this.SetGameSpeed(this.previousGameSpeed);
            this.advancing = false;
            this.simulation.ResetUpdateScore();
            this.sceneRoot.uiKittyvilleOverlay.gameClock.UpdateInRealTime(true);
        }
    }

    /// <summary>
    /// Only acts in a blocked hour. With a blocking event at a known building, the camera moves to
    /// that building, it becomes the current building, the client is cleared, and the scene flows
    /// to KittyTowers setup for KittyHQ or to HelpCharacter otherwise. Without an event, the social
    /// timeline's messages are shown.
    /// </summary>
    public void ShowBlockingEvent()
    {
        if (this.gameSimulation.IsSimulationBlockedAtHour(this.gameState.gameTime.CurrentHour))
        {
            this.StopPauseTimeCoroutine();
            // This uses Top.Instance's scene root, not this.sceneRoot.
            var sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
            var bEvent = this.gameSimulation.GetBlockingEvent(this.gameState.gameTime.CurrentHour);

            if (bEvent != null)
            {
                var building = this.gameState.GetBuilding(bEvent.locationKey);
                if (building != null)
                {
                    var buildingController = sceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(building);
                    sceneRoot.kittyvilleInput.dragCamera.MoveToPosition(buildingController.transform.position, 5f);
                    this.gameState.currentBuilding = building;
                    this.gameState.client = null;
                    if (building.buildingType == BuildingType.KittyHQ)
                    {
                        sceneRoot.Flow(KittyvilleSceneFlow.SetupForKittyTowers);
                    }
                    else
                    {
                        sceneRoot.Flow(KittyvilleSceneFlow.HelpCharacter);
                    }
                }
            }
            else
            {
                sceneRoot.uiKittyvilleOverlay.socialTimeline.ShowMessagesInDirectory();
            }
        }
    }

    private void OnPopoutOpenStateChanged(bool open)
    {
        // Opening or closing the popout does not change the pause while time is being skipped.
        if (!this.sceneRoot.uiKittyvilleOverlay.gameClock.isSkippingTime)
        {
            if (open)
            {
                this.sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused(true);
            }
            else
            {
                this.sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused(false);
            }
        }
    }

    public void PauseTimeThenContinue()
    {
        // Any running pause is stopped first, so only one runs at a time and the two seconds
        // restart.
        this.StopPauseTimeCoroutine();
        this.pauseTimeCoroutine = this.StartCoroutine(this.PauseTimeCoroutine());
    }

    private void StopPauseTimeCoroutine()
    {
        if (this.pauseTimeCoroutine != null)
        {
            this.StopCoroutine(this.pauseTimeCoroutine);
            this.pauseTimeCoroutine = null;
        }
    }

    private IEnumerator PauseTimeCoroutine()
    {
        yield return new WaitForSeconds(2f);
        // Clearing the field lets Update apply speeds again.
        this.pauseTimeCoroutine = null;
    }
}
