/*
 * Random personality, birthday and favourite-colour data are generated for a Character and stored
 * on it. CreatePersonality draws five signed scores within ranges chosen by outerTypeNumber and
 * keeps only their signs as Personality flags. MakeBirthdayHoroscope picks a date and hands it to
 * SetHoroscopeNumber. Stereotype lookups read the "stereotype_preferences_scoring" table with row
 * and column indices shifted by one, and MakePersonalityPreferences turns one of its scores into a
 * yes/no belief through SpreadsheetValue. GetFavouriteColor resolves the colour index chosen by
 * MakeFavouriteColor lazily and caches it on Personality, so it can only cache once a Personality
 * exists.
 */
using UnityEngine;

public class CharacterPersonalityHelper
{
	public static void CreatePersonality(Character character)
	{
		// Each score starts at 0, so an outerTypeNumber outside 0 to 9 leaves all five at 0 and
		// every flag below false.
		float active = 0;
		float control = 0;
		float intro = 0;
		float old = 0;
		float rom = 0;


		// Each type pins some scores to one sign and leaves the rest to chance. A float range of 0
		// to 10 always gives a false flag below. A range of -10 to 0 gives true except on an exact
		// 0 draw. A range of -10 to 10 can go either way. Type 0, for example, always ends with
		// pOld and pRom false.
		if(character.outerTypeNumber == 0)//ac  ctrl  intro  old   rom
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(0f, 10f);
			rom 	= UnityEngine.Random.Range(0f, 10f);
		}
		else if(character.outerTypeNumber == 1)
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(-10f, 0);
			rom 	= UnityEngine.Random.Range(-10f, 0);
		}
		else if(character.outerTypeNumber == 2)
		{
			active 			= UnityEngine.Random.Range(-10f, 0);
			control 			= UnityEngine.Random.Range(0f, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}
		else if(character.outerTypeNumber == 3)
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 0);
			intro		 	= UnityEngine.Random.Range(-10f, 0);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}
		else if(character.outerTypeNumber == 4)
		{
			active 			= UnityEngine.Random.Range(0f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 0);
		}
		else if(character.outerTypeNumber == 5)
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 0);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(-10f, 0);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}
		else if(character.outerTypeNumber == 6)
		{
			active 			= UnityEngine.Random.Range(-10f, 0);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(0, 10f);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}
		else if(character.outerTypeNumber == 7)
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(0, 10f);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(0, 10f);
		}
		else if(character.outerTypeNumber == 8)
		{
			active 			= UnityEngine.Random.Range(0, 10f);
			control 			= UnityEngine.Random.Range(-10f, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 0);
			old 			= UnityEngine.Random.Range(-10f, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}
		else if(character.outerTypeNumber == 9)
		{
			active 			= UnityEngine.Random.Range(-10f, 10f);
			control 			= UnityEngine.Random.Range(0, 10f);
			intro		 	= UnityEngine.Random.Range(-10f, 10f);
			old 			= UnityEngine.Random.Range(0, 10f);
			rom 	= UnityEngine.Random.Range(-10f, 10f);
		}

		// Only the sign survives: a negative score sets the flag, and 0 or above clears it.
		if(active < 0)
		{
			character.Personality.pActive = true;
		}
		else
		{
			character.Personality.pActive = false;
		}

		if(control < 0)
		{
			character.Personality.pControl = true;
		}
		else
		{
			character.Personality.pControl = false;
		}

		if(intro < 0)
		{
			character.Personality.pIntro = true;
		}
		else
		{
			character.Personality.pIntro = false;
		}

		if(old < 0)
		{
			character.Personality.pOld = true;
		}
		else
		{
			character.Personality.pOld = false;
		}

		if(rom < 0)
		{
			character.Personality.pRom = true;
		}
		else
		{
			character.Personality.pRom = false;
		}
	}

	/// <summary>
	/// Turns a table score into a biased coin. A score of 2 or more is always true, -2 or less is
	/// always false, and 0 is left to ToolBox.RandomBool.
	/// </summary>
	static bool SpreadsheetValue(int score)
	{
		if(score >= 2)
		{
			return true;
		}
		else if(score == 1)
		{
			// Integer Random.Range excludes its maximum, so pick runs from 0 to 99. pick <= 80
			// covers 81 of those 100 values, so a score of 1 gives true about 81% of the time.
			int pick = Random.Range(0, 100);

			if(pick <= 80)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(score == 0)
		{
			return ToolBox.RandomBool();
		}
		else if(score == -1)
		{
			// Mirrors the score 1 case: 81 of 100 draws give false.
			int pick = Random.Range(0, 100);

			if(pick <= 80)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else if(score <= -2)
		{
			return false;
		}
		else
		{
			Debug.LogWarning("Error: " + score);
			return false;
		}
	}


	public static void MakeBirthdayHoroscope(Character character)
	{
		// Integer Random.Range excludes 13, so months run from 1 to 12. The day range uses the
		// non-leap year 2015, so February days stop at 28; the +1 makes the month's last day
		// reachable.
		character.birthdayMonth = Random.Range(1, 13);
		character.birthdayDay = Random.Range(1, System.DateTime.DaysInMonth(2015, character.birthdayMonth) + 1);
		// Recomputed here so horoscopeNumber matches the freshly drawn date.
		SetHoroscopeNumber(character);
	}

	/// <summary>
	/// Maps month and day to a number from 0 to 11, splitting each month at a cut-off day. Days
	/// before the cut-off keep the number running into that month, and later days take the next
	/// one. For example, 20 March gives 11 and 21 March gives 0. December wraps to 9, and January
	/// moves from 9 to 10. A month outside 1 to 12 leaves 0.
	/// </summary>
	public static void SetHoroscopeNumber(Character character)
	{
		int numb = 0;

		if(character.birthdayMonth == 1)//jan
		{
			if(character.birthdayDay < 21)
			{
				numb = 9;
			}
			else
			{
				numb = 10;
			}
		}
		else if(character.birthdayMonth == 2)//feb
		{
			if(character.birthdayDay < 19)
			{
				numb = 10;
			}
			else
			{
				numb = 11;
			}
		}
		else if(character.birthdayMonth == 3)//mar
		{
			if(character.birthdayDay < 21)
			{
				numb = 11;
			}
			else
			{
				numb = 0;
			}
		}
		else if(character.birthdayMonth == 4)//apr
		{
			if(character.birthdayDay < 21)
			{
				numb = 0;
			}
			else
			{
				numb = 1;
			}
		}
		else if(character.birthdayMonth == 5)//may
		{
			if(character.birthdayDay < 21)
			{
				numb = 1;
			}
			else
			{
				numb = 2;
			}
		}
		else if(character.birthdayMonth == 6)//jun
		{
			if(character.birthdayDay < 22)
			{
				numb = 2;
			}
			else
			{
				numb = 3;
			}
		}
		else if(character.birthdayMonth == 7)//jul
		{
			if(character.birthdayDay < 23)
			{
				numb = 3;
			}
			else
			{
				numb = 4;
			}
		}
		else if(character.birthdayMonth == 8)//aug
		{
			if(character.birthdayDay < 24)
			{
				numb = 4;
			}
			else
			{
				numb = 5;
			}
		}
		else if(character.birthdayMonth == 9)//sep
		{
			if(character.birthdayDay < 24)
			{
				numb = 5;
			}
			else
			{
				numb = 6;
			}
		}
		else if(character.birthdayMonth == 10)//oct
		{
			if(character.birthdayDay < 24)
			{
				numb = 6;
			}
			else
			{
				numb = 7;
			}
		}
		else if(character.birthdayMonth == 11)//nov
		{
			if(character.birthdayDay < 23)
			{
				numb = 7;
			}
			else
			{
				numb = 8;
			}
		}
		else if(character.birthdayMonth == 12)//dec
		{
			if(character.birthdayDay < 22)
			{
				numb = 8;
			}
			else
			{
				numb = 9;
			}
		}


		character.horoscopeNumber = numb;
	}

	/// <summary>
	/// Reads the judge's row and the subject's column. Both stereotype indices are shifted by one,
	/// so index 0 of the table is never used for a stereotype. int.Parse throws if that cell is not
	/// an integer.
	/// </summary>
	public static int GetStereotypeScore(int judgeSterotype, int subjectStereotype)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");

		int indexOffset = 1;
		int indexJudge = judgeSterotype + indexOffset;
		int indexSubject = subjectStereotype + indexOffset;
		int score = int.Parse(table.arrayData[indexJudge][indexSubject]);

		return score;
	}

	public static void MakePersonalityPreferences(Character character)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");

		int indexOffset = 1;
		int stereoIndex = character.outerTypeNumber + indexOffset;


		// Column 12 of the character's stereotype row holds the horoscope score. SpreadsheetValue
		// turns it into a probabilistic belief: a score of 1, for example, makes horoscopeBelief
		// true about 81% of the time.
		int horoscopeScore = int.Parse(table.arrayData[stereoIndex][12]);
		character.Personality.horoscopeBelief = SpreadsheetValue(horoscopeScore);
	}

	public static void MakeFavouriteColor(Character character)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
		// Only the row index is stored here; GetFavouriteColor turns it into a Color on first use.
		character.Personality.favouriteColorIndex = CharacterAppearance.RandomStereotypePreference(table, character);
	}

	public static Color GetFavouriteColor(Character character)
	{
		// Without a Personality nothing can be cached, so every call returns either the kitty's
		// fixed table colour or white for anyone else.
		if (character.Personality == null)
		{
			if((object)character == (object)GameWorld.GameState.kitty)
			{
				SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
				return CharacterAppearance.StringToColor(table.arrayData[19][1]);
			}

			return Color.white;
		}

		// White marks an unresolved colour. The index is looked up once and the result cached, so
		// later calls skip the table. Index 0 is treated as no colour: it returns white and caches
		// nothing.
		if (character.Personality.favouriteColor == Color.white)
		{
			if (character.Personality.favouriteColorIndex == 0)
			{
				return Color.white;
			}

			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
			Color color = CharacterAppearance.StringToColor(table.arrayData[character.Personality.favouriteColorIndex][1]);
			character.Personality.favouriteColor = color;
		}

		return character.Personality.favouriteColor;
	}
}
