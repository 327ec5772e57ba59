/*
 * Runs randomized balance checks on the character scoring rules and writes a plain-text report
 * into outputText. Each public test builds couples from two fully randomized
 * CharacterCreateParameters through CharacterCoupleMaker. It then does one of three things:
 * compares interest scores with the raw "interests" table, samples or walks through judgements
 * between partners, or tallies compatibility totals and levels over many couples.
 * NewRandomJudgement and NewJudgement share one rule: a category can be judged only when the
 * judge's relationship with the subject has tracking for it. That is why the interaction tests
 * first create a Partner relationship in both directions. Every test except RunCompatibilityTests
 * also resets scrollRect to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimulationTests : MonoBehaviour
{
	/// <summary>
	/// Set to a vertical normalized position of 1 after a report is written, so the start of the
	/// text is in view.
	/// </summary>
	public ScrollRect scrollRect;
	public TMPro.TextMeshProUGUI outputText;

	public void InnerTypeAffectingScoresTest ()
	{
		// Filled by CheckInterestScore through ref across all 400 calls made in the loop below.
		int negativeToPositiveCount = 0;
		int morePositiveCount = 0;

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters character1Parameters = new CharacterCreateParameters();
		CharacterCreateParameters character2Parameters = new CharacterCreateParameters();

		character1Parameters.FullRandom();
		character2Parameters.FullRandom();

		// The base couple only supplies the interests being judged; its characters never act as
		// judges.
		CharacterCouple baseCouple = coupleMaker.GetCouple(character1Parameters, character2Parameters);
		CharacterCouple nextCouple;

		for (int i = 0; i < 100; i++)
		{
			// A fresh couple on each pass, built from the same two parameter objects as the base
			// couple.
			nextCouple = coupleMaker.GetCouple(character1Parameters, character2Parameters);

			// Each new character judges the hobbies of both base characters, giving four
			// CheckInterestScore calls per pass.
			CheckInterestScore(nextCouple.character1, baseCouple.character1.Personality.hobbies, ref negativeToPositiveCount, ref morePositiveCount);
			CheckInterestScore(nextCouple.character2, baseCouple.character1.Personality.hobbies, ref negativeToPositiveCount, ref morePositiveCount);
			CheckInterestScore(nextCouple.character1, baseCouple.character2.Personality.hobbies, ref negativeToPositiveCount, ref morePositiveCount);
			CheckInterestScore(nextCouple.character2, baseCouple.character2.Personality.hobbies, ref negativeToPositiveCount, ref morePositiveCount);
		}

		// Fixed divisor for the percentages: 100 passes × 4 calls × 3 interests = 1200, which
		// equals the real number of checks only when each hobbies array holds three entries. For
		// example, 60 counted scores give 60 / 1200 × 100 = 5%.
		float interestCheckCountFloat = 1200.0f;

		string output = string.Empty;
		// Hobbies 0 to 2 are indexed directly, so each base character needs at least three
		// hobbies.
		output += string.Format("Character 1 interests are {0}, {1}, {2}.", GameText.GetString(baseCouple.character1.Personality.hobbies[0]), GameText.GetString(baseCouple.character1.Personality.hobbies[1]), GameText.GetString(baseCouple.character1.Personality.hobbies[2]));
		output += string.Format("\nCharacter 2 interests are {0}, {1}, {2}.", GameText.GetString(baseCouple.character2.Personality.hobbies[0]), GameText.GetString(baseCouple.character2.Personality.hobbies[1]), GameText.GetString(baseCouple.character2.Personality.hobbies[2]));
		output += "\n\nAfter checking the interests against 200 characters.";
		output += "\n(1200 interest checks in total. 6 per character)";
		output += string.Format("\n\n{0} scores went from a negative score to a positive one because of inner type ({1}%)", negativeToPositiveCount, ((negativeToPositiveCount / interestCheckCountFloat) * 100.0f));
		output += string.Format("\n\nAnother {0} scores became more positive because of inner type ({1}%)", morePositiveCount, ((morePositiveCount / interestCheckCountFloat) * 100.0f));

		outputText.text = output;

		scrollRect.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// For each interest, compares the judge's score from ScoreInterest with the raw table value
	/// for the judge's type column, and counts how the two differ. A score that goes from below
	/// zero to zero or above adds to negativeToPositiveCount, any other rise adds to
	/// morePositiveCount, and a drop or an equal score adds nothing. For example, base -1 and new 0
	/// counts as negative to positive, base 1 and new 2 counts as more positive, and base 2 and new
	/// 1 is ignored.
	/// </summary>
	private void CheckInterestScore (Character judge, string[] interests, ref int negativeToPositiveCount, ref int morePositiveCount)
	{
		int innerTypeStartIndex = 5;
		// Picks the column of the interests table that holds the unadjusted score; outerTypeNumber
		// 2 reads column 7.
		int columnIndex = judge.outerTypeNumber + innerTypeStartIndex;
		// Looked up on every call; rows are keyed by the interest string itself.
		SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
		CharacterScoring characterScoring = new CharacterScoring();

		for (int i = 0; i < interests.Length; i++)
		{
			int newScore = characterScoring.ScoreInterest(judge, interests[i], false);
			SpreadsheetTableRow interestRow = interestsTable.GetRowByKey(interests[i]);
			// Each interest passed in must have a row in the table and an integer in this column,
			// or int.Parse has nothing valid to read.
			int baseScore = int.Parse(interestRow.GetValueFromColumnIndex(columnIndex));

			if (baseScore != newScore)
			{
				// Checked before the general rise so that a crossing out of the negatives goes
				// into one counter, not both.
				if (baseScore < 0 && newScore >= 0)
				{
					negativeToPositiveCount++;
				}
				else if (newScore > baseScore)
				{
					morePositiveCount++;
				}
			}
		}
	}

	/// <summary>
	/// Samples 100 judgements of character 2 by character 1 over randomly drawn tracked categories.
	/// It then reports the share of each score from -2 to 2, plus a count and score total for each
	/// category, sorted from the highest total down.
	/// </summary>
	public void RandomInteractionTest ()
	{
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters character1Parameters = new CharacterCreateParameters();
		CharacterCreateParameters character2Parameters = new CharacterCreateParameters();

		character1Parameters.FullRandom();
		character2Parameters.FullRandom();

		CharacterCouple couple = coupleMaker.GetCouple(character1Parameters, character2Parameters);

		// Both directions are created because the judgement helpers read the judge's relationship
		// with the subject, and the tracking in that relationship decides which categories can be
		// drawn.
		couple.character1.Relationships.CreateNewRelationship(couple.character2.GetCharacterID(), CharacterRelationshipType.Partner);
		couple.character2.Relationships.CreateNewRelationship(couple.character1.GetCharacterID(), CharacterRelationshipType.Partner);

		List<GameSimulationCharacterInteraction> interactionList = new List<GameSimulationCharacterInteraction>();
		int testCount = 100;

		for (int i = 0; i < testCount; i++)
		{
			interactionList.Add(NewRandomJudgement(couple.character1, couple.character2));
		}

		List<JudgementTally> categoryTallys = new List<JudgementTally>();

		for (int i = 0; i < testCount; i++)
		{
			// Linear search for an existing tally for this interaction's category; on first sight
			// of a category a new tally is created and added.
			JudgementTally tally = categoryTallys.Find((JudgementTally findTally) => { return (findTally.category == interactionList[i].characterJudgement.infoCategory); });

			if (tally == null)
			{
				tally = new JudgementTally();
				tally.category = interactionList[i].characterJudgement.infoCategory;
				categoryTallys.Add(tally);
			}

			tally.count++;
			tally.score += interactionList[i].characterJudgement.score;
		}

		// Negating CompareTo sorts the tallies by total score in descending order.
		categoryTallys.Sort((JudgementTally a, JudgementTally b) => { return a.score.CompareTo(b.score) * -1; });
		int great = 0;
		int good = 0;
		int ok = 0;
		int bad = 0;
		int disaster = 0;

		// A score outside -2 to 2 falls into no bucket, and then the five percentages add up to
		// less than 100.
		for (int i = 0; i < testCount; i++)
		{
			if (interactionList[i].characterJudgement.score == 2)
			{
				great++;
			}
			else if (interactionList[i].characterJudgement.score == 1)
			{
				good++;
			}
			else if (interactionList[i].characterJudgement.score == 0)
			{
				ok++;
			}
			else if (interactionList[i].characterJudgement.score == -1)
			{
				bad++;
			}
			else if (interactionList[i].characterJudgement.score == -2)
			{
				disaster++;
			}
		}

		System.Text.StringBuilder output = new System.Text.StringBuilder();

		// A success level of 4 prints as VIP and any other level as its number of stars; the outer
		// and inner type numbers are appended to a text key prefix and resolved through GameText.
		output.AppendFormat("Character 1 info ({0}, ({1}/{2})", (couple.character1.Occupation.successLevel != 4) ? couple.character1.Occupation.successLevel + " stars" : "VIP", GameText.GetString("#stereo0" + couple.character1.outerTypeNumber), GameText.GetString("#stereo0" + couple.character1.innerTypeNumber));
		output.AppendFormat("\nCharacter 2 info ({0}, ({1}/{2})", (couple.character2.Occupation.successLevel != 4) ? couple.character2.Occupation.successLevel + " stars" : "VIP", GameText.GetString("#stereo0" + couple.character2.outerTypeNumber), GameText.GetString("#stereo0" + couple.character2.innerTypeNumber));
		output.AppendFormat("\n\nAfter Character 1 had {0} random interactions with Character 2\n\n", testCount);
		output.AppendFormat("+2 score = {0} ({1}%)", great, (float)great / testCount * 100.0f);
		output.AppendFormat("\n+1 score = {0} ({1}%)", good, (float)good / testCount * 100.0f);
		output.AppendFormat("\n0 score = {0} ({1}%)", ok, (float)ok / testCount * 100.0f);
		output.AppendFormat("\n-1 score = {0} ({1}%)", bad, (float)bad / testCount * 100.0f);
		output.AppendFormat("\n-2 score = {0} ({1}%)", disaster, (float)disaster / testCount * 100.0f);
		output.Append("\n");

		for (int i = 0; i < categoryTallys.Count; i++)
		{
			output.AppendFormat("\n{0} (count = {1})(score = {2})", categoryTallys[i].category, categoryTallys[i].count, categoryTallys[i].score);
		}

		outputText.text = output.ToString();

		scrollRect.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// Walks the categories in enum order from Horoscope and judges each one once, skipping
	/// categories the relationship does not track. It then reports the score shares and lists every
	/// judgement sorted by score, highest first.
	/// </summary>
	public void RunThroughInteractionsTest ()
	{
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters character1Parameters = new CharacterCreateParameters();
		CharacterCreateParameters character2Parameters = new CharacterCreateParameters();

		character1Parameters.FullRandom();
		character2Parameters.FullRandom();

		CharacterCouple couple = coupleMaker.GetCouple(character1Parameters, character2Parameters);

		couple.character1.Relationships.CreateNewRelationship(couple.character2.GetCharacterID(), CharacterRelationshipType.Partner);
		couple.character2.Relationships.CreateNewRelationship(couple.character1.GetCharacterID(), CharacterRelationshipType.Partner);

		List<GameSimulationCharacterInteraction> interactionList = new List<GameSimulationCharacterInteraction>();
		CharacterInfoCategory infoCategory = CharacterInfoCategory.Horoscope;
		int testCount = 0;

		// infoCategory++ steps to the next underlying integer, and the loop ends before BadHabit
		// is judged, so only values from Horoscope up to the one just below BadHabit are tried.
		while (infoCategory != CharacterInfoCategory.BadHabit)
		{
			GameSimulationCharacterInteraction interaction = NewJudgement(couple.character1, couple.character2, infoCategory);

			// NewJudgement returns null for an untracked category; only real judgements raise
			// testCount, which is the divisor for the percentages.
			if (interaction != null)
			{
				interactionList.Add(interaction);
				testCount++;
			}

			infoCategory++;
		}

		// Negating CompareTo puts the highest scores first in the listing below.
		interactionList.Sort((GameSimulationCharacterInteraction a, GameSimulationCharacterInteraction b) => { return a.characterJudgement.score.CompareTo(b.characterJudgement.score) * -1; });
		int great = 0;
		int good = 0;
		int ok = 0;
		int bad = 0;
		int disaster = 0;

		for (int i = 0; i < testCount; i++)
		{
			if (interactionList[i].characterJudgement.score == 2)
			{
				great++;
			}
			else if (interactionList[i].characterJudgement.score == 1)
			{
				good++;
			}
			else if (interactionList[i].characterJudgement.score == 0)
			{
				ok++;
			}
			else if (interactionList[i].characterJudgement.score == -1)
			{
				bad++;
			}
			else if (interactionList[i].characterJudgement.score == -2)
			{
				disaster++;
			}
		}

		System.Text.StringBuilder output = new System.Text.StringBuilder();

		output.AppendFormat("Character 1 info ({0}, ({1}/{2})", (couple.character1.Occupation.successLevel != 4) ? couple.character1.Occupation.successLevel + " stars" : "VIP", GameText.GetString("#stereo0" + couple.character1.outerTypeNumber), GameText.GetString("#stereo0" + couple.character1.innerTypeNumber));
		output.AppendFormat("\nCharacter 2 info ({0}, ({1}/{2})", (couple.character2.Occupation.successLevel != 4) ? couple.character2.Occupation.successLevel + " stars" : "VIP", GameText.GetString("#stereo0" + couple.character2.outerTypeNumber), GameText.GetString("#stereo0" + couple.character2.innerTypeNumber));
		output.AppendFormat("\n\nBreakdown of all regular interactions character 1 can have with character 2\n\n", testCount);
		output.AppendFormat("+2 score = {0} ({1}%)", great, (float)great / testCount * 100.0f);
		output.AppendFormat("\n+1 score = {0} ({1}%)", good, (float)good / testCount * 100.0f);
		output.AppendFormat("\n0 score = {0} ({1}%)", ok, (float)ok / testCount * 100.0f);
		output.AppendFormat("\n-1 score = {0} ({1}%)", bad, (float)bad / testCount * 100.0f);
		output.AppendFormat("\n-2 score = {0} ({1}%)", disaster, (float)disaster / testCount * 100.0f);
		output.Append("\n");

		for (int i = 0; i < interactionList.Count; i++)
		{
			output.AppendFormat("\n{0} (score = {1})", interactionList[i].characterJudgement.infoCategory, interactionList[i].characterJudgement.score);
		}

		outputText.text = output.ToString();

		scrollRect.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// Running totals for one category in RandomInteractionTest: how many judgements fell into it
	/// and the sum of their scores.
	/// </summary>
	public class JudgementTally
	{
		public CharacterInfoCategory category;
		public int count;
		public int score;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so values 1 to 18 are cast to
	/// CharacterInfoCategory. It redraws until the relationship tracks the drawn category, so the
	/// NewJudgement call that follows gets a category with tracking.
	/// </summary>
	private GameSimulationCharacterInteraction NewRandomJudgement (Character judge, Character subject)
	{
		CharacterRelationship relationship = judge.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID());
		CharacterInfoCategory infoCategory = (CharacterInfoCategory)Random.Range(1, 19);

		while (!IsValidJudgementCategory(relationship, infoCategory))
		{
			infoCategory = (CharacterInfoCategory)Random.Range(1, 19);
		}

		return NewJudgement(judge, subject, infoCategory);
	}

	/// <summary>
	/// Builds one interaction whose judgement holds the category, a score from the shared
	/// ActivityHelper.characterScoring and, for some categories, an associatedKey naming the judged
	/// item. Returns null when the judge's relationship with the subject has no tracking for the
	/// category.
	/// </summary>
	private GameSimulationCharacterInteraction NewJudgement (Character judge, Character subject, CharacterInfoCategory judgementCategory)
	{
		GameSimulationCharacterInteraction interaction = new GameSimulationCharacterInteraction();
		CharacterRelationship relationship = judge.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID());
		CharacterInfoCategoryTracking infoCategoryTracking = relationship.GetInfoTracking(judgementCategory);

		if (infoCategoryTracking == null)
		{
			return null;
		}

		// Taken from the tracking entry rather than from the argument, and the switch below
		// branches on this copied value.
		interaction.characterJudgement.infoCategory = infoCategoryTracking.category;
		CharacterScoring characterScoring = ActivityHelper.characterScoring;

		switch (interaction.characterJudgement.infoCategory)
		{
			case CharacterInfoCategory.Horoscope:
				interaction.characterJudgement.score = characterScoring.ScoreHoroscope(judge, subject);
				interaction.characterJudgement.associatedKey = "#horoscope" + subject.horoscopeNumber;
				break;

			case CharacterInfoCategory.Occupation:
				interaction.characterJudgement.score = characterScoring.ScoreOccupation(judge, subject);
				interaction.characterJudgement.associatedKey = subject.Occupation.occupationKey;
				break;

			// Appearance and personality categories set only a score and leave associatedKey as it
			// was.
			case CharacterInfoCategory.EyeColour:
				interaction.characterJudgement.score = characterScoring.ScoreEyeColour(judge, subject);
				break;

			case CharacterInfoCategory.HairColour:
				interaction.characterJudgement.score = characterScoring.ScoreHairColour(judge, subject);
				break;

			case CharacterInfoCategory.Hairstyle:
				interaction.characterJudgement.score = characterScoring.ScoreHairstyle(judge, subject);
				break;

			case CharacterInfoCategory.Facial:
				// genderNumber 0 scores facial hair; any other value scores make-up instead.
				if (subject.genderNumber == 0)
				{
					interaction.characterJudgement.score = characterScoring.ScoreFacialHair(judge, subject);
				}
				else
				{
					interaction.characterJudgement.score = characterScoring.ScoreMakeUp(judge, subject);
				}
				break;

			case CharacterInfoCategory.Clothes:
				interaction.characterJudgement.score = characterScoring.ScoreClothes(judge, subject);
				break;

			// The trailing index picks which of the subject's hobbies is scored, and the same
			// index picks the key, so Interest1 to Interest3 need at least three hobbies; the
			// guilty pleasure cases follow the same pattern.
			case CharacterInfoCategory.Interest1:
				interaction.characterJudgement.score = characterScoring.ScoreInterest(judge, subject, 0);
				interaction.characterJudgement.associatedKey = subject.Personality.hobbies[0];
				break;

			case CharacterInfoCategory.Interest2:
				interaction.characterJudgement.score = characterScoring.ScoreInterest(judge, subject, 1);
				interaction.characterJudgement.associatedKey = subject.Personality.hobbies[1];
				break;

			case CharacterInfoCategory.Interest3:
				interaction.characterJudgement.score = characterScoring.ScoreInterest(judge, subject, 2);
				interaction.characterJudgement.associatedKey = subject.Personality.hobbies[2];
				break;

			case CharacterInfoCategory.GuiltyPleasure1:
				interaction.characterJudgement.score = characterScoring.ScoreGuiltyPleasure(judge, subject, 0);
				interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[0];
				break;

			case CharacterInfoCategory.GuiltyPleasure2:
				interaction.characterJudgement.score = characterScoring.ScoreGuiltyPleasure(judge, subject, 1);
				interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[1];
				break;

			case CharacterInfoCategory.GuiltyPleasure3:
				interaction.characterJudgement.score = characterScoring.ScoreGuiltyPleasure(judge, subject, 2);
				interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[2];
				break;

			// The five personality categories pass indexes 0 to 4 in the order they appear here.
			case CharacterInfoCategory.PersonalityActiveRelaxed:
				interaction.characterJudgement.score = characterScoring.ScorePersonality(judge, subject, 0);
				break;

			case CharacterInfoCategory.PersonalityMethodicalCarefree:
				interaction.characterJudgement.score = characterScoring.ScorePersonality(judge, subject, 1);
				break;

			case CharacterInfoCategory.PersonalityExtrovertIntrovert:
				interaction.characterJudgement.score = characterScoring.ScorePersonality(judge, subject, 2);
				break;

			case CharacterInfoCategory.PersonalityTraditionalExperimental:
				interaction.characterJudgement.score = characterScoring.ScorePersonality(judge, subject, 3);
				break;

			case CharacterInfoCategory.PersonalityRomanticSpicy:
				interaction.characterJudgement.score = characterScoring.ScorePersonality(judge, subject, 4);
				break;

			case CharacterInfoCategory.BadHabit:
				interaction.characterJudgement.score = characterScoring.ScoreBadHabit(judge, subject);
				interaction.characterJudgement.associatedKey = subject.Personality.badHabit;
				break;

			case CharacterInfoCategory.GoodHabit:
				interaction.characterJudgement.score = characterScoring.ScoreGoodHabit(judge, subject);
				interaction.characterJudgement.associatedKey = subject.Personality.goodHabit;
				break;
		}

		return interaction;
	}

	/// <summary>
	/// True exactly when the relationship has tracking for the category.
	/// </summary>
	private bool IsValidJudgementCategory (CharacterRelationship relationship, CharacterInfoCategory infoCategory)
	{
		if (relationship.GetInfoTracking(infoCategory) == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Scores 300 random couples on all categories. It reports the rounded average couple score,
	/// the average and extreme of the positive and of the negative individual totals, and how many
	/// couples landed on each compatibility level from -5 to 5.
	/// </summary>
	public void RunCompatibilityTests ()
	{
		System.Text.StringBuilder output = new System.Text.StringBuilder();
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
		CharacterCreateParameters character1Parameters = new CharacterCreateParameters();
		CharacterCreateParameters character2Parameters = new CharacterCreateParameters();

		character1Parameters.FullRandom();
		character2Parameters.FullRandom();

		// A fresh CharacterScoring is used here, whereas NewJudgement uses
		// ActivityHelper.characterScoring.
		CharacterScoring characterScoring = new CharacterScoring();
		CharacterCompatibility compatibilityHelper = new CharacterCompatibility();

		CharacterCouple couple = coupleMaker.GetCouple(character1Parameters, character2Parameters);
		// This relationship-based result is replaced on the first pass of the loop.
		CharacterCompatibility.CompatibilityResults compatibilityResults = compatibilityHelper.ScoreCharactersByRelationship(couple.character1, couple.character2, characterScoring);

		int scoreTotal = 0;
		int betterScoreTotal = 0;
		int worseScoreTotal = 0;
		int worseMatches = 0;
		int betterMatches = 0;
		int worseScoreMax = 0;
		int betterScoreMax = 0;
		// One slot per compatibility level from -5 to 5; level L is stored at index L + 5.
		int[] countByCompatibility = new int[11];
		int testCount = 300;

		for (int i = 0; i < testCount; i++)
		{
			couple = coupleMaker.GetCouple(character1Parameters, character2Parameters);
			compatibilityResults = compatibilityHelper.ScoreCharactersByAllCategories(couple.character1, couple.character2, characterScoring, false);

			// Mathf.RoundToInt rounds halves to the even integer: totals 7 and -2 average 2.5 and
			// give 2, while totals 3 and 4 average 3.5 and give 4.
			int coupleScore = Mathf.RoundToInt((compatibilityResults.character1Results.valueTotal + compatibilityResults.character2Results.valueTotal) / 2.0f);
			scoreTotal += coupleScore;

			// Each character's total is classed on its own, and a total of zero goes into the
			// positive group.
			if (compatibilityResults.character1Results.valueTotal < 0)
			{
				worseScoreTotal += compatibilityResults.character1Results.valueTotal;
				worseMatches++;

				// worseScoreMax starts at 0 and keeps the most negative total seen, so it stays 0
				// if no total is negative; betterScoreMax likewise keeps the largest total.
				if (compatibilityResults.character1Results.valueTotal < worseScoreMax)
				{
					worseScoreMax = compatibilityResults.character1Results.valueTotal;
				}
			}
			else
			{
				betterScoreTotal += compatibilityResults.character1Results.valueTotal;
				betterMatches++;

				if (compatibilityResults.character1Results.valueTotal > betterScoreMax)
				{
					betterScoreMax = compatibilityResults.character1Results.valueTotal;
				}
			}

			if (compatibilityResults.character2Results.valueTotal < 0)
			{
				worseScoreTotal += compatibilityResults.character2Results.valueTotal;
				worseMatches++;

				if (compatibilityResults.character2Results.valueTotal < worseScoreMax)
				{
					worseScoreMax = compatibilityResults.character2Results.valueTotal;
				}
			}
			else
			{
				betterScoreTotal += compatibilityResults.character2Results.valueTotal;
				betterMatches++;

				if (compatibilityResults.character2Results.valueTotal > betterScoreMax)
				{
					betterScoreMax = compatibilityResults.character2Results.valueTotal;
				}
			}

			int compatibility = compatibilityHelper.GetCompatibilityLevel(compatibilityResults);

			// Level -5 goes to index 0 and level 5 to index 10; only levels in that range fit the
			// array.
			countByCompatibility[compatibility + 5]++;
		}

		output.AppendFormat("After {0} random couple matches", testCount);
		output.AppendLine();
		// Integer division truncates toward zero: a total of -450 over 300 couples prints -1.
		output.AppendFormat("Average score is {0}", scoreTotal / testCount);
		output.AppendLine();
		// A group that no score fell into shows an average of 0.
		output.AppendFormat("{0} characters scored the other positive. (Avg. score of {1})", betterMatches, (betterMatches > 0) ? betterScoreTotal / betterMatches : 0);
		output.AppendLine();
		output.AppendFormat("{0} characters scored the other negative. (Avg. score of {1})", worseMatches, (worseMatches > 0) ? worseScoreTotal / worseMatches : 0);
		output.AppendLine();
		// maxScore and minScore come from character 1's results for the last couple scored, and
		// each percentage divides the extreme by that bound.
		output.AppendFormat("Highest individual score is {0}/{1} ({2:F1}%)", betterScoreMax, compatibilityResults.character1Results.maxScore, ((float)betterScoreMax / compatibilityResults.character1Results.maxScore) * 100.0f);
		output.AppendLine();
		output.AppendFormat("Lowest individual score is {0}/{1} ({2:F1}%)", worseScoreMax, compatibilityResults.character1Results.minScore, ((float)worseScoreMax / compatibilityResults.character1Results.minScore) * 100.0f);
		output.AppendLine();
		output.AppendLine();

		for (int i = 0; i < countByCompatibility.Length; i++)
		{
			// Turns the slot back into its level before asking for the grade text.
			int compatibility = i - 5;
			output.AppendFormat("{0} = {1}", compatibilityHelper.GetGradeFromLevel(compatibility), countByCompatibility[i]);
			output.AppendLine();
		}

		outputText.text = output.ToString();
	}
}
