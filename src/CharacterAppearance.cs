using UnityEngine;

/// <summary>
/// One look of a character: every number is a row index into that asset's table (row 0 is the
/// header, so 1 is the first asset). The asset numbers taken by GetSpreadsheetTableForCharacterAssets
/// and RandomiseCharacterAssets are those of AssetCategory and the nested enums below.
/// </summary>
public class CharacterAppearance
{
    /// <summary>
    /// Asset numbers as the salon screens name them.
    /// </summary>
    public enum CharacterAssets
    {
        Hairstyle = 9,
        FacialHair = 10,
        MakeUp = 11,
        ClothingInner = 12,
        ClothingOuter = 13,
        AccessoriesBody = 14,
        AccessoriesHair = 15,
        Glasses = 16,
        Earring = 17,
        ColourClothesOuter = 18,
        ColourClothesInner = 19,
        ColourClothesAccessory = 20,
        ColourHairAccessory = 21,
        ColourGlasses = 22,
        ColourEarring = 23
    }

    /// <summary>
    /// Asset numbers of the items a character definition file can choose.
    /// </summary>
    public enum CharacterAssetType
    {
        Hair = 9,
        FacialHair = 10,
        MakeUp = 11,
        WearInner = 12,
        WearOuter = 13,
        BodyAccessory = 14,
        HairAccessory = 15,
        Glasses = 16,
        Earring = 17
    }

    /// <summary>
    /// Asset numbers of the colours that go with CharacterAssetType; None has no table.
    /// </summary>
    public enum CharacterColorAssetType
    {
        None = -1,
        Hair = 8,
        WearOuter = 18,
        WearInner = 19,
        BodyAccessory = 20,
        HairAccessory = 21,
        Glasses = 22,
        Earring = 23
    }

    // Asset number 1 is the eyebrows table, which the eyes screen rerolls with the eyes.
    private const int eyebrowsAsset = 1;

    public int colour_skin = 1;
    public int colour_eyes = 1;
    public int colour_hair = 1;

    public int face = 1;
    public int body = 1;
    public int nose = 1;
    public int mouth = 1;
    public int eyes = 1;
    public int eyebrows = 1;

    public int hairstyle = 1;
    public int facial_hair = 1;
    public int make_up = 1;

    public int clothing_inner = 1;
    public int clothing_outer = 1;
    // -1 means no accessory at all (the mannequin); 1 is the table's "none" row.
    public int accessories_body = 1;
    public int accessories_hair = 1;
    public int glasses = 1;
    public int earring = 1;

    public int colour_clothes_inner = 1;
    public int colour_clothes_outer = 1;
    public int colour_clothes_accessory = 1;
    public int colour_hair_accessory = 1;
    public int colour_glasses = 1;
    public int colour_earring = 1;

    public AppearanceStyle lastChangedAppearanceStyle = AppearanceStyle.None;

