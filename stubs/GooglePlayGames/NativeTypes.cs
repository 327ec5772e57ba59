// Stand-in for the Google Play Games plugin (GooglePlayGames.TokenClient,
// GooglePlayGames.Native.PInvoke.PlatformConfiguration): the types the game's GooglePlayGames/IClientImpl.cs
// names. No member of them is called.
namespace GooglePlayGames
{
    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
