/// <summary>
/// Predicate deciding whether an activity is removed, given its owning character and day.
/// </summary>
public delegate bool ShouldRemoveActivityDelegate(ScheduleActivity activityBeingRemoved, Character scheduleOwningCharacter, ScheduleDay dayOfActivity);
