/*
 * Plays a floating results label. The label's text, colour and font material come from TextColor.
 * It moves up by moveDistance over the full duration while fading in over the first half. When the
 * move ends, a delayed fade-out runs, and once it finishes the object is deactivated and
 * AnimationCompleteDelegate fires. PlayWithBacking adds a backing image that is sized to the text,
 * moves alongside it, and has its colour faded in and out on the same schedule.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class UIResultsText : MonoBehaviour 
{
	public enum TextColor 
	{
		Pink = 0,
		Green,
		Yellow,
		Orange,
		Red
	}

	/// <summary>
	/// Invoked once per finished play, after the label (and backing, if used) has been deactivated.
	/// </summary>
	public delegate void AnimationCompleteHandler();
	public AnimationCompleteHandler AnimationCompleteDelegate;

	public Color pinkColor;
	public Color greenColor;
	public Color yellowColor;
	public Color orangeColor;
	public Color redColor;

	public Material pinkTextMaterial;
	public Material greenTextMaterial;
	public Material yellowTextMaterial;
	public Material orangeTextMaterial;
	public Material redTextMaterial;

	/// <summary>
	/// Fetched on the first play from this GameObject, so the label must carry a TextMeshProUGUI.
	/// </summary>
	private TextMeshProUGUI resultsText;

	// For optional backing use
	public GameObject backing; 

	public void Play(string text, float timeToAnimateIn, Vector3 localStartPosition, float moveDistance, TextColor color) 
	{
		SceneToolbox.SetActive(gameObject, true);

		if(resultsText == null) 
		{
			resultsText = GetComponent<TextMeshProUGUI>();
		}

		// Stops tweens still running on this GameObject from an earlier play, so they do not fight
		// the new move.
		LeanTween.cancel(gameObject);

		resultsText.text = text;

		// A value outside the five enum members matches no case and keeps the previous colour and
		// material.
		switch(color) 
		{
			case TextColor.Pink:
				resultsText.color = pinkColor;
				resultsText.fontSharedMaterial = pinkTextMaterial;
				break;
			case TextColor.Green:
				resultsText.color = greenColor;
				resultsText.fontSharedMaterial = greenTextMaterial;
				break;
			case TextColor.Yellow:
				resultsText.color = yellowColor;
				resultsText.fontSharedMaterial = yellowTextMaterial;
				break;
			case TextColor.Orange:
				resultsText.color = orangeColor;
				resultsText.fontSharedMaterial = orangeTextMaterial;
				break;
			case TextColor.Red:
				resultsText.color = redColor;
				resultsText.fontSharedMaterial = redTextMaterial;
				break;
		}

		resultsText.transform.localPosition = localStartPosition;

		Vector3 endLocalPosition = resultsText.transform.localPosition;
		// The end position is the start raised by moveDistance: a start y of 10 with moveDistance
		// 40 ends at y 50.
		endLocalPosition.y += moveDistance; 

		resultsText.alpha = 1;

		LTDescr moveTween = LeanTween.moveLocal(gameObject, endLocalPosition, timeToAnimateIn).setEase(LeanTweenType.easeInOutQuad);
        // Half the duration is passed to the completion handler. For timeToAnimateIn 2, the move
        // takes 2s, the fade-in takes 1s, and OnMoveTweenComplete receives 1.
        moveTween.setOnComplete(OnMoveTweenComplete, timeToAnimateIn / 2f);

		LTDescr fadeTween = TweenHelper.TweenAlpha(resultsText, 0, 1, timeToAnimateIn / 2f).setEase(LeanTweenType.easeInOutQuad);

	}

	public void PlayWithBacking(string text, float timeToAnimateIn, Vector3 localStartPosition, float moveDistance, TextColor color) 
	{
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(backing, true);

		if(resultsText == null) 
		{
			resultsText = GetComponent<TextMeshProUGUI>();
		}

		LeanTween.cancel(gameObject);

		resultsText.text = text;

		// Match backing sprite width to change in text width
		RectTransform backingRectTransform = backing.GetComponent<RectTransform>();
		// The width is read after the text is set, so the backing tracks the new text: a preferred
		// width of 200 gives a backing 235 wide, with the height kept.
		backingRectTransform.sizeDelta = new Vector2(resultsText.preferredWidth * 1.175f, backingRectTransform.sizeDelta.y);

		switch(color) 
		{
			case TextColor.Pink:
				resultsText.color = pinkColor;
				resultsText.fontSharedMaterial = pinkTextMaterial;
				break;
			case TextColor.Green:
				resultsText.color = greenColor;
				resultsText.fontSharedMaterial = greenTextMaterial;
				break;
			case TextColor.Yellow:
				resultsText.color = yellowColor;
				resultsText.fontSharedMaterial = yellowTextMaterial;
				break;
			case TextColor.Orange:
				resultsText.color = orangeColor;
				resultsText.fontSharedMaterial = orangeTextMaterial;
				break;
			case TextColor.Red:
				resultsText.color = redColor;
				resultsText.fontSharedMaterial = redTextMaterial;
				break;
		}

		resultsText.transform.localPosition = localStartPosition;
		// The backing sits 7.5 units below the text and moves by the same distance, so the offset
		// holds throughout.
		backing.transform.localPosition = new Vector3(localStartPosition.x, localStartPosition.y - 7.5f, localStartPosition.z);

		Vector3 endLocalPosition = resultsText.transform.localPosition;
		Vector3 endLocalPositionBacking = backing.transform.localPosition;
		endLocalPosition.y += moveDistance; 
		endLocalPositionBacking.y += moveDistance; 

		resultsText.alpha = 1;

		LTDescr backingMoveTween = LeanTween.moveLocal(backing, endLocalPositionBacking, timeToAnimateIn).setEase(LeanTweenType.easeInOutQuad);

		LTDescr moveTween = LeanTween.moveLocal(gameObject, endLocalPosition, timeToAnimateIn).setEase(LeanTweenType.easeInOutQuad);
        moveTween.setOnComplete(OnMoveTweenCompleteWithBacking, timeToAnimateIn / 2f);

		LTDescr fadeTween = TweenHelper.TweenAlpha(resultsText, 0, 1, timeToAnimateIn / 2f).setEase(LeanTweenType.easeInOutQuad);

		// Over the first half of the duration, the backing eases from its current colour to a
		// translucent colour with alpha 0.65.
		LTDescr backingColorTween = LeanTween.value(backing, backing.GetComponent<Image>().color, new Color(0.15f, 0.02f, 0.25f, 0.65f), timeToAnimateIn / 2f).setOnUpdate((Color val)=>{backing.GetComponent<Image>().color = val;}).setEase(LeanTweenType.easeInOutQuad);

	}

    void OnMoveTweenComplete(object obj) 
	{
        // The value received is half the original duration. With an original 2s, the fade waits
        // 0.5s and then runs over 1s.
        float timeToAnimateIn = (float) obj;

		LTDescr fadeTween = TweenHelper.TweenAlpha(resultsText, resultsText.alpha, 0f, timeToAnimateIn).setDelay(timeToAnimateIn / 2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnFadeOutTweenComplete);
	}

	void OnMoveTweenCompleteWithBacking(object obj) 
	{
		float timeToAnimateIn = (float) obj;

		// Same RGB with alpha 0, using the text's delay and duration, so backing and text vanish
		// together; only the text fade's completion hides both objects.
		LTDescr backingColorTween = LeanTween.value(backing, backing.GetComponent<Image>().color, new Color(0.15f, 0.02f, 0.25f, 0), timeToAnimateIn).setOnUpdate((Color val)=>{backing.GetComponent<Image>().color = val;}).setDelay(timeToAnimateIn / 2f).setEase(LeanTweenType.easeInOutQuad);

		LTDescr fadeTween = TweenHelper.TweenAlpha(resultsText, resultsText.alpha, 0f, timeToAnimateIn).setDelay(timeToAnimateIn / 2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnFadeOutTweenCompleteWithBacking);
	}
	
	void OnFadeOutTweenComplete()
	{
		SceneToolbox.SetActive(gameObject, false);		

		if (AnimationCompleteDelegate != null)
		{
			AnimationCompleteDelegate();
		}
	}

	void OnFadeOutTweenCompleteWithBacking()
	{
		// Both objects are hidden before the delegate runs, so a handler may start a new play
		// right away.
		SceneToolbox.SetActive(gameObject, false);
		SceneToolbox.SetActive(backing, false);

		if (AnimationCompleteDelegate != null)
		{
			AnimationCompleteDelegate();
		}
	}

}
