/*
 * Drives the hair step of character creation: hair length, hairstyle and hair colour on the flow's
 * shared playerCharacter, previewed through characterBody. Populate binds the character, picks the
 * gender-specific style and colour tables, and derives the current length from the hairstyle's
 * row. The step methods change Appearance indices directly and walk through the tables, recursing
 * past rows that don't match the chosen length or the current stereotype. Each then redraws the
 * preview. The tables are cached in Populate, so every other method needs Populate to have run
 * first.
 */
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CreateScreenHair : MonoBehaviour {

    public CreateCharacterFlow createFlow;

    public UICharacterVisuals characterBody;
    public Image hairColourSprite;
    public TextMeshProUGUI hairColourLabel;
    public TextMeshProUGUI hairLengthLabel;

    /// <summary>
    /// Kept in step with shortOrLong and hairLengthLabel; every place that sets one of them also
    /// sets the others.
    /// </summary>
    bool shortHair;

    /// <summary>
    /// Compared against column 5 of a hairstyle row, so it holds exactly "short" or "long".
    /// </summary>
    string shortOrLong = string.Empty;

    SpreadsheetTable hairstylesTable;
    SpreadsheetTable hairColoursTable;

    public void Populate ()
	{
        // SHOW BACK BUTTON
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // Creates a default character if this screen is reached before any earlier screen has made
        // one.
        if (createFlow.playerCharacter == null)
        {
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewSpecificCharacter(1, 0, 0, 0, 0, true);
        }

        characterBody.character = createFlow.playerCharacter;

        hairstylesTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("hairstyles_male") : SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
        hairColoursTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("colour_hair_male") : SpreadsheetDatabase.Instance.GetTable("colour_hair_female");

        // Column 5 of a hairstyle row gives its length. Any value other than "short" is treated as
        // long here.
        if (hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5] == "short")
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText1");
            shortOrLong = "short";
            shortHair = true;
        }
        else
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText2");
            shortOrLong = "long";
            shortHair = false;
        }

        FillHairColour();
    }

    public void ChangeHairLengthUp()
    {
        // Both length buttons just flip the flag; Up and Down differ only in the sound they play.
        shortHair = !shortHair;

        if (shortHair)
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText1");
            shortOrLong = "short";
        }
        else
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText2");
            shortOrLong = "long";
        }

        // Picks a new hairstyle that matches the new length. FillCharacter then redraws the body,
        // but the colour swatch and label are left unchanged.
        characterBody.character.Appearance.RandomizeCharacterHairLength(characterBody.character, shortHair);

        FillCharacter();

        MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
    }

    public void ChangeHairLengthDown()
    {
        shortHair = !shortHair;

        if (shortHair)
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText1");
            shortOrLong = "short";
        }
        else
        {
            hairLengthLabel.text = GameText.GetString("#hairLengthText2");
            shortOrLong = "long"; 
        }

        characterBody.character.Appearance.RandomizeCharacterHairLength(characterBody.character, shortHair);

        FillCharacter();

        MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
    }

   
    public void HairStyleUp()
    {
        // Steps to the next style row, wrapping past the end back to 1. It recurses until column 5
        // matches shortOrLong, so the redraw and sound happen once, at the accepted row. For
        // example, with "long" selected and rows 4 and 5 short, a press on row 3 lands on row 6.
        characterBody.character.Appearance.hairstyle++;

        // MALE
        if(characterBody.character.genderNumber == (int)Gender.Male)
        {
            if (characterBody.character.Appearance.hairstyle >= hairstylesTable.arrayData.Length)
            {
                characterBody.character.Appearance.hairstyle = 1;
            }

            if (hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5] != shortOrLong)
            {
                HairStyleUp();
            }
            else
            {
                FillCharacter();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }
        // FEMALE
        else
        {
            if (characterBody.character.Appearance.hairstyle >= hairstylesTable.arrayData.Length)
            {
                characterBody.character.Appearance.hairstyle = 1;
            }

            // For any non-male character, row 227 is always skipped, even when its length matches.
            if (characterBody.character.Appearance.hairstyle == 227)
            {
                HairStyleUp();
            }
            else if (hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5] != shortOrLong)
            {
                HairStyleUp();
            }
            else
            {
                FillCharacter();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }
    }

    public void HairStyleDown()
    {
        // Mirror of HairStyleUp: going below 1 wraps to the last row, Length-1, and the same
        // length filter applies.
        characterBody.character.Appearance.hairstyle--;
        // MALE
        if (characterBody.character.genderNumber == (int)Gender.Male)
        {
            if (characterBody.character.Appearance.hairstyle < 1)
            {
                characterBody.character.Appearance.hairstyle = hairstylesTable.arrayData.Length - 1;
            }

            if (hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5] != shortOrLong)
            {
                HairStyleDown();
            }
            else
            {
                FillCharacter();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }
        // FEMALE
        else
        {
            if (characterBody.character.Appearance.hairstyle < 1)
            {
                characterBody.character.Appearance.hairstyle = hairstylesTable.arrayData.Length - 1;
            }

            if (characterBody.character.Appearance.hairstyle == 227)
            {
                HairStyleDown();
            }
            else if (hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5] != shortOrLong)
            {
                HairStyleDown();
            }
            else
            {
                FillCharacter();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }
    }

    public void HairColourUp()
    {
        // Wraps past the last colour row back to 1, since row 0 is never used.
        characterBody.character.Appearance.colour_hair++;

        if (characterBody.character.Appearance.colour_hair >= hairColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_hair = 1;
        }

        // MALE
        if (characterBody.character.genderNumber == (int)Gender.Male)
        {
            // Column 4 + stereotypeNumber holds an integer for each stereotype. A value below 1
            // makes the colour unavailable, so the search moves on. For example, stereotype 2
            // reads column 6. Both gender branches run the same check.
            if(int.Parse(hairColoursTable.arrayData[characterBody.character.Appearance.colour_hair][4 + createFlow.screenStereotype.stereotypeNumber]) < 1)
            {
                HairColourUp();
            }
            else
            {
                FillHairColour();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }
        else
        {
            if (int.Parse(hairColoursTable.arrayData[characterBody.character.Appearance.colour_hair][4 + createFlow.screenStereotype.stereotypeNumber]) < 1)
            {
                HairColourUp();
            }
            else
            {
                FillHairColour();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }
    }

    public void HairColourDown()
    {
        // Same walk as HairColourUp in reverse, wrapping below 1 to Length-1.
        characterBody.character.Appearance.colour_hair--;

        if (characterBody.character.Appearance.colour_hair < 1)
        {
            characterBody.character.Appearance.colour_hair = hairColoursTable.arrayData.Length - 1;
        }

        if (characterBody.character.genderNumber == (int)Gender.Male)
        {
            if (int.Parse(hairColoursTable.arrayData[characterBody.character.Appearance.colour_hair][4 + createFlow.screenStereotype.stereotypeNumber]) < 1)
            {
                HairColourDown();
            }
            else
            {
                FillHairColour();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }
        else
        {
            if (int.Parse(hairColoursTable.arrayData[characterBody.character.Appearance.colour_hair][4 + createFlow.screenStereotype.stereotypeNumber]) < 1)
            {
                HairColourDown();
            }
            else
            {
                FillHairColour();
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }

        // Runs after either branch, including at each recursion level as the skipped colours
        // unwind.
        FillHairColour();
    }

    void FillHairColour ()
	{
        // Must run first, because the swatch copies its colour from hairImages[0] after the
        // character has been regenerated.
        FillCharacter();

        hairColourSprite.color = characterBody.hairImages[0].color;

        // The #bioPopUpHair text has its @hairColour token replaced by the localized name keyed by
        // the colour index, for example #hairColour3.
        hairColourLabel.text = GameText.GetString("#bioPopUpHair").Replace("@hairColour", GameText.GetString("#hairColour" + characterBody.character.Appearance.colour_hair));
    }

    public void GenerateButton ()
	{
		// Randomises with 9 first, then reads the new style's column 5 so the length label and
		// shortOrLong follow it. Only a "long" value matched by StringCompare counts as long.
		characterBody.character.Appearance.RandomiseCharacterAssets(9, characterBody.character);

		if (ToolBox.StringCompare(hairstylesTable.arrayData[characterBody.character.Appearance.hairstyle][5], "long"))
		{
			hairLengthLabel.text = GameText.GetString("#hairLengthText2");
			shortOrLong = "long";
			shortHair = false;
		}
		else
		{
			hairLengthLabel.text = GameText.GetString("#hairLengthText1");
			shortOrLong = "short";
			shortHair = true;
		}
		
        // Redraws before the second randomise with 8. FillHairColour then redraws again and
        // refreshes the swatch and label from the result.
        FillCharacter();

		characterBody.character.Appearance.RandomiseCharacterAssets(8, characterBody.character);

        FillHairColour();

        createFlow.GenerateCharacterSFX();
    }

    void FillCharacter ()
	{
        // Every redraw on this screen applies SetNaked after regenerating, then turns the face to
        // the player with the default player expression.
        characterBody.GenerateCharacter();
        characterBody.SetNaked();

        CharacterAnimator anim = characterBody.GetComponent<CharacterAnimator>();
        anim.LookAtPlayer();
        anim.ChangeExpression("default player");
    }
}
