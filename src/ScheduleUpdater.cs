using UnityEngine;
using System;

public class ScheduleUpdater {
	private SchedulePlanner schedulePlanner;

	/// <summary>
	/// Shared scratch list used by every update. Each public entry point clears and refills it
	/// before updating, so only one update may run at a time.
	/// </summary>
	private BetterList<Character> workingCharacterList = new BetterList<Character>();

	public ScheduleUpdater(SchedulePlanner planner) {
		this.schedulePlanner = planner;
	}

	#region Full Updates

	public void FullUpdateForAllCharacters() {
		UpdateWorkingCharacterListWithAllCharacters();
		UpdateCharacterSchedules(0, 7);
	}

	/// <summary>
	/// Updates the schedule for all characters in the list.
	/// </summary>
	public void FullUpdateForCharacters(BetterList<Character> characterList) {
		workingCharacterList.Clear();
		workingCharacterList.AddRange(characterList);
		UpdateCharacterSchedules(0, 7);
	}

	public void FullUpdateForCouple(CharacterCouple couple) {
        this.workingCharacterList.Clear();
        this.workingCharacterList.Add(couple.character1);
        this.workingCharacterList.Add(couple.character2);
		UpdateCharacterSchedules(0, 7);
	}

	public void FullUpdateForCharacter(Character character) {
        this.workingCharacterList.Clear();
        this.workingCharacterList.Add(character);
		UpdateCharacterSchedules(0, 7);
	}

	/// <summary>
	/// Lays out the whole week: work shift, then sleep, then the character's own planned
	/// activities. A planned activity that no longer fits has its event dropped and a
	/// change-of-plans message sent.
	/// </summary>
	public void SetupScheduleForCharacter(Character character) {
		for (int d = 0; d < 7; d++) {
			ScheduleDay day = character.schedule.GetDayByNumber(d);
			// Day 0 is today, so no work shift is added to it.
			if (d > 0) {
				schedulePlanner.MakeWorkShift(character, day); // Do this first, since it looks at end of shift time to setup sleep
			}
			schedulePlanner.MakeDefaultSleep(character, day);
			
			BetterList<PlannedActivity> plannedList = character.State.plannedActivities;
			for (int i = 0; i < plannedList.size; i++) {
                // A negative hour marks a planned activity with no set time; it is never placed.
                if (plannedList[i].dayOfWeek == day.date.DayOfWeek && plannedList[i].hour >= 0) {
                    if (schedulePlanner.PutPlannedActivityOnSchedule (day, plannedList [i]) == null) {
						PlannedEvent ev = GameWorld.GameState.GetPlannedEventForPlannedActivity(plannedList[i]);
						if (ev != null) {
                            GameWorld.GameState.plannedEvents.Remove(ev);
						}
						MessageHelper.MakeChangePlansMessage(character, plannedList[i], ev, day);
					}
				}
			}
		}
	}

    /// <summary>
    /// Scans both members of every couple for a planned activity that includes this character, and
    /// puts it on the organiser's schedule.
    /// </summary>
    public void SetupInvitedPlannedActivitiesForCharacter(Character character) {
        for (int i = 0; i < GameWorld.GameState.couples.Count; ++i) {
            PlannedActivity plannedAct = GameWorld.GameState.couples[i].character1.State.GetPlannedActivityWithCharacter(character.GetCharacterID());
            if (plannedAct != null) {
                SetupInvitedPlannedActivityForCharacter(GameWorld.GameState.couples[i].character1, plannedAct);
            }

            plannedAct = GameWorld.GameState.couples[i].character2.State.GetPlannedActivityWithCharacter(character.GetCharacterID());
            if (plannedAct != null) {
                SetupInvitedPlannedActivityForCharacter(GameWorld.GameState.couples[i].character2, plannedAct);
            }
        }
    }

    private void SetupInvitedPlannedActivityForCharacter(Character organisingCharacter, PlannedActivity plannedActivity) {
        if (plannedActivity.hour >= 0) {
            ScheduleDay day = organisingCharacter.schedule.GetDayByNextDayOfWeek(plannedActivity.dayOfWeek);
            // A planned activity today at or before the current hour has already begun or passed,
            // so it is not placed again.
            if (day != organisingCharacter.schedule.Today || plannedActivity.hour > GameWorld.GameTime.CurrentHour) {
                if (schedulePlanner.PutPlannedActivityOnSchedule(day, plannedActivity) == null) {
						PlannedEvent ev = GameWorld.GameState.GetPlannedEventForPlannedActivity(plannedActivity);
                    if (ev != null) {
                        GameWorld.GameState.plannedEvents.Remove(ev);
                    }
						MessageHelper.MakeChangePlansMessage(organisingCharacter, plannedActivity, ev, day);
                }
            }
        }
    }

