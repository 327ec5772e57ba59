using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class BuildingPopUp : MonoBehaviour
{
	public RawImage buildingImage;
	public TextMeshProUGUI buildingLabel;
	public TextMeshProUGUI buildingDescription;
	public UIImage[] compatibilityIcons;
	public Image[] iconBackgrounds;
	public Image[] compatibilityStars;
	public GameObject rentObject;
	public TextMeshProUGUI rentText;
	public GameObject openingTimesObject;
	public TextMeshProUGUI openingTimesText;
	public Button buyButton;
	public TextMeshProUGUI buyCostText;
	public GridLayoutGroup gridLayout;
	private Action onBuildPressed;
	public Camera previewCamera;
	public RawImage previewImage;
	public Color[] scoreColors;
	public GameObject lockedItems;
	public GameObject unlockedItems;
	public TextMeshProUGUI lockedDescription;
	public GameObject buyButtonLockedItems;
	public GameObject buyButtonUnlockedItems;
	public UIChoiceButton buyChoiceButton;
	public Vector3 minPosition;
	public float minZoom;
	public Vector3 mediumPosition;
	public float mediumZoom;
	public Vector3 maxPosition;
	public float maxZoom;
	public RenderTexture renderTexture;
	/// <summary>
	/// Fills the popup for one building. canBuy false shows a greyed "Built" button; canBuy true
	/// still ends up "Locked" when the unlock checks fail, because the last block overrides the
	/// earlier button text.
	/// </summary>
	public void Populate(BuildingInformation buildingInformation, Action onBuildPressed, bool canBuy)
	{
		this.onBuildPressed = onBuildPressed;
		Show();
		// Stars are cleared up front so a previous building's stereotype requirements never carry
		// over; only the locked-by-stereotype path turns some back on.
		for (int i = 0; i < compatibilityStars.Length; i++)
		{
			SceneToolbox.SetActive(compatibilityStars[i].gameObject, false);
		}
		string key = buildingInformation.key;
		buildingLabel.text = LocationHelper.GetLocationNameFromKey(key);
		buyCostText.text = PriceHelper.GetPrice(key + PriceHelper.COST_SUFFIX_STR).ToString();
		SpreadsheetTable spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("places");
		SpreadsheetTableRow rowByKey = spreadsheetTable.GetRowByKey(buildingInformation.key);
		SpreadsheetTableRow row = new SpreadsheetTableRow();
		// First score column in the row: 5 for the "places" table, 6 for "houses", so icon i reads
		// column i + num.
		int num = 5;
		bool active = false;
		if ((Top.Instance.sceneRoot as KittyvilleSceneRoot).CurrentScreenFlow == KittyvilleSceneFlow.BuildHouse)
		{
			spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("houses");
			num = 6;
			active = true;
			SceneToolbox.SetActive(openingTimesObject, false);
		}
		else
		{
			// Columns 16 and 17 hold the opening and closing hour; int.Parse throws if either cell
			// is empty or not a whole number.
			int num2 = int.Parse(rowByKey.GetValueFromColumnIndex(16));
			int num3 = int.Parse(rowByKey.GetValueFromColumnIndex(17));
			// The span 0 to 24 is shown as "24 Hours" instead of a clock range.
			if (num2 == 0 && num3 == 24)
			{
				openingTimesText.text = GameText.Hardcoded("24 Hours");
			}
			else
			{
				openingTimesText.text = DateHelper.Convert24HourToStandardString(num2) + " - " + DateHelper.Convert24HourToStandardString(num3);
			}
			SceneToolbox.SetActive(openingTimesObject, true);
		}
		buyButton.interactable = canBuy;
		if (canBuy)
		{
			buyChoiceButton.SetButtonEnabled(true);
			buyChoiceButton.displayText.text = "Build";
		}
		else
		{
			buyChoiceButton.SetButtonEnabled(false);
			buyChoiceButton.displayText.text = "Built";
		}
		uint price = PriceHelper.GetPrice(key + "_rent");
		if (price > 0u)
		{
			SceneToolbox.SetActive(rentObject, true);
			rentText.text = string.Format(GameText.Hardcoded("+{0}/day"), price);
		}
		else
		{
			SceneToolbox.SetActive(rentObject, false);
		}
		Dictionary<int, BetterList<GameObject>> dictionary = new Dictionary<int, BetterList<GameObject>>();
		int num4 = 0;
		// A missing row leaves every icon and background as the previous building left them and
		// only clears the description.
		if (spreadsheetTable.TryGetRowByKey(key, ref row))
		{
			for (int i = 0; i < compatibilityIcons.Length; i++)
			{
				int num5 = int.Parse(row.GetValueFromColumnIndex(i + num));
				if (num5 > 0)
				{
					num4++;
				}
				UpdateScoreIcon(num5, compatibilityIcons[i]);
				// Shifts the score from -2..2 into 0..4 to index scoreColors; for example -1
				// becomes 1 and anything above 2 caps at 4.
				num5 = Mathf.Clamp(num5 + 2, 0, 4);
				((Graphic)iconBackgrounds[i]).color = scoreColors[num5];
				if (!dictionary.ContainsKey(num5))
				{
					dictionary.Add(num5, new BetterList<GameObject>());
				}
				dictionary[num5].Add(((Component)iconBackgrounds[i]).gameObject);
			}
			// Buckets are visited from 0 upward and each item is moved to the front, so the
			// highest score ends up first in the grid; for example buckets 1 then 4 leave the 4s
			// ahead of the 1s.
			for (int j = 0; j < 5; j++)
			{
				if (dictionary.ContainsKey(j))
				{
					BetterList<GameObject> betterList2 = dictionary[j];
					for (int k = 0; k < betterList2.size; k++)
					{
						GameObject gameObject = betterList2[k];
						gameObject.transform.SetAsFirstSibling();
					}
				}
			}
			buildingDescription.text = row.GetValueFromColumn("Description");
		}
		else
		{
			buildingDescription.text = string.Empty;
		}
		// The compatibility grid is hidden in the house flow.
		SceneToolbox.SetActive(((Component)gridLayout).gameObject, !active);
		Vector2 vector = (Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleBuilder.buildArea.SetPreviewBuilding(key);
		// A temporary 512x512 texture is taken on every call and released in OnDisable; Populate
		// running twice without a disable in between leaves the first one held.
		previewCamera.targetTexture = RenderTexture.GetTemporary(512, 512, 1);
		SceneToolbox.SetActive(previewCamera.gameObject, true);
		renderTexture = previewCamera.targetTexture;
		previewImage.texture = renderTexture;
		// The footprint from SetPreviewBuilding picks the framing: 1x2 uses medium, 2x2 uses max,
		// and every other size uses min.
		if (Mathf.Approximately(vector.x, 1f) && Mathf.Approximately(vector.y, 2f))
		{
			previewCamera.orthographicSize = mediumZoom;
			previewCamera.transform.localPosition = mediumPosition;
		}
		else if (Mathf.Approximately(vector.x, 2f) && Mathf.Approximately(vector.y, 2f))
		{
			previewCamera.orthographicSize = maxZoom;
			previewCamera.transform.localPosition = maxPosition;
		}
		else
		{
			previewCamera.orthographicSize = minZoom;
			previewCamera.transform.localPosition = minPosition;
		}
		bool flag = true;
		// No unlockValue means unlocked; otherwise both the level unlock and the building unlock
		// must hold.
		if (buildingInformation.unlockValue != null)
		{
			flag = (GameWorld.GameState.player.progression.IsUnlocked(buildingInformation.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(buildingInformation.key));
		}
		SceneToolbox.SetActive(unlockedItems, flag);
		SceneToolbox.SetActive(lockedItems, !flag);
		SceneToolbox.SetActive(buyButtonLockedItems, (!flag) ? canBuy : false);
		SceneToolbox.SetActive(buyButtonUnlockedItems, flag && canBuy);
		if (!flag)
		{
			if (!GameWorld.GameState.player.progression.IsUnlocked(buildingInformation.unlockValue))
			{
				lockedDescription.text = GameText.GetString("#buildingLockedLevel").Replace("@unlockLevel", GameWorld.GameState.player.progression.GetUnlockPoint("unlocked", buildingInformation.unlockValue));
			}
			else
			{
				lockedDescription.text = GameText.GetString("#buildingLockedStereotype");
				spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("poi_unlocks");
				rowByKey = spreadsheetTable.GetRowByKey(buildingInformation.key);
				// Reads columns 2 to 11 of "poi_unlocks"; a positive value lights the matching
				// star, so compatibilityStars needs at least 10 entries.
				for (int num6 = 0; num6 < 10; num6++)
				{
					int num7 = int.Parse(rowByKey.GetValueFromColumnIndex(num6 + 2));
					if (num7 > 0)
					{
						SceneToolbox.SetActive(compatibilityStars[num6].gameObject, true);
					}
				}
			}
		}
		if (canBuy)
		{
			if (flag)
			{
				buyButton.interactable = true;
				buyChoiceButton.SetButtonEnabled(true);
				buyChoiceButton.displayText.text = "Build";
			}
			else
			{
				buyButton.interactable = false;
				buyChoiceButton.SetButtonEnabled(false);
				buyChoiceButton.displayText.text = "Locked";
			}
		}
	}
	/// <summary>
	/// Releases the preview texture whenever the popup is hidden, and detaches it from the camera
	/// first so the camera stops drawing into it.
	/// </summary>
	private void OnDisable()
	{
		previewCamera.targetTexture = null;
		SceneToolbox.SetActive(previewCamera.gameObject, false);
		RenderTexture.ReleaseTemporary(renderTexture);
	}
	private void UpdateScoreIcon(int value, UIImage image)
	{
		// Thresholds: 2 or more is happy_2, 1 is happy_1, 0 is neutral, -1 is angry_1, and
		// anything lower is angry_2.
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
		SceneToolbox.SetActive(base.gameObject, false);
	}
	public void Show()
	{
		SceneToolbox.SetActive(base.gameObject, true);
	}
	public void OnBuildButtonPressed()
	{
		if (onBuildPressed != null)
		{
			onBuildPressed();
		}
	}
}
