/// <summary>
/// Three static checks that each return false to reject a planned schedule activity for a
/// character, and true otherwise. ValidateActivityLocation rejects unconfirmed locations, and
/// non-house locations that sit at long distance from the character's home. When it rejects for
/// distance, it also sets a flag on the character's activity tracking. ValidateActivityAdvice walks
/// the character's stored advice by index and rejects when an advice entry points at another
/// character who is currently at the activity's location.
/// ValidatePlannedActivityBetweenAffairPartners rejects an activity not planned by the player when
/// the other participant is the affair partner and the meeting is in a crowded house.
/// </summary>
public static class GameSimulationActivityValidator
{
    public static bool ValidateActivityLocation(Character character, ScheduleActivity scheduleActivity)
    {
        bool result = true;

        // An unconfirmed location fails at once, and no distance check runs for it.
        if (LocationHelper.IsUnconfirmedLocation(scheduleActivity.location))
        {
            result = false;
        }
        else if (!LocationHelper.IsLocationAHouse(scheduleActivity.location))
        {
            // Only non-house locations reach this point, so the distance is always measured from
            // the character's own house building.
            var home = LocationHelper.GetHouseBuildingForCharacter(character);
            // A location equal to the home's town key, or equal to kittyTowers, is never treated
            // as far away and stays valid.
            if (!ToolBox.StringCompare(home.townKey, scheduleActivity.location)
                && !ToolBox.StringCompare(scheduleActivity.location, LocationHelper.kittyTowers))
            {
                var location = GameWorld.GameState.GetBuilding(scheduleActivity.location);
                // A null proximity result is not treated as long distance, so the activity keeps
                // its true result.
                var proximity = home.GetProxmityData(location);
                if(proximity != null && proximity.proximityType == BuildingProximityType.LongDistance)
                {
                    result = false;
                    // This is a side effect beyond the return value, and it happens only on a
                    // long-distance rejection. The flag is set but never cleared here.
                    character.State.currentActivityTracking.avoidFarAwayLocations = true; 
                }
            }
        }

        return result;
    }

