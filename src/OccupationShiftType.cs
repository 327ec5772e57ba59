/// <summary>
/// Occupation shift types, with None as the zero default.
/// </summary>
public enum OccupationShiftType {
    None,
    Early,
    Late,
    Mixed,
    Day,
    Night
}
