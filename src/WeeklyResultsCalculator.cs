/*
 * Turns a week's recorded progress into reward entries grouped by reward key, then totals and
 * formats them. Calculate clears resultsDict and fills it. Each progress list takes rep and coins
 * from a weekly_rewards row chosen by key, with columns chosen by affluence. Tips become coin
 * entries, and rental incomes are merged per house couple or per building before a bonus based on
 * reputation is added. GetTotalsForKey, GetOverallTotals and WriteToString only read resultsDict,
 * so they reflect the latest Calculate; WriteToString also uses the game state that call stored.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyResultsCalculator
{
    /// <summary>
    /// Computes an item's rewards through ref outputs, which AddProgressItem then hands on to an
    /// UpdateResultsItemListDelegate.
    /// </summary>
    public delegate void RewardValuesDelegate<T>(
        SpreadsheetTableRow row, T item, 
        ref int xp, ref int rep, ref int coins);

    public delegate void UpdateResultsItemListDelegate<T>(
        T item, BetterList<WeeklyResultsItem> resultsItemList,
        int xp, int rep, int coins);

    /// <summary>
    /// Keyed by reward text key, which WriteToString also passes to GameText; each list holds one
    /// entry per rewarded item.
    /// </summary>
    public Dictionary<string, BetterList<WeeklyResultsItem>> resultsDict =
        new Dictionary<string, BetterList<WeeklyResultsItem>>();

    private SpreadsheetTable weeklyTable;
    private SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();
    private GameState gameState;

    /// <summary>
    /// Reward values sit in blocks of four columns, with xp from 2, rep from 6 and coins from 10.
    /// The column used is the block start plus affluence minus 1, so affluence 3 reads rep from
    /// column 8 and coins from column 12.
    /// </summary>
    private const int xpStartColumn = 2;
    private const int repStartColumn = 6;
    private const int coinsStartColumn = 10;

    public void Calculate(GameState gameState)
    {
        this.gameState = gameState;
        // Cleared first so that repeated calls start from an empty result instead of adding to the
        // previous one.
        resultsDict.Clear();
        if (weeklyTable == null)
        {
            weeklyTable = SpreadsheetDatabase.Instance.GetTable("weekly_rewards");
        }
        WeeklyProgress weeklyProgress = gameState.weeklyProgress;
        // A key with no row in weekly_rewards gets no entry at all, while a found key always gets
        // a list, even when its progress list is empty.
        CalculateProgressItem(weeklyProgress.partnersFailedEngagements, "#rewardFailedEngagement");
        CalculateProgressItem(weeklyProgress.partnersFailedMarriage, "#rewardFailedMarriage");
        CalculateProgressItem(weeklyProgress.partnersFailedFullyLevelled, "#rewardFailedFullyLevelled");
        CalculateProgressItem(weeklyProgress.partnersBrokeUp, "#rewardBreakUp");
        CalculateProgressItem(weeklyProgress.problemsSolved, "#rewardProblemSolved");
        CalculateProgressItem(weeklyProgress.problemsInaction, "#rewardProblemInaction");
        CalculateProgressItem(weeklyProgress.problemsReoccured, "#rewardProblemReoccured");
        CalculateProgressItem(weeklyProgress.enemiesMade, "#rewardEnemyMade");

        CalculateProgressItem(weeklyProgress.partnerEngagements, "#rewardEngagement");
        CalculateProgressItem(weeklyProgress.partnerMarriages, "#rewardMarriage");
        CalculateProgressItem(weeklyProgress.partnersFullyLevelled, "#rewardFullyLevelled");
        CalculateProgressItem(weeklyProgress.partnersSavedRelationship, "#rewardRelSaved");
        CalculateProgressItem(weeklyProgress.comingOut, "#rewardComingOut");
        CalculateProgressItem(weeklyProgress.friendsMade, "#rewardFriendMade");
        CalculateProgressItem(weeklyProgress.enemiesBecameFriends, "#rewardEnemyToFriend");

        // Tips map a tip type to its coin amount. Only positive amounts become entries, with the
        // type stored in id1, though the #rewardTips list is created whenever the map is not
        // empty.
        Dictionary<int, int> tips = weeklyProgress.GetTips();
        if (tips.Count > 0)
        {
            BetterList<WeeklyResultsItem> list = new BetterList<WeeklyResultsItem>();

            resultsDict["#rewardTips"] = list;

            using (Dictionary<int, int>.Enumerator e = tips.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    KeyValuePair<int, int> tipType = e.Current;

                    if (tipType.Value > 0)
                    {
                        WeeklyResultsItem resultItem = new WeeklyResultsItem();
                        resultItem.id1 = e.Current.Key;
                        resultItem.coins = e.Current.Value;
                        list.Add(resultItem);
                    }
                }
            }
        }

        //Rental income
        if (weeklyProgress.rentalIncomes.Count > 0)
        {
            BetterList<WeeklyResultsItem> listHouses = new BetterList<WeeklyResultsItem>();
            resultsDict["#rewardHouseRent"] = listHouses;

            BetterList<WeeklyResultsItem> listPOIs = new BetterList<WeeklyResultsItem>();
            resultsDict["#rewardPOIRent"] = listPOIs;

            // Entries are merged rather than listed per income. House income is grouped by both
            // character IDs and the building key, and other building income by building key alone.
            // For example, two house incomes for the same couple and building with rents of 10 and
            // 15 yield one entry worth 25 coins.
            for (int i = 0; i < weeklyProgress.rentalIncomes.Count; i++)
            {
                WeeklyResultsItem resultItem = null;

                RentalIncome rentalIncome = weeklyProgress.rentalIncomes[i];
                for (int n = 0; n < rentalIncome.incomes.Length; n++)
                {
                    // Anything that is not a HouseIncome is treated as a plain building income and
                    // goes to the POI list.
                    RentalIncome.HouseIncome houseIncome = rentalIncome.incomes[n] as RentalIncome.HouseIncome;
                    if (houseIncome != null)
                    {
                        resultItem = ToolBox.Find(listHouses, delegate (WeeklyResultsItem findResult)
                        {
                            return findResult.id1 == houseIncome.character1ID
                                && findResult.id2 == houseIncome.character2ID
                                && ToolBox.StringCompare(findResult.idStr, houseIncome.buildingKey);
                        });
                        if (resultItem == null)
                        {
                            resultItem = new WeeklyResultsItem();
                            resultItem.id1 = houseIncome.character1ID;
                            resultItem.id2 = houseIncome.character2ID;
                            resultItem.idStr = houseIncome.buildingKey;
                            listHouses.Add(resultItem);
                        }
                        resultItem.coins += houseIncome.GetRent();
                    }
                    else
                    {
                        RentalIncome.BuildingIncome buildingIncome = rentalIncome.incomes[n];
                        resultItem = ToolBox.Find(listPOIs, delegate (WeeklyResultsItem findResult)
                        {
                            return ToolBox.StringCompare(findResult.idStr, buildingIncome.buildingKey);
                        });
                        if (resultItem == null)
                        {
                            resultItem = new WeeklyResultsItem();
                            resultItem.idStr = buildingIncome.buildingKey;
                            listPOIs.Add(resultItem);
                        }
                        resultItem.coins += buildingIncome.GetRent();
                    }
                }
            }

            //Bonus POI rent
            int repLevel = gameState.player.GetReputationLevelFromTotal(gameState.player.reputationTotal);
            if (repLevel >= 3)
            {
                WeeklyResultsItem resultItem = new WeeklyResultsItem();
                float bonusAmount = 0.5f;
                if (repLevel >= 5)
                {
                    bonusAmount = 1.5f;
                }
                else if (repLevel >= 4)
                {
                    bonusAmount = 1.0f;
                }
                int xpBonus = 0;
                int repBonus = 0;
                int coinsBonus = 0;
                // The total is read before the bonus entry is appended, so the bonus does not
                // count itself.
                if (GetTotalsForKey("#rewardPOIRent", ref xpBonus, ref repBonus, ref coinsBonus))
                {
                    // The cast truncates: 30 coins at level 4 add 30, while 3 coins at level 3
                    // give 1.5, which becomes 1. A zero result adds no entry.
                    int coinsAdded = (int)(coinsBonus * bonusAmount);
                    if (coinsAdded > 0)
                    {
                        WeeklyResultsItem bonusResultItem = new WeeklyResultsItem();
                        bonusResultItem.coins = coinsAdded;
                        bonusResultItem.idStr = "#rewardPOIRentBonus";
                        listPOIs.Add(bonusResultItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets all three outputs to zero before summing. It returns false, with zeros, when the key
    /// has no list, such as a key missing from the table or a rent key when there was no rental
    /// income.
    /// </summary>
    public bool GetTotalsForKey(string key, ref int xp, ref int rep, ref int coins)
    {
        xp = 0;
        rep = 0;
        coins = 0;
        if (resultsDict.ContainsKey(key))
        {
            BetterList<WeeklyResultsItem> rewardList = resultsDict[key];
            for (int i = 0; i < rewardList.Count; i++)
            {
                xp += rewardList[i].xp;
                rep += rewardList[i].rep;
                coins += rewardList[i].coins;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Positive and zero rep go to repAdded and negative rep to repSubtracted, so repSubtracted
    /// ends at zero or below.
    /// </summary>
    public void GetOverallTotals(ref int xp, ref int repAdded, ref int repSubtracted, ref int coins)
    {
        xp = 0;
        repAdded = 0;
        repSubtracted = 0;
        coins = 0;
        foreach (KeyValuePair<string, BetterList<WeeklyResultsItem>> resultsKvp in resultsDict)
        {
            BetterList<WeeklyResultsItem> rewardList = resultsKvp.Value;
            for (int i = 0; i < rewardList.Count; i++)
            {
                xp += rewardList[i].xp;
                if (rewardList[i].rep >= 0)
                {
                    repAdded += rewardList[i].rep;
                }
                else
                {
                    repSubtracted += rewardList[i].rep;
                }
                coins += rewardList[i].coins;
            }
        }
        // Only the final coin sum is clamped, so penalties can cancel gains across keys but never
        // push the total under zero: entries of -20 and 5 give 0.
        coins = Mathf.Max(coins, 0);
    }

    /// <summary>
    /// For events between two characters, rep and coins are the rounded average of the values for
    /// each character's affluence, and xp is always 0.
    /// </summary>
    private void CalculateProgressItem(BetterList<WeeklyProgressCharacterPair> list, string key)
    {
        RewardValuesDelegate<WeeklyProgressCharacterPair> calculateRewardValues =
            delegate (SpreadsheetTableRow row, WeeklyProgressCharacterPair item, ref int xp, ref int rep, ref int coins)
            {
                xp = 0;
                rep = GetValueForRewardBetweenCharacters(row, repStartColumn, item.character1.affluence, item.character2.affluence);
                coins = GetValueForRewardBetweenCharacters(row, coinsStartColumn, item.character1.affluence, item.character2.affluence);
            };
        
        UpdateResultsItemListDelegate<WeeklyProgressCharacterPair> updateResultsItemList =
            delegate (WeeklyProgressCharacterPair item, BetterList<WeeklyResultsItem> resultsItemList,
                int xp, int rep, int coins)
            {
                WeeklyResultsItem resultsItem = new WeeklyResultsItem();
                resultsItem.id1 = item.character1.id;
                resultsItem.id2 = item.character2.id;
                resultsItem.xp = xp;
                resultsItem.rep = rep;
                resultsItem.coins = coins;
                resultsItemList.Add(resultsItem);
            };
        
        AddProgressItem(list, key, calculateRewardValues, updateResultsItemList);
    }

    /// <summary>
    /// For single-character events, rep and coins are read directly at the character's affluence,
    /// and xp is always 0.
    /// </summary>
    private void CalculateProgressItem(BetterList<WeeklyProgressCharacter> list, string key)
    {
        RewardValuesDelegate<WeeklyProgressCharacter> calculateRewardValues =
            delegate (SpreadsheetTableRow row, WeeklyProgressCharacter item, ref int xp, ref int rep, ref int coins)
            {
                xp = 0;
                rep = GetValueForReward(row, repStartColumn, item.affluence);
                coins = GetValueForReward(row, coinsStartColumn, item.affluence);
            };

        UpdateResultsItemListDelegate<WeeklyProgressCharacter> updateResultsItemList =
            delegate (WeeklyProgressCharacter item, BetterList<WeeklyResultsItem> resultsItemList,
                int xp, int rep, int coins)
            {
                WeeklyResultsItem resultsItem = new WeeklyResultsItem();
                resultsItem.id1 = item.id;
                resultsItem.xp += xp;
                resultsItem.rep += rep;
                resultsItem.coins += coins;
                resultsItemList.Add(resultsItem);
            };

        AddProgressItem(list, key, calculateRewardValues, updateResultsItemList);
    }

    /// <summary>
    /// Runs the two callbacks for each item in turn: the first computes rewards from the row, and
    /// the second records them in the list just stored under key.
    /// </summary>
    private void AddProgressItem<T>(BetterList<T> list, string key,
        RewardValuesDelegate<T> rewardValuesCallback, 
        UpdateResultsItemListDelegate<T> updateListCallback)
    {
        // The same row object is reused for every lookup; its values are only read inside this
        // call's loop, before the next key is fetched.
        SpreadsheetTableRow spreadsheetRow = reusableSpreadsheetRow;
        if (weeklyTable.TryGetRowByKey(key, ref spreadsheetRow))
        {
            BetterList<WeeklyResultsItem> newRewardList = new BetterList<WeeklyResultsItem>();
            resultsDict[key] = newRewardList;

            for (int i = 0; i < list.size; i++)
            {
                int calculatedXp = 0;
                int calculatedRep = 0;
                int calculatedCoins = 0;

                if (rewardValuesCallback != null)
                {
                    rewardValuesCallback(spreadsheetRow, list[i],
                        ref calculatedXp, ref calculatedRep, ref calculatedCoins );
                }

                if (updateListCallback != null)
                {
                    updateListCallback(list[i], newRewardList,
                        calculatedXp, calculatedRep, calculatedCoins);
                }
            }
        }
    }

    private int GetValueForReward(SpreadsheetTableRow row, int rewardStartColumn, int affluence)
    {
        return int.Parse(row.GetValueFromColumnIndex(rewardStartColumn + (affluence - 1)));
    }

    private int GetValueForRewardBetweenCharacters(SpreadsheetTableRow row, int rewardStartColumn, int affluence1, int affluence2)
    {
        float value1 = int.Parse(row.GetValueFromColumnIndex(rewardStartColumn + (affluence1 - 1)));
        float value2 = int.Parse(row.GetValueFromColumnIndex(rewardStartColumn + (affluence2 - 1)));
        // Each half is added before rounding, and Mathf.Round sends exact halves to the even
        // integer: values 5 and 8 give 6.5, which rounds to 6, and 5 and 7 also give 6.
        return (int)Mathf.Round((value1 / 2.0f) + (value2 / 2.0f));
    }

    /// <summary>
    /// Needs Calculate to have run first, since it looks up characters in the game state that call
    /// stored.
    /// </summary>
    public string WriteToString()
    {
        StringBuilder stringBuilder = new StringBuilder();

        foreach (KeyValuePair<string, BetterList<WeeklyResultsItem>> resultsKvp in resultsDict)
        {
            int coins = 0;
            int rep = 0;
            int xp = 0;
            if (GetTotalsForKey(resultsKvp.Key, ref xp, ref rep, ref coins))
            {
                // A key whose xp, rep and coins totals are all zero or below is left out of the
                // text, so a key with only penalties does not appear.
                if (xp > 0 || rep > 0 || coins > 0)
                {
                    stringBuilder.AppendFormat("{0} - {1} - (XP: {2}) (Rep: {3}) (Coins: {4})",
                    resultsKvp.Value.Count, GameText.GetString(resultsKvp.Key), xp, rep, coins);
                    stringBuilder.AppendLine();
                    for (int i = 0; i < resultsKvp.Value.Count; i++)
                    {
                        WeeklyResultsItem resultItem = resultsKvp.Value[i];
                        Character character1 = gameState.GetCharacterByID(resultItem.id1);
                        Character character2 = gameState.GetCharacterByID(resultItem.id2);
                        // An item prints as a pair when its second ID resolves to a character, as
                        // a single name when only the first does, and is skipped when neither
                        // does.
                        if (character2 != null)
                        {
                            stringBuilder.AppendFormat("   {0} and {1} - (XP: {2}) (Rep: {3}) (Coins: {4})\n", 
                                character1.firstName, character2.firstName,
                                resultItem.xp, resultItem.rep, resultItem.coins);
                            stringBuilder.AppendLine();
                        }
                        else if (character1 != null)
                        {
                            stringBuilder.AppendFormat("   {0} - (XP: {1}) (Rep: {2}) (Coins: {3})\n",
                                character1.firstName, resultItem.xp, resultItem.rep, resultItem.coins);
                            stringBuilder.AppendLine();
                        }
                    }
                    stringBuilder.AppendLine();
                }
            }
        }

        return stringBuilder.ToString();
    }
}
