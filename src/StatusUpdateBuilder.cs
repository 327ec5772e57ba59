/*
 * Builds a social status update string from up to four scored categories: activity, other
 * activity, location and judgement. Callers fill these through UpdateCategory and SetCharacters
 * after a one-time Init. MakeStatus takes the category with the largest absolute score as the main
 * subject. It then scans a voice-specific template table for the row whose extra columns cover
 * exactly the in-use categories with the fewest filled columns. Each template part is resolved in
 * turn: [@symbol] markers take text from per-subject tables chosen by score and a criteria string,
 * conjunction symbols follow the sign of consecutive scores, and emoticons go where the score sign
 * changes. A final pass fills the remaining @ symbols with activity, location, character and town
 * text, and state lives in fields and shared StringBuilders, so ResetAll between updates keeps
 * earlier flags and characters from leaking into the next one.
 */
using System.Text;
using UnityEngine;

public class StatusUpdateBuilder
{
    #region Constants

    private const string defaultActivity = "#activityName05";
    private const string defaultOtherActivity = "#activityName51";
    private const string defaultLocation = "#location001";
    private const string defaultJudgementCategory = "Clothes";

    #endregion

    /// <summary>
    /// Row key (column 0) of the template used by the last successful MakeStatus; set to empty when
    /// a main subject was chosen but no template row fitted.
    /// </summary>
    public string templateKeyUsed;
    /// <summary>
    /// Category of the record that won the main-subject choice in the last MakeStatus call that got
    /// that far; ResetAll does not clear it.
    /// </summary>
    public StatusUpdateScoringSubject mainSubject;

    /// <summary>
    /// The four category records; Init tags each with its subject type and stores the same objects
    /// in scoringDataArray, so edits through either the named field or the array are seen by both.
    /// </summary>
    public StatusUpdateScoringData activityScoring = new StatusUpdateScoringData();
    public StatusUpdateScoringData otherActivityScoring = new StatusUpdateScoringData();
    public StatusUpdateScoringData judgementScoring = new StatusUpdateScoringData();
    public StatusUpdateScoringData locationScoring = new StatusUpdateScoringData();

    /// <summary>
    /// Recomputed by ResolveActivitySubjectType at the start of each MakeStatus; it decides whether
    /// activity is written as "eating" in template lookups and which criteria the activity and
    /// location parts use.
    /// </summary>
    private StatusUpdateActivityScoringSubject activityScoringSubject;

    /// <summary>
    /// Situation flags read while matching template rows (isActivityShared, isReplannedActivity)
    /// and while choosing criteria strings; ResetAll clears these four, so callers set them after
    /// resetting.
    /// </summary>
    public bool isActivityShared;
    public bool areCharactersPartners;
    public bool areCharactersHavingAffair;
    public bool isReplannedActivity;
    /// <summary>
    /// When true, symbol resolution, conjunction replacement and the final symbol pass are all
    /// skipped, leaving the template's raw @ and [@ ] markers in the output.
    /// </summary>
    public bool showSymbols;
    /// <summary>
    /// When false, WriteEmoticon writes nothing, so the status carries no emoticons.
    /// </summary>
    public bool writeEmoticons = true;
        
    /// <summary>
    /// Fixed order activity, otherActivity, location, judgement, filled by Init; the entries are
    /// null until Init runs. The order breaks score ties: GetMostImportantSubjectData keeps the
    /// later entry, MakeStatus keeps the earlier one.
    /// </summary>
    private StatusUpdateScoringData[] scoringDataArray = new StatusUpdateScoringData[4];
        
    /// <summary>
    /// One template table per speech voice; MakeStatus picks one from postingCharacter.speechVoice
    /// and keeps the normal table for any voice not listed or when there is no poster.
    /// </summary>
    private SpreadsheetTable templateSpreadsheetTableNormal;
    private SpreadsheetTable templateSpreadsheetTablePosh;
    private SpreadsheetTable templateSpreadsheetTableEarthy;
    private SpreadsheetTable templateSpreadsheetTableTrendy;
    private SpreadsheetTable templateSpreadsheetTableNerdy;

    /// <summary>
    /// Reused across calls and cleared at the start of each build; MakeStatus returns ToString of
    /// it, a new string, so later reuse of the builder does not change text already returned. The
    /// emoticon builder holds emoticons waiting to be placed.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();
    private StringBuilder emoticonStringBuilder = new StringBuilder();

    /// <summary>
    /// The poster drives voice, personality, own-house and conjunction wording; the tagged
    /// character drives judgement text and relationship text. Judgement resolution reads
    /// taggedCharacter members, so it must be set whenever judgement data is in use.
    /// </summary>
    private Character postingCharacter;
    private Character taggedCharacter;

    #region Init

    /// <summary>
    /// Must run once before any other method, because until then scoringDataArray holds nulls and
    /// the template table fields are unset. The five template tables are fetched once here, while
    /// the other tables are fetched on every lookup.
    /// </summary>
    public void Init()
    {
        activityScoring.scoringSubjectType = StatusUpdateScoringSubject.Activity;
        otherActivityScoring.scoringSubjectType = StatusUpdateScoringSubject.OtherActivity;
        locationScoring.scoringSubjectType = StatusUpdateScoringSubject.Location;
        judgementScoring.scoringSubjectType = StatusUpdateScoringSubject.Judgement;

        scoringDataArray[0] = activityScoring;
        scoringDataArray[1] = otherActivityScoring;
        scoringDataArray[2] = locationScoring;
        scoringDataArray[3] = judgementScoring;

        templateSpreadsheetTableNormal = SpreadsheetDatabase.Instance.GetTable("status_templates");
        templateSpreadsheetTablePosh = SpreadsheetDatabase.Instance.GetTable("status_templates_posh");
        templateSpreadsheetTableEarthy = SpreadsheetDatabase.Instance.GetTable("status_templates_earthy");
        templateSpreadsheetTableTrendy = SpreadsheetDatabase.Instance.GetTable("status_templates_trendy");
        templateSpreadsheetTableNerdy = SpreadsheetDatabase.Instance.GetTable("status_templates_nerdy");
    }

    #endregion

    #region Resetting

    /// <summary>
    /// Clears the four records, both characters and the four situation flags, but leaves
    /// showSymbols, writeEmoticons, mainSubject and templateKeyUsed as they are.
    /// </summary>
    public void ResetAll()
    {
        for (int i = 0; i < scoringDataArray.Length; i++)
        {
            scoringDataArray[i].Reset();
        }

        postingCharacter = null;
        taggedCharacter = null;
        isActivityShared = false;
        areCharactersPartners = false;
        areCharactersHavingAffair = false;
        isReplannedActivity = false;
    }

