/*
 * Drives the town's hour-by-hour life simulation. Due events are drained from a time-sorted queue
 * up to the current game time. Each hour advance resolves leftover player events and moves the
 * hour counter on. At midnight it also ends the day, collects rent, builds new schedules and rolls
 * the weather, then plans the new hour's activities as fresh queued events. Planned events in
 * GameState are pruned and checked against schedules every hour, and with blocking inbox messages
 * they decide whether the clock is blocked. Init must run first, since nearly every member reads
 * the stored GameState.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

public class GameSimulation
{
    /// <summary>
    /// Pending simulation events, kept sorted by dateTime ascending by AddSimulationEvent so index
    /// 0 is the next one due; fsProperty makes FullSerializer save this private list.
    /// </summary>
    [fsProperty] BetterList<GameSimulationEventBase> simulationEventList = new BetterList<GameSimulationEventBase>();

    /// <summary>
    /// Player-facing events for the current hour only; entries naming a removed character are
    /// dropped, FriendsConfrontation entries are resolved, and the list is cleared in
    /// ResolvePreviousHourAndPrepareNext.
    /// </summary>
    public BetterList<PlayerEvent> playerEventList = new BetterList<PlayerEvent>();

    public delegate void HourChangedHandler(int hour);
    /// <summary>
    /// Raised at the end of every hour advance with the game clock's hour.
    /// </summary>
    public event HourChangedHandler HourChanged;

    public System.Action OnResetSimulationUpdate;

    public delegate void SimulationStateChangedHandler();
    public delegate void SocialTimelineChangedHandler();
    public event SocialTimelineChangedHandler SocialTimelineChanged;

    public event SocialTimelineChangedHandler SimulationStateChangedEvent;

    public System.DateTime lastPartnerChatTime = new System.DateTime();
    public System.DateTime lastFriendChatTime = new System.DateTime();
    public System.DateTime lastNPCLocationChatTime = new System.DateTime();

    public delegate void SimulationTutorialHandler(string tutorialKey);
    public event SimulationTutorialHandler SimulationTutorialEvent;

    /// <summary>
    /// Created together with the simulation but only set up inside Init, before the updater is
    /// built around it.
    /// </summary>
    SchedulePlanner schedulePlanner = new SchedulePlanner();
    public SchedulePlanner SchedulePlanner { get { return schedulePlanner; } }

    /// <summary>
    /// Built in Init from the planner, so it is null until Init has run.
    /// </summary>
    ScheduleUpdater scheduleUpdater;
    public ScheduleUpdater ScheduleUpdater { get { return scheduleUpdater; } }

    /// <summary>
    /// One helper instance reused for every character passed to SetupCharacterForHour.
    /// </summary>
    SetupCharacterForSimulationHour setupCharacterForSimHour = new SetupCharacterForSimulationHour();

    GameState gameState;

    /// <summary>
    /// Hour counter owned by this class: copied from the clock in Init, advanced by one per
    /// ResolvePreviousHourAndPrepareNext and wrapped from 24 back to 0 at day rollover; schedule
    /// lookups here use it rather than the clock.
    /// </summary>
    int currentHour;

    /// <summary>
    /// Dirty flags that coalesce change notifications: UpdateSimulation raises the matching event
    /// once after draining the queue and clears the flag; fsIgnore keeps them out of saves.
    /// </summary>
    [fsIgnore] public bool markSocialTimelineAsChanged = false;
    [fsIgnore] public bool markSimulationStateAsChanged = false;

    [fsIgnore] public int maxSimulationUpdateScore = 100;
    /// <summary>
    /// GetReportedEvents releases a batch once notificationScore reaches this: two 10-point events
    /// leave 20 and hold the batch, a third makes 30 and releases it.
    /// </summary>
    [fsIgnore] public int maxNotificationUpdateScore = 25;

    /// <summary>
    /// Both scores grow by the same amounts, but simulationUpdateScore is cleared only by
    /// ResetUpdateScore while notificationScore is cleared when GetReportedEvents hands out a
    /// batch, so the two can diverge.
    /// </summary>
    int simulationUpdateScore = 0;
    int notificationScore = 0;
    /// <summary>
    /// While true, GetReportedEvents returns empty dictionaries and scores and counts keep
    /// accumulating.
    /// </summary>
    bool suspendNotifications = false;

    /// <summary>
    /// Restarted at 0 by StartNewDay.
    /// </summary>
    public int partnerChatsToday = 0;

    public int SimulationUpdateScore { get { return simulationUpdateScore; } }

    /// <summary>
    /// Scratch lists reused by SetupActivitiesForHour and cleared at its start; they carry nothing
    /// from one hour to the next.
    /// </summary>
    BetterList<GameSimulationActivityBaseEvent> simulationEventListForHour = new BetterList<GameSimulationActivityBaseEvent>();
    BetterList<Character> charactersToProcessList = new BetterList<Character>();
    BetterList<Character> charactersToPrioritiseList = new BetterList<Character>();

    /// <summary>
    /// When the last job advert event was queued; starting at MinValue makes the first
    /// PostNewJobAdIfNeeded gap check pass at once, and serializing it keeps advert spacing across
    /// save and load.
    /// </summary>
    [fsProperty] System.DateTime lastTimeJobAdvertScheduled = System.DateTime.MinValue;

    /// <summary>
    /// Per-type report counts since the last released batch; filled by IncrementUpdateScore and
    /// emptied by GetReportedEvents.
    /// </summary>
    Dictionary<SimulationEventType, int> simulationEventsReported = new Dictionary<SimulationEventType, int>();

    /// <summary>
    /// Head of the sorted queue, or null when empty; UpdateSimulation re-reads it every loop so
    /// events queued during processing are seen.
    /// </summary>
    public GameSimulationEventBase NextSimulationEvent
    {
        get
        {
            if (simulationEventList.size > 0)
                return simulationEventList[0];
            return null;
        }
    }

    /// <summary>
    /// Finds the planned event with the smallest non-negative gap in seconds from the current game
    /// time; past events give a negative gap and fail the comparison. Example: events at 10:00 and
    /// 15:00 with the clock at 12:00 give gaps of -7200 and 10800, so the 15:00 event wins.
    /// </summary>
    public PlannedEvent NextPlannedEvent
    {
        get
        {
            if (gameState.plannedEvents.size > 0)
            {
                int closestEventId = 0;
                // Starting the best range at int.MaxValue seconds lets any event up to about 68
                // years ahead replace it.
                float closestRange = int.MaxValue;

                for (int i = 0; i < gameState.plannedEvents.size; i++)
                {
                    System.TimeSpan timeDiff = gameState.plannedEvents[i].specificDate - gameState.gameTime.CurrentDateTime;
                    if (timeDiff.TotalSeconds < closestRange && timeDiff.TotalSeconds >= 0)
                    {
                        closestEventId = i;
                        closestRange = (float)timeDiff.TotalSeconds;
                    }
                }

                return gameState.plannedEvents[closestEventId];
            }
            return null;
        }
    }

    /// <summary>
    /// Stores the GameState and syncs currentHour to the clock. It sets the planner up before the
    /// updater that wraps it is constructed, and subscribes to new application letters so they feed
    /// the scores. Last, it prunes past planned events and cancels planned events that no longer
    /// match schedules.
    /// </summary>
    public void Init(GameState gameState)
    {
        this.gameState = gameState;
        currentHour = gameState.gameTime.CurrentHour;
        schedulePlanner.Setup();
        scheduleUpdater = new ScheduleUpdater(schedulePlanner);
        lastNPCLocationChatTime = gameState.gameTime.CurrentDateTime;

        gameState.letterInbox.onNewApplicationReceived += OnNewApplicationReceived;

        ValidatePlannedEvents();
    }

    public void ClearEventHandlers()
    {
        HourChanged = null;
        SocialTimelineChanged = null;
        SimulationStateChangedEvent = null;
        OnResetSimulationUpdate = null;
        SimulationTutorialEvent = null;
    }

    /// <summary>
    /// Inserts before the first event with a strictly later dateTime, or appends if none, keeping
    /// the queue sorted. Because the test is strict, a new event sharing a time with queued ones
    /// goes after them: adding B at 10:15 to [A 10:15, C 10:30] gives [A, B, C], so equal-time
    /// events run in insertion order.
    /// </summary>
    public void AddSimulationEvent(GameSimulationEventBase simulationEvent)
    {
        int insertPosition = -1;
        for (int i = 0; i < simulationEventList.size; i++)
        {
            if (simulationEvent.dateTime < simulationEventList[i].dateTime)
            {
                insertPosition = i;
                break;
            }
        }

        if (insertPosition > -1)
            simulationEventList.Insert(insertPosition, simulationEvent);
        else
            simulationEventList.Add(simulationEvent);
    }

    /// <summary>
    /// Counts queued events whose day of month and hour equal the game clock's.
    /// </summary>
    public int GetSimulationEventCountForCurrentHour()
    {
        int count = 0;
        for (int i = 0; i < simulationEventList.size; i++)
        {
            if (simulationEventList[i].dateTime.Day == gameState.gameTime.CurrentDateTime.Day &&
                simulationEventList[i].dateTime.Hour == gameState.gameTime.CurrentHour)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Walks the queue backwards so RemoveAt does not shift unvisited entries. Only events at the
    /// clock's current day of month and hour are examined. A solo event matches on its characterID,
    /// an interaction event on either participant, and a shared event on owner or invitee. Any
    /// other event type is kept.
    /// </summary>
    public void RemoveActivitySimulationEventsForCharacterForHour(Character character, int hour)
    {
        for (int i = simulationEventList.size - 1; i >= 0; i--)
        {
            if (simulationEventList[i].dateTime.Day == gameState.gameTime.CurrentDateTime.Day &&
                simulationEventList[i].dateTime.Hour == gameState.gameTime.CurrentHour)
            {
                bool removeEvent = false;
                if (simulationEventList[i] is GameSimulationSoloActivityEvent)
                {
                    GameSimulationSoloActivityEvent soloEvent = simulationEventList[i] as GameSimulationSoloActivityEvent;
                    if (soloEvent.characterID == character.GetCharacterID())
                        removeEvent = true;
                }
                else if (simulationEventList[i] is GameSimulationInteractionActivityEvent)
                {
                    GameSimulationInteractionActivityEvent interactEvent = simulationEventList[i] as GameSimulationInteractionActivityEvent;
                    if (interactEvent.characterID == character.GetCharacterID() ||
                        interactEvent.otherCharacterID == character.GetCharacterID())
                        removeEvent = true;
                }
                else if (simulationEventList[i] is GameSimulationSharedActivityEvent)
                {
                    GameSimulationSharedActivityEvent sharedEvent = simulationEventList[i] as GameSimulationSharedActivityEvent;
                    if (sharedEvent.characterID == character.GetCharacterID() ||
                        sharedEvent.invitedCharacterID == character.GetCharacterID())
                        removeEvent = true;
                }

                if (removeEvent)
                    simulationEventList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Strips the character from shared activities from the current hour via their schedule. It
    /// then removes every player event where they are client or other party, iterating backwards so
    /// removals do not skip entries. The optional full update re-plans every schedule after the
    /// removal.
    /// </summary>
    public void RemoveCharacterFromSimulation(Character character, bool updateAllCharacterSchedules)
    {
        character.schedule.RemoveSharedActivities(character, currentHour);

        for (int i = playerEventList.size - 1; i >= 0; i--)
        {
            if (playerEventList[i].clientCharacterID == character.GetCharacterID() ||
                playerEventList[i].otherCharacterID == character.GetCharacterID())
                playerEventList.RemoveAt(i);
        }

        if (updateAllCharacterSchedules)
            scheduleUpdater.FullUpdateForAllCharacters();
    }

    /// <summary>
    /// Only the second removal requests the full schedule update, so all characters are re-planned
    /// once, after both partners are gone.
    /// </summary>
    public void RemoveCoupleFromSimulation(CharacterCouple couple)
    {
        RemoveCharacterFromSimulation(couple.character1, false);
        RemoveCharacterFromSimulation(couple.character2, true);
    }

    /// <summary>
    /// Processes every queued event due at or before dateTime in time order. HandleEvent removes
    /// each one before processing it, so the loop advances even if processing queues more events.
    /// An event queued for an already passed time is handled in this same call. Change
    /// notifications fire afterwards, at most once each per call.
    /// </summary>
    public void UpdateSimulation(System.DateTime dateTime)
    {
        while (NextSimulationEvent != null && dateTime >= NextSimulationEvent.dateTime)
            HandleEvent(NextSimulationEvent);

        if (markSocialTimelineAsChanged)
        {
            if (SocialTimelineChanged != null)
                SocialTimelineChanged();
            markSocialTimelineAsChanged = false;
        }

        if (markSimulationStateAsChanged)
        {
            if (SimulationStateChangedEvent != null)
                SimulationStateChangedEvent();

            markSimulationStateAsChanged = false;
        }
    }

    /// <summary>
    /// A planned event on the same date and hour blocks from its own minute onward: an event at
    /// 14:30 gives MajorEvent for queries from 14:30 to 14:59 but not for 14:10. Planned events
    /// take precedence; otherwise a blocking inbox message gives EventResults.
    /// </summary>
    public ClockBlockingType GetSimulationBlockTypeAtTime(System.DateTime dateTime)
    {
        for (int i = 0; i < gameState.plannedEvents.size; i++)
        {
            PlannedEvent plannedEvent = gameState.plannedEvents[i];
            if (plannedEvent.specificDate.Date == dateTime.Date && plannedEvent.specificDate.Hour == dateTime.Hour)
            {
                if (dateTime.Minute >= plannedEvent.specificDate.Minute)
                {
                    return ClockBlockingType.MajorEvent;
                }
            }
        }

        if (gameState.privateMessageInbox.DoesInboxContainBlockingMessage())
            return ClockBlockingType.EventResults;

        return ClockBlockingType.None;
    }

    /// <summary>
    /// Passing minute 60 makes every planned event in that hour count, since no event minute
    /// exceeds 59, so the whole hour is blocked if any planned event falls in it today.
    /// </summary>
    public bool IsSimulationBlockedAtHour(int hour)
    {
        return IsSimulationBlockedAtTime(hour, 60);
    }

    /// <summary>
    /// Unlike GetSimulationBlockTypeAtTime, the date is the game clock's current date and only hour
    /// and minute come from the caller; a blocking inbox message blocks every hour.
    /// </summary>
    public bool IsSimulationBlockedAtTime(int hour, int minute)
    {
        for (int plannedEventIndex = 0; plannedEventIndex < gameState.plannedEvents.size; plannedEventIndex++)
        {
            PlannedEvent plannedEvent = gameState.plannedEvents[plannedEventIndex];

            if (plannedEvent.specificDate.Date == gameState.gameTime.CurrentDateTime.Date &&
                plannedEvent.specificDate.Hour == hour)
            {
                if (minute >= plannedEvent.specificDate.Minute)
                {
                    return true;
                }
            }
        }

        if (gameState.privateMessageInbox.DoesInboxContainBlockingMessage())
            return true;

        return false;
    }

    /// <summary>
    /// Gets the event that would prevent other activities for the specified hour
    /// </summary>
    /// <param name="hour"></param>
    /// <returns></returns>
    public PlannedEvent GetBlockingEvent(int hour)
    {
        // Minutes are not compared here: the earliest planned event within that hour today is
        // returned even if its minute has not yet been reached, and null when the hour has none.
        PlannedEvent blockingEvent = null;

        for (int plannedEventIndex = 0; plannedEventIndex < gameState.plannedEvents.size; plannedEventIndex++)
        {
            PlannedEvent plannedEvent = gameState.plannedEvents[plannedEventIndex];
            if (plannedEvent.specificDate.Date == gameState.gameTime.CurrentDateTime.Date &&
                plannedEvent.specificDate.Hour == hour)
            {
                if (blockingEvent == null || plannedEvent.specificDate < blockingEvent.specificDate)
                    blockingEvent = plannedEvent;
            }
        }

        return blockingEvent;
    }

    /// <summary>
    /// Subscribed in Init; each received application letter adds its spreadsheet points and counts
    /// one NewApplicationLetter report.
    /// </summary>
    void OnNewApplicationReceived()
    {
        IncrementUpdateScore(GetUpdateScore("#sa_NewApplicationLetter"), SimulationEventType.NewApplicationLetter);
    }

    /// <summary>
    /// Reads the Points column for the key in the simulation_advance table; a missing or empty
    /// value scores 0, while a non-numeric value makes Convert.ToInt32 throw a FormatException.
    /// </summary>
    public static int GetUpdateScore(string key)
    {
        SpreadsheetTable spreadsheet = SpreadsheetDatabase.Instance.GetTable("simulation_advance");
        string scoreString = spreadsheet.GetValue(key, "Points");
        int scoreAmount = 0;
        if (!string.IsNullOrEmpty(scoreString))
            scoreAmount = System.Convert.ToInt32(scoreString);

        return scoreAmount;
    }

    /// <summary>
    /// Records one report of this type, creating its counter at 0 on first sight, then adds the
    /// amount to both scores; a zero amount still counts the report.
    /// </summary>
    public void IncrementUpdateScore(int amount, SimulationEventType eventType)
    {
        if (!simulationEventsReported.ContainsKey(eventType))
            simulationEventsReported.Add(eventType, 0);
        simulationEventsReported[eventType] = simulationEventsReported[eventType] + 1;
        IncrementUpdateScore(amount);
    }

    /// <summary>
    /// Adds to both scores without recording a type, so such points can release a batch that
    /// carries no counts.
    /// </summary>
    public void IncrementUpdateScore(int amount)
    {
        simulationUpdateScore += amount;
        notificationScore += amount;
    }

    /// <summary>
    /// Hands out a copy of the per-type counts, then clears counts and notificationScore. This
    /// happens only when not suspended and the score has reached the threshold or forcePurgeEvents
    /// is set; forcing does not override suspension. Otherwise a new empty dictionary is returned
    /// and accumulation continues.
    /// </summary>
    public Dictionary<SimulationEventType, int> GetReportedEvents(bool forcePurgeEvents = false)
    {
        if (!suspendNotifications)
        {
            if (notificationScore >= maxNotificationUpdateScore || forcePurgeEvents)
            {
                // The copy is taken before Clear so the returned dictionary keeps its counts.
                Dictionary<SimulationEventType, int> eventsToReport = new Dictionary<SimulationEventType, int>(simulationEventsReported);
                simulationEventsReported.Clear();
                notificationScore = 0;
                return eventsToReport;
            }
        }
        return new Dictionary<SimulationEventType, int>();
    }

    public void ResetUpdateScore()
    {
        simulationUpdateScore = 0;
    }

    /// <summary>
    /// Due events are drained first, then leftover friend confrontations are resolved, player
    /// events cleared and the hour advanced. Past hour 23 the day is ended before rent and the new
    /// day start. Hour 0 is set before StartNewDay, so the job-advert check there tests opening
    /// hours at hour 0. HourChanged reports the game clock's hour, not currentHour.
    /// </summary>
    public void ResolvePreviousHourAndPrepareNext()
    {
        UpdateSimulation(gameState.gameTime.CurrentDateTime);

        for (int playerEventIndex = 0; playerEventIndex < playerEventList.Count; playerEventIndex++)
        {
            // Any FriendsConfrontation still listed when the hour ends turns the two friends into
            // enemies and puts an enemies-through-inaction message in the first friend's thread.
            if (playerEventList[playerEventIndex].eventType == PlayerEventType.FriendsConfrontation)
            {
                CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
                Character friend1 = gameState.GetCharacterByID(playerEventList[playerEventIndex].clientCharacterID);
                Character friend2 = gameState.GetCharacterByID(playerEventList[playerEventIndex].otherCharacterID);

                relationshipUpdater.MakeEnemies(gameState, friend1, friend2, gameState.gameTime.CurrentDateTime, ActivityHelper.characterScoring);

                FriendNegativeMessage friendNegativeMessage = new FriendNegativeMessage();
                friendNegativeMessage.CreateEnemiesThroughInaction(friend1, friend2, gameState.gameTime.CurrentDateTime);
                PrivateMessageThread friend1Thread = gameState.privateMessageInbox.GetThreadForCharacter(friend1.GetCharacterID());
                gameState.privateMessageInbox.AddMessageToThread(friend1Thread, friendNegativeMessage);
            }
        }

        // Nothing from this hour's player events survives; SetupForNewHour may add a salesman
        // visit afresh.
        playerEventList.Clear();

        SimulationDebug.EndOfHour(currentHour);
        currentHour++;
        if (currentHour > 23)
        {
            // GetUpdateScore is read once per score, so both grow by the #sa_NewDay points without
            // recording a report type.
            simulationUpdateScore += GetUpdateScore("#sa_NewDay");
            notificationScore += GetUpdateScore("#sa_NewDay");
            EndCurrentDay();
            currentHour = 0;
            CollectRent();
            StartNewDay();
        }

        SetupForNewHour();

        if (HourChanged != null)
            HourChanged(gameState.gameTime.CurrentHour);
    }

    /// <summary>
    /// Runs GameState's own rollover and resets the weekly salesman flag on Mondays. It then
    /// applies per-character daily resets, builds new schedules with planned activities, may post a
    /// job advert and rolls the day's weather; the partner chat count restarts at 0.
    /// </summary>
    void StartNewDay()
    {
        gameState.StartNewDay();

        if (gameState.gameTime.CurrentDateTime.DayOfWeek == System.DayOfWeek.Monday)
            gameState.salesmanVisitedThisWeek = false;

        PrepareCharactersForNewDay();
        SetupCharactersForNewDay();
        PostNewJobAdIfNeeded();
        SetupWeatherForDay();

        SimulationDebug.StartNewDay();
        RelationshipDebug.SortRelationshipTimes();

        partnerChatsToday = 0;
    }

    /// <summary>
    /// Runs after every hour advance. Planned events are validated first, so the blocking checks
    /// below see only live ones. The hour's activities are then turned into queued events, before
    /// the salesman, adverts and place-of-interest posts are considered.
    /// </summary>
    void SetupForNewHour()
    {
        ValidatePlannedEvents();
        SetupActivitiesForHour();

        //Schedule the salesman visit once a week on his visit day, after 8am, when nothing else blocks the hour.
        if (gameState.salesmanVisitedThisWeek == false && gameState.salesmanVisitDay == DateHelper.DayOfWeekAsInt(gameState.gameTime.CurrentDateTime))
        {
            if (gameState.metSalesman)
            {
                if (IsSimulationBlockedAtHour(gameState.gameTime.CurrentDateTime.Hour) == false)
                {
                    // Hour greater than 8 allows the visit from 9 onward. If any check fails,
                    // including loveJuiceCount of 9 or more, salesmanVisitedThisWeek stays false
                    // and later hours of the visit day try again.
                    if (gameState.gameTime.CurrentDateTime.Hour > 8)
                    {
                        if (gameState.player.loveJuiceCount < 9)
                        {
                            // The visit covers minutes 0 to 59 at kittyTowers and names no
                            // characters, both ids being 0.
                            PlayerEvent newEvent = new PlayerEvent();
                            newEvent.clientCharacterID = 0;
                            newEvent.otherCharacterID = 0;
                            newEvent.minuteStart = 0;
                            newEvent.minuteEnd = 59;
                            newEvent.eventType = PlayerEventType.SalesmanVisit;
                            newEvent.location = LocationHelper.kittyTowers;
                            playerEventList.Add(newEvent);

                            gameState.salesmanVisitedThisWeek = true;
                        }
                    }
                }
            }
        }


        PostNewJobAdIfNeeded();

        // Once 24 game hours have passed since the last place-of-interest post, each hour gets a
        // coin-flip chance to queue one; the timestamp moves only when a post is actually queued,
        // so a failed flip or missing location retries next hour.
        if ((gameState.gameTime.CurrentDateTime - gameState.lastTimePlaceOfInterestPostedStatus).TotalHours >= 24.0f)
        {
            bool postStatusToday = ToolBox.RandomBool();
            if (postStatusToday)
            {
                string locationKey = LocationHelper.GetRandomActivityLocationInTown(false, false);
                if (!string.IsNullOrEmpty(locationKey))
                {
                    // The post is queued 0 to 55 minutes after the current game time.
                    float randomMinutes = Random.Range(0, 55.0f);
                    System.DateTime statusDate = gameState.gameTime.CurrentDateTime + System.TimeSpan.FromMinutes(randomMinutes);

                    GameSimulationPOIPostStatusEvent newEvent = new GameSimulationPOIPostStatusEvent();
                    newEvent.dateTime = statusDate;
                    newEvent.locationKey = locationKey;
                    AddSimulationEvent(newEvent);
                    gameState.lastTimePlaceOfInterestPostedStatus = gameState.gameTime.CurrentDateTime;
                }
            }
        }

        gameState.privateMessageInbox.UpdateFutureMessages();
    }

    /// <summary>
    /// The first couple ever is detected by a zero totalCouplesMovedIn stat, and any later couple
    /// arriving after hour 20 (from 21 on) counts as a late move-in. Both schedules are set up, the
    /// couple gets a full update, neighbours are notified, and SimulationStateChangedEvent fires at
    /// once rather than through the dirty flag.
    /// </summary>
    public void NewCoupleAddedToWorld(CharacterCouple couple)
    {
        int totalCouples = gameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);
        bool isFirstCouple = totalCouples == 0;
        bool lateMoveIn = !isFirstCouple && gameState.gameTime.CurrentHour > 20;
        //NOTE: Need to setup the character schedules as if it were the new day as we will soon be starting a new day.
        schedulePlanner.SetupScheduleForCharacter(couple.character1, isFirstCouple, lateMoveIn);
        schedulePlanner.SetupScheduleForCharacter(couple.character2, isFirstCouple, lateMoveIn);
        scheduleUpdater.FullUpdateForCouple(couple);
        PostAboutCoupleMovingIn(couple);

        if (SimulationStateChangedEvent != null)
            SimulationStateChangedEvent();
    }

    /// <summary>
    /// The new couple's home is taken from character1, and every other couple whose house has
    /// Neighbour proximity to it is collected. Nothing is posted when the new couple has no house.
    /// </summary>
    void PostAboutCoupleMovingIn(CharacterCouple couple)
    {
        BetterList<CharacterCouple> neighbours = new BetterList<CharacterCouple>();
        Building myHome = LocationHelper.GetHouseBuildingForCharacter(couple.character1);

        if (myHome != null)
        {
            //identify the couples that are next door neighbours
            for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
            {
                CharacterCouple theirCouple = gameState.couples[coupleIndex];

                //make sure this isn't our couple
                if (theirCouple != couple)
                {
                    Building neighboursHouse = LocationHelper.GetHouseBuildingForCharacter(theirCouple.character1);
                    BuildingProximity neighboursHouseProximity = myHome.GetProxmityData(neighboursHouse);

                    if (neighboursHouseProximity != null)
                    {
                        if (neighboursHouseProximity.proximityType == BuildingProximityType.Neighbour)
                        {
                            neighbours.Add(theirCouple);
                        }
                    }
                }
            }

            //for each neighbouring couple, pick one and create a new event to deliver the post about the new couple moving in
            for (int neighbourIndex = 0; neighbourIndex < neighbours.size; neighbourIndex++)
            {
                CharacterCouple neighbourCouple = neighbours[neighbourIndex];
                // Character1 is the default poster; the random swap below gives each partner about
                // even odds of being the one who posts.
                Character neighbourCharacter1 = neighbourCouple.character1;
                Character neighbourCharacter2 = neighbourCouple.character2;

                //pick one
                if (Random.value > 0.5f)
                {
                    neighbourCharacter1 = neighbourCouple.character2;
                    neighbourCharacter2 = neighbourCouple.character1;
                }

                //create the in game event
                float delay = Random.Range(5.0f, 10.0f);
                // Each neighbouring couple's post gets its own delay of 5 to 10 minutes after the
                // current game time.
                System.DateTime dateTime = gameState.gameTime.CurrentDateTime + System.TimeSpan.FromMinutes(delay);

                GameSimulationNewNeighboursEvent gameSimPost = new GameSimulationNewNeighboursEvent(dateTime, neighbourCharacter1.GetCharacterID(), couple.character1.GetCharacterID(), couple.character2.GetCharacterID());
                AddSimulationEvent(gameSimPost);
            }
        }
    }

    /// <summary>
    /// Raises the tutorial event only for a non-empty key the player has not seen; this method does
    /// not mark it seen, so repeated calls raise it again until the tutorial state records it.
    /// </summary>
    public void SendTutorialMessage(string tutorialKey)
    {
        if (!string.IsNullOrEmpty(tutorialKey))
        {
            if (!gameState.player.tutorial.HasSeenMessage(tutorialKey))
            {
                if (SimulationTutorialEvent != null)
                    SimulationTutorialEvent(tutorialKey);
            }
        }
    }

    /// <summary>
    /// Removal comes before processing so ProcessEvent can queue new events and UpdateSimulation's
    /// loop never sees the same event twice.
    /// </summary>
    void HandleEvent(GameSimulationEventBase simulationEvent)
    {
        simulationEventList.Remove(simulationEvent);
        simulationEvent.ProcessEvent(gameState);
    }

    /// <summary>
    /// The minimum gap between adverts shrinks as the town grows: 0 to 1 active locations give 2
    /// days, 2 to 3 give 1 day, 4 to 5 give 12 hours, more give about 8 hours (0.33 days). With 4
    /// locations and the last ad 10 hours ago, 10/24 ≈ 0.42 days is under 0.5, so nothing is
    /// queued.
    /// </summary>
    void PostNewJobAdIfNeeded()
    {
        System.TimeSpan timeSinceJobAd = gameState.gameTime.CurrentDateTime - lastTimeJobAdvertScheduled;
        int activeLocations = LocationHelper.GetNumberOfActivityLocationsInTown(false, true);
        float numDaysBetweenAds = 3.0f;
        if (activeLocations <= 1)
            numDaysBetweenAds = 2.0f;
        else if (activeLocations <= 3)
            numDaysBetweenAds = 1.0f;
        else if (activeLocations <= 5)
            numDaysBetweenAds = 0.5f;
        else
            numDaysBetweenAds = 0.33f;

        if (timeSinceJobAd.TotalDays >= numDaysBetweenAds || GameDebug.debugJobInterviews)
        {
            // An advert needs a recruitment center on the map that is open at currentHour. The
            // event is queued 1 to 55 minutes ahead, and the timestamp advances only if
            // CreateNewJobToBeOffered succeeds, so a failure retries next hour.
            if (gameState.map.GetBuilding(LocationHelper.recruitmentCenter) != null && LocationHelper.IsLocationOpen(LocationHelper.recruitmentCenter, currentHour))
            {
                System.DateTime scheduledTime, currentTime = gameState.gameTime.CurrentDateTime;
                scheduledTime = currentTime.AddMinutes(Random.Range(1.0f, 55.0f));

                GameSimulationPostJobAdEvent simulationEvent = new GameSimulationPostJobAdEvent();
                simulationEvent.dateTime = scheduledTime;
                if (simulationEvent.CreateNewJobToBeOffered())
                {
                    gameState.gameSimulation.AddSimulationEvent(simulationEvent);
                    lastTimeJobAdvertScheduled = gameState.gameTime.CurrentDateTime;
                }
            }
        }
    }

    /// <summary>
    /// Builds the hour's activity events in stages. Characters starting a new activity are
    /// collected, shuffled and offered neighbour get-togethers, and schedules are refreshed.
    /// Couples are then validated and set up, oldest latest partner chat first. The resulting
    /// characters get events, priority characters first, and the events are time-sorted and queued.
    /// </summary>
    void SetupActivitiesForHour()
    {
        simulationEventListForHour.Clear();
        charactersToProcessList.Clear();
        charactersToPrioritiseList.Clear();

        //Find which characters, if any, are starting a new activity this hour.

        //Step 1: We need to setup couple activities
        for (int i = 0; i < gameState.couples.size; i++)
        {
            // Only characters whose schedule starts a new activity this hour enter neighbour
            // matching, and their activity tracking is reset for the new activity.
            if (gameState.couples[i].character1.schedule.Today.IsStartingNewActivityAtHour(currentHour))
            {
                gameState.couples[i].character1.State.currentActivityTracking.Reset();
                charactersToProcessList.Add(gameState.couples[i].character1);
            }

            if (gameState.couples[i].character2.schedule.Today.IsStartingNewActivityAtHour(currentHour))
            {
                gameState.couples[i].character2.State.currentActivityTracking.Reset();
                charactersToProcessList.Add(gameState.couples[i].character2);
            }
        }

        //Shuffle so we have a random order to our characters for evaluation.
        charactersToProcessList.Shuffle();

        for (int charIndex = 0; charIndex < charactersToProcessList.size; charIndex++)
        {
            LookToDoActivityWithNeighbour(charactersToProcessList[charIndex], charactersToProcessList);
        }

        // Neighbour pairing may have rewritten schedules, so locations are recomputed and every
        // schedule fully updated before validation reads them.
        schedulePlanner.UpdateSchedulingLocations(currentHour);
        scheduleUpdater.FullUpdateForAllCharacters();

        //We did some work to allow neighbours to interact so we clear our list before process it again
        charactersToProcessList.Clear();

        //Order the couples by how long ago they last chatted with their partner
        BetterList<CharacterCouple> orderedCouples = new BetterList<CharacterCouple>();

        for (int i = 0; i < gameState.couples.size; i++)
        {
            orderedCouples.Add(gameState.couples[i]);
        }

        // A couple's last chat is the later of the partners' two timestamps, and couples with the
        // older value sort first: a couple that last chatted on Monday is handled before one that
        // chatted on Wednesday. Equal values are ordered by a coin flip.
        orderedCouples.Sort(delegate (CharacterCouple left, CharacterCouple right)
        {
            System.DateTime leftLastTimeChatted = left.character1.Relationships.PartnerRelationship.lastPartnerChatEventDateTime;
            if (left.character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime > leftLastTimeChatted)
                leftLastTimeChatted = left.character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime;

            System.DateTime rightLastTimeChatted = right.character1.Relationships.PartnerRelationship.lastPartnerChatEventDateTime;
            if (right.character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime > rightLastTimeChatted)
                rightLastTimeChatted = right.character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime;

            if (leftLastTimeChatted < rightLastTimeChatted)
                return -1;
            if (leftLastTimeChatted > rightLastTimeChatted)
                return 1;
            if (Random.value > 0.5f)
                return -1;
            return 1;
        });

        for (int i = 0; i < orderedCouples.size; i++)
        {
            //Step1: Identify which character should be validated first.

            Character leastRelatedCharacter = orderedCouples[i].character1;
            Character otherCharacter = orderedCouples[i].character2;
            // Within a couple the partner with the earlier lastPartnerChatEventDateTime goes
            // first; on equal times character1 goes first.
            if (orderedCouples[i].character1.Relationships.PartnerRelationship.lastPartnerChatEventDateTime >
                orderedCouples[i].character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime)
            {
                leastRelatedCharacter = orderedCouples[i].character2;
                otherCharacter = orderedCouples[i].character1;
            }

            //Step 2: Validate that it is ok for the Character to be doing their current activity.
            ValidateActivityForHour(leastRelatedCharacter);
            ValidateActivityForHour(otherCharacter);
        }

        // This second pass starts only after every couple has been validated, so setup sees all
        // cancellations made by validation.
        for (int i = 0; i < orderedCouples.size; i++)
        {
            //Step1: Identify which character should be validated first.

            Character leastRelatedCharacter = orderedCouples[i].character1;
            Character otherCharacter = orderedCouples[i].character2;
            if (orderedCouples[i].character1.Relationships.PartnerRelationship.lastPartnerChatEventDateTime >
                orderedCouples[i].character2.Relationships.PartnerRelationship.lastPartnerChatEventDateTime)
            {
                leastRelatedCharacter = orderedCouples[i].character2;
                otherCharacter = orderedCouples[i].character1;
            }

            // The shared list is handed to the setup step, and the loop below consumes whatever it
            // holds afterwards.
            SetupCharacterForHour(leastRelatedCharacter, charactersToProcessList);
            SetupCharacterForHour(otherCharacter, charactersToProcessList);
        }

        // Shuffling varies, hour to hour, the order in which non-priority characters claim
        // interaction partners.
        charactersToProcessList.Shuffle();

        //step 1: remove the priority characters
        for (int charIndex = charactersToProcessList.size - 1; charIndex >= 0; charIndex--)
        {
            //does this character need to be prioritised
            Character character = charactersToProcessList[charIndex];
            // A character is prioritised when they are in the first couple and must discuss a bad
            // habit, or when their partner's lastChangedAppearanceStyle is anything but None.
            bool prioritise = false;
            if (InterestOccupationHelper.IsCharacterInFirstCoupleAndNeedsToDiscussBadHabit(gameState, character))
                prioritise = true;
            else
            {
                Character partner = gameState.GetCharacterByID(character.Relationships.partnerID);
                if (partner.Appearance.lastChangedAppearanceStyle != AppearanceStyle.None)
                    prioritise = true;
            }

            // Prioritised characters are moved out here and later each inserted at index 0, so
            // they lead the list in reverse of the order they were collected.
            if (prioritise)
            {
                charactersToPrioritiseList.Add(character);
                charactersToProcessList.RemoveAt(charIndex);
            }
        }

        //insert the priority characters
        for (int charIndex = 0; charIndex < charactersToPrioritiseList.size; charIndex++)
        {
            //make sure they are first in the list
            charactersToProcessList.Insert(0, charactersToPrioritiseList[charIndex]);
        }

        //Loop through our live characters and created simulation events that define their interactions with other characters this hour.
        while (charactersToProcessList.size > 0)
        {
            // Each call removes this head character and any partner it picks, so the list shrinks
            // every pass and the loop ends.
            Character character = charactersToProcessList[0];
            GameSimulationActivityBaseEvent simulationEvent = CreateSimulationEventForCharacter(character, charactersToProcessList);
            if (simulationEvent != null)
                simulationEventListForHour.Add(simulationEvent);
        }

        //We want to make sure that any simulation events are in order for the hour.
        simulationEventListForHour.Sort(delegate (GameSimulationActivityBaseEvent a, GameSimulationActivityBaseEvent b)
        {
            if (a.dateTime < b.dateTime)
                return -1;
            if (a.dateTime > b.dateTime)
                return 1;
            return 0;
        });

        //Add the hours activities to the simulation list
        for (int i = 0; i < simulationEventListForHour.size; i++)
        {
            AddSimulationEvent(simulationEventListForHour[i]);
        }
    }

    /// <summary>
    /// Only freshly started activities other than Work, Other, Invalid and PlannedEvent are
    /// checked. A solo activity may turn into worrying, which ends the check. A solo chore may be
    /// skipped and replaced, and what remains must pass the location and advice checks. An activity
    /// with other characters is only checked when the character is in an affair. A failed activity
    /// is cancelled for its owner and every other participant, and each schedule is updated.
    /// </summary>
    void ValidateActivityForHour(Character character)
    {
        ScheduleActivity scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(currentHour);

        if (scheduleActivity.scheduleType != ScheduleActivityType.Work &&
            scheduleActivity.scheduleType != ScheduleActivityType.Other &&
            scheduleActivity.scheduleType != ScheduleActivityType.Invalid &&
            scheduleActivity.scheduleType != ScheduleActivityType.PlannedEvent &&
            character.schedule.Today.IsStartingNewActivityAtHour(currentHour))
        {
            bool validActivity = true;
            if (scheduleActivity.otherCharacterIDs.size == 0)
            {
                // After a conversion to worrying the schedule is updated and the method returns,
                // so the converted activity is not checked against location or advice.
                if (schedulePlanner.ConvertActivityToWorryingIfNeeded(character, character.schedule.Today, character.schedule.Today.GetScheduleActivityForHour(currentHour)))
                {
                    scheduleUpdater.UpdateDayForCharacter(0, character);
                    return;
                }

                //Chores depend on our simulated willingness - some characters skip their chores
                if (scheduleActivity.scheduleType == ScheduleActivityType.Chores)
                {
                    bool doChore = DoChoreActivity(character);

                    if (doChore == false)
                    {
                        //cancel the chore
                        character.schedule.Today.CancelActivity(scheduleActivity);

                        scheduleUpdater.UpdateDayForCharacter(0, character);
                        scheduleUpdater.UpdateDayForCharacter(1, character);

                        // The hour's activity is re-read after cancelling, so the location and
                        // advice checks below apply to the replacement rather than the cancelled
                        // chore.
                        scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(currentHour);
                    }
                }

                validActivity = GameSimulationActivityValidator.ValidateActivityLocation(character, scheduleActivity);

                if (validActivity)
                    validActivity = GameSimulationActivityValidator.ValidateActivityAdvice(character, scheduleActivity);
            }
            else if (character.Relationships.affairID != 0)
            {
                validActivity = GameSimulationActivityValidator.ValidatePlannedActivityBetweenAffairPartners(character, scheduleActivity);
            }

            if (!validActivity)
            {
                // The owner can differ from the character being validated, so cancellation starts
                // at eventOwnerID and then spreads to each listed other character.
                Character owner = gameState.GetCharacterByID(scheduleActivity.eventOwnerID);
                owner.schedule.Today.CancelActivity(scheduleActivity);
                scheduleUpdater.UpdateDayForCharacter(0, owner);
                scheduleUpdater.UpdateDayForCharacter(1, owner);

                for (int characterIndex = 0; characterIndex < scheduleActivity.otherCharacterIDs.Count; characterIndex++)
                {
                    Character otherCharacter = gameState.GetCharacterByID(scheduleActivity.otherCharacterIDs[characterIndex]);
                    otherCharacter.schedule.Today.CancelActivity(scheduleActivity);
                    scheduleUpdater.UpdateDayForCharacter(0, otherCharacter);
                    scheduleUpdater.UpdateDayForCharacter(1, otherCharacter);
                }
            }
        }
    }

    /// <summary>
    /// Delegates to the shared setup helper with this class's currentHour, then writes the
    /// resulting activity to the simulation debug log.
    /// </summary>
    void SetupCharacterForHour(Character character, BetterList<Character> charactersToProcessList)
    {
        setupCharacterForSimHour.Setup(gameState, character, currentHour, charactersToProcessList);

        SimulationDebug.WriteCharacterActivityForHour(character, currentHour);
    }

    /// <summary>
    /// Tries to swap a home activity for time with a neighbour. Both characters must be starting a
    /// non-immutable home activity that is not Interest, Eating or Invalid, and a chore under
    /// chores advice is left alone. Houses must be Neighbours and GetNumberOfHoursWithCharacter
    /// must report 0. Then both activities are cancelled and a joint one is planned. If the planner
    /// leaves the hour empty, both originals are removed and re-added; otherwise the search stops
    /// at that first match.
    /// </summary>
    void LookToDoActivityWithNeighbour(Character character, BetterList<Character> charactersToProcessList)
    {
        ScheduleActivity scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(currentHour);
        if (scheduleActivity.IsLocationAtHome() &&
            character.schedule.Today.IsStartingNewActivityAtHour(currentHour) &&
            !ScheduleHelper.IsImmutableActivity(scheduleActivity, character.schedule.Today) &&
            scheduleActivity.scheduleType != ScheduleActivityType.Interest &&
            scheduleActivity.scheduleType != ScheduleActivityType.Eating &&
            scheduleActivity.scheduleType != ScheduleActivityType.Invalid)
        {
            if (scheduleActivity.scheduleType == ScheduleActivityType.Chores)
                if (character.State.adviceTracking.HasAdviceType(AdviceCategory.Chores))
                    return;

            for (int otherCharacterIndex = 0; otherCharacterIndex < charactersToProcessList.size; otherCharacterIndex++)
            {
                Character otherCharacter = charactersToProcessList[otherCharacterIndex];

                //Make sure both characters are starting a new task
                if (otherCharacter.schedule.Today.IsStartingNewActivityAtHour(currentHour))
                {
                    ScheduleActivity otherScheduleActivity = otherCharacter.schedule.Today.GetScheduleActivityForHour(currentHour);

                    if (LocationHelper.IsLocationOwnHouse(otherCharacter, otherScheduleActivity.location) &&
                        !ScheduleHelper.IsImmutableActivity(otherScheduleActivity, otherCharacter.schedule.Today) &&
                        otherScheduleActivity.scheduleType != ScheduleActivityType.Interest &&
                        otherScheduleActivity.scheduleType != ScheduleActivityType.Eating &&
                        otherScheduleActivity.scheduleType != ScheduleActivityType.Invalid)
                    {
                        if (otherScheduleActivity.scheduleType == ScheduleActivityType.Chores)
                            if (otherCharacter.State.adviceTracking.HasAdviceType(AdviceCategory.Chores))
                                continue;

                        //Neighbour characters have an at home activity so that they can spend time with each other
                        BuildingProximity proximityData = LocationHelper.GetProximityDataForCharactersHouses(character, otherCharacter);
                        if (proximityData != null)
                        {
                            if (proximityData.proximityType == BuildingProximityType.Neighbour)
                            {
                                if (character.schedule.Today.GetNumberOfHoursWithCharacter(otherCharacter.GetCharacterID(), currentHour) == 0)
                                {
                                    //we no longer need our current scheduled activity. Cancel it to make room for the replacement
                                    character.schedule.Today.CancelActivity(scheduleActivity);
                                    otherCharacter.schedule.Today.CancelActivity(otherScheduleActivity);

                                    schedulePlanner.PlanActivityForHourWithNeighbour(character, character.schedule.Today, currentHour, otherCharacter);

                                    if (character.schedule.Today.IsScheduleEmptyAtHour(currentHour))
                                    {
                                        //nothing was planned, so remove both original schedules and re-add them
                                        character.schedule.Today.RemoveActivity(scheduleActivity);
                                        character.schedule.Today.AddActivity(scheduleActivity);

                                        otherCharacter.schedule.Today.RemoveActivity(otherScheduleActivity);
                                        otherCharacter.schedule.Today.AddActivity(otherScheduleActivity);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds at most one event for the character and removes the character and any chosen partner
    /// from the pending list; Work gives nothing. A partner comes from a planned shared activity, a
    /// random eligible person at the same away location, or a free partner at home. Shared
    /// activities give an event only on their last hour and interactions can be suppressed. An
    /// unpaired character gets a solo event on an activity's last hour.
    /// </summary>
    GameSimulationActivityBaseEvent CreateSimulationEventForCharacter(Character character, BetterList<Character> charactersToProcessList)
    {
        // Removing first guarantees the caller's loop shrinks the list even when null is returned.
        charactersToProcessList.Remove(character);
        ScheduleActivity scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(currentHour);
        if (scheduleActivity.scheduleType == ScheduleActivityType.Work)
            return null;


        GameSimulationActivityBaseEvent simulationEvent = null;
        //Find an interactive character to make interaction simulation events with (not all characters want to)
        Character chosenOtherCharacter = null;
        bool sharedEvent = false;

        if (CheckCharacterIsAbleToInteract(character, scheduleActivity))
        {
            //Get possible "planned" interaction
            if (scheduleActivity.otherCharacterIDs.size > 0)
            {
                // Only the first listed participant is considered, and only if they live in town;
                // otherwise no partner is chosen and sharedEvent stays false.
                if (gameState.DoesCharacterLiveInTown(scheduleActivity.otherCharacterIDs[0]))
                {
                    chosenOtherCharacter = gameState.GetCharacterByID(scheduleActivity.otherCharacterIDs[0]);
                    sharedEvent = true;
                }
            }
            else if (!scheduleActivity.IsLocationAtHome())
            {
                //Get possible "Serendipity" interaction i.e. a random interaction happens due to partying together
                BetterList<Character> possibleSerendipitousCharacters = new BetterList<Character>();
                for (int charIndex = 0; charIndex < charactersToProcessList.size; charIndex++)
                {
                    Character otherCharacter = charactersToProcessList[charIndex];
                    ScheduleActivity otherActivity = otherCharacter.schedule.Today.GetScheduleActivityForHour(currentHour);
                    if (ToolBox.StringCompare(otherActivity.location, scheduleActivity.location) &&
                        otherActivity.eventOwnerID == otherCharacter.GetCharacterID() && //don't spend time with a non-character
                        otherActivity.otherCharacterIDs.size == 0 && //Only get random interactions with people with nothing else to do
                        CheckCharactersCanInteract(character, otherCharacter, otherActivity)) //Make sure this can actually happen!
                    {
                        CharacterRelationship relationship = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
                        // Eligible only with no established relationship or as friends at a
                        // non-zero level; a friend at level 0 or an enemy is skipped.
                        if (relationship.relationshipType == CharacterRelationshipType.NotEstablished ||
                            (relationship.relationshipType == CharacterRelationshipType.Friend && relationship.level != 0))
                        {
                            possibleSerendipitousCharacters.Add(charactersToProcessList[charIndex]);
                        }
                    }
                }

                if (possibleSerendipitousCharacters.size > 0)
                {
                    // Unity's integer Random.Range excludes the upper bound, so the index stays
                    // within the list.
                    int random = Random.Range(0, possibleSerendipitousCharacters.size);
                    chosenOtherCharacter = possibleSerendipitousCharacters[random];
                }
            }
            else
            {
                //If we're at home, check whether our partner is also at home with nothing else to do - in which case we interact with them.
                Character partner = gameState.GetCharacterByID(character.Relationships.partnerID);
                ScheduleActivity partnerActivity = partner.schedule.Today.GetScheduleActivityForHour(currentHour);
                // The partner must still be waiting in the list, so a partner already handled this
                // hour is not paired again.
                if (charactersToProcessList.Contains(partner) &&
                    partnerActivity.IsLocationAtHome() &&
                    partnerActivity.otherCharacterIDs.size == 0 &&
                    CheckCharactersCanInteract(character, partner, partnerActivity))
                {
                    chosenOtherCharacter = partner;
                }
            }
        }

        if (chosenOtherCharacter != null)
        {
            if (sharedEvent)
            {
                //check to see if this is the last hour we are sharing this activity (there could be multiple shared hours)
                if (character.schedule.Today.IsLastHourOfCurrentActivity(currentHour))
                {
                    bool createSocialPost = true;

                    //don't create a social post when it's a confrontation between friends who decided to get together
                    //the confrontation gets shown to the player, so a social post seems counter-productive
                    CharacterRelationship characterRelationship = character.Relationships.GetRelationshipWithCharacter(chosenOtherCharacter.GetCharacterID());
                    if (characterRelationship.relationshipType == CharacterRelationshipType.Friend)
                    {
                        // A planned event at this hour for either friend suppresses the post; the
                        // character is checked first, then the other friend.
                        PlannedEvent plannedEvent = gameState.GetPlannedEventForCharacter(character.GetCharacterID(), currentHour);
                        if (plannedEvent == null)
                            plannedEvent = gameState.GetPlannedEventForCharacter(chosenOtherCharacter.GetCharacterID(), currentHour);
                        if (plannedEvent != null)
                            createSocialPost = false;
                    }

                    if (createSocialPost)
                    {
                        GameSimulationSharedActivityEvent sharedActivityEvent = new GameSimulationSharedActivityEvent();
                        simulationEvent = sharedActivityEvent;

                        //determine which character is the original and who is being invited
                        sharedActivityEvent.invitedCharacterID = chosenOtherCharacter.GetCharacterID();
                    }
                }
            }
            else
            {
                //check for a chores activity
                bool createInteractionPost = true;
                // A chore cancelled for this hour suppresses the interaction post.
                ScheduleActivity chosenCharacterActivity = character.schedule.Today.GetCancelledScheduleActivityForHour(currentHour, true);
                if (chosenCharacterActivity != null)
                {
                    if (chosenCharacterActivity.scheduleType == ScheduleActivityType.Chores)
                    {
                        createInteractionPost = false;
                    }
                }

                // Until kittyBoxUnlocked, a pairing with the partner gives no post when either
                // loveScore exceeds 10: scores of 12 and 3 suppress it, 10 and 10 do not.
                if (!gameState.player.progression.kittyBoxUnlocked)
                {
                    if (chosenOtherCharacter.GetCharacterID() == character.Relationships.partnerID)
                    {
                        if (character.Relationships.loveScore > 10 || chosenOtherCharacter.Relationships.loveScore > 10)
                        {
                            createInteractionPost = false;
                        }
                    }
                }

                if (createInteractionPost)
                {
                    //Setup a simulation event between the characters so they can say hi to each other and see what they are doing with their lifes
                    GameSimulationInteractionActivityEvent interactionEvent = new GameSimulationInteractionActivityEvent();
                    simulationEvent = interactionEvent;
                    interactionEvent.otherCharacterID = chosenOtherCharacter.GetCharacterID();

                    //if the activity is the same, they don't judge each other.
                    ScheduleActivity chosenActivity = chosenOtherCharacter.schedule.Today.GetScheduleActivityForHour(currentHour);
                    // Judging is on only when the other character is not at work, is not the
                    // character's partner, and the two activities differ.
                    interactionEvent.bothCharactersShouldJudge = (chosenActivity.scheduleType != ScheduleActivityType.Work && chosenOtherCharacter.GetCharacterID() != character.Relationships.partnerID) && !ActivityHelper.AreActivitiesTheSame(scheduleActivity, chosenActivity);
                }
            }
            //remove our chosen character from the list so they don't get made into an event they aren't deserved off
            charactersToProcessList.Remove(chosenOtherCharacter);
        }

        // For a character continuing an activity, a leftover judgement is cleared when
        // GetCharacterByID finds the character recorded in it.
        if (!character.schedule.Today.IsStartingNewActivityAtHour(currentHour))
        {
            if (character.State.currentActivityTracking.characterInteraction.HasAnyJudgement())
            {
                //determine if the other character is still available
                Character otherCharacter = gameState.GetCharacterByID(character.State.currentActivityTracking.characterInteraction.characterID);
                if (otherCharacter != null)
                {
                    character.State.currentActivityTracking.characterInteraction.Reset();
                }
            }
        }

        // The same clearing applies to a continuing chosen character, except when the recorded
        // interaction is with this character, so an ongoing interaction between the pair is kept.
        if (chosenOtherCharacter != null)
        {
            if (!chosenOtherCharacter.schedule.Today.IsStartingNewActivityAtHour(currentHour))
            {
                if (chosenOtherCharacter.State.currentActivityTracking.characterInteraction.HasAnyJudgement())
                {
                    //determine if the other character is still available
                    Character otherCharacter = gameState.GetCharacterByID(chosenOtherCharacter.State.currentActivityTracking.characterInteraction.characterID);
                    if (otherCharacter != null)
                    {
                        if (otherCharacter != character)
                        {
                            chosenOtherCharacter.State.currentActivityTracking.characterInteraction.Reset();
                        }
                    }
                }
            }
        }

        //If we are at work we shouldn't be doing any of the activities below
        if (simulationEvent == null && scheduleActivity.scheduleType != ScheduleActivityType.Work)
        {
            //Add a simple wander event so that the time is taken up rather than just reading a book
            if (!sharedEvent)
            {
                // Without any other event, a solo event is made only on the last hour of an
                // activity, so a multi-hour activity yields one solo event.
                if (character.schedule.Today.IsLastHourOfCurrentActivity(currentHour))
                {
                    simulationEvent = new GameSimulationSoloActivityEvent();
                }
            }
        }

        if (simulationEvent != null)
        {
            simulationEvent.characterID = character.GetCharacterID();

            //We want some form of reaction to the event, so trigger one between 20 and 50 minutes into the hour
            int minimumTime = 20 * (int)GameTime.SECONDS_PER_MINUTE;
            int topOfTimeFrame = 10 * (int)GameTime.SECONDS_PER_MINUTE;

            int time = Random.Range((currentHour * (int)GameTime.SECONDS_PER_HOUR) + minimumTime, ((currentHour + 1) * (int)GameTime.SECONDS_PER_HOUR) - topOfTimeFrame);

            simulationEvent.dateTime = (gameState.gameTime.CurrentDateTime.Date + System.TimeSpan.FromSeconds(time));

            return simulationEvent;
        }
        return null;
    }

    /// <summary>
    /// Chores and Worrying never allow interaction, work at an out-of-town location does not, and
    /// eating with nobody listed does not; every other activity does.
    /// </summary>
    bool CheckCharacterIsAbleToInteract(Character character, ScheduleActivity activity)
    {
        if (activity.scheduleType == ScheduleActivityType.Chores || activity.scheduleType == ScheduleActivityType.Worrying)
            return false;
        if (activity.scheduleType == ScheduleActivityType.Work && LocationHelper.IsOutOfTownLocation(activity.location))
            return false;

        if (activity.scheduleType == ScheduleActivityType.Eating && activity.otherCharacterIDs.size == 0)
            return false;

        return true;
    }

    /// <summary>
    /// The other character's activity must allow interaction, and neither side may already be
    /// tracking an interaction with the other.
    /// </summary>
    bool CheckCharactersCanInteract(Character character, Character otherCharacter, ScheduleActivity otherCharacterActivity)
    {
        //Cannot be this activities one
        if (!CheckCharacterIsAbleToInteract(otherCharacter, otherCharacterActivity))
            return false;

        //Cant already interact with each other
        if (character.State.currentActivityTracking.HasInteractionWithCharacter(otherCharacter.GetCharacterID()) || otherCharacter.State.currentActivityTracking.HasInteractionWithCharacter(character.GetCharacterID()))
            return false;

        return true;
    }

    /// <summary>
    /// Most recent rent collection, replaced at each day rollover by CollectRent; null until the
    /// first one.
    /// </summary>
    public RentalIncome lastRentalIncome = null;

    /// <summary>
    /// Income is added for each couple's home, found through character1 and skipped if missing.
    /// Every PlaceOfInterest building except the out-of-town location also adds income. The result
    /// becomes lastRentalIncome and is appended to this week's rental incomes.
    /// </summary>
    public void CollectRent()
    {
        RentalIncome rentalIncome = new RentalIncome(gameState.gameTime.CurrentDateTime);

        for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
        {
            //get the character's house
            Building accommodation = LocationHelper.GetHouseBuildingForCharacter(gameState.couples[coupleIndex].character1);
            if (accommodation != null)
            {
                rentalIncome.AddIncome(accommodation, gameState.couples[coupleIndex]);
            }
        }

        for (int buildingIndex = 0; buildingIndex < gameState.map.buildings.size; buildingIndex++)
        {
            Building building = gameState.map.buildings[buildingIndex];
            //Ignore the out of town location
            if (building.buildingType == BuildingType.PlaceOfInterest && !ToolBox.StringCompare(building.spreadsheetKey, LocationHelper.outOfTownLocationKey))
            {
                rentalIncome.AddIncome(building);
            }
        }

        lastRentalIncome = rentalIncome;
        gameState.weeklyProgress.rentalIncomes.Add(rentalIncome);
    }

    /// <summary>
    /// Called from StartNewDay before new schedules are built, so daily counters, birthdays and
    /// weekly strikes are handled first.
    /// </summary>
    void PrepareCharactersForNewDay()
    {
        for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
        {
            PrepareCharacterForDay(gameState.couples[coupleIndex].character1);
            PrepareCharacterForDay(gameState.couples[coupleIndex].character2);
        }
    }

    /// <summary>
    /// Day and month must both match and the year is ignored, so the birthday recurs yearly; its
    /// event is queued 5 to 10 minutes after the current time.
    /// </summary>
    void CheckBirthday(Character character)
    {
        System.DateTime date = gameState.gameTime.CurrentDateTime;
        if (date.Day == character.birthdayDay)
        {
            if (gameState.gameTime.CurrentDateTime.Month == character.birthdayMonth)
            {
                //setup a new event for the day
                float randomMinutes = Random.Range(5.0f, 10.0f);
                System.DateTime socialPostDate = gameState.gameTime.CurrentDateTime + System.TimeSpan.FromMinutes(randomMinutes);
                GameSimulationBirthdayEvent gameSimBirthday = new GameSimulationBirthdayEvent(socialPostDate, character.GetCharacterID());
                AddSimulationEvent(gameSimBirthday);
            }
        }
    }

    /// <summary>
    /// Normalizes opinions and problems for the new date, zeroes daily counters and queues a
    /// birthday event when due. On the last day of the week it issues strikes to neglected
    /// friendships. On a Monday that is not the last day of the week, weekly topics reset instead.
    /// It ends by checking for an inner-type complaint.
    /// </summary>
    void PrepareCharacterForDay(Character character)
    {
        character.Relationships.NormalizeOpinions(character, gameState.gameTime.CurrentDateTime.Date);
        character.Relationships.NormalizeProblems(character, gameState.gameTime.CurrentDateTime.Date);
        character.Relationships.problems.numberOfTimesWorriedToday = 0;
        character.State.numberOfSoloFreeTimeActivitiesToday = 0;
        character.State.numberOfGuiltyAffairUpdatesToday = 0;

        //check if today is character's birthday
        CheckBirthday(character);

        if (gameState.isLastDayOfWeek)
        {
            BetterList<CharacterRelationship> relationships = character.Relationships.GetListOfRelationships();

            for (int relationshipIndex = 0; relationshipIndex < relationships.size; relationshipIndex++)
            {
                CharacterRelationship relationship = relationships[relationshipIndex];

                //search for friends who haven't been spending time together recently
                //if at end of week they haven't seen each other for seven days, add a strike and tell the player (up to three strikes)

                if (relationship.relationshipType == CharacterRelationshipType.Friend &&
                    relationship.level >= 1) //stay in touch - stay alive
                {
                    //end of week then subtract friendship
                    System.TimeSpan diffTime = gameState.gameTime.CurrentDateTime - relationship.lastSignificantTimeTogether;
                    // Seven days or less counts as recent: a last significant time 6.5 days ago
                    // avoids a strike, 8 days ago adds one.
                    bool seenThemRecently = diffTime.TotalDays <= 7.0f;
                    if (!seenThemRecently)
                    {
                        relationship.strike++;
                        // Strikes keep counting past 3, but only strikes 1 to 3 send a message to
                        // this character's thread.
                        if (relationship.strike <= 3)
                        {
                            Character otherCharacter = gameState.GetCharacterByID(relationship.characterID);
                            FriendNegativeMessage friendMessage = new FriendNegativeMessage();
                            friendMessage.CreateStrike(character, otherCharacter, relationship.strike, gameState.gameTime.CurrentDateTime);
                            PrivateMessageThread playerThread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
                            gameState.privateMessageInbox.AddMessageToThread(playerThread, friendMessage);
                        }
                    }
                }
            }
        }
        else if (gameState.gameTime.CurrentDateTime.DayOfWeek == System.DayOfWeek.Monday)
        {
            character.Relationships.ResetWeeklyTopics();
        }

        character.State.mistakesMadeInProblemGame = 0;

        CheckIfCharacterWillComplainAboutInnerType(gameState, character, gameState.gameTime.CurrentDateTime);
    }

    /// <summary>
    /// Applies only when the partner relationship is exactly level 2 and the first guilty pleasure
    /// is unrevealed. If no ComingOut planned event exists for this character, one complaint event
    /// is queued at a random hour whose activity is not Invalid.
    /// </summary>
    void CheckIfCharacterWillComplainAboutInnerType(GameState gameState, Character character, System.DateTime dateTime)
    {
        CharacterRelationship partnerRelationship = character.Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID);
        if (partnerRelationship.level == 2 &&
            character.Personality.guiltyPleasureRevealed[0] == false)
        {
            //check if the character has a coming out planned yet?
            PlannedEvent plannedEvent = null;
            for (int plannedEventIndex = 0; plannedEventIndex < gameState.plannedEvents.Count; plannedEventIndex++)
            {
                PlannedEvent plannedEventData = gameState.plannedEvents[plannedEventIndex];
                if (plannedEventData.clientCharacterID == character.GetCharacterID() && plannedEventData.eventType == PlannedEventType.ComingOut)
                {
                    plannedEvent = plannedEventData;
                    break;
                }
            }

            //No planned event, so we need to do an 'event'
            if (plannedEvent == null)
            {
                // Random.Range(0, 24) gives hours 0 to 23 and is redrawn until that hour's
                // activity is not Invalid.
                int hour = Random.Range(0, 24);
                ScheduleActivity activity = character.schedule.Today.GetScheduleActivityForHour(hour);
                while (activity.scheduleType == ScheduleActivityType.Invalid)
                {
                    hour = Random.Range(0, 24);
                    activity = character.schedule.Today.GetScheduleActivityForHour(hour);
                }


                // The complaint time is dateTime plus that many hours and 0 to 58 minutes, since
                // the integer upper bound 59 is excluded.
                System.DateTime complaintTime = dateTime.AddHours(hour).AddMinutes(Random.Range(0, 59));
                GameSimulationInnerTypeComplaintEvent complaintEvent = new GameSimulationInnerTypeComplaintEvent();
                complaintEvent.characterID = character.GetCharacterID();
                complaintEvent.dateTime = complaintTime;
                gameState.gameSimulation.AddSimulationEvent(complaintEvent);
            }
        }
    }

    void SetupCharactersForNewDay()
    {
        for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
        {
            SetupCharacterForDay(gameState.couples[coupleIndex].character1);
            SetupCharacterForDay(gameState.couples[coupleIndex].character2);
        }

        //We want to setup planned activities BEFORE the day is updated so that the day reflects the current activity the player needs to worry about
        for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
        {
            SetupPlannedActivitiesForNewScheduleDay(gameState.couples[coupleIndex].character1);
            SetupPlannedActivitiesForNewScheduleDay(gameState.couples[coupleIndex].character2);
        }

        //Once the day is setup we need to update the day for all characters.
        scheduleUpdater.UpdateDayForAllCharacters(6);
    }

    void SetupCharacterForDay(Character character)
    {
        schedulePlanner.MakeScheduleForNewDay(character);
    }

    /// <summary>
    /// Reads schedule day number 6, the same number later passed to UpdateDayForAllCharacters.
    /// Every planned activity whose weekday matches that day and whose hour is non-negative is
    /// placed on it. One that does not fit produces a change-of-plans message instead; a negative
    /// hour skips the activity.
    /// </summary>
    void SetupPlannedActivitiesForNewScheduleDay(Character character)
    {
        ScheduleDay scheduleDay = character.schedule.GetDayByNumber(6);

        //check to see if we have a planned activity for this player
        BetterList<PlannedActivity> plannedActivities = character.State.plannedActivities;
        for (int plannedActivityIndex = 0; plannedActivityIndex < plannedActivities.size; plannedActivityIndex++)
        {
            if (plannedActivities[plannedActivityIndex].dayOfWeek == scheduleDay.date.DayOfWeek)
            {
                if (plannedActivities[plannedActivityIndex].hour >= 0)
                {
                    ScheduleActivity activity = schedulePlanner.PutPlannedActivityOnSchedule(scheduleDay, plannedActivities[plannedActivityIndex]);
                    if (activity == null)//the planned activity doesn't fit, so message the player about the change of plans
                    {
                        MessageHelper.MakeChangePlansMessage(character, plannedActivities[plannedActivityIndex], null, scheduleDay);
                    }
                }
            }
        }
    }

    void SetupWeatherForDay()
    {
        // The old isRaining is copied before the new roll overwrites it.
        gameState.didRainOnPreviousDay = gameState.isRaining;

        System.DateTime currentDate = gameState.gameTime.CurrentDateTime.Date;
        // Counts calendar days since lastRainDate minus one: rain yesterday gives 0 and the base
        // chance, rain five days ago gives 4, adding 20 for a 50% chance.
        int daysWithoutRain = (int)((currentDate - gameState.lastRainDate).TotalDays - 1);
        int maxExtraChance = Mathf.Min(daysWithoutRain * 5, 45);

        int startingChance = 30;    //30% chance of rain on the first day without rain, goes up by 5% for every day without rain up to a maximum of 75% chance

        gameState.isRaining = ToolBox.ProbabilityCheck(startingChance + maxExtraChance, 100);

        if (gameState.isRaining)
            gameState.lastRainDate = currentDate;
    }

    /// <summary>
    /// Every character's relationships and state are closed out before GameState ends the day; this
    /// runs before currentHour resets and before rent is collected.
    /// </summary>
    void EndCurrentDay()
    {
        for (int coupleIndex = 0; coupleIndex < gameState.couples.size; coupleIndex++)
        {
            EndCurrentDayForCharacter(gameState.couples[coupleIndex].character1);
            EndCurrentDayForCharacter(gameState.couples[coupleIndex].character2);
        }

        gameState.EndDay();
    }

    void EndCurrentDayForCharacter(Character character)
    {
        character.Relationships.UpdateRelationshipsForEndOfDay();
        character.State.ResetAtEndOfDay();
    }

    /// <summary>
    /// When chores advice exists the chore is always done; skippedLastChore records the outcome
    /// either way.
    /// </summary>
    bool DoChoreActivity(Character character)
    {
        bool doChore = false;

        bool madeAdvice = character.State.adviceTracking.GetAdviceByCategory(AdviceCategory.Chores) != null;
        if(!madeAdvice)
        {
            //90% chance of doing the chore for controlling characters, 60% otherwise
            if(character.Personality.pControl)
                doChore = ToolBox.ProbabilityCheck(90, 100);
            else
                doChore = ToolBox.ProbabilityCheck(60, 100);
        }
        else
        {
            doChore = true;
        }

        character.State.choresTracking.skippedLastChore = !doChore;

        return doChore;
    }

    /// <summary>
    /// Walks planned events backwards so RemoveAt leaves unvisited indexes intact. Past events are
    /// dropped without a message. SalesmanVisit, TownInspection and events whose client is the
    /// kitty are not checked. MakeFriends needs an Interest activity with the other character at
    /// that hour. Any other type needs a PlannedEvent activity for the client and, unless it is a
    /// valid single-character event, for an existing other character. Failures are cancelled with a
    /// message and type-specific rollback.
    /// </summary>
    void ValidatePlannedEvents()
    {
        for (int plannedEventIndex = gameState.plannedEvents.Count - 1; plannedEventIndex >= 0; plannedEventIndex--)
        {
            PlannedEvent pe = gameState.plannedEvents[plannedEventIndex];
            if (pe.specificDate < gameState.gameTime.CurrentDateTime)
            {
                gameState.plannedEvents.RemoveAt(plannedEventIndex);
            }
            else if (pe.eventType != PlannedEventType.SalesmanVisit && pe.eventType != PlannedEventType.TownInspection)
            {
                //let's prepare for this
                bool cancelEvent = false;
                Character character = gameState.GetCharacterByID(pe.clientCharacterID);
                if (character == gameState.kitty)
                    continue;
                Character otherCharacter = gameState.GetCharacterByID(pe.otherCharacterID);
                ScheduleDay scheduleDay = character.schedule.GetDayByDate(pe.specificDate);
                ScheduleActivity activity = scheduleDay.GetScheduleActivityForHour(pe.specificDate.Hour);

                if (pe.eventType == PlannedEventType.MakeFriends)
                {
                    if (activity.scheduleType != ScheduleActivityType.Interest || !activity.otherCharacterIDs.Contains(pe.otherCharacterID))
                    {
                        cancelEvent = true;
                    }
                    else if (!ToolBox.StringCompare(activity.location, pe.locationKey))
                    {
                        // When the Interest activity moved, the event follows the schedule's
                        // location instead of being cancelled.
                        pe.locationKey = activity.location;
                    }
                }
                else if (activity.scheduleType != ScheduleActivityType.PlannedEvent)
                {
                    cancelEvent = true;
                }
                else if (!pe.isValidSingleCharacterEvent && otherCharacter != null)
                {
                    scheduleDay = otherCharacter.schedule.GetDayByDate(pe.specificDate);
                    activity = scheduleDay.GetScheduleActivityForHour(pe.specificDate.Hour);

                    if (activity.scheduleType != ScheduleActivityType.PlannedEvent)
                    {
                        cancelEvent = true;
                    }
                }

                //there's no planned event for one or both of the characters, cancel
                if (cancelEvent)
                {
                    //output a message for this
                    ScheduleChangeMessage message = new ScheduleChangeMessage();
                    // The message goes into the client's thread before removal, and the
                    // RelationshipUp and RelationshipDown cases below search that same thread.
                    message.Create(character, pe, gameState.gameTime.CurrentDateTime);
                    PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
                    gameState.privateMessageInbox.AddMessageToThread(thread, message);

                    gameState.plannedEvents.RemoveAt(plannedEventIndex);

                    switch (pe.eventType)
                    {
                        case PlannedEventType.MakeFriends:
                            {
                                // Only the first planned activity with the same other character is
                                // removed, then the loop stops.
                                for (int activityIndex = 0; activityIndex < character.State.plannedActivities.size; activityIndex++)
                                {
                                    PlannedActivity plannedActivity = character.State.plannedActivities[activityIndex];
                                    if (plannedActivity.otherCharacterID == pe.otherCharacterID)
                                    {
                                        character.State.plannedActivities.RemoveAt(activityIndex);
                                        break;
                                    }
                                }
                            }
                            break;
                        case PlannedEventType.JobInterview:
                            {
                                // data holds the job id; the character leaves previousApplicants
                                // and currentApplicantId becomes -1.
                                Job job = gameState.GetJobByID((int)pe.data);
                                job.previousApplicants.Remove(character.GetCharacterID());
                                job.currentApplicantId = -1;
                            }
                            break;
                        case PlannedEventType.ComingOut:
                            break;
                        case PlannedEventType.PartnerIntervention:
                            {
                                //set intervention problems to go back to not being problems
                                for (int problemIndex = 0; problemIndex < character.Relationships.problems.problemList.Count; problemIndex++)
                                {
                                    CharacterProblem problem = character.Relationships.problems.problemList[problemIndex];

                                    if (problem.isProblem)
                                    {
                                        CharacterProblem.ProblemAction lastAction = problem.GetLastActionTaken();

                                        // Only problems whose last action was
                                        // SpeakWithOtherCharacter are reset, by recording a
                                        // DoNothing action with the character's current love score
                                        // and partner level.
                                        if (lastAction.actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
                                            problem.ActionTaken(CharacterProblem.ProblemActionType.DoNothing, character.Relationships.loveScore,
                                                character.Relationships.PartnerRelationship.level, gameState.gameTime.CurrentDateTime);
                                    }
                                }
                            }
                            break;
                        case PlannedEventType.RelationshipUp:
                        case PlannedEventType.RelationshipDown:
                            // Finds an unfinished RelationshipThresholdMessage about the other
                            // character in the client's thread and returns it to NotStarted;
                            // nothing changes when there is none.
                            RelationshipThresholdMessage thresholdMessage = thread.Find<RelationshipThresholdMessage>((relThresholdMessage) => { return relThresholdMessage.subjectCharacterID == pe.otherCharacterID && relThresholdMessage.actionState != ActionMessageState.Finished; });
                            if (thresholdMessage != null)
                            {
                                thresholdMessage.actionState = ActionMessageState.NotStarted;
                            }
                            break;
                    }

                    // A problemID of 0 means no problem. The problem is looked up on the client
                    // first, then on the other character, and its owner's love score and partner
                    // level go into the DoNothing action.
                    if (pe.problemID != 0)
                    {
                        CharacterProblem problem = character.Relationships.problems.GetProblemByID(pe.problemID);
                        Character problemCharacter = character;
                        if (problem == null)
                        {
                            if (otherCharacter != null)
                            {
                                problem = otherCharacter.Relationships.problems.GetProblemByID(pe.problemID);
                                problemCharacter = otherCharacter;
                            }
                        }

                        if (problem != null)
                        {
                            problem.ActionTaken(CharacterProblem.ProblemActionType.DoNothing, problemCharacter.Relationships.loveScore,
                                problemCharacter.Relationships.PartnerRelationship.level, gameState.gameTime.CurrentDateTime);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// While suspended, GetReportedEvents returns empty results even when forced, and counts and
    /// scores keep growing until a call after suspension ends releases them together.
    /// </summary>
    public void SupressNotifications(bool suspend)
    {
        suspendNotifications = suspend;
    }
}
