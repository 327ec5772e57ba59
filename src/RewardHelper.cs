/*
 * Looks up an unsigned reward amount by key and difficulty in the "rewards" table.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RewardHelper
{
    /// <summary>
    /// Every call rebuilds a map of all rows whose key starts with "#". Values for keys ending in
    /// "JackpotBonus" are slash-separated and indexed by difficulty minus 1, so "100/200/300" at
    /// difficulty 2 gives 200. A key not in the map falls back to the row's column at index
    /// difficulty, and a failure there logs a warning and returns 0. Duplicate keys or unparsable
    /// cells throw.
    /// </summary>
    public static uint GetReward(string key, int difficulty)
    {
        SpreadsheetTable rewardsTable = SpreadsheetDatabase.Instance.GetTable("rewards");
        Dictionary<string, uint> rewardsCache = new Dictionary<string, uint>();
        int columnIndex = rewardsTable.GetColumnIndexByName("Value");
        for (int i = 1; i < rewardsTable.arrayData.Length; i++)
        {
            string rowKey = rewardsTable.arrayData[i][0];
            if (rowKey.StartsWith("#") && rowKey.EndsWith("JackpotBonus"))
            {
                string[] jackpotValues = rewardsTable.arrayData[i][columnIndex].Split(new char[] { '/' });
                rewardsCache.Add(rowKey, uint.Parse(jackpotValues[difficulty - 1]));
            }
            else if (rowKey.StartsWith("#"))
            {
                rewardsCache.Add(rowKey, uint.Parse(rewardsTable.arrayData[i][columnIndex]));
            }
        }

        if (rewardsCache.ContainsKey(key))
        {
            return rewardsCache[key];
        }

        SpreadsheetTableRow rewardRow = rewardsTable.GetRowByKey(key);
        uint reward;
        if (rewardRow != null && uint.TryParse(rewardRow.GetValueFromColumnIndex(difficulty), out reward))
        {
            return reward;
        }

        Debug.LogWarning("Reward does not exist or is in the wrong format for " + key);
        return 0u;
    }
}
