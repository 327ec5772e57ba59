// Stand-in for LeanTween (LTDescr): one running tween and its set... chain. The tween moves its target's
// value over game time in the frame loop (LeanTween's hidden runner steps it each frame), applies its
// ease, honours delay, loops and the passed time, and calls its callbacks when due.
using System;
using UnityEngine;

public class LTDescr
{
    public int id;
    public int uniqueId;
    public float time;

    internal GameObject target;
    internal bool hasTarget;
    internal bool paused;
    internal bool finished;

    internal Func<TweenValue> begin;
    internal Func<float, TweenValue> evaluate;
    internal Action<TweenValue> write;
    internal TweenValue fromValue;
    internal TweenValue to;

    private float delay;
    private float passed;
    private bool started;
    private bool forward = true;
    private bool useUnscaledTime;
    private LeanTweenType easeType = LeanTweenType.linear;
    private AnimationCurve easeCurve;
    private float overshoot = 1f;
    private LeanTweenType loopType = LeanTweenType.once;
    // Passes (runs from one end to the other) still to play, counting the current one; -1 is forever.
    private int passes = 1;
    private bool onCompleteOnRepeat;

    private Action onComplete;
    private Action<object> onCompleteObject;
    private object onCompleteParam;
    private Action onStart;
    private Action<float> onUpdateFloat;
    private Action<Vector2> onUpdateVector2;
    private Action<Vector3> onUpdateVector3;
    private Action<Color> onUpdateColor;

    /// <summary>
    /// Where the tween started (read when it began, after its delay).
    /// </summary>
    public Vector3 from
    {
        get { return fromValue.ToVector3(); }
    }

    /// <summary>
    /// 1 while the tween runs from start to end, -1 while a ping-pong runs back.
    /// </summary>
    public float direction
    {
        get { return forward ? 1f : -1f; }
    }

    public LTDescr pause()
    {
        paused = true;
        return this;
    }

    public LTDescr resume()
    {
        paused = false;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setPassed(float passed)
    {
        this.passed = passed;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        useUnscaledTime = useUnScaledTime;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        easeCurve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        this.easeCurve = easeCurve;
        return this;
    }

    public LTDescr setEaseInBack() { return setEase(LeanTweenType.easeInBack); }

    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }

    public LTDescr setEaseInCubic() { return setEase(LeanTweenType.easeInCubic); }

    public LTDescr setEaseOutCubic() { return setEase(LeanTweenType.easeOutCubic); }

    public LTDescr setEaseInOutCubic() { return setEase(LeanTweenType.easeInOutCubic); }

    public LTDescr setOvershoot(float overshoot)
    {
        this.overshoot = overshoot;
        return this;
    }

    public LTDescr setLoopType(LeanTweenType loopType)
    {
        this.loopType = loopType;
        return this;
    }

    public LTDescr setLoopOnce()
    {
        loopType = LeanTweenType.once;
        passes = 1;
        return this;
    }

    public LTDescr setLoopClamp()
    {
        loopType = LeanTweenType.clamp;
        // Sets endless passes even after setLoopCount or setRepeat gave a count, so that count is
        // lost; LeanTween's setLoopClamp makes the loop endless only when no count was set.
        passes = -1;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        loopType = LeanTweenType.pingPong;
        // As with setLoopClamp, any count set before is replaced by endless passes here, where
        // LeanTween keeps it.
        passes = -1;
        return this;
    }

