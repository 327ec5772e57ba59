/*
 * Shows a character's profile card: body, name, gender and preference icons, birthday, horoscope,
 * five personality pairs, and preferred eye and hair colours. Below these it shows the level, XP
 * and reputation, which always come from GameWorld.GameState.player rather than from the character
 * passed in. Populate resets which panels are visible, fills every field and ends with
 * RefreshXPInfo. The edit and delete buttons swap the bio panel for a confirmation panel and give
 * the character a worried expression, and cancelling reverses this. Confirming an edit invokes
 * onConfirmEditAvatar. Confirming a delete clears online data when an online ID exists, then
 * starts a new game.
 */
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIAvatarInfo : MonoBehaviour
{
	public UICharacterVisuals characterBody;

	public TextMeshProUGUI characterName;

	public TextMeshProUGUI birthday;

	public TextMeshProUGUI horoscopeLabel;

	public TextMeshProUGUI stereoType;

	public TextMeshProUGUI[] personalityLabels;

	public UIImage genderSprite;

	public UIImage sexualitySprite;

	public UIImage horoscopeSprite;

	public UIImage eyeColourSprite;

	public UIImage hairColourSprite;

	public UIImage[] personality;

	public UIImage vegetarianTick;

	public UIImage horoscopeTick;

	[Header("Stats")]
	public TextMeshProUGUI jobTitleText;

	public TextMeshProUGUI reputationText;

	public TextMeshProUGUI levelNumberText;

	public Slider xpSlider;

	public RectTransform repArrowPivotRT;

	/// <summary>
	/// Indexed 0 to 4 by reputation levels 1 to 5 through GetReputationColourFromLevel, so it needs
	/// at least five entries.
	/// </summary>
	public Color[] levelColour;

	[Header("Game Objects")]
	public GameObject bioParent;

	public GameObject confirmEditParent;

	public GameObject confirmDeleteParent;

	public GameObject mainInfoGameObject;

	public UIOnlineOverview onlineOverview;

	/// <summary>
	/// Invoked by ConfirmEdit. When it is null, confirming an edit does nothing.
	/// </summary>
	public System.Action onConfirmEditAvatar;

	public void Populate(Character character)
	{
		SceneToolbox.SetActive(mainInfoGameObject, true);
		SceneToolbox.SetActive(onlineOverview.gameObject, false);
		SceneToolbox.SetActive(bioParent, true);
		SceneToolbox.SetActive(confirmEditParent, false);
		SceneToolbox.SetActive(confirmDeleteParent, false);
		characterBody.character = character;
		characterBody.GenerateCharacter();
		CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
		animator.LookAtPlayer();
		animator.ChangeExpression("default player");
		characterName.text = characterBody.character.firstName + " " + characterBody.character.lastName;
		// A genderNumber of 0 shows the male icon, and any other value shows the female icon.
		if (characterBody.character.genderNumber == 0)
		{
			genderSprite.ChangeSprite("male");
		}
		else
		{
			genderSprite.ChangeSprite("female");
		}
		// A value of 0 maps to male and 1 to female. Any other value shows the both-genders icon.
		int likesGender = (int)characterBody.character.GetLikesGender();
		if (likesGender == 0)
		{
			sexualitySprite.ChangeSprite("male");
		}
		else if (likesGender == 1)
		{
			sexualitySprite.ChangeSprite("female");
		}
		else
		{
			sexualitySprite.ChangeSprite("both_gender");
		}
		FillHoroscope(characterBody.character.horoscopeNumber);
		// The localisation keys are built by appending the number. For example, birthdayMonth 3
		// reads "#months3".
		birthday.text = GameText.GetString("#months" + characterBody.character.birthdayMonth) + " " + characterBody.character.birthdayDay;
		horoscopeLabel.text = GameText.GetString("#horoscope" + characterBody.character.horoscopeNumber);
		if (characterBody.character.Personality.horoscopeBelief)
		{
			horoscopeTick.ChangeSprite("accept");
		}
		else
		{
			horoscopeTick.ChangeSprite("cancel");
		}
		if (characterBody.character.Personality.isVegetarian)
		{
			vegetarianTick.ChangeSprite("accept");
		}
		else
		{
			vegetarianTick.ChangeSprite("cancel");
		}
		FillPersonality(characterBody.character);
		SpreadsheetTable spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
		// The preference value selects the table row. Column 1 holds the colour as "r/g/b" in the
		// range 0 to 255, so "255/128/0" gives roughly (1, 0.502, 0).
		string[] eyeColourParts = spreadsheetTable.arrayData[characterBody.character.Personality.eyeColourPreference][1].Split("/"[0]);
		float r = int.Parse(eyeColourParts[0]) / 255f;
		float g = int.Parse(eyeColourParts[1]) / 255f;
		float blue = int.Parse(eyeColourParts[2]) / 255f;
		eyeColourSprite.color = new Color(r, g, blue);
		// The hair colour is always read from the female hair table, whatever the character's
		// gender.
		spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");
		string[] hairColourParts = spreadsheetTable.arrayData[characterBody.character.Personality.hairColourPreference][1].Split("/"[0]);
		float r2 = int.Parse(hairColourParts[0]) / 255f;
		float g2 = int.Parse(hairColourParts[1]) / 255f;
		float blue2 = int.Parse(hairColourParts[2]) / 255f;
		hairColourSprite.color = new Color(r2, g2, blue2);
		RefreshXPInfo();
	}

	public void OnEditButtonPressed()
	{
		ShowPopup(confirmEditParent);
	}

	public void OnDeleteButtonPressed()
	{
		ShowPopup(confirmDeleteParent);
	}

	private void ShowPopup(GameObject popupObject)
	{
		SceneToolbox.SetActive(bioParent, false);
		SceneToolbox.SetActive(popupObject, true);
		CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
		animator.LookAtPlayer();
		animator.ChangeExpression("worried player");
	}

	public void ConfirmEdit()
	{
		if (onConfirmEditAvatar != null)
		{
			onConfirmEditAvatar();
		}
	}

	public void ConfirmDelete()
	{
		// Online data is deleted only for a non-empty ID, with no callback. NewGame runs right
		// after, without waiting for the deletion.
		if (!string.IsNullOrEmpty(GameWorld.GameState.player.onlineID))
		{
			Top.Instance.Online.DeleteOnlineDataForId(GameWorld.GameState.player.onlineID, null);
		}
		Top.Instance.NewGame(true);
	}

	public void ReturnToInfo()
	{
		SceneToolbox.SetActive(mainInfoGameObject, true);
		SceneToolbox.SetActive(onlineOverview.gameObject, false);
	}

	public void CancelEdit()
	{
		CancelPopup(confirmEditParent);
	}

	public void CancelDelete()
	{
		CancelPopup(confirmDeleteParent);
	}

	private void CancelPopup(GameObject objectToDisable)
	{
		SceneToolbox.SetActive(bioParent, true);
		SceneToolbox.SetActive(objectToDisable, false);
		CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
		animator.LookAtPlayer();
		animator.ChangeExpression("default player");
	}

	public void OnlineButtonClicked()
	{
		onlineOverview.Populate();
		SceneToolbox.SetActive(mainInfoGameObject, false);
	}

	public void AchievementsButtonClicked()
	{
		SocialManager.ShowAchievementUI();
	}

	/// <summary>
	/// Numbers 0 to 11 map to sign names, which are also the sprite names. Any other number logs a
	/// warning and passes an empty name to ChangeSprite.
	/// </summary>
	private void FillHoroscope(int horoscopeNumber)
	{
		string signName = string.Empty;
		switch (horoscopeNumber)
		{
		case 0:
			signName = "Aries";
			break;
		case 1:
			signName = "Taurus";
			break;
		case 2:
			signName = "Gemini";
			break;
		case 3:
			signName = "Cancer";
			break;
		case 4:
			signName = "Leo";
			break;
		case 5:
			signName = "Virgo";
			break;
		case 6:
			signName = "Libra";
			break;
		case 7:
			signName = "Scorpio";
			break;
		case 8:
			signName = "Sagittarius";
			break;
		case 9:
			signName = "Capricorn";
			break;
		case 10:
			signName = "Aquarius";
			break;
		case 11:
			signName = "Pisces";
			break;
		default:
			Debug.LogWarning("error with horoscope number");
			break;
		}
		horoscopeSprite.ChangeSprite(signName);
	}

	/// <summary>
	/// Each of the five flags picks one of two sprites and labels. Both arrays therefore need at
	/// least five elements.
	/// </summary>
	private void FillPersonality(Character character)
	{
		if (character.Personality.pActive)
		{
			personality[0].ChangeSprite("active");
			personalityLabels[0].text = GameText.GetString("#perscat01");
		}
		else
		{
			personality[0].ChangeSprite("relaxed");
			personalityLabels[0].text = GameText.GetString("#perscat02");
		}
		if (character.Personality.pControl)
		{
			personality[1].ChangeSprite("control");
			personalityLabels[1].text = GameText.GetString("#perscat03");
		}
		else
		{
			personality[1].ChangeSprite("free");
			personalityLabels[1].text = GameText.GetString("#perscat04");
		}
		if (character.Personality.pIntro)
		{
			personality[2].ChangeSprite("introvert");
			personalityLabels[2].text = GameText.GetString("#perscat05");
		}
		else
		{
			personality[2].ChangeSprite("extrovert");
			personalityLabels[2].text = GameText.GetString("#perscat06");
		}
		if (character.Personality.pOld)
		{
			personality[3].ChangeSprite("oldschool");
			personalityLabels[3].text = GameText.GetString("#perscat07");
		}
		else
		{
			personality[3].ChangeSprite("experimental");
			personalityLabels[3].text = GameText.GetString("#perscat08");
		}
		if (character.Personality.pRom)
		{
			personality[4].ChangeSprite("romantic");
			personalityLabels[4].text = GameText.GetString("#perscat09");
		}
		else
		{
			personality[4].ChangeSprite("spicy");
			personalityLabels[4].text = GameText.GetString("#perscat10");
		}
	}

	public void RefreshXPInfo()
	{
		// A null jobTitleText skips every stat update, so this card can be used without a stats
		// section.
		if (jobTitleText != null)
		{
			Player player = GameWorld.GameState.player;
			int displayLevel = player.GetDisplayLevel();
			int reputationLevel = player.GetReputationLevelFromTotal(player.reputationTotal);
			int previousXPThreshold = 0;
			// At level 1 the bar starts from 0 XP. Higher levels start from
			// GetLevelXP(displayLevel).
			if (displayLevel > 1)
			{
				previousXPThreshold = player.GetLevelXP(displayLevel);
			}
			int nextXPThreshold = player.GetLevelXP(displayLevel + 1);
			UpdateXPBar(player.xpTotal, previousXPThreshold, nextXPThreshold);
			UpdateReputationMeter(player.reputationTotal);
			UpdateLevel(displayLevel);
			UpdateReputationLevel(reputationLevel);
		}
	}

	public void UpdateLevel(int level)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("level_thresholds");
		// The row is chosen by level. Column 2 is a format string whose {0} is filled with the
		// level number.
		jobTitleText.text = string.Format(table.arrayData[level][2], level);
		levelNumberText.text = level.ToString();
	}

	public void UpdateXPBar(float xpTotal, int previousXPThreshold, int nextXPThreshold)
	{
		// The fraction of progress between the two thresholds. For example, 150 XP between 100 and
		// 300 gives 50 / 200 = 0.25.
		float value = (xpTotal - previousXPThreshold) / (nextXPThreshold - previousXPThreshold);
		xpSlider.value = value;
	}

	public void UpdateReputationLevel(int reputationLevel)
	{
		reputationText.text = GetReputationTextFromLevel(reputationLevel);
		reputationText.color = GetReputationColourFromLevel(reputationLevel, levelColour);
	}

	public void UpdateReputationMeter(float reputationTotal)
	{
		// A total of 0 leaves the arrow at 0°, 50 turns it to -90°, and 100 turns it to -180°.
		float fraction = reputationTotal / 100f;
		repArrowPivotRT.rotation = Quaternion.Euler(0f, 0f, -180f * fraction);
	}

	/// <summary>
	/// Levels outside 1 to 5 fall back to the level-1 title.
	/// </summary>
	public static string GetReputationTextFromLevel(int reputationLevel)
	{
		switch (reputationLevel)
		{
		case 1:
			return GameText.GetString("#title01");
		case 2:
			return GameText.GetString("#title02");
		case 3:
			return GameText.GetString("#title03");
		case 4:
			return GameText.GetString("#title04");
		case 5:
			return GameText.GetString("#title05");
		default:
			return GameText.GetString("#title01");
		}
	}

	/// <summary>
	/// Level n returns levelColour[n - 1]. Any level outside 1 to 5 returns entry 0.
	/// </summary>
	public static Color GetReputationColourFromLevel(int reputationLevel, Color[] levelColour)
	{
		switch (reputationLevel)
		{
		case 1:
			return levelColour[0];
		case 2:
			return levelColour[1];
		case 3:
			return levelColour[2];
		case 4:
			return levelColour[3];
		case 5:
			return levelColour[4];
		default:
			return levelColour[0];
		}
	}
}
