/*
 * Shows one row of the weekly results board. The row has a number or problem count, a title, and
 * one badge for each nonzero coin, rep or XP change. The number backing is tinted by the sign of
 * those changes. Colours and badge prefabs come from resultsBoard, which must be assigned before
 * Populate runs. After populating, ShowPicture can swap the number backing for a picture. SlideIn
 * and BlinkIn play an entrance and keep the animating flag set until their tween chain ends, so
 * callers can poll IsAnimating to sequence rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIWeeklyResultsBoardItem : MonoBehaviour 
{
    public TextMeshProUGUI numberText;
    public TextMeshProUGUI mainText;
    public RectTransform mainRT;
    public RectTransform infoRT;
    public Image overlayImage;
    public Image numberBackingImage;
    public Image pictureBackingImage;
    public Image pictureImage;
    public TextMeshProUGUI problemText;
    public GameObject problemTextParent;
    
    private RectTransform coinsInfoRT;
    private RectTransform repInfoRT;
    private RectTransform xpInfoRT;
    /// <summary>
    /// White at zero alpha; BlinkIn resets the overlay to this so its fade always starts from
    /// invisible.
    /// </summary>
    private Color transparentColor = new Color(1f, 1f, 1f, 0f);

    [NonSerialized] public UIWeeklyResultsBoard resultsBoard;
    [NonSerialized] public bool isSubItem;
    public string key = string.Empty;
    public int coins;
    public int rep;
    public int xp;
    public int numberOfProblems;

    private bool animating;
    public bool IsAnimating { get { return animating; }}

    public void Populate(string key, int number, string title, int coins, int rep, int xp, int problems)
    {
        this.key = key;
        this.coins = coins;
        this.rep = rep;
        this.xp = xp;
        this.numberOfProblems = problems;

        if (numberText != null)
        {
            // A number of zero or below shows a dash, so a row can be left unnumbered.
            if (number > 0)
            {
                numberText.text = number.ToString();
            }
            else
            {
                numberText.text = "-";
            }
        }
        
        mainText.text = title;

        // Only nonzero values get a badge; coins keep the prefab's colours, while rep and XP
        // badges are tinted by sign.
        if (coins != 0)
            AddInfoItem(resultsBoard.coinsInfoPrefab, coins, false);
        if (rep != 0)
            AddInfoItem(resultsBoard.repInfoPrefab, rep, true);
        if (xp != 0)
            AddInfoItem(resultsBoard.xpInfoPrefab, xp, true);
        
        // A problem count above one overwrites whatever number was written into numberText
        // earlier.
        if (numberOfProblems > 1)
        {
            numberText.text = numberOfProblems.ToString();
            SceneToolbox.SetActive(problemTextParent, true);
        }

        if (numberBackingImage != null)
        {
            // Positive wins when values are mixed: coins 10 and rep -5 tint the backing positive,
            // and all zeros give neutral.
            bool hasPositive = coins > 0 || rep > 0 || xp > 0;
            bool hasNegative = coins < 0 || rep < 0 || xp < 0;
        
            if (hasPositive)
                numberBackingImage.color = resultsBoard.positiveColor;
            else if (hasNegative)
                numberBackingImage.color = resultsBoard.negativeColor;
            else
                numberBackingImage.color = resultsBoard.neutralColor;
            SceneToolbox.SetActive(numberBackingImage.gameObject, true);
        }

        if (pictureBackingImage != null)
        {
            // The picture stays hidden until ShowPicture, which does nothing unless both picture
            // images are assigned.
            SceneToolbox.SetActive(pictureBackingImage.gameObject, false);
        }
    }

    public void ShowPicture(Sprite sprite, Color backingColor)
    {
        if (pictureBackingImage != null && pictureImage != null)
        {
            if (numberBackingImage != null)
            {
                SceneToolbox.SetActive(numberBackingImage.gameObject, false);
            }

            SceneToolbox.SetActive(pictureBackingImage.gameObject, true);
            pictureBackingImage.color = backingColor;
            pictureImage.sprite = sprite;
        }
    }

    public void SlideIn(Vector3 startPosition, Vector3 targetPosition)
    {
        RectTransform srt = gameObject.GetComponent<RectTransform>();

        // Tweens a Vector3 over 0.3 s and writes it to anchoredPosition on each update, so both
        // positions are in anchored UI space.
        LTDescr tween = LeanTween.value(gameObject, startPosition, targetPosition, 0.3f);
        tween.setEase(LeanTweenType.easeOutCubic);
        tween.setOnUpdate((Vector3 value) =>
        {
            srt.anchoredPosition = value;
        });
        tween.setOnComplete(FinishSlideIn);

        animating = true;
    }

    private void FinishSlideIn()
    {
        animating = false;

    }

    public void BlinkIn()
    {
        // The main content is hidden while the overlay fades in from transparent over 0.15 s.
        SceneToolbox.SetActive(mainRT.gameObject, false);
        SceneToolbox.SetActive(overlayImage.gameObject, true);
        overlayImage.color = transparentColor;

        LTDescr tween = LeanTween.alpha(overlayImage.rectTransform, 1f, 0.15f);
        tween.setOnComplete(BlinkInHalfway);

        animating = true;
    }

    private void BlinkInHalfway()
    {
        // The main content is revealed while the overlay is fully opaque, which hides the swap.
        // The overlay then fades out over another 0.15 s, for 0.3 s in all.
        SceneToolbox.SetActive(mainRT.gameObject, true);

        LTDescr tween = LeanTween.alpha(overlayImage.rectTransform, 0f, 0.15f);
        tween.setOnComplete(FinishBlinkIn);
    }

    private void FinishBlinkIn()
    {
        SceneToolbox.SetActive(overlayImage.gameObject, false);

        animating = false;
    }

    private void AddInfoItem(GameObject prefab, int value, bool recolour)
    {
        GameObject go = Instantiate(prefab);
        // The badge is parented without keeping its world position, so the infoRT layout places
        // it.
        SceneToolbox.SetParent(go, infoRT.gameObject, false);
        SceneToolbox.SetActive(go, true);

        TextMeshProUGUI text = go.GetComponentInChildren<TextMeshProUGUI>();
        text.text = value.ToString();

        if (recolour)
        {
            // Only the two bottom corners change, so the top of the gradient keeps the prefab
            // colour. A zero value never reaches this point because Populate skips it.
            VertexGradient grad = text.colorGradient;
            if (value > 0)
            {
                grad.bottomLeft = resultsBoard.positiveColor;
                grad.bottomRight = resultsBoard.positiveColor;
            }
            else
            {
                grad.bottomLeft = resultsBoard.negativeColor;
                grad.bottomRight = resultsBoard.negativeColor;
            }
            text.colorGradient = grad;
        }
    }
}
