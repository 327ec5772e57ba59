/*
 * Keeps one day's schedule of activities as hour ranges counted from this day's midnight. Hours
 * run from -24 to 47, so an activity linked from the previous day is shifted back 24 hours and can
 * spill past midnight into this day. Almost every query and edit goes through
 * GetScheduleActivityForHour, which checks this day's list first and then the linked previous day.
 * Cancelled activities sit in their own list, and removal can cascade to other characters'
 * schedules for the same date. After deserialising, PostDeserialize must be called, because the
 * previous-day link is not a serialised field.
 */
using System;
using FullSerializer;
using UnityEngine;

public class ScheduleDay {
	
	/// <summary>
	/// Both the getter and the setter drop the time of day, so two ScheduleDay dates compare by
	/// calendar day only.
	/// </summary>
	[fsProperty("date")]
	private DateTime dateTime;
	/// <summary>
	/// Not serialised. The constructor or PostDeserialize sets it, and while it is null no
	/// carried-over activity is visible.
	/// </summary>
	private ScheduleDay previousDay;
	
	[fsProperty]
	private BetterList<ScheduleActivity>    activities = new BetterList<ScheduleActivity>();
	[fsProperty]
	private BetterList<ScheduleActivity>    cancelledActivities = new BetterList<ScheduleActivity>();		// Keep cancelled activities around to factor into various calculations.
	
	public DateTime date {
		get {
			return this.dateTime.Date;
		}
		set {
			this.dateTime = value.Date;
		}
	}
	
	/// <summary>
	/// Restores the previousDay link that serialisation leaves out; until this runs, activities
	/// that started yesterday and run past midnight are not found.
	/// </summary>
	public void PostDeserialize(ScheduleDay previousDay) {
		this.previousDay = previousDay;
	}
	
	public ScheduleDay() {
	}
	
	public ScheduleDay(ScheduleDay previousDay) {
		this.previousDay = previousDay;
	}
	
	public void Clear() {
		activities.Clear();
		cancelledActivities.Clear();
	}
	
	
	// GET //
	public ScheduleActivity GetScheduleActivityForHour(int hour) {
		BetterList<ScheduleActivity> previousDayActivities = null;
		if (previousDay != null) {
			previousDayActivities = previousDay.activities;
		}
		return GetScheduleActivityForHourImpl(hour, activities, previousDayActivities);
	}
	
	/// <summary>
	/// With the flag set, the whole span of a cancelled activity matches first. Otherwise only an
	/// exact start hour matches, and a previous-day activity that started at 23 matches hour -1.
	/// </summary>
	public ScheduleActivity GetCancelledScheduleActivityForHour(int hour, bool checkFullDurationOfCancelledActivities = false) {
		BetterList<ScheduleActivity> previousDayCancelledActivities = null;
		if (previousDay != null) {
			previousDayCancelledActivities = previousDay.cancelledActivities;
		}
		
		if (checkFullDurationOfCancelledActivities == true) {
			ScheduleActivity activity = GetScheduleActivityForHourImpl(hour, cancelledActivities, previousDayCancelledActivities);
			if (activity != null) {
				return activity;
			}
		}
		for (int i = 0; i < cancelledActivities.size; i++) {
			if (cancelledActivities[i].startTime == hour) {
				return cancelledActivities[i];
			}
		}
		if (previousDayCancelledActivities != null) {
			for (int i = 0; i < previousDayCancelledActivities.size; i++) {
				if (previousDayCancelledActivities[i].startTime - 24 == hour) {
					return previousDayCancelledActivities[i];
				}
			}
		}
		return null;
	}
	
	// ADD / CANCEL //
	public bool AddActivity(ScheduleActivity activity) {
		// Only hours before 24 are checked for a clash, so an activity starting at 22 with
		// duration 4 is tested at 22 and 23 only. A clash includes a previous-day activity still
		// running into this day.
		for (int j = activity.startTime; j < (activity.startTime + activity.duration); j++) {
			if (j >= 24) {
				break;
			}	
			if (GetScheduleActivityForHour(j) != null) {
				Debug.Log ("BUSY - " + activity.startTime + ", " + GameText.GetString(GetScheduleActivityForHour(j).activityKey));
				return false;
			}
		}
		this.activities.Add(activity);
		return true;
	}
	
	
	/// <summary>
	/// Records the activity as cancelled without taking it out of the active list; a second call
	/// with the same activity adds nothing.
	/// </summary>
	public void ActivityWasCancelled(ScheduleActivity activity) {
		if (cancelledActivities.Contains(activity) == false) {
			cancelledActivities.Add(activity);
		}
	}
	
