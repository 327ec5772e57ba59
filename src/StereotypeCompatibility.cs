using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class StereotypeCompatibility : MonoBehaviour
{
	public UIImage[] compatibilityIcons;
	public Image[] iconBackgrounds;
	public Color[] backgroundColors;
	/// <summary>
	/// Shows how one stereotype scores every other; its own icon is hidden but still scored and
	/// sorted.
	/// </summary>
	public void Populate(StereoType stereoType)
	{
		Dictionary<int, BetterList<GameObject>> dictionary = new Dictionary<int, BetterList<GameObject>>();
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");
		SpreadsheetTableRow row = new SpreadsheetTableRow();
		// The row key and the column names are the lowercase enum names, so the enum order must
		// match the icon arrays.
		if (table.TryGetRowByKey(stereoType.ToString().ToLower(), ref row))
		{
			for (int i = 0; i < compatibilityIcons.Length; i++)
			{
				if (i == (int)stereoType)
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, false);
				}
				else
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, true);
				}
				int num = int.Parse(row.GetValueFromColumn(((StereoType)i).ToString().ToLower()));
				UpdateScoreIcon(num, compatibilityIcons[i], i);
				// Maps -2..2 to buckets 0..4 for sorting; as in BuildingPopUp, the best scores end
				// up first.
				num = Mathf.Clamp(num + 2, 0, 4);
				if (!dictionary.ContainsKey(num))
				{
					dictionary.Add(num, new BetterList<GameObject>());
				}
				dictionary[num].Add(iconBackgrounds[i].gameObject);
			}
			for (int j = 0; j < 5; j++)
			{
				if (dictionary.ContainsKey(j))
				{
					BetterList<GameObject> betterList = dictionary[j];
					for (int k = 0; k < betterList.size; k++)
					{
						GameObject gameObject = betterList[k];
						gameObject.transform.SetAsFirstSibling();
					}
				}
			}
		}
	}
	private void UpdateScoreIcon(int value, UIImage image, int index)
	{
		// Colours are ordered best to worst here (index 0 is happy_2), the reverse of the bucket
		// order in Populate.
		Color color = backgroundColors[0];
		if (value >= 2)
		{
			image.ChangeSprite("happy_2");
			color = backgroundColors[0];
		}
		else if (value >= 1)
		{
			image.ChangeSprite("happy_1");
			color = backgroundColors[1];
		}
		else if (value >= 0)
		{
			image.ChangeSprite("neutral");
			color = backgroundColors[2];
		}
		else if (value >= -1)
		{
			image.ChangeSprite("angry_1");
			color = backgroundColors[3];
		}
		else
		{
			image.ChangeSprite("angry_2");
			color = backgroundColors[4];
		}
		((Graphic)iconBackgrounds[index]).color = color;
	}
}
