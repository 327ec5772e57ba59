/*
 * Shows a sort button's state by swapping its background sprite and showing the ascending arrow,
 * the descending arrow or neither. SetInactive uses the regular sprite and hides both arrows;
 * either sort call uses the selected sprite and shows exactly one arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISortButton : MonoBehaviour
{
    public Image backgroundImage;
    public Image sortAscendingImage;
    public Image sortDescendingImage;

    public Sprite regularBackingImage;
    public Sprite selectedBackingImage;

    public void SetInactive()
    {
        backgroundImage.sprite = regularBackingImage;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, false);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, false);
    }

    public void SetSortAscending()
    {
        backgroundImage.sprite = selectedBackingImage;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, true);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, false);
    }

    public void SetSortDescending()
    {
        backgroundImage.sprite = selectedBackingImage;
        SceneToolbox.SetActive(sortAscendingImage.gameObject, false);
        SceneToolbox.SetActive(sortDescendingImage.gameObject, true);
    }
}
