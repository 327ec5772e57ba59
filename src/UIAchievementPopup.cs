/*
 * Shows achievement popups one at a time from a queue, reading each achievement's reward, coins
 * and grade from the "achievements" spreadsheet table. ShowAchievement checks that the key has a
 * row and then enqueues it. If the popup is inactive, ShowAchievement also starts Popup. Popup
 * fills the texts and trophy sprite and starts DoAnimationCoroutine, which slides the panel in,
 * shows points then coins, credits the coins, and slides the panel out. At the end the coroutine
 * either calls Popup for the next queued key or deactivates the popup, so the queue drains itself.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAchievementPopup : MonoBehaviour
{

    // Inspector assigned

    public RectTransform popupRT;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI pointsText;
    public TextMeshProUGUI coinsText;

    public CanvasGroup pointsCanvasGroup;
    public CanvasGroup coinsCanvasGroup;

    public UIImage trophyImage;

    /// <summary>
    /// Local Y the panel starts at and returns to; onScreenY is where the slide-in tween stops.
    /// </summary>
    public float offscreenY = -500.0f;
    public float onscreenY;

    // Private not assigned

    Queue<string> achievementQueue = new Queue<string>();
    SpreadsheetTable achievementsTable;
    /// <summary>
    /// Single row buffer reused by every lookup and filled by reference, so each lookup overwrites
    /// the previous contents.
    /// </summary>
    SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();

    // Private
    int points;
    uint coins;

    // Properties

    SpreadsheetTable AchievementsTable
    {
        // The table is fetched from SpreadsheetDatabase on first use and cached after that.
        get
        {
            if (achievementsTable == null)
                achievementsTable = SpreadsheetDatabase.Instance.GetTable("achievements");
            return achievementsTable;
        }
    }

    // Functions

    public void ShowAchievement (string achievementKey)
    {
        // Keys with no row are dropped here, so Popup only ever dequeues keys that were found at
        // enqueue time.
        bool hasAchievement = AchievementsTable.TryGetRowByKey(achievementKey, ref spreadsheetRow);
        if (hasAchievement)
        {
            achievementQueue.Enqueue(achievementKey);

            // While a popup is showing, the key just waits in the queue; the running coroutine
            // calls Popup again when it finishes.
            if (gameObject.activeSelf == false)
                Popup();
        }
    }

    void Popup()
    {
        string key = achievementQueue.Dequeue();

        // The row is looked up again because a ShowAchievement call made during an earlier
        // animation may have overwritten the shared buffer with a different key.
        bool hasAchievement = AchievementsTable.TryGetRowByKey(key, ref spreadsheetRow);
        if (hasAchievement)
        {
            SceneToolbox.SetActive(base.gameObject, true);
            SceneToolbox.SetActive(pointsCanvasGroup.gameObject, false);
            SceneToolbox.SetActive(coinsCanvasGroup.gameObject, false);

            titleText.text = GameText.GetString(key);
            descriptionText.text = GameText.GetString(key + "_desc");

            string rewardString = spreadsheetRow.GetValueFromColumn("Reward");
            string coinsString = spreadsheetRow.GetValueFromColumn("Coins");

            pointsText.text = GameText.Hardcoded(rewardString + " points");
            coinsText.text = GameText.Hardcoded("+" + coinsString + " coins");

            // The Reward and Coins cells must hold plain integers, because int.Parse and
            // uint.Parse throw on anything else, including a negative coin value.
            points = int.Parse(rewardString);
            coins = uint.Parse(coinsString);

            string grade = spreadsheetRow.GetValueFromColumn("Grade");
            // A grade that matches none of the four names leaves the trophy sprite from the
            // previous popup in place.
            if (ToolBox.StringCompare(grade, "Bronze"))
                trophyImage.ChangeSprite("trophy_bronze");
            else if (ToolBox.StringCompare(grade, "Silver"))
                trophyImage.ChangeSprite("trophy_silver");
            else if (ToolBox.StringCompare(grade, "Gold"))
                trophyImage.ChangeSprite("trophy_gold");
            else if (ToolBox.StringCompare(grade, "Platinum"))
                trophyImage.ChangeSprite("trophy_platinum");

            StartCoroutine(DoAnimationCoroutine());
        }
    }

    IEnumerator DoAnimationCoroutine ()
    {
        // Snapping to offscreenY first makes every popup in a chain start its slide from the same
        // place, even though the previous one ended there.
        popupRT.localPosition = new Vector3(popupRT.localPosition.x, offscreenY, popupRT.localPosition.z);

        LTDescr moveTween = LeanTween.moveLocalY(popupRT.gameObject, onscreenY, 0.5f);
        moveTween.setEase(LeanTweenType.easeOutBack);

        // The points fade-in starts 0.4s into the 0.5s slide, so it overlaps the end of the
        // ease-out.
        yield return new WaitForSeconds(0.4f);

        SceneToolbox.SetActive(pointsCanvasGroup.gameObject, true);
        TweenHelper.TweenAlpha(pointsCanvasGroup, 0.0f, 1.0f, 0.4f);

        yield return new WaitForSeconds(1.4f);

        TweenHelper.TweenAlpha(pointsCanvasGroup, 1.0f, 0.0f, 0.2f);

        // The 0.3s wait outlasts the 0.2s fade, so the points group is deactivated only once it is
        // fully transparent.
        yield return new WaitForSeconds(0.30f);

        SceneToolbox.SetActive(pointsCanvasGroup.gameObject, false);
        SceneToolbox.SetActive(coinsCanvasGroup.gameObject, true);

        TweenHelper.TweenAlpha(coinsCanvasGroup, 0.0f, 1.0f, 0.4f);

        yield return new WaitForSeconds(1.4f);

        // Coins are credited 3.5s into the sequence (0.4 + 1.4 + 0.3 + 1.4), while the coins text
        // is fully visible.
        GameWorld.GameState.AddCoins(coins, false);
        Top.Instance.UpdateCoins(true);

        yield return new WaitForSeconds(1.15f);

        TweenHelper.TweenAlpha(coinsCanvasGroup, 1.0f, 0.0f, 0.2f);

        moveTween = LeanTween.moveLocalY(popupRT.gameObject, offscreenY, 0.5f);
        moveTween.setEase(LeanTweenType.easeInBack);

        // The 0.75s wait covers the 0.5s slide-out, so the next popup or the deactivation happens
        // only after the panel is offscreen.
        yield return new WaitForSeconds(0.75f);

        SceneToolbox.SetActive(coinsCanvasGroup.gameObject, true);

        if (achievementQueue.Count > 0)
            Popup();
        else
            SceneToolbox.SetActive(base.gameObject, false);
    }
}
