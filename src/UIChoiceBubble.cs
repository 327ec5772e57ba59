/*
 * Shows a pop-up question with a title and up to six answer buttons, then reports which one was
 * picked. Populate activates the bubble, clears it through Reset and can scale it in; callers then
 * reveal answers with ShowButton. Each ButtonNClicked handler passes its index to Choice, which
 * records the pick before raising QuestionAnswered. Truth and lie markers from
 * CreateTruthOrLieItem are pooled objects tracked here and returned on the next Reset.
 */
using System;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIChoiceBubble : MonoBehaviour
{
    public delegate void QuestionAnsweredHandler();
    /// <summary>
    /// Raised after a pick, with the bubble already hidden; handlers read chosenButton or
    /// chosenButtonNumber to learn the answer.
    /// </summary>
    public QuestionAnsweredHandler QuestionAnswered;

    public TextMeshProUGUI titleText;

    public UIChoiceButton[] buttons;

    public GameObject truthOrLieItemPrefab;

    [NonSerialized]
    public UIChoiceButton chosenButton;
    [NonSerialized]
    public int chosenButtonNumber;

    public RectTransform bubbleTransform;

    /// <summary>
    /// Markers made for the current question; Reset returns each one to ObjectPool and empties the
    /// list, so markers never carry over to the next question.
    /// </summary>
    BetterList<GameObject> itemsToReturnToPools = new BetterList<GameObject>();
    
    public void Populate(string title)
    {
        Populate(title, true);
    }

    public void Populate(string title, bool animateIn)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        // Reset runs first so buttons and markers from the previous question are cleared before
        // this one is filled in.
        Reset();

        if (titleText != null)
        {
            titleText.text = title;
        }

        MasterAudio.PlaySound("generic_hud_item_appear");

        if (animateIn)
        {
            LeanTween.cancel(this.gameObject);
            // Starting from zero scale with easeOutBack overshoots slightly before settling at
            // full size over 0.5 seconds; the cancel stops an earlier pop-in from fighting this
            // one.
            this.transform.localScale = SceneToolbox.UIVec3Zero();
            LTDescr tween = LeanTween.scale(this.gameObject, SceneToolbox.UIVec3One(), 0.5f);
            tween.setEase(LeanTweenType.easeOutBack);
        }        
    }

    public virtual void Reset()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            SceneToolbox.SetActive(buttons[i].gameObject, false);
            buttons[i].tag = null;
        }

        for (int i = 0; i < itemsToReturnToPools.Count; i++)
        {
            ObjectPool.Destroy(itemsToReturnToPools[i]);
        }
        itemsToReturnToPools.Clear();
    }

    public virtual UIChoiceButton ShowButton(int index, string title)
    {
        // Only indices 0 to 5 are accepted, one per click handler; any other index shows nothing
        // and returns null.
        if (index >= 0 && index < 6)
        {
            SceneToolbox.SetActive(buttons[index].gameObject, true);
            buttons[index].Populate(title);
            return buttons[index];
        }
        return null;
    }

    public void Hide()
    {
        SceneToolbox.SetActive(this.gameObject, false);
    }

    public void Button1Clicked()
    {
        Choice(0, buttons[0]);
    }

    public void Button2Clicked()
    {
        Choice(1, buttons[1]);
    }

    public void Button3Clicked()
    {
        Choice(2, buttons[2]);
    }

    public void Button4Clicked()
    {
        Choice(3, buttons[3]);
    }

    public void Button5Clicked()
    {
        Choice(4, buttons[4]);
    }

    public void Button6Clicked()
    {
        Choice(5, buttons[5]);
    }

    public UIChoiceBubbleTruthOrLie CreateTruthOrLieItem()
    {
        GameObject item = ObjectPool.Instantiate(truthOrLieItemPrefab);
        itemsToReturnToPools.Add(item);
        return item.GetComponent<UIChoiceBubbleTruthOrLie>();
    }

    protected virtual void Choice(int buttonNumber, UIChoiceButton chosenButton)
    {
        // A click on a disabled button does nothing: no pick is recorded, the bubble stays up and
        // no sound plays.
        if (chosenButton.IsEnabled)
        {
            this.chosenButton = chosenButton;
            this.chosenButtonNumber = buttonNumber;
            SceneToolbox.SetActive(this.gameObject, false);

            if (QuestionAnswered != null)
            {
                QuestionAnswered();
            }

            MasterAudio.PlaySound("gui_generic_select");
        }
    }

    public virtual void SetButtonActivated(int lastLeftItemSelected)
    {
    }

    public virtual void SetButtonActivated(UIChoiceButton button)
    {
    }
}
