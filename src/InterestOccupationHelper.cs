/*
 * Builds characters' occupations, interests, guilty pleasures and habits by weighted random draws
 * from spreadsheet tables, and answers location and display-text lookups for occupations and
 * interests. Every table scan starts at row 1, skipping row 0. Three dictionaries are lazily
 * filled on first use when empty and then reused for the rest of the session. The Make methods
 * fill the shared workingList (and secondWorkingList) with one copy of a key per unit of weight,
 * so a uniform Random.Range pick over the list is a weighted pick. Because those lists and
 * reusableSpreadsheetRow are static scratch space, one Make call must finish before another uses
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using SQLite4Unity3d;
using DG.Tweening;
using System;

public static class InterestOccupationHelper
{
    /// <summary>
    /// Shared weighted pool; every Make method clears it at the start, so its contents are only
    /// valid within a single call.
    /// </summary>
    private static BetterList<string> workingList = BetterList<string>.Create(128);
    /// <summary>
    /// Second pool used by MakeInterests for interests that are not done at home.
    /// </summary>
    private static BetterList<string> secondWorkingList = BetterList<string>.Create(128);
    /// <summary>
    /// Scratch row that TryGetRowByKey/TryGetRowByIndex fill in place; a value read from it is only
    /// good until the next lookup.
    /// </summary>
    private static SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();
    /// <summary>
    /// Location key to occupation keys, built once by InitialiseOccupations.
    /// </summary>
    private static Dictionary<string, BetterList<string>> locationToAdvertisedOccupationsDict = new Dictionary<string, BetterList<string>>();
    /// <summary>
    /// Interest or activity key to location keys, built once by GetPotentialLocationsForActivity.
    /// </summary>
    private static Dictionary<string, BetterList<string>> locationsForInterestsAndActivites = new Dictionary<string, BetterList<string>>();
    /// <summary>
    /// Occupation key to its ten stereotype scores, built on the first call to
    /// GetOccupationStereotypeScores.
    /// </summary>
    private static Dictionary<string, BetterList<int>> occupationTypeScores = new Dictionary<string, BetterList<int>>();


    /// <summary>
    /// Get the trait from the occupations table for this occupation key.
    /// </summary>
    public static string GetOccupationTrait(string key)
    {
        SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
        // Fills the shared scratch row; a missing key gives an empty string rather than null.
        if (occupationsTable.TryGetRowByKey(key, ref reusableSpreadsheetRow))
        {
            return reusableSpreadsheetRow.GetValueFromColumn("Trait");
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the cached list itself, so changes the caller makes to it change the cache. Unknown
    /// keys give null.
    /// </summary>
    public static BetterList<int> GetOccupationStereotypeScores(string key)
    {
        if (occupationTypeScores.Count == 0)
        {
            SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
            // If the table has no data rows, the cache stays empty and this scan runs again on the
            // next call.
            for (int i = 1; i < occupationsTable.arrayData.Length; ++i)
            {
                if (occupationsTable.TryGetRowByIndex(i, ref reusableSpreadsheetRow))
                {
                    string occupationKey = reusableSpreadsheetRow.GetValueFromColumnIndex(0);
                    BetterList<int> scores = new BetterList<int>();
                    // Columns 4 to 13 give ten integer scores, in column order. int.Parse throws
                    // if any cell is not an integer, and a repeated occupation key makes
                    // Dictionary.Add throw.
                    for (int typeNum = 4; typeNum < 14; ++typeNum)
                    {
                        scores.Add(int.Parse(reusableSpreadsheetRow.GetValueFromColumnIndex(typeNum)));
                    }
                    occupationTypeScores.Add(occupationKey, scores);
                }
            }
        }

        if (occupationTypeScores.ContainsKey(key))
        {
            return occupationTypeScores[key];
        }
        return null;
    }

    /// <summary>
    /// Return all the Occupations that have this location as their 'advertised location'
    /// </summary>
    public static BetterList<string> GetPotentialOccupationsAtLocation(string key)
    {
        InitialiseOccupations();

        // Unknown locations get a fresh empty list; known ones return the cached list itself.
        if (locationToAdvertisedOccupationsDict.ContainsKey(key))
        {
            return locationToAdvertisedOccupationsDict[key];
        }

        return new BetterList<string>();
    }


    private static void InitialiseOccupations()
    {
        if (locationToAdvertisedOccupationsDict.Count == 0)
        {
            locationToAdvertisedOccupationsDict.Clear();

            SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");

            int columnIndex = occupationsTable.GetColumnIndexByName("Location");

            int primaryLocationColumnIndex = occupationsTable.GetColumnIndexByName("Primary Location");

            for (int i = 1; i < occupationsTable.arrayData.Length; ++i)
            {
                //one row at a time
                string[] locationString = null;

                // A non-empty Primary Location overrides the comma-separated Location column, so
                // the occupation is filed under that single location only.
                if (occupationsTable.arrayData[i].Length > primaryLocationColumnIndex && !string.IsNullOrEmpty(occupationsTable.arrayData[i][primaryLocationColumnIndex]))
                {
                    locationString = new string[]
                    {
                        occupationsTable.arrayData[i][primaryLocationColumnIndex]
                    };
                }
                else if (occupationsTable.arrayData[i].Length > columnIndex)
                {
                    //for each one split it up on commas and add it to the list of locations
                    locationString = occupationsTable.arrayData[i][columnIndex].Split(',');
                }

                if (locationString != null)
                {
                    string activityKey = occupationsTable.arrayData[i][0];

                    for (int j = 0; j < locationString.Length; ++j)
                    {
                        string location = locationString[j].Trim();

                        // Several occupations can share a location; each appends its key to the
                        // same list.
                        if (!locationToAdvertisedOccupationsDict.ContainsKey(location))
                        {
                            locationToAdvertisedOccupationsDict.Add(location, new BetterList<string>());
                        }

                        locationToAdvertisedOccupationsDict[location].Add(activityKey);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Covers both the activities and interests tables in one dictionary keyed by the row's first
    /// column. A key present in both tables gets both location lists appended together.
    /// </summary>
    public static BetterList<string> GetPotentialLocationsForActivity(string key)
    {
        if (locationsForInterestsAndActivites.Count == 0)
        {
            SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
            int columnIndex = activitiesTable.GetColumnIndexByName("Location");
            for (int i = 1; i < activitiesTable.arrayData.Length; ++i)
            {
                //one row at a time

                string[] locationString = new string[] { string.Empty };

                if (activitiesTable.arrayData[i].Length > columnIndex)
                {
                    //for each one split it up on commas and add it to the list of locations
                    locationString = activitiesTable.arrayData[i][columnIndex].Split(',');
                }

                string activityKey = activitiesTable.arrayData[i][0];

                if (!locationsForInterestsAndActivites.ContainsKey(activityKey))
                {
                    locationsForInterestsAndActivites.Add(activityKey, new BetterList<string>());
                }

                for (int j = 0; j < locationString.Length; ++j)
                {
                    string location = locationString[j].Trim();
                    locationsForInterestsAndActivites[activityKey].Add(location);
                }

            }

            SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
            columnIndex = interestsTable.GetColumnIndexByName("Location");
            for (int i = 1; i < interestsTable.arrayData.Length; ++i)
            {
                //one row at a time

                string[] locationString = new string[] { string.Empty };

                if (interestsTable.arrayData[i].Length > columnIndex)
                {
                    //for each one split it up on commas and add it to the list of locations
                    locationString = interestsTable.arrayData[i][columnIndex].Split(',');
                }

                string activityKey = interestsTable.arrayData[i][0];

                if (!locationsForInterestsAndActivites.ContainsKey(activityKey))
                {
                    locationsForInterestsAndActivites.Add(activityKey, new BetterList<string>());
                }

                for (int j = 0; j < locationString.Length; ++j)
                {
                    string location = locationString[j].Trim();
                    locationsForInterestsAndActivites[activityKey].Add(location);
                }
            }
        }

        // Unknown keys get a new empty list; known keys return the cached list itself.
        if (locationsForInterestsAndActivites.ContainsKey(key))
        {
            return locationsForInterestsAndActivites[key];
        }

        return new BetterList<string>();
    }


    /// <summary>
    /// Walks every interest row exactly once, starting at a random offset, and returns the first
    /// whose location list contains locationKey. Returns an empty string if none does.
    /// </summary>
    public static string GetRandomInterestKeyForLocation(string locationKey, bool ignoreCommonInterests = false)
    {
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");

        int interestsCount = interestsTable.arrayData.Length - 1;

        int firstRandomInterestIndex = UnityEngine.Random.Range(0, interestsCount);

        for (int i = 0; i < interestsCount; ++i)
        {
            // Maps the loop counter onto data rows 1..interestsCount with wraparound. For example,
            // with 4 interests and a start of 2, rows are checked in the order 3, 4, 1, 2.
            int interestIndexToCheck = ((firstRandomInterestIndex+i) % interestsCount) + 1;

            string interestKey = interestsTable.arrayData[interestIndexToCheck][0];

            BetterList<string> allLocationsOfThisInterest = GetPotentialLocationsForActivity(interestKey);

            // With ignoreCommonInterests, interests listing five or more location entries are
            // skipped.
            if (ignoreCommonInterests && allLocationsOfThisInterest.Count >= 5)
            {
                continue;
            }

            for (int j = 0; j < allLocationsOfThisInterest.Count; ++j)
            {
                if (ToolBox.StringCompare(allLocationsOfThisInterest[j],locationKey))
                {
                    return interestKey;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// starRating is clamped to 1–4 before filtering. Each occupation row whose star rating matches
    /// and whose stereotype score for the character's outer type has the requested sign
    /// (non-negative, or negative when useNegativeStereotypeScore is set) adds copies of its key to
    /// the pool. One key is then drawn from that weighted pool.
    /// </summary>
    public static void MakeOccupation(Character character, int starRating, bool useNegativeStereotypeScore = false, OccupationShiftType shiftType = OccupationShiftType.None)
    {
        if (starRating > 4)
        {
            starRating = 4;
        }
        else if (starRating < 1)
        {
            starRating = 1;
        }

        BetterList<string> possibleOptions = workingList;
        possibleOptions.Clear();

        int starRatingColumn = 2;
        int occupationColumn = 3;
        // The score column is offset by outerTypeNumber from 4, and the gender weight column by
        // genderNumber from 15.
        int occupationScoreColumn = 4 + character.outerTypeNumber;
        int occupationGenderColumn = 15 + character.genderNumber;

        SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
        for (int i = 1; i < occupationsTable.arrayData.Length; ++i)
        {
            int occupationValue = int.Parse(occupationsTable.arrayData[i][occupationColumn]);
            int occupationScoreValue = int.Parse(occupationsTable.arrayData[i][occupationScoreColumn]);
            int occupationGenderValue = int.Parse(occupationsTable.arrayData[i][occupationGenderColumn]);
            int occupationStarRatingValue = int.Parse(occupationsTable.arrayData[i][starRatingColumn]);
            int amount = 0;
            // The occupation column value maps to a base weight: 1 gives 10, 2 gives 7, 3 gives 3,
            // and anything else gives 1.
            if (occupationValue == 1)
            {
                amount = 10;
            }
            else if (occupationValue == 2)
            {
                amount = 7;
            }
            else if (occupationValue == 3)
            {
                amount = 3;
            }
            else
            {
                amount = 1;
            }
            // The base weight is multiplied by the gender column. For example, value 2 with gender
            // weight 3 adds 21 copies; a gender weight of 0 or less adds none.
            amount *= occupationGenderValue;
            if ((!useNegativeStereotypeScore && occupationScoreValue >= 0) || (useNegativeStereotypeScore && occupationScoreValue < 0))
            {
                //then check this row of the Occupations table and check its star rating
                if (occupationStarRatingValue == starRating)
                {
                    for (int j = 0; j < amount; ++j)
                    {
                        possibleOptions.Add(occupationsTable.arrayData[i][0]);
                    }
                }
            }

        }

        int n = UnityEngine.Random.Range(0, possibleOptions.size);
        reusableSpreadsheetRow.Reset();
        // Looks the row up again only to read its key from column 0 for Occupation.SetupNew.
        occupationsTable.TryGetRowByKey(possibleOptions[n], ref reusableSpreadsheetRow);
        character.Occupation.SetupNew(reusableSpreadsheetRow.GetValueFromColumnIndex(0),false, shiftType);
    }

    /// <summary>
    /// Slot 0 of hobbies is drawn from interests whose location list includes the home string. The
    /// remaining slots are filled from the other interests through UpdateLikesArray. Each
    /// interest's weight is its outer-type column times its gender column, and it counts only if
    /// the type column is positive and its personality requirement codes in columns 19–23 pass.
    /// </summary>
    public static void MakeInterests(Character character)
    {
        BetterList<string> possibleLikes = workingList;
        possibleLikes.Clear();

        secondWorkingList.Clear();

        int likesRetreived = 0;
        int Column = 5 + character.outerTypeNumber;
        int likesGender = 16 + character.genderNumber;
        int requirementStartColumn = 19;
        int locationString = 4;

        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");

        // now, we need to check every row in the interests category, one by one, to find possible valid options for our characters' "Like" list.
        //each valid entry is judged on the characters current personality. 
        for (int i = 1; i < interestsTable.arrayData.Length; i++)
        {
            int columnValue = int.Parse(interestsTable.arrayData[i][Column]);
            int likesGenderValue = int.Parse(interestsTable.arrayData[i][likesGender]);
            
            // Check whether the interest is valid.
            if (columnValue > 0)
            {
                if (PersonalityCategoriesCheck(character, interestsTable.arrayData[i], requirementStartColumn))
                {
                    string scoreLocationPreferences = interestsTable.arrayData[i][locationString];

                    BetterList<string> listToAddTo = possibleLikes;

                    //if this interest is going to be an interest the character will need to go out for, then we don't want to show it as their main hobby/interest from the get-go
                    //so we're going to add it to an additional "later" pool of interests to fill in thier other interests if we use this as their main hobby
                    if (!ToolBox.DelimitedStringContains(scoreLocationPreferences, ",", LocationHelper.homeString))
                    {
                        listToAddTo = secondWorkingList;
                    }

                    // For example, a type value of 2 with gender weight 3 puts 6 copies into the
                    // chosen pool.
                    int amount = columnValue * likesGenderValue;

                    for (int j = 0; j < amount; ++j)
                    { 
                        listToAddTo.Add(interestsTable.arrayData[i][0]);
                    }

                    likesRetreived++;
                }
            }
        }

        //pick out which interests the character has taken up.

        //lets pick the first interest thats for home, and make that their hobby for their house
        int n = UnityEngine.Random.Range(0, possibleLikes.Count);

        string hobbyString = possibleLikes[n];

        // Overwrites slot 0 directly; UpdateLikesArray starts at index 1, so this choice is left
        // untouched and is also excluded from the later slots.
        character.Personality.hobbies[0] = hobbyString;
        
        UpdateLikesArray(character.Personality.hobbies, secondWorkingList, 1);
    }

    /// <summary>
    /// A guilty pleasure is an interest the inner type likes (inner column &gt; 0) but the outer
    /// type does not (outer column &lt;= 0). It is weighted by the inner column times the gender
    /// column. The whole guiltyPleasures array is refilled from index 0.
    /// </summary>
    public static void MakeGuiltyPleasures(Character character)
    {
        BetterList<string> possibleLikes = workingList;
        possibleLikes.Clear();

        int likesRetreived = 0;
        int outerPersonalityColumn = 5 + character.outerTypeNumber;
        int innerPersonalityColumn = 5 + character.innerTypeNumber;
        int likesGender = 16 + character.genderNumber;
        int requirementStartColumn = 19;

        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");

        // now, we need to check every row in the interests category, one by one, to find possible valid options for our characters' "Like" list.
        //each valid entry is judged on the characters current personality. 
        for (int i = 1; i < interestsTable.arrayData.Length; i++)
        {
            int innerTypeValue = int.Parse(interestsTable.arrayData[i][innerPersonalityColumn]);
            int outerTypeValue = int.Parse(interestsTable.arrayData[i][outerPersonalityColumn]);
            int likesGenderValue = int.Parse(interestsTable.arrayData[i][likesGender]);

            //its bad if its out of alignment with their outer personality and positive with their inner personality.
            if (innerTypeValue > 0 && outerTypeValue <= 0)
            {
                if (PersonalityCategoriesCheck(character, interestsTable.arrayData[i], requirementStartColumn))
                {
                    int amount = innerTypeValue * likesGenderValue;

                    for (int j = 0; j < amount; ++j)
                    { 
                        possibleLikes.Add(interestsTable.arrayData[i][0]);
                    }

                    likesRetreived++;
                }
            }
        }


        UpdateLikesArray(character.Personality.guiltyPleasures, possibleLikes, 0);
    }

    /// <summary>
    /// Each good habit row is scored by summing (cell - 1) over the five personality columns chosen
    /// for this character. Rows with a total of 0 or more go into the pool with total + 1 copies.
    /// The draw then avoids habits that list the current bad habit.
    /// </summary>
    public static void MakeGoodHabit(Character character)
    {
        BetterList<string> possibleOptions = workingList;
        possibleOptions.Clear();

        int habitsRetreived = 0;

        int[] personalityColumnNumber = new int[5];
        // With a start of 3, this picks one of each column pair 3/4, 5/6, 7/8, 9/10 and 11/12
        // according to the character's five personality flags.
        PersonalityMetaColumns(character, ref personalityColumnNumber,3);

        SpreadsheetTable goodHabitsTable = SpreadsheetDatabase.Instance.GetTable("good_habits");

        for (int i = 1; i < goodHabitsTable.arrayData.Length; ++i)
        {
            int personalityTotalValue = 0;

            for (int j = 0; j < 5; ++j)
            {
                int personalityRealValue = int.Parse(goodHabitsTable.arrayData[i][personalityColumnNumber[j]]);

                // Example: cells 1, 1, 2, 1, 0 give 0 + 0 + 1 + 0 - 1 = 0, so the habit is kept
                // with one copy; a cell of 0 pulls the total down and a 2 pushes it up.
                int personalityModifierValue = personalityRealValue - 1;

                personalityTotalValue += personalityModifierValue;
            }

            if (personalityTotalValue >= 0)
            {
                for (int j = 0; j < personalityTotalValue + 1; ++j)
                {
                    possibleOptions.Add(goodHabitsTable.arrayData[i][0]);
                }
                habitsRetreived++;
            }
        }

        character.Personality.goodHabit = UpdateHabit(goodHabitsTable, character.Personality.badHabit, possibleOptions);
    }

    /// <summary>
    /// Like MakeGoodHabit, but it leaves out the owner's and the judge's current good habits and
    /// keeps only habits whose ScoreGoodHabit result for the judge fits the condition. If nothing
    /// fits, the owner's habit is left unchanged.
    /// </summary>
    public static void MakeGoodHabitThatJudgeScoresWithCondition(Character owner, Character judge, CharacterScoring scoring, ScoringCondition condition)
    {
        BetterList<string> possibleOptions = workingList;
        possibleOptions.Clear();


        int[] personalityColumnNumber = new int[5];
        PersonalityMetaColumns(owner, ref personalityColumnNumber, 3);

        SpreadsheetTable goodHabitsTable = SpreadsheetDatabase.Instance.GetTable("good_habits");

        for (int i = 1; i < goodHabitsTable.arrayData.Length; ++i)
        {
            int personalityTotalValue = 0;

            for (int j = 0; j < 5; ++j)
            {
                int personalityRealValue = int.Parse(goodHabitsTable.arrayData[i][personalityColumnNumber[j]]);

                int personalityModifierValue = personalityRealValue - 1;

                personalityTotalValue += personalityModifierValue;
            }

            //we don't want to reuse our own good habit, and we don't want to choose one that our friend already has, if they have one
            if (personalityTotalValue >= 0)
            {
                string currentHabit = goodHabitsTable.arrayData[i][0];
                if (!ToolBox.StringCompare(currentHabit, owner.Personality.goodHabit) && !ToolBox.StringCompare(currentHabit, judge.Personality.goodHabit))
                {
                    int goodHabitScore = scoring.ScoreGoodHabit(judge, currentHabit);

                    bool habitOk = false;

                    // Only VeryPositive (>= 2), Positive (== 1), AnyPositive (> 0) and Neutral (==
                    // 0) can accept a habit here; every other condition leaves habitOk false.
                    switch (condition)
                    {
                        case ScoringCondition.VeryPositive:
                        {
                            habitOk = goodHabitScore >= 2;
                            break;
                        }

                        case ScoringCondition.VeryNegative:
                        {
                            break;
                        }

                        case ScoringCondition.Positive:
                        {
                            habitOk = goodHabitScore == 1;
                            break;
                        }
                        case ScoringCondition.AnyPositive:
                        {
                            habitOk = goodHabitScore > 0;
                            break;
                        }

                        case ScoringCondition.Negative:
                        {
                            break;

                        }
                        case ScoringCondition.AnyNegative:
                        {
                            break;
                        }
                        case ScoringCondition.Neutral:
                        {
                            habitOk = goodHabitScore == 0;
                            break;
                        }
                    }

                    if (habitOk)
                    {
                        // Kept habits are weighted by total + 1 copies, the same as in
                        // MakeGoodHabit.
                        for (int j = 0; j < personalityTotalValue + 1; ++j)
                        {
                            possibleOptions.Add(goodHabitsTable.arrayData[i][0]);
                        }
                    }
                }
            }
        }

        string goodHabit = UpdateHabit(goodHabitsTable, owner.Personality.badHabit, possibleOptions);

        // UpdateHabit returns an empty string when the pool empties without a valid pick; in that
        // case the existing habit stays.
        if (!string.IsNullOrEmpty(goodHabit))
        {
            owner.Personality.goodHabit = goodHabit;
        }
        else
        {
            Debug.LogError("Couldn't create good habit for character " + owner.GetDisplayName() + " with condition " + condition);
        }
    }

    /// <summary>
    /// Mirror of MakeGoodHabit on the bad_habits table. Each cell adds (cell + 1), so zero and
    /// negative cells count towards keeping the habit. The draw avoids habits that list the current
    /// good habit.
    /// </summary>
    public static void MakeBadHabit(Character character)
    {
        BetterList<string> possibleOptions = workingList;
        possibleOptions.Clear();

        int habitsRetreived = 0;

        int[] personalityColumnNumber = new int[5];
        PersonalityMetaColumns(character,ref personalityColumnNumber, 3);

        SpreadsheetTable badHabitsTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");

        for (int i = 1; i < badHabitsTable.arrayData.Length; ++i)
        {
            int personalityTotalValue = 0;

            for (int j = 0; j < 5; ++j)
            {
                int personalityRealValue = int.Parse(badHabitsTable.arrayData[i][personalityColumnNumber[j]]);

                // Example: cells 0, -1, 0, 0, -1 give 1 + 0 + 1 + 1 + 0 = 3, so the habit gets 4
                // copies.
                int personalityModifierValue = personalityRealValue + 1;

                personalityTotalValue += personalityModifierValue;
            }

            if (personalityTotalValue >= 0)
            {
                for (int j = 0; j < personalityTotalValue + 1; ++j)
                {
                    possibleOptions.Add(badHabitsTable.arrayData[i][0]);
                }
                habitsRetreived++;
            }
        }

        character.Personality.badHabit = UpdateHabit(badHabitsTable, character.Personality.goodHabit, possibleOptions);
    }

    /// <summary>
    /// Bad-habit counterpart of MakeGoodHabitThatJudgeScoresWithCondition, using ScoreBadHabit and
    /// leaving out the owner's and the judge's current bad habits.
    /// </summary>
    public static void MakeBadHabitThatJudgeScoresWithCondition(Character owner, Character judge, CharacterScoring scoring, ScoringCondition condition)
    {
        BetterList<string> possibleOptions = workingList;
        possibleOptions.Clear();


        int[] personalityColumnNumber = new int[5];
        PersonalityMetaColumns(owner, ref personalityColumnNumber, 3);

        SpreadsheetTable badHabitsTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");

        for (int i = 1; i < badHabitsTable.arrayData.Length; ++i)
        {
            int personalityTotalValue = 0;

            for (int j = 0; j < 5; ++j)
            {
                int personalityRealValue = int.Parse(badHabitsTable.arrayData[i][personalityColumnNumber[j]]);

                //bad habits add on rather than take off
                int personalityModifierValue = personalityRealValue + 1;

                personalityTotalValue += personalityModifierValue;
            }

            //we don't want to reuse our own bad habit, and we don't want to choose one that our friend already has, if they have one
            if (personalityTotalValue >= 0)
            {
                string currentHabit = badHabitsTable.arrayData[i][0];
                if (!ToolBox.StringCompare(currentHabit, owner.Personality.badHabit) && !ToolBox.StringCompare(currentHabit, judge.Personality.badHabit))
                {
                    int badHabitScore = scoring.ScoreBadHabit(judge, currentHabit);

                    bool habitOk = false;
                    // Accepted conditions are VeryNegative (<= -2), Negative (== -1), AnyNegative
                    // (< 0), Neutral (== 0) and Any (always); the positive conditions accept
                    // nothing.
                    switch (condition)
                    {
                        case ScoringCondition.VeryPositive:
                        {
                            break;
                        }

                        case ScoringCondition.VeryNegative:
                        {
                            habitOk = badHabitScore <= -2;
                            break;
                        }

                        case ScoringCondition.Positive:
                        {
                            break;
                        }
                        case ScoringCondition.AnyPositive:
                        {
                            break;
                        }

                        case ScoringCondition.Negative:
                        {
                            habitOk = badHabitScore == -1;
                            break;

                        }
                        case ScoringCondition.AnyNegative:
                        {
                            habitOk = badHabitScore < 0;
                            break;
                        }
                        case ScoringCondition.Neutral:
                        {
                            habitOk = badHabitScore == 0;
                            break;
                        }
                        case ScoringCondition.Any:
                        {
                            habitOk = true;
                            break;
                        }
                    }

                    if (habitOk)
                    {
                        for (int j = 0; j < personalityTotalValue + 1; ++j)
                        {
                            possibleOptions.Add(badHabitsTable.arrayData[i][0]);
                        }
                    }
                }
            }
        }

        string badHabit = UpdateHabit(badHabitsTable, owner.Personality.goodHabit, possibleOptions);

        if (!string.IsNullOrEmpty(badHabit))
        {
            owner.Personality.badHabit = badHabit;
        }
        else
        {
            Debug.LogError("Couldn't create bad habit for character " + owner.GetDisplayName() + " with condition " + condition);
        }
    }

    /// <summary>
    /// Empties category from startIndex onward, then keeps drawing random pool entries and places
    /// one only if it is not already anywhere in the array. Weighted duplicates therefore only
    /// raise the odds of an interest, and every filled slot holds a distinct entry.
    /// </summary>
    private static void UpdateLikesArray(string[] category, BetterList<string> possibleOptions, int startIndex = 0)
    {
        // firstly, once that list is created, we need to empty the active likes list before we fill it again.
        for (int n = startIndex; n < category.Length; n++)
        {
            category[n] = string.Empty;
        }

        int targetIndex = startIndex;

        while (targetIndex < category.Length)
        {
            // we are going to choose to fill the remaining available like space with a random entry from the possible options.
            int n = UnityEngine.Random.Range(0, possibleOptions.size);

            string likeItemToGet = possibleOptions[n];

            // Checks the whole array, including slots before startIndex, so hobbies[0] is never
            // repeated in a later slot.
            if (!ToolBox.ArrayContains(category, likeItemToGet))
            {
                category[targetIndex] = likeItemToGet;
                targetIndex++;
            }
        }
    }

    /// <summary>
    /// Draws without replacement from the weighted pool until it finds a habit whose column 2 (a
    /// comma list) does not mention otherHabit. Removing the drawn entry only removes that one
    /// copy, so other copies of a rejected habit can still be drawn. Returns an empty string and
    /// logs an error if the pool runs out.
    /// </summary>
    private static string UpdateHabit(SpreadsheetTable habitsTable, string otherHabit, BetterList<string> possibleOptions)
    {
        string finalHabit = string.Empty;

        bool foundValidHabit = false;

        // we are going to choose a random habit from the possible options until we find a valid one.
        while (!foundValidHabit && possibleOptions.Count > 0)
        {
            int n = UnityEngine.Random.Range(0, possibleOptions.size);

            string habitToChoose = possibleOptions[n];

            possibleOptions.RemoveAt(n);

            finalHabit = habitToChoose;
            foundValidHabit = true;

            reusableSpreadsheetRow.Reset();
            var rowData = reusableSpreadsheetRow;
            habitsTable.TryGetRowByKey(habitToChoose, ref reusableSpreadsheetRow);

            //if the habit relies on the other one... 
            if (!string.IsNullOrEmpty(otherHabit) && ToolBox.DelimitedStringContains(rowData.GetValueFromColumnIndex(2), ",", otherHabit))
            {
                foundValidHabit = false;
                finalHabit = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(finalHabit))
        {
            Debug.LogError("Failed to find valid habit in table " + habitsTable.name);
        }
        return finalHabit;
    }

    /// <summary>
    /// Loops through the hobby's personality columns and makes sure the Character meets those requirements.
    /// </summary>
    public static bool PersonalityCategoriesCheck(Character character, string[] row, int personalityDataStartColumn)
    {
        for (int n = 0; n < 5; n++)
        {
            int columnIndex = personalityDataStartColumn + n;

            if (columnIndex < row.Length)
            {
                string columnString = row[columnIndex];
                if (!string.IsNullOrEmpty(columnString) && !CheckPersonalityCategory(character, columnString))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Codes come in pairs on a single flag: A/Re on pActive, Co/Ca on pControl, I/E on pIntro, T/M
    /// on pOld, and Ro/S on pRom (the first code of each pair needs the flag true, the second needs
    /// it false). Any other code returns false, which fails PersonalityCategoriesCheck.
    /// </summary>
    private static bool CheckPersonalityCategory(Character character, string personalityString)
    {
        if (ToolBox.StringCompare(personalityString, "A")
            && character.Personality.pActive)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "Re")
            && !character.Personality.pActive)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "Co")
            && character.Personality.pControl)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "Ca")
            && !character.Personality.pControl)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "I")
            && character.Personality.pIntro)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "E")
            && !character.Personality.pIntro)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "T")
            && character.Personality.pOld)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "M")
            && !character.Personality.pOld)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "S")
            && !character.Personality.pRom)
        {
            return true;
        }
        else if (ToolBox.StringCompare(personalityString, "Ro")
            && character.Personality.pRom)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills columnNumber[0..4] with startingColumn + 0 or 1, + 2 or 3, + 4 or 5, + 6 or 7, and + 8
    /// or 9, taking the lower column when the flag is true. The array needs at least five slots,
    /// and the method always returns true.
    /// </summary>
    private static bool PersonalityMetaColumns(Character character, ref int[] columnNumber, int startingColumn)
    {

        if (character.Personality.pActive)
        {
            columnNumber[0] = startingColumn;
        }
        else
        {
            columnNumber[0] = 1 + startingColumn;
        }

        if (character.Personality.pControl)
        {
            columnNumber[1] = 2 + startingColumn;
        }
        else
        {
            columnNumber[1] = 3 + startingColumn;
        }

        if (character.Personality.pIntro)
        {
            columnNumber[2] = 4 + startingColumn;
        }
        else
        {
            columnNumber[2] = 5 + startingColumn;
        }

        if (character.Personality.pOld)
        {
            columnNumber[3] = 6 + startingColumn;
        }
        else
        {
            columnNumber[3] = 7 + startingColumn;
        }

        if (character.Personality.pRom)
        {
            columnNumber[4] = 8 + startingColumn;
        }
        else
        {
            columnNumber[4] = 9 + startingColumn;
        }

        return true;
    }

    public static BetterList<SpreadsheetTableRow> GetListOfActivitiesForCategory(string activityCategory)
    {
        var activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
        // Returns every activities row whose Category column equals activityCategory.
        return activitiesTable.GetAllRowsWithColumnValue("Category", activityCategory);
    }

    /// <summary>
    /// Looks up a prefix text under interestKey + "b" (present participle) or interestKey + "a". If
    /// that text is non-empty, it returns "prefix name"; otherwise it returns just the interest's
    /// own text.
    /// </summary>
    public static string GetActiveInterestString(string interestKey, bool usePresentParticiple)
    {
        string returnString = string.Empty;

        if (usePresentParticiple)
        {
            string key = interestKey + "b";
            returnString = GameText.GetString(key);
        }
        else
        {
            string key = interestKey + "a";
            returnString = GameText.GetString(key);
        }

        if ( ! string.IsNullOrEmpty(returnString))
        {
            return string.Format("{0} {1}", returnString, GameText.GetString(interestKey));
        }
        else
        {
            return GameText.GetString(interestKey);
        }
    }

    public static string GetOccupationString(string key, bool includeArticle = false)
    {
        if (includeArticle)
        {
            SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
            string articleKey = occupationsTable.GetValue(key, "article");

            // An article value of "a" selects #article01; any other value, including an empty one,
            // selects #article02.
            return string.Format("{0} {1}", (ToolBox.StringCompare(articleKey, "a")) ? GameText.GetString("#article01") : GameText.GetString("#article02"), GameText.GetString(key));
        }
        else
        {
            return GameText.GetString(key);
        }
    }

    public static int GetOccupationLevel(string key)
    {
        SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
        // int.Parse throws if the Success cell is not an integer.
        int occupationLevel = int.Parse(occupationsTable.GetValue(key, "Success"));

        return occupationLevel;
    }

    public static int GetOccupationRarity(string key)
    {
        SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
        // int.Parse throws if the Rarity cell is not an integer.
        int occupationRarity = int.Parse(occupationsTable.GetValue(key, "Rarity"));

        return occupationRarity;
    }

    /// <summary>
    /// True only when the character is in the first couple, holds a negative BadHabit opinion in
    /// the "judgement" group about their partner, and at least 3 game hours have passed since that
    /// opinion was last updated.
    /// </summary>
    public static bool IsCharacterInFirstCoupleAndNeedsToDiscussBadHabit(GameState gameState, Character character)
    {
        //are they in the first couple
        if (gameState.IsCharacterInFirstCouple(character))
        {
            //did they judge each other bad habit opinion badly
            CharacterOpinion badHabitOpinionOfPartner = character.Relationships.PartnerRelationship.opinions.Find("judgement", OpinionType.BadHabit);

            // A missing opinion or a value of 0 or more means there is nothing to discuss.
            if (badHabitOpinionOfPartner != null && badHabitOpinionOfPartner.value < 0)
            {
                //has enough time passed since it happened
                double timeDelta = (gameState.gameTime.CurrentDateTime - badHabitOpinionOfPartner.lastUpdated).TotalHours;
                if (timeDelta >= 3.0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
