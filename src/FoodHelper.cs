/*
 * Builds each character's food tastes and scores meals against them, using spreadsheet tables
 * looked up by name, one table per cuisine plus a stereotype scoring table. MakeFoodPreferences
 * must run before any scoring, because it fills the meat and category score arrays that
 * ScoreMealForCharacter indexes. Random meal picking draws a country number from 0 to 14, maps it
 * to a table name, and keeps drawing rows until one passes the vegetarian and dislike checks.
 * Country numbers are shared across the mapping methods, so the name, text-key and meal-key
 * lookups must stay in the same order.
 */
using UnityEngine;

public static class FoodHelper
{
    /// <summary>
    /// Column indices into a meal row: one flag column each for red meat, white meat, fish and
    /// vegetarian, then the first category in column 8 and an optional second category in column 9.
    /// </summary>
    public static readonly int redMeatColumn = 4;
    public static readonly int whiteMeatColumn = 5;
    public static readonly int fishColumn = 6;
    public static readonly int vegetarianColumn = 7;
    public static readonly int categoryColumn = 8;

    /// <summary>
    /// One row object shared by every scoring call, so each call resets it before use and reads its
    /// values before any later scoring call refills it.
    /// </summary>
    private static SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();

    /// <summary>
    /// Fills foodMeatScoring and foodCategoryScoring, each indexed by the orders listed below.
    /// Passing setVegetarian as false keeps the character's current isVegetarian value and only
    /// redraws the scores.
    /// </summary>
    public static void MakeFoodPreferences(Character character, bool setVegetarian = true)
    {

        if (setVegetarian)
        {
            var scoringTable = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");
            int foodScoringColumn = 11;

            // The row is outerTypeNumber + 1, so outerTypeNumber 0 reads row 1 of column 11.
            // Scores from -2 to 2 map to fixed or weighted chances below; anything else can't fall
            // outside these branches because they cover every integer.
            int scoreForBeingVegetarian = int.Parse(scoringTable.arrayData[character.outerTypeNumber + 1][foodScoringColumn]);
            if (scoreForBeingVegetarian >= 2)
            {
                // Make this character vegetarian
                character.Personality.isVegetarian = true;
            }
            else if (scoreForBeingVegetarian == 1)
            {
                // 80% chance to be vegetarian
                character.Personality.isVegetarian = ToolBox.ProbabilityCheck(80, 100);
            }
            else if (scoreForBeingVegetarian == 0)
            {
                // Even chance
                character.Personality.isVegetarian = ToolBox.RandomBool();
            }
            else if (scoreForBeingVegetarian == -1)
            {
                // 20% chance to be vegetarian
                character.Personality.isVegetarian = ToolBox.ProbabilityCheck(20, 100);
            }
            else if (scoreForBeingVegetarian <= -2)
            {
                // Dead set not vegetarian
                character.Personality.isVegetarian = false;
            }
        }

        // Food scoring is arranged as:
        // 0 - red meat
        // 1 - white meat
        // 2 - fish
        // 3 - vegetarian

        if (character.Personality.isVegetarian)
        {
            // A vegetarian dislikes all three meats at -2 and likes vegetarian meals at +1.
            character.Personality.foodMeatScoring[0] = -2;
            character.Personality.foodMeatScoring[1] = -2;
            character.Personality.foodMeatScoring[2] = -2;
            character.Personality.foodMeatScoring[3] = +1;
        }
        else
        {
            // A meat eater gets one liked type, two neutral and one disliked, in a random order,
            // so any of the four types, vegetarian included, can be the favourite.
            int[] meatFavourability = new int[] { 1, 0, 0, -1 };
            ToolBox.Shuffle(meatFavourability);
            for (int i = 0; i < meatFavourability.Length; i++)
            {
                character.Personality.foodMeatScoring[i] = meatFavourability[i];
            }
        }

        // Food category scoring is arranged as:
        // 0 - plain
        // 1 - rich
        // 2 - saucy
        // 3 - spicy
        // 4 - weird
        // 5 - fried
        // 6 - dairy
        // 7 - wheat

        // Randomly distribute food category scores
        int[] categoryFavourability = new int[] { 2, 1, 0, 0, -1, -1, -2, -2 };
        // The values sum to zero, so every character has one strong like, one mild like, two
        // neutral, two mild dislikes and two strong dislikes, each landing on a random category.
        ToolBox.Shuffle(categoryFavourability);
        for (int i = 0; i < categoryFavourability.Length; i++)
        {
            character.Personality.foodCategoryScoring[i] = categoryFavourability[i];
        }
    }

