using FullSerializer;
using System;
using UnityEngine;

[fsObject(Processor = typeof(ScheduleProcessor))]
public class Schedule
{
    [fsProperty]
    private ScheduleDay yesterday;

    /// <summary>
    /// Index 0 is today and index 6 is six days ahead; yesterday is held separately once the
    /// schedule advances.
    /// </summary>
    [fsProperty]
    private ScheduleDay[] days = new ScheduleDay[7]; // today and six days in the future

    public Schedule()
    {
    }

    public ScheduleDay Today
    {
        get { return days[0]; }
    }

    public ScheduleDay Yesterday
    {
        get { return yesterday; }
    }

    public void InitSchedule(Character character, int moveInDuration, DateTime date, int startTime)
    {
        ScheduleDay prevDay = null;
        for (int i = 0; i < days.Length; i++)
        {
            // Each day is built with the previous day so activities running past midnight can be
            // linked.
            days[i] = new ScheduleDay(prevDay);
            days[i].date = date.Date.AddDays(i);
            prevDay = days[i];
        }

        // make first activity a move activity because it will happen at the start of the sim start time even if it isn't the right time, it wont break any other activities because there are no other activities that exist yet
        SpreadsheetTableRow moveRow = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "move");

        ScheduleActivity moveActivity = new ScheduleActivity(startTime, moveInDuration);
        moveActivity.scheduleType = ScheduleActivityType.Other;
        moveActivity.activityKey = moveRow.GetValueFromColumnIndex(0);
        moveActivity.eventOwnerID = character.GetCharacterID();
        moveActivity.location = LocationHelper.GetHouseKeyForCharacter(character); // set to where they are going NOT where they are coming from
        Today.AddActivity(moveActivity);

