/*
 * Gives a character physical preferences for a partner by picking row indices from colour tables.
 * CreatePreferences sets the hair colour preference and then the eye colour preference. Hair
 * tables are chosen as male or female from the character's gender and sexuality numbers, with a
 * coin flip when neither pairing applies. Eye colour is a uniform random data row.
 */
using UnityEngine;

public static class PhysicalPreferencesHelper
{

    public static void CreatePreferences(Character character)
    {
        HairColourPreference(character);
        EyePreference(character);
    }

    /// <summary>
    /// Chooses the male or female hairstyles table from GetLikesGender, flipping a coin for any
    /// other value, and returns column 5 of the row picked by RandomStereotypePreference.
    /// </summary>
    private static string HairLengthPreference(Character character)
    {
        LikesGender likesGender = character.GetLikesGender();

        if (likesGender == LikesGender.Men)
        {
            SpreadsheetTable hairstyles = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
            int hairstyleIndex = CharacterAppearance.RandomStereotypePreference(hairstyles, character);
            return hairstyles.arrayData[hairstyleIndex][5];

        }
        else if (likesGender == LikesGender.Women)
        {
            SpreadsheetTable hairstyles = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
            int hairstyleIndex = CharacterAppearance.RandomStereotypePreference(hairstyles, character);
            return hairstyles.arrayData[hairstyleIndex][5];
           
        }
        else
        {
            bool findMale = ToolBox.RandomBool();

            if (findMale)
            {
                SpreadsheetTable hairstyles = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
                int hairstyleIndex = CharacterAppearance.RandomStereotypePreference(hairstyles, character);
                return hairstyles.arrayData[hairstyleIndex][5];
            }
            else
            {
                SpreadsheetTable hairstyles = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
                int hairstyleIndex = CharacterAppearance.RandomStereotypePreference(hairstyles, character);
                return hairstyles.arrayData[hairstyleIndex][5];
            }
        }

    }

    public static void HairColourPreference(Character character)
    {
        //pick from hair colour preferences to see which exact colour they like, based on the different colour categories in the depictions table.
        if ((character.genderNumber == 0 && character.sexualityNumber == 1)
            || (character.genderNumber == 1 && character.sexualityNumber == 0))
        {
            SpreadsheetTable hairColorStereotypeTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
            
            // Stores the row index returned by RandomStereotypePreference, not a colour value.
            character.Personality.hairColourPreference = CharacterAppearance.RandomStereotypePreference(hairColorStereotypeTable, character);
        }
        else if ((character.genderNumber == 1 && character.sexualityNumber == 1)
            || (character.genderNumber == 0 && character.sexualityNumber == 0))
        {
            SpreadsheetTable hairColorStereotypeTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");
            character.Personality.hairColourPreference = CharacterAppearance.RandomStereotypePreference(hairColorStereotypeTable, character);

        }
        else
        {
            // Any other combination of the two numbers gets a random choice between the male and
            // female tables.
            bool findMale = ToolBox.RandomBool();

            if (findMale)
            {
                SpreadsheetTable hairColorStereotypeTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
                character.Personality.hairColourPreference = CharacterAppearance.RandomStereotypePreference(hairColorStereotypeTable, character);

            }
            else
            {
                SpreadsheetTable hairColorStereotypeTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");
                character.Personality.hairColourPreference = CharacterAppearance.RandomStereotypePreference(hairColorStereotypeTable, character);

            }

        }
    }

    public static void EyePreference(Character character)
    {
        //pick from Eye colour preferences to see which exact colour they like, based on the different colour categories in the depictions table.

        SpreadsheetTable eyecolorStereotypeTable = SpreadsheetDatabase.Instance.GetTable("colour_eyes");

        // Random.Range with int arguments excludes the upper bound, so this yields a data row
        // index from 1 to Length - 1 and never the row 0 that the other scans skip.
        character.Personality.eyeColourPreference = UnityEngine.Random.Range(1, eyecolorStereotypeTable.arrayData.Length);
    }
}