	#endregion
	#region Updating

	public void UpdateDayForAllCharacters(int dayIndex) {
		UpdateWorkingCharacterListWithAllCharacters();
		UpdateCharacterSchedules(dayIndex, 1);
	}

	public void UpdateDayForCharacter(int dayIndex, Character character) {
        this.workingCharacterList.Clear();
        this.workingCharacterList.Add(character);
		UpdateCharacterSchedules(dayIndex, 1);
	}

	/// <summary>
	/// Removes the activities for all characters who match condition. All characters are checked.
	/// </summary>
	/// <param name="startTimeToday">The start time today. Optional, defaults to the current hour. If between 0 and 24 it is used as the starting hour where activities will be removed; otherwise the current hour is used. Activities earlier in the day will not be checked.</param>
	public void RemoveActivitiesForAllCharacters(ShouldRemoveActivityDelegate conditionFunction, int startTimeToday = -1) {
		UpdateWorkingCharacterListWithAllCharacters();
		
		int startingHour = startTimeToday;
		// Both 0 and 24 are accepted; anything outside falls back to the current hour.
		if (startingHour < 0 || startingHour > 24) {
			startingHour = GameWorld.GameTime.CurrentHour;
		}
		
		for (int ii = 0; ii < this.workingCharacterList.size; ++ii) {
			if (this.workingCharacterList[ii].schedule != null) {
				this.workingCharacterList[ii].schedule.RemoveActivitiesThatMatchCondition(this.workingCharacterList[ii], startingHour, conditionFunction);
			}
		}
	}

	/// <summary>
	/// Removes the activities for single character who match condition. Only the given character is updated.
	/// </summary>
	/// <param name="startTimeToday">The start time today. Optional, defaults to the current hour. If between 0 and 24 it is used as the starting hour where activities will be removed; otherwise the current hour is used. Activities earlier in the day will not be checked.</param>
	public void RemoveActivitiesForCharacter(Character character, ShouldRemoveActivityDelegate conditionFunction, int startTimeToday = -1) {
		int startingHour = startTimeToday;
		if (startingHour < 0 || startingHour > 24) {
			startingHour = GameWorld.GameTime.CurrentHour;
		}
		
		character.schedule.RemoveActivitiesThatMatchCondition(character, startingHour, conditionFunction);
	}
	
	/// <summary>
	/// Removes the activities for single character on a specific day.
	/// </summary>
	public void RemoveActivitiesForCharacterOnDay(Character character, ShouldRemoveActivityDelegate conditionFunction, int dayIndex, int startTime = 0) {
		// Earlier hours of today are never touched; the start is raised to the current hour. Later
		// days keep the given start.
		if (dayIndex == 0 && startTime < GameWorld.GameTime.CurrentHour) {
			// Today, but we should be checking the current time.
			startTime = GameWorld.GameTime.CurrentHour;
		}
		
		ScheduleDay day = character.schedule.GetDayByNumber(dayIndex);
		if (day != null) {
			day.RemoveActivitiesThatMatchCondition(character, startTime, conditionFunction);
		}
	}

	/// <summary>
	/// A common condition function for removing activities, which accounts for the different types of activity you 
	/// should consider removing. Use this as or in a conditional function to ShouldRemoveActivityDelegate.
	/// </summary>
	public bool GeneralActivityRemovalFunction(ScheduleActivity activity, Character owningCharacter, ScheduleDay scheduleDay) {
		bool shouldRemove = true;

		// Player-planned activities are checked first, so no later rule can mark them for removal.
		if (activity.IsPlannedByPlayer()) {
			// Can't remove player-initiated activities.
			return false;
		}

		if (scheduleDay.date == GameWorld.GameTime.CurrentDateTime.Date) {
			// If it's today, and past or currently happening, don't remove it.
			if (activity.startTime + activity.duration <= GameWorld.GameTime.CurrentHour) {
				return false;
			}
			
			// It has started and has not ended, so it is under way and is kept.
			if (activity.startTime <= GameWorld.GameTime.CurrentHour) {
				return false;
			}
		}

		// These types are kept. Only other types, such as sleep or ordinary leisure, that are
		// still in the future are removed.
		if (activity.scheduleType == ScheduleActivityType.Work
		    || activity.scheduleType == ScheduleActivityType.PlannedEvent
		    || activity.scheduleType == ScheduleActivityType.Other
			|| activity.scheduleType == ScheduleActivityType.Undefined) {
			// Don't touch it, unless something else said to remove it.
			shouldRemove = false;
		}

		return shouldRemove;
	}

