/*
 * Shows a face for a mood clamped to -2..2, mapping each value to an angry, neutral or happy
 * sprite. It plays show, hide and change animations, and forwards the end of the show or hide
 * animation to the caller's action.
 */
using System;
using UnityEngine;

public class Impression : MonoBehaviour
{
	public AnimationPlayer anim;
	public UIImage faceImage;

	public int impressionValue;
	Action onAnimComplete;

	public void Populate(int mood, Action onIntroComplete)
	{
		SceneToolbox.SetActive(this.gameObject, true);

		// The clamped value is stored first, so UpdateImpressionValue sees no change and the intro
		// skips the changed animation.
		this.impressionValue = Mathf.Clamp(mood, -2, 2);

		UpdateImpressionValue(mood);

		onAnimComplete = onIntroComplete;
		anim.Play("Show Impression", AnimationDirection.Forward, AnimationCompleteCallback);
	}

	public void Hide(Action onAnimComplete)
	{
		this.onAnimComplete = onAnimComplete;
		anim.Play("Hide Impression", AnimationDirection.Forward, AnimationCompleteCallback);
	}

	void AnimationCompleteCallback(string clipName)
	{
		if (onAnimComplete != null)
		{
			onAnimComplete();
		}
	}

	/// <summary>
	/// Out-of-range moods are clamped, so for example 5 shows happy_2.
	/// </summary>
	public void UpdateImpressionValue(int mood)
	{
		mood = Mathf.Clamp(mood, -2, 2);

		if (mood != impressionValue)
		{
			anim.Play("Impression Changed", AnimationDirection.Forward);
		}

		this.impressionValue = mood;

		string faceSprite = "neutral";
		switch (mood)
		{
			case -2:
				faceSprite = "angry_2";
				break;
			case -1:
				faceSprite = "angry_1";
				break;

			case 0:
				faceSprite = "neutral";
				break;

			case 1:
				faceSprite = "happy_1";
				break;
			case 2:
				faceSprite = "happy_2";
				break;
		}

		faceImage.ChangeSprite(faceSprite);
	}
}
