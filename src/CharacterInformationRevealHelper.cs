/*
 * Reveals facts about a subject character to a judge and, the first time a fact becomes known,
 * posts an information-reveal event to the social timeline. Two levels of state are kept: the
 * per-relationship CharacterInfoCategoryTracking.revealed flag, and character-wide flags on
 * CharacterPersonality such as guiltyPleasureRevealed, the habit and horoscope flags, and
 * personalityRevealed. RevealInformation sends personality axes to RevealPersonalityInformation,
 * which marks both characters and both directions of the relationship, and handles every other
 * category itself. GetIndexForPersonalityInformation supplies the array slot used both when
 * revealing and by HasInformationBeenRevealed.
 */
using UnityEngine;

public static class CharacterInformationRevealHelper
{
    public static void RevealInformation(Character judge, Character subject, CharacterInfoCategoryTracking categoryTracking, System.DateTime postDateTime)
    {
        // An entry that is already revealed returns at once. Every path past this check ends with
        // the entry marked revealed, so each relationship entry can cause at most one post.
        if(categoryTracking.revealed)
        {
            return;
        }

        // Uses the same enum range as IsPersonalityCategory, so it also depends on the enum's
        // declaration order.
        if(categoryTracking.category >= CharacterInfoCategory.PersonalityActiveRelaxed && categoryTracking.category <= CharacterInfoCategory.PersonalityRomanticSpicy)
        {
            RevealPersonalityInformation(judge, subject, categoryTracking, postDateTime);
        }
        else
        {
            // A post needs revealedKey to end up non-empty, except for Horoscope.
            // extraPostToCreate is set only when a character-wide flag flips from false to true.
            string revealedKey = string.Empty;
            bool extraPostToCreate = false;
            switch (categoryTracking.category)
            {
                // Interests never set extraPostToCreate, so revealing one only marks the entry and
                // never posts.
                case CharacterInfoCategory.Interest1:
                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.hobbies[0];
                    }
                    break;
                case CharacterInfoCategory.Interest2:
                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.hobbies[1];
                    }
                    break;
                case CharacterInfoCategory.Interest3:
                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.hobbies[2];
                    }
                    break;
                // The guilty-pleasure flag lives on the subject, not on the relationship. Only the
                // first judge to learn it causes a post; later judges just get their entry marked.
                case CharacterInfoCategory.GuiltyPleasure1:
                    if(!subject.Personality.guiltyPleasureRevealed[0])
                    {
                        subject.Personality.guiltyPleasureRevealed[0] = true;
                        extraPostToCreate = true;
                    }

                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.guiltyPleasures[0];
                    }
                    break;
                case CharacterInfoCategory.GuiltyPleasure2:
                    if (!subject.Personality.guiltyPleasureRevealed[1])
                    {
                        subject.Personality.guiltyPleasureRevealed[1] = true;
                        extraPostToCreate = true;
                    }

                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.guiltyPleasures[1];
                    }
                    break;
                case CharacterInfoCategory.GuiltyPleasure3:
                    if (!subject.Personality.guiltyPleasureRevealed[2])
                    {
                        subject.Personality.guiltyPleasureRevealed[2] = true;
                        extraPostToCreate = true;
                    }

                    if (!categoryTracking.revealed)
                    {
                        revealedKey = subject.Personality.guiltyPleasures[2];
                    }
                    break;
                // Habits follow the same first-time rule as guilty pleasures. The key is read
                // either way so that the post condition below can check it.
                case CharacterInfoCategory.GoodHabit:
                    if(!subject.Personality.goodHabitRevealed)
                    {
                        subject.Personality.goodHabitRevealed = true;
                        extraPostToCreate = true;
                    }
                    revealedKey = subject.Personality.goodHabit;
                    break;
                case CharacterInfoCategory.BadHabit:
                    if (!subject.Personality.badHabitRevealed)
                    {
                        subject.Personality.badHabitRevealed = true;
                        extraPostToCreate = true;
                    }
                    revealedKey = subject.Personality.badHabit;
                    break;
                // Horoscope flips both characters' belief flags and posts if either flag was still
                // false. It sets no key, which the post condition allows for this category alone.
                case CharacterInfoCategory.Horoscope:
                    if(!judge.Personality.horoscopeBeliefRevealed || !subject.Personality.horoscopeBeliefRevealed)
                    {
                        judge.Personality.horoscopeBeliefRevealed = true;
                        subject.Personality.horoscopeBeliefRevealed = true;
                        extraPostToCreate = true;
                    }
                    break;
            }

            if(categoryTracking.category == CharacterInfoCategory.BadHabit || categoryTracking.category == CharacterInfoCategory.GoodHabit)
            {
                if (!categoryTracking.revealed)
                {
                    // This log runs before revealed is set below, so the check above it still sees
                    // the old value.
                    Debug.Log("category " + categoryTracking.category + " for " + subject.GetDisplayName() + " has been revealed to " + judge.GetDisplayName());
                }
            }


            // Categories not handled by the switch, such as the appearance categories or
            // Occupation, also reach this line and are only marked revealed.
            categoryTracking.revealed = true;
            if (extraPostToCreate)
            {
                // Example: a first GuiltyPleasure2 reveal with an empty guiltyPleasures[1] flips
                // the subject's flag but posts nothing. The flag stays set, so no later reveal
                // will post for that slot either.
                if (!string.IsNullOrEmpty(revealedKey) || categoryTracking.category == CharacterInfoCategory.Horoscope)
                {
                    DBInformationRevealEventData dbData = new DBInformationRevealEventData();
                    dbData.revealingCharacterID = subject.GetCharacterID();
                    dbData.infoRevealed = categoryTracking.category;
                    // The post is made as the subject, with the judge as the other party, and
                    // carries the category as JSON. The timeline flag is then raised so the
                    // simulation knows the timeline changed.
                    GameTools.socialMediaPosting.PostEvent(DBObjectType.InformationRevealEvent, subject, judge, JsonUtility.ToJson(dbData), postDateTime);
                    GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;
                }
            }
        }
    }

    /// <summary>
    /// Reads the character-wide flags, not any relationship's tracking. Interests get an index but
    /// have no case in the switch, so, like every category without a flag (appearance, Occupation,
    /// None), they report true. Horoscope gets index -1 and is checked after the switch.
    /// </summary>
    public static bool HasInformationBeenRevealed(Character character, CharacterInfoCategory category)
    {
        int index = GetIndexForPersonalityInformation(category);
        if(index >= 0)
        {
            switch(category)
            {
                case CharacterInfoCategory.PersonalityActiveRelaxed:
                case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                case CharacterInfoCategory.PersonalityMethodicalCarefree:
                case CharacterInfoCategory.PersonalityRomanticSpicy:
                case CharacterInfoCategory.PersonalityTraditionalExperimental:
                    return character.Personality.personalityRevealed[index];
                case CharacterInfoCategory.BadHabit:
                    return character.Personality.badHabitRevealed;
                case CharacterInfoCategory.GoodHabit:
                    return character.Personality.goodHabitRevealed;
                case CharacterInfoCategory.GuiltyPleasure1:
                case CharacterInfoCategory.GuiltyPleasure2:
                case CharacterInfoCategory.GuiltyPleasure3:
                    return character.Personality.guiltyPleasureRevealed[index];
            }
        }

        if(category == CharacterInfoCategory.Horoscope)
        {
            return character.Personality.horoscopeBeliefRevealed;
        }

        return true;
    }

    /// <summary>
    /// Indexes are per group, not unique: 0 is returned for ActiveRelaxed, GuiltyPleasure1,
    /// Interest1 and both habits, so the caller must choose the array from the category. The
    /// personality order here (ActiveRelaxed, MethodicalCarefree, ExtrovertIntrovert,
    /// TraditionalExperimental, RomanticSpicy) fixes what each of personalityRevealed's five slots
    /// means, and it differs from the order of categories2. Any other category gives -1.
    /// </summary>
    public static int GetIndexForPersonalityInformation(CharacterInfoCategory category)
    {
        int index = -1;

        switch (category)
        {
            case CharacterInfoCategory.PersonalityActiveRelaxed:
                index = 0;
                break;
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
                index = 1;
                break;
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                index = 2;
                break;
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
                index = 3;
                break;
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                index = 4;
                break;
            case CharacterInfoCategory.GuiltyPleasure1:
                index = 0;
                break;
            case CharacterInfoCategory.GuiltyPleasure2:
                index = 1;
                break;
            case CharacterInfoCategory.GuiltyPleasure3:
                index = 2;
                break;
            case CharacterInfoCategory.Interest1:
                index = 0;
                break;
            case CharacterInfoCategory.Interest2:
                index = 1;
                break;
            case CharacterInfoCategory.Interest3:
                index = 2;
                break;
            case CharacterInfoCategory.GoodHabit:
                index = 0;
                break;
            case CharacterInfoCategory.BadHabit:
                index = 0;
                break;
        }

        return index;
    }

    /// <summary>
    /// Clears the owner's character-wide bad-habit flag and other's tracking entry for the owner;
    /// tracking entries in other relationships stay revealed. Expects other to have a relationship
    /// with habitOwner.
    /// </summary>
    public static void MakeBadHabitHidden(Character habitOwner, Character other)
    {
        habitOwner.Personality.badHabitRevealed = false;
        CharacterRelationship relationship = other.Relationships.GetRelationshipWithCharacter(habitOwner.GetCharacterID());
        CharacterInfoCategoryTracking categoryTracking = relationship.GetInfoTracking(CharacterInfoCategory.BadHabit);
        if(categoryTracking != null)
        {
            categoryTracking.revealed = false;
        }
    }

    /// <summary>
    /// Marks the axis as known on both judge and subject, and posts once if either flag changed,
    /// even when only the judge's flag was new.
    /// </summary>
    static void RevealPersonalityInformation(Character judge, Character subject, CharacterInfoCategoryTracking categoryTracking, System.DateTime postDateTime )
    {
        int index = GetIndexForPersonalityInformation(categoryTracking.category);
        if (index >= 0)
        {
            bool judgeRevealed = false;
            bool subjectRevealed = false;
            if(!judge.Personality.personalityRevealed[index])
            {
                judge.Personality.personalityRevealed[index] = true;
                judgeRevealed = true;
            }
            if (!subject.Personality.personalityRevealed[index])
            {
                subject.Personality.personalityRevealed[index] = true;
                subjectRevealed = true;
            }

            if(judgeRevealed || subjectRevealed)
            {
                DoPersonalityRevealPost(subject, judge, categoryTracking.category, postDateTime);
            }
        }

        // Both directions are marked: the judge's entry that was passed in, and the subject's own
        // entry for the judge, so the reveal is mutual. Expects the subject to have a relationship
        // with the judge that tracks this category, which UpdateCategoriesForRelationshipLevel
        // adds from tier 2.
        categoryTracking.revealed = true;
        CharacterRelationship relationship = subject.Relationships.GetRelationshipWithCharacter(judge.GetCharacterID());
        CharacterInfoCategoryTracking tracking = relationship.GetInfoTracking(categoryTracking.category);
        tracking.revealed = true;
    }

    /// <summary>
    /// Builds the same payload as the post in RevealInformation, with revealingCharacterID taken
    /// from revealCharacter, then raises the timeline change flag after posting.
    /// </summary>
    static void DoPersonalityRevealPost(Character revealCharacter, Character otherCharacter, CharacterInfoCategory category,  System.DateTime postDateTime)
    {
        DBInformationRevealEventData dbData = new DBInformationRevealEventData();
        dbData.revealingCharacterID = revealCharacter.GetCharacterID();
        dbData.infoRevealed = category;
        GameTools.socialMediaPosting.PostEvent(DBObjectType.InformationRevealEvent, revealCharacter, otherCharacter, JsonUtility.ToJson(dbData), postDateTime);
        GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;
    }
}
