/// <summary>
/// Debug score change types for simulation; LoveScore is the only value.
/// </summary>
public enum SimulationDebugScoreChangeType {
    LoveScore
}
