using UnityEngine;
using System;
using FullSerializer;

public class Player{

	#region IDs
    /// <summary>
    /// ID used to identify the user on the server.
    /// </summary>
	public string onlineID = string.Empty;
    #endregion

    #region Character things
    /// <summary>
    /// XP is reset when a new game plays (e.g when you get married all your levels and XP is reset to level1/0xp)
    /// i.e when the avatar changes
    /// </summary>
    public Character avatar;
    
    [fsProperty]
    private string customFirstName = string.Empty;
    [fsProperty]
    private string customLastName = string.Empty;

    /// <summary>
    /// A custom name takes priority; an empty custom name falls back to the avatar's name.
    /// </summary>
    public string firstName
    {
        get
        {
            if (!string.IsNullOrEmpty(customFirstName))
            {
                return customFirstName;
            }

            if (avatar == null)
            {
                return string.Empty;
            }
            return avatar.firstName;
        }
        set
        {
            customFirstName = value;
        }
    }

    public string lastName
    {
        get
        {
            if (!string.IsNullOrEmpty(customLastName)) 
            {
                return customLastName;
            }
            // Unlike firstName, this dereferences avatar when no custom last name is set, so
            // avatar must not be null.
            return avatar.lastName;
        }
        set
        {
            customLastName = value;
        }
    }

    /// <summary> Level 1-20.
    /// Internally, we only track the current level - but we will be adding
    /// new xp-levels as users get seasoned. 
    /// </summary>
    private int level = -1;
    public int xpTotal = 0;
    public int reputationTotal;
    public int gameCompletedCount = 0;

    public const int MAX_LEVEL = 20;
    public const int MAX_LOVE_JUICE = 9;
    #endregion

    #region Player profile
    public DateTime createdDateTime;
    #endregion

    #region Player tracking
    /// <summary>
    /// Stored as an int code rather than an enum; see the values listed at the end of the line.
    /// </summary>
    public int ratedGameStatus = 0; // 0 - not rated, 1 - click 5 star, 2 - don't support rate (do not show again)

    public bool onlineOptIn = false; // 0 - not connected, 1 - connected/sycning
    public bool onlineLinkAccount = false;

    public bool onlineShareUsageData = false;
    #endregion

    #region Sub Classes
    public Tutorial tutorial = new Tutorial();
	public Progression progression = new Progression();
	public Gifts gifts = new Gifts();
	public Achievements achievements= new Achievements();
	public MiniGameTracking miniGameTracking = new MiniGameTracking();
	public ProblemTracking problemTracking = new ProblemTracking();
	public WeeklyMissions weeklyMissions = new WeeklyMissions();
	#endregion

	#region Currency
    public uint coins;
    public int loveJuiceCount = 0;
    #endregion

    #region Methods
    public Player()
	{
		reputationTotal = 41; //The player always starts on Undiscovered
		tutorial.Setup();
		progression.notificationsRequired.LevelUnlocked (1);
	}

    /// <summary>
    /// level is private and not marked fsProperty, so it starts at -1 after load and is rebuilt
    /// from xpTotal on first use.
    /// </summary>
    public bool UpdateXP(int amount)
    {
        if (level == -1)
        {
            level = GetCurrentLevelFromXP(xpTotal);
        }

        xpTotal += amount;

        int nextLevelXP = GetLevelXP(level + 1);
        bool levelUp = false;

        // The loop allows several level-ups from one gain. GetLevelXP(21) returns int.MaxValue,
        // which also stops it at MAX_LEVEL.
        while (xpTotal >= nextLevelXP && level < MAX_LEVEL)
        {
            level++;
            nextLevelXP = GetLevelXP(level + 1);
            levelUp = true;
        }

        return levelUp;
    }

    public void UpdateReputation(int amount)
    {        
        // Reputation is always kept within 0..100, whatever amount is passed.
        this.reputationTotal = Mathf.Clamp(reputationTotal + amount, 0, 100); // Clamp it between 0 and 100        
    }

    public int GetReputationLevelFromTotal(int repTotal)
    {
        if (repTotal < 20) // 1-19 Undiscovered
        {
            return 1;
        }
        
        if (repTotal < 40) // 20-39 Friendly
        {
            return 2;
        }
        
        if (repTotal < 60) // 40-59 Witty
        {
            return 3;
        }
        
        if (repTotal < 80) // 60-79 Popular
        {
            return 4;
        }
        
        if (repTotal <= 100) // 80-100 Superstar
        {
            return 5;
        }
        
        //over 100 means you are a superstar        
        if (repTotal > 100)
        {
            return 5;
        }
        
        return 1;
    }

