// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): a player's profile as the
// game reads it (id, name, picture).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }

        Texture2D image { get; }
    }
}
