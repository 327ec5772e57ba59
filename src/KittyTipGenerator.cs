using UnityEngine;

/// <summary>
/// Tips are shown in shuffled order, without repeats, until every showable tip has been used.
/// </summary>
public class KittyTipGenerator
{
	// bag shuffle structure
	static bool[] tipSeen;
	static int[] tipRowIndex;

	static bool firstRun = true;

	SpreadsheetTable _table;
	public SpreadsheetTable table
	{
		get
		{
			if (_table == null)
			{
				_table = SpreadsheetDatabase.Instance.GetTable("kitty_tips");
			}
			return _table;
		}
	}

	void ShuffleTips()
	{
		int len = table.arrayData.Length;
		tipSeen = new bool[len];
		tipRowIndex = new int[len];
		for (int i = 0; i < len; ++i)
		{
			tipRowIndex[i] = i;
		}
		ToolBox.Shuffle<int>(tipRowIndex);
	}

	int ChooseTipToShow()
	{
		for (int i = 0; i < tipRowIndex.Length; ++i)
		{
			if (CanShowRow(tipRowIndex[i]) && !tipSeen[tipRowIndex[i]])
         	{
				tipSeen[tipRowIndex[i]] = true;
				return tipRowIndex[i];
			}
		}

		// if we're out of tips, pick a new ordering to show the old tips 
		ShuffleTips();
		return ChooseTipToShow();
	}

	public void ShowTip(KittyMessage smallKitty)
	{
		if (firstRun)
		{
			ShuffleTips();
			firstRun = false;
		}
		int tipRowToShow = ChooseTipToShow();
		ShowTip(smallKitty, tipRowToShow);
	}

	public void ShowTip(KittyMessage smallKitty, int rowNumber)
	{
		string face = table.arrayData[rowNumber][2];

		string hash = table.arrayData[rowNumber][0];
		UnityEngine.Debug.Log("Kitty Hash: "+hash);
		string text = GameText.GetString(hash);
		text = KittyUIHelper.ReplaceClickTapStrings(text);

		UnityEngine.Debug.Log("Kitty Line: "+text);
		smallKitty.ShowSpeechAndTitle(text, string.Empty, face);
		// This resets any scaling that may have been applied to the face elsewhere.
		smallKitty.kittyFace.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public void ShowTip(KittyMessage smallKitty, string text, string kittyFace)
	{
		smallKitty.ShowSpeechAndTitle(text, string.Empty, kittyFace);
		smallKitty.kittyFace.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public bool CanShowRow(int rowNumber)
	{
		if (rowNumber == 0) // row 0 are the defaults
		{
			return false;
		}

		// Column 4 holds either a minimum player level or a named unlock condition.
		string condition = table.arrayData[rowNumber][4];

		int level = 1;
		if (int.TryParse(condition, out level))
		{
			// given a string that is a number, assume this tip 
			// can be shown if the player's level is greater than that number
			if (GameWorld.GameState.player.GetLevel() >= level)
			{
				return true;
			}
		}
		else
		{
			// try the other types of unlocks
			if (ToolBox.StringCompare(condition, "affairRevealed"))
			{
				return GameWorld.GameState.player.progression.hadFirstAffair;
			}
		}

		return false;
	}

	// delegate that knows how to check if a string is unlocked
	delegate bool CheckUnlockHandler(string idString);
}