    /// <summary>
    /// Returns the key of a random meal the character scores at zero or above, and that is
    /// vegetarian when vegetarianOnly is set. The method returns only from inside the loop, so it
    /// keeps trying until some country yields a match.
    /// </summary>
    public static string GetRandomMealForCharacter(Character character, bool vegetarianOnly)
    {
        while(true)
        {
            // Pick random country
            int countryNumber = UnityEngine.Random.Range(0, 15);
            // Random.Range with integers excludes the upper bound, so countryNumber runs from 0 to
            // 14, one value per country.
            string countrySpreadsheetKey = GetFoodCountrySpreadsheetByNumber(countryNumber);
            var foodTable = SpreadsheetDatabase.Instance.GetTable(countrySpreadsheetKey);

            // Each country gets up to 20 row draws; if all fail, row stays -1 and the outer loop
            // picks a new country.
            int row = -1;
            int attempts = 0;
            while(row < 0 && attempts < 20)
            {
                // Pick food out of this country
                row = UnityEngine.Random.Range(0, 20) + 1; // Assumes 20 rows

                // Check if this food is vegetarian
                if (vegetarianOnly && int.Parse(foodTable.arrayData[row][vegetarianColumn]) == 0)
                {
                    // A zero in the vegetarian column rejects the meal and counts as a failed
                    // attempt.
                    row = -1;
                    attempts++;
                }
                else
                {
                    // Check if this character hates this food
                    int foodScore = ScoreMealForCharacter(character, foodTable, foodTable.arrayData[row][0]);
                    // A negative score means the character dislikes the meal, so it is rejected
                    // the same way.
                    if (foodScore < 0)
                    {
                        row = -1;
                        attempts++;
                    }
                }
            }

            if (row > -1)
            {
                return foodTable.arrayData[row][0];
            }
        }
    }

    /// <summary>
    /// Finds the meal's table from its key and scores it; a null or empty key scores 0.
    /// </summary>
    public static int ScoreMealForCharacter(Character character, string foodKey)
    {
        if (!string.IsNullOrEmpty(foodKey))
        {
            // Drops the first character and the last two, so a 10-character key keeps characters 1
            // to 7 as the table name.
            string stringToSplit = foodKey.Substring(1, foodKey.Length - 3);
            if (ToolBox.StringCompare(stringToSplit, "SouthAfrican"))
            {
                // South African uses the wrong naming convention, catch it here
                stringToSplit = "South_African";
            }
            
            // The same table-name strings come from GetFoodCountrySpreadsheetByNumber, so both
            // paths must agree on spelling.
            var foodTable = SpreadsheetDatabase.Instance.GetTable(stringToSplit);
            return ScoreMealForCharacter(character, foodTable, foodKey);
        }

        return 0;
    }

