/*
 * Reads tuning numbers from fixed rows of column 0 in the "thresholds" spreadsheet table and
 * derives love-score helpers from them. The table is fetched lazily, and fetched again whenever
 * the cached copy is missing or reports itself invalid. While it is invalid, every getter returns
 * zero.
 */
using UnityEngine;

public static class Thresholds
{
	const int valueColumn = 0;
	
	private static SpreadsheetTable thresholdsTable;
	public static SpreadsheetTable ThresholdsTable { 
		get {
			if(thresholdsTable == null || !thresholdsTable.IsValid()) 
			{
				thresholdsTable = SpreadsheetDatabase.Instance.GetTable("thresholds"); 
			}
			return thresholdsTable;
		}
	}
	
	//Love values
	
	public static int LoveScoreRange()
	{
		// Example: with a very bad score of -100 and a perfect score of 100, the range is 200.
		return PerfectLoveScore() - VeryBadLoveScore();
	}
	
	public static int PerfectLoveScore()
	{
		return GetValueFromRowIndex(15);
	}
	
	public static int VeryGoodLoveScore()
	{
		return GetValueFromRowIndex(16);
	}

	public static int GoodLoveScore()
	{
		return GetValueFromRowIndex(17);
	}

	public static int NormalLoveScore()
	{
		return GetValueFromRowIndex(18);
	}

	public static int BadLoveScore()
	{
		return GetValueFromRowIndex(19);
	}
	
	public static int VeryBadLoveScore()
	{
		return GetValueFromRowIndex(20);
	}
	
	public static float NormalizeLoveScore(float score)
	{
		// Maps VeryBad to 0 and Perfect to 1; with those example values a score of 50 gives 150 /
		// 200 = 0.75. A zero range makes the float division yield infinity or NaN.
		return (score - VeryBadLoveScore()) / LoveScoreRange();
	}
	
	public static int MidLoveScore()
	{
		// Integer division: a range of 201 adds 100, so the midpoint rounds down toward the very
		// bad end.
		return VeryBadLoveScore() + (LoveScoreRange()/2);
	}
	
	//Mood Problems
	
	public static int RegularMoodProblem()
	{
		return GetValueFromRowIndex(10);
	}
	
	public static int BadMoodProblem()
	{
		return GetValueFromRowIndex(11);
	}

	public static int VeryBadMoodProblem()
	{
		return GetValueFromRowIndex(12);
	}
	
	//Other Problems
	
	public static int ChoresProblem()
	{
		return GetValueFromRowIndex(13);
	}
	
	public static int IntimacyProblem()
	{
		return GetValueFromRowIndex(14);
	}
	
	public static int GetProblemSeverity1Threshold() 
	{
		return GetValueFromRowIndex(21);
	}
	
	public static int GetProblemSeverity2Threshold() 
	{
		return GetValueFromRowIndex(22);
	}
	
	public static int GetProblemSeverity3Threshold() 
	{
		return GetValueFromRowIndex(23);
	}
	
	public static int GetProblemSeverity4Threshold() 
	{
		return GetValueFromRowIndex(24);
	}
	
	public static int GetProblemSeverity5Threshold() 
	{
		return GetValueFromRowIndex(25);
	}
	
	public static int MoodProblemCap()
	{
		return GetValueFromRowIndex(26);
	}
	
	public static float ProblemThresholdForAffluence(int level)
	{
		// Levels below 1 read row 27 and levels above 4 read row 30.
		int index = 27 + Mathf.Clamp(level - 1, 0, 3); // So that level 1 -> row 27, level 4 -> row 30
		return GetFloatValueFromRowIndex(index);	
	}

	public static int ProblemSeverityFor1Worry()
	{
		return GetValueFromRowIndex(31);
	}

	public static int ProblemSeverityFor2Worry()
	{
		return GetValueFromRowIndex(32);
	}
	
	public static int ProblemSeverityFor3Worry()
	{
		return GetValueFromRowIndex(33);
	}
	
	public static int ProblemSeverityFor4Worry()
	{
		return GetValueFromRowIndex(34);
	}
	
	public static int ProblemSeverityFor5Worry()
	{
		return GetValueFromRowIndex(35);
	}
	
	public static int DaysUntilFollowingUpRelationshipMessage(int level)
	{
		// Level 1 or below reads row 36; level 4 or above reads row 39.
		int index = 35 + Mathf.Clamp(level, 1, 4);
		return GetValueFromRowIndex(index);
	}
	
	//private methods
	private static int GetValueFromRowIndex(int rowIndex)
	{
		if(ThresholdsTable.IsValid())
		{
			string value = ThresholdsTable.arrayData[rowIndex][valueColumn];
			// int.Parse throws if the cell is not an integer string, and the row must exist in
			// arrayData.
			return int.Parse(value);
		}
		return 0;
	}
	
	private static float GetFloatValueFromRowIndex(int rowIndex)
	{
		if(ThresholdsTable.IsValid())
		{
			string value = ThresholdsTable.arrayData[rowIndex][valueColumn];
			// Float rows go through ToolBox.ParseFloat instead of int.Parse.
			return ToolBox.ParseFloat(value);
		}
		return 0f;
	}
	
	//Map Distance
	public static float MapNeighbourDistance()
	{
		return GetFloatValueFromRowIndex(40);
	}
	
	public static float MapShortDistance()
	{
		return GetFloatValueFromRowIndex(41);
	}

	public static float NumberOfProblemsBeforeBadHabitRelapse()
	{
		return GetFloatValueFromRowIndex(42);
	}
}
