/*
 * Looks up kitty face names from the face column of the kitty_ui and kitty_messages tables, and
 * rewrites @click placeholders into tap wording.
 */
using System;
using UnityEngine;

public static class KittyUIHelper
{
	public static string GetKittyFaceForUIKey(string key)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_ui");
		return table.GetValue(key, "face");
	}

	public static string GetKittyFaceForMessageKey(string key)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_messages");
		return table.GetValue(key, "face");
	}

	public static string ReplaceClickTapStrings(string text)
	{
		// Longer tokens go first; replacing "@click" first would turn "@clicking" into "taping".
		text = text.Replace("@clicking", "tapping");
		text = text.Replace("@Clicking", "Tapping");
		text = text.Replace("@click", "tap");
		text = text.Replace("@Click", "Tap");

		return text;
	}
}
