/*
 * Reads the character's current appearance choices and hands the matching name from the
 * spreadsheet tables to CopyToClipboard. Every method follows the same path: pick a
 * SpreadsheetTable from SpreadsheetDatabase.Instance, take the character's appearance index for
 * that slot, and pass column 0 of that row. Most slots have one table per gender, chosen by
 * genderNumber, while facial hair and make-up each use one shared table.
 */
using UnityEngine;

public class CharacterBuildTestingCopy : MonoBehaviour
{
    /// <summary>
    /// Must reference visuals that already have a character assigned before any copy method runs,
    /// since every method reads characterVisuals.character with no null check.
    /// </summary>
    public CharacterVisuals characterVisuals;
    
    public void CopyHairstyle()
    {
        // The appearance value is used directly as the row number, so hairstyle 3 reads row 3,
        // column 0, of the chosen table.
        int index = characterVisuals.character.Appearance.hairstyle;
        SpreadsheetTable hairstyleTable = null;
        // genderNumber 0 selects the male table; any other value, not only 1, selects the female
        // one.
        if(characterVisuals.character.genderNumber == 0)
        {
            hairstyleTable = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
        }
        else
        {
            hairstyleTable = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
        }
        CopyToClipboard(hairstyleTable.arrayData[index][0]);
    }

    public void CopyFacialHair()
    {
        // Facial hair has one table for both genders, so no genderNumber check is made here.
        SpreadsheetTable facialHairTable = SpreadsheetDatabase.Instance.GetTable("facial_hair");
        int index = characterVisuals.character.Appearance.facial_hair;
        CopyToClipboard(facialHairTable.arrayData[index][0]);
    }

    public void CopyMakeUp()
    {
        SpreadsheetTable makeUpTable = SpreadsheetDatabase.Instance.GetTable("make_up");
        int index = characterVisuals.character.Appearance.make_up;
        CopyToClipboard(makeUpTable.arrayData[index][0]);
    }

    public void CopyInnerClothing()
    {
        // Starts null but one of the two branches below always replaces it, so the lookup never
        // sees the initial null.
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("clothing_inner_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
        }
        int index = characterVisuals.character.Appearance.clothing_inner;
        CopyToClipboard(table.arrayData[index][0]);
    }

    public void CopyOuterClothing()
    {
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("clothing_outer_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
        }
        int index = characterVisuals.character.Appearance.clothing_outer;
        CopyToClipboard(table.arrayData[index][0]);
    }

    public void CopyClothingAccessory()
    {
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("accessories_body_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("accessories_body_female");
        }
        int index = characterVisuals.character.Appearance.accessories_body;
        CopyToClipboard(table.arrayData[index][0]);
    }

    public void CopyHairAccessory()
    {
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("accessories_hair_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("accessories_hair_female");
        }
        int index = characterVisuals.character.Appearance.accessories_hair;
        CopyToClipboard(table.arrayData[index][0]);
    }

    public void CopyGlasses()
    {
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("glasses_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("glasses_female");
        }
        int index = characterVisuals.character.Appearance.glasses;
        CopyToClipboard(table.arrayData[index][0]);
    }

    /// <summary>
    /// Earrings follow the same gendered pattern as the other accessories: the row is
    /// Appearance.earring in the male or female earring table.
    /// </summary>
    public void CopyEarring()
    {
        SpreadsheetTable table = null;
        if (characterVisuals.character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("earrings_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("earrings_female");
        }
        int index = characterVisuals.character.Appearance.earring;
        CopyToClipboard(table.arrayData[index][0]);
    }

    private void CopyToClipboard(string str)
    {
    }

}