    public static bool ValidateActivityAdvice(Character character, ScheduleActivity scheduleActivity)
    {
        // These four types match one-to-one with the category advice values: Active to Active,
        // Relaxing to Relaxed, Intimate to Romantic, and Spicy to Spicy. Every other schedule type
        // is checked against key-based activity advice and subject advice in the else branch.
        if ((scheduleActivity.scheduleType == ScheduleActivityType.Active)
            || (scheduleActivity.scheduleType == ScheduleActivityType.Relaxing)
            || (scheduleActivity.scheduleType == ScheduleActivityType.Intimate)
            || (scheduleActivity.scheduleType == ScheduleActivityType.Spicy))
        {
            int adIndex = 0;
            ActivityCategoryAdvice advice;
            // The loop reads entries at index 0, 1, 2 and so on until TryGetAdviceForCategory
            // returns false. An empty advice list skips the loop entirely.
            while (character.State.adviceTracking.TryGetAdviceForCategory<ActivityCategoryAdvice>(AdviceCategory.ActivityCategory, adIndex, out advice))
            {
                // The index advances before any test, so entries that are skipped still move the
                // loop forward; without this the same entry would be read forever.
                ++adIndex;
                if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.Stop)
                {
                    if ((scheduleActivity.scheduleType == ScheduleActivityType.Active && advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Active)
                        || (scheduleActivity.scheduleType == ScheduleActivityType.Relaxing && advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Relaxed)
                        || (scheduleActivity.scheduleType == ScheduleActivityType.Intimate && advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Romantic)
                        || (scheduleActivity.scheduleType == ScheduleActivityType.Spicy && advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Spicy))
                    {
                        // Advice aimed at the character itself is ignored.
                        if (advice.targetCharacterID != character.GetCharacterID())
                        {
                            var targetChar = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
                            var tarCharCurrLocation = LocationHelper.GetLocationOfCharacter(targetChar);
                            // The rejection compares the town key of the target character's
                            // current location with the activity location string. The character is
                            // kept away from a place where the advised-against character is right
                            // now.
                            if (ToolBox.StringCompare(tarCharCurrLocation.townKey, scheduleActivity.location))
                            {
                                // The first matching entry ends the whole check; later advice is
                                // not read.
                                return false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            int adIndex = 0;
            ActivityAdvice advice;
            while (character.State.adviceTracking.TryGetAdviceForCategory<ActivityAdvice>(AdviceCategory.Activity, adIndex, out advice))
            {
                ++adIndex;
                // Unlike the subject loop below, activity advice counts only when its rule is
                // Stop.
                if (advice.rule == ActivityAdviceBase.ActivityAdviceRule.Stop && advice.targetCharacterID != character.GetCharacterID())
                {
                    // isInterest chooses which key to match. Interest advice compares against
                    // associatedKey, and other advice compares against activityKey.
                    if ((advice.isInterest && ToolBox.StringCompare(advice.activityKey, scheduleActivity.associatedKey))
                        || (!advice.isInterest && ToolBox.StringCompare(advice.activityKey, scheduleActivity.activityKey)))
                    {
                        var targetChar = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
                        var tarCharCurrLocation = LocationHelper.GetLocationOfCharacter(targetChar);
                        if (ToolBox.StringCompare(tarCharCurrLocation.townKey, scheduleActivity.location))
                        {
                            return false;
                        }
                    }
                }
            }

            // The index resets because subject advice is read as a separate category list,
            // starting again from index 0.
            adIndex = 0;
            SubjectAdvice subAdvice;
            while (character.State.adviceTracking.TryGetAdviceForCategory<SubjectAdvice>(AdviceCategory.Subject, adIndex, out subAdvice))
            {
                ++adIndex;
                // Subject advice has no rule test. Any entry that targets another character at the
                // location rejects the activity.
                if (subAdvice.targetCharacterID != character.GetCharacterID())
                {
                    if ((subAdvice.isInterest && ToolBox.StringCompare(subAdvice.activityKey, scheduleActivity.associatedKey))
                        || (!subAdvice.isInterest && ToolBox.StringCompare(subAdvice.activityKey, scheduleActivity.activityKey)))
                    {
                        var targetChar = GameWorld.GameState.GetCharacterByID(subAdvice.targetCharacterID);
                        var tarCharCurrLocation = LocationHelper.GetLocationOfCharacter(targetChar);
                        if (ToolBox.StringCompare(tarCharCurrLocation.townKey, scheduleActivity.location))
                        {
                            return false;
                        }
                    }
                }
            }
        }

        // This is reached only when no advice entry matched, including when every advice list is
        // empty.
        return true;
    }

    public static bool ValidatePlannedActivityBetweenAffairPartners(Character character, ScheduleActivity scheduleActivity)
    {
        if (!scheduleActivity.IsPlannedByPlayer())
        {
            // The other participant is the event owner when the character does not own the event.
            // Otherwise it is the first of otherCharacterIDs, which must then hold at least one
            // ID.
            int otherCharacterID = scheduleActivity.eventOwnerID != character.GetCharacterID() ? scheduleActivity.eventOwnerID : scheduleActivity.otherCharacterIDs[0];
            // All three conditions are needed for rejection. Example: the affair partner in a
            // house where the location lookup reports 3 characters gives false. The same pair
            // where it reports 2 stays valid.
            bool bothPartnersInSameHouse = character.Relationships.affairID == otherCharacterID
                && LocationHelper.IsLocationAHouse(scheduleActivity.location)
                && LocationHelper.GetCharactersAtLocation(scheduleActivity.location, true).Count > 2; // Don't count self

            if (bothPartnersInSameHouse)
            {
                return false;
            }
        }
        return true;
    }
}
