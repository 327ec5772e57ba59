/*
 * Shows and hides a coins-changed badge. A gain uses the normal background with a "+" prefix, and
 * a loss uses a separate negative background. The background and the content group fade and slide
 * together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICoinsAddedItem : MonoBehaviour 
{
    // Inspector assigned
    public Image backgroundImage;
    public Image negativeBackgroundImage;
    public CanvasGroup mainCanvasGroup;

    public TextMeshProUGUI coinsText;

    // Properties
    public float backgroundAlpha = 0.50f;

    /// <summary>
    /// Cancelling the running tweens first lets a new amount restart the animation cleanly, even if
    /// a previous in or out animation is still playing.
    /// </summary>
    public void AnimateIn (int total, bool negative = false)
    {
       SceneToolbox.SetActive(base.gameObject, true);

        LeanTween.cancel(backgroundImage.gameObject);
        LeanTween.cancel(negativeBackgroundImage.gameObject);
        LeanTween.cancel(mainCanvasGroup.gameObject);

        if (negative == false)
        {
            SceneToolbox.SetActive(backgroundImage.gameObject, true);
            SceneToolbox.SetActive(negativeBackgroundImage.gameObject, false);

            // The background alpha is zeroed and then tweened up to backgroundAlpha, 0.5 by
            // default.
            backgroundImage.color = new Color(backgroundImage.color.r, backgroundImage.color.g, backgroundImage.color.b, 0.0f);

            LeanTween.alpha(backgroundImage.rectTransform, backgroundAlpha, 0.25f);
            coinsText.text = "+" + total;
        }
        else
        {
            SceneToolbox.SetActive(backgroundImage.gameObject, false);
            SceneToolbox.SetActive(negativeBackgroundImage.gameObject, true);

            negativeBackgroundImage.color = new Color(negativeBackgroundImage.color.r, negativeBackgroundImage.color.g, negativeBackgroundImage.color.b, 0.0f);

            LeanTween.alpha(negativeBackgroundImage.rectTransform, backgroundAlpha, 0.25f);
            // For a loss the number is shown as given, with no sign added.
            coinsText.text = total.ToString();
        }

        TweenHelper.TweenAlpha(mainCanvasGroup, 0.0f, 1.0f, 0.15f);

        RectTransform rt = mainCanvasGroup.GetComponent<RectTransform>();
        // The content starts 20 units right of its anchor and eases back to zero over 0.25s.
        rt.anchoredPosition = new Vector2(20.0f, 0.0f);
        LTDescr tween = TweenHelper.TweenAnchoredPosition(rt, rt.anchoredPosition, Vector2.zero, 0.25f);
        tween.setEase(LeanTweenType.easeOutCubic);
    }

    /// <summary>
    /// The negative flag should match the one passed to AnimateIn, because it chooses which
    /// background gets faded out.
    /// </summary>
    public void AnimateOut (bool negative = false)
    {
        if (negative == false)
            LeanTween.alpha(backgroundImage.rectTransform, 0.0f, 0.15f);
        else
            LeanTween.alpha(negativeBackgroundImage.rectTransform, 0.0f, 0.15f);
            
        // Fading from the current alpha avoids a jump if this is called before the fade-in
        // finished.
        TweenHelper.TweenAlpha(mainCanvasGroup, mainCanvasGroup.alpha, 0.0f, 0.15f);

        RectTransform rt = mainCanvasGroup.GetComponent<RectTransform>();
        LTDescr tween =  TweenHelper.TweenAnchoredPosition(rt, rt.anchoredPosition, new Vector2(0.0f, 5.0f), 0.20f);
        tween.setEase(LeanTweenType.easeOutCubic);
        // The object is deactivated only after the 0.2s upward drift of 5 units completes.
        tween.setOnComplete(delegate()
            {
                SceneToolbox.SetActive(base.gameObject, false);
            });
    }
}
