/// <summary>
/// Three sexualities: Straight at zero, then Gay and Bisexual.
/// </summary>
public enum Sexuality {
    Straight,
    Gay,
    Bisexual
}
