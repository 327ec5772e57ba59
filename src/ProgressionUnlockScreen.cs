/*
 * Queues unlock keys and location keys, then reveals them one step at a time, with Continue
 * deciding each next step. Callers fill the queues through AddUnlock and AddLocationUnlock, then
 * call Populate, which resets the flags and calls Continue. A single item reveal ends by enabling
 * the parent screen's continue button. A location batch instead calls Continue itself once its
 * coroutine has finished. Both spreadsheet tables are loaded on first use, and the two lookups
 * share one reusable row object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class ProgressionUnlockScreen : MonoBehaviour
{
    public RectTransform unlockPositioningRT;
    public float unlockOffCenterPositionX = 0;

    public RectTransform generalUnlockRT;
    public RectTransform locationUnlockRT;

    public SpriteCollection uiSpriteCollection;
    public SpriteCollection buildingSpriteCollection;

    public CanvasGroup canvasGroup;

    public TextMeshProUGUI generalUnlockTypeText;
    public TextMeshProUGUI generalUnlockItemText;
    public Image generalUnlockImage;
    public Image[] generalUnlockRayImages;
    public RectTransform generalUnlockRaysRT;

    // locations
    public RectTransform locationItemGridRT;
    public ProgressionUnlockItem locationUnlockItemPrefab;
    public TextMeshProUGUI locationHeaderText;

    /// <summary>
    /// Set to true by ResetPositions and cleared by the first slide to unlockOffCenterPositionX, so
    /// the panel slides aside once per Populate.
    /// </summary>
    bool inStartingPosition;
    /// <summary>
    /// Text key for a kitty message to show after the current reveal. An empty value means no
    /// message is pending, and Continue clears the key once it has used it.
    /// </summary>
    string currentUnlockKittyKey;

    /// <summary>
    /// Becomes true only after a reveal has actually run. Until then, Continue skips both the slide
    /// and the kitty step.
    /// </summary>
    bool doneFirstReveal = false;
    bool revealedLocations = false;

    SpreadsheetTable progressionTable;
    SpreadsheetTable placesTable;

    List<string> itemsToUnlock = new List<string>();
    List<string> locationsToUnlock = new List<string>();

    ItemPool<ProgressionUnlockItem> locationUnlockItemPool = new ItemPool<ProgressionUnlockItem>();
    /// <summary>
    /// Both TryGetRowByKey calls overwrite this object, so each row's values are read before the
    /// next lookup.
    /// </summary>
    SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();

    public bool HasUnlocks
    {
        get
        {
            return itemsToUnlock.Count > 0 || locationsToUnlock.Count > 0;
        }
    }

    public ProgressionScreen ProgressionScreen
    {
        get
        {
            // Searches up the parent hierarchy again on every access.
            return GetComponentInParent<ProgressionScreen>();
        }
    }

    /// <summary>
    /// The pool must be set up and the flags reset before Continue runs. If both queues are empty,
    /// Continue goes straight to the fade-out and to ProgressionScreen.Populate.
    /// </summary>
    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        locationUnlockItemPool.Setup(locationUnlockItemPrefab);

        canvasGroup.alpha = 1;

        ResetPositions();

        doneFirstReveal = false;
        revealedLocations = false;
        currentUnlockKittyKey = string.Empty;
        Continue();
    }

    public void AddUnlock(string unlockKey)
    {
        itemsToUnlock.Add(unlockKey);
    }

    public void AddLocationUnlock(string location)
    {
        locationsToUnlock.Add(location);
    }

    /// <summary>
    /// Expects at least one queued item, since it reads index 0; Continue only calls it when
    /// itemsToUnlock is not empty. The key is removed before the lookup, so a key with no
    /// progression row is dropped and none of the panel's content is updated.
    /// </summary>
    public void ShowNextUnlock()
    {
        SceneToolbox.SetActive(generalUnlockRT.gameObject, true);
        SceneToolbox.SetActive(locationUnlockRT.gameObject, false);
        currentUnlockKittyKey = string.Empty;

        if (progressionTable == null)
            progressionTable = SpreadsheetDatabase.Instance.GetTable("progression");

        string key = itemsToUnlock[0];
        itemsToUnlock.RemoveAt(0);

        if (progressionTable.TryGetRowByKey(key, ref reusableSpreadsheetRow))
        {
            string rowCategory = reusableSpreadsheetRow.GetValueFromColumn("Category");
            string rowDisplay = reusableSpreadsheetRow.GetValueFromColumn("Display");

            string rowText = null;
            // A Display value starting with "#" is used as the text key. Otherwise the value in
            // column 0 is the key.
            if (rowDisplay.StartsWith("#"))
            {
                rowText = GameText.GetString(rowDisplay);
            }
            else
            {
                rowText = GameText.GetString(reusableSpreadsheetRow.GetValueFromColumnIndex(0));
            }

            currentUnlockKittyKey = reusableSpreadsheetRow.GetValueFromColumn("Kitty");
            // The value "None" in the Kitty column means no message follows this unlock.
            if (currentUnlockKittyKey == "None")
                currentUnlockKittyKey = string.Empty;

            string rowSprite = reusableSpreadsheetRow.GetValueFromColumn("Sprite");

            Sprite sprite = uiSpriteCollection.GetSpriteByName(rowSprite);
            // Sprites are looked up in the UI collection first and in the building collection as a
            // fallback.
            if (sprite == null)
            {
                sprite = buildingSpriteCollection.GetSpriteByName(rowSprite);
            }

            generalUnlockImage.sprite = sprite;
            generalUnlockImage.SetNativeSize();
            generalUnlockItemText.text = rowText;

            UpdateTextForCategory(rowCategory);

            // The item text is hidden and the panel is scaled to zero so the panel pops in first.
            // The text then pops in 0.15 s after that, and the continue button is enabled only
            // when the text tween is done.
            SceneToolbox.SetActive(generalUnlockItemText.gameObject, false);
            generalUnlockRT.localScale = SceneToolbox.UIVec3Zero();

            var tween = LeanTween.scale(generalUnlockRT.gameObject, Vector3.one, 0.35f);
            tween.setEase(LeanTweenType.easeOutBack);
            tween.setOnComplete(() =>
                {
                    SceneToolbox.SetActive(generalUnlockItemText.gameObject, true);
                    generalUnlockItemText.rectTransform.localScale = SceneToolbox.UIVec3Zero();

                    var itemTextTween = LeanTween.scale(generalUnlockItemText.gameObject, Vector3.one, 0.35f);
                    itemTextTween.setEase(LeanTweenType.easeOutBack);
                    itemTextTween.setDelay(0.15f);
                    itemTextTween.setOnComplete(() =>
                        {
                            ProgressionScreen.EnableContinueButton();
                        });
                });

            // Old tweens are cancelled before new ones start, so repeated reveals do not stack
            // tweens on the same objects. The rays turn 360 degrees every 3 s, and each ray's
            // alpha is reset to 1 and then ping-pongs to a random 0.25–0.6 over 0.9–1.0 s.
            LeanTween.cancel(generalUnlockRaysRT.gameObject);
            generalUnlockRaysRT.transform.rotation = Quaternion.identity;
            var raysTween = LeanTween.rotateAround(generalUnlockRaysRT.gameObject, Vector3.forward, 360, 3.0f);
            raysTween.setLoopClamp();

            for (int i = 0; i < generalUnlockRayImages.Length; i++)
            {
                LeanTween.cancel(generalUnlockRayImages[i].gameObject);
                generalUnlockRayImages[i].color = generalUnlockRayImages[i].color.ColorAlpha(1);
                var rayFadeTween = LeanTween.alpha(generalUnlockRayImages[i].rectTransform, Random.Range(0.25f, 0.6f), Random.Range(0.9f, 1.0f));
                rayFadeTween.setLoopPingPong();
            }

            MasterAudio.PlaySound("new_unlock_popup_large");

            doneFirstReveal = true;
        }
    }

    /// <summary>
    /// The pool is reset so the previous batch's items can be reused. The first batch after
    /// Populate queues "#kittyUnlockPOI", and every later batch queues "#kittyUnlockMorePOI". The
    /// header pops in only while the parent's fullKitty object is inactive.
    /// </summary>
    public void ShowLocationUnlocks()
    {
        SceneToolbox.SetActive(generalUnlockRT.gameObject, false);
        SceneToolbox.SetActive(locationUnlockRT.gameObject, true);

        if (placesTable == null)
            placesTable = SpreadsheetDatabase.Instance.GetTable("places");

        locationUnlockItemPool.ResetPool();

        if (!revealedLocations)
        {
            currentUnlockKittyKey = "#kittyUnlockPOI";
        }
        else
        {
            currentUnlockKittyKey = "#kittyUnlockMorePOI";
        }

        revealedLocations = true;

        if (!ProgressionScreen.fullKitty.gameObject.activeSelf)
        {
            SceneToolbox.SetActive(locationHeaderText.gameObject, true);

            locationHeaderText.rectTransform.localScale = SceneToolbox.UIVec3Zero();
            var tween = LeanTween.scale(locationHeaderText.gameObject, SceneToolbox.UIVec3One(), 0.25f);
            tween.setEase(LeanTweenType.easeOutBack);
        }
        else
        {
            SceneToolbox.SetActive(locationHeaderText.gameObject, false);
        }

        StartCoroutine(ShowLocationUnlocksCoroutine());

        doneFirstReveal = true;
    }

    IEnumerator ShowLocationUnlocksCoroutine()
    {
        int count = 0;
        // Shows at most 4 locations per batch. Any remainder stays queued for a later Continue.
        // Keys with no places row are dropped and do not count toward the 4.
        while (locationsToUnlock.Count > 0 && count < 4)
        {
            string location = locationsToUnlock[0];
            locationsToUnlock.RemoveAt(0);

            if (placesTable.TryGetRowByKey(location, ref reusableSpreadsheetRow))
            {
                string sprite = reusableSpreadsheetRow.GetValueFromColumn("Sprite");

                Sprite s = buildingSpriteCollection.GetSpriteByName(sprite);
                string locationText = GameText.GetString(location);

                ProgressionUnlockItem unlockItem = locationUnlockItemPool.GetItemFromPool();
                SceneToolbox.SetActive(unlockItem.gameObject, true);
                SceneToolbox.SetParent(unlockItem.gameObject, locationItemGridRT.gameObject, false);
                unlockItem.Populate(s, locationText);

                count++;
            }
        }

        // Animates the first count entries of itemPool 0.45 s apart, so three items take about
        // 1.35 s before Continue runs.
        for (int i = 0; i < count; i++)
        {
            ProgressionUnlockItem unlockItem = locationUnlockItemPool.itemPool[i];
            unlockItem.AnimateIn(0.25f);
            MasterAudio.PlaySound("new_unlock_popup_small");
            yield return new WaitForSeconds(0.45f);
        }

        // Because a kitty key was set above, this Continue slides the panel if it is still
        // centred, and otherwise starts that message.
        Continue();
    }

    public void ClearAndResetUnlocks()
    {
        itemsToUnlock.Clear();
        locationsToUnlock.Clear();
    }

    /// <summary>
    /// Checks its cases in order. Example: after the first item reveal, the continue button calls
    /// this method and the panel slides aside. The tween's completion calls Continue again, which
    /// shows the kitty message if one is pending, and otherwise the next item, the next location
    /// batch or the fade-out.
    /// </summary>
    public void Continue()
    {
        SceneToolbox.SetActive(locationHeaderText.gameObject, false);

        if (doneFirstReveal && inStartingPosition)
        {
            inStartingPosition = false;
            var tween = LeanTween.moveLocalX(unlockPositioningRT.gameObject, unlockOffCenterPositionX, 0.7f);
            tween.setEaseOutCubic();
            // Re-enters Continue once the slide ends, so the step that the slide deferred still
            // runs.
            tween.setOnComplete(Continue);
        }
        else if (doneFirstReveal && !string.IsNullOrEmpty(currentUnlockKittyKey))
        {
            ProgressionScreen.StartKittyMessage(currentUnlockKittyKey);
            currentUnlockKittyKey = string.Empty;
        }
        else if (itemsToUnlock.Count > 0)
        {
            ShowNextUnlock();
        }
        else if (locationsToUnlock.Count > 0)
        {
            ShowLocationUnlocks();
        }
        else
        {
            // With nothing left to show, the panel fades out over 0.25 s and control returns to
            // the parent screen.
            TweenHelper.TweenAlpha(canvasGroup, 1, 0, 0.25f);
            ProgressionScreen.Populate();
        }
    }

    void ResetPositions()
    {
        unlockPositioningRT.transform.localPosition = Vector3.zero;
        inStartingPosition = true;
    }

    /// <summary>
    /// An unrecognised category leaves the previous type text unchanged.
    /// </summary>
    void UpdateTextForCategory(string category)
    {
        if (ToolBox.StringCompare(category, "utility"))
        {
            generalUnlockTypeText.text = GameText.Hardcoded("New Utility!");
        }
        else if (ToolBox.StringCompare(category, "house"))
        {
            generalUnlockTypeText.text = GameText.Hardcoded("New House!");
        }
        else if (ToolBox.StringCompare(category, "freebie"))
        {
            generalUnlockTypeText.text = GameText.Hardcoded("New Freebie!");
        }
    }
}
