/*
 * Runs the resident quiz questions of a town inspection. Init looks at the current couples and at
 * a copy of the previous couples, decides which topic keys can be answered, stores the chosen
 * subject characters in fields and shuffles the inherited topics list. PickNextTopic sets the
 * story variables for the topic at the end of that list, then defers to the base class.
 * SetupResidentChoice takes a dataset key matching a topic and calls a Setup method that places
 * the correct answer in slot 0 with two distractors, shuffles the three and passes them with the
 * correct index to controller.Objects.Populate. Init must run before the Setup methods, which rely
 * on the fields it fills, and Cleanup removes the temporary fake-couple characters.
 */
using UnityEngine;
using System;
using FullSerializer;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// topics, storyContext, hardMode and lastQuestionCorrect are inherited members used throughout;
/// hardMode switches each question's answer and distractors to a harder choice.
/// </summary>
public class TownInspectionControllerResidentsHandler : TownInspectionControllerBaseHandler
{
	//-------------------------------------------------------------------------
	//	Fields
	//-------------------------------------------------------------------------

	Character happiestCurrentCharacter;
	/// <summary>
	/// Set in Init only when some previous couple's character1 has more than 3 level-up attempts;
	/// while null the mostLevelUps topic is not offered.
	/// </summary>
	Character mostLevelUpsCharacter;
	/// <summary>
	/// Set in Init only when a partner of a previous couple has more than 1 occupation change;
	/// while null the mostJobChanges topic is not offered.
	/// </summary>
	Character mostJobChangesCharacter;
	/// <summary>
	/// Filled from GameState.oldCouples in Init. Several setups re-sort it in place by character1's
	/// move-out time, so the oldest leaver comes first and the newest last.
	/// </summary>
	BetterList<CharacterCouple> previousCouplesList = new BetterList<CharacterCouple> ();
	/// <summary>
	/// Shared scratch list. Every user clears it and refills it through one of the Put helpers, so
	/// its contents are only meaningful inside the method that last filled it.
	/// </summary>
	BetterList<Character> workingCharacterList = BetterList<Character>.Create (64);
	/// <summary>
	/// Three answer slots for single-character questions, reused by each one: slot 0 gets the
	/// correct character before the shuffle.
	/// </summary>
	Character [] characterArray = new Character[3];
	/// <summary>
	/// Three answer slots for couple questions, used the same way as characterArray.
	/// </summary>
	CharacterCouple[] coupleArray = new CharacterCouple[3];

	/// <summary>
	/// Story node saved by SetupResidentChoice so OnRoundComplete can advance from it once the
	/// player has answered.
	/// </summary>
	fsData currentNodeData;
	/// <summary>
	/// Created once in Init; ShowKittyMessage moves its explicit position depending on whether the
	/// question shows couples or single characters.
	/// </summary>
	KittyMessageUI kittyUI;
	/// <summary>
	/// Generated couple from SetupFakeCoupleQuestion; its two characters are registered as
	/// temporary characters and removed again in Cleanup.
	/// </summary>
	CharacterCouple fakeCouple;
	/// <summary>
	/// The partner-question pair is chosen once in Init from a recent couple that stayed together,
	/// and is read by PickNextTopic and SetupPartnerQuestion.
	/// </summary>
	Character partnerQuestionCharacter;
	Character partnerQuestionPartner;
	/// <summary>
	/// Chosen in Init when there are enough current residents, otherwise set by
	/// SetupPreviousResidentInterestQuestion; the key is a hobby key later resolved with
	/// GameText.GetString.
	/// </summary>
	Character currentInterestCharacter;
	string currentInterestKey;

	//-------------------------------------------------------------------------
	//	Constructor
	//-------------------------------------------------------------------------

	public TownInspectionControllerResidentsHandler () {}

	//-------------------------------------------------------------------------
	//	Init / Cleanup
	//-------------------------------------------------------------------------

