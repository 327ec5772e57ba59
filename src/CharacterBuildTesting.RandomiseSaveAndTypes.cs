/*
 * Part of the CharacterBuildTesting component that builds, randomises, exports and imports the
 * Character shown on a build-testing screen. Most paths create a fresh Character through
 * Character.Create and NewSpecificCharacter, overwrite chosen fields from the current character or
 * from the selected* index fields, then replace the shared character field and hand it to
 * characterVisuals and bio. The selected* indices and the string keys they mirror (such as
 * "#jobName07" or "#interestName12") are kept in step in both directions. Indices are parsed back
 * out of keys after generating or loading, and keys are rebuilt from indices when a character is
 * rebuilt or saved. Export and import use FullSerializer JSON held in the exportField text box.
 * The outer and inner type buttons step through ten types and keep the two values different.
 */
using UnityEngine;
using UnityEngine.UI;
using FullSerializer;
using TMPro;

public partial class CharacterBuildTesting : MonoBehaviour
{
	/// <summary>
	/// Rebuilds the character with a new inner type while keeping everything else the editor
	/// controls. NewSpecificCharacter generates a fresh character first. Names, personality
	/// sliders, birthday, shift and colour preferences and appearance are then copied from the
	/// current character. Habits, occupation and hobbies are rebuilt from the selected* indices.
	/// The old character is replaced only at the very end, so every read of character in this
	/// method still sees the previous values.
	/// </summary>
	private void RefreshInnerType(int innerType)
	{
		Character generatedCharacter = Character.Create();

		// Gender, outer type, sexuality and success level come from the current character, so
		// innerType is the only input that differs from the existing build.
		generatedCharacter.NewSpecificCharacter(character.genderNumber, character.outerTypeNumber, innerType, character.sexualityNumber, character.Occupation.successLevel, false);
		generatedCharacter.firstName = character.firstName;
		generatedCharacter.lastName = character.lastName;
		generatedCharacter.Personality.RevealAll();
		generatedCharacter.Personality.pActive = character.Personality.pActive;
		generatedCharacter.Personality.pControl = character.Personality.pControl;
		generatedCharacter.Personality.pIntro = character.Personality.pIntro;
		generatedCharacter.Personality.pOld = character.Personality.pOld;
		generatedCharacter.Personality.pRom = character.Personality.pRom;
		generatedCharacter.birthdayDay = character.birthdayDay;
		generatedCharacter.birthdayMonth = character.birthdayMonth;
		generatedCharacter.Occupation.shiftType = character.Occupation.shiftType;
		generatedCharacter.Personality.eyeColourPreference = character.Personality.eyeColourPreference;
		generatedCharacter.Personality.hairColourPreference = character.Personality.hairColourPreference;

		// Habit keys are rebuilt from the stored row index and zero-padded to two digits below 10.
		// Index 3 gives "#goodHabitName03"; index 14 gives "#goodHabitName14".
		if (selectedGoodHabit < 10)
		{
			generatedCharacter.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit;
		}
		else
		{
			generatedCharacter.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit;
		}

		if (selectedBadHabit < 10)
		{
			generatedCharacter.Personality.badHabit = "#badHabitName0" + selectedBadHabit;
		}
		else
		{
			generatedCharacter.Personality.badHabit = "#badHabitName" + selectedBadHabit;
		}

		// Guilty pleasures are not copied. The freshly generated ones stay, and the selected
		// indices are synced from them instead. Substring(13) skips the 13-character
		// "#interestName" prefix, so "#interestName07" parses to 7. A null slot leaves its index
		// at its previous value.
		if (generatedCharacter.Personality.guiltyPleasures[0] != null)
		{
			selectedGuiltyPleasure = int.Parse(generatedCharacter.Personality.guiltyPleasures[0].Substring(13));
		}

		if (generatedCharacter.Personality.guiltyPleasures[1] != null)
		{
			selectedGuiltyPleasure2 = int.Parse(generatedCharacter.Personality.guiltyPleasures[1].Substring(13));
		}

		if (generatedCharacter.Personality.guiltyPleasures[2] != null)
		{
			selectedGuiltyPleasure3 = int.Parse(generatedCharacter.Personality.guiltyPleasures[2].Substring(13));
		}

		// Uses the same two-digit padding as the habits. "#jobName" is 8 characters, matching the
		// Substring(8) parse used elsewhere, so index 5 becomes "#jobName05" and parses back to 5.
		if (selectedOccupation < 10)
		{
			generatedCharacter.Occupation.occupationKey = "#jobName0" + selectedOccupation;
		}
		else
		{
			generatedCharacter.Occupation.occupationKey = "#jobName" + selectedOccupation;
		}

		// Hobbies are rebuilt from the selected indices rather than copied, so the hobby selectors
		// take precedence over the current character's list.
		if (selectedHobby1 < 10)
		{
			generatedCharacter.Personality.hobbies[0] = "#interestName0" + selectedHobby1;
		}
		else
		{
			generatedCharacter.Personality.hobbies[0] = "#interestName" + selectedHobby1;
		}

		if (selectedHobby2 < 10)
		{
			generatedCharacter.Personality.hobbies[1] = "#interestName0" + selectedHobby2;
		}
		else
		{
			generatedCharacter.Personality.hobbies[1] = "#interestName" + selectedHobby2;
		}

		if (selectedHobby3 < 10)
		{
			generatedCharacter.Personality.hobbies[2] = "#interestName0" + selectedHobby3;
		}
		else
		{
			generatedCharacter.Personality.hobbies[2] = "#interestName" + selectedHobby3;
		}

		// Appearance is copied field by field. Any appearance field not listed here keeps the
		// value NewSpecificCharacter generated.
		generatedCharacter.Appearance.colour_skin = character.Appearance.colour_skin;
		generatedCharacter.Appearance.colour_hair = character.Appearance.colour_hair;
		generatedCharacter.Appearance.hairstyle = character.Appearance.hairstyle;
		generatedCharacter.Appearance.facial_hair = character.Appearance.facial_hair;
		generatedCharacter.Appearance.accessories_body = character.Appearance.accessories_body;
		generatedCharacter.Appearance.colour_clothes_accessory = character.Appearance.colour_clothes_accessory;
		generatedCharacter.Appearance.glasses = character.Appearance.glasses;
		generatedCharacter.Appearance.colour_glasses = character.Appearance.colour_glasses;
		generatedCharacter.Appearance.accessories_hair = character.Appearance.accessories_hair;
		generatedCharacter.Appearance.colour_hair_accessory = character.Appearance.colour_hair_accessory;
		generatedCharacter.Appearance.earring = character.Appearance.earring;
		generatedCharacter.Appearance.colour_earring = character.Appearance.colour_earring;
		generatedCharacter.Appearance.clothing_outer = character.Appearance.clothing_outer;
		generatedCharacter.Appearance.colour_clothes_outer = character.Appearance.colour_clothes_outer;
		generatedCharacter.Appearance.clothing_inner = character.Appearance.clothing_inner;
		generatedCharacter.Appearance.colour_clothes_inner = character.Appearance.colour_clothes_inner;
		generatedCharacter.Appearance.face = character.Appearance.face;
		generatedCharacter.Appearance.eyebrows = character.Appearance.eyebrows;
		generatedCharacter.Appearance.eyes = character.Appearance.eyes;
		generatedCharacter.Appearance.colour_eyes = character.Appearance.colour_eyes;
		generatedCharacter.Appearance.make_up = character.Appearance.make_up;
		generatedCharacter.Appearance.mouth = character.Appearance.mouth;
		generatedCharacter.Appearance.nose = character.Appearance.nose;

		//determine astro sign
		int astroSign = 0;

		// Maps the birthday to a number from 0 to 11. Each month splits at a cutoff day: days
		// before the cutoff take the first number and the rest take the next. The number rises by
		// one at each cutoff through the year and wraps from 11 to 0 at March 21. For example,
		// June 22 is not below 22 and gives 3, while June 21 gives 2. A month outside 1 to 12
		// leaves the default 0.
		if (generatedCharacter.birthdayMonth == 1)
		{
			if (generatedCharacter.birthdayDay < 21 )
			{
				astroSign = 9;
			}
			else
			{
				astroSign = 10;
			}
		}
		else if (generatedCharacter.birthdayMonth == 2)
		{
			if (generatedCharacter.birthdayDay < 19)
			{
				astroSign = 10;
			}
			else
			{
				astroSign = 11;
			}
		}
		else if (generatedCharacter.birthdayMonth == 3)
		{
			if (generatedCharacter.birthdayDay < 21)
			{
				astroSign = 11;
			}
			else
			{
				astroSign = 0;
			}
		}
		else if (generatedCharacter.birthdayMonth == 4)
		{
			if (generatedCharacter.birthdayDay < 21)
			{
				astroSign = 0;
			}
			else
			{
				astroSign = 1;
			}
		}
		else if (generatedCharacter.birthdayMonth == 5)
		{
			if (generatedCharacter.birthdayDay < 21)
			{
				astroSign = 1;
			}
			else
			{
				astroSign = 2;
			}
		}
		else if (generatedCharacter.birthdayMonth == 6)
		{
			if (generatedCharacter.birthdayDay < 22)
			{
				astroSign = 2;
			}
			else
			{
				astroSign = 3;
			}
		}
		else if (generatedCharacter.birthdayMonth == 7)
		{
			if (generatedCharacter.birthdayDay < 23)
			{
				astroSign = 3;
			}
			else
			{
				astroSign = 4;
			}
		}
		else if (generatedCharacter.birthdayMonth == 8)
		{
			if (generatedCharacter.birthdayDay < 24)
			{
				astroSign = 4;
			}
			else
			{
				astroSign = 5;
			}
		}
		else if (generatedCharacter.birthdayMonth == 9)
		{
			if (generatedCharacter.birthdayDay < 24)
			{
				astroSign = 5;
			}
			else
			{
				astroSign = 6;
			}
		}
		else if (generatedCharacter.birthdayMonth == 10)
		{
			if (generatedCharacter.birthdayDay < 24)
			{
				astroSign = 6;
			}
			else
			{
				astroSign = 7;
			}
		}
		else if (generatedCharacter.birthdayMonth == 11)
		{
			if (generatedCharacter.birthdayDay < 23)
			{
				astroSign = 7;
			}
			else
			{
				astroSign = 8;
			}
		}
		else if (generatedCharacter.birthdayMonth == 12)
		{
			if (generatedCharacter.birthdayDay < 22)
			{
				astroSign = 8;
			}
			else
			{
				astroSign = 9;
			}
		}

		// Of the character builders in this file, only this one derives horoscopeNumber from the
		// birthday.
		generatedCharacter.horoscopeNumber = astroSign;

		// Because character is replaced here, callers must re-point characterVisuals and refresh
		// bio afterwards, as SwapInnerType does.
		character = generatedCharacter;
	}

