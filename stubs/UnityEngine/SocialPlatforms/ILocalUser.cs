// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): the signed-in (or not) local
// player, with the members the game calls.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        IUserProfile[] friends { get; }

        bool authenticated { get; }

        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);
    }
}
