/*
 * Handles the head-accessory step of character creation: glasses, earrings, and either facial hair
 * (male) or make-up (otherwise). Glasses and earrings also have their own colour. Populate binds
 * the flow's shared playerCharacter to the preview and caches four gender-specific tables. The
 * step methods change an Appearance index, wrap it within its table, and recurse past rows the
 * character's outer type can't use or colours a piece doesn't allow. Index 1 acts as the empty
 * choice: the Remove methods set it, and FillCharacter uses it to show or hide the matching
 * controls.
 */
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class CreateScreenHeadDecor : MonoBehaviour {

    public CreateCharacterFlow createFlow;

    public UICharacterVisuals characterBody;

    public TextMeshProUGUI facialLabel;

    /// <summary>
    /// These buttons are shown only while the matching index is not 1; FillCharacter updates them
    /// after every change.
    /// </summary>
    public GameObject removeGlassesButton;
    public GameObject removeEaringButton;

    /// <summary>
    /// Same visibility rule as the remove buttons: a colour control is visible only while its piece
    /// is worn.
    /// </summary>
    public GameObject glassesColourControl;
    public GameObject earringColourControl;

    SpreadsheetTable glassesTable;
    /// <summary>
    /// Colour rows shared by glasses and earrings. Column 0 holds the ID that is matched against a
    /// piece's list of allowed colours.
    /// </summary>
    SpreadsheetTable clothesColoursTable;
    SpreadsheetTable earringsTable;
    /// <summary>
    /// Holds the facial hair table for male characters and the make-up table otherwise. FacialUp
    /// and FacialDown choose the Appearance field with the same gender test.
    /// </summary>
    SpreadsheetTable facialTable;

    public void Populate ()
	{
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // A default character is created only if none exists yet. Its first argument differs from
        // the hair screen's default.
        if(createFlow.playerCharacter == null)
        {
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewSpecificCharacter(0, 0, 0, 0, 0, true);
        }

        characterBody.character = createFlow.playerCharacter;

        glassesTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("glasses_male") : SpreadsheetDatabase.Instance.GetTable("glasses_female");
        clothesColoursTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("colour_clothes_male") : SpreadsheetDatabase.Instance.GetTable("colour_clothes_female");
        earringsTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("earrings_male") : SpreadsheetDatabase.Instance.GetTable("earrings_female");
        facialTable = characterBody.character.genderNumber == (int)Gender.Male ? SpreadsheetDatabase.Instance.GetTable("facial_hair") : SpreadsheetDatabase.Instance.GetTable("make_up");

        // Redraws before the label is set, so the controls reflect whatever glasses and earring
        // the character already has.
        FillCharacter();

        if (characterBody.character.genderNumber == (int)Gender.Male)
        {
            facialLabel.text = GameText.GetString("#facialhair");
        }
        else
        {
            facialLabel.text = GameText.GetString("#makeup");
        }
    }

    public void GlassesUp()
    {
        // Walks forward, wrapping to 1, and recurses while column 7 + outerTypeNumber is below 1,
        // meaning the piece is not allowed for this outer type. For example, outerTypeNumber 1
        // reads column 8.
        characterBody.character.Appearance.glasses++;

        if (characterBody.character.Appearance.glasses >= glassesTable.arrayData.Length)
        {
            characterBody.character.Appearance.glasses = 1;
        }

        if(int.Parse(glassesTable.arrayData[characterBody.character.Appearance.glasses][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            GlassesUp();
        }
        else
        {
            MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
        // Runs after the recursive call returns. When rows are skipped, this call and
        // FillCharacter run once per level, while the sound still plays only once, at the accepted
        // row.
        characterBody.character.Appearance.RandomiseCharacterAssets(22, characterBody.character);

        FillCharacter();
    }

    public void GlassesDown()
    {
        // Mirror of GlassesUp, wrapping below 1 to the last row, with the same outer-type check.
        characterBody.character.Appearance.glasses--;

        if (characterBody.character.Appearance.glasses < 1)
        {
            characterBody.character.Appearance.glasses = glassesTable.arrayData.Length -1;
        }

        if (int.Parse(glassesTable.arrayData[characterBody.character.Appearance.glasses][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            GlassesDown();
        }
        else
        {
            MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(22, characterBody.character);

        FillCharacter();
    }

    public void RemoveGlasses()
    {
        // 1 is the no-glasses index, so FillCharacter hides the remove button and colour control.
        // The glasses colour value is left as it was.
        characterBody.character.Appearance.glasses = 1;

        MasterAudio.PlaySoundAndForget("gui_remove_item");

        FillCharacter();
    }

    public void GlassesColourUp()
    {
        // Steps through the shared clothes colour table, keeping only colours that the current
        // glasses allow.
        characterBody.character.Appearance.colour_glasses++;

        if (characterBody.character.Appearance.colour_glasses >= clothesColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_glasses = 1;
        }

        bool valid = false;
        // Column 2 of the glasses row is a slash-separated list of allowed colour IDs. With
        // "2/5/9" and a colour row whose column 0 is "5", the colour is accepted; otherwise the
        // method recurses to the next colour. Matching is exact string equality.
        string[] priorities = glassesTable.arrayData[characterBody.character.Appearance.glasses][2].Split("/"[0]);

        for (int i = 0; i < priorities.Length; i++)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_glasses][0] == priorities[i])
            {
                valid = true;
                break;
            }
        }

        if (valid)
        {
            FillCharacter();
            MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
        else
        {
            GlassesColourUp();
        }
    }

    public void GlassesColourDown()
    {
        // Same filter as GlassesColourUp, walking backwards and wrapping below 1 to Length-1.
        characterBody.character.Appearance.colour_glasses--;

        if (characterBody.character.Appearance.colour_glasses < 1)
        {
            characterBody.character.Appearance.colour_glasses = clothesColoursTable.arrayData.Length - 1;
        }

        bool valid = false;
        string[] priorities = glassesTable.arrayData[characterBody.character.Appearance.glasses][2].Split("/"[0]);

        for (int i = 0; i < priorities.Length; i++)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_glasses][0] == priorities[i])
            {
                valid = true;
                break;
            }
        }

        if (valid)
        {
            MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            FillCharacter();
        }
        else
        {
            GlassesColourDown();
        }
    }

    public void EarringUp()
    {
        // Same pattern as GlassesUp on the earrings table: wrap to 1, skip rows whose column 7 +
        // outerTypeNumber is below 1, then call RandomiseCharacterAssets with 23 and redraw.
        characterBody.character.Appearance.earring++;

        if (characterBody.character.Appearance.earring >= earringsTable.arrayData.Length)
        {
            characterBody.character.Appearance.earring = 1;
        }

        if (int.Parse(earringsTable.arrayData[characterBody.character.Appearance.earring][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            EarringUp();
        }
        else
        {
            MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(23, characterBody.character);

        FillCharacter();
    }

    public void EarringDown()
    {
        // Backward version of EarringUp: going below 1 wraps to the last row, with the same
        // outer-type check.
        characterBody.character.Appearance.earring--;

        if (characterBody.character.Appearance.earring < 1)
        {
            characterBody.character.Appearance.earring = earringsTable.arrayData.Length - 1;
        }

        if (int.Parse(earringsTable.arrayData[characterBody.character.Appearance.earring][7 + characterBody.character.outerTypeNumber]) < 1)
        {
            EarringDown();
        }
        else
        {
            MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }

        characterBody.character.Appearance.RandomiseCharacterAssets(23, characterBody.character);

        FillCharacter();
    }

    public void RemoveEarrings()
    {
        // 1 is the no-earring index, which hides the earring remove button and colour control. The
        // earring colour value is kept.
        characterBody.character.Appearance.earring = 1;

        MasterAudio.PlaySoundAndForget("gui_remove_item");

        FillCharacter();
    }

    public void EarringColourUp()
    {
        characterBody.character.Appearance.colour_earring++;

        if (characterBody.character.Appearance.colour_earring >= clothesColoursTable.arrayData.Length)
        {
            characterBody.character.Appearance.colour_earring = 1;
        }

        bool valid = false;
        // A colour is accepted only if its column 0 ID appears in column 2 of the current earring
        // row, split on '/'. Otherwise the method recurses to the next colour.
        string[] priorities = earringsTable.arrayData[characterBody.character.Appearance.earring][2].Split("/"[0]);

        for (int i = 0; i < priorities.Length; i++)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_earring][0] == priorities[i])
            {
                valid = true;
                break;
            }
        }

        if (valid)
        {
            FillCharacter();
            MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
        }
        else
        {
            EarringColourUp();
        }
    }

    public void EarringColourDown()
    {
        // Walks backwards with the same allowed-colour test as EarringColourUp, wrapping below 1
        // to Length-1.
        characterBody.character.Appearance.colour_earring--;

        if (characterBody.character.Appearance.colour_earring < 1)
        {
            characterBody.character.Appearance.colour_earring = clothesColoursTable.arrayData.Length - 1;
        }

        bool valid = false;
        string[] priorities = earringsTable.arrayData[characterBody.character.Appearance.earring][2].Split("/"[0]);

        for (int i = 0; i < priorities.Length; i++)
        {
            if (clothesColoursTable.arrayData[characterBody.character.Appearance.colour_earring][0] == priorities[i])
            {
                valid = true;
                break;
            }
        }

        if (valid)
        {
            FillCharacter();
            MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
        }
        else
        {
            EarringColourDown();
        }
    }

    public void FacialUp()
    {
        // The same gender test that chose facialTable picks which Appearance field moves, so the
        // index is always checked against the table it belongs to.
        if(characterBody.character.genderNumber == (int)Gender.Male)
        {
            characterBody.character.Appearance.facial_hair++;

            if (characterBody.character.Appearance.facial_hair >= facialTable.arrayData.Length)
            {
                characterBody.character.Appearance.facial_hair = 1;
            }

            // Facial hair availability sits in column 7 + outerTypeNumber, the same column the
            // glasses and earring checks use.
            if (int.Parse(facialTable.arrayData[characterBody.character.Appearance.facial_hair][7 + characterBody.character.outerTypeNumber]) < 1)
            {
                FacialUp();
            }
            else
            {
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }
        else
        {
            characterBody.character.Appearance.make_up++;

            if (characterBody.character.Appearance.make_up >= facialTable.arrayData.Length)
            {
                characterBody.character.Appearance.make_up = 1;
            }

            // Make-up availability is read one column further right, at 8 + outerTypeNumber.
            if (int.Parse(facialTable.arrayData[characterBody.character.Appearance.make_up][8 + characterBody.character.outerTypeNumber]) < 1)
            {
                FacialUp();
            }
            else
            {
                MasterAudio.PlaySoundAndForget("sfx_gui_value_up_right");
            }
        }

        // Runs at every recursion level, as in GlassesUp, so skipped rows each cause an extra
        // redraw.
        FillCharacter();
    }

    public void FacialDown()
    {
        // Backward counterpart of FacialUp, using the same columns: 7 for facial hair and 8 for
        // make-up, each plus outerTypeNumber.
        if (characterBody.character.genderNumber == (int)Gender.Male)
        {
            characterBody.character.Appearance.facial_hair--;

            if (characterBody.character.Appearance.facial_hair < 1)
            {
                characterBody.character.Appearance.facial_hair = facialTable.arrayData.Length - 1;
            }

            if (int.Parse(facialTable.arrayData[characterBody.character.Appearance.facial_hair][7 + characterBody.character.outerTypeNumber]) < 1)
            {
                FacialDown();
            }
            else
            {
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }
        else
        {
            characterBody.character.Appearance.make_up--;

            if (characterBody.character.Appearance.make_up < 1)
            {
                characterBody.character.Appearance.make_up = facialTable.arrayData.Length - 1;
            }

            if (int.Parse(facialTable.arrayData[characterBody.character.Appearance.make_up][8 + characterBody.character.outerTypeNumber]) < 1)
            {
                FacialDown();
            }
            else
            {
                MasterAudio.PlaySoundAndForget("sfx_gui_value_down_left");
            }
        }

        FillCharacter();
    }

    public void RemoveFacial()
    {
        // Both fields are set to 1 whatever the gender, so neither facial hair nor make-up is left
        // set.
        characterBody.character.Appearance.facial_hair = 1;
        characterBody.character.Appearance.make_up = 1;

        MasterAudio.PlaySoundAndForget("gui_remove_item");

        FillCharacter();
    }

    public void GenerateButton ()
	{
		// Randomises six asset categories. 22 and 23 are the same values the glasses and earring
		// steps pass.
		characterBody.character.Appearance.RandomiseCharacterAssets(10, characterBody.character);
		characterBody.character.Appearance.RandomiseCharacterAssets(11, characterBody.character);
		characterBody.character.Appearance.RandomiseCharacterAssets(16, characterBody.character);
		characterBody.character.Appearance.RandomiseCharacterAssets(17, characterBody.character);
        characterBody.character.Appearance.RandomiseCharacterAssets(22, characterBody.character);
		characterBody.character.Appearance.RandomiseCharacterAssets(23, characterBody.character);

        createFlow.GenerateCharacterSFX();

        FillCharacter();
    }

    void FillCharacter ()
	{
        // Unlike the hair screen, no SetNaked call follows the regenerate here.
        characterBody.GenerateCharacter();

        CharacterAnimator anim = characterBody.GetComponent<CharacterAnimator>();
        anim.LookAtPlayer();
        anim.ChangeExpression("default player");

        // Every index change ends in this method, so the remove buttons and colour controls always
        // match whether glasses or an earring is worn.
        SceneToolbox.SetActive(removeGlassesButton, characterBody.character.Appearance.glasses != 1);
        SceneToolbox.SetActive(removeEaringButton, characterBody.character.Appearance.earring != 1);

        SceneToolbox.SetActive(glassesColourControl, characterBody.character.Appearance.glasses != 1);
        SceneToolbox.SetActive(earringColourControl, characterBody.character.Appearance.earring != 1);
    }
}