	/// <summary>
	/// Capitalises only the first character, using the current culture, and leaves the rest
	/// untouched, so "hello" gives "Hello". The empty check avoids indexing input[0] on a
	/// zero-length string.
	/// </summary>
	public static string FirstCharToUpper(string input)
	{
		if (input == string.Empty)
		{
			return string.Empty;
		}
		return input[0].ToString().ToUpper() + input.Substring(1);
	}

	/// <summary>
	/// Rolls a new random character but keeps every attribute whose *Locked flag is set. Core
	/// numbers are chosen first and fed into NewSpecificCharacter. Personality and appearance locks
	/// are applied afterwards by overwriting the generated values with the current character's. The
	/// selected* indices are then re-derived from the generated keys so the editor controls match.
	/// Finally the visuals, bio and whichever tab page is open are refreshed.
	/// </summary>
	public void RandomiseCharacter()
	{
		Character generatedCharacter = Character.Create();

		int sexuality;

		if (sexualityLocked)
		{
			sexuality = character.sexualityNumber;
		}
		else
		{
			// Range(0, 10) returns 0 to 9, which makes the split weighted. Rolls 0 to 6 (seven in
			// ten) give 0, rolls 7 and 8 (two in ten) give 1, and roll 9 (one in ten) gives 2.
			sexuality = UnityEngine.Random.Range(0, 10);
			if (sexuality <= 6)
			{
				sexuality = 0;
			}
			else if (sexuality <= 8)
			{
				sexuality = 1;
			}
			else
			{
				sexuality = 2;
			}
		}

		int gender;

		if (genderLocked)
		{
			gender = character.genderNumber;
		}
		else
		{
			// The integer upper bound is exclusive, so gender is 0 or 1; the success level below
			// is likewise 0 to 3.
			gender = UnityEngine.Random.Range(0, 2);
		}

		//Success level
		int successLevel;

		if (starRatingLocked)
		{
			successLevel = character.Occupation.successLevel;
		}
		else
		{
			successLevel = UnityEngine.Random.Range(0, 4);
		}

		int innerType;

		if (innerTypeLocked)
		{
			innerType = character.innerTypeNumber;
		}
		else
		{
			// The inner type is rerolled until it differs from the current outer type. This
			// guarantees a distinct pair when the outer type is locked and reused.
			innerType = UnityEngine.Random.Range(0, 10);

			while (innerType == character.outerTypeNumber)
			{
				innerType = UnityEngine.Random.Range(0, 10);
			}
		}

		int outerType;

		if (outerTypelocked)
		{
			outerType = character.outerTypeNumber;
		}
		else
		{
			// The outer type is then rerolled until it differs from the chosen inner type. For
			// example, if inner is 2 and outer rolls 2, it rolls again. The pair therefore ends up
			// distinct in every case except when both are locked, where the current pair is reused
			// with no check.
			outerType = UnityEngine.Random.Range(0, 10);

			while (outerType == innerType)
			{
				outerType = UnityEngine.Random.Range(0, 10);
			}
		}

		generatedCharacter.NewSpecificCharacter(gender, outerType, innerType, sexuality, successLevel, false);
		// The lock copies below run after NewSpecificCharacter and RevealAll, so they overwrite
		// the generated values instead of being overwritten by them.
		generatedCharacter.Personality.RevealAll();

		//personality

		if(activeLocked)
		{
			generatedCharacter.Personality.pActive = character.Personality.pActive;
		}

		if (controlLocked)
		{
			generatedCharacter.Personality.pControl = character.Personality.pControl;
		}

		if (introvertLocked)
		{
			generatedCharacter.Personality.pIntro = character.Personality.pIntro;
		}

		if (oldFashionedLocked)
		{
			generatedCharacter.Personality.pOld = character.Personality.pOld;
		}

		if (romanticLocked)
		{
			generatedCharacter.Personality.pRom = character.Personality.pRom;
		}

		// The birthday is read from character only after these two calls, so the new character
		// receives whatever values they leave there.
		RandomiseBirthday();
		RandomiseBirthmonth();

		generatedCharacter.birthdayDay = character.birthdayDay;
		generatedCharacter.birthdayMonth = character.birthdayMonth;

		// Selected indices are recovered by looking up the generated keys in the spreadsheet
		// tables, which keeps the habit and interest selectors aligned with the new character.
		SpreadsheetTable badHabitTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");
		SpreadsheetTable goodHabitTable = SpreadsheetDatabase.Instance.GetTable("good_habits");
		selectedGoodHabit = goodHabitTable.GetRowIndexByKey(generatedCharacter.Personality.goodHabit);
		selectedBadHabit = badHabitTable.GetRowIndexByKey(generatedCharacter.Personality.badHabit);

		SpreadsheetTable interestTable = SpreadsheetDatabase.Instance.GetTable("interests");
		selectedGuiltyPleasure = interestTable.GetRowIndexByKey(generatedCharacter.Personality.guiltyPleasures[0]);
		selectedGuiltyPleasure2 = interestTable.GetRowIndexByKey(generatedCharacter.Personality.guiltyPleasures[1]);
		selectedGuiltyPleasure3 = interestTable.GetRowIndexByKey(generatedCharacter.Personality.guiltyPleasures[2]);
		selectedHobby1 = interestTable.GetRowIndexByKey(generatedCharacter.Personality.hobbies[0]);
		selectedHobby2 = interestTable.GetRowIndexByKey(generatedCharacter.Personality.hobbies[1]);
		selectedHobby3 = interestTable.GetRowIndexByKey(generatedCharacter.Personality.hobbies[2]);

		// Occupation is parsed from the key rather than looked up. Substring(8) drops "#jobName",
		// so "#jobName12" gives 12.
		selectedOccupation = int.Parse(generatedCharacter.Occupation.occupationKey.Substring(8));

		//checking for locks
		if (skinToneLocked)
		{
			generatedCharacter.Appearance.colour_skin = character.Appearance.colour_skin;
		}

		if (hairColourLocked)
		{
			generatedCharacter.Appearance.colour_hair = character.Appearance.colour_hair;
		}

		if (hairStyleLocked)
		{
			generatedCharacter.Appearance.hairstyle = character.Appearance.hairstyle;
		}

		// This lock keeps the current facial hair only when the new character has gender 0; for
		// any other gender it forces the value 1.
		if (facialHairLocked)
		{
			if(generatedCharacter.genderNumber == 0)
			{
				generatedCharacter.Appearance.facial_hair = character.Appearance.facial_hair;
			}
			else
			{
				generatedCharacter.Appearance.facial_hair = 1;
			}
		}

		if (accessoryLocked)
		{
			generatedCharacter.Appearance.accessories_body = character.Appearance.accessories_body;
		}

		if (accessoryColourLocked)
		{
			generatedCharacter.Appearance.colour_clothes_accessory = character.Appearance.colour_clothes_accessory;
		}

		if (glassesLocked)
		{
			generatedCharacter.Appearance.glasses = character.Appearance.glasses;
		}

		if (glassesColourLocked)
		{
			generatedCharacter.Appearance.colour_glasses = character.Appearance.colour_glasses;
		}

		if (headwearLocked)
		{
			generatedCharacter.Appearance.accessories_hair = character.Appearance.accessories_hair;
		}

		if (headwearColourLocked)
		{
			generatedCharacter.Appearance.colour_hair_accessory = character.Appearance.colour_hair_accessory;
		}

		if (earringsLocked)
		{
			generatedCharacter.Appearance.earring = character.Appearance.earring;
		}

		if (earringColourLocked)
		{
			generatedCharacter.Appearance.colour_earring = character.Appearance.colour_earring;
		}

		if (outerLocked)
		{
			generatedCharacter.Appearance.clothing_outer = character.Appearance.clothing_outer;
		}

		if (outerColourLocked)
		{
			generatedCharacter.Appearance.colour_clothes_outer = character.Appearance.colour_clothes_outer;
		}

		if (innerLocked)
		{
			generatedCharacter.Appearance.clothing_inner = character.Appearance.clothing_inner;
		}

		if (innerColourLocked)
		{
			generatedCharacter.Appearance.colour_clothes_inner = character.Appearance.colour_clothes_inner;
		}

		if (faceTypeLocked)
		{
			generatedCharacter.Appearance.face = character.Appearance.face;
		}

		if (eyebrowsLocked)
		{
			generatedCharacter.Appearance.eyebrows = character.Appearance.eyebrows;
		}

		if (eyeStyleLocked)
		{
			generatedCharacter.Appearance.eyes = character.Appearance.eyes;
		}

		if (eyeColourLocked)
		{
			generatedCharacter.Appearance.colour_eyes = character.Appearance.colour_eyes;
		}

		if (makeUpLocked)
		{
			// Mirrors the facial hair lock with the genders reversed: the current make-up is kept
			// for gender 1, otherwise it is forced to 1.
			if (generatedCharacter.genderNumber == 1)
			{
				generatedCharacter.Appearance.make_up = character.Appearance.make_up;
			}
			else
			{
				generatedCharacter.Appearance.make_up = 1;
			}
		}

		if (mouthTypeLocked)
		{
			generatedCharacter.Appearance.mouth = character.Appearance.mouth;
		}

		if (noseTypeLocked)
		{
			generatedCharacter.Appearance.nose = character.Appearance.nose;
		}

		// character is replaced before characterVisuals and bio are updated, since both are handed
		// this new object.
		character = generatedCharacter;

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();
		bio.Populate(character);

		//refresh page

		if(Page1.activeInHierarchy)
		{
			// Only one page is re-initialised, checked in the order Page1, Page2, Page3. If none
			// of these is active, the personality tab is refreshed.
			BasicTabAwake();
		}
		else if (Page2.activeInHierarchy)
		{
			AppearanceTabAwake();
		}
		else if (Page3.activeInHierarchy)
		{
			ClothingTabAwake();
		}
		else
		{
			PersonalityTabAwake();
		}

	}

