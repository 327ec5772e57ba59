/*
 * Edits the inner and outer clothing of the create flow's character, cycling each garment and its
 * colour through rows of gender-specific spreadsheet tables. Populate binds the body to
 * createFlow.playerCharacter and picks the male or female tables. Every step method then wraps the
 * row index within 1 to the last row, skips rows the table marks unavailable, and redraws through
 * FillCharacter. Populate must run before any step method, since the tables stay null until it
 * does. FillCharacter hides the remove and outer colour controls while clothing_outer equals 1,
 * the value RemoveOuter sets.
 */
using UnityEngine;

public class CreateScreenClothes : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UICharacterVisuals characterBody;

    public GameObject removeOuterButton;
    public GameObject outerColourControl;

    private SpreadsheetTable innerClothingTable;
    private SpreadsheetTable outerClothingTable;
    private SpreadsheetTable clothesColoursTable;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        if (createFlow.playerCharacter == null)
        {
            // Fallback for reaching this screen without a character; the new one is stored on the
            // flow so later screens share it.
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewSpecificCharacter(1, 0, 0, 0, 0, true);
        }

        // The body and the flow share this object, so every change below is made to
        // createFlow.playerCharacter itself.
        characterBody.character = createFlow.playerCharacter;

        innerClothingTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("clothing_inner_male") : SpreadsheetDatabase.Instance.GetTable("clothing_inner_female");
        outerClothingTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("clothing_outer_male") : SpreadsheetDatabase.Instance.GetTable("clothing_outer_female");
        clothesColoursTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("colour_clothes_male") : SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");

        FillCharacter();
    }

    public void InnerUp()
    {
        // Row 0 is never chosen: stepping past the last row wraps to 1, and stepping below 1 wraps
        // to the last row.
        ++characterBody.character.Appearance.clothing_inner;
        if (characterBody.character.Appearance.clothing_inner >= innerClothingTable.arrayData.Length)
        {
            characterBody.character.Appearance.clothing_inner = 1;
        }

        // A row is usable when the column at 8 plus outerTypeNumber holds 1 or more; for
        // outerTypeNumber 2 that is column 10. An unusable row recurses to the next one. Each
        // recursion level runs the randomise and redraw steps below as it returns, so those steps
        // repeat once per skipped row.
        if (int.Parse(innerClothingTable.arrayData[characterBody.character.Appearance.clothing_inner][8 + characterBody.character.outerTypeNumber]) < 1)
        {
            InnerUp();
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(19, characterBody.character);

        FillCharacter();
    }

    public void InnerDown()
    {
        // Mirror of InnerUp: going below 1 wraps to the last row, and the same column test sends
        // unusable rows further down.
        --characterBody.character.Appearance.clothing_inner;
        if (characterBody.character.Appearance.clothing_inner < 1)
        {
            characterBody.character.Appearance.clothing_inner = innerClothingTable.arrayData.Length - 1;
        }

        if (int.Parse(innerClothingTable.arrayData[characterBody.character.Appearance.clothing_inner][8 + characterBody.character.outerTypeNumber]) < 1)
        {
            InnerDown();
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(19, characterBody.character);

        FillCharacter();
    }

    public void InnerColourUp()
    {
        // Colours wrap over the whole colour table; whether a colour is valid depends on the
        // current inner garment, not on gender.
        ++characterBody.character.Appearance.colour_clothes_inner;
        if (characterBody.character.Appearance.colour_clothes_inner >= clothesColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_clothes_inner = 1;
        }

        bool isValid = false;

        // Column 2 of the garment row lists allowed colour types separated by '/', and the colour
        // row fits when its column 0 equals one of them exactly. With 'a/b', a colour whose type
        // is 'b' passes and one whose type is 'c' is skipped.
        string[] lookAtTypes = innerClothingTable.arrayData[characterBody.character.Appearance.clothing_inner][2].Split('/');
        foreach (string type in lookAtTypes)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_clothes_inner][0] == type)
            {
                isValid = true;
                break;
            }
        }

        // Only the accepted colour redraws and plays the sound; rejected colours recurse without
        // redrawing, so each press ends on one redraw.
        if (isValid)
        {
            FillCharacter();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
        else
        {
            InnerColourUp();
        }
    }

    public void InnerColourDown()
    {
        // Same test as InnerColourUp, stepping downward and wrapping from 1 to the last colour
        // row.
        --characterBody.character.Appearance.colour_clothes_inner;
        if (characterBody.character.Appearance.colour_clothes_inner < 1)
        {
            characterBody.character.Appearance.colour_clothes_inner = clothesColoursTable.arrayData.Length - 1;
        }

        bool isValid = false;

        string[] lookAtTypes = innerClothingTable.arrayData[characterBody.character.Appearance.clothing_inner][2].Split('/');
        foreach (string type in lookAtTypes)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_clothes_inner][0] == type)
            {
                isValid = true;
                break;
            }
        }

        if (isValid)
        {
            FillCharacter();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
        else
        {
            InnerColourDown();
        }
    }

    public void OuterUp()
    {
        ++characterBody.character.Appearance.clothing_outer;
        if (characterBody.character.Appearance.clothing_outer >= outerClothingTable.arrayData.Length)
        {
            characterBody.character.Appearance.clothing_outer = 1;
        }

        // Outer rows use the column at 7 plus outerTypeNumber, one column earlier than the inner
        // test. As with the inner garment, the randomise and redraw steps below run once per
        // recursion level.
        if (int.Parse(outerClothingTable.arrayData[characterBody.character.Appearance.clothing_outer][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            OuterUp();
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(18, characterBody.character);

        FillCharacter();
    }

    public void OuterDown()
    {
        // Steps down through the outer rows with the same wrap and column test as OuterUp.
        --characterBody.character.Appearance.clothing_outer;
        if (characterBody.character.Appearance.clothing_outer < 1)
        {
            characterBody.character.Appearance.clothing_outer = outerClothingTable.arrayData.Length - 1;
        }

        if (int.Parse(outerClothingTable.arrayData[characterBody.character.Appearance.clothing_outer][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            OuterDown();
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(18, characterBody.character);

        FillCharacter();
    }

    public void RemoveOuter()
    {
        // Sets clothing_outer to 1 directly, without the availability test, so FillCharacter then
        // hides the remove button and the outer colour control.
        characterBody.character.Appearance.clothing_outer = 1;

        FillCharacter();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_remove_item");
    }

    public void OuterColourUp()
    {
        ++characterBody.character.Appearance.colour_clothes_outer;
        if (characterBody.character.Appearance.colour_clothes_outer >= clothesColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_clothes_outer = 1;
        }

        bool isValid = false;

        // Same type match as for the inner colours, but read from column 2 of the current outer
        // garment row.
        string[] lookAtTypes = outerClothingTable.arrayData[characterBody.character.Appearance.clothing_outer][2].Split('/');
        foreach (string type in lookAtTypes)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_clothes_outer][0] == type)
            {
                isValid = true;
                break;
            }
        }

        if (isValid)
        {
            FillCharacter();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
        else
        {
            OuterColourUp();
        }
    }

    public void OuterColourDown()
    {
        // Downward twin of OuterColourUp, wrapping from 1 to the last colour row.
        --characterBody.character.Appearance.colour_clothes_outer;
        if (characterBody.character.Appearance.colour_clothes_outer < 1)
        {
            characterBody.character.Appearance.colour_clothes_outer = clothesColoursTable.arrayData.Length - 1;
        }

        bool isValid = false;

        string[] lookAtTypes = outerClothingTable.arrayData[characterBody.character.Appearance.clothing_outer][2].Split('/');
        foreach (string type in lookAtTypes)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_clothes_outer][0] == type)
            {
                isValid = true;
                break;
            }
        }

        if (isValid)
        {
            FillCharacter();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
        else
        {
            OuterColourDown();
        }
    }

    public void GenerateButton()
    {
        // Re-rolls through RandomiseCharacterAssets with 12, 13, 18 and 19, including the 18 and
        // 19 that the outer and inner garment steps pass, and then redraws once.
        characterBody.character.Appearance.RandomiseCharacterAssets(12, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(13, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(18, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(19, characterBody.character);

        FillCharacter();

        createFlow.GenerateCharacterSFX();
    }

    private void FillCharacter()
    {
        characterBody.GenerateCharacter();

        CharacterAnimator animator = characterBody.GetComponent<CharacterAnimator>();
        animator.LookAtPlayer();
        animator.ChangeExpression("default player");

        // Both outer controls follow clothing_outer: any value other than 1 shows them.
        SceneToolbox.SetActive(removeOuterButton, characterBody.character.Appearance.clothing_outer != 1);
        SceneToolbox.SetActive(outerColourControl, characterBody.character.Appearance.clothing_outer != 1);

    }
}
