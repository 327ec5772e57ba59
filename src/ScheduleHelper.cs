/*
 * Provides the scheduling rules that sit on top of ScheduleDay. Static helpers decide whether an
 * activity may be replaced and pick an hour for chores from the shift patterns of a character and
 * their partner. ScheduleLocationScoring and SchedulePersonScoring each fill in the score of a
 * scheduling info object for a given hour. They do this by reading the character's day and the day
 * before, the partner's day, building proximity and stored advice. Each scoring call resets its
 * info object first, and some paths return early and keep the reset value.
 */
using System;
using UnityEngine;

public static class ScheduleHelper {
	/// <summary>
	/// Counts the owner plus every character in otherCharacterIDs, so a solo activity gives 1.
	/// </summary>
	public static int GetNumberOfCharactersInvolvedInActivity(ScheduleActivity activity, int hour) {
		return activity.otherCharacterIDs.size + 1;
	}

	/// <summary>
	/// An activity is treated as fixed if it is one of four locked types, involves other
	/// characters, or started on the previous day. The start falls back to the raw startTime when
	/// the day does not hold the activity.
	/// </summary>
	public static bool IsImmutableActivity(ScheduleActivity activity, ScheduleDay scheduleDay) {
		int testStartTime = scheduleDay.GetActivityStartTime(activity);
		if (testStartTime == int.MinValue) {
			testStartTime = activity.startTime;
		}
		return 	activity.scheduleType == ScheduleActivityType.PlannedEvent ||
				activity.scheduleType == ScheduleActivityType.Work ||
				activity.scheduleType == ScheduleActivityType.Other ||
				activity.scheduleType == ScheduleActivityType.Worrying ||
				activity.otherCharacterIDs.size > 0 ||
				testStartTime < 0;
	}

	/// <summary>
	/// Returns true at the first checked hour where neither character has a fixed activity. The
	/// range is clamped to 0 through 24, and only character1's activity boundaries set the step.
	/// For example, if character1 sleeps from -2 to 7, the first check is at 0 and the next at 7,
	/// so character2 is only checked at those hours.
	/// </summary>
	public static bool CanAnyActivityBeReplacedForSchedulesBetweenTimes(int minTime, int maxTime, ScheduleDay character1Day, ScheduleDay character2Day) {
		if (minTime < 0) {
			minTime = 0;
		}
		
		int checkHour = minTime;
		if (maxTime > 24) {
			maxTime = 24;
		}
		while (checkHour < maxTime) {
			ScheduleActivity character1Activity = character1Day.GetScheduleActivityForHour(checkHour);
			ScheduleActivity character2Activity = character2Day.GetScheduleActivityForHour(checkHour);
			
			bool character1CanChangeActivity = character1Activity == null || (IsImmutableActivity(character1Activity, character1Day) == false);
			bool character2CanChangeActivity = character2Activity == null || (IsImmutableActivity(character2Activity, character2Day) == false);
			
			if (character1CanChangeActivity == true && character2CanChangeActivity == true) {
				return true;
			}
			if (character1Activity != null) {
				int activityStartTime = character1Day.GetActivityStartTime(character1Activity);
				checkHour = activityStartTime + character1Activity.duration;
			} else {
				checkHour++;
			}
		}
		return false;
	}

	public static int GetHourForChoresActivity(Character character, ScheduleDay scheduleDay) {
		int result = 0;
		Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);

