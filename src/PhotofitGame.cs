/*
 * Runs a photofit minigame in which the player rebuilds a character's look by choosing, in each of
 * two to four appearance categories, which offered option matches the original. Populate picks the
 * categories from the character and difficulty, builds four options per category with the true
 * value among them, and shows a deep-copied "photofit" appearance that the choices edit. Row i of
 * uiCategoryArray stays paired with entry i of appearanceChangeOptionList and
 * correctAppearanceNumbersList. Confirming plays the result text; when its animation ends the game
 * reports success, or flashes the "main" look against the guess and reports failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using Random = UnityEngine.Random;

public class PhotofitGame : MonoBehaviour {
	/// <summary>
	/// Called with true after a correct photofit, or with false once the wrong-choice display ends.
	/// </summary>
	public Action<bool> onGameComplete;

	public UICharacterVisuals uiCharacterVisuals;
	public UIPhotofitGameCategory[] uiCategoryArray;
	public UIResultsText resultsText;
	public Vector3 resultsTextPosition;
	public Button confirmButton;
	public RectTransform itemsRT;
	public Vector3 kittyPosition;
	public GameObject cheatButtonPrefab;
	public GameObject cheatButtonParent;
	private GameObject cheatButtonObject;
	private uint cheatCost;
	private Character originalCharacter;
	private CharacterAppearance currentAppearance;
	/// <summary>
	/// Per shown category, the options its row steps through; index i pairs with uiCategoryArray[i]
	/// and correctAppearanceNumbersList[i].
	/// </summary>
	private List<AppearanceChangeOption[]> appearanceChangeOptionList = new List<AppearanceChangeOption[]>();
	/// <summary>
	/// Per category, the character's own appearance number; a row is right when its selected
	/// option's appearanceNumber equals this.
	/// </summary>
	private List<int> correctAppearanceNumbersList = new List<int>();
	private UISpritePivot[] spritePivotArray;
	private KittyMessageUI kittyMessageUI;
	private Random.State randomState;

	private uint bonusCoins = 10;
	private BetterList<int> workingIntList = new BetterList<int>();
	
	// appearance change script

	public enum AppearanceCategory{HairColour, Hairstyle, HairAccessory, EyeColour, MakeUp, FacialHair, OuterClothes, InnerClothes}

	public void Populate(Character character, int difficulty) {
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(resultsText.gameObject, false);
		resultsText.AnimationCompleteDelegate = OnResultsTextAnimationComplete;

		kittyMessageUI = KittyMessageUI.MakeHUD();
		kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
		kittyMessageUI.explicitPosition = kittyPosition;
		
		originalCharacter = character;
		
		randomState = new Random.State();
		
		// Reads the character's appearance for the correct answers before the photofit copy is
		// added and made current below.
		SetupAppearanceOptions(character, difficulty);
		SetupUI();
		
		// Choices edit this copy; the hair and clothing rules take their reference values from the
		// "main" appearance instead.
		currentAppearance = Cloner.DeepCopy(originalCharacter.Appearance);
		character.Appearances.AddAppearance("photofit", currentAppearance);
		character.Appearances.SetCurrentAppearance("photofit");
		
		uiCharacterVisuals.character = character;
		
		ApplyOptionsToCharacter();
		
		spritePivotArray = uiCharacterVisuals.GetComponentsInChildren<UISpritePivot>();

		cheatCost = PriceHelper.GetPrice ("#cheat_photofit");
		bonusCoins = RewardHelper.GetReward("#photofitJackpotBonus", MiniGameHelper.GetDifficulty ());

		// Must follow the price lookup, since the cheat button's coin label is written from
		// cheatCost.
		LoadObjects();
		Top.Instance.ShowTutorialMessage("#tutPhotofitGame1", ShowKitty);
	}
	
	/// <summary>
	/// Called by a row after the player steps its option; re-applies every row's current choice and
	/// regenerates the character.
	/// </summary>
	public void OptionChanged(UIPhotofitGameCategory category) {
		ApplyOptionsToCharacter();
	}
	
	/// <summary>
	/// One guess per game: rows, confirm, items and cheat button are hidden, so the selection stays
	/// frozen until AreOptionsCorrect is asked again after the result animation.
	/// </summary>
	public void ConfirmButtonPressed() {
		CharacterAnimator animator = uiCharacterVisuals.GetComponent<CharacterAnimator>();
		if(AreOptionsCorrect()) {
			resultsText.Play(GameText.Hardcoded("Success!"), 1f, resultsTextPosition, 200f, UIResultsText.TextColor.Green);
			MasterAudio.PlaySoundAndForget("events_result_positive_02");
			animator.ChangeExpression("happy player");
		}
		else {
			resultsText.Play(GameText.Hardcoded("Fail!"), 1f, resultsTextPosition, 200f, UIResultsText.TextColor.Red);
			MasterAudio.PlaySoundAndForget("events_result_negative_01");
			animator.ChangeExpression("sad player");    
		}
		for(int i = 0;i < uiCategoryArray.Length;i++) {
			uiCategoryArray[i].DisableButtons();
		}
		SceneToolbox.SetActive(confirmButton.gameObject, false);
		SceneToolbox.SetActive(itemsRT.gameObject, false);
		SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
		Top.Instance.Kitty.Hide();
	}

	// sets character's appearance according to current options
	
	void ApplyOptionsToCharacter() {
		// Applies rows in list order and regenerates once after all of them; hair accessory and
		// clothing choices may also change hairstyle or body accessory.
		for(int i = 0;i < appearanceChangeOptionList.Count;i++) {
			int optionIndex = uiCategoryArray[i].GetOptionIndex();
			AppearanceChangeOption option = appearanceChangeOptionList[i][optionIndex];
			ApplyOptionToCharacter(option);
			
			int correctOptionIndex = 0;
			for(int j = 0;j < appearanceChangeOptionList[i].Length;j++) {
				if(appearanceChangeOptionList[i][j].appearanceNumber == correctAppearanceNumbersList[i]) {
					correctOptionIndex = j;
					break;
				}
			}
			
			print("correct " + i + " is = " + correctOptionIndex);
		}
		uiCharacterVisuals.GenerateCharacter();
	}
	
	/// <summary>
	/// Writes one option into the photofit copy; hair accessory and clothing choices then reload a
	/// related value from "main" and test it against column 6 of a hairstyle or inner-clothes row,
	/// a "/"-delimited list that must contain the accessory's column-0 name.
	/// </summary>
	void ApplyOptionToCharacter(AppearanceChangeOption option) {
		// Swaps in randomState for the draw below and restores the caller's state at the end;
		// randomState is not written back, so each call draws from the same stored state.
		Random.State origState = Random.state;
		Random.state = randomState;
		bool isClothes = false;
		switch(option.category) {
		case AppearanceCategory.Hairstyle:
			currentAppearance.hairstyle = option.appearanceNumber;
			break;
		case AppearanceCategory.HairColour:
			currentAppearance.colour_hair = option.appearanceNumber;
			break;
		case AppearanceCategory.HairAccessory:
			currentAppearance.accessories_hair = option.appearanceNumber;
			// Resetting to the main hairstyle first means a hairstyle forced by an earlier
			// accessory doesn't carry over.
			currentAppearance.hairstyle = originalCharacter.Appearances.GetAppearance("main").hairstyle;
			// check hairstyle eligible for accessory
			SpreadsheetTable accessoryHairTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(15, originalCharacter);
			string hairAccessories = accessoryHairTable.arrayData[currentAppearance.accessories_hair][0];
			SpreadsheetTable hairstyleTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(9, originalCharacter);
			string[][] hairstyleTableArray = hairstyleTable.arrayData;
			string hairPartString = hairstyleTableArray[currentAppearance.hairstyle][6];
			// Example: if accessory A isn't in the main hairstyle's list, one row from 2 upward
			// whose list holds A is picked at random; with no such row the main hairstyle stays.
			if (ToolBox.DelimitedStringContains(hairPartString, "/", hairAccessories) == false) {
				BetterList<int> possibleHairstyleNumbers = workingIntList;
				possibleHairstyleNumbers.Clear();
				for (int j = 2; j < hairstyleTableArray.Length; j++) {
					hairPartString = hairstyleTableArray[j][6];
					if (ToolBox.DelimitedStringContains(hairPartString, "/", hairAccessories) == true) {
						possibleHairstyleNumbers.Add(j);
					}
				}
				if (possibleHairstyleNumbers.Count > 0) {
					int randomIndex = Random.Range(0,possibleHairstyleNumbers.Count);
					currentAppearance.hairstyle = possibleHairstyleNumbers[randomIndex];
				}
			}
			break;
		case AppearanceCategory.EyeColour:
			currentAppearance.colour_eyes = option.appearanceNumber;
			break;
		case AppearanceCategory.MakeUp:
			currentAppearance.make_up = option.appearanceNumber;
			break;
		case AppearanceCategory.FacialHair:
			currentAppearance.facial_hair = option.appearanceNumber;
			break;
		case AppearanceCategory.InnerClothes:
			currentAppearance.clothing_inner = option.appearanceNumber;
			isClothes = true;
			break;
		case AppearanceCategory.OuterClothes:
			currentAppearance.clothing_outer = option.appearanceNumber;
			isClothes = true;
			break;
		}
		if(isClothes == true) {
			// Either clothing change restores the main body accessory; a value above 1 drops to 1
			// unless the current inner-clothing row's column 6 lists its column-0 name.
			currentAppearance.accessories_body = originalCharacter.Appearances.GetAppearance("main").accessories_body;
			if(currentAppearance.accessories_body > 1) {
				SpreadsheetTable accessoryBodyTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(14, originalCharacter);
				string jewellery = accessoryBodyTable.arrayData[currentAppearance.accessories_body][0];
				SpreadsheetTable innerClothesTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(12, originalCharacter);
				string[][] innerClothesTableArray = innerClothesTable.arrayData;
				string clothingPartString = innerClothesTableArray[currentAppearance.clothing_inner][6];
				if(ToolBox.DelimitedStringContains(clothingPartString, "/", jewellery) == false) {
					currentAppearance.accessories_body = 1;
				}
			}
		}
		Random.state = origState;
	}
	
	/// <summary>
	/// Picks two to four distinct categories: hair colour or hair accessory, outer or inner
	/// clothes, one more from difficulty 2 and another from 3. Example: a female character with a
	/// hair accessory and clothing_outer of 1 at difficulty 3 gets HairAccessory, InnerClothes,
	/// HairColour, and MakeUp or EyeColour.
	/// </summary>
	void SetupAppearanceOptions(Character character, int difficulty) {
		BetterList<AppearanceCategory> categoryList = new BetterList<AppearanceCategory>();
		bool male = character.genderNumber == 0;
		CharacterAppearance appearance = character.Appearance;
		if(appearance.accessories_hair == 1) {
			categoryList.Add(AppearanceCategory.HairColour);
		}
		else {
			categoryList.Add(AppearanceCategory.HairAccessory);
		}
		if(appearance.clothing_outer > 1) {
			categoryList.Add(AppearanceCategory.OuterClothes);
		}
		else {
			categoryList.Add(AppearanceCategory.InnerClothes);
		}
		if(difficulty >= 2) {
			if(appearance.accessories_hair == 1) {
				if(male == true && appearance.facial_hair > 1) {
					categoryList.Add(ToolBox.RandomBool() ? AppearanceCategory.FacialHair : AppearanceCategory.Hairstyle);
				}
				else {
					categoryList.Add(AppearanceCategory.Hairstyle);
				}
			}
			else {
				if(male == true) {
					categoryList.Add(AppearanceCategory.FacialHair);
				}
				else {
					categoryList.Add(AppearanceCategory.HairColour);
				}
			}
		}
		if(difficulty >= 3) {
			if(male == true) {
				categoryList.Add(AppearanceCategory.EyeColour);
			}
			else {
				categoryList.Add(ToolBox.RandomBool() ? AppearanceCategory.MakeUp : AppearanceCategory.EyeColour);
			}
		}
		
		// Sorting by enum value sets row order; the example above becomes HairColour,
		// HairAccessory, EyeColour or MakeUp, InnerClothes.
		categoryList.Sort(SortCategories);
		
		appearanceChangeOptionList.Clear();
		correctAppearanceNumbersList.Clear();
		for(int i = 0;i < categoryList.Count;i++) {
			int correctNum = 0;
			appearanceChangeOptionList.Add(SetupCategory(character, categoryList[i], out correctNum));
			correctAppearanceNumbersList.Add(correctNum);
		}
		
		CheckForMultipleOptionOneCorrect();
	}
	
	/// <summary>
	/// Returns four options: slot 0 starts as the character's own value, the other three are
	/// distinct random rows from the category's asset table, drawn from row 2 up for HairAccessory
	/// and row 1 up otherwise.
	/// </summary>
	AppearanceChangeOption[] SetupCategory(Character character, AppearanceCategory category, out int correctAppearanceNumber) {
		CharacterAppearance appearance = character.Appearance;
		AppearanceChangeOption[] options = new AppearanceChangeOption[4];
		correctAppearanceNumber = 0;
		int assetsColumn = 0;
		int startingRowIndex = 1;
		switch(category) {
		case AppearanceCategory.Hairstyle:
			correctAppearanceNumber = appearance.hairstyle;
			assetsColumn = 9;
			break;
		case AppearanceCategory.HairColour:
			correctAppearanceNumber = appearance.colour_hair;
			assetsColumn = 8;
			break;
		case AppearanceCategory.HairAccessory:
			correctAppearanceNumber = appearance.accessories_hair;
			assetsColumn = 15;
			startingRowIndex = 2;
			break;
		case AppearanceCategory.EyeColour:
			correctAppearanceNumber = appearance.colour_eyes;
			assetsColumn = 0;
			break;
		case AppearanceCategory.MakeUp:
			correctAppearanceNumber = appearance.make_up;
			assetsColumn = 11;
			break;
		case AppearanceCategory.FacialHair:
			correctAppearanceNumber = appearance.facial_hair;
			assetsColumn = 10;
			break;
		case AppearanceCategory.InnerClothes:
			correctAppearanceNumber = appearance.clothing_inner;
			assetsColumn = 12;
			break;
		case AppearanceCategory.OuterClothes:
			correctAppearanceNumber = appearance.clothing_outer;
			assetsColumn = 13;
			break;
		}
		
		options[0] = new AppearanceChangeOption(category, correctAppearanceNumber);
		
		SpreadsheetTable appearanceTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(assetsColumn, character);
		MakeRandomOptionsForCategory(options, appearanceTable, startingRowIndex);

		// When the check returns false, shuffling repeats until the correct value leaves slot 0;
		// it ends because the four appearance numbers are distinct.
		bool correctNotFirst = ToolBox.ProbabilityCheck(2,100); // chance check so that some times the correct option will be first
		if(correctNotFirst == false) {
			while(options[0].appearanceNumber == correctAppearanceNumber) {
				ToolBox.Shuffle(options);
			}
		}

		return options;
	}
	
	/// <summary>
	/// Fills slots 1 to 3 from rows in [startingRowIndex, row count); a draw is retried if the row
	/// has no positive probability in the reader's columns 0–9 or repeats an earlier slot, so the
	/// table must hold three such rows besides the correct one.
	/// </summary>
	void MakeRandomOptionsForCategory(AppearanceChangeOption[] options, SpreadsheetTable appearanceTable, int startingRowIndex) {
		CharacterAssetProbabilityReader probabilityReader = new CharacterAssetProbabilityReader(appearanceTable);
		for(int i = 1;i < options.Length;i++) {
			int index = Random.Range(startingRowIndex, appearanceTable.arrayData.Length);
			bool ignore = true;
			for(int j = 0;j < 10;j++) {
				if(probabilityReader.GetProbability(index, j) > 0) {
					ignore = false;
					break;
				}
			}
			if(ignore == true) {
				i--;
				continue;
			}
			
			for(int j = 0;j < i;j++) {
				if(options[j].appearanceNumber == index) {
					ignore = true;
					break;
				}
			}
			if(ignore == false) {
				options[i] = new AppearanceChangeOption(options[0].category, index);
			}
			else {
				i--;
			}

		}
	}

	// check to ensure only 1 option 1 is correct
	void CheckForMultipleOptionOneCorrect() {
		// The first category with a correct slot 0 keeps it; each later one is rotated left,
		// moving the correct option to the end, e.g. [5, 2, 7, 9] with 5 correct becomes [2, 7, 9,
		// 5]. So the starting all-zero selection is never fully correct.
		bool optionOneCorrect = false;
		for(int i = 0;i < appearanceChangeOptionList.Count;i++) {
			if(appearanceChangeOptionList[i][0].appearanceNumber == correctAppearanceNumbersList[i]) {
				if(optionOneCorrect == false) {
					optionOneCorrect = true;
				}
				else {
					AppearanceChangeOption temp = appearanceChangeOptionList[i][0];
					for(int j = 0;j < appearanceChangeOptionList[i].Length - 1;j++) {
						appearanceChangeOptionList[i][j] = appearanceChangeOptionList[i][j + 1];
					}
					appearanceChangeOptionList[i][appearanceChangeOptionList[i].Length - 1] = temp;
				}
			}
		}
	}
	
	// UI and setup

	void SetupUI() {
		// Shows one row per category and hides the rest, so uiCategoryArray needs at least as many
		// rows as categories, up to four; Setup resets each shown row to option 0.
		for(int i = 0;i < appearanceChangeOptionList.Count;i++) {
			SceneToolbox.SetActive(uiCategoryArray[i].gameObject, true);
			uiCategoryArray[i].Setup(appearanceChangeOptionList[i][0].category, appearanceChangeOptionList[i].Length);
		}
		for(int i = appearanceChangeOptionList.Count;i < uiCategoryArray.Length;i++) {
			SceneToolbox.SetActive(uiCategoryArray[i].gameObject, false);
		}
	}

	void ShowKitty() {
		Top.Instance.Kitty.ShowTitle("#kittyPhotofitGame01", kittyMessageUI, TopKittyMessage.MessageType.UI, true);
		Top.Instance.Kitty.MakeCurrentMessageGlitzy();
		Top.Instance.Kitty.SetScale(0.85f);
	}

	/// <summary>
	/// Only if the purchase succeeds, hides the cheat button and cuts every category to the correct
	/// option plus one random other, keeping the player's current pick selected where it survives.
	/// </summary>
	void Cheat() {
		// make purchase
		if(Top.Instance.TryToMakePurchase(cheatCost)) {
			SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
			int[] previousAppearanceNums = new int[appearanceChangeOptionList.Count];
			for(int i = 0; i < appearanceChangeOptionList.Count; i++) {
				// store current value
				int optionIndex = uiCategoryArray[i].GetOptionIndex();
				int currentAppearanceNum = appearanceChangeOptionList[i][optionIndex].appearanceNumber;
				previousAppearanceNums[i] = currentAppearanceNum;
				// get options
				var options = appearanceChangeOptionList[i];
				int correctOptionIndex = 0;
				int otherOptionIndex = 1;
				for(int j = 0; j < options.Length; j++) {
					if(options[j].appearanceNumber == correctAppearanceNumbersList[i]) {
						correctOptionIndex = j;
						// Starting equal to the correct index forces at least one draw; the loop
						// needs two or more options to end.
						otherOptionIndex = correctOptionIndex;
						// find another option
						while(otherOptionIndex == correctOptionIndex) {
							otherOptionIndex = Random.Range(0, options.Length);
						}
						break;
					}
				}
				// make new 2 option array
				AppearanceChangeOption[] cheatOptions = new AppearanceChangeOption[2];
				cheatOptions[0] = options[correctOptionIndex];
				cheatOptions[1] = options[otherOptionIndex];
				// randomise options
				ToolBox.Shuffle(cheatOptions);
				// replace old options
				appearanceChangeOptionList.RemoveAt(i);
				appearanceChangeOptionList.Insert(i, cheatOptions);
				// refresh UI to reflect changes
				uiCategoryArray[i].ChangeMaxOptions(2);
				// set option to previous appearance
				if(currentAppearanceNum == cheatOptions[0].appearanceNumber) {
					uiCategoryArray[i].SetOptionIndex(0);
				}
				else if(currentAppearanceNum == cheatOptions[1].appearanceNumber) {
					uiCategoryArray[i].SetOptionIndex(1);
				}
			}

			// This can swap a two-option array, so the second pass re-finds each previous pick's
			// new index.
			CheckForMultipleOptionOneCorrect();
			for(int i = 0; i < appearanceChangeOptionList.Count; i++) {
				for(int j = 0; j < appearanceChangeOptionList[i].Length; j++) {
					if(appearanceChangeOptionList[i][j].appearanceNumber == previousAppearanceNums[i]) {
						uiCategoryArray[i].SetOptionIndex(j);
						break;
					}
				}
			}
			ApplyOptionsToCharacter();
		}
	}

	// gameplay and result events

	void OnResultsTextAnimationComplete() {
		// Set as the results text callback in Populate; the selection is frozen by then, so this
		// matches the verdict shown.
		if(AreOptionsCorrect() == true) {
			SceneToolbox.SetActive(gameObject, false);
			if(onGameComplete != null) {
				onGameComplete(true);
			}
		}
		else {
			StartCoroutine(ShowWrongChoicesCoroutine());
		}
	}
	
	/// <summary>
	/// Alternates the "main" and "photofit" looks twice at 0.5 s each, ends on "main" for another
	/// 0.5 s, 2.5 s in all, then hides the game and reports false.
	/// </summary>
	IEnumerator ShowWrongChoicesCoroutine() {
		CharacterAnimator animator = uiCharacterVisuals.GetComponent<CharacterAnimator>();
		for(int repeat = 0;repeat < 2;repeat++) {
			originalCharacter.Appearances.SetCurrentAppearance("main");
			uiCharacterVisuals.GenerateCharacter();
			animator.ChangeExpression("sad player");
			UpdateCharacterSpritePivotArray();
			yield return new WaitForSeconds(0.5f);
			originalCharacter.Appearances.SetCurrentAppearance("photofit");
			uiCharacterVisuals.GenerateCharacter();
			animator.ChangeExpression("sad player");
			UpdateCharacterSpritePivotArray();
			yield return new WaitForSeconds(0.5f);
		}
		originalCharacter.Appearances.SetCurrentAppearance("main");
		uiCharacterVisuals.GenerateCharacter();
		animator.ChangeExpression("sad player");
		UpdateCharacterSpritePivotArray();
		yield return new WaitForSeconds(0.5f);
		SceneToolbox.SetActive(gameObject, false);
		if(onGameComplete != null) {
			onGameComplete(false);
		}
	}
	
	// util methods

	bool AreOptionsCorrect() {
		// True only if every shown row's selected option matches its correct number; stops at the
		// first mismatch.
		for(int i = 0;i < appearanceChangeOptionList.Count;i++) {
			int optionIndex = uiCategoryArray[i].GetOptionIndex();
			int appearanceNumber = appearanceChangeOptionList[i][optionIndex].appearanceNumber;
			if(appearanceNumber != correctAppearanceNumbersList[i]) {
				return false;
			}
		}
		return true;
	}
	
	void UpdateCharacterSpritePivotArray() {
		for(int i = 0;i < spritePivotArray.Length;i++) {
			// Only pivots on active objects are forced; the array is gathered once in Populate.
			if(spritePivotArray[i].gameObject.activeSelf) {
				spritePivotArray[i].ForceUpdate();
			}
		}
	}
	
	int SortCategories(AppearanceCategory a, AppearanceCategory b) {
		return a.CompareTo(b);
	}

	private void LoadObjects() {
		// Created once and kept across games; the coin label is written only at creation.
		if (cheatButtonObject == null) {
			cheatButtonObject = Instantiate<GameObject> (cheatButtonPrefab);
			SceneToolbox.SetParent (cheatButtonObject, cheatButtonParent, false);
			cheatButtonObject.transform.localPosition = Vector3.zero;
			Button cheatButton = cheatButtonObject.GetComponent<Button> ();
			cheatButton.onClick.AddListener (Cheat);

			TextMeshProUGUI[] tmpTxt = cheatButton.GetComponentsInChildren<TextMeshProUGUI> ();
			for (int i = 0; i < tmpTxt.Length; i++) {
				if(tmpTxt[i].name.Contains("Coin") == true) {
					tmpTxt[i].text = cheatCost.ToString();
				}
			}
		}
	}

	/// <summary>
	/// One selectable choice: a category plus a row index into that category's asset table.
	/// </summary>
	public class AppearanceChangeOption {
		public AppearanceCategory category;
		public int appearanceNumber;
		
		public AppearanceChangeOption(AppearanceCategory category, int appearanceNumber) {
			this.category = category;
			this.appearanceNumber = appearanceNumber;
		}
	}
}
