using UnityEngine;
using System;

/// <summary>
/// Builds "First SecondSuffix" from three independent columns of the "town_names" sheet, with row 0
/// as the header.
/// </summary>
public class TownNameGenerator
{
	//These magic numbers should match the columns in the town name sheet. Please don't change them
	
	private const int firstPartColumn = 0;
	private const int secondPartColumn = 1;
	private const int suffixColumn = 2;
		
	public static string GenerateTownName()
	{
		SpreadsheetTable townNameTable = SpreadsheetDatabase.Instance.GetTable("town_names");

		// If a column has no blank cell, every row below the header counts.
		int firstPartRowCount = townNameTable.arrayData.Length - 1;

		for(int i = 1; i < townNameTable.arrayData.Length; i++) 
		{
			if(string.IsNullOrEmpty(townNameTable.arrayData[i][firstPartColumn]))
			{
				// A column's list ends at its first empty cell; blank rows within a list would cut
				// it short.
				firstPartRowCount = i - 1; //The -1 is to account for the header
				break;
			}
		}
		
		int secondPartRowCount = townNameTable.arrayData.Length - 1;
		
		for(int i = 1; i < townNameTable.arrayData.Length; i++) 
		{
			if(string.IsNullOrEmpty(townNameTable.arrayData[i][secondPartColumn]))
			{
				secondPartRowCount = i - 1; //The -1 is to account for the header
				break;
			}
		}
		
		int suffixRowCount = townNameTable.arrayData.Length - 1;
		
		for(int i = 1; i < townNameTable.arrayData.Length; i++) 
		{
			if(string.IsNullOrEmpty(townNameTable.arrayData[i][suffixColumn]))
			{
				suffixRowCount = i - 1; //The -1 is to account for the header
				break;
			}
		}

		// Range excludes the upper bound, so +1 skips the header and picks a row from 1 to count.
		string firstPartName = townNameTable.arrayData[UnityEngine.Random.Range(0, firstPartRowCount) + 1][firstPartColumn];
		
		string secondPartName = townNameTable.arrayData[UnityEngine.Random.Range(0, secondPartRowCount) + 1][secondPartColumn];
		
		string suffixName = townNameTable.arrayData[UnityEngine.Random.Range(0, suffixRowCount) + 1][suffixColumn];
		
		//If second part of name ends with the first letter of the suffix, remove that letter from the second name
		if(secondPartName.EndsWith(suffixName.Substring(0,1)))
		{
			secondPartName = secondPartName.Remove(secondPartName.Length - 1);
		}
		
		return string.Format("{0} {1}{2}", firstPartName, secondPartName, suffixName);
	}
}
