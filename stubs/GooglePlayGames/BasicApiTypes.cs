// Stand-in for the Google Play Games plugin (GooglePlayGames.BasicApi): the types the game's
// GooglePlayGames/IClientImpl.cs names. No member of them is read.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public enum Gravity
    {
    }

    public class PlayerStats
    {
    }
}