	/// <summary>
	/// Exports the current build as compressed FullSerializer JSON into the exportField text box,
	/// which LoadCharacter reads back. The object serialised is the rebuilt copy from
	/// MakeSaveCharcter, not character itself.
	/// </summary>
	public void SaveCharacter()
	{
		Character saveCharacter = MakeSaveCharcter();
		string fileName = "Character" + saveCharacter.GetCharacterID();

		fsSerializer serialiser = new fsSerializer();
		fsData data;
		serialiser.TrySerialize(MakeSaveCharcter(), out data);
		string json = fsJsonPrinter.CompressedJson(data);
		exportField.GetComponent<TMP_InputField>().text = json;
	}

	/// <summary>
	/// Imports a character from JSON typed or pasted into exportField. character is replaced, and
	/// the selector indices rebuilt, only when deserialization succeeds; otherwise the current
	/// character stays as it was. Hobby, guilty pleasure and occupation indices are parsed from key
	/// suffixes, while habits are found by matching the Name column.
	/// </summary>
	public void LoadCharacter()
	{
		Character loadedCharacter;

		string json = exportField.GetComponent<TMP_InputField>().text;
		fsSerializer serialiser = new fsSerializer();
		fsData data = fsJsonParser.Parse(json);

		// A new Character is passed by ref so TryDeserialize fills this instance; if
		// deserialization fails, the instance is simply dropped.
		loadedCharacter = new Character();
		if (serialiser.TryDeserialize(data, ref loadedCharacter).Succeeded)
		{
			character = loadedCharacter;

			// Each slot is expected to hold the 13-character "#interestName" prefix followed by
			// digits, so "#interestName09" gives 9. int.Parse throws if the remainder is not a
			// number.
			selectedHobby1 = int.Parse(character.Personality.hobbies[0].Substring(13));
			selectedHobby2 = int.Parse(character.Personality.hobbies[1].Substring(13));
			selectedHobby3 = int.Parse(character.Personality.hobbies[2].Substring(13));

			selectedGuiltyPleasure = int.Parse(character.Personality.guiltyPleasures[0].Substring(13));
			selectedGuiltyPleasure2 = int.Parse(character.Personality.guiltyPleasures[1].Substring(13));
			selectedGuiltyPleasure3 = int.Parse(character.Personality.guiltyPleasures[2].Substring(13));

			selectedOccupation = int.Parse(character.Occupation.occupationKey.Substring(8));

			// MakeSaveCharcter saves each habit as column 1 of its table row, and this line
			// recovers it by searching the "Name" column. The round trip restores the same index
			// only if those two columns hold matching values.
			selectedGoodHabit = SpreadsheetDatabase.Instance.GetTable("good_habits").GetRowIndexWithColumnValue("Name", character.Personality.goodHabit);
			selectedBadHabit = SpreadsheetDatabase.Instance.GetTable("bad_habits").GetRowIndexWithColumnValue("Name", character.Personality.badHabit);

			characterVisuals.character = character;
			characterVisuals.GenerateCharacter();
			bio.Populate(character);

			//refresh page
			if (Page1.activeInHierarchy)
			{
				BasicTabAwake();
			}
			else if (Page2.activeInHierarchy)
			{
				AppearanceTabAwake();
			}
			else if (Page3.activeInHierarchy)
			{
				ClothingTabAwake();
			}
			else
			{
				PersonalityTabAwake();
			}
		}
	}