        SpreadsheetTableRow defaultRow = SpreadsheetDatabase.Instance.GetTable("activities").GetRowWithColumnValue("Category", "default");
        // Fills the hours from midnight up to the start time so the first day has no gap before
        // the move.
        ScheduleActivity defaultActivity = new ScheduleActivity(0, startTime);
        defaultActivity.scheduleType = ScheduleActivityType.Other;
        defaultActivity.activityKey = defaultRow.GetValueFromColumnIndex(0);
        defaultActivity.eventOwnerID = character.GetCharacterID();
        defaultActivity.location = LocationHelper.GetHouseKeyForCharacter(character);
        Today.AddActivity(defaultActivity);
    }

    public ScheduleDay GetDayByDate(DateTime dateTime)
    {
        for (int i = 0; i < days.Length; i++)
        {
            if(days[i].date == dateTime.Date)
            {
                return days[i];
            }
        }

        return null;
    }

    public ScheduleDay GetDayByNumber(int daysAhead)
    {
        if (daysAhead >= 0 && daysAhead < days.Length)
        {
            return days[daysAhead];
        }

        return null;
    }

    /// <summary>
    /// Gets the next day that falls on the parameter dayOfWeek, including the current day if it is that day of week.
    /// Looks through all 7 days, so any day can be returned.
    /// </summary>
    /// <param name="dayOfWeek"></param>
    /// <returns></returns>
    public ScheduleDay GetDayByNextDayOfWeek(DayOfWeek dayOfWeek)
    {
        for (int i = 0; i < days.Length; i++)
        {
            if (days[i].date.DayOfWeek == dayOfWeek)
            {
                return days[i];
            }
        }

        return null;
    }

    public bool CharactersPlannedEventInSchedule(PlannedActivity pa)
    {
        // Any hour other than -1 counts as scheduled.
        if (pa.hour == -1)   // this planned activity isn't in the schedule right now...but it still should be tracked because it will get put into the schedule eventually
        {
            return false;
        }

        return true;
    }

    public ScheduleDay GetDayBefore(ScheduleDay day)
    {
        // Today's previous day is yesterday, which is null until MoveToNextDay has run once.
        if(day == Today)
        {
            return yesterday;
        }

        for (int i = 1; i < days.Length; i++)
        {
            if (days[i] == day)
            {
                return days[i - 1];
            }
        }

        return null;
    }

    public ScheduleDay GetDayAfter(ScheduleDay day)
    {
        if (day == yesterday)
        {
            return Today;
        }

        for (int i = 0; i < days.Length - 1; i++)
        {
            if (days[i] == day)
            {
                return days[i + 1];
            }
        }

        return null;
    }

    public ScheduleDay MoveToNextDay()
    {
        // Order matters: today must be saved as yesterday before the array shifts over it.
        yesterday = days[0];

        DateTime lastDate = days[days.Length - 1].date;
        DateTime newDate = lastDate.AddDays(1);

        for (int i = 1; i < days.Length; i++)
        {
            days[i - 1] = days[i];
        }

        // Links the new last day to the day that is now before it, after the shift.
        ScheduleDay newDay = new ScheduleDay(days[days.Length - 2]);
        newDay.date = newDate;

        days[days.Length - 1] = newDay;

        return newDay;
    }

    /// <summary>
    /// Removes all activities that use the parameter locationKey to all of the days scheduled, both currentDayStartTime on and future days (not including the 'yesterday' schedule day)
    /// </summary>
    /// <param name="locationKey"></param>
    /// <param name="currentDayStartTime">Each schedule day has a start time, but we don't want to remove activities that have 
    /// already happened, so this parameter is used to remove activities only after this time on that schedule day. For a future 
    /// date, it will be set to 0, so that all of its activities are considered.</param>
    public void RemoveActivitiesAtLocation(string locationKey, int currentDayStartTime, bool removeWork)
    {
        // Only today uses the given start time; future days pass 0 so all their activities are
        // checked.
        Today.RemoveActivitiesAtLocation(locationKey, currentDayStartTime, removeWork);
        for (int i = 1; i < days.Length; i++) // don't touch the Yesterday schedule day because that is history now and doing anything there can't be changed
        {
            days[i].RemoveActivitiesAtLocation(locationKey, 0, removeWork);
        }
    }

    // removing shared activities occurs when a character was at a location due to this other character, 
    // but now that other character is no longer in that location. Thus some of this character's schedule, perhaps,
    // needs to be removed
    public void RemoveSharedActivities(Character owningCharacter, int currentDayStartTime)
    {
        Today.RemoveSharedActivities(owningCharacter, currentDayStartTime);
        for (int i = 1; i < days.Length; i++) // don't touch the Yesterday schedule day because that is history now and doing anything there can't be changed
        {
            days[i].RemoveSharedActivities(owningCharacter, 0);
        }
    }

    public void ChangeOneLocationInScheduleForAnother(string originalLocation, string newLocation)
    {
        Today.ChangeOneLocationInScheduleForAnother(originalLocation, newLocation);
        for (int i = 1; i < days.Length; i++) // don't touch the Yesterday schedule day because that is history now and doing anything there can't be changed
        {
            days[i].ChangeOneLocationInScheduleForAnother(originalLocation, newLocation);
        }
    }

    public void RemoveActivitiesThatMatchCondition(Character owningCharacter, int currentDayStartTime, ShouldRemoveActivityDelegate conditionFunction)
    {
        Today.RemoveActivitiesThatMatchCondition(owningCharacter, currentDayStartTime, conditionFunction);
        for (int i = 1; i < days.Length; i++) // don't touch the Yesterday schedule day because that is history now and doing anything there can't be changed
        {
            days[i].RemoveActivitiesThatMatchCondition(owningCharacter, 0, conditionFunction);
        }
    }

    public bool TryToGetDateTimeWhenNotDoingActivityType(ScheduleActivityType type, DateTime startDateTime, out DateTime retVal)
    {
        ScheduleDay visitingCharDay = GetDayByDate(startDateTime);
        
        if (visitingCharDay != null)
        {
            ScheduleActivity visitingCharActivity = visitingCharDay.GetScheduleActivityForHour(startDateTime.Hour);

            // Follows back-to-back activities of the same type, crossing midnight by moving to the
            // next day and taking 24 off the end hour.
            while (visitingCharActivity != null && visitingCharActivity.scheduleType == type)
            {
                int startTime = visitingCharDay.GetActivityStartTime(visitingCharActivity);
                int endTime = startTime + visitingCharActivity.duration;
                if (endTime >= 24)
                {
                    ScheduleDay nextDay = GetDayByDate(visitingCharDay.date.AddDays(1));
                    if (nextDay == null)
                    {
                        // Past the last scheduled day the loop stops with the activity still of
                        // the matched type, and that activity's start is returned.
                        break;
                    }
                    else
                    {
                        visitingCharDay = nextDay;
                        endTime -= 24;
                    }
                }

                visitingCharActivity = visitingCharDay.GetScheduleActivityForHour(endTime);
            }

            if (visitingCharActivity != null)
            {
                // Uses the found activity's own start hour, so the result may be earlier than its
                // hour lookup if the activity began before then.
                retVal = visitingCharDay.date.AddHours(visitingCharActivity.startTime);
                return true;
            }
        }

        retVal = DateTime.MaxValue;
        return false; // they are always seeing them every day, or the character doesn't exist
    }

    public void PostDeserialize()
    {
        // Days are relinked from the earliest so each day receives its previous day; today links
        // to yesterday, which may be null.
        for (int i = 1; i < days.Length; i++)
        {
            days[i].PostDeserialize(days[i - 1]);
        }

        days[0].PostDeserialize(yesterday);
    }
}

// Script that links the schedule days of the Schedule class together after deserialization.
public class ScheduleProcessor : fsObjectProcessor
{
    public override void OnAfterDeserialize(Type storageType, object instance)
    {
        base.OnAfterDeserialize(storageType, instance);

        if (instance != null)
        {
            Schedule schedule = instance as Schedule;
            schedule.PostDeserialize();
        }
    }
}
