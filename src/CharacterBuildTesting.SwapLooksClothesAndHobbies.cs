/*
 * Drives the arrow buttons of a character creator. Most handlers step one appearance or hobby
 * index on the shared character forward or back through rows of a SpreadsheetDatabase table,
 * wrapping at either end. Each handler then writes a label into the Text found with
 * GetComponentInParent on the matching button, and finishes with the same refresh: assign
 * character to characterVisuals, call GenerateCharacter, then bio.Populate. genderNumber chooses
 * the male or female table for many items and decides which branch runs. Ranges are not uniform:
 * most cycle rows 1 to Length-1, some start at 2, and a few use fixed numbers instead of the table
 * length.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class CharacterBuildTesting : MonoBehaviour {

    #region Individual Button Functionality

    /// <summary>
    /// Steps the eye colour back by one. At 1 it wraps to a fixed 5 rather than to the table's last
    /// row, so colour_eyes stays in 1..5 and the colour_eyes table needs at least six rows for the
    /// lookup below. Example: 1 becomes 0, which is below 1, so it is set to 5.
    /// </summary>
    public void RetractSelectedEyeColour () {
        character.Appearance.colour_eyes--;

        if (character.Appearance.colour_eyes < 1) {
            character.Appearance.colour_eyes = 5;
        }

        // The table is read only after the wrap, so the index used for the row lookup is already
        // back in range.
        SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_eyes");

        // The label is column 0 of the selected row, passed through FirstCharToUpper before
        // display.
        eyeColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_eyes][0]);

        // characterVisuals is given the current character before GenerateCharacter is called, and
        // bio.Populate follows with the same object. Every handler in this file ends with this
        // three-step sequence.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Both eye style buttons go through ChangeEyeStyle. Unlike the other items, it cycles only
    /// through the rows that the table allows for the current gender.
    /// </summary>
    public void SwapSelectedEyeStyle() {
        ChangeEyeStyle(1);
    }

    public void RetractSelectedEyeStyle () {
        ChangeEyeStyle(-1);
    }

    /// <summary>
    /// Moves character.Appearance.eyes by direction positions through a gender-filtered list of eye
    /// rows, wrapping at either end, then updates the label and refreshes. Steps larger than one
    /// are not wrapped modulo the count: any overshoot lands on the first or last entry.
    /// </summary>
    void ChangeEyeStyle (int direction) {
        SpreadsheetTable eyesTable = SpreadsheetDatabase.Instance.GetTable("eyes");
        BetterList<int> viableEyeStyles = new BetterList<int>();

        // Row 0 is skipped. A row qualifies when column 3 parses to 1 for genderNumber 0, or when
        // column 4 parses to 1 for genderNumber 1. int.Parse throws on a cell that is not an
        // integer. Any other genderNumber leaves the list empty, and the list must be non-empty
        // for the indexing at the end.
        for (int i = 1; i < eyesTable.arrayData.Length; i++) {
            if (character.genderNumber == 0 && int.Parse(eyesTable.arrayData[i][3]) == 1) {
                viableEyeStyles.Add(i);
            } else if (character.genderNumber == 1 && int.Parse(eyesTable.arrayData[i][4]) == 1) {
                viableEyeStyles.Add(i);
            }
        }

        // Finds where the current eyes row sits in the filtered list. If it is absent, styleIndex
        // stays 0, so +1 selects the second entry (or the first, if there is only one) and -1
        // wraps to the last.
        int styleIndex = 0;
        for (int i = 0; i < viableEyeStyles.Count; i++) {
            if (viableEyeStyles[i] == character.Appearance.eyes) {
                styleIndex = i;
                break;
            }
        }

        // Worked example with viable rows [2, 5, 7]. If eyes is 7, styleIndex is 2; +1 makes 3,
        // which wraps to 0, so eyes becomes 2. If eyes is 2 and the step is -1, index -1 wraps to
        // 2 and eyes becomes 7.
        styleIndex += direction;

        if (direction > 0) {
            if (styleIndex >= viableEyeStyles.Count) {
                styleIndex = 0;
            }
        } else if (direction < 0) {
            if (styleIndex < 0) {
                styleIndex = viableEyeStyles.Count - 1;
            }
        }

        // The stored value is the table row number from the list, not the position within the
        // filtered list.
        character.Appearance.eyes = viableEyeStyles[styleIndex];

        // Unlike most labels in this file, the eye style name from column 0 is shown as is,
        // without FirstCharToUpper.
        eyeStyleButton.GetComponentInParent<Text>().text = eyesTable.arrayData[viableEyeStyles[styleIndex]][0];

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles make_up forward over rows 1 to Length-1 of the make_up table. Past the last row it
    /// returns to 1, so row 0 is never chosen.
    /// </summary>
    public void SwapSelectedMakeUp () {
        SpreadsheetTable makeUpTable = SpreadsheetDatabase.Instance.GetTable("make_up");

        character.Appearance.make_up++;

        if (character.Appearance.make_up > makeUpTable.arrayData.Length - 1) {
            character.Appearance.make_up = 1;
        }

        // Make-up names come from column 1 of the row, not column 0 as for the colour tables.
        makeUpButton.GetComponentInParent<Text>().text = FirstCharToUpper(makeUpTable.arrayData[character.Appearance.make_up][1]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Mirror of SwapSelectedMakeUp: going below 1 wraps to the last row. Example: with an 8-row
    /// table, 1 goes to 0 and then to 7.
    /// </summary>
    public void RetractSelectedMakeUp () {
        SpreadsheetTable makeUpTable = SpreadsheetDatabase.Instance.GetTable("make_up");

        character.Appearance.make_up--;

        if (character.Appearance.make_up < 1) {
            character.Appearance.make_up = makeUpTable.arrayData.Length - 1;
        }

        makeUpButton.GetComponentInParent<Text>().text = FirstCharToUpper(makeUpTable.arrayData[character.Appearance.make_up][1]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Only genderNumber 0 cycles facial hair, over rows 1 to Length-1, with the name from column
    /// 2. Any other gender pins facial_hair to 1 and shows the fixed text None, so repeated presses
    /// change nothing further. The table is fetched in both cases but read only in the first.
    /// </summary>
    public void SwapSelectedFacialHair () {
        SpreadsheetTable facialHairTable = SpreadsheetDatabase.Instance.GetTable("facial_hair");

        if (character.genderNumber == 0) {
            character.Appearance.facial_hair++;

            if (character.Appearance.facial_hair > facialHairTable.arrayData.Length - 1) {
                character.Appearance.facial_hair = 1;
            }
            facialHairButton.GetComponentInParent<Text>().text = FirstCharToUpper(facialHairTable.arrayData[character.Appearance.facial_hair][2]);
        } else {
            character.Appearance.facial_hair = 1;
            facialHairButton.GetComponentInParent<Text>().text = "None";
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for facial hair under the same gender rule. Going below 1 wraps to the table's
    /// last row; the other gender is again held at 1.
    /// </summary>
    public void RetractSelectedFacialHair () {
        SpreadsheetTable facialHairTable = SpreadsheetDatabase.Instance.GetTable("facial_hair");

        if (character.genderNumber == 0) {
            character.Appearance.facial_hair--;

            if (character.Appearance.facial_hair < 1) {
                character.Appearance.facial_hair = facialHairTable.arrayData.Length - 1;
            }

            facialHairButton.GetComponentInParent<Text>().text = FirstCharToUpper(facialHairTable.arrayData[character.Appearance.facial_hair][2]);
        } else {
            character.Appearance.facial_hair = 1;
            facialHairButton.GetComponentInParent<Text>().text = "None";
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// The index is raised before the table is chosen. The wrap check runs after the gendered table
    /// is picked, so the upper bound always comes from the table that is about to be indexed.
    /// </summary>
    public void SwapSelectedGlasses () {
        character.Appearance.glasses++;

        SpreadsheetTable glassesTable;

        if (character.genderNumber == 0) {
            glassesTable = SpreadsheetDatabase.Instance.GetTable("glasses_male");
        } else {
            glassesTable = SpreadsheetDatabase.Instance.GetTable("glasses_female");
        }

        if (character.Appearance.glasses > glassesTable.arrayData.Length - 1) {
            character.Appearance.glasses = 1;
        }

        // A row whose column 3 is empty is labelled None. The row is still selected and stored
        // like any other.
        if (glassesTable.arrayData[character.Appearance.glasses][3] == string.Empty) {
            glassesButton.GetComponentInParent<Text>().text = "None";
        } else {
            glassesButton.GetComponentInParent<Text>().text = FirstCharToUpper(glassesTable.arrayData[character.Appearance.glasses][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Only the lower bound is checked on this path. The glasses index is shared by the male and
    /// female tables, so the stored value must already fit the current gender's table before a
    /// retract.
    /// </summary>
    public void RetractSelectedGlasses () {
        character.Appearance.glasses--;

        SpreadsheetTable glassesTable;

        if (character.genderNumber == 0) {
            glassesTable = SpreadsheetDatabase.Instance.GetTable("glasses_male");
        } else {
            glassesTable = SpreadsheetDatabase.Instance.GetTable("glasses_female");
        }

        if (character.Appearance.glasses < 1) {
            character.Appearance.glasses = glassesTable.arrayData.Length - 1;
        }

        if (glassesTable.arrayData[character.Appearance.glasses][3] == string.Empty) {
            glassesButton.GetComponentInParent<Text>().text = "None";
        } else {
            glassesButton.GetComponentInParent<Text>().text = FirstCharToUpper(glassesTable.arrayData[character.Appearance.glasses][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Glasses colour takes its names from the gendered clothes colour tables. Unlike the outer,
    /// inner and headwear colours, it cycles from row 1, not row 2.
    /// </summary>
    public void SwapSelectedGlassesColour () {
        character.Appearance.colour_glasses++;

        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        // Example: with a 12-row colour table, 11 steps to 12, which is past 11, and wraps to 1.
        if (character.Appearance.colour_glasses > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_glasses = 1;
        }

        glassesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_glasses][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Steps back. Below 1 it wraps to the last row of whichever gendered clothes colour table
    /// applies now.
    /// </summary>
    public void RetractSelectedGlassesColour () {
        character.Appearance.colour_glasses--;

        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        if (character.Appearance.colour_glasses < 1) {
            character.Appearance.colour_glasses = colourTable.arrayData.Length - 1;
        }

        glassesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_glasses][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Body accessory uses per-gender tables and reads its display name from column 4, a different
    /// column from the clothing and headwear tables.
    /// </summary>
    public void SwapSelectedBodyAccessory () {
        character.Appearance.accessories_body++;

        SpreadsheetTable bodyAccessoryTable;

        if (character.genderNumber == 0) {
            bodyAccessoryTable = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
        } else {
            bodyAccessoryTable = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
        }

        if (character.Appearance.accessories_body > bodyAccessoryTable.arrayData.Length - 1) {
            character.Appearance.accessories_body = 1;
        }

        bodyAccessoryButton.GetComponentInParent<Text>().text = FirstCharToUpper(bodyAccessoryTable.arrayData[character.Appearance.accessories_body][4]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse of SwapSelectedBodyAccessory. A value of 0 wraps to Length-1 of the current gender's
    /// table, and only the lower bound is checked.
    /// </summary>
    public void RetractSelectedBodyAccessory () {
        character.Appearance.accessories_body--;

        SpreadsheetTable bodyAccessoryTable;

        if (character.genderNumber == 0) {
            bodyAccessoryTable = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
        } else {
            bodyAccessoryTable = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
        }

        if (character.Appearance.accessories_body < 1) {
            character.Appearance.accessories_body = bodyAccessoryTable.arrayData.Length - 1;
        }

        bodyAccessoryButton.GetComponentInParent<Text>().text = FirstCharToUpper(bodyAccessoryTable.arrayData[character.Appearance.accessories_body][4]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Body accessory colour uses the gendered clothes colour tables and the same 1 to Length-1
    /// range as the glasses and earring colours.
    /// </summary>
    public void SwapSelectedBodyAccessoryColour () {
        character.Appearance.colour_clothes_accessory++;

        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        if (character.Appearance.colour_clothes_accessory > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_clothes_accessory = 1;
        }

        bodyAccessoryColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_accessory][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step. Below 1 it wraps to the last colour row.
    /// </summary>
    public void RetractSelectedBodyAccessoryColour () {
        character.Appearance.colour_clothes_accessory--;

        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        if (character.Appearance.colour_clothes_accessory < 1) {
            character.Appearance.colour_clothes_accessory = colourTable.arrayData.Length - 1;
        }

        bodyAccessoryColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_accessory][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Resets the gender-dependent indices to fixed starting rows for the current genderNumber. It
    /// only writes values: no label, visual or bio refresh happens here. Only the non-zero branch
    /// resets facial_hair, matching the facial hair handlers that hold it at 1 for that gender.
    /// Glasses, accessories, earrings and all colours keep whatever indices they had.
    /// </summary>
    public void UpdateGenderedItems () {
        if (character.genderNumber == 0) {
            character.Appearance.face = 1;
            character.Appearance.mouth = 1;
            character.Appearance.eyes = 1;
            character.Appearance.clothing_outer = 1;
            character.Appearance.clothing_inner = 1;
        } else {
            character.Appearance.face = 5;
            character.Appearance.facial_hair = 1;
            character.Appearance.mouth = 3;
            // If this starting eyes row is not in the filtered list built by ChangeEyeStyle, that
            // method treats it as list position 0 on the next press.
            character.Appearance.eyes = 9;
            character.Appearance.clothing_outer = 1;
            character.Appearance.clothing_inner = 1;
        }
    }

    /// <summary>
    /// Outer clothing cycles rows 1 to Length-1 of clothing_outer_male or clothing_outer_female,
    /// with the name from column 3. The two branches differ only in the table name.
    /// </summary>
    public void SwapSelectedOuterClothes () {
        character.Appearance.clothing_outer++;

        if (character.genderNumber == 0) {
            SpreadsheetTable outerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_outer_male");
            if (character.Appearance.clothing_outer > outerClothesTable.arrayData.Length - 1) {
                character.Appearance.clothing_outer = 1;
            }
            outerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(outerClothesTable.arrayData[character.Appearance.clothing_outer][3]);
        } else {
            SpreadsheetTable outerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
            if (character.Appearance.clothing_outer > outerClothesTable.arrayData.Length - 1) {
                character.Appearance.clothing_outer = 1;
            }
            outerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(outerClothesTable.arrayData[character.Appearance.clothing_outer][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for outer clothing. Below 1 it wraps to the last row of the current gender's
    /// table; the upper bound is not rechecked.
    /// </summary>
    public void RetractSelectedOuterClothes () {
        character.Appearance.clothing_outer--;

        if (character.genderNumber == 0) {
            SpreadsheetTable outerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_outer_male");
            if (character.Appearance.clothing_outer < 1) {
                character.Appearance.clothing_outer = outerClothesTable.arrayData.Length - 1;
            }
            outerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(outerClothesTable.arrayData[character.Appearance.clothing_outer][3]);
        } else {
            SpreadsheetTable outerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
            if (character.Appearance.clothing_outer < 1) {
                character.Appearance.clothing_outer = outerClothesTable.arrayData.Length - 1;
            }
            outerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(outerClothesTable.arrayData[character.Appearance.clothing_outer][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Outer clothes colour cycles rows 2 to Length-1, so these buttons never reach row 1. Example:
    /// with 10 rows, 9 steps to 10, which is past 9, and wraps to 2.
    /// </summary>
    public void SwapSelectedOuterClothesColour () {

        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_clothes_outer++;

        if(character.Appearance.colour_clothes_outer > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_clothes_outer = 2;
        }

        outerClothesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_outer][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    public void RetractSelectedOuterClothesColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_clothes_outer--;

        // The lower bound is 2, matching the swap. With 10 rows, 2 steps to 1, which is below 2,
        // and wraps to 9.
        if (character.Appearance.colour_clothes_outer < 2) {
            character.Appearance.colour_clothes_outer = colourTable.arrayData.Length - 1;
        }

        outerClothesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_outer][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }
    /// <summary>
    /// Inner clothing works like outer clothing, using the clothing_inner tables, column 3 names
    /// and rows 1 to Length-1.
    /// </summary>
    public void SwapSelectedInnerClothes () {
        character.Appearance.clothing_inner++;

        if (character.genderNumber == 0) {
            SpreadsheetTable innerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_inner_male");
            if (character.Appearance.clothing_inner > innerClothesTable.arrayData.Length - 1) {
                character.Appearance.clothing_inner = 1;
            }
            innerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(innerClothesTable.arrayData[character.Appearance.clothing_inner][3]);
        } else {
            SpreadsheetTable innerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
            if (character.Appearance.clothing_inner > innerClothesTable.arrayData.Length - 1) {
                character.Appearance.clothing_inner = 1;
            }
            innerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(innerClothesTable.arrayData[character.Appearance.clothing_inner][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for inner clothing. Below 1 it wraps to the current gender's last row.
    /// </summary>
    public void RetractSelectedInnerClothes () {
        character.Appearance.clothing_inner--;

        if (character.genderNumber == 0) {
            SpreadsheetTable innerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_inner_male");
            if (character.Appearance.clothing_inner < 1) {
                character.Appearance.clothing_inner = innerClothesTable.arrayData.Length - 1;
            }
            innerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(innerClothesTable.arrayData[character.Appearance.clothing_inner][3]);
        } else {
            SpreadsheetTable innerClothesTable = SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
            if (character.Appearance.clothing_inner < 1) {
                character.Appearance.clothing_inner = innerClothesTable.arrayData.Length - 1;
            }
            innerClothesButton.GetComponentInParent<Text>().text = FirstCharToUpper(innerClothesTable.arrayData[character.Appearance.clothing_inner][3]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Inner clothes colour uses the same 2 to Length-1 range as outer clothes colour. Past the end
    /// it returns to 2, not 1.
    /// </summary>
    public void SwapSelectedInnerClothesColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_clothes_inner++;

        if (character.Appearance.colour_clothes_inner > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_clothes_inner = 2;
        }

        innerClothesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_inner][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step. Going below 2 wraps to the last colour row, so row 1 is skipped in this
    /// direction too.
    /// </summary>
    public void RetractSelectedInnerClothesColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_clothes_inner--;

        if (character.Appearance.colour_clothes_inner < 2) {
            character.Appearance.colour_clothes_inner = colourTable.arrayData.Length - 1;
        }

        innerClothesColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_clothes_inner][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Headwear wraps at fixed limits, 26 for genderNumber 0 and 39 otherwise, not at the table
    /// length. Each headwear table therefore needs rows up to that number. Every headwear change
    /// also resets colour_hair_accessory to 2, the start of the range the headwear colour buttons
    /// cycle, and rewrites the colour label to match.
    /// </summary>
    public void SwapSelectedHeadwear () {
        character.Appearance.accessories_hair++;

        if (character.genderNumber == 0) {
            if (character.Appearance.accessories_hair > 26) {
                character.Appearance.accessories_hair = 1;
            }
            SpreadsheetTable headwearTable = SpreadsheetDatabase.Instance.GetTable("accessories_hair_male");
            SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            headwearButton.GetComponentInParent<Text>().text = FirstCharToUpper(headwearTable.arrayData[character.Appearance.accessories_hair][3]);
            // The colour is reset before its label is written, so the headwear colour label always
            // shows row 2 right after a headwear change.
            character.Appearance.colour_hair_accessory = 2;
            headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);
        } else {
            if (character.Appearance.accessories_hair > 39) {
                character.Appearance.accessories_hair = 1;
            }
            SpreadsheetTable headwearTable = SpreadsheetDatabase.Instance.GetTable("accessories_hair_female");
            SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            headwearButton.GetComponentInParent<Text>().text = FirstCharToUpper(headwearTable.arrayData[character.Appearance.accessories_hair][3]);
            character.Appearance.colour_hair_accessory = 2;
            headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for headwear. Below 1 it wraps to the fixed 26 or 39, and the headwear colour
    /// is reset to 2 in the same way as in the swap.
    /// </summary>
    public void RetractSelectedHeadwear () {
        character.Appearance.accessories_hair--;

        if (character.genderNumber == 0) {
            if (character.Appearance.accessories_hair < 1) {
                character.Appearance.accessories_hair = 26;
            }
            SpreadsheetTable headwearTable = SpreadsheetDatabase.Instance.GetTable("accessories_hair_male");
            SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
            headwearButton.GetComponentInParent<Text>().text = FirstCharToUpper(headwearTable.arrayData[character.Appearance.accessories_hair][3]);
            character.Appearance.colour_hair_accessory = 2;
            headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);
        } else {
            if (character.Appearance.accessories_hair < 1) {
                character.Appearance.accessories_hair = 39;
            }
            SpreadsheetTable headwearTable = SpreadsheetDatabase.Instance.GetTable("accessories_hair_female");
            SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
            headwearButton.GetComponentInParent<Text>().text = FirstCharToUpper(headwearTable.arrayData[character.Appearance.accessories_hair][3]);
            character.Appearance.colour_hair_accessory = 2;
            headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Headwear colour cycles rows 2 to Length-1 of the gendered clothes colour table. It starts
    /// from the same value 2 that the headwear handlers reset it to.
    /// </summary>
    public void SwapSelectedHeadwearColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_hair_accessory++;

        if (character.Appearance.colour_hair_accessory > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_hair_accessory = 2;
        }

        headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step. With 10 rows, 2 steps to 1, which is below 2, and wraps to 9.
    /// </summary>
    public void RetractSelectedHeadwearColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_hair_accessory--;

        if (character.Appearance.colour_hair_accessory < 2) {
            character.Appearance.colour_hair_accessory = colourTable.arrayData.Length - 1;
        }

        headwearColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_hair_accessory][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Earrings wrap at fixed limits, 16 for genderNumber 0 and 17 otherwise. The label is built
    /// from the number itself, for example Male 3 or Female 12, rather than from a table column.
    /// Both sides of each inner if write the same label.
    /// </summary>
    public void SwapSelectedEarrings () {
        character.Appearance.earring++;

        if (character.genderNumber == 0) {
            SpreadsheetTable earringTable = SpreadsheetDatabase.Instance.GetTable("earrings_male");
            if (character.Appearance.earring > 16) {
                character.Appearance.earring = 1;
                earringButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.earring;
            } else {
                earringButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.earring;
            }
        } else {
            SpreadsheetTable earringTable = SpreadsheetDatabase.Instance.GetTable("earrings_female");
            if (character.Appearance.earring > 17) {
                character.Appearance.earring = 1;
                earringButton.GetComponentInParent<Text>().text = "Female " + character.Appearance.earring;
            } else {
                earringButton.GetComponentInParent<Text>().text = "Female " + character.Appearance.earring;
            }
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for earrings. Below 1 it wraps to 16 or 17 depending on genderNumber, and the
    /// label is again just the prefix plus the number.
    /// </summary>
    public void RetractSelectedEarrings () {
        character.Appearance.earring--;

        if (character.genderNumber == 0) {
            SpreadsheetTable earringTable = SpreadsheetDatabase.Instance.GetTable("earrings_male");
            if (character.Appearance.earring < 1) {
                character.Appearance.earring = 16;
                earringButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.earring;
            } else {
                earringButton.GetComponentInParent<Text>().text = "Male " + character.Appearance.earring;
            }
        } else {
            SpreadsheetTable earringTable = SpreadsheetDatabase.Instance.GetTable("earrings_female");
            if (character.Appearance.earring < 1) {
                character.Appearance.earring = 17;
                earringButton.GetComponentInParent<Text>().text = "Female " + character.Appearance.earring;
            } else {
                earringButton.GetComponentInParent<Text>().text = "Female " + character.Appearance.earring;
            }
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Earring colour uses the gendered clothes colour tables over rows 1 to Length-1.
    /// </summary>
    public void SwapSelectedEarringColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_earring++;

        if (character.Appearance.colour_earring > colourTable.arrayData.Length - 1) {
            character.Appearance.colour_earring = 1;
        }

        earringColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_earring][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step. Below 1 it wraps to the last row of the current colour table.
    /// </summary>
    public void RetractSelectedEarringColour () {
        SpreadsheetTable colourTable;

        if (character.genderNumber == 0) {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        } else {
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        }

        character.Appearance.colour_earring--;

        if (character.Appearance.colour_earring < 1) {
            character.Appearance.colour_earring = colourTable.arrayData.Length - 1;
        }

        earringColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(colourTable.arrayData[character.Appearance.colour_earring][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// selectedHobby1 is a field of this class that keeps its value between presses. It cycles rows
    /// 1 to Length-1 of the interests table, and its label is column 3 of the row.
    /// </summary>
    public void SwapSelectedHobby1()
    {
        SpreadsheetTable hobbyTable = SpreadsheetDatabase.Instance.GetTable("interests");
        selectedHobby1++;
        if (selectedHobby1 > hobbyTable.arrayData.Length - 1) {
            selectedHobby1 = 1;
        }

        hobby1Button.GetComponentInParent<Text>().text = FirstCharToUpper(hobbyTable.arrayData[selectedHobby1][3]);

        // The stored hobby is a key built from the row number, padded to two digits. 7 gives
        // #interestName07 and 12 gives #interestName12; from 100 up nothing is padded, so 100
        // gives #interestName100. Hobby 1 always writes slot 0 of Personality.hobbies.
        if (selectedHobby1 < 10) {
            character.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        } else {
            character.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }

        // The full refresh runs here as well, although only Personality.hobbies changed.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for hobby 1. Below 1 it wraps to the last interests row, and the key is rebuilt
    /// with the same padding rule.
    /// </summary>
    public void RetractSelectedHobby1()
    {
        SpreadsheetTable hobbyTable = SpreadsheetDatabase.Instance.GetTable("interests");
        selectedHobby1--;
        if (selectedHobby1 < 1) {
            selectedHobby1 = hobbyTable.arrayData.Length - 1;
        }

        hobby1Button.GetComponentInParent<Text>().text = FirstCharToUpper(hobbyTable.arrayData[selectedHobby1][3]);

        if (selectedHobby1 < 10) {
            character.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        } else {
            character.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Same as hobby 1, but driven by selectedHobby2 and writing slot 1. The two selections are
    /// independent, so both slots can hold the same row.
    /// </summary>
    public void SwapSelectedHobby2()
    {
        SpreadsheetTable hobbyTable = SpreadsheetDatabase.Instance.GetTable("interests");
        selectedHobby2++;
        if (selectedHobby2 > hobbyTable.arrayData.Length - 1) {
            selectedHobby2 = 1;
        }

        hobby2Button.GetComponentInParent<Text>().text = FirstCharToUpper(hobbyTable.arrayData[selectedHobby2][3]);

        if(selectedHobby2 < 10) {
            character.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        } else {
            character.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step for hobby 2. Below 1 it wraps to the last interests row before slot 1 is
    /// rewritten.
    /// </summary>
    public void RetractSelectedHobby2()
    {
        SpreadsheetTable hobbyTable = SpreadsheetDatabase.Instance.GetTable("interests");
        selectedHobby2--;
        if (selectedHobby2 < 1) {
            selectedHobby2 = hobbyTable.arrayData.Length - 1;
        }

         hobby2Button.GetComponentInParent<Text>().text = FirstCharToUpper(hobbyTable.arrayData[selectedHobby2][3]);

        if(selectedHobby2 < 10) {
            character.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        } else {
            character.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    #endregion
}
