/*
 * Draws a row of attempt icons and animates them as attempts are used up. Populate is called
 * first: it creates the icons and tints them. UpdateValues then fades the icons for attempts
 * already spent. DoTextNotification pops a text label over the bar, flies it onto the icon of the
 * latest attempt, and refreshes the icons when the label has shrunk away. The doingNotification
 * flag stays true while that animation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class AttemptBar : MonoBehaviour
{
    public RectTransform barContainer;
    public GameObject iconHolder;
    public Image iconPrefab;
    public TextMeshProUGUI attemptsText;
    public bool doingNotification = false;

    public Color jackpotColor;
    public Color normalColor;

    /// <summary>
    /// Icons in creation order; index i is the icon for attempt i + 1.
    /// </summary>
    BetterList<Image> icons = new BetterList<Image>();

    /// <summary>
    /// Only adds icons until the count reaches maxAttempts and never removes any, so a second call
    /// with a smaller number keeps the extra icons.
    /// </summary>
    public void Populate(int maxAttempts, int jackpotAttempts, Sprite iconSprite)
    {
        while (icons.size < maxAttempts)
        {
            Image newIcon = Instantiate(iconPrefab, iconHolder.transform);

            Image iconImage = newIcon;
            // Prefabs that have a child Image get the sprite on that child, while the outer Image
            // is tinted below.
            if(newIcon.transform.childCount > 0)
            {
                iconImage = newIcon.transform.GetChild(0).GetComponent<Image>();
            }

            iconImage.sprite = iconSprite;
            SceneToolbox.SetActive(newIcon.gameObject, true);

            icons.Add(newIcon);
        }

        for(int i = 0; i < icons.size; i++)
        {
            // The first jackpotAttempts icons get the jackpot tint; with 2 and 5, indices 0–1 are
            // jackpot and 2–4 are normal.
            if(i < jackpotAttempts)
            {
                icons[i].color = jackpotColor;
            }
            else
            {
                icons[i].color = normalColor;
            }       
        }

        // The template is hidden after cloning so it does not show as an extra icon.
        SceneToolbox.SetActive(iconPrefab.gameObject, false);
        attemptsText.transform.localScale = SceneToolbox.UIVec3Zero();
    }

    public void UpdateValues(int attempts)
    {
        // Icons with index below attempts fade to alpha 0.25 over 0.2 seconds, and the rest snap
        // back to opaque white; with attempts 3, indices 0–2 fade.
        for (int i = 0; i < icons.size; i++)
        {
            Image iconImage = icons[i];
            if(iconImage.transform.childCount > 0)
            {
                iconImage = iconImage.transform.GetChild(0).GetComponent<Image>();
            }

            Image icon = iconImage;

            if (i < attempts)
            {
                // The tween starts from the image's current alpha, so repeat calls on an already
                // faded icon stay at 0.25.
                LeanTween.value(icons[i].gameObject, icon.color.a, 0.25f, 0.2f).setOnUpdate((float value) =>
                {
                    icon.color = new Color(1, 1, 1, value);
                });
            }
            else
            {
                icon.color = Color.white;
            }
        }
    }

    public Vector3 GetIconPosition(int index)
    {
      return icons[index].transform.position;
    }

    /// <param name="updateValues">Some applications, such as the alluring mutton game, have a different no. of attempts in the first try to the second, so values should not be updated immediately.</param>
    public void DoTextNotification(string text, int attempts, Action onAnimationComplete, bool updateValues = true)
    {
        doingNotification = true;
        // Cancelling the label's running tweens lets a new notification interrupt an old one, so
        // the old completion callback never fires.
        LeanTween.cancel(attemptsText.gameObject);
        attemptsText.transform.localPosition = Vector3.zero;
        attemptsText.transform.localScale = SceneToolbox.UIVec3Zero();
        attemptsText.text = text;

        LeanTween.scale(attemptsText.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(attemptsText.gameObject, GetIconPosition(attempts - 1), 0.25f).setDelay(0.5f);
        LeanTween.scale(attemptsText.gameObject, SceneToolbox.UIVec3Zero(), 0.25f).setDelay(0.5f).setOnComplete(() =>
        {
            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
            doingNotification = false;
            if (updateValues)
            {
                UpdateValues(attempts);
            }      
        });
    }
}
