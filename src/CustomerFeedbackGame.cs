/*
 * Runs a shell-game minigame. Envelopes are laid out in two rows and one is marked correct, then
 * they close and shuffle, and the player picks one, which moves into a feedback bar for a later
 * reveal. Populate must run first: it sets the difficulty values, builds the cheat button and
 * wires the feedback bar's callbacks. Each round, NextRound fills the envelopes with a topic and
 * may show a tutorial first. NextRoundCoroutine then closes the envelopes, ShuffleCoroutine moves
 * them, and EnvelopeSelected passes the pick to the bar, which triggers onRoundComplete.
 * Afterwards StartResultsReveal and RevealNextResult drive the bar, and OnResultRevealed shows the
 * result text and forwards the outcome.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class CustomerFeedbackGame : MonoBehaviour
{
	/// <summary>
	/// Raised after the picked envelope reaches its feedback slot, followed by a one-second wait
	/// and a fade-out.
	/// </summary>
	public Action onRoundComplete;
	public Action onResultsPrepared;
	/// <summary>
	/// Receives the envelope's topic name and whether it was correct, only once the result text
	/// animation has finished.
	/// </summary>
	public Action<string, bool> onResultRevealed;

	public CustomerFeedbackBar feedbackBar;

	public CustomerFeedbackEnvelope envelopePrefab;

	public CanvasGroup canvasGroup;
	public RectTransform envelopesRT;
	public RectTransform envelopeTopRowRT;
	public RectTransform envelopeBottomRowRT;

	public UIResultsText resultsText;

	public GameObject cheatButtonPrefab;
	public GameObject cheatButtonParent;
	private GameObject cheatButtonObject;
	/// <summary>
	/// Read in Populate before LoadObjects runs, so the cheat button's coin label shows this price.
	/// </summary>
	private uint cheatCost;

	private KittyMessageUI kittyMessageUI;

	private int numberOfRounds = 3;

	private int numberOfTopEnvelopes = 2;
	private int numberOfBottomEnvelopes = 2;

	private float shuffleTime = 0.55f;
	private float shuffleDelay = 0.3f;
	/// <summary>
	/// These defaults match the Red settings and are overwritten by Populate.
	/// </summary>
	private int totalNumberOfShuffles = 4;

	/// <summary>
	/// Envelopes created by CreateEnvelopesForRow, in creation order; the picked envelope is
	/// removed, so later loops over this list no longer touch it.
	/// </summary>
	private BetterList<CustomerFeedbackEnvelope> envelopesInPlayList = new BetterList<CustomerFeedbackEnvelope>();

	// Coin bonus for a jackpot result.
	private int bonusCoins = 1;

	//--------------------------------------------------------------------------
	// CustomerFeedbackGame methods:

	public void Populate(int difficulty)
	{
		// Hide prefab

		SceneToolbox.SetActive(envelopePrefab.gameObject, false);

		// Cost of cheat

		cheatCost = PriceHelper.GetPrice("#cheat_customer_feedback");

		// Create special HUD for kitty messages

		LoadObjects();
		// The kitty message sits 20 units above the standard top-center spot.
		kittyMessageUI = KittyMessageUI.MakeHUD();
		kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
		Vector2 explicitPosition = TopKittyMessage.TopCenterPosition;
		explicitPosition.y += 20;
		kittyMessageUI.explicitPosition = explicitPosition;

		// Default values

		numberOfRounds = 3;
		// Overrides the field initializer of 1, so a jackpot pays 10 coins.
		bonusCoins = 10;

		// Replace default values inside switch statement

		switch (difficulty)
		{
			// Green gives 5 envelopes and 5 shuffles of 0.45 + 0.225 = 0.675 s each, about 3.4 s
			// in all.
			case (int)EnvelopeDifficulty.Green:
				totalNumberOfShuffles = 5;

				numberOfTopEnvelopes = 2;
				numberOfBottomEnvelopes = 3;

				shuffleTime = 0.45f;
				shuffleDelay = 0.225f;

				break;

			// Blue gives 6 envelopes and 6 shuffles of 0.65 s each.
			case (int)EnvelopeDifficulty.Blue:
				totalNumberOfShuffles = 6;

				numberOfTopEnvelopes = 3;
				numberOfBottomEnvelopes = 3;

				shuffleTime = 0.45f;
				shuffleDelay = 0.2f;

				break;

			// Red and any unknown difficulty fall through to 4 envelopes and 4 shuffles of 0.65 s
			// each.
			case (int)EnvelopeDifficulty.Red:
			default:
				totalNumberOfShuffles = 4;

				numberOfTopEnvelopes = 2;
				numberOfBottomEnvelopes = 2;

				shuffleTime = 0.4f;
				shuffleDelay = 0.25f;

				break;
		}

		// Feedback bar setup

		feedbackBar.onMoveEnvelopeToFeedbackComplete = OnMoveEnvelopeToFeedbackComplete;
		// The callbacks are assigned before feedbackBar.Populate, so the bar holds them from the
		// start.
		feedbackBar.onResultsPrepared = OnResultsPrepared;
		feedbackBar.onResultRevealed = OnResultRevealed;
		feedbackBar.Populate(numberOfRounds);

		// Setup bottom and top rows' envelopes 

		CreateEnvelopesForRow(envelopeTopRowRT, numberOfTopEnvelopes);
		CreateEnvelopesForRow(envelopeBottomRowRT, numberOfBottomEnvelopes);
	}

	//--------------------------------------------------------------------------
	// CustomerFeedbackGame private methods:

	public void EnvelopeSelected(CustomerFeedbackEnvelope envelope)
	{
		// After removal, the shuffle, interactable and cheat loops work only on the envelopes
		// still in the rows.
		envelopesInPlayList.Remove(envelope);
		SetEnvelopesInteractable(false);
		// Hidden so the cheat can't be bought once a pick has been made.
		SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
		StartCoroutine(EnvelopeSelectedCoroutine(envelope));
	}

	IEnumerator EnvelopeSelectedCoroutine(CustomerFeedbackEnvelope envelope)
	{
		Top.Instance.Kitty.Hide();

		SceneToolbox.SetActive(feedbackBar.gameObject, true);
		TweenHelper.TweenAlpha(feedbackBar.canvasGroup, 0, 1, 0.2f);

		// A short pause lets the bar activate and begin fading in before the envelope moves toward
		// it.
		yield return new WaitForSeconds(0.05f);
		feedbackBar.MoveEnvelopeToFeedbackSlot(envelope);
	}

	public void NextRound(string topic)
	{
		SceneToolbox.SetActive(this.gameObject, true);
		SceneToolbox.SetActive(feedbackBar.gameObject, false);
		SceneToolbox.SetActive(cheatButtonObject.gameObject, false);

		SetRowLayoutGroupsEnabled(true);

		CreateEnvelopesForRow(envelopeTopRowRT, numberOfTopEnvelopes);
		CreateEnvelopesForRow(envelopeBottomRowRT, numberOfBottomEnvelopes);

		// Pick a random envelope and show it as correct vs incorrect

		int randomCorrectEnvelope = UnityEngine.Random.Range(0, envelopesInPlayList.Count);
		for (int i = 0; i < envelopesInPlayList.Count; i++)
		{
			envelopesInPlayList[i].Populate(topic, (i == randomCorrectEnvelope));
		}

		// First-time players see the tutorial while the canvas fades in; the round starts from
		// IntroTutorialFinished instead of here.
		bool hasSeenTutorial = GameWorld.GameState.player.tutorial.HasSeenMessage("#tutCustomerFeedbackGame1");
		if (!hasSeenTutorial)
		{
			LTDescr canvasGroupTween = TweenHelper.TweenAlpha(canvasGroup, 0, 1, 0.25f);
			Top.Instance.ShowTutorialMessage("#tutCustomerFeedbackGame1", IntroTutorialFinished);
		}
		else
		{
			StartCoroutine(NextRoundCoroutine());
		}
	}

	private IEnumerator NextRoundCoroutine()
	{
		ShowPreShuffleKitty();

		// The fade is skipped when the canvas is already fully visible.
		if (canvasGroup.alpha < 1)
		{
			LTDescr canvasGroupTween = TweenHelper.TweenAlpha(canvasGroup, 0, 1, 0.25f);
			yield return new WaitForSeconds(canvasGroupTween.time);
		}

		yield return new WaitForSeconds(1.1f);

		// Close envelopes

		for (int envelopeIndex = 0; envelopeIndex < envelopesInPlayList.Count; envelopeIndex++)
		{
			envelopesInPlayList[envelopeIndex].PlayCloseAnimation();
		}

		MasterAudio.PlaySoundAndForget("into_envelopes");

		// The first envelope's close state stands for all of them, polled every 0.1 s.
		while (!envelopesInPlayList[0].IsClosed)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1.1f);

		// The layout groups are turned off so they don't override the tweened positions; NextRound
		// turns them back on to re-arrange the rows.
		SetRowLayoutGroupsEnabled(false);
		StartCoroutine(ShuffleCoroutine());
	}

	private void IntroTutorialFinished()
	{
		StartCoroutine(NextRoundCoroutine());
	}

	private IEnumerator ShuffleCoroutine()
	{
		// randomPositionArray holds the next target slots and envelopePositionArray the current
		// ones, both starting from the present layout.
		Vector3[] randomPositionArray = new Vector3[envelopesInPlayList.Count];
		Vector3[] envelopePositionArray = new Vector3[envelopesInPlayList.Count];

		for (int envelopeIndex = 0; envelopeIndex < randomPositionArray.Length; envelopeIndex++)
		{
			randomPositionArray[envelopeIndex] = envelopesInPlayList[envelopeIndex].transform.position;
			envelopePositionArray[envelopeIndex] = envelopesInPlayList[envelopeIndex].transform.position;
		}

		for (int shuffle = 0; shuffle < totalNumberOfShuffles; shuffle++)
		{
			// Reshuffles until at least one envelope changes slot; e.g. for slots A B C D, a
			// shuffle that returns A B C D is rejected.
			while (!PositionArraysAreDifferent(randomPositionArray, envelopePositionArray))
			{
				ToolBox.Shuffle(randomPositionArray);
			}

			// The new layout is recorded so the next shuffle is compared against it.
			for (int envelopeIndex = 0; envelopeIndex < envelopePositionArray.Length; envelopeIndex++)
			{
				envelopePositionArray[envelopeIndex] = randomPositionArray[envelopeIndex];
			}
			
			for (int envelopeIndex = 0; envelopeIndex < randomPositionArray.Length; envelopeIndex++)
			{
				envelopesInPlayList[envelopeIndex].MoveToPosition(randomPositionArray[envelopeIndex], shuffleTime);
			}

			MasterAudio.PlaySoundAndForget("shuffle_envelopes");

			// Each step waits for the move plus a pause, e.g. Red 0.4 + 0.25 = 0.65 s.
			yield return new WaitForSeconds(shuffleTime + shuffleDelay);
		}

		ShowPostShuffleKitty();
		// Picking becomes possible only after the last shuffle, together with the cheat button.
		SetEnvelopesInteractable(true);

		SceneToolbox.SetActive(cheatButtonObject.gameObject, true);
	}

	//--------------------------------------------------------------------------
	// Reveal Methods

	public void StartResultsReveal()
	{
		SceneToolbox.SetActive(this.gameObject, true);
		SceneToolbox.SetActive(envelopesRT.gameObject, false);
		canvasGroup.alpha = 1;

		// The bar reports back through OnResultsPrepared, which raises onResultsPrepared.
		feedbackBar.PrepareForResults();
	}

	private void OnResultsPrepared()
	{
		if (onResultsPrepared != null)
		{
			onResultsPrepared();
		}
	}

	public void RevealNextResult()
	{
		SceneToolbox.SetActive(this.gameObject, true);
		feedbackBar.RevealNextResult();
		// The shuffle sound is reused for each reveal.
		MasterAudio.PlaySoundAndForget("shuffle_envelopes");
	}

	public void HideCurrentEnvelope()
	{
		feedbackBar.HideCurrentRoundEnvelope();
	}

	private void OnResultRevealed(CustomerFeedbackEnvelope envelope)
	{
		// Set before Play so the outcome is forwarded when this result's text animation ends.
		resultsText.AnimationCompleteDelegate = delegate ()
		{
			if (onResultRevealed != null)
			{
				onResultRevealed(envelope.TopicName, envelope.IsCorrect);
			}
		};

		// Jackpot is checked first, so it replaces the Correct/Wrong text and pays bonusCoins
		// right away.
		if (feedbackBar.JackpotResult)
		{
			string resultString = GameText.Hardcoded("Jackpot! @coins coins!");
			resultString = resultString.Replace("@coins", bonusCoins.ToString());

			GameWorld.GameState.AddCoins(bonusCoins, true);
			Top.Instance.UpdateCoins(true);

			MasterAudio.PlaySoundAndForget("rewards_money_banking");

			resultsText.Play(resultString, 1.0f, Vector3.zero, 200f, UIResultsText.TextColor.Pink);
		}
		else if (envelope.IsCorrect)
		{
			string resultString = GameText.Hardcoded("Correct");

			MasterAudio.PlaySoundAndForget("events_result_positive_01");

			resultsText.Play(resultString, 1.0f, Vector3.zero, 200f, UIResultsText.TextColor.Green);
		}
		else
		{
			string resultString = GameText.Hardcoded("Wrong");

			MasterAudio.PlaySoundAndForget("events_result_negative_01");

			resultsText.Play(resultString, 1.0f, Vector3.zero, 200f, UIResultsText.TextColor.Red);
		}
	}

	//--------------------------------------------------------------------------
	// UI methods:

	private void CreateEnvelopesForRow(RectTransform rowRT, int amount)
	{
		int childCount = rowRT.childCount;

		// Creates only the shortfall: a row with 1 child and amount 3 gets 2 new envelopes.
		// Existing children are not re-added to the list, and extra children are not removed.
		while (childCount < amount)
		{
			GameObject envelopeObject = (GameObject)Instantiate(envelopePrefab.gameObject);
			
			SceneToolbox.SetParent(envelopeObject, rowRT.gameObject, false);
			SceneToolbox.SetActive(envelopeObject, true);

			childCount++;

			envelopesInPlayList.Add(envelopeObject.GetComponent<CustomerFeedbackEnvelope>());
		}
	}

	private void Cheat()
	{
		// Nothing happens unless the purchase succeeds.
		if (Top.Instance.TryToMakePurchase(cheatCost))
		{
			SceneToolbox.SetActive(cheatButtonObject.gameObject, false);

			CustomerFeedbackEnvelope envelope = null;
			// Hides every wrong envelope and remembers the correct one (the last correct one if
			// there are several).
			for (int envelopesInPlayListIndex = 0; envelopesInPlayListIndex < envelopesInPlayList.Count; envelopesInPlayListIndex++)
			{
				CustomerFeedbackEnvelope curEnvelope = envelopesInPlayList[envelopesInPlayListIndex];
				if (!curEnvelope.IsCorrect)
				{
					SceneToolbox.SetActive(curEnvelope.gameObject, false);
				}
				else
				{
					envelope = curEnvelope;
				}
			}

			// Picks a random envelope other than the correct one to show again, leaving a two-way
			// choice between the answer and one decoy.
			CustomerFeedbackEnvelope anotherEnvelope = envelopesInPlayList[UnityEngine.Random.Range(0, envelopesInPlayList.Count)];

			while (anotherEnvelope == envelope)
			{
				anotherEnvelope = envelopesInPlayList[UnityEngine.Random.Range(0, envelopesInPlayList.Count)];
			}

			SceneToolbox.SetActive(anotherEnvelope.gameObject, true);
		}
	}

	//--------------------------------------------------------------------------
	// Delegates:

	private void OnMoveEnvelopeToFeedbackComplete()
	{
		// Waits one game second, fades out over 0.1 s, then deactivates the game before raising
		// onRoundComplete.
		CoroutineUtils.AfterGameSecondsCoroutine(1.0f, delegate()
		{
			LTDescr canvasGroupTween = TweenHelper.TweenAlpha(canvasGroup, 1, 0, 0.1f);
			canvasGroupTween.setOnComplete(delegate ()
				{
					SceneToolbox.SetActive(this.gameObject, false);

					if (onRoundComplete != null)
					{
						onRoundComplete();
					}
				}
			);
		}
		);
	}

	//--------------------------------------------------------------------------
	// Utils:

	private void SetEnvelopesInteractable(bool interactable)
	{
		for (int i = 0; i < envelopesInPlayList.Count; i++)
		{
			// Every envelope must have a Button.
			envelopesInPlayList[i].Button.interactable = interactable;
		}
	}

	/// <summary>
	/// Returns true at the first differing index; Unity's Vector3 != compares with a small
	/// tolerance, and the loop runs over A's length.
	/// </summary>
	private bool PositionArraysAreDifferent(Vector3[] positionArrayA, Vector3[] positionArrayB)
	{
		for (int positionArrayAIndex = 0; positionArrayAIndex < positionArrayA.Length; positionArrayAIndex++)
		{
			if (positionArrayA[positionArrayAIndex] != positionArrayB[positionArrayAIndex])
			{
				return true;
			}
		}

		return false;
	}

	private void SetRowLayoutGroupsEnabled(bool enabled)
	{
		// Both rows must carry a HorizontalLayoutGroup.
		HorizontalLayoutGroup layoutGroup = envelopeTopRowRT.GetComponent<HorizontalLayoutGroup>();
		layoutGroup.enabled = enabled;

		layoutGroup = envelopeBottomRowRT.GetComponent<HorizontalLayoutGroup>();
		layoutGroup.enabled = enabled;
	}

	//--------------------------------------------------------------------------
	// Kitty:

	private void ShowPreShuffleKitty()
	{
		ShowKittyHUD("#kittyEnvelopesGame01");
	}

	private void ShowPostShuffleKitty()
	{
		ShowKittyHUD("#kittyEnvelopesGame02");
	}

	private void ShowKittyHUD(string key)
	{
		Top.Instance.Kitty.ShowTitle(key, kittyMessageUI, TopKittyMessage.MessageType.UI, true);
		// The kitty is shrunk to 85% for this HUD.
		Top.Instance.Kitty.SetScale(0.85f);
	}

	private void LoadObjects()
	{
		// The button is created only once, so later Populate calls reuse it and its listener.
		if (cheatButtonObject == null)
		{
			cheatButtonObject = GameObject.Instantiate(cheatButtonPrefab) as GameObject;

			SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, false);
			cheatButtonObject.transform.localPosition = Vector3.zero;

			Button cheatButton = cheatButtonObject.GetComponent<Button>();
			cheatButton.onClick.AddListener(Cheat);

			var textComponents = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
			for (int index = 0; index < textComponents.Length; index++)
			{
				// Only text objects whose name contains "Coin" receive the price.
				if (textComponents[index].name.Contains("Coin"))
				{
					textComponents[index].text = cheatCost.ToString();
				}
			}
		}
	}
}
