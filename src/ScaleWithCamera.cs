/*
 * Scales this object with a camera's orthographic size, recomputing only when that size differs
 * from the last one applied.
 */
using UnityEngine;


public class ScaleWithCamera : MonoBehaviour
{
    public Camera sceneCamera;
    public float nativeOrthoSize = 3.6f;
    public float scaleUpPercent = 1.0f;

    private float previousOrthoSize = 0.0f;

    private void Update()
    {
        if(sceneCamera.orthographicSize != previousOrthoSize)
        {
            UpdateScale();
        }
    }

    public void SetSceneCamera(Camera overlayCamera)
    {
        sceneCamera = overlayCamera;
        UpdateScale(true);
    }

    private void UpdateScale(bool forceUpdate = false)
    {
        float scale = (sceneCamera.orthographicSize / nativeOrthoSize);

        // Above native size, growth is damped by scaleUpPercent: size 7.2, native 3.6, percent 0.5
        // gives 1 + 1 × 0.5 = 1.5; smaller sizes keep the plain ratio.
        if (scale > 1.0f)
        {
            float extraScale = (sceneCamera.orthographicSize - nativeOrthoSize) / nativeOrthoSize;
            extraScale *= scaleUpPercent;
            scale = 1.0f + extraScale;
        }

        // Reuses the x and y signs so any mirroring survives.
        transform.localScale = new Vector3(scale * Mathf.Sign(transform.localScale.x), scale * Mathf.Sign(transform.localScale.y), scale);

        previousOrthoSize = sceneCamera.orthographicSize;
    }

    private void OnDisable()
    {
        // Forces a rescale on the first Update after re-enabling.
        previousOrthoSize = 0.0f;
    }
}
