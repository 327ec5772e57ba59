using UnityEngine;
using UnityEngine.UI;

public class PairsGameItem : MonoBehaviour 
{
    public RectTransform frontRT;
    public RectTransform backRT;
    public UIImage iconImage;

    /// <summary>
    /// Set at run time by SetTopic and not saved with the object.
    /// </summary>
    [System.NonSerialized]
    public string topic;
    bool foundPair;

    Button button;

    #region Public Methods
    /// <summary>
    /// Gets a value indicating whether the item has found its pair by another item.
    /// </summary>
    /// <value><c>true</c> if found pair; otherwise, <c>false</c>.</value>
    public bool FoundPair
    {
        get
        {
            return foundPair;
        }
    }

    /// <summary>
    /// Called when this item has been selected.
    /// </summary>
    public void Selected()
    {
        // The card is turned over before the game is told, so the second card shows while the
        // result plays.
        ShowIcon();

        PairsGame pairsGame = GetComponentInParent<PairsGame>();
        pairsGame.ItemPressed(this);
    }

    /// <summary>
    /// Resets this item.
    /// </summary>
    public void Reset()
    {
        foundPair = false;
        HideIcon();
    }

    /// <summary>
    /// Sets the topic represented by this item.
    /// </summary>
    /// <param name="topic">PairsGameTopic.</param>
    public void SetTopic(PairsGameTopic topic)
    {
        // Will throw if topic is null, as happens when no topic matched the name.
        this.topic = topic.topicName;
        iconImage.ChangeSprite(topic.spriteName);
    }

    /// <summary>
    /// Hides the icon.
    /// </summary>
    public void HideIcon()
    {
        SceneToolbox.SetActive(backRT.gameObject, true);
        SceneToolbox.SetActive(frontRT.gameObject, false);
    }

    /// <summary>
    /// Shows the icon.
    /// </summary>
    public void ShowIcon()
    {
        SceneToolbox.SetActive(backRT.gameObject, false);
        SceneToolbox.SetActive(frontRT.gameObject, true);
    }

    /// <summary>
    /// Sets this item to be clickable or not.
    /// </summary>
    /// <param name="canClick">If set to <c>true</c> can click.</param>
    public void SetCanClick(bool canClick)
    {
        // Don't disable those that have found pairs
        if (!foundPair)
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            button.interactable = canClick;
        }
    }

    /// <summary>
    /// Sets this item's topic to having found a pair.
    /// </summary>
    public void SetFoundPair()
    {
        // Must come before foundPair is set, because SetCanClick does nothing once the pair is
        // found.
        SetCanClick(false);
        foundPair = true;
    }
    #endregion
}
