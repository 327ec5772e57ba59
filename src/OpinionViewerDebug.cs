/*
 * Shows a debug list of one character's opinions and lets the user step through the full character
 * list from the game state. Refresh rebuilds everything: it reloads the list, picks the current
 * character, recovers that character's index, sets the name label and fills pooled rows through
 * UpdateOpinionList. The step methods move the index with wrap-around and then call Refresh, which
 * works the index out again from the chosen character.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OpinionViewerDebug : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public ScrollRect scrollRect;
    public OpinionViewerDebugItem prefab;

    private BetterList<Character> characterList;
    private Character currentCharacter;
    private int currentCharacterIndex;

    private ItemPool<OpinionViewerDebugItem> itemPool = new ItemPool<OpinionViewerDebugItem>();

    private void OnEnable()
    {
        Refresh();
    }

    public void IncrementCharacter()
    {
        if (characterList.size > 0)
        {
            currentCharacterIndex++;
            // With 3 characters, index 2 steps to 3 and wraps to 0.
            if (currentCharacterIndex > characterList.size - 1)
            {
                currentCharacterIndex = 0;
            }

            currentCharacter = characterList[currentCharacterIndex];
            Refresh();
        }
    }

    public void DecrementCharacter()
    {
        if (characterList.size > 0)
        {
            currentCharacterIndex--;
            // Below zero wraps to the last entry. The upper test also pulls back an index left too
            // high after the list shrank: for example, 5 with 3 characters steps to 4 and becomes
            // 2.
            if (currentCharacterIndex < 0 || currentCharacterIndex > characterList.size - 1)
            {
                currentCharacterIndex = characterList.size - 1;
            }

            currentCharacter = characterList[currentCharacterIndex];
            Refresh();
        }
    }

    public void Refresh()
    {
        itemPool.Setup(prefab);
        itemPool.ResetPool();

        characterList = GameWorld.GameState.GetFullListOfCharacters();

        // In the scene named Office the client always replaces the character being browsed.
        // Elsewhere the current choice is kept, and only a null one falls back to the client, then
        // to the first listed character.
        if ((GameWorld.GameState.client != null)
            && SceneManager.GetActiveScene().name.StringCompare("Office"))
        {
            currentCharacter = GameWorld.GameState.client;
        }
        else if (currentCharacter == null)
        {
            if (GameWorld.GameState.client != null)
            {
                currentCharacter = GameWorld.GameState.client;
            }
            else if (characterList.size > 0)
            {
                currentCharacter = characterList[0];
            }
        }

        if (currentCharacter != null)
        {
            // If the character isn't in the list, the previous index is kept.
            for (int i = 0; i < characterList.size; ++i)
            {
                if (characterList[i] == currentCharacter)
                {
                    currentCharacterIndex = i;
                    break;
                }
            }
            
            nameText.text = currentCharacter.GetDisplayName();

            UpdateOpinionList();
        }
        else
        {
            nameText.text = "NO CHARACTERS";
            currentCharacterIndex = 0;
        }
    }

    private void UpdateOpinionList()
    {
        // Opinions from solved problems are added only when not already present, so one shared
        // with an open problem appears once.
        BetterList<CharacterOpinion> opinions = new BetterList<CharacterOpinion>();

        opinions.AddRange(currentCharacter.Relationships.personalOpinions.opinionList);
        opinions.AddRange(currentCharacter.Relationships.PartnerRelationship.opinions.opinionList);

        for (int i = 0; i < currentCharacter.Relationships.problems.problemList.size; ++i)
        {
            opinions.Add(currentCharacter.Relationships.problems.problemList[i].problemOpinion);
        }

        for (int i = 0; i < currentCharacter.Relationships.problems.solvedProblemsList.size; ++i)
        {
            if (!opinions.Contains(currentCharacter.Relationships.problems.solvedProblemsList[i].problemOpinion))
            {
                opinions.Add(currentCharacter.Relationships.problems.solvedProblemsList[i].problemOpinion);
            }
        }

        // Sorted ascending by value, so the most negative opinions come first; the scroll position
        // is then reset to the top to show them.
        opinions.Sort((a, b) => a.value.CompareTo(b.value));

        for (int i = 0; i < opinions.size; ++i)
        {
            OpinionViewerDebugItem item = itemPool.GetItemFromPool();
            item.gameObject.SetParent(scrollRect.content.gameObject, false);
            SceneToolbox.SetActive(item.gameObject, true);

            item.Populate(currentCharacter, opinions[i]);
        }

        scrollRect.verticalNormalizedPosition = 1;
    }
}
