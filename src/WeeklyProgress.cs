/*
 * Records one week's relationship and problem events as character ids with affluence, either
 * singly or in pairs, together with the rental income records. Reset empties every list for a new
 * week. The rent and tip methods add up the RentalIncome entries, giving zero or an empty
 * dictionary when there are none.
 */
using System.Collections.Generic;

/// <summary>
/// Holds a character id and an affluence value; both default to 0 when the parameterless
/// constructor is used.
/// </summary>
public class WeeklyProgressCharacter
{
    public int id = 0;
    public int affluence = 0;

    public WeeklyProgressCharacter() { }
    public WeeklyProgressCharacter(int id, int affluence)
    {
        this.id = id;
        this.affluence = affluence;
    }
}

public class WeeklyProgressCharacterPair
{
    /// <summary>
    /// Both sides are created up front, so even a pair built without arguments holds two zeroed
    /// characters rather than nulls.
    /// </summary>
    public WeeklyProgressCharacter character1 = new WeeklyProgressCharacter();
    public WeeklyProgressCharacter character2 = new WeeklyProgressCharacter();

    public WeeklyProgressCharacterPair() { }

    public WeeklyProgressCharacterPair(int id1, int affluence1, int id2, int affluence2)
    {
        character1.id = id1;
        character1.affluence = affluence1;

        character2.id = id2;
        character2.affluence = affluence2;
    }
}

public class WeeklyProgress
{
    public BetterList<WeeklyProgressCharacterPair> partnerEngagements = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnerMarriages = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnersFullyLevelled = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnersBrokeUp = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnersSavedRelationship = new BetterList<WeeklyProgressCharacterPair>();

    public BetterList<WeeklyProgressCharacterPair> partnersFailedEngagements = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnersFailedMarriage = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> partnersFailedFullyLevelled = new BetterList<WeeklyProgressCharacterPair>();

    public BetterList<WeeklyProgressCharacterPair> friendsMade = new BetterList<WeeklyProgressCharacterPair>();

    /// <summary>
    /// Events that involve a single character use WeeklyProgressCharacter instead of a pair.
    /// </summary>
    public BetterList<WeeklyProgressCharacter> comingOut = new BetterList<WeeklyProgressCharacter>();

    public BetterList<WeeklyProgressCharacterPair> enemiesMade = new BetterList<WeeklyProgressCharacterPair>();
    public BetterList<WeeklyProgressCharacterPair> enemiesBecameFriends = new BetterList<WeeklyProgressCharacterPair>();

    public BetterList<WeeklyProgressCharacter> problemsSolved = new BetterList<WeeklyProgressCharacter>();
    public BetterList<WeeklyProgressCharacter> problemsInaction = new BetterList<WeeklyProgressCharacter>();
    public BetterList<WeeklyProgressCharacter> problemsReoccured = new BetterList<WeeklyProgressCharacter>();

    public BetterList<RentalIncome> rentalIncomes = new BetterList<RentalIncome>();

    public WeeklyProgress()
    {
    }

    /// <summary>
    /// Clears every list field declared above, so any new list added to this class also needs
    /// clearing here.
    /// </summary>
    public void Reset()
    {
        partnerEngagements.Clear();
        partnerMarriages.Clear();
        partnersFullyLevelled.Clear();
        partnersBrokeUp.Clear();
        partnersSavedRelationship.Clear();
        
        partnersFailedEngagements.Clear();
        partnersFailedMarriage.Clear();
        partnersFailedFullyLevelled.Clear();
        
        friendsMade.Clear();
        
        comingOut.Clear();
        
        enemiesMade.Clear();
        enemiesBecameFriends.Clear();
        
        problemsSolved.Clear();
        problemsInaction.Clear();
        problemsReoccured.Clear();

        rentalIncomes.Clear();
    }

    /// <summary>
    /// Sums GetPOIIncome over every rental record; with no records the result is 0.
    /// </summary>
    public int GetPOIRent()
    {
        int rent = 0;

        for (int i = 0; i < rentalIncomes.size; ++i)
        {
            RentalIncome income = rentalIncomes[i];
            rent += income.GetPOIIncome();
        }

        return rent;
    }

    /// <summary>
    /// Sums GetHouseIncome over every rental record in the same way.
    /// </summary>
    public int GetHousesRent()
    {
        int rent = 0;

        for (int i = 0; i < rentalIncomes.size; ++i)
        {
            RentalIncome income = rentalIncomes[i];
            rent += income.GetHouseIncome();
        }

        return rent;
    }

    /// <summary>
    /// Builds a new dictionary on each call, and every rental record adds its tips into that shared
    /// dictionary through GetTipIncome. With no records, the dictionary comes back empty.
    /// </summary>
    public Dictionary<int, int> GetTips()
    {
        Dictionary<int, int> tips = new Dictionary<int, int>();

        for (int i = 0; i < rentalIncomes.size; ++i)
        {
            RentalIncome income = rentalIncomes[i];
            income.GetTipIncome(tips);
        }

        return tips;
    }
}
