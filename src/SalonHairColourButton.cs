/*
 * One hair colour choice in the colourist screen: it shows a swatch and a name for a colour number
 * and reports presses back to the parent SalonColouristScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;



public class SalonHairColourButton : MonoBehaviour
{
    [HideInInspector]
    public int colourNumber;


    public UIImage backgroundImage;
    public Image hairImage;
    public Image tickImage;
    public TextMeshProUGUI nameText;

    public void Populate(int hairColourNumber, Gender gender)
    {
        SpreadsheetTable colourTable;

        if (gender == Gender.Male)
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
        else
            colourTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");

        // Column 1 holds the colour as three 0–255 parts split on '/'. Dividing by 255 gives
        // Unity's 0–1 range, so 255/128/0 becomes (1, 0.502, 0).
        string[] rgbParts = colourTable.arrayData[hairColourNumber][1].Split("/"[0]);
        float r = ToolBox.ParseFloat(rgbParts[0]) / 255;
        float g = ToolBox.ParseFloat(rgbParts[1]) / 255;
        float b = ToolBox.ParseFloat(rgbParts[2]) / 255;

        hairImage.color = new Color(r, g, b);

        // Colour 3, for example, looks up the key #hairColour3.
        string nameKey = string.Format("#hairColour{0}", hairColourNumber);
        nameText.text = GameText.GetString(nameKey);

        // Stored for ButtonPressed, and read by the colourist screen for its first button.
        colourNumber = hairColourNumber;
    }

    public void ButtonPressed()
    {
        SalonColouristScreen colouristScreen = GetComponentInParent<SalonColouristScreen>();
        colouristScreen.ChangeSelectedColour(colourNumber, this);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            backgroundImage.ChangeSprite("button_green");
            SceneToolbox.SetActive(tickImage.gameObject, true);
        }
        else
        {
            backgroundImage.ChangeSprite("button_pink");
            SceneToolbox.SetActive(tickImage.gameObject, false);
        }
    }


}
