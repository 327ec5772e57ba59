/*
 * Shows a character's love score as a scrollbar position plus a mood icon, over a strip of five
 * segments sized from the mood thresholds. Awake lays out the segments once. InitWithCharacter
 * stores the character and snaps the bar to its score, and OnEnable snaps it again on later
 * activations. UpdateValue clamps and normalises a score, tweens or sets the bar, then picks the
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class UIMoodBar : MonoBehaviour
{
    private Character character;
    private Scrollbar scrollbar;

    [SerializeField] private UIImage moodIconImage;
    [SerializeField] private RectTransform moodCategoryBarContainer;
    [SerializeField] private Image[] moodCategoryBars = new Image[5];

    /// <summary>
    /// Upper score bound of each segment, lowest first; segment i spans from threshold i-1 (or the
    /// strip's left edge when i is 0) to threshold i.
    /// </summary>
    private int[] moodLevelThresholds = new int[5];

    private void Awake()
    {
        if (scrollbar == null)
        {
            scrollbar = GetComponent<Scrollbar>();
        }

        float totalWidth = moodCategoryBarContainer.rect.width;
        float xPosition = 0.0f;

        moodLevelThresholds[0] = Thresholds.BadLoveScore();
        moodLevelThresholds[1] = Thresholds.NormalLoveScore();
        moodLevelThresholds[2] = Thresholds.GoodLoveScore();
        moodLevelThresholds[3] = Thresholds.VeryGoodLoveScore();
        moodLevelThresholds[4] = Thresholds.PerfectLoveScore();

        for (int i = 0; i < 5; ++i)
        {
            float startValue = 0.0f;
            if (i > 0)
            {
                startValue = Thresholds.NormalizeLoveScore(moodLevelThresholds[i - 1]);
            }

            float endValue = Thresholds.NormalizeLoveScore(moodLevelThresholds[i]);
            float width = (endValue - startValue) * totalWidth;

            // The extra half unit makes each segment overlap the next slightly, because xPosition
            // advances by the unpadded width.
            moodCategoryBars[i].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 0.5f);
            moodCategoryBars[i].rectTransform.localPosition = new Vector3(xPosition, 0.0f, 0.0f);

            xPosition += width;
        }
    }

    public void InitWithCharacter(Character character)
    {
        this.character = character;
        UpdateValue(this.character.Relationships.loveScore, true);
    }

    void OnEnable()
    {
        // Character stays null until InitWithCharacter runs, so the first enable does nothing
        // here.
        if (character != null)
        {
            UpdateValue(character.Relationships.loveScore, true);
        }
    }

    public void UpdateValue(int value, bool instant = false)
    {
        // Awake does not run while the object is inactive, so the scrollbar may still be unset
        // when this is called.
        if (scrollbar == null)
        {
            scrollbar = GetComponent<Scrollbar>();
        }

        value = Mathf.Clamp(value, Thresholds.VeryBadLoveScore(), Thresholds.PerfectLoveScore());
        // The float cast avoids integer division; for example, with a floor of -100 and a range of
        // 200, a score of 50 gives 150 / 200 = 0.75.
        float normalizedValue = (float)(value - Thresholds.VeryBadLoveScore()) / Thresholds.LoveScoreRange();

        // Cancelling in both branches stops an earlier tween from overwriting this value later.
        LeanTween.cancel(scrollbar.gameObject);
        if (!instant)
        {
            LeanTween.value(scrollbar.gameObject, scrollbar.value, normalizedValue, 0.5f)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float val) =>
            {
                scrollbar.value = val;
            });
        }
        else
        {
            scrollbar.value = normalizedValue;
        }

        UpdateMoodIcon(value);
    }

    public Vector3 GetIndicatorPosition()
    {
        return moodIconImage.transform.position;
    }

    private void UpdateMoodIcon(float value)
    {
        // Bands are checked highest first, so a score maps to the highest band it reaches.
        if (value >= Thresholds.VeryGoodLoveScore())
        {
            moodIconImage.ChangeSprite("happy_2");
        }
        else if (value >= Thresholds.GoodLoveScore())
        {
            moodIconImage.ChangeSprite("happy_1");
        }
        else if (value >= Thresholds.NormalLoveScore())
        {
            moodIconImage.ChangeSprite("neutral");
        }
        else if (value >= Thresholds.BadLoveScore())
        {
            moodIconImage.ChangeSprite("angry_1");
        }
        else
        {
            moodIconImage.ChangeSprite("angry_2");
        }
    }
}
