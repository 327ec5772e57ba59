/*
 * Randomises single appearance and personality slots of the character being built, and applies
 * numbers typed into one shared pop-up. Each randomiser checks its lock flag and draws a row index
 * from a spreadsheet table, picked by gender where the slot has male and female tables. It updates
 * the slot's button label only while that slot's page is showing. All of them, and ConfirmPopUp,
 * then hand the same character object to characterVisuals, regenerate it and refresh the bio. The
 * selected* fields hold the interest and habit row indices, and the keys are rebuilt from them. A
 * PopUp method must set popUpIndex before ConfirmPopUp runs, and a confirmed month sets the day
 * limit that a later confirmed day is checked against.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using TMPro;

public partial class CharacterBuildTesting : MonoBehaviour
{
    /// <summary>
    /// Picks a random body accessory for the character's gender unless that slot is locked. The
    /// character is always redrawn and the bio always refreshed, even when the slot is locked.
    /// </summary>
    public void RandomiseAccessory()
    {
        // While the slot is locked, Appearance.accessories_body keeps the value it already had,
        // and only the redraw and bio refresh at the end run.
        if(accessoryLocked == false)
        {
            SpreadsheetTable accessoryData;
            // Only genderNumber 0 selects the male table. Every other value, not just 1, falls
            // through to the female table. The other gendered lookups in this class split the same
            // way.
            if (character.genderNumber == 0)
            {
                accessoryData = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
            } else
            {
                accessoryData = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
            }
            // Random.Range with int arguments excludes its maximum, so this picks from 1 to Length
            // - 2. Row 0 and the last row are never chosen. For example, a table of 10 rows gives
            // 1 to 8.
            character.Appearance.accessories_body = Random.Range(1, accessoryData.arrayData.Length - 1);
            // The label is only written while page 3 is showing. Otherwise the tab is left to
            // refresh its own labels later.
            if (Page3.activeInHierarchy == true)
            {
                // Column 3 holds the name shown on the button.
                bodyAccessoryButton.GetComponentInParent<Text>().text = FirstCharToUpper(accessoryData.arrayData[character.Appearance.accessories_body][3]);
            }
        }
        // The character is assigned before GenerateCharacter so that the redraw reads the object
        // just changed. bio.Populate then reads that same object. Each randomiser below ends with
        // these three steps.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Clothing colour randomisers choose the colour table by gender and read the shown name from
    /// column 0.
    /// </summary>
    public void RandomiseAccessoryColour()
    {
        // A locked colour keeps its stored index. Only the redraw and bio refresh run.
        if (accessoryColourLocked == false)
        {
            SpreadsheetTable colourData;
            if (character.genderNumber == 0)
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            }
            else
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            }
            // The same exclusion as the accessory pick applies here. For example, a 12-row colour
            // table gives an index from 1 to 10, so row 11 is never drawn.
            character.Appearance.colour_clothes_accessory = Random.Range(1, colourData.arrayData.Length - 1);
            if (Page3.activeInHierarchy == true)
            {
                // GetComponentInParent looks on the button's own GameObject first and then up its
                // parents, so the Text found may belong to the button or to a parent.
                bodyAccessoryColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourData.arrayData[character.Appearance.colour_clothes_accessory][0]);
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

   /// <summary>
   /// Draws a glasses row for the character's gender and, on page 3, labels it by its column 3
   /// name. A locked slot keeps its value but is still redrawn, and the bio is still refreshed.
   /// </summary>
   public void RandomiseGlasses()
    {
        if (glassesLocked == false)
        {
            SpreadsheetTable glassesData;
            if (character.genderNumber == 0)
            {
                glassesData = SpreadsheetDatabase.Instance.GetTable("glasses_male");
            }
            else
            {
                glassesData = SpreadsheetDatabase.Instance.GetTable("glasses_female");
            }
            // The index is drawn from 1 to Length - 2, like the other appearance randomisers.
            character.Appearance.glasses = Random.Range(1, glassesData.arrayData.Length - 1);
            if (Page3.activeInHierarchy)
            {
                // A glasses row with an empty name in column 3 is shown as "None".
                if (glassesData.arrayData[character.Appearance.glasses][3] == string.Empty)
                {
                    glassesButton.GetComponentInParent<Text>().text = "None";
                }
                else
                {
                    glassesButton.GetComponentInParent<Text>().text = FirstCharToUpper(glassesData.arrayData[character.Appearance.glasses][3]);
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Draws a glasses colour from the same gendered clothing colour tables that the accessory
    /// colour uses, and stores it in colour_glasses. The shown name comes from column 0.
    /// </summary>
    public void RandomiseGlassesColour()
    {
        if (glassesColourLocked == false)
        {
            SpreadsheetTable colourData;
            if (character.genderNumber == 0)
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            }
            else
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            }
            // For example, a 10-row colour table gives a value from 1 to 8.
            character.Appearance.colour_glasses = Random.Range(1, colourData.arrayData.Length - 1);
            if (Page3.activeInHierarchy == true)
            {
                glassesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourData.arrayData[character.Appearance.colour_glasses][0]);
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Draws an earring row for the character's gender. Unlike glasses, there is no empty-name
    /// check, so whatever column 3 holds is passed to FirstCharToUpper for the label.
    /// </summary>
    public void RandomiseEarrings()
    {
        if (earringsLocked == false)
        {
            SpreadsheetTable earringsData;
            if (character.genderNumber == 0)
            {
                earringsData = SpreadsheetDatabase.Instance.GetTable("earrings_male");
            }
            else
            {
                earringsData = SpreadsheetDatabase.Instance.GetTable("earrings_female");
            }
            // The draw gives 1 to Length - 2, so the earring table's last row is never chosen
            // here.
            character.Appearance.earring = Random.Range(1, earringsData.arrayData.Length - 1);
            if (Page3.activeInHierarchy)
            {
                earringButton.GetComponentInParent<Text>().text = FirstCharToUpper(earringsData.arrayData[character.Appearance.earring][3]);
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Draws an earring colour from the gendered clothing colour tables and stores it in
    /// colour_earring. The label is taken from column 0 while page 3 is active.
    /// </summary>
    public void RandomiseEarringColour()
    {
        if (earringColourLocked == false)
        {
            SpreadsheetTable colourData;
            if (character.genderNumber == 0)
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            }
            else
            {
                colourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            }
            character.Appearance.colour_earring = Random.Range(1, colourData.arrayData.Length - 1);
            if (Page3.activeInHierarchy == true)
            {
                earringColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourData.arrayData[character.Appearance.colour_earring][0]);
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// The habit key is rebuilt from selectedGoodHabit even when the slot is locked, so a locked
    /// slot keeps its previous habit.
    /// </summary>
    public void RandomiseGoodHabit()
    {
        // While the slot is locked, selectedGoodHabit is not redrawn, and the key written below
        // repeats the current habit.
        if (goodHabitLocked == false)
        {
            SpreadsheetTable habitData = SpreadsheetDatabase.Instance.GetTable("good_habits");
            // This picks from 1 to Length - 2, as the other randomisers do.
            selectedGoodHabit = Random.Range(1, habitData.arrayData.Length - 1);
            // Habits appear on page 4, so this label is checked against Page4, not the Page3 used
            // by the clothing randomisers.
            if (Page4.activeInHierarchy == true)
            {
                // Habit names are read from column 1, not column 3.
                goodHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(habitData.arrayData[selectedGoodHabit][1]);
            }
        }
        // Pads to two digits. For example, 4 gives "#goodHabitName04" and 15 gives
        // "#goodHabitName15".
        if (selectedGoodHabit < 10)
        {
            // The key is written on every call, so a habit that was locked still has its key
            // rewritten from selectedGoodHabit.
            character.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit.ToString();
        }
        else
        {
            character.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Works like RandomiseGoodHabit, but draws from the bad_habits table into selectedBadHabit and
    /// writes a "#badHabitName" key. The key is rebuilt even when the slot is locked.
    /// </summary>
    public void RandomiseBadHabit()
    {
        if (badHabitLocked == false)
        {
            SpreadsheetTable badHabitData = SpreadsheetDatabase.Instance.GetTable("bad_habits");
            // For example, a 15-row bad_habits table gives 1 to 13.
            selectedBadHabit = Random.Range(1, badHabitData.arrayData.Length - 1);
            if (Page4.activeInHierarchy == true)
            {
                badHabitButton.GetComponentInParent<Text>().text = FirstCharToUpper(badHabitData.arrayData[selectedBadHabit][1]);
            }
        }
        // Values under 10 get a leading zero. For example, 9 gives "#badHabitName09" and 10 gives
        // "#badHabitName10". A value of 100 or more would be written with three digits and no
        // padding.
        if (selectedBadHabit < 10)
        {
            character.Personality.badHabit = "#badHabitName0" + selectedBadHabit.ToString();
        }
        else
        {
            character.Personality.badHabit = "#badHabitName" + selectedBadHabit.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Picks a random interest for the first hobby slot that differs from the other two hobbies and
    /// all three guilty pleasures.
    /// </summary>
    public void RandomiseHobby1()
    {
        // A locked slot skips the draw, so selectedHobby1 and hobbies[0] keep the current
        // interest. The key is still rewritten below from the unchanged index.
        if (hobby1Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            // Draws again until the pick differs from the other five interest slots. The loop only
            // ends once such a value exists in the range 1 to Length - 2.
            while (isValidSelection == false)
            {
                // Each draw writes straight into selectedHobby1. A rejected value sits in the
                // field only until the next loop pass replaces it.
                selectedHobby1 = Random.Range(1, interestData.arrayData.Length - 1);
                // The slot is never compared with its own previous value, so a redraw may hand
                // back the interest it already had.
                if (
                    selectedHobby1 != selectedHobby2 &&
                    selectedHobby1 != selectedHobby3 &&
                    selectedHobby1 != selectedGuiltyPleasure &&
                    selectedHobby1 != selectedGuiltyPleasure2 &&
                    selectedHobby1 != selectedGuiltyPleasure3
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                // Interest names come from column 3 of the interests table, the same column the
                // guilty pleasure labels use.
                hobby1Button.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedHobby1][3]);
            }
        }
        // Pads to two digits. For example, 3 gives "#interestName03" and 11 gives
        // "#interestName11".
        if (selectedHobby1 < 10)
        {
            // hobbies[0] receives the padded key. For example, selectedHobby1 of 7 gives
            // "#interestName07".
            character.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        }
        else
        {
            character.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Fills the second hobby slot, hobbies[1]. It uses the same rule as RandomiseHobby1, redrawing
    /// until the value differs from hobby 1, hobby 3 and all three guilty pleasures.
    /// </summary>
    public void RandomiseHobby2()
    {
        if (hobby2Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            // This loop can only finish if the interests table leaves at least one index in 1 to
            // Length - 2 that none of the other five slots holds.
            while (isValidSelection == false)
            {
                selectedHobby2 = Random.Range(1, interestData.arrayData.Length - 1);
                if (
                    selectedHobby2 != selectedHobby1 &&
                    selectedHobby2 != selectedHobby3 &&
                    selectedHobby2 != selectedGuiltyPleasure &&
                    selectedHobby2 != selectedGuiltyPleasure2 &&
                    selectedHobby2 != selectedGuiltyPleasure3
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                hobby2Button.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedHobby2][3]);
            }
        }
        if (selectedHobby2 < 10)
        {
            // For example, 4 gives "#interestName04" in hobbies[1], and 21 gives
            // "#interestName21".
            character.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        }
        else
        {
            character.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Fills the third hobby slot, hobbies[2]. It redraws until the pick differs from hobbies 1 and
    /// 2 and from the three guilty pleasures.
    /// </summary>
    public void RandomiseHobby3()
    {
        if (hobby3Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            while(isValidSelection == false)
            {
                // Each pass overwrites selectedHobby3, so the field ends up holding the first
                // value that passes the check below.
                selectedHobby3 = Random.Range(1, interestData.arrayData.Length - 1);
                if (
                    selectedHobby3 != selectedHobby1 &&
                    selectedHobby3 != selectedHobby2 &&
                    selectedHobby3 != selectedGuiltyPleasure &&
                    selectedHobby3 != selectedGuiltyPleasure2 &&
                    selectedHobby3 != selectedGuiltyPleasure3
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                hobby3Button.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedHobby3][3]);
            }
        }
        if (selectedHobby3 < 10)
        {
            // For example, 6 gives "#interestName06" in hobbies[2].
            character.Personality.hobbies[2] = "#interestName0" + selectedHobby3.ToString();
        }
        else
        {
            character.Personality.hobbies[2] = "#interestName" + selectedHobby3.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Flips a coin for pActive, unless the trait is locked. On page 4 the label reads "Active" for
    /// true and "Relaxed" for false.
    /// </summary>
    public void RandomiseActive()
    {
        if (activeLocked == false)
        {
            // Random.Range(0, 2) returns 0 or 1, giving each value an even chance.
            int randomValue = Random.Range(0, 2);
            if (randomValue == 0)
            {
                character.Personality.pActive = false;
            }
            else
            {
                character.Personality.pActive = true;
            }
            // Labels are only written while page 4 is showing.
            if (Page4.activeInHierarchy == true)
            {
                // The label is based on the stored flag rather than on randomValue. Either way, 1
                // shows "Active" and 0 shows "Relaxed".
                if (character.Personality.pActive)
                {
                    activeRelaxedButton.GetComponentInParent<Text>().text = "Active";
                }
                else
                {
                    activeRelaxedButton.GetComponentInParent<Text>().text = "Relaxed";
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Sets pControl from a fair coin. On page 4, 1 (true) is shown as "Control" and 0 (false) as
    /// "Free".
    /// </summary>
    public void RandomiseControl()
    {
        if (controlLocked == false)
        {
            int randomValue = Random.Range(0, 2);
            if (randomValue == 0)
            {
                character.Personality.pControl = false;
            }
            else
            {
                character.Personality.pControl = true;
            }
            if (Page4.activeInHierarchy == true)
            {
                if (character.Personality.pControl)
                {
                    controlFreeButton.GetComponentInParent<Text>().text = "Control";
                }
                else
                {
                    controlFreeButton.GetComponentInParent<Text>().text = "Free";
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Sets pIntro at random. On page 4, true is labelled "Introvert" and false "Extrovert".
    /// </summary>
    public void RandomiseIntrovert()
    {
        if (introvertLocked == false)
        {
            int randomValue = Random.Range(0, 2);
            if (randomValue == 0)
            {
                character.Personality.pIntro = false;
            }
            else
            {
                character.Personality.pIntro = true;
            }
            if (Page4.activeInHierarchy == true)
            {
                if (character.Personality.pIntro)
                {
                    introvertExtrovertButton.GetComponentInParent<Text>().text = "Introvert";
                }
                else
                {
                    introvertExtrovertButton.GetComponentInParent<Text>().text = "Extrovert";
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Sets pOld at random. On page 4, true is labelled "Old Fashioned" and false "Modern".
    /// </summary>
    public void RandomiseOldFashioned()
    {
        if (oldFashionedLocked == false)
        {
            int randomValue = Random.Range(0, 2);
            if (randomValue == 0)
            {
                character.Personality.pOld = false;
            }
            else
            {
                character.Personality.pOld = true;
            }
            if (Page4.activeInHierarchy == true)
            {
                if (character.Personality.pOld)
                {
                    oldFashionedModernButton.GetComponentInParent<Text>().text = "Old Fashioned";
                }
                else
                {
                    oldFashionedModernButton.GetComponentInParent<Text>().text = "Modern";
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Sets pRom at random. On page 4, true is labelled "Romantic" and false "Spicy".
    /// </summary>
    public void RandomiseRomantic()
    {
        if (romanticLocked == false)
        {
            int randomValue = Random.Range(0, 2);
            if (randomValue == 0)
            {
                character.Personality.pRom = false;
            }
            else
            {
                character.Personality.pRom = true;
            }
            if (Page4.activeInHierarchy == true)
            {
                if (character.Personality.pRom)
                {
                    romanticSpicyButton.GetComponentInParent<Text>().text = "Romantic";
                }
                else
                {
                    romanticSpicyButton.GetComponentInParent<Text>().text = "Spicy";
                }
            }
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Picks a guilty pleasure that differs from all three hobbies and the other two guilty
    /// pleasures, then writes its key to the first guilty pleasure slot of the personality.
    /// </summary>
    public void RandomiseGuilty1()
    {
        // A locked slot skips the draw. guiltyPleasures[0] is still rebuilt below from the current
        // selectedGuiltyPleasure.
        if (guilt1Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            // Draws again until the pick is distinct from the other five interest slots, the same
            // rule the hobby randomisers follow.
            while (isValidSelection == false)
            {
                // Guilty pleasures and hobbies share the interests table, which is why the
                // five-way distinctness check covers both groups.
                selectedGuiltyPleasure = Random.Range(1, interestData.arrayData.Length - 1);
                if (
                    selectedGuiltyPleasure != selectedHobby1 &&
                    selectedGuiltyPleasure != selectedHobby2 &&
                    selectedGuiltyPleasure != selectedHobby3 &&
                    selectedGuiltyPleasure != selectedGuiltyPleasure2 &&
                    selectedGuiltyPleasure != selectedGuiltyPleasure3
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                // The label comes from column 3 of interests, just like the hobby buttons.
                guiltyButton.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedGuiltyPleasure][3]);
            }
        }
        if (selectedGuiltyPleasure < 10)
        {
            // For example, selectedGuiltyPleasure of 3 gives "#interestName03" in
            // guiltyPleasures[0].
            character.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Fills guiltyPleasures[1]. It redraws until the value differs from all three hobbies and from
    /// guilty pleasures 1 and 3.
    /// </summary>
    public void RandomiseGuilty2()
    {
        if (guilt2Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            while (isValidSelection == false)
            {
                // The loop ends once the index is distinct from the other five slots. For that,
                // the table needs a free index between 1 and Length - 2.
                selectedGuiltyPleasure2 = Random.Range(1, interestData.arrayData.Length - 1);
                if (
                    selectedGuiltyPleasure2 != selectedHobby1 &&
                    selectedGuiltyPleasure2 != selectedHobby2 &&
                    selectedGuiltyPleasure2 != selectedHobby3 &&
                    selectedGuiltyPleasure2 != selectedGuiltyPleasure &&
                    selectedGuiltyPleasure2 != selectedGuiltyPleasure3
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                guilty2Button.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedGuiltyPleasure2][3]);
            }
        }
        if (selectedGuiltyPleasure2 < 10)
        {
            // For example, 12 gives "#interestName12" and 2 gives "#interestName02".
            character.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Fills guiltyPleasures[2]. It redraws until the value differs from all three hobbies and from
    /// the other two guilty pleasures.
    /// </summary>
    public void RandomiseGuilty3()
    {
        if (guilt3Locked == false)
        {
            SpreadsheetTable interestData = SpreadsheetDatabase.Instance.GetTable("interests");
            bool isValidSelection = false;
            while (isValidSelection == false)
            {
                // Each pass overwrites selectedGuiltyPleasure3 until a pass is accepted.
                selectedGuiltyPleasure3 = Random.Range(1, interestData.arrayData.Length - 1);
                if (
                    selectedGuiltyPleasure3 != selectedHobby1 &&
                    selectedGuiltyPleasure3 != selectedHobby2 &&
                    selectedGuiltyPleasure3 != selectedHobby3 &&
                    selectedGuiltyPleasure3 != selectedGuiltyPleasure &&
                    selectedGuiltyPleasure3 != selectedGuiltyPleasure2
                    )
                {
                    isValidSelection = true;
                }
            }
            if (Page4.activeInHierarchy == true)
            {
                guilty3Button.GetComponentInParent<Text>().text = FirstCharToUpper(interestData.arrayData[selectedGuiltyPleasure3][3]);
            }
        }
        if (selectedGuiltyPleasure3 < 10)
        {
            // For example, 5 gives "#interestName05" in guiltyPleasures[2].
            character.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3.ToString();
        }
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Applies the number typed into the pop-up to whichever field popUpIndex names, then redraws
    /// the character, refreshes the bio and rebuilds the visible tab. A value outside a case's
    /// accepted range leaves that field unchanged, but the redraw, tab refresh and closing still
    /// happen.
    /// </summary>
    public void ConfirmPopUp()
    {
        // int.Parse throws on empty or non-numeric text. The method then stops here, so nothing
        // changes and the pop-up stays open because the SetActive(false) at the end is never
        // reached.
        int popUpValue = int.Parse(confirmPopUpButton.GetComponentInParent<TMP_InputField>().text);
        // popUpIndex was set by the PopUp method that opened the pop-up. An index with no matching
        // case changes nothing, but the redraw, tab rebuild and closing after the switch still
        // run.
        switch (popUpIndex)
        {
            // Gender:
            case 0:
                if (popUpValue >= 0 && popUpValue <= 1)
                {
                    // The gender is stored first, and RefreshGender is then called with the stored
                    // value. The ranges of the gender-split cases below depend on this number.
                    character.genderNumber = popUpValue;
                    RefreshGender(character.genderNumber);
                }
                break;

            // Sexuality:
            case 1:
                if (popUpValue >= 0 && popUpValue <= 2)
                {
                    // Only 0, 1 and 2 are stored. For example, a typed 3 leaves sexualityNumber as
                    // it was.
                    character.sexualityNumber = popUpValue;
                }
                break;

            // Outer Personality:
            case 2:
                // Outer and inner types are kept different. When the typed outer type equals the
                // inner one, the inner type moves up one and wraps from 9 back to 0. For example,
                // outer 9 with inner 9 gives inner 0, and outer 4 with inner 4 gives inner 5.
                if (popUpValue >= 0 && popUpValue <= 9)
                {
                    character.outerTypeNumber = popUpValue;
                    if (character.outerTypeNumber == character.innerTypeNumber)
                    {
                        character.innerTypeNumber++;
                        if (character.innerTypeNumber > 9)
                        {
                            character.innerTypeNumber = 0;
                        }
                    }
                    // RefreshOuterType is passed both numbers, since the inner type may have just
                    // been moved.
                    RefreshOuterType(character.outerTypeNumber, character.innerTypeNumber);
                }
                break;

            // Inner Personality:
            case 3:
                // This mirrors the outer case, but here the outer type is the one moved. For
                // example, inner 9 with outer 9 gives outer 0.
                if (popUpValue >= 0 && popUpValue <= 9)
                {
                    character.innerTypeNumber = popUpValue;
                    if (character.outerTypeNumber == character.innerTypeNumber)
                    {
                        character.outerTypeNumber++;
                        if (character.outerTypeNumber > 9)
                        {
                            character.outerTypeNumber = 0;
                        }
                    }
                    // The inner case also calls RefreshOuterType with both values, because either
                    // one may have changed here.
                    RefreshOuterType(character.outerTypeNumber, character.innerTypeNumber);
                }
                break;

            // Occupation:
            case 4:
                // The table is only used for its row count. It is fetched even when the typed
                // value turns out to be rejected.
                SpreadsheetTable occupationalData = SpreadsheetDatabase.Instance.GetTable("occupations");
                // The lower bound here is 2, not the 1 used elsewhere, so occupation row 1 can
                // never be chosen from the pop-up. The key is only rebuilt when the value is
                // accepted.
                if (popUpValue >= 2 && popUpValue <= occupationalData.arrayData.Length - 1)
                {
                    // The upper bound is Length - 1. For a 20-row occupations table that accepts 2
                    // to 19, including the last row that the randomisers never draw.
                    selectedOccupation = popUpValue;
                    // Numbers under 10 are padded to two digits so the key matches the table's
                    // naming. For example, 7 gives "#jobName07" and 12 gives "#jobName12".
                    if (selectedOccupation < 10)
                    {
                        character.Occupation.occupationKey = "#jobName0" + selectedOccupation.ToString();
                    }
                    else
                    {
                        character.Occupation.occupationKey = "#jobName" + selectedOccupation.ToString();
                    }
                }
                break;

            // Success Level:
            case 5:
                if (popUpValue >= 1 && popUpValue <= 4)
                {
                    // Success level accepts 1 to 4. For example, 0 or 5 leaves the stored level
                    // unchanged.
                    character.Occupation.successLevel = popUpValue;
                }
                break;

            // Birthday Day:
            case 6:
                // The upper limit is whatever the most recently confirmed month set in
                // maxDaysInCurrentMonth. Confirming a month afterwards does not recheck a day that
                // was already stored.
                if (popUpValue >= 1 && popUpValue <= maxDaysInCurrentMonth)
                {
                    // For example, after month 4 is confirmed, maxDaysInCurrentMonth is 30, so a
                    // typed 31 is rejected and 30 is stored.
                    character.birthdayDay = popUpValue;
                }
                break;

            // Birthday Month:
            case 7:
                if (popUpValue >= 1 && popUpValue <= 12)
                {
                    // The month is stored before its day limit is set. The limit only affects a
                    // day confirmed later.
                    character.birthdayMonth = popUpValue;
                    // February allows 29 so that a leap-day birthday can be entered. No year is
                    // involved.
                    switch (popUpValue)
                    {
                        case 1:
                            // Months 1, 3, 5, 7, 8, 10 and 12 allow 31 days, and months 4, 6, 9
                            // and 11 allow 30.
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 2:
                            maxDaysInCurrentMonth = 29;
                            break;
                        case 3:
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 4:
                            maxDaysInCurrentMonth = 30;
                            break;
                        case 5:
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 6:
                            maxDaysInCurrentMonth = 30;
                            break;
                        case 7:
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 8:
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 9:
                            maxDaysInCurrentMonth = 30;
                            break;
                        case 10:
                            maxDaysInCurrentMonth = 31;
                            break;
                        case 11:
                            maxDaysInCurrentMonth = 30;
                            break;
                        case 12:
                            maxDaysInCurrentMonth = 31;
                            break;
                    }
                }
                break;

            // Skin:
            case 8:
                SpreadsheetTable skinData = SpreadsheetDatabase.Instance.GetTable("colour_skin");
                // Values from 1 to Length - 1 are accepted. For example, an 8-row colour_skin
                // table takes 1 to 7.
                if (popUpValue >= 1 && popUpValue <= skinData.arrayData.Length - 1)
                {
                    character.Appearance.colour_skin = popUpValue;
                }
                break;

            // Face:
            case 9:
                // The typed face number is always 1 to 4 for gender 0. For any other gender the
                // stored face is 5 to 8, so typed values 1 to 4 are shifted up by 4 (typed 2
                // stores 6), while 5 to 8 are stored as typed.
                if (character.genderNumber == 0)
                {
                    // For gender 0 only typed 1 to 4 are stored. A typed 5 to 8 is ignored.
                    if (popUpValue >= 1 && popUpValue <= 4)
                    {
                        character.Appearance.face = popUpValue;
                    }
                }
                else
                {
                    if (popUpValue >= 1 && popUpValue <= 8)
                    {
                        // Typed 5 to 8 are taken as already belonging to the upper range, and
                        // typed 1 to 4 are moved into it.
                        if (popUpValue > 4)
                        {
                            character.Appearance.face = popUpValue;
                        }
                        else
                        {
                            character.Appearance.face = popUpValue + 4;
                        }
                    }
                }
                break;

            // Nose:
            case 10:
                // Nose has one range of 1 to 10 for every gender.
                if (popUpValue >= 1 && popUpValue <= 10)
                {
                    character.Appearance.nose = popUpValue;
                }
                break;

            // Mouth:
            case 11:
                // Mouth follows the same split as face. Gender 0 stores 1 to 2. Otherwise typed 1
                // to 2 store 3 to 4 (typed 1 stores 3), and typed 3 to 4 are stored as they are.
                if (character.genderNumber == 0)
                {
                    if (popUpValue >= 1 && popUpValue <= 2)
                    {
                        character.Appearance.mouth = popUpValue;
                    }
                }
                else
                {
                    if (popUpValue >= 1 && popUpValue <= 2)
                    {
                        // For example, a typed 2 stores mouth 4.
                        character.Appearance.mouth = popUpValue + 2;
                    }
                    else if (popUpValue >= 3 && popUpValue <= 4)
                    {
                        character.Appearance.mouth = popUpValue;
                    }
                }
                break;

            // Hairstyle:
            case 12:
                SpreadsheetTable hairstyleData;
                // The hairstyle bound comes from a table chosen by gender, so the same typed
                // number may be accepted for one gender and not for the other.
                if (character.genderNumber == 0)
                {
                    hairstyleData = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
                }
                else
                {
                    hairstyleData = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
                }
                // For example, a 6-row hairstyle table accepts 1 to 5.
                if (popUpValue >= 1 && popUpValue <= hairstyleData.arrayData.Length - 1)
                {
                    character.Appearance.hairstyle = popUpValue;
                }
                break;

            // Hair Colour:
            case 13:
                // The bound comes from the male hair colour table whatever the character's gender.
                SpreadsheetTable hairColourData = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
                if (popUpValue >= 1 && popUpValue <= hairColourData.arrayData.Length - 1)
                {
                    character.Appearance.colour_hair = popUpValue;
                }
                break;

            // Eyes:
            case 14:
                // Eyes use the same shift with 8 per gender. Gender 0 stores 1 to 8. Otherwise
                // typed 1 to 8 store 9 to 16 (typed 3 stores 11), and typed 9 to 16 are stored
                // unchanged.
                if (character.genderNumber == 0)
                {
                    if (popUpValue >= 1 && popUpValue <= 8)
                    {
                        character.Appearance.eyes = popUpValue;
                    }
                }
                else
                {
                    if (popUpValue >= 1 && popUpValue <= 8)
                    {
                        // For example, a typed 8 stores eyes 16, the top of the upper range.
                        character.Appearance.eyes = popUpValue + 8;
                    }
                    else if (popUpValue >= 9 && popUpValue <= 16)
                    {
                        character.Appearance.eyes = popUpValue;
                    }
                }
                break;

            // Eye Colour:
            case 15:
                SpreadsheetTable eyeColourData = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
                // Eye colour uses one colour_eyes table for every gender. The bound is its row
                // count minus one.
                if (popUpValue >= 1 && popUpValue <= eyeColourData.arrayData.Length - 1)
                {
                    character.Appearance.colour_eyes = popUpValue;
                }
                break;

            // Facial Hair:
            case 16:
                // The table is fetched before the gender check, so it is read even when the value
                // will be ignored.
                SpreadsheetTable facialHairData = SpreadsheetDatabase.Instance.GetTable("facial_hair");
                // Facial hair is only accepted for gender 0. Other genders ignore the typed value.
                if (character.genderNumber == 0)
                {
                    if (popUpValue >= 1 && popUpValue <= facialHairData.arrayData.Length - 1)
                    {
                        character.Appearance.facial_hair = popUpValue;
                    }
                }
                break;

            // Make Up:
            case 17:
                // Unlike most gender checks in this class, this one tests for 1 exactly, so
                // genderNumber values other than 0 and 1 also ignore make-up.
                SpreadsheetTable makeUpData = SpreadsheetDatabase.Instance.GetTable("make_up");
                // Make-up is only accepted for gender 1. Other genders ignore the typed value.
                if (character.genderNumber == 1)
                {
                    if (popUpValue >= 1 && popUpValue <= makeUpData.arrayData.Length - 1)
                    {
                        character.Appearance.make_up = popUpValue;
                    }
                }
                break;

            // Eyebrows:
            case 18:
                // Eyebrows accept 1 to 4 for every gender, with no offset.
                if (popUpValue >= 1 && popUpValue <= 4)
                {
                    character.Appearance.eyebrows = popUpValue;
                }
                break;

            // Inner Clothing:
            case 19:
                SpreadsheetTable clothingInnerData;
                // Inner clothing is bounded by the male or female table, following the same gender
                // split as the randomisers.
                if (character.genderNumber == 0)
                {
                    clothingInnerData = SpreadsheetDatabase.Instance.GetTable("clothing_inner_male");
                }
                else
                {
                    clothingInnerData = SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
                }
                // For example, a 9-row table accepts 1 to 8.
                if (popUpValue >= 1 && popUpValue <= clothingInnerData.arrayData.Length - 1)
                {
                    character.Appearance.clothing_inner = popUpValue;
                }
                break;

            // Inner Colour:
            case 20:
                // Every clothing and accessory colour case in this pop-up checks against the male
                // colour table, while the randomisers pick the table by gender.
                SpreadsheetTable innerColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= innerColourData.arrayData.Length - 1)
                {
                    character.Appearance.colour_clothes_inner = popUpValue;
                }
                break;

            // Outer Clothing:
            case 21:
                SpreadsheetTable clothingOuterData;
                // Outer clothing uses the gendered outer tables. A value from 1 to Length - 1 is
                // accepted.
                if (character.genderNumber == 0)
                {
                    clothingOuterData = SpreadsheetDatabase.Instance.GetTable("clothing_outer_male");
                }
                else
                {
                    clothingOuterData = SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
                }
                if (popUpValue >= 1 && popUpValue <= clothingOuterData.arrayData.Length - 1)
                {
                    character.Appearance.clothing_outer = popUpValue;
                }
                break;

            // Outer Colour:
            case 22:
                SpreadsheetTable outerColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= outerColourData.arrayData.Length - 1)
                {
                    // Stored in colour_clothes_outer when within the male colour table's rows
                    // minus one.
                    character.Appearance.colour_clothes_outer = popUpValue;
                }
                break;

            // Accessories Hair:
            case 23:
                SpreadsheetTable accessoriesHairData;
                // The hair accessory table is chosen by gender, in the same way as the hairstyle
                // case.
                if (character.genderNumber == 0)
                {
                    accessoriesHairData = SpreadsheetDatabase.Instance.GetTable("accessories_hair_male");
                }
                else
                {
                    accessoriesHairData = SpreadsheetDatabase.Instance.GetTable("accessories_hair_female");
                }
                if (popUpValue >= 1 && popUpValue <= accessoriesHairData.arrayData.Length - 1)
                {
                    character.Appearance.accessories_hair = popUpValue;
                }
                break;

            // Accesories Hair Colour:
            case 24:
                SpreadsheetTable accessoriesHairColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= accessoriesHairColourData.arrayData.Length - 1)
                {
                    // For example, a 12-row colour table accepts 1 to 11 for
                    // colour_hair_accessory.
                    character.Appearance.colour_hair_accessory = popUpValue;
                }
                break;

            // Accessories Body:
            case 25:
                SpreadsheetTable accessoriesBodyData;
                if (character.genderNumber == 0)
                {
                    accessoriesBodyData = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
                }
                else
                {
                    accessoriesBodyData = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
                }
                // Up to Length - 1 is accepted here, one more row than RandomiseAccessory can
                // draw.
                if (popUpValue >= 1 && popUpValue <= accessoriesBodyData.arrayData.Length - 1)
                {
                    character.Appearance.accessories_body = popUpValue;
                }
                break;

            // Accessories Body Colour:
            case 26:
                SpreadsheetTable accessoriesBodyColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= accessoriesBodyColourData.arrayData.Length - 1)
                {
                    // colour_clothes_accessory is the same field that RandomiseAccessoryColour
                    // writes.
                    character.Appearance.colour_clothes_accessory = popUpValue;
                }
                break;

            // Glasses:
            case 27:
                SpreadsheetTable glassesData;
                if (character.genderNumber == 0)
                {
                    glassesData = SpreadsheetDatabase.Instance.GetTable("glasses_male");
                }
                else
                {
                    glassesData = SpreadsheetDatabase.Instance.GetTable("glasses_female");
                }
                // Any row from 1 to Length - 1 can be typed, including a row whose column 3 name
                // is empty. The randomiser labels such a row "None".
                if (popUpValue >= 1 && popUpValue <= glassesData.arrayData.Length - 1)
                {
                    character.Appearance.glasses = popUpValue;
                }
                break;

            // Glasses Colour:
            case 28:
                SpreadsheetTable glassesColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= glassesColourData.arrayData.Length - 1)
                {
                    character.Appearance.colour_glasses = popUpValue;
                }
                break;

            // Earrings:
            case 29:
                SpreadsheetTable earringsData;
                if (character.genderNumber == 0)
                {
                    earringsData = SpreadsheetDatabase.Instance.GetTable("earrings_male");
                }
                else
                {
                    earringsData = SpreadsheetDatabase.Instance.GetTable("earrings_female");
                }
                // Earrings accept 1 to Length - 1 of the gendered earring table.
                if (popUpValue >= 1 && popUpValue <= earringsData.arrayData.Length - 1)
                {
                    character.Appearance.earring = popUpValue;
                }
                break;

            // Earrings Colour:
            case 30:
                SpreadsheetTable earringsColourData = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
                if (popUpValue >= 1 && popUpValue <= earringsColourData.arrayData.Length - 1)
                {
                    // Stored in colour_earring, the same field that RandomiseEarringColour draws
                    // into.
                    character.Appearance.colour_earring = popUpValue;
                }
                break;

            // Good Habit:
            case 31:
                SpreadsheetTable goodHabitData = SpreadsheetDatabase.Instance.GetTable("good_habits");
                // The key below is rebuilt even when the typed value is rejected. In that case it
                // uses the previously selected habit.
                if (popUpValue >= 1 && popUpValue <= goodHabitData.arrayData.Length - 1)
                {
                    selectedGoodHabit = popUpValue;
                }
                // Pads to two digits. For example, 5 gives "#goodHabitName05" and 23 gives
                // "#goodHabitName23".
                if (selectedGoodHabit < 10)
                {
                    character.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit.ToString();
                }
                else
                {
                    character.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit.ToString();
                }
                break;

            // Bad Habit:
            case 32:
                SpreadsheetTable badHabitData = SpreadsheetDatabase.Instance.GetTable("bad_habits");
                // An out-of-range bad habit leaves selectedBadHabit unchanged, but the key below
                // is still rewritten from it.
                if (popUpValue >= 1 && popUpValue <= badHabitData.arrayData.Length - 1)
                {
                    selectedBadHabit = popUpValue;
                }
                if (selectedBadHabit < 10)
                {
                    // For example, 6 gives "#badHabitName06" and 14 gives "#badHabitName14".
                    character.Personality.badHabit = "#badHabitName0" + selectedBadHabit.ToString();
                }
                else
                {
                    character.Personality.badHabit = "#badHabitName" + selectedBadHabit.ToString();
                }
                break;

            // Hobby 01:
            case 33:
                SpreadsheetTable hobby1Data = SpreadsheetDatabase.Instance.GetTable("interests");
                // Unlike the randomisers, the pop-up does not stop a hobby from matching another
                // hobby or a guilty pleasure.
                if (popUpValue >= 1 && popUpValue <= hobby1Data.arrayData.Length - 1)
                {
                    selectedHobby1 = popUpValue;
                }
                // The key is rebuilt from selectedHobby1 whether or not the typed value was
                // accepted.
                if (selectedHobby1 < 10)
                {
                    character.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
                }
                else
                {
                    character.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
                }
                break;

            // Hobby 02:
            case 34:
                SpreadsheetTable hobby2Data = SpreadsheetDatabase.Instance.GetTable("interests");
                // The bound is the interests row count minus one. For example, a 30-row table
                // accepts 1 to 29.
                if (popUpValue >= 1 && popUpValue <= hobby2Data.arrayData.Length - 1)
                {
                    selectedHobby2 = popUpValue;
                }
                if (selectedHobby2 < 10)
                {
                    // For example, 9 gives "#interestName09" in hobbies[1].
                    character.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
                }
                else
                {
                    character.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
                }
                break;

            // Hobby 03:
            case 35:
                SpreadsheetTable hobby3Data = SpreadsheetDatabase.Instance.GetTable("interests");
                // Hobby 3 accepts the same range. It can repeat hobby 1 or 2, because no
                // distinctness check is made here.
                if (popUpValue >= 1 && popUpValue <= hobby3Data.arrayData.Length - 1)
                {
                    selectedHobby3 = popUpValue;
                }
                if (selectedHobby3 < 10)
                {
                    // For example, 10 gives "#interestName10" in hobbies[2].
                    character.Personality.hobbies[2] = "#interestName0" + selectedHobby3.ToString();
                }
                else
                {
                    character.Personality.hobbies[2] = "#interestName" + selectedHobby3.ToString();
                }
                break;

            // Active/Relaxed:
            case 36:
                // Only 0 (false) and 1 (true) are accepted. Any other number leaves the trait
                // unchanged. The same holds for the next four trait cases.
                if (popUpValue == 0)
                {
                    character.Personality.pActive = false;
                }
                else if (popUpValue == 1)
                {
                    character.Personality.pActive = true;
                }
                break;

            // Control/Free:
            case 37:
                // 0 stores false, shown as "Free" by RandomiseControl, and 1 stores true
                // ("Control").
                if (popUpValue == 0)
                {
                    character.Personality.pControl = false;
                }
                else if (popUpValue == 1)
                {
                    character.Personality.pControl = true;
                }
                break;
            
            // Introvert/Extrovert:
            case 38:
                // 0 stores false ("Extrovert") and 1 stores true ("Introvert").
                if (popUpValue == 0)
                {
                    character.Personality.pIntro = false;
                }
                else if (popUpValue == 1)
                {
                    character.Personality.pIntro = true;
                }
                break;

            // Old Fashion/Modern:
            case 39:
                // 0 stores false ("Modern") and 1 stores true ("Old Fashioned").
                if (popUpValue == 0)
                {
                    character.Personality.pOld = false;
                }
                else if (popUpValue == 1)
                {
                    character.Personality.pOld = true;
                }
                break;

            // Romantic/Spicy:
            case 40:
                // 0 stores false ("Spicy") and 1 stores true ("Romantic").
                if (popUpValue == 0)
                {
                    character.Personality.pRom = false;
                }
                else if (popUpValue == 1)
                {
                    character.Personality.pRom = true;
                }
                break;

            // Guilty 01:
            case 41:
                SpreadsheetTable guiltyData = SpreadsheetDatabase.Instance.GetTable("interests");
                // Pop-up guilty pleasures write to guiltyPleasures, padding the index the same way
                // as hobbies. For example, 8 gives "#interestName08".
                if (popUpValue >= 1 && popUpValue <= guiltyData.arrayData.Length - 1)
                {
                    selectedGuiltyPleasure = popUpValue;
                }
                if (selectedGuiltyPleasure < 10)
                {
                    character.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure.ToString();
                }
                else
                {
                    character.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure.ToString();
                }
                break;

            // Guilty 02:
            case 42:
                SpreadsheetTable guilty2Data = SpreadsheetDatabase.Instance.GetTable("interests");
                // The same interest can be typed here as a hobby or as another guilty pleasure.
                // The randomisers are the only place that enforces distinctness.
                if (popUpValue >= 1 && popUpValue <= guilty2Data.arrayData.Length - 1)
                {
                    selectedGuiltyPleasure2 = popUpValue;
                }
                if (selectedGuiltyPleasure2 < 10)
                {
                    // For example, 1 gives "#interestName01" in guiltyPleasures[1].
                    character.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2.ToString();
                }
                else
                {
                    character.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2.ToString();
                }
                break;

            // Guilty 03: 
            case 43:
                SpreadsheetTable guilty3Data = SpreadsheetDatabase.Instance.GetTable("interests");
                if (popUpValue >= 1 && popUpValue <= guilty3Data.arrayData.Length - 1)
                {
                    // A rejected value leaves selectedGuiltyPleasure3 as it was, and
                    // guiltyPleasures[2] is rebuilt from it.
                    selectedGuiltyPleasure3 = popUpValue;
                }
                if (selectedGuiltyPleasure3 < 10)
                {
                    character.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3.ToString();
                }
                else
                {
                    character.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3.ToString();
                }
                break;
        }
        // The visuals are given the current character before regenerating, and the bio is
        // refreshed from the same object.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
        // Only the active page is rebuilt so that its labels show the confirmed value. When none
        // of pages 1 to 3 is active, the personality tab is assumed.
        if (Page1.activeInHierarchy)
        {
            // The pages are checked in order, so if more than one is active, only the first one
            // found is rebuilt.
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
        // The pop-up is closed last, so a parse failure above leaves it open for correction.
        popUp.SetActive(false);
    }

    /// <summary>
    /// Closes the pop-up without reading the input. popUpIndex keeps its last value until another
    /// PopUp method sets it.
    /// </summary>
    public void CancelPopUp()
    {
        popUp.SetActive(false);
    }

    /// <summary>
    /// Each PopUp method sets the index that ConfirmPopUp switches on before showing the shared
    /// pop-up. Index 0 is gender.
    /// </summary>
    public void PopUpGender()
    {
        // ConfirmPopUp reads popUpIndex when the pop-up is confirmed, so it is set before the
        // pop-up is shown.
        popUpIndex = 0;
        popUp.SetActive(true);
    }

    /// <summary>
    /// Index 1 is sexuality, accepted as 0 to 2.
    /// </summary>
    public void PopUpSexuality()
    {
        // ConfirmPopUp accepts 0 to 2 for this index and stores the value in sexualityNumber.
        popUpIndex = 1;
        popUp.SetActive(true);
    }

}