	public override void Init (StoryContext context)
	{
		base.Init (context);
		
		// The HUD sits at an explicit top-centre position rather than the default, so the message
		// stays clear of the answer choices.
		kittyUI = KittyMessageUI.MakeHUD ();
		kittyUI.position = KittyMessageScreenPosition.Explicit;
		kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition;

		// Clearing first keeps a second Init from carrying over keys. These four topics are always
		// offered, while the ones added below depend on the data.
		topics.Clear ();
		previousCouplesList.Clear ();
		previousCouplesList.AddRange (GameWorld.GameState.oldCouples);
		topics.Add("previousCouple");
		topics.Add("notCouple");
		topics.Add("mostProblems");
		topics.Add("partner");

		// Figure out who is the happiest current couple character.
		workingCharacterList.Clear ();
		// Both partners of every current couple go in, so a count of 3 or more means at least two
		// current couples.
		PutAllCurrentCouplesIntoWorkingCharacterList ();
		if (workingCharacterList.Count >= 3)
		{
			// Only positive love scores can win. If none is positive the maximum stays at
			// Int32.MinValue, the tie count below finds no match and no happiest character is
			// kept.
			int currentHighestLoveScore = System.Int32.MinValue;
			for (int i = 0; i < workingCharacterList.Count; i++)
			{
				if (workingCharacterList[i].Relationships.loveScore > 0 && workingCharacterList[i].Relationships.loveScore > currentHighestLoveScore)
				{
					happiestCurrentCharacter = workingCharacterList[i];
					currentHighestLoveScore = workingCharacterList[i].Relationships.loveScore;	
				}
			}
			
			// Make sure character we selected has the highest relationship... as we might have conflicts
			int numCharacters = 0;
			// Counts how many characters share the top score. For example, scores 5, 9 and 9 give
			// a top of 9 held by two characters, so the topic is dropped because the answer would
			// be ambiguous.
			for (int i = 0; i < workingCharacterList.Count; i++)
			{
				if (workingCharacterList[i].Relationships.loveScore == currentHighestLoveScore)
				{
					happiestCurrentCharacter = workingCharacterList[i];
					numCharacters++;
				}
			}
			// Exactly one holder of the top score makes the question answerable; otherwise the
			// field is reset to null.
			if (numCharacters == 1)
				topics.Add("currentHappiest");
			else
				happiestCurrentCharacter = null;
		}
		else
			happiestCurrentCharacter = null;

		// Check whether any previous couple broke up.
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			// Only character1's happyEverAfter flag is checked, and one broken couple is enough,
			// so the loop stops at the first match.
			if (!previousCouplesList[i].character1.History.happyEverAfter)
			{
				topics.Add("brokeUp");
				break;
			}
		}

