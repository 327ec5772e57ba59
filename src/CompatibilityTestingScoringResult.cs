/*
 * One summary row per category level. It shows each side's percentage and the combined grade,
 * coloured by whether the level is below, above or at zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompatibilityTestingScoringResult : MonoBehaviour
{
    public TextMeshProUGUI clientFinalScoreText;
    public TextMeshProUGUI candidateFinalScoreText;

    public TextMeshProUGUI gradeText;

    public void Populate(CharacterCompatibility compatibility, CharacterCompatibility.CompatibilityResultsSet clientResults, CharacterCompatibility.CompatibilityResultsSet candidateResults)
    {
        // "F0" rounds to whole numbers, e.g. 66.6 becomes "67%".
        clientFinalScoreText.text = clientResults.GetPercentage().ToString("F0") + "%";
        candidateFinalScoreText.text = candidateResults.GetPercentage().ToString("F0") + "%";
        float averageCompatibility = compatibility.GetAverageCompatibilityPercent(clientResults, candidateResults);
        int compatibilityLevel = compatibility.GetCompatibilityLevel(clientResults, candidateResults);
        // Pairs the grade for the level with the rounded average percentage, e.g. an average of
        // 72.4 shows as the grade followed by "(72%)".
        gradeText.text = string.Format("{0} ({1:F0}%)", compatibility.GetGradeFromLevel(compatibilityLevel), averageCompatibility);

        // Coloring.
        if (compatibilityLevel < 0)
        {
            gradeText.color = Color.red;
        }
        else if (compatibilityLevel > 0)
        {
            gradeText.color = Color.green;
        }
        else
        {
            gradeText.color = Color.yellow;
        }
    }
}
