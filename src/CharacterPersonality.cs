/// <summary>
/// Serializable store of a character's personality and of which parts of it are known. It holds
/// three hobbies and three guilty pleasures, five yes/no personality axes, habits and preferences,
/// and the per-character reveal flags set by the reveal helper. personalityRevealed follows the
/// slot order of GetIndexForPersonalityInformation, and guiltyPleasureRevealed follows the three
/// guilty-pleasure slots.
/// </summary>
[System.Serializable]
public class CharacterPersonality
{
    public string[] hobbies = new string[3];
    public string[] guiltyPleasures = new string[3];

    public bool pActive;
    public bool pControl;
    public bool pIntro;
    public bool pOld;
    public bool pRom;

    public string goodHabit;
    public string badHabit;

    public bool goodHabitRevealed;
    public bool badHabitRevealed;

    public float habitControl = 100;

    public int hairColourPreference = 1;
    public int eyeColourPreference = 1;
    public bool isVegetarian;

    public bool horoscopeBelief;
    public bool horoscopeBeliefRevealed;

    public bool[] personalityRevealed = new bool[5];
    public bool[] guiltyPleasureRevealed = new bool[3];

    public bool outerTypeRevealed;
    public bool hasRevealedInnerTypeToPlayer;

    /// <summary>
    /// True only once the player flag and all three guilty-pleasure flags are set; RevealInnerType
    /// sets exactly these.
    /// </summary>
    public bool hasRevealedInnerType
    {
        get { return this.hasRevealedInnerTypeToPlayer
                && this.guiltyPleasureRevealed[0] && this.guiltyPleasureRevealed[1] && this.guiltyPleasureRevealed[2]; }
    }

    
    /// <summary>
    /// habitControl starts at 100, and the bad habit applies only once it drops below zero.
    /// </summary>
    public bool useBadHabit
    {
        get { return this.habitControl < 0; }
    }
    public int favouriteColorIndex = 1;
    /// <summary>
    /// fsIgnore keeps FullSerializer from saving this colour.
    /// </summary>
    [FullSerializer.fsIgnore]
    public UnityEngine.Color favouriteColor = UnityEngine.Color.white;

    public int[] foodCategoryScoring = new int[8];
    public int[] foodMeatScoring = new int[4];

    public void RevealAll()
    {
        for (int i = 0; i < this.personalityRevealed.Length; i++)
        {
            this.personalityRevealed[i] = true;
        }

        for (int i = 0; i < this.guiltyPleasureRevealed.Length; i++)
        {
            this.guiltyPleasureRevealed[i] = true;
        }

        this.goodHabitRevealed = true;
        this.badHabitRevealed = true;
        this.hasRevealedInnerTypeToPlayer = true;
        this.outerTypeRevealed = true;
        this.horoscopeBeliefRevealed = true;
    }

    /// <summary>
    /// True only when all five axis flags are set.
    /// </summary>
    public bool IsPersonalityRevealed()
    {
        for (int i = 0; i < this.personalityRevealed.Length; i++)
        {
            if(!this.personalityRevealed[i])
            {
                return false;
            }
        }

        return true;
    }

    public void RevealInnerType()
    {
        this.hasRevealedInnerTypeToPlayer = true;
        this.guiltyPleasureRevealed[0] = true;
        this.guiltyPleasureRevealed[1] = true;
        this.guiltyPleasureRevealed[2] = true;
    }
}
