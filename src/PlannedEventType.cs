/// <summary>
/// Thirteen planned event kinds, from relationship changes and salon visits to interventions,
/// affair resolution and town inspection.
/// </summary>
public enum PlannedEventType {
    RelationshipUp,
    RelationshipDown,
    Hypnotherapy,
    Salon,
    EventSalon,
    OfficeAppointment,
    SalesmanVisit,
    MakeFriends,
    JobInterview,
    ComingOut,
    PartnerIntervention,
    AffairResolution,
    TownInspection
}
