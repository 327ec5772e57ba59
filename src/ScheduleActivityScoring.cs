using UnityEngine;

/// <summary>
/// Scores an activity based on characters priorities and advices
/// </summary>

public class ScheduleActivityScoring
{
    // Passed in
    private SchedulePlanner schedulePlanner;

    // Reusable
    private SpreadsheetTableRow reusableTableRow = new SpreadsheetTableRow();

    public ScheduleActivityScoring(SchedulePlanner planner)
    {
        schedulePlanner = planner;
    }

    public void ScoreActivityInfo(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour, bool firstTimePlanningActivity)
    {
        // Reset the info and score if it's not empty and is valid given the next activity (if one is scheduled)
        info.Reset();
        // Reset runs before the validity checks, so rejected or empty infos always leave with a
        // cleared score.
        if (!info.IsEmpty && IsInfoValidWithNextActivity(character, scheduleDay, info, hour))
        {
            switch (info.activityType)
            {
                case ScheduleActivityType.FreeTime:
                    ScoreFreeTimeActivity(character, scheduleDay, info, hour, firstTimePlanningActivity);
                    break;

                case ScheduleActivityType.Interest:
                    ScoreInterestActivity(character, scheduleDay, info, hour, firstTimePlanningActivity);
                    break;

                case ScheduleActivityType.Sleep:
                    ScoreSleepActivity(character, scheduleDay, info, hour);
                    break;

                case ScheduleActivityType.Eating:
                    ScoreEatingActivity(character, scheduleDay, info, hour);
                    break;

                // Chores and Worrying are not scored and stay at their reset values.
                case ScheduleActivityType.Chores:
                    break;

                case ScheduleActivityType.Intimate:
                case ScheduleActivityType.Spicy:
                    ScoreIntimateSpicyActivity(character, scheduleDay, info, hour);
                    break;

                case ScheduleActivityType.Active:
                case ScheduleActivityType.Relaxing:
                    ScoreActiveRelaxedActivity(character, scheduleDay, info, hour, firstTimePlanningActivity);
                    break;

                case ScheduleActivityType.Worrying:
                    break;
            }
        }
    }

