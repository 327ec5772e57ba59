// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): the social platform as a
// device with no Google account signed in sees it. Sign-in answers false, achievements are not reported,
// cloud saves cannot be opened. No key, account or token is made and nothing is stored.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesClientConfiguration configuration;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        private readonly ISavedGameClient savedGameClient = new NoAccountSavedGameClient();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>
        /// Makes this platform the one behind UnityEngine.Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame { get { return savedGameClient; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.LogWarning("PlayGamesPlatform: ReportProgress can only be called after authentication.");
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.LogWarning("PlayGamesPlatform: ShowAchievementsUI can only be called after authentication.");
        }

        /// <summary>
        /// The local player: no Google account is signed in on this device.
        /// </summary>
        private class PlayGamesLocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }

            public string id { get { return string.Empty; } }

            public Texture2D image { get { return null; } }

            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                // Answers false on every call without trying to sign in; the plugin's Authenticate
                // starts a Google Play Games sign-in and answers true when it succeeds.
                Debug.Log("PlayGamesPlatform: no Google account signed in, authentication failed.");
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
        }

        /// <summary>
        /// Saved games need a signed-in account, so every request answers AuthenticationError.
        /// </summary>
        private class NoAccountSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void Delete(ISavedGameMetadata metadata)
            {
                // Only logs here; the plugin's client deletes the given saved game from the
                // player's cloud storage.
                Debug.LogWarning("PlayGamesPlatform: no saved game to delete without authentication.");
            }
        }
    }
}
