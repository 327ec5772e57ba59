/*
 * Drives one answer button's look from two flags, isActivated and selectionEnabled, by swapping
 * the background sprite between normal, disabled, activated and wrong names. SetButtonEnabled and
 * SetActivated call each other to settle on one sprite, and SetButtonWrong paints red without
 * storing the state, so the next enable or activate call replaces it. SetAsTruthOrLie also asks
 * the enclosing UIChoiceBubble for a pooled marker and attaches it here.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIChoiceButton : MonoBehaviour
{
    public TextMeshProUGUI displayText;
    public Image backgroundImage;
    public UIImage answerImage;

    public SpriteCollection uiSpriteCollection;

    [SerializeField] string normalImage = "button_pink";
    [SerializeField] string disabledImage = "button_grey";
    [SerializeField] string activatedImage = "button_green";
    [SerializeField] string wrongImage = "button_red";

    /// <summary>
    /// Free slot for the caller's own data; UIChoiceBubble.Reset sets it back to null.
    /// </summary>
    public object tag = null;

    private bool isActivated = false;
    private bool selectionEnabled = true;

    public bool IsEnabled
    {
        get
        {
            return selectionEnabled;
        }
    }

    public void Populate(string text)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        if (answerImage != null)
        {
            SceneToolbox.SetActive(answerImage.gameObject, false);
        }

        displayText.text = text.UpperCaseFirst();
        // The order matters: clearing wrong, then enabling, then deactivating always ends on the
        // normal sprite with the button selectable, whatever state it was left in.
        SetButtonWrong(false);
        SetButtonEnabled(true);
        SetActivated(false);
    }

    public void SetButtonWrong(bool wrong)
    {
        // Wrong is only painted on an enabled button; a disabled one stays grey either way.
        if (IsEnabled)
        {
            if (wrong)
            {
                backgroundImage.sprite = uiSpriteCollection.GetSpriteByName(wrongImage);
            }
            else
            {
                SetButtonEnabled(true);
            }
        }
        else
        {
            SetButtonEnabled(false);
        }
    }

    public void SetButtonEnabled(bool enabled)
    {
        selectionEnabled = enabled;

        if (enabled)
        {
            // When an enabled button is also activated, SetActivated takes its green branch, so
            // the two methods never call each other more than once.
            if (!isActivated)
            {
                backgroundImage.sprite = uiSpriteCollection.GetSpriteByName(normalImage);
            }
            else
            {
                SetActivated(isActivated);
            }
        }
        else
        {
            backgroundImage.sprite = uiSpriteCollection.GetSpriteByName(disabledImage);
        }
    }

    public void SetActivated(bool activated)
    {
        isActivated = activated;
        if (activated && selectionEnabled)
        {
            backgroundImage.sprite = uiSpriteCollection.GetSpriteByName(activatedImage);
        }
        else
        {
            // Covers both deactivating and activating a disabled button; a disabled button
            // therefore shows grey even while isActivated is true.
            SetButtonEnabled(selectionEnabled);
        }
    }

    public void SetAsTruthOrLie(bool isTruth)
    {
        if (isTruth)
        {
            SetActivated(true);
        }
        else
        {
            SetButtonWrong(true);
        }

        // Requires a UIChoiceBubble among the parents; the bubble owns the marker and returns it
        // to the pool on its next Reset.
        UIChoiceBubble choiceBubble = GetComponentInParent<UIChoiceBubble>();
        UIChoiceBubbleTruthOrLie item = choiceBubble.CreateTruthOrLieItem();
        SceneToolbox.SetActive(item.gameObject, true);
        if (isTruth)
        {
            item.SetupAsTruth(this);
        }
        else
        {
            item.SetupAsLie(this);
        }
    }

    public void SetAnswerImageSprite(string spriteName)
    {
        if (answerImage != null)
        {
            SceneToolbox.SetActive(answerImage.gameObject, true);
            answerImage.ChangeSprite(spriteName);
        }
    }

    public void AddItem(GameObject item, bool asFirstSibling)
    {
        SceneToolbox.SetParent(item, this.transform.gameObject, false);

        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
        if (asFirstSibling)
        {
            // Sibling order sets draw order in Unity UI: the first sibling is drawn beneath the
            // others and the last one on top.
            itemRectTransform.SetAsFirstSibling();
        }
        else
        {
            itemRectTransform.SetAsLastSibling();
        }
    }
}
