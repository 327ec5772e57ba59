/// <summary>
/// Schedule activity kinds; Sleep is zero, and after HomeTime come Invalid, NULL, NoActivity, None
/// and Undefined.
/// </summary>
public enum ScheduleActivityType {
    Sleep,
    Work,
    Eating,
    FreeTime,
    Chores,
    Interest,
    Worrying,
    Intimate,
    Spicy,
    Active,
    Relaxing,
    PlannedEvent,
    Other,
    HomeTime,
    Invalid,
    NULL,
    NoActivity,
    None,
    Undefined
}
