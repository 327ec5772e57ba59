/*
 * Keeps a point count shown as a row of pip images and rates it as a GameResult through four
 * thresholds. Populate hides every pip, zeroes the count and raises onPopulate. UpdatePoints
 * lights or unlights pips with staggered scale tweens and sounds, then raises onPointsChanged with
 * the new count. PostGameAnimation pulses the whole bar, bulges each lit pip in turn while
 * reporting it through onPipAnimated, and calls the stored completion action once, one second
 * after the last pip's bulge begins.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniGameResultBar : MonoBehaviour
{
	public Image[] pointImages;

	/// <summary>
	/// Doubles as the index of the next unlit pip; it stays within 0..pointImages.Length.
	/// </summary>
	private int currentPoints;

	private Action AnimationCompleteDelegate;

	public Action<int, float> onPipAnimated;

	public Action onPopulate;

	public Action<int> onPointsChanged;

	public int poorPointsThreshold = 3;

	public int averagePointsThreshold = 5;

	public int goodPointsThreshold = 5;

	public int greatPointsThreshold = 8;

	public int points
	{
		get
		{
			return currentPoints;
		}
	}

	public void Populate()
	{
		for (int i = 0; i < pointImages.Length; i++)
		{
			SceneToolbox.SetActive(pointImages[i].gameObject, false);
		}
		currentPoints = 0;
		if (onPopulate != null)
		{
			onPopulate();
		}
	}

	public GameResult GetGameResult()
	{
		return GetGameResult(currentPoints);
	}

	public GameResult GetGameResult(int points)
	{
		// Checked from the highest threshold down, so the first one met wins; with the defaults, 2
		// gives Bad, 4 Poor, 6 Good and 9 Great.
		if (points >= greatPointsThreshold)
		{
			return GameResult.Great;
		}
		if (points >= goodPointsThreshold)
		{
			return GameResult.Good;
		}
		if (points >= averagePointsThreshold)
		{
			return GameResult.Average;
		}
		if (points >= poorPointsThreshold)
		{
			return GameResult.Poor;
		}
		return GameResult.Bad;
	}

	public Sprite GetNextPointSprite()
	{
		// Returns null once every pip is lit, because the next index would be out of range.
		if (currentPoints >= 0 && currentPoints < pointImages.Length)
		{
			return pointImages[currentPoints].sprite;
		}
		return null;
	}

	public void UpdatePoints(int amount)
	{
		if (amount > 0)
		{
			AddPoints(amount);
		}
		else if (amount < 0)
		{
			RemovePoints(Mathf.Abs(amount));
		}
		// Raised even for an amount of 0, and after clamping, so listeners always get the real
		// count.
		if (onPointsChanged != null)
		{
			onPointsChanged(currentPoints);
		}
	}

	public bool IsAtMaxPoints()
	{
		// AddPoints never goes past the pip count, so equality means the bar is full.
		return currentPoints == pointImages.Length;
	}

	public void PostGameAnimation(Action animationCompleteDelegate)
	{
		// The bar scales to 1.2 and back twice after a 0.25s delay, and the pip bulges start when
		// this finishes; a second call before then replaces the stored completion action.
		LTDescr tween = LeanTween.scale(base.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.25f);
		tween.setLoopPingPong();
		tween.setRepeat(2);
		tween.setDelay(0.25f);
		tween.setOnComplete(AnimatePostGamePoints);
		AnimationCompleteDelegate = animationCompleteDelegate;
	}

	public void PlaySoundEffectForCurrentPoint()
	{
		PlaySoundEffectForPoint(currentPoints);
	}

	public void PlaySoundEffectForPoint(int point)
	{
		// The point is formatted with two digits, so 3 gives compromise_light_03; if no such sound
		// group exists, the 07 sound plays instead.
		string soundName = $"compromise_light_{point:00}";
		if (!MasterAudio.SoundGroupExists(soundName))
		{
			soundName = "compromise_light_07";
		}
		MasterAudio.PlaySoundAndForget(soundName);
	}

	private void AddPoints(int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			// Points beyond the pip count are dropped, not stored.
			if (currentPoints >= pointImages.Length)
			{
				break;
			}
			Image image = pointImages[currentPoints];
			image.rectTransform.localScale = Vector3.zero;
			SceneToolbox.SetActive(image.gameObject, true);
			LTDescr tween = LeanTween.scale(image.gameObject, Vector3.one, 0.5f);
			tween.setEase(LeanTweenType.easeOutBack);
			tween.setDelay(i * 0.4f);
			// Copies the 1-based pip number now, because currentPoints has moved on by the time
			// the delayed tween starts.
			int pointNumber = currentPoints + 1;
			tween.setOnStart(delegate
			{
				PlaySoundEffectForPoint(pointNumber);
			});
			tween.setOvershoot(2f);
			currentPoints++;
		}
	}

	private void RemovePoints(int amount)
	{
		// Pips go out from the highest lit one downward, and removal stops at zero.
		for (int i = 0; i < amount && currentPoints > 0; i++)
		{
			currentPoints--;
			Image image = pointImages[currentPoints];
			image.rectTransform.localScale = Vector3.one;
			SceneToolbox.SetActive(image.gameObject, true);
			LTDescr tween = LeanTween.scale(image.gameObject, Vector3.zero, 0.5f);
			tween.setEase(LeanTweenType.easeInBack);
			tween.setDelay(i * 0.35f);
			tween.setOvershoot(2f);
			tween.setOnStart((Action)delegate
			{
				MasterAudio.PlaySoundAndForget("compromise_light_down");
			});
		}
	}

	private void AnimatePostGamePoints()
	{
		float totalDelay = 0f;
		for (int i = 0; i < currentPoints; i++)
		{
			float pipDelay = totalDelay;
			// Each pip bulges 0.01s shorter than the one before: pip 0 runs 0.2s from 0, pip 1
			// runs 0.19s from 0.2, and pip 2 starts at 0.39.
			float bulgeDuration = 0.2f - i * 0.01f;
			totalDelay += bulgeDuration;
			Image image = pointImages[i];
			LTDescr tween = LeanTween.scale(image.gameObject, new Vector3(1.5f, 1.5f, 1f), bulgeDuration);
			tween.setLoopPingPong();
			tween.setRepeat(2);
			tween.setDelay(pipDelay);
			MasterAudio.PlaySoundAndForget("rewards_reward_bulge", 1f, 1f, pipDelay);
			if (onPipAnimated != null)
			{
				onPipAnimated(i, pipDelay);
			}
		}
		float completionDelay = 1f;
		CoroutineUtils.AfterGameSecondsCoroutine(totalDelay + completionDelay, delegate
		{
			if (AnimationCompleteDelegate != null)
			{
				AnimationCompleteDelegate();
				// Cleared after the call so the action fires only once.
				AnimationCompleteDelegate = null;
			}
		});
	}
}
