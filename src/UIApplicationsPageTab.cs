using UnityEngine;
using UnityEngine.UI;

public class UIApplicationsPageTab : MonoBehaviour
{
    public UIImage backgroundImage;

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            backgroundImage.ChangeSprite("background_green");
        }
        else
        {
            backgroundImage.ChangeSprite("background");
        }
        backgroundImage.SetNativeSize();
    }
}
