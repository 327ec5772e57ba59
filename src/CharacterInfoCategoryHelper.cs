/*
 * Decides which facts about a character a relationship tracks, and maps those facts to keys and
 * opinion types. Categories are grouped into five tiers. UpdateCategoriesForRelationshipLevel
 * turns a relationship's type and level into a tier count and adds every tier up to that count
 * into relationship.categoryTracking, through AddCategoryArrayToTracking and
 * AddCategoryToTracking. Adding only creates entries that are missing, so repeated calls add
 * nothing new and never change an existing entry's revealed flag. GetCategoryForKey and
 * GetAssociatedKeyForCategory convert in opposite directions between a category and the
 * character's hobby, guilty pleasure, habit or occupation key.
 */
using UnityEngine;

public static class CharacterInfoCategoryHelper
{
    /// <summary>
    /// Tier 0 is tracked from the start and is added as revealed by both SetupBasicCategories and
    /// UpdateCategoriesForRelationshipLevel.
    /// </summary>
    public static readonly CharacterInfoCategory[] categories0 = new CharacterInfoCategory[] { CharacterInfoCategory.EyeColour, CharacterInfoCategory.HairColour, CharacterInfoCategory.Occupation, CharacterInfoCategory.Hairstyle, CharacterInfoCategory.Clothes, CharacterInfoCategory.Facial };
    /// <summary>
    /// Tier 1 is added as revealed for partners and hidden for friends.
    /// </summary>
    public static readonly CharacterInfoCategory[] categories1 = new CharacterInfoCategory[] { CharacterInfoCategory.Interest1, CharacterInfoCategory.Interest2, CharacterInfoCategory.Interest3,  CharacterInfoCategory.GoodHabit };
    /// <summary>
    /// Tier 2 holds the five personality axes plus Horoscope, and is added hidden.
    /// </summary>
    public static readonly CharacterInfoCategory[] categories2 = new CharacterInfoCategory[] { CharacterInfoCategory.PersonalityActiveRelaxed, CharacterInfoCategory.PersonalityExtrovertIntrovert, CharacterInfoCategory.PersonalityMethodicalCarefree, CharacterInfoCategory.PersonalityRomanticSpicy, CharacterInfoCategory.PersonalityTraditionalExperimental, CharacterInfoCategory.Horoscope };
    /// <summary>
    /// Tier 4 is declared before tier 3. The numeric suffix, not the declaration order, is the tier
    /// that UpdateCategoriesForRelationshipLevel checks, and both tiers are added hidden.
    /// </summary>
    public static readonly CharacterInfoCategory[] categories4 = new CharacterInfoCategory[] { CharacterInfoCategory.GuiltyPleasure1, CharacterInfoCategory.GuiltyPleasure2, CharacterInfoCategory.GuiltyPleasure3 };
    public static readonly CharacterInfoCategory[] categories3 = new CharacterInfoCategory[] { CharacterInfoCategory.BadHabit };

    public static bool IsPersonalityCategory(CharacterInfoCategory category)
    {
        // Relies on the declaration order of CharacterInfoCategory: it accepts whatever lies
        // between PersonalityActiveRelaxed and PersonalityRomanticSpicy inclusive, so reordering
        // the enum changes the answer. RevealInformation repeats the same range test.
        return (category >= CharacterInfoCategory.PersonalityActiveRelaxed && category <= CharacterInfoCategory.PersonalityRomanticSpicy);
    }

