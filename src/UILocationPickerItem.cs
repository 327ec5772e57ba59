/*
 * One row of the location picker: Populate stores the building and shows its sprite and name, and
 * Selected passes the building to the nearest parent UILocationPicker.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILocationPickerItem : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI nameText;

    [System.NonSerialized]
    public Building building;

    public void Populate(Building building, Sprite sprite, string text)
    {
        this.building = building;

        image.sprite = sprite;
        nameText.text = text;
    }

    public void Selected()
    {
        UILocationPicker locationPicker = GetComponentInParent<UILocationPicker>();
        locationPicker.SelectLocation(building);
    }
}
