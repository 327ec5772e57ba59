/*
 * Describes one block of a character's schedule: its type, spreadsheet activity key, location,
 * start hour, duration in hours and other participating characters. The Make methods fill in the
 * type and key, taking the key from the first column of the "activities" table row whose Category
 * matches.
 */
using System;

public class ScheduleActivity
{
    public ScheduleActivityType scheduleType;
    public string activityKey = string.Empty;
    public string associatedKey = string.Empty;
    public int eventOwnerID;
    public string location = LocationHelper.homeString;
    public int startTime;
    public int duration = 1; // in number of hours
    public int extraData;
    /// <summary>
    /// AddOtherCharacter keeps this list free of duplicate IDs.
    /// </summary>
    public BetterList<int> otherCharacterIDs = BetterList<int>.Create(2);
    public bool isPlannedByPlayer;

    public ScheduleActivity()
    {
    }

    public ScheduleActivity(int startTime, int duration)
    {
        this.startTime = startTime;
        this.duration = duration;
    }

    /// <summary>
    /// Compares type, keys, location and owner while ignoring start time, duration and
    /// participants, so blocks at different hours can be equal.
    /// </summary>
    public bool Equals(ScheduleActivity activity)
    {
        if (activity.scheduleType == scheduleType && activity.activityKey == activityKey && activity.associatedKey == associatedKey
            && activity.location == location && activity.eventOwnerID == eventOwnerID)
        {
            return true;
        }

        return false;
    }

    public void MakeSleepActivity(Character character)
    {
        scheduleType = ScheduleActivityType.Sleep;
        SpreadsheetTableRow row = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "sleep");
        activityKey = row.GetValueFromColumnIndex(0);
        eventOwnerID = character.GetCharacterID();
    }

    public void MakeWorkActivity(Character character)
    {
        scheduleType = ScheduleActivityType.Work;
        SpreadsheetTableRow row = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "work");
        activityKey = row.GetValueFromColumnIndex(0);
        // Work activities also record the character's occupation key as the associated key.
        associatedKey = character.Occupation.occupationKey;
        eventOwnerID = character.GetCharacterID();
    }

    public void MakeWorryActivity(Character character)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        SpreadsheetTableRow row = table.GetRowWithColumnValue("Category", "worrying");
        activityKey = row.GetValueFromColumnIndex(0);
        scheduleType = ScheduleActivityType.Worrying;
        eventOwnerID = character.GetCharacterID();
        // Clears any associated key left over from an earlier Make call on this instance.
        associatedKey = string.Empty;
    }

    public void AddOtherCharacter(int characterID)
    {
        if (!otherCharacterIDs.Contains(characterID))
        {
            otherCharacterIDs.Add(characterID);
        }
    }

    public bool IsLocationAtHome()
    {
        // This is a substring test, so any location containing the home string counts as home.
        return location.Contains(LocationHelper.homeString);
    }

    public bool DoesSpanMultipleDays()
    {
        // A block starting at 22 with a duration of 3 ends at 25 and spans days; one ending
        // exactly at 24 does not.
        return startTime + duration > 24;
    }

    public bool IsPlannedByPlayer()
    {
        return this.isPlannedByPlayer;
    }

    private bool CheckActivityCondition(SpreadsheetTableRow activityRow, string activityCondition)
    {
        // Column 4 holds the row's condition; the value "any" matches every requested condition.
        string rowActivityCondition = activityRow.GetValueFromColumnIndex(4);
        if (ToolBox.StringCompare(rowActivityCondition, "any") || ToolBox.StringCompare(rowActivityCondition, activityCondition))
        {
            return true;
        }

        return false;
    }
}
