using System;
using UnityEngine;

/// <summary>
/// A person of the town: who they are (ids, name, gender, sexuality, outer and inner type,
/// birthday, voice) and the parts that hold the rest. The id comes from the game world's
/// GenerateID, so it is unique in a game and saved with it; a character made without a game world
/// keeps id 0 until NewCharacterID. The parts are made by Create, NewRandomCharacter,
/// NewSpecificCharacter or the Add...Data methods; a character read from online data has only the
/// parts that data held.
/// </summary>
public class Character
{
    [FullSerializer.fsProperty]
    private int id;
    [FullSerializer.fsProperty]
    private int databaseId = -1;

    public CharacterType characterType;

    public string firstName;
    public string lastName;

    public int genderNumber;
    public int sexualityNumber;
    public int outerTypeNumber;
    public int innerTypeNumber;

    public int birthdayDay;
    public int birthdayMonth;
    public int horoscopeNumber;

    public int speechVoice;
    public float speechPitch = 1f;

    [FullSerializer.fsProperty]
    private CharacterAppearances appearances;
    [FullSerializer.fsProperty]
    private CharacterPersonality personality;
    [FullSerializer.fsProperty]
    private CharacterRelationships relationships;
    [FullSerializer.fsProperty]
    private CharacterOccupation occupation;
    [FullSerializer.fsProperty]
    private CharacterGameState state;
    [FullSerializer.fsProperty]
    private CharacterHistory history;

    /// <summary>
    /// Made by the schedule planner the first time it plans for the character.
    /// </summary>
    public Schedule schedule;

    public Character()
    {
    }

    public static Character Create()
    {
        Character c = new Character();

        // Without a game world the id stays 0, which SetupCoupleForMoveIn replaces later.
        if (GameWorld.GameState != null)
        {
            c.id = GameWorld.GameState.GenerateID();
        }

        c.AddAppearanceData();
        c.AddPersonalityData();
        c.AddRelationshipsData();
        c.AddOccupationData();
        c.AddGameStateData();

        return c;
    }

    /// <summary>
    /// The look being worn, or null while no look of the current name exists.
    /// </summary>
    public CharacterAppearance Appearance
    {
        get
        {
            if (appearances == null)
            {
                return null;
            }

            return appearances.GetAppearance(appearances.CurrentName);
        }
    }

    public CharacterAppearances Appearances
    {
        get { return appearances; }
    }

    public CharacterPersonality Personality
    {
        get { return personality; }
    }

    public CharacterRelationships Relationships
    {
        get { return relationships; }
    }

    public CharacterOccupation Occupation
    {
        get { return occupation; }
    }

    public CharacterGameState State
    {
        get { return state; }
    }

    /// <summary>
    /// Null until the character has left town (ConvertToHistoryCharacter).
    /// </summary>
    public CharacterHistory History
    {
        get { return history; }
    }

    #region IDs
    public int GetCharacterID()
    {
        return id;
    }

    public void NewCharacterID()
    {
        id = GameWorld.GameState.GenerateID();
    }

    public int GetDatabaseID()
    {
        return databaseId;
    }

    public void SetDatabaseID(int id)
    {
        databaseId = id;
    }
    #endregion

    public string GetDisplayName()
    {
        return firstName + " " + lastName;
    }

    /// <summary>
    /// Straight characters like the other gender, gay ones their own, bisexual ones both.
    /// </summary>
    public LikesGender GetLikesGender()
    {
        if (sexualityNumber == (int)Sexuality.Bisexual)
        {
            return LikesGender.Both;
        }

        bool isMale = genderNumber == (int)Gender.Male;
        bool isGay = sexualityNumber == (int)Sexuality.Gay;

        return (isMale == isGay) ? LikesGender.Men : LikesGender.Women;
    }

    #region Parts
    /// <summary>
    /// A new set of looks holding one default look, "main", which is worn.
    /// </summary>
    public void AddAppearanceData()
    {
        appearances = new CharacterAppearances();
        appearances.AddAppearance("main", new CharacterAppearance());
        appearances.SetCurrentAppearance("main");
    }

    public void AddPersonalityData()
    {
        personality = new CharacterPersonality();
    }

    public void AddRelationshipsData()
    {
        relationships = new CharacterRelationships();
        relationships.SetCharacterID(id);
    }

    public void AddOccupationData()
    {
        occupation = new CharacterOccupation();
    }

    public void AddGameStateData()
    {
        state = new CharacterGameState();
    }
    #endregion

    #region Generation
    /// <summary>
    /// A character of random gender, sexuality, outer type, inner type (never the outer one) and
    /// success level 1..4.
    /// </summary>
    public void NewRandomCharacter(bool generateSimpleCharacter = false)
    {
        CharacterCreateParameters parameters = new CharacterCreateParameters();
        parameters.RandomGender();
        parameters.RandomSexuality();
        parameters.RandomSuccessLevel();

        int outerType = UnityEngine.Random.Range(0, 10);
        int innerType = outerType;
        while (innerType == outerType)
        {
            innerType = UnityEngine.Random.Range(0, 10);
        }

        NewSpecificCharacter((int)parameters.gender, outerType, innerType, (int)parameters.sexuality, parameters.successLevel, generateSimpleCharacter);
    }

