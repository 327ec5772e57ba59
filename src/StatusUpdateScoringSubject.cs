/// <summary>
/// Status update scoring subjects: activity, other activity, judgement, and location.
/// </summary>
public enum StatusUpdateScoringSubject {
    Activity,
    OtherActivity,
    Judgement,
    Location
}
