/// <summary>
/// Pairs a character id with an online platform id supplied at construction.
/// </summary>
public class OnlinePlayerGameWorldData
{
    public int characterID;
    public string onlinePlatformID;
    public OnlinePlayerGameWorldData(int characterID, string platformID)
    {
        this.characterID = characterID;
        this.onlinePlatformID = platformID;
    }
}
