/*
 * Chooses three missions each week from the "weekly_missions" spreadsheet and marks them complete
 * as the weekly-missions stat group fills up. SetupMissionsForNewWeek asks AddValidMissionsToList
 * for every row key whose game-state check passes. That list is reduced to the hardest mission per
 * table group and stripped of last week's keys while more than three remain, then shuffled, and
 * its first three keys are copied into missionList. Init hooks SeeIfWeeklyMissionIsComplete to
 * Stats.onGroupStatChanged, so each update to the weekly-missions group compares that group's
 * running int total with the mission's "count" cell. Reaching the count sets the mission's
 * complete flag and raises onMissionComplete with its key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;

public class WeeklyMissions
{
    /// <summary>
    /// Entries are reused from week to week and only overwritten in SetupMissionsForNewWeek. Until
    /// then they still hold last week's keys, which the repeat filter in AddValidMissionsToList
    /// reads.
    /// </summary>
    public BetterList<WeeklyMission> missionList = new BetterList<WeeklyMission>();
    /// <summary>
    /// SetupMissionsForNewWeek indexes the filtered list up to this count, so at least three valid
    /// keys must survive filtering.
    /// </summary>
    const int numberOfMissions = 3;

    public void Init(GameState gameState)
    {
        // Stats raises onGroupStatChanged only for non-master groups, and the handler then ignores
        // every group except the weekly-missions one.
        gameState.stats.onGroupStatChanged += SeeIfWeeklyMissionIsComplete;
    }

    public int NumberOfMissionsComplete()
    {
        int numberOfCompleteMissions = 0;
        for (int i = 0; i < missionList.Count; ++i)
        {
            if (missionList[i].complete)
            {
                ++numberOfCompleteMissions;
            }
        }
        return numberOfCompleteMissions;
    }

    /// <summary>
    /// Receives the mission key. It fires at most once per mission per week, because completed
    /// missions are skipped until the next setup resets the flag.
    /// </summary>
    public Action<string> onMissionComplete;

    public void SetupMissionsForNewWeek(GameState gameState)
    {
        BetterList<string> validMissionList = new BetterList<string>();
        AddValidMissionsToList(validMissionList, gameState);
        // Shuffling after all filtering makes the first three keys a random pick from the
        // survivors.
        ToolBox.Shuffle(validMissionList);
        SpreadsheetTable weeklyMissionsTable = SpreadsheetDatabase.Instance.GetTable("weekly_missions");
        for (int i = 0; i < numberOfMissions; ++i)
        {
            // The list grows only while it is shorter than three, so after the first setup its
            // entries are overwritten in place.
            if (missionList.Count <= i)
            {
                missionList.Add(new WeeklyMission());
            }
            missionList[i].key = validMissionList[i];
            // This cell must match the stat ID later reported to the weekly-missions group,
            // because completion looks missions up by it.
            missionList[i].statName = weeklyMissionsTable.GetValue(validMissionList[i], "stat name");
            // Stat totals in the weekly-missions group are not cleared here;
            // StatHelper.ClearWeeklyMissionStats clears them separately.
            missionList[i].complete = false;
        }
    }

    private void AddValidMissionsToList(BetterList<string> validMissionList, GameState gameState)
    {
        //Get the missions list
        SpreadsheetTable weeklyMissionsTable = SpreadsheetDatabase.Instance.GetTable("weekly_missions");

        //Loop through rows
        for (int rowIndex = 1; rowIndex < weeklyMissionsTable.arrayData.Length; ++rowIndex)
        {
            // Column 0 holds the mission key used by the switch and by every later GetValue
            // lookup. The loop starts at row 1, skipping row 0.
            string key = weeklyMissionsTable.arrayData[rowIndex][0];
            // Starts true, so any key not named in the switch, including a null cell, is added
            // without a check.
            bool isMissionValid = true;
            if (key != null)
            {
                switch (key)
                {
                    case "#mission01":
                        {
                            isMissionValid = CanDoNewLocationMission(gameState);
                            break;
                        }
                    case "#mission02":
                        {
                            // Missions 02 to 04 split on maxCouples: above 0 and up to 3, above 3
                            // and up to 4, and above 4 with no upper bound.
                            isMissionValid = CanDoSuccessfulLevelUpsMission(gameState, 0, 3);
                            break;
                        }
                    case "#mission03":
                        {
                            isMissionValid = CanDoSuccessfulLevelUpsMission(gameState, 3, 4);
                            break;
                        }
                    case "#mission04":
                        {
                            isMissionValid = CanDoSuccessfulLevelUpsMission(gameState, 4, -1);
                            break;
                        }
                    case "#mission05":
                        {
                            // Missions 05 to 07 raise the required maxCouples (3, 4, 5) and the
                            // required number of couples currently in town (2, 3, 4).
                            isMissionValid = CanDoNewFriendsMission(gameState, 3, 2);
                            break;
                        }
                    case "#mission06":
                        {
                            isMissionValid = CanDoNewFriendsMission(gameState, 4, 3);
                            break;
                        }
                    case "#mission07":
                        {
                            isMissionValid = CanDoNewFriendsMission(gameState, 5, 4);
                            break;
                        }
                    case "#mission08":
                        {
                            // Missions 08 to 10 split on player level: above 0 up to 4, above 4 up
                            // to 10, and above 10.
                            isMissionValid = CanDoCoinsEarnedMission(gameState, 0, 4);
                            break;
                        }
                    case "#mission09":
                        {
                            isMissionValid = CanDoCoinsEarnedMission(gameState, 4, 10);
                            break;
                        }
                    case "#mission10":
                        {
                            isMissionValid = CanDoCoinsEarnedMission(gameState, 10, -1);
                            break;
                        }
                    case "#mission11":
                        {
                            // Missions 11 to 14 step the level band upward and require 2, 4, 6 or
                            // 8 unadvised problems across all couples.
                            isMissionValid = CanDoProblemsSolvedMission(gameState, 0, 5, 2);
                            break;
                        }
                    case "#mission12":
                        {
                            isMissionValid = CanDoProblemsSolvedMission(gameState, 5, 9, 4);
                            break;
                        }
                    case "#mission13":
                        {
                            isMissionValid = CanDoProblemsSolvedMission(gameState, 9, 13, 6);
                            break;
                        }
                    case "#mission14":
                        {
                            isMissionValid = CanDoProblemsSolvedMission(gameState, 13, -1, 8);
                            break;
                        }
                    case "#mission15":
                        {
                            isMissionValid = CanDoSuccessfulLiesMission(gameState);
                            break;
                        }
                    case "#mission16":
                        {
                            isMissionValid = CanDoJobPromotionMission(gameState);
                            break;
                        }
                    case "#mission17":
                        {
                            isMissionValid = CanDoPreventEnemiesMission(gameState);
                            break;
                        }
                    case "#mission18":
                        {
                            isMissionValid = CanDoFullMakeoverMission(gameState);
                            break;
                        }
                    case "#mission19":
                        {
                            // Missions 19 to 21 use the level bands above 0 up to 4, above 4 up to
                            // 9, and above 9.
                            isMissionValid = CanDoPartnerPanicEventsMission(gameState, 0, 4);
                            break;
                        }
                    case "#mission20":
                        {
                            isMissionValid = CanDoPartnerPanicEventsMission(gameState, 4, 9);
                            break;
                        }
                    case "#mission21":
                        {
                            isMissionValid = CanDoPartnerPanicEventsMission(gameState, 9, -1);
                            break;
                        }
                }
            }


            // Invalid rows are dropped here, before the group pass, so a group's hardest mission
            // is chosen only from ones the player can do.
            if (isMissionValid)
            {
                validMissionList.Add(key);
            }
        }

        //Keep only the most difficult valid mission of each group of missions
        for (int i = 0; i < validMissionList.Count; ++i)
        {
            // Only missions with a non-empty "group" cell are reduced; ungrouped missions all
            // stay.
            string groupName = weeklyMissionsTable.GetValue(validMissionList[i], "group");

            if (!string.IsNullOrEmpty(groupName))
            {
                // The difficulty cell is parsed with int.Parse, which throws on a non-integer
                // value for any grouped mission.
                int difficulty = int.Parse(weeklyMissionsTable.GetValue(validMissionList[i], "difficulty"));

                // Scanning j from the end keeps the indices of unvisited entries stable after
                // RemoveAt. Example: for A(1), B(3) and C(2) in one group, j=2 moves C into slot 0
                // and removes it, then j=1 moves B in, leaving only B. On a tie, the earlier entry
                // is kept.
                for (int j = validMissionList.Count - 1; j > i; --j)
                {
                    string nextGroupName = weeklyMissionsTable.GetValue(validMissionList[j], "group");
                    if (ToolBox.StringCompare(groupName, nextGroupName))
                    {
                        int nextDifficulty = int.Parse(weeklyMissionsTable.GetValue(validMissionList[j], "difficulty"));
                        if (nextDifficulty > difficulty)
                        {
                            validMissionList[i] = validMissionList[j];
                            difficulty = nextDifficulty;
                        }
                        validMissionList.RemoveAt(j);
                    }

                }
            }
        }

        //Make sure the this weeks mission list doesn't contain last weeks mission unless there are no other valid mission 
        for(int i = 0; i < missionList.Count; ++i)
        {
            // The size check is re-evaluated on every pass, so removal stops at three. Example:
            // with five valid keys, three of them last week's, two old keys are removed and the
            // third stays.
            if (validMissionList.Count > numberOfMissions && validMissionList.Contains(missionList[i].key))
            {
                validMissionList.Remove(missionList[i].key);
            }
        }
    }

    private bool CanDoNewLocationMission(GameState gameState)
    {
        //There are no additional new locations to build after the maximum town level is reached;
        if (gameState.player.GetLevel() >= 15)
        {
            return false;
        }
        //Check that the player has no more than 10 locations that are in the game world
        if (LocationHelper.GetNumberOfActivityLocationsInTown(false, true) > 10)
        {
            return false;
        }
        //check the player has a minimum value (We're using 300);
        if (gameState.player.coins < 300)
        {
            return false;
        }
        return true;
    }

    private bool CanDoSuccessfulLevelUpsMission(GameState gameState, int minCoupleCount, int maxCoupleCount)
    {
        // True when maxCouples is above the minimum and, unless the maximum is -1, no more than
        // the maximum.
        return CheckValueGreaterThanMinLessThanEqualMax(gameState.player.progression.maxCouples, minCoupleCount, maxCoupleCount);
    }

    private bool CanDoNewFriendsMission(GameState gameState, int maxCoupleCount, int couplesInTownCount)
    {
        //Max couples should be at least the given count
        if (gameState.player.progression.maxCouples >= maxCoupleCount)
        {
            //The number of couples in town should be equal to or larger than the given count
            if (gameState.couples.Count >= couplesInTownCount)
            {
                //The maximum number of relationships is ((maxCount-1) * 2) * (maxCount * 2)
                int maximumNumberOfRelationships = (gameState.player.progression.maxCouples - 1) * 2 * (gameState.player.progression.maxCouples * 2);
                // Example: maxCouples 3 gives (3-1)*2*(3*2) = 24, so the mission stays valid while
                // the counted friendships total under 12.
                int numberOfRelationships = 0;
                for (int i = 0; i < gameState.couples.Count; ++i)
                {
                    numberOfRelationships += gameState.couples[i].character1.Relationships.GetNumberOfFriendRelationships(false);
                    numberOfRelationships += gameState.couples[i].character2.Relationships.GetNumberOfFriendRelationships(false);
                }
                //The number of friends owned by couples in town is less than the maximum number of relationships divided by 2
                //so that the mission isn't awarded at the end of every week.
                if (numberOfRelationships < maximumNumberOfRelationships / 2)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool CanDoCoinsEarnedMission(GameState gameState, int minPlayerLevel, int maxPlayerLevel)
    {
        return CheckValueGreaterThanMinLessThanEqualMax(gameState.player.GetLevel(), minPlayerLevel, maxPlayerLevel);
    }

    private bool CanDoProblemsSolvedMission(GameState gameState, int minPlayerLevel, int maxPlayerLevel, int problemsNeeded)
    {
        // Sums unadvised problems over both characters of every couple in town.
        int NumberOfProblems = 0;
        for (int i = 0; i < gameState.couples.Count; ++i)
        {
            NumberOfProblems += gameState.couples[i].character1.Relationships.problems.GetNumberOfUnadvisedProblems();
            NumberOfProblems += gameState.couples[i].character2.Relationships.problems.GetNumberOfUnadvisedProblems();
        }

        // The problem count is tested first, and the level band from
        // CheckValueGreaterThanMinLessThanEqualMax must also pass.
        return (NumberOfProblems >= problemsNeeded) && CheckValueGreaterThanMinLessThanEqualMax(gameState.player.GetLevel(), minPlayerLevel, maxPlayerLevel);
    }

    private bool CanDoSuccessfulLiesMission(GameState gameState)
    {
        // Needs at least two couples in town; no other state is checked.
        return gameState.couples.Count >= 2;
    }

    private bool CanDoJobPromotionMission(GameState gameState)
    {
        // Without the recruitment center in the game world, this mission is never offered.
        if (!LocationHelper.IsLocationInGameWorld(LocationHelper.recruitmentCenter))
        {
            return false;
        }

        // Starts at the int extremes so the first character sets both bounds. The method returns
        // true when at least two characters differ in success level, and also when there are no
        // couples, since the two bounds then stay unequal.
        int lowestJobLevel = int.MaxValue;
        int highestJobLevel = int.MinValue;
        for (int i = 0; i < gameState.couples.Count; ++i)
        {
            //Character 1
            if(gameState.couples[i].character1.Occupation.successLevel < lowestJobLevel)
            {
                lowestJobLevel = gameState.couples[i].character1.Occupation.successLevel;
            }
            if (gameState.couples[i].character1.Occupation.successLevel > highestJobLevel)
            {
                highestJobLevel = gameState.couples[i].character1.Occupation.successLevel;
            }

            //Character 2
            if (gameState.couples[i].character2.Occupation.successLevel < lowestJobLevel)
            {
                lowestJobLevel = gameState.couples[i].character2.Occupation.successLevel;
            }
            if (gameState.couples[i].character2.Occupation.successLevel > highestJobLevel)
            {
                highestJobLevel = gameState.couples[i].character2.Occupation.successLevel;
            }
        }

        //Are all the job levels the same?
        return lowestJobLevel != highestJobLevel;
    }

    private bool CanDoPreventEnemiesMission(GameState gameState)
    {
        //Max couples should be at least 3
        if (gameState.player.progression.maxCouples < 3)
        {
            return false;
        }

        //The total number of couples in town at least 2
        if (gameState.couples.Count < 2)
        {
            return false;
        }

        //The player should have unlocked at least 3 stereotypes so that the will likely have an enemy to deal with
        if (gameState.player.progression.unlockedSterotypes.Count < 3)
        {
            return false;
        }

        return true;
    }

    private bool CanDoFullMakeoverMission(GameState gameState)
    {
        //If the salon is not in the town, don't give this mission
        if (LocationHelper.IsLocationInGameWorld(LocationHelper.salon))
        {
            int salonUnlocks = 0;
            for (int i = 0; i < gameState.player.progression.salonUnlocks.Length; ++i)
            {
                if (gameState.player.progression.salonUnlocks[i])
                {
                    ++salonUnlocks;
                }
            }
            uint playerCoins = gameState.player.coins;
            // More unlocks lower the coin requirement: 3 or more need no coins, 2 need 200, 1
            // needs 500 and 0 need 1000. Example: one unlock with 450 coins fails.
            if (
                (salonUnlocks >= 3) ||
                (salonUnlocks == 2 && playerCoins >= 200) ||
                (salonUnlocks == 1 && playerCoins >= 500) ||
                (salonUnlocks == 0 && playerCoins >= 1000))
            {
                return true;
            }
        }
        return false;
    }

    private bool CanDoPartnerPanicEventsMission(GameState gameState, int minPlayerLevel, int maxPlayerLevel)
    {
        return CheckValueGreaterThanMinLessThanEqualMax(gameState.player.GetLevel(), minPlayerLevel, maxPlayerLevel);
    }

    private bool CheckValueGreaterThanMinLessThanEqualMax(int value, int min, int max)
    {
        // Min is exclusive, max is inclusive, and -1 removes the upper bound. Example: min 3, max
        // 4 accepts 4 but rejects 3 and 5; min 4, max -1 accepts any value from 5 up.
        return value > min && ((value <= max) || max == -1);
    }

    private void SeeIfWeeklyMissionIsComplete(string statGroupName, StatGroup group, string statID)
    {
        if (ToolBox.StringCompare(statGroupName, StatStrings.weeklyMissionsGroupName))
        {
            // Takes the mission whose statName ToolBox.StringCompare matches the changed stat ID;
            // stats that no mission tracks are ignored.
            WeeklyMission mission = ToolBox.Find(missionList, (WeeklyMission findMission) => ToolBox.StringCompare(statID, findMission.statName));
            if (mission != null && !mission.complete)
            {
                SpreadsheetTable weeklyMissionsTable = SpreadsheetDatabase.Instance.GetTable("weekly_missions");
                string countString = weeklyMissionsTable.GetValue(mission.key, "count");
                int count;
                // If the "count" cell does not parse as an integer, this path never completes the
                // mission.
                if (int.TryParse(countString, out count))
                {
                    // Reads the group's running total, not the amount just added. A float stat
                    // reads as 0 and logs an error through StatGroup.GetIntStat.
                    int amount = group.GetIntStat(statID);
                    if (amount >= count)
                    {
                        // Set before raising the event, so a stat update made by a listener finds
                        // the mission already complete.
                        mission.complete = true;
                        if (onMissionComplete != null)
                        {
                            onMissionComplete(mission.key);
                        }
                    }
                }
            }
        }
    }
}
