/*
 * Creates a random character from a FullSerializer definition, then overrides parts of its
 * appearance. The definition is keyed by gender. The chosen gender's entry can limit the outer
 * stereotype and, for each asset slot, list the asset keys and colour keys to choose from. Each
 * choice is looked up as a row in that slot's spreadsheet table, and a slot missing from the
 * definition keeps whatever NewSpecificCharacter produced. Clothing is handled before accessories,
 * and hairstyle before the hair accessory, because the later steps depend on the earlier results.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;

public static class CharacterDefinitionHelper
{
    /// <summary>
    /// With both "male" and "female" keys the gender is a coin flip, with only "female" it is 1,
    /// and otherwise it is 0. At least one key must exist, or the "male" lookup fails.
    /// </summary>
    public static void RandomCharacterFromData(fsData rootData, ref Character character, bool generateSimpleCharacter)
    {
        bool hasMale = rootData.AsDictionary.ContainsKey("male");
        bool hasFemale = rootData.AsDictionary.ContainsKey("female");

        int gender = 0;

        if (hasMale && hasFemale)
        {
            gender = ToolBox.RandomBool() ? 0 : 1;
        }
        else if (hasFemale)
        {
            gender = 1;
        }

        bool isMale = gender == 0;

        fsData genderData = gender == 0 ? rootData.AsDictionary["male"] : rootData.AsDictionary["female"];

        int outerStereotype = 0;
        // Each "types" string is mapped with StringToStereoType and one is picked at random;
        // without the key, any value from 0 to 9 is used.
        if (genderData.AsDictionary.ContainsKey("types"))
        {
            BetterList<StereoType> typesOptions = new BetterList<StereoType>();
            fsData typesData = genderData.AsDictionary["types"];
            for (int i = 0; i < typesData.AsList.Count; ++i)
            {
                string typeString = typesData.AsList[i].AsString;
                typesOptions.Add(StringToStereoType(typeString));
            }
            int randomIndex = UnityEngine.Random.Range(0, typesOptions.Count);
            outerStereotype = (int) typesOptions[randomIndex];
        }
        else
        {
            outerStereotype = UnityEngine.Random.Range(0, 10);
        }

        // Creates the base character with inner stereotype 0, sexuality 0 and success level 3; the
        // steps below then override parts of its appearance.
        character.NewSpecificCharacter(gender, outerStereotype, 0, 0, 3, generateSimpleCharacter);

        // Inner wear and outer wear determine what other wear types will be used, so they are handled first.
        bool updateOtherClothesForOutfit = false;

        int newClothingInner = -1;
        int newClothingInnerColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "clothing_inner",
                                       character,
                                       (int)CharacterAppearance.CharacterAssetType.WearInner,
                                       (int) CharacterAppearance.CharacterColorAssetType.WearInner,
                                       out newClothingInner,
                                       out newClothingInnerColor);

        // A value of -1 means the slot was not in the definition, so the current asset is kept.
        // Any other value, including 0 from a failed lookup, replaces it.
        if (newClothingInner > -1)
        {
            character.Appearance.clothing_inner = newClothingInner;
            updateOtherClothesForOutfit = true;
        }

        if (newClothingInnerColor > -1)
            character.Appearance.colour_clothes_inner = newClothingInnerColor;

        int newClothingOuter = -1;
        int newClothingOuterColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "clothing_outer",
                                       character,
                                       (int)CharacterAppearance.CharacterAssetType.WearOuter,
                                       (int) CharacterAppearance.CharacterColorAssetType.WearOuter,
                                       out newClothingOuter,
                                       out newClothingOuterColor);

        if (newClothingOuter > -1)
        {
            character.Appearance.clothing_outer = newClothingOuter;
            updateOtherClothesForOutfit = true;
        }

        if (newClothingOuterColor > -1)
            character.Appearance.colour_clothes_outer = newClothingOuterColor;

        // When either wear layer changed, the body accessory is re-rolled to suit the new outfit
        // before the definition can override it.
        if (updateOtherClothesForOutfit)
        {
            character.Appearance.RandomiseCharacterAssets(((int)CharacterAppearance.CharacterAssetType.BodyAccessory), character);
        }

        int newBodyAccessory = -1;
        int newBodyAccessoryColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "clothing_accessory",
                                       character,
                                       (int) CharacterAppearance.CharacterAssetType.BodyAccessory,
                                       (int) CharacterAppearance.CharacterColorAssetType.BodyAccessory,
                                       out newBodyAccessory,
                                       out newBodyAccessoryColor);

        if (newBodyAccessory > -1)
            character.Appearance.accessories_body = newBodyAccessory;

        if (newBodyAccessoryColor > -1)
            character.Appearance.colour_clothes_accessory = newBodyAccessoryColor;

        int newGlasses = -1;
        int newGlassesColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "glasses",
                                       character,
                                       (int) CharacterAppearance.CharacterAssetType.Glasses,
                                       (int) CharacterAppearance.CharacterColorAssetType.Glasses,
                                       out newGlasses,
                                       out newGlassesColor);

        if (newGlasses > -1)
            character.Appearance.glasses = newGlasses;

        if (newGlassesColor > -1)
            character.Appearance.colour_glasses = newGlassesColor;

        int newEarrings = -1;
        int newEarringsColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "earrings",
                                       character,
                                       (int) CharacterAppearance.CharacterAssetType.Earring,
                                       (int) CharacterAppearance.CharacterColorAssetType.Earring,
                                       out newEarrings,
                                       out newEarringsColor);

        if (newEarrings > -1)
            character.Appearance.earring = newEarrings;

        if (newEarringsColor > -1)
            character.Appearance.colour_earring = newEarringsColor;

        int newHair = -1;
        int newHairColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "hairstyle",
                                       character,
                                       (int) CharacterAppearance.CharacterAssetType.Hair,
                                       (int) CharacterAppearance.CharacterColorAssetType.Hair,
                                       out newHair,
                                       out newHairColor);

        if (newHair > -1)
            character.Appearance.hairstyle = newHair;

        if (newHairColor > -1)
            character.Appearance.colour_hair = newHairColor;

        int newHairAccessory = -1;
        int newHairAccessoryColor = -1;
        GetNewRandomAssetForDefinition(genderData,
                                       "hair_accessory",
                                       character,
                                       (int) CharacterAppearance.CharacterAssetType.HairAccessory,
                                       (int) CharacterAppearance.CharacterColorAssetType.HairAccessory,
                                       out newHairAccessory,
                                       out newHairAccessoryColor);

        // The accessory is kept only if its index is above 1 and its key, the first column of its
        // row, appears in the hairstyle row's "accessories" list split on "/". For example, a list
        // "a/b" keeps an accessory keyed "b". Otherwise it is set to 1 and the chosen colour is
        // dropped. This reads the final hairstyle, so it must stay after the hairstyle step.
        if (newHairAccessory > -1)
        {
            character.Appearance.accessories_hair = newHairAccessory;
            bool stillGoodAccessory = false;
            if (character.Appearance.accessories_hair > 1)
            {
                SpreadsheetTable hairTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssetType.Hair, character);
                SpreadsheetTableRow row = hairTable.GetRowByIndex(character.Appearance.hairstyle);
                string accessoriesList = row.GetValueFromColumn("accessories");
                SpreadsheetTable accessoryTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssetType.HairAccessory, character);
                row = accessoryTable.GetRowByIndex(character.Appearance.accessories_hair);
                string currentAccessory = row.GetValueFromColumnIndex(0);
                stillGoodAccessory = ToolBox.DelimitedStringContains(accessoriesList, "/", currentAccessory);
            }

            if (stillGoodAccessory)
            {
                if (newHairAccessoryColor > -1)
                    character.Appearance.colour_hair_accessory = newHairAccessoryColor;
            }
            else
            {
                character.Appearance.accessories_hair = 1;
            }
        }

        // The male branch sets facial hair and the female branch make-up. Neither slot has a
        // colour type, and the colour result is not used.
        if (isMale)
        {
            int newFacialHair = -1;
            int newFacialHairColor = -1;
            GetNewRandomAssetForDefinition(genderData,
                                           "facial_hair",
                                           character,
                                           (int) CharacterAppearance.CharacterAssetType.FacialHair,
                                           (int) CharacterAppearance.CharacterColorAssetType.None, // No colour type for this
                                           out newFacialHair,
                                           out newFacialHairColor);

            if (newFacialHair > -1)
                character.Appearance.facial_hair = newFacialHair;
        }
        else
        {
            int newMakeUp = -1;
            int newMakeUpColor = -1;
            GetNewRandomAssetForDefinition(genderData,
                                           "make_up",
                                           character,
                                           (int) CharacterAppearance.CharacterAssetType.MakeUp,
                                           (int) CharacterAppearance.CharacterColorAssetType.None, // No colour type for this
                                           out newMakeUp,
                                           out newMakeUpColor);

            if (newMakeUp > -1)
                character.Appearance.make_up = newMakeUp;
        }
    }

    /// <summary>
    /// Returns -1 for both outputs when the definition lacks the slot. Otherwise the slot must have
    /// a "choices" list, from which one key is drawn and turned into a row index. "colors" is
    /// optional, and the colour output is -1 when it is absent.
    /// </summary>
    private static void GetNewRandomAssetForDefinition(fsData genderData,
                                                       string definitionName,
                                                       Character character,
                                                       int appearanceAssetNumber,
                                                       int appearanceColorAssetNumber,
                                                       out int newAppearance,
                                                       out int newAppearanceColor)
    {
        if (genderData.AsDictionary.ContainsKey(definitionName))
        {
            fsData definition = genderData.AsDictionary[definitionName];

            fsData choicesData = definition.AsDictionary["choices"];
            SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(appearanceAssetNumber, character);
            newAppearance = GetRandomAssetFromList(table, choicesData.AsList);
            if (definition.AsDictionary.ContainsKey("colors"))
            {
                fsData colorsData = definition.AsDictionary["colors"];
                SpreadsheetTable colorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(appearanceColorAssetNumber, character);
                newAppearanceColor = GetRandomAssetColourFromList(colorTable, colorsData.AsList);
            }
            else
            {
                newAppearanceColor = -1;
            }
        }
        else
        {
            newAppearance = -1;
            newAppearanceColor = -1;
        }
    }

    /// <summary>
    /// Draws one key uniformly. The list must not be empty, since Range(0, 0) gives 0 and indexing
    /// an empty list throws. An unknown key is logged and returns 0, which callers treat as a real
    /// choice.
    /// </summary>
    private static int GetRandomAssetFromList(SpreadsheetTable table, List<fsData> assetOptions)
    {
        int index = UnityEngine.Random.Range(0, assetOptions.Count);
        string val = assetOptions[index].AsString;
        int getColumn = table.GetRowIndexByKey(val);

        if (getColumn > -1)
            return getColumn;

        Debug.Log("Failed to get asset " + val + " from table " + table.name);
        return 0;
    }

    /// <summary>
    /// Does the same lookup for colour keys, also returning 0 for a key missing from the colour
    /// table.
    /// </summary>
    private static int GetRandomAssetColourFromList(SpreadsheetTable table, List<fsData> colorOptions)
    {
        int index = UnityEngine.Random.Range(0, colorOptions.Count);
        string val = colorOptions[index].AsString;

        int getColumn = table.GetRowIndexByKey(val);

        if (getColumn > -1)
            return getColumn;

        Debug.Log("Failed to get asset " + val + " from table " + table.name);
        return 0;
    }

    /// <summary>
    /// Matches the nine named stereotypes through ToolBox.StringCompare; every other string,
    /// including a misspelt name, becomes Hipster.
    /// </summary>
    private static StereoType StringToStereoType(string str)
    {
        if (ToolBox.StringCompare(str, "edgy"))
        {
            return StereoType.Edgy;
        }
        if (ToolBox.StringCompare(str, "vintage"))
        {
            return StereoType.Vintage;
        }
        if (ToolBox.StringCompare(str, "hippy"))
        {
            return StereoType.Hippy;
        }
        if (ToolBox.StringCompare(str, "chic"))
        {
            return StereoType.Chic;
        }
        if (ToolBox.StringCompare(str, "arty"))
        {
            return StereoType.Arty;
        }
        if (ToolBox.StringCompare(str, "practical"))
        {
            return StereoType.Practical;
        }
        if (ToolBox.StringCompare(str, "sporty"))
        {
            return StereoType.Sporty;
        }
        if (ToolBox.StringCompare(str, "glam"))
        {
            return StereoType.Glam;
        }
        if (ToolBox.StringCompare(str, "geeky"))
        {
            return StereoType.Geeky;
        }

        return StereoType.Hipster;
    }
}
