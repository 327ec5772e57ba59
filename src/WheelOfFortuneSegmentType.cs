/// <summary>
/// Fortune wheel segment ratings from Bad at zero up to Fabulous at four.
/// </summary>
public enum WheelOfFortuneSegmentType {
    Bad,
    Poor,
    Neutral,
    Good,
    Fabulous
}
