/// <summary>
/// Scoring subjects for activity status updates: general or eating activities.
/// </summary>
public enum StatusUpdateActivityScoringSubject {
    GeneralActivity,
    EatingActivity
}
