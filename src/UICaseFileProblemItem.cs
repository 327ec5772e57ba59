/*
 * Draws one row of the case-file problem list in one of three forms: a summary of undiscovered
 * problems, an open discovered problem, or a solved one. The list builder calls
 * PopulateUndiscovered or PopulateDiscovered on each row. Each call switches which child panels
 * are visible, picks the status pip sprite and restarts a looping glow on it. PopulateDiscovered
 * also keeps the problem so PulseTick can later be aimed at the right row. The solved panel,
 * solved title, solved text and crosses are null-checked, so one component serves several row
 * layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICaseFileProblemItem : MonoBehaviour
{
    public RectTransform undiscoveredRT;
    public RectTransform regularRT;
    public RectTransform solvedRT;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI dateTimeText;
    public TextMeshProUGUI severityText;
    public TextMeshProUGUI solvedTitleText;
    public Image iconImage;
    public Image tickImage;
    public UIProblemIndicator problemIndicator;
    public UIChoiceButton choiceButton;
    public Button button;
    public GameObject crossesParent;
    public Image[] crosses;
    /// <summary>
    /// Set by PopulateDiscovered and compared by reference when the list looks for the row to
    /// pulse.
    /// </summary>
    public CharacterProblem problem;
    public TextMeshProUGUI solvedText;
    public UIImage problemPip;
    public UIImage problemPipGlow;

    public void PopulateUndiscovered(string problemTitle, Sprite problemImage)
    {
        titleText.text = problemTitle;
        iconImage.sprite = problemImage;
        if (solvedTitleText != null)
        {
            SceneToolbox.SetActive(solvedTitleText.gameObject, false);
            solvedTitleText.text = problemTitle;
        }
        SceneToolbox.SetActive(titleText.gameObject, true);
        SceneToolbox.SetActive(undiscoveredRT.gameObject, true);
        SceneToolbox.SetActive(regularRT.gameObject, false);
        SceneToolbox.SetActive(dateTimeText.gameObject, false);
        SceneToolbox.SetActive(tickImage.gameObject, false);
        // Cancelling first stops glow tweens from piling up when the same row is populated again.
        LeanTween.cancel(problemPipGlow.gameObject);
        problemPip.ChangeSprite("problem_pip");
        problemPipGlow.ChangeSprite("problem_pip_glow");
        problemPipGlow.color = new Color(1f, 1f, 1f, 0f);
        // The glow alpha runs from 0 to 1 over 0.6 s and back, looping until the next populate
        // cancels it.
        LeanTween.alpha(problemPipGlow.rectTransform, 1f, 0.6f).setLoopPingPong().setEase(LeanTweenType.easeOutCubic);
        if (solvedRT != null)
        {
            SceneToolbox.SetActive(solvedRT.gameObject, false);
        }

        if (crossesParent != null)
        {
            SceneToolbox.SetActive(crossesParent, true);
            // The three crosses stand for mistakes made in the problem game. Crosses below the
            // mistake count are opaque and the rest half-transparent, so 2 mistakes light crosses
            // 0 and 1 and dim cross 2. The crosses array needs at least three entries.
            for (int i = 0; i < 3; i++)
            {
                if (i >= GameWorld.GameState.client.State.mistakesMadeInProblemGame)
                {
                    crosses[i].color = new Color(1f, 1f, 1f, 0.5f);
                }
                else
                {
                    crosses[i].color = new Color(1f, 1f, 1f, 1f);
                }
            }
            // At three or more mistakes the row stops responding to clicks.
            if (GameWorld.GameState.client.State.mistakesMadeInProblemGame < 3)
            {
                choiceButton.SetButtonEnabled(true);
                button.interactable = true;
            }
            else
            {
                choiceButton.SetButtonEnabled(false);
                button.interactable = false;
            }
        }
        // Checked outside the crosses block, so the message appears even on a layout without
        // crosses.
        if (GameWorld.GameState.client.State.mistakesMadeInProblemGame >= 3)
        {
            SceneToolbox.SetActive(dateTimeText.gameObject, true);
            string dateTimeStr = GameText.Hardcoded("Won't discuss unknown problems again today");
            dateTimeText.text = dateTimeStr;
        }
    }

    public void PopulateDiscovered(string problemTitle, string dateTimeStr, Sprite problemImage, CharacterProblem problem, int itemIndex, bool solved)
    {
        titleText.text = problemTitle;
        // Rebuilds the text mesh now, not at the next canvas update, so its geometry matches the
        // new title at once.
        titleText.ForceMeshUpdate(true);
        iconImage.sprite = problemImage;
        dateTimeText.text = dateTimeStr;
        if (solvedTitleText != null)
        {
            solvedTitleText.text = problemTitle;
            solvedTitleText.ForceMeshUpdate(true);
            SceneToolbox.SetActive(solvedTitleText.gameObject, problem.problemStatus == ProblemStatus.Solved);
        }

        // Pip sprites are "problem_pip_green" when solved, plain "problem_pip" when not yet
        // advised on, and "problem_pip_orange" once advised; the glow sprite takes the same
        // suffix.
        string pipSuffix = "problem_pip";
        if (solved) pipSuffix = "_green";
        else if (!problem.HasBeenAdvisedOn()) pipSuffix = "";
        else pipSuffix = "_orange";

        problemPip.ChangeSprite("problem_pip" + pipSuffix);
        problemPipGlow.ChangeSprite("problem_pip_glow" + pipSuffix);

        LeanTween.cancel(problemPipGlow.gameObject);
        // Open rows pulse with a start staggered by 0.15 s per list position (index 4 waits 0.6
        // s), so the pips ripple down the list. Solved rows keep the glow invisible.
        if (!solved)
        {
            problemPipGlow.color = new Color(1f, 1f, 1f, 0f);
            LeanTween.alpha(problemPipGlow.rectTransform, 1f, 0.6f).setLoopPingPong().setEase(LeanTweenType.easeOutCubic).setDelay(itemIndex * 0.15f);
        }
        else
        {
            problemPipGlow.color = new Color(1f, 1f, 1f, 0f);
        }
        SceneToolbox.SetActive(undiscoveredRT.gameObject, false);
        // Panel visibility follows the problem's own status, while the pip colour follows the
        // solved argument.
        SceneToolbox.SetActive(regularRT.gameObject, !(problem.problemStatus == ProblemStatus.Solved));
        SceneToolbox.SetActive(dateTimeText.gameObject, true);
        SceneToolbox.SetActive(titleText.gameObject, !(problem.problemStatus == ProblemStatus.Solved));
        if (solvedRT != null)
        {
            SceneToolbox.SetActive(solvedRT.gameObject, (problem.problemStatus == ProblemStatus.Solved));
        }

        if (solvedText != null)
        {
            // A solution counts as temporary when the opinion can come back as a problem.
            if (problem.problemOpinion.CanReoccurAsProblem())
            {
                solvedText.text = "Temporarily Solved";
            }
            else
            {
                solvedText.text = "Permanently Solved";
            }
        }
        // The tick marks a problem that has been advised on.
        SceneToolbox.SetActive(tickImage.gameObject, problem.HasBeenAdvisedOn());
        problemIndicator.Populate(problem);

        // Undoes a disabled state left by an earlier PopulateUndiscovered on this row, then hides
        // the crosses, which only belong to the undiscovered summary.
        if (crossesParent != null)
        {
            choiceButton.SetButtonEnabled(true);
            button.interactable = true;
        }
        if (crossesParent != null)
        {
            SceneToolbox.SetActive(crossesParent, false);
        }
        this.problem = problem;
    }

    public void PulseTick()
    {
        // Collapses the tick to nothing, then after 0.3 s grows it back to full size with an
        // overshooting ease.
        tickImage.transform.localScale = new Vector3(0f, 0f, 1f);
        LeanTween.scale(tickImage.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutBack).setDelay(0.3f);
    }
}
