/*
 * Holds the local and cloud saves for the title screen and decides which one wins. LoadSaveFile
 * reads the local save; LoadCloudSaveFile starts an asynchronous cloud read whose result is
 * compared with the local one and then reported through onCloudSaveLoaded. A cloud save that is
 * older than the local one is kept aside, which CloudSaveNeedsResolution reports.
 */
using UnityEngine;

public class TitleSceneSaveManager
{
	public enum CloudDataTime
	{
		Older,
		Newer,
		Same,
	}

	public System.Action onCloudSaveLoaded;

	public SaveData mainSaveData;
	public SaveData cloudSaveData;

	public void LoadSaveFile(string filename)
	{
		mainSaveData = null;
		// A failed load leaves mainSaveData null, which later means there is no local save.
		if (!SaveHelper.LoadGame(filename, out mainSaveData))
		{
			mainSaveData = null;
		}
	}

	public void LoadCloudSaveFile(string filename)
	{
		cloudSaveData = null;

		CloudSaves.LoadGame(filename, OnCloudSaveLoaded);
	}

	/// <summary>
	/// True only when a cloud save was kept next to the local one, i.e. it was older than the local
	/// data.
	/// </summary>
	public bool CloudSaveNeedsResolution()
	{
		return (mainSaveData != null) && (cloudSaveData != null);
	}

	private void OnCloudSaveLoaded(bool success, byte[] data)
	{
		if (success)
		{
			Debug.Log("Cloud save load successful");

			SaveData newCloudSaveData;
			if (SaveHelper.LoadBinaryData(data, out newCloudSaveData))
			{
                Debug.Log("Binary data loaded");

                // A newer cloud save replaces the local one; a same-time one is dropped, leaving
                // cloudSaveData null as LoadCloudSaveFile set it.
                CloudDataTime time = GetCloudDataTimeComparedToLocalData(mainSaveData, newCloudSaveData);
                if (time == CloudDataTime.Newer)
                {
                    Debug.Log("Cloud data used");
                    mainSaveData = newCloudSaveData;
                    cloudSaveData = null;
                }
				else if (time != CloudDataTime.Same)
				{
                    Debug.Log("Cloud data saved separately");
                    cloudSaveData = newCloudSaveData;
                }
                
            }
        }
		else
		{
			Debug.LogWarning("Failed to load cloud save data");
			cloudSaveData = null;
		}

		// Invoked after success, failure or unreadable data alike, so the title screen always gets
		// to show its buttons.
		if (onCloudSaveLoaded != null)
		{
			onCloudSaveLoaded();
		}
	}

	/// <summary>
	/// With no local save the cloud wins. Otherwise more completed games wins; on a tie the later
	/// game date wins, equal dates are Same, e.g. cloud with 2 completions beats local with 1
	/// regardless of date.
	/// </summary>
	private CloudDataTime GetCloudDataTimeComparedToLocalData(SaveData localData, SaveData cloudData)
	{
		if ((localData == null) && (cloudData != null))
		{
			return CloudDataTime.Newer;
		}

		Player localPlayer = localData.gameState.player;
		Player cloudPlayer = cloudData.gameState.player;

		if (cloudPlayer.gameCompletedCount > localPlayer.gameCompletedCount)
		{
			return CloudDataTime.Newer;
		}
		else if (cloudPlayer.gameCompletedCount == localPlayer.gameCompletedCount)
		{
			if (cloudData.gameState.gameTime.CurrentDateTime > localData.gameState.gameTime.CurrentDateTime)
			{
				return CloudDataTime.Newer;
			}
			else if (cloudData.gameState.gameTime.CurrentDateTime == localData.gameState.gameTime.CurrentDateTime)
			{
				return CloudDataTime.Same;
			}
		}

		return CloudDataTime.Older;
	}
}
