using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public static class AudioHelper
{
	public static void FadeOutAndStop(PlaySoundResult soundResult, float fadeTime)
	{
		CoroutineUtils.instance.StartCoroutine(FadeOutAndStopCoroutine(soundResult, fadeTime));
	}

	/// <summary>
	/// Stops once the fade time has passed. The variation may be gone by then, which is why it is
	/// checked for null.
	/// </summary>
	public static IEnumerator FadeOutAndStopCoroutine(PlaySoundResult soundResult, float fadeTime)
	{
		soundResult.ActingVariation.FadeOutNow(fadeTime);
		yield return new WaitForSeconds(fadeTime);
		//make sure we do not fire playback stopped events...because this was done intentionally
		if (soundResult.ActingVariation != null)
		{
			soundResult.ActingVariation.Stop(false, false);
		}
	}
}
