/// <summary>
/// Kitty face expressions from neutral through super positive or negative, plus NoKitty.
/// </summary>
public enum KittyFaceType {
    Neutral,
    Positive,
    SuperPositive,
    Negative,
    SuperNegative,
    Ridiculous,
    NoKitty
}
