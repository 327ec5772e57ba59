/*
 * A confirm/cancel dialog that stores two optional callbacks, hides itself when either button is
 * clicked, and then runs the matching callback.
 */
using UnityEngine;
using TMPro;

public class QuestionBox : MonobehaviourBase
{
    public System.Action onConfirm;
    public System.Action onCancel;

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI demolishCostText;
    public TextMeshProUGUI confirmButtonText;
    public TextMeshProUGUI cancelButtonText;

    /// <summary>
    /// Empty button labels fall back to "OK" and "Cancel". The cost is always written as a number,
    /// and a nonzero cost also shows the kitty pause button.
    /// </summary>
    public void Populate(string text, uint cost, System.Action onConfirm = null, System.Action onCancel = null, string confirmText = "", string cancelText = "")
    {
        this.onCancel = onCancel;
        this.onConfirm = onConfirm;

        if (confirmText == string.Empty)
            confirmText = "OK";

        if (cancelText == string.Empty)
            cancelText = "Cancel";

        confirmButtonText.text = confirmText;
        cancelButtonText.text = cancelText;

        if (cost > 0)
        {
            Top.Instance.kittyPauseButton.Show();
        }

        headerText.text = text;
        demolishCostText.text = cost.ToString();
    }

    /// <summary>
    /// The box hides before the callback runs, so a callback can show or repopulate it again
    /// without being undone.
    /// </summary>
    public void CancelButtonClicked()
    {
        Hide();

        if (onCancel != null)
            onCancel();
    }

    public void ConfirmButtonClicked()
    {
        Hide();

        if (onConfirm != null)
            onConfirm();
    }

    public virtual void Show()
    {
        SceneToolbox.SetActive(gameObject, true);
    }

    public virtual void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
