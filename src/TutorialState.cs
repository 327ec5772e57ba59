/// <summary>
/// Tutorial states: NotSeen at zero, then Seen, then Flagged.
/// </summary>
public enum TutorialState {
    NotSeen,
    Seen,
    Flagged
}
