/// <summary>
/// Mastermind guess results: none, totally right, partially right or wrong.
/// </summary>
public enum MastermindGuessStatus {
    None,
    TotallyRight,
    PartiallyRight,
    Wrong
}
