/*
 * Shows one stereotype choice: a green background with a tick when selected, pink without a tick
 * otherwise, labelled from stereotypeKey.
 */
using UnityEngine;

public class SalonStereotypeButton : MonoBehaviour
{
    public UIImage backgroundSprite;
    public UnityEngine.UI.Image tickImage;
    public TMPro.TextMeshProUGUI nameText;
    public string stereotypeKey;

    public void Populate(bool selected)
    {
        // The tick is hidden first so a repopulated button shows it only when selected.
        SceneToolbox.SetActive(this.tickImage.gameObject, false);
        if (selected)
        {
            backgroundSprite.ChangeSprite("button_green");
            SceneToolbox.SetActive(this.tickImage.gameObject, true);
        }
        else
        {
            backgroundSprite.ChangeSprite("button_pink");
        }

        nameText.text = GameText.GetString(stereotypeKey);
    }
}
