/// <summary>
/// Scoring conditions: graded positive and negative cases, their Any forms, Neutral, and Any.
/// </summary>
public enum ScoringCondition {
    VeryPositive,
    Positive,
    AnyPositive,
    VeryNegative,
    Negative,
    AnyNegative,
    Neutral,
    Any
}
