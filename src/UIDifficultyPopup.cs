/*
 * Shows a popup with a mini-game's difficulty for a character, their job stars and a VIP tag. The
 * popup is parented to one of four screen anchors. When animated, it slides and fades in, then
 * AnimatePopup pulses its scale, plays a shine wipe, and fades it out. OnFadeOutComplete then
 * deactivates the component and raises onDisappeared. Without animation, the popup is placed
 * instantly and stays visible until something else hides it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDifficultyPopup : MonoBehaviour 
{
    // Properties
    public System.Action onDisappeared;

    // Inspector assigned
    public RectTransform topRightAnchorRT;
    public RectTransform bottomLeftAnchorRT;
    public RectTransform bottomRightAnchorRT;

    public CanvasGroup popupCanvasGroup;

    public UIShineWipe shineWipe;

    public TextMeshProUGUI difficultyText;
    public UIProfilePicture profilePic;

    public UIImage[] jobStarImageArray;
    public TextMeshProUGUI vipText;
    public Image difficultyBackingImage;

    public Color easyColor = Color.white;
    public Color mediumColor = Color.white;
    public Color hardColor = Color.white;

    public enum ScreenPosition
    {
        TopRight = 0,
        BottomLeft = 1,
        BottomRight = 2,
        Center = 3,
    }

    // Functions

    public void Populate (Character difficultyCharacter, ScreenPosition screenPosition, bool animate)
    {
        SceneToolbox.SetActive(base.gameObject, true);
        SceneToolbox.SetActive(shineWipe.gameObject, false);

        // Stopping coroutines cancels a pulse-and-fade left over from an earlier Populate, so it
        // cannot hide the new popup.
        StopAllCoroutines();

        // The character must be set on MiniGameHelper before GetDifficulty, which reads it.
        MiniGameHelper.SetCharacter(difficultyCharacter);
        int difficulty = MiniGameHelper.GetDifficulty();

        // Only difficulties 1 to 3 are handled; any other value keeps the previous text and
        // colour.
        switch (difficulty)
        {
            case 1:
                difficultyText.text = GameText.Hardcoded("EASY");
                difficultyBackingImage.color = easyColor;
                break;
            case 2:
                difficultyText.text = GameText.Hardcoded("MEDIUM");
                difficultyBackingImage.color = mediumColor;
                break;
            case 3:
                difficultyText.text = GameText.Hardcoded("HARD");
                difficultyBackingImage.color = hardColor;
                break;
        }

        profilePic.Populate(difficultyCharacter.GetCharacterID());

        // Stars fill up to the success level. Level 2 gives two filled stars and one empty, while
        // level 4 fills all three and also shows the VIP text.
        for (int i = 0; i < 3; ++i)
        {
            if (i + 1 <= difficultyCharacter.Occupation.successLevel)
                jobStarImageArray[i].ChangeSprite("star");
            else
                jobStarImageArray[i].ChangeSprite("star_empty");
        }

        SceneToolbox.SetActive(vipText.gameObject, difficultyCharacter.Occupation.successLevel == 4);

        // Only BottomLeft sets the direction to +1. The popup settles at x = 230 there and at x =
        // -230 for the right-hand anchors.
        float animScreenDir = -1.0f;
        Vector2 offset = Vector2.zero;
        float animTime = 0.5f;

        switch (screenPosition)
        {
        case ScreenPosition.BottomLeft:
            SceneToolbox.SetParent(popupCanvasGroup.gameObject, bottomLeftAnchorRT.gameObject, false);
            animScreenDir = 1.0f;
            break;
        case ScreenPosition.BottomRight:
            SceneToolbox.SetParent(popupCanvasGroup.gameObject, bottomRightAnchorRT.gameObject, false);
            break;
        case ScreenPosition.TopRight:
            SceneToolbox.SetParent(popupCanvasGroup.gameObject, topRightAnchorRT.gameObject, false);
            break;
        // Center starts 250 units to the right and slides back to zero in 0.25s, instead of the
        // 0.5s used elsewhere.
        case ScreenPosition.Center:
            SceneToolbox.SetParent(popupCanvasGroup.gameObject, base.gameObject, false);
            offset = new Vector2(250.0f, 0.0f);
            animTime = 0.25f;
            break;
        }
            
        // Scale is reset after cancelling, because an interrupted pulse may have left it at 1.075.
        LeanTween.cancel(popupCanvasGroup.gameObject);
        popupCanvasGroup.transform.localScale = Vector3.one;

        RectTransform popupRT = popupCanvasGroup.GetComponent<RectTransform>();
        if (animate == true)
        {
            popupRT.anchoredPosition = offset;
            popupCanvasGroup.alpha = 0.0f;

            // The end position keeps the start's y, which is 0 for every position because offset.y
            // is always 0.
            Vector2 endPos = new Vector2(0.0f, popupRT.anchoredPosition.y);

            if (screenPosition != ScreenPosition.Center)
                endPos.x = 230f * animScreenDir;

            LTDescr moveTween = TweenHelper.TweenAnchoredPosition(popupRT, popupRT.anchoredPosition, endPos, animTime);
            moveTween.setEase(LeanTweenType.easeOutCubic);
            // Only the animated path reaches AnimatePopup and the fade-out, because they hang off
            // this tween's completion.
            moveTween.setOnComplete(OnMoveInComplete);

            TweenHelper.TweenAlpha(popupCanvasGroup, 0.0f, 1.0f, 0.30f);
        }
        else
        {
            popupCanvasGroup.alpha = 1.0f;
            popupRT.anchoredPosition = Vector2.zero;
            if (screenPosition != ScreenPosition.Center)
                popupRT.anchoredPosition = new Vector2(230f * animScreenDir, 0.0f);
        }
    }

    void OnMoveInComplete ()
    {
        StartCoroutine(AnimatePopup());
    }

    IEnumerator AnimatePopup ()
    {
        yield return new WaitForSeconds(0.2f);

        // Scales up to 1.075 over 0.1s, runs the 0.75s shine, scales back over 0.1s, holds for
        // 0.15s, then fades for 0.25s.
        float newScale = 1.075f;
        LTDescr scaleUpTween = LeanTween.scale(popupCanvasGroup.gameObject, new Vector3(newScale, newScale, 1.0f), 0.1f);

        yield return new WaitForSeconds(0.1f);

        shineWipe.Play(0.75f);

        yield return new WaitForSeconds(0.75f);

        LTDescr scaleDownTween = LeanTween.scale(popupCanvasGroup.gameObject, Vector3.one, 0.1f);

        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(0.15f);

        LTDescr fadeOutTween = TweenHelper.TweenAlpha(popupCanvasGroup, 1.0f, 0.0f, 0.25f);
        fadeOutTween.setOnComplete(OnFadeOutComplete);
    }

    /// <summary>
    /// Deactivating comes before the callback, so a handler that calls Populate again will
    /// reactivate the popup.
    /// </summary>
    void OnFadeOutComplete ()
    {
        SceneToolbox.SetActive(base.gameObject, false);

        if (onDisappeared != null)
            onDisappeared();
    }
}
