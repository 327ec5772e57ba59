/*
 * Captures the current screen into a sprite shown in the picture frame, keeping the save and share
 * buttons hidden until the capture finishes. Each capture destroys the previous sprite and texture
 * first, so only one is held at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenshotScreen : MonoBehaviour
{
    public PauseMenu pauseMenu;
    public Image pictureFrameSprite;
    public Button saveButton, twitterButton, facebookButton;

    const int maxHeight = 400;

    Texture2D screenshotTexture;
    Sprite screenshotSprite;

    public void Populate()
    {
        SceneToolbox.SetActive(saveButton.gameObject, false);
        SceneToolbox.SetActive(twitterButton.gameObject, false);
        SceneToolbox.SetActive(facebookButton.gameObject, false);

        StartCoroutine(TakeScreenshot());
    }

    public void BackToPauseMenu()
    {
        pauseMenu.MainScreen();
    }

    IEnumerator TakeScreenshot()
    {
        // ReadPixels must run after the frame is rendered, hence the wait for the end of the
        // frame.
        yield return new WaitForEndOfFrame();

        Rect sourceRect = new Rect(0, 0, Screen.width, Screen.height);

        // The frame's sprite is cleared before the old sprite is destroyed, so the image never
        // points at a destroyed object.
        pictureFrameSprite.sprite = null;
        if (screenshotSprite != null) Destroy(screenshotSprite);
        if (screenshotTexture != null) Destroy(screenshotTexture);

        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        screenshotTexture = tex;

        tex.ReadPixels(sourceRect, 0, 0);

        int x = Mathf.FloorToInt(sourceRect.x);
        int y = Mathf.FloorToInt(sourceRect.x);
        int width = Mathf.FloorToInt(Screen.width);
        int height = Mathf.FloorToInt(Screen.height);

        Color[] pix = tex.GetPixels(x, y, width, height);

        for (int i = 0; i < pix.Length; ++i)
        {
            // Alpha is forced to 1 so the captured image shows fully opaque.
            pix[i].a = 1;
        }
        tex.SetPixels(pix);
        // Apply uploads the edited pixels to the GPU before the sprite uses the texture.
        tex.Apply();

        screenshotSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        pictureFrameSprite.sprite = screenshotSprite;
        
        SceneToolbox.SetActive(saveButton.gameObject, true);
        SceneToolbox.SetActive(twitterButton.gameObject, true);
        SceneToolbox.SetActive(facebookButton.gameObject, true);
    }
}