    /// <summary>
    /// The table of one asset number. Hair, clothes and their colours, accessories, glasses and
    /// earrings have a table for each gender; the face parts, skin, eyes, facial hair and make-up
    /// share one. Returns null for a number that has no table.
    /// </summary>
    public static SpreadsheetTable GetSpreadsheetTableForCharacterAssets(int asset, Character character)
    {
        string genderSuffix = (character.genderNumber == (int)Gender.Female) ? "_female" : "_male";
        string tableName = null;

        switch (asset)
        {
            case AssetCategory.EyeColor:
                tableName = "colour_eyes";
                break;
            case eyebrowsAsset:
                tableName = "eyebrows";
                break;
            case AssetCategory.SkinColour:
                tableName = "colour_skin";
                break;
            case AssetCategory.Face:
                tableName = "faces";
                break;
            case AssetCategory.Body:
                tableName = "bodies";
                break;
            case AssetCategory.Nose:
                tableName = "noses";
                break;
            case AssetCategory.Mouth:
                tableName = "mouths";
                break;
            case AssetCategory.Eyes:
                tableName = "eyes";
                break;
            case AssetCategory.HairColor:
                tableName = "colour_hair" + genderSuffix;
                break;
            case AssetCategory.Hairstyle:
                tableName = "hairstyles" + genderSuffix;
                break;
            case AssetCategory.FacialHair:
                tableName = "facial_hair";
                break;
            case AssetCategory.Makeup:
                tableName = "make_up";
                break;
            case AssetCategory.ClothingInner:
                tableName = "clothing_inner" + genderSuffix;
                break;
            case AssetCategory.ClothingOuter:
                tableName = "clothing_outer" + genderSuffix;
                break;
            case AssetCategory.AccessoryBody:
                tableName = "accessories_body" + genderSuffix;
                break;
            case AssetCategory.AccessoryHair:
                tableName = "accessories_hair" + genderSuffix;
                break;
            case AssetCategory.Glasses:
                tableName = "glasses" + genderSuffix;
                break;
            case AssetCategory.Earring:
                tableName = "earrings" + genderSuffix;
                break;
            case (int)CharacterAssets.ColourClothesOuter:
            case (int)CharacterAssets.ColourClothesInner:
            case (int)CharacterAssets.ColourClothesAccessory:
            case (int)CharacterAssets.ColourHairAccessory:
            case (int)CharacterAssets.ColourGlasses:
            case (int)CharacterAssets.ColourEarring:
                // Clothes, accessories, glasses and earrings all take their colours from the
                // clothes colour table.
                tableName = "colour_clothes" + genderSuffix;
                break;
            case AssetCategory.LipsColour:
                tableName = "colour_lips";
                break;
        }

        if (tableName == null)
        {
            Debug.LogError("No table for character asset " + asset);
            return null;
        }

        return SpreadsheetDatabase.Instance.GetTable(tableName);
    }

    /// <summary>
    /// A row of the table drawn by lot: each row has as many tickets as its probability for the
    /// character's outer type. With no tickets at all any row is drawn.
    /// </summary>
    public static int RandomStereotypePreference(SpreadsheetTable table, Character character)
    {
        CharacterAssetProbabilityReader reader = new CharacterAssetProbabilityReader(table);
        BetterList<int> tickets = new BetterList<int>();

        for (int i = 1; i < table.arrayData.Length; i++)
        {
            int probability = reader.GetProbability(i, character.outerTypeNumber);
            for (int j = 0; j < probability; j++)
            {
                tickets.Add(i);
            }
        }

        if (tickets.size == 0)
        {
            // Range with ints excludes the maximum, so this is 1..Length-1 (1 for an empty table).
            return Random.Range(1, Mathf.Max(table.arrayData.Length, 2));
        }

        return tickets[Random.Range(0, tickets.size)];
    }

