/*
 * Edits the eyebrows, eye shape and eye colour of the create flow's character against three
 * spreadsheet tables, redrawing the body after each change. Populate binds the body to
 * createFlow.playerCharacter, loads the tables and draws once. The step methods wrap indices
 * within 1 to the last table row. For eyebrows and eye shape, they also skip rows marked
 * unavailable for the character's gender. Colour changes go through FillEyeColour, which redraws
 * first and then copies the drawn eye image colour into the swatch and label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreateScreenEyes : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UICharacterVisuals characterBody;

    public Image eyeColourSprite;
    public TextMeshProUGUI eyeColourLabel;

    private SpreadsheetTable eyebrowsTable;
    private SpreadsheetTable eyesTable;
    private SpreadsheetTable eyeColoursTable;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // Fallback character when none exists yet; it is stored on the flow so the body and the
        // flow share one object.
        if (createFlow.playerCharacter == null)
        {
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewSpecificCharacter(1, 0, 0, 0, 0, true);
        }

        characterBody.character = createFlow.playerCharacter;

        eyebrowsTable = SpreadsheetDatabase.Instance.GetTable("eyebrows");
        eyesTable = SpreadsheetDatabase.Instance.GetTable("eyes");
        eyeColoursTable = SpreadsheetDatabase.Instance.GetTable("colour_eyes");

        FillEyeColour();
    }

    public void EyebrowsUp()
    {
        // Row 0 is never chosen; wrapping past the end returns to 1.
        ++characterBody.character.Appearance.eyebrows;
        if (characterBody.character.Appearance.eyebrows >= eyebrowsTable.arrayData.Length)
        {
            characterBody.character.Appearance.eyebrows = 1;
        }

        // A row is usable when column 5 plus genderNumber holds 1 or more, so genderNumber 1 reads
        // column 6. Otherwise the method recurses to the next row, and only the accepted row
        // redraws and plays the sound.
        if (int.Parse(eyebrowsTable.arrayData[characterBody.character.Appearance.eyebrows][5 + characterBody.character.genderNumber]) < 1)
        {
            EyebrowsUp();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
    }

    public void EyebrowsDown()
    {
        --characterBody.character.Appearance.eyebrows;
        if (characterBody.character.Appearance.eyebrows < 1)
        {
            characterBody.character.Appearance.eyebrows = eyebrowsTable.arrayData.Length - 1;
        }

        if (int.Parse(eyebrowsTable.arrayData[characterBody.character.Appearance.eyebrows][5 + characterBody.character.genderNumber]) < 1)
        {
            EyebrowsDown();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
    }

    public void EyeTypeUp()
    {
        ++characterBody.character.Appearance.eyes;
        if (characterBody.character.Appearance.eyes >= eyesTable.arrayData.Length)
        {
            characterBody.character.Appearance.eyes = 1;
        }

        // Eye rows are tested at column 3 plus genderNumber, with the same recursion as the
        // eyebrow steps.
        if (int.Parse(eyesTable.arrayData[characterBody.character.Appearance.eyes][3 + characterBody.character.genderNumber]) < 1)
        {
            EyeTypeUp();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
    }

    public void EyeTypeDown()
    {
        --characterBody.character.Appearance.eyes;
        if (characterBody.character.Appearance.eyes < 1)
        {
            characterBody.character.Appearance.eyes = eyesTable.arrayData.Length - 1;
        }

        if (int.Parse(eyesTable.arrayData[characterBody.character.Appearance.eyes][3 + characterBody.character.genderNumber]) < 1)
        {
            EyeTypeDown();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
    }

    public void EyeColourUp()
    {
        // Eye colours have no availability column, so every row from 1 to the last is reachable.
        ++characterBody.character.Appearance.colour_eyes;
        if (characterBody.character.Appearance.colour_eyes >= eyeColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_eyes = 1;
        }

        FillEyeColour();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
    }

    public void EyeColourDown()
    {
        --characterBody.character.Appearance.colour_eyes;
        if (characterBody.character.Appearance.colour_eyes < 1)
        {
            characterBody.character.Appearance.colour_eyes = eyeColoursTable.arrayData.Length - 1;
        }

        FillEyeColour();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
    }

    private void FillEyeColour()
    {
        FillCharacter();

        // Element 2 of eyesImages is read after FillCharacter has rebuilt the body, so the swatch
        // follows the body just drawn.
        eyeColourSprite.color = characterBody.eyesImages[2].color;
        // The #bioPopUpEye text has its @eyeColour token replaced by the string keyed #eyeColour
        // plus the index; colour_eyes 3 looks up #eyeColour3.
        eyeColourLabel.text = GameText.GetString("#bioPopUpEye").Replace("@eyeColour", GameText.GetString("#eyeColour" + characterBody.character.Appearance.colour_eyes));
    }

    public void GenerateButton()
    {
        // Re-rolls through RandomiseCharacterAssets with 7, 0 and 1, then refreshes the body,
        // swatch and label together through FillEyeColour.
        characterBody.character.Appearance.RandomiseCharacterAssets(7, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(0, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(1, characterBody.character);

        FillEyeColour();

        createFlow.GenerateCharacterSFX();
    }

    private void FillCharacter()
    {
        characterBody.GenerateCharacter();
        // SetNaked is applied after every rebuild on this screen, unlike the clothing screen,
        // which only rebuilds.
        characterBody.SetNaked();

        CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
        animator.LookAtPlayer();
        animator.ChangeExpression("default player");
    }
}
