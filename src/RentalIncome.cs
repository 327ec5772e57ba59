/*
 * Records one rent collection, dated dateCollected, as a list of per-building incomes and sums
 * that list in several ways. A house stores the rent for its location's affluence plus a tip for
 * each resident based on their love-score level. Other buildings store a rent taken from their
 * location data. The totals exclude tips, which GetTipIncome reports per character.
 */
using System;
using System.Collections.Generic;
using FullSerializer;

public class RentalIncome
{
    [fsProperty]
    BetterList<BuildingIncome> incomeList = new BetterList<BuildingIncome>();

    public DateTime dateCollected;

    /// <summary>
    /// Returns the list as a new array, or an empty array when the list is null or empty.
    /// </summary>
    public BuildingIncome[] incomes
    {
        get { return  (incomeList != null && incomeList.size > 0) ? incomeList.ToArray() : new BuildingIncome[0]; }
       
    }

    public RentalIncome(DateTime dateTime)
    {
        this.dateCollected = dateTime;
        
    }

    /// <summary>
    /// Adds to the list of building incomes for tracking your income
    /// </summary>
    public void AddIncome(Building building, CharacterCouple couple)
    {
        // Rent is read from "#rentForHouseLevel" plus the location's affluence level, so level 2
        // reads "#rentForHouseLevel2". Each tip likewise uses "#rentTipForMoodLevel" plus that
        // character's love-score level.
        HouseIncome houseIncome = new HouseIncome();

        int affluenceLevel = LocationHelper.GetLocationAffluenceLevel(building.townKey);
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("rewards");
        int rent = Convert.ToInt32(table.GetValue("#rentForHouseLevel" + affluenceLevel, "Value"));
        houseIncome.buildingKey = building.townKey;
        houseIncome.character1ID = couple.character1.GetCharacterID();
        houseIncome.character2ID = couple.character2.GetCharacterID();
        houseIncome.rent = rent;

        int character1Tip = Convert.ToInt32(table.GetValue("#rentTipForMoodLevel" + (int)couple.character1.Relationships.GetLoveScoreLevel(), "Value"));
        int character2Tip = Convert.ToInt32(table.GetValue("#rentTipForMoodLevel" + (int)couple.character2.Relationships.GetLoveScoreLevel(), "Value"));

        houseIncome.character1Tip = character1Tip;
        houseIncome.character2Tip = character2Tip;

        incomeList.Add(houseIncome);
    }

    public void AddIncome(Building building)
    {
        BuildingIncome otherIncome = new BuildingIncome();
        otherIncome.buildingKey = building.townKey;
        int rent = LocationHelper.GetLocationRent(building.spreadsheetKey);
        otherIncome.rent = rent;
        // Buildings with zero rent are not recorded, so they never appear in incomes.
        if(otherIncome.rent != 0)
            incomeList.Add(otherIncome);
    }

    /// <summary>
    /// Sums GetRent across all records; house tips are not included.
    /// </summary>
    public int GetTotalIncome()
    {
        int total = 0;

        for (int i = 0; i < incomeList.size; i++)
        {
            BuildingIncome income = incomeList[i];
            total += income.GetRent();
        }

        return total;
    }

    public int GetPOIIncome()
    {
        int total = 0;

        for (int i = 0; i < incomeList.size; i++)
        {
            BuildingIncome income = incomeList[i];
            if (!(income is HouseIncome))
            {
                total += income.GetRent();
            }
        }

        return total;
    }

    public int GetHouseIncome()
    {
        int total = 0;

        for (int i = 0; i < incomeList.size; i++)
        {
            BuildingIncome income = incomeList[i];
            if (income is HouseIncome)
            {
                total += income.rent;
            }
        }

        return total;
    }

    /// <summary>
    /// Adds each house tip to the caller's dictionary, keyed by character ID, creating missing
    /// entries at zero. Existing values are added to, so a reused dictionary keeps accumulating
    /// across calls.
    /// </summary>
    public void GetTipIncome(Dictionary<int,int> tips)
    {
        for (int i = 0; i < incomeList.size; i++)
        {
            HouseIncome income = incomeList[i] as HouseIncome;

            if (income != null) {
                if(!tips.ContainsKey(income.character1ID))
                {
                    tips.Add(income.character1ID, 0);
                }
                tips[income.character1ID] += income.character1Tip;

                if (!tips.ContainsKey(income.character2ID))
                {
                    tips.Add(income.character2ID, 0);
                }
                tips[income.character2ID] += income.character2Tip;

            }
            
        }
    }

    public class BuildingIncome
    {
        public string buildingKey;
        public int rent;

        public virtual int GetRent()
        {
            return rent;
        }
    }

    public class HouseIncome : BuildingIncome
    {
        public int character1ID;
        public int character2ID;
        public int character1Tip;
        public int character2Tip;

        public HouseIncome()
        {

        }

        /// <summary>
        /// Returns only the base rent; tips are stored separately.
        /// </summary>
        public override int GetRent()
        {
            return base.GetRent();
        }
    }
}
