// Stand-in for NGUI's tweens (UITweener): a component that, while enabled, runs its factor from 0 to 1
// over `duration` seconds of real (unscaled) time each frame, once, looping or ping-ponging, and hands the
// factor to its subclass to apply.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public Style style = Style.Once;

    public float duration = 1f;

    private float factor;
    private float direction = 1f;

    public float tweenFactor
    {
        get { return factor; }
    }

    public void ResetToBeginning()
    {
        factor = direction < 0f ? 1f : 0f;
        OnUpdate(factor);
    }

    protected virtual void Update()
    {
        float delta = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
        factor += delta * direction;

        if (style == Style.Loop)
        {
            if (factor > 1f)
            {
                factor -= Mathf.Floor(factor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f)
            {
                factor = 1f - (factor - Mathf.Floor(factor));
                direction = -direction;
            }
            else if (factor < 0f)
            {
                factor = -factor;
                factor -= Mathf.Floor(factor);
                direction = -direction;
            }
        }

        if (style == Style.Once && (factor > 1f || factor < 0f))
        {
            factor = Mathf.Clamp01(factor);
            OnUpdate(factor);
            enabled = false;
            return;
        }

        OnUpdate(factor);
    }

    /// <summary>
    /// Applies the tween at the given factor (0 = from, 1 = to).
    /// </summary>
    protected abstract void OnUpdate(float factor);
}
