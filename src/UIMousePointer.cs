/*
 * Keeps references to a UI camera, a pointer transform and its sprite, and deactivates its own
 * GameObject on Awake, while Show and Hide have empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMousePointer : MonoBehaviour
{
    public Camera uiCamera;

    public Transform mousePointer;
    public UIImage mousePointerSprite; // Swap out sprites if necessary

    private void Awake()
    {
        SceneToolbox.SetActive(gameObject, false);
    }

    public void Hide()
    {
    }

    public void Show()
    {
    }
}