    /// <summary>
    /// Returns the level adding game complete clears to the level count.
    /// Used for upsell and problems levels checks.
    /// </summary>
    /// <returns>The level.</returns>
    public int GetLevel()
    {
        // Example: display level 5 after 2 completed games gives 5 + 20 * 2 = 45.
        return GetDisplayLevel() + (MAX_LEVEL * gameCompletedCount);
    }

    /// <summary>
    /// Returns the user facing level, called level in the UI. 1-20.
    /// </summary>
    /// <returns>The display level.</returns>
    public int GetDisplayLevel()
    {
        if (level == -1)
        {
            level = GetCurrentLevelFromXP(xpTotal);
        }

        return level;
    }


    public int GetCurrentLevelFromXP(int xpTotal)
    {        
        SpreadsheetTable levelThresholdTable = SpreadsheetDatabase.Instance.GetTable("level_thresholds");
        // Row index equals level, row 0 is the header, and column 3 holds the XP threshold. XP at
        // or past the last compared threshold returns MAX_LEVEL.
        for (int i = 1; i < levelThresholdTable.arrayData.Length - 1; i++) // -1 to skip level 20
        {
            int xpThreshold = System.Int32.Parse(levelThresholdTable.arrayData[i][3]);
            int nextxpThreshold = System.Int32.Parse(levelThresholdTable.arrayData[i + 1][3]);
            if (xpTotal >= xpThreshold && xpTotal < nextxpThreshold)
            {
                return i;
            }
        }

        return MAX_LEVEL;
    }


    public int GetLevelXP(int level)
    {
        if (level <= MAX_LEVEL)
        {
            SpreadsheetTable levelThresholdTable = SpreadsheetDatabase.Instance.GetTable("level_thresholds");
            return System.Int32.Parse(levelThresholdTable.arrayData[level][3]);
        }

        return int.MaxValue;
    }

    // Coins handling
    public bool HasEnoughCoins(uint amount)
    {
        return (int)coins - (long)amount >= 0;
    }

    public void RemoveCoins(uint amount)
    {
        // The subtraction is done in long, so an overdraw sets coins to zero instead of wrapping
        // around.
        if ((long)coins - (long)amount < 0)
        {
            coins = 0;
        }
        else
        {
            coins = coins - amount;
        }
    }

    public void AddCoins(int amount)
    {
        // Mathf.Sign returns 1 for zero, so adding 0 adds nothing and logs no error. Only negative
        // amounts log the error.
        if (Mathf.Sign(amount) > 0)
        {
            this.coins += (uint)amount;
        }
        else
        {
            Debug.LogError("Attempting to add a negative amount of coins to the player coins total");
        }
    }

    public void AddCoins(uint amount)
    {
        if (Mathf.Sign(amount) > 0)
        {
            this.coins += amount;
        }
        else
        {
            Debug.LogError("Attempting to add a negative amount of coins to the player coins total");
        }
    }

    public void GameCompleted()
    {
        gameCompletedCount++;

        //Upsell no longer needs to happen - reset xp and level as they start again
        xpTotal = 0;
        // The level is set directly rather than recomputed, so it stays in step with the zeroed
        // xpTotal.
        level = 1;
    }

    public bool HasCustomName()
    {
        // This checks only the custom names, not the avatar fallback, so an avatar name alone
        // does not make it true.
        return !string.IsNullOrEmpty(customFirstName) || !string.IsNullOrEmpty(customLastName);
    }

    public string GetDisplayName()
    {
        if (!HasCustomName())
        {
            return avatar.GetDisplayName();
        }
        else
        {
            if (string.IsNullOrEmpty(lastName))
            {
                return firstName;
            }
            else if (string.IsNullOrEmpty(firstName))
            {
                return lastName;
            }

            return string.Format("{0} {1}", firstName, lastName);
        }
    }

    // Initilise all references that are not serialised
    public void Init(GameState gameState)
    {
        // Must run after deserialisation, because these references are not saved.
        progression.Init();
        achievements.Init(gameState.stats);
        weeklyMissions.Init(gameState);
    }
    #endregion
}
