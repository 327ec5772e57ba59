/*
 * Records each distinct kind of problem the player has solved and drives achievement
 * "#achievement17" from that count. The achievement unlocks when the count reaches its target;
 * otherwise its progress is updated.
 */
using System;
using FullSerializer;

public class ProblemTracking
{
    /// <summary>
    /// FullSerializer persists this private list, which holds solved problem keys with no
    /// duplicates.
    /// </summary>
    [fsProperty]
    private BetterList<string> problemTypesSolved = new BetterList<string>();

    public ProblemTracking()
    {

    }

    public void AddSolvedProblem(GameState gameState, string problemKey)
    {
        // Both horoscope keys count as one problem type, so key 19 is stored as key 20.
        if (ToolBox.StringCompare(problemKey, "#problemDescription19"))
        {
            problemKey = "#problemDescription20";
        }

        //check if we've already solved this, no need to duplicate and check for achievements
        if (!problemTypesSolved.Contains(problemKey))
        {
            problemTypesSolved.Add(problemKey);
            if (!gameState.player.achievements.IsUnlocked("#achievement17"))
            {
                int sparksTarget = gameState.player.achievements.GetAchievementTarget("#achievement17");
                if (problemTypesSolved.Count >= sparksTarget)
                {
                    gameState.player.achievements.UnlockAchievement("#achievement17");
                }
                else if (problemTypesSolved.Count > 0)
                {
                    gameState.player.achievements.UpdateAchievementProgress("#achievement17", problemTypesSolved.Count, sparksTarget);
                }
            }
        }
    }
}
