/*
 * A choice button that stores a topic name and icon, forwards presses to the nearest parent
 * DreamsGame, and changes its look through a UIButtonStateController it finds lazily.
 */
using UnityEngine;

public class DreamsGameButton : MonoBehaviour
{
    public UIImage backgroundImage;
    public UIImage iconImage;

    /// <summary>
    /// Set by Populate and compared by name against the round's correct topic.
    /// </summary>
    [System.NonSerialized]
    public string topicName;

    private UIButtonStateController buttonController;

    public UIButtonStateController ButtonController
    {
        get
        {
            if(buttonController == null)
            {
                buttonController = GetComponent<UIButtonStateController>();
            }

            return buttonController;
        }
    }

    public void Populate(PairsGameTopic topic)
    {
        topicName = topic.topicName;
        iconImage.ChangeSprite(topic.spriteName);
        iconImage.SetNativeSize();

        SetNormal();
    }

    public void Selected()
    {
        // GetComponentInParent searches this object first and then its ancestors.
        DreamsGame dreamsGame = this.GetComponentInParent<DreamsGame>();
        dreamsGame.ButtonPressed(this);
    }

    public void SetNormal()
    {
        ButtonController.Unhighlight();
    }

    public void SetHighlighted()
    {
        ButtonController.Highlight();
    }

    public void SetDisabled()
    {
        ButtonController.interactable = false;
    }
}