    /// <summary>
    /// Turns an "r/g/b" or "r/g/b/a" cell (0-255 each) into a colour.
    /// </summary>
    public static Color StringToColor(string colourString)
    {
        string[] parts = colourString.Split('/');
        if (parts.Length > 3)
        {
            return ToolBox.MakeColorRGBA(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
        }

        return ToolBox.MakeColorRGB(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
    }

    /// <summary>
    /// Draws a new asset for one asset number with the character's outer type, stores it in its
    /// slot and returns it. Men wear no make-up and women no facial hair (row 1), and a hair
    /// accessory that the hairstyle's "accessories" list does not name falls back to row 1.
    /// </summary>
    public int RandomiseCharacterAssets(int asset, Character character)
    {
        SpreadsheetTable table = GetSpreadsheetTableForCharacterAssets(asset, character);
        int value = RandomStereotypePreference(table, character);

        if (asset == AssetCategory.FacialHair && character.genderNumber != (int)Gender.Male)
        {
            value = 1;
        }
        else if (asset == AssetCategory.Makeup && character.genderNumber == (int)Gender.Male)
        {
            value = 1;
        }
        else if (asset == AssetCategory.AccessoryHair && !HairAccessoryFitsHairstyle(value, character))
        {
            value = 1;
        }

        SetAsset(asset, value);
        return value;
    }

    /// <summary>
    /// A new hairstyle of the asked length (the hairstyle table's column 5, "short" or "long"),
    /// drawn by the outer type's probabilities.
    /// </summary>
    public void RandomizeCharacterHairLength(Character character, bool shortHair)
    {
        SpreadsheetTable table = GetSpreadsheetTableForCharacterAssets(AssetCategory.Hairstyle, character);
        CharacterAssetProbabilityReader reader = new CharacterAssetProbabilityReader(table);
        string length = shortHair ? "short" : "long";

        BetterList<int> tickets = new BetterList<int>();
        BetterList<int> sameLength = new BetterList<int>();
        for (int i = 1; i < table.arrayData.Length; i++)
        {
            if (ToolBox.StringCompare(table.arrayData[i][5], length))
            {
                sameLength.Add(i);
                int probability = reader.GetProbability(i, character.outerTypeNumber);
                for (int j = 0; j < probability; j++)
                {
                    tickets.Add(i);
                }
            }
        }

        if (tickets.size > 0)
        {
            hairstyle = tickets[Random.Range(0, tickets.size)];
        }
        else if (sameLength.size > 0)
        {
            hairstyle = sameLength[Random.Range(0, sameLength.size)];
        }

        if (!HairAccessoryFitsHairstyle(accessories_hair, character))
        {
            accessories_hair = 1;
        }
    }

    /// <summary>
    /// A whole new look for the character's gender and outer type. The hairstyle is drawn before
    /// the hair accessory, which must fit it.
    /// </summary>
    public void MakeRandomAppearance(Character character)
    {
        RandomiseCharacterAssets(AssetCategory.SkinColour, character);
        RandomiseCharacterAssets(AssetCategory.Face, character);
        RandomiseCharacterAssets(AssetCategory.Body, character);
        RandomiseCharacterAssets(AssetCategory.Nose, character);
        RandomiseCharacterAssets(AssetCategory.Mouth, character);
        RandomiseCharacterAssets(AssetCategory.Eyes, character);
        RandomiseCharacterAssets(eyebrowsAsset, character);
        RandomiseCharacterAssets(AssetCategory.EyeColor, character);

        RandomiseCharacterAssets(AssetCategory.HairColor, character);
        RandomiseCharacterAssets(AssetCategory.Hairstyle, character);
        RandomiseCharacterAssets(AssetCategory.FacialHair, character);
        RandomiseCharacterAssets(AssetCategory.Makeup, character);

        RandomiseCharacterAssets(AssetCategory.ClothingInner, character);
        RandomiseCharacterAssets(AssetCategory.ClothingOuter, character);
        RandomiseCharacterAssets(AssetCategory.AccessoryBody, character);
        RandomiseCharacterAssets(AssetCategory.AccessoryHair, character);
        RandomiseCharacterAssets(AssetCategory.Glasses, character);
        RandomiseCharacterAssets(AssetCategory.Earring, character);

        RandomiseCharacterAssets((int)CharacterAssets.ColourClothesInner, character);
        RandomiseCharacterAssets((int)CharacterAssets.ColourClothesOuter, character);
        RandomiseCharacterAssets((int)CharacterAssets.ColourClothesAccessory, character);
        RandomiseCharacterAssets((int)CharacterAssets.ColourHairAccessory, character);
        RandomiseCharacterAssets((int)CharacterAssets.ColourGlasses, character);
        RandomiseCharacterAssets((int)CharacterAssets.ColourEarring, character);
    }

    // The mannequin wears the "none" rows (1) and no accessories (-1).
    public void MakeMannequinHairstyle()
    {
        hairstyle = 1;
        accessories_hair = -1;
    }

    public void MakeMannequinFacial()
    {
        facial_hair = 1;
        make_up = 1;
    }

    public void MakeMannequinClothing()
    {
        clothing_inner = 1;
        clothing_outer = 1;
        accessories_body = -1;
        glasses = 1;
        earring = 1;
    }

    public bool HairColourMatch(CharacterAppearance other)
    {
        return colour_hair == other.colour_hair;
    }

    public bool HairMatch(CharacterAppearance other, bool includeHairColour)
    {
        return hairstyle == other.hairstyle
            && (!includeHairColour || HairColourMatch(other));
    }

    public bool FacialMatch(CharacterAppearance other)
    {
        return facial_hair == other.facial_hair
            && make_up == other.make_up;
    }

    /// <summary>
    /// The outfit as the salon sells it: clothes, accessories, glasses, earrings and their colours.
    /// </summary>
    public bool ClothesMatch(CharacterAppearance other)
    {
        return clothing_inner == other.clothing_inner
            && clothing_outer == other.clothing_outer
            && accessories_body == other.accessories_body
            && accessories_hair == other.accessories_hair
            && glasses == other.glasses
            && earring == other.earring
            && colour_clothes_inner == other.colour_clothes_inner
            && colour_clothes_outer == other.colour_clothes_outer
            && colour_clothes_accessory == other.colour_clothes_accessory
            && colour_hair_accessory == other.colour_hair_accessory
            && colour_glasses == other.colour_glasses
            && colour_earring == other.colour_earring;
    }

    /// <summary>
    /// Everything the salon can change: hair and its colour, facial style and outfit.
    /// </summary>
    public bool Match(CharacterAppearance other)
    {
        return HairMatch(other, true)
            && FacialMatch(other)
            && ClothesMatch(other);
    }

    /// <summary>
    /// Values of 1 or less (none) always fit; otherwise the accessory's key must be in the
    /// hairstyle's "/"-separated "accessories" column, as character definitions require.
    /// </summary>
    private bool HairAccessoryFitsHairstyle(int accessory, Character character)
    {
        if (accessory <= 1)
        {
            return true;
        }

        SpreadsheetTable hairTable = GetSpreadsheetTableForCharacterAssets(AssetCategory.Hairstyle, character);
        SpreadsheetTableRow row = hairTable.GetRowByIndex(hairstyle);
        string accessoriesList = row.GetValueFromColumn("accessories");
        SpreadsheetTable accessoryTable = GetSpreadsheetTableForCharacterAssets(AssetCategory.AccessoryHair, character);
        string accessoryKey = accessoryTable.GetRowByIndex(accessory).GetValueFromColumnIndex(0);

        return ToolBox.DelimitedStringContains(accessoriesList, "/", accessoryKey);
    }

    private void SetAsset(int asset, int value)
    {
        switch (asset)
        {
            case AssetCategory.EyeColor: colour_eyes = value; break;
            case eyebrowsAsset: eyebrows = value; break;
            case AssetCategory.SkinColour: colour_skin = value; break;
            case AssetCategory.Face: face = value; break;
            case AssetCategory.Body: body = value; break;
            case AssetCategory.Nose: nose = value; break;
            case AssetCategory.Mouth: mouth = value; break;
            case AssetCategory.Eyes: eyes = value; break;
            case AssetCategory.HairColor: colour_hair = value; break;
            case AssetCategory.Hairstyle: hairstyle = value; break;
            case AssetCategory.FacialHair: facial_hair = value; break;
            case AssetCategory.Makeup: make_up = value; break;
            case AssetCategory.ClothingInner: clothing_inner = value; break;
            case AssetCategory.ClothingOuter: clothing_outer = value; break;
            case AssetCategory.AccessoryBody: accessories_body = value; break;
            case AssetCategory.AccessoryHair: accessories_hair = value; break;
            case AssetCategory.Glasses: glasses = value; break;
            case AssetCategory.Earring: earring = value; break;
            case (int)CharacterAssets.ColourClothesOuter: colour_clothes_outer = value; break;
            case (int)CharacterAssets.ColourClothesInner: colour_clothes_inner = value; break;
            case (int)CharacterAssets.ColourClothesAccessory: colour_clothes_accessory = value; break;
            case (int)CharacterAssets.ColourHairAccessory: colour_hair_accessory = value; break;
            case (int)CharacterAssets.ColourGlasses: colour_glasses = value; break;
            case (int)CharacterAssets.ColourEarring: colour_earring = value; break;
        }
    }
}
