/*
 * Wraps LeanTween value tweens so that a CanvasGroup, text or RectTransform jumps to its start
 * value at once and then follows each update, returning the tween for more setup. Also offers
 * plain easing curves that map 0–1 progress to 0–1 output.
 */
using UnityEngine;
using TMPro;

public static class TweenHelper
{
	// Tweens image/group alpha based on Canvas Group alpha value
	public static LTDescr TweenAlpha(CanvasGroup canvasGroup, float from, float to, float time)
	{
		// Setting the start value here means the target shows it before the first update arrives.
		canvasGroup.alpha = from;
		LTDescr tween = LeanTween.value(canvasGroup.gameObject, from, to, time);
		tween.setOnUpdate((float alpha)=>{ canvasGroup.alpha = alpha; });
		return tween;
	}

	public static LTDescr TweenAlpha(TextMeshProUGUI text, float from, float to, float time)
	{
		text.alpha = from;
		LTDescr tween = LeanTween.value(text.gameObject, from, to, time);
		tween.setOnUpdate((float alpha)=>{ text.alpha = alpha; });
		return tween;
	}

	public static LTDescr TweenAnchoredPosition(RectTransform rt, Vector2 from, Vector2 to, float time)
	{
		rt.anchoredPosition = from;
		LTDescr tween = LeanTween.value(rt.gameObject, from, to, time);
		tween.setOnUpdate((Vector2 pos)=>{ rt.anchoredPosition = pos; });
		return tween;
	}

    // Custom easing methods
	public static float EaseOut(float t)
	{
		// Fast start, slow finish: t = 0.5 gives sin(π/4) ≈ 0.707.
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}

	public static float EaseIn(float t)
	{
		return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
	}

	public static float EaseExpo(float t)
	{
		return t * t;
	}

	public static float EaseSmoothstep(float t)
	{
		// Slow at both ends: t = 0.25 gives 0.0625 × 2.5 = 0.15625, and t = 0.5 gives 0.5.
		return t * t * (3.0f - 2.0f * t);
	}
}
