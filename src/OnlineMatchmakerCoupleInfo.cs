/*
 * Rebuilds a pair of characters from a JSON record and prepares them as a couple in the running
 * game. CreateFromJSON parses the record and fills two new characters through
 * SetupCharacterFromData from its c1 and c2 entries. It also reads the venue number and the
 * optional id, user and revision strings. SetupForGame reads couple, so it must come after a
 * successful CreateFromJSON; it makes the two partners and logs their occupations at the current
 * game time. GetDateVenueName turns the stored venue number into a translated name from a
 * spreadsheet table.
 */
using System;
using FullSerializer;
using UnityEngine;
using Random = UnityEngine.Random;

public class OnlineMatchmakerCoupleInfo
{
    public string id;
    public string revision;
    public string username;
    public CharacterCouple couple;
    public int dateVenueNumber;

    public OnlineMatchmakerCoupleInfo()
    {
    }

    public bool CreateFromJSON(string json)
    {
        // Any exception inside is logged and becomes a false return, including a missing required
        // key or a table cell that fails int.Parse.
        try
        {
            fsData aData = fsJsonParser.Parse(json);

            Character character1 = Character.Create();
            Character character2 = Character.Create();

            SetupCharacterFromData(character1, aData.AsDictionary["c1"]);
            SetupCharacterFromData(character2, aData.AsDictionary["c2"]);

            couple = new CharacterCouple();
            couple.character1 = character1;
            couple.character2 = character2;

            // The _id, user and _rev keys are optional and leave their fields unchanged when
            // absent, while c1, c2 and venue are required.
            if (aData.AsDictionary.ContainsKey("_id"))
            {
                id = aData.AsDictionary["_id"].AsString;
            }

            if (aData.AsDictionary.ContainsKey("user"))
            {
                username = aData.AsDictionary["user"].AsString;
            }

            if (aData.AsDictionary.ContainsKey("_rev"))
            {
                revision = aData.AsDictionary["_rev"].AsString;
            }

            // The venue number arrives as a 64-bit JSON integer and is narrowed to int.
            dateVenueNumber = (int)aData.AsDictionary["venue"].AsInt64;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to import data");
            Debug.LogException(e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads couple without a check, so it is only valid after CreateFromJSON has returned true.
    /// </summary>
    public void SetupForGame(GameState gameState)
    {
        // Make the NPCs partners
        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple.character1, couple.character2, gameState.gameTime.CurrentDateTime, ActivityHelper.characterScoring);

        // Occupations
        couple.character1.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);
        couple.character2.Occupation.LogNewOccupation(gameState.gameTime.CurrentDateTime);
    }

    public string GetDateVenueName()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("matchmaker_restaurants");
        // The venue number is used directly as a row index into matchmaker_restaurants, so it must
        // be a valid row; column 0 holds the text key passed to GameText.
        int dateVenueIndex = dateVenueNumber;
        string venueText = table.arrayData[dateVenueIndex][0];
        return GameText.GetString(venueText);
    }

