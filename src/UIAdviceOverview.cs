/*
 * Shows a character's current advice as a scrolling list with one row per compromise slot,
 * soonest-ending advice first, and fills any remaining slots with empty placeholder rows. Populate
 * resets a pool of rows built from the prefab, then calls AddAdvice once per slot. AddAdvice takes
 * a pooled row, parents it under the scroll content and either fills it with text, remaining time
 * and an icon or marks it empty. GetIconSpriteForAdvice picks each row's icon from the advice's
 * target and category. FindAdviceItem finds the active row that shows a given advice instance.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class UIAdviceOverview : MonoBehaviour
{
    //
    // external references
    //
    public TextMeshProUGUI noCurrentAdviceText;

    public RectTransform scrollViewContentRT;

    public UnityEngine.UI.ScrollRect scrollRect;

    public UICurrentAdviceItem itemPrefab;

    public SpriteCollection commonUISpriteCollection;
    public SpriteCollection buildingUISpriteCollection;
    
    /// <summary>
    /// Rows come from this pool rather than being created on each call; Populate sets it up and
    /// resets it before every fill.
    /// </summary>
    private ItemPool<UICurrentAdviceItem> adviceItemPool = new ItemPool<UICurrentAdviceItem>();

    //
    // public methods
    //
    public void Populate(Character character)
    {
        // Disable prefabs
        SceneToolbox.SetActive(itemPrefab.gameObject, false);

        adviceItemPool.Setup(itemPrefab);
        adviceItemPool.ResetPool();
        // Works on a copy, so the sort below does not reorder the character's own tracked list.
        BetterList<Advice> currentAdvice = new BetterList<Advice>();
        currentAdvice.AddRange(character.State.adviceTracking.currentAdviceList);

        SceneToolbox.SetActive(noCurrentAdviceText.gameObject, false);
        SceneToolbox.SetActive(scrollRect.transform.parent.gameObject, true);

        // Ascending end date; if there is more advice than slots, the loop below drops the advice
        // that ends latest.
        currentAdvice.Sort((Advice a, Advice b) =>
        {
            return a.endDate.CompareTo(b.endDate);
        });

        // With 3 slots and 1 advice, slot 0 gets that advice and slots 1 and 2 get empty rows
        // through AddAdvice(null, null).
        for (int i = 0; i < character.GetMaxCompromiseSlots(); i++)
        {
            if (i < currentAdvice.size)
            {
                AddAdvice(character, currentAdvice[i]);
            }
            else
            {
                AddAdvice(null, null);
            }
        }
     
        // Scrolls back to the top after refilling.
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public UICurrentAdviceItem FindAdviceItem(Advice advice)
    {
        for (int i = 0; i < adviceItemPool.itemPool.size; ++i)
        {
            // Matches by reference and only among active rows; returns null when no shown row
            // holds that advice.
            if (adviceItemPool.itemPool[i].Advice == advice && adviceItemPool.itemPool[i].gameObject.activeSelf)
                return adviceItemPool.itemPool[i];
        }
        return null;
    }

    UICurrentAdviceItem AddAdvice(Character character, Advice advice)
    {
        UICurrentAdviceItem item = adviceItemPool.GetItemFromPool();
        SceneToolbox.SetActive(item.gameObject, true);
        SceneToolbox.SetParent(item.gameObject, scrollViewContentRT.gameObject , false);

        item.transform.localScale = Vector3.one;

        //set advice data
        if (character != null)
        {
            // Remaining time is the end date minus the current game time; the row turns this span
            // into hours or days.
            item.Populate(advice, advice.endDate - GameWorld.GameTime.CurrentDateTime, ToolBox.UpperCaseFirst(AdviceHelper.GetAdviceDisplayText(advice, character)), GetIconSpriteForAdvice(character, advice));
        }
        else
        {
            // empty
            item.MakeEmpty(GetIconSpriteForAdvice(null, null));
        }

        return item;
    }

    Sprite GetIconSpriteForAdvice(Character character, Advice advice)
    {
        if (character == null || advice == null)
        {
            // empty
            return commonUISpriteCollection.GetSpriteByName("Question");
        }

        // Advice aimed at another character shows that character's portrait, except chores, which
        // use the generic options icon.
        if (advice.targetCharacterID != character.GetCharacterID())
        {
            if (advice.Category == AdviceCategory.Chores)
            {
                return commonUISpriteCollection.GetSpriteByName("options");
            }
            else
            {
                return CharacterPictureMaker.GetCharacterUIPortrait(advice.targetCharacterID);
            }
        }

        // From here the advice targets this character, so the icon depends on its category;
        // categories not listed fall through to the question mark.
        switch (advice.Category)
        {
            case AdviceCategory.InteractionConversation:
                return commonUISpriteCollection.GetSpriteByName("cancel");

            case AdviceCategory.Activity:
                ActivityAdvice activityAdvice = advice as ActivityAdvice;
                // Stop gives the cancel icon because the target was already checked to be this
                // character, DoMore gives the taxi icon, and any other rule breaks out to the
                // question mark.
                switch (activityAdvice.rule)
                {
                    case ActivityAdviceBase.ActivityAdviceRule.Stop:
                        if (activityAdvice.targetCharacterID == character.GetCharacterID())
                        {
                            return commonUISpriteCollection.GetSpriteByName("cancel");
                        }
                        break;
                    case ActivityAdviceBase.ActivityAdviceRule.DoMore:
                        return commonUISpriteCollection.GetSpriteByName("taxi");
                }
                break;
            case AdviceCategory.Chores:
                return commonUISpriteCollection.GetSpriteByName("options");

            case AdviceCategory.Location:
                LocationAdvice locationAdvice = advice as LocationAdvice;
                SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
                // The sprite name comes from the Sprite column of the places table row whose key
                // is the location key.
                string icon = table.GetValue(locationAdvice.locationKey, "Sprite");
                return buildingUISpriteCollection.GetSpriteByName(icon);
           
        }

        // empty
        return commonUISpriteCollection.GetSpriteByName("Question");
    }
}
