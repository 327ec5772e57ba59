/*
 * Turns a character's advice into localized text, finds duplicate advice and expires advice whose
 * end date has passed. Display and dialogue text both start from GetAdviceSpreadsheetKey, which
 * picks a text key from the advice category and its rule or topic. ReplaceAdviceTextSymbols then
 * fills @ tokens with interest, activity, location and pronoun strings. Dialogue text also selects
 * a voice-specific key and swaps first- and second-person pronouns. Expiry walks the character's
 * current advice list; for each expired entry it sends a feedback private message and records a
 * compromise-expired action on the related problem, then removes the advice.
 */
using System;
using System.Text;
using UnityEngine;

public static class AdviceHelper 
{
    public static string GetAdviceDisplayText(Advice advice, Character characterFollowingAdvice)
    {
        string key = GetAdviceSpreadsheetKey(advice, characterFollowingAdvice);
        // The display form of each advice text is stored under its key with "_display" appended.
        key += "_display";
        return ReplaceAdviceTextSymbols(GameText.GetString(key), advice, characterFollowingAdvice);
    }

    public static string GetAdviceDialogueText(Advice advice, Character characterFollowingAdvice, int voiceType, bool useMePronoun)
    {
        string key = GetAdviceSpreadsheetKey(advice, characterFollowingAdvice);
        // DialogueHelper maps the base key to the key for this voice type before the text is
        // looked up.
        key = DialogueHelper.GetKeyForVoiceType(key, voiceType);
        string text = ReplaceAdviceTextSymbols(GameText.GetString(key), advice, characterFollowingAdvice);
        text = text.Replace("@meYou", !useMePronoun ? GameText.GetString("#youPronoun") : GameText.GetString("#mePronoun"));
        text = text.Replace("@IYou", !useMePronoun ? GameText.GetString("#youPronoun") : GameText.GetString("#IPronoun"));
        text = text.Replace("@otherMeYou", !useMePronoun ? GameText.GetString("#mePronoun") : GameText.GetString("#youPronoun"));
        return text;
    }

