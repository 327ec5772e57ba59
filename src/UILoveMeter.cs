/*
 * Draws a character's love score as a bar of five segments sized from the love thresholds. A
 * darkener covers the part above the current score, sparkle particles show at VeryGood or above,
 * and up to 12 pips show relationship problems. Init must run first: it stores the character,
 * builds the pip pool once, lays out the segments, and sets the level text and icon. It then calls
 * UpdateValue when the character or score changed. UpdateValue resizes the darkener, refreshes the
 * pips and toggles the effects. lastValue keeps the previous score so crossing into VeryGood fires
 * the explosion effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILoveMeter : MonoBehaviour
{
    [SerializeField]
    private RectTransform moodCategoryBarContainer;
    [SerializeField]
    private Image[] moodCategoryBars = new Image[5];
    [SerializeField]
    private Image moodBarDarkener;
    /// <summary>
    /// Filled in Init in ascending order from Bad to Perfect; GetIndicatorPosition depends on that
    /// order.
    /// </summary>
    private int[] moodLevelThresholds = new int[5];

    [SerializeField]
    private GameObject problemIndicator;
    [SerializeField]
    private GameObject problemIndicatorContainer;
    /// <summary>
    /// Pip pool, built once on the first Init and reused afterwards.
    /// </summary>
    private BetterList<GameObject> problemIndicators = new BetterList<GameObject>();

    [SerializeField]
    private UIImage loveScoreIcon;
    [SerializeField]
    private TextMeshProUGUI relationshipLevelText;
    public ParticleSystem sparklePFX;
    public ParticleSystem sparkleExplostionPFX;

    private Character character;
    private float lastValue;
	/// <summary>
	/// Sorted copy of the problems; its index matches the pip index, which GetProblemPip relies on.
	/// </summary>
	private BetterList<CharacterProblem> problemList = new BetterList<CharacterProblem>();

    public void Init(Character character)
    {
        Character previousCharacter = this.character;
        this.character = character;

        Rect moodContainerRect = moodCategoryBarContainer.rect;
        float moodContainerWidth = moodContainerRect.width;

        // Pips are created only on the first Init, and the template object is hidden afterwards so
        // only the clones show.
        if(problemIndicators.size == 0)
        {
            for(int i = 0; i < 12; ++i)
            {
                GameObject problemPipGO = Object.Instantiate(problemIndicator, problemIndicatorContainer.transform, false);
                problemIndicators.Add(problemPipGO);
            }

            SceneToolbox.SetActive(problemIndicator, false);
        }

        // Uses lastValue, the score from the previous update, so the sparkle matches what was
        // already shown.
        if((int) (CharacterRelationships.GetLoveScoreLevel((int)lastValue)) >= (int) CharacterLoveLevel.VeryGood)
        {
            SceneToolbox.SetActive(sparklePFX.gameObject, true);
            sparklePFX.Emit(7);
        }
        else
        {
            SceneToolbox.SetActive(sparklePFX.gameObject, false);
        }

        // Shown one-based: level 0 displays as 1.
        relationshipLevelText.text = "" + (character.Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID).level + 1);

        // Each glow starts fully transparent and fades in a ping-pong loop, started 0.15 seconds
        // after the previous one; the fifth pip, i = 4, starts at 0.6 seconds.
        Color pipColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        for(int i = 0; i < problemIndicators.size; ++i)
        {
            UIImage image = problemIndicators[i].transform.GetChild(0).GetChild(0).gameObject.GetComponent<UIImage>();
            LeanTween.cancel(image.gameObject);
            image.color = pipColor;
            LeanTween.alpha(image.rectTransform, 1.0f, 0.6f).setLoopPingPong().setEase(LeanTweenType.easeOutCubic).setDelay(i * 0.15f);
        }

        float xPos = 0;
        moodLevelThresholds[0] = Thresholds.BadLoveScore();
        moodLevelThresholds[1] = Thresholds.NormalLoveScore();
        moodLevelThresholds[2] = Thresholds.GoodLoveScore();
        moodLevelThresholds[3] = Thresholds.VeryGoodLoveScore();
        moodLevelThresholds[4] = Thresholds.PerfectLoveScore();

        // Segment widths come from differences of normalized thresholds. With width 300 and
        // normalized thresholds 0.2 and 0.5, segment 0 is 60 wide at x 0 and segment 1 is 90 wide
        // at x 60.
        for(int i = 0; i < 5; i++)
        {
            float lastThreshold = 0.0f;
            if(i > 0)
                lastThreshold = Thresholds.NormalizeLoveScore(moodLevelThresholds[i - 1]);

            float thisThreshold = Thresholds.NormalizeLoveScore(moodLevelThresholds[i]);
            float size = (thisThreshold-lastThreshold) * moodContainerWidth;

            // Each bar is drawn half a unit wider than its share, so neighbouring bars overlap
            // slightly.
            moodCategoryBars[i].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size + 0.5f);
            moodCategoryBars[i].transform.localPosition = new Vector3(xPos, 0.0f);

            xPos += size;
        }

        int relationshipType = character.Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID).level;
        string loveScoreIconSpriteName = "relationship_partner";
        // Levels 0 to 3 pick their own icon; any other level keeps the partner icon.
        switch(relationshipType)
        {
            case 0: loveScoreIconSpriteName = "relationship_partner"; break;
            case 1: loveScoreIconSpriteName = "relationship_engaged"; break;
            case 2: loveScoreIconSpriteName = "relationship_married"; break;
            case 3: loveScoreIconSpriteName = "relationship_best_friend"; break;
        }

        loveScoreIcon.ChangeSprite(loveScoreIconSpriteName);

        // Skips the update when the same character's score is unchanged since the last call.
        if(character != previousCharacter || character.Relationships.loveScore != lastValue)
        {
            UpdateValue(character, character.Relationships.loveScore);
            lastValue = character.Relationships.loveScore;
        }
    }

    public void UpdateValue(Character character, float newLoveScore)
    {
        // A normalized score of 0.75 gives a darkener 25% of the bar width.
        float coveredFraction = 1 - Thresholds.NormalizeLoveScore(newLoveScore);
        moodBarDarkener.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, moodCategoryBarContainer.rect.width * coveredFraction);

        UpdateProblems();
        if((int)(CharacterRelationships.GetLoveScoreLevel((int)newLoveScore)) >= (int) CharacterLoveLevel.VeryGood)
        {
            SceneToolbox.SetActive(sparklePFX.gameObject, true);
            sparklePFX.Play();

            // The explosion plays only when the previous score was below VeryGood, so it marks
            // crossing upward, not staying above.
            if((int)(CharacterRelationships.GetLoveScoreLevel((int)lastValue)) < (int) CharacterLoveLevel.VeryGood)
            {
                SceneToolbox.SetActive(sparkleExplostionPFX.gameObject, true);
                sparkleExplostionPFX.Play();
            }
        }
        else
        {
            sparklePFX.Stop();
        }

        // Pips show only when there is a partner relationship below level 3. The first N pips are
        // shown for N active problems, limited to the size of the pool.
        if(character.Relationships.PartnerRelationship != null && character.Relationships.PartnerRelationship.level < 3)
        {
            int numberOfProblems = character.Relationships.problems.GetNumberOfActiveProblems();
            for(int i = 0; i < problemIndicators.size; ++i)
            {
                SceneToolbox.SetActive(problemIndicators[i], i < numberOfProblems);
            }
        }
        else
        {
            for(int i = 0; i < problemIndicators.size; ++i)
            {
                SceneToolbox.SetActive(problemIndicators[i], false);
            }
        }

        // Stored for the next call's crossing test.
        lastValue = newLoveScore;
    }

    private void UpdateProblems()
    {
        problemList.Clear();
        problemList.AddRange(character.Relationships.problems.problemList);
        // This sort fixes which pip stands for which problem.
        problemList.Sort(CharacterProblem.CompareUndiscoveredAndSeverity);

        for(int i = 0; i < problemList.size; ++i)
        {
            UpdateProblemPip(problemIndicators[i], problemList[i]);
        }
    }

    public void UpdateProblemPip(GameObject problemPipGO, CharacterProblem problem)
    {
        // Problems already advised on use the orange variants, such as problem_pip_orange and
        // problem_pip_glow_orange.
        string spriteString = string.Empty;
        if(problem.HasBeenAdvisedOn() == false)
        {
            spriteString = string.Empty;
        }
        else
        {
            spriteString = "_orange";
        }

        problemPipGO.transform.localScale = Vector3.one;
        problemPipGO.transform.GetChild(0).GetComponent<UIImage>().ChangeSprite("problem_pip" + spriteString);
        problemPipGO.transform.GetChild(0).transform.GetChild(0).GetComponent<UIImage>().ChangeSprite("problem_pip_glow" + spriteString);
    }

    /// <summary>
    /// Scans thresholds from highest down and keeps the lowest index whose threshold is still above
    /// the score. With thresholds 10, 20, 30, 40, 50 and score 25 it stops at 20 and returns bar 2;
    /// a score of 50 or more returns bar 4.
    /// </summary>
    public Vector3 GetIndicatorPosition()
    {
        int loveScore = character.Relationships.loveScore;
        int index = moodLevelThresholds.Length - 1;
        for(int i = moodLevelThresholds.Length - 1; i >= 0; --i)
        {
            if(loveScore >= moodLevelThresholds[i]) break;
            index = i;
        }

        return moodCategoryBars[index].transform.position;
    }

    public Vector3 GetProblemPipPosition(int problemIndex)
    {
        // An index outside the pool falls back to the meter's own position.
        if(problemIndex >= 0 && problemIndex < problemIndicators.Count)
        {
            return problemIndicators[problemIndex].transform.position;
        }
        return this.transform.position;
    }

    public GameObject GetProblemPip(CharacterProblem problem)
    {
        // Null when the problem was not in the list at the last UpdateValue.
        int index = problemList.IndexOf(problem);
        if(index > -1)
        {
            return problemIndicators[index];
        }
        return null;
    }

    public void ShowProblemPips(bool show)
    {
        SceneToolbox.SetActive(problemIndicatorContainer, show);
    }
}
