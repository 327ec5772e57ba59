/*
 * Holds the player's unlock state and applies the unlocks defined in the "progression" table.
 * Unlock points arrive as level numbers through PlayerReachedNewLevel or as named events such as
 * "firstCoupleCompleted". ApplyUnlocks selects the matching rows, and ApplyUnlock changes fields
 * according to each row's type. Unlocking a stereotype also opens the places listed for it in
 * "poi_unlocks". Newly unlocked items are queued in notificationsRequired.
 */
using FullSerializer;
using UnityEngine;

public class Progression
{
    public int maxUnlockableStereoTypes;    //how many stereotypes the player can have at any point
    public int maxCouples = 1;  //the maximum number of couples the player is allowed to manage, default is 1
    public int currentMapLevel = 1;
    public int maxMapLevel = 1;
    public int loveJuiceLevel;
    public bool hasCompletedInitialSetup;
    public bool hasUnlockedBlackbook;
    public bool hasGiftShop;
    public bool hasUnlockedMoodFilters;
    public bool hasUnlockedJobFilters;
    public bool hadFirstAffair;

    public bool[] salonUnlocks = new bool[4];
    public bool kittyFeedUnlocked;
    public bool kittyBoxUnlocked;
    public bool shopUnlocked;
    public bool inviteUnlocked;
    public bool weeklyMissionsUnlocked;

    
    public BetterList<StereoType> unlockedSterotypes = new BetterList<StereoType>();
    public ProgressionNotifications notificationsRequired = new ProgressionNotifications();

    public BetterList<string> unlocked = new BetterList<string>();
    public BetterList<string> unlockedPOIs = new BetterList<string>();
   

    /// <summary>
    /// Scratch row shared by ApplyUnlocks, ApplyUnlock and GetUnlockPoint; each lookup overwrites
    /// it.
    /// </summary>
    SpreadsheetTableRow reusableRow = new SpreadsheetTableRow();
    private SpreadsheetTable table;
    /// <summary>
    /// Loaded once on first access and cached; POIUnlockTable below works the same way.
    /// </summary>
    public SpreadsheetTable Table {
        get {
            if (table == null)
            {
                table = SpreadsheetDatabase.Instance.GetTable("progression");
            }
            return table;
        }
    }
    private SpreadsheetTable poiUnlockTable;
    public SpreadsheetTable POIUnlockTable
    {
        get
        {
            if (poiUnlockTable == null)
            {
                poiUnlockTable = SpreadsheetDatabase.Instance.GetTable("poi_unlocks");
            }
            return poiUnlockTable;
        }
    }

    public Progression()
    {
       
    }

    /// <summary>
    /// Starts a new profile with all four salon unlocks off and "poi tier 1" already unlocked.
    /// </summary>
    public void Init()
    {
        salonUnlocks[0] = false;
        salonUnlocks[1] = false;
        salonUnlocks[2] = false;
        salonUnlocks[3] = false;
        unlocked.Add("poi tier 1");
    }

    public bool IsStereotypeUnlocked(StereoType stereotype)
    {
        return unlockedSterotypes.Contains(stereotype);
    }

    /// <summary>
    /// Each stereotype is processed only once. Row 0 of "poi_unlocks" is skipped. For each later
    /// row, column 0 is the place key and column (int)stereoType + 2 holds its tier count for this
    /// stereotype, so stereotype value 1 reads column 3. A positive count unlocks the place and
    /// queues a Places shop notification. int.Parse throws on an empty or non-numeric cell.
    /// </summary>
    public void StereotypeUnlocked(StereoType stereoType )
    {
        if (!unlockedSterotypes.Contains(stereoType))
        {
            unlockedSterotypes.Add(stereoType);
            for (int i = 1; i < POIUnlockTable.arrayData.Length; i++)
            {
                int tierCount = int.Parse(POIUnlockTable.arrayData[i][(int)stereoType + 2]);

                if(tierCount > 0 && !unlockedPOIs.Contains(POIUnlockTable.arrayData[i][0]))
                {
                    unlockedPOIs.Add(POIUnlockTable.arrayData[i][0]);
                    notificationsRequired.newShopUnlockList.Add(new ShopUnlockData(POIUnlockTable.arrayData[i][0], ShopUnlockData.Category.Places));
                }

            }
        }
    }

