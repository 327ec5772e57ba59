/*
 * Fills a detail page for one stereotype from a StereotypeShopItem: its colors, header art, name,
 * description, two random preview characters and a row of compatibility icons. Compatibility
 * scores come from the type's row in the stereotype_preferences_scoring spreadsheet. The icon
 * backgrounds are reordered so that higher scores come first. Hide restores the default colors and
 * deactivates the page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class StereotypeSubpage : MonoBehaviour 
{
	public Image[] sideBorderImages;

	public Image backgroundImage;
	public Image headerImage;
	public UIImage typeIcon;
	public TextMeshProUGUI[] labels;
	public TextMeshProUGUI typeLabel;
	public TextMeshProUGUI typeDescription;
	public UIImage[] compatibilityIcons;
	public Image[] iconBackgrounds;
	public Image exampleBackground;
	public UICharacterVisuals character1Visuals;
	public UICharacterVisuals character2Visuals;
	public Button buyButton;

	private Character previewCharacter1;
	private Character previewCharacter2;
	private StereoType stereotype;

	public Color[] scoreColors;
	public Color normalOverlayColor = Color.white;
	
	public void Populate(StereotypeShopItem shopItem)
	{
		SceneToolbox.SetActive(gameObject, true);

		for(int i = 0; i < sideBorderImages.Length; i++)
			sideBorderImages[i].color = shopItem.bgOverlayColor;

		backgroundImage.color = shopItem.bgColor;

		for(int i = 0; i < labels.Length; i++)
			labels[i].color = shopItem.labelColor;

		typeDescription.color = shopItem.textColor;

		for(int i = 0; i < iconBackgrounds.Length; i++)
			iconBackgrounds[i].color = shopItem.iconBGColor;

		exampleBackground.color = shopItem.exampleBGColor;

		headerImage.sprite = shopItem.backgroundImage.sprite;
		typeLabel.text = "<u>" + GameText.GetString("#stereo0" + (int) shopItem.stereoType) + "</u>";
		typeIcon.ChangeSprite(string.Format("{0}_icon", shopItem.stereoType.ToString().ToLower()));

		Dictionary<int, BetterList<GameObject>> scoreToObjectDict = new Dictionary<int, BetterList<GameObject>>();

		SpreadsheetTable scoreTable = SpreadsheetDatabase.Instance.GetTable("stereotype_preferences_scoring");
		SpreadsheetTableRow row = new SpreadsheetTableRow();
		// Row keys and column names are lowercased enum names. If the row is missing, the icons
		// keep whatever the previous Populate set.
		if(scoreTable.TryGetRowByKey(shopItem.stereoType.ToString().ToLower(), ref row))
		{
			for(int i = 0; i < compatibilityIcons.Length; i++)
			{
				// The page's own type is hidden among the compatibility icons.
				if(i == (int)shopItem.stereoType)
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, false);
				}
				else
				{
					SceneToolbox.SetActive(compatibilityIcons[i].transform.parent.gameObject, true);
				}

				// int.Parse throws if the cell is not an integer.
				int value = int.Parse(row.GetValueFromColumn(((StereoType)i).ToString().ToLower()));
				UpdateScoreIcon(value, compatibilityIcons[i]);

				// Scores map to color slots 0 to 4: -2 gives 0, 0 gives 2, and anything above 2 is
				// clamped to 4.
				value = Mathf.Clamp(value + 2, 0, 4);
				// Backgrounds are offset by one against the icons. iconBackgrounds therefore needs
				// one more entry than compatibilityIcons, and scoreColors needs at least five.
				iconBackgrounds[i + 1].color = scoreColors[value];

				if(!scoreToObjectDict.ContainsKey(value))
				{
					scoreToObjectDict.Add(value, new BetterList<GameObject>());
				}
				scoreToObjectDict[value].Add(iconBackgrounds[i + 1].gameObject);
			}

			// Buckets are walked from lowest to highest, and each moves its backgrounds to the
			// front. The best scores end up first in sibling order, and within a bucket later
			// icons come before earlier ones.
			for(int i = 0; i < 5; i++)
			{
				if(scoreToObjectDict.ContainsKey(i))
				{
					BetterList<GameObject> gos = scoreToObjectDict[i];
					for(int j = 0; j < gos.size; j++)
					{
						GameObject go = gos[j];
						go.transform.SetAsFirstSibling();
					}
				}
			}
		}

		typeDescription.text = GameText.GetString("#stereotypeDescription0" + (int) shopItem.stereoType);

		stereotype = shopItem.stereoType;
		RefreshCharacter();
	}

    private void UpdateScoreIcon(int value, UIImage image)
    {
        // Thresholds: 2 or more gives happy_2, 1 gives happy_1, 0 gives neutral, -1 gives angry_1,
        // and anything lower gives angry_2.
        if (value >= 2)
        {
            image.ChangeSprite("happy_2");
        }
        else if (value >= 1)
        {
            image.ChangeSprite("happy_1");
        }
        else if (value >= 0)
        {
            image.ChangeSprite("neutral");
        }
        else if (value >= -1)
        {
            image.ChangeSprite("angry_1");
        }
        else
        {
            image.ChangeSprite("angry_2");
        }
    }

	public void Hide()
	{
		character1Visuals.character = null;
		SceneToolbox.SetActive(gameObject, false);

		for(int i = 0; i < sideBorderImages.Length; i++)
			sideBorderImages[i].color = normalOverlayColor;

		backgroundImage.color = Color.white;
	}

	public void RefreshCharacter()
	{
		// Preview characters are created once and reused on every refresh.
		if(previewCharacter1 == null)
		{
			previewCharacter1 = Character.Create();
		}

		// Random.Range with ints excludes the upper bound, so the gender is 0 or 1.
		previewCharacter1.NewSpecificCharacter(Random.Range(0,2), (int)stereotype, 0, 0, 1, true);
		previewCharacter1.Appearance.MakeRandomAppearance(previewCharacter1);
		character1Visuals.character = previewCharacter1;
		character1Visuals.GenerateCharacter();

		if(previewCharacter2 == null)
		{
			previewCharacter2 = Character.Create();
		}

		// The second preview gets the other gender: 1 when the first is 0, otherwise 0.
		int genderNumber = 0;
		if(previewCharacter1.genderNumber == 0)
		{
			genderNumber = 1;
		}

		previewCharacter2.NewSpecificCharacter(genderNumber, (int)stereotype, 0, 0, 1, true);
		previewCharacter2.Appearance.MakeRandomAppearance(previewCharacter2);
		character2Visuals.character = previewCharacter2;
		character2Visuals.GenerateCharacter();

	}
}