    /// <summary>
    /// Adds the character's score for the meal's meat type and for each of its one or two
    /// categories, then clamps the total.
    /// </summary>
    public static int ScoreMealForCharacter(Character character, SpreadsheetTable foodTable, string foodKey)
    {
        var foodRow = reusableSpreadsheetRow;
        // Reset clears values left by the previous call before TryGetRowByKey fills the shared
        // row.
        foodRow.Reset();
        foodTable.TryGetRowByKey(foodKey, ref foodRow);
        var rowArray = foodRow.GetRowArrayData();

        int foodScore = 0;
        
        // Score the meat
        if (int.Parse(rowArray[redMeatColumn]) == 1)
        {
            // Only the first flagged column counts, checked in the order red meat, white meat,
            // fish, vegetarian; a meal with no flag gets no meat score.
            foodScore += character.Personality.foodMeatScoring[0];
        }
        else if (int.Parse(rowArray[whiteMeatColumn]) == 1)
        {
            foodScore += character.Personality.foodMeatScoring[1];
        }
        else if (int.Parse(rowArray[fishColumn]) == 1)
        {
            foodScore += character.Personality.foodMeatScoring[2];
        }
        else if (int.Parse(rowArray[vegetarianColumn]) == 1)
        {
            foodScore += character.Personality.foodMeatScoring[3];
        }

        // Score each food category in the meal
        FoodCategory category = GetFoodCategoryFromString(rowArray[categoryColumn]);
        // The enum's integer value is the index into foodCategoryScoring, so the enum order must
        // match the order set up in MakeFoodPreferences.
        foodScore += character.Personality.foodCategoryScoring[(int)category];

        // It's possible for meals to have two categories
        var secondCategory = rowArray[categoryColumn + 1];
        // An empty second category column adds nothing.
        if (!string.IsNullOrEmpty(secondCategory))
        {
            category = GetFoodCategoryFromString(rowArray[categoryColumn + 1]);
            foodScore += character.Personality.foodCategoryScoring[(int)category];
        }

        // For example a liked meat at +1, a +2 category and a +1 second category total 4, which is
        // returned as 2; the result always lies between -2 and 2.
        return Mathf.Clamp(foodScore, -2, 2);
    }

    /// <summary>
    /// Maps a category word to the enum; any word not listed becomes UnknownType.
    /// </summary>
    public static FoodCategory GetFoodCategoryFromString(string categoryStr)
    {
        if (ToolBox.StringCompare(categoryStr, "plain")) { return FoodCategory.Plain; }
        if (ToolBox.StringCompare(categoryStr, "rich")) { return FoodCategory.Rich; }
        if (ToolBox.StringCompare(categoryStr, "saucy")) { return FoodCategory.Saucy; }
        if (ToolBox.StringCompare(categoryStr, "spicy")) { return FoodCategory.Spicy; }
        if (ToolBox.StringCompare(categoryStr, "weird")) { return FoodCategory.Weird; }
        if (ToolBox.StringCompare(categoryStr, "fried")) { return FoodCategory.Fried; }
        if (ToolBox.StringCompare(categoryStr, "dairy")) { return FoodCategory.Dairy; }
        if (ToolBox.StringCompare(categoryStr, "wheat")) { return FoodCategory.Wheat; }

        return FoodCategory.UnknownType;
    }

    /// <summary>
    /// Picks a random country and then a row from 1 to 20, with no vegetarian or preference checks.
    /// </summary>
    public static string GetRandomFoodKey()
    {
        // Pick random country
        int countryNumber = UnityEngine.Random.Range(0, 15);
        string countrySpreadsheetKey = GetFoodCountrySpreadsheetByNumber(countryNumber);
        var foodTable = SpreadsheetDatabase.Instance.GetTable(countrySpreadsheetKey);

        // Pick food out of this country
        int row = UnityEngine.Random.Range(0, 20) + 1; // Assumes 20 rows

        // Column 0 of a meal row holds the meal key that the scoring methods look up.
        return foodTable.arrayData[row][0];
    }

    /// <summary>
    /// Checks are made in this order and the first substring found wins; a key matching none
    /// returns 0, the same as British.
    /// </summary>
    public static int GetFoodCountrySpreadsheetNumberFromMealKey(string foodKey)
    {
        if (foodKey.Contains("British")) return 0;
        if (foodKey.Contains("French")) return 1;
        if (foodKey.Contains("American")) return 2;
        if (foodKey.Contains("Italian")) return 3;
        if (foodKey.Contains("Chinese")) return 4;
        if (foodKey.Contains("Jamaican")) return 5;
        if (foodKey.Contains("Spanish")) return 6;
        if (foodKey.Contains("Indian")) return 7;
        if (foodKey.Contains("German")) return 8;
        if (foodKey.Contains("Japanese")) return 9;
        if (foodKey.Contains("Greek")) return 10;
        if (foodKey.Contains("Swedish")) return 11;
        if (foodKey.Contains("Australian")) return 12;
        // Meal keys are matched on "SouthAfrican", while the table name for number 13 is
        // "South_African".
        if (foodKey.Contains("SouthAfrican")) return 13;
        if (foodKey.Contains("Thai")) return 14;

        return 0;
    }