    /// <summary>
    /// Picks a text key from the category, refined by topic or rule. Each case casts advice to the
    /// subclass its category implies, so an Advice whose runtime type does not match its Category
    /// yields null there and throws. Categories or rules with no case end in a readable "Unknown"
    /// string, which callers then pass to GameText.GetString like any key.
    /// </summary>
    private static string GetAdviceSpreadsheetKey(Advice advice, Character characterFollowingAdvice)
    {
        switch (advice.Category)
        {
            case AdviceCategory.InteractionConversation:
                InteractionTopicAdvice topicAdvice = advice as InteractionTopicAdvice;

                switch (topicAdvice.infoCategory)
                {
                    case CharacterInfoCategory.GuiltyPleasure1:
                    case CharacterInfoCategory.GuiltyPleasure2:
                    case CharacterInfoCategory.GuiltyPleasure3:
                        return "#adviceDescription11";
                    case CharacterInfoCategory.Interest1:
                    case CharacterInfoCategory.Interest2:
                    case CharacterInfoCategory.Interest3:
                        return "#adviceDescription12";
                    case CharacterInfoCategory.PersonalityActiveRelaxed:
                        // Personality topics choose by the follower's own flag: for example,
                        // pActive false gives "#adviceDescription02" and true gives
                        // "#adviceDescription01".
                        return !characterFollowingAdvice.Personality.pActive ? "#adviceDescription02" : "#adviceDescription01";
                    case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                        return !characterFollowingAdvice.Personality.pIntro ? "#adviceDescription04" : "#adviceDescription03";
                    case CharacterInfoCategory.PersonalityMethodicalCarefree:
                        return !characterFollowingAdvice.Personality.pControl ? "#adviceDescription06" : "#adviceDescription05";
                    case CharacterInfoCategory.PersonalityRomanticSpicy:
                        return !characterFollowingAdvice.Personality.pRom ? "#adviceDescription10" : "#adviceDescription09";
                    case CharacterInfoCategory.PersonalityTraditionalExperimental:
                        return !characterFollowingAdvice.Personality.pOld ? "#adviceDescription08" : "#adviceDescription07";
                    // Good and bad habits share one text.
                    case CharacterInfoCategory.GoodHabit:
                        return "#adviceDescription30";
                    case CharacterInfoCategory.BadHabit:
                        return "#adviceDescription30";
                    case CharacterInfoCategory.Horoscope:
                        return "#adviceDescription13";
                    case CharacterInfoCategory.Occupation:
                        return "#adviceDescription14";
                    default:
                        return "Unknown topic - " + topicAdvice.infoCategory;
                }
            case AdviceCategory.Activity:
            case AdviceCategory.ActivityCategory:
                ActivityAdviceBase activityAdvice = advice as ActivityAdviceBase;

                switch (activityAdvice.rule)
                {
                    case ActivityAdviceBase.ActivityAdviceRule.Stop:
                        // Stop advice uses a different text depending on whether the target
                        // character is the one following it.
                        return activityAdvice.targetCharacterID != characterFollowingAdvice.GetCharacterID() ? "#adviceDescription15" : "#adviceDescription16";
                    case ActivityAdviceBase.ActivityAdviceRule.StopInviting:
                        return "#adviceDescription17";
                    case ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter:
                        return "#adviceDescription18";
                    case ActivityAdviceBase.ActivityAdviceRule.DoMore:
                        return "#adviceDescription19";
                }
                // Rules without a case leave the switch and reach the unknown-advice return at the
                // end.
                break;

            case AdviceCategory.ActivityCharacter:
                ActivityCharacterAdvice activityCharacterAdvice = advice as ActivityCharacterAdvice;
                switch (activityCharacterAdvice.rule)
                {
                    case ActivityCharacterAdvice.CharacterRule.Avoid:
                        return "#adviceDescription27";
                    case ActivityCharacterAdvice.CharacterRule.SpendLessTime:
                        return "#adviceDescription26";
                }

                break;

            case AdviceCategory.Food:
                return "#adviceDescription20";

            case AdviceCategory.Chores:
                return "#adviceDescription22";

            case AdviceCategory.Location:
                LocationAdvice locationAdvice = advice as LocationAdvice;

                // Rules other than Avoid and GoMore yield a fixed marker string instead of a text
                // key.
                if (locationAdvice.rule == LocationAdvice.LocationAdviceRule.Avoid)
                {
                    return "#adviceDescription23";
                }
                else if (locationAdvice.rule == LocationAdvice.LocationAdviceRule.GoMore)
                {
                    return "#adviceDescription24";
                }
                else
                {
                    return "Unknown location rule";
                }

            case AdviceCategory.Work:
                return "#adviceDescription28";

            case AdviceCategory.Subject:
                return "#adviceDescription29";

            case AdviceCategory.House:
                return "#adviceDescription31";

            case AdviceCategory.FriendsActivity:
                return "#adviceDescription32";

            case AdviceCategory.Sleep:
                return "#adviceDescription34";

            case AdviceCategory.MissedMeals:
                return "#adviceDescription35";
        }

        return "Unknown advice - " + advice.Category;
    }

