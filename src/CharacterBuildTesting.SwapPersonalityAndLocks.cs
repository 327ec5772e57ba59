/*
 * Responds to button clicks on a character-building test screen by stepping choices through
 * spreadsheet tables for hobby, guilty-pleasure and habit slots, flipping five two-way personality
 * traits, and toggling per-attribute lock flags. Each selection or trait method edits the shared
 * character's Personality and updates its button's label. It then hands character to
 * characterVisuals, calls GenerateCharacter and refills bio. Table cyclers keep their selected
 * index between 1 and the table's last row, wrapping at both ends, and store a key built from a
 * prefix and that index padded to two digits. Lock methods flip a bool and recolor the matching
 * button's Image, without regenerating anything.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public partial class CharacterBuildTesting : MonoBehaviour
{

	/// <summary>
	/// Advances the third hobby slot to the next row of the "interests" table. Example: an
	/// arrayData.Length of 25 gives valid picks 1 to 24, and from 24 the increment yields 25, which
	/// exceeds 24, so it wraps to 1. Row 0 is never landed on by this wrap.
	/// </summary>
	public void SwapSelectedHobby3() {

		// Fetched on each call, so the wrap bound below always uses the table's current row count.
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedHobby3 += 1;

		// The upper bound is Length-1 because rows are indexed from 0. The table needs at least
		// two rows, since with only one the wrap sets 1 and the lookup below reads arrayData[1],
		// which throws IndexOutOfRangeException.
		if (selectedHobby3 > table.arrayData.Length-1)
		{
			selectedHobby3 = 1;
		}

		// GetComponentInParent searches the button's own GameObject and then its ancestors, so the
		// label Text may sit on either; column 3 of the chosen row supplies the shown name.
		hobby3Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedHobby3][3]);

		// Pads the index to two digits for the stored key: 7 becomes "#interestName07" and 12
		// becomes "#interestName12". Indexes of 100 or more come out with three digits, since only
		// values under 10 get the extra zero.
		if (selectedHobby3 < 10)
		{
			// Slot 2 is the third entry, so hobbies must have at least three elements.
			character.Personality.hobbies[2] = "#interestName0"+ selectedHobby3;
		}
		else
		{
			character.Personality.hobbies[2] = "#interestName"+ selectedHobby3;
		}

		// After Personality is edited, the character is handed to the visuals and regenerated,
		// then the bio is refilled, so both views show the new choice; every selection and trait
		// method in this file ends with this same sequence.
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}

	/// <summary>
	/// Steps the third hobby back one row. From 1 the decrement gives 0, which is below 1, so it
	/// wraps to Length-1 (24 for a 25-row table); a starting value of 0 also goes to -1 and wraps
	/// there rather than reaching row 0.
	/// </summary>
	public void RetractSelectedHobby3() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedHobby3 -= 1;

		if (selectedHobby3 < 1)
		{
			selectedHobby3 = table.arrayData.Length-1;
		}

		// Label and key are rebuilt exactly as in SwapSelectedHobby3, so for a starting index
		// within 1 to Length-1, stepping forward then back restores both to their earlier values.
		hobby3Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedHobby3][3]);

		if (selectedHobby3 < 10)
		{
			character.Personality.hobbies[2] = "#interestName0"+ selectedHobby3;
		}
		else
		{
			character.Personality.hobbies[2] = "#interestName"+ selectedHobby3;
		}


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Cycles the first guilty-pleasure slot forward through the same "interests" table used by the
	/// hobbies, so guilty pleasures and hobbies draw labels from one list and share one key form.
	/// </summary>
	public void SwapSelectedGuiltyPleasure() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure += 1;

		if (selectedGuiltyPleasure > table.arrayData.Length-1)
		{
			selectedGuiltyPleasure = 1;
		}

		guiltyButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure][3]);

		if (selectedGuiltyPleasure < 10)
		{
			// Writes slot 0 of guiltyPleasures with the same two-digit "#interestName" key as the
			// hobbies; index 3, for example, stores "#interestName03".
			character.Personality.guiltyPleasures[0] = "#interestName0"+ selectedGuiltyPleasure;
		}
		else
		{
			character.Personality.guiltyPleasures[0] = "#interestName"+ selectedGuiltyPleasure;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}

	/// <summary>
	/// Backward counterpart for guilty-pleasure slot 0; it wraps from 1 to the last row, keeping
	/// selectedGuiltyPleasure within 1 to Length-1.
	/// </summary>
	public void RetractSelectedGuiltyPleasure() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure -= 1;

		if (selectedGuiltyPleasure < 1)
		{
			selectedGuiltyPleasure = table.arrayData.Length-1;
		}

		guiltyButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure][3]);

		if (selectedGuiltyPleasure < 10)
		{
			character.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure;
		}
		else
		{
			character.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}



	/// <summary>
	/// Second guilty-pleasure slot, with the same cycling but its index held in
	/// selectedGuiltyPleasure2, writing guiltyPleasures[1] and labelling guilty2Button, so each
	/// slot keeps its own position.
	/// </summary>
	public void SwapSelectedGuiltyPleasure2() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure2 += 1;

		if (selectedGuiltyPleasure2 > table.arrayData.Length-1)
		{
			selectedGuiltyPleasure2 = 1;
		}

		guilty2Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure2][3]);

		if (selectedGuiltyPleasure2 < 10)
		{
			character.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2;
		}
		else
		{
			character.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}

	/// <summary>
	/// Steps the second slot back; with a 25-row table, 1 wraps to 24 and 24 steps to 23.
	/// </summary>
	public void RetractSelectedGuiltyPleasure2() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure2 -= 1;

		if (selectedGuiltyPleasure2 < 1)
		{
			selectedGuiltyPleasure2 = table.arrayData.Length-1;
		}

		guilty2Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure2][3]);

		if (selectedGuiltyPleasure2 < 10)
		{
			character.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2;
		}
		else
		{
			character.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Third guilty-pleasure slot, writing guiltyPleasures[2], so the array needs at least three
	/// elements.
	/// </summary>
	public void SwapSelectedGuiltyPleasure3() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure3 += 1;

		if (selectedGuiltyPleasure3 > table.arrayData.Length-1)
		{
			selectedGuiltyPleasure3 = 1;
		}

		guilty3Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure3][3]);

		if (selectedGuiltyPleasure3 < 10)
		{
			character.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3;
		}
		else
		{
			character.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Backward step for the third slot, independent of the other indexes; nothing here stops two
	/// slots, or a hobby and a guilty pleasure, from holding the same key.
	/// </summary>
	public void RetractSelectedGuiltyPleasure3() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");

		selectedGuiltyPleasure3 -= 1;

		if (selectedGuiltyPleasure3 < 1)
		{
			selectedGuiltyPleasure3 = table.arrayData.Length-1;
		}

		guilty3Button.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGuiltyPleasure3][3]);

		if (selectedGuiltyPleasure3 < 10)
		{
			character.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3;
		}
		else
		{
			character.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3;
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Flips pActive and picks the label from the new value: true shows "Active", false shows
	/// "Relaxed". No table is read, and the usual refresh sequence follows.
	/// </summary>
	public void SwapActive() {

		character.Personality.pActive = !character.Personality.pActive;

		if (character.Personality.pActive)
		{
			activeRelaxedButton.GetComponentInParent<Text>().text = "Active";
		}
		else
		{
			activeRelaxedButton.GetComponentInParent<Text>().text = "Relaxed";
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Same two-state pattern for pControl: true shows "Control", false shows "Free". Calling it
	/// twice restores both the flag and the label.
	/// </summary>
	public void SwapControl() {

		character.Personality.pControl = !character.Personality.pControl;

		if (character.Personality.pControl)
		{
			controlFreeButton.GetComponentInParent<Text>().text = "Control";
		}
		else
		{
			controlFreeButton.GetComponentInParent<Text>().text = "Free";
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}



	/// <summary>
	/// pIntro true shows "Introvert", false shows "Extrovert". The label is set from the flag after
	/// the flip, so after each call the two agree.
	/// </summary>
	public void SwapIntroversion() {

		character.Personality.pIntro = !character.Personality.pIntro;

		if (character.Personality.pIntro)
		{
			introvertExtrovertButton.GetComponentInParent<Text>().text = "Introvert";
		}
		else
		{
			introvertExtrovertButton.GetComponentInParent<Text>().text = "Extrovert";
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}
	/// <summary>
	/// pOld true shows "Old Fashioned", false shows "Modern".
	/// </summary>
	public void SwapOldfashioned() {

		character.Personality.pOld = !character.Personality.pOld;

		if (character.Personality.pOld)
		{
			oldFashionedModernButton.GetComponentInParent<Text>().text = "Old Fashioned";
		}
		else
		{
			oldFashionedModernButton.GetComponentInParent<Text>().text = "Modern";
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}

	/// <summary>
	/// pRom true shows "Romantic", false shows "Spicy".
	/// </summary>
	public void SwapRomantic() {

		character.Personality.pRom = !character.Personality.pRom;

		if (character.Personality.pRom)
		{
			romanticSpicyButton.GetComponentInParent<Text>().text = "Romantic";
		}
		else
		{
			romanticSpicyButton.GetComponentInParent<Text>().text = "Spicy";
		}

		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		bio.Populate(character);
	}


	/// <summary>
	/// Cycles the bad habit through the "bad_habits" table. Unlike the interest cyclers, the label
	/// comes from column 1, and the result goes into the single string badHabit rather than an
	/// array slot.
	/// </summary>
	public void SwapSelectedBadHabit() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("bad_habits");

		selectedBadHabit += 1;

		if (selectedBadHabit > table.arrayData.Length-1)
		{
			selectedBadHabit = 1;
		}

		badHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedBadHabit][1]);

		if (selectedBadHabit < 10)
		{
			// Key example: index 4 stores "#badHabitName04" and index 11 stores "#badHabitName11".
			character.Personality.badHabit = "#badHabitName0" + selectedBadHabit;
		}
		else
		{
			character.Personality.badHabit = "#badHabitName" + selectedBadHabit;
		}


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();


		bio.Populate(character);
	}

	/// <summary>
	/// Backward step for the bad habit; it wraps from 1 to the table's last row, Length-1.
	/// </summary>
	public void RetractSelectedBadHabit() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("bad_habits");

		selectedBadHabit -= 1;

		if (selectedBadHabit < 1)
		{
			selectedBadHabit = table.arrayData.Length-1;
		}

		badHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedBadHabit][1]);

		if (selectedBadHabit < 10)
		{
			character.Personality.badHabit = "#badHabitName0" + selectedBadHabit;
		}
		else
		{
			character.Personality.badHabit = "#badHabitName" + selectedBadHabit;
		}


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();


		bio.Populate(character);
	}


	/// <summary>
	/// Good-habit cycler over "good_habits". It reads column 1 for the label and stores a
	/// "#goodHabitName" key with the same zero padding, so 9 gives "#goodHabitName09".
	/// </summary>
	public void SwapSelectedGoodHabit() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("good_habits");

		selectedGoodHabit += 1;

		if (selectedGoodHabit > table.arrayData.Length-1)
		{
			selectedGoodHabit = 1;
		}

		goodHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGoodHabit][1]);

		if (selectedGoodHabit < 10)
		{
			character.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit;
		}
		else
		{
			character.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit;
		}


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();


		bio.Populate(character);
	}

	/// <summary>
	/// Backward step for the good habit. It shares selectedGoodHabit with SwapSelectedGoodHabit, so
	/// the two buttons move one common position.
	/// </summary>
	public void RetractSelectedGoodHabit() {

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("good_habits");

		selectedGoodHabit -= 1;

		if (selectedGoodHabit < 1)
		{
			selectedGoodHabit = table.arrayData.Length-1;
		}

		goodHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedGoodHabit][1]);

		if (selectedGoodHabit < 10)
		{
			character.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit;
		}
		else
		{
			character.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit;
		}


		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();


		bio.Populate(character);
	}

	/// <summary>
	/// Lock toggles only flip their flag and recolor the lock button's Image, white when locked and
	/// black when unlocked. They neither regenerate the character nor touch the bio, and within
	/// these methods the flags are written but never read.
	/// </summary>
	public void LockSexuality() {

		sexualityLocked = !sexualityLocked;

		if (sexualityLocked)
		{
			// The color is set from the new flag value rather than inverted, so after any call the
			// button matches the flag.
			sexualityLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			sexualityLockButton.GetComponent<Image>().color = Color.black;
		}
	}
	public void LockGender() {

		genderLocked = !genderLocked;

		if (genderLocked)
		{
			genderLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			genderLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockOuterType() {

		outerTypelocked = !outerTypelocked;

		if (outerTypelocked)
		{
			outerTypeLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			outerTypeLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockInnerType() {

		innerTypeLocked = !innerTypeLocked;

		if (innerTypeLocked)
		{
			innerTypeLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			innerTypeLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockOccupation() {

		occupationLocked = !occupationLocked;

		if (occupationLocked)
		{
			occupationLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			occupationLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockStarRating() {

		starRatingLocked = !starRatingLocked;

		if (starRatingLocked)
		{
			starRatingLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			starRatingLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockBirthday() {

		birthdayLocked = !birthdayLocked;

		if (birthdayLocked)
		{
			birthdayLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			birthdayLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockBirthmonth() {

		birthmonthLocked = !birthmonthLocked;

		if (birthmonthLocked)
		{
			birthmonthLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			birthmonthLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// As in every lock here, GetComponent&lt;Image&gt; looks only on the button's own GameObject,
	/// unlike the label lookups above, which also search parents.
	/// </summary>
	public void LockSkinTone() {

		skinToneLocked = !skinToneLocked;

		if (skinToneLocked)
		{
			skinLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			skinLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockFaceType() {

		faceTypeLocked = !faceTypeLocked;

		if (faceTypeLocked)
		{
			faceLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			faceLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockNoseType() {

		noseTypeLocked = !noseTypeLocked;

		if (noseTypeLocked)
		{
			noseLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			noseLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockMouthType() {

		mouthTypeLocked = !mouthTypeLocked;

		if (mouthTypeLocked)
		{
			mouthLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			mouthLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHairStyle() {

		hairStyleLocked = !hairStyleLocked;

		if (hairStyleLocked)
		{
			hairstyleLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			hairstyleLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHairColour() {

		hairColourLocked = !hairColourLocked;

		if (hairColourLocked)
		{
			hairColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			hairColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockEyeStyle() {

		eyeStyleLocked = !eyeStyleLocked;

		if (eyeStyleLocked)
		{
			eyeLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			eyeLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockEyeColour() {

		eyeColourLocked = !eyeColourLocked;

		if (eyeColourLocked)
		{
			eyeColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			eyeColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockFacialHair() {

		facialHairLocked = !facialHairLocked;

		if (facialHairLocked)
		{
			facialHairLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			facialHairLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockMakeUp() {

		makeUpLocked = !makeUpLocked;

		if (makeUpLocked)
		{
			makeUpLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			makeUpLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockEyebrows() {

		eyebrowsLocked = !eyebrowsLocked;

		if (eyebrowsLocked)
		{
			eyebrowLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			eyebrowLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// Clothing locks come in pairs, one for the piece and one for its colour, each with its own
	/// flag and button, so the two flags toggle independently.
	/// </summary>
	public void LockInnerClothes() {

		innerLocked = !innerLocked;

		if (innerLocked)
		{
			innerLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			innerLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockInnerClothesColour() {

		innerColourLocked = !innerColourLocked;

		if (innerColourLocked)
		{
			innerColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			innerColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockOuterClothes() {

		outerLocked = !outerLocked;

		if (outerLocked)
		{
			outerLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			outerLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockOuterClothesColour() {

		outerColourLocked = !outerColourLocked;

		if (outerColourLocked)
		{
			outerColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			outerColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHeadwear() {

		headwearLocked = !headwearLocked;

		if (headwearLocked)
		{
			headwearLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			headwearLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHeadwearColour() {

		headwearColourLocked = !headwearColourLocked;

		if (headwearColourLocked)
		{
			headwearColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			headwearColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockAccessory() {

		accessoryLocked = !accessoryLocked;

		if (accessoryLocked)
		{
			accessoryLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			accessoryLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockAccessoryColour() {

		accessoryColourLocked = !accessoryColourLocked;

		if (accessoryColourLocked)
		{
			accessoryColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			accessoryColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockGlasses() {

		glassesLocked = !glassesLocked;

		if (glassesLocked)
		{
			glassesLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			glassesLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockGlassesColour() {

		glassesColourLocked = !glassesColourLocked;

		if (glassesColourLocked)
		{
			glassesColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			glassesColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockEarrings() {

		earringsLocked = !earringsLocked;

		if (earringsLocked)
		{
			earringsLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			earringsLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockEarringColour() {

		earringColourLocked = !earringColourLocked;

		if (earringColourLocked)
		{
			earringColourLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			earringColourLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// Habit locks are separate from the habit cyclers above; those methods change goodHabit and
	/// badHabit whatever these flags hold.
	/// </summary>
	public void LockGoodHabit() {

		goodHabitLocked = !goodHabitLocked;

		if (goodHabitLocked)
		{
			goodHabitLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			goodHabitLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockBadHabit() {

		badHabitLocked = !badHabitLocked;

		if (badHabitLocked)
		{
			badHabitLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			badHabitLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// The three hobby locks each flip their own flag; as with the habits, SwapSelectedHobby3 and
	/// RetractSelectedHobby3 change hobbies[2] regardless of hobby3Locked.
	/// </summary>
	public void LockHobby1() {

		hobby1Locked = !hobby1Locked;

		if (hobby1Locked)
		{
			hobby1LockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			hobby1LockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHobby2() {

		hobby2Locked = !hobby2Locked;

		if (hobby2Locked)
		{
			hobby2LockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			hobby2LockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockHobby3() {

		hobby3Locked = !hobby3Locked;

		if (hobby3Locked)
		{
			hobby3LockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			hobby3LockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// The trait flips above, such as SwapActive, do not consult activeLocked or the other trait
	/// lock flags.
	/// </summary>
	public void LockActive() {

		activeLocked = !activeLocked;

		if (activeLocked)
		{
			activeLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			activeLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	public void LockControl() {

		controlLocked = !controlLocked;

		if (controlLocked)
		{
			controlLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			controlLockButton.GetComponent<Image>().color = Color.black;
		}
	}

	/// <summary>
	/// Last lock, with the same flip-and-recolor steps; calling it twice returns the flag to its
	/// starting value, and the button shows that value.
	/// </summary>
	public void LockIntrovert() {

		introvertLocked = !introvertLocked;

		if (introvertLocked)
		{
			introvertLockButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			introvertLockButton.GetComponent<Image>().color = Color.black;
		}
	}
}
