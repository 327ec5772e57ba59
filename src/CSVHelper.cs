using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;

public static class CSVHelper
{
	/// <summary>
	/// Shared scratch lists that each call clears, so calls must not overlap across threads.
	/// </summary>
	private static BetterList<string> workingLoadList = new BetterList<string>();
	private static BetterList<string> workingSplitList = new BetterList<string>();

	public static string[][] LoadCSVFileAs2DArray(string text, bool split = true)
	{
		workingLoadList.Clear();

		// the inital stream reading is faster on PC than device, 
		// so we read the file as quickly as possible, then do the calculations.
		using (StringReader reader = new StringReader(text))
		{ // releases the streamReader
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				// A line starting with two commas ends the read; it and all later lines are
				// dropped.
				if (line.StartsWith(",,", StringComparison.OrdinalIgnoreCase))
				{
					break;
				}

				workingLoadList.Add(line);
			}
		}

		// split the CSV lines into arrays
		string[][] result = new string[workingLoadList.Count][];

		// With split false the rows stay null and only the line count is filled.
		if (split)
		{
			for (int i = 0; i < workingLoadList.Count; ++i)
			{
				result[i] = SplitCsvLineFast(workingLoadList[i]);
			}
		}

		return result;
	}

	// splits the CSV line into an array
	public static string[] SplitCsvLine(string line)
	{
		string pattern = @"
	    # Match one value in valid CSV string.
	    (?!\s*$)                                      # Don't match empty last value.
	    \s*                                           # Strip whitespace before value.
	    (?:                                           # Group for value alternatives.
	      '(?<val>[^'\\]*(?:\\[\S\s][^'\\]*)*)'       # Either $1: Single quoted string,
	    | ""(?<val>[^""\\]*(?:\\[\S\s][^""\\]*)*)""   # or $2: Double quoted string,
	    | (?<val>[^,""\s\\]*(?:\s+[^,""\s\\]+)*)    # or $3: Non-comma, non-quote stuff.
	    )                                             # End group of value alternatives.
	    \s*                                           # Strip whitespace after value.
	    (?:,|$)                                       # Field ends on comma or EOS.
	    ";
		// Multiline lets $ match at each line end, and IgnorePatternWhitespace allows the
		// commented pattern.
		const RegexOptions options = RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace;

		// parse the csv file
		MatchCollection tokens = Regex.Matches(line, pattern, options);
		string[] words = new string[tokens.Count];

		for (int mm = 0; mm < tokens.Count; ++mm)
		{
			// ExplicitCapture leaves val as the only group, so it is group 1.
			words[mm] = tokens[mm].Groups[1].Value;
		}

		return words;
	}

	// splits the line, taking double quote wrapping into account
	// 1. it's FAST compared to Regex splitting, 10 seconds to about .4-.5, giving us a speed improvement to speed level
	// 2. Looks so much better and cleaner
	// 3. It doesn't work with escaped strings
	// 4. It can't handle empty strings before splitting, Regex splits do
	// 5. ""T""es""t""...Regex splits this perfectly, and this would require some whacky fixing
	public static string[] SplitCsvLineFast(string line)
	{
		// Example: a,"b,c",,d gives a | b,c | (empty) | d. A trailing comma adds no empty last
		// field.
		workingSplitList.Clear();

		int index = 0;
		bool hasStarter = false;

		while (index < line.Length)
		{
			char currentChar = line[index];

			// if you have a starter, you just need to ignore commas
			if (currentChar == '"' && !hasStarter)
			{
				hasStarter = true;
				index++;
				continue;
			}

			// check if the character is a comma
			if (currentChar == ',' && !hasStarter)
			{
				// double comma means empty value, and we add empty value here
				if (index == 0)
				{
					// A leading comma yields an empty first field.
					workingSplitList.Add(string.Empty);
					index++;
					if (index < line.Length && line[index] == ',')
					{
						workingSplitList.Add(string.Empty);
					}
				}
				else
				{
					index++;
					if (index < line.Length)
					{
						char peekedChar = line[index];
						if (peekedChar == ',')
						{
							workingSplitList.Add(string.Empty);
						}
					}
				}
				continue;
			}

			// the index of the closing double quote (if any...)
			int nextIndex = -1;
			if (hasStarter)
			{
				nextIndex = line.IndexOf('\"', index);
			}
			else
			{
				nextIndex = line.IndexOf(',', index);
			}

			// A missing closing quote or comma makes the token run to the end of the line.
			if (nextIndex == -1)
			{
				nextIndex = line.Length;
			}

			// add the token
			workingSplitList.Add(line.Substring(index, nextIndex - index));
			index = nextIndex;
			if (hasStarter)
			{
				hasStarter = false;
				index++; // move past the closing double quote
			}
		} // of while loop

		// turn it into an actual array
		string[] result = new string[workingSplitList.size];
		// Copied out because workingSplitList is reused by the next call.
		for (int ii = 0; ii < result.Length; ++ii)
		{
			result[ii] = workingSplitList[ii];
		}

		return result;
	}

	// save the CSV out
	public static void Write2DArrayToCSVFile(string filename, string[][] array2D)
	{
		var stringBuilder = new StringBuilder();

		for (int row = 0; row < array2D.Length; ++row)
		{
			for (int column = 0; column < array2D[row].Length; ++column)
			{
				bool quote = false;
				// Only fields that contain a comma are quoted. Quotes already inside a field are
				// written unchanged.
				if (array2D[row][column].Contains(','))
				{
					quote = true;
				}

				if (quote)
				{
					stringBuilder.Append('"');
				}

				stringBuilder.Append(array2D[row][column]);

				if (quote)
				{
					stringBuilder.Append('"');
				}


				if (column + 1 < array2D[row].Length)
				{
					stringBuilder.Append(',');
				}
			}

			// No line break is written after the last row.
			if (row + 1 < array2D.Length)
			{
				stringBuilder.AppendLine();
			}
		}

		File.WriteAllText(filename, stringBuilder.ToString());
	}
}
