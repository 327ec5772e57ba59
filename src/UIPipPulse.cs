/*
 * Pulses an image's colour between two backing colours while the object is enabled, starting on
 * enable and stopping on disable. isPlaying keeps repeated Play or Stop calls from restarting or
 * double-cancelling the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPipPulse : MonoBehaviour
{
    // Exposed Components
    public Image mainImage = null;
    public Color backingColor1 = default(Color);
    public Color backingColor2 = default(Color);

    private bool isPlaying = false;

    private void OnEnable()
    {
        Play();
    }

    private void OnDisable()
    {
        Stop();
    }

    public void Play()
    {
        if (!isPlaying) {
            float tweenTime = 0.3f;

            LeanTween.cancel(mainImage.gameObject);

            // The colour is set to the first colour before tweening, so each pulse starts from a
            // known value.
            mainImage.color = backingColor1;
            // Eases to the second colour over 0.3 s and back, looping until Stop cancels it.
            LeanTween.color(mainImage.rectTransform, backingColor2, tweenTime)
                .setEase(LeanTweenType.easeInOutQuad)
                .setLoopPingPong();

            isPlaying = true;
        }
    }

    public void Stop()
    {
        if (isPlaying) {
            LeanTween.cancel(mainImage.gameObject);
            isPlaying = false;
        }
    }
}
