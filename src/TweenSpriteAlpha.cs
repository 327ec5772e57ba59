/*
 * Fades the attached SpriteRenderer's alpha with LeanTween as soon as the component wakes, using
 * the same settings and restart rules as the Image version. Play cancels its previous tween before
 * starting again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class TweenSpriteAlpha : MonoBehaviour
{
    public LeanTweenType playStyle = LeanTweenType.once;

    public float from = 0;
    public float to = 1;
    public float duration = 1;
    public AnimationCurve animationCurve = null;
    public float delay = 0;

    LTDescr tween;

    void Awake()
    {
        Play();
    }

    public void Play()
    {
        if (tween != null)
        {
            LeanTween.cancel(tween.uniqueId);
        }

        var image = GetComponent<SpriteRenderer>();
        // Resetting the colour's alpha to from gives the tween a fixed starting point on every
        // Play.
        image.color = ToolBox.ColorAlpha(image.color, from);

        // The tween targets the GameObject, not a RectTransform, since sprites have none.
        tween = LeanTween.alpha(gameObject, to, duration);

        tween.setDelay(delay);
        tween.setEase(animationCurve);

        // pingPong and clamp set looping; any other style falls through to a single play.
        switch (playStyle)
        {
            case LeanTweenType.pingPong:
                tween.setLoopPingPong();
                break;
            case LeanTweenType.clamp:
                tween.setLoopClamp();
                break;
            default:
                tween.setLoopOnce();
                break;
        }
    }
}
