/*
 * Plays a chain of spreadsheet-driven messages on a TopKittyMessage: the start key is shown first,
 * then ContinueTutorialMessage tries that key with 'a', 'b' and so on appended until a row is
 * missing. Each shown row sets the shared ui position and may send an action before or after the
 * message. Start must run before Continue can return true.
 */
using UnityEngine;

public class KittyMultipartMessage
{
	public bool InProgress
	{
		get
		{
			return inProgress;
		}
	}

	public void StartTutorialMessage(string key, TopKittyMessage kittyMessage)
	{
		StartMultipartMessage(key, kittyMessage, "kitty_tutorial");
	}

	public void StartMultipartMessage(string key, TopKittyMessage kittyMessage, string spreadsheetTableName)
	{
		currentTableName = spreadsheetTableName;
		inProgress = ShowMultipartMessage(key, kittyMessage);
	}

	public bool ContinueTutorialMessage(TopKittyMessage kittyMessage)
	{
		if (string.IsNullOrEmpty(currentKeyBase))
		{
			return false;
		}

		// A blank currentKeyChar means only the base key has been shown, so the suffix is 'a';
		// otherwise it advances one character, 'a' to 'b'.
		char nextChar = 'a';
		if (currentKeyChar != ' ')
		{
			int charInt = (int)currentKeyChar; 
			nextChar = (char)((charInt + 1));
		}

		string newKey = currentKeyBase + nextChar;
		inProgress = ShowMultipartMessage(newKey, kittyMessage);
		if (inProgress)
		{
			currentKeyChar = nextChar;
		}
		return inProgress;
	}

	bool ShowMultipartMessage(string key, TopKittyMessage kittyMessage)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(currentTableName);
		if (table != null)
		{
			SpreadsheetTableRow row = table.GetRowByKey(key);
			if (row != null)
			{
				string face = row.GetValueFromColumn("face");
				string text = GameText.GetString(key);
				string position = row.GetValueFromColumn("position");
				// Position column matches top, bottom or middle; anything else, empty included,
				// falls back to top centre.
				if (ToolBox.StringCompare(position, "top"))
				{
					ui.position = KittyMessageScreenPosition.TopCenter;
				}
				else if (ToolBox.StringCompare(position, "bottom"))
				{
					ui.position = KittyMessageScreenPosition.BottomCenter;
				}
				else if (ToolBox.StringCompare(position, "middle"))
				{
					ui.position = KittyMessageScreenPosition.MiddleCenter;
				}
				else
				{
					ui.position = KittyMessageScreenPosition.TopCenter;
				}

				// deal with grouped spreadsheet messages (virtual currency)
				string action = row.GetValueFromColumn("action");
				string group = string.Empty;
				// An action like "[pre]jump" splits into group "pre" and action "jump"; only group
				// pre sends the action before the message, every other action goes after it.
				if (!string.IsNullOrEmpty(action) && action.StartsWith("["))
				{
					int idx = action.IndexOf("]");
					group = action.Substring(1, idx-1);
					action = action.Substring(idx+1, action.Length - idx - 1);
				}
				// pre/post
				bool sendActionBeforeMessage = !string.IsNullOrEmpty(group) && ToolBox.StringCompare(group, "pre");
				if (sendActionBeforeMessage)
				{	
					if (!string.IsNullOrEmpty(action))
					{
						kittyMessage.SendMessageAction(action);
					}
				}

				kittyMessage.ShowMessage(key, text, face, ui);
				UpdateCurrentKey(key);

				if (!sendActionBeforeMessage)
				{	
					if (!string.IsNullOrEmpty(action))
					{
						kittyMessage.SendMessageAction(action);
					}
				}

				return true;
			}

			// if we're here, the key wasn't found, and the message is over
			UpdateCurrentKey(null);
		}
		return false;
	}

	void UpdateCurrentKey(string key)
	{
		// The base is replaced only when the shown key doesn't contain it, so "introa" keeps base
		// "intro" while an unrelated key starts a new chain.
		if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(currentKeyBase) || !key.Contains(currentKeyBase))
		{
			currentKeyBase = key;
			currentKeyChar = ' ';
		}
	}

	string currentKeyBase;
	bool inProgress;
	char currentKeyChar = ' ';
	string currentTableName = string.Empty;

	/// <summary>
	/// Display settings shared by every message; only position is changed per row.
	/// </summary>
	KittyMessageUI ui = KittyMessageUI.MakeDefault();
}
