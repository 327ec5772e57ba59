// Stand-in for LeanTween (LeanTween): the tween calls the game makes. Each call makes an LTDescr that a
// hidden runner (a MonoBehaviour on a DontDestroyOnLoad GameObject made on first use) steps every frame
// in game time until it ends; cancel, pause and resume act on the tweens of a GameObject or on one id.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;
    private static LeanTweenRunner runner;

    // ---- moving ----

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.position), v => trans.position = v.ToVector3(), TweenValue.Of(to));
    }

    /// <summary>
    /// Moves a UI element's anchored position.
    /// </summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, time, () => TweenValue.Of(rectTrans.anchoredPosition3D), v => rectTrans.anchoredPosition3D = v.ToVector3(), TweenValue.Of(to));
    }

    public static LTDescr move(GameObject gameObject, LTBezierPath path, float time)
    {
        Transform trans = gameObject.transform;
        LTDescr descr = Add(gameObject, time, null, v => trans.position = v.ToVector3(), default(TweenValue));
        descr.evaluate = r => TweenValue.Of(path.point(r));
        return descr;
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.position.y), v =>
        {
            Vector3 p = trans.position;
            trans.position = new Vector3(p.x, v.x, p.z);
        }, TweenValue.Of(to));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localPosition), v => trans.localPosition = v.ToVector3(), TweenValue.Of(to));
    }

    public static LTDescr moveLocal(GameObject gameObject, LTBezierPath path, float time)
    {
        Transform trans = gameObject.transform;
        LTDescr descr = Add(gameObject, time, null, v => trans.localPosition = v.ToVector3(), default(TweenValue));
        descr.evaluate = r => TweenValue.Of(path.point(r));
        return descr;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localPosition.x), v =>
        {
            Vector3 p = trans.localPosition;
            trans.localPosition = new Vector3(v.x, p.y, p.z);
        }, TweenValue.Of(to));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localPosition.y), v =>
        {
            Vector3 p = trans.localPosition;
            trans.localPosition = new Vector3(p.x, v.x, p.z);
        }, TweenValue.Of(to));
    }

    // ---- scaling ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localScale), v => trans.localScale = v.ToVector3(), TweenValue.Of(to));
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localScale.x), v =>
        {
            Vector3 s = trans.localScale;
            trans.localScale = new Vector3(v.x, s.y, s.z);
        }, TweenValue.Of(to));
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localScale.y), v =>
        {
            Vector3 s = trans.localScale;
            trans.localScale = new Vector3(s.x, v.x, s.z);
        }, TweenValue.Of(to));
    }

    // ---- rotating ----

    /// <summary>
    /// Turns by the given degrees about a world axis.
    /// </summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform trans = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return Add(gameObject, time, () =>
        {
            start = trans.rotation;
            return TweenValue.Of(0f);
        }, v => trans.rotation = Quaternion.AngleAxis(v.x, axis) * start, TweenValue.Of(add));
    }

    public static LTDescr rotateAround(RectTransform rectTrans, Vector3 axis, float add, float time)
    {
        return rotateAround(rectTrans.gameObject, axis, add, time);
    }

    /// <summary>
    /// Turns by the given degrees about an axis of the object's own space.
    /// </summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform trans = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return Add(gameObject, time, () =>
        {
            start = trans.localRotation;
            return TweenValue.Of(0f);
        }, v => trans.localRotation = start * Quaternion.AngleAxis(v.x, axis), TweenValue.Of(add));
    }

    /// <summary>
    /// Turns the local Euler angles to the given ones, each the short way round.
    /// </summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        LTDescr descr = Add(gameObject, time, null, v => trans.localEulerAngles = v.ToVector3(), TweenValue.Of(to));
        descr.begin = () =>
        {
            Vector3 start = trans.localEulerAngles;
            descr.to = TweenValue.Of(new Vector3(start.x + ShortAngle(start.x, to.x), start.y + ShortAngle(start.y, to.y), start.z + ShortAngle(start.z, to.z)));
            return TweenValue.Of(start);
        };
        return descr;
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () => TweenValue.Of(trans.localEulerAngles.z), v =>
        {
            Vector3 e = trans.localEulerAngles;
            trans.localEulerAngles = new Vector3(e.x, e.y, v.x);
        }, TweenValue.Of(to));
    }

    // ---- colour and alpha ----

    /// <summary>
    /// Fades the alpha of the object's sprite, or of its UI graphic.
    /// </summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, () => TweenValue.Of(GetColor(gameObject).a), v =>
        {
            Color c = GetColor(gameObject);
            SetColor(gameObject, new Color(c.r, c.g, c.b, v.x));
        }, TweenValue.Of(to));
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return alpha(rectTrans.gameObject, to, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, () => TweenValue.Of(canvasGroup.alpha), v => canvasGroup.alpha = v.x, TweenValue.Of(to));
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Add(gameObject, time, () => TweenValue.Of(GetColor(gameObject)), v => SetColor(gameObject, v.ToColor()), TweenValue.Of(to));
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return color(rectTrans.gameObject, to, time);
    }

    // ---- plain values, handed to setOnUpdate ----

    /// <summary>
    /// A value tween that belongs to no GameObject (cancelled by its id only).
    /// </summary>
    public static LTDescr value(float from, float to, float time)
    {
        return AddValue(null, time, TweenValue.Of(from), TweenValue.Of(to));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return AddValue(gameObject, time, TweenValue.Of(from), TweenValue.Of(to));
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return AddValue(gameObject, time, TweenValue.Of(from), TweenValue.Of(to));
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        return AddValue(gameObject, time, TweenValue.Of(from), TweenValue.Of(to));
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        return AddValue(gameObject, time, TweenValue.Of(from), TweenValue.Of(to));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return AddValue(gameObject, time, TweenValue.Of(from), TweenValue.Of(to)).setOnUpdate(callOnUpdate);
    }

    // ---- control ----

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (LTDescr descr in tweens.ToArray())
        {
            if (descr.target == gameObject)
            {
                Stop(descr, callOnComplete);
            }
        }
    }

    public static void cancel(GameObject gameObject, int uniqueId, bool callOnComplete)
    {
        foreach (LTDescr descr in tweens.ToArray())
        {
            if (descr.target == gameObject && descr.uniqueId == uniqueId)
            {
                Stop(descr, callOnComplete);
            }
        }
    }

    public static void cancel(int uniqueId)
    {
        foreach (LTDescr descr in tweens.ToArray())
        {
            if (descr.uniqueId == uniqueId)
            {
                Stop(descr, false);
            }
        }
    }

    public static bool isTweening(GameObject gameObject)
    {
        foreach (LTDescr descr in tweens)
        {
            if (descr.target == gameObject && !descr.paused)
            {
                return true;
            }
        }
        return false;
    }

    public static void pause(GameObject gameObject)
    {
        foreach (LTDescr descr in tweens)
        {
            if (descr.target == gameObject)
            {
                descr.paused = true;
            }
        }
    }

    public static void resume(GameObject gameObject)
    {
        foreach (LTDescr descr in tweens)
        {
            if (descr.target == gameObject)
            {
                descr.paused = false;
            }
        }
    }

    // ---- the frame loop ----

    /// <summary>
    /// Steps every running tween by one frame; called by the runner's Update.
    /// </summary>
    internal static void Update()
    {
        foreach (LTDescr descr in tweens.ToArray())
        {
            if (descr.finished || descr.paused)
            {
                continue;
            }
            if (descr.hasTarget && descr.target == null)
            {
                // Its GameObject was destroyed: the tween goes with it.
                Stop(descr, false);
                continue;
            }
            if (descr.Step())
            {
                Stop(descr, true);
            }
        }
    }

    private static void Stop(LTDescr descr, bool callOnComplete)
    {
        if (descr.finished)
        {
            return;
        }
        descr.finished = true;
        tweens.Remove(descr);
        if (callOnComplete)
        {
            descr.Complete();
        }
    }

    private static LTDescr Add(GameObject gameObject, float time, Func<TweenValue> begin, Action<TweenValue> write, TweenValue to)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }

        LTDescr descr = new LTDescr();
        lastId++;
        descr.id = lastId;
        descr.uniqueId = lastId;
        descr.time = time;
        descr.target = gameObject;
        descr.hasTarget = !ReferenceEquals(gameObject, null);
        descr.begin = begin;
        descr.write = write;
        descr.to = to;
        tweens.Add(descr);
        return descr;
    }

    private static LTDescr AddValue(GameObject gameObject, float time, TweenValue from, TweenValue to)
    {
        LTDescr descr = Add(gameObject, time, null, null, to);
        descr.fromValue = from;
        return descr;
    }

    private static Color GetColor(GameObject gameObject)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            return sprite.color;
        }
        Graphic graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null)
        {
            return graphic.color;
        }
        // An object with neither a SpriteRenderer nor a UI Graphic reads as white in this stub,
        // and SetColor then changes nothing, so alpha and color tweens on such an object run
        // without visible effect; real LeanTween tweens the colour of the object's Renderer
        // material instead.
        return Color.white;
    }

    private static void SetColor(GameObject gameObject, Color color)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = color;
            return;
        }
        Graphic graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.color = color;
        }
    }

    private static float ShortAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta < -180f)
        {
            delta += 360f;
        }
        return delta;
    }
}

/// <summary>
/// The hidden component whose Update drives every LeanTween tween in the frame loop.
/// </summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Update();
    }
}
