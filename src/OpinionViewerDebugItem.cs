/*
 * Fills one debug row for an opinion held by a character: the score with its worst value, the
 * character it is about, a problem status with a colour, and a title. The status is chosen in
 * priority order: a solved problem first, then an existing problem by its status, then the value
 * against a problem threshold, then the sign of the value.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OpinionViewerDebugItem : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI aboutText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI statusText;

    public Color regularColor;
    public Color negativeColor;
    public Color potentialProblemColor;
    public Color undiscoveredProblemColor;
    public Color discoveredProblemColor;

    public void Populate(Character owningCharacter, CharacterOpinion opinion)
    {
        scoreText.text = string.Format("{0:0.0}", opinion.value);

        // The worst value is appended only when it is lower than the current one; for example,
        // value 2.5 with worst -1.0 shows as "2.5 (-1.0)".
        if (opinion.worstValue < opinion.value)
        {
            scoreText.text += string.Format(" ({0:0.0})", opinion.worstValue);
        }

        Character aboutCharacter = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);

        // An opinion whose target is its own owner is labelled Personal.
        if (aboutCharacter == owningCharacter)
        {
            aboutText.text = "Personal";
        }
        else
        {
            aboutText.text = aboutCharacter.GetDisplayName();
        }

        // The threshold depends on the owner's occupation success level, and chores opinions add
        // an extra amount on top.
        float problemThreshold = Thresholds.ProblemThresholdForAffluence(owningCharacter.Occupation.successLevel);

        if(opinion.opinionType == OpinionType.Chores)
        {
            problemThreshold += Thresholds.ChoresProblem();
        }

        if (owningCharacter.Relationships.problems.HasProblemAlreadyBeenSolved(opinion))
        {
            statusText.text = "Solved Problem";
            statusText.color = Color.magenta;
        }
        else
        {
            CharacterProblem problem = owningCharacter.Relationships.problems.GetProblemForOpinion(opinion);

            if (problem != null)
            {
                if (problem.problemStatus == ProblemStatus.Undiscovered)
                {
                    statusText.text = "Undiscovered Problem";
                    statusText.color = undiscoveredProblemColor;
                }
                else if(problem.problemStatus == ProblemStatus.Disappeared)
                {
                    statusText.text = "Disappeared Problem";
                    statusText.color = undiscoveredProblemColor;
                }
                else
                {
                    statusText.text = "Discovered Problem";
                    statusText.color = discoveredProblemColor;
                }
            }
            else if (opinion.value <= problemThreshold)
            {
                statusText.text = "Potential Problem";
                statusText.color = potentialProblemColor;
            }
            else if (opinion.value < 0)
            {
                statusText.text = "Negative Opinion";
                statusText.color = negativeColor;
            }
            else if (opinion.value == 0)
            {
                statusText.text = "Neutral Opinion";
                statusText.color = regularColor;
            }
            else
            {
                statusText.text = "Positive Opinion";
                statusText.color = regularColor;
            }
        }

        if (opinion.opinionType == OpinionType.EyeColour)
        {
            titleText.text = "eye colour";
        }
        else if (opinion.opinionType == OpinionType.GoodHabit)
        {
            titleText.text = "good habit";
        }
        else
        {
            // Other types get their text from the problem helper, which is told whether the target
            // character's genderNumber is 0.
            titleText.text = ProblemHelper.GetProblemDisplayText(opinion, aboutCharacter.genderNumber == 0);
        }
    }
}
