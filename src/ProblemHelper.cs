/*
 * Turns a character's problem opinion into localized text and into advice objects.
 * GetProblemSpreadsheetKey maps each opinion to a "#problemDescriptionNN" base key. The display,
 * dialogue and message methods add a suffix to that key or reshape it, fetch the string through
 * GameText, and pass it through ReplaceProblemTextSymbols to fill in placeholders for that
 * opinion. Message text also reads the "problem_description" table, where the third column picks
 * between display text, a separate message string and a bracketed rule handled by
 * ProcessMessageRule. GetAdviceForProblem builds an Advice subtype for the opinion, and InitAdvice
 * gives it a target character and a start and end date taken from the "rewards" table.
 */
using System;
using UnityEngine;

public static class ProblemHelper
{
    /// <summary>
    /// Shared scratch row that every ProblemsTable lookup in GetProblemMessageText overwrites; read
    /// what you need from it before the next lookup.
    /// </summary>
    private static SpreadsheetTableRow reusableRow = new SpreadsheetTableRow();


    private static SpreadsheetTable problemsTable;
    /// <summary>
    /// Fetches the "problem_description" table on first access and caches it in problemsTable; if
    /// the database returns null, the next access repeats the lookup.
    /// </summary>
    public static SpreadsheetTable ProblemsTable {
        get
        {
            if (problemsTable == null)
            {
                problemsTable = SpreadsheetDatabase.Instance.GetTable("problem_description");
            }
            return problemsTable;
        }
    }

    public static string GetProblemDisplayText(CharacterProblem problem, bool isProblemSubjectMale)
    {
        return GetProblemDisplayText(problem.problemOpinion, isProblemSubjectMale);
    }

    /// <summary>
    /// Resolves the base key, appends "_display" and localizes it, so a Chores opinion reads
    /// "#problemDescription25_display"; placeholders are then filled from the same opinion.
    /// </summary>
    public static string GetProblemDisplayText(CharacterOpinion opinion, bool isProblemSubjectMale)
    {
        string key = GetProblemSpreadsheetKey(opinion, isProblemSubjectMale);
        key += "_display";
        return ReplaceProblemTextSymbols(GameText.GetString(key), opinion);
    }


    /// <summary>
    /// No suffix is added here, unlike the display text; DialogueHelper.GetKeyForVoiceType derives
    /// the voice-specific key from the base key before localization.
    /// </summary>
    public static string GetProblemDialogueText(CharacterProblem problem, bool isProblemSubjectMale, int voiceType)
    {
        string key = GetProblemSpreadsheetKey(problem.problemOpinion, isProblemSubjectMale);

        key = DialogueHelper.GetKeyForVoiceType(key, voiceType);
        return ReplaceProblemTextSymbols(GameText.GetString(key), problem.problemOpinion);
    }

    public static string GetProblemMessageText(CharacterProblem problem, bool isProblemSubjectMale)
    {
        return GetProblemMessageText(problem.problemOpinion, isProblemSubjectMale);
    }

    /// <summary>
    /// The row's message rule column decides how the message is built: an empty value falls back to
    /// the display text, a value containing "[" is treated as a rule, and any other value means a
    /// separate "_message" string exists under the base key.
    /// </summary>
    public static string GetProblemMessageText(CharacterOpinion opinion, bool isProblemSubjectMale)
    {
        string key = GetProblemSpreadsheetKey(opinion, isProblemSubjectMale);

        ProblemsTable.TryGetRowByKey(key, ref reusableRow);
        string messageRule = reusableRow.GetValueFromColumnIndex(2); //MessageText

        string messageText = string.Empty;

        if (string.IsNullOrEmpty(messageRule))
        {
            key += "_display";
            messageText = GameText.GetString(key);
        }
        else if (messageRule.Contains("["))
        {
            // Rule strings such as "[simple]" produce text that starts with "@character";
            // ReplaceProblemTextSymbols does not substitute that token, so it reaches the caller
            // unchanged.
            messageText = ProcessMessageRule(messageRule, key, opinion);
        }
        else
        {
            key += "_message";
            messageText = GameText.GetString(key);
        }

        // Placeholders are filled after the branch, so all three message sources get the same
        // substitution.
        return ReplaceProblemTextSymbols(messageText, opinion);
    }

