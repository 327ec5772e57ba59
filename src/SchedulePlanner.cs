/*
 * Builds each character's hourly schedule. Work shifts, default sleep, forced chores and
 * player-planned events are placed directly, while free hours are filled by ranking pooled
 * activity, person and location options and trying them best-first. All three kinds of option
 * share masterPlanningList, which is sorted ascending by score and walked from its last index
 * down, stopping at the first invalid entry. TryPlanActivity, TryPlanPerson and TryPlanLocation
 * call one another, so choosing one kind pulls in a matching choice of the others. Setup must run
 * before any planning; each hourly plan then refills and scores the pools, builds a
 * SchedulingDecisionData and commits it with ApplySchedulingDecisionData, which also writes the
 * activity into a companion's schedule.
 */
using System.Collections.Generic;
using UnityEngine;

public class SchedulePlanner
{
    /// <summary>
    /// Every activity, interest, person and location info is held here as well as in its typed
    /// list. Planning loops sort it ascending by score and read it from the last index down,
    /// stopping at the first invalid entry, so the best candidates come first and nothing below an
    /// invalid entry is tried. This class only adds entries, so the list grows to the largest pool
    /// sizes seen.
    /// </summary>
    public List<SchedulingInfo> masterPlanningList = new List<SchedulingInfo>();

    /// <summary>
    /// Built in Setup with a reference back to this planner; it is null until then.
    /// </summary>
    private ScheduleActivityScoring scheduleActivityScoring;

    /// <summary>
    /// Scratch queue that PlanActivityForHour fills in descending score order; failed entries are
    /// popped from the front and the rest is cleared afterwards.
    /// </summary>
    private BetterList<SchedulingInfo> processList = new BetterList<SchedulingInfo>();

    /// <summary>
    /// Free-time rows plus one entry per fixed category, created once in SetupInitialSchedulingInfo
    /// and rescored for every planned hour.
    /// </summary>
    private BetterList<ActivitySchedulingInfo> activityPlanningList = new BetterList<ActivitySchedulingInfo>();
    /// <summary>
    /// Six fixed slots: 0 to 2 hold the character's hobbies and 3 to 5 the revealed guilty
    /// pleasures, refilled for the current character before planning.
    /// </summary>
    private BetterList<ActivitySchedulingInfo> interestPlanningList = new BetterList<ActivitySchedulingInfo>();
    
    /// <summary>
    /// Pool of person options; emptied entries are reused before new ones are allocated, and each
    /// new one is also registered in masterPlanningList.
    /// </summary>
    private BetterList<PersonSchedulingInfo> personPlanningList = new BetterList<PersonSchedulingInfo>();

    /// <summary>
    /// Pool of location options; the home entry stays permanently while the others are emptied and
    /// refilled for the open buildings each time UpdateSchedulingLocations runs.
    /// </summary>
    private BetterList<LocationSchedulingInfo> locationPlanningList = new BetterList<LocationSchedulingInfo>();
    /// <summary>
    /// Shared home entry whose building keys are rewritten to the current character's house key at
    /// each location scoring pass.
    /// </summary>
    private LocationSchedulingInfo homeLocationInfo;

    // Filter lists to remove location check 
    private BetterList<string> activeActivityKeyList = new BetterList<string>();
    /// <summary>
    /// Each of these holds the column-0 keys of activities rows whose Category matches, and is
    /// reordered in place as keys are rejected during selection.
    /// </summary>
    private BetterList<string> relaxedActivityKeyList = new BetterList<string>();
    private BetterList<string> romanticActivityKeyList = new BetterList<string>();
    private BetterList<string> spicyActivityKeyList = new BetterList<string>();

    /// <summary>
    /// Shared row buffer filled by table lookups; anything read from it is only valid until the
    /// next lookup overwrites it.
    /// </summary>
    private SpreadsheetTableRow reusableTableRow = new SpreadsheetTableRow();
    /// <summary>
    /// Its LocationsCanBeInvalidated flag is toggled by DisableLocationInvalidation and
    /// EnableLocationInvalidation.
    /// </summary>
    private ScheduleLocationScoring scheduleLocationScoring = new ScheduleLocationScoring();
    private SchedulePersonScoring schedulePersonScoring = new SchedulePersonScoring();
    
    /// <summary>
    /// Must run once before any planning: the scoring helper needs this instance, and the pools and
    /// category key lists built here are used by every later planning call.
    /// </summary>
    public void Setup()
    {
        scheduleActivityScoring = new ScheduleActivityScoring(this);
        SetupInitialSchedulingInfo();

        SetupActivityCategoryList(activeActivityKeyList, "active");
        SetupActivityCategoryList(relaxedActivityKeyList, "relaxed");
        SetupActivityCategoryList(romanticActivityKeyList, "romantic");
        SetupActivityCategoryList(spicyActivityKeyList, "spicy");
    }

    /// <summary>
    /// Only builds a schedule when the character has none, so repeated calls keep the existing one.
    /// The first couple gets a length of 2 instead of 4. Day 0 gets no work shift, day 1 gets none
    /// only when skipWorkTomorrow is set, and every day gets default sleep. Work is added before
    /// sleep on each day because MakeDefaultSleep moves sleep past whatever already occupies its
    /// start hour.
    /// </summary>
    public void SetupScheduleForCharacter(Character character, bool isFirstCouple, bool skipWorkTomorrow = false)
    {
        if (character.schedule == null)
        {
            int scheduleLength = 4;

            if (isFirstCouple)
                scheduleLength = 2;

            character.schedule = new Schedule();

            character.schedule.InitSchedule(
                character,
                scheduleLength,
                GameWorld.GameTime.CurrentDateTime.Date,
                GameWorld.GameTime.CurrentDateTime.Hour);

            // Seven days are filled here, independent of scheduleLength.
            for (int i = 0; i < 7; i++)
            {
                ScheduleDay day = character.schedule.GetDayByNumber(i);

                if (i > 0)
                {
                    // Example with skipWorkTomorrow set: i = 1 gets no shift, while i = 2 to 6
                    // each get one.
                    if (i != 1 || !skipWorkTomorrow)
                    {
                        MakeWorkShift(character, day);
                    }
                }

                MakeDefaultSleep(character, day);
            }
        }
    }

    /// <summary>
    /// Advances the schedule by one day and fills the new day with a work shift and then default
    /// sleep, in that order because sleep placement moves around activities already on the day.
    /// </summary>
    public void MakeScheduleForNewDay(Character character)
    {
        ScheduleDay scheduleDay = character.schedule.MoveToNextDay();

        MakeWorkShift(character, scheduleDay);
        MakeDefaultSleep(character, scheduleDay);
    }

