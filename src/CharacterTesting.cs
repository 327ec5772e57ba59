/*
 * Test scene that builds one character at a time, either fully at random or from a JSON definition
 * chosen in a dropdown. The character is shown in the world, in the UI and in a bio panel. Both
 * creation paths end in SetupCharacter, which registers the character with the game state and
 * regenerates both visuals. Start builds a random character first, then hooks bio tab changes and
 * fills the dropdown from the definition assets.
 */
using FullSerializer;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterTesting : MonoBehaviour
{
    public CharacterVisuals characterVisuals;
    public UICharacterVisuals uiCharacterVisuals;
    public UIBio bio;
    public UITabControl tabControl;
    public Text typeText;
    public TMP_Dropdown dropDown;

    private Character character;

    // Currently loaded definition
    private fsData currentDefinitionData;
    /// <summary>
    /// Name whose JSON was last parsed into currentDefinitionData; when the selected name matches
    /// it, the file is not reloaded and the parsed data is reused.
    /// </summary>
    private string previousDefinitionName;
    private void Start()
    {
        GenerateNewCharacter();
        tabControl.TabChangedEvent += OnTabChanged;
        SetupCharacterDefinitionDropdown();
    }

    public void GenerateNewCharacter()
    {
        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1, and the
        // outer and inner types below fall in 0 to 9.
        int gender = (Random.Range(0, 2) == 0) ? 0 : 1;
        character = Character.Create();
        int outerType = Random.Range(0, 10);
        int innerType = Random.Range(0, 10);
        // Rerolls until the inner type differs from the outer one, e.g. outer 4 with a first inner
        // roll of 4 forces another roll.
        while (innerType == outerType)
        {
            innerType = Random.Range(0, 10);
        }

        character.NewSpecificCharacter(gender, outerType, innerType, 0, 1, false);

        SetupCharacter();
    }

    public void GenerateCharacterFromDefinition()
    {
        string definitionName = dropDown.options[dropDown.value].text;
        // A failed load leaves currentDefinitionData null. Because previousDefinitionName is still
        // updated at the end, picking the same name again skips the load and logs the error again.
        if (!ToolBox.StringCompare(definitionName, previousDefinitionName))
        {
            currentDefinitionData = null;
            
            TextAsset textAsset = Resources.Load<TextAsset>("Data/CharacterDefinitions/" + definitionName);
            if (textAsset != null)
            {
                fsJsonParser.Parse(textAsset.text, out currentDefinitionData);
            }
        }

        if (currentDefinitionData != null)
        {
            character = Character.Create();

            CharacterDefinitionHelper.RandomCharacterFromData(currentDefinitionData, ref character, false);

            SetupCharacter();
        }
        else
        {
            Debug.LogError("Error with definition data " + definitionName);
        }

        previousDefinitionName = definitionName;
    }

    private void SetupCharacter()
    {
        // Stats.
        if (character.Personality != null)
        {
            character.Personality.RevealAll();
            SceneToolbox.SetActive(bio.gameObject, true);
            bio.Populate(character);
        }
        else
        {
            SceneToolbox.SetActive(bio.gameObject, false);
        }


        // Builds text keys from the type numbers, e.g. outer 3 and inner 7 look up "#stereo03" and
        // "#stereo07".
        typeText.text = GameText.GetString("#stereo0" + character.outerTypeNumber) + " / " + GameText.GetString("#stereo0" + character.innerTypeNumber);

        // Make sure the character has a position in the world.
        GameWorld.GameState.AddTemporaryCharacter(character);

        // World visuals.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();

        // UI Visuals.
        uiCharacterVisuals.character = character;
        uiCharacterVisuals.GenerateCharacter();
    }

    private void OnTabChanged(int tabIndex)
    {
        bio.ShowPage(tabIndex);
    }

    private void SetupCharacterDefinitionDropdown()
    {
        BetterList<string> fileNameList = new BetterList<string>();

        // Dynamic
        dropDown.ClearOptions();
        // Lists the text assets under Resources, so the list works in the editor and in builds.
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>("Data/CharacterDefinitions");

        foreach (TextAsset textAsset in textAssets)
        {
            fileNameList.Add(textAsset.name);
        }
        // Sorted by name so the dropdown order does not depend on the order in which
        // Resources.LoadAll returns the assets.
        fileNameList.Sort((a, b) => a.CompareTo(b));
        for (int i = 0; i < fileNameList.Count; ++i)
        {
            dropDown.options.Add(new TMP_Dropdown.OptionData(fileNameList[i]));
        }

        // Selects the first sorted definition; RefreshShownValue makes the label match the rebuilt
        // option list.
        dropDown.value = 0;
        dropDown.RefreshShownValue();
    }
}
