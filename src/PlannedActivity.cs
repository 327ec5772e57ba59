/*
 * Holds one planned activity for a client character: its day, hour, keys, schedule type and
 * optional other character ID.
 */
using System;
using UnityEngine;

public class PlannedActivity 
{
    public int clientCharacterID;
    public DayOfWeek dayOfWeek;
    public string activityKey = string.Empty;
    public string associatedKey = string.Empty;
    public int hour;

    public ScheduleActivityType activityType = ScheduleActivityType.Other;
    public int otherCharacterID;

    public PlannedActivity()
    {
    }
}
