/*
 * A bobbing pointer placed at a world position: Show activates it and loops the inner pointer's
 * drop from moveDistance down to zero, and Hide stops that tween and deactivates it.
 */
using UnityEngine;

public class UIPointer : MonoBehaviour
{
    public RectTransform pointerRT;
    public float moveDistance = 25f;

    public void Show(Vector3 worldPos)
    {
        SceneToolbox.SetActive(this.gameObject, true);
        transform.position = worldPos;

        // Cancelling first means repeated calls restart a single loop.
        LeanTween.cancel(pointerRT.gameObject);
        pointerRT.localPosition = new Vector3(0.0f, moveDistance, 0.0f);
        var moveTween = LeanTween.moveLocalY(pointerRT.gameObject, 0.0f, 0.25f);
        moveTween.setEase(LeanTweenType.easeInCubic);
        moveTween.setLoopPingPong();
    }

    public void Hide()
    {
        LeanTween.cancel(pointerRT.gameObject);
        SceneToolbox.SetActive(this.gameObject, false);
    }
}
