/*
 * Wires every row button on the character-builder screen to its pop-up and fills each tab's row
 * labels from the current character. InitialiseRowButtons attaches one click handler per row. The
 * four tab methods each turn on one of Page1–Page4, turn off the rest, and call their matching
 * refresh method. BasicTabAwake and AppearanceTabAwake recolour the tab buttons and rewrite the
 * label text from number codes on character and from rows of SpreadsheetDatabase tables.
 */
using UnityEngine.UI;
using UnityEngine;

public partial class CharacterBuildTesting : MonoBehaviour
{
    /// <summary>
    /// Each row button's Button component gets one PopUp handler. onClick.AddListener appends
    /// rather than replaces, so calling this a second time would make one click open the same
    /// pop-up twice; it should run once per instance. A row object with no Button makes
    /// GetComponent return null, and the next line then throws.
    /// </summary>
    private void InitialiseRowButtons()
    {
        // These Button references are locals scoped to this method. The same-named references read
        // by the tab refresh methods below are class members, not these locals, and nothing here
        // assigns them.
        Button sexualityButton = sexualityRowButton.GetComponent<Button>();
        sexualityButton.onClick.AddListener(PopUpSexuality);

        Button genderButton = genderRowButton.GetComponent<Button>();
        genderButton.onClick.AddListener(PopUpGender);

        Button outerTypeButton = outerTypeRowButton.GetComponent<Button>();
        outerTypeButton.onClick.AddListener(PopUpOuterType);

        Button innerTypeButton = innerTypeRowButton.GetComponent<Button>();
        innerTypeButton.onClick.AddListener(PopUpInnerType);

        Button occupationButton = occupationRowButton.GetComponent<Button>();
        occupationButton.onClick.AddListener(PopUpOccupation);

        Button starRatingButton = starRatingRowButton.GetComponent<Button>();
        starRatingButton.onClick.AddListener(PopUpStarRating);

        Button birthdayButton = birthdayRowButton.GetComponent<Button>();
        birthdayButton.onClick.AddListener(PopUpBirthday);

        Button birthmonthButton = birthMonthRowButton.GetComponent<Button>();
        birthmonthButton.onClick.AddListener(PopUpBirthMonth);

        Button skinColourButton = skinRowButton.GetComponent<Button>();
        skinColourButton.onClick.AddListener(PopUpSkin);

        Button faceTypeButton = faceRowButton.GetComponent<Button>();
        faceTypeButton.onClick.AddListener(PopUpFace);

        Button noseTypeButton = noseRowButton.GetComponent<Button>();
        noseTypeButton.onClick.AddListener(PopUpNose);

        Button mouthTypeButton = mouthRowButton.GetComponent<Button>();
        mouthTypeButton.onClick.AddListener(PopUpMouth);

        Button hairStyleButton = hairRowButton.GetComponent<Button>();
        hairStyleButton.onClick.AddListener(PopUpHair);

        Button hairColourButton = hairColourRowButton.GetComponent<Button>();
        hairColourButton.onClick.AddListener(PopUpHairColour);

        Button eyeStyleButton = eyeRowButton.GetComponent<Button>();
        eyeStyleButton.onClick.AddListener(PopUpEyeStyle);

        Button eyeColourButton = eyeColourRowButton.GetComponent<Button>();
        eyeColourButton.onClick.AddListener(PopUpEyeColour);

        Button facialHairButton = facialHairRowButton.GetComponent<Button>();
        facialHairButton.onClick.AddListener(PopUpFacialHair);

        Button makeUpButton = makeUpRowButton.GetComponent<Button>();
        makeUpButton.onClick.AddListener(PopUpMakeUp);

        Button eyebrowStyleButton = eyebrowRowButton.GetComponent<Button>();
        eyebrowStyleButton.onClick.AddListener(PopUpEyebrows);

        Button innerClothes = innerClothesRowButton.GetComponent<Button>();
        innerClothes.onClick.AddListener(PopUpInnerClothes);

        Button innerClothesColours = innerClothesColourRowButton.GetComponent<Button>();
        innerClothesColours.onClick.AddListener(PopUpInnerClothesColour);

        Button outerClothes = outerClothesRowButton.GetComponent<Button>();
        outerClothes.onClick.AddListener(PopUpOuterClothes);

        Button outerClothesColours = outerClothesColourRowButton.GetComponent<Button>();
        outerClothesColours.onClick.AddListener(PopUpOuterClothesColour);

        Button headwear = headwearRowButton.GetComponent<Button>();
        headwear.onClick.AddListener(PopUpHeadwear);

        Button headwearColours = headwearColourRowButton.GetComponent<Button>();
        headwearColours.onClick.AddListener(PopUpHeadwearColour);

        Button accessory = accessoryRowButton.GetComponent<Button>();
        accessory.onClick.AddListener(PopUpAccessory);

        Button accessoryColours = accessoryColourRowButton.GetComponent<Button>();
        accessoryColours.onClick.AddListener(PopUpAccessoryColour);

        Button glasses = glassesRowButton.GetComponent<Button>();
        glasses.onClick.AddListener(PopUpGlasses);

        Button glassesColours = glassesColourRowButton.GetComponent<Button>();
        glassesColours.onClick.AddListener(PopUpGlassesColour);

        Button earrings = earringsRowButton.GetComponent<Button>();
        earrings.onClick.AddListener(PopUpEarrings);

        Button earringColours = earringColourRowButton.GetComponent<Button>();
        earringColours.onClick.AddListener(PopUpEarringColour);

        // The habit, hobby, personality and guilty rows follow the same one-row-one-handler
        // pattern. The numbered rows (hobby1–3, guilty1–3) each get their own handler, not a
        // shared one with an index.
        Button goodHabits = goodHabitRowButton.GetComponent<Button>();
        goodHabits.onClick.AddListener(PopUpGoodHabit);

        Button badHabits = badHabitRowButton.GetComponent<Button>();
        badHabits.onClick.AddListener(PopUpBadHabit);

        Button hobby1 = hobby1RowButton.GetComponent<Button>();
        hobby1.onClick.AddListener(PopUpHobby1);

        Button hobby2 = hobby2RowButton.GetComponent<Button>();
        hobby2.onClick.AddListener(PopUpHobby2);

        Button hobby3 = hobby3RowButton.GetComponent<Button>();
        hobby3.onClick.AddListener(PopUpHobby3);

        Button activePersonality = activeRowButton.GetComponent<Button>();
        activePersonality.onClick.AddListener(PopUpActive);

        Button controlPersonality = controlRowButton.GetComponent<Button>();
        controlPersonality.onClick.AddListener(PopUpControl);

        Button introvertPersonality = introvertRowButton.GetComponent<Button>();
        introvertPersonality.onClick.AddListener(PopUpIntrovert);

        Button modernPersonality = modernRowButton.GetComponent<Button>();
        modernPersonality.onClick.AddListener(PopUpModern);

        Button romanticPersonality = romanticRowButton.GetComponent<Button>();
        romanticPersonality.onClick.AddListener(PopUpRomantic);

        Button guilty1 = guilty1RowButton.GetComponent<Button>();
        guilty1.onClick.AddListener(PopUpGuilty1);

        Button guilty2 = guilty2RowButton.GetComponent<Button>();
        guilty2.onClick.AddListener(PopUpGuilty2);

        Button guilty3 = guilty3RowButton.GetComponent<Button>();
        guilty3.onClick.AddListener(PopUpGuilty3);
    }

