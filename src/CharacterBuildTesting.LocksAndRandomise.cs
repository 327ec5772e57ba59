/*
 * Drives a character builder's lock toggles and its per-attribute randomise buttons. Each Lock
 * method flips one boolean and tints its button's Image white when locked and black when unlocked.
 * Each Randomise method rolls a new value into the shared character only when its lock flag is
 * false. It then rewrites the matching label, and in every method except RandomiseHairStyle it
 * does so only while the page holding that label (Page1, Page2 or Page3) is active. Locked or not,
 * every Randomise method then hands character to characterVisuals, calls GenerateCharacter and
 * calls bio.Populate, so each press rebuilds the visuals and the bio. Several appearance rolls
 * branch on character.genderNumber, where 0 takes the male ranges or tables and any other value
 * the female ones, and RandomiseBirthday reads the maxDaysInCurrentMonth that RandomiseBirthmonth
 * writes.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterBuildTesting : MonoBehaviour 
{
	/// <summary>
	/// Flips oldFashionedLocked and shows the new state on the button: white on its Image marks
	/// locked and black marks unlocked, the same convention the other four Lock methods follow.
	/// </summary>
	public void LockOldFashioned()
	{
		oldFashionedLocked = !oldFashionedLocked;
		if (oldFashionedLocked)
		{
			oldfashionedLockButton.GetComponent<Image> ().color = Color.white;
		}
		else
		{
			oldfashionedLockButton.GetComponent<Image> ().color = Color.black;
		}
	}

	public void LockRomantic()
	{
		romanticLocked = !romanticLocked;
		if (romanticLocked)
		{
			romanticLockButton.GetComponent<Image> ().color = Color.white;
		}
		else
		{
			romanticLockButton.GetComponent<Image> ().color = Color.black;
		}
	}

	/// <summary>
	/// The flag is guilt1Locked while the button is guilty1LockButton, so keep each flag paired
	/// with its own button when adding or copying slots.
	/// </summary>
	public void LockGuilty1()
	{
		guilt1Locked = !guilt1Locked;
		if (guilt1Locked)
		{
			guilty1LockButton.GetComponent<Image> ().color = Color.white;
		}
		else
		{
			guilty1LockButton.GetComponent<Image> ().color = Color.black;
		}
	}

	public void LockGuilty2()
	{
		guilt2Locked = !guilt2Locked;
		if (guilt2Locked)
		{
			guilty2LockButton.GetComponent<Image> ().color = Color.white;
		}
		else
		{
			guilty2LockButton.GetComponent<Image> ().color = Color.black;
		}
	}

	public void LockGuilty3()
	{
		guilt3Locked = !guilt3Locked;
		if (guilt3Locked)
		{
			guilty3LockButton.GetComponent<Image> ().color = Color.white;
		}
		else
		{
			guilty3LockButton.GetComponent<Image> ().color = Color.black;
		}
	}

	public void RandomiseSexuality()
	{
		// When sexualityLocked is true the stored sexualityNumber is kept, but the visuals and bio
		// below are still rebuilt from it.
		if (!sexualityLocked)
		{
			// The integer Random.Range excludes its upper bound, so rand is 0, 1 or 2.
			int rand = Random.Range (0, 3);
			character.sexualityNumber = rand;


			// While Page1 is inactive only the data changes, and the label keeps its old text.
			if (Page1.activeInHierarchy)
			{
				if (character.sexualityNumber == 0)
				{
					// GetComponentInParent searches the button's own GameObject first and then its
					// ancestors for the Text that shows the value.
					sexualityButton.GetComponentInParent<Text> ().text = "Straight";
				}
				else if (character.sexualityNumber == 1)
				{
					sexualityButton.GetComponentInParent<Text> ().text = "Gay";
				}
				else
				{
					// Any value other than 0 or 1 lands here, and the roll above can only produce
					// 2.
					sexualityButton.GetComponentInParent<Text> ().text = "Bisexual";
				}
			}
		}
			
		// Runs whether or not a roll happened, so a locked press still regenerates the visuals and
		// repopulates the bio from the current character.
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);

	}

	public void RandomiseGender()
	{
		if (!genderLocked)
		{
			// Gives 0 or 1, which is passed to RefreshGender rather than written to genderNumber
			// directly.
			int rand = Random.Range (0, 2);

			RefreshGender (rand);

			if (Page1.activeInHierarchy)
			{
				// Reads character.genderNumber, not rand, so the label reflects whatever
				// RefreshGender stored.
				if (character.genderNumber == 0)
				{
					genderButton.GetComponentInParent<Text> ().text = "Male";
				}
				else
				{
					genderButton.GetComponentInParent<Text> ().text = "Female";
				}
			}
		}

		// Called even when gender is locked, so gender-dependent items are refreshed on every
		// press before the visuals are rebuilt.
		UpdateGenderedItems ();

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseOuterType()
	{
		if (!outerTypelocked)
		{
			// Gives 0 to 9 inclusive, and these ten values match the ten labels in the switches
			// below.
			character.outerTypeNumber = Random.Range (0, 10);

			// Keeps the outer and inner types different. If inner is locked, outer steps forward
			// instead and wraps from 9 to 0, so with inner locked at 9 a roll of 9 gives outer 0.
			if (innerTypeLocked && character.outerTypeNumber == character.innerTypeNumber)
			{
				character.outerTypeNumber++;
				if (character.outerTypeNumber > 9)
				{
					character.outerTypeNumber = 0;
				}
			}
			else if (character.outerTypeNumber == character.innerTypeNumber)
			{
				// Inner is unlocked here, so inner steps forward and wraps instead; a roll of 4
				// against inner 4 leaves outer at 4 and makes inner 5. One step always resolves
				// the clash because the two values were equal.
				character.innerTypeNumber++;
				if (character.innerTypeNumber > 9)
				{
					character.innerTypeNumber = 0;
				}
			}

			// Both numbers are passed because inner may have just moved; UpdateGenderedItems runs
			// only inside this unlocked branch.
			RefreshOuterType (character.outerTypeNumber, character.innerTypeNumber);		
			UpdateGenderedItems ();

			if (Page1.activeInHierarchy)
			{
				switch (character.outerTypeNumber)
				{
				case 0:
					outerTypeButton.GetComponentInParent<Text> ().text = "Edgy";
					break;
				case 1:
					outerTypeButton.GetComponentInParent<Text> ().text = "Vintage";
					break;
				case 2:
					outerTypeButton.GetComponentInParent<Text> ().text = "Hippy";
					break;
				case 3:
					outerTypeButton.GetComponentInParent<Text> ().text = "Chic";
					break;
				case 4:
					outerTypeButton.GetComponentInParent<Text> ().text = "Arty";
					break;
				case 5:
					outerTypeButton.GetComponentInParent<Text> ().text = "Practical";
					break;
				case 6:
					outerTypeButton.GetComponentInParent<Text> ().text = "Sporty";
					break;
				case 7:
					outerTypeButton.GetComponentInParent<Text> ().text = "Glam";
					break;
				case 8:
					outerTypeButton.GetComponentInParent<Text> ().text = "Geeky";
					break;
				case 9:
					outerTypeButton.GetComponentInParent<Text> ().text = "Hipster";
					break;
				}

				// The inner label is rewritten too, since the clash handling above can change the
				// inner type.
				switch (character.innerTypeNumber)
				{
				case 0:
					innerTypeButton.GetComponentInParent<Text> ().text = "Edgy";
					break;
				case 1:
					innerTypeButton.GetComponentInParent<Text> ().text = "Vintage";
					break;
				case 2:
					innerTypeButton.GetComponentInParent<Text> ().text = "Hippy";
					break;
				case 3:
					innerTypeButton.GetComponentInParent<Text> ().text = "Chic";
					break;
				case 4:
					innerTypeButton.GetComponentInParent<Text> ().text = "Arty";
					break;
				case 5:
					innerTypeButton.GetComponentInParent<Text> ().text = "Practical";
					break;
				case 6:
					innerTypeButton.GetComponentInParent<Text> ().text = "Sporty";
					break;
				case 7:
					innerTypeButton.GetComponentInParent<Text> ().text = "Glam";
					break;
				case 8:
					innerTypeButton.GetComponentInParent<Text> ().text = "Geeky";
					break;
				case 9:
					innerTypeButton.GetComponentInParent<Text> ().text = "Hipster";
					break;
				}
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);

	}

	public void RandomiseInnerType()
	{
		if (!innerTypeLocked)
		{
			// Gives 0 to 9. Here a clash always moves inner and never outer, so outerTypeLocked is
			// not consulted.
			character.innerTypeNumber = Random.Range (0, 10);			

			if (character.outerTypeNumber == character.innerTypeNumber)
			{
				character.innerTypeNumber++;
				// Wraps from 9 to 0, so outer 9 with a roll of 9 gives inner 0.
				if(character.innerTypeNumber > 9)
				{
					character.innerTypeNumber = 0;
				}
			}
			// Only the inner number is passed, and RefreshOuterType is not called here.
			RefreshInnerType(character.innerTypeNumber);

			if (Page1.activeInHierarchy)
			{		
				switch (character.innerTypeNumber)
				{
				case 0:
					innerTypeButton.GetComponentInParent<Text> ().text = "Edgy";
					break;
				case 1:
					innerTypeButton.GetComponentInParent<Text> ().text = "Vintage";
					break;
				case 2:
					innerTypeButton.GetComponentInParent<Text> ().text = "Hippy";
					break;
				case 3:
					innerTypeButton.GetComponentInParent<Text> ().text = "Chic";
					break;
				case 4:
					innerTypeButton.GetComponentInParent<Text> ().text = "Arty";
					break;
				case 5:
					innerTypeButton.GetComponentInParent<Text> ().text = "Practical";
					break;
				case 6:
					innerTypeButton.GetComponentInParent<Text> ().text = "Sporty";
					break;
				case 7:
					innerTypeButton.GetComponentInParent<Text> ().text = "Glam";
					break;
				case 8:
					innerTypeButton.GetComponentInParent<Text> ().text = "Geeky";
					break;
				case 9:
					innerTypeButton.GetComponentInParent<Text> ().text = "Hipster";
					break;
				}
			}
		}
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);

	}

	public void RandomiseOccupation()
	{
		if (!occupationLocked)
		{
			// Fetches the table on each press and then picks a row index. Random.Range excludes
			// its upper bound Length - 1, so with 20 rows the pick is 1 to 18 and row 0 is never
			// chosen.
			SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("occupations");

			selectedOccupation = Random.Range(1, temp.arrayData.Length - 1);

			if (Page1.activeInHierarchy)
			{
				// Column 1 of the chosen row holds the label text, shown with its first letter
				// upper-cased.
				occupationButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [selectedOccupation] [1]);
			}
		}

		// Runs even when locked, rebuilding the key from the last selectedOccupation. Indices
		// below 10 get a leading zero, so 7 gives #jobName07 and 12 gives #jobName12, which keeps
		// the number two digits wide up to 99.
		if (selectedOccupation < 10)
		{
			character.Occupation.occupationKey = "#jobName0" + selectedOccupation.ToString ();
		}
		else
		{
			character.Occupation.occupationKey = "#jobName" + selectedOccupation.ToString ();
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseStarRating()
	{
		if (!starRatingLocked)
		{
			// Gives 1 to 4, since the upper bound 5 is excluded.
			character.Occupation.successLevel = Random.Range (1, 5);

			if (Page1.activeInHierarchy)
			{
				starRatingButton.GetComponentInParent<Text> ().text = character.Occupation.successLevel.ToString ();
			}
		}
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseBirthday()
	{
		if (!birthdayLocked)
		{
			// The day is drawn from 1 to maxDaysInCurrentMonth, the limit last set for the month,
			// so a 30-day month gives 1 to 30.
			this.character.birthdayDay = Random.Range (1, maxDaysInCurrentMonth + 1);

			if (Page1.activeInHierarchy)
			{
				birthdayButton.GetComponentInParent<Text> ().text = character.birthdayDay.ToString ();
			}
		}

		// The horoscope index is derived from month and day even when the day is locked. Each
		// month splits at a cutoff day into two consecutive indices, with 0 starting on March 21
		// and 11 ending on March 20; for example, February 18 gives 10 and February 19 gives 11. A
		// month outside 1 to 12 leaves the index at 0.
		int horoscopeNumber = 0;

		if (character.birthdayMonth == 1)
		{
			// In January, days 1 to 20 give 9, the same index that December 22 onward gives, so 9
			// spans the year boundary.
			if (character.birthdayDay < 21)
			{
				horoscopeNumber = 9;
			}
			else
			{
				horoscopeNumber = 10;
			}
		}

		else if (character.birthdayMonth == 2)
		{
			if (character.birthdayDay < 19)
			{
				horoscopeNumber = 10;
			}
			else
			{
				horoscopeNumber = 11;
			}
		}

		else if (character.birthdayMonth == 3)
		{
			if (character.birthdayDay < 21)
			{
				horoscopeNumber = 11;
			}
			else
			{
				horoscopeNumber = 0;
			}

		}

		else if (character.birthdayMonth == 4)
		{
			if (character.birthdayDay < 21)
			{
				horoscopeNumber = 0;
			}
			else
			{
				horoscopeNumber = 1;
			}
		}

		else if (character.birthdayMonth == 5)
		{
			if (character.birthdayDay < 21)
			{
				horoscopeNumber = 1;
			}
			else
			{
				horoscopeNumber = 2;
			}
		}

		else if (character.birthdayMonth == 6)
		{
			if (character.birthdayDay < 22)
			{
				horoscopeNumber = 2;
			}
			else
			{
				horoscopeNumber = 3;
			}
		}
		else if (character.birthdayMonth == 7)
		{
			if (character.birthdayDay < 23)
			{
				horoscopeNumber = 3;
			}
			else
			{
				horoscopeNumber = 4;
			}
		}
		else if (character.birthdayMonth == 8)
		{
			if (character.birthdayDay < 24)
			{
				horoscopeNumber = 4;
			}
			else
			{
				horoscopeNumber = 5;
			}
		}
		else if (character.birthdayMonth == 9)
		{
			if (character.birthdayDay < 24)
			{
				horoscopeNumber = 5;
			}
			else
			{
				horoscopeNumber = 6;
			}
		}
		else if (character.birthdayMonth == 10)
		{
			if (character.birthdayDay < 24)
			{
				horoscopeNumber = 6;
			}
			else
			{
				horoscopeNumber = 7;
			}
		}
		else if (character.birthdayMonth == 11)
		{
			if (character.birthdayDay < 23)
			{
				horoscopeNumber = 7;
			}
			else
			{
				horoscopeNumber = 8;
			}
		}
		else if (character.birthdayMonth == 12)
		{
			if (character.birthdayDay < 22)
			{
				horoscopeNumber = 8;
			}
			else
			{
				horoscopeNumber = 9;
			}
		}


		// The same month-and-day ladder appears in RandomiseBirthmonth, so any cutoff change has
		// to be made in both places to keep the indices consistent.
		this.character.horoscopeNumber = horoscopeNumber;


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseBirthmonth()
	{
		//Locking just the day of the month allows the player to always stay safe within their star sign if they wanted to.
		if (!birthmonthLocked)
		{
			// Gives 1 to 12 inclusive.
			this.character.birthdayMonth = Random.Range (1, 13);
			// Caps February at 29 days, April, June, September and November at 30, and every other
			// month at 31. The switch below writes the same values again when Page1 is active.
			maxDaysInCurrentMonth = character.birthdayMonth == 2 ? 29 : (character.birthdayMonth == 4 || character.birthdayMonth == 6 || character.birthdayMonth == 9 || character.birthdayMonth == 11) ? 30 : 31;
			if (Page1.activeInHierarchy)
			{
				switch (character.birthdayMonth)
				{
				case 1:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "January";
					break;
				case 2:
					maxDaysInCurrentMonth = 29;
					birthmonthButton.GetComponentInParent<Text> ().text = "Feburary";
					break;
				case 3:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "March";
					break;
				case 4:
					maxDaysInCurrentMonth = 30;
					birthmonthButton.GetComponentInParent<Text> ().text = "April";
					break;
				case 5:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "May";
					break;
				case 6:
					maxDaysInCurrentMonth = 30;
					birthmonthButton.GetComponentInParent<Text> ().text = "June";
					break;
				case 7:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "July";
					break;
				case 8:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "August";
					break;
				case 9:
					maxDaysInCurrentMonth = 30;
					birthmonthButton.GetComponentInParent<Text> ().text = "September";
					break;
				case 10:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "October";
					break;
				case 11:
					maxDaysInCurrentMonth = 30;
					birthmonthButton.GetComponentInParent<Text> ().text = "November";
					break;
				case 12:
					maxDaysInCurrentMonth = 31;
					birthmonthButton.GetComponentInParent<Text> ().text = "December";
					break;
				}
			}

			// If day is too high for the current month, reset to current day max.
			if (character.birthdayDay > maxDaysInCurrentMonth)
			{
				// For example, day 31 with a new month of 4 becomes 30, and February turns 30 or
				// 31 into 29. This clamp runs only when the month was re-rolled.
				character.birthdayDay = maxDaysInCurrentMonth;
			}
		}

        // Recomputed here as well because a new month can change the sign without touching the
        // day; day 25 moving from month 1 to month 7 changes the index from 10 to 4.
        int horoscopeNumber = 0;

        if (character.birthdayMonth == 1)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeNumber = 9;
            }
            else
            {
                horoscopeNumber = 10;
            }
        }

        else if (character.birthdayMonth == 2)
        {
            if (character.birthdayDay < 19)
            {
                horoscopeNumber = 10;
            }
            else
            {
                horoscopeNumber = 11;
            }
        }

        else if (character.birthdayMonth == 3)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeNumber = 11;
            }
            else
            {
                horoscopeNumber = 0;
            }

        }

        else if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeNumber = 0;
            }
            else
            {
                horoscopeNumber = 1;
            }
        }

        else if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeNumber = 1;
            }
            else
            {
                horoscopeNumber = 2;
            }
        }

        else if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeNumber = 2;
            }
            else
            {
                horoscopeNumber = 3;
            }
        }
        else if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeNumber = 3;
            }
            else
            {
                horoscopeNumber = 4;
            }
        }
        else if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeNumber = 4;
            }
            else
            {
                horoscopeNumber = 5;
            }
        }
        else if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeNumber = 5;
            }
            else
            {
                horoscopeNumber = 6;
            }
        }
        else if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeNumber = 6;
            }
            else
            {
                horoscopeNumber = 7;
            }
        }
        else if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeNumber = 7;
            }
            else
            {
                horoscopeNumber = 8;
            }
        }
        else if (character.birthdayMonth == 12)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeNumber = 8;
            }
            else
            {
                horoscopeNumber = 9;
            }
        }


        this.character.horoscopeNumber = horoscopeNumber;

        characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseSkinTone()
	{
		if (!skinToneLocked)
		{
			SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("colour_skin");

			// Uses the same row-picking rule as occupations, so row 0 is never chosen. The skin
			// label comes from column 0 and is shown on Page2.
			this.character.Appearance.colour_skin = Random.Range(1, temp.arrayData.Length - 1);
			if (Page2.activeInHierarchy)
			{
				skinColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [this.character.Appearance.colour_skin] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseFaceType()
	{
		if (!faceTypeLocked)
		{
			// A genderNumber of 0 takes male faces 1 to 4, and any other value takes female faces
			// 5 to 8.
			if (character.genderNumber == 0)
			{
				this.character.Appearance.face = Random.Range(1, 5);

				if (Page2.activeInHierarchy)
				{
					faceTypeButton.GetComponentInParent<Text>().text = "Male " + this.character.Appearance.face.ToString();
				}
			}
			else
			{
				this.character.Appearance.face = Random.Range(5, 9);

				if (Page2.activeInHierarchy)
				{
					// Female ids are renumbered from 1 for display, so face 7 reads Female 3.
					faceTypeButton.GetComponentInParent<Text>().text = "Female " + (this.character.Appearance.face - 4).ToString();
				}
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseNoseType()
	{
		if (!noseTypeLocked)
		{
			// Gives 1 to 10, with no gender split.
			this.character.Appearance.nose = Random.Range(1, 11);
			if (Page2.activeInHierarchy)
			{
				noseTypeButton.GetComponentInParent<Text> ().text = "Nose " + this.character.Appearance.nose;
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}
		
	public void RandomiseMouthType()
	{
		if (!mouthTypeLocked)
		{
			if (character.genderNumber == 0)
			{
				// Male mouths are 1 to 2 and female mouths 3 to 4. The female label subtracts 2,
				// so mouth 4 reads Female 2.
				this.character.Appearance.mouth = Random.Range (1, 3);

				if (Page2.activeInHierarchy)
				{
					mouthTypeButton.GetComponentInParent<Text>().text = "Male " + this.character.Appearance.mouth.ToString();
				}
			}
			else
			{
				this.character.Appearance.mouth = Random.Range(3, 5);
				if (Page2.activeInHierarchy)
				{
					mouthTypeButton.GetComponentInParent<Text>().text = "Female " + (this.character.Appearance.mouth - 2).ToString();
				}
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseHairStyle()
	{
		if (!hairStyleLocked)
		{
			SpreadsheetTable temp;

			// The table follows genderNumber: 0 reads hairstyles_male and anything else reads
			// hairstyles_female.
			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("hairstyles_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("hairstyles_female");
			}
				
			this.character.Appearance.hairstyle = Random.Range (1, temp.arrayData.Length - 1);
			// Unlike the other rolls, this label is written without a page check and without
			// FirstCharToUpper, using column 0 as stored.
			hairStyleButton.GetComponentInParent<Text> ().text = temp.arrayData [this.character.Appearance.hairstyle] [0];
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseHairColour()
	{
		if (!hairColourLocked)
		{
			// The same hair-colour table is used whatever the gender.
			SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("colour_hair_male");
			this.character.Appearance.colour_hair = Random.Range(1, temp.arrayData.Length - 1);

			if (Page2.activeInHierarchy)
			{
				hairColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [this.character.Appearance.colour_hair] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseEyeStyle()
	{
		if (!eyeStyleLocked)
		{
			if (character.genderNumber == 0)
			{
				// Male eyes are 1 to 8 and female eyes 9 to 16. The female label subtracts 8, so
				// eyes 12 reads Female 4.
				this.character.Appearance.eyes = Random.Range(1, 9);

				if (Page2.activeInHierarchy)
				{
					eyeStyleButton.GetComponentInParent<Text>().text = "Male " + this.character.Appearance.eyes.ToString();
				}
			}
			else
			{
				this.character.Appearance.eyes = Random.Range(9, 17);

				if (Page2.activeInHierarchy)
				{
					eyeStyleButton.GetComponentInParent<Text>().text = "Female " + (this.character.Appearance.eyes - 8).ToString();
				}
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseEyeColour()
	{
		if (!eyeColourLocked)
		{
			SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("colour_eyes");

			this.character.Appearance.colour_eyes = Random.Range(1, temp.arrayData.Length - 1);
			if (Page2.activeInHierarchy)
			{
				eyeColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [this.character.Appearance.colour_eyes] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseFacialHair()
	{
		if (!facialHairLocked)
		{
			// Only a genderNumber of 0 rolls facial hair, taking its label from column 2; any
			// other gender gets the fixed value 1, shown as None.
			if (character.genderNumber == 0)
			{
				SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("facial_hair"); 

				this.character.Appearance.facial_hair = Random.Range( 1, temp.arrayData.Length - 1);
				if (Page2.activeInHierarchy)
				{
					facialHairButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [this.character.Appearance.facial_hair] [2]);
				}
			}
			else
			{
				this.character.Appearance.facial_hair = 1;

				if (Page2.activeInHierarchy)
				{
					facialHairButton.GetComponentInParent<Text> ().text = "None";
				}
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseMakeUp()
	{
		if (!makeUpLocked)
		{
			SpreadsheetTable temp = SpreadsheetDatabase.Instance.GetTable ("make_up");

			this.character.Appearance.make_up = Random.Range(1, temp.arrayData.Length - 1);
			if (Page2.activeInHierarchy)
			{
				// The make-up label comes from column 1, not column 0 as in the colour tables.
				makeUpButton.GetComponentInParent<Text> ().text = FirstCharToUpper (temp.arrayData [this.character.Appearance.make_up] [1]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseEyebrows()
	{
		if (!eyebrowsLocked)
		{
			// Gives 1 to 4.
			this.character.Appearance.eyebrows = Random.Range(1, 5);
			if (Page2.activeInHierarchy)
			{
				eyebrowStyleButton.GetComponentInParent<Text> ().text = "Eyebrow " + this.character.Appearance.eyebrows;
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseInnerClothes()
	{
		if (!innerLocked)
		{
			SpreadsheetTable temp;

			// Inner clothes, outer clothes and headwear each pick a gendered table and take their
			// label from column 3. Their colours share colour_clothes_male or
			// colour_clothes_female and take column 0, and all of these are shown on Page3.
			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("clothing_inner_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("clothing_inner_female");
			}

			this.character.Appearance.clothing_inner = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				innerClothesButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.clothing_inner] [3]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseInnerClothesColour()
	{
		if (!innerColourLocked)
		{
			SpreadsheetTable temp;

			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_female");
			}

			// Inner, outer and headwear colours are rolled independently, so two of them can land
			// on the same row.
			this.character.Appearance.colour_clothes_inner = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				innerClothesColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.colour_clothes_inner] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseOuterClothes()
	{
		if (!outerLocked)
		{
			SpreadsheetTable temp;

			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("clothing_outer_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("clothing_outer_female");
			}

			this.character.Appearance.clothing_outer = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				outerClothesButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.clothing_outer] [3]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseOuterClothesColour()
	{
		if (!outerColourLocked)
		{
			SpreadsheetTable temp;

			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_female");
			}

			this.character.Appearance.colour_clothes_outer = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				outerClothesColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.colour_clothes_outer] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseHeadwear()
	{
		if (!headwearLocked)
		{
			SpreadsheetTable temp;

			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("accessories_hair_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("accessories_hair_female");
			}

			this.character.Appearance.accessories_hair = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				headwearButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.accessories_hair] [3]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}

	public void RandomiseHeadwearColour()
	{
		if (!headwearColourLocked)
		{
			SpreadsheetTable temp;

			if (character.genderNumber == 0)
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_male");
			}
			else
			{
				temp = SpreadsheetDatabase.Instance.GetTable ("colour_clothes_female");
			}

			// The result goes into colour_hair_accessory, drawn from the same clothes colour
			// tables as the garments.
			this.character.Appearance.colour_hair_accessory = Random.Range(1, temp.arrayData.Length - 1);

			if (Page3.activeInHierarchy)
			{
				headwearColourButton.GetComponentInParent<Text> ().text = FirstCharToUpper(temp.arrayData [this.character.Appearance.colour_hair_accessory] [0]);
			}
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter ();

		bio.Populate (character);
	}
}
