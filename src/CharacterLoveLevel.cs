/// <summary>
/// Five love levels ordered from VeryBad at zero up to VeryGood at four.
/// </summary>
public enum CharacterLoveLevel {
    VeryBad,
    Bad,
    Normal,
    Good,
    VeryGood
}
