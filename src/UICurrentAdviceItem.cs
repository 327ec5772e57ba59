/*
 * A single advice row that shows either one advice with its remaining time, description and icon,
 * or an empty-slot state with a faded icon and the no-advice text. Populate and MakeEmpty both set
 * the visibility of the three texts, the icon colour, the group alpha and the row's background
 * material, so a pooled row can move between the two states in either order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class UICurrentAdviceItem : MonoBehaviour
{
    public Image adviceIconImage;

    public TextMeshProUGUI timeText;

    public TextMeshProUGUI descriptionText;

    public TextMeshProUGUI noAdviceText;

    public CanvasGroup group;

    public Material bgMaterial;

    public Advice Advice { get; set; }

    public void Populate(Advice advice, TimeSpan timeUntilExpiration, string description, Sprite iconSprite)
    {
        Advice = advice;

        SceneToolbox.SetActive(timeText.gameObject, true);
        SceneToolbox.SetActive(descriptionText.gameObject, true);
        SceneToolbox.SetActive(noAdviceText.gameObject, false);

        // Under 72 hours the row shows whole hours, truncated, otherwise whole days: 50.9 hours
        // reads "For 50 more hours" and 100 hours reads "For 4 more days".
        if (timeUntilExpiration.TotalHours < 72)
        {
            timeText.text = string.Format("For {0} more hours", (int)timeUntilExpiration.TotalHours);
        }
        else
        {
            timeText.text = string.Format("For {0} more days", (int)timeUntilExpiration.TotalDays);
        }
        descriptionText.text = description;

        adviceIconImage.sprite = iconSprite;
        adviceIconImage.color = Color.white;

        group.alpha = 1f;
        // A filled row uses bgMaterial on its own Image, and MakeEmpty clears it back to null.
        GetComponent<Image>().material = bgMaterial;
       
    }

    public void MakeEmpty(Sprite iconSprite)
    {
        SceneToolbox.SetActive(timeText.gameObject, false);
        SceneToolbox.SetActive(descriptionText.gameObject, false);
        SceneToolbox.SetActive(noAdviceText.gameObject, true);

        adviceIconImage.sprite = iconSprite;
        descriptionText.text = string.Empty;
        timeText.text = string.Empty;

        // The empty-slot icon is drawn at 30% opacity.
        adviceIconImage.color = new Color(1f, 1f, 1f, 0.3f);

        group.alpha = 1f;
        GetComponent<Image>().material = null;
    }

    public void Fade(float alpha, float time)
    {
        // A zero duration sets the alpha at once instead of starting a tween.
        if (Mathf.Approximately(time, 0f))
            group.alpha = alpha;
        else
            LeanTween.alphaCanvas(group, alpha, time).setEase(LeanTweenType.easeOutBack);
    }

}
