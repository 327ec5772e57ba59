/*
 * Scores how well two characters suit each other by asking a CharacterScoring object for one value
 * per info category and adding each value to a CompatibilityResultsSet. It then turns the totals
 * into a percentage, a level from -5 to 5 and a letter grade. Each paired method scores in both
 * directions, first character 1 judging character 2 and then the reverse, so the two sets in
 * CompatibilityResults can differ. The categories come from the judge's relationship record, from
 * a list the caller passes in, or from a static list of all categories built on first use. The
 * level thresholds are read from the "compatibility_thresholds" spreadsheet table on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCompatibility
{
    /// <summary>
    /// Holds one result set per direction: character1Results is the first character's view of the
    /// second, and character2Results is the reverse.
    /// </summary>
    public class CompatibilityResults
    {
        public CompatibilityResultsSet character1Results;
        public CompatibilityResultsSet character2Results;
    }

    /// <summary>
    /// Accumulates one judged value per criterion. valueTotal is the scaled sum. minScore and
    /// maxScore grow on every call by twice the negative and positive scales, whatever the value,
    /// so the total stays between them whenever each value lies between -2 and 2.
    /// </summary>
    public class CompatibilityResultsSet
    {
        private int pointsTotal;

        /// <summary>
        /// Only UpdateJudgement changes the total; it starts at 0.
        /// </summary>
        public int valueTotal { get; private set; }

        private bool debugMode;

        // Add debug info for the score map for each criterion and the value.
        public Dictionary<string, int> scoreMap;

        /// <summary>
        /// Both bounds start at 0 and are moved only by UpdateJudgement.
        /// </summary>
        public int minScore;
        public int maxScore;

        /// <summary>
        /// The parameterless form runs with debug mode off, so scoreMap stays null.
        /// </summary>
        public CompatibilityResultsSet()
            : this(false)
        {
        }

        public CompatibilityResultsSet(bool debugMode)
        {
            this.debugMode = debugMode;
            // scoreMap is created only in debug mode; outside it the field is null and
            // UpdateJudgement never touches it.
            if (debugMode)
                scoreMap = new Dictionary<string, int>();
        }

        /// <summary>
        /// Non-negative values are multiplied by positiveScale and negative ones by negativeScale.
        /// Example with both scales at 1 and values 2, -1 and 1: valueTotal ends at 2, maxScore at
        /// 6 and minScore at -6.
        /// </summary>
        public void UpdateJudgement(int value, int positiveScale, int negativeScale, string scoreName)
        {
            int scoreValue = 0;
            if (value >= 0)
            {
                scoreValue = value * positiveScale;
                pointsTotal += 2 * positiveScale;
            }
            else
            {
                scoreValue = value * negativeScale;
                pointsTotal += negativeScale;
            }

            valueTotal += scoreValue;

            // The bounds move on every call, not only when a value reaches them: minScore drops by
            // 2 × negativeScale and maxScore rises by 2 × positiveScale.
            minScore += negativeScale * -2;
            maxScore += positiveScale * 2;

            // A repeated scoreName overwrites the earlier entry, so the map keeps only the last
            // value for each name.
            if (debugMode)
                scoreMap[scoreName] = scoreValue;
        }

        /// <summary>
        /// Scales a non-negative total against maxScore and a negative one against minScore,
        /// keeping the sign. A total of 2 with maxScore 6 gives 33.3, and a total of -3 with
        /// minScore -8 gives (-3 / -8) × -100 = -37.5. With no criteria recorded, both bounds are 0
        /// and the float division yields NaN.
        /// </summary>
        public float GetPercentage()
        {
            if (valueTotal >= 0f)
                return valueTotal / (float)maxScore * 100f;

            return valueTotal / (float)minScore * -100f;
        }
    }

    private bool initialised;

    /// <summary>
    /// Static, so the list built by CreateAllCategoriesList is shared by every
    /// CharacterCompatibility instance and built only once.
    /// </summary>
    private static BetterList<CharacterInfoCategory> allCategoriesList;

    /// <summary>
    /// These are the scales AddResult passes to every UpdateJudgement call. Both are 1 and no code
    /// here changes them, so every criterion counts equally, whether its value is positive or
    /// negative.
    /// </summary>
    private int positiveJudgementScore = 1;
    private int negativeJudgementScore = 1;

    /// <summary>
    /// Scores each character against the other using the categories that the judge's own
    /// relationship record tracks; debug mode is always off here.
    /// </summary>
    public CompatibilityResults ScoreCharactersByRelationship(Character character1,
                                                              Character character2,
                                                              CharacterScoring characterScoring)
    {
        CompatibilityResults compatibilityResults = new CompatibilityResults();
        compatibilityResults.character1Results = ScoreCharacterByRelationship(character1,
                                                                              character2,
                                                                              characterScoring, false);

        compatibilityResults.character2Results = ScoreCharacterByRelationship(character2,
                                                                              character1,
                                                                              characterScoring, false);

        return compatibilityResults;
    }

    public CompatibilityResultsSet ScoreCharacterByRelationship(Character judge,
                                                                Character subject,
                                                                CharacterScoring characterScoring,
                                                                bool debugMode = false)
    {
        // A new set is made on each call, so totals never carry over between scorings.
        CompatibilityResultsSet results = new CompatibilityResultsSet(debugMode);
        // The judge's relationship with the subject supplies the category list, so the two
        // directions can cover different sets of categories and end with different bounds.
        CharacterRelationship relationship = judge.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID());
        for (int i = 0; i < relationship.categoryTracking.size; ++i)
        {
            AddResult(judge,
                      subject,
                      characterScoring,
                      results,
                      relationship.categoryTracking[i].category);
        }

        return results;
    }

    /// <summary>
    /// Both directions are scored over the same list with the same scales, so both sets end with
    /// equal minScore and maxScore, which GetAverageCompatibilityPercent relies on.
    /// </summary>
    public CompatibilityResults ScoreCharactersByCategories(Character character1,
                                                            Character character2,
                                                            CharacterScoring characterScoring,
                                                            BetterList<CharacterInfoCategory> infoCategories,
                                                            bool debugMode = false)
    {
        CompatibilityResults compatibilityResults = new CompatibilityResults();
        compatibilityResults.character1Results = ScoreCharacterByCategories(character1,
                                                                            character2,
                                                                            characterScoring,
                                                                            infoCategories,
                                                                            debugMode);

        compatibilityResults.character2Results = ScoreCharacterByCategories(character2,
                                                                            character1,
                                                                            characterScoring,
                                                                            infoCategories,
                                                                            debugMode);

        return compatibilityResults;
    }

    public CompatibilityResultsSet ScoreCharacterByCategories(Character judge,
                                                              Character subject,
                                                              CharacterScoring characterScoring,
                                                              BetterList<CharacterInfoCategory> infoCategories,
                                                              bool debugMode = false)
    {
        CompatibilityResultsSet results = new CompatibilityResultsSet(debugMode);
        // Initialise only sets the initialised flag.
        Initialise();

        for (int i = 0; i < infoCategories.size; ++i)
        {
            AddResult(judge, subject, characterScoring, results, infoCategories[i]);
        }

        return results;
    }

    /// <summary>
    /// Works like ScoreCharactersByCategories, but over every category listed in the
    /// CharacterInfoCategoryHelper groups.
    /// </summary>
    public CompatibilityResults ScoreCharactersByAllCategories(Character character1,
                                                               Character character2,
                                                               CharacterScoring characterScoring,
                                                               bool debugMode = false)
    {
        CompatibilityResults compatibilityResults = new CompatibilityResults();
        compatibilityResults.character1Results = ScoreCharacterByAllCategories(character1,
                                                                               character2,
                                                                               characterScoring,
                                                                               debugMode);

        compatibilityResults.character2Results = ScoreCharacterByAllCategories(character2,
                                                                               character1,
                                                                               characterScoring,
                                                                               debugMode);

        return compatibilityResults;
    }

    public CompatibilityResultsSet ScoreCharacterByAllCategories(Character judge,
                                                                 Character subject,
                                                                 CharacterScoring characterScoring,
                                                                 bool debugMode = false)
    {
        // The shared list is built on the first call and reused afterwards.
        if (allCategoriesList == null)
            CreateAllCategoriesList();

        // Delegates to ScoreCharacterByCategories, so debug mode and the bounds behave as they do
        // with an explicit list.
        return ScoreCharacterByCategories(judge, subject, characterScoring, allCategoriesList, debugMode);
    }

    /// <summary>
    /// Sends a category to the matching CharacterScoring method and records its value under a debug
    /// name. Personality categories pass their PersonalityType as an int, and the numbered interest
    /// and guilty-pleasure categories pass slot indexes 0 to 2. A category with no case here is
    /// skipped entirely: it changes neither the total nor minScore and maxScore.
    /// </summary>
    public void AddResult(Character judge,
                          Character subject,
                          CharacterScoring characterScoring,
                          CompatibilityResultsSet results,
                          CharacterInfoCategory infoCategory)
    {
        switch (infoCategory)
        {
            case CharacterInfoCategory.PersonalityActiveRelaxed:
                results.UpdateJudgement(
                    characterScoring.ScorePersonality(judge, subject,
                                                      (int)PersonalityType.Activity),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "activity");
                break;

            case CharacterInfoCategory.PersonalityMethodicalCarefree:
                results.UpdateJudgement(
                    characterScoring.ScorePersonality(judge, subject,
                                                      (int)PersonalityType.Organisation),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "control");
                break;

            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                results.UpdateJudgement(
                    characterScoring.ScorePersonality(judge, subject,
                                                      (int)PersonalityType.Social),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "social");
                break;

            case CharacterInfoCategory.PersonalityTraditionalExperimental:
                results.UpdateJudgement(
                    characterScoring.ScorePersonality(judge, subject,
                                                      (int) PersonalityType.Tradition),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "tradition");
                break;

            case CharacterInfoCategory.PersonalityRomanticSpicy:
                results.UpdateJudgement(
                    characterScoring.ScorePersonality(judge, subject,
                                                      (int) PersonalityType.Spiciness),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "spicyness");
                break;

            case CharacterInfoCategory.Occupation:
                results.UpdateJudgement(
                    characterScoring.ScoreOccupation(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "job");
                break;

            case CharacterInfoCategory.Interest1:
                results.UpdateJudgement(
                    characterScoring.ScoreInterest(judge, subject, 0),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "interest1");
                break;

            case CharacterInfoCategory.Interest2:
                results.UpdateJudgement(
                    characterScoring.ScoreInterest(judge, subject, 1),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "interest2");
                break;

            case CharacterInfoCategory.Interest3:
                results.UpdateJudgement(
                    characterScoring.ScoreInterest(judge, subject, 2),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "interest3");
                break;

            case CharacterInfoCategory.GuiltyPleasure1:
                results.UpdateJudgement(
                    characterScoring.ScoreGuiltyPleasure(judge, subject, 0),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "guilty pleasure 1");
                break;

            case CharacterInfoCategory.GuiltyPleasure2:
                results.UpdateJudgement(
                    characterScoring.ScoreGuiltyPleasure(judge, subject, 1),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "guilty pleasure 2");
                break;

            case CharacterInfoCategory.GuiltyPleasure3:
                results.UpdateJudgement(
                    characterScoring.ScoreGuiltyPleasure(judge, subject, 2),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "guilty pleasure 3");
                break;

            case CharacterInfoCategory.BadHabit:
                results.UpdateJudgement(
                    characterScoring.ScoreBadHabit(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "bad habit 1");
                break;

            case CharacterInfoCategory.GoodHabit:
                results.UpdateJudgement(
                    characterScoring.ScoreGoodHabit(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "good habit 1");
                break;

            case CharacterInfoCategory.Horoscope:
                results.UpdateJudgement(
                    characterScoring.ScoreHoroscope(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "horoscope");
                break;

            case CharacterInfoCategory.EyeColour:
                results.UpdateJudgement(
                    characterScoring.ScoreEyeColour(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "eye colour");
                break;

            case CharacterInfoCategory.HairColour:
                results.UpdateJudgement(
                    characterScoring.ScoreHairColour(judge, subject),
                    positiveJudgementScore,
                    negativeJudgementScore,
                    "hair colour");
                break;
        }
    }

    public float GetAverageCompatibilityScore(CompatibilityResults results)
    {
        return GetAverageCompatibilityScore(results.character1Results, results.character2Results);
    }

    /// <summary>
    /// A plain mean of the two directional totals; totals of 4 and 2 give 3.
    /// </summary>
    public float GetAverageCompatibilityScore(CompatibilityResultsSet characterResults1,
                                              CompatibilityResultsSet characterResults2)
    {
        return (characterResults1.valueTotal + characterResults2.valueTotal) / 2f;
    }

    public float GetAverageCompatibilityPercent(CompatibilityResults results)
    {
        return GetAverageCompatibilityPercent(results.character1Results, results.character2Results);
    }

    /// <summary>
    /// Averages the two totals, then scales the mean against the first set's maxScore or minScore
    /// only, so both sets need the same bounds. Example: totals of 4 and 2 with maxScore 10 give 3
    /// / 10 × 100 = 30, and totals of -4 and -2 with minScore -10 give -30.
    /// </summary>
    public float GetAverageCompatibilityPercent(CompatibilityResultsSet characterResults1,
                                                CompatibilityResultsSet characterResults2)
    {
        float averageCompatibility = GetAverageCompatibilityScore(characterResults1, characterResults2);
        float percentCompatibility = 0;
        if (averageCompatibility >= 0f)
            percentCompatibility = averageCompatibility / characterResults1.maxScore * 100f;
        else
            percentCompatibility = averageCompatibility / characterResults1.minScore * -100f;

        return percentCompatibility;
    }

    public int GetCompatibilityLevel(CompatibilityResults results)
    {
        return GetCompatibilityLevel(results.character1Results, results.character2Results);
    }

    /// <summary>
    /// Maps the averaged percentage onto a level from -5 to 5, using the first column of rows 1 to
    /// 5 and 7 to 11 of the thresholds table. Each cell is parsed with int.Parse, so a non-integer
    /// cell throws a FormatException. Row 6 is never read.
    /// </summary>
    public int GetCompatibilityLevel(CompatibilityResultsSet characterResults1,
                                     CompatibilityResultsSet characterResults2)
    {
        float percentCompatibility = GetAverageCompatibilityPercent(characterResults1, characterResults2);

        // Work out a weighted grade from the percentage.
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("compatibility_thresholds");

        if (percentCompatibility >= 0)
        {
            // Positive percentages test rows 11 down to 7 and take the first threshold reached,
            // giving level i - 6. For example, if rows 11 and 10 hold thresholds above 42 and row
            // 9 holds one at or below it, 42 gives level 3. A percentage below every row gives 0.
            for (int i = 11; i >= 7; --i)
            {
                if (percentCompatibility >= int.Parse(table.arrayData[i][0]))
                {
                    return i - 6;
                }
            }
        }
        else
        {
            // Do the negative ones.
            for (int i = 1; i < 6; ++i)
            {
                // Negative percentages test rows 1 to 5 and take the first threshold the
                // percentage is at or below, giving -5 for row 1 up to -1 for row 5. A percentage
                // above every threshold falls through to 0.
                if (percentCompatibility <= int.Parse(table.arrayData[i][0]))
                {
                    return i - 6;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Turns a level from GetCompatibilityLevel into a letter grade, with 5 as A+ and -5 as F. Any
    /// value outside -5 to 5 gives U, which GetCompatibilityLevel itself never returns.
    /// </summary>
    public string GetGradeFromLevel(int level)
    {
        switch (level)
        {
            case 5:
                return "A+";
            case 4:
                return "A";
            case 3:
                return "A-";
            case 2:
                return "B";
            case 1:
                return "B-";
            case 0:
                return "C";
            case -1:
                return "D";
            case -2:
                return "D-";
            case -3:
                return "E";
            case -4:
                return "E-";
            case -5:
                return "F";
            default:
                return "U";
        }
    }

    private void Initialise()
    {
        if (initialised)
            return;

        initialised = true;
    }

    /// <summary>
    /// Joins the five CharacterInfoCategoryHelper groups, in order, into the shared static list.
    /// </summary>
    private void CreateAllCategoriesList()
    {
        allCategoriesList = new BetterList<CharacterInfoCategory>();
        allCategoriesList.AddRange(CharacterInfoCategoryHelper.categories0);
        allCategoriesList.AddRange(CharacterInfoCategoryHelper.categories1);
        allCategoriesList.AddRange(CharacterInfoCategoryHelper.categories2);
        allCategoriesList.AddRange(CharacterInfoCategoryHelper.categories3);
        allCategoriesList.AddRange(CharacterInfoCategoryHelper.categories4);
    }
}