    /// <summary>
    /// Fills category-specific tokens first, then gender pronouns, then other-character tokens. A
    /// token with no handling for the advice's category stays in the text unchanged.
    /// </summary>
    private static string ReplaceAdviceTextSymbols(string text, Advice advice, Character characterFollowingAdvice)
    {
        switch (advice.Category)
        {
            case AdviceCategory.InteractionConversation:
                InteractionTopicAdvice topicAdvice = advice as InteractionTopicAdvice;
                switch (topicAdvice.infoCategory)
                {
                    case CharacterInfoCategory.Interest1:
                    case CharacterInfoCategory.Interest2:
                    case CharacterInfoCategory.Interest3:
                        // Interest, guilty pleasure and habit tokens look up the text for the key
                        // the follower holds in that info category; occupation uses the occupation
                        // text helper instead.
                        text = text.Replace("@interest", GameText.GetString(CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(characterFollowingAdvice, topicAdvice.infoCategory)));
                        break;
                    case CharacterInfoCategory.GuiltyPleasure1:
                    case CharacterInfoCategory.GuiltyPleasure2:
                    case CharacterInfoCategory.GuiltyPleasure3:
                        text = text.Replace("@guiltyPleasure", GameText.GetString(CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(characterFollowingAdvice, topicAdvice.infoCategory))); ;
                        break;
                    case CharacterInfoCategory.Occupation:
                        string occupationKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(characterFollowingAdvice, topicAdvice.infoCategory);
                        text = text.Replace("@occupation", InterestOccupationHelper.GetOccupationString(occupationKey, true)); ;
                        break;
                    case CharacterInfoCategory.GoodHabit:
                    case CharacterInfoCategory.BadHabit:
                        // Both habit categories fill the same @badHabit token.
                        text = text.Replace("@badHabit", GameText.GetString(CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(characterFollowingAdvice, topicAdvice.infoCategory)));
                        break;
                }
                break;

            case AdviceCategory.Subject:
                SubjectAdvice subjectAdvice = advice as SubjectAdvice;
                string subject = GameText.GetString(subjectAdvice.activityKey);
                text = text.Replace("@subject", subject);
                break;

            case AdviceCategory.Activity:
                ActivityAdvice activityAdvice = advice as ActivityAdvice;
                // Only one of @activity_pp and @activity_inf is filled; if the text has both, the
                // infinitive token remains. Interests use the interest text helper, and other
                // activities use ActivityHelper.
                if (text.Contains("@activity_pp"))
                {
                    if (activityAdvice.isInterest)
                    {
                        text = text.Replace("@activity_pp", InterestOccupationHelper.GetActiveInterestString(activityAdvice.activityKey, true));
                    }
                    else
                    {
                        text = text.Replace("@activity_pp", ActivityHelper.GetActivityString(activityAdvice.activityKey, true));
                    }
                }
                else if (text.Contains("@activity_inf"))
                {
                    if (activityAdvice.isInterest)
                    {
                        text = text.Replace("@activity_inf", InterestOccupationHelper.GetActiveInterestString(activityAdvice.activityKey, false));
                    }
                    else
                    {
                        text = text.Replace("@activity_inf", ActivityHelper.GetActivityString(activityAdvice.activityKey, false));
                    }
                }
                break;

            case AdviceCategory.ActivityCategory:
                ActivityCategoryAdvice activityCategoryAdvice = advice as ActivityCategoryAdvice;
                // Categories are filled with fixed English phrases rather than localized keys;
                // Unknown matches no case and leaves the token in place.
                if (text.Contains("@activity_pp"))
                {
                    switch (activityCategoryAdvice.activityCategory)
                    {
                        case ActivityCategoryAdvice.ActivityCategory.Active:
                            text = text.Replace("@activity_pp", "doing active things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Relaxed:
                            text = text.Replace("@activity_pp", "doing relaxed things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Romantic:
                            text = text.Replace("@activity_pp", "doing romantic things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Spicy:
                            text = text.Replace("@activity_pp", "doing spicy things");
                            break;
                    }
                }
                else if (text.Contains("@activity_inf"))
                {
                    switch (activityCategoryAdvice.activityCategory)
                    {
                        case ActivityCategoryAdvice.ActivityCategory.Active:
                            text = text.Replace("@activity_inf", "do active things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Relaxed:
                            text = text.Replace("@activity_inf", "do relaxed things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Romantic:
                            text = text.Replace("@activity_inf", "do romantic things");
                            break;
                        case ActivityCategoryAdvice.ActivityCategory.Spicy:
                            text = text.Replace("@activity_inf", "do spicy things");
                            break;
                    }
                }
                break;

            case AdviceCategory.Location:
                LocationAdvice locationAdvice = advice as LocationAdvice;
                // The location name is prefixed with "the ".
                text = text.Replace("@location", "the " + GameText.GetString(locationAdvice.locationKey));
                break;
        }

        // A genderNumber of 0 selects the masculine pronouns; any other value selects the feminine
        // ones.
        text = text.Replace("@hisher", characterFollowingAdvice.genderNumber == 0 ? GameText.GetString("#hisPronoun") : GameText.GetString("#herPronoun"));
        text = text.Replace("@heshe", characterFollowingAdvice.genderNumber == 0 ? GameText.GetString("#hePronoun") : GameText.GetString("#shePronoun"));

        // Other-character tokens are filled only when the advice targets someone other than the
        // follower; when it targets the follower, they stay in the text as written.
        if(characterFollowingAdvice.GetCharacterID() != advice.targetCharacterID)
        {
            Character otherCharacter = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
            text = text.Replace("@otherCharacterName", otherCharacter.GetDisplayName());
            text = text.Replace("@otherCharacterHeShe", otherCharacter.genderNumber == 0 ? GameText.GetString("#hePronoun") : GameText.GetString("#shePronoun"));
        }

        return text;
    }

    /// <summary>
    /// Compares with Advice.Equals against each current advice entry; an empty list gives false.
    /// </summary>
    public static bool DoesCharacterAlreadyHaveAdvice(Character character, Advice advice)
    {
        BetterList<Advice> currentAdviceList = character.State.adviceTracking.currentAdviceList;

        for (int a = 0; a < currentAdviceList.size; a++)
        {
            if (advice.Equals(currentAdviceList[a]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps a category string through ToolBox.StringCompare; any unmatched string gives Unknown.
    /// </summary>
    public static ActivityCategoryAdvice.ActivityCategory GetActivityCategoryForKey(string key)
    {
        if (ToolBox.StringCompare(key, "spicy"))
        {
            return ActivityCategoryAdvice.ActivityCategory.Spicy;
        }
        else if (ToolBox.StringCompare(key, "romantic"))
        {
            return ActivityCategoryAdvice.ActivityCategory.Romantic;
        }
        else if (ToolBox.StringCompare(key, "active"))
        {
            return ActivityCategoryAdvice.ActivityCategory.Active;
        }
        else if (ToolBox.StringCompare(key, "relaxed"))
        {
            return ActivityCategoryAdvice.ActivityCategory.Relaxed;
        }
        else
        {
            return ActivityCategoryAdvice.ActivityCategory.Unknown;
        }
    }

    /// <summary>
    /// Returns true if we removed any advice from the character
    /// </summary>
    public static bool DoesCharacterHaveExpiredAdvice(Character character, DateTime dateTime)
    {
        // Set once the first expired entry is removed; the return value reports whether any entry
        // was removed.
        bool removedAdvice = false;

        // Iterates backwards so that RemoveAt on the current index does not shift entries still to
        // be visited. An entry expires once dateTime has reached its endDate.
        for (int a = character.State.adviceTracking.currentAdviceList.size - 1; a >= 0; a--)
        {
            if (dateTime >= character.State.adviceTracking.currentAdviceList[a].endDate)
            {
                Advice advice = character.State.adviceTracking.currentAdviceList[a];
                int problemID = advice.problemID;
                Character adviceTargetCharacter = character;
                // The problem is looked up on the follower first, then on the advice's target
                // character, but only if that character lives in town. Otherwise problem stays
                // null and only a warning is logged.
                CharacterProblem problem = character.Relationships.problems.GetProblemByID(problemID);
                
                if (problem == null)
                {
                    adviceTargetCharacter = GameWorld.GameState.GetCharacterByID(advice.targetCharacterID);
                    if (GameWorld.GameState.DoesCharacterLiveInTown(adviceTargetCharacter.GetCharacterID()))
                    {
                        problem = adviceTargetCharacter.Relationships.problems.GetProblemByID(problemID);
                    }
                }

                if (problem != null)
                {
                    AdviceFeedbackMessage compromiseMessage = new AdviceFeedbackMessage();
                    // The message is created with the target character and the follower, then
                    // added to the private message thread for the target character.
                    compromiseMessage.Create(adviceTargetCharacter, character, dateTime, problem, advice);

                    PrivateMessageThread pmThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(adviceTargetCharacter.GetCharacterID());
                    GameWorld.GameState.privateMessageInbox.AddMessageToThread(pmThread, compromiseMessage);

                    // Stays 0 when the problem's opinion targets the follower; otherwise it
                    // becomes the follower's relationship level with that opinion target.
                    int otherCharacterLevel = 0;

                    if(problem.problemOpinion.targetCharacterID != character.GetCharacterID())
                    {
                        CharacterRelationship otherRelationToAdvisee = character.Relationships.GetRelationshipWithCharacter(problem.problemOpinion.targetCharacterID);
                        otherCharacterLevel = otherRelationToAdvisee.level;
                    }

                    // The action time comes from the live game clock rather than the dateTime
                    // argument.
                    problem.ActionTaken(CharacterProblem.ProblemActionType.CompromiseExpired, character.Relationships.loveScore, otherCharacterLevel, GameWorld.GameTime.CurrentDateTime);
                }
                else
                {
                    Debug.LogWarning("Unable to retrieve problem");
                }

                // The entry is removed whether or not its problem was found.
                character.State.adviceTracking.currentAdviceList.RemoveAt(a);

                if (!removedAdvice)
                {
                    removedAdvice = true;
                }
            }
        }

        return removedAdvice;
    }
}
