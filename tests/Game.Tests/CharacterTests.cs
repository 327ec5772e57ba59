/*
 * Checks that characters built from the spreadsheet tables come out whole and consistent, and that
 * one survives a FullSerializer round trip. Each test seeds Unity's random state, makes a
 * character with Character.Create, fills it with NewRandomCharacter or NewSpecificCharacter, then
 * runs the shared AssertWholeCharacter checks. The save test goes further: it prints the character
 * to compressed JSON, parses it into a fresh Character and compares fields. The helpers Table,
 * AssertRow and AssertKey never accept index 0 as a pick, so a valid choice is always a row index
 * of 1 or more.
 */
using System;
using FullSerializer;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Character creation on the shipped tables (src/Resources/TextFiles), and a character's way
    /// through FullSerializer's save and load.
    /// </summary>
    public class CharacterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the tables are initialised before every
        /// test; Create and all table lookups below depend on them being loaded.
        /// </summary>
        public CharacterTests()
        {
            SpreadsheetDatabase.Instance.Initialise();
        }

        private static SpreadsheetTable Table(string name)
        {
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(name);
            // Index 0 is never a valid pick in these checks, so a table needs at least two entries
            // in arrayData to offer any choice.
            Assert.True(table.arrayData.Length > 1, "table " + name + " has no rows");
            return table;
        }

        private static void AssertRow(int asset, int value, Character character)
        {
            // The table for a slot is looked up with the character itself, so the same asset id
            // can resolve to different tables for different characters.
            SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(asset, character);
            Assert.NotNull(table);
            // For example, a table whose arrayData.Length is 6 accepts the values 1 through 5.
            Assert.InRange(value, 1, table.arrayData.Length - 1);
        }

        private static void AssertKey(string tableName, string key)
        {
            Assert.False(string.IsNullOrEmpty(key), "empty key for " + tableName);
            // A key that is missing, or that resolves to index 0, fails this check.
            Assert.True(Table(tableName).GetRowIndexByKey(key) > 0, key + " is not a row of " + tableName);
        }

        private static void AssertWholeCharacter(Character character)
        {
            // The parts
            Assert.NotNull(character.Appearances);
            Assert.NotNull(character.Appearance);
            // Same, not Equal: the Appearance property must be the very object stored under
            // "main", not a copy of it.
            Assert.Same(character.Appearances.GetAppearance("main"), character.Appearance);
            Assert.NotNull(character.Personality);
            Assert.NotNull(character.Relationships);
            Assert.NotNull(character.Occupation);
            Assert.NotNull(character.State);
            Assert.Null(character.History);
            Assert.NotEqual(0, character.GetCharacterID());
            Assert.Equal(character.GetCharacterID(), character.Relationships.ownerID);
            Assert.Equal(CharacterType.Generated, character.characterType);

            // Who they are
            Assert.InRange(character.genderNumber, 0, 1);
            Assert.InRange(character.sexualityNumber, 0, 2);
            Assert.InRange(character.outerTypeNumber, 0, 9);
            Assert.InRange(character.innerTypeNumber, 0, 9);
            Assert.False(string.IsNullOrEmpty(character.firstName));
            Assert.False(string.IsNullOrEmpty(character.lastName));
            Assert.Equal(character.firstName + " " + character.lastName, character.GetDisplayName());
            Assert.InRange(character.birthdayMonth, 1, 12);
            // 2015 is not a leap year, so for month 2 the upper bound is 28 and a 29 February
            // birthday fails.
            Assert.InRange(character.birthdayDay, 1, DateTime.DaysInMonth(2015, character.birthdayMonth));
            int horoscope = character.horoscopeNumber;
            // The sign is recomputed from the stored birthday; getting the same number back proves
            // the stored sign agrees with the date.
            CharacterPersonalityHelper.SetHoroscopeNumber(character);
            Assert.Equal(character.horoscopeNumber, horoscope);
            Assert.InRange(character.horoscopeNumber, 0, 11);
            Assert.InRange(character.speechVoice, (int)SpeechVoice.Normal, (int)SpeechVoice.Nerdy);
            Assert.InRange(character.speechPitch, 1.0f, 1.15f);

            // The look: every slot is a row of its table
            CharacterAppearance a = character.Appearance;
            AssertRow(AssetCategory.SkinColour, a.colour_skin, character);
            AssertRow(AssetCategory.EyeColor, a.colour_eyes, character);
            AssertRow(AssetCategory.HairColor, a.colour_hair, character);
            AssertRow(AssetCategory.Face, a.face, character);
            AssertRow(AssetCategory.Body, a.body, character);
            AssertRow(AssetCategory.Nose, a.nose, character);
            AssertRow(AssetCategory.Mouth, a.mouth, character);
            AssertRow(AssetCategory.Eyes, a.eyes, character);
            AssertRow(1, a.eyebrows, character);
            AssertRow(AssetCategory.Hairstyle, a.hairstyle, character);
            AssertRow(AssetCategory.FacialHair, a.facial_hair, character);
            AssertRow(AssetCategory.Makeup, a.make_up, character);
            AssertRow(AssetCategory.ClothingInner, a.clothing_inner, character);
            AssertRow(AssetCategory.ClothingOuter, a.clothing_outer, character);
            AssertRow(AssetCategory.AccessoryBody, a.accessories_body, character);
            AssertRow(AssetCategory.AccessoryHair, a.accessories_hair, character);
            AssertRow(AssetCategory.Glasses, a.glasses, character);
            AssertRow(AssetCategory.Earring, a.earring, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourClothesInner, a.colour_clothes_inner, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourClothesOuter, a.colour_clothes_outer, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourClothesAccessory, a.colour_clothes_accessory, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourHairAccessory, a.colour_hair_accessory, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourGlasses, a.colour_glasses, character);
            AssertRow((int)CharacterAppearance.CharacterAssets.ColourEarring, a.colour_earring, character);
            // Exactly one of the two gendered slots is pinned to row 1: make_up for men,
            // facial_hair for everyone else.
            if (character.genderNumber == (int)Gender.Male)
            {
                Assert.Equal(1, a.make_up);
            }
            else
            {
                Assert.Equal(1, a.facial_hair);
            }

            // Job, interests, guilty pleasures and habits come from their tables
            AssertKey("occupations", character.Occupation.occupationKey);
            // The success level must equal the integer parsed from the Success column of the
            // occupation's own row.
            Assert.Equal(int.Parse(Table("occupations").GetRowByKey(character.Occupation.occupationKey).GetValueFromColumn("Success")), character.Occupation.successLevel);
            Assert.NotEqual(OccupationShiftType.None, character.Occupation.shiftType);
            foreach (string hobby in character.Personality.hobbies)
            {
                AssertKey("interests", hobby);
            }
            // Three distinct entries in the set means three hobbies with no duplicates.
            Assert.Equal(3, new System.Collections.Generic.HashSet<string>(character.Personality.hobbies).Count);
            foreach (string guiltyPleasure in character.Personality.guiltyPleasures)
            {
                AssertKey("interests", guiltyPleasure);
            }
            AssertKey("good_habits", character.Personality.goodHabit);
            AssertKey("bad_habits", character.Personality.badHabit);
            // The bound comes from the longer of the two hair colour tables; lengths 8 and 10, for
            // example, allow 1 to 9.
            Assert.InRange(character.Personality.hairColourPreference, 1, Math.Max(Table("colour_hair_male").arrayData.Length, Table("colour_hair_female").arrayData.Length) - 1);
            Assert.InRange(character.Personality.eyeColourPreference, 1, Table("colour_eyes").arrayData.Length - 1);
            Assert.InRange(character.Personality.favouriteColorIndex, 1, Table("colour_clothes_male").arrayData.Length - 1);
        }

        [Fact]
        public void NewRandomCharacter_MakesAWholeCharacterFromTheTables()
        {
            // Forty fixed seeds run many different random draws, and each seed replays the same
            // character every run.
            for (int seed = 0; seed < 40; seed++)
            {
                UnityEngine.Random.InitState(seed);
                Character character = Character.Create();
                character.NewRandomCharacter();

                AssertWholeCharacter(character);
                // Only random generation is held to differing outer and inner types; the
                // specific-character test chooses its own.
                Assert.NotEqual(character.outerTypeNumber, character.innerTypeNumber);
                Assert.InRange(character.Occupation.successLevel, 1, 4);
            }
        }

        [Fact]
        public void NewSpecificCharacter_GivesWhatWasAskedFor()
        {
            UnityEngine.Random.InitState(7);
            Character character = Character.Create();
            character.NewSpecificCharacter((int)Gender.Female, (int)StereoType.Chic, (int)StereoType.Geeky, (int)Sexuality.Gay, 2);

            AssertWholeCharacter(character);
            Assert.Equal((int)Gender.Female, character.genderNumber);
            Assert.Equal((int)StereoType.Chic, character.outerTypeNumber);
            Assert.Equal((int)StereoType.Geeky, character.innerTypeNumber);
            Assert.Equal((int)Sexuality.Gay, character.sexualityNumber);
            Assert.Equal(2, character.Occupation.successLevel);
            // A female character with Gay sexuality must like women.
            Assert.Equal(LikesGender.Women, character.GetLikesGender());

            Character man = Character.Create();
            man.NewSpecificCharacter((int)Gender.Male, (int)StereoType.Sporty, (int)StereoType.Arty, (int)Sexuality.Straight, 4, false);
            AssertWholeCharacter(man);
            Assert.Equal((int)Gender.Male, man.genderNumber);
            Assert.Equal((int)Sexuality.Straight, man.sexualityNumber);
            Assert.Equal(4, man.Occupation.successLevel);
            // A straight male character must also like women.
            Assert.Equal(LikesGender.Women, man.GetLikesGender());
        }

        [Fact]
        public void Character_SurvivesSaveAndLoad()
        {
            UnityEngine.Random.InitState(11);
            Character character = Character.Create();
            character.NewRandomCharacter();
            character.SetDatabaseID(42);
            // The copy is deep, so the change on the next line alters only "sport" and leaves
            // "main" as it was.
            character.Appearances.AddAppearance("sport", Cloner.DeepCopy(character.Appearance));
            character.Appearances.GetAppearance("sport").clothing_outer = 1;
            // The current appearance ("sport") and the stored name ("main") differ on purpose, so
            // the check can tell whether each is restored on its own.
            character.Appearances.SetCurrentAppearance("sport");
            character.Appearances.storedAppearanceName = "main";

            fsSerializer serializer = new fsSerializer();
            fsData data;
            Assert.True(serializer.TrySerialize(character, out data).Succeeded);
            // Printing to a string and parsing it back makes the round trip go through JSON text,
            // not just the in-memory fsData.
            string json = fsJsonPrinter.CompressedJson(data);

            // The target is built with the constructor rather than Create; everything checked
            // below must therefore come from the deserialised data.
            Character loaded = new Character();
            Assert.True(new fsSerializer().TryDeserialize(fsJsonParser.Parse(json), ref loaded).Succeeded);

            Assert.Equal(character.GetCharacterID(), loaded.GetCharacterID());
            Assert.Equal(42, loaded.GetDatabaseID());
            Assert.Equal(character.firstName, loaded.firstName);
            Assert.Equal(character.horoscopeNumber, loaded.horoscopeNumber);
            Assert.Equal("sport", loaded.Appearances.CurrentName);
            Assert.Equal("main", loaded.Appearances.storedAppearanceName);
            Assert.True(loaded.Appearance.Match(character.Appearance));
            // The "main" appearance is compared separately from the current one, since the two
            // were made to differ.
            Assert.True(loaded.Appearances.GetAppearance("main").Match(character.Appearances.GetAppearance("main")));
            Assert.Equal(character.Appearance.colour_skin, loaded.Appearance.colour_skin);
            Assert.Equal(character.Appearance.face, loaded.Appearance.face);
            Assert.Equal(character.Occupation.occupationKey, loaded.Occupation.occupationKey);
            Assert.Equal(character.Personality.hobbies, loaded.Personality.hobbies);
            // The owner id inside Relationships must come back matching the restored character id.
            Assert.Equal(character.GetCharacterID(), loaded.Relationships.ownerID);
        }
    }
}
