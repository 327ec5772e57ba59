/// <summary>
/// Problem statuses from Undiscovered at zero through shared with player to Solved.
/// </summary>
public enum ProblemStatus {
    Undiscovered,
    Disappeared,
    SharedWithPlayer,
    Solved
}
