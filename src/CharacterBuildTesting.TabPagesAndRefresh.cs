/*
 * Drives the clothing and personality pages of a character builder and rebuilds the preview
 * character when choices change. The tab methods highlight one of four tab buttons and fill button
 * labels from spreadsheet tables, indexed by the current character's appearance numbers or by the
 * selected* integer fields. The bio tab methods show one of five bio pages. The selected* fields
 * are the shared link: RefreshOuterType fills them by parsing keys from a freshly generated
 * character, and RefreshGender and UpdateCharacter turn them back into zero-padded keys on a new
 * character. The two Refresh methods only replace the character field, while UpdateCharacter also
 * registers the result, redraws it and makes it the player's avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterBuildTesting : MonoBehaviour {

    /// <summary>
    /// Shows the clothing page: it marks Tab3 as the active tab and sets each clothing button's
    /// label from the current character's appearance indexes. The table set depends on gender:
    /// genderNumber 0 reads the "_male" tables and any other value reads the "_female" tables.
    /// Labels are set first and cleaned up afterwards, so the fallback checks at the end see the
    /// text exactly as FirstCharToUpper returned it.
    /// </summary>
    void ClothingTabAwake()
    {
        // Only Tab3 gets the yellow sprite here; the other three are set to pink so a tab
        // highlighted by an earlier call is cleared.
        Tab1.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab2.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab3.GetComponent<UIImage>().ChangeSprite("button_yellow");
        Tab4.GetComponent<UIImage>().ChangeSprite("button_pink");


        //Clothes
        if (character.genderNumber == 0)
        {
            // Each label is found with GetComponentInParent, so the Text may sit on the button
            // itself or on one of its parents. The appearance number is used directly as a row
            // index into arrayData, and column 3 is read for the item name.
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("clothing_inner_male");
            innerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.clothing_inner][3]);
            // One colour table serves every colour button in this branch: inner, outer, headwear,
            // body accessory, glasses and earring colours all read column 0 of table2.
            SpreadsheetTable table2 = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            innerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_inner][0]);

            SpreadsheetTable table3 = SpreadsheetDatabase.Instance.GetTable("clothing_outer_male");
            outerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table3.arrayData[character.Appearance.clothing_outer][3]);
            outerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_outer][0]);

            SpreadsheetTable table4 = SpreadsheetDatabase.Instance.GetTable("accessories_hair_male");
            headwearButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table4.arrayData[character.Appearance.accessories_hair][3]);
            headwearColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_hair_accessory][0]);

            SpreadsheetTable table5 = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
            // Body accessories read column 4 of their table instead of column 3 like the other
            // clothing tables.
            bodyAccessoryButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table5.arrayData[character.Appearance.accessories_body][4]);
            bodyAccessoryColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_accessory][0]);

            SpreadsheetTable table6 = SpreadsheetDatabase.Instance.GetTable("glasses_male");
            glassesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table6.arrayData[character.Appearance.glasses][3]);
            glassesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_glasses][0]);

            // The earring label is not looked up in any table; it is the gender word plus the raw
            // index, so earring 2 shows as "Male 2".
            earringButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Male " + character.Appearance.earring;
            earringColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_earring][0]);
        }
        else
        {
            // Same lookups as the male branch with the same row and column indexes, only against
            // the "_female" tables.
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
            innerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.clothing_inner][3]);
            SpreadsheetTable table2 = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            innerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_inner][0]);

            SpreadsheetTable table3 = SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
            outerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table3.arrayData[character.Appearance.clothing_outer][3]);
            outerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_outer][0]);

            SpreadsheetTable table4 = SpreadsheetDatabase.Instance.GetTable("accessories_hair_female");
            headwearButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table4.arrayData[character.Appearance.accessories_hair][3]);
            headwearColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_hair_accessory][0]);

            SpreadsheetTable table5 = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
            bodyAccessoryButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table5.arrayData[character.Appearance.accessories_body][4]);
            bodyAccessoryColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_clothes_accessory][0]);

            SpreadsheetTable table6 = SpreadsheetDatabase.Instance.GetTable("glasses_female");
            glassesButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table6.arrayData[character.Appearance.glasses][3]);
            glassesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_glasses][0]);

            // Female earrings get the same generated label, for example "Female 2", rather than a
            // table value.
            earringButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Female " + character.Appearance.earring;
            earringColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(table2.arrayData[character.Appearance.colour_earring][0]);
        }

        // Table cells holding the word null are replaced with readable fallbacks. Both "null" and
        // "Null" are compared so the check matches whether or not FirstCharToUpper raised the
        // first letter. Item buttons fall back to "None" and colour buttons to "Grey".
        if(innerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || innerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ innerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        if (innerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || innerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ innerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Grey"; }
        if (outerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || outerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ outerClothesButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        if (outerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || outerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null") { outerClothesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Grey"; }
        if (headwearButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || headwearButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ headwearButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        // The headwear colour falls back to "None", unlike the other colour buttons, which fall
        // back to "Grey".
        if (headwearColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || headwearColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ headwearColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        
        // Body accessory and glasses names are tested against an empty string rather than the word
        // null, so a "null" cell in those tables would still be shown as "Null".
        if (bodyAccessoryButton.GetComponentInParent<UnityEngine.UI.Text>().text == string.Empty){ bodyAccessoryButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        if (bodyAccessoryColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || bodyAccessoryColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ bodyAccessoryColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Grey"; }
        if (glassesButton.GetComponentInParent<UnityEngine.UI.Text>().text == string.Empty){ glassesButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        if (glassesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || glassesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ glassesColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Grey"; }
        if (earringButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || earringButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ earringButton.GetComponentInParent<UnityEngine.UI.Text>().text = "None"; }
        if (earringColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "null" || earringColourButton.GetComponentInParent<UnityEngine.UI.Text>().text == "Null"){ earringColourButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Grey"; }

    }

    /// <summary>
    /// Shows the personality page: it marks Tab4 as active, labels the habit and interest buttons
    /// from the selected* fields, and labels each paired trait button from the character's boolean
    /// flags. Habit and interest labels come from the selected* indexes, not from the key strings
    /// stored on character.Personality, so they show whatever those fields last held.
    /// </summary>
    void PersonalityTabAwake()
    {
        Tab1.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab2.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab3.GetComponent<UIImage>().ChangeSprite("button_pink");
        Tab4.GetComponent<UIImage>().ChangeSprite("button_yellow");

        // Three tables are fetched once and reused: habits read column 1 of their rows, and every
        // hobby and guilty-pleasure slot reads column 3 of the shared interests table.
        SpreadsheetTable goodTable = SpreadsheetDatabase.Instance.GetTable("good_habits");
        SpreadsheetTable badTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");


        goodHabitButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(goodTable.arrayData[selectedGoodHabit][1]);
        badHabitButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(badTable.arrayData[selectedBadHabit][1]);

        // All six interest slots index the same table, so two slots holding the same number show
        // the same label.
        hobby1Button.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedHobby1][3]);
        hobby2Button.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedHobby2][3]);
        hobby3Button.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedHobby3][3]);
        guiltyButton.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedGuiltyPleasure][3]);
        guilty2Button.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedGuiltyPleasure2][3]);
        guilty3Button.GetComponentInParent<UnityEngine.UI.Text>().text = FirstCharToUpper(interestsTable.arrayData[selectedGuiltyPleasure3][3]);
        // Each boolean picks one of two fixed words: true shows the first of the pair (Active,
        // Control, Introvert, Old Fashioned, Romantic) and false shows the second.
        if(character.Personality.pActive)
        {
            activeRelaxedButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Active";
        }
        else
        {
            activeRelaxedButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Relaxed";
        }
        if (character.Personality.pControl)
        {
            controlFreeButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Control";
        }
        else
        {
            controlFreeButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Free";
        }
        if (character.Personality.pIntro)
        {
            introvertExtrovertButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Introvert";
        }
        else
        {
            introvertExtrovertButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Extrovert";
        }
        if(character.Personality.pOld)
        {
            oldFashionedModernButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Old Fashioned";
        }
        else
        {
            oldFashionedModernButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Modern";
        }
        if(character.Personality.pRom)
        {
            romanticSpicyButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Romantic";
        }
        else
        {
            romanticSpicyButton.GetComponentInParent<UnityEngine.UI.Text>().text = "Spicy";
        }

    }

    /// <summary>
    /// The five bio tab methods each call SetActive on all five pages, so exactly one page is
    /// visible afterwards whatever was shown before. BasicBioTab shows bioPage1.
    /// </summary>
    void BasicBioTab()
    {
        bioPage1.SetActive(true);
        bioPage2.SetActive(false);
        bioPage3.SetActive(false);
        bioPage4.SetActive(false);
        bioPage5.SetActive(false);
    }

    /// <summary>
    /// Shows only bioPage2.
    /// </summary>
    void LikesBioTab()
    {
        bioPage1.SetActive(false);
        bioPage2.SetActive(true);
        bioPage3.SetActive(false);
        bioPage4.SetActive(false);
        bioPage5.SetActive(false);
    }

    /// <summary>
    /// Shows only bioPage3.
    /// </summary>
    void PersonalityBioTab()
    {
        bioPage1.SetActive(false);
        bioPage2.SetActive(false);
        bioPage3.SetActive(true);
        bioPage4.SetActive(false);
        bioPage5.SetActive(false);
    }

    /// <summary>
    /// Shows only bioPage4.
    /// </summary>
    void HabitsBioTab()
    {
        bioPage1.SetActive(false);
        bioPage2.SetActive(false);
        bioPage3.SetActive(false);
        bioPage4.SetActive(true);
        bioPage5.SetActive(false);
    }

    /// <summary>
    /// Shows only bioPage5.
    /// </summary>
    void GuiltyBioTab()
    {
        bioPage1.SetActive(false);
        bioPage2.SetActive(false);
        bioPage3.SetActive(false);
        bioPage4.SetActive(false);
        bioPage5.SetActive(true);
    }

    /// <summary>
    /// Commits the current builder state. It builds a new Character from the stored type numbers,
    /// copies the personality flags, birthday and every appearance field from the preview
    /// character, and writes the selected* indexes in as keys. It then registers the character,
    /// redraws it, fills the bio and sets it as the player avatar. The character field itself is
    /// not reassigned here, so it still holds the previous preview object after the call.
    /// </summary>
    void UpdateCharacter()
    {
        // These three tables are fetched but not read anywhere further down this method.
        SpreadsheetTable goodTable = SpreadsheetDatabase.Instance.GetTable("good_habits");
        SpreadsheetTable badTable = SpreadsheetDatabase.Instance.GetTable("bad_habits");
        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");

        // NewSpecificCharacter receives the same gender, outer type, inner type, sexuality and
        // success level as the preview. The fields it generates are then overwritten below with
        // the builder's choices, so anything it sets that is not overwritten stays as generated.
        Character updatedCharacter = Character.Create();
        updatedCharacter.NewSpecificCharacter(character.genderNumber, character.outerTypeNumber, character.innerTypeNumber, character.sexualityNumber, character.Occupation.successLevel, false);
        // RevealAll runs before the five trait flags are copied, so the copied values are the ones
        // left on the new character.
        updatedCharacter.Personality.RevealAll();
        updatedCharacter.Personality.pActive = character.Personality.pActive;
        updatedCharacter.Personality.pControl = character.Personality.pControl;
        updatedCharacter.Personality.pIntro = character.Personality.pIntro;
        updatedCharacter.Personality.pOld = character.Personality.pOld;
        updatedCharacter.Personality.pRom = character.Personality.pRom;

        updatedCharacter.birthdayDay = character.birthdayDay;
        updatedCharacter.birthdayMonth = character.birthdayMonth;
        // Unlike the two Refresh methods, which compute the sign inline, this method delegates the
        // horoscope to CharacterPersonalityHelper after the birthday has been copied. The birthday
        // must be set first for the helper to see it.
        CharacterPersonalityHelper.SetHoroscopeNumber(updatedCharacter);


        // Indexes are turned into keys by padding to at least two digits: selectedGoodHabit 7
        // gives "#goodHabitName07" and 12 gives "#goodHabitName12". RefreshOuterType parses keys
        // back by reading their last two characters or a fixed prefix length, so both sides depend
        // on this format.
        if (selectedGoodHabit < 10)
        {
            updatedCharacter.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit.ToString();
        }
        else
        {
            updatedCharacter.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit.ToString();
        }
        // Guilty pleasures and hobbies share the "#interestName" prefix because both come from the
        // interests table, which the personality tab also reads.
        if (selectedGuiltyPleasure < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure.ToString();
        }
        if (selectedGuiltyPleasure2 < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2.ToString();
        }
        if (selectedGuiltyPleasure3 < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3.ToString();
        }
        if (selectedBadHabit < 10)
        {
            updatedCharacter.Personality.badHabit = "#badHabitName0" + selectedBadHabit.ToString();
        }
        else
        {
            updatedCharacter.Personality.badHabit = "#badHabitName" + selectedBadHabit.ToString();
        }

        // Occupation keys use the "#jobName" prefix; its 8 characters are the fixed offset
        // RefreshOuterType strips when parsing the key back.
        if (selectedOccupation < 10)
        {
            updatedCharacter.Occupation.occupationKey = "#jobName0" + selectedOccupation.ToString();
        }
        else
        {
            updatedCharacter.Occupation.occupationKey = "#jobName" + selectedOccupation.ToString();
        }

        if (selectedHobby1 < 10)
        {
            updatedCharacter.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }
        if (selectedHobby2 < 10)
        {
            updatedCharacter.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }
        if (selectedHobby3 < 10)
        {
            updatedCharacter.Personality.hobbies[2] = "#interestName0" + selectedHobby3.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[2] = "#interestName" + selectedHobby3.ToString();
        }

        // Every appearance field is copied from the preview character, so whatever the builder
        // set, including clothing and face choices, carries over to the committed character
        // unchanged.
        CharacterAppearance appearance = updatedCharacter.Appearance; //body, clothing, hair appearance
        appearance.colour_skin = character.Appearance.colour_skin;
        appearance.colour_hair = character.Appearance.colour_hair;
        appearance.hairstyle = character.Appearance.hairstyle;
        appearance.facial_hair = character.Appearance.facial_hair;

        appearance.accessories_body = character.Appearance.accessories_body;
        appearance.colour_clothes_accessory = character.Appearance.colour_clothes_accessory;
        appearance.glasses = character.Appearance.glasses;
        appearance.colour_glasses = character.Appearance.colour_glasses;
        appearance.accessories_hair = character.Appearance.accessories_hair;
        appearance.colour_hair_accessory = character.Appearance.colour_hair_accessory;
        appearance.earring = character.Appearance.earring;
        appearance.colour_earring = character.Appearance.colour_earring;
        appearance.clothing_outer = character.Appearance.clothing_outer;
        appearance.colour_clothes_outer = character.Appearance.colour_clothes_outer;
        appearance.clothing_inner = character.Appearance.clothing_inner;
        appearance.colour_clothes_inner = character.Appearance.colour_clothes_inner;

        appearance.face = character.Appearance.face;
        appearance.eyebrows = character.Appearance.eyebrows;
        appearance.eyes = character.Appearance.eyes;
        appearance.colour_eyes = character.Appearance.colour_eyes;
        appearance.make_up = character.Appearance.make_up;
        appearance.mouth = character.Appearance.mouth;
        appearance.nose = character.Appearance.nose;
        
        // The order here is registration, then redrawing the preview from updatedCharacter, then
        // filling the bio. The avatar is assigned last, and speechVoice is forced to 0 on the
        // object that has just been registered and drawn.
        GameWorld.GameState.AddTemporaryCharacter(updatedCharacter);
        characterVisuals.character = updatedCharacter;
        characterVisuals.GenerateCharacter();


        bio.Populate(updatedCharacter);

        GameWorld.GameState.player.avatar = updatedCharacter;
        GameWorld.GameState.player.avatar.speechVoice = 0;
    }

    /// <summary>
    /// Rebuilds the preview with a different gender. It keeps the type numbers, sexuality, success
    /// level, trait flags, birthday, selected habits, interests and occupation, and most
    /// accessories and colours. Hairstyle, clothing, face, eyes, make-up and mouth are reset to 1,
    /// and hairStyleLocked is cleared. It only replaces the character field; nothing here redraws
    /// or registers the new character.
    /// </summary>
    void RefreshGender(int gender) //this function refreshes the preview character with new character but retains old data
    {
        Character updatedCharacter = Character.Create();
        updatedCharacter.NewSpecificCharacter(gender, character.outerTypeNumber, character.innerTypeNumber, character.sexualityNumber, character.Occupation.successLevel, false);
        updatedCharacter.Personality.RevealAll();
        updatedCharacter.Personality.pActive = character.Personality.pActive;
        updatedCharacter.Personality.pControl = character.Personality.pControl;
        updatedCharacter.Personality.pIntro = character.Personality.pIntro;
        updatedCharacter.Personality.pOld = character.Personality.pOld;
        updatedCharacter.Personality.pRom = character.Personality.pRom;

        updatedCharacter.birthdayDay = character.birthdayDay;
        updatedCharacter.birthdayMonth = character.birthdayMonth;

        // Same key padding as in UpdateCharacter, so index 3 becomes "#goodHabitName03" and index
        // 15 becomes "#goodHabitName15".
        if (selectedGoodHabit < 10)
        {
            updatedCharacter.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit.ToString();
        }
        else
        {
            updatedCharacter.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit.ToString();
        }
        if (selectedGuiltyPleasure < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure.ToString();
        }
        if (selectedGuiltyPleasure2 < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2.ToString();
        }
        if (selectedGuiltyPleasure3 < 10)
        {
            updatedCharacter.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3.ToString();
        }
        else
        {
            updatedCharacter.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3.ToString();
        }
        if (selectedBadHabit < 10)
        {
            updatedCharacter.Personality.badHabit = "#badHabitName0" + selectedBadHabit.ToString();
        }
        else
        {
            updatedCharacter.Personality.badHabit = "#badHabitName" + selectedBadHabit.ToString();
        }

        if(selectedOccupation < 10)
        {
            updatedCharacter.Occupation.occupationKey = "#jobName0" + selectedOccupation.ToString();
        }
        else
        {
            updatedCharacter.Occupation.occupationKey = "#jobName" + selectedOccupation.ToString();
        }

        if (selectedHobby1 < 10)
        {
            updatedCharacter.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }
        if (selectedHobby2 < 10)
        {
            updatedCharacter.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }
        if (selectedHobby3 < 10)
        {
            updatedCharacter.Personality.hobbies[2] = "#interestName0" + selectedHobby3.ToString();
        }
        else
        {
            updatedCharacter.Personality.hobbies[2] = "#interestName" + selectedHobby3.ToString();
        }


        // Skin and hair colour carry over, but the hairstyle is reset to 1 and the hairstyle lock
        // is released, so a style chosen for the old gender does not stay pinned.
        updatedCharacter.Appearance.colour_skin = character.Appearance.colour_skin;
        updatedCharacter.Appearance.colour_hair = character.Appearance.colour_hair;
        updatedCharacter.Appearance.hairstyle = 1;  //Defaulted
        hairStyleLocked = false;
        // Facial hair is only carried over when the new gender is 0; for any other gender it is
        // set to 1.
        if (updatedCharacter.genderNumber == 0){updatedCharacter.Appearance.facial_hair = character.Appearance.facial_hair; }
        else{ updatedCharacter.Appearance.facial_hair = 1; } //Defaulted

        // Accessories and their colours carry over, which is why the clothing tab can index the
        // new gender's tables with the same numbers.
        updatedCharacter.Appearance.accessories_body = character.Appearance.accessories_body;
        updatedCharacter.Appearance.colour_clothes_accessory = character.Appearance.colour_clothes_accessory;
        updatedCharacter.Appearance.glasses = character.Appearance.glasses;
        updatedCharacter.Appearance.colour_glasses = character.Appearance.colour_glasses;
        updatedCharacter.Appearance.accessories_hair = character.Appearance.accessories_hair;
        updatedCharacter.Appearance.colour_hair_accessory = character.Appearance.colour_hair_accessory;
        updatedCharacter.Appearance.earring = character.Appearance.earring;
        updatedCharacter.Appearance.colour_earring = character.Appearance.colour_earring;

        // Inner and outer clothing and their colours are reset to 1 instead of copied, because the
        // clothing tables differ between male and female.
        updatedCharacter.Appearance.clothing_outer = 1; //Defaulted
        updatedCharacter.Appearance.colour_clothes_outer = 1;//Defaulted
        updatedCharacter.Appearance.clothing_inner = 1; //Defaulted
        updatedCharacter.Appearance.colour_clothes_inner = 1; //Defaulted

        // Eyebrows, eye colour and nose carry over; face, eyes, make-up and mouth are reset to 1.
        updatedCharacter.Appearance.face = 1; //Defaulted
        updatedCharacter.Appearance.eyebrows = character.Appearance.eyebrows;
        updatedCharacter.Appearance.eyes = 1; //Defaulted
        updatedCharacter.Appearance.colour_eyes = character.Appearance.colour_eyes;
        updatedCharacter.Appearance.make_up = 1;//Defaulted
        updatedCharacter.Appearance.mouth = 1;//Defaulted
        updatedCharacter.Appearance.nose = character.Appearance.nose;

        // Works out the sign number from the birthday. Each month compares the day with a single
        // cutoff: days before it take the first sign, the cutoff day and later take the second.
        // For example, month 2 day 18 gives 10, and day 19 gives 11. A month outside 1 to 12
        // matches no branch and leaves sunSign at 0.
        int sunSign = 0;
        if (updatedCharacter.birthdayMonth == 1) //january
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 9; }// capricorn 
            else { sunSign = 10; } //aquarius    
        }
        else if (updatedCharacter.birthdayMonth == 2)//february
        {
            if (updatedCharacter.birthdayDay < 19) { sunSign = 10; }//aquarius
            else { sunSign = 11; } //pisces    
        }
        else if (updatedCharacter.birthdayMonth == 3)//march
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 11; }//pisces
            else { sunSign = 0; } //aries    
        }
        else if (updatedCharacter.birthdayMonth == 4)//april
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 0; }//aries
            else { sunSign = 1; } //taurus    
        }
        else if (updatedCharacter.birthdayMonth == 5)//may
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 1; }//taurus
            else { sunSign = 2; } //gemini    
        }
        else if (updatedCharacter.birthdayMonth == 6)//june
        {
            if (updatedCharacter.birthdayDay < 22) { sunSign = 2; }//gemini
            else { sunSign = 3; } //cancer    
        }
        else if (updatedCharacter.birthdayMonth == 7)//july
        {
            if (updatedCharacter.birthdayDay < 23) { sunSign = 3; }//cancer
            else { sunSign = 4; } //leo    
        }
        else if (updatedCharacter.birthdayMonth == 8)//august
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 4; }//leo
            else { sunSign = 5; } //virgo    
        }
        else if (updatedCharacter.birthdayMonth == 9)//september
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 5; }//virgo
            else { sunSign = 6; } //libra    
        }
        else if (updatedCharacter.birthdayMonth == 10)//october
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 6; }//libra
            else { sunSign = 7; } //scorpio    
        }
        else if (updatedCharacter.birthdayMonth == 11)//november
        {
            if (updatedCharacter.birthdayDay < 23) { sunSign = 7; }//scorpio
            else { sunSign = 8; } //sagittarius    
        }
        else if (updatedCharacter.birthdayMonth == 12)//december
        {
            if (updatedCharacter.birthdayDay < 22) { sunSign = 8; }//sagittarius
            else { sunSign = 9; } //capricorn    
        }
        updatedCharacter.horoscopeNumber = sunSign;

        // Replacing the field is the only effect that reaches the rest of the class; callers that
        // read character see the new object from here on.
        character = updatedCharacter;
    }



    /// <summary>
    /// Rebuilds the preview with new outer and inner type numbers while keeping gender, sexuality,
    /// success level and birthday. Unlike RefreshGender, it copies no trait flags or appearance
    /// fields, so those come from NewSpecificCharacter. The builder's selected* fields are then
    /// overwritten from the generated keys, so the personality tab and later UpdateCharacter follow
    /// the new character's generated habits, interests and occupation.
    /// </summary>
    void RefreshOuterType(int outerType, int innerType)
    {
        Character updatedCharacter = Character.Create();
        updatedCharacter.NewSpecificCharacter(character.genderNumber, outerType, innerType, character.sexualityNumber, character.Occupation.successLevel, false);
        updatedCharacter.Personality.RevealAll();
        updatedCharacter.birthdayDay = character.birthdayDay;
        updatedCharacter.birthdayMonth = character.birthdayMonth;

        // Habit keys are parsed from their last two characters, which matches the two-digit
        // padding: "#goodHabitName07" gives "07", parsed as 7. int.Parse throws if those two
        // characters are not digits.
        selectedGoodHabit = int.Parse(updatedCharacter.Personality.goodHabit.Substring(updatedCharacter.Personality.goodHabit.Length - 2));
        selectedBadHabit = int.Parse(updatedCharacter.Personality.badHabit.Substring(updatedCharacter.Personality.badHabit.Length - 2));
        // "#interestName" is 13 characters long, so Substring(13) leaves only the number:
        // "#interestName07" gives 7. A null guilty-pleasure slot is skipped and the matching
        // selected field keeps its previous value.
        if (updatedCharacter.Personality.guiltyPleasures[0] != null) { selectedGuiltyPleasure = int.Parse(updatedCharacter.Personality.guiltyPleasures[0].Substring(13)); }
        if (updatedCharacter.Personality.guiltyPleasures[1] != null) { selectedGuiltyPleasure2 = int.Parse(updatedCharacter.Personality.guiltyPleasures[1].Substring(13)); }
        if (updatedCharacter.Personality.guiltyPleasures[2] != null) { selectedGuiltyPleasure3 = int.Parse(updatedCharacter.Personality.guiltyPleasures[2].Substring(13)); }
        // "#jobName" is 8 characters, so Substring(8) leaves the number, for example "#jobName12"
        // gives 12. Occupation and the three hobby slots are parsed without a null check, so each
        // must hold a key here.
        selectedOccupation = int.Parse(updatedCharacter.Occupation.occupationKey.Substring(8));
        selectedHobby1 = int.Parse(updatedCharacter.Personality.hobbies[0].Substring(13));
        selectedHobby2 = int.Parse(updatedCharacter.Personality.hobbies[1].Substring(13));
        selectedHobby3 = int.Parse(updatedCharacter.Personality.hobbies[2].Substring(13));

        // Same inline sign calculation as in RefreshGender: for example, month 6 day 21 gives 2,
        // day 22 gives 3, and a month outside 1 to 12 gives 0.
        int sunSign = 0;
        if (updatedCharacter.birthdayMonth == 1) //january
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 9; }// capricorn 
            else { sunSign = 10; } //aquarius    
        }
        else if (updatedCharacter.birthdayMonth == 2)//february
        {
            if (updatedCharacter.birthdayDay < 19) { sunSign = 10; }//aquarius
            else { sunSign = 11; } //pisces    
        }
        else if (updatedCharacter.birthdayMonth == 3)//march
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 11; }//pisces
            else { sunSign = 0; } //aries    
        }
        else if (updatedCharacter.birthdayMonth == 4)//april
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 0; }//aries
            else { sunSign = 1; } //taurus    
        }
        else if (updatedCharacter.birthdayMonth == 5)//may
        {
            if (updatedCharacter.birthdayDay < 21) { sunSign = 1; }//taurus
            else { sunSign = 2; } //gemini    
        }
        else if (updatedCharacter.birthdayMonth == 6)//june
        {
            if (updatedCharacter.birthdayDay < 22) { sunSign = 2; }//gemini
            else { sunSign = 3; } //cancer    
        }
        else if (updatedCharacter.birthdayMonth == 7)//july
        {
            if (updatedCharacter.birthdayDay < 23) { sunSign = 3; }//cancer
            else { sunSign = 4; } //leo    
        }
        else if (updatedCharacter.birthdayMonth == 8)//august
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 4; }//leo
            else { sunSign = 5; } //virgo    
        }
        else if (updatedCharacter.birthdayMonth == 9)//september
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 5; }//virgo
            else { sunSign = 6; } //libra    
        }
        else if (updatedCharacter.birthdayMonth == 10)//october
        {
            if (updatedCharacter.birthdayDay < 24) { sunSign = 6; }//libra
            else { sunSign = 7; } //scorpio    
        }
        else if (updatedCharacter.birthdayMonth == 11)//november
        {
            if (updatedCharacter.birthdayDay < 23) { sunSign = 7; }//scorpio
            else { sunSign = 8; } //sagittarius    
        }
        else if (updatedCharacter.birthdayMonth == 12)//december
        {
            if (updatedCharacter.birthdayDay < 22) { sunSign = 8; }//sagittarius
            else { sunSign = 9; } //capricorn    
        }
        updatedCharacter.horoscopeNumber = sunSign;

        // As in RefreshGender, only the field is replaced; redrawing and registering happen
        // elsewhere, for example in UpdateCharacter.
        character = updatedCharacter;
    }


}
