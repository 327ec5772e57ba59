/*
 * Switches an item button between two states. Locked hides the usable button and shows an unlock
 * button with its cost and a lock icon. Unlocked reverses this and shows the hint button instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SalonItemButton : MonoBehaviour
{
    public Button button;
    public GameObject lockIcon;
    public GameObject hintButton;
    public GameObject unlockButton;
    public TextMeshProUGUI unlockCostText;
    public Sprite normalButtonSprite;
    public Sprite lockedButtonSprite;

    public void SetLocked(bool locked, int cost)
    {
        if (locked)
        {
            button.image.sprite = lockedButtonSprite;
            button.interactable = false;
            SceneToolbox.SetActive(button.gameObject, false);
            SceneToolbox.SetActive(unlockButton, true);
            SceneToolbox.SetActive(hintButton, false);
            SceneToolbox.SetActive(lockIcon, true);
            // Concatenating with an empty string turns the integer cost into text; the cost is
            // only written when locking.
            unlockCostText.text = string.Concat(string.Empty, cost);
        }
        else
        {
            SceneToolbox.SetActive(button.gameObject, true);
            button.interactable = true;
            button.image.sprite = normalButtonSprite;
            SceneToolbox.SetActive(unlockButton, false);
            SceneToolbox.SetActive(hintButton, true);
            SceneToolbox.SetActive(lockIcon, false);
        }
    }
}
