using UnityEngine;

/// <summary>
/// How one character (the judge) rates something about another character, or an interest, habit
/// or gift, on the -2..2 scale the compatibility and activity rules add up. The ratings come from
/// the per-stereotype score columns of the game's tables: occupations (columns 4..13), interests
/// (columns 5..14), good_habits / bad_habits (the judge's personality columns from column 3) and
/// the appearance tables (columns named after the stereotypes, as in
/// stereotype_preferences_scoring).
/// </summary>
public class CharacterScoring
{
    private const int MinScore = -2;
    private const int MaxScore = 2;

    private const int OccupationStereotypeColumn = 4;
    private const int InterestStereotypeColumn = 5;
    private const int HabitPersonalityColumn = 3;

    /// <summary>
    /// The stereotypes (StereoType numbers) that like the last appearance item scored; the salon
    /// clears it before scoring a character against itself and reads it for its fashion tips.
    /// </summary>
    public BetterList<int> StereotypeList = new BetterList<int>();

    private SpreadsheetTableRow reusableRow = new SpreadsheetTableRow();

    public void ClearStereotypeList()
    {
        StereotypeList.Clear();
    }

    /// <summary>
    /// The five personality scales in CharacterPersonality order: active, control, intro, old,
    /// romantic. A judge likes a subject who is the same way (1) and dislikes the opposite (-1).
    /// </summary>
    public int ScorePersonality(Character judge, Character subject, int personalityScale)
    {
        return GetPersonalityFlag(judge, personalityScale) == GetPersonalityFlag(subject, personalityScale) ? 1 : -1;
    }

    private bool GetPersonalityFlag(Character character, int personalityScale)
    {
        switch (personalityScale)
        {
            case 0:
                return character.Personality.pActive;
            case 1:
                return character.Personality.pControl;
            case 2:
                return character.Personality.pIntro;
            case 3:
                return character.Personality.pOld;
            default:
                return character.Personality.pRom;
        }
    }

    public int ScoreOccupation(Character judge, Character subject)
    {
        return ScoreOccupation(judge, subject, false);
    }

    /// <summary>
    /// The occupations table scores each job for every stereotype. The judge's outer type decides;
    /// in private (inCompany false) the inner type counts too when it likes the job more.
    /// </summary>
    public int ScoreOccupation(Character judge, Character subject, bool inCompany)
    {
        BetterList<int> scores = InterestOccupationHelper.GetOccupationStereotypeScores(subject.Occupation.occupationKey);
        if (scores == null)
        {
            return 0;
        }

        int score = scores[judge.outerTypeNumber];
        if (!inCompany && scores[judge.innerTypeNumber] > score)
        {
            score = scores[judge.innerTypeNumber];
        }

        return Clamp(score);
    }

    /// <summary>
    /// How much the judge likes an interest, from the interests table column of the judge's outer
    /// type. Alone (inCompany false) the inner type shows as well, so a guilty pleasure can turn a
    /// score positive.
    /// </summary>
    public int ScoreInterest(Character judge, string interestKey, bool inCompany)
    {
        if (string.IsNullOrEmpty(interestKey))
        {
            return 0;
        }

        SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
        reusableRow.Reset();
        if (!interestsTable.TryGetRowByKey(interestKey, ref reusableRow))
        {
            return 0;
        }

        int score = ParseScore(reusableRow.GetValueFromColumnIndex(InterestStereotypeColumn + judge.outerTypeNumber));
        if (!inCompany)
        {
            int innerScore = ParseScore(reusableRow.GetValueFromColumnIndex(InterestStereotypeColumn + judge.innerTypeNumber));
            if (innerScore > score)
            {
                score = innerScore;
            }
        }

        return Clamp(score);
    }

    /// <summary>
    /// The judge rates the subject's interest in the given slot (0..2) as it comes up between them.
    /// </summary>
    public int ScoreInterest(Character judge, Character subject, int interestIndex)
    {
        return ScoreInterest(judge, subject.Personality.hobbies[interestIndex], true);
    }

    public int ScoreGuiltyPleasure(Character judge, Character subject, int guiltyPleasureIndex)
    {
        return ScoreInterest(judge, subject.Personality.guiltyPleasures[guiltyPleasureIndex], true);
    }

    public int ScoreGoodHabit(Character judge, Character subject)
    {
        return ScoreGoodHabit(judge, subject.Personality.goodHabit);
    }

    /// <summary>
    /// A good habit is never disliked: the judge's five personality cells of the habit's row,
    /// each less one, added up and kept within 0..2.
    /// </summary>
    public int ScoreGoodHabit(Character judge, string habitKey)
    {
        int total;
        if (!TryGetHabitTotal("good_habits", judge, habitKey, -1, out total))
        {
            return 0;
        }

        return Mathf.Clamp(total, 0, MaxScore);
    }

