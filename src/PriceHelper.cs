using System.Collections.Generic;
using UnityEngine;

public static class PriceHelper
{
    public static readonly string COST_SUFFIX_STR = "_cost";

    public static bool isEverythingFree = false;

    private static SpreadsheetTable pricesTable;

    // Store all the costs from the Houses
    private static Dictionary<string, uint> priceDict = new Dictionary<string, uint>();

    private static bool initialised = false;

    // Get the price for a key its in the format of string_coins
    public static uint GetPrice(string key)
    {
        // Debug flag to easily stop charging the player, should be false as default
        if (isEverythingFree == true)
        {
            return 0;
        }

        // Return the value if its in the dictionary
        if (priceDict.ContainsKey(key) == true)
        {
            return priceDict[key];
        }

        SpreadsheetTableRow priceRow = pricesTable.GetRowByKey(key);
        uint priceValue;

        // Convert the string cost amount to a uint and return it
        if (priceRow != null && uint.TryParse(priceRow.GetValueFromColumnIndex(1), out priceValue))
        {
            return priceValue;
        }

        Debug.LogWarning("Price does not exist or is in the wrong format for " + key);

        return 0;
    }

    // Cache the values from the spreadsheet for efficiency
    // Unfortunately we cannot cache the whole spreadsheet as we need to use
    // different rows between the two sheets
    public static void Init()
    {
        if (initialised == false)
        {
            pricesTable = SpreadsheetDatabase.Instance.GetTable("prices");

            SpreadsheetTable houseTable = SpreadsheetDatabase.Instance.GetTable("houses");
            int costPriceColumnIndex = houseTable.GetColumnIndexByName("Cost");

            // Store all the housing costs
            // NB, we ignore the first row as that is the headder row
            for (int houseRow = 1; houseRow < houseTable.arrayData.Length; houseRow++)
            {
                // Use the building key as the lookup
                string buildingKey = houseTable.arrayData[houseRow][0] + COST_SUFFIX_STR;
                // Dictionary.Add throws on a duplicate building key, and UInt32.Parse throws on an
                // empty or non-numeric cost.
                priceDict.Add(buildingKey, System.UInt32.Parse(houseTable.arrayData[houseRow][costPriceColumnIndex]));
            }


            SpreadsheetTable placeTable = SpreadsheetDatabase.Instance.GetTable("places");
            costPriceColumnIndex = placeTable.GetColumnIndexByName("Cost");
            int rentPriceColumnIndex = placeTable.GetColumnIndexByName("Rent");

            // Store all the place costs and rents
            // NB, we ignore the first row as that is the header row
            for (int placeRow = 1; placeRow < placeTable.arrayData.Length; placeRow++)
            {
                // Not all places have costs if not they cannot be bought so ignore them
                string costRowValue = placeTable.arrayData[placeRow][costPriceColumnIndex];
                // Places with an empty cost cannot be bought and get neither entry. Any place with
                // a cost must also have a parsable rent.
                if (!string.IsNullOrEmpty(costRowValue))
                {
                    // Use the building key as the lookup
                    string buildingKey = placeTable.arrayData[placeRow][0] + COST_SUFFIX_STR;
                    priceDict.Add(buildingKey, System.UInt32.Parse(costRowValue));

                    string rentRowValue = placeTable.arrayData[placeRow][rentPriceColumnIndex];
                    string rentKey = placeTable.arrayData[placeRow][0] + "_rent";
                    priceDict.Add(rentKey, System.UInt32.Parse(rentRowValue));
                }
            }

            // Set only after both tables load successfully, so an exception here leaves Init
            // retryable but priceDict partly filled.
            initialised = true;
        }
    }
}
