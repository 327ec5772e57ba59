/*
 * One row of the info box; it sets its text and icon sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInfoMessageBoxItem : MonoBehaviour {

    public TextMeshProUGUI mainText;
    public UIImage image;

    public void Populate(string text, string spriteName) {
        mainText.text = text;
        image.ChangeSprite(spriteName);
    }
}
