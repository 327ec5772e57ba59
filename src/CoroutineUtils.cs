using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs delayed actions on one shared object that is made on first use and kept across scene
/// loads, so a delay outlives the screen or object that asked for it. Each call returns the
/// running Coroutine, which CoroutineUtils.instance.StopCoroutine stops.
/// </summary>
public class CoroutineUtils : AutoSingletonBehaviour<CoroutineUtils>
{
    /// <summary>
    /// Game time: scaled by Time.timeScale, so it stands still while the game is paused.
    /// </summary>
    public static Coroutine AfterGameSecondsCoroutine(float seconds, Action action)
    {
        return instance.StartCoroutine(instance.AfterGameSeconds(seconds, action));
    }

    /// <summary>
    /// Scaled seconds, counted frame by frame from Time.deltaTime.
    /// </summary>
    public static Coroutine AfterSecondsCoroutine(float seconds, Action action)
    {
        return instance.StartCoroutine(instance.AfterSeconds(seconds, action));
    }

    /// <summary>
    /// Real time: unscaled, so it runs on while the game is paused.
    /// </summary>
    public static Coroutine AfterRealSecondsCoroutine(float seconds, Action action)
    {
        return instance.StartCoroutine(instance.AfterRealSeconds(seconds, action));
    }

    public static Coroutine OnNextFrameCoroutine(Action action)
    {
        return instance.StartCoroutine(instance.OnNextFrame(action));
    }

    public static Coroutine WaitForFixedUpdatesCoroutine(int count, Action action)
    {
        return instance.StartCoroutine(instance.WaitForFixedUpdates(count, action));
    }

    private IEnumerator AfterGameSeconds(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    private IEnumerator AfterSeconds(float seconds, Action action)
    {
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }
        action();
    }

    private IEnumerator AfterRealSeconds(float seconds, Action action)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        action();
    }

    private IEnumerator OnNextFrame(Action action)
    {
        yield return null;
        action();
    }

    private IEnumerator WaitForFixedUpdates(int count, Action action)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        action();
    }
}
