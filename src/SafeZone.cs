/*
 * Toggles or sets the visibility of a safe-zone image; the toggle flips the image's own active
 * state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SafeZone : MonoBehaviour
{
    public Image safeZoneImage;

    public void ShowHideButtonPressed()
    {
        bool show = !safeZoneImage.gameObject.activeSelf;
        SceneToolbox.SetActive(safeZoneImage.gameObject, show);
    }

    public void ShowSafeZone(bool show)
    {
        SceneToolbox.SetActive(safeZoneImage.gameObject, show);
    }
}