    /// <summary>
    /// Maps an opinion to its base spreadsheet key. Most types have one fixed key. Personality
    /// depends on the trait named in associatedString, Facial on the subject's sex, and Horoscope
    /// on whether associatedString is set. A type or personality trait with no case here returns a
    /// plain sentence instead of a key, and the suffixed lookups built from it then use that
    /// sentence as their key.
    /// </summary>
    public static string GetProblemSpreadsheetKey(CharacterOpinion problemOpinion, bool isProblemSubjectMale)
    {
        switch (problemOpinion.opinionType)
        {
            case OpinionType.Personality:
                if (ToolBox.StringCompare(problemOpinion.associatedString, "active"))
                {
                    return "#problemDescription01";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "relaxed"))
                {
                    return "#problemDescription02";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "introvert"))
                {
                    return "#problemDescription03";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "extrovert"))
                {
                    return "#problemDescription04";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "controlling"))
                {
                    return "#problemDescription05";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "carefree"))
                {
                    return "#problemDescription06";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "romantic"))
                {
                    return "#problemDescription09";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "spicy"))
                {
                    return "#problemDescription10";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "traditional"))
                {
                    return "#problemDescription07";
                }
                else if (ToolBox.StringCompare(problemOpinion.associatedString, "modern"))
                {
                    return "#problemDescription08";
                }
                // A personality trait that matches none of the names leaves the switch and reaches
                // the fallback return.
                break;
            case OpinionType.BadHabit:
                return "#problemDescription11";
            case OpinionType.Chores:
                return "#problemDescription25";
            case OpinionType.Clothes:
                return "#problemDescription13";
            case OpinionType.Facial:
                if (isProblemSubjectMale)
                {
                    return "#problemDescription21";
                }
                else
                {
                    return "#problemDescription22";
                }
            case OpinionType.GuiltyPleasure:
                return "#problemDescription17";
            case OpinionType.HairColour:
                return "#problemDescription15";
            case OpinionType.Hairstyle:
                return "#problemDescription16";
            case OpinionType.Horoscope:
                // Any non-empty associatedString gives "#problemDescription20"; an empty or null
                // one gives "#problemDescription19".
                if (!string.IsNullOrEmpty(problemOpinion.associatedString))
                {
                    return "#problemDescription20";
                }
                else
                {
                    return "#problemDescription19";
                }
            case OpinionType.Interest:
                return "#problemDescription18";
            case OpinionType.Intimacy:
                return "#problemDescription24";
            case OpinionType.Occupation:
                return "#problemDescription23";
            case OpinionType.SharedMeals:
                return "#problemDescription26";
            case OpinionType.Location:
                return "#problemDescription27";
            case OpinionType.House:
                return "#problemDescription28";
            case OpinionType.Work:
                return "#problemDescription29";
            case OpinionType.InterestsWithFriends:
                return "#problemDescription34";
            case OpinionType.InnerTypeNotRevealed:
                return "#problemDescription35";
            case OpinionType.Affair:
                return "#problemDescription36";
            case OpinionType.Sleep:
                return "#problemDescription37";
            case OpinionType.MissedMeals:
                return "#problemDescription38";
          
        }
        // Reached by unmatched personality traits and by opinion types with no case, such as
        // EyeColour, GoodHabit or SoloActivity.
        return "I can't describe this problem";
    }



    /// <summary>
    /// Replaces the placeholder that belongs to the opinion's type with the localized form of
    /// associatedString, at every occurrence through string.Replace. Placeholders of other types,
    /// and text for types without a case, are left unchanged.
    /// </summary>
    private static string ReplaceProblemTextSymbols(string text, CharacterOpinion problemOpinion)
    {
        OpinionType type = problemOpinion.opinionType;

        switch (type)
        {
            case OpinionType.BadHabit:
                {
                    string badHabit = GameText.GetString(problemOpinion.associatedString);
                    text = text.Replace("@badHabit", badHabit);
                    break;
                }
            case OpinionType.GoodHabit:
                {
                    string goodHabit = GameText.GetString(problemOpinion.associatedString);

                    text = text.Replace("@goodHabit", goodHabit);
                    break;
                }
            case OpinionType.GuiltyPleasure:
                {
                    string guiltyPleasure = GameText.GetString(problemOpinion.associatedString);

                    text = text.Replace("@guiltyPleasure", guiltyPleasure);
                    break;
                }
            case OpinionType.Interest:
                {
                    string interest = GameText.GetString(problemOpinion.associatedString);
                    text = text.Replace("@interest", interest);
                    break;
                }
            case OpinionType.Occupation:
                {
                    string occupation = GameText.GetString(problemOpinion.associatedString);
                    text = text.Replace("@occupation", occupation);
                    break;
                }
            case OpinionType.Location:
                // Location is the only type whose substitution gets a prefix: a location localized
                // as "park" becomes "the park".
                text = text.Replace("@location", "the " + GameText.GetString(problemOpinion.associatedString));
                break;
            case OpinionType.Affair:
                {
                    Character character = GameWorld.GameState.GetCharacterByID(problemOpinion.targetCharacterID);
                    string associatedString = problemOpinion.associatedString;
                    // For an Affair, associatedString holds the subject character's numeric ID.
                    // int.Parse throws on a non-numeric value, and a null lookup result leaves
                    // both name placeholders in the text.
                    Character subject = GameWorld.GameState.GetCharacterByID(int.Parse(associatedString));
                    if (subject != null)
                    {
                        text = text.Replace("@subjectName", subject.GetDisplayName());
                        text = text.Replace("@subjectFirstName", subject.firstName);
                    }
                    break;
                }
        }
        return text;
    }

    /// <summary>
    /// Builds advice for resolving an opinion-based problem. When character and
    /// compromisingCharacter are the same, the character is asked to change their own behaviour,
    /// and for some types the advice targets the opinion's target character. Otherwise the advice
    /// concerns the compromising character but always targets character. Appearance types, and any
    /// type without a case, return null. InitAdvice runs only on advice that is not null.
    /// </summary>
    public static Advice GetAdviceForProblem(Character character, Character compromisingCharacter, CharacterOpinion opinion, bool actualSolution = true)
    {
        Advice adviceForProblem = null;

        if (character == compromisingCharacter)
        {
            Character adviceTargetCharacter = character;

            switch (opinion.opinionType)
            {
                // Appearance opinions produce no advice in either branch.
                case OpinionType.EyeColour:
                case OpinionType.HairColour:
                case OpinionType.Hairstyle:
                case OpinionType.Facial:
                case OpinionType.Clothes:
                    break;
                case OpinionType.Interest:
                case OpinionType.GuiltyPleasure:
                case OpinionType.Personality:
                case OpinionType.GoodHabit:
                case OpinionType.BadHabit:
                case OpinionType.Occupation:
                case OpinionType.Horoscope:
                case OpinionType.SharedMeals:
                    // With actualSolution the character is told to spend less time with the
                    // target. Without it the advice is a conversation topic, which is null unless
                    // the opinion's group is "judgement".
                    if (actualSolution)
                    {
                        ActivityCharacterAdvice characterAdvice = new ActivityCharacterAdvice();
                        characterAdvice.rule = ActivityCharacterAdvice.CharacterRule.SpendLessTime;
                        adviceForProblem = characterAdvice;
                    }
                    else
                    {
                        adviceForProblem = GetAdviceForJudgementOpinion(opinion, character);
                    }
                    // For these types the advice is aimed at the opinion's target character rather
                    // than at the character holding the opinion.
                    adviceTargetCharacter = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);
                    break;
                case OpinionType.Intimacy:
                    {
                        ActivityCategoryAdvice intimacyAdvice = new ActivityCategoryAdvice();
                        // pRom picks the Romantic category and any other personality gets Spicy;
                        // both branches read this from the opinion holder.
                        if (character.Personality.pRom)
                        {
                            intimacyAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Romantic;
                        }
                        else
                        {
                            intimacyAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Spicy;
                        }
                        intimacyAdvice.rule = ActivityAdviceBase.ActivityAdviceRule.DoMore;
                        adviceForProblem = intimacyAdvice;
                        adviceTargetCharacter = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);
                        break;
                    }
                case OpinionType.Location:
                    {
                        LocationAdvice locationAdvice = new LocationAdvice();
                        // Location advice keeps the holder as its target and takes the location
                        // key directly from associatedString.
                        locationAdvice.locationKey = opinion.associatedString;
                        adviceForProblem = locationAdvice;
                        break;
                    }
                case OpinionType.Chores:
                    adviceForProblem = new ChoresAdvice();
                    adviceTargetCharacter = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);
                    break;
                case OpinionType.House:
                    adviceForProblem = new HouseAdvice();
                    break;
                // SoloActivity yields no advice, like the appearance types.
                case OpinionType.SoloActivity:
                    break;
                case OpinionType.Work:
                    adviceForProblem = new WorkAdvice();
                    break;
                case OpinionType.InterestsWithFriends:
                    adviceForProblem = new FriendsActivityAdvice();
                    break;
                case OpinionType.Sleep:
                    adviceForProblem = new SleepAdvice();
                    break;
                case OpinionType.MissedMeals:
                    adviceForProblem = new MissedMealsAdvice();
                    break;
            }
            // InitAdvice writes targetCharacterID from adviceTargetCharacter, so the target chosen
            // in the switch is the one recorded.
            if (adviceForProblem != null)
            {
                InitAdvice(ref adviceForProblem, adviceTargetCharacter);
            }
            return adviceForProblem;
        }
        // Here the compromising character is the one asked to adapt. Judgement types produce a
        // topic about them, and Interest and GuiltyPleasure produce a subject tied to their
        // matching info category. Types with no case here, such as Location or Work, give null.
        switch (opinion.opinionType)
        {
            case OpinionType.EyeColour:
            case OpinionType.HairColour:
            case OpinionType.Hairstyle:
            case OpinionType.Facial:
            case OpinionType.Clothes:
                break;
            case OpinionType.Personality:
            case OpinionType.GoodHabit:
            case OpinionType.BadHabit:
            case OpinionType.Occupation:
            case OpinionType.Horoscope:
                adviceForProblem = GetAdviceForJudgementOpinion(opinion, compromisingCharacter);
                break;
            case OpinionType.Interest:
            case OpinionType.GuiltyPleasure:
                adviceForProblem = GetSubjectAdviceForJudgementOpinion(opinion, compromisingCharacter);
                break;
            case OpinionType.Chores:
                adviceForProblem = new ChoresAdvice();
                break;
            case OpinionType.Intimacy:
                ActivityCategoryAdvice advice = new ActivityCategoryAdvice();
                if (character.Personality.pRom)
                {
                    advice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Romantic;
                }
                else
                {
                    advice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Spicy;
                }
                // Unlike the self case, the rule asks for an activity organised with the target
                // character rather than simply doing more.
                advice.rule = ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter;
                adviceForProblem = advice;
                break;
            case OpinionType.SharedMeals:
                adviceForProblem = new FoodAdvice();
                break;
    
        }
        // In this branch the advice targets character, the opinion holder, and never
        // compromisingCharacter.
        if (adviceForProblem != null)
        {
            InitAdvice(ref adviceForProblem, character);
            adviceForProblem.targetCharacterID = character.GetCharacterID();
        }
        return adviceForProblem;
    }

    /// <summary>
    /// Maps associatedString to an activity category through AdviceHelper. It returns initialized
    /// advice with the given rule, or null when the key maps to Unknown.
    /// </summary>
    private static ActivityCategoryAdvice GetActivityCategoryAdvice(CharacterOpinion opinion, Character character, ActivityAdviceBase.ActivityAdviceRule rule)
    {
        ActivityCategoryAdvice advice = new ActivityCategoryAdvice();
        advice.activityCategory = AdviceHelper.GetActivityCategoryForKey(opinion.associatedString);
        if (advice.activityCategory != ActivityCategoryAdvice.ActivityCategory.Unknown)
        {
            advice.rule = rule;
            Advice adviceToInit = advice;
            InitAdvice(ref adviceToInit, character);
            return advice;
        }
        return null;
    }






    /// <summary>
    /// Returns conversation-topic advice whose info category is derived from the opinion for
    /// judgementSubject, or null when the opinion's group is not "judgement".
    /// </summary>
    private static Advice GetAdviceForJudgementOpinion(CharacterOpinion opinion, Character judgementSubject)
    {
        if (ToolBox.StringCompare(opinion.@group, "judgement"))
        {
            CharacterInfoCategory category = OpinionHelper.ConvertToCharacterInfo(opinion, judgementSubject);

            InteractionTopicAdvice advice = new InteractionTopicAdvice();
            advice.infoCategory = category;
            return advice;
        }
        return null;
    }

    /// <summary>
    /// Works like GetAdviceForJudgementOpinion but names the subject's specific activity: the
    /// category is resolved to judgementSubject's associated key. isInterest is true only for the
    /// three Interest and three GuiltyPleasure categories.
    /// </summary>
    private static Advice GetSubjectAdviceForJudgementOpinion(CharacterOpinion opinion, Character judgementSubject)
    {
        if (ToolBox.StringCompare(opinion.@group, "judgement"))
        {
            CharacterInfoCategory category = OpinionHelper.ConvertToCharacterInfo(opinion, judgementSubject);

            SubjectAdvice advice = new SubjectAdvice();
            advice.activityKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(judgementSubject, category);
            advice.isInterest = (category == CharacterInfoCategory.Interest1) || (category == CharacterInfoCategory.Interest2) ||
                (category == CharacterInfoCategory.Interest3) || (category == CharacterInfoCategory.GuiltyPleasure1) ||
                (category == CharacterInfoCategory.GuiltyPleasure2) || (category == CharacterInfoCategory.GuiltyPleasure3);
            return advice;
        }
        return null;
    }

    /// <summary>
    /// Sets the advice period and target and ignores null advice. startDate is the current game
    /// time, and endDate adds the number of days in the "#baseCompromiseLength" Value cell of the
    /// rewards table, so a value of 7 ends the advice seven days after it starts. The table is read
    /// again on every call.
    /// </summary>
    private static void InitAdvice(ref Advice advice, Character character)
    {
        if (advice != null)
        {
            advice.startDate = GameWorld.GameTime.CurrentDateTime;
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("rewards");
            int compromiseLengthDays = Convert.ToInt32(table.GetValue("#baseCompromiseLength", "Value"));
            DateTime startDate = advice.startDate;
            TimeSpan span = TimeSpan.FromDays((double)compromiseLengthDays);
            advice.endDate = startDate + span;
            advice.targetCharacterID = character.GetCharacterID();
        }
    }


    

    private static string ProcessMessageRule(string ruleStr, string key, CharacterOpinion opinion)
    {
        if (!string.IsNullOrEmpty(ruleStr) && (ruleStr.Length > 2))
        {
            string ruleName = ruleStr.Substring(1, ruleStr.Length - 2);
            if (ToolBox.StringCompare(ruleName, "simple"))
            {
                return "@character " + GameText.GetString(key + "_display");
            }
            if (ToolBox.StringCompare(ruleName, "simplePossessive"))
            {
                return ("@character's " + GameText.GetString(key + "_display"));
            }
        }
        Debug.LogError("Unknown rule " + ruleStr + " when processing problem message text");
        return string.Empty;
    }
}
