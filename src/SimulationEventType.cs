/// <summary>
/// Kinds of simulation events, from kittyfeed updates to rent collection.
/// </summary>
public enum SimulationEventType {
    KittyfeedUpdate,
    CharacterMoodChange,
    PrivateMessage,
    LocationEvent,
    NewApplicationLetter,
    NewAcquaintances,
    RentCollected
}
