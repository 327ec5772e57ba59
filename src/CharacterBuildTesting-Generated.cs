/*
 * Connects the click events of the character builder's buttons to parameterless handler methods of
 * this same class. One method wires 44 lock buttons and the other wires 44 randomise buttons, and
 * the two lists name the same traits in the same order. Each pair of lines fetches the Button
 * component from a referenced object and appends a runtime listener to its onClick UnityEvent, so
 * a click on a trait's lock button calls its Lock handler and a click on its randomise button
 * calls its Randomise handler. Neither method holds any state beyond the listeners it adds, and
 * every referenced button field must already be assigned when they run.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterBuildTesting : MonoBehaviour
{
	/// <summary>
	/// Hooks each lock button up to the handler that locks its trait.
	/// </summary>
	void InitialiseLockButtons()
	{

		// GetComponent returns the Button attached to the referenced object, or null if it has
		// none. A null here makes AddListener throw, which ends the method at once. This button
		// and every button listed after it would then have no listener, so the order of these
		// lines decides which buttons still work after such a failure.
		Button sexualityLockButtonPath = sexualityLockButton.GetComponent<Button> ();
		// The handler is passed as a method group converted to UnityAction, so it must take no
		// parameters. The listener is added at runtime, so it is not one of the persistent calls
		// listed on the Button in the Inspector. AddListener appends rather than replaces, so
		// running this method a second time on the same instance makes each click call the handler
		// twice.
		sexualityLockButtonPath.onClick.AddListener (LockSexuality);
		// Each trait has its own lock field and its own handler, with no shared lookup table.
		// Adding a trait means declaring a new field and a new Lock method, then adding a new pair
		// of lines here.
		Button genderLockButtonPath = genderLockButton.GetComponent<Button> ();
		genderLockButtonPath.onClick.AddListener (LockGender);
		Button outerTypeLockButtonPath = outerTypeLockButton.GetComponent<Button> ();
		outerTypeLockButtonPath.onClick.AddListener (LockOuterType);
		Button innerTypeLockButtonPath = innerTypeLockButton.GetComponent<Button> ();
		innerTypeLockButtonPath.onClick.AddListener (LockInnerType);
		Button occupationLockButtonPath = occupationLockButton.GetComponent<Button> ();
		occupationLockButtonPath.onClick.AddListener (LockOccupation);
		Button starRatingLockButtonPath = starRatingLockButton.GetComponent<Button> ();
		starRatingLockButtonPath.onClick.AddListener (LockStarRating);
		Button birthdayLockButtonPath = birthdayLockButton.GetComponent<Button> ();
		birthdayLockButtonPath.onClick.AddListener (LockBirthday);
		Button birthmonthLockButtonPath = birthmonthLockButton.GetComponent<Button> ();
		birthmonthLockButtonPath.onClick.AddListener (LockBirthmonth);
		Button skinLockButtonPath = skinLockButton.GetComponent<Button> ();
		skinLockButtonPath.onClick.AddListener (LockSkinTone);
		Button faceLockButtonPath = faceLockButton.GetComponent<Button> ();
		faceLockButtonPath.onClick.AddListener (LockFaceType);
		Button noseLockButtonPath = noseLockButton.GetComponent<Button> ();
		noseLockButtonPath.onClick.AddListener (LockNoseType);
		Button mouthLockButtonPath = mouthLockButton.GetComponent<Button> ();
		mouthLockButtonPath.onClick.AddListener (LockMouthType);
		Button hairstyleLockButtonPath = hairstyleLockButton.GetComponent<Button> ();
		hairstyleLockButtonPath.onClick.AddListener (LockHairStyle);
		Button hairColourLockButtonPath = hairColourLockButton.GetComponent<Button> ();
		hairColourLockButtonPath.onClick.AddListener (LockHairColour);
		Button eyeLockButtonPath = eyeLockButton.GetComponent<Button> ();
		eyeLockButtonPath.onClick.AddListener (LockEyeStyle);
		Button eyeColourLockButtonPath = eyeColourLockButton.GetComponent<Button> ();
		eyeColourLockButtonPath.onClick.AddListener (LockEyeColour);
		Button facialHairLockButtonPath = facialHairLockButton.GetComponent<Button> ();
		facialHairLockButtonPath.onClick.AddListener (LockFacialHair);
		Button makeUpLockButtonPath = makeUpLockButton.GetComponent<Button> ();
		makeUpLockButtonPath.onClick.AddListener (LockMakeUp);
		Button eyebrowLockButtonPath = eyebrowLockButton.GetComponent<Button> ();
		eyebrowLockButtonPath.onClick.AddListener (LockEyebrows);

		// In this block each clothing item's lock is followed by a separate lock for its colour,
		// each bound to a different handler. Item and colour are therefore wired as two
		// independent buttons rather than one.
		Button innerLockButtonPath = innerLockButton.GetComponent<Button> ();
		innerLockButtonPath.onClick.AddListener (LockInnerClothes);
		Button innerColourLockButtonPath = innerColourLockButton.GetComponent<Button> ();
		innerColourLockButtonPath.onClick.AddListener (LockInnerClothesColour);
		Button outerLockButtonPath = outerLockButton.GetComponent<Button> ();
		outerLockButtonPath.onClick.AddListener (LockOuterClothes);
		Button outerColourLockButtonPath = outerColourLockButton.GetComponent<Button> ();
		outerColourLockButtonPath.onClick.AddListener (LockOuterClothesColour);
		Button headwearLockButtonPath = headwearLockButton.GetComponent<Button> ();
		headwearLockButtonPath.onClick.AddListener (LockHeadwear);
		Button headwearColourLockButtonPath = headwearColourLockButton.GetComponent<Button> ();
		headwearColourLockButtonPath.onClick.AddListener (LockHeadwearColour);

		// This block uses the same item-then-colour pairing as the clothing block above. The item
		// field is earringsLockButton and the colour field is earringColourLockButton. Any rename
		// has to keep each spelling matched to its own declaration and to the matching line in the
		// randomise method.
		Button accessoryLockButtonPath = accessoryLockButton.GetComponent<Button> ();
		accessoryLockButtonPath.onClick.AddListener (LockAccessory);
		Button accessoryColourLockButtonPath = accessoryColourLockButton.GetComponent<Button> ();
		accessoryColourLockButtonPath.onClick.AddListener (LockAccessoryColour);
		Button glassesLockButtonPath = glassesLockButton.GetComponent<Button> ();
		glassesLockButtonPath.onClick.AddListener (LockGlasses);
		Button glassesColourLockButtonPath = glassesColourLockButton.GetComponent<Button> ();
		glassesColourLockButtonPath.onClick.AddListener (LockGlassesColour);
		Button earringsLockButtonPath = earringsLockButton.GetComponent<Button> ();
		earringsLockButtonPath.onClick.AddListener (LockEarrings);
		Button earringColourLockButtonPath = earringColourLockButton.GetComponent<Button> ();
		earringColourLockButtonPath.onClick.AddListener (LockEarringColour);

		// The hobby entries here and the guilty entries below are numbered 1 to 3, and each number
		// has its own field and handler rather than an index into a collection. A fourth entry
		// would need new fields, new handlers and new lines in both methods.
		Button goodHabitLockButtonPath = goodHabitLockButton.GetComponent<Button> ();
		goodHabitLockButtonPath.onClick.AddListener (LockGoodHabit);
		Button badHabitLockButtonPath = badHabitLockButton.GetComponent<Button> ();
		badHabitLockButtonPath.onClick.AddListener (LockBadHabit);
		Button hobby1LockButtonPath = hobby1LockButton.GetComponent<Button> ();
		hobby1LockButtonPath.onClick.AddListener (LockHobby1);
		Button hobby2LockButtonPath = hobby2LockButton.GetComponent<Button> ();
		hobby2LockButtonPath.onClick.AddListener (LockHobby2);
		Button hobby3LockButtonPath = hobby3LockButton.GetComponent<Button> ();
		hobby3LockButtonPath.onClick.AddListener (LockHobby3);
		// The five buttons from active to romantic are registered exactly like the rest. Each one
		// gets its own no-argument handler, and nothing passes a value to it from the click.
		Button activeLockButtonPath = activeLockButton.GetComponent<Button> ();
		activeLockButtonPath.onClick.AddListener (LockActive);
		Button controlLockButtonPath = controlLockButton.GetComponent<Button> ();
		controlLockButtonPath.onClick.AddListener (LockControl);
		Button introvertLockButtonPath = introvertLockButton.GetComponent<Button> ();
		introvertLockButtonPath.onClick.AddListener (LockIntrovert);
		Button oldfashionedLockButtonPath = oldfashionedLockButton.GetComponent<Button> ();
		oldfashionedLockButtonPath.onClick.AddListener (LockOldFashioned);
		Button romanticLockButtonPath = romanticLockButton.GetComponent<Button> ();
		romanticLockButtonPath.onClick.AddListener (LockRomantic);

		// The three guilty lock buttons form the last group. Because they come last, a failure on
		// any earlier line leaves all three without listeners.
		Button guilty1LockButtonPath = guilty1LockButton.GetComponent<Button> ();
		guilty1LockButtonPath.onClick.AddListener (LockGuilty1);
		Button guilty2LockButtonPath = guilty2LockButton.GetComponent<Button> ();
		guilty2LockButtonPath.onClick.AddListener (LockGuilty2);
		Button guilty3LockButtonPath = guilty3LockButton.GetComponent<Button> ();
		// Reaching the end of this method means all 44 lock buttons had a Button component and
		// each received one new listener.
		guilty3LockButtonPath.onClick.AddListener (LockGuilty3);
	}

	/// <summary>
	/// This method mirrors InitialiseLockButtons line for line, with each Lock field and handler
	/// replaced by its Randomise counterpart. It follows the same grouping and order, so a trait
	/// added to one list should be added to the other at the matching position.
	/// </summary>
	void InitialiseRandomiseButtons()
	{
		// The same null rule applies here. If the referenced object has no Button, AddListener
		// throws on the null result, and this button and every randomise button after it stay
		// unwired.
		Button sexualityRandomiseButtonPath = sexualityRandomiseButton.GetComponent<Button> ();
		// The Randomise handler is converted to UnityAction just like the Lock handlers, so it
		// must take no parameters. Its listener is appended to onClick, so repeated calls to this
		// method stack duplicate listeners.
		sexualityRandomiseButtonPath.onClick.AddListener (RandomiseSexuality);
		Button genderRandomiseButtonPath = genderRandomiseButton.GetComponent<Button> ();
		genderRandomiseButtonPath.onClick.AddListener (RandomiseGender);
		Button outerTypeRandomiseButtonPath = outerTypeRandomiseButton.GetComponent<Button> ();
		outerTypeRandomiseButtonPath.onClick.AddListener (RandomiseOuterType);
		Button innerTypeRandomiseButtonPath = innerTypeRandomiseButton.GetComponent<Button> ();
		innerTypeRandomiseButtonPath.onClick.AddListener (RandomiseInnerType);
		Button occupationRandomiseButtonPath = occupationRandomiseButton.GetComponent<Button> ();
		occupationRandomiseButtonPath.onClick.AddListener (RandomiseOccupation);
		Button starRatingRandomiseButtonPath = starRatingRandomiseButton.GetComponent<Button> ();
		starRatingRandomiseButtonPath.onClick.AddListener (RandomiseStarRating);
		Button birthdayRandomiseButtonPath = birthdayRandomiseButton.GetComponent<Button> ();
		birthdayRandomiseButtonPath.onClick.AddListener (RandomiseBirthday);
		Button birthmonthRandomiseButtonPath = birthmonthRandomiseButton.GetComponent<Button> ();
		birthmonthRandomiseButtonPath.onClick.AddListener (RandomiseBirthmonth);
		Button skinRandomiseButtonPath = skinRandomiseButton.GetComponent<Button> ();
		skinRandomiseButtonPath.onClick.AddListener (RandomiseSkinTone);
		Button faceRandomiseButtonPath = faceRandomiseButton.GetComponent<Button> ();
		faceRandomiseButtonPath.onClick.AddListener (RandomiseFaceType);
		Button noseRandomiseButtonPath = noseRandomiseButton.GetComponent<Button> ();
		noseRandomiseButtonPath.onClick.AddListener (RandomiseNoseType);
		Button mouthRandomiseButtonPath = mouthRandomiseButton.GetComponent<Button> ();
		mouthRandomiseButtonPath.onClick.AddListener (RandomiseMouthType);
		Button hairstyleRandomiseButtonPath = hairstyleRandomiseButton.GetComponent<Button> ();
		hairstyleRandomiseButtonPath.onClick.AddListener (RandomiseHairStyle);
		Button hairColourRandomiseButtonPath = hairColourRandomiseButton.GetComponent<Button> ();
		hairColourRandomiseButtonPath.onClick.AddListener (RandomiseHairColour);
		Button eyeRandomiseButtonPath = eyeRandomiseButton.GetComponent<Button> ();
		eyeRandomiseButtonPath.onClick.AddListener (RandomiseEyeStyle);
		Button eyeColourRandomiseButtonPath = eyeColourRandomiseButton.GetComponent<Button> ();
		eyeColourRandomiseButtonPath.onClick.AddListener (RandomiseEyeColour);
		Button facialHairRandomiseButtonPath = facialHairRandomiseButton.GetComponent<Button> ();
		facialHairRandomiseButtonPath.onClick.AddListener (RandomiseFacialHair);
		Button makeUpRandomiseButtonPath = makeUpRandomiseButton.GetComponent<Button> ();
		makeUpRandomiseButtonPath.onClick.AddListener (RandomiseMakeUp);
		Button eyebrowRandomiseButtonPath = eyebrowRandomiseButton.GetComponent<Button> ();
		eyebrowRandomiseButtonPath.onClick.AddListener (RandomiseEyebrows);

		// Clothing items and their colours again get separate randomise buttons. An item and its
		// colour are bound to distinct handlers and can be rerolled one at a time.
		Button innerRandomiseButtonPath = innerRandomiseButton.GetComponent<Button> ();
		innerRandomiseButtonPath.onClick.AddListener (RandomiseInnerClothes);
		Button innerColourRandomiseButtonPath = innerColourRandomiseButton.GetComponent<Button> ();
		innerColourRandomiseButtonPath.onClick.AddListener (RandomiseInnerClothesColour);
		Button outerRandomiseButtonPath = outerRandomiseButton.GetComponent<Button> ();
		outerRandomiseButtonPath.onClick.AddListener (RandomiseOuterClothes);
		Button outerColourRandomiseButtonPath = outerColourRandomiseButton.GetComponent<Button> ();
		outerColourRandomiseButtonPath.onClick.AddListener (RandomiseOuterClothesColour);
		Button headwearRandomiseButtonPath = headwearRandomiseButton.GetComponent<Button> ();
		headwearRandomiseButtonPath.onClick.AddListener (RandomiseHeadwear);
		Button headwearColourRandomiseButtonPath = headwearColourRandomiseButton.GetComponent<Button> ();
		headwearColourRandomiseButtonPath.onClick.AddListener (RandomiseHeadwearColour);

		// This block uses the same pairing as in the lock method, including the
		// earrings/earringColour spelling split between the item field and the colour field.
		Button accessoryRandomiseButtonPath = accessoryRandomiseButton.GetComponent<Button> ();
		accessoryRandomiseButtonPath.onClick.AddListener (RandomiseAccessory);
		Button accessoryColourRandomiseButtonPath = accessoryColourRandomiseButton.GetComponent<Button> ();
		accessoryColourRandomiseButtonPath.onClick.AddListener (RandomiseAccessoryColour);
		Button glassesRandomiseButtonPath = glassesRandomiseButton.GetComponent<Button> ();
		glassesRandomiseButtonPath.onClick.AddListener (RandomiseGlasses);
		Button glassesColourRandomiseButtonPath = glassesColourRandomiseButton.GetComponent<Button> ();
		glassesColourRandomiseButtonPath.onClick.AddListener (RandomiseGlassesColour);
		Button earringsRandomiseButtonPath = earringsRandomiseButton.GetComponent<Button> ();
		earringsRandomiseButtonPath.onClick.AddListener (RandomiseEarrings);
		Button earringColourRandomiseButtonPath = earringColourRandomiseButton.GetComponent<Button> ();
		earringColourRandomiseButtonPath.onClick.AddListener (RandomiseEarringColour);

		// The habit, hobby and personality randomise buttons follow here in the same order as
		// their lock counterparts. Keeping that order makes it easy to compare the two methods
		// line by line.
		Button goodHabitRandomiseButtonPath = goodHabitRandomiseButton.GetComponent<Button> ();
		goodHabitRandomiseButtonPath.onClick.AddListener (RandomiseGoodHabit);
		Button badHabitRandomiseButtonPath = badHabitRandomiseButton.GetComponent<Button> ();
		badHabitRandomiseButtonPath.onClick.AddListener (RandomiseBadHabit);
		Button hobby1RandomiseButtonPath = hobby1RandomiseButton.GetComponent<Button> ();
		hobby1RandomiseButtonPath.onClick.AddListener (RandomiseHobby1);
		Button hobby2RandomiseButtonPath = hobby2RandomiseButton.GetComponent<Button> ();
		hobby2RandomiseButtonPath.onClick.AddListener (RandomiseHobby2);
		Button hobby3RandomiseButtonPath = hobby3RandomiseButton.GetComponent<Button> ();
		hobby3RandomiseButtonPath.onClick.AddListener (RandomiseHobby3);
		Button activeRandomiseButtonPath = activeRandomiseButton.GetComponent<Button> ();
		activeRandomiseButtonPath.onClick.AddListener (RandomiseActive);
		Button controlRandomiseButtonPath = controlRandomiseButton.GetComponent<Button> ();
		controlRandomiseButtonPath.onClick.AddListener (RandomiseControl);
		Button introvertRandomiseButtonPath = introvertRandomiseButton.GetComponent<Button> ();
		introvertRandomiseButtonPath.onClick.AddListener (RandomiseIntrovert);
		Button oldfashionedRandomiseButtonPath = oldfashionedRandomiseButton.GetComponent<Button> ();
		oldfashionedRandomiseButtonPath.onClick.AddListener (RandomiseOldFashioned);
		Button romanticRandomiseButtonPath = romanticRandomiseButton.GetComponent<Button> ();
		romanticRandomiseButtonPath.onClick.AddListener (RandomiseRomantic);

		// The guilty randomise buttons come last here, as they do in the lock list, so a failure
		// on an earlier line also leaves these three unwired.
		Button guilty1RandomiseButtonPath = guilty1RandomiseButton.GetComponent<Button> ();
		guilty1RandomiseButtonPath.onClick.AddListener (RandomiseGuilty1);
		Button guilty2RandomiseButtonPath = guilty2RandomiseButton.GetComponent<Button> ();
		guilty2RandomiseButtonPath.onClick.AddListener (RandomiseGuilty2);
		Button guilty3RandomiseButtonPath = guilty3RandomiseButton.GetComponent<Button> ();
		// If every earlier GetComponent found a Button, all 44 randomise buttons now have one
		// listener added by this call.
		guilty3RandomiseButtonPath.onClick.AddListener (RandomiseGuilty3);
	}
}
