/*
 * Pulses an alert image by ping-ponging its colour between two backing colours and its scale
 * between 0.9 and 1.025. Each leg of both loops takes 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventAlert : MonoBehaviour {

    // Inspector assigned
    public Image mainImage;
    public Color backingColor1;
    public Color backingColor2;

    /// <summary>
    /// Guards against starting a second pair of endless loops on top of the running ones.
    /// </summary>
    bool isPlaying;
    public void Play ()
    {
        if (isPlaying == false)
        {
            float animTime = 0.3f;
            LeanTweenType easeType = LeanTweenType.linear;

            Vector3 scaleTo = new Vector3(1.025f, 1.025f, 1f);

            mainImage.color = backingColor1;

            LTDescr backingTween = LeanTween.color(mainImage.rectTransform, backingColor2, animTime);
            backingTween.setLoopPingPong();

            // The scale is reset to 0.9 so that each Play loops over the same range.
            mainImage.rectTransform.localScale = new Vector3(0.9f, 0.9f, 1.0f);

            LTDescr scaleTween = LeanTween.scale(mainImage.gameObject, scaleTo, animTime);
            scaleTween.setEase(easeType);
            scaleTween.setLoopPingPong();

            isPlaying = true;
        }
    }

    public void Stop ()
    {
        if (isPlaying == true)
        {
            // Both tweens run on mainImage's GameObject, so this one cancel stops both loops and
            // leaves the colour and scale wherever they were.
            LeanTween.cancel(mainImage.gameObject);
            isPlaying = false;
        }
    }

}
