/*
 * Animates the weekly results background. The panel lights pulse through looping colour tweens,
 * and the clouds animation starts at a random point. A coroutine moves a lit lamp along paired
 * left and right lamp rows every 0.4 seconds. The step index runs one past the last lamp pair, so
 * the middle lamp gets its own turn before the cycle restarts.
 */
using System.Collections;
using UnityEngine;

public class WeeklyResultsScreenBackgroundAnimator : MonoBehaviour
{
    public UnityEngine.SpriteRenderer[] panelLightArray;
    public UnityEngine.SpriteRenderer[] leftLightsArray;
    public UnityEngine.SpriteRenderer[] rightLightsArray;
    public UnityEngine.SpriteRenderer middleLightSR;
    public UnityEngine.Animation cloudsAnimation;

    public Color panelOffColor = Color.black;

    public SpriteCollection spriteCollection;

    /// <summary>
    /// Ranges from 0 to leftLightsArray.Length; the top value lights only the middle lamp.
    /// </summary>
    private int lightArrayIndex;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(AnimateLights());

        for (int i = 0; i < panelLightArray.Length; i++)
        {
            // Ping-pong looping fades each panel to panelOffColor over 1.5 seconds and back again,
            // over and over.
            var tween = LeanTween.color(panelLightArray[i].gameObject, panelOffColor, 1.5f);
            tween.setLoopPingPong();
        }

        // Starting at a random normalized time between 0.1 and 1.0 keeps the clouds from always
        // beginning on the same frame.
        cloudsAnimation[cloudsAnimation.clip.name].normalizedTime = UnityEngine.Random.Range(0.1f, 1.0f);
        cloudsAnimation.Play();
    }

    IEnumerator AnimateLights()
    {
        while (true)
        {
            yield return new UnityEngine.WaitForSeconds(0.4f);
            // Example with 3 lamp pairs: the index goes 1, 2, then 3 (the middle lamp), then 4
            // exceeds 3 and wraps to 0, so each full cycle has four steps.
            lightArrayIndex++;

            if (lightArrayIndex > leftLightsArray.Length)
            {
                lightArrayIndex = 0;
            }

            UpdateLights();
        }
    }

    private void UpdateLights()
    {
        // Both sprites are looked up by name on every step.
        var onSprite = spriteCollection.GetSpriteByName("Background-lamp_light");
        var offSprite = spriteCollection.GetSpriteByName("Background-lamp");

        // The right row is indexed with the left row's positions, so it needs at least as many
        // lamps as the left row.
        for (int i = 0; i < leftLightsArray.Length; i++)
        {
            if (lightArrayIndex == i)
            {
                leftLightsArray[i].sprite = onSprite;
                rightLightsArray[i].sprite = onSprite;
            }
            else
            {
                leftLightsArray[i].sprite = offSprite;
                rightLightsArray[i].sprite = offSprite;
            }
        }

        if (lightArrayIndex == leftLightsArray.Length)
        {
            middleLightSR.sprite = onSprite;
        }
        else
        {
            middleLightSR.sprite = offSprite;
        }
    }
}
