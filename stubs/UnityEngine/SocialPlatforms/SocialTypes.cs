// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): the remaining types the game
// names. The game reads no member of the achievement, leaderboard and score interfaces; its
// DummySocialPlatform and DummyAchievement implement them.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
    }

    public interface IAchievementDescription
    {
    }

    public interface ILeaderboard
    {
    }

    public interface IScore
    {
    }

    public enum UserState
    {
        Offline
    }
}
