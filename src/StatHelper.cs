/*
 * Routes gameplay stat increments into the shared Stats object. Town stats always go to the master
 * group, and also to a per-town group once the player has completed at least one game.
 * Weekly-mission stats go only to the weekly-missions group.
 */
using UnityEngine;

public static class StatHelper 
{
	public static void UpdateTownStat(GameState gameState, string statID)
	{
		UpdateTownStat(gameState, statID, 1);	
	}
	
	public static void UpdateTownStat(GameState gameState, string statID, int amount)
	{
		gameState.stats.UpdateStat(statID, amount);
		// With gameCompletedCount 2 the same amount is also added to group "town_2", which fires
		// onGroupStatChanged after the master update has fired its own event.
		if(gameState.player.gameCompletedCount > 0) //Only check the current town if the player has started a family
		{
			string statGroupName = GetStatGroupNameForTown(gameState);
			gameState.stats.UpdateStat(statID, amount, statGroupName);
		}
	}
	
	public static void UpdateTownStat(GameState gameState, string statID, float amount)
	{
		gameState.stats.UpdateStat(statID, amount);
		if(gameState.player.gameCompletedCount > 0) //Only check the current town if the player has started a family
		{
			string statGroupName = GetStatGroupNameForTown(gameState);
			gameState.stats.UpdateStat(statID, amount, statGroupName);
		}
	}
	
	public static string GetStatGroupNameForTown(GameState gameState)
	{
		if(gameState.player.gameCompletedCount > 0)
		{
			return "town_" + gameState.player.gameCompletedCount;
		}
		else
		{
			// An empty name makes Stats.GetStatGroup fall back to the master group.
			return string.Empty;
		}
	}
	
	public static void UpdateWeeklyMissionStat(GameState gameState, string statID)
	{
		UpdateWeeklyMissionStat(gameState, statID, 1);	
	}
	
	public static void UpdateWeeklyMissionStat(GameState gameState, string statID, int amount)
	{
		// Unlike town stats, these are not added to the master group.
		gameState.stats.UpdateStat(statID, amount, StatStrings.weeklyMissionsGroupName);
	}
	
	public static void ClearWeeklyMissionStats(GameState gameState)
	{
		gameState.stats.ClearStatGroup(StatStrings.weeklyMissionsGroupName);
	}
}
