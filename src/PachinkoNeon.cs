/*
 * Blinks three neon images: the frame blinks continuously, while the drop-button and cheat-button
 * blinks are started and stopped on demand by PachinkoGame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PachinkoNeon : MonoBehaviour 
{
    public Image outerFrameNeon;
    public Image dropButtonNeon;
    public Image cheatButtonNeon;

    /// <summary>
    /// A non-null handle means that blink is running; this makes the Animate methods do nothing
    /// when called twice, and the Stop methods do nothing when nothing is running.
    /// </summary>
    Coroutine dropCoroutine;
    Coroutine cheatCoroutine;

    #region Public Methods
    public void Populate()
    {
        StopAnimatingDropNeon();
        StopAnimatingCheatNeon();
        // Also stops the frame blink, which has no stored handle, so calling Populate again does
        // not stack frame coroutines.
        StopAllCoroutines();
        dropCoroutine = null;
        cheatCoroutine = null;

        StartCoroutine(NeonAnimation(outerFrameNeon, 1f));
    }

    public void AnimateDropNeon()
    {
        if (dropCoroutine == null)
        {
            dropCoroutine = StartCoroutine(NeonAnimation(dropButtonNeon, 0.5f));
        }
    }

    /// <summary>
    /// Hides the image when stopping, so it never stays lit halfway through a blink.
    /// </summary>
    public void StopAnimatingDropNeon()
    {
        if (dropCoroutine != null)
        {
            StopCoroutine(dropCoroutine);
            SceneToolbox.SetActive(dropButtonNeon.gameObject, false);
            dropCoroutine = null;
        }
    }

    public void AnimateCheatNeon()
    {
        if (cheatCoroutine == null)
        {
            cheatCoroutine = StartCoroutine(NeonAnimation(cheatButtonNeon, 0.25f));
        }
    }

    public void StopAnimatingCheatNeon()
    {
        if (cheatCoroutine != null)
        {
            StopCoroutine(cheatCoroutine);
            SceneToolbox.SetActive(cheatButtonNeon.gameObject, false);
            cheatCoroutine = null;
        }
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Starts the image hidden and flips it every interval, so it first lights after one interval;
    /// for example, at 0.5 seconds it is on from 0.5 to 1.0.
    /// </summary>
    IEnumerator NeonAnimation(Image imageToActivate, float interval)
    {
        bool on = false;
        SceneToolbox.SetActive(imageToActivate.gameObject, false);

        while (true)
        {
            yield return new WaitForSeconds(interval);

            // Toggle on and off
            on = !on;
            SceneToolbox.SetActive(imageToActivate.gameObject, on);
        }
    }
    #endregion
}