    private void SetupCharacterFromData(Character character, fsData data )
    {
        character.AddAppearanceData();
        character.AddPersonalityData();
        character.AddRelationshipsData();
        character.AddOccupationData();
        character.AddGameStateData();

        character.firstName = data.AsDictionary["firstName"].AsString;
        character.lastName = data.AsDictionary["lastName"].AsString;

        character.genderNumber = (int)data.AsDictionary["genderNumber"].AsInt64;
        character.sexualityNumber = (int)data.AsDictionary["sexualityNumber"].AsInt64;
        // The record's stereotypeNumber feeds outerTypeNumber, which the inner type selection
        // below excludes.
        character.outerTypeNumber = (int)data.AsDictionary["stereotypeNumber"].AsInt64;

        character.birthdayDay = (int)data.AsDictionary["birthdayDay"].AsInt64;
        character.birthdayMonth = (int)data.AsDictionary["birthdayMonth"].AsInt64;
        CharacterPersonalityHelper.SetHoroscopeNumber(character);

        character.speechVoice = (int)data.AsDictionary["speechVoice"].AsInt64;

        // The pitch may come through as either a double or a 64-bit integer, so both are accepted:
        // a double such as 1.25 is narrowed to float, and an integer such as 1 becomes 1f.
        fsData speechPitchData = data.AsDictionary["speechPitch"];
        if (speechPitchData.IsDouble)
        {
            character.speechPitch = (float)data.AsDictionary["speechPitch"].AsDouble;
        }
        else
        {
            character.speechPitch = data.AsDictionary["speechPitch"].AsInt64;
        }

        character.Personality.hobbies[0] = data.AsDictionary["hobby1"].AsString;
        character.Personality.hobbies[1] = data.AsDictionary["hobby2"].AsString;
        character.Personality.hobbies[2] = data.AsDictionary["hobby3"].AsString;
        character.Personality.badHabit = data.AsDictionary["badHabit"].AsString;
        character.Occupation.SetupNew(data.AsDictionary["occupation"].AsString, true, OccupationShiftType.None);

        //Must setup occupation before setting inner type
        character.Personality.pActive = data.AsDictionary["pActive"].AsBool;
        character.Personality.pControl = data.AsDictionary["pControl"].AsBool;
        character.Personality.pIntro = data.AsDictionary["pIntro"].AsBool;
        character.Personality.pOld = data.AsDictionary["pOld"].AsBool;
        character.Personality.pRom = data.AsDictionary["pRom"].AsBool;

        character.Personality.hairColourPreference = (int)data.AsDictionary["hairColourPreference"].AsInt64;
        character.Personality.eyeColourPreference = (int)data.AsDictionary["eyeColourPreference"].AsInt64;
        character.Personality.isVegetarian = data.AsDictionary["vegetarian"].AsBool;
        character.Personality.horoscopeBelief = data.AsDictionary["horoscopeBelief"].AsBool;

        character.Appearance.colour_skin = (int)data.AsDictionary["colour_skin"].AsInt64;
        character.Appearance.colour_hair = (int)data.AsDictionary["colour_hair"].AsInt64;
        character.Appearance.colour_eyes = (int)data.AsDictionary["colour_eyes"].AsInt64;
        character.Appearance.eyes = (int)data.AsDictionary["eyes"].AsInt64;
        character.Appearance.face = (int)data.AsDictionary["face"].AsInt64;
        character.Appearance.body = (int)data.AsDictionary["body"].AsInt64;
        character.Appearance.nose = (int)data.AsDictionary["nose"].AsInt64;
        character.Appearance.mouth = (int)data.AsDictionary["mouth"].AsInt64;
        character.Appearance.hairstyle = (int)data.AsDictionary["hairstyle"].AsInt64;
        character.Appearance.eyebrows = (int)data.AsDictionary["eyebrows"].AsInt64;
        character.Appearance.facial_hair = (int)data.AsDictionary["facial_hair"].AsInt64;
        character.Appearance.make_up = (int)data.AsDictionary["make_up"].AsInt64;

        character.Appearance.clothing_inner = (int)data.AsDictionary["clothing_inner"].AsInt64;
        character.Appearance.clothing_outer = (int)data.AsDictionary["clothing_outer"].AsInt64;
        character.Appearance.accessories_body = (int)data.AsDictionary["accessories_body"].AsInt64;
        character.Appearance.glasses = (int)data.AsDictionary["glasses"].AsInt64;
        character.Appearance.accessories_hair = (int)data.AsDictionary["accessories_hair"].AsInt64;
        character.Appearance.earring = (int)data.AsDictionary["earring"].AsInt64;
        character.Appearance.colour_clothes_inner = (int)data.AsDictionary["colour_clothes_inner"].AsInt64;
        character.Appearance.colour_clothes_outer = (int)data.AsDictionary["colour_clothes_outer"].AsInt64;
        character.Appearance.colour_clothes_accessory = (int)data.AsDictionary["colour_clothes_accessory"].AsInt64;
        character.Appearance.colour_hair_accessory = (int)data.AsDictionary["colour_hair_accessory"].AsInt64;
        character.Appearance.colour_glasses = (int)data.AsDictionary["colour_glasses"].AsInt64;
        character.Appearance.colour_earring = (int)data.AsDictionary["colour_earring"].AsInt64;

        string guiltyPleasure = data.AsDictionary["guiltyPleasure"].AsString;
        // Inner Type 
        BetterList<int> validInnerTypes = new BetterList<int>();
        // Candidates come from the interests row keyed by the imported guilty pleasure. Columns 5
        // to 14 hold one value for each type 0 to 9, and type i qualifies when its column is above
        // zero and it differs from the outer type. For example, with outer type 2 and columns 5 to
        // 7 reading 0, 3 and 1, type 1 qualifies, type 2 is skipped as the outer type, and type 0
        // fails the test.
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
        SpreadsheetTableRow row = new SpreadsheetTableRow();
        if (interestsTable.TryGetRowByKey(guiltyPleasure, ref row))
        {
            int column = 5;
            for (int i = 0; i < 10; ++i)
            {
                int index = column + i;
                if (i != character.outerTypeNumber)
                {
                    // int.Parse throws on a non-numeric cell, and CreateFromJSON's catch turns
                    // that into a failed import.
                    if (int.Parse(row.GetRowArrayData()[index]) > 0)
                    {
                        validInnerTypes.Add(i);
                    }
                }
            }
        }

        // With no row for the guilty pleasure, or no qualifying column, every type from 0 to 9
        // except the outer type becomes a candidate.
        if (validInnerTypes.size == 0)
        {
            for (int i = 0; i < 10; ++i)
            {
                if (i != character.outerTypeNumber)
                {
                    validInnerTypes.Add(i);
                }
            }
        }

        // Random.Range with int bounds excludes the upper bound, so each candidate has an equal
        // chance.
        character.innerTypeNumber = validInnerTypes[Random.Range(0, validInnerTypes.Count)];

        // Guilty pleasures are generated first. If the imported one is not among them it
        // overwrites slot 0; if it already appears, the generated list is kept unchanged.
        InterestOccupationHelper.MakeGuiltyPleasures(character);
        bool foundPleasure = true;
        for (int i = 0; i < character.Personality.guiltyPleasures.Length; i++)
        {
            if (ToolBox.StringCompare(character.Personality.guiltyPleasures[i], guiltyPleasure))
            {
                foundPleasure = false;
                break;
            }
        }
        if (foundPleasure)
        {
            character.Personality.guiltyPleasures[0] = guiltyPleasure;
        }

        // The good habit, favourite colour and food preferences are generated here rather than
        // read from the record.
        InterestOccupationHelper.MakeGoodHabit(character);
        CharacterPersonalityHelper.MakeFavouriteColor(character);
        FoodHelper.MakeFoodPreferences(character, false);

        character.Relationships.SetCharacterID(character.GetCharacterID());

        // The revealed flags use the same order as the five traits read above: pActive, pControl,
        // pIntro, pOld and pRom.
        character.Personality.personalityRevealed[0] = data.AsDictionary["pActiveRev"].AsBool;
        character.Personality.personalityRevealed[1] = data.AsDictionary["pControlRev"].AsBool;
        character.Personality.personalityRevealed[2] = data.AsDictionary["pIntroRev"].AsBool;
        character.Personality.personalityRevealed[3] = data.AsDictionary["pOldRev"].AsBool;
        character.Personality.personalityRevealed[4] = data.AsDictionary["pRomRev"].AsBool;
        character.Personality.badHabitRevealed = data.AsDictionary["revBH"].AsBool;
        character.Personality.horoscopeBeliefRevealed = data.AsDictionary["revHoroscopeBelief"].AsBool;

        character.characterType = CharacterType.MatchmakerImport;
    }
}
