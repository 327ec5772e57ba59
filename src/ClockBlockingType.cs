/// <summary>
/// Reasons the clock can be blocked, with None as the zero default.
/// </summary>
public enum ClockBlockingType {
    None,
    MajorEvent,
    EventResults,
    EndOfDay,
    EndOfWeek
}
