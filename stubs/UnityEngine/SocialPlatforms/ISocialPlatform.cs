// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): the members the game calls
// through ISocialPlatform. The game's DummySocialPlatform and the Google Play Games stand-in implement it.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();
    }
}
