/*
 * Blinks two groups of neon images in turn: while one group is white, the other shows
 * neonOffColor, and they swap every interval. Regular mode steps every 0.75 seconds and fast mode
 * every 0.25 seconds. Each mode passes the running neonCoroutine to SafeStopCoroutine before
 * starting a new loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WheelOfDestinyLightsAnimator : WheelOfFortuneLightsAnimator
{
	public Image[]      neonOuterSpriteArray;

	/// <summary>
	/// Kept on the object rather than in the coroutine, so a restarted loop continues the current
	/// phase instead of resetting it.
	/// </summary>
	private bool        outerNeonOn = true;

	protected override void PlayRegularNeon()
	{
		// Regular mode does not restart while it is already playing. Fast mode always restarts and
		// clears the flag, so a later regular call switches back.
		if (!this.playingRegularNeon)
		{
			SafeStopCoroutine(this.neonCoroutine);
			this.playingRegularNeon = true;
			this.neonCoroutine = StartCoroutine(NeonAnimationCoroutine(0.75f));
		}
	}

	protected override void PlayFastNeon()
	{
		SafeStopCoroutine(this.neonCoroutine);
		this.playingRegularNeon = false;
		this.neonCoroutine = StartCoroutine(NeonAnimationCoroutine(0.25f));
	}

	protected override IEnumerator NeonAnimationCoroutine(float interval)
	{
		while (true)
		{
			Color outerNeonColor = this.outerNeonOn ? Color.white : this.neonOffColor;
			Color innerNeonColor = this.outerNeonOn ? this.neonOffColor : Color.white;

			for (int i = 0; i < this.neonOuterSpriteArray.Length; ++i)
			{
				this.neonOuterSpriteArray[i].color = outerNeonColor;
			}

			for (int i = 0; i < this.neonInnerSpriteArray.Length; ++i)
			{
				this.neonInnerSpriteArray[i].color = innerNeonColor;
			}

			// Colours are set before the wait, so a newly started loop shows its phase at once.
			yield return new WaitForSeconds(interval);

			this.outerNeonOn = !this.outerNeonOn;
		}
	}
}
