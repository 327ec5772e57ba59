// Stand-in for the VHS camera post-process effect (VHSPostProcessEffect, an outside image effect asset;
// the game only sets its fields). Nothing is drawn headless; while enabled, its current fade moves toward
// targetFade over real time, as the game's CameraEffectController waits for.
using UnityEngine;

public class VHSPostProcessEffect : MonoBehaviour
{
    // Fade units per second of real time.
    private const float fadeSpeed = 1f;

    public float targetFade;
    public float fade;
    public float barAmount;
    public float desaturateAmount;
    public float noise;
    public bool jumpBars;

    private void Update()
    {
        fade = Mathf.MoveTowards(fade, targetFade, fadeSpeed * Time.unscaledDeltaTime);
    }
}
