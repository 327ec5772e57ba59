/// <summary>
/// Three states for an action message, moving from NotStarted through Started to Finished.
/// </summary>
public enum ActionMessageState {
    NotStarted,
    Started,
    Finished
}
