/*
 * Wraps Google Play Games saved games behind three static calls that save, load and delete a named
 * save. Each call casts Social.Active to PlayGamesPlatform and opens the named save with automatic
 * conflict resolution (UseUnmerged, reading cache or network). Only after a successful open does
 * it commit, read or delete, using the metadata the open returned. Results arrive through
 * callbacks: save outcomes are only logged, while LoadGame reports through its own callback.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;
// Example code for loading and saving a game to the cloud. 
public class CloudSaves
{
	/// <summary>
	/// Returns true without checking the platform or sign-in; the per-call platform null checks
	/// below handle an unavailable service.
	/// </summary>
	public static bool Supported()
	{
		return true;
	}
	
	public static void SaveGame(string filename, byte[] data)
	{
		GooglePlaySaveToCloud(filename, data);
	}
	
	/// <summary>
	/// The callback receives (true, bytes) after a successful read and (false, null) on any
	/// failure, including a missing platform; a null callback is allowed.
	/// </summary>
	public static void LoadGame(string filename, Action<bool, byte[]> callback)
	{
		GooglePlayLoadFromCloud(filename, callback);
	}
	
	public static void DeleteGame(string filename)
	{
		GooglePlayDeleteFromCloud(filename);
	}

	// GOOGLE ==============================================================================
	static void GooglePlaySaveToCloud(string filename, byte[] data)
	{
		// Data over 3,000,000 bytes is rejected with a warning before any platform call; for
		// example, 3,000,001 bytes logs the size, and nothing is opened or sent.
		if(data.Length <= 3000000) // Limit as per https://developers.google.com/games/services/common/concepts/savedgames
		{
			PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
			if(platform != null)
			{
				platform.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, (SavedGameRequestStatus status, ISavedGameMetadata gameMetadata) =>
                {
                    if(status == SavedGameRequestStatus.Success)
                    {
                        // Update the update with new metadata and save game data .
                        SavedGameMetadataUpdate metadataUpdate = new SavedGameMetadataUpdate.Builder().Build();
                        platform.SavedGame.CommitUpdate(gameMetadata, metadataUpdate, data, OnCloudSaveGameUpdated);
						
						// Logged as soon as the commit is requested; whether it succeeded is
						// reported later by OnCloudSaveGameUpdated.
						Debug.Log("Uploading game save to cloud!");
                    }
                    else
                    {
						Debug.LogWarning("Error opening game for cloud save");
                    }
                });
			}
			else
			{
				Debug.LogWarning("The GooglePlayGames platform is not available");
			}
		}
		else
		{
			Debug.LogWarning("Save game data is too big to save to the cloud (" + data.Length + ", max is " + 3000000 + ")");
		}
	}
	
	static void OnCloudSaveGameUpdated(SavedGameRequestStatus status, ISavedGameMetadata gameMetadata)
	{
		if(status == SavedGameRequestStatus.Success)
		{
			Debug.Log("Saved to cloud!");
		}
        else
        {
			Debug.LogWarning("Error uploading game save to the cloud");
        }
	}
	
	static void GooglePlayLoadFromCloud(string filename, Action<bool, byte[]> callback)
	{
		PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
		if(platform != null)
		{
			platform.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, (SavedGameRequestStatus status, ISavedGameMetadata gameMetadata) =>
            {
				if(status == SavedGameRequestStatus.Success)
                {
					Debug.Log("Downloading game save from cloud!");
					// Reading happens only after the open succeeds, because ReadBinaryData needs
					// the metadata the open returned.
					platform.SavedGame.ReadBinaryData(gameMetadata, (SavedGameRequestStatus readStatus, byte[] data) =>
						{
						if(readStatus == SavedGameRequestStatus.Success)
						{
							Debug.Log("Save game loaded from cloud!");
							if(callback != null)
							{
								callback(true, data);
							}
						}
						else
						{
							Debug.LogWarning("Error downloading game save from the cloud");
							if(callback != null)
							{
								callback(false, null);
							}
						}
					});
                }
                else
                {
					Debug.LogWarning("Error opening game for cloud load");
					if(callback != null)
					{
						callback(false, null);
					}
                }
            });
		}
		else
		{
			Debug.LogWarning("The GooglePlayGames platform is not available");
			if(callback != null)
			{
				callback(false, null);
			}
		}
	}
	
	static void GooglePlayDeleteFromCloud(string filename)
	{
		PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
		if(platform != null)
		{
			// Deletion also needs the opened metadata, so a save is only deleted when the open
			// succeeds; no result is passed back to the caller.
			platform.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, (SavedGameRequestStatus status, ISavedGameMetadata gameMetadata) =>
			{
				if(status == SavedGameRequestStatus.Success)
				{
					platform.SavedGame.Delete(gameMetadata);
				}
			});
		}
	}
}
