/// <summary>
/// Whether an occupation's location is fixed or changes daily or during the day.
/// </summary>
public enum OccupationLocationType {
    Fixed,
    ChangesEveryDay,
    ChangesThroughoutDay
}
