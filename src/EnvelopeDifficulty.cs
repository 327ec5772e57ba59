/// <summary>
/// The customer feedback game's difficulty levels, in the order of the difficulty numbers.
/// </summary>
public enum EnvelopeDifficulty
{
    Green,
    Blue,
    Red
}
