/*
 * Fills a player badge UI with the avatar, prestige line, name, level title, quote, XP bar, and a
 * reputation dial with its label and colour. Populate builds the avatar visuals once, on first
 * use, and sets the identity fields. It then calls Refresh, which reads the player's XP and
 * reputation totals and pushes them through the Update methods. Those Update methods are public so
 * an animation driver can call them with in-between values. A negative XP or reputation total
 * switches the stat fields to placeholder text instead.
 */
using DarkTonic.MasterAudio;
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NameBadge : MonoBehaviour
{
	public UICharacterVisuals characterVisualsPrefab;

	public RectTransform characterParentRT;

	public Image prestigeStar;

	public TextMeshProUGUI loveCoachText;

	public TextMeshProUGUI playerNameText;

	public TextMeshProUGUI jobTitleText;

	public TextMeshProUGUI reputationText;

	public TextMeshProUGUI quoteText;

	public TextMeshProUGUI levelNumberText;

	public Slider xpSlider;

	public RectTransform repArrowPivotRT;

	public Color[] levelColour;

	/// <summary>
	/// Created on the first Populate and reused on later calls, so repopulating only regenerates
	/// the avatar rather than instantiating a second one.
	/// </summary>
	private UICharacterVisuals characterVisuals;

	/// <summary>
	/// Set by Populate and read by Refresh, so Refresh must not run before Populate.
	/// </summary>
	private Player player;

	public GameObject strapImage;

	public void Populate(Player player)
	{
		GameObject visualsObject;
		this.player = player;
		if (characterVisuals == null)
		{
			visualsObject = UnityEngine.Object.Instantiate<GameObject>(characterVisualsPrefab.gameObject);
			SceneToolbox.SetParent(visualsObject, characterParentRT.gameObject, false);
			SceneToolbox.SetActive(visualsObject, true);
			visualsObject.transform.localPosition = Vector3.zero;
			visualsObject.transform.localScale = Vector3.one;
			characterVisuals = visualsObject.GetComponent<UICharacterVisuals>();
		}
		characterVisuals.character = player.avatar;
		characterVisuals.GenerateCharacter();
		CharacterAnimator characterAnimator = characterVisuals.GetComponent<CharacterAnimator>();
		characterAnimator.LookAtPlayer();
		// A count of zero hides the star and uses the plain title; any other count is turned into
		// an ordinal by GetNumberAsOrdinal and placed before "PRESTIGE LOVE COACH".
		if (player.gameCompletedCount == 0)
		{
			SceneToolbox.SetActive(prestigeStar.gameObject, false);
			loveCoachText.text = GameText.Hardcoded("REGISTERED LOVE COACH");
		}
		else
		{
			SceneToolbox.SetActive(prestigeStar.gameObject, true);
			loveCoachText.text = GameText.Hardcoded(string.Format("{0} PRESTIGE LOVE COACH", new object[] { ToolBox.GetNumberAsOrdinal(player.gameCompletedCount) }));
		}
		playerNameText.text = player.GetDisplayName();
		Refresh();
	}

	public void Refresh()
	{
		if (player.xpTotal < 0 || player.reputationTotal < 0)
		{
			UpdateForInvalidPlayer();
			return;
		}
		int displayLevel = player.GetDisplayLevel();
		int reputationLevelFromTotal = player.GetReputationLevelFromTotal(player.reputationTotal);
		// Level 1 starts from zero XP, so only higher levels look up their lower threshold.
		int levelXP = 0;
		if (displayLevel > 1)
		{
			levelXP = player.GetLevelXP(displayLevel);
		}
		int nextLevelXP = player.GetLevelXP(displayLevel + 1);
		UpdateXPBar(player.xpTotal, levelXP, nextLevelXP);
		UpdateReputationMeter(player.reputationTotal);
		UpdateLevel(displayLevel);
		UpdateReputationLevel(reputationLevelFromTotal);
	}

	public void UpdateLevel(int level)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("level_thresholds");
		// Rows of level_thresholds are indexed directly by level; column 2 is a format string that
		// receives the level number and column 4 is the quote.
		jobTitleText.text = string.Format(table.arrayData[level][2], level);
		levelNumberText.text = level.ToString();
		quoteText.text = table.arrayData[level][4];
	}

	public void UpdateXPBar(float xpTotal, int previousXPThreshold, int nextXPThreshold)
	{
		// Fraction of the way from the current level's threshold to the next one, e.g. 150 XP
		// between thresholds 100 and 200 gives 0.5.
		float fillFraction = (xpTotal - previousXPThreshold) / (nextXPThreshold - previousXPThreshold);
		xpSlider.value = fillFraction;
	}

	public void UpdateReputationLevel(int reputationLevel)
	{
		reputationText.text = NameBadge.GetReputationTextFromLevel(reputationLevel);
		reputationText.color = NameBadge.GetReputationColourFromLevel(reputationLevel, levelColour);
	}

	public void UpdateReputationMeter(float reputationTotal)
	{
		// Reputation 0 to 100 maps to a clockwise half turn: 50 gives -90 degrees and 100 gives
		// -180.
		float meterFraction = reputationTotal / 100f;
		repArrowPivotRT.rotation = Quaternion.Euler(0f, 0f, -180f * meterFraction);
	}

	private void UpdateForInvalidPlayer()
	{
		jobTitleText.text = "???";
		levelNumberText.text = "?";
		quoteText.text = "???";
		xpSlider.value = 0f;
		// Centres the dial and applies level 3's colour, then the label is overwritten with
		// placeholder text.
		UpdateReputationMeter(50f);
		UpdateReputationLevel(3);
		reputationText.text = "???";
	}

	/// <summary>
	/// Levels 2 to 5 have their own string; any other value, including 1, 0 or anything above 5,
	/// falls back to the first title.
	/// </summary>
	public static string GetReputationTextFromLevel(int reputationLevel)
	{
		switch (reputationLevel)
		{
			case 2:
			{
				return GameText.GetString("#title02");
			}
			case 3:
			{
				return GameText.GetString("#title03");
			}
			case 4:
			{
				return GameText.GetString("#title04");
			}
			case 5:
			{
				return GameText.GetString("#title05");
			}
			default:
			{
				return GameText.GetString("#title01");
			}
		}
	}

	/// <summary>
	/// Levels 2 to 5 map to indexes 1 to 4 and any other level to index 0, so the array needs at
	/// least five entries.
	/// </summary>
	public static Color GetReputationColourFromLevel(int reputationLevel, Color[] levelColour)
	{
		switch (reputationLevel)
		{
			case 2:
			{
				return levelColour[1];
			}
			case 3:
			{
				return levelColour[2];
			}
			case 4:
			{
				return levelColour[3];
			}
			case 5:
			{
				return levelColour[4];
			}
			default:
			{
				return levelColour[0];
			}
		}
	}
}
