/*
 * Connects the character builder's paired arrow buttons to their click handlers. Each attribute
 * has a right-side button field and a left-side field with the 2 suffix, and each one's Button
 * component gets one listener. Right-side buttons call the Swap handler for their attribute, and
 * left-side buttons mostly call the matching Retract handler. Gender and five of the traits use
 * the same Swap handler on both sides. The two initialisers share only the button fields, and each
 * should run once, since every call adds listeners rather than replacing them.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterBuildTesting : MonoBehaviour
{
	/// <summary>
	/// Registers each attribute's Swap handler on its right-side button. The handlers are
	/// parameterless void methods passed as method groups, which is the shape onClick.AddListener
	/// accepts. Each button field must be assigned and carry a Button component. GetComponent
	/// returns null when no Button is found, so the onClick access on the next line would throw,
	/// and every button after it would stay unwired.
	/// </summary>
	void InitialiseRightButtons()
	{

		//-~=Right Side=~-//

		Button gender = genderButton.GetComponent<Button>();
		// AddListener appends rather than replaces, so running this method a second time makes one
		// click call SwapSelectedGender twice.
		gender.onClick.AddListener(SwapSelectedGender);

		Button sexuality = sexualityButton.GetComponent<Button>();
		sexuality.onClick.AddListener(SwapSelectedSexuality);

		Button skinColour = skinColourButton.GetComponent<Button>();
		skinColour.onClick.AddListener(SwapSelectedSkinColour);

		Button faceType = faceTypeButton.GetComponent<Button>();
		faceType.onClick.AddListener(SwapSelectedFaceType);

		Button mouthType = mouthTypeButton.GetComponent<Button>();
		mouthType.onClick.AddListener(SwapSelectedMouthType);

		Button noseType = noseTypeButton.GetComponent<Button>();
		noseType.onClick.AddListener(SwapSelectedNoseType);

		Button hairColour = hairColourButton.GetComponent<Button>();
		hairColour.onClick.AddListener(SwapSelectedHairColour);

		Button hairStyle = hairStyleButton.GetComponent<Button>();
		hairStyle.onClick.AddListener(SwapSelectedHairStyle);

		Button eyebrowStyle = eyebrowStyleButton.GetComponent<Button>();
		eyebrowStyle.onClick.AddListener(SwapSelectedEyebrowStyle);

		Button eyeColour = eyeColourButton.GetComponent<Button>();
		eyeColour.onClick.AddListener(SwapSelectedEyeColour);

		Button eyeStyle = eyeStyleButton.GetComponent<Button>();
		eyeStyle.onClick.AddListener(SwapSelectedEyeStyle);

		Button makeUp = makeUpButton.GetComponent<Button>();
		// Make-up has a single button and no separate colour button, unlike the clothing, headwear
		// and earring entries around it, which come as a style button followed by a colour button.
		makeUp.onClick.AddListener(SwapSelectedMakeUp);

		Button outerClothes = outerClothesButton.GetComponent<Button>();
		outerClothes.onClick.AddListener(SwapSelectedOuterClothes);

		Button outerClothesColour = outerClothesColourButton.GetComponent<Button>();
		outerClothesColour.onClick.AddListener(SwapSelectedOuterClothesColour);

		Button innerClothes = innerClothesButton.GetComponent<Button>();
		innerClothes.onClick.AddListener(SwapSelectedInnerClothes);

		Button innerClothesColour = innerClothesColourButton.GetComponent<Button>();
		innerClothesColour.onClick.AddListener(SwapSelectedInnerClothesColour);

		Button headwear = headwearButton.GetComponent<Button>();
		headwear.onClick.AddListener(SwapSelectedHeadwear);

		Button headwearColour = headwearColourButton.GetComponent<Button>();
		headwearColour.onClick.AddListener(SwapSelectedHeadwearColour);

		Button earring = earringButton.GetComponent<Button>();
		earring.onClick.AddListener(SwapSelectedEarrings);

		Button earringColour = earringColourButton.GetComponent<Button>();
		earringColour.onClick.AddListener(SwapSelectedEarringColour);

		Button occupation = occupationButton.GetComponent<Button>();
		occupation.onClick.AddListener(SwapSelectedOccupation);

		Button starRating = starRatingButton.GetComponent<Button>();
		starRating.onClick.AddListener(SwapSelectedStarRating);

		Button hobby1 = hobby1Button.GetComponent<Button>();
		// Each of the three hobby slots gets its own handler rather than a shared one taking an
		// index. A new slot would need its own button field here, a partner field on the left
		// side, and its own handler pair.
		hobby1.onClick.AddListener(SwapSelectedHobby1);

		Button hobby2 = hobby2Button.GetComponent<Button>();
		hobby2.onClick.AddListener(SwapSelectedHobby2);

		Button hobby3 = hobby3Button.GetComponent<Button>();
		hobby3.onClick.AddListener(SwapSelectedHobby3);

		Button guilty = guiltyButton.GetComponent<Button>();
		// The guilty-pleasure slots follow the same per-slot pattern as the hobbies. The first
		// slot's handler has no number, and the next two are suffixed 2 and 3.
		guilty.onClick.AddListener(SwapSelectedGuiltyPleasure);

		Button guilty2 = guilty2Button.GetComponent<Button>();
		guilty2.onClick.AddListener(SwapSelectedGuiltyPleasure2);

		Button guilty3 = guilty3Button.GetComponent<Button>();
		guilty3.onClick.AddListener(SwapSelectedGuiltyPleasure3);

		Button badHabit = badHabitButton.GetComponent<Button>();
		badHabit.onClick.AddListener(SwapSelectedBadHabit);

		Button goodHabit = goodHabitButton.GetComponent<Button>();
		goodHabit.onClick.AddListener(SwapSelectedGoodHabit);

		Button facialHair = facialHairButton.GetComponent<Button>();
		// Facial hair, like make-up, has no colour button, while the glasses and body accessory
		// that follow each have one.
		facialHair.onClick.AddListener(SwapSelectedFacialHair);

		Button glasses = glassesButton.GetComponent<Button>();
		glasses.onClick.AddListener(SwapSelectedGlasses);

		Button glassesColour = glassesColourButton.GetComponent<Button>();
		glassesColour.onClick.AddListener(SwapSelectedGlassesColour);

		Button bodyAccessory = bodyAccessoryButton.GetComponent<Button>();
		bodyAccessory.onClick.AddListener(SwapSelectedBodyAccessory);

		Button bodyAccessoryColour = bodyAccessoryColourButton.GetComponent<Button>();
		bodyAccessoryColour.onClick.AddListener(SwapSelectedBodyAccessoryColour);

		Button birthday = birthdayButton.GetComponent<Button>();
		// Birthday and birthmonth are separate buttons with separate handlers, so nothing in this
		// wiring ties a day choice to a month choice.
		birthday.onClick.AddListener(SwapSelectedBirthday);

		Button birthmonth = birthmonthButton.GetComponent<Button>();
		birthmonth.onClick.AddListener(SwapSelectedBirthmonth);
		//TRAITS

		Button active = activeRelaxedButton.GetComponent<Button>();
		// The first five traits use handlers without the Selected prefix, and
		// InitialiseLeftButtons reuses these same handlers for the left-side buttons.
		active.onClick.AddListener(SwapActive);

		Button control = controlFreeButton.GetComponent<Button>();
		control.onClick.AddListener(SwapControl);

		Button introversion = introvertExtrovertButton.GetComponent<Button>();
		introversion.onClick.AddListener(SwapIntroversion);

		Button oldfashioned = oldFashionedModernButton.GetComponent<Button>();
		oldfashioned.onClick.AddListener(SwapOldfashioned);

		Button romantic = romanticSpicyButton.GetComponent<Button>();
		romantic.onClick.AddListener(SwapRomantic);

		Button outerType = outerTypeButton.GetComponent<Button>();
		// Outer and inner type are wired like the traits on this side, but on the left side they
		// get their own Retract handlers instead of reusing these.
		outerType.onClick.AddListener(SwapOuterType);

		Button innerType = innerTypeButton.GetComponent<Button>();
		innerType.onClick.AddListener(SwapInnerType);
	}

	/// <summary>
	/// Mirrors InitialiseRightButtons in the same order over the fields suffixed 2, and the same
	/// precondition holds that each field carries a Button component. Any left button wired to a
	/// Swap handler does exactly what its right-side partner does.
	/// </summary>
	void InitialiseLeftButtons()
	{
		//-~=Left Side=~-//
		Button gender = genderButton2.GetComponent<Button>();
		// Gender uses the right side's SwapSelectedGender here too, so a click on either gender
		// button gives the same result.
		gender.onClick.AddListener(SwapSelectedGender);

		Button sexuality = sexualityButton2.GetComponent<Button>();
		// From sexuality onward each attribute gets its Retract handler, the partner of the Swap
		// handler registered for the same attribute on the right side.
		sexuality.onClick.AddListener(RetractSelectedSexuality);

		Button skinColour = skinColourButton2.GetComponent<Button>();
		skinColour.onClick.AddListener(RetractSelectedSkinColour);

		Button faceType = faceTypeButton2.GetComponent<Button>();
		faceType.onClick.AddListener(RetractSelectedFaceType);

		Button mouthType = mouthTypeButton2.GetComponent<Button>();
		mouthType.onClick.AddListener(RetractSelectedMouthType);

		Button noseType = noseTypeButton2.GetComponent<Button>();
		noseType.onClick.AddListener(RetractSelectedNoseType);

		Button hairColour = hairColourButton2.GetComponent<Button>();
		hairColour.onClick.AddListener(RetractSelectedHairColour);

		Button hairStyle = hairStyleButton2.GetComponent<Button>();
		hairStyle.onClick.AddListener(RetractSelectedHairStyle);

		Button eyebrowStyle = eyebrowStyleButton2.GetComponent<Button>();
		eyebrowStyle.onClick.AddListener(RetractSelectedEyebrowStyle);

		Button eyeColour = eyeColourButton2.GetComponent<Button>();
		eyeColour.onClick.AddListener(RetractSelectedEyeColour);

		Button eyeStyle = eyeStyleButton2.GetComponent<Button>();
		eyeStyle.onClick.AddListener(RetractSelectedEyeStyle);

		Button makeUp = makeUpButton2.GetComponent<Button>();
		makeUp.onClick.AddListener(RetractSelectedMakeUp);

		Button outerClothes = outerClothesButton2.GetComponent<Button>();
		outerClothes.onClick.AddListener(RetractSelectedOuterClothes);

		Button outerClothesColour = outerClothesColourButton2.GetComponent<Button>();
		outerClothesColour.onClick.AddListener(RetractSelectedOuterClothesColour);

		Button innerClothes = innerClothesButton2.GetComponent<Button>();
		innerClothes.onClick.AddListener(RetractSelectedInnerClothes);

		Button innerClothesColour = innerClothesColourButton2.GetComponent<Button>();
		innerClothesColour.onClick.AddListener(RetractSelectedInnerClothesColour);

		Button headwear = headwearButton2.GetComponent<Button>();
		headwear.onClick.AddListener(RetractSelectedHeadwear);

		Button headwearColour = headwearColourButton2.GetComponent<Button>();
		headwearColour.onClick.AddListener(RetractSelectedHeadwearColour);

		Button earring = earringButton2.GetComponent<Button>();
		earring.onClick.AddListener(RetractSelectedEarrings);

		Button earringColour = earringColourButton2.GetComponent<Button>();
		earringColour.onClick.AddListener(RetractSelectedEarringColour);

		Button occupation = occupationButton2.GetComponent<Button>();
		occupation.onClick.AddListener(RetractSelectedOccupation);

		Button starRating = starRatingButton2.GetComponent<Button>();
		starRating.onClick.AddListener(RetractSelectedStarRating);

		Button hobby1 = hobby1Button2.GetComponent<Button>();
		// As on the right, each hobby slot has its own Retract handler, so slots are changed
		// independently.
		hobby1.onClick.AddListener(RetractSelectedHobby1);

		Button hobby2 = hobby2Button2.GetComponent<Button>();
		hobby2.onClick.AddListener(RetractSelectedHobby2);

		Button hobby3 = hobby3Button2.GetComponent<Button>();
		hobby3.onClick.AddListener(RetractSelectedHobby3);

		Button guilty = guiltyButton2.GetComponent<Button>();
		guilty.onClick.AddListener(RetractSelectedGuiltyPleasure);

		Button guilty2 = guilty2Button2.GetComponent<Button>();
		guilty2.onClick.AddListener(RetractSelectedGuiltyPleasure2);

		Button guilty3 = guilty3Button2.GetComponent<Button>();
		guilty3.onClick.AddListener(RetractSelectedGuiltyPleasure3);

		Button badHabit = badHabitButton2.GetComponent<Button>();
		badHabit.onClick.AddListener(RetractSelectedBadHabit);

		Button goodHabit = goodHabitButton2.GetComponent<Button>();
		goodHabit.onClick.AddListener(RetractSelectedGoodHabit);

		Button facialHair = facialHairButton2.GetComponent<Button>();
		facialHair.onClick.AddListener(RetractSelectedFacialHair);

		Button glasses = glassesButton2.GetComponent<Button>();
		glasses.onClick.AddListener(RetractSelectedGlasses);

		Button glassesColour = glassesColourButton2.GetComponent<Button>();
		glassesColour.onClick.AddListener(RetractSelectedGlassesColour);

		Button bodyAccessory = bodyAccessoryButton2.GetComponent<Button>();
		bodyAccessory.onClick.AddListener(RetractSelectedBodyAccessory);

		Button bodyAccessoryColour = bodyAccessoryColourButton2.GetComponent<Button>();
		bodyAccessoryColour.onClick.AddListener(RetractSelectedBodyAccessoryColour);

		Button birthday = birthdayButton2.GetComponent<Button>();
		// The birthday and birthmonth pair each get their own Retract handler, matching the
		// separate Swap handlers on the right.
		birthday.onClick.AddListener(RetractSelectedBirthday);

		Button birthmonth = birthmonthButton2.GetComponent<Button>();
		birthmonth.onClick.AddListener(RetractSelectedBirthmonth);

		Button active = activeRelaxedButton2.GetComponent<Button>();
		// The five two-ended traits reuse their right-side Swap handlers. Left and right clicks on
		// these are interchangeable, and both buttons share any state those handlers change.
		active.onClick.AddListener(SwapActive);

		Button control = controlFreeButton2.GetComponent<Button>();
		control.onClick.AddListener(SwapControl);

		Button introversion = introvertExtrovertButton2.GetComponent<Button>();
		introversion.onClick.AddListener(SwapIntroversion);

		Button oldfashioned = oldFashionedModernButton2.GetComponent<Button>();
		oldfashioned.onClick.AddListener(SwapOldfashioned);

		Button romantic = romanticSpicyButton2.GetComponent<Button>();
		romantic.onClick.AddListener(SwapRomantic);

		Button outerType = outerTypeButton2.GetComponent<Button>();
		// Unlike the five traits above, outer and inner type have a separate left-side handler, so
		// their two buttons can behave differently.
		outerType.onClick.AddListener(RetractOuterType);

		Button innerType = innerTypeButton2.GetComponent<Button>();
		innerType.onClick.AddListener(RetractInnerType);
	}
}
