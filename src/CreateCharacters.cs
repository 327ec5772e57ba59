/*
 * Builds the characters the game spawns: applicant couples aimed at a target compatibility, plus
 * special characters loaded from JSON resources. Applicant creation first picks a compatibility
 * level, either from reputation-based spreadsheet odds or fixed at 5 for the very first couple.
 * MakeNewCouple then fills two CharacterCreateParameters with stereotype, sexuality, success-level
 * and match choices and asks CharacterCoupleMaker for a couple. It then partners the two, may
 * reroll their jobs and sets their habits; for the first couple it also forces matching shifts and
 * preferences. Several steps read the global totalCouplesMovedIn stat, so behaviour differs until
 * one couple has moved in. SetupCoupleForMoveIn is a separate step that assigns IDs to an existing
 * couple and partners them.
 */
using UnityEngine;
using System;
using System.Linq;

public class CreateCharacters
{
    static readonly int gayCouplePercentage = 30;

	/// <summary>
	/// Single row object used by MakePlaceOfInterestCharacter; it is reset before each lookup and
	/// passed in as the row to fill.
	/// </summary>
	SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow ();


    public CharacterCouple MakeCoupleWithCompatibility ( GameState gameState , int compatibilityLevel )
    {
        // Limits the request to -5..5 before taking the same MakeNewCouple path used for
        // applicants; e.g. 8 becomes 5 and -9 becomes -5.
        compatibilityLevel = Mathf.Clamp(compatibilityLevel, -5, 5);

        return MakeNewCouple(gameState, compatibilityLevel);
    }

    // Make a new character couple.
    public CharacterCouple MakeNewApplicantCouple ( GameState gameState  )
    {
        // Drawn from reputation-based odds, or 5 when no couple has moved in yet.
        int compatibilityLevel = GetTargetCompatibilityLevel(gameState);

        return MakeNewCouple(gameState, compatibilityLevel);
    }

