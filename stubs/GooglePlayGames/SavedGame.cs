// Stand-in for the Google Play Games plugin (GooglePlayGames.BasicApi.SavedGame): the saved-game (cloud
// save) types the game's CloudSaves.cs calls.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Two statuses numbered from 0 here; the plugin's enum has more, with Success as 1 and each
    /// error negative.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum ConflictResolutionStrategy
    {
        UseUnmerged
    }

    public interface ISavedGameMetadata
    {
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void Delete(ISavedGameMetadata metadata);
    }
}
