using UnityEngine;

/// <summary>
/// Attach to canvas to automatically have the Canvas scale to 1:1 pixel-ratio. 
/// Useful when you want the Canvas to be the size of the current render resolution.
/// </summary>
[ExecuteInEditMode]
public class UIResizeCanvasToScreen : MonoBehaviour
{
    /// <summary>
    /// This reference camera is used to obtain the pixel resolution of the screen.
    /// </summary>
    public Camera renderCamera;
    
    // This number determines how many Unity units 1 sprite pixel takes up.
    // In other words, how many Unity units a 100x100 resolution sprite occupies.
    // Should match your pixels-per-unit ratio in the Sprite Creator.
    // (This should match renderCamera's pixels per unit)
    private const float PIXELS_PER_UNIT = 100;

    private int screenWidth = 0;
    private int screenHeight = 0;
    private Canvas canvas;
    private RectTransform canvasRT;

    void Start()
    {
        CheckResolutionChange();
    }

    void Update()
    {
        CheckResolutionChange();
    }

    private void CheckResolutionChange()
    {
        // Outside play mode the size is recomputed every frame, so edits in the editor are picked
        // up straight away.
        if (renderCamera == null || renderCamera.pixelWidth != screenWidth || renderCamera.pixelHeight != screenHeight || !Application.isPlaying)
        {
            // Fetched once together; the component is expected to sit on the canvas object.
            if (canvas == null && canvasRT == null)
            {
                canvas = GetComponent<Canvas>();
                canvasRT = GetComponent<RectTransform>();
            }
            
            screenWidth = renderCamera != null ? renderCamera.pixelWidth : Screen.width;
            screenHeight = renderCamera != null ? renderCamera.pixelHeight : Screen.height;

            float scaleFactorFromOrtho = 0.01f;
            if (renderCamera != null)
            {
                // Canvas units per screen pixel, so the canvas matches the camera's visible
                // height. Example: orthographic size 5 at 1000 pixels high gives 5*2*100/1000 =
                // 1.0.
                scaleFactorFromOrtho = (renderCamera.orthographicSize * 2) * PIXELS_PER_UNIT / screenHeight;
            }
            
            canvasRT.sizeDelta = new Vector2(screenWidth * scaleFactorFromOrtho, screenHeight * scaleFactorFromOrtho);
        }
    }
}
