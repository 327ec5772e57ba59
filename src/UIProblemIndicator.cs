/*
 * Fills a problem panel with severity icons and a pin placed along a bar by the opinion's
 * magnitude. An arrow appears when the opinion has moved since the last status change, and it is
 * positioned over the last angry icon on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProblemIndicator : MonoBehaviour
{
    public UIImage[] icons;
    public Image barImage;
    public Image pinImage;
    public UIImage problemSizeChangedArrowImage;
    public RectTransform arrowRoot;

    public void Populate(CharacterProblem problem)
    {
        int severity = problem.GetProblemSeverityRating();
        // Index of the last angry icon; it stays 0 when severity is 0 or less.
        int lastBadIcon = 0;
        for(int i = 0; i < icons.Length; ++i)
        {
            if(i < severity)
            {
                icons[i].ChangeSprite("angry_2");
                icons[i].color = Color.white;
                lastBadIcon = i;
            }
            else
            {
                icons[i].ChangeSprite("neutral");
                icons[i].color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            }
        }

        float normalizedOpinion = Mathf.Abs(problem.problemOpinion.value) / 100.0f;
        // The sign is dropped; for example, an opinion of -40 gives 0.4, placing the pin 40% along
        // the bar from its left edge.
        float pinOffset = barImage.rectTransform.rect.xMin + barImage.rectTransform.rect.width * normalizedOpinion;
        pinImage.rectTransform.anchoredPosition = new Vector2(pinOffset, pinImage.rectTransform.anchoredPosition.y);

        if (problem.problemOpinion.value != problem.opinionValueAtLastStatusChange)
        {
            SceneToolbox.SetActive(problemSizeChangedArrowImage.gameObject, true);

            // An opinion lower than at the last status change counts as the problem growing.
            bool isIncreasing = (problem.problemOpinion.value < problem.opinionValueAtLastStatusChange);

            var upDownAnimation = problemSizeChangedArrowImage.GetComponent<Animation>();
            if (isIncreasing)
            {
                problemSizeChangedArrowImage.ChangeSprite("arrow_down_chart");
                // A growing problem moves the arrow one icon past the last angry one; the clamp
                // later keeps this index inside the array.
                lastBadIcon += 1;
                upDownAnimation.Play("ProblemLevelUp");
                upDownAnimation.clip = upDownAnimation.GetClip("ProblemLevelUp");
                problemSizeChangedArrowImage.transform.localScale = Vector3.one;
            }
            else
            {
                problemSizeChangedArrowImage.ChangeSprite("arrow_up_chart");
                upDownAnimation.Play("ProblemLevelDown");
                upDownAnimation.clip = upDownAnimation.GetClip("ProblemLevelDown");
                // Flips the sprite vertically for the shrinking case.
                problemSizeChangedArrowImage.transform.localScale = new Vector3(1.0f, -1.0f, 1.0f);
            }
        }
        else
        {
            SceneToolbox.SetActive(problemSizeChangedArrowImage.gameObject, false);
        }

        CoroutineUtils.OnNextFrameCoroutine(() =>
        {
            lastBadIcon = Mathf.Clamp(lastBadIcon, 0, icons.Length - 1);
            this.arrowRoot.localPosition = icons[lastBadIcon].transform.localPosition;
        });

    }
}