	/// <summary>
	/// Looks in this day's active list, then in the previous day's active list, then in this day's
	/// cancelled list. The previous day's cancelled list is not searched.
	/// </summary>
	public bool RemoveActivity(ScheduleActivity activity) {
		if (activities.Contains(activity) == true) {
			activities.Remove(activity);
			return true;
		}
		else if (previousDay != null && previousDay.activities.Contains(activity) == true) {
			previousDay.RemoveActivity(activity);
			return true;
		}
		else if (cancelledActivities.Contains(activity) == true) {
			cancelledActivities.Remove(activity);
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Moves the activity from active to cancelled in whichever day owns it, so
	/// GetActivityStartTime still finds it and keeps its frame.
	/// </summary>
	public void CancelActivity(ScheduleActivity activity) {
		if (activities.Contains(activity) == true) {
			cancelledActivities.Add(activity);
			activities.Remove(activity);
		} else if (previousDay != null && previousDay.activities.Contains(activity) == true) {
			previousDay.cancelledActivities.Add(activity);
			previousDay.activities.Remove(activity);
		}
	}
	// QUERIES
	public bool IsStartingNewActivityAtHour(int hour) {
		if(hour >= 0) {
			ScheduleActivity currenttActivity = GetScheduleActivityForHour(hour);
			ScheduleActivity lastHourActivity = GetScheduleActivityForHour(hour - 1);
			if(currenttActivity != null && currenttActivity.scheduleType == ScheduleActivityType.Work && lastHourActivity != null && lastHourActivity.scheduleType == ScheduleActivityType.Work) {
				return false;
			}
			return currenttActivity != lastHourActivity;
		}
		return false;
	}

	public bool IsLastHourOfCurrentActivity(int hour) {
		ScheduleActivity currenttActivity = GetScheduleActivityForHour(hour);
		// This uses the start in this day's frame, so a carried-over activity is handled too.
		return currenttActivity != null && (GetActivityStartTime(currenttActivity) + currenttActivity.duration - 1 == hour);
	}

	public bool IsScheduleEmptyAtHour(int hour) {
		return IsScheduleEmptyAtHour(hour, 1);
	}

	/// <summary>
	/// Hours at or past 24 count as empty, so startHour 22 with duration 4 only needs 22 and 23
	/// free.
	/// </summary>
	public bool IsScheduleEmptyAtHour(int startHour, int duration) {
		for (int i = startHour; i < startHour + duration; i++) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (i < 24 && activity != null) {
				return false;
			}
		}
		return true;
	}
	
	public bool IsScheduleComplete() {
		for (int i = 0; i < 24; i++) {
			if (GetScheduleActivityForHour(i) == null) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns startingHour when an activity already covers it, otherwise the start of the first
	/// later activity, or 24 if none. Once an activity is found, both branches leave the loop, so
	/// the loop only advances through free hours.
	/// </summary>
	public int GetStartTimeOfNextActivity(int startingHour) {
		int nextActivityTimeAfterStartingHour = 24;
		int currentHour = startingHour;
		while (currentHour < nextActivityTimeAfterStartingHour) {
			ScheduleActivity activityAtHour = GetScheduleActivityForHour(currentHour);
			if (activityAtHour != null) {
				int activityStartTime = GetActivityStartTime(activityAtHour);
				if (activityStartTime > startingHour) {
					nextActivityTimeAfterStartingHour = activityStartTime;
					break;
				}
				else if (activityStartTime + activityAtHour.duration > startingHour) {
					return startingHour;
				}
			} else {
				currentHour++;
			}
		}
		return nextActivityTimeAfterStartingHour;
	}
	
	/// <summary>
	/// Returns the start in this day's frame, so a previous-day activity that started at 22 gives
	/// -2. int.MinValue marks an activity that neither day holds, and callers test for it.
	/// </summary>
	public int GetActivityStartTime(ScheduleActivity activity) {
		if (activities.Contains(activity) == true || cancelledActivities.Contains(activity)) {
			return activity.startTime;
		} else if(previousDay != null) {
			if (previousDay.activities.Contains(activity) == true || previousDay.cancelledActivities.Contains(activity)) {
				return activity.startTime - 24;
			}
		}
		return int.MinValue;
	}

	public int GetNumberOfFreeHours(bool includeFreeTime) {
		int numberFreeHours = 0;
		for (int i = 0; i < 24; i++) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity == null) {
				numberFreeHours++;
				continue;
			}
			if (includeFreeTime == true) {
				if (activity.scheduleType == ScheduleActivityType.FreeTime) {
					numberFreeHours++;
				}
			}
		}
		return numberFreeHours;
	}
	/// <summary>
	/// With mustBeContinious, counting stops at the first busy hour, so from 10 to 14 with hour 12
	/// busy the result is 2 instead of 3.
	/// </summary>
	public int GetNumberOfFreeHoursBetweenTimes(int startTime, int endTime, bool mustBeContinious = false) {
		int numberFreeHours = 0;
		for (int i = startTime; i < endTime; i++) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity == null) {
				numberFreeHours++;
				continue;
			}
			if(mustBeContinious) {
				break;
			}
		}
		return numberFreeHours;
	}

	/// <summary>
	/// Jumps from one activity's end to the next and adds each matching activity's full duration. A
	/// carried-over activity from -2 to 3 adds 5, even though only 3 of those hours fall in this
	/// day.
	/// </summary>
	public int GetNumberOfHoursWithCharacter(int characterID, int endHour) {
		int numHoursWithcharacter = 0;
		int currentHour = 0;
		while (currentHour < endHour) {
			ScheduleActivity activity = GetScheduleActivityForHour(currentHour);
			if (activity != null) {
				if (activity.eventOwnerID == characterID || activity.otherCharacterIDs.Contains(characterID)) {
					numHoursWithcharacter += activity.duration;
				}
				int activityStartTime = GetActivityStartTime(activity);
				currentHour = activityStartTime + activity.duration;
			} else {
				currentHour++;
			}
		}
		return numHoursWithcharacter;
	}

	/// <summary>
	/// Scans backwards from endHour - 1 and returns the matching activity's start in this day's
	/// frame, which can be negative.
	/// </summary>
	public int GetHourOfLastActivityWithCharacter(int characterID, int endHour) {
		for (int i = endHour - 1; i >= 0; i--) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null) {
				if (activity.eventOwnerID == characterID || activity.otherCharacterIDs.Contains(characterID)) {
					return GetActivityStartTime(activity);
				}
			}
		}
		return int.MinValue;
	}

	public ScheduleActivity GetActivityByType(ScheduleActivityType activityType) {
		return GetActivityByType(activityType, 0);
	}

	/// <summary>
	/// Counts matching activities, not hours. Stepping to each activity's end keeps a long activity
	/// from being counted once per hour. Index 1 returns the second matching activity of the day.
	/// </summary>
	public ScheduleActivity GetActivityByType(ScheduleActivityType activityType, int activityIndex) {
		int matchIndex = 0;
		int currentHour = 0;
		while (currentHour < 24) {
			ScheduleActivity activity = GetScheduleActivityForHour(currentHour);
			if (activity != null) {
				if (activity.scheduleType == activityType) {
					if (matchIndex == activityIndex) {
						return activity;
					}
					matchIndex++;
				}
				int activityStartTime = GetActivityStartTime(activity);
				currentHour = activityStartTime + activity.duration;
			} else {
				currentHour++;
			}
		}
		return null;
	}

	public ScheduleActivity GetNextActivityByType(ScheduleActivityType activityType, int startHour) {
		for (int i = startHour; i < 24; i++) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null && activity.scheduleType == activityType) {
				return activity;
			}
		}
		return null;
	}
	
	public ScheduleActivity GetLastActivityOfTypeWithKey(ScheduleActivityType activityType, string activityKey, int hour) {
		return GetLastActivityOfTypeWithKey(activityType, activityKey, string.Empty, hour);
	}

	public ScheduleActivity GetLastActivityOfTypeWithKey(ScheduleActivityType activityType, string activityKey, string associatedKey, int lastHour) {
		for (int i = lastHour - 1; i >= 0; i--) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null && activity.scheduleType == activityType) {
				if (ToolBox.StringCompare(activity.activityKey, activityKey) == true && ToolBox.StringCompare(activity.associatedKey, associatedKey) == true) {
					return activity;
				}
			}
		}
		return null;
	}

	public ScheduleActivity GetLastActivityOfType(ScheduleActivityType activityType, int lastHour) {
		for (int i = lastHour - 1; i >= 0; i--) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null && activity.scheduleType == activityType) {
				return activity;
			}
		}
		return null;

	}
	
	public ScheduleActivity GetLastIntimateOrSpicyActivity(int lastHour) {
		for (int i = lastHour - 1; i >= 0; i--) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null) {
				if (activity.scheduleType == ScheduleActivityType.Intimate || activity.scheduleType == ScheduleActivityType.Spicy) {
					return activity;
				}
			}
		}
		return null;
	}


	public ScheduleActivity GetLastActivityAtLocation(string locationKey, int lastHour) {
		for (int i = lastHour - 1; i >= 0; i--) {
			ScheduleActivity activity = GetScheduleActivityForHour(i);
			if (activity != null && activity.location == locationKey) {
				return activity;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads only this day's own list, so activities carried over from the previous day are not
	/// counted.
	/// </summary>
	public int GetNumberOfActivityTypeOnSchedule(Character owningCharacter, ScheduleActivityType scheduleType, bool ownerOnly) {
		int activityCount = 0;
		for (int i = 0; i < activities.size; i++) {
			if (activities[i].scheduleType == scheduleType) {
				if (ownerOnly == false || (ownerOnly == true && activities[i].eventOwnerID == owningCharacter.GetCharacterID())) {
					activityCount++;
				}
			}
		}
		return activityCount;
	}

	public int GetNumberOfHoursOfActivityTypeOnSchedule(Character owningCharacter, ScheduleActivityType scheduleType, bool ownerOnly) {
		int hourCount = 0;
		for (int i = 0; i < activities.size; i++) {
			if (activities[i].scheduleType == scheduleType) {
				if (ownerOnly == false || (ownerOnly == true && activities[i].eventOwnerID == owningCharacter.GetCharacterID())) {
					hourCount += activities[i].duration;
				}
			}
		}
		return hourCount;
	}
	
	public void ChangeOneLocationInScheduleForAnother(string originalLocation, string newLocation) {
		for (int i = 0; i < activities.size; i++) {
			if (ToolBox.StringCompare(activities[i].location, originalLocation)) {
				activities[i].location = newLocation;
			}
		}
	}
	
	public void RemoveActivitiesAtLocation(string locationKey, int currentDayStartTime, bool removeWork) {
		// Walks backwards because RemoveAndResolveActivity can delete the current entry from
		// activities. Any activity that qualifies here starts at or after currentDayStartTime, so
		// it is removed whole rather than shortened.
		for (int i = activities.size - 1; i >= 0; i--) {
			int activityStartTime = GetActivityStartTime(activities[i]);
			if ((activityStartTime >= currentDayStartTime) && (ToolBox.StringCompare(activities[i].location, locationKey))) {
				if ((removeWork == true) || (activities[i].scheduleType != ScheduleActivityType.Work)) {
					RemoveAndResolveActivity(activities[i], currentDayStartTime);
				}
			}
		}
	}

	public void RemoveSharedActivities(Character owningCharacter, int startTime) {
		int checkHour = startTime;
		while (checkHour < 24) {
			ScheduleActivity activity = GetScheduleActivityForHour(checkHour);
			if (activity != null) {
				// Start and duration are read before the removal call, which sets duration to 0
				// and can delete the activity from this day, after which GetActivityStartTime
				// would return int.MinValue.
				int activityStartTime = GetActivityStartTime(activity);
				int duration = activity.duration;
				if (activity.otherCharacterIDs.size > 0) {
					RemoveAndResolveActivity(activity, startTime);
				}
				checkHour = activityStartTime + duration;
			} else {
				checkHour++;
			}
		}
	}
	public void RemoveActivitiesThatMatchCondition(Character character, int hour, ShouldRemoveActivityDelegate conditionFunction) {
		for (int i = activities.size - 1; i >= 0; i--) {
			ScheduleActivity activity = activities[i];
			int activityStartTime = GetActivityStartTime(activity);
			// Picks activities still running after hour. One that started before hour is shortened
			// to end at hour rather than deleted.
			if (activityStartTime + activity.duration > hour && conditionFunction(activity, character, this)) {
				RemoveAndResolveActivity(activity, hour);
			}
		}
	}

	/// <summary>
	/// Collects every start hour in [minHour, maxHour) whose slot is free and picks one at random.
	/// Returns -1 when there is none. Hours past 23 count as free, so a slot may run past midnight.
	/// </summary>
	public int GetRandomEmptySlotBetweenTimes(int minHour, int maxHour, int duration) {
		BetterList<int> availableTimes = new BetterList<int>();
		for (int i = minHour; i < maxHour; i++) {
			if (IsScheduleEmptyAtHour(i, duration)) {
				availableTimes.Add(i);
			}
		}
		if (availableTimes.size > 0) {
			return availableTimes[UnityEngine.Random.Range(0, availableTimes.size)];
		}
		return -1;
	}

	// IMPLEMENTATION //
	private ScheduleActivity GetScheduleActivityForHourImpl(int hour, BetterList<ScheduleActivity> todaysActivities, BetterList<ScheduleActivity> previousDayActivities) {
		// Outside -24 to 47 nothing is returned. Lists are scanned from the end, so when two
		// activities overlap, the one added later wins.
		if (hour >= -24 && hour < 48) {
			for (int i = todaysActivities.size - 1; i >= 0; i--) {
				if (todaysActivities[i].startTime <= hour) {
					int endTime = todaysActivities[i].startTime + todaysActivities[i].duration;
					if (endTime > hour) {
						return todaysActivities[i];
					}
				}
			}

			if (previousDayActivities != null) {
				for (int i = previousDayActivities.size - 1; i >= 0; i--) {
					// Shifted into this day's frame: a previous-day activity starting at 22 with
					// duration 4 covers -2 up to 2, so it answers for hours 0 and 1.
					int startTime = previousDayActivities[i].startTime - 24;
					int endTime = previousDayActivities[i].startTime - 24 + previousDayActivities[i].duration;
					if (startTime <= hour && endTime > hour) {
						return previousDayActivities[i];
					}
				}
			}
		}
		return null;
	}
	
	public void RemoveAndResolveActivity(ScheduleActivity activity, int hour) {
		bool hasOtherCharacters = activity.otherCharacterIDs.size > 0;
		int startTime = GetActivityStartTime(activity);
		
		// An activity that started before hour and is still running is cut back to end at hour:
		// start 10, duration 4, hour 12 gives 4 - (14 - 12) = 2. Anything else is removed whole.
		bool existsAtHour = startTime < hour && (startTime + activity.duration > hour);
		if (existsAtHour == true) {
			activity.duration -= (startTime + activity.duration) - hour;
		} else {
			activity.duration = 0;
			// A shared activity is taken off the owner's day and off every listed character's day
			// for the same date, and its character list is then cleared.
			if (hasOtherCharacters == true) {
				// remove from other schedules
				Character owningCharacter = GameWorld.GameState.GetCharacterByID(activity.eventOwnerID);
				if (owningCharacter != null) {
					ScheduleDay scheduleDay = owningCharacter.schedule.GetDayByDate(this.date);
					scheduleDay.RemoveActivity(activity);
				}
				
				for (int i = 0; i < activity.otherCharacterIDs.size; i++) {
					Character otherCharacter = GameWorld.GameState.GetCharacterByID(activity.otherCharacterIDs[i]);
					if (otherCharacter != null) {
						ScheduleDay scheduleDay = otherCharacter.schedule.GetDayByDate(this.date);
						if (scheduleDay != null) {
							scheduleDay.RemoveActivity(activity);
						}
					}
				}
				activity.otherCharacterIDs.Clear();
			}else{
				RemoveActivity(activity);
			}
		}
	}

}
