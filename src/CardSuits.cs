/// <summary>
/// The four playing card suits, in alphabetical order from Clubs to Spades.
/// </summary>
public enum CardSuits {
    Clubs,
    Diamonds,
    Hearts,
    Spades
}
