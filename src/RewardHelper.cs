using System.Collections.Generic;
using UnityEngine;

public static class RewardHelper
{
    public static uint GetReward(string key, int difficulty)
    {
        SpreadsheetTable rewardsTable = SpreadsheetDatabase.Instance.GetTable("rewards");
        Dictionary<string, uint> rewardsCache = new Dictionary<string, uint>();
        int columnIndex = rewardsTable.GetColumnIndexByName("Value");
        for (int i = 1; i < rewardsTable.arrayData.Length; i++)
        {
            string str = rewardsTable.arrayData[i][0];
            if (str.StartsWith("#") && str.EndsWith("JackpotBonus"))
            {
                string[] strArray2 = rewardsTable.arrayData[i][columnIndex].Split(new char[] { '/' });
                rewardsCache.Add(str, uint.Parse(strArray2[difficulty - 1]));
            }
            else if (str.StartsWith("#"))
            {
                rewardsCache.Add(str, uint.Parse(rewardsTable.arrayData[i][columnIndex]));
            }
        }

        if (rewardsCache.ContainsKey(key))
        {
            return rewardsCache[key];
        }

        SpreadsheetTableRow rowByKey = rewardsTable.GetRowByKey(key);
        uint result;
        if (rowByKey != null && uint.TryParse(rowByKey.GetValueFromColumnIndex(difficulty), out result))
        {
            return result;
        }

        Debug.LogWarning("Reward does not exist or is in the wrong format for " + key);
        return 0u;
    }
}
