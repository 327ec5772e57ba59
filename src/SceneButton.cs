using UnityEngine;

/// A component that you can use to receive button events from the game screne.
[RequireComponent(typeof(Collider2D))]
public class SceneButton : MonoBehaviour
{
    /// <summary>
    /// Each event is null without subscribers, so every raise is guarded.
    /// </summary>
    public delegate void SceneButtonHandler();
    public event SceneButtonHandler OnClick;
    public event SceneButtonHandler OnPress;

    public delegate void SceneButtonDragHandler(Vector2 v2);
    public event SceneButtonDragHandler OnDrag;

    // Called when when the button is pressed
    public void Pressed()
    {
        if (OnPress != null)
            OnPress();
    }

    // Called when the button is released
    public void Released()
    {
        if (OnClick != null)
            OnClick();
    }

    /// <summary>
    /// Passes the delta on unchanged to OnDrag subscribers.
    /// </summary>
    public void Drag(Vector2 dragDelta)
    {
        if (OnDrag != null)
            OnDrag(dragDelta);
    }
}