    /// <summary>
    /// Makes all parts anew and fills them for the given gender, types, sexuality and success
    /// level. A simple character (NPCs, previews, the player's look in the create screens) gets
    /// its name, birthday, voice, look and personality flags but no job, interests, guilty
    /// pleasures, habits or preferences; its success level is only recorded.
    /// </summary>
    public void NewSpecificCharacter(int gender, int outerType, int innerType, int sexuality, int successLevel, bool generateSimpleCharacter = false)
    {
        AddAppearanceData();
        AddPersonalityData();
        AddRelationshipsData();
        AddOccupationData();
        AddGameStateData();
        history = null;

        characterType = CharacterType.Generated;
        genderNumber = gender;
        outerTypeNumber = outerType;
        innerTypeNumber = innerType;
        sexualityNumber = sexuality;

        MakeNames();
        CharacterPersonalityHelper.MakeBirthdayHoroscope(this);
        SpeechType.CreateSpeechType(this);

        Appearance.MakeRandomAppearance(this);

        CharacterPersonalityHelper.CreatePersonality(this);
        CharacterPersonalityHelper.MakeFavouriteColor(this);

        occupation.successLevel = successLevel;

        if (!generateSimpleCharacter)
        {
            CharacterPersonalityHelper.MakePersonalityPreferences(this);
            PhysicalPreferencesHelper.CreatePreferences(this);

            InterestOccupationHelper.MakeOccupation(this, successLevel);

            // Interests and guilty pleasures check the personality flags made above; the bad
            // habit must differ from the good one, so the good one comes first.
            InterestOccupationHelper.MakeInterests(this);
            InterestOccupationHelper.MakeGuiltyPleasures(this);
            InterestOccupationHelper.MakeGoodHabit(this);
            InterestOccupationHelper.MakeBadHabit(this);
            FoodHelper.MakeFoodPreferences(this);
        }
    }

    /// <summary>
    /// The first name from the "first_names" table's column for the gender (0 male, 1 female),
    /// the last name from its column 2; row 0 holds the titles.
    /// </summary>
    private void MakeNames()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("first_names");

        int firstNameColumn = (genderNumber == (int)Gender.Female) ? 1 : 0;
        int lastNameColumn = 2;

        firstName = table.arrayData[UnityEngine.Random.Range(1, table.arrayData.Length)][firstNameColumn];
        lastName = table.arrayData[UnityEngine.Random.Range(1, table.arrayData.Length)][lastNameColumn];
    }
    #endregion

    /// <summary>
    /// Records the character's time in town once they leave it: the move-out date, the job changes
    /// after the first job, the partner level-up attempts and the problems they had.
    /// </summary>
    public void ConvertToHistoryCharacter(DateTime moveOutDateTime)
    {
        if (history == null)
        {
            history = new CharacterHistory();
        }

        history.moveOutDateTime = moveOutDateTime;

        if (occupation != null)
        {
            history.occupationChanges = Mathf.Max(0, occupation.occupationChange.size - 1);
        }

        if (relationships != null)
        {
            if (relationships.PartnerRelationship != null)
            {
                history.levelUpAttempts = relationships.PartnerRelationship.levelUpAttempts;
            }

            history.problems = relationships.problems.problemList.size + relationships.problems.solvedProblemsList.size;
        }
    }

    #region Compromise
    /// <summary>
    /// One slot for each partner level reached (levels 0 to 3 give 1 to 4 slots); one without a
    /// partner or after a level down.
    /// </summary>
    public int GetMaxCompromiseSlots()
    {
        if (relationships == null || relationships.PartnerRelationship == null)
        {
            return 1;
        }

        return Mathf.Max(1, relationships.PartnerRelationship.level + 1);
    }

    /// <summary>
    /// Each piece of current advice fills a slot.
    /// </summary>
    public int GetAvailableCompromiseSlots()
    {
        return Mathf.Max(0, GetMaxCompromiseSlots() - state.adviceTracking.currentAdviceList.size);
    }
    #endregion

    /// <summary>
    /// True while this character's message thread holds an unanswered action message about the
    /// other character, so the player has to answer it before meeting them.
    /// </summary>
    public bool IsWaitingForPlayerActionWithCharacter(Character other)
    {
        if (other == null || GameWorld.GameState == null)
        {
            return false;
        }

        PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(id);
        if (thread == null)
        {
            return false;
        }

        for (int i = 0; i < thread.messages.size; i++)
        {
            PrivateSubjectActionMessage message = thread.messages[i] as PrivateSubjectActionMessage;
            if (message != null
                && message.subjectCharacterID == other.GetCharacterID()
                && message.actionState == ActionMessageState.NotStarted)
            {
                return true;
            }
        }

        return false;
    }
}
