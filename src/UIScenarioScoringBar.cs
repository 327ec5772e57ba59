/*
 * Progress bar of six or twelve coloured segments, filled in order with one GameResult per
 * segment. Populate picks the segment set, blanks it, clears resultsList and grows the bar in with
 * an elastic scale. AddResult colours the next segment, and ReplaceBestSegment overwrites one
 * recorded result. PlayTallyScoringAnimation moves the bar to its local origin, pulses each filled
 * segment, fills any empty ones with a given result and then raises onAnimationComplete.
 * PlayEndScoringAnimation squeezes and flashes the bar, raises the same callback while the flash
 * fades, and then deactivates the bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIScenarioScoringBar : MonoBehaviour
{
	public Action onAnimationComplete;

	[NonSerialized]
	public BetterList<GameResult> resultsList = new BetterList<GameResult>();

	public TextMeshProUGUI header;

	public UIScenarioScoringBarItem[] itemArrayTwelveSegments;

	public UIScenarioScoringBarItem[] itemArraySixSegments;

	public RectTransform backgroundRT;

	public Image flashImage;

	public UIImage penaltyPipObject;

	public Color fabulousColor;

	public Color goodColor;

	public Color averageColor;

	public Color poorColor;

	public Color badColor;

	public Color emptyColor;

	/// <summary>
	/// Whichever of the two arrays Populate chose; NumberOfSegments and every segment index depend
	/// on it, so Populate must run first.
	/// </summary>
	private UIScenarioScoringBarItem[] currentItemArray;

	public int NumberOfSegments
	{
		get
		{
			return currentItemArray.Length;
		}
	}

	public void Populate(bool useSixSegments)
	{
		SceneToolbox.SetActive(base.gameObject, true);
		SceneToolbox.SetActive(backgroundRT.gameObject, true);
		SceneToolbox.SetActive(flashImage.gameObject, false);
		SceneToolbox.SetActive(penaltyPipObject.gameObject, false);
		resultsList.Clear();
		header.text = GameText.Hardcoded("Progress");
		if (useSixSegments)
		{
			SceneToolbox.SetActive(itemArrayTwelveSegments[0].transform.parent.gameObject, false);
			SceneToolbox.SetActive(itemArraySixSegments[0].transform.parent.gameObject, true);
			currentItemArray = itemArraySixSegments;
		}
		else
		{
			SceneToolbox.SetActive(itemArrayTwelveSegments[0].transform.parent.gameObject, true);
			SceneToolbox.SetActive(itemArraySixSegments[0].transform.parent.gameObject, false);
			currentItemArray = itemArrayTwelveSegments;
		}
		for (int i = 0; i < currentItemArray.Length; i++)
		{
			currentItemArray[i].Setup(emptyColor);
		}
		// The target scale is read before zeroing, so the bar grows back to its inspector-set
		// size.
		Vector3 localScale = base.transform.localScale;
		base.transform.localScale = SceneToolbox.UIVec3Zero();
		LTDescr tween = LeanTween.scale(base.gameObject, localScale, 0.75f);
		tween.setEase(LeanTweenType.easeOutElastic);
	}

	public void AddResult(GameResult gameResult)
	{
		AddResult(gameResult, true);
	}

	public void AddResult(GameResult gameResult, bool animate)
	{
		resultsList.Add(gameResult);
		Color colorForResult = GetColorForResult(gameResult);
		string soundEffectNameForResult = GetSoundEffectNameForResult(gameResult);
		// The segment index follows the list count, so a result past the last segment stays in
		// resultsList and only an error is logged.
		int segmentIndex = resultsList.Count - 1;
		if (segmentIndex >= currentItemArray.Length)
		{
			Debug.LogError("Too many results added to scenario score bar");
			return;
		}
		currentItemArray[segmentIndex].Setup(colorForResult);
		if (animate)
		{
			currentItemArray[segmentIndex].Pulse();
			if (!string.IsNullOrEmpty(soundEffectNameForResult))
			{
				MasterAudio.PlaySoundAndForget(soundEffectNameForResult);
			}
		}
	}

	public void ReplaceBestSegment(GameResult newResult, bool animate)
	{
		if (resultsList.Count <= 0)
		{
			return;
		}
		// Picks the first entry with the smallest enum integer, starting from Bad's value; if no
		// entry is below that value, index 0 is replaced.
		int bestIndex = 0;
		int bestValue = (int)GameResult.Bad;
		for (int i = 0; i < resultsList.Count; i++)
		{
			int resultValue = (int)resultsList[i];
			if (resultValue < bestValue)
			{
				bestIndex = i;
				bestValue = resultValue;
			}
		}
		resultsList[bestIndex] = newResult;
		Color colorForResult = GetColorForResult(newResult);
		string soundEffectNameForResult = GetSoundEffectNameForResult(newResult);
		currentItemArray[bestIndex].Setup(colorForResult);
		if (animate)
		{
			currentItemArray[bestIndex].Pulse();
			if (!string.IsNullOrEmpty(soundEffectNameForResult))
			{
				MasterAudio.PlaySoundAndForget(soundEffectNameForResult);
			}
		}
	}

	public void PlayTallyScoringAnimation(GameResult remainingSegmentsResult)
	{
		// The result travels as a boxed object through LeanTween's onComplete parameter and is
		// unboxed in AnimateTally.
		LTDescr tween = LeanTween.moveLocal(base.gameObject, Vector3.zero, 1.5f);
		tween.setEase(LeanTweenType.easeOutCirc);
		tween.setOnComplete(AnimateTally, remainingSegmentsResult);
	}

	private void AnimateTally(object remainingSegmentsResultObj)
	{
		GameResult remainingSegmentsResult = (GameResult)remainingSegmentsResultObj;
		StartCoroutine(TallyAnimationCoroutine(remainingSegmentsResult));
	}

	private IEnumerator TallyAnimationCoroutine(GameResult remainingSegmentsResult)
	{
		float yieldDuration = 0.2f;
		for (int i = 0; i < resultsList.Count; i++)
		{
			MasterAudio.PlaySoundAndForget("results_bar_pregame_point");
			currentItemArray[i].Pulse();
			yield return new WaitForSeconds(yieldDuration);
			// The gap between pulses shrinks by 5ms each time: 0.2, 0.195, 0.19 and so on.
			yieldDuration -= 0.005f;
		}
		if (resultsList.Count < currentItemArray.Length)
		{
			yield return new WaitForSeconds(0.75f);
			int i = resultsList.Count;
			while (i < currentItemArray.Length)
			{
				// AddResult grows resultsList.Count while the loop runs, so the loop uses its own
				// counter from the starting count; each empty segment gets one result with its
				// pulse and sound.
				AddResult(remainingSegmentsResult);
				yield return new WaitForSeconds(0.25f);
				i++;
			}
		}
		yield return new WaitForSeconds(0.3f);
		if (onAnimationComplete != null)
		{
			onAnimationComplete();
		}
	}

	public void PlayEndScoringAnimation()
	{
		AnimateScale();
	}

	private void AnimateScale()
	{
		LTDescr tween = LeanTween.scale(base.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
		tween.setOnComplete(AnimateFlash);
	}

	private void AnimateFlash()
	{
		// Second step of the end animation: the bar grows to 1.25 from the 0.8 squeeze while the
		// flash image scales in from zero and fades to opaque; the flash's completion starts
		// FadeOutFlash.
		LTDescr tween = LeanTween.scale(base.gameObject, new Vector3(1.25f, 1.25f, 1f), 0.2f);
		tween.setDelay(0.05f);
		SceneToolbox.SetActive(flashImage.gameObject, true);
		flashImage.rectTransform.localScale = Vector3.zero;
		LTDescr flashTween = LeanTween.scale(flashImage.gameObject, Vector3.one, 0.35f);
		flashTween.setOnComplete((Action)FadeOutFlash);
		// Alpha is set to zero first so the fade-in starts from fully transparent.
		flashImage.color = new Color(1f, 1f, 1f, 0f);
		LeanTween.alpha(flashImage.rectTransform, 1f, 0.25f);
		MasterAudio.PlaySoundAndForget("gui_game_start");
	}

	private void FadeOutFlash()
	{
		// The background is hidden under the full flash, and the bar itself is deactivated only
		// when the fade-out ends.
		SceneToolbox.SetActive(backgroundRT.gameObject, false);
		LTDescr tween = LeanTween.alpha(flashImage.rectTransform, 0f, 0.25f);
		tween.setDelay(0.05f);
		tween.setOnComplete((Action)EndAnimation);
		if (onAnimationComplete != null)
		{
			onAnimationComplete();
		}
	}

	private void EndAnimation()
	{
		SceneToolbox.SetActive(base.gameObject, false);
	}

	private string GetSoundEffectNameForResult(GameResult gameResult)
	{
		// Great and Good share one sound, and Poor and Bad share another; any other value gives an
		// empty name, which callers skip.
		switch (gameResult)
		{
		case GameResult.Great:
			return "results_bar_up";
		case GameResult.Good:
			return "results_bar_up";
		case GameResult.Average:
			return "results_bar_pregame_point";
		case GameResult.Poor:
			return "rewards_heart_appear_broken";
		case GameResult.Bad:
			return "rewards_heart_appear_broken";
		default:
			return string.Empty;
		}
	}

	private Color GetColorForResult(GameResult gameResult)
	{
		switch (gameResult)
		{
		case GameResult.Great:
			return fabulousColor;
		case GameResult.Good:
			return goodColor;
		case GameResult.Average:
			return averageColor;
		case GameResult.Poor:
			return poorColor;
		case GameResult.Bad:
			return badColor;
		default:
			return Color.white;
		}
	}
}
