using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Lays out nested colour zones on the bar and sweeps an indicator back and forth across it.
/// </summary>
public class CompromiseGameGolfMeter : MonoBehaviour {
	
	public RectTransform barRT;
	/// <summary>
	/// The indicator's sweep runs from this rect's left edge to its right edge.
	/// </summary>
	public RectTransform innerAreaRT;	// stupid copy of bar defines where the indicator bounces
	public RectTransform pinkAreaRT;	// fabulous
	public RectTransform greenAreaRT;
	public RectTransform yellowAreaRT;
	public RectTransform orangeAreaRT;
	public RectTransform redAreaRT;
	public RectTransform indicatorRT;
	
	float orangeAreaPerc;
	float yellowAreaPerc;
	float greenAreaPerc;
	float pinkAreaPerc;

	/// <summary>
	/// Each zone's width is its score over the total of all five. Red is whatever the orange rect
	/// does not cover. For example, 20 each for red, orange, yellow and green with 40 for pink
	/// gives a total of 120, so pink is 1/3 of the bar and orange's rect covers 5/6 of it.
	/// </summary>
	public void SetupBarSegments(float redScore, float orangeScore, float yellowScore, float greenScore, float pinkScore) {
		//first, turn off bar while its being configured
		SceneToolbox.SetActive(indicatorRT.gameObject, false);
		
		// A total of zero would divide by zero, so every score set must add up to more than zero.
		float totalScore = (redScore + orangeScore + yellowScore + greenScore + pinkScore);
		
		this.orangeAreaPerc = orangeScore / totalScore;
		this.yellowAreaPerc = yellowScore / totalScore;
		this.greenAreaPerc = greenScore / totalScore;
		this.pinkAreaPerc = pinkScore / totalScore;
		
		// this is the width of the golf bar, which defines the offset positions for each segment
		float width = this.barRT.rect.width;
		
		// this is the total perc for the area we want to show
		float scoringAreaPerc = yellowAreaPerc + greenAreaPerc + pinkAreaPerc;
		
		// this is the portion of the scoring area which is on either side of the center
		float halfScrollingAreaPerc = scoringAreaPerc / 2.0f;
		
		// this is a bit of buffer we add on which shifts the scoring area away from the "edges" and the red/orange zone for convenience
		float startingOffsetPadding = 0.2f;	// 20% of the total width
		
		// this is the random choice of where to put the green zone
		float leftEdgePercToUse = Random.Range(halfScrollingAreaPerc+startingOffsetPadding, 1.0f - halfScrollingAreaPerc - startingOffsetPadding);
		float leftEdgePosition = barRT.rect.xMin + (this.barRT.rect.width * leftEdgePercToUse);
		
		// we need to move each rectTransform to this position
		pinkAreaRT.sizeDelta = new Vector2(width * pinkAreaPerc, pinkAreaRT.sizeDelta.y);
		pinkAreaRT.localPosition = new Vector3(leftEdgePosition, 0, 0);
		
		greenAreaRT.sizeDelta = new Vector2(width * (greenAreaPerc+pinkAreaPerc), greenAreaRT.sizeDelta.y);
		greenAreaRT.localPosition = new Vector3(leftEdgePosition, 0, 0);

		yellowAreaRT.sizeDelta = new Vector2(width * (yellowAreaPerc+greenAreaPerc+pinkAreaPerc), yellowAreaRT.sizeDelta.y);
		yellowAreaRT.localPosition = new Vector3(leftEdgePosition, 0, 0);
		
		orangeAreaRT.sizeDelta = new Vector2(width * (orangeAreaPerc+yellowAreaPerc+greenAreaPerc+pinkAreaPerc), orangeAreaRT.sizeDelta.y);
		orangeAreaRT.transform.localPosition = new Vector3(leftEdgePosition, 0f, 0);
	}
	
	public void AnimateIndicator(float time, bool restartIndicator = true) {
		// Turn on indicator
		SceneToolbox.SetActive(this.indicatorRT.gameObject, true);

		if (restartIndicator) {
			// Stop any running tweens
			LeanTween.cancel(indicatorRT.gameObject);
			
			// Put the indicator at the left of the parent
			this.indicatorRT.localPosition = new Vector3(
				innerAreaRT.rect.xMin,
				this.indicatorRT.localPosition.y,
				this.indicatorRT.localPosition.z);

			// Start indicator animation
			LTDescr animation = LeanTween.moveLocal(indicatorRT.gameObject, new Vector3(innerAreaRT.rect.xMax, this.indicatorRT.localPosition.y, this.indicatorRT.localPosition.z), time);
			animation.setEase(LeanTweenType.easeInOutSine);
			animation.setLoopPingPong();
			// With the complete callback firing on every repeat, the end sound plays at both ends
			// of each sweep, not just once.
			animation.setOnCompleteOnRepeat(true);
			animation.setOnComplete(IndicatorAtEndOfBar);
			
		}
	}
	
	
	public CompromiseMeterSegment StopAndGetSegment() {
		// Stop indicator animation
		LeanTween.cancel(indicatorRT.gameObject);
		
		// Figure out where the indicator stopped
		float posX = indicatorRT.localPosition.x;
		return GetSegmentForPosition(posX);

	}
	
	CompromiseMeterSegment GetSegmentForPosition(float posX) {
		
		// Pink is tested first because the zones overlap, so the innermost zone wins. The right
		// edges are exclusive.
		if (posX >= pinkAreaRT.offsetMin.x && posX < pinkAreaRT.offsetMax.x) {
			return CompromiseMeterSegment.Pink;
		}
		else if (posX >= greenAreaRT.offsetMin.x && posX < greenAreaRT.offsetMax.x) {
			return CompromiseMeterSegment.Green;
		}
		else if (posX >= yellowAreaRT.offsetMin.x && posX < yellowAreaRT.offsetMax.x) {
			return CompromiseMeterSegment.Yellow;
		}
		else if (posX >= orangeAreaRT.offsetMin.x && posX < orangeAreaRT.offsetMax.x) {
			return CompromiseMeterSegment.Orange;
		}
		return CompromiseMeterSegment.Red;
	}

	void IndicatorAtEndOfBar () {
		MasterAudio.PlaySoundAndForget("compromise_meter_end");
	}

}
