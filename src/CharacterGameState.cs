/*
 * Holds the game state kept for each character: dates, planned activities, daily lists and
 * counters, and tracking objects for activities, social posts, chores, advice, scenarios and
 * problem-game data. The date fields start at DateTime.MinValue until SetupForMoveIn sets them
 * from the move-in time. Planned activities are found by a linear scan, either by the other
 * character's ID or by a pair of keys.
 */
using System;
using UnityEngine;
using Extensions;

public class CharacterGameState
{
    public DateTime moveInDate = DateTime.MinValue;
    public DateTime lastTimeComplainedAboutNowhereToDoInterest = DateTime.MinValue;

    public BetterList<PlannedActivity> plannedActivities = new BetterList<PlannedActivity>();
    public BetterList<string> locationsScoredToday = new BetterList<string>();
    public BetterList<string> locationNPCsMet = new BetterList<string>();
    public BetterList<int> charactersCameOutToo = new BetterList<int>();

    public int mistakesMadeInProblemGame = 0;
    public CharacterOpinion lastOpinionDiscussedInProblemGame;

    public int numberOfSoloFreeTimeActivitiesToday;

    // Did the player state that they stopped doing their bad habit
    public bool stoppedDoingBadHabit;
    public int newProblemsSinceResolvingBadHabit;

    public int numberOfGuiltyAffairUpdatesToday;

    public DateTime timeToUpdateOpinionOnInterestsWithFriends;

    public CurrentActivityTracking currentActivityTracking = new CurrentActivityTracking();
    public SocialTimelineTracking timelineTracking = new SocialTimelineTracking();
    public ChoresTracking choresTracking = new ChoresTracking();
    public CharacterAdviceTracking adviceTracking = new CharacterAdviceTracking();
    public CharacterScenarioTracking scenarioTracking = new CharacterScenarioTracking();

    #region Character Level Up
    public LevelUpMakeovers levelUpMakeovers;
    public ProblemGameDataTracking problemGameDataTracking = new ProblemGameDataTracking();
    #endregion

    /// <summary>
    /// Seeds the date fields from the move-in time and schedules the update of opinions on
    /// interests with friends for five days later.
    /// </summary>
    public void SetupForMoveIn(DateTime dt)
    {
        moveInDate = dt;
        lastTimeComplainedAboutNowhereToDoInterest = dt;
        timeToUpdateOpinionOnInterestsWithFriends = dt.AddDays(5);
        timelineTracking.lastNonsensePostTime = dt;
    }

    #region Activity Propose Helper
    /// <summary>
    /// Is there an planned activity with the specified character
    /// </summary>
    public bool HasPlannedActivityWithCharacter(int characterID)
    {
        for (int i = 0; i < plannedActivities.size; ++i)
        {
            if (plannedActivities[i].otherCharacterID == characterID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Removed all activities booked with a specific character
    /// </summary>
    public void RemovePlannedActivitesWithCharacter(int characterID)
    {
        // Walks backwards so that RemoveAt does not shift an unvisited entry into the current
        // index and skip it.
        for (int i = plannedActivities.size - 1; i >= 0; --i)
        {
            if (plannedActivities[i].otherCharacterID == characterID)
                plannedActivities.RemoveAt(i);
        }
    }

    /// <summary>
    /// Returns the first activity with that character, or null if there is none.
    /// </summary>
    public PlannedActivity GetPlannedActivityWithCharacter(int characterID)
    {
        for (int i = 0; i < plannedActivities.size; ++i)
        {
            if (plannedActivities[i].otherCharacterID == characterID)
                return plannedActivities[i];
        }

        return null;
    }

    /// <summary>
    /// Both the activity key and the associated key must match; returns the first such activity, or
    /// null.
    /// </summary>
    public PlannedActivity GetPlannedActivity(string key, string associatedKey)
    {
        for (int i = 0; i < plannedActivities.size; ++i)
        {
            if (ToolBox.StringCompare(plannedActivities[i].activityKey, key)
                && ToolBox.StringCompare(plannedActivities[i].associatedKey, associatedKey))
            {
                return plannedActivities[i];
            }
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Only locationsScoredToday is cleared; the other per-day counters are left as they are.
    /// </summary>
    public void ResetAtEndOfDay()
    {
        locationsScoredToday.Clear();
    }
}

/// <summary>
/// Holds the scores and contacts for the current activity; Reset returns every field listed here to
/// its starting value.
/// </summary>
public class CurrentActivityTracking
{
    /// <summary>
    /// Activities
    /// </summary>
    public int activityScore = 0; // sum of all activities, positive and negative so far during the night.
    public int locationScore = 0;
    public int cancelledActivityScore = 0; // For character reactions to when the other character cancels.
    public bool avoidFarAwayLocations = false;
   
    public GameSimulationCharacterInteraction characterInteraction = new GameSimulationCharacterInteraction();
    public BetterList<int> interactedCharacterIDList = BetterList<int>.Create(4);

    public bool HasInteractionWithCharacter(int characterID)
    {
        return interactedCharacterIDList.Contains(characterID);
    }

    public void Reset()
    {
        characterInteraction.Reset();
        interactedCharacterIDList.Clear();
        activityScore = 0;
        locationScore = 0;
        cancelledActivityScore = 0;
        avoidFarAwayLocations = false;
    }
}

public class SocialTimelineTracking
{
    /// <summary>
    /// Telling the story
    /// </summary>
    public DateTime lastSleepPostTime = DateTime.MinValue;
    //*This stops us repeating ourselves. The value may need to be higher than the number which might be displayed in the activity, since some may not be displayed depending on interest or game situation.
    public DateTime lastNonsensePostTime = DateTime.MinValue;
    /// <summary>
    /// Holds at most six post keys, the capacity given here.
    /// </summary>
    public CircularBuffer<string> recentNonsensePostKeys = new CircularBuffer<string>(6);
}

public class ChoresTracking
{
    public bool skippedLastChore;
}

public class CharacterScenarioTracking
{
    public DateTime lastPersonalityDateTime;
}

/// <summary>
/// Records a character's stay: the move-out time, counts of job changes, level-up attempts and
/// problems, and a happy-ending flag.
/// </summary>
public class CharacterHistory
{
    public DateTime moveOutDateTime;
    public int occupationChanges;
    public int levelUpAttempts;
    public int problems;
    public bool happyEverAfter;
}