	/// <summary>
	/// A common condition function for removing activities, which accounts for the different types of activity you 
	/// should consider removing. This variant keeps the planned activities if the current character is part of them 
	/// (so they should not be removed).
	/// Use this as or in a conditional function to ShouldRemoveActivityDelegate.
	/// </summary>
	public bool RetainInvitedActivitiesRemovalFunction(ScheduleActivity activity, Character owningCharacter, ScheduleDay scheduleDay) {
		bool shouldRemove = GeneralActivityRemovalFunction(activity, owningCharacter, scheduleDay);
        // Also kept if this character is one of the invitees listed on the activity.
        if (shouldRemove && activity.otherCharacterIDs.size > 0 && activity.otherCharacterIDs.Contains(owningCharacter.GetCharacterID())) {
			return false;
		}

		return shouldRemove;
	}

	#endregion

	#region Update Helpers

	/// <summary>
	/// Fills every empty hour for each character in the working list, over up to daysToUpdate days
	/// from startingDayIndex. The working list must already be filled by the caller.
	/// </summary>
	void UpdateCharacterSchedules(int startingDayIndex, int daysToUpdate) {
		// On today only the hours from now on are filled; earlier hours are already lived. Every
		// later day starts from hour 0.
		int hour = startingDayIndex == 0 ? GameWorld.GameTime.CurrentHour : 0; 

		// Only the seven days of the schedule exist, so a range that runs past day 6 is cut short
		// rather than wrapping round.
		for (int index = startingDayIndex; index < startingDayIndex+daysToUpdate && index < 7; ++index) {
			if (index > 0) {
				// Day 0 is already under way, so only later days get their start-of-day setup.
				for (int ii = 0; ii < workingCharacterList.size; ++ii) {
					schedulePlanner.SetupScheduleAtStartOfDay(this.workingCharacterList[ii], this.workingCharacterList[ii].schedule.GetDayByNumber(index));
				}
			}

			for (; hour < 24; hour++) {
				// Locations are refreshed before anyone plans this hour, so every character in it
				// sees the same occupancy.
				schedulePlanner.UpdateSchedulingLocations(hour);

				// Shuffled every hour so no character always gets first choice of places and
				// partners during that hour.
				ToolBox.Shuffle<Character>(workingCharacterList);
				
				for (int ii = 0; ii < workingCharacterList.size; ++ii) {
					ScheduleDay day = workingCharacterList[ii].schedule.GetDayByNumber(index);
					
					if (day.IsScheduleEmptyAtHour(hour)) {
						ScheduleActivity activity = schedulePlanner.PlanActivityForHour(workingCharacterList[ii], day, hour);
						
						// A planned activity may start before this hour; planning repeats while
						// the hour is still empty and the planner returns a new activity that does
						// not start at this hour.
						ScheduleActivity previousActivity = null;
						while (activity.startTime != hour && activity != previousActivity && day.IsScheduleEmptyAtHour(hour)) {
							previousActivity = activity;
							activity = schedulePlanner.PlanActivityForHour(workingCharacterList[ii], day, hour);
						}
					}
				}
			}
			
			// Makes each day after the first start at hour 0.
			hour = 0;
		}
	}

	void UpdateWorkingCharacterListWithAllCharacters() {
		workingCharacterList.Clear();
		for (int ii = 0; ii < GameWorld.GameState.couples.size; ++ii) {
			workingCharacterList.Add(GameWorld.GameState.couples[ii].character1);
			workingCharacterList.Add(GameWorld.GameState.couples[ii].character2);
		}
	}

	#endregion
}