	/// <summary>
	/// Builds a separate Character for export. It generates a fresh character from the current
	/// gender, type, sexuality and success numbers, then overwrites names, sliders, birthday,
	/// hobbies, guilty pleasures, habits, occupation and appearance. Any field not assigned here
	/// keeps its generated value rather than the current character's. Habits and occupation come
	/// from the selected* indices, not from the character's own fields.
	/// </summary>
	public Character MakeSaveCharcter()
	{
		SpreadsheetTable goodHabitTable = SpreadsheetDatabase.Instance.GetTable("good_habits");
		SpreadsheetTable badHabitTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");
		SpreadsheetTable interestTable = SpreadsheetDatabase.Instance.GetTable("interests");
		Character exportCharacter = Character.Create();
		exportCharacter.NewSpecificCharacter(character.genderNumber, character.outerTypeNumber, character.innerTypeNumber, character.sexualityNumber, character.Occupation.successLevel, false);

		exportCharacter.Personality.RevealAll();

		exportCharacter.Personality.pActive = character.Personality.pActive;
		exportCharacter.Personality.pControl = character.Personality.pControl;
		exportCharacter.Personality.pIntro = character.Personality.pIntro;
		exportCharacter.Personality.pOld = character.Personality.pOld;
		exportCharacter.Personality.pRom = character.Personality.pRom;

		exportCharacter.birthdayDay = character.birthdayDay;
		exportCharacter.birthdayMonth = character.birthdayMonth;

		exportCharacter.firstName = character.firstName;
		exportCharacter.lastName = character.lastName;

		exportCharacter.Personality.guiltyPleasures[0] = character.Personality.guiltyPleasures[0];
		exportCharacter.Personality.guiltyPleasures[1] = character.Personality.guiltyPleasures[1];
		exportCharacter.Personality.guiltyPleasures[2] = character.Personality.guiltyPleasures[2];

		exportCharacter.Personality.hobbies[0] = character.Personality.hobbies[0];
		exportCharacter.Personality.hobbies[1] = character.Personality.hobbies[1];
		exportCharacter.Personality.hobbies[2] = character.Personality.hobbies[2];

		// The habit string is column 1 of the selected row in arrayData, so the selected index
		// must lie within the table's rows.
		exportCharacter.Personality.goodHabit = goodHabitTable.arrayData[selectedGoodHabit][1];
		exportCharacter.Personality.badHabit = badHabitTable.arrayData[selectedBadHabit][1];

		// Uses the same padding rule as RefreshInnerType, so LoadCharacter's Substring(8) parse
		// returns the original index.
		if (selectedOccupation < 10)
		{
			exportCharacter.Occupation.occupationKey = "#jobName0" + selectedOccupation;
		}
		else
		{
			exportCharacter.Occupation.occupationKey = "#jobName" + selectedOccupation;
		}

		exportCharacter.Appearance.colour_skin = character.Appearance.colour_skin;
		exportCharacter.Appearance.colour_hair = character.Appearance.colour_hair;
		exportCharacter.Appearance.hairstyle = character.Appearance.hairstyle;
		exportCharacter.Appearance.facial_hair = character.Appearance.facial_hair;
		exportCharacter.Appearance.accessories_body = character.Appearance.accessories_body;
		exportCharacter.Appearance.colour_clothes_accessory = character.Appearance.colour_clothes_accessory;
		exportCharacter.Appearance.glasses = character.Appearance.glasses;
		exportCharacter.Appearance.colour_glasses = character.Appearance.colour_glasses;
		exportCharacter.Appearance.accessories_hair = character.Appearance.accessories_hair;
		exportCharacter.Appearance.colour_hair_accessory = character.Appearance.colour_hair_accessory;
		exportCharacter.Appearance.earring = character.Appearance.earring;
		exportCharacter.Appearance.colour_earring = character.Appearance.colour_earring;
		exportCharacter.Appearance.clothing_outer = character.Appearance.clothing_outer;
		exportCharacter.Appearance.colour_clothes_outer = character.Appearance.colour_clothes_outer;
		exportCharacter.Appearance.clothing_inner = character.Appearance.clothing_inner;
		exportCharacter.Appearance.colour_clothes_inner = character.Appearance.colour_clothes_inner;
		exportCharacter.Appearance.face = character.Appearance.face;
		exportCharacter.Appearance.eyebrows = character.Appearance.eyebrows;
		exportCharacter.Appearance.eyes = character.Appearance.eyes;
		exportCharacter.Appearance.colour_eyes = character.Appearance.colour_eyes;
		exportCharacter.Appearance.make_up = character.Appearance.make_up;
		exportCharacter.Appearance.mouth = character.Appearance.mouth;
		exportCharacter.Appearance.nose = character.Appearance.nose;

		return exportCharacter;
	}

