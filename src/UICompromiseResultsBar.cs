/*
 * Shows a reward text that pops up and counts next to a mini-game result bar whenever that bar's
 * point total changes. Awake subscribes to the bar's populate and points-changed callbacks. A
 * populate resets the text positions, hides the text group and zeroes the remembered previous
 * total. Each points change starts a coroutine that compares the old and new totals: above 2
 * points it shows the base length from the rewards table plus a bonus, otherwise it slides the
 * group back. Start must have read the rewards table before any points change, because the shown
 * sum depends on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICompromiseResultsBar : MonoBehaviour
{
	public UIMiniGameResultBar resultsBar;

	public TextMeshProUGUI resultsText;

	public TextMeshProUGUI numbersResultsText;

	public RectTransform resultsTextParentRT;

	private SpreadsheetTable rewardsTable;

	private int baseLength;

	private GameResult lastResult = GameResult.Bad;

	private LTDescr moveTween;

	/// <summary>
	/// Total from the last points change, used as the start value of the next count animation;
	/// reset to 0 on populate.
	/// </summary>
	private int previousPoints;

	private void Awake()
	{
		// Delegate.Combine appends to any handlers already on the bar instead of replacing them;
		// OnDestroy removes the same two methods.
		resultsBar.onPopulate = (Action)Delegate.Combine(resultsBar.onPopulate, new Action(OnPopulate));
		resultsBar.onPointsChanged = (Action<int>)Delegate.Combine(resultsBar.onPointsChanged, new Action<int>(OnPointsChanged));
	}

	private void OnPopulate()
	{
		resultsText.transform.localPosition = Vector3.zero;
		numbersResultsText.transform.localPosition = Vector3.zero;
		SceneToolbox.SetActive(resultsTextParentRT.gameObject, false);
		previousPoints = 0;
	}

	private void Start()
	{
		rewardsTable = SpreadsheetDatabase.Instance.GetTable("rewards");
		baseLength = Convert.ToInt32(rewardsTable.GetValue("#baseCompromiseLength", "Value"));
	}

	private void OnDestroy()
	{
		// Uses Unity's null check, so unsubscribing is skipped when the bar has already been
		// destroyed during teardown.
		if (!(resultsBar == null))
		{
			resultsBar.onPopulate = (Action)Delegate.Remove(resultsBar.onPopulate, new Action(OnPopulate));
			resultsBar.onPointsChanged = (Action<int>)Delegate.Remove(resultsBar.onPointsChanged, new Action<int>(OnPointsChanged));
		}
	}

	private void OnPointsChanged(int points)
	{
		// The coroutine receives the old previousPoints before it is overwritten two lines below.
		StartCoroutine(AnimateTextCounting(previousPoints, points));
		lastResult = resultsBar.GetGameResult(points);
		previousPoints = points;
	}

	private IEnumerator AnimateTextCounting(int lastPoints, int newPoints)
	{
		bool updateTwice = false;
		// A jump of more than one point in either direction, such as 2 to 4, asks for the two-step
		// number display, unless the new total is exactly 3.
		if (newPoints - lastPoints > 1 || newPoints - lastPoints < -1)
		{
			if (newPoints != 3)
			{
				updateTwice = true;
			}
		}
		// Totals of 0 to 2 earn no reward, so the group slides back instead. For example, a new
		// total of 4 that is not Great gives an addition of 2, so baseLength + 2 is shown.
		if (newPoints > 2)
		{
			int addition = GetRewardAmount(newPoints);
			yield return StartCoroutine(ShowCompromiseText(baseLength + addition, 0f, updateTwice));
		}
		else
		{
			HideCompromiseText();
		}
		yield return new WaitForSeconds(0.2f);
	}

	public int GetPoints()
	{
		return resultsBar.points;
	}

	/// <summary>
	/// Returns 0 at 2 points or fewer, the table bonus when the bar rates the total Great, and
	/// otherwise points minus 2, clamped to 0..10. For example, 6 points below the Great threshold
	/// gives 4.
	/// </summary>
	public int GetRewardAmount(int points)
	{
		int rewardAmount = 0;
		if (points > 2)
		{
			if (resultsBar.GetGameResult(points) == GameResult.Great)
			{
				rewardAmount = Convert.ToInt32(rewardsTable.GetValue("#greatCompromiseLengthAddition", "Value"));
			}
			else
			{
				rewardAmount = points - 2;
			}
		}
		return Mathf.Clamp(rewardAmount, 0, 10);
	}

	private void HideCompromiseText()
	{
		// Only moves the group back to its origin; it stays active at its current scale.
		LeanTween.moveLocal(resultsTextParentRT.gameObject, new Vector3(0f, 0f, 0f), 0.1f);
	}

	private IEnumerator ShowCompromiseText(int days, float delay, bool addTwice)
	{
		SceneToolbox.SetActive(resultsTextParentRT.gameObject, true);
		// Cancelling running tweens first keeps a quick second call from fighting an unfinished
		// move or scale, and the scale is reset to 1 before the new move.
		LeanTween.cancel(resultsTextParentRT.gameObject);
		resultsTextParentRT.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		moveTween = LeanTween.moveLocal(resultsTextParentRT.gameObject, new Vector3(0f, -50f, 0f), 0.1f);
		// The @numDays placeholder is removed from the localized string because the number is
		// written to the separate numbers text.
		resultsText.text = GameText.GetString("#compromiseGameReward").Replace("@numDays", string.Empty);
		if (!addTwice)
		{
			yield return new WaitForSeconds(moveTween.time);
			moveTween = LeanTween.scale(resultsTextParentRT.gameObject, new Vector3(1.6f, 1.6f, 1f), 0.3f);
			moveTween.setEase(LeanTweenType.easeInSine);
			numbersResultsText.text = days + " ";
			yield return new WaitForSeconds(moveTween.time * 2f);
			moveTween = LeanTween.scale(resultsTextParentRT.gameObject, new Vector3(1f, 1f, 1f), 0.3f);
			moveTween.setEase(LeanTweenType.easeInSine);
			yield return new WaitForSeconds(moveTween.time);
		}
		else
		{
			// Two-step display: shows days minus 1 first, then after 0.5s switches to days and
			// scales the number text itself up and back once.
			yield return new WaitForSeconds(moveTween.time);
			moveTween = LeanTween.scale(resultsTextParentRT.gameObject, new Vector3(1.6f, 1.6f, 1f), 0.3f);
			moveTween.setEase(LeanTweenType.easeInSine);
			numbersResultsText.text = (days - 1) + " ";
			yield return new WaitForSeconds(0.5f);
			moveTween = LeanTween.scale(numbersResultsText.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.3f);
			moveTween.setEase(LeanTweenType.easeInSine);
			numbersResultsText.text = days + " ";
			moveTween.setLoopPingPong(1);
			yield return new WaitForSeconds(1f);
			moveTween = LeanTween.scale(resultsTextParentRT.gameObject, new Vector3(1f, 1f, 1f), 0.3f);
			moveTween.setEase(LeanTweenType.easeInSine);
			yield return new WaitForSeconds(moveTween.time);
		}
	}
}
