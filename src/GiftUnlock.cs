/*
 * Runs the full-screen gift-unlock popup in two stages. Populate fills the UI from the "gifts"
 * table and drops the box in. When the drop ends, OnBoxEnterComplete starts a bob and enables the
 * full-screen button. The first press runs RevealGiftCoroutine, which opens the box and shows the
 * gift, name, new badge and rarity one after another. The second press hides the popup and calls
 * onComplete. giftRevealed and isNewGift carry state between these steps.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GiftUnlock : MonoBehaviour
{
    public UIGiftItemPivot giftItemPivot;

    public TextMeshProUGUI giftNameText;

    public TextMeshProUGUI giftRarityText;

    public RectTransform rarityParentRT;

    public TMP_ColorGradient[] rarityTextGradientArray;

    public Image[] rarityStarArray;

    public float giftStartY;

    public float giftEndY;

    public Image glowBallImage;

    public Image[] rayImageArray;

    public System.Action onComplete;

    public Image backgroundGlowImage;

    public RectTransform giftBoxRT;

    public RectTransform boxClosedParentRT;

    public RectTransform boxOpenParentRT;

    public Button fullscreenButton;

    public float giftBoxClosedY;

    public float giftBoxOpenY;

    public TextMeshProUGUI tapToRevealText;

    /// <summary>
    /// Instance of clickToContinuePrefab created under the full-screen button. It is replaced on
    /// every Populate and shown only once the reveal finishes.
    /// </summary>
    UIClickToContinue clickToContinueObject;

    public UIClickToContinue clickToContinuePrefab;

    /// <summary>
    /// False until the first full-screen press. It decides whether a press reveals the gift or
    /// closes the popup.
    /// </summary>
    bool giftRevealed = false;

    bool isNewGift;

    public TextMeshProUGUI newText;

    public void Populate(string giftKey)
    {
        SceneToolbox.SetActive(gameObject, true);

        SceneToolbox.SetActive(boxClosedParentRT.gameObject, true);
        SceneToolbox.SetActive(boxOpenParentRT.gameObject, false);
        SceneToolbox.SetActive(fullscreenButton.gameObject, false);

        SceneToolbox.SetActive(giftItemPivot.gameObject, false);

        SceneToolbox.SetActive(giftNameText.gameObject, false);
        SceneToolbox.SetActive(newText.gameObject, false);
        SceneToolbox.SetActive(rarityParentRT.gameObject, false);

        giftRevealed = false;

        // Checked before anything else happens to ownership, so it records whether the player
        // already had the gift when the popup opened. It controls the "new" text.
        isNewGift = !GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey(giftKey);

        SetupUI(giftKey);

        backgroundGlowImage.color = ToolBox.ColorAlpha(backgroundGlowImage.color, 0.1f);
        // The background glow starts at alpha 0.1 and rises to 0.5 over 0.25 s.
        LTDescr tweenBackgroundColor = LeanTween.alpha(backgroundGlowImage.rectTransform, 0.5f, 0.25f);

        giftBoxRT.anchoredPosition = new Vector2(0, 800f);
        // The box starts at y 800 and eases to giftBoxClosedY over 0.75 s with an overshoot. The
        // bob and the button are set up only when this move ends.
        LTDescr giftBoxPositionTween = LeanTween.moveLocalY(giftBoxRT.gameObject, giftBoxClosedY, 0.75f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnBoxEnterComplete);

        MasterAudio.PlaySoundAndForget("gift_appear");

        // Give them a prompt to exit
        if (clickToContinueObject != null)
            Destroy(clickToContinueObject.gameObject);

        // Parented under the full-screen button, so the prompt is hidden whenever the button is
        // hidden.
        GameObject ctc = Instantiate(clickToContinuePrefab.gameObject, fullscreenButton.transform);

        clickToContinueObject = ctc.GetComponent<UIClickToContinue>();

        if (Application.isMobilePlatform)
        {
            tapToRevealText.text = GameText.Hardcoded("Tap to reveal!");
        }
        else
        {
            tapToRevealText.text = GameText.Hardcoded("Click to reveal!");
        }
    }


    public void FullscreenButtonPressed()
    {
        // The button is hidden at once so a second press cannot land mid-reveal.
        // RevealGiftCoroutine turns it back on at its end.
        SceneToolbox.SetActive(fullscreenButton.gameObject, false);

        if (giftRevealed)
        {
            SceneToolbox.SetActive(gameObject, false);

            if (onComplete != null)
                onComplete();
        }
        else
        {
            giftRevealed = true;

            StartCoroutine(RevealGiftCoroutine());
        }
    }

    /// <summary>
    /// Fills the name, rarity, stars, gift sprite and rotation from the gift's row. If the key is
    /// not found, nothing here changes and the widgets keep whatever they last showed.
    /// </summary>
    private void SetupUI(string giftKey)
    {
        SpreadsheetTable giftsTable = SpreadsheetDatabase.Instance.GetTable("gifts");
        SpreadsheetTableRow giftRow = new SpreadsheetTableRow();

        if (giftsTable.TryGetRowByKey(giftKey, ref giftRow))
        {
            giftNameText.text = GameText.GetString(giftKey);

            int rarityColumnIndex = giftsTable.GetColumnIndexByName("Rarity");
            // int.Parse throws if the Rarity cell is not an integer.
            int rarity = int.Parse(giftRow.GetValueFromColumnIndex(rarityColumnIndex));

            // Rarities 1 to 3 pick the text and the gradient at index rarity-1. Any other value
            // leaves both as they were.
            if (rarity == 1)
            {
                giftRarityText.text = GameText.Hardcoded("common");
                giftRarityText.colorGradientPreset = rarityTextGradientArray[0];
            }
            else if (rarity == 2)
            {
                giftRarityText.text = GameText.Hardcoded("uncommon");
                giftRarityText.colorGradientPreset = rarityTextGradientArray[1];
            }
            else if (rarity == 3)
            {
                giftRarityText.text = GameText.Hardcoded("rare");
                giftRarityText.colorGradientPreset = rarityTextGradientArray[2];
            }

            // The first rarity stars are shown. For example, rarity 2 shows stars 0 and 1 and
            // hides the rest.
            for (int i = 0; i < this.rarityStarArray.Length; i++)
            {
                SceneToolbox.SetActive(this.rarityStarArray[i].gameObject, i < rarity);
            }

            // Column 5 of the row is used as the sprite name. SetNativeSize then sizes the image
            // to that sprite before the pivot updates.
            this.giftItemPivot.giftImage.ChangeSprite(giftRow.GetValueFromColumnIndex(5));
            this.giftItemPivot.giftImage.SetNativeSize();

            this.giftItemPivot.ForceUpdate();

            float rotation = 0f;

            // Column 6 is read as a z rotation in degrees. If it cannot be parsed, the pivot goes
            // back to no rotation.
            if (ToolBox.TryParseFloat(giftRow.GetValueFromColumnIndex(6), out rotation))
            {
                this.giftItemPivot.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
            }
            else
            {
                this.giftItemPivot.transform.rotation = Quaternion.identity;
            }
        }
    }

    private void OnBoxEnterComplete()
    {
        float currentLocalY = giftBoxRT.localPosition.y;

        float wobbleAmount = 20;

        // The box bobs between its resting Y and 20 units lower, looping back and forth.
        // setOnCompleteOnRepeat makes the handler below fire on every half-cycle.
        LTDescr boxBobTween = LeanTween.moveLocalY(giftBoxRT.gameObject, currentLocalY - wobbleAmount, 0.5f).setEase(LeanTweenType.easeInExpo).setLoopPingPong().setOnCompleteOnRepeat(true);
        boxBobTween.setOnComplete(() =>
        {
            // Play bounce sound
            if (boxBobTween.direction < 0)
            {
                MasterAudio.PlaySoundAndForget("gift_bounce");
            }
        });

        // Half a game second after landing, the reveal prompt is shown and the continue prompt is
        // hidden. That second prompt only matters after the reveal.
        CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
        {
            SceneToolbox.SetActive(fullscreenButton.gameObject, true);

            // Ready, show the tap to reveal
            SceneToolbox.SetActive(tapToRevealText.gameObject, true);
            SceneToolbox.SetActive(clickToContinueObject.gameObject, false);

            var ltd = LeanTween.scale(tapToRevealText.gameObject, new Vector3(1.05f, 1.05f), 0.5f);
            ltd.setLoopPingPong();
        });
    }

    /// <summary>
    /// Timeline after the first press: 0.2 s, then the box rises for 0.5 s, with 0.9 s allowed
    /// before it switches to its open art. Then 0.25 s, the gift flies in over 0.5 s with 0.75 s
    /// allowed, and the name scales in over 0.35 s with 0.45 s allowed. Finally rarity scales in
    /// with 0.6 s allowed. The whole reveal takes about 3.15 s before the button returns.
    /// </summary>
    private IEnumerator RevealGiftCoroutine()
    {
        MasterAudio.PlaySoundAndForget("gift_open");

        yield return new WaitForSeconds(.2f);

        // Cancels every tween on the box, including the endless bob, so the open move does not
        // fight it.
        LeanTween.cancel(giftBoxRT.gameObject);

        var tweenDuration = 0.5f;

        var ltd = LeanTween.moveLocalY(giftBoxRT.gameObject, giftBoxOpenY, tweenDuration).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(tweenDuration + 0.4f);


        SceneToolbox.SetActive(boxClosedParentRT.gameObject, false);
        SceneToolbox.SetActive(boxOpenParentRT.gameObject, true);

        // Turn on light ball
        glowBallImage.transform.localScale = Vector3.one;
        var glowTween = LeanTween.scale(glowBallImage.gameObject, new Vector3(1.1f, 1.1f), 0.5f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();

        // Each ray loops its alpha between 0.25 and 1 over 0.4 s. Even rays start up to 0.2 s into
        // their tween and odd rays 0.2 to 0.4 s in, so neighbouring rays flicker out of step.
        for (int i = 0; i < rayImageArray.Length; i++)
        {
            rayImageArray[i].color = ToolBox.ColorAlpha(rayImageArray[i].color, 0.25f);
            var timeToAnim = 0.4f;
            var rayTween = LeanTween.alpha(rayImageArray[i].rectTransform, 1f, timeToAnim);

            if (i % 2 == 0)
            {
                rayTween.setPassed(Random.Range(0, timeToAnim / 2));
            }
            else
            {
                rayTween.setPassed(Random.Range(timeToAnim / 2, timeToAnim));
            }
            rayTween.setLoopPingPong();
        }

        yield return new WaitForSeconds(0.25f);

        // Turn on gift in pivot
        SceneToolbox.SetActive(giftItemPivot.gameObject, true);
        giftItemPivot.transform.localPosition = new Vector3(giftItemPivot.transform.localPosition.x, giftStartY);
        var giftMoveTween = LeanTween.moveLocalY(giftItemPivot.gameObject, giftEndY, tweenDuration).setEase(LeanTweenType.easeOutExpo);

        giftItemPivot.transform.localScale = new Vector3(0.1f, 0.1f);
        var giftScaleTween = LeanTween.scale(giftItemPivot.gameObject, Vector3.one, tweenDuration).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(tweenDuration + 0.25f);

        // Gift name text scale in
        SceneToolbox.SetActive(giftNameText.gameObject, true);
        // Later steps use 0.35 s; the gift's fly-in above used 0.5 s.
        tweenDuration = 0.35f;
        giftNameText.transform.localScale = SceneToolbox.UIVec3Zero();
        var giftNameTextScaleTween = LeanTween.scale(giftNameText.gameObject, SceneToolbox.UIVec3One(), tweenDuration).setEase(LeanTweenType.easeOutBack);

        if (isNewGift)
        {
            SceneToolbox.SetActive(newText.gameObject, true);
            newText.transform.localScale = SceneToolbox.UIVec3Zero();
            var newTextScaleTween = LeanTween.scale(newText.gameObject, SceneToolbox.UIVec3One(), tweenDuration).setEase(LeanTweenType.easeOutBack);
            // When the badge finishes scaling in, it is replaced with an endless pulse to 1.1
            // scale.
            newTextScaleTween.setOnComplete(() =>
            {
                newTextScaleTween = LeanTween.scale(newText.gameObject, new Vector3(1.1f, 1.1f), 0.5f).setLoopPingPong().setEase(LeanTweenType.easeInExpo);
            });
        }

        yield return new WaitForSeconds(tweenDuration + 0.1f);

        SceneToolbox.SetActive(rarityParentRT.gameObject, true);
        rarityParentRT.transform.localScale = SceneToolbox.UIVec3Zero();
        var giftRarityTextScaleTween = LeanTween.scale(rarityParentRT.gameObject, SceneToolbox.UIVec3One(), tweenDuration).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(tweenDuration + 0.25f);

        SceneToolbox.SetActive(fullscreenButton.gameObject, true);
        SceneToolbox.SetActive(tapToRevealText.gameObject, false);
        // The button is back on and giftRevealed is already true, so the next press closes the
        // popup.
        SceneToolbox.SetActive(clickToContinueObject.gameObject, true);
    }
}
