/*
 * Shows how one stereotype rates every stereotype, using the "stereotype_preferences_scoring" row
 * keyed by its lowercase name, with one column per lowercase stereotype name. Each icon gets a
 * face sprite and a background color from its score, the icon for the stereotype itself is hidden,
 * and the backgrounds are reordered so higher scores come first. Icon index i must match the
 * StereoType enum value i.
 */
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
	public void Populate(StereoType stereoType)
	{
		Dictionary<int, BetterList<GameObject>> backgroundsByBucket = new Dictionary<int, BetterList<GameObject>>();
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");
		SpreadsheetTableRow row = new SpreadsheetTableRow();
		if (table.TryGetRowByKey(stereoType.ToString().ToLower(), ref row))
		{
			for (int i = 0; i < compatibilityIcons.Length; i++)
			{
				// Hides the icon's parent at the index equal to the stereotype itself; its column
				// is still read and scored.
				if (i == (int)stereoType)
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, false);
				}
				else
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, true);
				}
				int score = int.Parse(row.GetValueFromColumn(((StereoType)i).ToString().ToLower()));
				UpdateScoreIcon(score, compatibilityIcons[i], i);
				// Buckets the score into 0..4 for ordering only; for example, -1 becomes 1 and 3
				// becomes 4. The color is already set by UpdateScoreIcon.
				score = Mathf.Clamp(score + 2, 0, 4);
				if (!backgroundsByBucket.ContainsKey(score))
				{
					backgroundsByBucket.Add(score, new BetterList<GameObject>());
				}
				backgroundsByBucket[score].Add(iconBackgrounds[i].gameObject);
			}
			// Buckets are visited from 0 up, and each background moves to the front, so the
			// highest bucket ends up first.
			for (int j = 0; j < 5; j++)
			{
				if (backgroundsByBucket.ContainsKey(j))
				{
					BetterList<GameObject> bucketBackgrounds = backgroundsByBucket[j];
					for (int k = 0; k < bucketBackgrounds.size; k++)
					{
						GameObject background = bucketBackgrounds[k];
						background.transform.SetAsFirstSibling();
					}
				}
			}
		}
	}
	/// <summary>
	/// Sets the face sprite and background color by the same thresholds as the sprite names. Here
	/// color index 0 is the happiest and 4 the angriest, the opposite of the bucket numbering.
	/// </summary>
	private void UpdateScoreIcon(int value, UIImage image, int index)
	{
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
		iconBackgrounds[index].color = color;
	}
}