    /// <summary>
    /// Plays there and back the given number of times.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        loopType = LeanTweenType.pingPong;
        passes = loops > 0 ? loops * 2 : -1;
        return this;
    }

    public LTDescr setLoopCount(int loopCount)
    {
        // Leaves the loop type alone, so on a tween still set to play once Step ends after the
        // first pass whatever the count; LeanTween's setLoopCount also switches the loop type to
        // clamp.
        passes = loopCount > 0 ? loopCount : -1;
        return this;
    }

    /// <summary>
    /// Plays the given number of passes; a tween that was playing once restarts from its start
    /// for each.
    /// </summary>
    public LTDescr setRepeat(int repeat)
    {
        passes = repeat > 0 ? repeat : -1;
        if (loopType == LeanTweenType.once)
        {
            loopType = LeanTweenType.clamp;
        }
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// A callback that takes the completion parameter (setOnCompleteParam).
    /// </summary>
    public LTDescr setOnComplete(Action<object> onComplete)
    {
        onCompleteObject = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
    {
        onCompleteObject = onComplete;
        this.onCompleteParam = onCompleteParam;
        return this;
    }

    public LTDescr setOnCompleteParam(object onCompleteParam)
    {
        this.onCompleteParam = onCompleteParam;
        return this;
    }

    public LTDescr setOnCompleteOnRepeat(bool isOn)
    {
        onCompleteOnRepeat = isOn;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        onUpdateVector2 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        onUpdateVector3 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    /// <summary>
    /// Advances the tween by one frame. Answers true when it has ended; its completion callbacks
    /// are then due (Complete).
    /// </summary>
    internal bool Step()
    {
        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
            delay = 0f;
        }

        if (!started)
        {
            started = true;
            if (begin != null)
            {
                fromValue = begin();
            }
            if (onStart != null)
            {
                onStart();
            }
        }

        passed += dt;
        while (true)
        {
            float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
            Apply(forward ? ratio : 1f - ratio);
            if (ratio < 1f)
            {
                return false;
            }

            if (passes > 0)
            {
                passes--;
            }
            if (passes == 0 || loopType == LeanTweenType.once)
            {
                return true;
            }

            passed = time > 0f ? passed - time : 0f;
            if (loopType == LeanTweenType.pingPong)
            {
                forward = !forward;
            }
            if (onCompleteOnRepeat)
            {
                CallOnComplete();
            }
            if (finished || time <= 0f)
            {
                // A callback cancelled it, or a zero-length loop would never leave this frame.
                return finished;
            }
        }
    }

    /// <summary>
    /// Runs the completion callbacks (at the end, or when cancelled with its completion wanted).
    /// </summary>
    internal void Complete()
    {
        CallOnComplete();
    }

    private void CallOnComplete()
    {
        if (onComplete != null)
        {
            onComplete();
        }
        if (onCompleteObject != null)
        {
            onCompleteObject(onCompleteParam);
        }
    }

    private void Apply(float ratio)
    {
        float eased = Ease(ratio);
        TweenValue value = evaluate != null ? evaluate(eased) : TweenValue.LerpUnclamped(fromValue, to, eased);
        if (write != null)
        {
            write(value);
        }
        if (onUpdateFloat != null)
        {
            onUpdateFloat(value.x);
        }
        if (onUpdateVector2 != null)
        {
            onUpdateVector2(new Vector2(value.x, value.y));
        }
        if (onUpdateVector3 != null)
        {
            onUpdateVector3(value.ToVector3());
        }
        if (onUpdateColor != null)
        {
            onUpdateColor(value.ToColor());
        }
    }

    private float Ease(float t)
    {
        if (easeCurve != null)
        {
            return easeCurve.Evaluate(t);
        }

        const float halfPi = Mathf.PI * 0.5f;
        float back = 1.70158f * overshoot;
        switch (easeType)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) * 0.5f;
            case LeanTweenType.easeInQuart:
                return t * t * t * t;
            case LeanTweenType.easeOutQuart:
                return 1f - Mathf.Pow(1f - t, 4f);
            case LeanTweenType.easeInOutQuint:
                return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - Mathf.Pow(2f - 2f * t, 5f) * 0.5f;
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(t * halfPi);
            case LeanTweenType.easeInOutSine:
                return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeOutCirc:
                return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
            {
                float u = t - 1f;
                return 1f + u * u * ((back + 1f) * u + back);
            }
            case LeanTweenType.easeInOutBack:
            {
                float s = back * 1.525f;
                if (t < 0.5f)
                {
                    float a = 2f * t;
                    return 0.5f * a * a * ((s + 1f) * a - s);
                }
                float b = 2f * t - 2f;
                return 0.5f * (b * b * ((s + 1f) * b + s) + 2f);
            }
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            case LeanTweenType.easeSpring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case LeanTweenType.punch:
                // Out to the target and back, swinging a little past the start and settling on it.
                return Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
            // Any ease type without a case here falls through to linear, so such a tween moves at
            // even speed in this stub; LeanTween gives each of its ease types its own curve.
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}

/// <summary>
/// A tweened value of up to four numbers: a float, a vector or a colour (r, g, b, a).
/// </summary>
internal struct TweenValue
{
    public float x;
    public float y;
    public float z;
    public float w;

    public TweenValue(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static TweenValue Of(float f) { return new TweenValue(f, 0f, 0f, 0f); }

    public static TweenValue Of(Vector3 v) { return new TweenValue(v.x, v.y, v.z, 0f); }

    public static TweenValue Of(Color c) { return new TweenValue(c.r, c.g, c.b, c.a); }

    public Vector3 ToVector3() { return new Vector3(x, y, z); }

    public Color ToColor() { return new Color(x, y, z, w); }

    public static TweenValue LerpUnclamped(TweenValue a, TweenValue b, float t)
    {
        return new TweenValue(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }
}