    /// <summary>
    /// Resets only the record whose type matches; each type is stored once, so the loop stops at
    /// the first hit, and a type not in the array changes nothing.
    /// </summary>
    public void ResetCategory(StatusUpdateScoringSubject scoringSubjectType)
    {
        for (int i = 0; i < scoringDataArray.Length; i++)
        {
            if (scoringDataArray[i].scoringSubjectType == scoringSubjectType)
            {
                scoringDataArray[i].Reset();
                break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Stores both characters until ResetAll clears them; voice choice, conjunction text, own-house
    /// checks and judgement text all read them during MakeStatus.
    /// </summary>
    public void SetCharacters(Character postingCharacter, Character taggedCharacter)
    {
        this.postingCharacter = postingCharacter;
        this.taggedCharacter = taggedCharacter;
    }

    /// <summary>
    /// Overwrites score, subject and key of the matching record and marks it in use; MakeStatus
    /// only counts records with useData set, so this is how a category enters the next status.
    /// </summary>
    public void UpdateCategory(StatusUpdateScoringSubject subjectType, int score, string subject, string associatedKey)
    {
        for (int i = 0; i < scoringDataArray.Length; i++)
        {
            if (scoringDataArray[i].scoringSubjectType == subjectType)
            {
                scoringDataArray[i].score = score;
                scoringDataArray[i].subject = subject;
                scoringDataArray[i].associatedKey = associatedKey;
                scoringDataArray[i].useData = true;
                break;
            }
        }
    }
        
    /// <summary>
    /// Returns the in-use record with the largest absolute score. Because the test is &gt;=, a
    /// later entry wins a tie: activity 2 and judgement -2 gives judgement. With nothing in use it
    /// returns activityScoring, and it does not apply MakeStatus's eating or replanned override.
    /// </summary>
    public StatusUpdateScoringData GetMostImportantSubjectData()
    {
        // Let's find the highest scoring data
        int highestScore = int.MinValue;
        int highScoreIndex = 0; // default is the activity data
            
        for (int i = 0; i < scoringDataArray.Length; i++)
        {
            if (scoringDataArray[i].useData
                && Mathf.Abs(scoringDataArray[i].score) >= highestScore)
            {
                highestScore = Mathf.Abs(scoringDataArray[i].score);
                highScoreIndex = i;
            }
        }

        return scoringDataArray[highScoreIndex];
    }

    #region Building

    public string MakeStatus()
    {
        // Must run first: GetSpreadsheetStringForScoringCategory and the criteria choices below
        // read activityScoringSubject, which this sets.
        ResolveActivitySubjectType();

        // Check if the location was a home for establishing our spreadsheet town setting
        bool isHomeString = locationScoring.subject.Contains(LocationHelper.homeString);
        int highestScore = int.MinValue;

        // Let's find the highest scoring data
        StatusUpdateScoringData dataWithHighestScore = null;
        int scoringDataCount = 0; // how many categories do we have?
        // Counts in-use categories and keeps the first with the largest absolute score; strict >
        // means a tie keeps the earlier entry, so activity 2 and location -2 leaves activity as
        // main.
        for (int i = 0; i < scoringDataArray.Length; i++)
        {
            if (scoringDataArray[i].useData)
            {
                scoringDataCount++;

                if (Mathf.Abs(scoringDataArray[i].score) > highestScore)
                {
                    highestScore = Mathf.Abs(scoringDataArray[i].score);
                    dataWithHighestScore = scoringDataArray[i];
                }
            }
        }

        // Eating
        if (activityScoring.useData && activityScoringSubject == StatusUpdateActivityScoringSubject.EatingActivity
            || otherActivityScoring.useData && (otherActivityScoring.score > 2 || otherActivityScoring.score < -2) 
            || isReplannedActivity)
        {
            // The override makes activity the main subject for an eating activity, for an
            // other-activity score beyond ±2 (3 or -3 qualifies, 2 does not), or for a replanned
            // activity. If activity was not in use it is switched on and counted, so the coverage
            // test below expects it as well.
            if (!activityScoring.useData)
            {
                scoringDataCount++;
            }
            activityScoring.useData = true;
            dataWithHighestScore = activityScoring;
        }
        
        // If we haven't logged any data, we don't need to make a status update!
        if (scoringDataCount == 0)
        {
            return null;
        }

        if (dataWithHighestScore != null) // if we're actually going to be able to post something!
        {
            mainSubject = dataWithHighestScore.scoringSubjectType;

            SpreadsheetTable templateSpreadsheetTable = templateSpreadsheetTableNormal;
            if (postingCharacter != null)
            {
                switch (postingCharacter.speechVoice)
                {
                    case (int)SpeechVoice.Posh:
                        templateSpreadsheetTable = templateSpreadsheetTablePosh;
                        break;
                    case (int)SpeechVoice.Earthy:
                        templateSpreadsheetTable = templateSpreadsheetTableEarthy;
                        break;
                    case (int)SpeechVoice.Trendy:
                        templateSpreadsheetTable = templateSpreadsheetTableTrendy;
                        break;
                    case (int)SpeechVoice.Nerdy:
                        templateSpreadsheetTable = templateSpreadsheetTableNerdy;
                        break;
                }
            }

            string matchingScoringCategoryString = GetSpreadsheetStringForScoringCategory(dataWithHighestScore.scoringSubjectType);
            // Rows are matched on column 4 against the main subject's category string, which is
            // "eating" rather than "activity" for eating activities. A row qualifies when its
            // extra columns cover exactly the in-use categories; among those the one with fewest
            // filled extra columns wins, and strict < keeps the earliest row on a tie. Row 0 is
            // never examined.
            int highestCoveredRowIndex = -1;
            int lowestColumnsCombined = int.MaxValue;

            // Finding spreadsheet row for the status
            for (int i = 1; i < templateSpreadsheetTable.arrayData.Length; i++)
            {
                // Does the scoring data's subject line up?
                if (ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][4], matchingScoringCategoryString))
                {
                    // Is activity shared?
                    if ((isActivityShared && ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][1], "yes"))
                        || (!isActivityShared && ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][1], "no")))
                    {
                        string homeString = isHomeString ? "home" : "public"; // Is home or public string?
                        // Must match "either" or home/public location
                        if (ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][2], "either") 
                            || ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][2], homeString))
                        {
                            // Column 3 filters rows only when activity is the main subject: a
                            // normal activity skips rows marked "yes", a replanned one skips rows
                            // marked "no", and any other value passes either way.
                            if (dataWithHighestScore == activityScoring
                                && (!isReplannedActivity && ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][3], "yes")
                                || isReplannedActivity && ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][3], "no")))
                            {
                                continue; // The row's replanned setting doesn't match the activity
                            }
                            
                            int numberOfCoveredCategories = 1; // first criteria (partial or full) is always matched
                            // Each other in-use category counts once if any of columns 5 to 7
                            // names it. Categories a row lists that are not in use add nothing, so
                            // such rows can still match, and their parts are later dropped by
                            // WriteSubjectPartAndReturnScore.
                            for (int j = 0; j < scoringDataArray.Length; j++)
                            {
                                // If we're talking about another scoring category
                                if (scoringDataArray[j] != dataWithHighestScore && scoringDataArray[j].useData)
                                {
                                    // Check if the row has the category listed
                                    string spreadsheetString = GetSpreadsheetStringForScoringCategory(scoringDataArray[j].scoringSubjectType);
                                    for (int k = 5; k < 8; k++)
                                    {
                                        if (ToolBox.StringCompare(templateSpreadsheetTable.arrayData[i][k], spreadsheetString))
                                        {
                                            numberOfCoveredCategories++;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The number of matched criteria should match the number of categories
                            if (numberOfCoveredCategories == scoringDataCount)
                            {
                                // Counts the main column plus the leading non-empty extra columns,
                                // stopping at the first gap. Example: activity main with location
                                // and judgement in use; a row listing location, judgement covers 3
                                // and totals 3, while one listing location, judgement,
                                // otherActivity also covers 3 but totals 4, so the first row wins.
                                int totalColumnsCombined = 1; // Every statement should have the initial row after this check (worst case is we return null)
                                for (int column = 5; column < 8; column++)
                                {
                                    if (!string.IsNullOrEmpty(templateSpreadsheetTable.arrayData[i][column]))
                                    {
                                        totalColumnsCombined++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                if (totalColumnsCombined < lowestColumnsCombined)
                                {
                                    highestCoveredRowIndex = i;
                                    lowestColumnsCombined = totalColumnsCombined;
                                }
                            }
                        }
                    }
                }
            }

            // If we find one, use that string to build our status update!
            if (highestCoveredRowIndex >= 0)
            {
                string[] rowStringArray = templateSpreadsheetTable.arrayData[highestCoveredRowIndex];
                ToolBox.Clear(stringBuilder);
                ToolBox.Clear(emoticonStringBuilder);
                int previousScore = 0;
                int emoticonInsertPosition = 0;

                // Parts are written in column order 4 to 7, each with text from GameText under the
                // row key plus _p1 to _p4, stopping at the first empty category column.
                for (int i = 0; i < 4; i++)
                {
                    if (string.IsNullOrEmpty(rowStringArray[4 + i]))
                    {
                        break;
                    }

                    string rowKey = rowStringArray[0];
                    int score = 0;
                    // Reports whether the part was written and, through score, that category's
                    // score; a skipped part leaves previousScore and the insert position
                    // untouched.
                    bool didAppendStatement = WriteSubjectPartAndReturnScore(stringBuilder, rowStringArray[4 + i], GetPartTextFromKey(rowKey, i), ref score, previousScore);
                    
                    if (didAppendStatement)
                    {
                        // The score changed sign, so write the pending emoticons at the previous part's end
                        if (emoticonInsertPosition > 0 && Mathf.Sign(score) != Mathf.Sign(previousScore))
                        {
                            // Mathf.Sign returns 1 for 0, so neutral and positive parts share a
                            // group. Example: scores 2 then -1 put the first part's emoticon right
                            // after part one's text, and the second part's emoticon is appended at
                            // the end.
                            WriteEmoticon(stringBuilder, emoticonStringBuilder, emoticonInsertPosition);
                        }

                        if (score != 0)
                        {
                            // Scores are halved before the emoticon is chosen, so 3 is looked up
                            // as 1.5; a zero score adds none.
                            emoticonStringBuilder.Append(EmoticonHelper.GetEmoticonForWeightedPostScore(score / 2f));
                        }

                        previousScore = score;
                        // The builder length right after this part, so pending emoticons land at
                        // the end of its text if the next written part flips sign.
                        emoticonInsertPosition = stringBuilder.Length;
                    }
                }
                
                // Flushes what is still pending after a space; passing -1 forces the append
                // branch.
                WriteEmoticon(stringBuilder, emoticonStringBuilder, -1);

                templateKeyUsed = rowStringArray[0];

                // Symbols are replaced only after every emoticon is placed, because the stored
                // insert positions are builder lengths that replacement would shift.
                ReplaceFinalSymbols(stringBuilder);

                // Final check to capitalise after each full stop, remove multiple spaces, etc.
                ToolBox.CheckSentences(stringBuilder);
                return stringBuilder.ToString();
            }
        }
        // Reached when no template row fits all in-use categories; the caller gets null and no
        // template key.
        templateKeyUsed = string.Empty;
        return null;
    }

    /// <summary>
    /// Maps part indexes 0 to 3 to the row key with suffixes _p1 to _p4; a missing text or any
    /// other index yields an empty string, which the writer treats as nothing to write.
    /// </summary>
    private string GetPartTextFromKey(string rowKey, int partIndex)
    {
        string text = string.Empty;
        switch (partIndex)
        {
            case 0:
                text = GameText.GetStringOrNull(rowKey + "_p1");
                break;
            case 1:
                text = GameText.GetStringOrNull(rowKey + "_p2");
                break;
            case 2:
                text = GameText.GetStringOrNull(rowKey + "_p3");
                break;
            case 3:
                text = GameText.GetStringOrNull(rowKey + "_p4");
                break;
        }
        if (text == null)
        {
            text = string.Empty;
        }
        return text;
    }

    /// <summary>
    /// Writes one part for a category named in the template and sets score to that category's
    /// score. It returns false and sets score to 0 when the category is not in use, so the part is
    /// skipped. A part text that is empty after resolving is skipped in the same way.
    /// </summary>
    private bool WriteSubjectPartAndReturnScore(StringBuilder sb, string subject, string partText, ref int score, int previousScore)
    {
        StatusUpdateScoringData scoringData = null;
        // Unrecognised category strings map to Activity, so such a column writes an activity part.
        StatusUpdateScoringSubject subjectCategory = GetScoringCategoryFromSpreadsheetString(subject);

        string text = partText;

        switch (subjectCategory)
        {
            case StatusUpdateScoringSubject.Activity:
                scoringData = activityScoring;
                break;
            case StatusUpdateScoringSubject.OtherActivity:
                scoringData = otherActivityScoring;
                break;
            case StatusUpdateScoringSubject.Location:
                scoringData = locationScoring;
                break;
            case StatusUpdateScoringSubject.Judgement:
                scoringData = judgementScoring;
                break;
        }

        if (scoringData != null && scoringData.useData)
        {
            switch (subjectCategory)
            {
                case StatusUpdateScoringSubject.Activity:
                    // Criteria priority for the activity part: eating first; for shared activities
                    // the activity's category (spicy, romantic) before the relationship (affair,
                    // partner, otherwise friend); for solo ones active, relaxed or replanned.
                    // Anything else leaves criteria empty.
                    string criteria = string.Empty;
                    string activityCategory = ActivityHelper.GetActivityCategory(activityScoring.subject);
                    if (activityScoringSubject == StatusUpdateActivityScoringSubject.EatingActivity)
                    {
                        criteria = "eating";
                    }
                    else if (isActivityShared)
                    {
                        if (ToolBox.StringCompare(activityCategory, "spicy"))
                        {
                            criteria = "spicy";
                        }
                        else if (ToolBox.StringCompare(activityCategory, "romantic"))
                        {
                            criteria = "romantic";
                        }
                        else if (areCharactersHavingAffair)
                        {
                            criteria = "affair";
                        }
                        else if (areCharactersPartners)
                        {
                            criteria = "partner";
                        }
                        else
                        {
                            criteria = "friend";
                        }
                    }
                    else
                    {
                        if (ToolBox.StringCompare(activityCategory, "active"))
                        {
                            criteria = "exercise";
                        }
                        else if (ToolBox.StringCompare(activityCategory, "relaxed"))
                        {
                            criteria = "relaxing";
                        }
                        else if (isReplannedActivity)
                        {
                            criteria = "replanned";
                        }
                    }

                    text = ResolveActivitySubjectText(partText, scoringData.score, criteria);
                    break;

                case StatusUpdateScoringSubject.OtherActivity:
                    string otherCriteria = string.Empty;
                    // One particular activity key gives "work"; every other activity leaves
                    // criteria empty.
                    if (ToolBox.StringCompare(otherActivityScoring.subject, "#activityName09"))
                    {
                        otherCriteria = "work";
                    }
                    text = ResolveActivitySubjectText(partText, scoringData.score, otherCriteria);
                    break;

                case StatusUpdateScoringSubject.Location:
                    text = ResolveLocationSubjectText(partText, scoringData.score);
                    break;

                case StatusUpdateScoringSubject.Judgement:
                    text = ResolveJudgementSubjectText(partText, scoringData.score, scoringData.subject);
                    break;
            }

            // Conjunction symbols are chosen from this part's score against the previous written
            // part's score; with showSymbols they stay visible.
            if (!showSymbols)
            {
                text = ReplaceConjunctions(text, previousScore, scoringData.score);
            }

            // A part whose text resolves to empty is dropped and reports score 0, so it neither
            // triggers nor carries an emoticon.
            if (string.IsNullOrEmpty(text))
            {
                score = 0;
                return false;
            }

            bool isEmptyStringBuilder = (sb.Length == 0);
            char firstCharInText = text[0];
            char lastCharInSb = '.'; // Making starting as full stop so that any characters will be added after
            if (!isEmptyStringBuilder)
            {
                lastCharInSb = sb[sb.Length - 1];
            }

            // Check if the sentence end is a punctuation, in which case we will need to check how to handle removing or adding spaces
            if (char.IsPunctuation(lastCharInSb))
            {
                // Check if we need to remove last punctuation
                if (!isEmptyStringBuilder && char.IsPunctuation(firstCharInText) && !ToolBox.IsCharReplaceSymbol(firstCharInText))
                {
                    // When the part opens with punctuation that ToolBox does not mark as a replace
                    // symbol, the builder's trailing mark is removed so the two marks do not
                    // stack.
                    sb.Remove(sb.Length - 1, 1);
                }
                // Add a space normally
                else if (ToolBox.IsCharEndOfSentence(lastCharInSb) && !char.IsSeparator(firstCharInText) && !isEmptyStringBuilder)
                {
                    // A space follows a sentence end only if the part does not already start with
                    // a separator; nothing is added to an empty builder.
                    sb.Append(" ");
                }
            }

            if (scoringData.score == 0)
            {
                // Neutral parts lose their exclamation marks, so a score of 0 never reads as
                // excited.
                text = text.Replace('!', '.');
            }

            // Remove Any excess punctuation marks
            if (ToolBox.IsCharEndOfSentence(text[text.Length - 1]))
            {
                // Collapses a run of trailing punctuation and spaces into the final mark alone.
                // For "great !?." whose last mark passes the sentence-end test, the scan passes
                // '?', '!' and the space to reach 't' at index 4, so cleanEndIndex is 5 and three
                // characters go, leaving "great.". Text that is all punctuation keeps -1 and is
                // unchanged.
                int cleanEndIndex = -1;
                for (int i = text.Length - 2; i >= 0; i--)
                {
                    char character = text[i];
                    if (character == ' ')
                    {
                        continue;
                    }
                    else if (!char.IsPunctuation(character))
                    {
                        cleanEndIndex = i + 1;
                        break;
                    }
                }

                if (cleanEndIndex > -1 && cleanEndIndex < text.Length - 1)
                {
                    text = text.Remove(cleanEndIndex, text.Length - 1 - cleanEndIndex);
                }
            }
            
            sb.Append(text);
            // The category's stored score is reported, which the caller uses for emoticons and as
            // previousScore for the next part's conjunctions.
            score = scoringData.score;
            return true;
        }
        else
        {
            score = 0;
            return false;
        }
    }

    #region Resolving Activity Status

    /// <summary>
    /// Activity and other-activity parts both resolve their [@ ] marker against the activity_status
    /// table.
    /// </summary>
    private string ResolveActivitySubjectText(string text, int score, string criteria)
    {
        return ResolveSubjectText(text, score, criteria, GetActivitySpreadsheetTable());
    }

    #endregion

    #region Resolving Location Status

    /// <summary>
    /// Own-house is assigned after eating, so a meal at the poster's own house resolves with
    /// "own-house".
    /// </summary>
    private string ResolveLocationSubjectText(string text, int score)
    {
        string criteria = string.Empty;
        if (activityScoringSubject == StatusUpdateActivityScoringSubject.EatingActivity)
        {
            criteria = "eating";
        }
        if (LocationHelper.IsLocationOwnHouse(postingCharacter, locationScoring.subject))
        {
            criteria = "own-house";
        }
        return ResolveSubjectText(text, score, criteria, GetLocationSpreadsheetTable());
    }

    #endregion

    #region Resolving Judgement Status

    private string ResolveJudgementSubjectText(string text, int score, string judgementSubject)
    {
        // judgementScoring.subject must be a CharacterInfoCategory member name; Enum.Parse throws
        // for anything else.
        CharacterInfoCategory infoCategory = (CharacterInfoCategory)System.Enum.Parse(typeof(CharacterInfoCategory), judgementSubject);

        // Categories with no table get their text back without marker resolution or judgement
        // symbol replacement.
        SpreadsheetTable spreadsheetTable = GetJudgementSpreadsheetTable(infoCategory);
        if (spreadsheetTable != null)
        {
            string criteria = string.Empty; // string.Empty is a match to anything

            switch (infoCategory)
            {
                case CharacterInfoCategory.Clothes:
                    // Appearance categories use "changed" only when the tagged character's last
                    // appearance change was of this kind and the two are partners.
                    if (taggedCharacter.Appearance.lastChangedAppearanceStyle == AppearanceStyle.Outfit
                        && areCharactersPartners)
                    {
                        criteria = "changed";
                    }
                    break;
                case CharacterInfoCategory.Facial:
                    if (taggedCharacter.Appearance.lastChangedAppearanceStyle == AppearanceStyle.Facial
                        && areCharactersPartners)
                    {
                        criteria = "changed";
                    }
                    break;
                case CharacterInfoCategory.HairColour:
                    if (taggedCharacter.Appearance.lastChangedAppearanceStyle == AppearanceStyle.Haircolour
                        && areCharactersPartners)
                    {
                        criteria = "changed";
                    }
                    break;
                case CharacterInfoCategory.Hairstyle:
                    if (taggedCharacter.Appearance.lastChangedAppearanceStyle == AppearanceStyle.Hairstyle
                        && areCharactersPartners)
                    {
                        criteria = "changed";
                    }
                    break;
                case CharacterInfoCategory.PersonalityActiveRelaxed:
                case CharacterInfoCategory.PersonalityMethodicalCarefree:
                case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                case CharacterInfoCategory.PersonalityTraditionalExperimental:
                case CharacterInfoCategory.PersonalityRomanticSpicy:
                    criteria = GetPersonalityCriteria(postingCharacter, infoCategory);
                    break;
                case CharacterInfoCategory.Horoscope:
                    // Horoscope criteria from both beliefs: neither believes gives
                    // neitherBelieves, only the tagged one gives otherBelieves, only the poster
                    // gives posterBelieves, and both leave criteria empty.
                    if (!postingCharacter.Personality.horoscopeBelief)
                    {
                        if (!taggedCharacter.Personality.horoscopeBelief)
                        {
                            criteria = "neitherBelieves";
                        }
                        else
                        {
                            criteria = "otherBelieves";
                        }
                    }
                    else if (!taggedCharacter.Personality.horoscopeBelief)
                    {
                        criteria = "posterBelieves";
                    }
                    break;
                case CharacterInfoCategory.Interest1:
                case CharacterInfoCategory.Interest2:
                case CharacterInfoCategory.Interest3:
                    // Only a score of exactly 3 can switch to "guilty-pleasure", and only when
                    // judgementScoring.subject equals one of the poster's guiltyPleasures entries.
                    if (score == 3)
                    {
                        for (int j = 0; j < postingCharacter.Personality.guiltyPleasures.Length; j++)
                        {
                            if (ToolBox.StringCompare(postingCharacter.Personality.guiltyPleasures[j], judgementScoring.subject))
                            {
                                criteria = "guilty-pleasure";
                                break;
                            }
                        }
                    }
                    break;
                case CharacterInfoCategory.GuiltyPleasure1:
                case CharacterInfoCategory.GuiltyPleasure2:
                case CharacterInfoCategory.GuiltyPleasure3:
                    // The mirror case: a score of exactly 3 uses "interest" when the subject
                    // equals one of the poster's hobbies.
                    if (score == 3)
                    {
                        for (int j = 0; j < postingCharacter.Personality.hobbies.Length; j++)
                        {
                            if (ToolBox.StringCompare(postingCharacter.Personality.hobbies[j], judgementScoring.subject))
                            {
                                criteria = "interest";
                                break;
                            }
                        }
                    }
                    break;
                case CharacterInfoCategory.Contact:
                    // Contact rows are matched on the record's associated key itself.
                    if (!string.IsNullOrEmpty(judgementScoring.associatedKey))
                    {
                        criteria = judgementScoring.associatedKey;
                    }
                    break;
            }
            
            string resolvedText = ResolveSubjectText(text, score, criteria, spreadsheetTable);
            // Judgement symbols are replaced after the table text is inserted, so symbols carried
            // in by that text are filled too.
            resolvedText = ReplaceJudgementSymbols(resolvedText, infoCategory);
            return resolvedText;
        }
        else
        {
            return text;
        }
    }

    #endregion

    #region Replacing Symbols

    private string ResolveSubjectText(string text, int score, string criteria, SpreadsheetTable spreadsheetTable)
    {
        if (showSymbols)
        {
            return text;
        }
        // Replacing Symbols
        if (text.Length == 0)
        {
            return text;
        }

        // Removing Symbol Syntax, i.e. [@
        int symbolStartSyntaxIndex = text.IndexOf("[@");
        int symbolEndSyntaxIndex = symbolStartSyntaxIndex >= 0 ? text.IndexOf(']', symbolStartSyntaxIndex) : -1;
        if (symbolStartSyntaxIndex >= 0 && symbolEndSyntaxIndex > symbolStartSyntaxIndex)
        {
            // Example: in "Loved it [@mood]." the marker starts at 9, the symbol at 11 and the
            // bracket sits at 15, giving the 4-character symbol "mood".
            int symbolStartIndex = symbolStartSyntaxIndex + 2; // skip past the [@
            // The symbol is the string within [@ and ]
            string symbol = text.Substring(symbolStartIndex, symbolEndSyntaxIndex - symbolStartIndex);

            string rowText = ExtractRowTextFromSpreadsheet(score, criteria, symbol, spreadsheetTable);
            
            if (rowText != null)
            {
                // Checks the character just after ']', or ']' itself when the marker ends the
                // text.
                bool followingStatementEndsSentence = ToolBox.IsCharEndOfSentence(text[Mathf.Min(symbolEndSyntaxIndex + 1, text.Length - 1)]);

                // Account for a double punctuation when we replace
                int unusedCharCount = 0;
                if (rowText.Length > 0)
                {
                    // If the inserted row text ends in punctuation and the next template character
                    // ends a sentence, that character is removed with the marker. Continuing the
                    // example with row text "amazing!", 8 characters go from index 9, giving
                    // "Loved it amazing!".
                    if (followingStatementEndsSentence && char.IsPunctuation(rowText[rowText.Length - 1]))
                    {
                        unusedCharCount = 1;
                    }
                }

                // Add uppercase if there was one prior in the full space separated sentence or the start of the sentence
                bool usesUppercase = false;
                // Capitalises the row text only when the nearest non-separator character before
                // the marker ends a sentence, as in "Wow! [@mood]"; a marker at index 0 leaves
                // usesUppercase false.
                for (int i = symbolStartSyntaxIndex - 1; i >= 0 ; i--)
                {
                    if (!char.IsSeparator(text[i]))
                    {
                        if (ToolBox.IsCharEndOfSentence(text[i]))
                        {
                            usesUppercase = true;
                        }
                        break;
                    }
                }

                if (usesUppercase)
                {
                    char[] charArray = rowText.ToCharArray();
                    charArray[0] = char.ToUpper(charArray[0]);
                    rowText = new string(charArray);
                }

                text = text.Remove(symbolStartSyntaxIndex, symbolEndSyntaxIndex - symbolStartSyntaxIndex + 1 + unusedCharCount); // remove until end of symbol syntax
                text = text.Insert(symbolStartSyntaxIndex, rowText);
            }
        }
        return text;
    }

    /// <summary>
    /// Scans rows from 1 for column 3 equal to the symbol and column 1 equal to the score; column 1
    /// of every symbol match must parse as an int. A row whose column 2 equals criteria wins at
    /// once; otherwise the last same-score row with empty column 2 is used, and with neither the
    /// result is null.
    /// </summary>
    private string ExtractRowTextFromSpreadsheet(int score, string criteria, string symbol, SpreadsheetTable spreadsheetTable)
    {
        int highestMatchingScoreRowIndex = -1;
        int partialMatchingScoreRowIndex = -1;

        for (int i = 1; i < spreadsheetTable.arrayData.Length; i++)
        {
            if (ToolBox.StringCompare(spreadsheetTable.arrayData[i][3], symbol))
            {
                int rowScore = int.Parse(spreadsheetTable.arrayData[i][1]);
                if (rowScore == score)
                {
                    if (ToolBox.StringCompare(spreadsheetTable.arrayData[i][2], criteria))
                    {
                        highestMatchingScoreRowIndex = i;
                        break;
                    }
                    else if (string.IsNullOrEmpty(spreadsheetTable.arrayData[i][2]))
                    {
                        partialMatchingScoreRowIndex = i;
                    }
                }
            }
        }

        int useRow = highestMatchingScoreRowIndex < 0 ? partialMatchingScoreRowIndex : highestMatchingScoreRowIndex;

        if (useRow >= 0)
        {
            if (postingCharacter != null)
            {
                // Column 0 holds the text key, resolved for the poster's voice, or the normal
                // voice when there is no poster.
                return DialogueHelper.GetStringForVoiceType(spreadsheetTable.arrayData[useRow][0], postingCharacter.speechVoice);
            }
            else
            {
                return DialogueHelper.GetStringForVoiceType(spreadsheetTable.arrayData[useRow][0], (int)SpeechVoice.Normal);
            }
        }
        else
        {
            return null;
        }
    }

    /* Certain activities are more important and are recorded in seperate categories e.g. eating */
    private void ResolveActivitySubjectType()
    {
        // Defaults to general on every call; the eating subtype needs an activities row whose
        // column 3 is "eating" and a non-empty associatedKey, which later serves as the meal key
        // for @foodDish.
        activityScoringSubject = StatusUpdateActivityScoringSubject.GeneralActivity;

        if (!string.IsNullOrEmpty(activityScoring.subject))
        {
            SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
            SpreadsheetTableRow row = activitiesTable.GetRowByKey(activityScoring.subject);
            if (row != null && ToolBox.StringCompare(row.GetValueFromColumnIndex(3), "eating")
                && !string.IsNullOrEmpty(activityScoring.associatedKey))
            {
                activityScoringSubject = StatusUpdateActivityScoringSubject.EatingActivity;
            }
        }
    }

    private string ReplaceConjunctions(string text, int previousScore, int currentScore)
    {
        if (previousScore != 0)
        {
            if (currentScore == 0)
            {
                // This score doesn't contradict, but we're removing the category, so replacing with Empty and And
                text = ConvertSymbolToEmptySpace(text, "@althoughBlank");
                text = ConvertSymbolToEmptySpace(text, "@evenThoughBlank");
                text = ConvertSymbolToEmptySpace(text, "@eitherThoughToo");
                text = ConvertSymbolToEmptySpace(text, "@eitherThoughAsWell");

                if (previousScore < 0)
                {
                    text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.But, postingCharacter.speechVoice));
                }
                else
                {
                    text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.And, postingCharacter.speechVoice));
                }
            }
            else if (Mathf.Sign(previousScore) != Mathf.Sign(currentScore))
            {
                // Opposite signs mean contrast: for 2 then -1 the symbols become although, even
                // though, though and but.
                text = text.Replace("@althoughBlank", DialogueHelper.GetGrammarString(DialogueGrammar.Although, postingCharacter.speechVoice));
                text = text.Replace("@evenThoughBlank", DialogueHelper.GetGrammarString(DialogueGrammar.EvenThough, postingCharacter.speechVoice));
                text = text.Replace("@eitherThoughToo", DialogueHelper.GetGrammarString(DialogueGrammar.Though, postingCharacter.speechVoice));
                text = text.Replace("@eitherThoughAsWell", DialogueHelper.GetGrammarString(DialogueGrammar.Though, postingCharacter.speechVoice));
                text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.But, postingCharacter.speechVoice));
            }
            else
            {
                text = ConvertSymbolToEmptySpace(text, "@althoughBlank");
                text = ConvertSymbolToEmptySpace(text, "@evenThoughBlank");

                // Same sign: a current score of exactly -1 uses either, so -1 then -1 says either
                // while -1 then -3 says too and as well.
                if (currentScore == -1)
                {
                    text = text.Replace("@eitherThoughToo", DialogueHelper.GetGrammarString(DialogueGrammar.Either, postingCharacter.speechVoice));
                    text = text.Replace("@eitherThoughAsWell", DialogueHelper.GetGrammarString(DialogueGrammar.Either, postingCharacter.speechVoice));
                }
                else
                {
                    text = text.Replace("@eitherThoughToo", DialogueHelper.GetGrammarString(DialogueGrammar.Too, postingCharacter.speechVoice));
                    text = text.Replace("@eitherThoughAsWell", DialogueHelper.GetGrammarString(DialogueGrammar.AsWell, postingCharacter.speechVoice));
                }

                text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.And, postingCharacter.speechVoice));
            }            
        }
        else
        {
            // Previous score is neutral, don't need @althoughBlanks or @evenThoughBlanks
            text = ConvertSymbolToEmptySpace(text, "@althoughBlank");
            text = ConvertSymbolToEmptySpace(text, "@evenThoughBlank");
            text = ConvertSymbolToEmptySpace(text, "@eitherThoughAsWell");
            
            // previousScore is 0 for the first written part. A neutral part then gets too and and,
            // a scored one though and but.
            if (currentScore == 0)
            {
                text = text.Replace("@eitherThoughToo", DialogueHelper.GetGrammarString(DialogueGrammar.Too, postingCharacter.speechVoice));
                text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.And, postingCharacter.speechVoice));
            }
            else
            {
                text = text.Replace("@eitherThoughToo", DialogueHelper.GetGrammarString(DialogueGrammar.Though, postingCharacter.speechVoice));
                text = text.Replace("@andbut", DialogueHelper.GetGrammarString(DialogueGrammar.But, postingCharacter.speechVoice));
            }
        }
        return text;
    }

    private string ConvertSymbolToEmptySpace(string text, string symbol)
    {
        for (int index = text.IndexOf(symbol); index > -1;)
        {
            int nextSeparatorLength = 0;
            int nextSeparatorIndex = index + symbol.Length;
            if (nextSeparatorIndex < text.Length && char.IsSeparator(text[nextSeparatorIndex]))
            {
                nextSeparatorLength = 1;
            }
            text = text.Remove(index, symbol.Length + nextSeparatorLength);
            index = text.IndexOf(symbol);
        }
        return text;
    }

    /// <summary>
    /// Inserts the pending emoticons with no space at a position inside the builder, or appends
    /// them after a space when the position is -1 or at or past the end; the pending builder is
    /// emptied afterwards.
    /// </summary>
    private void WriteEmoticon(StringBuilder sb, StringBuilder emoticonSB, int insertPosition = -1)
    {
        if (writeEmoticons)
        {
            if (insertPosition > -1 && insertPosition < sb.Length)
            {
                sb.Insert(insertPosition, emoticonSB.ToString());
            }
            else
            {
                sb.Append(" ");
                sb.Append(emoticonSB.ToString());
            }
            ToolBox.Clear(emoticonSB);
        }
    }

    /// <summary>
    /// Fetched from SpreadsheetDatabase on each call rather than held in a field like the template
    /// tables.
    /// </summary>
    private SpreadsheetTable GetActivitySpreadsheetTable()
    {
        return SpreadsheetDatabase.Instance.GetTable("activity_status");
    }

    private SpreadsheetTable GetLocationSpreadsheetTable()
    {
        return SpreadsheetDatabase.Instance.GetTable("location_status");
    }

    /// <summary>
    /// Facial picks the facial hair table when the tagged character's genderNumber is 0 and the
    /// make-up table otherwise; categories not listed return null.
    /// </summary>
    private SpreadsheetTable GetJudgementSpreadsheetTable(CharacterInfoCategory infoCategory)
    {
        switch (infoCategory)
        {
            case CharacterInfoCategory.BadHabit:
                return SpreadsheetDatabase.Instance.GetTable("bad_habits_status");
            case CharacterInfoCategory.Clothes:
                return SpreadsheetDatabase.Instance.GetTable("clothes_status");
            case CharacterInfoCategory.Contact:
                return SpreadsheetDatabase.Instance.GetTable("contact_status");
            case CharacterInfoCategory.EyeColour:
                return SpreadsheetDatabase.Instance.GetTable("eye_colour_status");
            case CharacterInfoCategory.Facial:
                if (taggedCharacter.genderNumber == 0)
                {
                    return SpreadsheetDatabase.Instance.GetTable("facial_hair_status");
                }
                else
                {
                    return SpreadsheetDatabase.Instance.GetTable("make_up_status");
                }
            case CharacterInfoCategory.GoodHabit:
                return SpreadsheetDatabase.Instance.GetTable("good_habits_status");
            case CharacterInfoCategory.GuiltyPleasure1:
            case CharacterInfoCategory.GuiltyPleasure2:
            case CharacterInfoCategory.GuiltyPleasure3:
                return SpreadsheetDatabase.Instance.GetTable("guilty_pleasures_status");
            case CharacterInfoCategory.HairColour:
                return SpreadsheetDatabase.Instance.GetTable("hair_colour_status");
            case CharacterInfoCategory.Hairstyle:
                return SpreadsheetDatabase.Instance.GetTable("hairstyle_status");
            case CharacterInfoCategory.Horoscope:
                return SpreadsheetDatabase.Instance.GetTable("horoscope_status");
            case CharacterInfoCategory.Interest1:
            case CharacterInfoCategory.Interest2:
            case CharacterInfoCategory.Interest3:
                return SpreadsheetDatabase.Instance.GetTable("interests_status");
            case CharacterInfoCategory.Occupation:
                return SpreadsheetDatabase.Instance.GetTable("occupation_status");
            case CharacterInfoCategory.PersonalityActiveRelaxed:
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                return SpreadsheetDatabase.Instance.GetTable("personality_status");
            default:
                return null;
        }
    }

    /// <summary>
    /// Fills category symbols with the tagged character's values. The _pp and _inf forms are
    /// replaced before the bare symbol because the bare one is a prefix of them; the other order
    /// would leave stray suffixes.
    /// </summary>
    private string ReplaceJudgementSymbols(string text, CharacterInfoCategory infoCategory)
    {
        switch (infoCategory)
        {
            case CharacterInfoCategory.BadHabit:
                {
                    string habitKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(taggedCharacter, infoCategory);
                    text = text.Replace("@badhabit", GameText.GetString(habitKey));
                    break;
                }
            case CharacterInfoCategory.EyeColour:
                {
                    string colourKey = "#eyeColour" + taggedCharacter.Appearance.colour_eyes;
                    text = text.Replace("@eyeColour", GameText.GetString(colourKey));
                    break;
                }
            case CharacterInfoCategory.Facial:
                {
                    if (taggedCharacter.genderNumber == 0)
                    {
                        // The appearance value is used directly as a row index into the facial
                        // hair or make-up table, whose column 0 gives the text key.
                        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("facial_hair");
                        string facialKey = table.arrayData[taggedCharacter.Appearance.facial_hair][0];
                        text = text.Replace("@facialHair", GameText.GetString(facialKey));
                    }
                    else
                    {
                        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("make_up");
                        string keyMU = table.arrayData[taggedCharacter.Appearance.make_up][0];
                        text = text.Replace("@makeUp", GameText.GetString(keyMU));
                    }
                    break;
                }
            case CharacterInfoCategory.GoodHabit:
                {
                    string habitKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(taggedCharacter, infoCategory);
                    text = text.Replace("@goodhabit", GameText.GetString(habitKey));
                    break;
                }
            case CharacterInfoCategory.GuiltyPleasure1:
            case CharacterInfoCategory.GuiltyPleasure2:
            case CharacterInfoCategory.GuiltyPleasure3:
                {
                    string pleasureKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(taggedCharacter, infoCategory);
                    text = text.Replace("@guiltyPleasure_pp", InterestOccupationHelper.GetActiveInterestString(pleasureKey, true));
                    text = text.Replace("@guiltyPleasure_inf", InterestOccupationHelper.GetActiveInterestString(pleasureKey, false));
                    text = text.Replace("@guiltyPleasure", GameText.GetString(pleasureKey));
                    break;
                }
            case CharacterInfoCategory.HairColour:
                {
                    string colourKey = "#hairColour" + taggedCharacter.Appearance.colour_hair;
                    text = text.Replace("@hairColour", GameText.GetString(colourKey));
                    break;
                }
            case CharacterInfoCategory.Horoscope:
                {
                    string horoKey = "#horoscope" + taggedCharacter.horoscopeNumber;
                    text = text.Replace("@horoscope", GameText.GetString(horoKey));
                    break;
                }
            case CharacterInfoCategory.Interest1:
            case CharacterInfoCategory.Interest2:
            case CharacterInfoCategory.Interest3:
                {
                    string interestKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(taggedCharacter, infoCategory);
                    text = text.Replace("@interest_pp", InterestOccupationHelper.GetActiveInterestString(interestKey, true));
                    text = text.Replace("@interest_inf", InterestOccupationHelper.GetActiveInterestString(interestKey, false));
                    text = text.Replace("@interest", GameText.GetString(interestKey));
                    break;
                }
            case CharacterInfoCategory.Occupation:
                {
                    text = text.Replace("@occupation", InterestOccupationHelper.GetOccupationString(taggedCharacter.Occupation.occupationKey, true));
                    break;
                }
        }
        return text;
    }

    /// <summary>
    /// Runs once on the whole built status; like the other symbol steps it does nothing when
    /// showSymbols is set.
    /// </summary>
    private void ReplaceFinalSymbols(StringBuilder sb)
    {
        if (showSymbols)
        {
            return;
        }
        // Replacing any symbols

        if (ToolBox.Contains(sb, "@activity_inf"))
        {
            // Suffixed forms go first because "@activity" is a prefix of both; the bare @activity
            // also takes the present participle form.
            sb.Replace("@activity_inf", GetActivityString(activityScoring, false));
        }
        if (ToolBox.Contains(sb, "@activity_pp"))
        {
            sb.Replace("@activity_pp", GetActivityString(activityScoring, true));
        }
        if (ToolBox.Contains(sb, "@activity"))
        {
            sb.Replace("@activity", GetActivityString(activityScoring, true));
        }
        // Meal symbols are filled only for eating activities; the associated key is the dish key
        // and also yields the country key.
        if (activityScoringSubject == StatusUpdateActivityScoringSubject.EatingActivity
            && !string.IsNullOrEmpty(activityScoring.associatedKey))
        {
            sb.Replace("@foodDish", GameText.GetString(activityScoring.associatedKey));
            sb.Replace("@foodCountry", GameText.GetString(FoodHelper.GetFoodCountryKeyFromMealKey(activityScoring.associatedKey)));
        }

        // Location wording: the poster's own house becomes "home", another home location "@hisher
        // house", anything else "the " plus the location name. The inserted "@hisher" is itself a
        // symbol, and this step runs before the pronoun pass below.
        if (LocationHelper.IsLocationOwnHouse(postingCharacter, locationScoring.subject))
        {
            sb.Replace("@location", GameText.Hardcoded("home"));
        }
        else
        {
            if (locationScoring.subject.Contains(LocationHelper.homeString))
            {
                sb.Replace("@location", GameText.Hardcoded("@hisher house"));
            }
            else
            {
                sb.Replace("@location", GameText.Hardcoded("the " + GameText.GetString(locationScoring.subject)));
            }
        }
        // Only one of the two forms is replaced in a given status, the _pp form taking precedence.
        if (ToolBox.Contains(sb, "@otherActivity_pp"))
        {
            sb.Replace("@otherActivity_pp", GetActivityString(otherActivityScoring, true));
        }
        else if (ToolBox.Contains(sb, "@otherActivity"))
        {
            sb.Replace("@otherActivity", GetActivityString(otherActivityScoring, true));
        }

        // Judgement
        if (taggedCharacter != null)
        {
            // This block also reads postingCharacter, for pronouns and the relationship lookup.
            // @tag1Detailed becomes the relationship description followed by @tag1, or plain @tag1
            // when there is no relationship or the description is empty.
            sb.Replace("@otherOccupation", InterestOccupationHelper.GetOccupationString(taggedCharacter.Occupation.occupationKey, true));

            DialogueHelper.ReplaceStringBuilderPronouns(postingCharacter, taggedCharacter, sb, false);

            CharacterRelationship relationship = postingCharacter.Relationships.GetRelationshipWithCharacter(taggedCharacter.GetCharacterID());
            if (relationship != null)
            {
                string relationshipText = CharacterRelationshipHelper.GetRelationshipDescriptionForLevel(relationship.relationshipType, relationship.level, postingCharacter.speechVoice, (Gender)taggedCharacter.genderNumber);
                if (!string.IsNullOrEmpty(relationshipText))
                {
                    sb.Replace("@tag1Detailed", string.Format("{0} @tag1", relationshipText));
                }
                else
                {
                    sb.Replace("@tag1Detailed", "@tag1");
                }
            }
            else
            {
                sb.Replace("@tag1Detailed", "@tag1");
            }
        }

        // The town name is filled in every status, with or without a tagged character.
        sb.Replace("@townName", GameWorld.GameState.townName);
    }

    private string GetActivityString(StatusUpdateScoringData scoringData, bool usePresentParticiple)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        SpreadsheetTableRow tableRow = table.GetRowByKey(scoringData.subject);

        if (tableRow != null)
        {
            if (!string.IsNullOrEmpty(scoringData.associatedKey))
            {
                string fragment = tableRow.GetValueFromColumnIndex(3);
                if (ToolBox.StringCompare(fragment, "interest-do"))
                {
                    return InterestOccupationHelper.GetActiveInterestString(scoringData.associatedKey, usePresentParticiple);
                }
                else if (ToolBox.StringCompare(fragment, "interest-research"))
                {
                    return ActivityHelper.GetActivityString(scoringData.subject, usePresentParticiple).Replace("@interest", GameText.GetString(scoringData.associatedKey));
                }
            }
            else
            {
                return ActivityHelper.GetActivityString(scoringData.subject, usePresentParticiple);
            }
        }

        return scoringData.subject;
    }

    /// <summary>
    /// Must agree with GetScoringCategoryFromSpreadsheetString, which maps both "eating" and
    /// "activity" back to Activity; types not listed give an empty string.
    /// </summary>
    private string GetSpreadsheetStringForScoringCategory(StatusUpdateScoringSubject scoringSubject)
    {
        switch (scoringSubject)
        {
            case StatusUpdateScoringSubject.Activity:
                if (activityScoringSubject == StatusUpdateActivityScoringSubject.EatingActivity)
                {
                    return "eating";
                }
                return "activity";
            case StatusUpdateScoringSubject.OtherActivity:
                return "otherActivity";
            case StatusUpdateScoringSubject.Judgement:
                return "judgement";
            case StatusUpdateScoringSubject.Location:
                return "location";
        }
        return string.Empty;
    }

    /// <summary>
    /// Inverse of GetSpreadsheetStringForScoringCategory; any unrecognised string falls back to
    /// Activity.
    /// </summary>
    private StatusUpdateScoringSubject GetScoringCategoryFromSpreadsheetString(string s)
    {
        if (ToolBox.StringCompare(s, "activity") || ToolBox.StringCompare(s, "eating"))
        {
            return StatusUpdateScoringSubject.Activity;
        }
        else if (ToolBox.StringCompare(s, "otherActivity"))
        {
            return StatusUpdateScoringSubject.OtherActivity;
        }
        else if (ToolBox.StringCompare(s, "judgement"))
        {
            return StatusUpdateScoringSubject.Judgement;
        }
        else if (ToolBox.StringCompare(s, "location"))
        {
            return StatusUpdateScoringSubject.Location;
        }
        else
        {
            return StatusUpdateScoringSubject.Activity; // default
        }
    }

    /// <summary>
    /// Turns one of the five personality categories into a criteria word from the matching flag of
    /// the given character, here the poster; other categories give an empty string.
    /// </summary>
    private string GetPersonalityCriteria(Character eventCharacter, CharacterInfoCategory infoCategory)
    {
        if (infoCategory == CharacterInfoCategory.PersonalityActiveRelaxed)
        {
            if (eventCharacter.Personality.pActive)
            {
                return "active";
            }
            else
            {
                return "relaxed";
            }
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityMethodicalCarefree)
        {
            if (eventCharacter.Personality.pControl)
            {
                return "controlling";
            }
            else
            {
                return "carefree";
            }
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityExtrovertIntrovert)
        {
            if (eventCharacter.Personality.pIntro)
            {
                return "introvert";
            }
            else
            {
                return "extrovert";
            }
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityTraditionalExperimental)
        {
            if (eventCharacter.Personality.pOld)
            {
                return "old";
            }
            else
            {
                return "new";
            }
        }
        else if (infoCategory == CharacterInfoCategory.PersonalityRomanticSpicy)
        {
            if (eventCharacter.Personality.pRom)
            {
                return "romantic";
            }
            else
            {
                return "spicy";
            }
        }
        return string.Empty;
    }

    #endregion

    #endregion
}