	/// <summary>
	/// Joins the save folder, the name and ".txt". With an empty saveFolder, "Character5" resolves
	/// to persistentDataPath + "/Character5.txt".
	/// </summary>
	public static string GetFullPath(string fileName)
	{
		return GetSaveFolder() + fileName + ".txt";
	}

	/// <summary>
	/// The returned folder path ends in "/" so callers can append a file name directly. A non-empty
	/// saveFolder becomes a subfolder, so "saves" gives persistentDataPath + "/saves/".
	/// </summary>
	public static string GetSaveFolder()
	{
		if(string.IsNullOrEmpty(saveFolder))
		{
			return Application.persistentDataPath + "/";
		}
		else
		{
			return Application.persistentDataPath + "/" + saveFolder + "/";
		}
	}

	/// <summary>
	/// Advances the outer type by one through 0 to 9, wrapping 9 to 0, and updates the button
	/// label. If the new value lands on the inner type, the inner type is pushed one step forward
	/// too. For example, outer 3 with inner 4 becomes outer 4, inner 5. The character is then
	/// updated through RefreshOuterType and UpdateGenderedItems and redrawn.
	/// </summary>
	public void SwapOuterType()
	{
		character.outerTypeNumber++;

		if (character.outerTypeNumber > 9)
		{
			character.outerTypeNumber = 0;
		}

		// Labels follow the fixed order 0 Edgy through 9 Hipster, the same table used for the
		// inner button. GetComponentInParent finds the Text on the button's own object or its
		// nearest ancestor.
		switch (character.outerTypeNumber)
		{
			case 0:
				outerTypeButton.GetComponentInParent<Text>().text = "Edgy";
				break;

			case 1:
				outerTypeButton.GetComponentInParent<Text>().text = "Vintage";
				break;

			case 2:
				outerTypeButton.GetComponentInParent<Text>().text = "Hippy";
				break;

			case 3:
				outerTypeButton.GetComponentInParent<Text>().text = "Chic";
				break;

			case 4:
				outerTypeButton.GetComponentInParent<Text>().text = "Arty";
				break;

			case 5:
				outerTypeButton.GetComponentInParent<Text>().text = "Practical";
				break;

			case 6:
				outerTypeButton.GetComponentInParent<Text>().text = "Sporty";
				break;

			case 7:
				outerTypeButton.GetComponentInParent<Text>().text = "Glam";
				break;

			case 8:
				outerTypeButton.GetComponentInParent<Text>().text = "Geeky";
				break;

			case 9:
				outerTypeButton.GetComponentInParent<Text>().text = "Hipster";
				break;
		}

		// One step is enough here: inner was equal to outer, so moving it once always clears the
		// collision. With the wrap, inner 9 colliding with outer 9 becomes 0.
		if (character.outerTypeNumber == character.innerTypeNumber)
		{
			character.innerTypeNumber++;

			if (character.innerTypeNumber > 9)
			{
				character.innerTypeNumber = 0;
			}

			switch (character.innerTypeNumber)
			{
				case 0:
					innerTypeButton.GetComponentInParent<Text>().text = "Edgy";
					break;

				case 1:
					innerTypeButton.GetComponentInParent<Text>().text = "Vintage";
					break;

				case 2:
					innerTypeButton.GetComponentInParent<Text>().text = "Hippy";
					break;

				case 3:
					innerTypeButton.GetComponentInParent<Text>().text = "Chic";
					break;

				case 4:
					innerTypeButton.GetComponentInParent<Text>().text = "Arty";
					break;

				case 5:
					innerTypeButton.GetComponentInParent<Text>().text = "Practical";
					break;

				case 6:
					innerTypeButton.GetComponentInParent<Text>().text = "Sporty";
					break;

				case 7:
					innerTypeButton.GetComponentInParent<Text>().text = "Glam";
					break;

				case 8:
					innerTypeButton.GetComponentInParent<Text>().text = "Geeky";
					break;

				case 9:
					innerTypeButton.GetComponentInParent<Text>().text = "Hipster";
					break;
			}
		}

		// Both numbers are passed after any collision bump, so RefreshOuterType receives the final
		// pair.
		RefreshOuterType(character.outerTypeNumber, character.innerTypeNumber);
		UpdateGenderedItems();

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();
		bio.Populate(character);
	}