    /// <summary>
    /// Activates only Page1 and then refreshes it. The page is switched on before its labels are
    /// rewritten. GetComponentInParent by default only finds components on active objects, so the
    /// labels must be on the now-active page.
    /// </summary>
    private void BasicTab()
    {
        Page1.SetActive(true);
        Page2.SetActive(false);
        Page3.SetActive(false);
        Page4.SetActive(false);
        BasicTabAwake();
    }

    /// <summary>
    /// Same pattern as BasicTab, with Page2 active and the appearance labels refreshed.
    /// </summary>
    private void AppearanceTab()
    {
        Page1.SetActive(false);
        Page2.SetActive(true);
        Page3.SetActive(false);
        Page4.SetActive(false);
        AppearanceTabAwake();
    }

    /// <summary>
    /// Same pattern, with Page3 active. Its refresh method, ClothingTabAwake, is called from here.
    /// </summary>
    private void ClothingTab()
    {
        Page1.SetActive(false);
        Page2.SetActive(false);
        Page3.SetActive(true);
        Page4.SetActive(false);
        ClothingTabAwake();
    }

    /// <summary>
    /// Same pattern, with Page4 active. Its refresh method, PersonalityTabAwake, is called from
    /// here.
    /// </summary>
    private void PersonalityTab()
    {
        Page1.SetActive(false);
        Page2.SetActive(false);
        Page3.SetActive(false);
        Page4.SetActive(true);
        PersonalityTabAwake();
    }

