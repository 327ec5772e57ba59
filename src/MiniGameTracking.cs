/*
 * Records the highest difficulty reached in each mini-game, keyed by id, in a dictionary marked
 * for FullSerializer. Each AddMiniGame call only raises the stored value, then recounts the games
 * held at difficulty 3 to unlock or advance the achievement.
 */
using System.Collections.Generic;
using FullSerializer;
using DG.Tweening;
using UnityEngine;

public class MiniGameTracking
{
    /// <summary>
    /// Mini-game id to best difficulty; an absent id counts as difficulty 0.
    /// </summary>
    [fsProperty]
    private Dictionary<string, int> minigameDifficultyDict = new Dictionary<string, int>();

    public MiniGameTracking()
    {
    }

    public void AddMiniGame(GameState gameState, string miniGameId, int difficulty)
    {
        int currentDifficulty = 0;
        if (minigameDifficultyDict.ContainsKey(miniGameId))
        {
            currentDifficulty = minigameDifficultyDict[miniGameId];
        }

        // Lower or equal difficulties leave the stored best unchanged, so replaying an easier
        // level never lowers it.
        if (difficulty > currentDifficulty)
        {
            minigameDifficultyDict[miniGameId] = difficulty;
        }

        // Check achievements
        if (gameState.player.achievements.IsUnlocked("#achievement06") == false)
        {
            int target = gameState.player.achievements.GetAchievementTarget("#achievement06");
            int numberOfMiniGames = GetNumberOfMiniGamesAtLevel(3);

            if (numberOfMiniGames >= target)
            {
                gameState.player.achievements.UnlockAchievement("#achievement06");
            }
            else if (numberOfMiniGames > 0)
            {
                gameState.player.achievements.UpdateAchievementProgress("#achievement06", numberOfMiniGames, target);
            }
        }
    }

    public int GetNumberOfMiniGamesAtLevel(int level)
    {
        // Levels outside 1 to 3 count zero games.
        if (level < 1 || level > 3)
        { // Update this if we add more difficulties
            return 0;
        }

        int count = 0;
        foreach (KeyValuePair<string, int> pair in minigameDifficultyDict)
        {
            if (pair.Value == level)
            {
                count++;
            }
        }
        return count;
    }
}