    public int ScoreBadHabit(Character judge, Character subject)
    {
        return ScoreBadHabit(judge, subject.Personality.badHabit);
    }

    /// <summary>
    /// A bad habit is never liked: the judge's five personality cells of the habit's row added
    /// up and kept within -2..0.
    /// </summary>
    public int ScoreBadHabit(Character judge, string habitKey)
    {
        int total;
        if (!TryGetHabitTotal("bad_habits", judge, habitKey, 0, out total))
        {
            return 0;
        }

        return Mathf.Clamp(total, MinScore, 0);
    }

    private bool TryGetHabitTotal(string tableName, Character judge, string habitKey, int modifier, out int total)
    {
        total = 0;
        if (string.IsNullOrEmpty(habitKey))
        {
            return false;
        }

        SpreadsheetTable habitsTable = SpreadsheetDatabase.Instance.GetTable(tableName);
        reusableRow.Reset();
        if (!habitsTable.TryGetRowByKey(habitKey, ref reusableRow))
        {
            return false;
        }

        // Each personality axis has a pair of columns, the first for the flag being true.
        bool[] flags = new bool[]
        {
            judge.Personality.pActive, judge.Personality.pControl, judge.Personality.pIntro,
            judge.Personality.pOld, judge.Personality.pRom
        };
        for (int i = 0; i < flags.Length; i++)
        {
            int column = HabitPersonalityColumn + i * 2 + (flags[i] ? 0 : 1);
            total += ParseScore(reusableRow.GetValueFromColumnIndex(column)) + modifier;
        }

        return true;
    }

    /// <summary>
    /// Only a judge who believes in horoscopes cares about the subject's sign.
    /// </summary>
    public int ScoreHoroscope(Character judge, Character subject)
    {
        if (!judge.Personality.horoscopeBelief)
        {
            return 0;
        }

        return ScoreHoroscopeMatch(judge, subject.horoscopeNumber);
    }

    /// <summary>
    /// Signs are numbered from Aries (0), so number % 4 is the element: fire, earth, air, water.
    /// The same element is a great match (2), fire with air or earth with water a good one (1),
    /// any other pair a poor one (-1).
    /// </summary>
    public int ScoreHoroscopeMatch(Character judge, Character subject)
    {
        return ScoreHoroscopeMatch(judge, subject.horoscopeNumber);
    }

