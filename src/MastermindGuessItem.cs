/*
 * Represents one slot of the guessing row. It shows the icon of the picked choice and, when
 * pressed, opens a picker with one button per choice. Each pick writes currentIndex, a position in
 * the choices list, and raises onIconChanged so Mastermind can check for duplicates and update the
 * submit button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MastermindGuessItem : MonoBehaviour
{
    public Action<MastermindGuessItem> onIconChanged;

    public UIImage icon;
    public Image newChoicesBackground;
    public Button button;
    public int currentIndex;

    public UIImage[] newChoicesImages;
    private BetterList<MastermindItem> choices = new BetterList<MastermindItem>();
    public GameObject[] newChoicesButtons;

    /// <summary>
    /// An index of -1 leaves the slot showing the question icon. The SetIcon call raises
    /// onIconChanged before the choice buttons are set up. Buttons beyond choices.size are hidden.
    /// </summary>
    public void Populate(BetterList<MastermindItem> choices, int index = -1, bool canInteract = true)
    {
        this.choices = choices;
        currentIndex = index;
        SetStatus(MastermindGuessStatus.None);
        SetIcon(index);
        SetCanInteract(canInteract);

        //Setup New Choices
        for (int i = 0; i < newChoicesImages.Length; i++)
        {
            if (i < choices.size)
            {
                SceneToolbox.SetActive(newChoicesButtons[i], true);
                newChoicesImages[i].ChangeSprite(choices[i].icon);
            }
            else
            {
                SceneToolbox.SetActive(newChoicesButtons[i], false);
            }
        }

        SceneToolbox.SetActive(newChoicesBackground.gameObject, false);
    }

    public void SetCanInteract(bool canInteract)
    {
        button.interactable = canInteract;
    }

    public void HideButtonBacking()
    {
        button.image.enabled = false;
    }

    public void SetStatus(MastermindGuessStatus status)
    {
    }

    public void SetIcon(int index)
    {
        currentIndex = index;

        // Indexes the stored choices, so Populate must run before any non-negative SetIcon.
        if (index >= 0)
            icon.ChangeSprite(choices[index].icon);
        else
            icon.ChangeSprite("Question");

        if (onIconChanged != null)
            onIconChanged(this);
    }

    public void OnPressed()
    {
        // Closes the pickers of every slot, this one included, then opens its own, growing it from
        // zero height.
        Mastermind parent = GetComponentInParent<Mastermind>();

        parent.HideAllCurrentGuessesBackgrounds();

        SceneToolbox.SetActive(newChoicesBackground.gameObject, true);
        newChoicesBackground.transform.localScale = new Vector3(1, 0, 1);
        LeanTween.scale(newChoicesBackground.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeOutQuart);
    }

    public void OnNewChoicePressed(int index)
    {
        SetIcon(index);
        SceneToolbox.SetActive(newChoicesBackground.gameObject, false);
    }

    public void HideChoicesBackground()
    {
        SceneToolbox.SetActive(newChoicesBackground.gameObject, false);
    }
}
