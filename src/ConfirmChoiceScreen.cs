/*
 * A yes/no prompt: Populate shows it with text, labels and optional callbacks, and either button
 * runs its callback, if set, then hides the prompt.
 */
using System;
using UnityEngine;
using TMPro;

public class ConfirmChoiceScreen : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI choiceText;
    [SerializeField] private TextMeshProUGUI confirmText;
    [SerializeField] private TextMeshProUGUI cancelText;

    public Action onConfirm;
    public Action onCancel;

    /// <summary>
    /// Callbacks are replaced on each call, so null clears any from an earlier prompt.
    /// </summary>
    public void Populate(string text, Action onConfirm = null, string confirmText = "Yes", Action onCancel = null, string cancelText = "No")
    {
        SceneToolbox.SetActive(gameObject, true);
        choiceText.text = text;
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
        this.confirmText.text = confirmText;
        this.cancelText.text = cancelText;
    }

    /// <summary>
    /// The callback runs before Hide, while the prompt is still active.
    /// </summary>
    public void OnConfirmButtonPressed()
    {
        if (onConfirm != null)
            onConfirm();

        Hide();
    }

    public void OnCancelButtonPressed()
    {
        if (onCancel != null) 
            onCancel();

        Hide();
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
