/// <summary>
/// Fourteen colour types for the dreams game, from Red at zero through Silver.
/// </summary>
public enum DreamsGameColorTypes {
    Red,
    Blue,
    Green,
    Yellow,
    Pink,
    Purple,
    Orange,
    Brown,
    SkyBlue,
    Lime,
    Magenta,
    Indigo,
    Gold,
    Silver
}