    public int ScoreHoroscopeMatch(Character judge, int horoscopeNumber)
    {
        int judgeElement = judge.horoscopeNumber % 4;
        int otherElement = horoscopeNumber % 4;

        if (judgeElement == otherElement)
        {
            return MaxScore;
        }

        if (judgeElement % 2 == otherElement % 2)
        {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// The judge's preferred eye colour (a row of colour_eyes) against the subject's.
    /// </summary>
    public int ScoreEyeColour(Character judge, Character subject)
    {
        return judge.Personality.eyeColourPreference == subject.Appearance.colour_eyes ? MaxScore : 0;
    }

    /// <summary>
    /// The judge's preferred hair colour (a row of colour_hair_male/female) against the subject's.
    /// </summary>
    public int ScoreHairColour(Character judge, Character subject)
    {
        return judge.Personality.hairColourPreference == subject.Appearance.colour_hair ? MaxScore : 0;
    }

    public int ScoreHairstyle(Character judge, Character subject)
    {
        string table = subject.genderNumber == (int)Gender.Male ? "hairstyles_male" : "hairstyles_female";
        return ScoreAppearanceItem(judge, table, subject.Appearance.hairstyle);
    }

    public int ScoreFacialHair(Character judge, Character subject)
    {
        return ScoreAppearanceItem(judge, "facial_hair", subject.Appearance.facial_hair);
    }

    public int ScoreMakeUp(Character judge, Character subject)
    {
        return ScoreAppearanceItem(judge, "make_up", subject.Appearance.make_up);
    }

    /// <summary>
    /// The face is facial hair on men and make-up on women.
    /// </summary>
    public int ScoreFace(Character judge, Character subject)
    {
        if (subject.genderNumber == (int)Gender.Male)
        {
            return ScoreFacialHair(judge, subject);
        }

        return ScoreMakeUp(judge, subject);
    }

    public int ScoreClothes(Character judge, Character subject)
    {
        string table = subject.genderNumber == (int)Gender.Male ? "clothing_outer_male" : "clothing_outer_female";
        return ScoreAppearanceItem(judge, table, subject.Appearance.clothing_outer);
    }

    /// <summary>
    /// Scores hair colour, hairstyle, face and clothes and returns their sum within -2..2;
    /// strongestCategory is set to the AppearanceStyle with the largest score either way.
    /// </summary>
    public int ScoreAppearanceChange(Character judge, Character subject, ref int strongestCategory)
    {
        int[] scores = new int[]
        {
            ScoreHairColour(judge, subject),
            ScoreHairstyle(judge, subject),
            ScoreFace(judge, subject),
            ScoreClothes(judge, subject)
        };
        AppearanceStyle[] styles = new AppearanceStyle[]
        {
            AppearanceStyle.Haircolour, AppearanceStyle.Hairstyle, AppearanceStyle.Facial, AppearanceStyle.Outfit
        };

        int total = 0;
        int strongest = -1;
        for (int i = 0; i < scores.Length; i++)
        {
            total += scores[i];
            if (strongest < 0 || Mathf.Abs(scores[i]) > Mathf.Abs(scores[strongest]))
            {
                strongest = i;
            }
        }

        strongestCategory = (int)styles[strongest];
        return Clamp(total);
    }

    /// <summary>
    /// A gift is rated in the gifts table column of the judge's outer type.
    /// </summary>
    public int ScoreGift(Character judge, string giftKey)
    {
        SpreadsheetTable giftsTable = SpreadsheetDatabase.Instance.GetTable("gifts");
        reusableRow.Reset();
        if (!giftsTable.TryGetRowByKey(giftKey, ref reusableRow))
        {
            return 0;
        }

        return Clamp(ParseScore(reusableRow.GetValueFromColumn(StereotypeColumnName(judge.outerTypeNumber))));
    }

    public int ScoreInfoCategory(Character judge, Character subject, CharacterInfoCategory infoCategory)
    {
        switch (infoCategory)
        {
            case CharacterInfoCategory.Horoscope:
                return ScoreHoroscope(judge, subject);
            case CharacterInfoCategory.Occupation:
                return ScoreOccupation(judge, subject);
            case CharacterInfoCategory.EyeColour:
                return ScoreEyeColour(judge, subject);
            case CharacterInfoCategory.HairColour:
                return ScoreHairColour(judge, subject);
            case CharacterInfoCategory.Hairstyle:
                return ScoreHairstyle(judge, subject);
            case CharacterInfoCategory.Facial:
                return ScoreFace(judge, subject);
            case CharacterInfoCategory.Clothes:
                return ScoreClothes(judge, subject);
            case CharacterInfoCategory.Interest1:
                return ScoreInterest(judge, subject, 0);
            case CharacterInfoCategory.Interest2:
                return ScoreInterest(judge, subject, 1);
            case CharacterInfoCategory.Interest3:
                return ScoreInterest(judge, subject, 2);
            case CharacterInfoCategory.GuiltyPleasure1:
                return ScoreGuiltyPleasure(judge, subject, 0);
            case CharacterInfoCategory.GuiltyPleasure2:
                return ScoreGuiltyPleasure(judge, subject, 1);
            case CharacterInfoCategory.GuiltyPleasure3:
                return ScoreGuiltyPleasure(judge, subject, 2);
            case CharacterInfoCategory.PersonalityActiveRelaxed:
                return ScorePersonality(judge, subject, 0);
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
                return ScorePersonality(judge, subject, 1);
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                return ScorePersonality(judge, subject, 2);
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
                return ScorePersonality(judge, subject, 3);
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                return ScorePersonality(judge, subject, 4);
            case CharacterInfoCategory.GoodHabit:
                return ScoreGoodHabit(judge, subject);
            case CharacterInfoCategory.BadHabit:
                return ScoreBadHabit(judge, subject);
            default:
                return 0;
        }
    }

    /// <summary>
    /// Reads the item's row (row index = the asset number) and notes every stereotype that likes
    /// it in StereotypeList; the judge's outer type column is the score.
    /// </summary>
    private int ScoreAppearanceItem(Character judge, string tableName, int itemIndex)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(tableName);
        reusableRow.Reset();
        if (!table.TryGetRowByIndex(itemIndex, ref reusableRow))
        {
            return 0;
        }

        int judgeScore = 0;
        for (int stereotype = 0; stereotype <= (int)StereoType.Hipster; stereotype++)
        {
            int score = ParseScore(reusableRow.GetValueFromColumn(StereotypeColumnName(stereotype)));
            if (score > 0 && !StereotypeList.Contains(stereotype))
            {
                StereotypeList.Add(stereotype);
            }

            if (stereotype == judge.outerTypeNumber)
            {
                judgeScore = score;
            }
        }

        return Clamp(judgeScore);
    }

    private static string StereotypeColumnName(int stereotype)
    {
        return ((StereoType)stereotype).ToString().ToLower();
    }

    private static int ParseScore(string value)
    {
        int score;
        if (int.TryParse(value, out score))
        {
            return score;
        }

        return 0;
    }

    private static int Clamp(int score)
    {
        return Mathf.Clamp(score, MinScore, MaxScore);
    }
}