		// Pick the character with the most level up attempts!
		int currentMaxLevelUps = 3;
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			if (previousCouplesList[i].character1.History.levelUpAttempts > currentMaxLevelUps)
			{
				mostLevelUpsCharacter = previousCouplesList[i].character1;
				currentMaxLevelUps = previousCouplesList[i].character1.History.levelUpAttempts;
			}
		}
		if (mostLevelUpsCharacter != null)
			topics.Add("mostLevelUps");

		// Pick the character with the most job changes.
		int currentMaxOccupationChanges = 1;
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			if (previousCouplesList[i].character1.History.occupationChanges > currentMaxOccupationChanges)
			{
				mostJobChangesCharacter = previousCouplesList[i].character1;
				currentMaxOccupationChanges = previousCouplesList[i].character1.History.occupationChanges;
			}
			if (previousCouplesList[i].character2.History.occupationChanges > currentMaxOccupationChanges)
			{
				mostJobChangesCharacter = previousCouplesList[i].character2;
				currentMaxOccupationChanges = previousCouplesList[i].character2.History.occupationChanges;
			}
		}
		if (mostJobChangesCharacter != null)
			topics.Add("mostJobChanges");

		// Who is in a relationship with Name? - we are choosing a recent couple that stayed together.
		previousCouplesList.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.moveOutDateTime.CompareTo (b.character1.History.moveOutDateTime);
		});
		int coupleIndex = previousCouplesList.Count - 2;
		CharacterCouple selectedCouple = previousCouplesList[coupleIndex];
		while (!selectedCouple.character1.History.happyEverAfter)
			selectedCouple = previousCouplesList[--coupleIndex];
		partnerQuestionCharacter = selectedCouple.character1;
		partnerQuestionPartner = selectedCouple.character2;

		// Who is interested in #Interest# - pick an interest that only one current resident has, so there is no ambiguity.
		workingCharacterList.Clear ();
		PutAllCurrentCouplesIntoWorkingCharacterList ();
		if (workingCharacterList.Count >= 3)
		{
			// Draws a random current resident and one of their first three hobbies (index 0 to 2),
			// retrying until no other resident lists that hobby anywhere in their hobbies array.
			int index = 0;
			currentInterestKey = null;
			bool repeatLoop = false;
			while (!repeatLoop)
			{
				// repeatLoop is set to true on the assumption that the hobby is unique; a clash
				// sets it back to false, which forces another draw.
				repeatLoop = true;
				index = UnityEngine.Random.Range (0, workingCharacterList.Count);
				int interestIndex = UnityEngine.Random.Range (0, 3);
				currentInterestKey = workingCharacterList [index].Personality.hobbies [interestIndex];
				
				for (int i = 0; i < workingCharacterList.Count; i++)
				{
					if (i != index && ToolBox.ArrayContains (workingCharacterList[i].Personality.hobbies, currentInterestKey))
					{
						repeatLoop = false;
						break;
					}
				}
			}
			currentInterestCharacter = workingCharacterList [index];
			topics.Add ("currentInterest");
		}
		else
		{
			// With fewer than three current residents there aren't enough choices for a
			// current-resident question, so the previous-resident version is offered instead.
			topics.Add ("previousInterest");
		}

		// What date did name move out?
		if (topics.Count < 6)
			topics.Add ("moveOutDate");

		// Randomises the topic order; PickNextTopic looks at the last entry of this list.
		ToolBox.Shuffle (topics);
	}

	public override void Cleanup ()
	{
		base.Cleanup ();

		// If we have a temporary couple, we need to remove them from the scene
		if (fakeCouple != null)
		{
			// Removes the generated characters that SetupFakeCoupleQuestion registered with the
			// game state, so they do not remain after the inspection.
			GameWorld.GameState.RemoveTemporaryCharacter (fakeCouple.character1);
			GameWorld.GameState.RemoveTemporaryCharacter (fakeCouple.character2);
		}
	}

	//-------------------------------------------------------------------------
	//	Pick random topic
	//-------------------------------------------------------------------------

	public override string PickNextTopic (bool useHardMode)
	{
		if (topics.Count > 0)
		{
			// Before the base call, checks the last topic in the list and sets the variable its
			// text needs: character1 for the partner question, or interestName as the localised
			// hobby name for the interest question.
			if (ToolBox.StringCompare (topics [topics.Count - 1], "partner"))
			{
				StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", partnerQuestionCharacter);
			}
            else if (ToolBox.StringCompare (topics [topics.Count - 1], "currentInterest"))
            {
                storyContext.SetVariable("interestName", GameText.GetString(currentInterestKey));
            }
		}
		return base.PickNextTopic (useHardMode);
	}
	

	//-------------------------------------------------------------------------
	//	Actions
	//-------------------------------------------------------------------------

	public void SetupResidentChoice (TownInspectionController controller, fsData nodeData, string dataset)
	{
		currentNodeData = nodeData;
		// Assignment replaces any earlier callback, so completing the round calls only this
		// handler's OnRoundComplete.
		controller.Objects.onRoundComplete = new System.Action<bool>(OnRoundComplete);
		
		// The dataset strings match the topic keys added in Init. An unmatched key sets no
		// question, and only the node and callback are stored.
		if (ToolBox.StringCompare (dataset, "previousCouple"))
			SetupPreviousCoupleQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "notCouple"))
			SetupFakeCoupleQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "brokeUp"))
			SetupBrokeUpCoupleQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "mostLevelUps"))
			SetupMostLevelUpsCoupleQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "mostProblems"))
			SetupMostProblemsQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "mostJobChanges"))
			SetupMostJobChangesQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "partner"))
			SetupPartnerQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "currentHappiest"))
			SetupCurrentResidentHappiestQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "currentInterest"))
			SetupCurrentResidentInterestQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "previousInterest"))
			SetupPreviousResidentInterestQuestion (controller);
		else if (ToolBox.StringCompare (dataset, "moveOutDate"))
			SetupMoveOutDateQuestion (controller);
	}

	//-------------------------------------------------------------------------
	//	OnRoundComplete
	//-------------------------------------------------------------------------

	void OnRoundComplete (bool success)
	{
		// The result is stored for the base class before the story moves on along the default
		// output of the saved node.
		lastQuestionCorrect = success;

		storyContext.GoToDefaultOutput (currentNodeData);
	}

	void ShowKittyMessage (string key, string message, string title, bool isCoupleMessage)
	{
		// Couple questions keep the message at top centre, while single-character questions move
		// it 40 units up the y axis; Kitty's scale also differs, 0.83 against 0.8.
		if (isCoupleMessage)
			kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition;
		else
			kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition + new Vector3 (0.0f, 40.0f, 0);

		Top.Instance.kittyMessage.ShowMessageAndTitle (key, message, title,
                KittyUIHelper.GetKittyFaceForUIKey(key), 
                kittyUI,
				/*closeOtherMessages*/true);
		if (isCoupleMessage)
			Top.Instance.Kitty.SetScale (0.83f);
		else
			Top.Instance.Kitty.SetScale (0.8f);
	}
	
	void SetupPreviousCoupleQuestion( TownInspectionController controller)
	{
		// Find the middle couple to show by default?
		CharacterCouple middleCouple = null;
		// Sorted by move-out time, easy mode starts 4 from the end and hard mode at the middle,
		// then steps back to a couple that stayed together. With 10 couples easy starts at index 6
		// and hard at index 5.
		previousCouplesList.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.moveOutDateTime.CompareTo (b.character1.History.moveOutDateTime);
		});
		int coupleIndex = previousCouplesList.Count - 4; // always the previous couple
		if (hardMode)
			coupleIndex = previousCouplesList.Count / 2; // some point in the middle?
		middleCouple = previousCouplesList[coupleIndex];
		while (!middleCouple.character1.History.happyEverAfter)
		{
			coupleIndex--;
			middleCouple = previousCouplesList[coupleIndex];
		}
		coupleArray[0] = middleCouple;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", middleCouple.character1);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", middleCouple.character2);

		// Now add 2 other random couples
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters c1Params = new CharacterCreateParameters();
		CharacterCreateParameters c2Params = new CharacterCreateParameters();
		c1Params.FullRandom ();
		c2Params.FullRandom ();
		coupleArray [1] = coupleMaker.GetCouple (c1Params, c2Params);
		coupleArray [2] = coupleMaker.GetCouple (c1Params, c2Params);
		// The shuffle moves the correct couple to a random slot, and IndexOf finds that slot again
		// so Populate knows which choice is right.
		ToolBox.Shuffle<CharacterCouple>(coupleArray);

		Debug.Log (middleCouple.character1.GetDisplayName ());
		controller.Objects.Populate (coupleArray, Array.IndexOf<CharacterCouple>(coupleArray, middleCouple));

		ShowKittyMessage("#kittyTIRealCouple01", GameText.GetString("#kittyTIRealCouple01"),
                         GameText.GetString("#kittyTIRealCouple02"), true);
	}

	void SetupFakeCoupleQuestion( TownInspectionController controller)
	{
		// Make a couple that would never be associated with each other!
		// This might not be true as we now have couples of different types?!?!?!
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters c1Params = new CharacterCreateParameters();
		CharacterCreateParameters c2Params = new CharacterCreateParameters();
		c1Params.FullRandom ();
		c2Params.FullRandom ();
		// The correct answer here is the couple that never lived in town; the real former couples
		// below act as distractors.
		fakeCouple = coupleMaker.GetCouple (c1Params, c2Params);
		coupleArray[0] = fakeCouple;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", coupleArray[0].character1);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", coupleArray[0].character2);
		// Make sure we save these characters, so ToonBanner knows where to spawn from!
		GameWorld.GameState.AddTemporaryCharacter (fakeCouple.character1);
		GameWorld.GameState.AddTemporaryCharacter (fakeCouple.character2);
		Debug.Log (coupleArray[0].character1.GetDisplayName ());

		// Now add 2 other random couples
		previousCouplesList.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.moveOutDateTime.CompareTo (b.character1.History.moveOutDateTime);
		});
		// The distractors are two adjacent former couples in move-out order. With 6 couples easy
		// mode uses indices 4 and 3, and hard mode 3 and 2.
		int coupleIndex = previousCouplesList.Count - 2; // Always the last couple to leave?
		if (hardMode)
			coupleIndex = previousCouplesList.Count / 2; // some point in the middle?
		coupleArray[1] = previousCouplesList[coupleIndex];
		coupleArray[2] = previousCouplesList[coupleIndex-1];
		ToolBox.Shuffle<CharacterCouple>(coupleArray);

		controller.Objects.Populate (coupleArray, Array.IndexOf<CharacterCouple>(coupleArray, fakeCouple));

		ShowKittyMessage("#kittyTIFakeCouple01", GameText.GetString("#kittyTIFakeCouple01"),
                         GameText.GetString("#kittyTIFakeCouple02"), true);
	}
	
	void SetupBrokeUpCoupleQuestion(TownInspectionController controller)
	{
		// Find a old couple that broke up.
		previousCouplesList.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.moveOutDateTime.CompareTo (b.character1.History.moveOutDateTime);
		});
		// Broken couples are gathered in move-out order. Easy mode picks the most recent one and
		// hard mode the middle one, so with 3 broken couples that is index 2 or index 1.
		BetterList<CharacterCouple> brokenCouples = new BetterList<CharacterCouple> ();
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			if (!previousCouplesList[i].character1.History.happyEverAfter)
				brokenCouples.Add (previousCouplesList[i]);
		}
		int coupleIndex = brokenCouples.Count - 1;
		if (hardMode)
			coupleIndex = brokenCouples.Count / 2; // some point in the middle?
		CharacterCouple selectedCouple = brokenCouples [coupleIndex];
		coupleArray[0] = selectedCouple;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", selectedCouple.character1);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", selectedCouple.character2);

		CharacterCouple couple1 = selectedCouple;
		// Starting from selectedCouple forces at least one random draw. Because the selected
		// couple broke up, the happyEverAfter test alone already rules it out.
		while (couple1 == selectedCouple || !couple1.character1.History.happyEverAfter)
			couple1 = previousCouplesList [UnityEngine.Random.Range (0, previousCouplesList.Count)];

		CharacterCouple couple2 = selectedCouple;
		// couple2 keeps being drawn until it differs from couple1 and is a couple that stayed
		// together.
		while (couple1 == selectedCouple || couple2 == couple1 || !couple2.character1.History.happyEverAfter)
			couple2 = previousCouplesList [UnityEngine.Random.Range (0, previousCouplesList.Count)];
		
		coupleArray[1] = couple1;
		coupleArray[2] = couple2;
		ToolBox.Shuffle<CharacterCouple>(coupleArray);

		Debug.Log (selectedCouple.character1.GetDisplayName ());
		controller.Objects.Populate (coupleArray, Array.IndexOf<CharacterCouple>(coupleArray, selectedCouple));

		ShowKittyMessage("#kittyTIBrokeUp01", GameText.GetString("#kittyTIBrokeUp01"),
                         GameText.GetString("#kittyTIBrokeUp02"), true);
	}

	void SetupMostLevelUpsCoupleQuestion(TownInspectionController controller)
	{
		// Only couples whose character1 has strictly fewer level-up attempts than the answer go
		// in, so no distractor can tie with the correct couple.
		BetterList<CharacterCouple> remainingCouples = new BetterList<CharacterCouple> ();
		CharacterCouple correctCouple = null;
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			if (previousCouplesList[i].character1 == mostLevelUpsCharacter)
			{
				correctCouple = previousCouplesList[i];
			}
			else
			{
				// Only add these, as we are using them as the empty seats!
				if (previousCouplesList[i].character1.History.levelUpAttempts < mostLevelUpsCharacter.History.levelUpAttempts)
					remainingCouples.Add (previousCouplesList[i]);
			}
		}
		// Ascending order puts the closest rivals at the end. Hard mode takes the top two and easy
		// mode the middle one and the next; with 5 candidates hard uses indices 4 and 3 and easy
		// uses 2 and 3.
		remainingCouples.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.levelUpAttempts.CompareTo (b.character1.History.levelUpAttempts);
		});

		// Add in correct couple
		coupleArray[0] = correctCouple;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", correctCouple.character1);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", correctCouple.character2);

		// Add two extra couples from this lot.
		CharacterCouple couple1 = null;
		CharacterCouple couple2 = null;
		if (hardMode)
		{
			couple1 = remainingCouples[remainingCouples.Count-1];
			couple2 = remainingCouples[remainingCouples.Count-2];
		}
		else
		{
			int middle = remainingCouples.Count / 2;
			couple1 = remainingCouples[middle];
			couple2 = remainingCouples[middle+1];
		}
		coupleArray [1] = couple1;
		coupleArray [2] = couple2;
		ToolBox.Shuffle<CharacterCouple>(coupleArray);

		Debug.Log (correctCouple.character1.GetDisplayName ());
		controller.Objects.Populate (coupleArray, Array.IndexOf<CharacterCouple>(coupleArray, correctCouple));

		ShowKittyMessage("#kittyTIMostLevelUpAttempts01", GameText.GetString("#kittyTIMostLevelUpAttempts01"),
                         GameText.GetString("#kittyTIMostLevelUpAttempts02"), true);
	}

	void SetupMostProblemsQuestion(TownInspectionController controller)
	{
		workingCharacterList.Clear ();
		PutAllPreviousCouplesIntoWorkingCharacterList ();
		workingCharacterList.Sort (delegate(Character a, Character b) {
			return a.History.problems.CompareTo (b.History.problems);
		});
		// After the ascending sort the last previous resident has the most problems and becomes
		// the answer; if several tie, the sort order decides which one is chosen.
		Character selectedCharacter = workingCharacterList[workingCharacterList.Count-1];
		characterArray[0] = selectedCharacter;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", selectedCharacter);
		Debug.Log (selectedCharacter.GetDisplayName() + " : " + selectedCharacter.History.problems);

		BetterList<Character> remainingCharacters = new BetterList<Character>();
		for (int i = 0; i < workingCharacterList.Count; i++)
		{
			// The strict comparison keeps out anyone tied with the answer. If fewer than two
			// remain, the list falls back to every previous resident.
			if (workingCharacterList[i].History.problems < selectedCharacter.History.problems)
				remainingCharacters.Add (workingCharacterList[i]);
		}
		if (remainingCharacters.Count < 2)
			remainingCharacters = workingCharacterList;
		remainingCharacters.Sort (delegate(Character a, Character b) {
			return a.History.problems.CompareTo (b.History.problems);
		});

		// Hard mode takes the second and third entries from the top of the sorted candidates and
		// easy mode the two lowest; with 6 candidates that is indices 4 and 3, or 0 and 1.
		if (hardMode)
		{
			characterArray[1] = remainingCharacters[remainingCharacters.Count-2];
			characterArray[2] = remainingCharacters[remainingCharacters.Count-3];
		}
		else
		{
			characterArray[1] = remainingCharacters[0];
			characterArray[2] = remainingCharacters[1];
		}
		ToolBox.Shuffle<Character>(characterArray);
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, selectedCharacter));

		ShowKittyMessage("#kittyTIMostProblems01", GameText.GetString("#kittyTIMostProblems01"),
                         GameText.GetString("#kittyTIMostProblems02"), false);
	}

	void SetupMostJobChangesQuestion(TownInspectionController controller)
	{
		workingCharacterList.Clear ();
		PutAllPreviousCouplesIntoWorkingCharacterList ();
		workingCharacterList.Sort (delegate(Character a, Character b) {
			return a.History.occupationChanges.CompareTo (b.History.occupationChanges);
		});
		// The answer is the character chosen in Init, not the end of the sorted list, so a tie on
		// occupation changes still resolves to that character.
		Character selectedCharacter = mostJobChangesCharacter;
		characterArray[0] = selectedCharacter;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", selectedCharacter);
		Debug.Log (selectedCharacter.GetDisplayName() + " : " + selectedCharacter.History.occupationChanges);
		
		BetterList<Character> remainingCharacters = new BetterList<Character>();
		for (int i = 0; i < workingCharacterList.Count; i++)
		{
			if (workingCharacterList[i].History.occupationChanges < selectedCharacter.History.occupationChanges)
				remainingCharacters.Add (workingCharacterList[i]);
		}
		if (remainingCharacters.Count < 2)
			remainingCharacters = workingCharacterList;
		// This sorts by job changes, so easy and hard mode choose from the job change
		// ordering.
		remainingCharacters.Sort (delegate(Character a, Character b) {
			return a.History.occupationChanges.CompareTo (b.History.occupationChanges);
		});
		
		if (hardMode)
		{
			characterArray[1] = remainingCharacters[remainingCharacters.Count-2];
			characterArray[2] = remainingCharacters[remainingCharacters.Count-3];
		}
		else
		{
			characterArray[1] = remainingCharacters[0];
			characterArray[2] = remainingCharacters[1];
		}
		ToolBox.Shuffle<Character>(characterArray);
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, selectedCharacter));
		
		ShowKittyMessage("#kittyTIMostJobs01", GameText.GetString("#kittyTIMostJobs01"),
                         GameText.GetString("#kittyTIMostJobs02"), false);
	}
	
	void SetupPartnerQuestion(TownInspectionController controller)
	{
		characterArray [0] = partnerQuestionPartner;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", partnerQuestionCharacter);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", partnerQuestionPartner);
		Debug.Log (partnerQuestionPartner.GetDisplayName ());
		
		// The partner's traits are copied before any new character is made, so the easy-mode loops
		// below compare against the partner's original outer type.
		int oldOuterType = partnerQuestionPartner.outerTypeNumber;
		int oldgenderNumber = partnerQuestionPartner.genderNumber;
		int innerType = partnerQuestionPartner.innerTypeNumber;
		int sexualityType = partnerQuestionPartner.sexualityNumber;
		// In hard mode both distractors are new characters generated from all four of the
		// partner's type numbers, so they look close to the real partner.
		if (hardMode)
		{
			Character character0 = new Character();
			character0.NewSpecificCharacter (partnerQuestionPartner.genderNumber, partnerQuestionPartner.outerTypeNumber, partnerQuestionPartner.innerTypeNumber, 
              partnerQuestionPartner.sexualityNumber, 1, false);
			characterArray [1] = character0;
			
			Character character1 = new Character();
			character1.NewSpecificCharacter (partnerQuestionPartner.genderNumber, partnerQuestionPartner.outerTypeNumber, partnerQuestionPartner.innerTypeNumber, 
              partnerQuestionPartner.sexualityNumber, 1, false);
			characterArray [2] = character1;
		}
		else
		{
			// In easy mode the distractors keep the partner's gender, inner type and sexuality but
			// get an outer type from 0 to 9 that differs from the partner's and from each other's.
			int outerType = UnityEngine.Random.Range (0, 10);
			while (outerType == oldOuterType)
				outerType = UnityEngine.Random.Range (0, 10);
			Character character0 = new Character();
			character0.NewSpecificCharacter (oldgenderNumber, outerType, innerType, sexualityType, 1, false);
			characterArray [1] = character0;
			outerType = UnityEngine.Random.Range (0, 10);
			while (outerType == oldOuterType || outerType == character0.outerTypeNumber)
				outerType = UnityEngine.Random.Range (0, 10);
			Character character1 = new Character();
			character1.NewSpecificCharacter (oldgenderNumber, outerType, innerType, sexualityType, 1, false);
			characterArray [2] = character1;
		}
		ToolBox.Shuffle<Character>(characterArray);
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, partnerQuestionPartner));
		
		string message = GameText.GetString("#kittyTIWhoIsPartner02");
		// The question text names the other half of the couple by first name through the
		// @characterName placeholder.
		message = message.Replace ("@characterName", partnerQuestionCharacter.firstName);
		ShowKittyMessage("#kittyTIWhoIsPartner01", GameText.GetString("#kittyTIWhoIsPartner01"),
                         message, false);
	}
	
	void SetupCurrentResidentInterestQuestion(TownInspectionController controller)
	{
		workingCharacterList.Clear ();
		PutAllCurrentCouplesIntoWorkingCharacterList ();
		// The list is rebuilt so the index matches the resident chosen in Init, whose hobby Init
		// made sure no other current resident has; any two other residents are therefore wrong
		// answers.
		int currentIndex = workingCharacterList.IndexOf (currentInterestCharacter);
		characterArray[0] = currentInterestCharacter;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", characterArray[0]);
		Debug.Log (characterArray[0].GetDisplayName ());
		
		// Draws two distinct residents other than the answer by retrying; Init offers this topic
		// only when there are at least three residents.
		int index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		while (index == currentIndex)
			index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[1] = workingCharacterList[index];
		int index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		while (index2 == currentIndex || index2 == index)
			index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[2] = workingCharacterList[index2];
		ToolBox.Shuffle<Character>(characterArray);
		
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, workingCharacterList[currentIndex]));

        string message = GameText.GetString("#kittyTIInterestedIn02");
        message = message.Replace("@interest", GameText.GetString(currentInterestKey));
        ShowKittyMessage("#kittyTIInterestedIn01", GameText.GetString("#kittyTIInterestedIn01"),
                         message, false);

	}
	
	void SetupPreviousResidentInterestQuestion(TownInspectionController controller)
	{
		workingCharacterList.Clear ();
		PutAllPreviousCouplesIntoWorkingCharacterList ();
		// Easy mode randomly takes one of the last two entries, which are the two partners of the
		// last couple in the list's current order; hard mode takes the middle entry. The
		// asked-about hobby is always hobbies[0].
		int currentIndex = !ToolBox.RandomBool () ? workingCharacterList.Count-2 : workingCharacterList.Count-1;
		if (hardMode)
			currentIndex = workingCharacterList.Count / 2; // some point in the middle?
		currentInterestCharacter = workingCharacterList[currentIndex];
		characterArray[0] = currentInterestCharacter;
		currentInterestKey = currentInterestCharacter.Personality.hobbies[0];
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", characterArray[0]);
		Debug.Log (characterArray[0].GetDisplayName ());
		
		int index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		// Distractors are redrawn until they differ from the answer and from each other and do not
		// list the hobby anywhere in their hobbies, so only one choice is correct.
		while (index == currentIndex || ToolBox.ArrayContains (workingCharacterList[index].Personality.hobbies, currentInterestKey))
			index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[1] = workingCharacterList[index];
		int index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		while (index2 == currentIndex || index2 == index || ToolBox.ArrayContains (workingCharacterList[index2].Personality.hobbies, currentInterestKey))
			index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[2] = workingCharacterList[index2];
		ToolBox.Shuffle<Character>(characterArray);
		
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, workingCharacterList[currentIndex]));

        string message = GameText.GetString("#kittyTIInterestedIn02");
        message = message.Replace("@interest", GameText.GetString(currentInterestKey));
        ShowKittyMessage("#kittyTIInterestedIn03", GameText.GetString("#kittyTIInterestedIn03"),
                         message, false);
	}

	void SetupCurrentResidentHappiestQuestion(TownInspectionController controller)
	{
		workingCharacterList.Clear ();
		PutAllCurrentCouplesIntoWorkingCharacterList ();
		// Init picked this character only when they alone held the top love score, so any other
		// current resident is a wrong answer.
		int currentIndex = workingCharacterList.IndexOf (happiestCurrentCharacter);
		characterArray[0] = happiestCurrentCharacter;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", happiestCurrentCharacter);
		Debug.Log (characterArray[0].GetDisplayName ());
		
		int index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		while (index == currentIndex)
			index = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[1] = workingCharacterList[index];
		int index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		while (index2 == currentIndex || index2 == index)
			index2 = UnityEngine.Random.Range (0, workingCharacterList.Count);
		characterArray[2] = workingCharacterList[index2];
		ToolBox.Shuffle<Character>(characterArray);
		
		controller.Objects.Populate (characterArray, Array.IndexOf<Character>(characterArray, happiestCurrentCharacter));
		
		string message = GameText.GetString("#kittyTIHappiestResident02");
		ShowKittyMessage("#kittyTIHappiestResident01", GameText.GetString("#kittyTIHappiestResident01"),
                         message, false);
	}
	
	void SetupMoveOutDateQuestion(TownInspectionController controller)
	{
		previousCouplesList.Sort (delegate(CharacterCouple a, CharacterCouple b) {
			return a.character1.History.moveOutDateTime.CompareTo (b.character1.History.moveOutDateTime);
		});
		CharacterCouple selectedCouple = null;
		// Easy mode picks the third- or second-to-last leaver at random, and hard mode overrides
		// that with the middle one; with 7 couples that gives index 4 or 5, or index 3.
		if (!ToolBox.RandomBool ())
			selectedCouple = previousCouplesList[previousCouplesList.Count-3];
		else
			selectedCouple = previousCouplesList[previousCouplesList.Count-2];
		if (hardMode)
		{
			int coupleIndex = previousCouplesList.Count / 2;
			selectedCouple = previousCouplesList[coupleIndex];
		}
		coupleArray [0] = selectedCouple;
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character1", selectedCouple.character1);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "character2", selectedCouple.character2);
		BetterList<CharacterCouple> remainingCouples = new BetterList<CharacterCouple> ();
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			// Make sure they are not the same day!
			if (previousCouplesList[i].character1.History.moveOutDateTime.Date != selectedCouple.character1.History.moveOutDateTime.Date)
				remainingCouples.Add (previousCouplesList[i]);
		}
		// The second distractor is redrawn until it differs from the first.
		coupleArray [1] = remainingCouples [UnityEngine.Random.Range (0, remainingCouples.Count)];
		coupleArray [2] = remainingCouples [UnityEngine.Random.Range (0, remainingCouples.Count)];
		while (coupleArray[2] == coupleArray[1])
			coupleArray[2] = remainingCouples[UnityEngine.Random.Range (0, remainingCouples.Count)];
		ToolBox.Shuffle<CharacterCouple>(coupleArray);
		Debug.Log (selectedCouple.character1.GetDisplayName ());
		controller.Objects.Populate (coupleArray, Array.IndexOf<CharacterCouple>(coupleArray, selectedCouple));
		
		string message = GameText.GetString("#kittyTIMoveOutDate02");
		DateTime date = selectedCouple.character1.History.moveOutDateTime;
		// The date appears as an ordinal day, a localised long month name looked up by month
		// number 1 to 12, and the year.
		message = message.Replace ("@date", string.Format ("{0} {1} {2}", ToolBox.GetNumberAsOrdinal (date.Day), 
			GameText.GetString ("#monthsLong" + date.Month), date.Year));
		ShowKittyMessage("#kittyTIMoveOutDate01", GameText.GetString("#kittyTIMoveOutDate01"),
                         message, false);
	}

	/// <summary>
	/// Adds both partners of every previous couple in the list's current order without clearing
	/// first, so callers clear the working list beforehand.
	/// </summary>
	void PutAllPreviousCouplesIntoWorkingCharacterList ()
	{
		for (int i = 0; i < previousCouplesList.Count; i++)
		{
			workingCharacterList.Add (previousCouplesList[i].character1);
			workingCharacterList.Add (previousCouplesList[i].character2);
		}
	}

	/// <summary>
	/// Adds both partners of every current couple from the game state, character1 before
	/// character2, without clearing first.
	/// </summary>
	void PutAllCurrentCouplesIntoWorkingCharacterList ()
	{
		for (int i = 0; i < GameWorld.GameState.couples.Count; i++)
		{
			workingCharacterList.Add (GameWorld.GameState.couples[i].character1);
			workingCharacterList.Add (GameWorld.GameState.couples[i].character2);
		}
	}
}