    public void SetupCoupleForMoveIn(GameState gameState, CharacterCouple couple)
    {
        // An ID of 0 means none has been assigned yet; a new ID is made and copied into the
        // relationship data so both hold the same value.
        if (couple.character1.GetCharacterID() == 0)
        {
            couple.character1.NewCharacterID();
            couple.character1.Relationships.SetCharacterID(couple.character1.GetCharacterID());
        }
        if (couple.character2.GetCharacterID() == 0)
        {
            couple.character2.NewCharacterID();
            couple.character2.Relationships.SetCharacterID(couple.character2.GetCharacterID());
        }

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
        relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        
        couple.character1.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);
        couple.character2.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);
        
        // Rerolls character1's voice until it differs from its partner's; the loop ends only once
        // CreateSpeechType produces a different voice, so partners never leave here sharing one.
        while (couple.character1.speechVoice == couple.character2.speechVoice)
        {
            SpeechType.CreateSpeechType(couple.character1);
        }
    }

    // Make a new character couple.
    CharacterCouple MakeNewCouple ( GameState gameState, int targetCompatibilityLevel)
    {
        // Only decides character1's sexuality below, and only when the bisexual roll fails.
        bool firstCharacterIsStraight = true;
        if (Probabilities.CreateGayCouple ()) {
			firstCharacterIsStraight = false;
        }
        
        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker ();

        CharacterCreateParameters createParameters1 = new CharacterCreateParameters ();
        CharacterCreateParameters createParameters2 = new CharacterCreateParameters ();

		createParameters1.RandomGender ();
		createParameters2.RandomGender ();

        // Both characters draw from the same list of least-represented outer types; it is empty
        // when no stereotype is unlocked.
        BetterList<StereoType> validStereotypes = GetValidSterotypeList(targetCompatibilityLevel);
        createParameters1.validStereotypes = validStereotypes;
        createParameters2.validStereotypes = validStereotypes;

        // Inner types are the enum values with a positive score against any valid outer type; a
        // type that scores positively against several outer types is added once per match, so it
        // can appear more than once, and the list is empty when no outer type is valid.
        BetterList<StereoType> validInnerTypes = new BetterList<StereoType>();
        StereoType[] stereotypeTypes = System.Enum.GetValues(typeof(StereoType)) as StereoType[];
        for ( int i = 0; i < validStereotypes.size; ++i)
        {
            StereoType validStereotype = validStereotypes[i];

            for (int j = 0; j < stereotypeTypes.Length; ++j)
            {
                StereoType innerTypeToTest = stereotypeTypes[j];

                int score = CharacterPersonalityHelper.GetStereotypeScore((int)validStereotype, (int)innerTypeToTest);

                if (score > 0)
                {
                    validInnerTypes.Add(innerTypeToTest);
                }
            }
        }
       
        createParameters1.validInnerStereotypes = validInnerTypes;
        createParameters2.validInnerStereotypes = validInnerTypes;

        // Character1 is bisexual by chance, otherwise straight or gay according to the earlier
        // couple roll.
        if ( Probabilities.CreateBisexualCharacter () ) {

            createParameters1.sexuality = Sexuality.Bisexual;
        }
        else {
			if ( firstCharacterIsStraight == true ) {
				createParameters1.sexuality = Sexuality.Straight;
			}
			else {
				createParameters1.sexuality = Sexuality.Gay;
			}
        }

        // Make successful character types more likely to appear at higher levels, and
        // Make unsuccessful types appear all the time at low levels.
        createParameters1.successLevel = GetApplicantSuccessLevelFromReputation(gameState);
        // Each character rolls its success level separately, so partners can differ.
        createParameters2.successLevel = GetApplicantSuccessLevelFromReputation(gameState);
        // Read once and reused below to choose the match option, whether occupations may change,
        // and the first-couple setup.
        int couplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);

        // When making the first couple, make the second correct (otherwise we can get infinite gay couples
        // when the match order and things get in the weird order)
        if (couplesMovedIn == 0 || (targetCompatibilityLevel >= 0 && Probabilities.NewCoupleMatchType()))
        {
            // Character2 must match the stereotype for the first couple, or when the target is
            // zero or higher and the match roll succeeds; any other negative target gets
            // DontMatch.
            createParameters2.stereotypeMatchOption = CharacterCreateParameters.StereotypeMatchOption.Match;
        }
        else
        {
            createParameters2.stereotypeMatchOption = CharacterCreateParameters.StereotypeMatchOption.DontMatch;
        }

        // Character2 keeps a bisexual value it already has; otherwise it gets a bisexual roll,
        // using the partner-specific odds when character1 is bisexual and the general odds if not,
        // and keeps its current sexuality when the roll fails.
        if (createParameters2.sexuality != Sexuality.Bisexual)
        {
            if (createParameters1.sexuality == Sexuality.Bisexual)
            {
                createParameters2.sexuality = Probabilities.CreateBisexualPartnerForBisexualCharacter() ? Sexuality.Bisexual : createParameters2.sexuality;
            }
            else
            {
                createParameters2.sexuality = Probabilities.CreateBisexualCharacter() ? Sexuality.Bisexual : createParameters2.sexuality;
            }
        }

        CharacterCouple couple = coupleMaker.GetCoupleWithCompatibility(createParameters1, createParameters2, targetCompatibilityLevel, 50);

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
        relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        // Each job may be rerolled to fit the locations in the world; this is skipped for the
        // first couple.
        ChangeCharacterOccupationForGameWorld(couple.character1, gameState);
        ChangeCharacterOccupationForGameWorld(couple.character2, gameState);
        
        // If this is the very first couple to arrive, make sure they meet
        // their preferences for each other.
        bool firstCoupleSetup = false;
        if (couplesMovedIn == 0)
        {
            SetupFirstCouple(couple);
            firstCoupleSetup = true;
        }

		// For the first couple, character1's bad habit is chosen with Negative scoring and
		// character2's with Positive; later couples accept any score.
		ScoringCondition scoreCondition1 = firstCoupleSetup ? ScoringCondition.Negative : ScoringCondition.Any;
		ScoringCondition scoreCondition2 = firstCoupleSetup ? ScoringCondition.Positive : ScoringCondition.Any;
		SetupApplicantCoupleForGameWorld(gameState, couple, scoreCondition1, scoreCondition2);

        if (firstCoupleSetup)
        {
            // Clearing the flags makes CalculateRelationshipCompatibility recompute the partner
            // score after SetupFirstCouple and the habit changes; the CharacterCompatibility
            // object it fills is not read afterwards.
            couple.character1.Relationships.PartnerRelationship.compatibilityCalculated = false;
            couple.character2.Relationships.PartnerRelationship.compatibilityCalculated = false;
            // We need to recalculate the partner compatibility because the boss couple will always have a 3-star one.
            CharacterCompatibility dummyCompatibility = new CharacterCompatibility();
            relationshipUpdater.CalculateRelationshipCompatibility(couple.character1, couple.character2, dummyCompatibility, ActivityHelper.characterScoring);
        }

        // With at most one unlocked stereotype, both outer types are shown straight away.
        if (gameState.player.progression.unlockedSterotypes.Count <= 1)
        {
            couple.character1.Personality.outerTypeRevealed = true;
            couple.character2.Personality.outerTypeRevealed = true;
        }

        return couple;
    }

    /// <summary>
    /// Logs each current occupation and clears both good habits before any habit is made. Each
    /// character then gets a bad habit and a good habit, with the partner passed as the other
    /// character and the given scoring condition. It also rerolls a shared voice and reveals outer
    /// types under the same rule as MakeNewCouple.
    /// </summary>
    void SetupApplicantCoupleForGameWorld(GameState gameState, CharacterCouple couple, ScoringCondition badHabitScoringCondition1, ScoringCondition badHabitScoringCondition2)
    {
        couple.character1.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);
        couple.character2.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);

        couple.character1.Personality.goodHabit = string.Empty;
        couple.character2.Personality.goodHabit = string.Empty;
        InterestOccupationHelper.MakeBadHabitThatJudgeScoresWithCondition(couple.character1, couple.character2, ActivityHelper.characterScoring, badHabitScoringCondition1);
        InterestOccupationHelper.MakeBadHabitThatJudgeScoresWithCondition(couple.character2, couple.character1, ActivityHelper.characterScoring, badHabitScoringCondition2);
        
        InterestOccupationHelper.MakeGoodHabitThatJudgeScoresWithCondition(couple.character1, couple.character2, ActivityHelper.characterScoring, ScoringCondition.AnyPositive);
        InterestOccupationHelper.MakeGoodHabitThatJudgeScoresWithCondition(couple.character2, couple.character1, ActivityHelper.characterScoring, ScoringCondition.AnyPositive);
        
        // Speech
        while (couple.character1.speechVoice == couple.character2.speechVoice)
        {
            SpeechType.CreateSpeechType(couple.character1);
        }

        if (gameState.player.progression.unlockedSterotypes.Count <= 1)
        {
            couple.character1.Personality.outerTypeRevealed = true;
            couple.character2.Personality.outerTypeRevealed = true;
        }
    }

    /// <summary>
    /// Picks a success level from 1 to 4 using the star_rating_applications table. The reputation
    /// level selects a column of percentage weights. Rows 1-4 hold the weights for levels 1-4, and
    /// column 5 holds the player level each one needs.
    /// </summary>
    public static int GetApplicantSuccessLevelFromReputation(GameState gameState)
    {
        Player player = gameState.player;

        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("star_rating_applications");
        int rowValueSuccessLevel = 0;
        int reputationLevel = player.GetReputationLevelFromTotal(player.reputationTotal);

        // Reputation 1-5 maps to columns 0-4; any other value leaves column 0. A non-numeric cell
        // makes int.Parse throw.
        switch (reputationLevel)
        {
            case 1:
                rowValueSuccessLevel = 0;
                break;
            case 2:
                rowValueSuccessLevel = 1;
                break;
            case 3:
                rowValueSuccessLevel = 2;
                break;
            case 4:
                rowValueSuccessLevel = 3;
                break;
            case 5:
                rowValueSuccessLevel = 4;
                break;
        }

        int numValidSuccessLevels = 0;
        int[] successLevelProbabilityList = new int[4];

        for (int i = 0; i < 4; i++)
        {
            int rowIndex = 1 + i;

            successLevelProbabilityList[i] = int.Parse(table.arrayData[rowIndex][rowValueSuccessLevel]);

            // Only the count of reached levels is kept; the folding below treats that count as the
            // lowest levels being available.
            if (player.GetLevel() >= int.Parse(table.arrayData[rowIndex][5]))
            {
                numValidSuccessLevels += 1;
            }
        }

        // The weights of unavailable levels are folded into the highest available one, so the
        // total stays the same. E.g. weights 50,30,15,5 with two valid levels become 50,30,20,0
        // and then 50,50,0,0.
        if (numValidSuccessLevels < 4)
        {
            successLevelProbabilityList[2] += successLevelProbabilityList[3];
            successLevelProbabilityList[3] = 0;
        }
        if (numValidSuccessLevels < 3)
        {
            successLevelProbabilityList[1] += successLevelProbabilityList[2];
            successLevelProbabilityList[2] = 0;
        }
        if (numValidSuccessLevels < 2)
        {
            successLevelProbabilityList[0] += successLevelProbabilityList[1];
            successLevelProbabilityList[1] = 0;
        }

        // Range(0, 100) yields 0-99, checked against cumulative weights: with 50,50,0,0 a roll of
        // 60 fails 60<50, then passes 60<100 and returns level 2.
        int randomNum = UnityEngine.Random.Range(0, 100);
        int bonusValue = 0;
        for (int i = 0; i < 4; i++)
        {
            if (randomNum < successLevelProbabilityList[i] + bonusValue)
            {
                return i + 1;
            }

            bonusValue += successLevelProbabilityList[i];
        }

        // Reached only when the roll is at or above the sum of all weights, e.g. a column
        // totalling less than 100.
        return 1;
    }

    /// <summary>
    /// This function goes through the stereotypes, tracking how many times a stereotype has appeared in the game world. If there
    /// is too much variety in the stereotypes, only the types that have appeared the least will appear.
    /// </summary>
    /// <returns>The valid sterotype list.</returns>
    BetterList<StereoType> GetValidSterotypeList(int targetCompatibilityLevel)
    {
        BetterList<StereoType> returnedList = new BetterList<StereoType>();

        // With nothing unlocked an empty list is returned, and MakeNewCouple passes it on as the
        // valid stereotypes.
        if (GameWorld.GameState.player.progression.unlockedSterotypes.Count == 0)
        {
            return returnedList;
        }

        BetterList<int> stereotypeCountList = new BetterList<int>();

        // Only enum values 0-9 are checked; each unlocked one is counted over both characters of
        // every housed and pending couple.
        for (int i = 0; i < 10; ++i)
        {
            StereoType stereotype = (StereoType)i;

            if (GameWorld.GameState.player.progression.unlockedSterotypes.Contains(stereotype))
            {
                int numOccurances = 0;

                for (int j = 0; j < GameWorld.GameState.couples.size; j++)
                {
                    if (GameWorld.GameState.couples[j].character1.outerTypeNumber == i)
                    {
                        numOccurances++;
                    }

                    if (GameWorld.GameState.couples[j].character2.outerTypeNumber == i)
                    {
                        numOccurances++;
                    }
                }

                for (int j = 0; j < GameWorld.GameState.pendingCouples.size; j++)
                {
                    if (GameWorld.GameState.pendingCouples[j].character1.outerTypeNumber == i)
                    {
                        numOccurances++;
                    }

                    if (GameWorld.GameState.pendingCouples[j].character2.outerTypeNumber == i)
                    {
                        numOccurances++;
                    }
                }

                stereotypeCountList.Add(numOccurances);
                returnedList.Add((StereoType)i);
            }
        }

        int maxOccurances = stereotypeCountList.Max();
        int minOccurances = stereotypeCountList.Min();

        // Filtering happens only when counts spread by 2 or more; otherwise every counted unlocked
        // type stays valid.
        if (maxOccurances - minOccurances >= 2)
        {
            // Both lists are sorted together by count, so each type keeps its own count.
            int[] counts = stereotypeCountList.ToArray();
            StereoType[] types = returnedList.ToArray();
            // Array.Sort is not stable, so types with equal counts may end up in any order.
            System.Array.Sort(counts, types);
            returnedList.Clear();
            returnedList.AddRange(types);
            stereotypeCountList.Clear();
            stereotypeCountList.AddRange(counts);

            int stereotypeIndexToTest = 0;

            while (stereotypeIndexToTest < returnedList.size)
            {
                // After the ascending sort, types within 1 of the max are removed, and the index
                // is not advanced because the next element shifts into place. A negative target
                // always keeps the first three positions. E.g. counts 3,4,4,5: a non-negative
                // target keeps only the type with count 3, and a negative target keeps 3,4,4 and
                // drops 5.
                int occuranceDiff = maxOccurances - stereotypeCountList[stereotypeIndexToTest];
                if (occuranceDiff < 2)
                {
                    if (targetCompatibilityLevel < 0 && stereotypeIndexToTest < 3)
                    {
                        stereotypeIndexToTest++;
                    }
                    else
                    {
                        // Remove it from the list of types.
                        returnedList.RemoveAt(stereotypeIndexToTest);
                        stereotypeCountList.RemoveAt(stereotypeIndexToTest);
                    }
                }
                else
                {
                    stereotypeIndexToTest++;
                }
            }
        }

        return returnedList;
    }


    int GetTargetCompatibilityLevel (GameState gameState)
    {
        // The target compatibility changes depending upon the player 
        // reputation level, and the random selections can fail, so we 
        // set up four random selections just in case.

        int couplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);

        // When spawning the first couple, make them a 5 star match
        if (couplesMovedIn == 0) {
            return 5;
        }

        Player player = gameState.player;

		// Rows 1-4 hold percentages for 5-, 4-, 3- and 2-star matches, and the reputation level is
		// used directly as the column index.
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("new_couple_compatibility");
		int reputationColumn = player.GetReputationLevelFromTotal (player.reputationTotal);
		int probability5Star = int.Parse(table.arrayData[1][reputationColumn]);
		int probability4Star = int.Parse(table.arrayData[2][reputationColumn]);
        int probability3Star = int.Parse(table.arrayData[3][reputationColumn]);
		int probability2Star = int.Parse(table.arrayData[4][reputationColumn]);

        // Cumulative check. E.g. with 10,20,40,20, rolls 0-9 give 4 or 3, 10-29 give 2 or 1, 30-69
        // give 0, 70-89 give -1 or -2, and 90-99 fall through to -3 or -4. Outside the first
        // couple, 5 and -5 are never returned.
        int random = UnityEngine.Random.Range(0, 100);

        if (random < probability5Star)
        {
			return ToolBox.RandomBool() ? 4 : 3;
        }

        if (random < probability4Star + probability5Star)
        {
			return ToolBox.RandomBool() ? 2 : 1;
        }

        if (random < probability3Star + probability4Star + probability5Star)
        {
            return 0;
        }

        if (random < probability2Star + probability3Star + probability4Star + probability5Star)
        {
			return ToolBox.RandomBool() ? -1 : -2;
        }

        // must be 1-star
		return ToolBox.RandomBool() ? -3 : -4;
    }

    void ChangeCharacterOccupationForGameWorld(Character character, GameState gameState)
    {
        SpreadsheetTable occupationTable = SpreadsheetDatabase.Instance.GetTable("occupations");
        SpreadsheetTableRow occupationRow = occupationTable.GetRowByKey(character.Occupation.occupationKey);

        string location = occupationRow.GetValueFromColumn("Location");

        bool shouldChangeOccupation = true;

        int couplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);

        // Occupation should not be changed if the character is the first character to arrive
        // because the player will see them and they should have an occupation matching their traits.
        // Additionally occupation should not be changed if the occupation location is not valid
        // or if the location exists in the game world
        if (couplesMovedIn == 0 || 
            string.IsNullOrEmpty(location) ||
            ToolBox.StringCompare(location, "all_daily") || 
            ToolBox.StringCompare(location, "all_hourly") ||
            LocationHelper.DoesAnyLocationInStringExistInGameWorld(location))
        {
            shouldChangeOccupation = false;
        }

        // 25% chance of changing to a different job with the same success level
        // if applicable
        if (shouldChangeOccupation)
        {
            // Lower-success jobs change more often: 15 for level 2, 5 for level 3, 0 for level 4,
            // and 25 for any other level.
            int changeValue = 25;

            switch(character.Occupation.successLevel)
            {
                case 2:
                    changeValue = 15;
                    break;
                case 3:
                    changeValue = 5;
                    break;
                case 4:
                    changeValue = 0;
                    break;
                default:
                    break;
            }

            if (ToolBox.ProbabilityCheck(changeValue))
            {
                // Rerolls the job while keeping the same success level.
                InterestOccupationHelper.MakeOccupation(character, character.Occupation.successLevel, true, OccupationShiftType.None);
            }
        }
    }

	/// <summary>
	/// Deserializes the whole kitty template over a freshly created character. If the resource is
	/// absent, the plain Character.Create result is returned without randomizing, unlike
	/// MakeCharacterFromDefinitionFile.
	/// </summary>
	public Character MakeKittyCharacter()
	{
		Character character = Character.Create ();

		// Load it from file
		TextAsset json  = (TextAsset)Resources.Load("Data/CharacterTemplates/kitty");
		if (json != null) {
			
			// Run the data we got through our serializer to create our definition
			FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer ();
			FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse (json.text);
			serializer.TryDeserialize (data, ref character);
		}
		
		// Return an empty character if no files were present
		return character;
	}

	public Character MakeOfficiantCharacter()
	{
        return MakeCharacterFromDefinitionFile("celebrant");
	}

	public Character MakeSalesmanCharacter()
	{
        return MakeCharacterFromDefinitionFile("salesman");
	}

	/// <summary>
	/// Finds the location's row in the places table and builds the character named in its NPC
	/// Definition column; an unknown key logs an error and returns a random character instead.
	/// </summary>
	public Character MakePlaceOfInterestCharacter(string locationKey)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
		reusableSpreadsheetRow.Reset ();
		SpreadsheetTableRow itemRow = reusableSpreadsheetRow;

		bool found = table.TryGetRowByKey(locationKey, ref itemRow);
		
		if (found)
		{
			string characterFile = reusableSpreadsheetRow.GetValueFromColumn("NPC Definition");
			return MakeCharacterFromDefinitionFile(characterFile);
		}
		
		UnityEngine.Debug.LogError("Couldn't create character from definition for location - " + locationKey);
		Character character = Character.Create ();
		character.NewRandomCharacter (true);
		return character;
	}

	/// <summary>
	/// Loads a JSON definition from Resources under Data/CharacterDefinitions and lets
	/// CharacterDefinitionHelper build a randomized character from it. A missing file or a failed
	/// parse logs an error and falls back to a fully random character, not a blank one.
	/// </summary>
	public Character MakeCharacterFromDefinitionFile( string file )
	{
		string path = "Data/CharacterDefinitions/" + file;

		// Load it from file
		TextAsset json  = (TextAsset)Resources.Load(path);
		if (json != null) {
			
			// Run the data we got through our serializer to create our definition
			FullSerializer.fsData data;
			if ( FullSerializer.fsJsonParser.Parse (json.text, out data).Succeeded) {
				Character character = Character.Create ();
                CharacterDefinitionHelper.RandomCharacterFromData(data, ref character, true);
				return character;
			}
		}

		UnityEngine.Debug.LogError("Couldn't create character from definition " + file);

		// Return an empty character if no files were present
		Character emptyCharacter = Character.Create ();
		emptyCharacter.NewRandomCharacter (true);
		return emptyCharacter;
	}

    /// <summary>
    /// Forces character1 onto a Day shift, rerolls character2's job until the shift types agree,
    /// then copies character1's weekly shifts onto character2 day by day.
    /// </summary>
    void SetupFirstCouple ( CharacterCouple couple )
    {
        // Make the second character have the same pattern as the first.
        EnsureCoupleOccupationShiftMatches(couple.character1, couple.character2, false, OccupationShiftType.Day);

        for (int dayOfWeekIndex = 0; dayOfWeekIndex < couple.character1.Occupation.shiftsForWeek.Length; dayOfWeekIndex++)
        {
            // The copy runs over character1's array length, so character2's array must be at least
            // as long.
            couple.character2.Occupation.shiftsForWeek[dayOfWeekIndex] = couple.character1.Occupation.shiftsForWeek[dayOfWeekIndex];
        }

        // Make the preferences match
        couple.character1.Personality.pActive = couple.character2.Personality.pActive;
        couple.character1.Personality.pControl = couple.character2.Personality.pControl;
        couple.character1.Personality.pIntro = couple.character2.Personality.pIntro;
        couple.character1.Personality.pOld = couple.character2.Personality.pOld;
        couple.character1.Personality.pRom = couple.character2.Personality.pRom;

        // Besides character1 taking character2's five p-values above, each colour preference is
        // set to the partner's actual colour: character1 prefers character2's eyes and character2
        // prefers character1's hair.
        couple.character1.Personality.eyeColourPreference = couple.character2.Appearance.colour_eyes;
        couple.character2.Personality.hairColourPreference = couple.character1.Appearance.colour_hair;
    }
    
    /// <summary>
    /// Regenerates jobs until the partners' shift types match. When shiftType is given, character1
    /// is rerolled with no limit until it has that type. Those attempts count against the shared
    /// limit of 100 for character2, so if character1 took 100 tries, character2 gets none and the
    /// warning fires unless the two already match.
    /// </summary>
    void EnsureCoupleOccupationShiftMatches(Character character1, Character character2, bool useNegativeStereotypeScore, OccupationShiftType shiftType = OccupationShiftType.None)
    {
        int numIterations = 0;

        if (shiftType != OccupationShiftType.None)
        {
            while (character1.Occupation.shiftType != shiftType)
            {
                InterestOccupationHelper.MakeOccupation(character1, character1.Occupation.successLevel, useNegativeStereotypeScore, shiftType);
                numIterations++;
            }
        }

        for (; character1.Occupation.shiftType != character2.Occupation.shiftType && numIterations < 100; numIterations++)
        {
            InterestOccupationHelper.MakeOccupation(character2, character2.Occupation.successLevel, useNegativeStereotypeScore, shiftType);
        }

        if (character1.Occupation.shiftType != character2.Occupation.shiftType)
        {
            Debug.LogWarningFormat("Tried to make shift patterns match for {0} and {1} but failed.", character1.GetDisplayName(), character2.GetDisplayName());
        }
    }
}