    /// <summary>
    /// The debug unlock-everything flag makes every key report as unlocked.
    /// </summary>
    public bool IsUnlocked(string key)
    {
        return unlocked.Contains(key) || GameDebug.unlockEverything;
    }

    /// <summary>
    /// Any key containing "house" counts as unlocked without being listed.
    /// </summary>
    public bool IsBuildingUnlocked(string key)
    {
        return unlockedPOIs.Contains(key) || GameDebug.unlockEverything || key.Contains("house");
    }

    /// <summary>
    /// Scans every data row of the progression table, whose columns are 0 key, 1 point, 2 type, 3
    /// value and 9 special override. A row with a non-empty override fires when both points parse
    /// as non-negative integers and unlockPoint is at least the row's point. Reaching level 6
    /// applies an override row for level 4, and applies it again at every later level. Other rows,
    /// and override rows that did not fire, need an exact match on the point.
    /// </summary>
    void ApplyUnlocks(string unlockPoint)
    {
        for (int i = 1; i < Table.arrayData.Length; i++)
        {
            if (Table.TryGetRowByIndex(i, ref reusableRow))
            {
                bool hasOverridden = false;
                string point = reusableRow.GetValueFromColumnIndex(1);
                string type = reusableRow.GetValueFromColumnIndex(2);
                string value = reusableRow.GetValueFromColumnIndex(3);
                string overrideSpecial = reusableRow.GetValueFromColumnIndex(9);
                bool hasSpecialOverride = !string.IsNullOrEmpty(overrideSpecial);

                if (hasSpecialOverride)
                {
                    int unlockValue = -1;
                    int unlockPointNum = -1;
                    if (!int.TryParse(unlockPoint, out unlockValue)) unlockValue = -1;
                    if (!int.TryParse(point, out unlockPointNum)) unlockPointNum = -1;

                    if (unlockValue >= 0 && unlockPointNum >= 0)
                    {
                        if (unlockValue >= unlockPointNum)
                        {
                            // ApplyUnlock can refill reusableRow, so nothing later in this
                            // iteration reads the row; the next iteration refills it by index.
                            hasOverridden = true;
                            // do unlocking
                            ApplyUnlock(reusableRow.GetValueFromColumnIndex(0), type, value);
                        }
                    }
                }

                if (!hasOverridden)
                {
                    if (ToolBox.StringCompare(unlockPoint, point))
                    {
                        // do unlocking
                        ApplyUnlock(reusableRow.GetValueFromColumnIndex(0), type, value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies one row according to its type. maxMapLevel, loveJuiceLevel and newly added
    /// "unlocked" values also queue the row key in newUnlockList. Unknown types only log an error.
    /// int.Parse and bool.Parse throw on malformed values.
    /// </summary>
    void ApplyUnlock(string unlockKey, string unlockType, string unlockValue)
    {
        bool shouldAddToKeyList = false;

        if (ToolBox.StringCompare(unlockType, "maxUnlockableTypes"))
        {
            maxUnlockableStereoTypes = int.Parse(unlockValue);
        }
        else if (ToolBox.StringCompare(unlockType, "maxCouples"))
        {
            maxCouples = int.Parse(unlockValue);
            notificationsRequired.maxCouplesIncreased = true; 
        }
        else if (ToolBox.StringCompare(unlockType, "maxMapLevel"))
        {
            shouldAddToKeyList = true;
            maxMapLevel = int.Parse(unlockValue);
            notificationsRequired.newShopUnlockList.Add(new ShopUnlockData(unlockKey, ShopUnlockData.Category.Utilities));
        }
        else if (ToolBox.StringCompare(unlockType, "blackBookUnlocked"))
        {
            hasUnlockedBlackbook = bool.Parse(unlockValue);
        }
        else if (ToolBox.StringCompare(unlockType, "lovePotionUnlocked"))
        {
            notificationsRequired.lovePotionUnlocked = bool.Parse(unlockValue);
        }
        else if (ToolBox.StringCompare(unlockType, "loveJuiceLevel"))
        {
            shouldAddToKeyList = true;
            loveJuiceLevel = int.Parse(unlockValue);
        }
        else if (ToolBox.StringCompare(unlockType, "unlocked"))
        {
           
            // A value that is already present is ignored entirely, so applying the same row again
            // queues no second notification.
            if (!unlocked.Contains(unlockValue))
            {
                unlocked.Add(unlockValue);
                shouldAddToKeyList = true;
                // Looks the row up again by key to read its category. "house" queues the building
                // key from column 5, "utility" queues the row key itself, and other categories
                // queue no shop notification.
                if(Table.TryGetRowByKey(unlockKey, ref reusableRow))
                {
                    string category = reusableRow.GetValueFromColumnIndex(4);
                    if(ToolBox.StringCompare(category, "house"))
                    {
                        string buildingKey = reusableRow.GetValueFromColumnIndex(5);
                        notificationsRequired.newShopUnlockList.Add(new ShopUnlockData(buildingKey, ShopUnlockData.Category.Houses));
                    }
                    else if(ToolBox.StringCompare(category, "utility"))
                    {
                        notificationsRequired.newShopUnlockList.Add(new ShopUnlockData(unlockKey, ShopUnlockData.Category.Utilities));
                    }
                }

            }
        }
        else
        {
            Debug.LogError("Unable to apply unlock (" + unlockKey + ") due to unrecognised key.");
        }

        if (shouldAddToKeyList)
        {
            notificationsRequired.newUnlockList.Add(unlockKey);
        }


    }
    

    /// <summary>
    /// Applies "firstCoupleCompleted" when character1's partner relationship has reached the
    /// Partner level, and skips it once hasUnlockedBlackbook is set.
    /// </summary>
    public void CoupleLevelledUp(GameState gameState, CharacterCouple couple)
    {
        if (couple.character1.Relationships.PartnerRelationship.level == (int)RelationshipLevel.Partner)
        {
            // the first couple have completed!
            if(!hasUnlockedBlackbook)
                ApplyUnlocks("firstCoupleCompleted");
        }
    }

    /// <summary>
    /// Returns the point of the first row whose type matches and whose value contains unlockValue
    /// as a substring, so "3" would also match a value of "13". Returns null when no row matches.
    /// </summary>
    public string GetUnlockPoint(string unlockType, string unlockValue)
    {
        for (int i = 1; i < Table.arrayData.Length; i++)
        {
            if (Table.TryGetRowByIndex(i, ref reusableRow) && ToolBox.StringCompare(reusableRow.GetValueFromColumnIndex(2), unlockType) && reusableRow.GetValueFromColumnIndex(3).Contains(unlockValue))
            {
                return reusableRow.GetValueFromColumnIndex(1);
            }
        }
        return null;
    }

    /// <summary>
    /// The level number becomes the string point, so level 4 becomes "4", which ApplyUnlocks
    /// compares with the point column.
    /// </summary>
    public void PlayerReachedNewLevel(GameState gameState, int level)
    {
        ApplyUnlocks(level.ToString());
    }

    /// <summary>
    /// Pending notifications produced by unlocks; this class adds entries but never removes them.
    /// </summary>
    public class ProgressionNotifications
    {
        public bool blackBookUnlocked;
        public bool maxCouplesIncreased;
        public BetterList<int> levelsUnlocked = new BetterList<int>();
        public BetterList<ShopUnlockData> newShopUnlockList = new BetterList<ShopUnlockData>();
        public BetterList<string> newUnlockList = new BetterList<string>();
        public bool lovePotionUnlocked = false;
        public bool endGame = false;
        public bool newGamePlus = false;

        /// <summary>
        /// Records each level only once.
        /// </summary>
        public void LevelUnlocked(int level)
        {
            if (!levelsUnlocked.Contains(level))
            {
                levelsUnlocked.Add(level);
            }
        }
    }
    /// <summary>
    /// An unlock shown in the shop: the key of the house, place or utility, and the shop section it
    /// belongs to.
    /// </summary>
    public class ShopUnlockData
    {
        public ShopUnlockData(string key, Category category)
        {
            this.key = key;
            this.category = category;
        }

        public string key;
        public Category category;
        public enum Category
            {
            Houses,
            Places,
            Utilities
        }
    }
}
