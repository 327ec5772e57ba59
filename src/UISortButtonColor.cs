/*
 * Shows a sort button's state by tinting its background and showing the ascending arrow, the
 * descending arrow or neither. SetInactive restores the regular colour and hides both arrows;
 * either sort call applies the selected colour and shows exactly one arrow. UIDirectory drives
 * these buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISortButtonColor : MonoBehaviour
{
    public Image backgroundImage;
    public Image sortAscendingImage;
    public Image sortDescendingImage;

    public Color regularBackingColor;
    public Color selectedBackingColor;

    public void SetInactive()
    {
        backgroundImage.color = regularBackingColor;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, false);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, false);
    }

    public void SetSortAscending()
    {
        backgroundImage.color = selectedBackingColor;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, true);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, false);
    }

    public void SetSortDescending()
    {
        backgroundImage.color = selectedBackingColor;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, false);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, true);
    }
}