    /// <summary>
    /// Adds at most one chores activity per day, only when the character has none, and only when
    /// ScheduleHelper returns a non-negative hour; otherwise the day is left unchanged.
    /// </summary>
    public void SetupScheduleAtStartOfDay(Character character, ScheduleDay scheduleDay)
    {
        // If character doesn't have a chores activity then force one
        // This is so that chores activities can directly affect desirability of that day in shared activity pools
        if (scheduleDay.GetNumberOfActivityTypeOnSchedule(character, ScheduleActivityType.Chores, true) == 0)
        {
            int choresHour = ScheduleHelper.GetHourForChoresActivity(character, scheduleDay);
            if (choresHour > -1)
            {
                // One-hour chores slot; its activityKey comes from the first activities row with
                // Category chores, while associatedKey names the specific chore drawn below.
                ScheduleActivity choresActivity = new ScheduleActivity(choresHour, 1);
                SpreadsheetTableRow activityInfo = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "chores");
                SpreadsheetTable choreChart = SpreadsheetDatabase.Instance.GetTable("chores");

                // Random.Range with int arguments excludes the upper bound, so this picks a row
                // from 1 to Length-1 and never row 0.
                int randChore = UnityEngine.Random.Range(1, choreChart.arrayData.Length);
                string choreKey = choreChart.arrayData[randChore][0];

                // Ensure character and partner don't have the same chore
                Character partnerCharacter = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
                if (partnerCharacter != null)
                {
                    ScheduleDay partnerScheduleDay = partnerCharacter.schedule.GetDayByDate(scheduleDay.date);
                    ScheduleActivity partnerChoreActivity = partnerScheduleDay.GetActivityByType(ScheduleActivityType.Chores);
                    if (partnerChoreActivity != null)
                    {
                        // Rerolls until the chore differs from the one on the partner's schedule
                        // for the same date.
                        while (ToolBox.StringCompare(partnerChoreActivity.associatedKey, choreKey))
                        {
                            randChore = UnityEngine.Random.Range(1, choreChart.arrayData.Length);
                            choreKey = choreChart.arrayData[randChore][0];
                        }
                    }
                }

                choresActivity.activityKey = activityInfo.GetValueFromColumnIndex(0);
                // Uses the final row index, which after any reroll matches choreKey.
                choresActivity.associatedKey = choreChart.arrayData[randChore][0];
                choresActivity.scheduleType = ScheduleActivityType.Chores;
                choresActivity.eventOwnerID = character.GetCharacterID();
                // Chores always take place at the character's house.
                choresActivity.location = LocationHelper.GetHouseKeyForCharacter(character);

                scheduleDay.AddActivity(choresActivity);
            }
        }
    }
    
    /// <summary>
    /// Fills the free slot starting at hour and returns the planned activity, or null when the next
    /// activity doesn't start after hour. It refreshes the pools, adds the partner and any affair
    /// as person options, scores everything, then tries candidates from best to worst and commits
    /// the first success. Each candidate kind starts a different search: an activity looks for a
    /// location and maybe a person, a person looks for an activity to share, and a location looks
    /// for an activity that can happen there.
    /// </summary>
    public ScheduleActivity PlanActivityForHour(Character character, ScheduleDay scheduleDay, int hour)
    {
        int end = scheduleDay.GetStartTimeOfNextActivity(hour);
        if (end > hour)
        {
            // Resets the interest slots and empties the person pool before fresh person options
            // are taken from it below.
            PrepareActivityPlanForHour(character);

            if (character.Relationships.partnerID != 0)
            {
                // GetPersonInfoFromPool registers a newly allocated entry in masterPlanningList,
                // so the partner becomes a ranked candidate.
                PersonSchedulingInfo partnerInfo = GetPersonInfoFromPool();
                partnerInfo.relationship = character.Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID);
            }

            if (character.Relationships.affairID != 0)
            {
                PersonSchedulingInfo affairInfo = GetPersonInfoFromPool();
                affairInfo.relationship = character.Relationships.GetRelationshipWithCharacter(character.Relationships.affairID);
            }

            // Default flags score locations, activities, interests and people, and the call ends
            // by re-sorting masterPlanningList.
            ScoreActivityPlanForHour(character, scheduleDay, hour);

            SchedulingDecisionData decisionData = new SchedulingDecisionData();
            decisionData.Reset();

            // Default this to empty so that we can set the location and keep track of the score of the selected scheduling info
            decisionData.activity = new ScheduleActivity(hour, 1);

            // This list currently doesn't change throughout our planning
            for (int i = masterPlanningList.Count - 1; i >= 0; --i)
            {
                if (masterPlanningList[i].IsInvalid)
                {
                    break;
                }

                processList.Add(masterPlanningList[i]);
            }

            while (processList.size > 0)
            {
                decisionData.ResetPlanningInfo();

                SchedulingInfo schedulingInfo = processList[0];
                bool success = false;

                if (schedulingInfo.InfoType == SchedulingInfoType.Activity)
                {
                    success = TryPlanActivity(character, scheduleDay, hour, schedulingInfo as ActivitySchedulingInfo, decisionData);    
                }
                else if (schedulingInfo.InfoType == SchedulingInfoType.Person)
                {
                    success = TryPlanPerson(character, scheduleDay, hour, schedulingInfo as PersonSchedulingInfo, decisionData);    
                }
                else if (schedulingInfo.InfoType == SchedulingInfoType.Location)
                {
                    success = TryPlanLocation(character, scheduleDay, hour, schedulingInfo as LocationSchedulingInfo, decisionData);
                }
                
                // Only the front entry is examined; a failure drops it so the next-best candidate
                // moves up, and a success ends the search.
                if (success)
                {
                    ApplySchedulingDecisionData(character, scheduleDay, hour, decisionData);
                    break;
                }
                else
                {
                    processList.RemoveAt(0);
                }
            }

            // Empties the scratch queue so the next call starts from nothing, whether or not a
            // candidate succeeded.
            processList.Clear();

            if (decisionData.activity != null)
            {
                return decisionData.activity;
            }
        }

        return null;
    }

    /// <summary>
    /// Plans time with a neighbour at hour, doing nothing unless the relationship is a Friend at
    /// level 0 or higher. Location infos are reset rather than rescored, activities and interests
    /// are scored, and only the neighbour's person info is scored before TryPlanPerson searches for
    /// an activity to share. Nothing is returned; success shows up only on the schedules.
    /// </summary>
    public void PlanActivityForHourWithNeighbour(Character character, ScheduleDay scheduleDay, int hour, Character neighbourCharacter)
    {
        PrepareActivityPlanForHour(character);

        PersonSchedulingInfo neighbourInfo = null;
        CharacterRelationship neighbourRelationship = character.Relationships.GetRelationshipWithCharacter(neighbourCharacter.GetCharacterID());
        if (neighbourRelationship.level >= 0 && neighbourRelationship.relationshipType == CharacterRelationshipType.Friend)
        {
            // Binds an empty pool entry, or a newly allocated one, to the neighbour relationship.
            neighbourInfo = AddPersonInfo(neighbourRelationship);
        }
        else
            return;

        // Only score activity and person info, locations are dependent on existing activity scheduling
        ResetAllLocationInfo();
        // Flags are scoreLocations false, scoreActivities true and scorePeople false; the call
        // still re-sorts masterPlanningList.
        ScoreActivityPlanForHour(character, scheduleDay, hour, false, true, false);
        schedulePersonScoring.ScorePersonInfo(character, scheduleDay, neighbourInfo, hour);

        // Scoring can mark the neighbour invalid, in which case nothing is planned.
        if (!neighbourInfo.IsInvalid)
        {
            SchedulingDecisionData decisionData = new SchedulingDecisionData();
            decisionData.Reset();
            decisionData.activity = new ScheduleActivity(hour, 1);
            decisionData.personInfo = neighbourInfo;

            if (TryPlanPerson(character, scheduleDay, hour, neighbourInfo, decisionData))
            {
                ApplySchedulingDecisionData(character, scheduleDay, hour, decisionData);
            }
        }
    }

    /// <summary>
    /// Replaces a freely chosen solo activity owned by this character with a one-hour worry
    /// activity when the character's problems call for more worry hours than the day already has.
    /// Planned events, work, sleep, Other and chores, shared activities and activities owned by
    /// someone else are never converted. Returns true only when it cancelled the activity and added
    /// the worry.
    /// </summary>
    public bool ConvertActivityToWorryingIfNeeded(Character character, ScheduleDay day, ScheduleActivity activity)
    {
        if (activity.scheduleType != ScheduleActivityType.PlannedEvent &&
            activity.scheduleType != ScheduleActivityType.Work && 
            activity.scheduleType != ScheduleActivityType.Sleep &&
            activity.scheduleType != ScheduleActivityType.Other &&
            activity.scheduleType != ScheduleActivityType.Chores &&
            activity.otherCharacterIDs.size == 0 &&
            activity.eventOwnerID == character.GetCharacterID())
        {
            int highestProblemSeverity = character.Relationships.problems.GetCombinedProblemSeverityRating();
            int numOfWorryingActivities = 0;

            // Maps the combined problem severity onto 0 to 5 worry hours, checking the highest
            // threshold first so the largest matching count wins.
            if (highestProblemSeverity >= Thresholds.ProblemSeverityFor5Worry())
                numOfWorryingActivities = 5;
            else if (highestProblemSeverity >= Thresholds.ProblemSeverityFor4Worry())
                numOfWorryingActivities = 4;
            else if (highestProblemSeverity >= Thresholds.ProblemSeverityFor3Worry())
                numOfWorryingActivities = 3;
            else if (highestProblemSeverity >= Thresholds.ProblemSeverityFor2Worry())
                numOfWorryingActivities = 2;
            else if (highestProblemSeverity >= Thresholds.ProblemSeverityFor1Worry())
                numOfWorryingActivities = 1;

            int numAlreadyScheduled = day.GetNumberOfHoursOfActivityTypeOnSchedule(character, ScheduleActivityType.Worrying, true);
            numOfWorryingActivities = Mathf.Clamp(numOfWorryingActivities, 0, 5);
            // Example: severity reaching the 3-worry threshold with 1 worry hour already on the
            // day leaves 2, so the activity is converted; with 3 already scheduled the result is 0
            // and nothing changes.
            numOfWorryingActivities -= numAlreadyScheduled;

            if (numOfWorryingActivities > 0)
            {
                day.CancelActivity(activity);

                // Place worry in its own time slot at the location
                ScheduleActivity worryActivity = new ScheduleActivity(activity.startTime, 1);
                
                worryActivity.MakeWorryActivity(character);
                worryActivity.location = LocationHelper.GetHouseKeyForCharacter(character); 

                // The above worry activity string can contain a random number key. This assigns that value so it can be correctly localised
                int worryingIndex = Mathf.Clamp(numAlreadyScheduled, 0, character.Relationships.problems.problemList.size - 1);
                worryActivity.extraData = character.Relationships.problems.problemList[worryingIndex].problemId;

                day.AddActivity(worryActivity);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes a player-planned event as a one-hour activity at its date's hour onto the client's
    /// schedule and, for event types other than hypnotherapy, the invited character's too. The same
    /// ScheduleActivity instance is added to both days. A failed add is only logged, and the second
    /// add is still attempted.
    /// </summary>
    public void PutPlannedEventOnSchedule(PlannedEvent plannedEvent)
    {
        Character clientCharacter = GameWorld.GameState.GetCharacterByID(plannedEvent.clientCharacterID);
        Character otherCharacter = GameWorld.GameState.GetCharacterByID(plannedEvent.otherCharacterID);

        if (plannedEvent.eventType == PlannedEventType.Hypnotherapy)
        {
            // Hypnotherapy is booked for the client alone, so the invited character is dropped.
            otherCharacter = null;
        }

        ScheduleDay clientCharacterScheduleDay = clientCharacter.schedule.GetDayByDate(plannedEvent.specificDate);
        ScheduleDay otherCharacterScheduleDay = null;
        if (otherCharacter != null)
        {
            otherCharacterScheduleDay = otherCharacter.schedule.GetDayByDate(plannedEvent.specificDate);
        }

        ScheduleActivity scheduleActivity = new ScheduleActivity(plannedEvent.specificDate.Hour, 1);
        scheduleActivity.eventOwnerID = clientCharacter.GetCharacterID();
        if (otherCharacter != null)
        {
            scheduleActivity.otherCharacterIDs.Add(otherCharacter.GetCharacterID());
        }

        scheduleActivity.location = plannedEvent.locationKey;
        scheduleActivity.scheduleType = ScheduleActivityType.PlannedEvent;
        // The activity key is built from the event type's enum name.
        scheduleActivity.activityKey = "#activity" + plannedEvent.eventType.ToString();

        scheduleActivity.isPlannedByPlayer = true;

        if (!clientCharacterScheduleDay.AddActivity(scheduleActivity))
        {
            Debug.LogError("Couldn't place planned event on schedule for planning character " + clientCharacter.GetDisplayName());
        }

        if (otherCharacter != null && !otherCharacterScheduleDay.AddActivity(scheduleActivity))
        {
            Debug.LogError("Couldn't place planned event on schedule for invited character " + otherCharacter.GetCharacterID() + " - " + otherCharacter.GetDisplayName());
        }
    }

    /// <summary>
    /// Places a player-chosen activity at plannedActivity.hour, returning it or null when either
    /// participant is busy then or TryPlanActivity rejects it. Locations are rebuilt and scored for
    /// that hour with invalidation off, while activities and people are not rescored. A standalone
    /// ActivitySchedulingInfo, not a pooled one, drives the attempt, and a preset personInfo keeps
    /// TryPlanActivity from searching for other companions.
    /// </summary>
    public ScheduleActivity PutPlannedActivityOnSchedule(ScheduleDay day, PlannedActivity plannedActivity)
    {
        Character character = GameWorld.GameState.GetCharacterByID(plannedActivity.clientCharacterID);
        if (!day.IsScheduleEmptyAtHour(plannedActivity.hour))
        {
            return null;
        }

        Character otherCharacter = GameWorld.GameState.GetCharacterByID(plannedActivity.otherCharacterID);
        ScheduleDay otherCharacterScheduleDay = null;

        PersonSchedulingInfo personInfo = null;
        if (otherCharacter != null)
        {
            otherCharacterScheduleDay = otherCharacter.schedule.GetDayByDate(day.date);
            if (!otherCharacterScheduleDay.IsScheduleEmptyAtHour(plannedActivity.hour))
            {
                return null;
            }

            // A fresh person info outside the pool, so it is never scored or ranked; it only
            // carries the relationship for the duration check and ApplySchedulingDecisionData.
            personInfo = new PersonSchedulingInfo();
            personInfo.relationship = character.Relationships.GetRelationshipWithCharacter(plannedActivity.otherCharacterID);
        }

        ResetAllInfo();
        // Only places of interest in town and open at this hour get location entries.
        UpdateSchedulingLocations(plannedActivity.hour);
        DisableLocationInvalidation(); // Dating location is confirmed, don't allow invalidation in this instance
        ScoreActivityPlanForHour(character, day, plannedActivity.hour, true, false, false);
        // Restored straight after scoring so later planning can invalidate locations again.
        EnableLocationInvalidation();

        ActivitySchedulingInfo info = new ActivitySchedulingInfo();
        info.activityKey = plannedActivity.activityKey;
        info.associatedKey = plannedActivity.associatedKey;
        info.activityType = plannedActivity.activityType;

        ScheduleActivity scheduleActivity = new ScheduleActivity(plannedActivity.hour, 1);

        SchedulingDecisionData decisionData = new SchedulingDecisionData();
        decisionData.activity = scheduleActivity;
        decisionData.personInfo = personInfo;

        if (TryPlanActivity(character, day, plannedActivity.hour, info, decisionData))
        {
            scheduleActivity.isPlannedByPlayer = true;
            ApplySchedulingDecisionData(character, day, plannedActivity.hour, decisionData);

            // If the planned activity belongs to a planned event, that event takes the location
            // chosen here.
            PlannedEvent associatedEvent = GameWorld.GameState.GetPlannedEventForPlannedActivity(plannedActivity);
            if (associatedEvent != null)
            {
                associatedEvent.locationKey = scheduleActivity.location;
            }

            return decisionData.activity;
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the location pool for hour: every entry except home is emptied, then each in-town
    /// place of interest open at hour fills the first empty entry, or a new one added to both
    /// lists. Entries beyond the number of open buildings stay empty.
    /// </summary>
    public void UpdateSchedulingLocations(int hour)
    {
        EmptyAllLocationInfo();

        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            Building building = GameWorld.GameState.kittyvilleBuildings[i];
            if (building.buildingType == BuildingType.PlaceOfInterest
                && !LocationHelper.IsOutOfTownLocation(building.spreadsheetKey)
                && LocationHelper.IsLocationOpen(building.spreadsheetKey, hour))
            {
                LocationSchedulingInfo locationInfo = null;
                for (int locInd = 0; locInd < locationPlanningList.size; locInd++)
                {
                    if (locationPlanningList[locInd].IsEmpty)
                    {
                        locationInfo = locationPlanningList[locInd];
                        break;
                    }
                }

                if (locationInfo == null)
                {
                    locationInfo = new LocationSchedulingInfo();
                    locationPlanningList.Add(locationInfo);
                    masterPlanningList.Add(locationInfo);
                }
                locationInfo.building = building;
            }
        }
    }

    /// <summary>
    /// Answers from the current location pool, so it reflects the last UpdateSchedulingLocations
    /// call and location scoring. Home among the activity's potential locations is enough on its
    /// own; otherwise a non-empty, valid place of interest whose spreadsheet key is listed is
    /// needed.
    /// </summary>
    public bool IsAnyLocationAvailable(string activityKey)
    {
        BetterList<string> potentialLocations = InterestOccupationHelper.GetPotentialLocationsForActivity(activityKey);
        if(potentialLocations.Contains(LocationHelper.homeString))
            return true;

        for (int i = 0; i < locationPlanningList.size; i++)
        {
            if (!locationPlanningList[i].IsEmpty
                && !locationPlanningList[i].IsInvalid
                && locationPlanningList[i].building.buildingType == BuildingType.PlaceOfInterest
                && potentialLocations.Contains(locationPlanningList[i].building.spreadsheetKey))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first empty person entry, or allocates one and registers it in both lists; the
    /// caller fills in the relationship.
    /// </summary>
    private PersonSchedulingInfo GetPersonInfoFromPool()
    {
        PersonSchedulingInfo personInfo = null;
        for (int i = 0; i < personPlanningList.size; i++)
        {
            if (personPlanningList[i].IsEmpty)
            {
                personInfo = personPlanningList[i];
                break;
            }
        }

        if (personInfo == null)
        {
            personInfo = new PersonSchedulingInfo();
            personPlanningList.Add(personInfo);
            masterPlanningList.Add(personInfo);
        }

        return personInfo;
    }

    /// <summary>
    /// Refills the six interest slots from the character's first three hobbies and guilty
    /// pleasures, leaving a guilty-pleasure slot cleared unless the inner type has been revealed to
    /// the player and that pleasure is revealed. Then empties the person pool so the caller can add
    /// fresh person options.
    /// </summary>
    private void PrepareActivityPlanForHour(Character character)
    {
        for (int i = 0; i < 3; i++)
        {
            interestPlanningList[i].Clear();
            interestPlanningList[i].activityType = ScheduleActivityType.Interest;
            interestPlanningList[i].activityKey = "#activityName02";
            interestPlanningList[i].associatedKey = character.Personality.hobbies[i];

            // Example: i = 1 writes hobby slot 1 and guilty-pleasure slot 4.
            int guiltyPleasureIndex = 3 + i;
            interestPlanningList[guiltyPleasureIndex].Clear();
            if (character.Personality.hasRevealedInnerTypeToPlayer && character.Personality.guiltyPleasureRevealed[i])
            {
                interestPlanningList[guiltyPleasureIndex].activityType = ScheduleActivityType.Interest;
                interestPlanningList[guiltyPleasureIndex].activityKey = "#activityName02";
                interestPlanningList[guiltyPleasureIndex].associatedKey = character.Personality.guiltyPleasures[i];
            }
        }

        EmptyAllPersonInfo();
    }

    /// <summary>
    /// Scores the selected kinds of info for hour and always finishes by sorting masterPlanningList
    /// ascending by score. Locations are scored against the current character's home key and then
    /// lowered for time already spent there; activities include the six interest slots; people are
    /// scored one by one.
    /// </summary>
    private void ScoreActivityPlanForHour(Character character, ScheduleDay scheduleDay, int hour, 
        bool scoreLocations = true, bool scoreActivities = true, bool scorePeople = true)
    {
        // False when a cancelled activity sits at this hour, meaning the hour is being filled
        // again; the flag is passed to location and activity scoring.
        bool firstTimePlanning = IsFirstTimePlanningActivityAtHour(scheduleDay, hour);

        if (scoreLocations)
        {
            // The shared home entry takes this character's house key in both spreadsheetKey and
            // townKey before any location is scored.
            homeLocationInfo.building.spreadsheetKey = LocationHelper.GetHouseKeyForCharacter(character);
            homeLocationInfo.building.townKey = homeLocationInfo.building.spreadsheetKey;

            for (int i = 0; i < locationPlanningList.size; i++)
            {
                scheduleLocationScoring.ScoreLocationInfo(character, scheduleDay, locationPlanningList[i], hour, firstTimePlanning);
            }

            // Runs after ScoreLocationInfo so the time-spent penalty lands on top of fresh scores.
            UpdateAllLocationScoresForRecentHoursSpent(character, scheduleDay, hour);
        }

        if (scoreActivities)
        {
            for (int i = 0; i < activityPlanningList.size; i++)
            {
                scheduleActivityScoring.ScoreActivityInfo(character, scheduleDay, activityPlanningList[i], hour, firstTimePlanning);
            }

            for (int i = 0; i < interestPlanningList.size; i++)
            {
                scheduleActivityScoring.ScoreActivityInfo(character, scheduleDay, interestPlanningList[i], hour, firstTimePlanning);
            }
        }

        if (scorePeople)
        {
            for (int i = 0; i < personPlanningList.size; i++)
            {
                schedulePersonScoring.ScorePersonInfo(character, scheduleDay, personPlanningList[i], hour);
            }
        }

        // Only sort by score because this only changes the priority of planned activities and not invalid activities
        masterPlanningList.Sort(delegate(SchedulingInfo a, SchedulingInfo b)
        {
            // Ascending order puts the best candidate at the end, where every planning loop
            // begins.
            return a.score.CompareTo(b.score);
        });
    }

    /// <summary>
    /// Adds the decided activity to the character's day and, when a person was chosen, records that
    /// person on the activity and adds the same activity object to their day for the same date.
    /// </summary>
    private void ApplySchedulingDecisionData(Character character, ScheduleDay scheduleDay, int hour, SchedulingDecisionData data)
    {
        scheduleDay.AddActivity(data.activity);

        // If other character involved then also add to their schedule
        if (data.personInfo != null)
        {
            data.activity.AddOtherCharacter(data.personInfo.relationship.characterID);

            Character relationshipCharacter = GameWorld.GameState.GetCharacterByID(data.personInfo.relationship.characterID);
            ScheduleDay relationshipScheduleDay = relationshipCharacter.schedule.GetDayByDate(scheduleDay.date);
            relationshipScheduleDay.AddActivity(data.activity);
        }
    }

    /// <summary>
    /// Same pooling as GetPersonInfoFromPool, but also binds the entry to the given relationship.
    /// </summary>
    private PersonSchedulingInfo AddPersonInfo(CharacterRelationship relationshipWithPerson)
    {
        PersonSchedulingInfo personInfo = null;
        for (int i = 0; i < personPlanningList.size; i++)
        {
            if (personPlanningList[i].IsEmpty)
            {
                personInfo = personPlanningList[i];
                break;
            }
        }

        if (personInfo == null)
        {
            personInfo = new PersonSchedulingInfo();
            personPlanningList.Add(personInfo);
            masterPlanningList.Add(personInfo);
        }

        personInfo.relationship = relationshipWithPerson;

        return personInfo;
    }

    /// <summary>
    /// Penalises locations for every activity on the previous day, when the schedule has one, and
    /// for today's activities found before hour.
    /// </summary>
    private void UpdateAllLocationScoresForRecentHoursSpent(Character character, ScheduleDay scheduleDay, int hour)
    {
        ScheduleDay dayBefore = character.schedule.GetDayBefore(scheduleDay);
        if (dayBefore != null)
        {
            // Dates are a day apart (Not including time)
            // Only need to update score due to recent, don't need to track current activity score for invalidating
            UpdateAllLocationScoresForHoursSpentDuringDay(character, 24, dayBefore);
        }

        // Dates are the same day
        UpdateAllLocationScoresForHoursSpentDuringDay(character, hour, scheduleDay);
    }

    // Go from 12am until hour and get all the currently scheduled activities
    private void UpdateAllLocationScoresForHoursSpentDuringDay(Character character, int hour, ScheduleDay day)
    {
        // Walks activity by activity from midnight, jumping to each activity's end. Empty hours
        // are stepped over one at a time, so activities after a gap are still counted.
        int currentHour = 0;
        while (currentHour < hour)
        {
            ScheduleActivity scheduleActivity = day.GetScheduleActivityForHour(currentHour);

            if (scheduleActivity != null)
            {
                // An activity that runs past the hour limit still counts its full duration.
                UpdateLocationScoreForHoursSpent(scheduleActivity.location, scheduleActivity.duration);

                int activityStart = day.GetActivityStartTime(scheduleActivity);
                currentHour = activityStart + scheduleActivity.duration;
            }
            else
            {
                currentHour++;
            }
        }
    }

    /// <summary>
    /// Lowers the score of the first valid place of interest whose town key matches by 50 per hour;
    /// e.g. 2 hours there yesterday and 1 hour today gives -150 in total. Home is a House, not a
    /// place of interest, so it is never penalised here.
    /// </summary>
    private void UpdateLocationScoreForHoursSpent(string locationTownKey, int hoursSpent)
    {
        for (int locInd = 0; locInd < locationPlanningList.size; locInd++)
        {
            if (!locationPlanningList[locInd].IsEmpty
                && !locationPlanningList[locInd].IsInvalid
                && locationPlanningList[locInd].building.buildingType == BuildingType.PlaceOfInterest
                && ToolBox.StringCompare(locationPlanningList[locInd].building.townKey, locationTownKey))
            {
                locationPlanningList[locInd].score -= 50 * hoursSpent;
                break;
            }
        }
    }

    /// <summary>
    /// Tries to turn activityPlan into a concrete activity for hour, filling decisionData.activity
    /// and returning whether it fits. It rejects solo activities when a person is already attached,
    /// works out a duration per activity type, picks a specific activity and location or checks a
    /// preset one, searches for a companion when none is set, then trims the duration to the
    /// companion's free hours and the location's closing time. A false return may leave
    /// decisionData.activity partly filled.
    /// </summary>
    private bool TryPlanActivity(Character character, ScheduleDay scheduleDay, int hour, ActivitySchedulingInfo activityPlan, SchedulingDecisionData decisionData)
    {
        string activityCondition = ActivityHelper.GetActivityCondition(activityPlan.activityKey);
        
        // The activity's condition string sets companion rules: solo forbids one, and neighbor or
        // shared require one.
        bool activityIsSolo = ToolBox.StringCompare(activityCondition, "solo");

        if (activityIsSolo && decisionData.personInfo != null)
        {
            return false;
        }

        int nextActivityStart = scheduleDay.GetStartTimeOfNextActivity(hour);
        
        int duration = 1;

        // A companion is searched for only when none is preset and the activity isn't solo;
        // several types below switch this off.
        bool planningPersonNeeded = decisionData.personInfo == null 
            && !activityIsSolo;

        if (activityPlan.activityType == ScheduleActivityType.Worrying)
        {
            planningPersonNeeded = false;
            duration = 1;
        }
        else if (activityPlan.activityType == ScheduleActivityType.Sleep)
        {
            planningPersonNeeded = false;

            // With nothing else after hour today, the limit extends into the next day: a first
            // activity there at 7 gives 31, and with no next day the limit is 48.
            if (nextActivityStart == 24)
            {
                ScheduleDay dayAfter = character.schedule.GetDayAfter(scheduleDay);
                if (dayAfter != null)
                {
                    nextActivityStart += dayAfter.GetStartTimeOfNextActivity(0);
                }
                else
                {
                    nextActivityStart = 48;
                }
            }

            // Sleep normally lasts 8 hours; before noon, the duration of a sleep cancelled at
            // hour-1, or else of the last sleep before hour, is subtracted, with a floor of 1.
            int numHoursToSleepBeforeRealignment = 8;
            ScheduleActivity liveInActivity = null;
            ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour - 1, false);

            if (cancelledActivity != null && cancelledActivity.scheduleType == ScheduleActivityType.Sleep)
            {
                liveInActivity = cancelledActivity;
            }

            if (liveInActivity == null)
            {
                liveInActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Sleep, hour);
            }

            if (liveInActivity != null && hour < 12)
            {
                numHoursToSleepBeforeRealignment = Mathf.Max(numHoursToSleepBeforeRealignment - liveInActivity.duration, 1);
            }

            // Example: at hour 5 after a 6-hour sleep, max(8-6, 1) = 2, and with work at 6 the
            // result is min(2, 6-5) = 1 hour.
            duration = Mathf.Min(numHoursToSleepBeforeRealignment, nextActivityStart - hour);
        }
        else if (activityPlan.activityType == ScheduleActivityType.Intimate || activityPlan.activityType == ScheduleActivityType.Spicy)
        {
            // Intimate and spicy always pair with the partner's pooled person info, which is null
            // if the partner has no valid entry.
            decisionData.personInfo = GetPersonPlanningInfoByID(character.Relationships.partnerID);

            planningPersonNeeded = false;
        }
        else if (activityPlan.activityType == ScheduleActivityType.Eating)
        {
            duration = 1;
        }
        else if (activityPlan.activityType == ScheduleActivityType.FreeTime)
        {
            // Random.Range(1, 4) yields 1, 2 or 3 hours, then capped at the gap to the next
            // activity.
            duration = UnityEngine.Random.Range(1, 4);
            duration = Mathf.Min(duration, scheduleDay.GetStartTimeOfNextActivity(hour) - hour);

            if (duration > 1)
            {
                // Free time not guaranteed 3 hours if there is important scheduling coming up
                ScheduleActivity eatingActivity = scheduleDay.GetActivityByType(ScheduleActivityType.Eating);
                ScheduleActivity intimateOrSpicyActivity = scheduleDay.GetLastIntimateOrSpicyActivity(hour);

                // The limit below applies only while the day still lacks an eating activity or
                // GetLastIntimateOrSpicyActivity finds none.
                if (eatingActivity == null || intimateOrSpicyActivity == null)
                {
                    ScheduleActivity workActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Work, 24);
                    ScheduleActivity sleepActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Sleep, 24);

                    // Today's sleep is kept only if it starts at or after hour; otherwise the
                    // first sleep on the next day is used.
                    if (sleepActivity == null || sleepActivity.startTime < hour)
                    {
                        ScheduleDay dayAfter = character.schedule.GetDayAfter(scheduleDay);
                        if (dayAfter != null)
                        {
                            sleepActivity = dayAfter.GetActivityByType(ScheduleActivityType.Sleep);
                        }
                    }

                    // Enough time for guaranteed 3 hours free, no restriction
                    if ((workActivity != null && workActivity.startTime > hour) || (sleepActivity != null && sleepActivity.startTime > hour))
                    {
                        // Example: at hour 15 with a 3-hour draw and work at 17, 15 + 3 > 17, so
                        // free time is cut to 1 hour.
                        if ((workActivity != null && hour + duration > workActivity.startTime) || (sleepActivity != null && hour + duration > sleepActivity.startTime))
                        {
                            duration = 1;
                        }
                    }
                }
            }
        }

        ScheduleActivity activity = decisionData.activity;
        activity.scheduleType = activityPlan.activityType;
        activity.activityKey = activityPlan.activityKey;
        activity.associatedKey = activityPlan.associatedKey;
        activity.eventOwnerID = character.GetCharacterID();

        // Recorded before the person search below, so TryPlanPerson sees an activity and takes its
        // activity-aware branch instead of starting a new activity search.
        decisionData.activityInfo = activityPlan;

        // Category activities are placeholders; a specific key from the matching category list is
        // chosen here along with its location.
        if (activityPlan.activityType == ScheduleActivityType.Active ||
            activityPlan.activityType == ScheduleActivityType.Relaxing ||
            activityPlan.activityType == ScheduleActivityType.Intimate ||
            activityPlan.activityType == ScheduleActivityType.Spicy)
        {
            // Plan specific activity for category
            if (!ChooseSpecificActivityAndLocationForActivityCategory(character, hour, activityPlan, decisionData))
            {
                return false;
            }
        }
        else if (decisionData.locationInfo == null)
        {
            // ChooseLocationForActivity can succeed without a location info when it falls back to
            // home; it then sets activity.location itself, so the null check matters.
            if (ChooseLocationForActivity(character, hour, decisionData))
            {
                if (decisionData.locationInfo != null)
                {
                    activity.location = decisionData.locationInfo.building.townKey;
                }
            }
            else
            {
                // This shouldn't be possible at this stage as the request should fail at the scoring part or we haven't calculated the scoring to set the invalid flag.
                Debug.LogError("Tried to choose a location for an activity but failed. This should not be possible as any errors should be caught in the activity scoring.");
                return false;
            }
        }
        else
        {
            // The location has already been chosen
            // We still need to confirm here that this is a valid location
            string activitySpreadsheetName = activityPlan.activityType != ScheduleActivityType.Interest ? "activities" : "interests";
            string rowKey = activityPlan.activityType != ScheduleActivityType.Interest ? activityPlan.activityKey : activityPlan.associatedKey;
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(activitySpreadsheetName);
            if(!table.TryGetRowByKey(rowKey, ref reusableTableRow))
            {
                return false;
            }

            if (!ToolBox.DelimitedStringContains(reusableTableRow.GetValueFromColumn("Location"), ",", decisionData.locationInfo.building.spreadsheetKey))
            {
                return false;
            }
        }

        bool scoringChanged = false;

        // Only look for a person to include if the activity allows for it
        if (planningPersonNeeded)
        {
            // Person scores are adjusted for this activity and re-sorted before the best valid
            // person is tried.
            scoringChanged = ReRankPersonScoringInfoForActivity(character, scheduleDay, activityPlan);

            for (int i = masterPlanningList.Count - 1; i >= 0; --i)
            {
                if (masterPlanningList[i].IsInvalid)
                {
                    break;
                }

                if (masterPlanningList[i].InfoType == SchedulingInfoType.Person)
                {
                    // TryPlanPerson sets decisionData.personInfo on success, which ends this
                    // search.
                    if (TryPlanPerson(character, scheduleDay, hour, masterPlanningList[i] as PersonSchedulingInfo, decisionData))
                    {
                        break;
                    }
                }
            }
        }

        if (decisionData.personInfo == null)
        {
            // Without a companion, neighbor and shared activities fail. If person scores were
            // adjusted for this activity, they are rescored for the hour and re-sorted so later
            // candidates aren't ranked by this activity's adjustments.
            if(ToolBox.StringCompare(activityCondition, "neighbor") || ToolBox.StringCompare(activityCondition, "shared"))
            {
                if (scoringChanged)
                {
                    for (int i = 0; i < personPlanningList.size; i++)
                    {
                        schedulePersonScoring.ScorePersonInfo(character, scheduleDay, personPlanningList[i], hour);
                    }

                    // Only sort by score because this only changes the priority of planned activities and not invalid activities
                    masterPlanningList.Sort(delegate (SchedulingInfo a, SchedulingInfo b)
                    {
                        return a.score.CompareTo(b.score);
                    });
                }

                return false;
            }
        }

        // Adjust duration
        if (decisionData.personInfo != null)
        {
            Character relationshipCharacter = GameWorld.GameState.GetCharacterByID(decisionData.personInfo.relationship.characterID);
            ScheduleDay relationshipScheduleDay = relationshipCharacter.schedule.GetDayByDate(scheduleDay.date);
            // Example: 3 hours from 14 with the companion busy at 16 becomes the count of their
            // free hours between 14 and 17.
            if (duration > 1 && !relationshipScheduleDay.IsScheduleEmptyAtHour(hour, duration))
            {
                int newDuration = relationshipScheduleDay.GetNumberOfFreeHoursBetweenTimes(hour, hour + duration, true);
                duration = newDuration;
            }
        }

        if (decisionData.locationInfo != null && decisionData.locationInfo.building.buildingType == BuildingType.PlaceOfInterest)
        {
            int locationOpeningTime = LocationHelper.GetLocationOpeningTime(decisionData.locationInfo.building.spreadsheetKey);
            int locationClosingTime = LocationHelper.GetLocationClosingTime(decisionData.locationInfo.building.spreadsheetKey);

            // Locations that close after midnight close on the following day, unless the hour is
            // already past midnight
            if (locationClosingTime < locationOpeningTime && hour >= locationClosingTime)
            {
                locationClosingTime += 24;
            }

            // Example: a place open 18 to 2 at hour 20 gives closing 26, so at most 6 hours; at
            // hour 1 closing stays 2, giving 1 hour. One-hour activities are never shortened here.
            if (duration > 1)
            {
                duration = Mathf.Min(duration, locationClosingTime - hour);
            }
        }

        activity.duration = duration;

        return true;
    }

    /// <summary>
    /// Tries to pair personPlan's character with the plan in planningData. The other character must
    /// be free at hour; only eating may slide to the first hour within the next three where both
    /// are free. With an activity already chosen, the pairing is accepted if the activity stays
    /// valid for the other character; with none yet, the person is fixed and the best matching
    /// activity is searched for with them.
    /// </summary>
    private bool TryPlanPerson(Character character, ScheduleDay scheduleDay, int hour, PersonSchedulingInfo personPlan, SchedulingDecisionData planningData)
    {
        Character otherCharacter = GameWorld.GameState.GetCharacterByID(personPlan.relationship.characterID);
        ScheduleDay otherCharacterScheduleDay = otherCharacter.schedule.GetDayByDate(scheduleDay.date);

        int personPlanHour = hour;
        if (!otherCharacterScheduleDay.IsScheduleEmptyAtHour(hour, 1))
        {
            // Place the eating activity after the time they have busy
            if (planningData.activityInfo != null && planningData.activityInfo.activityType == ScheduleActivityType.Eating)
            {
                int hoursToLookAhead = 4;

                // Checks hour+1 to hour+3, stopping before 24; e.g. from 21 only 22 and 23 are
                // tried.
                for (int i = hour + 1; i < 24 && i < hour + hoursToLookAhead; i++)
                {
                    if (scheduleDay.IsScheduleEmptyAtHour(i, 1) && otherCharacterScheduleDay.IsScheduleEmptyAtHour(i, 1))
                    {
                        personPlanHour = i;
                        break;
                    }
                }
            }

            // Still at hour means no shared free hour was found, or the activity isn't eating.
            if (personPlanHour == hour)
            {
                return false;
            }
        }

        if (planningData.activityInfo != null)
        {
            bool retryPersonWithActivity = false;

            // Couple eating is guaranteed
            if (planningData.activityInfo.activityType == ScheduleActivityType.Eating)
            {
                // Eating with the partner goes ahead whatever the partner's score, unless the
                // relationship needs resolving; any other activity needs a non-negative person
                // score.
                if (character.Relationships.partnerID == personPlan.relationship.characterID && !personPlan.relationship.needsResolving)
                {
                    retryPersonWithActivity = true;
                }
            }
            else
            {
                retryPersonWithActivity = personPlan.score >= 0;
            }

            if (retryPersonWithActivity)
            {
                // Adjusts the activity's score and validity for the other character; an invalid
                // result rejects this person.
                scheduleActivityScoring.UpdateActivityInfoForOtherCharacter(character, scheduleDay, planningData.activityInfo, otherCharacter, otherCharacterScheduleDay, personPlan.relationship);

                if (!planningData.activityInfo.IsInvalid)
                {
                    planningData.personInfo = personPlan;

                    if (personPlanHour != hour)
                    {
                        // A later shared free hour moves the activity's start.
                        planningData.activity.startTime = personPlanHour;
                    }

                    return true;
                }
                else
                {
                    // Not a good match, restore the activity scoring
                    bool firstTimePlanning = IsFirstTimePlanningActivityAtHour(scheduleDay, hour);
                    // Rescoring for the character alone keeps the shared activity info from
                    // carrying this person's adjustments into the next attempt.
                    scheduleActivityScoring.ScoreActivityInfo(character, scheduleDay, planningData.activityInfo, hour, firstTimePlanning);
                }
            }
        }
        else
        {
            // We've found a valid match, sort the activities so we use the highest scoring activity

            planningData.personInfo = personPlan;

            // Since the person has changed we need to ensure the scoring of all activities is correct
            for (int i = masterPlanningList.Count - 1; i >= 0; --i)
            {
                if (masterPlanningList[i].IsInvalid)
                {
                    break;
                }

                if (masterPlanningList[i].InfoType == SchedulingInfoType.Activity)
                {
                    // Only activities above the first invalid entry are adjusted, as those are the
                    // only ones the search below can reach.
                    scheduleActivityScoring.UpdateActivityInfoForOtherCharacter(character, scheduleDay, masterPlanningList[i] as ActivitySchedulingInfo, otherCharacter, otherCharacterScheduleDay, personPlan.relationship);
                }
            }

            // Only sort by score because this only changes the priority of planned activities and not invalid activities
            masterPlanningList.Sort(delegate (SchedulingInfo a, SchedulingInfo b)
            {
                return a.score.CompareTo(b.score);
            });

            for (int i = masterPlanningList.Count - 1; i >= 0; --i)
            {
                if (masterPlanningList[i].IsInvalid)
                {
                    break;
                }

                if (masterPlanningList[i].InfoType == SchedulingInfoType.Activity)
                {
                    // The person is already set, so these TryPlanActivity calls skip their own
                    // person search and go straight to location and duration.
                    if (TryPlanActivity(character, scheduleDay, hour, masterPlanningList[i] as ActivitySchedulingInfo, planningData))
                    {
                        return true;
                    }
                }
            }

            // Failed to find an activity with this person. Restore the activity scoring
            bool firstTimePlanning = IsFirstTimePlanningActivityAtHour(scheduleDay, hour);
            // This restore covers every activity entry, including those below the first invalid
            // entry.
            for (int i = masterPlanningList.Count - 1; i >= 0; --i)
            {
                if (masterPlanningList[i].InfoType == SchedulingInfoType.Activity)
                {
                    scheduleActivityScoring.ScoreActivityInfo(character, scheduleDay, masterPlanningList[i] as ActivitySchedulingInfo, hour, firstTimePlanning);
                }
            }

            // Only sort by score because this only changes the priority of planned activities and not invalid activities
            masterPlanningList.Sort(delegate (SchedulingInfo a, SchedulingInfo b)
            {
                return a.score.CompareTo(b.score);
            });

            return false;
        }

        return false;
    }

    /// <summary>
    /// Fixes this location and returns true for the first valid activity, in score order, whose
    /// location list accepts it; otherwise clears the location again so the next candidate starts
    /// without one.
    /// </summary>
    private bool TryPlanLocation(Character character, ScheduleDay scheduleDay, int hour, LocationSchedulingInfo locationPlan, SchedulingDecisionData planningData)
    {
        planningData.locationInfo = locationPlan;

        for (int i = masterPlanningList.Count - 1; i >= 0; --i) 
        {
            if (masterPlanningList[i].IsInvalid) 
            {
                break;
            }
            if (masterPlanningList[i].InfoType == SchedulingInfoType.Activity)
            {
                if (TryPlanActivity(character, scheduleDay, hour, masterPlanningList[i] as ActivitySchedulingInfo, planningData))
                {
                    // Found activity that the location qualifies for
                    planningData.activity.location = locationPlan.building.townKey;
                    return true;
                }
            }
        }

        planningData.locationInfo = null;

        // We don't have a matching activity
        return false;
    }

    /// <summary>
    /// Finds where an activity can happen from the comma-separated Location column of its interests
    /// or activities row, taking the highest-scoring qualifying entry listed there. Returns true
    /// with locationInfo set; true with only activity.location set to the character's house when
    /// home is allowed and no entry qualified; or false.
    /// </summary>
    private bool ChooseLocationForActivity(Character character, int hour, SchedulingDecisionData decisionData)
    {
        string locationKeys = string.Empty;

        // Some activities have specific location keys that we should take into account

        reusableTableRow.Reset();
        if (decisionData.activity.scheduleType == ScheduleActivityType.Interest)
        {
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");
            table.TryGetRowByKey(decisionData.activityInfo.associatedKey, ref reusableTableRow);
            locationKeys = reusableTableRow.GetValueFromColumn("Location");
        }
        else
        {
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
            table.TryGetRowByKey(decisionData.activityInfo.activityKey, ref reusableTableRow);
            locationKeys = reusableTableRow.GetValueFromColumn("Location");
        }

        bool activityHasHomeLocation = ToolBox.DelimitedStringContains(locationKeys, ",", LocationHelper.homeString);
        bool interestNeedsLocation = decisionData.activity.scheduleType == ScheduleActivityType.Interest;
        // Interests, and activities that can't happen at home, accept any still-valid listed
        // location whatever its score; others need a non-negative score, except free time, which
        // also takes scores down to -100.
        bool requiresValidLocation = interestNeedsLocation || !activityHasHomeLocation;

        for (int i = masterPlanningList.Count - 1; i >= 0; --i)
        {
            if (masterPlanningList[i].IsInvalid)
            {
                break;
            }

            if (masterPlanningList[i].InfoType == SchedulingInfoType.Location)
            {
                LocationSchedulingInfo info = masterPlanningList[i] as LocationSchedulingInfo;

                // Free time activities may still use locations with a mildly negative score
                int NegativeScoreCheckForHealthLocations = -100;
                
                // Example for free time: a listed location at -80 qualifies, while one at -150
                // doesn't and the loop moves on.
                bool allowFreeTimeHomeActivity = decisionData.activity.scheduleType == ScheduleActivityType.FreeTime && !(info.score < NegativeScoreCheckForHealthLocations);

                if (info.score >= 0 || requiresValidLocation || allowFreeTimeHomeActivity)
                {
                    if (ToolBox.DelimitedStringContains(locationKeys, ",", info.building.spreadsheetKey))
                    {
                        decisionData.locationInfo = info;
                        return true;
                    }
                }
            }
        }

        // Home is the fallback and leaves locationInfo null.
        if (activityHasHomeLocation)
        {
            decisionData.activity.location = LocationHelper.GetHouseKeyForCharacter(character);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first non-empty, valid person entry bound to characterID, or null.
    /// </summary>
    private PersonSchedulingInfo GetPersonPlanningInfoByID(int characterID)
    {
        for (int i = 0; i < personPlanningList.size; i++)
        {
            if (!personPlanningList[i].IsInvalid 
                && !personPlanningList[i].IsEmpty 
                && personPlanningList[i].relationship.characterID == characterID)
            {
                return personPlanningList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a concrete key for a category at random, trying each key at most once, until one has a
    /// valid location. With a preset location the key's Location column must contain it; otherwise
    /// ChooseLocationForActivity picks one. Writing the key into activityPlan first matters because
    /// ChooseLocationForActivity reads it from decisionData.activityInfo, which is this same plan.
    /// </summary>
    private bool ChooseSpecificActivityAndLocationForActivityCategory(Character character, int hour, ActivitySchedulingInfo activityPlan, SchedulingDecisionData decisionData)
    {
        BetterList<string> listToUse = null;

        // If the activity plan category is a restricted category then it is filtered at the initial activity ranking stage
        // So we don't check again here 
        switch (activityPlan.activityType)
        {
            case ScheduleActivityType.Active:             listToUse = activeActivityKeyList; break;
            case ScheduleActivityType.Relaxing:           listToUse = relaxedActivityKeyList; break;
            case ScheduleActivityType.Intimate:           listToUse = romanticActivityKeyList; break;
            case ScheduleActivityType.Spicy:              listToUse = spicyActivityKeyList; break;
        }

        if (listToUse != null)
        {
            SpreadsheetTable activityTable = SpreadsheetDatabase.Instance.GetTable("activities");
            // The first i entries are always the untried keys because each rejected key moves to
            // the end; e.g. with four keys, a rejected pick from 0 to 3 goes to index 3 and the
            // next draw is from 0 to 2.
            for (int i = listToUse.Count; i > 0; i--)
            {
                string activityKey = listToUse[UnityEngine.Random.Range(0, i)];
                // The pooled category info keeps whichever key was tried last, even when every key
                // fails.
                activityPlan.activityKey = activityKey;
                
                bool foundValidLocation = false;
                if (decisionData.locationInfo != null)
                {
                    if (!activityTable.TryGetRowByKey(activityKey, ref reusableTableRow))
                    {
                        // A key missing from the activities table ends the whole search, not just
                        // this key.
                        return false;
                    }

                    if (ToolBox.DelimitedStringContains(reusableTableRow.GetValueFromColumn("Location"), ",", decisionData.locationInfo.building.spreadsheetKey))
                    {
                        foundValidLocation = true;
                    }
                }
                else if (ChooseLocationForActivity(character, hour, decisionData))
                {
                    // Choosing location checks for specific location requirement in the activity or interest data and falls back to home location
                    foundValidLocation = true;
                }

                if (foundValidLocation)
                {
                    decisionData.activity.activityKey = activityKey;

                    if (decisionData.locationInfo != null)
                    {
                        decisionData.activity.location = decisionData.locationInfo.building.townKey;
                    }

                    return true;
                }

                // Cycle the rejected key to the end of the list so it isn't picked again
                listToUse.Remove(activityKey);
                listToUse.Add(activityKey);
            }
        }

        if (decisionData.locationInfo == null)
            Debug.LogWarning("Couldn't find a valid specific activity for category : " + activityPlan.activityType + " for character " + character.GetDisplayName());
        
        return false;
    }

    /// <summary>
    /// Lets each non-empty, valid person entry adjust its score for activityInfo, and re-sorts
    /// masterPlanningList only if some entry changed. The return value tells TryPlanActivity
    /// whether to rescore people after a failed search.
    /// </summary>
    private bool ReRankPersonScoringInfoForActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo activityInfo)
    {
        bool infoChanged = false;

        for (int i = 0; i < personPlanningList.size; i++)
        {
            if (!personPlanningList[i].IsEmpty 
                && !personPlanningList[i].IsInvalid 
                && schedulePersonScoring.UpdatePersonInfoForActivity(character, scheduleDay, personPlanningList[i], activityInfo))
            {
                infoChanged = true;
            }
        }

        if (infoChanged)
        {
            // Only sort by score because this only changes the priority of planned activities and not invalid activities
            masterPlanningList.Sort(delegate (SchedulingInfo a, SchedulingInfo b)
            {
                return a.score.CompareTo(b.score);
            });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the day's work shift when the occupation has one: 8 hours from 5 (early), 19 (late), 22
    /// (night) or 8 for any other type. Earlier activities running into the shift start are
    /// shortened first. Out-of-town work adds a one-hour leaving activity before the shift and a
    /// return activity after it.
    /// </summary>
    public void MakeWorkShift(Character character, ScheduleDay day)
    {
        OccupationShiftType shiftType = character.Occupation.GetShiftTypeForDate(day.date, GameWorld.GameTime.CurrentDateTime);
        if (shiftType != OccupationShiftType.None)
        {
            int shiftTime = 8; // Shift Length
            int startTime = 8;

            switch (shiftType)
            {
                case OccupationShiftType.Early: startTime = 5; break;
                case OccupationShiftType.Late: startTime = 19; break;
                case OccupationShiftType.Night: startTime = 22; break;
            }


            ScheduleActivity shiftActivity = new ScheduleActivity(startTime, shiftTime);

            shiftActivity.MakeWorkActivity(character);

            // If this is an out of town job set the location here
            if (character.Occupation.locationType == OccupationLocationType.Fixed)
            {
                shiftActivity.location = character.Occupation.location;
            }
            else
            {
                // Jobs that move between town locations need at least one; with none, the shift
                // happens out of town.
                int numPotentialLocations = LocationHelper.GetNumberOfActivityLocationsInTown(false, true);

                // If we don't have access to any activity locations then put it out of town
                if (numPotentialLocations == 0)
                {
                    shiftActivity.location = LocationHelper.outOfTownLocationKey;
                }
                else
                {
                    // If this is an active change job then set the shift to the random activity location and randomise the shift duration
                    if (character.Occupation.locationType == OccupationLocationType.ChangesEveryDay)
                    {
                        shiftActivity.location = character.Occupation.GetRandomPotentialLocation();
                    }
                    else if (character.Occupation.locationType == OccupationLocationType.ChangesThroughoutDay)
                    {
                        // The first block covers 1 to 3 hours; the loop below adds blocks at
                        // random locations until 8 hours are covered.
                        shiftActivity.duration = UnityEngine.Random.Range(1, 4);
                        shiftActivity.location = character.Occupation.GetRandomPotentialLocation();
                    }
                }
            }

            // Traveling follows the final location, so a fixed out-of-town location also counts.
            bool traveling = ToolBox.StringCompare(shiftActivity.location, LocationHelper.outOfTownLocationKey);
            // Out-of-town shifts need the hour before the start free for the leaving activity, so
            // earlier activities must end by start-1.
            int max_shiftEndTime = !traveling ? startTime : startTime - 1;

            int endTime = 0;
            while (endTime < max_shiftEndTime)
            {
                ScheduleActivity scheduleActivity = day.GetScheduleActivityForHour(endTime);

                if (scheduleActivity != null)
                {
                    int startOfActivity = day.GetActivityStartTime(scheduleActivity);
                    int activityEnd = startOfActivity + scheduleActivity.duration;
                    // Example: traveling to an 8:00 shift gives a limit of 7; an activity from 0
                    // lasting 8 hours ends at 8 and is cut by 1 to end at 7.
                    if (activityEnd > max_shiftEndTime)
                    {
                        // This is a mid-way activity, reduce it so it doesn't stop anyone going to work
                        scheduleActivity.duration -= (startOfActivity + scheduleActivity.duration) - max_shiftEndTime;
                    }

                    endTime = startOfActivity + scheduleActivity.duration;
                }
                else
                {
                    endTime++;
                }
            }

            day.AddActivity(shiftActivity);

            if (character.Occupation.locationType == OccupationLocationType.ChangesThroughoutDay)
            {
                int shiftDurationCurrent = shiftActivity.duration;

                while (shiftDurationCurrent < shiftTime)
                {
                    int ExtraHoursToWorkShiftDuration = shiftTime - shiftDurationCurrent;
                    // Each block is at most the remaining hours, so blocks add up to exactly 8;
                    // e.g. a first block of 2 leaves 6, a draw of 3 leaves 3, a draw of 1 leaves
                    // 2, and the last block is exactly 2.
                    if (ExtraHoursToWorkShiftDuration >= 3)
                    {
                        ExtraHoursToWorkShiftDuration = UnityEngine.Random.Range(1, 4);
                    }

                    // Each block starts where the previous one ended, counted from the shift
                    // start.
                    ScheduleActivity extraWorkActivity = new ScheduleActivity(startTime + shiftDurationCurrent, ExtraHoursToWorkShiftDuration);
                    extraWorkActivity.MakeWorkActivity(character);

                    day.AddActivity(extraWorkActivity);

                    extraWorkActivity.location = character.Occupation.GetRandomPotentialLocation();

                    shiftDurationCurrent += ExtraHoursToWorkShiftDuration;
                }
            }

            if (traveling)
            {
                ScheduleActivity leavingTownActivity = new ScheduleActivity(startTime - 1, 1);

                leavingTownActivity.activityKey = "#activityName92";
                leavingTownActivity.scheduleType = ScheduleActivityType.Other;
                leavingTownActivity.eventOwnerID = character.GetCharacterID();
                leavingTownActivity.location = LocationHelper.outOfTownLocationKey;

                day.AddActivity(leavingTownActivity);

                // The return activity takes the hour right after the 8-hour shift, e.g. 16 for a
                // shift at 8.
                ScheduleActivity returnToTownActivity = new ScheduleActivity(startTime + shiftTime, 1);
                
                returnToTownActivity.activityKey = "#activityName93";
                returnToTownActivity.scheduleType = ScheduleActivityType.Other;
                returnToTownActivity.eventOwnerID = character.GetCharacterID();
                returnToTownActivity.location = LocationHelper.outOfTownLocationKey;

                day.AddActivity(returnToTownActivity);
            }
        }
    }

    /// <summary>
    /// Adds an 8-hour sleep at home, with start hours past 24 falling in the next day. The start is
    /// set from today's and tomorrow's shifts so sleep ends as a shift begins or starts as one
    /// ends, an hour earlier or later when the occupation is out of town, leaving room for the
    /// travel activity.
    /// </summary>
    public void MakeDefaultSleep(Character character, ScheduleDay day)
    {
        OccupationShiftType currentSchedule = character.Occupation.GetShiftTypeForDate(day.date, GameWorld.GameTime.CurrentDateTime);
        OccupationShiftType tomorrowSchedule = character.Occupation.GetShiftTypeForDate(day.date.AddDays(1), GameWorld.GameTime.CurrentDateTime);
        bool outOfTown = ToolBox.StringCompare(character.Occupation.location, LocationHelper.outOfTownLocationKey);

        int startTime = 24;

        // Checked in this order, so a day shift today or tomorrow wins over every other case; with
        // no matching shift, sleep starts at midnight (24).
        if (currentSchedule == OccupationShiftType.Day || tomorrowSchedule == OccupationShiftType.Day)
        {
            if (outOfTown)
                startTime = 23;
        }
        else if (currentSchedule == OccupationShiftType.Late)
        {
            // A late shift 19 to 27 ends at 3 next morning; sleep starts then, or an hour later
            // after the return trip.
            if (outOfTown)
                startTime = 28;
            else
                startTime = 27;
        }
        else if (currentSchedule == OccupationShiftType.Early || tomorrowSchedule == OccupationShiftType.Early)
        {
            // An early shift at 5 next morning: 8 hours from 21 ends at 29, which is 5.
            if (outOfTown)
                startTime = 20;
            else
                startTime = 21;
        }
        else if (currentSchedule == OccupationShiftType.Night)
        {
            // A night shift 22 to 30 ends at 6 next morning.
            if (outOfTown)
                startTime = 31;
            else
                startTime = 30;
        }

        // If the chosen hour is taken, sleep starts when that activity ends.
        ScheduleActivity scheduleActivity = day.GetScheduleActivityForHour(startTime);
        if (scheduleActivity != null)
            startTime = scheduleActivity.startTime + scheduleActivity.duration;

        ScheduleActivity sleepActivity = new ScheduleActivity(startTime, 8);

        sleepActivity.MakeSleepActivity(character);
        sleepActivity.location = LocationHelper.GetHouseKeyForCharacter(character);

        // On a failed add, sleep moves once to the end of the last activity found in its 8-hour
        // span and is added again; a second failure isn't retried.
        if (!day.AddActivity(sleepActivity))
        {
            for (int i = startTime; i < startTime + sleepActivity.duration; i++)
            {
                ScheduleActivity activity = day.GetScheduleActivityForHour(i);
                if (activity != null)
                    scheduleActivity = activity;
            }

            if (scheduleActivity != null)
            {
                startTime = scheduleActivity.startTime + scheduleActivity.duration;
                sleepActivity.startTime = startTime;

                day.AddActivity(sleepActivity);
            }
        }
    }

    /// <summary>
    /// Paired with EnableLocationInvalidation around scoring, as in PutPlannedActivityOnSchedule,
    /// so invalidation isn't left off for later planning.
    /// </summary>
    public void DisableLocationInvalidation()
    {
        scheduleLocationScoring.LocationsCanBeInvalidated = false;
    }

    public void EnableLocationInvalidation()
    {
        scheduleLocationScoring.LocationsCanBeInvalidated = true;
    }

    /// <summary>
    /// The home entry is kept so home always remains a location option.
    /// </summary>
    private void EmptyAllLocationInfo()
    {
        for (int i = 0; i < locationPlanningList.size; i++)
        {
            if (locationPlanningList[i] != homeLocationInfo)
            {
                locationPlanningList[i].Clear();
            }
        }
    }

    /// <summary>
    /// Unlike EmptyAllLocationInfo, this covers the home entry too.
    /// </summary>
    private void ResetAllLocationInfo()
    {
        for (int i = 0; i < locationPlanningList.size; i++)
        {
            locationPlanningList[i].Reset();
        }
    }

    /// <summary>
    /// Called before each hourly plan so person options are rebuilt from scratch.
    /// </summary>
    private void EmptyAllPersonInfo()
    {
        for (int i = 0; i < personPlanningList.size; i++)
        {
            personPlanningList[i].Clear();
        }
    }

    private void ResetAllPersonInfo()
    {
        for (int i = 0; i < personPlanningList.size; i++)
        {
            personPlanningList[i].Reset();
        }
    }

    private void ResetAllInfo()
    {
        for (int i = 0; i < masterPlanningList.Count; i++)
        {
            masterPlanningList[i].Reset();
        }
    }

    /// <summary>
    /// Returns true unless a cancelled activity is found at hour, which means the hour is being
    /// filled again.
    /// </summary>
    private bool IsFirstTimePlanningActivityAtHour(ScheduleDay scheduleDay, int hour)
    {
        ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour, false);
        if (cancelledActivity != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the fixed pools once: one info per free-time activity row, one per category (active,
    /// relaxing, intimate, spicy, chores, eating, sleep), six interest slots and the home location,
    /// each added to its typed list and to masterPlanningList. PrepareActivityPlanForHour indexes
    /// the interest slots 0 to 5, so the count of six must match.
    /// </summary>
    private void SetupInitialSchedulingInfo()
    {
        BetterList<SpreadsheetTableRow> freeTimeActivities = InterestOccupationHelper.GetListOfActivitiesForCategory("free-time");
        for (int i = 0; i < freeTimeActivities.size; i++)
        {
            ActivitySchedulingInfo activityInfo = new ActivitySchedulingInfo();
            activityInfo.activityKey = freeTimeActivities[i].GetValueFromColumnIndex(0);
            activityInfo.activityType = ScheduleActivityType.FreeTime;

            activityPlanningList.Add(activityInfo);
            masterPlanningList.Add(activityInfo);
        }

        ActivitySchedulingInfo activeActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Active, "#activityName03");
        activityPlanningList.Add(activeActivityInfo);
        masterPlanningList.Add(activeActivityInfo);

        ActivitySchedulingInfo relaxedActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Relaxing, "#activityName65");
        activityPlanningList.Add(relaxedActivityInfo);
        masterPlanningList.Add(relaxedActivityInfo);

        ActivitySchedulingInfo romanticActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Intimate, "#activityName07");
        activityPlanningList.Add(romanticActivityInfo);
        masterPlanningList.Add(romanticActivityInfo);

        ActivitySchedulingInfo spicyActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Spicy, "#activityName06");
        activityPlanningList.Add(spicyActivityInfo);
        masterPlanningList.Add(spicyActivityInfo);

        ActivitySchedulingInfo choresActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Chores, "#activityName12");
        activityPlanningList.Add(choresActivityInfo);
        masterPlanningList.Add(choresActivityInfo);

        ActivitySchedulingInfo eatingActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Eating, "#activityName10");
        activityPlanningList.Add(eatingActivityInfo);
        masterPlanningList.Add(eatingActivityInfo);

        ActivitySchedulingInfo sleepActivityInfo = new ActivitySchedulingInfo(ScheduleActivityType.Sleep, "#activityName08");
        activityPlanningList.Add(sleepActivityInfo);
        masterPlanningList.Add(sleepActivityInfo);

        // Interest activityInfo are ever of the type Interest and the activity key is the same.
        // Associated key changes in person planning allowing us to preset this data
        for (int i = 0; i < 6; i++)
        {
            ActivitySchedulingInfo interestPlan = new ActivitySchedulingInfo(ScheduleActivityType.Interest, string.Empty);
            interestPlanningList.Add(interestPlan);
            masterPlanningList.Add(interestPlan);
        }

        // Home is a House, not a place of interest, so it escapes the time-spent penalty, the
        // place-of-interest availability check and the opening-hours trim; its keys are rewritten
        // per character during scoring.
        Building homeBuilding = new Building();
        homeBuilding.buildingType = BuildingType.House;
        homeBuilding.spreadsheetKey = "home";
        homeLocationInfo = new LocationSchedulingInfo();
        homeLocationInfo.building = homeBuilding;
        locationPlanningList.Add(homeLocationInfo);
        masterPlanningList.Add(homeLocationInfo);
    }

    /// <summary>
    /// Appends the key (column 0) of every activities row whose Category equals spreadsheetCategory
    /// to activityKeyList, keeping anything already there.
    /// </summary>
    private void SetupActivityCategoryList(BetterList<string> activityKeyList, string spreadsheetCategory)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        BetterList<SpreadsheetTableRow> rows = table.GetAllRowsWithColumnValue("Category", spreadsheetCategory);

        for (int i = 0; i < rows.size; i++)
        {
            activityKeyList.Add(rows[i].GetValueFromColumnIndex(0));
        }
    }
}