		DayOfWeek dayOfWeek = scheduleDay.date.DayOfWeek;
		// Indexes shiftsForWeek with one less than the value from DateHelper.DayOfWeekAsInt.
		int dayIndex = DateHelper.DayOfWeekAsInt(dayOfWeek) - 1;
		OccupationShiftType character1Shift = character.Occupation.shiftsForWeek[dayIndex];
		// A character without a partner is treated as if the partner's shift were None.
		OccupationShiftType character2Shift = partner != null ? partner.Occupation.shiftsForWeek[dayIndex] : OccupationShiftType.None;
		// When the shifts match, either one is None, or they pair Early with Night, chores go in
		// the free time after sleep. The other listed pairings use fixed windows.
		if (character1Shift == character2Shift || character1Shift == OccupationShiftType.None || character2Shift == OccupationShiftType.None ||
			(character1Shift == OccupationShiftType.Early && character2Shift == OccupationShiftType.Night) ||
			(character1Shift == OccupationShiftType.Night && character2Shift == OccupationShiftType.Early)) {

			ScheduleActivity sleepActivity = scheduleDay.GetActivityByType(ScheduleActivityType.Sleep);
			if (sleepActivity != null) {
				// Always adds 8 hours to the sleep start, not the sleep's own duration. A sleep
				// carried over from -2 gives a search from 6 to 24.
				int sleepEndTime = scheduleDay.GetActivityStartTime(sleepActivity) + 8;
				result = scheduleDay.GetRandomEmptySlotBetweenTimes(sleepEndTime, 24, 1);
				if (result == -1) {
					Debug.LogWarning("couldn't find time for chores. Chores will not be done for " + character.GetDisplayName() + " on " + scheduleDay.date.Date);
				}
			} else {
				result = scheduleDay.GetRandomEmptySlotBetweenTimes(0, 24, 1);
				if (result == -1) {
					Debug.LogError("couldn't find time for chores. Using default");
				}
			}
			
		} else if(character1Shift == OccupationShiftType.Day && character2Shift == OccupationShiftType.Early) {
			// maxHour is exclusive, so this window allows start hours 20, 21 and 22. In every
			// branch, a full window returns -1 from the slot search.
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(20, 23, 1);
		} else if (character1Shift == OccupationShiftType.Day && character2Shift == OccupationShiftType.Late) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(19, 23, 1);
		} else if (character1Shift == OccupationShiftType.Day && character2Shift == OccupationShiftType.Night) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(21, 23, 1);
		}

		else if (character1Shift == OccupationShiftType.Early && character2Shift == OccupationShiftType.Day) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(14, 16, 1);
		} else if (character1Shift == OccupationShiftType.Early && character2Shift == OccupationShiftType.Late) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(18, 20, 1);
		}

		else if (character1Shift == OccupationShiftType.Late && character2Shift == OccupationShiftType.Day) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(12, 16, 1);
		} else if (character1Shift == OccupationShiftType.Late && character2Shift == OccupationShiftType.Early) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(12, 14, 1);
		} else if (character1Shift == OccupationShiftType.Late && character2Shift == OccupationShiftType.Night) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(12, 15, 1);
		}

		else if (character1Shift == OccupationShiftType.Night && character2Shift == OccupationShiftType.Day) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(15, 17, 1);
		} else if (character1Shift == OccupationShiftType.Night && character2Shift == OccupationShiftType.Late) {
			result = scheduleDay.GetRandomEmptySlotBetweenTimes(19, 21, 1);
		}
		// A shift pairing that no branch matches leaves the result at 0.
		return result;
	}
}

/// <summary>
/// Scores a candidate building for a character at one hour by writing into info.score. Houses only
/// get a bonus, while other buildings add up preference, recency, distance and advice.
/// </summary>
public class ScheduleLocationScoring {

	/// <summary>
	/// Sentinel score that puts a building far below any score the additive rules produce.
	/// </summary>
	public static readonly int VERY_NEGATIVE_LOCATION_SCORE = -1073741824;
	private const int POINT_SCORE_PER_HOUR_SINCE_LAST_VISITED = 20;
	private const int SHORT_DISTANCE_SCORE = -20;
	private const int LONG_DISTANCE_SCORE = -80;
	private const int MINIMUM_DID_NOT_VISIT_HOURS = 18;
	private const int MIDNIGHT_TIME = 24;
	/// <summary>
	/// When true, a rejected building is reset; when false, it is kept with
	/// VERY_NEGATIVE_LOCATION_SCORE.
	/// </summary>
	public bool LocationsCanBeInvalidated { get; set; }

