/// <summary>
/// Partner levels: a new couple starts at Dating (0) and becomes Partner (1) after its first
/// level up.
/// </summary>
public enum RelationshipLevel
{
    Dating,
    Partner
}
