/*
 * Builds one line of character dialogue about another character. Callers first set the speaking
 * and addressed characters, an activity key and score, and/or a judgement category and score, plus
 * agreement and affair flags, and then call MakeComment. MakeComment writes an activity sentence
 * and then a judgement sentence, each picked from a spreadsheet table by score, a row symbol and a
 * criteria string, and appends emoticon markers based on the scores. The two StringBuilders are
 * reused and cleared on every MakeComment call. Reset clears the inputs so a stale key or category
 * from the last comment is not reused.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CommentBuilder
{
    //Structures
    private string activityKey;
    private string associatedActivityKey;//For shared activities this is the key for the other character's interest
    /// <summary>
    /// Matched against the integer score column of activity_status rows. A value of 3 or -3
    /// switches the criteria to agree/disagree, the value is halved before choosing an emoticon,
    /// and its sign is compared with judgementScore.
    /// </summary>
    private int activityScore;
    private int judgementScore;

    /// <summary>
    /// None means there is no judgement sentence; if the activity key is also empty, MakeComment
    /// returns null.
    /// </summary>
    private CharacterInfoCategory judgementCategory = CharacterInfoCategory.None;
    private Character commentingCharacter;
    private Character characterBeingRespondedTo;
    private bool isActivityShared;//If this is true then it is not a judgement comment but a comment about sharing an activity
    private bool areCharactersHavingAffair;
    /// <summary>
    /// Read only when activityScore is exactly 3 or -3, to choose between the "agree" and
    /// "disagree" criteria.
    /// </summary>
    private bool commenterDoesAgreeWithActivityScore;

    /// <summary>
    /// Holds the comment while it is being built; emoticonStringBuilder collects emoticon markers
    /// until WriteEmoticon flushes them into this builder.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();
    private StringBuilder emoticonStringBuilder = new StringBuilder();

    public CommentBuilder() {
    }

	/// <summary>
	/// Clears every input but not the builders; MakeComment clears those itself.
	/// </summary>
	public void Reset() {
        activityKey = string.Empty;
        associatedActivityKey = string.Empty;
        activityScore = 0;
        judgementCategory = CharacterInfoCategory.None;
        judgementScore = 0;
        commentingCharacter = null;
        characterBeingRespondedTo = null;
        isActivityShared = false;
        areCharactersHavingAffair = false;
        commenterDoesAgreeWithActivityScore = false;
    }

    public void SetCharacters(Character commentingCharacter, Character characterBeingRespondedTo) {
        this.commentingCharacter = commentingCharacter;
        this.characterBeingRespondedTo = characterBeingRespondedTo;
    }

    /// <summary>
    /// The flag is read when this is called, so UpdateActivity must run first: for a shared
    /// activity the argument is ignored and the previous value is kept (false after Reset).
    /// </summary>
    public void SetCommenterDoesAgreeWithActivityScore(bool doesAgree) {
        if (isActivityShared == false) {
            commenterDoesAgreeWithActivityScore = doesAgree;
        }
    }

    public void SetCharactersHavingAffair(bool havingAffair) {
        areCharactersHavingAffair = havingAffair;
    }

    /// <summary>
    /// A null or empty activityKey means MakeComment writes no activity sentence.
    /// </summary>
    public void UpdateActivity(string activityKey, string associatedKey, int score, bool isShared) {
        this.activityKey = activityKey;
        associatedActivityKey = associatedKey;
        activityScore = score;
        isActivityShared = isShared;
    }

    public void UpdateJudgement(CharacterInfoCategory category, int score) {
        judgementCategory = category;
        judgementScore = score;
    }

    /// <summary>
    /// Returns null when there is neither an activity nor a judgement. Otherwise the activity
    /// sentence is written first, then the judgement sentence, which joins onto it with a
    /// connective, then the emoticons.
    /// </summary>
    public string MakeComment() {
        bool hasActivity = !string.IsNullOrEmpty(activityKey);

        if (judgementCategory == CharacterInfoCategory.None && !hasActivity)
            return null;

        ToolBox.Clear(emoticonStringBuilder);
        ToolBox.Clear(stringBuilder);

        if (hasActivity) {
            WriteActivity(stringBuilder);

            //Emoticons
            if (activityScore != 0) {
                // The score is halved before mapping. For example, 3 gives 1.5, which is above 1
                // and yields "@:)@:]", while -1 gives -0.5, which is not below -0.5 and yields
                // "@:[".
                emoticonStringBuilder.Append(EmoticonHelper.GetEmoticonForWeightedPostScore(activityScore / 2f));
            }
        }

        if (judgementCategory != CharacterInfoCategory.None) { 
            
            // Unity's Mathf.Sign returns 1 for zero, so a score of 0 counts as positive. When the
            // signs differ, the activity's emoticon is flushed right after its own clause. When
            // they match, both emoticons stay together at the end.
            if (hasActivity && Mathf.Sign(judgementScore) != Mathf.Sign(activityScore)) {
                WriteEmoticon(stringBuilder, emoticonStringBuilder);
            }

            // Passing hasActivity makes the judgement start with a connective that links it to the
            // activity sentence already in the builder.
            WriteJudgement(stringBuilder, hasActivity);

            //Emoticons
            if (judgementScore != 0) {
                emoticonStringBuilder.Append(EmoticonHelper.GetEmoticonForWeightedPostScore(judgementScore / 2f));
            }
        }
        
        // Appends a space and any remaining markers, then empties the emoticon builder.
        WriteEmoticon(stringBuilder, emoticonStringBuilder);
        
        return stringBuilder.ToString();
    }

    //Activity Comment
    private void WriteActivity(StringBuilder sb) {
        // Rows are filtered by symbol "sharedActivityComment" or "otherActivityComment", so shared
        // and one-sided activities draw from different lines of the same table.
        SpreadsheetTable table = GetActivitySpreadsheetTable();

        string commentType = string.Empty;
        if (isActivityShared) {
            commentType = "sharedActivityComment";
        } else {
            commentType = "otherActivityComment";
        }

        string criteria = GetActivityCriteria();

        // If no row matches, this is an empty string, and nothing is appended for the activity.
        string text = ExtractRowTextFromSpreadsheet(activityScore, criteria, commentType, table);

        //Replace marker with text
        if (text.Contains("@foodDish")) {
            sb.Append(text.Replace("@foodDish", GetFoodString()));
        }
        else if (text.Contains("@activity_inf")) {
            sb.Append(text.Replace("@activity_inf", GetActivityString(false)));
        }
        else if (text.Contains("@activity_pp")) {
            sb.Append(text.Replace("@activity_pp", GetActivityString(true)));
        }
        else if (text.Contains("@activity")) {
            sb.Append(text.Replace("@activity", GetActivityString(true)));
        }
        else {
            // Used when no food or activity marker is present. A line with no markers at all
            // passes through unchanged.
            sb.Append(text.Replace("@interest", GameText.GetString(associatedActivityKey)));
        }

        //Capitalise first char
        if (sb.Length > 0 && char.IsLower(sb[0])) {
            char c = char.ToUpper(sb[0]);
            sb.Remove(0, 1);
            sb.Insert(0, c);
        }
    }

    private SpreadsheetTable GetActivitySpreadsheetTable() {
        var sheet = SpreadsheetDatabase.Instance;

        return sheet.GetTable("activity_status");
    }

    //Judgement Comment
    private void WriteJudgement(StringBuilder sb, bool afterActivity) {
        // For categories other than personality and horoscope, the criteria stays empty, so the
        // row search falls back to rows whose criteria cell is blank.
        SpreadsheetTable table = GetJudgementSpreadsheetTable(judgementCategory);

        string criteria = string.Empty;

        switch (judgementCategory) {
            case CharacterInfoCategory.PersonalityActiveRelaxed:
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                //Criteria for personalities is based on the commenting character's traits. 
                //Apparently they can be a hypocrite towards their feelings about the other character.
                criteria = GetPersonalityCriteria(commentingCharacter, judgementCategory);
                break;

            case CharacterInfoCategory.Horoscope:
                //Criteria for Horoscope is based on whether both the commenter and other character believe in horoscopes.
                //These two parameters are used to provide flavour to what is normally neutral (positive) comment.
                if (characterBeingRespondedTo.Personality.horoscopeBelief == false) {
                    if (commentingCharacter.Personality.horoscopeBelief == false) {
                        criteria = "neitherBelieves";
                    }
                    else {
                        criteria = "commenterBelieves";
                    }
                }
                else if (commentingCharacter.Personality.horoscopeBelief == false) {
                    criteria = "otherBelieves";
                }
                break;
        }

        // The category table is passed straight in; GetJudgementSpreadsheetTable returns null for
        // categories it does not list.
        string text = ExtractRowTextFromSpreadsheet(judgementScore, criteria, "judgementComment", table);

        //There is a chance not all rows in the csv have been filled out thus can result in empty comments.
        if (string.IsNullOrEmpty(text) == false) {
            //Special case
            //Activity comment is done so need to insert a 'while/and' or 'though/but' in front
            int judgementBeginIndex = sb.Length;
            string whileAndThough = string.Empty;
            string orButWhile = string.Empty;

            //Grammar
            if (afterActivity == true) {
                sb.Append(' ');
                // Matching signs (with zero counting as positive) give the AsWell/And connectives,
                // and opposite signs give Though/But, each worded for the commenter's speechVoice.
                if (Mathf.Sign(activityScore) == Mathf.Sign(judgementScore)) {
                    whileAndThough = DialogueHelper.GetGrammarString(DialogueGrammar.AsWell, commentingCharacter.speechVoice);
                    orButWhile = DialogueHelper.GetGrammarString(DialogueGrammar.And, commentingCharacter.speechVoice);
                }
                else {
                    whileAndThough = DialogueHelper.GetGrammarString(DialogueGrammar.Though, commentingCharacter.speechVoice);
                    orButWhile = DialogueHelper.GetGrammarString(DialogueGrammar.But, commentingCharacter.speechVoice);
                }
            }

            sb.Append(ReplaceJudgementSymbols(text, judgementCategory));
            if (afterActivity == false) {
                // With no activity the connective markers are simply removed. That can leave stray
                // spaces, which the next two checks tidy up.
                sb.Replace("@aswellThoughBlank", string.Empty);
                sb.Replace("@andButBlank", string.Empty);

                // Removes a space left before the final character. For example, "Nice hair
                // @andButBlank." becomes "Nice hair ." and then "Nice hair.".
                if (sb[sb.Length - 2] == ' ') {
                    sb.Remove(sb.Length - 2, 1);
                }
                // Here the builder holds only the judgement, so a template that began with a
                // marker loses its leading space.
                if (sb[0] == ' ') {
                    sb.Remove(0, 1);
                }
            }
            else {
                // Replace runs over the whole builder, including the activity sentence already
                // written.
                sb.Replace("@aswellThoughBlank", whileAndThough);
                sb.Replace("@andButBlank", orButWhile);
            }

            //First alphabet letters to uppercase
            for (int i = judgementBeginIndex; i < sb.Length; i++) {
                if (char.IsLetterOrDigit(sb[i]) == true) {
                    char c = sb[i];
                    if (char.IsLower(c) == true) {
                        sb.Remove(i, 1);
                        sb.Insert(i, char.ToUpper(c));
                    }
                    break;
                }
            }
        }
        else {
            // No row matched, so nothing is added for the judgement and only the emoticons follow.
            Debug.Log("Line is empty for category " + judgementCategory + " with score " + judgementScore);
        }
    }

    /// <summary>
    /// Both calls in MakeComment pass no position, so the append branch runs and puts a space
    /// before the markers. Clearing emoticonSB afterwards stops markers from being written twice.
    /// </summary>
    private void WriteEmoticon(StringBuilder sb, StringBuilder emoticonSB, int insertPosition = -1) {
        if (insertPosition > -1 && insertPosition < sb.Length) {
            sb.Insert(insertPosition, emoticonSB.ToString());
        }
        else {
            sb.Append(" ");
            sb.Append(emoticonSB.ToString());
        }

        ToolBox.Clear(emoticonSB);
    }

    //============
    private SpreadsheetTable GetJudgementSpreadsheetTable(CharacterInfoCategory infoCategory) {
        var sheet = SpreadsheetDatabase.Instance;

        switch (infoCategory) {
            case CharacterInfoCategory.BadHabit:
                return sheet.GetTable("bad_habits_status");
            case CharacterInfoCategory.Clothes:
                return sheet.GetTable("clothes_status");
            case CharacterInfoCategory.Contact:
                return sheet.GetTable("contact_status");
            case CharacterInfoCategory.EyeColour:
                return sheet.GetTable("eye_colour_status");
            case CharacterInfoCategory.Facial:
                if (commentingCharacter.genderNumber == 0) {
                    return sheet.GetTable("facial_hair_status");
                }
                else {
                    return sheet.GetTable("make_up_status");
                }
            case CharacterInfoCategory.GoodHabit:
                return sheet.GetTable("good_habits_status");
            case CharacterInfoCategory.GuiltyPleasure1:
            case CharacterInfoCategory.GuiltyPleasure2:
            case CharacterInfoCategory.GuiltyPleasure3:
                return sheet.GetTable("guilty_pleasures_status");
            case CharacterInfoCategory.HairColour:
                return sheet.GetTable("hair_colour_status");
            case CharacterInfoCategory.Hairstyle:
                return sheet.GetTable("hairstyle_status");
            case CharacterInfoCategory.Horoscope:
                return sheet.GetTable("horoscope_status");
            case CharacterInfoCategory.Interest1:
            case CharacterInfoCategory.Interest2:
            case CharacterInfoCategory.Interest3:
                return sheet.GetTable("interests_status");
            case CharacterInfoCategory.Occupation:
                return sheet.GetTable("occupation_status");
            case CharacterInfoCategory.PersonalityActiveRelaxed:
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                return sheet.GetTable("personality_status");
        }

        return null;
    }

    //Returns a string found in a spreadsheet with a given score, criteria & symbol
    private string ExtractRowTextFromSpreadsheet(int score, string criteria, string symbol, SpreadsheetTable spreadsheetTable) {
        // Column layout: 0 key, 1 score, 2 criteria, 3 symbol, 4 text. Row 0 is skipped. int.Parse
        // throws FormatException if a row with a matching symbol has a non-numeric score cell.
        var table = spreadsheetTable.arrayData;

        int preferredMatch = -1; //Preferred row has score, criteria AND symbol.
        int possibleMatch = -1; //Possible row has score and symbol, with NO criteria. This is defaulted to if preferred row is not found.

        //First row is header names
        for (int r = 1; r < table.Length; r++) {
            //Compare symbols. Symbol or @[Symbol] is the 4th column
            if (ToolBox.StringCompare(table[r][3], symbol)) {
                //Score of row is the 2nd column 
                int rowScore = (int.Parse(table[r][1]));

                //Compare scores
                if (rowScore == score) {
                    //Compare criteria. 3rd column in the table
                    if (ToolBox.StringCompare(table[r][2], criteria)) {
                        // An exact match ends the search. For example, with score 2 and criteria
                        // "agree", a row (2, "", symbol) at row 5 and (2, "agree", symbol) at row
                        // 7 give row 7.
                        preferredMatch = r;
                        break;
                    }
                    else if (string.IsNullOrEmpty(table[r][2])) {
                        // Not a break, so the last blank-criteria match seen before any exact
                        // match is kept as the fallback.
                        possibleMatch = r;
                    }
                }
            }
        }

        int confirmedMatch = (preferredMatch < 0 ? possibleMatch : preferredMatch);

        if (confirmedMatch >= 0) {
            //5th column holds the text
            //Convert a certain word in the database.
            if (commentingCharacter != null) {
                // Passes column 0 with the commenter's speechVoice to DialogueHelper instead of
                // reading the text column directly.
                return DialogueHelper.GetStringForVoiceType(table[confirmedMatch][0], commentingCharacter.speechVoice);
            }
            else {
                // Without a commenting character, the raw text in column 4 is returned.
                return table[confirmedMatch][4];
            }
        }
        else {
            // Callers treat an empty result as "no line"; WriteJudgement logs it.
            return string.Empty;
        }
    }

    //Special case to replace seprate symbols for certain text
    private string ReplaceJudgementSymbols(string text, CharacterInfoCategory infoCategory) {

        // Each value is taken from commentingCharacter, not from characterBeingRespondedTo.
        switch (infoCategory) {
            case CharacterInfoCategory.BadHabit:
                text = text.Replace("@badhabit", GameText.GetString(CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(commentingCharacter, infoCategory)));
                break;
            case CharacterInfoCategory.EyeColour:
                // The key is "#eyeColour" with the colour index appended; for example, colour_eyes
                // 2 gives "#eyeColour2".
                text = text.Replace("@eyeColour", GameText.GetString("#eyeColour" + commentingCharacter.Appearance.colour_eyes));
                break;
            case CharacterInfoCategory.Facial:
                if (commentingCharacter.genderNumber == 0) {
                    var sheet = SpreadsheetDatabase.Instance.GetTable("facial_hair");

                    // The facial hair index is used directly as a row index into the facial_hair
                    // table, and column 0 of that row is the text key.
                    string key = sheet.arrayData[commentingCharacter.Appearance.facial_hair][0];
                    text = text.Replace("@facialHair", GameText.GetString(key));
                }
                else {
                    var sheet = SpreadsheetDatabase.Instance.GetTable("make_up");
                    string key = sheet.arrayData[commentingCharacter.Appearance.make_up][0];
                    text = text.Replace("@makeUp", GameText.GetString(key));
                }
                break;
            case CharacterInfoCategory.GoodHabit:
                text = text.Replace("@goodhabit", GameText.GetString(CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(commentingCharacter, infoCategory)));
                break;
            case CharacterInfoCategory.GuiltyPleasure1:
            case CharacterInfoCategory.GuiltyPleasure2:
            case CharacterInfoCategory.GuiltyPleasure3:
                string keyG = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(commentingCharacter, infoCategory);
                // The _pp and _inf markers are replaced before the bare "@guiltyPleasure" marker,
                // which is a prefix of both.
                text = text.Replace("@guiltyPleasure_pp", InterestOccupationHelper.GetActiveInterestString(keyG, true));
                text = text.Replace("@guiltyPleasure_inf", InterestOccupationHelper.GetActiveInterestString(keyG, false));
                text = text.Replace("@guiltyPleasure", GameText.GetString(keyG));
                break;
            case CharacterInfoCategory.HairColour:
                text = text.Replace("@hairColour", GameText.GetString("#hairColour" + commentingCharacter.Appearance.colour_hair));
                break;
            case CharacterInfoCategory.Horoscope:
                text = text.Replace("@horoscope", GameText.GetString("#horoscope" + commentingCharacter.horoscopeNumber));
                break;
            case CharacterInfoCategory.Interest1:
            case CharacterInfoCategory.Interest2:
            case CharacterInfoCategory.Interest3:
                string keyI = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(commentingCharacter, infoCategory);
                // Same order as for guilty pleasures: the suffixed markers come first so the bare
                // "@interest" replacement does not break them.
                text = text.Replace("@interest_pp", InterestOccupationHelper.GetActiveInterestString(keyI, true));
                text = text.Replace("@interest_inf", InterestOccupationHelper.GetActiveInterestString(keyI, false));
                text = text.Replace("@interest", GameText.GetString(keyI));
                break;
            case CharacterInfoCategory.Occupation:
                // Uses GetOccupationString with true, unlike the activity helpers, which pick
                // present participle or infinitive by marker.
                text = text.Replace("@occupation", InterestOccupationHelper.GetOccupationString(commentingCharacter.Occupation.occupationKey, true));
                break;
        }
        return text;
    }

    /// <summary>
    /// Each personality axis maps one boolean trait to one of two criteria strings; any other
    /// category returns empty.
    /// </summary>
    private string GetPersonalityCriteria(Character eventCharacter, CharacterInfoCategory infoCategory) {
        if (infoCategory == CharacterInfoCategory.PersonalityActiveRelaxed) {
            return (eventCharacter.Personality.pActive == true) ? "active" : "relaxed";
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityMethodicalCarefree) {
            return (eventCharacter.Personality.pControl == true) ? "controlling" : "carefree";
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityExtrovertIntrovert) {
            return (eventCharacter.Personality.pIntro == true) ? "introvert" : "extrovert";
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityTraditionalExperimental) {
            return (eventCharacter.Personality.pOld == true) ? "old" : "new";
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityRomanticSpicy) {
            return (eventCharacter.Personality.pRom == true) ? "romantic" : "spicy";
        }
        else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Priority: a score of ±3 gives agree/disagree, even during an affair. Otherwise an affair
    /// gives "affair", and otherwise the activity's category (column 3 of the activities table) is
    /// used if it is one of four known values. Anything else returns empty, which selects
    /// blank-criteria rows.
    /// </summary>
    private string GetActivityCriteria() {
        //Stronger comments are either agree or disagree
        if (activityScore == 3 || activityScore == -3) {
            return (commenterDoesAgreeWithActivityScore == false) ? "disagree" : "agree";
        }
        else if (areCharactersHavingAffair == true) {
            return "affair";
        }
        else {
            var sheet = SpreadsheetDatabase.Instance;
            var table = sheet.GetTable("activities");
            var row = table.GetRowByKey(activityKey);

            if (row != null) {
                string activityCategory = row.GetValueFromColumnIndex(3);

                if (ToolBox.StringCompare(activityCategory, "eating")) {
                    return "eating";
                }
                else if (ToolBox.StringCompare(activityCategory, "work")) {
                    return "work";
                }
                else if (ToolBox.StringCompare(activityCategory, "romantic")) {
                    return "romantic";
                }
                else if (ToolBox.StringCompare(activityCategory, "spicy")) {
                    return "spicy";
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// With an associated key, only the "interest-do" and "interest-research" categories return
    /// text; other categories, or a missing row, fall through and return activityKey itself.
    /// </summary>
    private string GetActivityString(bool usePresentParticiple) {
        var sheet = SpreadsheetDatabase.Instance;
        var table = sheet.GetTable("activities");
        var row = table.GetRowByKey(activityKey);

        if (row != null) {
            string activityCategory = row.GetValueFromColumnIndex(3);

            if (string.IsNullOrEmpty(associatedActivityKey) == false) {
                if (ToolBox.StringCompare(activityCategory, "interest-do")) {
                    // For "interest-do", the phrase comes from the associated interest, not from
                    // the activity.
                    return InterestOccupationHelper.GetActiveInterestString(associatedActivityKey, usePresentParticiple);
                }
                else if (ToolBox.StringCompare(activityCategory, "interest-research")) {
                    // For "interest-research", the activity's phrase is used with its @interest
                    // marker filled from the associated key.
                    return ActivityHelper.GetActivityString(activityKey, usePresentParticiple).Replace("@interest", GameText.GetString(associatedActivityKey));
                }
            }
            else {
                return ActivityHelper.GetActivityString(activityKey, usePresentParticiple);
            }
        }

        return activityKey;
    }

    private string GetFoodString() {
        return GameText.GetString(associatedActivityKey);
    }
}
