/// <summary>
/// Names for relationship levels, read from the game text tables. Partner titles use the
/// "#relationshipLevel0n" keys the relationship screens use (n = level + 1); friend titles use
/// "#friendshipLevel0n" with n = level + 1 (enemies 0, acquaintances 1, friends 2).
/// </summary>
public static class CharacterRelationshipHelper
{
    public static string GetRelationshipTitleForLevel(CharacterRelationshipType type, int level, bool initialCaps = true)
    {
        string title = GameText.GetString(GetLevelKey(type, level));

        if (!string.IsNullOrEmpty(title))
        {
            if (initialCaps)
            {
                title = char.ToUpper(title[0]) + title.Substring(1);
            }
            else
            {
                title = char.ToLower(title[0]) + title.Substring(1);
            }
        }

        return title;
    }

    /// <summary>
    /// How a character speaking in the given voice describes the other character, for example
    /// "girlfriend" or "husband": the voiced line of the level key with "_m" or "_f" for the
    /// other character's gender.
    /// </summary>
    public static string GetRelationshipDescriptionForLevel(CharacterRelationshipType type, int level, int speechVoice, Gender otherGender)
    {
        string key = GetLevelKey(type, level) + (otherGender == Gender.Male ? "_m" : "_f");
        string description = DialogueHelper.GetStringForVoiceType(key, speechVoice);

        if (string.IsNullOrEmpty(description))
        {
            return GetRelationshipTitleForLevel(type, level, false);
        }

        return description;
    }

    private static string GetLevelKey(CharacterRelationshipType type, int level)
    {
        if (type == CharacterRelationshipType.Partner)
        {
            // Partner levels run 0..3; a level-down (-1) reads as the first level.
            if (level < 0)
            {
                level = 0;
            }
            else if (level > 3)
            {
                level = 3;
            }

            return "#relationshipLevel0" + (level + 1);
        }

        if (level < -1)
        {
            level = -1;
        }
        else if (level > 1)
        {
            level = 1;
        }

        return "#friendshipLevel0" + (level + 1);
    }
}
