/*
 * Announces completed weekly missions one at a time. It listens for the mission-complete event and
 * queues keys that have a row in the weekly_missions table. If the popup is inactive, it starts
 * showing the next one. Each showing slides the panel in, fades in the coin bonus, credits the
 * coins, then slides out and either shows the next queued key or deactivates itself. The popup's
 * active state works as the busy flag that keeps showings from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIWeeklyMissionsPopup : MonoBehaviour
{
	public RectTransform popupRT;

	public TMPro.TextMeshProUGUI descriptionText;

	public TMPro.TextMeshProUGUI coinsText;

	public CanvasGroup coinsCanvasGroup;

	public float onscreenY;

	public float offscreenY = -500;

	private Queue<string> missionQueue = new Queue<string>();

	private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();

	private uint coins;

	// local cache
	private SpreadsheetTable weeklyMissionsTable;

	private SpreadsheetTable WeeklyMissionsTable
	{
		get
		{
			if (weeklyMissionsTable == null)
			{
				weeklyMissionsTable = SpreadsheetDatabase.Instance.GetTable("weekly_missions");
			}
			return weeklyMissionsTable;
		}
	}

	/// <summary>
	/// Call InitGameState and ClearGameState in pairs with the same state, so the handler is not
	/// added twice or left attached.
	/// </summary>
	public void InitGameState(GameState gameState)
	{
		if (gameState != null)
		{
			gameState.player.weeklyMissions.onMissionComplete += ShowMissionUnlock;
		}
	}

	public void ClearGameState(GameState gameState)
	{
		if (gameState != null)
		{
			gameState.player.weeklyMissions.onMissionComplete -= ShowMissionUnlock;
		}
	}

	public void ShowMissionUnlock(string missionKey)
	{
		if (WeeklyMissionsTable.TryGetRowByKey(missionKey, ref spreadsheetRow))
		{
			missionQueue.Enqueue(missionKey);
			// While a popup is showing, the key waits in the queue; the running coroutine dequeues
			// it when it finishes.
			if (!gameObject.activeSelf)
			{
				Popup();
			}
		}
	}

	void Popup()
	{
		string missionKey = missionQueue.Dequeue();

		if (WeeklyMissionsTable.TryGetRowByKey(missionKey, ref spreadsheetRow))
		{
			SceneToolbox.SetActive(gameObject, true);

			// start invisible
			SceneToolbox.SetActive(coinsCanvasGroup.gameObject, false);

			descriptionText.text = GameText.GetString(missionKey);

			string coinText = spreadsheetRow.GetValueFromColumn("bonus");

			coinsText.text = GameText.Hardcoded("+" + coinText + " coins");
			// The bonus cell must parse as an unsigned integer, or uint.Parse throws.
			coins = uint.Parse(coinText);

			StartCoroutine(DoAnimationCoroutine());
		}
	}

	IEnumerator DoAnimationCoroutine()
	{
		//y localposition to get to the center
		popupRT.localPosition = new Vector3(popupRT.localPosition.x, offscreenY, popupRT.localPosition.z);

		//move in
		LTDescr moveTween = LeanTween.moveLocalY(popupRT.gameObject, onscreenY, 0.5f);
		moveTween.setEase(LeanTweenType.easeOutBack);

		yield return new WaitForSeconds(0.4f);

		// coins reveal 0.4 seconds
		SceneToolbox.SetActive(coinsCanvasGroup.gameObject, true);
		TweenHelper.TweenAlpha(coinsCanvasGroup, 0f, 1f, 0.4f);

		yield return new WaitForSeconds(1.9f);

		// Coins are credited about 2.3 seconds (0.4 + 1.9) after the panel starts moving in, once
		// the coin fade-in has finished.
		GameWorld.GameState.AddCoins(coins, false);
		Top.Instance.UpdateCoins(true);

		yield return new WaitForSeconds(1.15f);

		TweenHelper.TweenAlpha(coinsCanvasGroup, 1f, 0f, 0.2f);

		// move out
		moveTween = LeanTween.moveLocalY(popupRT.gameObject, offscreenY, 0.5f);
		moveTween.setEase(LeanTweenType.easeInBack);

		yield return new WaitForSeconds(0.75f);

		SceneToolbox.SetActive(coinsCanvasGroup.gameObject, true);

		if (missionQueue.Count > 0)
		{
			Popup();
		}
		else
		{
			SceneToolbox.SetActive(gameObject, false);
		}

		yield break;
	}
}
