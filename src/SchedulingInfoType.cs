/// <summary>
/// Scheduling info kinds: an activity, a location or a person.
/// </summary>
public enum SchedulingInfoType {
    Activity,
    Location,
    Person
}