    public void UpdateActivityInfoForOtherCharacter(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo activityInfo, Character otherCharacter, ScheduleDay otherCharacterScheduleDay, CharacterRelationship relationship)
    {
        // The partner check is by ID only. A character with no partner matches nobody unless an ID
        // equals that value.
        bool isCharacterPartner = (otherCharacter.GetCharacterID() == character.Relationships.partnerID);

        // Only continue if it's an intimate or spicy activity with our partner, or if it's not one of those activity types
        if (activityInfo.activityType == ScheduleActivityType.Intimate || activityInfo.activityType == ScheduleActivityType.Spicy)
        {
            // Intimate and Spicy return here either way, so they never reach the neighbour or
            // advice checks below. Those checks are handled in ScoreIntimateSpicyActivity instead.
            if (isCharacterPartner == false)
            {
                activityInfo.Reset();
            }
            return;
        }
        else if (activityInfo.activityType == ScheduleActivityType.Interest && isCharacterPartner == false)
        {
            activityInfo.Reset();
            return;
        }
        else if (activityInfo.activityType == ScheduleActivityType.FreeTime)
        {
            activityInfo.Reset();
            return;
        }
        else if (activityInfo.activityType == ScheduleActivityType.Eating)
        {
            // Only continue if the other character doesn't have eating as an activity, and this character is the partner OR if the character is a partner, and we didn't have another activity scheduled for the eating character
            if (otherCharacterScheduleDay.GetActivityByType(ScheduleActivityType.Eating) != null ||
                isCharacterPartner == false)
            {
                activityInfo.Reset();
                return;
            }
        }

        // Handle condition
        if (ToolBox.StringCompare(ActivityHelper.GetActivityCondition(activityInfo.activityKey), "neighbor"))
        {
            Building homeBuilding = LocationHelper.GetHouseBuildingForCharacter(character);
            if (homeBuilding != null)
            {
                // The other character's home can be null; it is passed on unchecked.
                Building otherCharacterHomeBuilding = LocationHelper.GetHouseBuildingForCharacter(otherCharacter);
                BuildingProximity proxmityData = homeBuilding.GetProxmityData(otherCharacterHomeBuilding);
                // A missing proximity record counts as not adjacent and removes the activity.
                if (proxmityData != null && proxmityData.proximityType == BuildingProximityType.Neighbour)
                {
                    activityInfo.score += 100;
                }
                else
                {
                    activityInfo.Reset();
                    return;
                }
            }
            else
            {
                activityInfo.Reset();
                return;
            }
        }

        if ((activityInfo.activityType == ScheduleActivityType.Active || activityInfo.activityType == ScheduleActivityType.Relaxing))
        {
            // Check activity category advice
            ActivityCategoryAdvice advice;
            int adviceIndex = 0;
            while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.ActivityCategory, adviceIndex, out advice))
            {
                ++adviceIndex;

                // Is it a different activity category advice
                if (((advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Active && activityInfo.activityType == ScheduleActivityType.Active) ||
                    (advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Relaxed && activityInfo.activityType == ScheduleActivityType.Relaxing)) &&
                    advice.targetCharacterID == relationship.characterID)
                {
                    // Need to organise with this character?
                    if (advice.rule == ActivityCategoryAdvice.ActivityAdviceRule.OrganiseWithTargetCharacter)
                    {
                        activityInfo.score += 150;
                    }
                    // Stop inviting this character?
                    else if (advice.rule == ActivityCategoryAdvice.ActivityAdviceRule.StopInviting)
                    {
                        activityInfo.Reset();
                        return;
                    }
                }
            }
        }
        else
        {
            // Check advices surrounding the specific activity
            int adviceIndex = 0;
            if (activityInfo.activityType == ScheduleActivityType.Interest)
            {
                SubjectAdvice advice;
                // adviceIndex++ in the condition advances the index even when the call fails,
                // unlike the other loops, which increment inside the body.
                while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.Subject, adviceIndex++, out advice))
                {
                    // Only advice aimed at the other character in this pairing applies here.
                    if (advice.targetCharacterID == relationship.characterID)
                    {
                        // Interest advice matches on the associated key; other advice matches on
                        // the activity key.
                        string activityKeyToUse = (!advice.isInterest) ? activityInfo.activityKey : activityInfo.associatedKey;
                        if (ToolBox.StringCompare(advice.activityKey, activityKeyToUse))
                        {
                            activityInfo.Reset();
                            return;
                        }
                    }
                }
            }
            else
            {
                ActivityAdvice advice;
                while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.Activity, adviceIndex++, out advice))
                {
                    if (advice.targetCharacterID == relationship.characterID)
                    {
                        // Check activity key for specific advice types
                        string activityKeyToUse = (!advice.isInterest) ? activityInfo.activityKey : activityInfo.associatedKey;
                        if (ToolBox.StringCompare(advice.activityKey, activityKeyToUse))
                        {
                            // Need to organise with this character?
                            if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter)
                            {
                                activityInfo.score += 150;
                            }
                            // Stop inviting this character?
                            else if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.StopInviting)
                            {
                                activityInfo.Reset();
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    private void ScoreSleepActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour)
    {
        // Info is always the same
        info.Reset();

        // Check if previous activity is a planned event, otherwise maintain current sleep
        ScheduleActivity lastActivity = scheduleDay.GetScheduleActivityForHour(hour - 1);
        // Sleep only scores when the previous hour is a planned event. Otherwise the score stays
        // as set by Reset and sleep is left to carry on.
        if (lastActivity != null && lastActivity.scheduleType == ScheduleActivityType.PlannedEvent)
        {
            // Find last sleep activity (the one we were doing before the planned event activity was planned), it's possible that
            // there was no sleep activity planned because it ended before midnight (and could have been the same as last night's sleep)
            ScheduleActivity sleepActivity = null;

            // First check if the sleep activity was cancelled because of the planned event activity (we don't need to use previous day yet)
            ScheduleActivity cancelledSleepActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour - 1);
            if (cancelledSleepActivity != null && cancelledSleepActivity.scheduleType == ScheduleActivityType.Sleep)
            {
                sleepActivity = cancelledSleepActivity;
            }

            // Otherwise try to find one today
            if (sleepActivity == null)
            {
                sleepActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Sleep, hour - 1);

                // Otherwise use last night's sleep
                if (sleepActivity == null)
                {
                    ScheduleDay dayBefore = character.schedule.GetDayBefore(scheduleDay);
                    if (dayBefore != null)
                    {
                        // Passing 24 searches the whole previous day.
                        sleepActivity = dayBefore.GetLastActivityOfType(ScheduleActivityType.Sleep, 24);
                    }
                }
            }

            // Boost sleep if we have slept for less than 8 hours
            if (sleepActivity != null)
            {
                int sleepStartTime = scheduleDay.GetActivityStartTime(sleepActivity);
                // Hours slept are counted up to the hour before the planned event. A sleep taken
                // from the day before goes through this day's GetActivityStartTime, so the count
                // depends on how that start is reported.
                int hoursSlept = (hour - 1) - sleepStartTime;
                if (hoursSlept < 8)
                {
                    // 50000 is far above every other score in this class, so resuming sleep wins
                    // whenever fewer than 8 hours were slept.
                    info.score = 50000;
                }
            }
        }
    }

    private void ScoreFreeTimeActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour, bool firstTimePlanningActivity)
    {
        if (!firstTimePlanningActivity)
        {
            // Check if activity was cancelled and can't continue with it
            ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour);
            if (cancelledActivity != null && ToolBox.StringCompare(cancelledActivity.activityKey, info.activityKey))
            {
                info.Reset();
                return;
            }
        }

        // Score freetime based on previously done
        info.score = 0;
        info.score += ScoreActivityInfoByHowRecentlyDone(character, scheduleDay, info, hour, 3);

        // Check that at least one location has enough free capacity
        reusableTableRow.Reset();
        // reusableTableRow is reset but not read here.
        bool locationAvailable = schedulePlanner.IsAnyLocationAvailable(info.activityKey);
        if (locationAvailable == false)
        {
            // Reset info and score
            info.Reset();
            return;
        }

        // Check this info for special case advices
        UpdateActivityInfoForPersonalAdvice(character, scheduleDay, info, hour, firstTimePlanningActivity);
    }

    private void ScoreInterestActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour, bool firstTimePlanningActivity)
    {
        if (!firstTimePlanningActivity)
        {
            // Check if activity was cancelled and can't continue with it
            ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour);
            if (cancelledActivity != null && ToolBox.StringCompare(cancelledActivity.associatedKey, info.associatedKey))
            {
                info.Reset();
                return;
            }
        }

        // Check if any of the locations has the related item, otherwise we won't fulfill the interest. We could check that the activity
        // itself has a lower than 100% chance, but this is more straightforward
        bool locationAvailable = schedulePlanner.IsAnyLocationAvailable(info.associatedKey);
        if (locationAvailable == false)
        {
            // Reset info and score
            info.Reset();
            return;
        }

        // Get base interest score (max is 10 at this point)
        int interestScore = ActivityHelper.ScoreActivity(character, info.activityType, info.activityKey, info.associatedKey);
        // The base interest score is scaled so interest outweighs the recency penalty with
        // multiplier 20 (at most -960).
        info.score = interestScore * 100;

        // Subtract score based on when interest activity was done last
        info.score += ScoreActivityInfoByHowRecentlyDone(character, scheduleDay, info, hour, 20);

        // Do past x hours from this scheduleDay
        ScheduleActivity lastInterestActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Interest, hour);

        // Otherwise try to get it from day before
        ScheduleDay dayBefore = character.schedule.GetDayBefore(scheduleDay);
        if (lastInterestActivity == null && dayBefore != null)
        {
            lastInterestActivity = dayBefore.GetLastActivityOfType(ScheduleActivityType.Interest, 24);
        }

        if (lastInterestActivity != null)
        {
            int interestStartTime = scheduleDay.GetActivityStartTime(lastInterestActivity);
            int hoursApart = hour - interestStartTime;
            // Penalty shrinks by 50 per hour of separation. E.g. 3 hours apart gives -(8-3)*50 =
            // -250. Gaps of 8 or more hours add nothing.
            if (hoursApart < 8)
            {
                info.score -= (8 - hoursApart) * 50;
            }
        }

        // Decrease score if it's one hour before or after the same associated activity, or cancel if it's the same associated activity that is planned
        ScheduleActivity nextInterestActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Interest, 24);
        if (nextInterestActivity != null)
        {
            // Reset if it's the same associated activity as the last planned interest activity
            if (ToolBox.StringCompare(nextInterestActivity.associatedKey, info.associatedKey))
            {
                info.Reset();
                return;
            }

            // hoursApart is the absolute gap, so an activity before or after this hour is
            // penalised the same way.
            int hoursApart = Mathf.Abs(nextInterestActivity.startTime - hour);
            if (hoursApart < 8)
            {
                info.score -= (8 - hoursApart) * 50;
            }
        }

        // Check this info for special case advices
        UpdateActivityInfoForPersonalAdvice(character, scheduleDay, info, hour, firstTimePlanningActivity);
    }

    private void ScoreActiveRelaxedActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info,
                                            int hour, bool firstTimePlanningActivity)
    {
        if (!firstTimePlanningActivity)
        {
            // Check if activity was cancelled and can't continue with it
            ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour);
            if (cancelledActivity != null && cancelledActivity.scheduleType == info.activityType)
            {
                info.Reset();
                return;
            }
        }

        // Check if we have the same type of activity before this hour
        ScheduleActivity previousHourActivity = scheduleDay.GetScheduleActivityForHour(hour - 1);
        // A Relaxing block following a Relaxing hour (or Active following Active) is rejected,
        // which keeps these from running back to back.
        if (previousHourActivity != null && previousHourActivity.scheduleType == info.activityType)
        {
            // Reset info and score
            info.Reset();
            return;
        }

        // Get base score (max is 19 at this point)
        int activitySpecificScore = ActivityHelper.ScoreActivity(character, info.activityType, info.activityKey, info.associatedKey);

        // Divide by 2 to match old implementation
        if (activitySpecificScore > 0)
        {
            // Positive scores are weighted half as much as negative ones, so dislikes count twice
            // as strongly.
            info.score = activitySpecificScore * 50;
        }
        else
        {
            info.score = activitySpecificScore * 100;
        }

        info.score += ScoreActivityTypeByHowRecentlyDone(character, scheduleDay, info.activityType, hour, 4);

        // Check this info for special case advices
        UpdateActivityInfoForPersonalAdvice(character, scheduleDay, info, hour, firstTimePlanningActivity);
    }

    private void ScoreIntimateSpicyActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour)
    {
        info.score = 0;

        // Check if the partner is available (has no planned activity) and bail out of the intimate scheduling if we have a planned event activity
        Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
        if (partner == null)
        {
            info.Reset();
            return;
        }

        ScheduleDay partnerSchedule = partner.schedule.GetDayByDate(scheduleDay.date);
        // partnerSchedule is used without a null check, so the partner needs a day for this date.
        if (partnerSchedule.IsScheduleEmptyAtHour(hour) == false)
        {
            info.Reset();
            return;
        }

        // Bail if the hour passed is too close to the last intimate or spicy activity
        ScheduleActivity lastIntimateOrSpicyActivity = scheduleDay.GetLastIntimateOrSpicyActivity(hour);
        if (lastIntimateOrSpicyActivity != null)
        {
            int intimateOrSpicyStartTime = scheduleDay.GetActivityStartTime(lastIntimateOrSpicyActivity);

            // Check that it ends at least 2 hours from the current hour
            if ((hour - (intimateOrSpicyStartTime + lastIntimateOrSpicyActivity.duration)) < 2)
            {
                info.Reset();
                return;
            }

            // Check the previous activity so we don't plan two spicy or intimate activities to close to each other
            ScheduleActivity previousIntimateSpicyActivity = scheduleDay.GetLastIntimateOrSpicyActivity(intimateOrSpicyStartTime);
            if (previousIntimateSpicyActivity != null)
            {
                info.Reset();
                return;
            }
        }

        // Check if we have an advice for today that influences this heavily
        ActivityCategoryAdvice advice;
        int adviceIndex = 0;
        // adviceIndex is incremented at the top of the loop, so a `continue` added later would
        // still move on to the next advice.
        while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.ActivityCategory, adviceIndex, out advice))
        {
            ++adviceIndex;

            // Is it an intimate or spicy activity
            if (advice.DoesMatchActivityType(info.activityType))
            {
                // Need to organise with this character?
                if (advice.rule == ActivityCategoryAdvice.ActivityAdviceRule.OrganiseWithTargetCharacter)
                {
                    info.score += 150;
                }
                // Stop inviting this character?
                else if (advice.rule == ActivityCategoryAdvice.ActivityAdviceRule.StopInviting)
                {
                    info.Reset();
                    return;
                }
            }
        }

        // Get the score from last time intimate or spicy activity were done
        int scoreFromIntimateActivity = ScoreActivityTypeByHowRecentlyDone(character, scheduleDay, ScheduleActivityType.Intimate, hour, 8);
        int scoreFromSpicyActivity = ScoreActivityTypeByHowRecentlyDone(character, scheduleDay, ScheduleActivityType.Spicy, hour, 8);
        // The smaller (more negative) of the two penalties is used, so a recent activity of either
        // kind holds back both kinds.
        int scoreToUse = Mathf.Min(scoreFromIntimateActivity, scoreFromSpicyActivity);

        // If the chosen score is from the other type than the one we're trying to schedule, then half it so it's not too huge
        if (scoreToUse < 0 && ((scoreFromIntimateActivity == scoreToUse && info.activityType == ScheduleActivityType.Spicy) ||
                               (scoreFromSpicyActivity == scoreToUse && info.activityType == ScheduleActivityType.Intimate)))
        {
            // Halving only applies to a negative penalty that came from the other kind. E.g. a
            // Spicy candidate after a recent Intimate penalty of -320 takes -160. Integer division
            // rounds toward zero.
            scoreToUse = scoreToUse / 2;
        }

        info.score += scoreToUse;

        // Get the activity-specific score (max is 10 at this point)
        int activitySpecificScore = ActivityHelper.ScoreActivity(character, info.activityType, info.activityKey, info.associatedKey);
        info.score += activitySpecificScore * 50;

        // Get the score from love score (max is 50 at this point)
        float halfLoveScoreRange = Thresholds.LoveScoreRange() / 2.0f;
        // Maps loveScore from [-range/2, +range/2] onto [0, 1]. E.g. with a range of 200, a
        // loveScore of 0 gives 0.5 and adds 50 points.
        float loveScoreNormalised = (character.Relationships.loveScore + halfLoveScoreRange) / Thresholds.LoveScoreRange();
        // The cast truncates, so the love contribution falls in 0..100 only while loveScore stays
        // inside the range.
        int loveScore = (int)(loveScoreNormalised * 100);
        info.score += loveScore;
    }

    private void ScoreEatingActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour)
    {
        // If there is an eating activity already, then no point scheduling one
        ScheduleActivity existingEatingActivity = scheduleDay.GetActivityByType(ScheduleActivityType.Eating);
        // At most one eating activity per day. When one exists the score is left as set by Reset.
        if (existingEatingActivity == null)
        {
            // If the last work activity starts after midday, and there are only free time activities planned between now and then, boost the eat activity so we eat before work
            ScheduleActivity lastWorkActivity = scheduleDay.GetLastActivityOfType(ScheduleActivityType.Work, 24);
            if (lastWorkActivity != null)
            {
                int workActivityStartTime = scheduleDay.GetActivityStartTime(lastWorkActivity);
                if (workActivityStartTime > 12)
                {
                    // Only score high if there is only one free hour until starting our work activity, otherwise they might want to do something else
                    int numFreeTimeActivitiesInBetween = scheduleDay.GetNumberOfFreeHoursBetweenTimes(hour, lastWorkActivity.startTime, false);
                    // One free hour left before work makes eating nearly compulsory at 1000.
                    if (numFreeTimeActivitiesInBetween == 1)
                    {
                        info.score = 1000;
                    }
                    else
                    {
                        // Start scoring after 4 hours of free time remaining
                        int freeHours = 4;
                        int timeTillWork = lastWorkActivity.startTime - hour;
                        if (timeTillWork <= freeHours)
                        {
                            // Linear ramp from 0 at 4 hours before work to 80 at 0 hours. E.g. 2
                            // hours before gives (4-2)*20 = 40.
                            info.score = (freeHours - timeTillWork) * 20;
                        }
                    }
                }
            }

            // Eat late at night 
            if (info.IsInvalid)
            {
                const int earliestLateNightEating = 15;
                const int latestLateNightEating = 21;

                if (hour == latestLateNightEating)
                {
                    info.score = 1000;
                }
                else if (hour >= earliestLateNightEating)
                {
                    // 15:00 scores 20, rising 10 each hour up to 80 at 20:00. 21:00 jumps to 1000
                    // to force a meal. Later hours add nothing.
                    info.score = 20 + ((hour - earliestLateNightEating) * 10);
                }
            }
        }
    }

    private int ScoreActivityInfoByHowRecentlyDone(Character character, ScheduleDay scheduleDay,
                                                   ActivitySchedulingInfo info, int hour,
                                                   int scoreMultiplier)
    {
        // Do past 24 hours from this scheduleDay - left as 24 because it can extend the previous day
        ScheduleActivity lastActivity = scheduleDay.GetLastActivityOfTypeWithKey(info.activityType, info.activityKey, info.associatedKey, hour);

        // Otherwise try to get it from day before
        if (lastActivity == null)
        {
            ScheduleDay dayBefore = character.schedule.GetDayBefore(scheduleDay);
            if (dayBefore != null)
            {
                lastActivity = dayBefore.GetLastActivityOfTypeWithKey(info.activityType, info.activityKey, info.associatedKey, 24);
            }
        }

        int score = ScoreActivityByHowRecentlyDone(character, scheduleDay, lastActivity, hour, scoreMultiplier);

        return score;
    }

    private int ScoreActivityTypeByHowRecentlyDone(Character character, ScheduleDay scheduleDay, ScheduleActivityType activityType, int hour, int scoreMultiplier)
    {
        // Get last activity done before the current hour
        ScheduleActivity lastActivity = scheduleDay.GetLastActivityOfType(activityType, hour);

        // Get last activity from yesterday
        if (lastActivity == null)
        {
            // Get it from day before if it doesn't exist on this day
            ScheduleDay dayBefore = character.schedule.GetDayBefore(scheduleDay);
            if (dayBefore != null)
            {
                lastActivity = dayBefore.GetLastActivityOfType(activityType, 24);
            }
        }

        return ScoreActivityByHowRecentlyDone(character, scheduleDay, lastActivity, hour, scoreMultiplier);
    }

    private int ScoreActivityByHowRecentlyDone(Character character, ScheduleDay scheduleDay, ScheduleActivity lastActivity,
                                               int hour, int scoreMultiplier)
    {
        if (lastActivity != null)
        {
            int lastActivityStart = scheduleDay.GetActivityStartTime(lastActivity);
            // The start time comes from scheduleDay even when lastActivity was found on the
            // previous day, so the hour gap is measured against this day's clock.
            int hoursFromLast = hour - lastActivityStart;
            // Recency penalty: 48 minus the hours since the last start, floored at 0, times the
            // multiplier. E.g. last done 10 hours ago with multiplier 3 gives -(48-10)*3 = -114;
            // 48 or more hours ago gives 0.
            int timeSinceLast = 48 - Mathf.Min(hoursFromLast, 48);
            return -timeSinceLast * scoreMultiplier;
        }
        // Never done (no match today or on the day before) means no penalty rather than a bonus.
        return 0;
    }

    public void UpdateActivityInfoForPersonalAdvice(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo activityInfo, int hour, bool firstTimePlanningActivity)
    {
        // Specific cases for specific advices
        ScheduleActivity cancelledActivity = null;
        if (!firstTimePlanningActivity)
        {
            cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(hour);
        }

        if (activityInfo.activityType == ScheduleActivityType.Active || activityInfo.activityType == ScheduleActivityType.Relaxing)
        {
            // Check activity category advice
            ActivityCategoryAdvice advice;
            int adviceIndex = 0;
            while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.ActivityCategory, adviceIndex, out advice))
            {
                ++adviceIndex;

                // Is it a different activity category advice
                if (advice.DoesMatchActivityType(activityInfo.activityType))
                {
                    // Need to do more of this activity with any character
                    if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.DoMore)
                    {
                        activityInfo.score += 150;
                    }
                    else if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.DoLess)
                    {
                        bool isDoingActivityWithCharacter = false;
                        // DoLess advice targeted at the character itself always removes the
                        // activity.
                        if (advice.targetCharacterID == character.GetCharacterID())
                        {
                            isDoingActivityWithCharacter = true;
                        }
                        else if (!firstTimePlanningActivity && cancelledActivity != null)
                        {
                            Character targetCharacter = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
                            string cancelledActivityLocation = cancelledActivity.location;
                            // Otherwise DoLess applies when the target character's current town
                            // matches the cancelled activity's location. GetLocationOfCharacter is
                            // dereferenced without a null check.
                            if (ToolBox.StringCompare(LocationHelper.GetLocationOfCharacter(targetCharacter).townKey, cancelledActivityLocation))
                            {
                                isDoingActivityWithCharacter = true;
                            }
                        }

                        if (isDoingActivityWithCharacter)
                        {
                            // Reset info and score if activityInfo isn't already associated with this advice character
                            activityInfo.Reset();
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Check advices surrounding the specific activity
            ActivityAdvice advice;
            int adviceIndex = 0;
            while (character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.Activity, adviceIndex, out advice))
            {
                ++adviceIndex;

                // Check activity key for specific advice types
                string activityKeyToUse = (!advice.isInterest) ? activityInfo.activityKey : activityInfo.associatedKey;
                if (ToolBox.StringCompare(advice.activityKey, activityKeyToUse))
                {
                    // Need to do more of this activity with any character
                    if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.DoMore)
                    {
                        activityInfo.score += 150;
                    }
                    else if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.DoLess)
                    {
                        bool isDoingActivityWithCharacter = false;
                        if (advice.targetCharacterID == character.GetCharacterID())
                        {
                            isDoingActivityWithCharacter = true;
                        }
                        else if (!firstTimePlanningActivity && cancelledActivity != null)
                        {
                            Character targetCharacter = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
                            string cancelledActivityLocation = cancelledActivity.location;
                            if (ToolBox.StringCompare(LocationHelper.GetLocationOfCharacter(targetCharacter).townKey, cancelledActivityLocation))
                            {
                                isDoingActivityWithCharacter = true;
                            }
                        }

                        if (isDoingActivityWithCharacter)
                        {
                            // Reset info and score if activityInfo isn't already associated with this advice character
                            activityInfo.Reset();
                            return;
                        }
                    }
                }
            }
        }
    }

    private bool IsInfoValidWithNextActivity(Character character, ScheduleDay scheduleDay, ActivitySchedulingInfo info, int hour)
    {
        int nextStartTime = scheduleDay.GetStartTimeOfNextActivity(hour);
        // A result of 24 or more means there is no later activity today.
        if (nextStartTime < 24)
        {
            ScheduleActivity nextActivity = scheduleDay.GetScheduleActivityForHour(nextStartTime);
            // Only an activity starting strictly after this hour counts, so a block already under
            // way is not compared.
            if (nextActivity != null && nextActivity.startTime > hour)
            {
                // Ignore current activity if it's the same as the next activity
                switch (info.activityType)
                {
                    case ScheduleActivityType.FreeTime:
                        if (ToolBox.StringCompare(nextActivity.activityKey, info.activityKey))
                        {
                            return false;
                        }
                        break;

                    case ScheduleActivityType.Interest:
                    case ScheduleActivityType.Intimate:
                    case ScheduleActivityType.Spicy:
                    case ScheduleActivityType.Active:
                    case ScheduleActivityType.Relaxing:
                        // These types are matched by type alone, so two of the same kind are never
                        // placed back to back. FreeTime is matched by key instead.
                        if (nextActivity.scheduleType == info.activityType)
                        {
                            return false;
                        }
                        break;
                }
            }
        }

        return true;
    }
}
