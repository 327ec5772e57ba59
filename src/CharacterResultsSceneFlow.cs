/// <summary>
/// Five character results scene flows: level up or down, failed level-up, saved relationship, new
/// couple.
/// </summary>
public enum CharacterResultsSceneFlow {
    LevelUp,
    FailedLevelUp,
    LevelDown,
    SavedRelationship,
    NewCouple
}
