/*
 * Scores schedule activities for characters, builds display text for them and finds planned
 * activities that have nowhere to happen. ScoreActivity is the base rule: it maps an activity type
 * to a small integer from the character's personality flags, from food scoring or from interest
 * scoring. The shared, observed and cancelled variants adjust or override that score. Activity
 * metadata comes from the "activities" and "interests" spreadsheet tables through one static
 * reusable row, so each lookup overwrites the row the previous one read. The text helpers look up
 * localized strings and fill the @activity tokens.
 */
using FullSerializer;
using System;
using UnityEngine;

public static class ActivityHelper 
{
    /// <summary>
    /// Shared scorer for Interest activities, used both when a character does the activity and when
    /// the character is invited to it.
    /// </summary>
    public static CharacterScoring characterScoring = new CharacterScoring();

    /// <summary>
    /// Row buffer reused by every table lookup here; its values must be read before the next lookup
    /// replaces them.
    /// </summary>
    private static SpreadsheetTableRow reusableTableRow = new SpreadsheetTableRow();

    public static int ScoreActivity(Character character, ScheduleActivity activity)
    {
        return ScoreActivity(character, activity.scheduleType, activity.activityKey, activity.associatedKey);
    }

    /// <summary>
    /// Personality-based types give plus or minus 1, Intimate and Spicy give 1 or 2, Worrying
    /// always gives -2 and unlisted types give 0. Example: an Active activity scores 1 for a
    /// character with pActive and -1 for one without, while Relaxing gives the reverse. Eating and
    /// Interest defer to FoodHelper and CharacterScoring.
    /// </summary>
    public static int ScoreActivity(Character character, ScheduleActivityType scheduleType, string activityKey, string associatedKey)
    {
        reusableTableRow.Reset();

        switch (scheduleType)
        {
            case ScheduleActivityType.Active:
                return character.Personality.pActive ? 1 : -1;

            case ScheduleActivityType.Relaxing:
                return character.Personality.pActive ? -1 : 1;

            case ScheduleActivityType.Chores:
                return character.Personality.pControl ? 1 : -1;

            case ScheduleActivityType.Eating:
                // An eating activity without a meal key is neutral.
                if(string.IsNullOrEmpty(associatedKey))
                {
                    return 0;
                }
                else
                {
                    return FoodHelper.ScoreMealForCharacter(character, associatedKey);
                }

            case ScheduleActivityType.Interest:
                return characterScoring.ScoreInterest(character, associatedKey, false);

            case ScheduleActivityType.Intimate:
                return character.Personality.pRom ? 2 : 1;

            case ScheduleActivityType.Spicy:
                return character.Personality.pRom ? 1 : 2;

            case ScheduleActivityType.Worrying:
                return -2;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Scores from the invited character's side. Interests pass the shared flag to ScoreInterest,
    /// and a FreeTime activity whose condition column reads "neighbor" always scores 1. Anything
    /// else scores as if the invited character had chosen it.
    /// </summary>
    public static int ScoreSharedActivity(Character invitedCharacter, ScheduleActivity activity)
    {
        if (activity.scheduleType == ScheduleActivityType.Interest)
        {
            return characterScoring.ScoreInterest(invitedCharacter, activity.associatedKey, true);
        }
        else if (activity.scheduleType == ScheduleActivityType.FreeTime &&
            ToolBox.StringCompare(GetActivityCondition(activity.activityKey), "neighbor"))
        {
            return 1;
        }

        return ScoreActivity(invitedCharacter, activity);
    }

    /// <summary>
    /// Scores how the observer feels about another character's activity, given what the observer is
    /// doing at the same time.
    /// </summary>
    public static int ScoreOtherCharacterActivity(Character observer, ScheduleActivity ownActivity, ScheduleActivity observedActivity)
    {
        switch (observedActivity.scheduleType)
        {
            // These observed types never affect the observer.
            case ScheduleActivityType.Eating:
            case ScheduleActivityType.FreeTime:
            case ScheduleActivityType.Chores:
            case ScheduleActivityType.Worrying:
                return 0;
            default:
                int value = ScoreActivity(observer, observedActivity);
                // When both characters do the same activity, a nonzero score is pushed to
                // magnitude 3 and keeps its sign: -1 becomes -3 and 2 becomes 3.
                if(value != 0 && 
                    observedActivity.scheduleType != ScheduleActivityType.Other && 
                    AreActivitiesTheSame(ownActivity, observedActivity))
                {
                    Debug.Log("matching activity at " + ownActivity.startTime + " with " + observer.GetDisplayName());
                    return ((int)Mathf.Sign(value)) * 3;
                }
                else
                {
                    return value;
                }
        }
    }

    /// <summary>
    /// Only cancelled chores score: 1 for a character without pControl, 0 otherwise.
    /// </summary>
    public static int ScoreCancelledActivity(Character character, ScheduleActivity cancelledActivity)
    {
        switch (cancelledActivity.scheduleType)
        {
            case ScheduleActivityType.Chores:
                return character.Personality.pControl ? 0 : 1;

            default:
                return 0;
        }
    }

    /// <summary>
    /// The infinitive form is stored under the same key with "a" appended, so both forms must exist
    /// in the text table.
    /// </summary>
    public static string GetActivityString(string key, bool usePresentParticiple)
    {
        if (usePresentParticiple)
        {
            return GameText.GetString(key);
        }
        else
        {
            string tensedKey = key + "a";
            return GameText.GetString(tensedKey);
        }
    }

    /// <summary>
    /// Interests use their own text helper. Chores use the associated key for the present
    /// participle only, and their infinitive falls back to the activity key.
    /// </summary>
    public static string GetActivityString(ScheduleActivity activity, bool usePresentParticiple)
    {
        if(activity.scheduleType == ScheduleActivityType.Interest)
        {
            return InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, usePresentParticiple);
        }
        else if(activity.scheduleType == ScheduleActivityType.Chores)
        {
            if (usePresentParticiple)
            {
                return GameText.GetString(activity.associatedKey);
            }
        }

        return GetActivityString(activity.activityKey, usePresentParticiple);        
    }

    /// <summary>
    /// True when the type, activity key and associated key all match under ToolBox.StringCompare.
    /// </summary>
    public static bool AreActivitiesTheSame(ScheduleActivity activity1, ScheduleActivity activity2)
    {
        if(activity1.scheduleType == activity2.scheduleType)
        {
            return ToolBox.StringCompare(activity1.activityKey, activity2.activityKey) &&
                ToolBox.StringCompare(activity1.associatedKey, activity2.associatedKey);
        }

        return false;
    }

    /// <summary>
    /// Condition is read from column index 4 here and category from index 3 below, so those column
    /// positions in the activities table must not move. A key without a row gives an empty string.
    /// </summary>
    public static string GetActivityCondition(string activityKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        if (table.TryGetRowByKey(activityKey, ref reusableTableRow))
        {
            return reusableTableRow.GetValueFromColumnIndex(4);
        }

        return string.Empty;
    }

    public static string GetActivityCategory(string activityKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        if (table.TryGetRowByKey(activityKey, ref reusableTableRow))
        {
            return reusableTableRow.GetValueFromColumnIndex(3);
        }

        return string.Empty;
    }

    /// <summary>
    /// Resolves which key names the activity, then fills the tokens. With a nonempty associatedKey
    /// and the flag false, the associated key replaces the activity key and is dropped, so activity
    /// strings are used. With the flag true, the associated key is kept only when the category is
    /// "interest-do", and interest strings then fill the tokens.
    /// </summary>
    public static string ReplaceActivityStringsInText(string text, string activityKey, string associatedKey, bool onlyUseAssociatedKeyForInterests = false)
    {
        if(!string.IsNullOrEmpty(associatedKey))
        {
            string activityCategory = GetActivityCategory(activityKey);

            if (onlyUseAssociatedKeyForInterests)
            {
                if (!ToolBox.StringCompare(activityCategory, "interest-do"))
                {
                    associatedKey = null;
                }
            }
            else
            {
                activityKey = associatedKey;
                associatedKey = null;
            }            
        }

        // The longer tokens must be replaced before plain @activity, because @activity is a prefix
        // of both and would otherwise leave a trailing _inf or _pp behind.
        if (text.Contains("@activity_inf"))
        {
            text = text.Replace("@activity_inf", string.IsNullOrEmpty(associatedKey) ? 
                ActivityHelper.GetActivityString(activityKey, false) : InterestOccupationHelper.GetActiveInterestString(associatedKey, false));
        }

        if (text.Contains("@activity_pp"))
        {
            text = text.Replace("@activity_pp", string.IsNullOrEmpty(associatedKey) ?
                ActivityHelper.GetActivityString(activityKey, true) : InterestOccupationHelper.GetActiveInterestString(associatedKey, true));
        }
        if (text.Contains("@activity"))
        {
            text = text.Replace("@activity", string.IsNullOrEmpty(associatedKey) ?
                ActivityHelper.GetActivityString(activityKey, true) : InterestOccupationHelper.GetActiveInterestString(associatedKey, true));
        }

        return text;
    }

    /// <summary>
    /// None, Work, PlannedEvent, Other and Worrying cannot be interrupted; every other type can.
    /// </summary>
    public static bool ActivityCanBeInterruptedByMinorEvent(ScheduleActivity activity)
    {
        return activity.scheduleType != ScheduleActivityType.None
                       && activity.scheduleType != ScheduleActivityType.Work
                       && activity.scheduleType != ScheduleActivityType.PlannedEvent
                       && activity.scheduleType != ScheduleActivityType.Other
                       && activity.scheduleType != ScheduleActivityType.Worrying;
    }

    /// <summary>
    /// Scans both characters of every couple in the game state, always counting home as a valid
    /// location.
    /// </summary>
    public static BetterList<PlannedActivity> GetListOfPlannedActivitiesThatHaveNoLocation(string excludeLocationKey = null)
    {
        BetterList<PlannedActivity> returnList = new BetterList<PlannedActivity>();

        for (int c = 0; c < GameWorld.GameState.couples.size; c++)
        {
            AddPlannedActivitiesWithNoLocationToList(GameWorld.GameState.couples[c].character1, returnList, true, excludeLocationKey);
            AddPlannedActivitiesWithNoLocationToList(GameWorld.GameState.couples[c].character2, returnList, true, excludeLocationKey);
        }

        return returnList;
    }

    /// <summary>
    /// Adds each planned activity whose location list has no usable entry. Interests are looked up
    /// in the interests table by associated key, and other activities in the activities table by
    /// activity key. A key with no row is skipped rather than added.
    /// </summary>
    private static void AddPlannedActivitiesWithNoLocationToList(Character character, BetterList<PlannedActivity> list, bool includeHome, string excludeLocationKey = null)
    {
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
        SpreadsheetTable activityTable = SpreadsheetDatabase.Instance.GetTable("activities");
        int interestLocationColumn = interestsTable.GetColumnIndexByName("Location");
        int activityLocationColumn = activityTable.GetColumnIndexByName("Location");

        for (int a = 0; a < character.State.plannedActivities.size; a++)
        {
            PlannedActivity plannedActivity = character.State.plannedActivities[a];
            SpreadsheetTable tableToUse = (plannedActivity.activityType == ScheduleActivityType.Interest) ? interestsTable : activityTable;
            string key = (plannedActivity.activityType == ScheduleActivityType.Interest) ? plannedActivity.associatedKey : plannedActivity.activityKey;

            if (tableToUse.TryGetRowByKey(key, ref reusableTableRow))
            {
                int columnIndexToUse = (plannedActivity.activityType == ScheduleActivityType.Interest) ? interestLocationColumn : activityLocationColumn;
                string locationCommaSeperatedString = reusableTableRow.GetValueFromColumnIndex(columnIndexToUse);
                // An empty location list leaves hasValidLocation false, so the activity is added.
                string[] locationsForActivity = ToolBox.GetArrayFromCommaSeperatedString(locationCommaSeperatedString);
                bool hasValidLocation = false;

                for (int b = 0; b < locationsForActivity.Length; b++)
                {
                    // Home counts whenever includeHome is set, since it is checked first. After
                    // that, the excluded key is skipped and any other location present in the game
                    // world counts.
                    if (includeHome && ToolBox.StringCompare(locationsForActivity[b], LocationHelper.homeString))
                    {
                        hasValidLocation = true;
                        break;
                    }
                    else if (!string.IsNullOrEmpty(excludeLocationKey) && ToolBox.StringCompare(locationsForActivity[b], excludeLocationKey))
                    {
                        continue;
                    }
                    else if (LocationHelper.IsLocationKeyInGameWorld(locationsForActivity[b]))
                    {
                        hasValidLocation = true;
                        break;
                    }
                }

                if (!hasValidLocation)
                {
                    list.Add(plannedActivity);
                }
            }
        }
    }

    /// <summary>
    /// True while the simulation's player event list is nonempty.
    /// </summary>
    public static bool AnyPlayerEventsTakingPlace()
    {
        return GameWorld.GameState.gameSimulation.playerEventList.size > 0;
    }
}