    /// <summary>
    /// Highlights Tab1 with the yellow sprite and marks the other three pink, then rewrites every
    /// basic-tab label from the character's stored codes. Each label is the first Text found by
    /// GetComponentInParent, which checks the button's own GameObject before its ancestors.
    /// </summary>
    private void BasicTabAwake()
    {
        Tab1.GetComponent<UIImage>().ChangeSprite("button_yellow");
        Tab2.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab3.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab4.GetComponent<UIImage>().ChangeSprite("button_pink");

        // Only code 0 shows "Male"; every other value, including out-of-range ones, shows
        // "Female".
        if (character.genderNumber == 0)
        {
            genderButton.GetComponentInParent<Text>().text = "Male";
        }
        else
        {
            genderButton.GetComponentInParent<Text>().text = "Female";
        }

        // Code 1 is "Gay" and 2 is "Bisexual"; 0 and any other number fall through to "Straight".
        if (character.sexualityNumber == 1)
        {
            sexualityButton.GetComponentInParent<Text>().text = "Gay";
        }
        else if (character.sexualityNumber == 2)
        {
            sexualityButton.GetComponentInParent<Text>().text = "Bisexual";
        }
        else
        {
            sexualityButton.GetComponentInParent<Text>().text = "Straight";
        }

        // The day is shown as its raw number with no range check.
        birthdayButton.GetComponentInParent<Text>().text = character.birthdayDay.ToString();
        // Months 1–12 map to names. A value outside that range matches no case, so the label keeps
        // whatever text it had before.
        switch (character.birthdayMonth)
        {
            case 1:
                birthmonthButton.GetComponentInParent<Text>().text = "January";
                break;
            case 2:
                birthmonthButton.GetComponentInParent<Text>().text = "February";
                break;
            case 3:
                birthmonthButton.GetComponentInParent<Text>().text = "March";
                break;
            case 4:
                birthmonthButton.GetComponentInParent<Text>().text = "April";
                break;
            case 5:
                birthmonthButton.GetComponentInParent<Text>().text = "May";
                break;
            case 6:
                birthmonthButton.GetComponentInParent<Text>().text = "June";
                break;
            case 7:
                birthmonthButton.GetComponentInParent<Text>().text = "July";
                break;
            case 8:
                birthmonthButton.GetComponentInParent<Text>().text = "August";
                break;
            case 9:
                birthmonthButton.GetComponentInParent<Text>().text = "September";
                break;
            case 10:
                birthmonthButton.GetComponentInParent<Text>().text = "October";
                break;
            case 11:
                birthmonthButton.GetComponentInParent<Text>().text = "November";
                break;
            case 12:
                birthmonthButton.GetComponentInParent<Text>().text = "December";
                break;
        }

        // The star label is the occupation's successLevel turned to text, so a level of 3 shows
        // "3".
        starRatingButton.GetComponentInParent<Text>().text = character.Occupation.successLevel.ToString();

        // The occupation name comes from the row at selectedOccupation, not from
        // character.Occupation, with column 1 holding the name. For example, if selectedOccupation
        // is 4, the label is row 4, column 1, with its first letter capitalised. An index past the
        // table's rows throws.
        SpreadsheetTable occupation_table = SpreadsheetDatabase.Instance.GetTable("occupations");
        occupationButton.GetComponentInParent<Text>().text = FirstCharToUpper(occupation_table.arrayData[selectedOccupation][1]);

        // Codes 0–9 map to style names. Any other value matches no case and leaves the label
        // unchanged.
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

        // Inner type uses the same 0–9 name mapping as outer type, with the same unchanged-label
        // behaviour for other values.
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

    /// <summary>
    /// Highlights Tab2 and rewrites the appearance labels. Colour and style codes are used as row
    /// indexes into named spreadsheet tables, so a code must be a valid row of its table or the
    /// lookup throws.
    /// </summary>
    private void AppearanceTabAwake()
    {
        Tab1.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab2.GetComponent<UIImage>().ChangeSprite("button_yellow");
        Tab3.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab4.GetComponent<UIImage>().ChangeSprite("button_pink");

        // Skin colour name is column 0 of the colour_skin row whose index is the stored skin code,
        // with its first letter capitalised.
        SpreadsheetTable appearances_skin = SpreadsheetDatabase.Instance.GetTable("colour_skin");
        skinColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(appearances_skin.arrayData[character.Appearance.colour_skin][0]);

        // Nose and eyebrow labels are a fixed word plus the raw code, for example nose 2 shows
        // "Nose 2". These two do not depend on gender.
        noseTypeButton.GetComponentInParent<Text>().text = "Nose " + character.Appearance.nose;

        // The hair colour name is read from colour_hair_male for every character, female ones
        // included, using column 0 of the row at colour_hair.
        SpreadsheetTable appearances_hair = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
        hairColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(appearances_hair.arrayData[character.Appearance.colour_hair][0]);

        SpreadsheetTable appearances_eye = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
        eyeColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(appearances_eye.arrayData[character.Appearance.colour_eyes][0]);

        eyebrowStyleButton.GetComponentInParent<Text>().text = "Eyebrow " + character.Appearance.eyebrows;

        // Gender code 0 takes the male branch and any other value the female branch, matching the
        // rule used for the gender label. Each branch reads its own hairstyle table and shows
        // "None" for the row that does not apply to that gender.
        if (character.genderNumber == 0)
        {
            // Male face, mouth and eye labels show the stored code unchanged, for example mouth 1
            // shows "Male 1".
            faceTypeButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.face;
            mouthTypeButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.mouth;
            SpreadsheetTable hair_styles_male = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
            hairStyleButton.GetComponentInParent<Text>().text = hair_styles_male.arrayData[character.Appearance.hairstyle][0];
            eyeStyleButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.eyes;
            // For male characters, the facial hair name is column 2 of the facial_hair row, while
            // make-up is always shown as "None".
            SpreadsheetTable facial_hair = SpreadsheetDatabase.Instance.GetTable("facial_hair");
            facialHairButton.GetComponentInParent<Text>().text = FirstCharToUpper(facial_hair.arrayData[character.Appearance.facial_hair][2]);
            makeUpButton.GetComponentInParent<Text>().text = "None";
        }
        else
        {
            faceTypeButton.GetComponentInParent<Text>().text = "Female " + character.Appearance.face;
            // Female mouth codes are shown shifted down by 2, so a stored mouth of 3 displays as
            // "Female 1". The face code is shown unshifted.
            mouthTypeButton.GetComponentInParent<Text>().text = "Female " + (character.Appearance.mouth - 2);
            SpreadsheetTable hair_styles_female = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
            // The hairstyle index is looked up in hairstyles_female here. The same code can
            // therefore name a different style than it would in the male table.
            hairStyleButton.GetComponentInParent<Text>().text = hair_styles_female.arrayData[character.Appearance.hairstyle][0];
            // Female eye codes are shown shifted down by 8, so a stored eyes value of 9 displays
            // as "Female 1".
            eyeStyleButton.GetComponentInParent<Text>().text = "Female " + (character.Appearance.eyes - 8);
            facialHairButton.GetComponentInParent<Text>().text = "None";
            // For female characters, make-up names come from column 1 of the make_up row, while
            // facial hair is always shown as "None".
            SpreadsheetTable make_up = SpreadsheetDatabase.Instance.GetTable("make_up");
            makeUpButton.GetComponentInParent<Text>().text = FirstCharToUpper(make_up.arrayData[character.Appearance.make_up][1]);
        }
    }
}
