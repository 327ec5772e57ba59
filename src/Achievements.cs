/*
 * Tracks which achievements a player has unlocked and reports unlocks and progress through two
 * callbacks. Init hooks stat changes from Stats and fills a static map from certain achievement
 * keys to stat IDs. Whenever a mapped stat changes, its integer value is compared with the
 * achievement's Target read from the "achievements" spreadsheet table, and the achievement is
 * either unlocked or has its progress reported. Achievements outside that map get progress only
 * through UpdateAchievementProgress and unlock only through UnlockAchievement. The unlocked key
 * list is the only serialized state.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Achievements
{
    /// <summary>
    /// Reused row buffer filled by TryGetRowByKey in GetAchievementTarget, so each lookup
    /// overwrites what the previous one read.
    /// </summary>
    private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();

    /// <summary>
    /// Unlocked keys in unlock order, serialized by FullSerializer although private.
    /// UnlockAchievement checks Contains before adding, so each key appears at most once.
    /// </summary>
    [FullSerializer.fsProperty]
    private BetterList<string> achievementsUnlocked = new BetterList<string>();

    public System.Action<string> onAchievementUnlocked;

    public System.Action<string,int,int> onAchievementProgressChanged;

    /// <summary>
    /// Shared by every instance: maps an achievement key to the stat ID that drives it, and is
    /// filled once by SetupAchievementStatComparisons.
    /// </summary>
    private static Dictionary<string,string> achievementStatComparisonDict = new Dictionary<string, string>();

    public int AmountUnlocked
    {
        get
        {
            return achievementsUnlocked.Count;
        }
    }

    /// <summary>
    /// Must run before stat-driven achievements can unlock. Each call adds another handler to the
    /// stats event, so calling it twice on the same Stats processes every change twice.
    /// </summary>
    public void Init(Stats stats)
    {
        stats.onMasterGroupStatChanged += CheckAndUpdateStatAchievement;

        SetupAchievementStatComparisons();
    }

    /// <summary>
    /// Returns true only on the first unlock of a key; a repeat call returns false without raising
    /// onAchievementUnlocked.
    /// </summary>
    public bool UnlockAchievement(string achievementKey)
    {
        if (IsUnlocked(achievementKey))
        {
            return false;
        }

        achievementsUnlocked.Add(achievementKey);
        if(onAchievementUnlocked != null)
        {
            onAchievementUnlocked(achievementKey);
        }

        return true;
    }

    public bool IsUnlocked(string achievementKey)
    {
        return achievementsUnlocked.Contains(achievementKey);
    }

    /// <summary>
    /// Stat-tracked keys are refused with an error so that their progress comes only from
    /// CheckAndUpdateStatAchievement; any other key simply forwards current and target to
    /// listeners.
    /// </summary>
    public void UpdateAchievementProgress(string achievementKey, int current, int target) {

        if (achievementStatComparisonDict.ContainsKey(achievementKey))
        {
            Debug.LogError("Cannot update achievement progress for " + achievementKey + " as it's progress is updated by stat tracking.");
        }
        else if (onAchievementProgressChanged != null)
        {
            onAchievementProgressChanged(achievementKey, current, target);
        }
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the unlocked set through the list.
    /// </summary>
    public BetterList<string> GetUnlockList()
    {
        BetterList<string> returnList = new BetterList<string>();
        returnList.AddRange(achievementsUnlocked);
        return returnList;
    }

    public string GetStatIDForAchievement(string achievementKey)
    {
        if(achievementStatComparisonDict.ContainsKey(achievementKey))
        {
            return achievementStatComparisonDict[achievementKey];
        }

        return string.Empty;
    }

    public void Reset()
    {
        achievementsUnlocked.Clear();
    }

    /// <summary>
    /// Runs on every master stat change. Example: a mapped stat at 7 with Target 10 raises progress
    /// (key, 7, 10); at 10 the achievement unlocks, and later changes call UnlockAchievement again,
    /// which returns false.
    /// </summary>
    private void CheckAndUpdateStatAchievement(StatGroup statGroup, string statID)
    {
        int value = statGroup.GetIntStat(statID);

        string achievementKey = GetAchievementKeyFromStatID(statID);
        if (!string.IsNullOrEmpty(achievementKey))
        {
            int target = GetAchievementTarget(achievementKey);

            if (value >= target)
            {
                UnlockAchievement(achievementKey);
            }
            else if(onAchievementProgressChanged != null)
            {
                onAchievementProgressChanged(achievementKey, value, target);
            }
        }
    }

    /// <summary>
    /// Reverse lookup by linear scan: returns the first key whose stat ID matches, or empty when
    /// the stat drives no achievement.
    /// </summary>
    private string GetAchievementKeyFromStatID(string statID)
    {
        foreach(var kvp in achievementStatComparisonDict)
        {
            if(ToolBox.StringCompare(kvp.Value, statID))
            {
                return kvp.Key;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns -1 when the key has no row or its Target cell does not parse as an integer.
    /// </summary>
    public int GetAchievementTarget(string achievementKey)
    {
        SpreadsheetTable achievementsTable = SpreadsheetDatabase.Instance.GetTable("achievements");

        if (achievementsTable.TryGetRowByKey(achievementKey, ref spreadsheetRow))
        {
            string value = spreadsheetRow.GetValueFromColumn("Target");
            int target;
            if (int.TryParse(value, out target))
            {
                return target;
            }
        }

        return -1;
    }

    private static void SetupAchievementStatComparisons()
    {
        // Filled only when empty, so Init calls from later instances do not re-add keys, which
        // Dictionary.Add would reject with an exception.
        if(achievementStatComparisonDict.Count == 0)
        {
            achievementStatComparisonDict.Clear();
            achievementStatComparisonDict.Add("#achievement04", StatStrings.totalFriendsReconciled);
            achievementStatComparisonDict.Add("#achievement05", StatStrings.successfulAffairResolutions);
            achievementStatComparisonDict.Add("#achievement09", StatStrings.couplesImportedFromMM);
            achievementStatComparisonDict.Add("#achievement12", StatStrings.problemsSolved);
            achievementStatComparisonDict.Add("#achievement13", StatStrings.totalRelationshipsSaved);
            achievementStatComparisonDict.Add("#achievement14", StatStrings.onlineFriendsAchieveTrueLove);
            achievementStatComparisonDict.Add("#achievement15", StatStrings.strokedTheCat);
            achievementStatComparisonDict.Add("#achievement23", StatStrings.totalGayWeddings);
            achievementStatComparisonDict.Add("#achievement25", StatStrings.pokedCharacters);
            achievementStatComparisonDict.Add("#achievement29", StatStrings.aPlusLetters);
            achievementStatComparisonDict.Add("#achievement30", StatStrings.kittyFeedCoins);
        }
    }
}
