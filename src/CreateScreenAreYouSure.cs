/*
 * Builds the summary screen that follows the quiz. Populate copies the flow's personality flags
 * and beliefs onto the flow's playerCharacter, creating a random character if none exists. It then
 * renders that character and fills in its name, birthday, gender, sexuality, horoscope, belief
 * ticks, trait icons and preferred colours. Continue records the creation time and name in the
 * game state and advances the flow; Back returns to the flow's choice screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using TMPro;

public class CreateScreenAreYouSure : MonoBehaviour
{
	public CreateCharacterFlow createFlow;

	public UICharacterVisuals characterBody;
	public TextMeshProUGUI characterName;
	public TextMeshProUGUI birthday;
	public TextMeshProUGUI horoscopeLabel;
	public TextMeshProUGUI[] personalityLabels;

	public UIImage genderSprite, sexualitySprite, horoscopeSprite;

	public UIImage eyeColourSprite;
	public UIImage hairColourSprite;

	public UIImage[] personality;
	public UIImage vegetarianTick, horoscopeTick;

	public void Populate()
	{
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);

        // A random character is made only when the flow has none yet. An existing character keeps
        // everything except the fields set below.
        if (createFlow.playerCharacter == null)
		{
			createFlow.playerCharacter = Character.Create();
			createFlow.playerCharacter.NewRandomCharacter(false);
		}

        createFlow.playerCharacter.Personality.pActive = createFlow.playerPersonality[0];
		createFlow.playerCharacter.Personality.pControl = createFlow.playerPersonality[1];
		createFlow.playerCharacter.Personality.pIntro = createFlow.playerPersonality[2];
		createFlow.playerCharacter.Personality.pOld = createFlow.playerPersonality[3];
		createFlow.playerCharacter.Personality.pRom = createFlow.playerPersonality[4];
		CharacterPersonalityHelper.MakePersonalityPreferences(createFlow.playerCharacter);

		// Assigned after the helper call, so the flow's belief values win over anything set during
		// that call.
		createFlow.playerCharacter.Personality.isVegetarian = createFlow.vegetarian;
        createFlow.playerCharacter.Personality.horoscopeBelief = createFlow.horoscopeBelief;

		characterBody.character = createFlow.playerCharacter;
		characterBody.GenerateCharacter();
		CharacterAnimator charAnim = characterBody.GetComponent<CharacterAnimator>();
		charAnim.LookAtPlayer();
		charAnim.ChangeExpression("default player");

        characterName.text = characterBody.character.firstName + " " + characterBody.character.lastName;

        // Any gender number other than Male shows the female sprite.
        if(characterBody.character.genderNumber == (int)Gender.Male)
        {
            genderSprite.ChangeSprite("male");
        }
        else
        {
            genderSprite.ChangeSprite("female");
        }
     
        // 0 shows the male sprite, 1 the female sprite, and any other value the both-genders
        // sprite.
        var sexuality = (int)characterBody.character.GetLikesGender();
        if (sexuality == 0)
        {
            sexualitySprite.ChangeSprite("male");
        }
        else if(sexuality == 1)
        {
            sexualitySprite.ChangeSprite("female");
        }
        else
        {
            sexualitySprite.ChangeSprite("both_gender");
        }
        FillHoroscope(characterBody.character.horoscopeNumber);

        // Text keys are built by concatenation: month 3, day 14 looks up #months3 and shows it
        // followed by 14.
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

		SpreadsheetTable ssTable;
		ssTable = SpreadsheetDatabase.Instance.GetTable("colour_eyes");

		// Column 1 of the row at the preference index holds the colour as slash-separated R/G/B
		// integers, each scaled by 1/255. For example, 255/128/0 gives (1, 0.502, 0). A part that
		// is not an integer makes int.Parse throw.
		var eyeColour = ssTable.arrayData[characterBody.character.Personality.eyeColourPreference][1].Split('/');
		var eyeRed = int.Parse(eyeColour[0]) / 255f;
		var eyeGreen = int.Parse(eyeColour[1]) / 255f;
		var eyeBlue = int.Parse(eyeColour[2]) / 255f;
		eyeColourSprite.color = new Color(eyeRed, eyeGreen, eyeBlue, 1f);

        // The hair preference is read from the colour_hair_female table and parsed the same way.
        ssTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");

        var hairColour = ssTable.arrayData[characterBody.character.Personality.hairColourPreference][1].Split('/');
        var hairRed = int.Parse(hairColour[0]) / 255f;
        var hairGreen = int.Parse(hairColour[1]) / 255f;
        var hairBlue = int.Parse(hairColour[2]) / 255f;
        hairColourSprite.color = new Color(hairRed, hairGreen, hairBlue, 1f);
    }

	/// <summary>
	/// Saves the creation time in UTC and the shown character's name into the game state. It then
	/// advances to state 32 without the flow's continue sound and plays its own confirm sound
	/// instead.
	/// </summary>
	public void Continue()
	{
		GameWorld.GameState.player.createdDateTime = DateTime.UtcNow;
		GameWorld.GameState.player.firstName = characterBody.character.firstName;
		GameWorld.GameState.player.lastName = characterBody.character.lastName;

		createFlow.NextScreenNoSFX();

		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_iscorrect_yes", volumePercentage: 1f);
	}

	/// <summary>
	/// Returns to the choice screen (state 5), which clears didEditCharacterDetails in the flow.
	/// </summary>
	public void Back()
	{
		createFlow.JumpToChoiceScreen();

		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_iscorrect_no", volumePercentage: 1f);
	}

	/// <summary>
	/// Maps 0 to 11 to sign names used as sprite names, starting at Aries. Any other number logs a
	/// warning and passes an empty name to ChangeSprite.
	/// </summary>
	private void FillHoroscope(int horoscopeNumber)
	{
		var horoscope = string.Empty;

		switch (horoscopeNumber)
		{
			case 0:
				horoscope = "Aries";
				break;
			case 1:
				horoscope = "Taurus";
				break;
			case 2:
				horoscope = "Gemini";
				break;
			case 3:
				horoscope = "Cancer";
				break;
			case 4:
				horoscope = "Leo";
				break;
			case 5:
				horoscope = "Virgo";
				break;
			case 6:
				horoscope = "Libra";
				break;
			case 7:
				horoscope = "Scorpio";
				break;
			case 8:
				horoscope = "Sagittarius";
				break;
			case 9:
				horoscope = "Capricorn";
				break;
			case 10:
				horoscope = "Aquarius";
				break;
			case 11:
				horoscope = "Pisces";
				break;
			default:
				Debug.LogWarning("error with horoscope number");
				break;
		}

		horoscopeSprite.ChangeSprite(horoscope);
	}

    /// <summary>
    /// Each trait flag picks one of two sprite and label pairs. True takes the odd-numbered key
    /// (#perscat01, 03, and so on) and false the following even one. Slots 0 to 4 follow the flow's
    /// playerPersonality order.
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
}