    /// <summary>
    /// Searches the character's slots in a fixed order: hobbies 0 to 2, then guilty pleasures 0 to
    /// 2, then the occupation key. The first match wins, so a key held in two slots maps to the
    /// earlier one. Habits are never matched. A null or empty key, or no match, gives None. Assumes
    /// both arrays have at least three entries, as CharacterPersonality allocates.
    /// </summary>
    public static CharacterInfoCategory GetCategoryForKey(Character character, string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            if (ToolBox.StringCompare(character.Personality.hobbies[0], key))
            {
                return CharacterInfoCategory.Interest1;
            }
            else if (ToolBox.StringCompare(character.Personality.hobbies[1], key))
            {
                return CharacterInfoCategory.Interest2;
            }
            else if (ToolBox.StringCompare(character.Personality.hobbies[2], key))
            {
                return CharacterInfoCategory.Interest3;
            }
            else if (ToolBox.StringCompare(character.Personality.guiltyPleasures[0], key))
            {
                return CharacterInfoCategory.GuiltyPleasure1;
            }
            else if (ToolBox.StringCompare(character.Personality.guiltyPleasures[1], key))
            {
                return CharacterInfoCategory.GuiltyPleasure2;
            }
            else if (ToolBox.StringCompare(character.Personality.guiltyPleasures[2], key))
            {
                return CharacterInfoCategory.GuiltyPleasure3;
            }
            else if (ToolBox.StringCompare(character.Occupation.occupationKey, key))
            {
                return CharacterInfoCategory.Occupation;
            }
        }
        return CharacterInfoCategory.None;
    }

    public static void SetupBasicCategories(CharacterRelationship relationship)
    {
        AddCategoryArrayToTracking(relationship, categories0, true);
    }

    public static void UpdateCategoriesForRelationshipLevel(CharacterRelationship relationship)
    {
        // The tier stays 0 for any relationship type other than Friend or Partner, which still
        // adds the basic categories.
        int categoryLevel = 0;
        if (relationship.relationshipType == CharacterRelationshipType.Friend)
        {
            // For friends, level 0 or below gives tier 1, level 1 gives 2, level 2 gives 3 and
            // level 3 gives 4.
            if (relationship.level <= 0)
            {
                categoryLevel = 1;
            }else if (relationship.level == 1)
            {
                categoryLevel = 2;
            }
            else if (relationship.level == 2)
            {
                categoryLevel = 3;
            }
            else if (relationship.level == 3)
            {
                categoryLevel = 4;
            }
        }
        else if (relationship.relationshipType == CharacterRelationshipType.Partner)
        {
            // Partners start one tier higher: level 0 gives 2, level 1 gives 3, and every other
            // level, negatives included, gives 4. For example, a partner at level 1 gets tiers 3,
            // 2, 1 and 0.
            if(relationship.level == 0)
            {
                categoryLevel = 2;
            }
            else if (relationship.level == 1)
            {
                categoryLevel = 3;
            }
            else
            {
                categoryLevel = 4;
            }
        }

        // Tiers are cumulative, because each check also passes for the lower tiers, so tier 4 adds
        // all five arrays. Higher tiers are added first, which only affects the order in which
        // entries are appended to categoryTracking.
        if(categoryLevel >= 4)
        {
            AddCategoryArrayToTracking(relationship, categories4, false);
        }
        if (categoryLevel >= 3)
        {
            AddCategoryArrayToTracking(relationship, categories3, false);
        }
        if (categoryLevel >= 2)
        {
            AddCategoryArrayToTracking(relationship, categories2, false);
        }
        if (categoryLevel >= 1)
        {
            // Only partners get tier-1 entries revealed on creation; a friend's entries start
            // hidden. An entry created earlier keeps its flag even if the relationship later
            // becomes a partnership, since existing entries are left alone.
            bool shouldRevealIfNew = (relationship.relationshipType == CharacterRelationshipType.Partner);
            AddCategoryArrayToTracking(relationship, categories1, shouldRevealIfNew);
        }
        // Always true, because categoryLevel is never negative, so the basic tier is added on
        // every call.
        if (categoryLevel >= 0)
        {
            AddCategoryArrayToTracking(relationship, categories0, true);
        }
    }

    /// <summary>
    /// Returns the character's key for a category that has one. Personality axes, Horoscope,
    /// appearance categories and None all end with string.Empty. This is the inverse of
    /// GetCategoryForKey for the hobby, guilty pleasure and occupation cases.
    /// </summary>
    public static string GetAssociatedKeyForCategory(Character character, CharacterInfoCategory category)
    {
        switch (category)
        {
            case CharacterInfoCategory.Interest1: return character.Personality.hobbies[0];
            case CharacterInfoCategory.Interest2: return character.Personality.hobbies[1];
            case CharacterInfoCategory.Interest3: return character.Personality.hobbies[2];
            case CharacterInfoCategory.GuiltyPleasure1: return character.Personality.guiltyPleasures[0];
            case CharacterInfoCategory.GuiltyPleasure2: return character.Personality.guiltyPleasures[1];
            case CharacterInfoCategory.GuiltyPleasure3: return character.Personality.guiltyPleasures[2];
            case CharacterInfoCategory.PersonalityActiveRelaxed: 
            case CharacterInfoCategory.PersonalityMethodicalCarefree: 
            case CharacterInfoCategory.PersonalityExtrovertIntrovert: 
            case CharacterInfoCategory.PersonalityTraditionalExperimental: 
            case CharacterInfoCategory.PersonalityRomanticSpicy: break;
            case CharacterInfoCategory.GoodHabit: return character.Personality.goodHabit;
            case CharacterInfoCategory.BadHabit: return character.Personality.badHabit;
            case CharacterInfoCategory.Occupation: return character.Occupation.occupationKey;
        }

        return string.Empty;
    }

    /// <summary>
    /// Collapses the three interest slots, the three guilty-pleasure slots and the five personality
    /// axes into one opinion type each. Any category not listed, such as None, logs a warning and
    /// returns Unknown.
    /// </summary>
    public static OpinionType ConvertToOpinionType(CharacterInfoCategory category)
    {
        switch(category)
        {
            case CharacterInfoCategory.EyeColour: return OpinionType.EyeColour;
            case CharacterInfoCategory.HairColour: return OpinionType.HairColour;
            case CharacterInfoCategory.Hairstyle: return OpinionType.Hairstyle;
            case CharacterInfoCategory.Facial: return OpinionType.Facial;
            case CharacterInfoCategory.Clothes: return OpinionType.Clothes;
            case CharacterInfoCategory.Interest1:
            case CharacterInfoCategory.Interest2:
            case CharacterInfoCategory.Interest3: return OpinionType.Interest;
            case CharacterInfoCategory.GuiltyPleasure1:
            case CharacterInfoCategory.GuiltyPleasure2:
            case CharacterInfoCategory.GuiltyPleasure3: return OpinionType.GuiltyPleasure;
            case CharacterInfoCategory.PersonalityActiveRelaxed:
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
            case CharacterInfoCategory.PersonalityRomanticSpicy: return OpinionType.Personality;
            case CharacterInfoCategory.GoodHabit: return OpinionType.GoodHabit;
            case CharacterInfoCategory.BadHabit: return OpinionType.BadHabit;
            case CharacterInfoCategory.Occupation: return OpinionType.Occupation;
            case CharacterInfoCategory.Horoscope: return OpinionType.Horoscope;
        }

        Debug.LogWarning("Unable to convert from info category " + category + " to opinion type");
        return OpinionType.Unknown;
    }

    static void AddCategoryArrayToTracking(CharacterRelationship relationship, CharacterInfoCategory[] categoryArray, bool revealIfNew)
    {
        for (int i = 0; i < categoryArray.Length; i++)
        {
            AddCategoryToTracking(relationship, categoryArray[i], revealIfNew);
        }
    }

    static void AddCategoryToTracking(CharacterRelationship relationship, CharacterInfoCategory category, bool revealIfNew)
    {
        // Uses a linear search by category. A match leaves the existing entry, including its
        // revealed flag, untouched, so entries added only through this method stay one per
        // category.
        CharacterInfoCategoryTracking tracking = null;
        for (int i = 0; i < relationship.categoryTracking.size; i++)
        {
            if (relationship.categoryTracking[i].category == category)
            {
                tracking = relationship.categoryTracking[i];
                break;
            }
        }

        if (tracking == null)
        {
            tracking = new CharacterInfoCategoryTracking(category);
            relationship.categoryTracking.Add(tracking);
            // revealIfNew applies only to an entry created here.
            tracking.revealed = revealIfNew;
        }
    }
}