	/// <summary>
	/// Mirrors SwapOuterType but steps backward, wrapping 0 to 9. A collision pushes the inner type
	/// back one step too, so outer 0 with inner 9 becomes outer 9, inner 8.
	/// </summary>
	public void RetractOuterType()
	{
		character.outerTypeNumber--;

		if (character.outerTypeNumber < 0)
		{
			character.outerTypeNumber = 9;
		}

		switch (character.outerTypeNumber)
		{
			case 0:
				outerTypeButton.GetComponentInParent<Text>().text = "Edgy";
				break;

			case 1:
				outerTypeButton.GetComponentInParent<Text>().text = "Vintage";
				break;

			case 2:
				outerTypeButton.GetComponentInParent<Text>().text = "Hippy";
				break;

			case 3:
				outerTypeButton.GetComponentInParent<Text>().text = "Chic";
				break;

			case 4:
				outerTypeButton.GetComponentInParent<Text>().text = "Arty";
				break;

			case 5:
				outerTypeButton.GetComponentInParent<Text>().text = "Practical";
				break;

			case 6:
				outerTypeButton.GetComponentInParent<Text>().text = "Sporty";
				break;

			case 7:
				outerTypeButton.GetComponentInParent<Text>().text = "Glam";
				break;

			case 8:
				outerTypeButton.GetComponentInParent<Text>().text = "Geeky";
				break;

			case 9:
				outerTypeButton.GetComponentInParent<Text>().text = "Hipster";
				break;
		}

		if (character.outerTypeNumber == character.innerTypeNumber)
		{
			character.innerTypeNumber--;

			if (character.innerTypeNumber < 0)
			{
				character.innerTypeNumber = 9;
			}

			switch (character.innerTypeNumber)
			{
				case 0:
					innerTypeButton.GetComponentInParent<Text>().text = "Edgy";
					break;

				case 1:
					innerTypeButton.GetComponentInParent<Text>().text = "Vintage";
					break;

				case 2:
					innerTypeButton.GetComponentInParent<Text>().text = "Hippy";
					break;

				case 3:
					innerTypeButton.GetComponentInParent<Text>().text = "Chic";
					break;

				case 4:
					innerTypeButton.GetComponentInParent<Text>().text = "Arty";
					break;

				case 5:
					innerTypeButton.GetComponentInParent<Text>().text = "Practical";
					break;

				case 6:
					innerTypeButton.GetComponentInParent<Text>().text = "Sporty";
					break;

				case 7:
					innerTypeButton.GetComponentInParent<Text>().text = "Glam";
					break;

				case 8:
					innerTypeButton.GetComponentInParent<Text>().text = "Geeky";
					break;

				case 9:
					innerTypeButton.GetComponentInParent<Text>().text = "Hipster";
					break;
			}
		}

		RefreshOuterType(character.outerTypeNumber, character.innerTypeNumber);
		UpdateGenderedItems();

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();
		bio.Populate(character);
	}

