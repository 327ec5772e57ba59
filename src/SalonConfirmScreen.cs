/*
 * Shows a finished salon look with its cost. In Confirm mode it charges for the look, and in
 * Continue mode it passes the look on unpaid. It reports the outcome through onConfirm, onContinue
 * or onCancel.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SalonConfirmScreen : MonoBehaviour
{
    public enum ScreenMode
    {
        Confirm,
        Continue
    }

    public Action<Character> onConfirm;
    public Action<Character, int> onContinue;
    public Action onCancel;

    public CharacterVisuals characterVisuals;
    public TextMeshProUGUI costText;
    public Button confirmButton;
    public Button continueButton;

    private RectTransform previousScreenRT;
    private int cost;
    private ScreenMode mode;
    private AppearanceStyle currentStyle = AppearanceStyle.None; 

    public AppearanceStyle CurrentStyle
    {
        get
        {
            return currentStyle;
        }
    }

    /// <summary>
    /// Set this before Populate, which reads it to choose between the confirm and continue buttons.
    /// </summary>
    public ScreenMode Mode
    {
        get
        {
            return mode;
        }
        set
        {
            mode = value;
        }
    }

    public void Populate(RectTransform previousScreenRT, Character cloneCharacter, int cost, AppearanceStyle style)
    {
        this.cost = cost;
        this.previousScreenRT = previousScreenRT;
        SceneToolbox.SetActive(gameObject, true);

        characterVisuals.character = cloneCharacter;
        characterVisuals.GenerateCharacter();

        CharacterAnimator ca = characterVisuals.GetComponent<CharacterAnimator>();
        ca.SnapPlayer();
        ca.SetPlayIdleAnimations(false);

        currentStyle = style;
        costText.text = cost.ToString();
        SceneToolbox.SetActive(confirmButton.gameObject, mode == ScreenMode.Confirm);
        SceneToolbox.SetActive(continueButton.gameObject, mode == ScreenMode.Continue);
    }

    public void Confirm()
    {
        // If the purchase fails nothing happens: the screen stays open and onConfirm is not
        // called.
        if (Top.Instance.TryToMakePurchase((uint)cost))
        {
            Close();

            if (onConfirm != null)
                onConfirm(characterVisuals.character);
        }
    }

    public void Continue()
    {
        // No purchase is attempted here; the cost goes to the onContinue handler along with the
        // character.
        Close();

        if (onContinue != null)
            onContinue(characterVisuals.character, cost);
    }

    public void Cancel()
    {
        Close();

        if (onCancel != null)
            onCancel();

        // Reactivates the screen passed to Populate, if one was given.
        if (previousScreenRT != null)
            SceneToolbox.SetActive(previousScreenRT.gameObject, true);
    }

    void Close()
    {
        SceneToolbox.SetActive(gameObject, false);
        // Every way out of this screen also hides the Kitty helper.
        Top.Instance.Kitty.Hide();
    }
}
