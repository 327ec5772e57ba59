/*
 * Fills a building detail pop-up from spreadsheet data and draws a live preview of the building.
 * Populate gets the name and cost from the location and price helpers. It picks the "places" or
 * "houses" table from the current scene flow, then colors and reorders the score icons. It sets
 * the preview camera's zoom from the building's footprint, and last it overrides the buy button
 * when the building is locked. The preview camera draws into a temporary render texture that
 * Populate gets and OnDisable releases. The stored build callback runs only through
 * OnBuildButtonPressed.
 */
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
	/// <summary>
	/// One icon per score column, read as column i + firstScoreColumn; iconBackgrounds is
	/// index-parallel to it.
	/// </summary>
	public UIImage[] compatibilityIcons;
	public Image[] iconBackgrounds;
	/// <summary>
	/// Only the first ten are used, one per "poi_unlocks" column 2 to 11.
	/// </summary>
	public Image[] compatibilityStars;
	public GameObject rentObject;
	public TextMeshProUGUI rentText;
	public GameObject openingTimesObject;
	public TextMeshProUGUI openingTimesText;
	public Button buyButton;
	public TextMeshProUGUI buyCostText;
	public GridLayoutGroup gridLayout;
	/// <summary>
	/// Stored by Populate and invoked only from OnBuildButtonPressed.
	/// </summary>
	private Action onBuildPressed;
	public Camera previewCamera;
	public RawImage previewImage;
	/// <summary>
	/// Indexed by the score clamped into 0..4 after adding 2, so it needs at least five entries,
	/// with index 0 the lowest score.
	/// </summary>
	public Color[] scoreColors;
	public GameObject lockedItems;
	public GameObject unlockedItems;
	public TextMeshProUGUI lockedDescription;
	public GameObject buyButtonLockedItems;
	public GameObject buyButtonUnlockedItems;
	public UIChoiceButton buyChoiceButton;
	/// <summary>
	/// Three camera presets chosen by footprint in Populate: min for anything other than 1x2 or
	/// 2x2, medium for 1x2, max for 2x2.
	/// </summary>
	public Vector3 minPosition;
	public float minZoom;
	public Vector3 mediumPosition;
	public float mediumZoom;
	public Vector3 maxPosition;
	public float maxZoom;
	public RenderTexture renderTexture;
	public void Populate(BuildingInformation buildingInformation, Action onBuildPressed, bool canBuy)
	{
		this.onBuildPressed = onBuildPressed;
		Show();
		// Stars start hidden and are shown again only for buildings locked by stereotype further
		// down.
		for (int i = 0; i < compatibilityStars.Length; i++)
		{
			SceneToolbox.SetActive(compatibilityStars[i].gameObject, false);
		}
		string key = buildingInformation.key;
		buildingLabel.text = LocationHelper.GetLocationNameFromKey(key);
		buyCostText.text = PriceHelper.GetPrice(key + PriceHelper.COST_SUFFIX_STR).ToString();
		// rowByKey always comes from "places" and is used for opening hours; row is filled later
		// from whichever table the flow selects.
		SpreadsheetTable spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("places");
		SpreadsheetTableRow rowByKey = spreadsheetTable.GetRowByKey(buildingInformation.key);
		SpreadsheetTableRow row = new SpreadsheetTableRow();
		// First score column in the row: 5 for the "places" table, 6 for "houses", so icon i reads
		// column i + firstScoreColumn.
		int firstScoreColumn = 5;
		bool isHouseFlow = false;
		if ((Top.Instance.sceneRoot as KittyvilleSceneRoot).CurrentScreenFlow == KittyvilleSceneFlow.BuildHouse)
		{
			spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("houses");
			firstScoreColumn = 6;
			isHouseFlow = true;
			SceneToolbox.SetActive(openingTimesObject, false);
		}
		else
		{
			// Columns 16 and 17 hold the opening and closing hour. A row with 0 and 24 shows "24
			// Hours"; a row with, say, 9 and 17 shows both hours converted by DateHelper.
			int openingHour = int.Parse(rowByKey.GetValueFromColumnIndex(16));
			int closingHour = int.Parse(rowByKey.GetValueFromColumnIndex(17));
			if (openingHour == 0 && closingHour == 24)
			{
				openingTimesText.text = GameText.Hardcoded("24 Hours");
			}
			else
			{
				openingTimesText.text = DateHelper.Convert24HourToStandardString(openingHour) + " - " + DateHelper.Convert24HourToStandardString(closingHour);
			}
			SceneToolbox.SetActive(openingTimesObject, true);
		}
		// Initial buy state: "Build" or "Built". The block at the end may replace it with
		// "Locked".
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
		// A price of zero under the "_rent" key hides the rent row.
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
		// Groups icon backgrounds by clamped score bucket so they can be reordered by score below.
		Dictionary<int, BetterList<GameObject>> backgroundsByScore = new Dictionary<int, BetterList<GameObject>>();
		int positiveScoreCount = 0;
		if (spreadsheetTable.TryGetRowByKey(key, ref row))
		{
			for (int i = 0; i < compatibilityIcons.Length; i++)
			{
				int score = int.Parse(row.GetValueFromColumnIndex(i + firstScoreColumn));
				if (score > 0)
				{
					positiveScoreCount++;
				}
				UpdateScoreIcon(score, compatibilityIcons[i]);
				// Shifts the score into a color index: -2 becomes 0, 0 becomes 2 and 2 becomes 4.
				// Values outside the range are clamped, so -5 gives 0 and 7 gives 4.
				score = Mathf.Clamp(score + 2, 0, 4);
				iconBackgrounds[i].color = scoreColors[score];
				if (!backgroundsByScore.ContainsKey(score))
				{
					backgroundsByScore.Add(score, new BetterList<GameObject>());
				}
				backgroundsByScore[score].Add(iconBackgrounds[i].gameObject);
			}
			// Buckets are visited from 0 up, and each SetAsFirstSibling moves a background to the
			// front. The highest bucket therefore ends up first in the grid. For buckets 1 and 3,
			// the bucket-1 items move first and the bucket-3 items then go ahead of them; within
			// one bucket the icon order is reversed.
			for (int j = 0; j < 5; j++)
			{
				if (backgroundsByScore.ContainsKey(j))
				{
					BetterList<GameObject> backgrounds = backgroundsByScore[j];
					for (int k = 0; k < backgrounds.size; k++)
					{
						GameObject background = backgrounds[k];
						background.transform.SetAsFirstSibling();
					}
				}
			}
			buildingDescription.text = row.GetValueFromColumn("Description");
		}
		else
		{
			buildingDescription.text = string.Empty;
		}
		// The score grid is hidden while building houses.
		SceneToolbox.SetActive(gridLayout.gameObject, !isHouseFlow);
		// The build area shows the building and returns its footprint in tiles, which picks the
		// camera preset below.
		Vector2 footprint = (Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleBuilder.buildArea.SetPreviewBuilding(key);
		// A 512x512 temporary texture with a 1-bit depth buffer; OnDisable releases it.
		previewCamera.targetTexture = RenderTexture.GetTemporary(512, 512, 1);
		SceneToolbox.SetActive(previewCamera.gameObject, true);
		renderTexture = previewCamera.targetTexture;
		previewImage.texture = renderTexture;
		if (Mathf.Approximately(footprint.x, 1f) && Mathf.Approximately(footprint.y, 2f))
		{
			previewCamera.orthographicSize = mediumZoom;
			previewCamera.transform.localPosition = mediumPosition;
		}
		else if (Mathf.Approximately(footprint.x, 2f) && Mathf.Approximately(footprint.y, 2f))
		{
			previewCamera.orthographicSize = maxZoom;
			previewCamera.transform.localPosition = maxPosition;
		}
		else
		{
			previewCamera.orthographicSize = minZoom;
			previewCamera.transform.localPosition = minPosition;
		}
		// A building with no unlockValue counts as unlocked. Otherwise both the level unlock and
		// the per-building unlock must pass.
		bool isUnlocked = true;
		if (buildingInformation.unlockValue != null)
		{
			isUnlocked = (GameWorld.GameState.player.progression.IsUnlocked(buildingInformation.unlockValue) && GameWorld.GameState.player.progression.IsBuildingUnlocked(buildingInformation.key));
		}
		SceneToolbox.SetActive(unlockedItems, isUnlocked);
		SceneToolbox.SetActive(lockedItems, !isUnlocked);
		// The locked variant of the buy button shows only when the building is both locked and
		// buyable.
		SceneToolbox.SetActive(buyButtonLockedItems, !isUnlocked ? canBuy : false);
		SceneToolbox.SetActive(buyButtonUnlockedItems, isUnlocked && canBuy);
		if (!isUnlocked)
		{
			// A building that fails the level check shows the unlock level in place of
			// @unlockLevel. One that passes it but still fails the building check is locked by
			// stereotype requirements.
			if (!GameWorld.GameState.player.progression.IsUnlocked(buildingInformation.unlockValue))
			{
				lockedDescription.text = GameText.GetString("#buildingLockedLevel").Replace("@unlockLevel", GameWorld.GameState.player.progression.GetUnlockPoint("unlocked", buildingInformation.unlockValue));
			}
			else
			{
				lockedDescription.text = GameText.GetString("#buildingLockedStereotype");
				spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("poi_unlocks");
				rowByKey = spreadsheetTable.GetRowByKey(buildingInformation.key);
				// Columns 2 to 11 of the "poi_unlocks" row each match one star; a positive value
				// shows that star.
				for (int starIndex = 0; starIndex < 10; starIndex++)
				{
					int starValue = int.Parse(rowByKey.GetValueFromColumnIndex(starIndex + 2));
					if (starValue > 0)
					{
						SceneToolbox.SetActive(compatibilityStars[starIndex].gameObject, true);
					}
				}
			}
		}
		// This runs only when buying is allowed, so a non-buyable building keeps the "Built" state
		// set earlier.
		if (canBuy)
		{
			if (isUnlocked)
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
	/// Detaches the texture from the camera before releasing it, then turns the camera off until
	/// the next Populate.
	/// </summary>
	private void OnDisable()
	{
		previewCamera.targetTexture = null;
		SceneToolbox.SetActive(previewCamera.gameObject, false);
		RenderTexture.ReleaseTemporary(renderTexture);
	}
	/// <summary>
	/// Picks a face sprite by threshold: 2 or more is happy_2, 1 is happy_1, 0 is neutral, -1 is
	/// angry_1, and -2 or less is angry_2.
	/// </summary>
	private void UpdateScoreIcon(int value, UIImage image)
	{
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
	/// <summary>
	/// Does nothing when no callback was passed to Populate.
	/// </summary>
	public void OnBuildButtonPressed()
	{
		if (onBuildPressed != null)
		{
			onBuildPressed();
		}
	}
}