	/// <summary>
	/// Advances the inner type, wrapping 9 to 0, and steps once more on a collision to skip over
	/// the outer type. For example, inner 2 with outer 3 goes to 3, then to 4. Unlike the
	/// outer-type buttons, this method rebuilds through RefreshInnerType, which replaces character.
	/// </summary>
	public void SwapInnerType()
	{
		character.innerTypeNumber++;

		if (character.innerTypeNumber > 9)
		{
			character.innerTypeNumber = 0;
		}

		switch (character.innerTypeNumber)
		{
			case 0:
				innerTypeButton.GetComponentInParent<Text>().text = "Edgy";
				break;

			case 1:
				innerTypeButton.GetComponentInParent<Text>().text = "Vintage";
				break;

			case 2:
				innerTypeButton.GetComponentInParent<Text>().text = "Hippy";
				break;

			case 3:
				innerTypeButton.GetComponentInParent<Text>().text = "Chic";
				break;

			case 4:
				innerTypeButton.GetComponentInParent<Text>().text = "Arty";
				break;

			case 5:
				innerTypeButton.GetComponentInParent<Text>().text = "Practical";
				break;

			case 6:
				innerTypeButton.GetComponentInParent<Text>().text = "Sporty";
				break;

			case 7:
				innerTypeButton.GetComponentInParent<Text>().text = "Glam";
				break;

			case 8:
				innerTypeButton.GetComponentInParent<Text>().text = "Geeky";
				break;

			case 9:
				innerTypeButton.GetComponentInParent<Text>().text = "Hipster";
				break;
		}


		if (character.outerTypeNumber == character.innerTypeNumber)
		{
			character.innerTypeNumber++;

			if (character.innerTypeNumber > 9)
			{
				character.innerTypeNumber = 0;
			}

			switch (character.innerTypeNumber)
			{
				case 0:
					innerTypeButton.GetComponentInParent<Text>().text = "Edgy";
					break;

				case 1:
					innerTypeButton.GetComponentInParent<Text>().text = "Vintage";
					break;

				case 2:
					innerTypeButton.GetComponentInParent<Text>().text = "Hippy";
					break;

				case 3:
					innerTypeButton.GetComponentInParent<Text>().text = "Chic";
					break;

				case 4:
					innerTypeButton.GetComponentInParent<Text>().text = "Arty";
					break;

				case 5:
					innerTypeButton.GetComponentInParent<Text>().text = "Practical";
					break;

				case 6:
					innerTypeButton.GetComponentInParent<Text>().text = "Sporty";
					break;

				case 7:
					innerTypeButton.GetComponentInParent<Text>().text = "Glam";
					break;

				case 8:
					innerTypeButton.GetComponentInParent<Text>().text = "Geeky";
					break;

				case 9:
					innerTypeButton.GetComponentInParent<Text>().text = "Hipster";
					break;
			}
		}

		// RefreshInnerType replaces the current character and receives the inner type after any
		// collision bump, so it rebuilds for the final value.
		RefreshInnerType(character.innerTypeNumber);

		// character was replaced inside RefreshInnerType, so characterVisuals must be pointed at
		// the new object before redrawing.
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();
		bio.Populate(character);
	}

}