	public ScheduleLocationScoring()
	{
		this.LocationsCanBeInvalidated = true;
	}

	public void ScoreLocationInfo(Character character, ScheduleDay scheduleDay, LocationSchedulingInfo info, int hour, bool firstTimePlanningActivity) {
		info.Reset();
		// Reset runs before this check, so IsEmpty is tested on a freshly reset info.
		if (info.IsEmpty == false) {
			info.Reset();
			if (info.building.buildingType == BuildingType.House) {
				Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
				if(partner != null) {
					ScheduleDay partnerDay = partner.schedule.GetDayByDate(scheduleDay.date);

					ScheduleActivity partnersActivity = partnerDay.GetScheduleActivityForHour(hour);

					// The partner must be at their own house at this hour, awake and not worrying,
					// and alone.
					if(partnersActivity != null && 
						partnersActivity.scheduleType != ScheduleActivityType.Sleep && 
						partnersActivity.scheduleType != ScheduleActivityType.Worrying && 
						partnersActivity.otherCharacterIDs.Count == 0 && 
						LocationHelper.IsLocationOwnHouse(partner, partnersActivity.location)) {
						bool charactersSplit = false;
						int activityHour = hour - 1;
						// Walks back through the character's earlier activities one block at a
						// time, jumping to just before each block's start. The walk stops with a
						// split if either character has a gap. It also stops if both were at the
						// character's house, awake and not worrying, and either both alone or in
						// one shared activity.
						while(activityHour >= 0 && !charactersSplit) {
							ScheduleActivity characterActivity = scheduleDay.GetScheduleActivityForHour(activityHour);
							partnersActivity = partnerDay.GetScheduleActivityForHour(activityHour);
							if(characterActivity == null || partnersActivity == null) {
								charactersSplit = true;
								break;
							}

							if(ToolBox.StringCompare(characterActivity.location, partnersActivity.location)) {
								if(LocationHelper.IsLocationOwnHouse(character, characterActivity.location)) {
									if((characterActivity.otherCharacterIDs.Count == 0 && partnersActivity.otherCharacterIDs.Count == 0) || characterActivity == partnersActivity) {
										if(characterActivity.scheduleType != ScheduleActivityType.Sleep && characterActivity.scheduleType != ScheduleActivityType.Worrying &&
											partnersActivity.scheduleType != ScheduleActivityType.Sleep && partnersActivity.scheduleType != ScheduleActivityType.Worrying) {
											charactersSplit = true;
										}
									}
								}
							}
							activityHour = scheduleDay.GetActivityStartTime(characterActivity) - 1;
						}
						// The bonus of 2000 applies only if the walk reaches before hour 0 without
						// stopping. Otherwise the score stays as Reset left it.
						if(charactersSplit == false) {
							const int VERY_POSITIVE_LOCATION_SCORE = 2000;
							info.score = VERY_POSITIVE_LOCATION_SCORE;
						}
					}
				}
			} else {
				info.score = 0;
				int scoreForLocation = LocationHelper.ScoreLocationForCharacter(character, info.building.spreadsheetKey);
				info.score += scoreForLocation * 40;

				Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
				if (partner != null)
				{
					ScheduleDay partnerDay = partner.schedule.GetDayByDate(scheduleDay.date);
					ScheduleActivity partnersActivity = partnerDay.GetScheduleActivityForHour(hour);
					if (partnersActivity != null)
					{
						// If the partner is at this building at this hour and the check passes,
						// the score is set straight to the sentinel. InvalidateLocation is not
						// used here, so LocationsCanBeInvalidated has no effect.
						if (ToolBox.StringCompare(partnersActivity.location, info.building.townKey))
						{
							if (ToolBox.ProbabilityCheck(9, 10))
							{
								info.score = VERY_NEGATIVE_LOCATION_SCORE;
								return;
							}
						}
					}
				}
				info.score += ScoreLocationByHowRecentlyVisited(character, scheduleDay, info, hour, POINT_SCORE_PER_HOUR_SINCE_LAST_VISITED);

				Building currentBuilding = GameWorld.GameState.GetBuilding(info.building.townKey);
				Building homeBuilding = LocationHelper.GetHouseBuildingForCharacter(character);
				if (homeBuilding != null)
				{
					BuildingProximity proximity = homeBuilding.GetProxmityData(currentBuilding);
					int proximityScore = 0;
					int holidayScore = int.MinValue;
					// Because invalidate starts true, a LongDistance building always goes to
					// InvalidateLocation and scoring stops.
					bool invalidate = true;
					if (invalidate == false && firstTimePlanningActivity == false && character.State.currentActivityTracking.avoidFarAwayLocations == true)
					{
						invalidate = true;
					}
					if (proximity != null)
					{
						if (proximity.proximityType == BuildingProximityType.ShortDistance)
						{
							proximityScore = SHORT_DISTANCE_SCORE;
						}
						if (proximity.proximityType == BuildingProximityType.LongDistance)
						{
							if (invalidate == true)
							{
								InvalidateLocation(info);
								return;
							}
							proximityScore = LONG_DISTANCE_SCORE;
						}
					}
					// holidayScore stays int.MinValue, so this picks proximityScore: 0 when
					// proximity is missing or not short, -20 when short.
					int maxScore = Mathf.Max(holidayScore, proximityScore);
					info.score += maxScore;
				}

				int adviceIndex = 0;
				LocationAdvice advice;
				// Each matching GoMore advice applies in turn: a negative score is raised to 0,
				// otherwise 75 is added. A matching Avoid advice rejects the building at once.
				while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.Location, adviceIndex, out advice))
				{
					adviceIndex++;
					if (ToolBox.StringCompare(advice.locationKey, info.building.townKey))
					{
						if (advice.rule == LocationAdvice.LocationAdviceRule.GoMore)
						{
							if (info.score < 0)
							{
								info.score = 0;
							}
							else
							{
								info.score += 75;
							}
						}
						else if (advice.rule == LocationAdvice.LocationAdviceRule.Avoid)
						{
							InvalidateLocation(info);
							return;
						}

					}

				}
			}
		}
	}
	
	/// <summary>
	/// Searches this day's activities that run before hour first, then the whole previous day with
	/// 24 as the limit.
	/// </summary>
	private int ScoreLocationByHowRecentlyVisited(Character character, ScheduleDay scheduleDay, LocationSchedulingInfo info, int hour, int scoreMultiplier) {
		ScheduleActivity visitedActivity = scheduleDay.GetLastActivityAtLocation(info.building.townKey, hour);
		if (visitedActivity == null) {
			ScheduleDay previousDay = character.schedule.GetDayBefore(scheduleDay);
			if (previousDay != null) {
				visitedActivity = previousDay.GetLastActivityAtLocation(info.building.townKey, MIDNIGHT_TIME);
			}
		}
		return ScoreLocationByHowRecentlyVisited(character, scheduleDay, visitedActivity, hour, scoreMultiplier);
	}

	private int ScoreLocationByHowRecentlyVisited(Character character, ScheduleDay scheduleDay, ScheduleActivity lastActivity, int hour, int scoreMultiplier) {
		if (lastActivity != null) {
			// Hours from the last visit's start, in today's frame, to hour. With hour 14 and a
			// visit at 10, that is 4 hours, 18 - 4 = 14, and the penalty is -14 × 20 = -280. At 18
			// hours or more the penalty is 0.
			int lastActivityStartTime = hour - scheduleDay.GetActivityStartTime(lastActivity);
			if (lastActivityStartTime < MINIMUM_DID_NOT_VISIT_HOURS) {
				int hoursSinceLastActivity = MINIMUM_DID_NOT_VISIT_HOURS - lastActivityStartTime;
				return -hoursSinceLastActivity * scoreMultiplier;
			}
		}
		return 0;
	}
	
	private void InvalidateLocation(LocationSchedulingInfo info) {
		if (LocationsCanBeInvalidated == true) {
			info.Reset();
		} else {
			info.score = VERY_NEGATIVE_LOCATION_SCORE;
		}
	}
}

