using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

/// <summary>
/// "ID the type" line-up: the story names a stereotype, and the player picks the one character in
/// the line-up who is that type. The others are each of a different type and the same gender, so
/// only the look gives the type away. One pick decides the game.
/// </summary>
public class IDTheTypeGame : MonoBehaviour
{
    #region Callbacks
    public System.Action<bool> onGameComplete; // pickedCorrectCharacter
    #endregion

    #region Public Members
    /// <summary>
    /// The character to find, made by Init.
    /// </summary>
    public Character correctCharacter;

    public CharacterVisualsBase[] lineUpVisuals;
    public CanvasGroup lineUpCanvasGroup;
    public TextMeshProUGUI resultText;
    #endregion

    #region Private Members
    const int NUMBER_OF_STEREOTYPES = 10;

    BetterList<Character> lineUp = new BetterList<Character>();
    int difficulty = 1;
    bool pickMade;
    #endregion

    #region Public Methods
    /// <summary>
    /// The characters in line-up order; the slot index is what CharacterPressed takes.
    /// </summary>
    public BetterList<Character> LineUp
    {
        get
        {
            return lineUp;
        }
    }

    /// <summary>
    /// Makes the character to find, of a random stereotype and gender.
    /// </summary>
    public void Init(int difficultyLevel)
    {
        difficulty = difficultyLevel;
        correctCharacter = MakeCharacter(Random.Range(0, 2), Random.Range(0, NUMBER_OF_STEREOTYPES));
    }

    /// <summary>
    /// Lines up the character to find with decoys: 3 characters at difficulty 1, 4 at 2 and 5 at
    /// 3. The scene's line-up has a slot for each.
    /// </summary>
    public void Populate(int difficultyLevel)
    {
        difficulty = difficultyLevel;
        SceneToolbox.SetActive(gameObject, true);

        int lineUpSize = difficulty + 2;

        // Each decoy gets its own stereotype, never the one being looked for.
        BetterList<int> decoyTypes = new BetterList<int>();
        for (int type = 0; type < NUMBER_OF_STEREOTYPES; type++)
        {
            if (type != correctCharacter.outerTypeNumber)
            {
                decoyTypes.Add(type);
            }
        }
        decoyTypes.Shuffle();

        lineUp.Clear();
        lineUp.Add(correctCharacter);
        for (int i = 0; i < lineUpSize - 1; i++)
        {
            lineUp.Add(MakeCharacter(correctCharacter.genderNumber, decoyTypes[i]));
        }
        lineUp.Shuffle();

        for (int i = 0; i < lineUpVisuals.Length; i++)
        {
            bool used = i < lineUp.size;
            SceneToolbox.SetActive(lineUpVisuals[i].gameObject, used);
            if (used)
            {
                lineUpVisuals[i].character = lineUp[i];
                lineUpVisuals[i].GenerateCharacter();
            }
        }

        resultText.text = string.Empty;
        pickMade = false;
        lineUpCanvasGroup.interactable = true;
        MasterAudio.PlaySound("generic_hud_item_appear");
    }

    /// <summary>
    /// The player's pick, by line-up slot. Only the first pick counts.
    /// </summary>
    public void CharacterPressed(int lineUpIndex)
    {
        if (pickMade)
        {
            return;
        }

        pickMade = true;
        lineUpCanvasGroup.interactable = false;

        bool correct = lineUp[lineUpIndex] == correctCharacter;
        if (correct)
        {
            resultText.text = GameText.Hardcoded("Correct");
            MasterAudio.PlaySoundAndForget("events_result_positive_02");
        }
        else
        {
            resultText.text = GameText.Hardcoded("Wrong");
            MasterAudio.PlaySoundAndForget("events_result_negative_01");
        }

        if (onGameComplete != null)
        {
            onGameComplete(correct);
        }
    }
    #endregion

    #region Private Methods
    Character MakeCharacter(int gender, int outerType)
    {
        Character character = Character.Create();
        character.NewSpecificCharacter(gender, outerType, Random.Range(0, NUMBER_OF_STEREOTYPES), 0, 1, true);
        return character;
    }
    #endregion
}
