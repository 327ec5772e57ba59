// Stand-in for the Unity engine's social API (UnityEngine.Social): the active social platform. A plugin
// (the Google Play Games stand-in's PlayGamesPlatform.Activate) or the game installs its platform in
// Active; until one is installed, Active is a local platform with no account signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new NoAccountPlatform();
                }
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        /// <summary>
        /// The platform of a device where no social account is signed in: sign-in fails, nothing is
        /// reported, there are no friends.
        /// </summary>
        private class NoAccountPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }

            public string userName { get { return string.Empty; } }

            public string id { get { return string.Empty; } }

            public Texture2D image { get { return null; } }

            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }

            public void LoadFriends(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }

            public void ShowAchievementsUI()
            {
                Debug.Log("Social: no account signed in, no achievements to show");
            }
        }
    }
}
