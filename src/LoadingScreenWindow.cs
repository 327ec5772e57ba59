/*
 * Animates a loading-screen panel in or out. Hiding collapses its scale and hides its contents.
 * Showing scales it back to one with an overshoot ease, optionally behind a cover that flashes in
 * before the contents appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenWindow : MonoBehaviour
{
    public RectTransform cover;
    public GameObject contents;

    public float scaleTime = 0.3f;

    private Image windowBackground;

    public void ShowWindow(bool show)
    {
        if (!show)
        {
            this.transform.localScale = SceneToolbox.UIVec3Zero();
            SceneToolbox.SetActive(contents, false);
        }
        else
        {
            // With a cover, the cover fades in over 0.2 seconds and then the contents and
            // background appear. The cover then fades back out over 0.25 seconds, starting at 0.25
            // seconds.
            windowBackground = this.GetComponent<Image>();
            if (windowBackground != null) windowBackground.enabled = false;
            if (cover != null)
            {
                cover.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.0f);
                LeanTween.alpha(cover, 1f, 0.2f).setOnComplete(() =>
                {
                    SceneToolbox.SetActive(contents, true);
                    if (windowBackground != null) windowBackground.enabled = true;
                });
                LeanTween.alpha(cover, 0.0f, 0.25f).setDelay(0.25f);
            }
            else
            {
                SceneToolbox.SetActive(contents, true);
                if (windowBackground != null) windowBackground.enabled = true;
            }
            LeanTween.scale(this.gameObject, Vector3.one, scaleTime).setEase(LeanTweenType.easeOutBack);
        }
    }
}
