/// <summary>
/// Four character types: Generated, MatchmakerImport, Online and OnlineFriend.
/// </summary>
public enum CharacterType {
    Generated,
    MatchmakerImport,
    Online,
    OnlineFriend
}
