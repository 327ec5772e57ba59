/*
 * Plays a radio-wave burst around an earpiece. The wave parent is hidden until Play starts the
 * coroutine. Each cycle fades every wave from alpha 0 to 1 with LeanTween, holds it, then fades it
 * back to 0. The parent is rotated between cycles and hidden again at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Earpiece : MonoBehaviour
{
    public SpriteRenderer earpieceSR;

    public SpriteRenderer[] radioWaveSRArray;

    public GameObject radioWaveParentGO; // Easier than rotating all the waves.

    public float fullAlphaDelay = 0.25f;

    public float fadeInTime = 0.1f;

    public int amountOfTimesToPlay = 2;

    private void Awake()
    {
        SceneToolbox.SetActive(radioWaveParentGO.gameObject, false);
    }

    public void Play()
    {
        // Stops any burst already running so a new Play restarts the animation instead of
        // overlapping it.
        StopAllCoroutines();
        StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
        int timesPlayed = 0;

        SceneToolbox.SetActive(radioWaveParentGO.gameObject, true);
        RandomOrientation();

        // Each cycle lasts fadeInTime + fullAlphaDelay + fadeInTime. With the defaults that is 0.1
        // + 0.25 + 0.1 = 0.45 s, so two plays last about 0.9 s.
        while (timesPlayed < amountOfTimesToPlay)
        {
            for (int i = 0; i < radioWaveSRArray.Length; ++i)
            {
                // Alpha is forced to 0 first so each fade-in starts from fully transparent,
                // whatever the previous tween left.
                radioWaveSRArray[i].color = ToolBox.ColorAlpha(radioWaveSRArray[i].color, 0f);

                LeanTween.alpha(radioWaveSRArray[i].gameObject, 1f, fadeInTime);
            }

            yield return new WaitForSeconds(fadeInTime + fullAlphaDelay);

            for (int i = 0; i < radioWaveSRArray.Length; ++i)
            {
                radioWaveSRArray[i].color = ToolBox.ColorAlpha(radioWaveSRArray[i].color, 1f);

                LeanTween.alpha(radioWaveSRArray[i].gameObject, 0f, fadeInTime);
            }

            yield return new WaitForSeconds(fadeInTime);

            timesPlayed++;
            radioWaveParentGO.transform.rotation = Quaternion.Euler(0f, 0f, radioWaveParentGO.transform.rotation.eulerAngles.z + 50f); // Rotate a little so it has a little variation
        }

        SceneToolbox.SetActive(radioWaveParentGO.gameObject, false);
    }

    private void RandomOrientation()
    {
        // Gives each burst a random starting angle between 0 and 360 degrees about the z axis.
        radioWaveParentGO.transform.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360f));
    }
}