    public static string GetFoodCountryKeyFromMealKey(string foodKey)
    {
        // Goes from meal key to country number to text key, so an unmatched meal key gives the
        // first country's text key.
        return GetFoodCountryKeyByNumber(GetFoodCountrySpreadsheetNumberFromMealKey(foodKey));
    }

    public static string GetMeatText(FoodMeat foodMeat)
    {
        switch (foodMeat)
        {
            case FoodMeat.RedMeat: return GameText.GetString("#meatType01");
            case FoodMeat.WhiteMeat: return GameText.GetString("#meatType02");
            case FoodMeat.Fish: return GameText.GetString("#meatType03");
            case FoodMeat.Vegetarian: return GameText.GetString("#meatType04");
            case FoodMeat.Unknown: return GameText.GetString("#meatType05");
        }

        // Reached only for values outside the listed cases, and returned as is rather than through
        // GameText.
        return "Unknown meat";
    }

    public static string GetCategoryText(FoodCategory foodCategory)
    {
        switch (foodCategory)
        {
            case FoodCategory.Plain: return GameText.GetString("#foodCategory01");
            case FoodCategory.Rich: return GameText.GetString("#foodCategory02");
            case FoodCategory.Saucy: return GameText.GetString("#foodCategory03");
            case FoodCategory.Spicy: return GameText.GetString("#foodCategory04");
            case FoodCategory.Weird: return GameText.GetString("#foodCategory05");
            case FoodCategory.Fried: return GameText.GetString("#foodCategory06");
            case FoodCategory.Dairy: return GameText.GetString("#foodCategory07");
            case FoodCategory.Wheat: return GameText.GetString("#foodCategory08");
            case FoodCategory.UnknownType: return GameText.GetString("#foodCategory09");
            case FoodCategory.UnknownIngredient: return GameText.GetString("#foodCategory10");
        }

        return "Unknown food category";
    }

    public static string GetFoodCountryKeyByNumber(int countryNumber)
    {
        switch (countryNumber)
        {
            case 0: return "#foodCountry01"; // British
            case 1: return "#foodCountry02"; // French
            case 2: return "#foodCountry03"; // American
            case 3: return "#foodCountry04"; // Italian
            case 4: return "#foodCountry05"; // Chinese
            case 5: return "#foodCountry06"; // Jamaican
            case 6: return "#foodCountry07"; // Spanish
            case 7: return "#foodCountry08"; // Indian
            case 8: return "#foodCountry09"; // German
            case 9: return "#foodCountry10"; // Japanese
            case 10: return "#foodCountry11"; // Greek
            case 11: return "#foodCountry12"; // Swedish
            case 12: return "#foodCountry13"; // Australian
            case 13: return "#foodCountry14"; // South African
            case 14: return "#foodCountry15"; // Thai
        }

        // Numbers outside 0 to 14 fall back to the first country's text key.
        return "#foodCountry01";
    }

    public static string GetFoodCountrySpreadsheetByNumber(int countryNumber)
    {
        switch (countryNumber)
        {
            case 0: return "British"; // British
            case 1: return "French"; // French
            case 2: return "American"; // American
            case 3: return "Italian"; // Italian
            case 4: return "Chinese"; // Chinese
            case 5: return "Jamaican"; // Jamaican
            case 6: return "Spanish"; // Spanish
            case 7: return "Indian"; // Indian
            case 8: return "German"; // German
            case 9: return "Japanese"; // Japanese
            case 10: return "Greek"; // Greek
            case 11: return "Swedish"; // Swedish
            case 12: return "Australian"; // Australian
            case 13: return "South_African"; // South African
            case 14: return "Thai"; // Thai
        }

        // Numbers outside 0 to 14 fall back to the British table.
        return "British";
    }
}