/// <summary>
/// Scores a person for a character at one hour. The partner gets bonuses, the score drops with
/// recent time spent together, and advice can push it up or down.
/// </summary>
public class SchedulePersonScoring {

	private const int VALUE_PARTNER_1 = 50;
	private const int VALUE_OFFSPRING_INVOLVES_ME = 100;
	private const int OFFSPRING_AVAILABLE_ACTIVITY_MULTIPLIER = 25;
	private const int MIDNIGHT_TIME = 24;
	private const int DAY_HOURS = 24;
	
	public SchedulePersonScoring() {
	}

	public void ScorePersonInfo(Character character, ScheduleDay scheduleDay, PersonSchedulingInfo info, int hour) {	
		info.Reset();
		if (info.IsEmpty == false) {
			// A partner whose relationship needs resolving is skipped while love is below the mid
			// threshold, and the info keeps its reset state.
			bool isPartner = info.relationship.characterID == character.Relationships.partnerID;
			if (isPartner == true && info.relationship.needsResolving == true) {
				if (character.Relationships.loveScore < Thresholds.MidLoveScore()) {
					return;
				}
			}
			info.score = 0;
			if (isPartner == true) {
				info.score += VALUE_PARTNER_1;
			}
			
			// Hours together are counted before hour, but the last-seen search covers the whole
			// day to midnight.
			int hoursWithCharacter = scheduleDay.GetNumberOfHoursWithCharacter(info.relationship.characterID, hour);
			int lastActivityWithCharacterTime = scheduleDay.GetHourOfLastActivityWithCharacter(info.relationship.characterID, MIDNIGHT_TIME);
			
			if (hoursWithCharacter > 0 && info.relationship.characterID == character.Relationships.partnerID) {
				// For the partner, every Intimate and Spicy hour on the day's own list is
				// subtracted, whoever took part in it.
				hoursWithCharacter -= scheduleDay.GetNumberOfHoursOfActivityTypeOnSchedule(character, ScheduleActivityType.Intimate, false) + scheduleDay.GetNumberOfHoursOfActivityTypeOnSchedule(character, ScheduleActivityType.Spicy, false);					
			}

			ScheduleDay yesterday = character.schedule.GetDayBefore(scheduleDay);
			if (yesterday != null) {
				hoursWithCharacter += yesterday.GetNumberOfHoursWithCharacter(info.relationship.characterID, MIDNIGHT_TIME);
				if (hoursWithCharacter > 0 && info.relationship.characterID == character.Relationships.partnerID) {
					hoursWithCharacter -= yesterday.GetNumberOfHoursOfActivityTypeOnSchedule(character, ScheduleActivityType.Intimate, false) + yesterday.GetNumberOfHoursOfActivityTypeOnSchedule(character, ScheduleActivityType.Spicy, false);					
				}
				// If they did not meet today, yesterday's last meeting is used, shifted into
				// today's frame: 21 becomes -3.
				if (lastActivityWithCharacterTime == int.MinValue) {
					lastActivityWithCharacterTime = yesterday.GetHourOfLastActivityWithCharacter(info.relationship.characterID, MIDNIGHT_TIME);
					if (lastActivityWithCharacterTime != int.MinValue) {
							lastActivityWithCharacterTime = lastActivityWithCharacterTime - DAY_HOURS;
					}
				}
			}

			// Hours since last seen, capped at 48. Never seen gives int.MinValue, so Max picks
			// hour - 48 and the gap is 48. A meeting later today, such as 20 when hour is 14,
			// gives -6, which the clamp turns into 0.
			int timeSinceLastSeen = hour - Mathf.Max(lastActivityWithCharacterTime, hour - (DAY_HOURS * 2));
			// The gap as a fraction of 48 hours goes through TweenHelper.EaseOut and is subtracted
			// from 1. Scaled by 100, this weights each hour spent together.
			float timeFactor = 1f - TweenHelper.EaseOut(Mathf.Clamp(timeSinceLastSeen, 0, DAY_HOURS * 2) / (float)(DAY_HOURS * 2));
			int importance = (int)(timeFactor * 100);
			info.score -= hoursWithCharacter * importance;

			
			if (isPartner == true) {
				ActivityCharacterAdvice adviceSpendTimeWithPartner = (ActivityCharacterAdvice)character.State.adviceTracking.GetAdviceByCategoryAndCharacter(AdviceCategory.ActivityCharacter, info.relationship.characterID);
				if (adviceSpendTimeWithPartner != null) {
					if (adviceSpendTimeWithPartner.rule == ActivityCharacterAdvice.CharacterRule.SpendTime) {
						info.score += 100;
					} else if (adviceSpendTimeWithPartner.rule == ActivityCharacterAdvice.CharacterRule.SpendLessTime) {
						info.score -= 100;
					}
				}
								
				int numberOffspringActivitiesAvailable = 0;
				ActivityAdvice activityAdvice;
				int adviceIndex = 0;
				// Counts OrganiseWithTargetCharacter advice about the partner, across both
				// single-activity and category advice, and adds 25 for each one.
				while (character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.Activity, info.relationship.characterID, adviceIndex++, out activityAdvice)) {
					if (activityAdvice.rule == ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter) {
						numberOffspringActivitiesAvailable++;
					}
				}

				ActivityCategoryAdvice activityCategoryAdvice;
				adviceIndex = 0;
				while (character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.ActivityCategory, info.relationship.characterID, adviceIndex++, out activityCategoryAdvice)) {
					if (activityCategoryAdvice.rule == ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter) {
						numberOffspringActivitiesAvailable++;
					}
				}

				info.score += (numberOffspringActivitiesAvailable * OFFSPRING_AVAILABLE_ACTIVITY_MULTIPLIER);				
			}
		}
	}
	
	// If we can find advice about a specific activity or activity type that involves this character, we don't mind if we have recently seen them, and vice versa.
	public bool UpdatePersonInfoForActivity(Character character, ScheduleDay scheduleDay, PersonSchedulingInfo info, ActivitySchedulingInfo activityInfo) {
		
		// Only the partner can gain here. The four category types are checked against category
		// advice, and every other type against single-activity advice. Interest advice must match
		// the activity's associatedKey. The first match adds 100 once and returns true.
		bool isPartner = info.relationship.characterID == character.Relationships.partnerID;
		if (isPartner == true) {
			int adviceIndex = 0;
			if (activityInfo.activityType == ScheduleActivityType.Active || 
				activityInfo.activityType == ScheduleActivityType.Relaxing ||
				activityInfo.activityType == ScheduleActivityType.Intimate ||
				activityInfo.activityType == ScheduleActivityType.Spicy) {
				
				ActivityCategoryAdvice activityCategoryAdvice;
				while (character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.ActivityCategory, info.relationship.characterID, adviceIndex++, out activityCategoryAdvice)) {
					if (activityCategoryAdvice.rule == ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter && activityCategoryAdvice.DoesMatchActivityType(activityInfo.activityType)) {
						info.score += VALUE_OFFSPRING_INVOLVES_ME;
						return true;
					}
				}				
			} else {				
				ActivityAdvice activityAdvice;
				while (character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.Activity, info.relationship.characterID, adviceIndex++, out activityAdvice)) {
					if (activityAdvice.rule == ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter) {
						if ((activityAdvice.isInterest == true && ToolBox.StringCompare(activityAdvice.activityKey, activityInfo.associatedKey) == true) ||
							(activityAdvice.isInterest == false && ToolBox.StringCompare(activityAdvice.activityKey, activityAdvice.activityKey) == true)) {
							info.score += VALUE_OFFSPRING_INVOLVES_ME;
							return true;
						}
					}
				}
			}
		}
		return false;
	}
}
