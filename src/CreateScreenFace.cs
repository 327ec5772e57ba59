/*
 * Edits the face shape, nose, mouth and skin colour of the create flow's character, each stored as
 * a row index into its own spreadsheet table. Populate binds the body to
 * createFlow.playerCharacter, loads the four tables and draws once; it must come first because the
 * step methods read those tables. Face, mouth and skin steps wrap within 1 to the last row and
 * recurse past rows whose gender column is below 1. Nose steps have no such test and use a shorter
 * range. Each accepted change redraws through FillCharacter and plays a direction sound.
 */
using UnityEngine;

public class CreateScreenFace : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UICharacterVisuals characterBody;

    private SpreadsheetTable facesTable;
    private SpreadsheetTable nosesTable;
    private SpreadsheetTable mouthsTable;
    private SpreadsheetTable skinTable;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // Fallback character, stored on the flow so later screens edit the same object.
        if (createFlow.playerCharacter == null)
        {
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewSpecificCharacter(1, 0, 0, 0, 0, true);
        }

        characterBody.character = createFlow.playerCharacter;

        facesTable = SpreadsheetDatabase.Instance.GetTable("faces");
        nosesTable = SpreadsheetDatabase.Instance.GetTable("noses");
        mouthsTable = SpreadsheetDatabase.Instance.GetTable("mouths");
        skinTable = SpreadsheetDatabase.Instance.GetTable("colour_skin");

        FillCharacter();
    }

    public void FaceUp()
    {
        // Row 0 is never chosen; past the last row the index wraps to 1.
        ++characterBody.character.Appearance.face;
        if (characterBody.character.Appearance.face >= facesTable.arrayData.Length)
        {
            characterBody.character.Appearance.face = 1;
        }

        // A row is usable when column genderNumber plus 3 holds 1 or more, so genderNumber 0 reads
        // column 3. Otherwise the method recurses, and only the accepted row redraws.
        if (int.Parse(facesTable.arrayData[characterBody.character.Appearance.face][characterBody.character.genderNumber + 3]) < 1)
        {
            FaceUp();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
    }

    public void FaceDown()
    {
        // Going below 1 wraps to the last row; unusable rows keep stepping down.
        --characterBody.character.Appearance.face;
        if (characterBody.character.Appearance.face < 1)
        {
            characterBody.character.Appearance.face = facesTable.arrayData.Length - 1;
        }

        if (int.Parse(facesTable.arrayData[characterBody.character.Appearance.face][characterBody.character.genderNumber + 3]) < 1)
        {
            FaceDown();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
    }

    public void NoseUp()
    {
        ++characterBody.character.Appearance.nose;
        // The nose wraps at Length - 1, so it cycles from 1 to Length - 2. With 6 rows, stepping
        // up from 4 goes back to 1, and row 5 is never reached.
        if (characterBody.character.Appearance.nose >= nosesTable.arrayData.Length - 1)
        {
            characterBody.character.Appearance.nose = 1;
        }

        FillCharacter();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
    }

    public void NoseDown()
    {
        --characterBody.character.Appearance.nose;
        if (characterBody.character.Appearance.nose < 1)
        {
            // Wrapping down lands on Length - 2, matching the top of NoseUp's range.
            characterBody.character.Appearance.nose = nosesTable.arrayData.Length - 2;
        }

        FillCharacter();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
    }

    public void MouthUp()
    {
        ++characterBody.character.Appearance.mouth;
        if (characterBody.character.Appearance.mouth >= mouthsTable.arrayData.Length)
        {
            characterBody.character.Appearance.mouth = 1;
        }

        // Mouths use the same genderNumber plus 3 column as faces.
        if (int.Parse(mouthsTable.arrayData[characterBody.character.Appearance.mouth][characterBody.character.genderNumber + 3]) < 1)
        {
            MouthUp();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
    }

    public void MouthDown()
    {
        --characterBody.character.Appearance.mouth;
        if (characterBody.character.Appearance.mouth < 1)
        {
            characterBody.character.Appearance.mouth = mouthsTable.arrayData.Length - 1;
        }

        if (int.Parse(mouthsTable.arrayData[characterBody.character.Appearance.mouth][characterBody.character.genderNumber + 3]) < 1)
        {
            MouthDown();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
    }

    public void SkinColourUp()
    {
        ++characterBody.character.Appearance.colour_skin;
        if (characterBody.character.Appearance.colour_skin >= skinTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_skin = 1;
        }

        // Skin rows are tested one column earlier, at genderNumber plus 2, so genderNumber 1 reads
        // column 3.
        if (int.Parse(skinTable.arrayData[characterBody.character.Appearance.colour_skin][characterBody.character.genderNumber + 2]) < 1)
        {
            SkinColourUp();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
    }

    public void SkinColourDown()
    {
        // Downward twin of SkinColourUp, with the same column test.
        --characterBody.character.Appearance.colour_skin;
        if (characterBody.character.Appearance.colour_skin < 1)
        {
            characterBody.character.Appearance.colour_skin = skinTable.arrayData.Length - 1;
        }

        if (int.Parse(skinTable.arrayData[characterBody.character.Appearance.colour_skin][characterBody.character.genderNumber + 2]) < 1)
        {
            SkinColourDown();
        }
        else
        {
            FillCharacter();

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
    }

    public void GenerateButton()
    {
        // Re-rolls through RandomiseCharacterAssets with 3, 5, 6 and 2, then redraws once.
        characterBody.character.Appearance.RandomiseCharacterAssets(3, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(5, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(6, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(2, characterBody.character);

        FillCharacter();

        createFlow.GenerateCharacterSFX();
    }

    private void FillCharacter()
    {
        characterBody.GenerateCharacter();
        // SetNaked follows every rebuild on this screen, as on the eye screen.
        characterBody.SetNaked();

        CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
        animator.LookAtPlayer();
        animator.ChangeExpression("default player");
    }
}
