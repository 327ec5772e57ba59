/// <summary>
/// Probabilities for things that can be randomly changed
/// </summary>
public static class Probabilities
{
    private static SpreadsheetTable probabilitiesTable;

    public static SpreadsheetTable ProbabilitiesTable
    {
        get
        {
            // The table is fetched again whenever the cached copy is missing or invalid.
            if (probabilitiesTable == null || !probabilitiesTable.IsValid())
            {
                probabilitiesTable = SpreadsheetDatabase.Instance.GetTable("probabilities");
            }
            return probabilitiesTable;
        }
    }

    /// <summary>
    /// Have a common gift be generated from the POI
    /// </summary>
    public static int POICommonGiftChance()
    {
        return GetIntProbability(1);
    }

    /// <summary>
    /// Have a uncommon gift be generated from the POI
    /// </summary>
    public static int POIUncommonGiftChance()
    {
        return GetIntProbability(2);
    }

    /// <summary>
    /// Have a rare gift be generated from the POI
    /// </summary>
    public static int POIRareGiftChance()
    {
        return GetIntProbability(3);
    }

    /// <summary>
    /// Match the new partner by combination rather than highest score
    /// Higher values from the POI give poor results - set at 10% for launch.
    /// </summary>
    public static bool NewCoupleMatchType()
    {
        return CheckProbability(4);
    }

    public static bool CreateGayCouple()
    {
        return CheckProbability(5);
    }

    public static bool CreateBisexualCharacter()
    {
        return CheckProbability(6);
    }

    public static bool CreateBisexualPartnerForBisexualCharacter()
    {
        return CheckProbability(7);
    }

    public static bool DoNonsensePost()
    {
        return CheckProbability(9);
    }

    public static bool HaveInterestingMealSolo()
    {
        return CheckProbability(10);
    }

    public static bool ScoreWorkdayStrongly()
    {
        return CheckProbability(12);
    }

    private static bool CheckProbability(int row)
    {
        int probability = GetIntProbability(row);

        // Table values are percentages, checked against a total of 100.
        return ToolBox.ProbabilityCheck(probability, 100);
    }

    private static int GetIntProbability(int row)
    {
        // If the table is invalid, the chance is 0 rather than an exception.
        if (!ProbabilitiesTable.IsValid())
        {
            return 0;
        }
        // The row number selects the event, and column 0 holds its integer chance. A non-integer
        // cell makes int.Parse throw.
        int probability = int.Parse(ProbabilitiesTable.arrayData[row][0]);
        return probability;
    }
}
