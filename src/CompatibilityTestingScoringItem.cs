/*
 * One row of the per-category score list, showing a category name with the client's and the
 * candidate's score for it.
 */
using TMPro;
using UnityEngine;

public class CompatibilityTestingScoringItem : MonoBehaviour
{
    public TextMeshProUGUI clientScoreText;
    public TextMeshProUGUI candidateScoreText;
    public TextMeshProUGUI titleText;

    /// <summary>
    /// Checks the result sets before their score maps, so the map access never runs on a null set;
    /// either failure shows "error" with n/a scores.
    /// </summary>
    public void Populate(CharacterCompatibility.CompatibilityResultsSet clientResults, CharacterCompatibility.CompatibilityResultsSet candidateResults, string category)
    {
        if (clientResults == null || candidateResults == null)
        {
            ShowErrorMessage();
        }
        else if (clientResults.scoreMap == null || candidateResults.scoreMap == null)
        {
            ShowErrorMessage();
        }
        else
        {
            titleText.text = category;
            clientScoreText.text = GetScoreStringFromResults(clientResults, category);
            candidateScoreText.text = GetScoreStringFromResults(candidateResults, category);
        }
    }

    /// <summary>
    /// A category missing from the map shows "n/a" instead of failing, but this method does not
    /// check results or its map for null itself.
    /// </summary>
    public string GetScoreStringFromResults(CharacterCompatibility.CompatibilityResultsSet results, string category)
    {
        if (results.scoreMap.ContainsKey(category))
        {
            return results.scoreMap[category].ToString();
        }
        else
        {
            return "n/a";
        }
    }

    private void ShowErrorMessage()
    {
        titleText.text = "error";
        clientScoreText.text = "n/a";
        candidateScoreText.text = "n/a";
    }
}
