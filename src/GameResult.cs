/// <summary>
/// Five game results ranked from Great at zero down to Bad at four.
/// </summary>
public enum GameResult {
    Great,
    Good,
    Average,
    Poor,
    Bad
}
