/*
 * Rolls the weekly stats over locally, then tries to upload them. UpdateLocally keeps the higher
 * of the stored best week and the current week for promotion points and coins, copies the current
 * week into last week, and clears the current week. UpdateOnline then works through a chain of
 * asynchronous checks (opt-in, connectivity, version, social login, existing stats) and either
 * uploads or reports a failure. Every branch ends in FinishUpdate, which destroys this component
 * and passes the outcome to the callback.
 */
using System;
using UnityEngine;

public class UpdateOnlineFriendStats : MonoBehaviour
{
	GameState gameState;

	/// <summary>
	/// The local rollover runs before any upload attempt, so local stats change whatever result the
	/// callback later reports.
	/// </summary>
	public void UpdateStats(GameState gameState, Action<bool> callback)
	{
		UpdateLocally(gameState);
		UpdateOnline(gameState, callback);
	}

	void UpdateLocally(GameState gameState)
	{
		// Update best week
		StatGroup bestWeek = gameState.stats.GetStatGroup(StatStrings.bestWeekGroupName);

		int bestPromotionPoints = 0;
		int bestCoinsEarned = 0;

		// Values are read before Clear; with no stored best week, both start at 0. Example: a best
		// of 40 points and a current week of 55 gives a new best of 55.
		if (bestWeek != null)
		{
			bestPromotionPoints = bestWeek.GetIntStat(StatStrings.promotionPoints);
			bestCoinsEarned = bestWeek.GetIntStat(StatStrings.coinsEarned);

			// Clear previous best week to update
			bestWeek.Clear();
		}

		// The unmodified current value is kept so it can be copied into last week further down.
		int currentPromotionPoints = gameState.stats.GetIntStatValue(StatStrings.promotionPoints, StatStrings.currentWeekGroupName);
		if (currentPromotionPoints > bestPromotionPoints) bestPromotionPoints = currentPromotionPoints;

		int currentCoinsEarned = gameState.stats.GetIntStatValue(StatStrings.coinsEarned, StatStrings.currentWeekGroupName);
		if (currentCoinsEarned > bestCoinsEarned) bestCoinsEarned = currentCoinsEarned;

		gameState.stats.UpdateStat(StatStrings.promotionPoints, bestPromotionPoints, StatStrings.bestWeekGroupName);
		gameState.stats.UpdateStat(StatStrings.coinsEarned, bestCoinsEarned, StatStrings.bestWeekGroupName);

		// Update last week
		StatGroup lastWeek = gameState.stats.GetStatGroup(StatStrings.lastWeekGroupName);

		// Last week is replaced outright with the current week's values rather than merged.
		if (lastWeek != null)
			lastWeek.Clear();

		gameState.stats.UpdateStat(StatStrings.promotionPoints, currentPromotionPoints, StatStrings.lastWeekGroupName);
		gameState.stats.UpdateStat(StatStrings.coinsEarned, currentCoinsEarned, StatStrings.lastWeekGroupName);

		// Clear stats for the current week
		gameState.stats.ClearStatGroup(StatStrings.currentWeekGroupName);
	}

	void UpdateOnline(GameState gameState, Action<bool> callback)
	{
		Debug.Log("online id = " + gameState.player.onlineID);

		this.gameState = gameState;

		// Reads the opt-in flag from the global game state's player, not from the gameState
		// argument.
		if (GameWorld.GameState.player.onlineOptIn)
		{
			Top.Instance.Online.CheckIsOnline((bool online) =>
			{
				if (online)
				{
					Top.Instance.Online.CheckVersionStatus((OnlineVersionStatus versionStatus) =>
					{
						if (versionStatus == OnlineVersionStatus.Valid)
						{
							if (SocialManager.IsLoggedInForFriendFeatures())
							{
								// When the flag is unset, the server is asked whether stats
								// already exist for the social ID, and an existing record blocks
								// the upload.
								if (Top.Instance.Online.playerHasPlayerStats) // Player has uploaded before
								{
									UploadPlayerStats(gameState, callback);
								}
								else // Player has not uploaded before
								{
									Top.Instance.Online.DoPlayerStatsExistForOnlineId(GameWorld.GameState.player, SocialManager.GetFriendFeaturesID(), null, (bool alreadyExists) =>
									{
										if (!alreadyExists) // Not uploaded yet with this OnlineID
										{
											UploadPlayerStats(gameState, callback);
										} else // Already exists
										{
											Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. The player has a different game registered with their social account.");
											FinishUpdate(callback, false);
										}
									});
								}
							}
							else
							{
								Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. Not logged in.");
								FinishUpdate(callback, false);
							}
						}
						else
						{
							Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. Version is not valid");
							FinishUpdate(callback, false);
						}
					});
				}
				else
				{
					Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. Not online");
					FinishUpdate(callback, false);
				}
			});
		}
		else
		{
			Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. Player has not opted in for online features");
			FinishUpdate(callback, false);
		}
	}

	void UploadPlayerStats(GameState gameState, Action<bool> callback)
	{
		Top.Instance.Online.UploadPlayerStats(gameState, (bool result) =>
		{
			if (result)
			{
				Debug.Log("UpdateOnlineFriendStats - Uploaded updated player stats!");
				FinishUpdate(callback, true);
			}
			else
			{
				Debug.LogWarning("UpdateOnlineFriendStats - Upload failed. Could not upload updated stats!");
				FinishUpdate(callback, false);
			}
		});
	}

	void FinishUpdate(Action<bool> callback, bool result)
	{
		// Unity defers Destroy to the end of the frame, so the callback below still runs; each
		// update needs a fresh component.
		Destroy(this);

		if (callback != null)
		{
			callback(result);
		}
	}
}
