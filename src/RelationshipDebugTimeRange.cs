/// <summary>
/// Time ranges for relationship debugging: daily, weekly or monthly.
/// </summary>
public enum RelationshipDebugTimeRange {
    Daily,
    Weekly,
    Monthly
}
