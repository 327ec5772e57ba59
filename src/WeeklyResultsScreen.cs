/*
 * Runs the end-of-week results scene. Populate hides the UI, calculates the week's results and
 * wires the board's callbacks, and StartScene then animates everything in. As the board reveals
 * items, kitty comments are taken from a spreadsheet table. When the board finishes, coins, then
 * any reputation gain, then any reputation loss are applied to the game state through a chain of
 * tween and animation callbacks, each step starting the next. After the totals, an optional gift
 * unlock runs. Then either a multi-part final message leads to a new town, or pictures of the
 * week's events cycle until Continue uploads friend stats and loads Kittyville. Populate must run
 * before StartScene because it sets the table, the totals and giftUnlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using TMPro;

public class WeeklyResultsScreen : MonoBehaviour
{
	public UIWeeklyResultsBoard resultsBoard;
	public UIWeeklyResultsTotals resultsTotals;
	public NameBadge nameBadge;
	public UIResultsText resultsText;
	public Vector3 resultsTextPosition;
    public Camera mainCamera;
    public Button continueButton;
	public TextMeshProUGUI uploadingStatsText;

	public GameObject kittyGO;
    public FullKitty fullKitty;

	public RectTransform picturesParentRT;
	public UIWeeklyResultsPicture[] picturesArray;

	/// <summary>
	/// Fetched from this GameObject in Populate. TapToContinueButtonPressed asks it first on every
	/// tap, so the component must be present.
	/// </summary>
	private WeeklyResultsGiftUnlock giftUnlock;

	/// <summary>
	/// Each of these holds the flying reward object currently being tweened, and it is hidden when
	/// its tween completes.
	/// </summary>
	private GameObject newCoinsGO;
	private GameObject newRepGO;
	private GameObject newXPGO;
	private int originalPlayerLevel;
    /// <summary>
    /// Reputation level before any change this week. OnRepUpdateComplete compares the final level
    /// against this and against repLevelAfterRepAdded to choose a tutorial message.
    /// </summary>
    private int originalPlayerRepLevel;
    private int repLevelAfterRepAdded;
	/// <summary>
	/// Filled by resultsBoard.GetTotals in Populate. totalRepSubtracted is passed straight to
	/// UpdateReputation as the penalty step's amount, so a loss shows up as a negative value.
	/// </summary>
	private int totalCoins;
	private int totalRepAdded;
	private int totalRepSubtracted;
	private int totalXP;
	
	private SpreadsheetTable kittyTable;
	/// <summary>
	/// Holds the last row read by GetKittyComment; it is reused instead of declaring a local.
	/// </summary>
	private SpreadsheetTableRow reusableRow;

	private WeeklyResultsCalculator resultsCalculator = new WeeklyResultsCalculator();

	public KittyMessage kittyMessageVertical;
	public KittyMessage kittyMessageHorizontal;
	public KittyMessage kittyMessageHorizontalFinal;
	public Button tapToContinueButton;
	public VocalTools vocalTools;

	/// <summary>
	/// Key of the tutorial message on screen. ContinueTutorialMessage derives the next part's key
	/// from its last character, and the key is cleared to empty when the sequence ends.
	/// </summary>
	private string tutorialKey;
	private string tutorialExpression;
	
	/// <summary>
	/// Runs once when the current tutorial sequence ends, or at once if the message was already
	/// seen.
	/// </summary>
	private Action onTutorialComplete;

	private bool awardGiftAfterResults;
	private TapToContinueMode tapToContinueMode;
	
	/// <summary>
	/// Its parts live under this key plus 'a', 'b', … in the kitty_progression table.
	/// </summary>
	const string finalMessageKey = "#kittyPreNewGame1";
	/// <summary>
	/// Ensures the "firstBadItem" comment is shown at most once per results screen.
	/// </summary>
	private bool hasAddedNegativeItem = false;
	/// <summary>
	/// A space means no lettered part of the final message has been shown yet.
	/// </summary>
	private char finalMessageCurrentChar = ' ';

	/// <summary>
	/// Column-0 keys of kitty_weekly_results rows already used, so each row's comment is shown at
	/// most once per screen.
	/// </summary>
	private BetterList<string> alreadyUsedComments = new BetterList<string>();

	/// <summary>
	/// currentKittyKey is a row key plus its variant letter and is used as the voice key.
	/// currentKittyComment is the text in the vertical bubble, kept so the same text is not
	/// re-shown.
	/// </summary>
	private string currentKittyKey;
	private string currentKittyComment;
	
	/// <summary>
	/// Hides every element, loads the comment table, calculates results, then copies the totals and
	/// hooks the board callbacks. It also snapshots the player's levels and decides whether a gift
	/// follows the results. That needs a gift shop, at least one completed weekly mission, and at
	/// least one activity location that is neither a house nor a utility.
	/// </summary>
	public void Populate()
	{
		SceneToolbox.SetActive(resultsBoard.gameObject, false);
		SceneToolbox.SetActive(nameBadge.gameObject, false);
		SceneToolbox.SetActive(resultsTotals.gameObject, false);
		SceneToolbox.SetActive(resultsText.gameObject, false);
        SceneToolbox.SetActive(continueButton.gameObject, false);
        SceneToolbox.SetActive(uploadingStatsText.gameObject, false);
        SceneToolbox.SetActive(tapToContinueButton.gameObject, false);
		SceneToolbox.SetActive(kittyGO, false);
		SceneToolbox.SetActive(picturesParentRT.gameObject, false);
		// Each picture slot starts hidden; ShowPicturesCoroutine activates slots during its first
		// pass.
		for (int i = 0; i < picturesArray.Length; i++)
		{
			SceneToolbox.SetActive(picturesArray[i].gameObject, false);
		}

		kittyTable = SpreadsheetDatabase.Instance.GetTable("kitty_weekly_results");

        nameBadge.Populate(GameWorld.GameState.player);

		resultsCalculator.Calculate(GameWorld.GameState);

		resultsBoard.Populate(resultsCalculator);
        // Writes all four totals through ref in a single call; these values drive the later coin
        // and reputation steps.
        resultsBoard.GetTotals(ref totalXP, ref totalRepAdded, ref totalRepSubtracted, ref totalCoins);
		resultsBoard.onRewardsAdded = OnResultsBoardRewardsAdded;
		resultsBoard.onAnimationFinished = OnResultsBoardAnimationFinished;
		resultsBoard.onShowNewItem = OnShowNewItem;
		resultsBoard.onStartOfNewItemDelegate = OnStartOfShowNewItem;


		originalPlayerLevel = GameWorld.GameState.player.GetLevel();
		originalPlayerRepLevel = GameWorld.GameState.player.GetReputationLevelFromTotal(GameWorld.GameState.player.reputationTotal);
		// Starts equal to the original so that, if no gain step runs, OnRepUpdateComplete compares
		// the penalty result against the original level.
		repLevelAfterRepAdded = originalPlayerRepLevel;
		
		kittyMessageVertical.ResetText();
		SceneToolbox.SetActive(kittyMessageVertical.gameObject, false);
		SceneToolbox.SetActive(kittyMessageHorizontal.gameObject, false);
		SceneToolbox.SetActive(kittyMessageHorizontalFinal.gameObject, false);

		giftUnlock = GetComponent<WeeklyResultsGiftUnlock>();

		awardGiftAfterResults = GameWorld.GameState.player.progression.hasGiftShop 
			&& GameWorld.GameState.player.weeklyMissions.NumberOfMissionsComplete() > 0
			&& LocationHelper.GetNumberOfActivityLocationsInTown(
				includeHouses: false,
				includeUtilities: false) > 0;
	}

	/// <summary>
	/// Called by the board as each item starts. The first item with negative coins or reputation
	/// triggers a one-off "firstBadItem" comment and returns 4; every other item returns 0. The
	/// float goes back to the board.
	/// </summary>
	private float OnStartOfShowNewItem(UIWeeklyResultsBoardItem item)
	{
		if (item.coins < 0 || item.rep < 0)
		{
			if (!hasAddedNegativeItem)
			{
				hasAddedNegativeItem = true;
				string kittyExpression = "neutral";
				string kittyText = GetKittyComment("firstBadItem", ref currentKittyKey, ref kittyExpression);
				ShowKittyComment(kittyText, kittyExpression);
				return 4f;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// The body is body_clipboard1 to body_clipboard5. The head is the expression plus "_1" to
	/// "_4", for example "positive_3", and it is rerolled until that sprite exists and differs from
	/// the current head, so each call visibly changes the face.
	/// </summary>
	public void SetKittyExpression(string expression)
	{
		int bodyIndex = UnityEngine.Random.Range(1, 6);
		fullKitty.ChangeBody(string.Concat("body_clipboard", bodyIndex));

		string headArrayName = null;
		do
		{
			int headIndex = UnityEngine.Random.Range(1, 5);
			headArrayName = string.Concat(expression, "_", headIndex);
		}
		while(fullKitty.fullKittySpriteCollection.GetSpriteByName(headArrayName) == null || ToolBox.StringCompare(headArrayName, fullKitty.headSR.sprite.name));

		fullKitty.ChangeHead(headArrayName);
	}
	
	/// <summary>
	/// currentKittyKey is cleared first so that, when no row matches, no earlier voice key is left
	/// behind. Always returns 3 to the board.
	/// </summary>
	private float OnShowNewItem(UIWeeklyResultsBoardItem item)
	{
		string kittyExpression = "neutral";
		currentKittyKey = null;
		string kittyText = GetKittyComment(item.key, ref currentKittyKey, ref kittyExpression);
		ShowKittyComment(kittyText, kittyExpression);
		
		return 3f;
	}
	
	/// <summary>
	/// The face changes even when there is no text. Empty text hides the bubble; otherwise the
	/// voice plays and the bubble text is replaced only when it differs from what is already shown.
	/// </summary>
	private void ShowKittyComment(string text, string expression)
	{
		SetKittyExpression(expression);
		
		if (text == string.Empty)
		{
			SceneToolbox.SetActive(kittyMessageVertical.gameObject, false);
		}
		else
		{
			vocalTools.PlayKittyVoice(expression, currentKittyKey);
			
			SceneToolbox.SetActive(kittyMessageVertical.gameObject, true);
			
			if (currentKittyComment != text)
			{
				kittyMessageVertical.ShowSpeechAndTitle(text, string.Empty, "positive");
				currentKittyComment = text;
			}
		}
	}

	/// <summary>
	/// Scans rows from index 1, so row 0 is never matched. Column 1 must contain the key with '#'
	/// removed (a substring match), and the row's column-0 key must be unused. The face column sets
	/// the expression, and a random variant 0–2 picks comment column 3, 4 or 5 and the letter a, b
	/// or c. For example, variant 2 reads column 5 and makes rowKey column-0 plus "c". Returns
	/// empty, leaving expression and rowKey unchanged, when nothing matches.
	/// </summary>
	private string GetKittyComment(string key, ref string rowKey, ref string expression)
	{
		for (int i = 1; i < kittyTable.arrayData.Length; i++)
		{
			reusableRow = kittyTable.GetRowByIndex(i);
			string column1 = reusableRow.GetValueFromColumnIndex(1);
			
			if (column1.Contains(key.Replace("#", string.Empty)) &&
			    !alreadyUsedComments.Contains(reusableRow.GetValueFromColumnIndex(0)))
			{
				alreadyUsedComments.Add(reusableRow.GetValueFromColumnIndex(0));
				expression = reusableRow.GetValueFromColumn("face");

				int indexToComment = UnityEngine.Random.Range(0, 3);
				string rowKeyAppend = "a";
				if (indexToComment == 1) rowKeyAppend = "b";
				else if (indexToComment == 2) rowKeyAppend = "c";
				
				rowKey = reusableRow.GetValueFromColumnIndex(0) + rowKeyAppend;
				string comment = reusableRow.GetValueFromColumnIndex(3 + indexToComment);
				comment = comment.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
				comment = comment.Replace("@townName", GameWorld.GameState.townName);
				
				return comment;
			}
		}

		return string.Empty;
	}

	public void StartScene()
	{
		StartCoroutine(StartSceneCoroutine());
	}
	
	/// <summary>
	/// The kitty grows from zero scale over 0.5 s with easeOutBack. The coroutine waits for the
	/// tween's own time before the totals and board animate in.
	/// </summary>
	private IEnumerator StartSceneCoroutine()
	{
		MasterAudio.PlaySound("results_music");
		
		SceneToolbox.SetActive(kittyGO, true);
		kittyGO.transform.localScale = Vector3.zero;
		LTDescr kittyScaleTween = LeanTween.scale(kittyGO, Vector3.one, 0.5f);
		kittyScaleTween.setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds(kittyScaleTween.time);
		
		AnimateInStartingUI();
	}

	/// <summary>
	/// The message is marked seen before it is shown, so each tutorial key appears at most once per
	/// player. If it was already seen, the callback runs immediately and the reward chain carries
	/// on.
	/// </summary>
	private void StartTutorialMessage(string tutorialKey, string expression, Action messageFinishedCallback)
	{
		if (!GameWorld.GameState.player.tutorial.HasSeenMessage(tutorialKey))
		{
			GameWorld.GameState.player.tutorial.SetMessageSeen(tutorialKey);
			SceneToolbox.SetActive(kittyMessageHorizontal.gameObject, true);

			this.tutorialKey = tutorialKey;
			this.tutorialExpression = expression;

			kittyMessageHorizontal.ShowSpeechAndTitle(ReplaceSymbolsInTutorial(GameText.GetString(tutorialKey)), string.Empty, expression);
			SetKittyExpression(expression);
			vocalTools.PlayKittyVoice(expression, tutorialKey);
			
			onTutorialComplete = messageFinishedCallback;
			
			ShowTapToContinueButton();
		}
		else if (messageFinishedCallback != null)
		{
			messageFinishedCallback();
		}
	}

	/// <summary>
	/// Derives the next part's key: a trailing digit gets 'a' appended, and a trailing letter is
	/// bumped to the next letter. For example, "#tutRelationshipUp1" goes to "...Up1a" and then
	/// "...Up1b". If that key has text, it is shown and the method returns true. Otherwise the
	/// sequence is closed and the stored callback runs.
	/// </summary>
	private bool ContinueTutorialMessage()
	{
		if (!string.IsNullOrEmpty(tutorialKey))
		{
			string alteredKey = string.Empty;
	
			char lastChar = tutorialKey[tutorialKey.Length - 1];
			char spreadsheetChar = ' ';
			
			if (char.IsDigit(lastChar))
			{
				spreadsheetChar = 'a';
				alteredKey = tutorialKey + spreadsheetChar;
			}
			else if (char.IsLetter(lastChar))
			{
				spreadsheetChar = (char) (lastChar + 1);
				alteredKey = tutorialKey.Substring(0, tutorialKey.Length - 1) + spreadsheetChar;
			}
	
			string nextMessage = GameText.GetStringOrNull(alteredKey);
			if (!string.IsNullOrEmpty(nextMessage))
			{
				tutorialKey = alteredKey;
				kittyMessageHorizontal.ShowSpeechAndTitle(ReplaceSymbolsInTutorial(GameText.GetString(alteredKey)), string.Empty, tutorialExpression);
				SetKittyExpression(tutorialExpression);

				vocalTools.PlayKittyVoice(tutorialExpression, alteredKey);
				
				ShowTapToContinueButton();
				return true;
			}
		}

		SceneToolbox.SetActive(kittyMessageHorizontal.gameObject, false);
		tutorialKey = string.Empty;
		tutorialExpression = string.Empty;
		
		// The callback is copied and cleared before it is invoked, so a callback that starts
		// another tutorial can register its own callback without it being wiped.
		Action onComplete = onTutorialComplete;
		onTutorialComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
		return false;
	}

	private string ReplaceSymbolsInTutorial(string str)
	{
		str = str.Replace("@townName", GameWorld.GameState.townName);
		return str;
	}
	
	/// <summary>
	/// The tap button appears 0.75 s after each message is shown.
	/// </summary>
	private IEnumerator CanTapTimeout()
	{
		yield return new WaitForSeconds(0.75f);
		SceneToolbox.SetActive(tapToContinueButton.gameObject, true);
	}
	
	public void ShowTapToContinueButton()
	{
		StartCoroutine(CanTapTimeout());
	}

	/// <summary>
	/// The gift unlock gets the first chance to use the tap; a true return means it handled the
	/// tap. Otherwise tapToContinueMode, which stays Tutorial until the final message begins, picks
	/// the handler.
	/// </summary>
	public void TapToContinueButtonPressed()
	{
		SceneToolbox.SetActive(tapToContinueButton.gameObject, false);
		if (giftUnlock.Continue())
		{
			Debug.Log("Continuing with gift unlock");
		}
		else if (tapToContinueMode == TapToContinueMode.Tutorial)
		{
			ContinueTutorialMessage();
		}
		else
		{
			ContinueFinalMessage();
		}
	}

	/// <summary>
	/// A fresh UpdateOnlineFriendStats component performs the upload, and OnOnlineStatsUploaded
	/// changes scene whatever the success flag says.
	/// </summary>
	public void ContinueButtonPressed()
	{
		SceneToolbox.SetActive(continueButton.gameObject, false);
		SceneToolbox.SetActive(uploadingStatsText.gameObject, true);

		UpdateOnlineFriendStats updateFriendStats = gameObject.AddComponent<UpdateOnlineFriendStats>();
		updateFriendStats.UpdateStats(GameWorld.GameState, OnOnlineStatsUploaded);
	}
	
	private void OnOnlineStatsUploaded(bool success)
	{
		SceneToolbox.SetActive(uploadingStatsText.gameObject, false);
        ChangeScene();
	}

	/// <summary>
	/// Clears the week's progress and flags a new week. Weekly missions unlock once the player
	/// reaches level 3, and when they are unlocked the mission stats are cleared and new missions
	/// are set up. Then the music fades and Kittyville loads.
	/// </summary>
	private void ChangeScene()
	{
		GameWorld.GameState.weeklyProgress.Reset();
		GameWorld.GameState.isLastDayOfWeek = false;
		GameWorld.GameState.isStartOfNewWeek = true;

		// Unlock quests if earned.
		if (!GameWorld.GameState.player.progression.weeklyMissionsUnlocked && GameWorld.GameState.player.GetLevel() >= 3)
		{
			GameWorld.GameState.player.progression.weeklyMissionsUnlocked = true;
		}

		if (GameWorld.GameState.player.progression.weeklyMissionsUnlocked)
		{
			// Reset weekly stats so we can track new quests. Call before SetupMissionsForNewWeek.
			StatHelper.ClearWeeklyMissionStats(GameWorld.GameState);

			// reset weekly quests
			GameWorld.GameState.player.weeklyMissions.SetupMissionsForNewWeek(GameWorld.GameState);
		}
		

		MasterAudio.FadeOutAllOfSound("results_music", 1f);

		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene("Kittyville", true);
	}
	
	/// <summary>
	/// Both panels animate in, but only the board's completion continues the chain.
	/// </summary>
	private void AnimateInStartingUI()
	{
		SceneToolbox.SetActive(resultsTotals.gameObject, true);
		AnimationPlayer totalsAnimationPlayer = resultsTotals.GetComponentInParent<AnimationPlayer>();
		totalsAnimationPlayer.Play("resultsTotalsAnimateIn", AnimationDirection.Forward);

		SceneToolbox.SetActive(resultsBoard.gameObject, true);
		AnimationPlayer boardAnimationPlayer = resultsBoard.GetComponentInParent<AnimationPlayer>();
		boardAnimationPlayer.Play("resultsBoardAnimateIn", AnimationDirection.Forward, OnAnimateResultsBoardInComplete);
	}

	/// <summary>
	/// After 0.5 game-seconds, the board starts revealing items, which triggers the
	/// OnStartOfShowNewItem and OnShowNewItem callbacks.
	/// </summary>
	private void OnAnimateResultsBoardInComplete(string clipName)
	{
		resultsBoard.StartAnimatingDecoration();
		CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
		{
			StartBoardAnimation();
		});
	}

	private void StartBoardAnimation()
	{
		resultsBoard.StartRevealItemAnimation();
	}

	/// <summary>
	/// The totals panel shows the running coins and reputation as the board adds each reward.
	/// </summary>
	private void OnResultsBoardRewardsAdded(UIWeeklyResultsBoard.Rewards rewards)
	{
		resultsTotals.UpdateTotals(rewards.coins, rewards.rep);
	}

	/// <summary>
	/// The bubble hides and the face resets before the badge step; StopAnimatingDecoration pairs
	/// with the start in OnAnimateResultsBoardInComplete.
	/// </summary>
	private void OnResultsBoardAnimationFinished()
	{
		SceneToolbox.SetActive(kittyMessageVertical.gameObject, false);
		SetKittyExpression("neutral");

		resultsBoard.StopAnimatingDecoration();
		CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
		{
			StartCoroutine(ShowNamebadgeCoroutine());
		});
	}

	/// <summary>
	/// The badge appears once 40% of the totals clip has played, so the two animations overlap; for
	/// example, a 1 s clip shows the badge after 0.4 s.
	/// </summary>
	private IEnumerator ShowNamebadgeCoroutine()
	{
		AnimationPlayer totalsAnimationPlayer = resultsTotals.GetComponentInParent<AnimationPlayer>();
		totalsAnimationPlayer.Play("resultsTotalsAnimateAboveCard", AnimationDirection.Forward);

		yield return new WaitForSeconds(totalsAnimationPlayer.Clip.length * 0.4f);

		SceneToolbox.SetActive(nameBadge.gameObject, true);
		
		AnimationPlayer badgeAnimationPlayer = nameBadge.GetComponentInParent<AnimationPlayer>();
		badgeAnimationPlayer.Play("namebadgeAnimateIn", AnimationDirection.Forward, OnNamebadgeAnimatedIn);
	}

	private void OnNamebadgeAnimatedIn(string clipName)
	{
		PulseTotalsUI(() => { resultsTotals.PulseCoins(OnCoinPulseComplete); });
	}

	/// <summary>
	/// The totals grow to 105% over 0.35 s in a ping-pong loop with 2 repeats, and onComplete fires
	/// once the repeats finish.
	/// </summary>
	private void PulseTotalsUI(Action onComplete)
	{
		LTDescr tween = LeanTween.scale(resultsTotals.gameObject, new Vector3(1.05f, 1.05f), 0.35f);
		tween.setLoopPingPong();
		tween.setRepeat(2);
		tween.setOnComplete(onComplete);
	}
	
	/// <summary>
	/// The coins are added to the game state before the coin object flies to the coin counter; the
	/// fly tween only finishes the visual.
	/// </summary>
	private void OnCoinPulseComplete()
	{
		GameWorld.GameState.AddCoins(totalCoins, false);
		newCoinsGO = resultsTotals.GetNewCoinsObject();
		LTDescr tween = Top.Instance.AnimateObjectToCoins(newCoinsGO, Top.Instance.uiCamera);
		tween.setOnComplete(OnCoinRewardComplete);
	}

	/// <summary>
	/// After 0.5 s, the chain goes to the gain step if there is a gain, else to the penalty step if
	/// there is a loss, else straight to finishing. The gain step reaches the penalty itself
	/// through OnRepRewardComplete.
	/// </summary>
	private void OnCoinRewardComplete()
	{
		SceneToolbox.SetActive(newCoinsGO, false);
		CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
		{
			if (totalRepAdded != 0)
			{
				StartRepRewardAnimation();
			}
			else if (totalRepSubtracted != 0)
			{
				StartRepPenaltyAnimation();
			}
			else
			{
				FinishApplyingRewardTotals();
			}
		});
	}

	private void StartRepRewardAnimation()
	{
		PulseTotalsUI(() => { resultsTotals.PulseGoodRep(OnRepRewardPulseComplete); });
	}

	private void OnRepRewardPulseComplete()
	{
		newRepGO = resultsTotals.GetNewGoodRepObject();
		AnimateTotalObjectToPosition(newRepGO, nameBadge.transform.position, 0.5f, UpdateReputationAfterReward);
	}

	/// <summary>
	/// The previous total is captured before UpdateReputation so the badge can animate from old to
	/// new. "Reputation Up!" and its sound play only when the amount is positive.
	/// </summary>
	private void UpdateReputationAfterReward()
	{
		SceneToolbox.SetActive(newRepGO, false);
		int prevReputation = GameWorld.GameState.player.reputationTotal;
		int repAmount = totalRepAdded;
		GameWorld.GameState.player.UpdateReputation(repAmount);
		NameBadgeAnimation animator = nameBadge.GetComponent<NameBadgeAnimation>();
		animator.AnimateReputation(prevReputation, GameWorld.GameState.player.reputationTotal);
		animator.ReputationFinishedDelegate = OnRepRewardComplete;

		if (repAmount > 0)
		{
			resultsText.Play(GameText.Hardcoded("Reputation Up!"), 1f, resultsTextPosition, 50f, UIResultsText.TextColor.Green);
			MasterAudio.PlaySoundAndForget("events_result_positive_01");
		}
	}

	/// <summary>
	/// repLevel comes from the badge animation. Storing it in repLevelAfterRepAdded lets
	/// OnRepUpdateComplete tell a drop caused by the penalty from the original level.
	/// </summary>
	private void OnRepRewardComplete(int repLevel)
	{
		if (repLevel > originalPlayerRepLevel)
		{
			MasterAudio.PlaySoundAndForget("rewards_reputation_up");
		}

		repLevelAfterRepAdded = repLevel;

		if (totalRepSubtracted < 0)
		{
			StartRepPenaltyAnimation();
		}
		else
		{
			OnRepUpdateComplete(repLevel);
		}
	}

	/// <summary>
	/// Same pulse-then-fly pattern as the gain step, but uses the bad-rep object and
	/// UpdateReputationAfterPenalty.
	/// </summary>
	private void StartRepPenaltyAnimation()
	{
		PulseTotalsUI(() => { resultsTotals.PulseBadRep(OnRepPenaltyPulseComplete); });
	}

	private void OnRepPenaltyPulseComplete()
	{
		newRepGO = resultsTotals.GetNewBadRepObject();
		AnimateTotalObjectToPosition(newRepGO, nameBadge.transform.position, 0.5f, UpdateReputationAfterPenalty);
	}

	/// <summary>
	/// Adds totalRepSubtracted as given. The badge then reports the final level to
	/// OnRepUpdateComplete directly, without going through OnRepRewardComplete.
	/// </summary>
	private void UpdateReputationAfterPenalty()
	{
		SceneToolbox.SetActive(newRepGO, false);
		int prevReputation = GameWorld.GameState.player.reputationTotal;
		int repAmount = totalRepSubtracted;
		GameWorld.GameState.player.UpdateReputation(repAmount);
		NameBadgeAnimation animator = nameBadge.GetComponent<NameBadgeAnimation>();
		animator.AnimateReputation(prevReputation, GameWorld.GameState.player.reputationTotal);
		animator.ReputationFinishedDelegate = OnRepUpdateComplete;

		if (repAmount < 0)
		{
			resultsText.Play(GameText.Hardcoded("Reputation Down!"), 1f, resultsTextPosition, 50f, UIResultsText.TextColor.Red);
			MasterAudio.PlaySoundAndForget("events_result_negative_01");
		}
	}

    /// <summary>
    /// Take an original level of 3. A gain to 4 with no loss ends at 4, above 3, so the "up"
    /// tutorial shows. A loss to 2 plays the down sound and, being below 3, shows the "down"
    /// tutorial. A gain to 4 then a loss back to 3 plays only the sound and continues. An unchanged
    /// level continues after 1 s.
    /// </summary>
    private void OnRepUpdateComplete(int repLevel)
    {
        if (repLevel != originalPlayerRepLevel || repLevel != repLevelAfterRepAdded)
        {
            if (repLevel > originalPlayerRepLevel)
            {
                StartTutorialMessage("#tutRelationshipUp1", "positive", ContinueAfterRepReward);
            }
            else if (repLevel < repLevelAfterRepAdded)
            {
                MasterAudio.PlaySoundAndForget("rewards_reputation_down");

                if (repLevel < originalPlayerRepLevel)
                {
                    StartTutorialMessage("#tutRelationshipDown1", "negative", ContinueAfterRepReward);
                }
                else
                {
                    ContinueAfterRepReward();
                }
            }
        }
        else
        {
            CoroutineUtils.AfterGameSecondsCoroutine(1f, ()=>{ ContinueAfterRepReward(); });
        }
    }

	private void ContinueAfterRepReward()
	{
		FinishApplyingRewardTotals();
	}

	/// <summary>
	/// Hides the flying XP object and applies totalXP. The same amount is added to the
	/// promotionPoints stat for the current week, and the badge animates from the old XP total to
	/// the new one.
	/// </summary>
	private void UpdateXP()
	{
		SceneToolbox.SetActive(newXPGO, false);
		int prevXP = GameWorld.GameState.player.xpTotal;
		GameWorld.GameState.player.UpdateXP(totalXP);
		GameWorld.GameState.stats.UpdateStat(StatStrings.promotionPoints, totalXP, StatStrings.currentWeekGroupName);
		NameBadgeAnimation animator = nameBadge.GetComponent<NameBadgeAnimation>();
		animator.AnimateXP(prevXP, GameWorld.GameState.player.xpTotal);
		animator.XPFinishedDelegate = OnXPRewardComplete;

		resultsText.Play(GameText.Hardcoded("XP Up!"), 1f, resultsTextPosition, 50f, UIResultsText.TextColor.Green);
	}

	private void OnXPRewardComplete(int playerLevel)
	{
		CoroutineUtils.AfterGameSecondsCoroutine(1f, () =>
		{
			FinishApplyingRewardTotals();
		});
	}

	/// <summary>
	/// Moves the object in world space with easeInOutQuint and calls onComplete when it arrives.
	/// </summary>
	private void AnimateTotalObjectToPosition(GameObject go, Vector3 position, float time, Action onComplete)
	{
		LTDescr tween = LeanTween.move(go, position, time);
		tween.setEase(LeanTweenType.easeInOutQuint);
		tween.setOnComplete(onComplete);
	}

	/// <summary>
	/// Cancelling stops any pulse tween still running on the totals before they fade, and the next
	/// step waits 1 s.
	/// </summary>
	private void FinishApplyingRewardTotals()
	{
		LeanTween.cancel(resultsTotals.gameObject);
		CoroutineUtils.AfterGameSecondsCoroutine(1f, () => 
		{
			OnTotalsAnimationComplete();
		});
	}

	/// <summary>
	/// Fades the totals and sends the board out. With a gift, the badge's intro clip plays in
	/// reverse and then the unlock starts. Without one, the kitty shrinks and the badge slides to
	/// local x 0 over 1.5 s before OnCameraAnimateToNameBadgeComplete.
	/// </summary>
	private void OnTotalsAnimationComplete()
	{
		LeanTween.alphaCanvas(resultsTotals.GetComponent<CanvasGroup>(), 0f, 0.2f);

		AnimationPlayer boardAnimationPlayer = resultsBoard.GetComponentInParent<AnimationPlayer>();
		boardAnimationPlayer.Play("resultsBoardAnimateOut", AnimationDirection.Forward);


		if (awardGiftAfterResults)
		{
			AnimationPlayer nameBadgeAnimationPlayer = nameBadge.GetComponentInParent<AnimationPlayer>();
			nameBadgeAnimationPlayer.Play("namebadgeAnimateIn", AnimationDirection.Reverse, StartGiftAward);
		}
		else
		{
			LTDescr scaleKittyTween = LeanTween.scale(kittyGO, Vector3.zero, 0.35f);
			scaleKittyTween.setEase(LeanTweenType.easeInBack);
			
			LTDescr moveTween = LeanTween.moveLocalX(nameBadge.gameObject, 0, 1.5f);
			moveTween.setEase(LeanTweenType.easeInOutQuint);
			moveTween.setOnComplete(OnCameraAnimateToNameBadgeComplete);
		}
	}

	/// <summary>
	/// Both the gift and non-gift paths end here. The continue button's parent pulses in an
	/// unbounded ping-pong. The kitty is re-centred on x and regrown with a fixed face, then the
	/// new-town flag chooses between the final message and the pictures.
	/// </summary>
	private void OnCameraAnimateToNameBadgeComplete()
	{
		LTDescr loopScale = LeanTween.scale(continueButton.transform.parent.gameObject, new Vector3(1.1f, 1.1f), 0.5f);
		loopScale.setLoopPingPong();
		
		kittyGO.transform.localPosition = new Vector3(0, kittyGO.transform.localPosition.y, kittyGO.transform.localPosition.z);
		LTDescr scaleKittyTween = LeanTween.scale(kittyGO, Vector3.one, 0.5f);
		scaleKittyTween.setEase(LeanTweenType.easeOutBack);
		fullKitty.ChangeHead("positive_3");
		fullKitty.ChangeBody("body_default");

		//Final message before starting a new town.
		if (GameWorld.GameState.player.progression.notificationsRequired.newGamePlus)
		{
			tapToContinueMode = TapToContinueMode.FinalMessage;
			CoroutineUtils.AfterGameSecondsCoroutine(1f, ()=>
			{
				SceneToolbox.SetActive(kittyMessageHorizontalFinal.gameObject, true);
				// The first part uses the base key itself; later taps go to ContinueFinalMessage,
				// which reads the lettered keys.
				kittyMessageHorizontalFinal.ShowSpeechAndTitle(GameText.GetString(finalMessageKey).Replace("@townName", GameWorld.GameState.townName), null, "superpositive");
				Top.Instance.sceneRoot.VocalTools.PlayKittyVoice("positive", finalMessageKey);

				ShowTapToContinueButton();
			});
		}
		else
		{
			StartCoroutine(ShowPicturesCoroutine());
		}
	}

	private void StartGiftAward(string animationName)
	{
		giftUnlock.StartUnlock();
	}

	/// <summary>
	/// Places the badge 300 units below its rest position, with x and z reset to 0. It then slides
	/// it back over 1.2 s and rejoins the non-gift flow at OnCameraAnimateToNameBadgeComplete.
	/// </summary>
	public void FinishGiftSequence()
	{
		Vector3 originalPos = new Vector3(0, nameBadge.transform.localPosition.y, 0);
		nameBadge.transform.localPosition = originalPos + new Vector3(0, -300f, 0);

		LTDescr moveTween = LeanTween.moveLocal(nameBadge.gameObject, originalPos, 1.2f);
		moveTween.setEase(LeanTweenType.easeInOutQuint);
		moveTween.setOnComplete(OnCameraAnimateToNameBadgeComplete);
	}

	/// <summary>
	/// The first call uses 'a', and each later call moves to the next letter, so
	/// "#kittyPreNewGame1a" is followed by "...1b". When kitty_progression has no row for the key,
	/// the sequence ends: a new town starts and Kittyville loads directly, without going through
	/// ContinueButtonPressed's upload.
	/// </summary>
	private void ContinueFinalMessage()
	{
		char nextSpreadsheetChar = 'a';
		if (finalMessageCurrentChar != ' ')
		{
			int lastCharCode = finalMessageCurrentChar;
			nextSpreadsheetChar = (char) (lastCharCode + 1);
		}

		finalMessageCurrentChar = nextSpreadsheetChar;
		string alteredKey = finalMessageKey + nextSpreadsheetChar;

		SpreadsheetTable tab = SpreadsheetDatabase.Instance.GetTable("kitty_progression");
		SpreadsheetTableRow row = tab.GetRowByKey(alteredKey);
		if (row != null)
		{
			string expression = row.GetValueFromColumn("face");
			string comment = GameText.GetString(alteredKey);
			comment = comment.Replace("@townName", GameWorld.GameState.townName);
			
			kittyMessageHorizontalFinal.ShowSpeechAndTitle(comment, null, "superpositive");
			Top.Instance.sceneRoot.VocalTools.PlayKittyVoice("positive", alteredKey);
			ShowTapToContinueButton();
		}
		else
		{
			SceneToolbox.SetActive(kittyMessageHorizontalFinal.gameObject, false);
			GameWorld.Instance.StartNewTown();
			Top.Instance.innerFlow = -1;
			Top.Instance.ChangeScene("Kittyville", true);
		}
	}

	/// <summary>
	/// Builds a list of picture entries: positive categories, then problems solved after
	/// SortProblems filters them, then negative ones. The list is shuffled, and each entry is shown
	/// in slot index % slot count. With 2 entries and 3 slots, both show and the loop stops with
	/// Continue visible. With 5 entries, slots fill, wait 4.5 s, fade, and the list repeats
	/// indefinitely until the scene changes.
	/// </summary>
	private IEnumerator ShowPicturesCoroutine()
	{
		yield return new WaitForSeconds(1f);
		SceneToolbox.SetActive(picturesParentRT.gameObject, true);

		BetterList<WeeklyResultsPictureData> displayList = new BetterList<WeeklyResultsPictureData>();

		AddItemsToDisplayList(displayList, "#rewardEngagement", true);
		AddItemsToDisplayList(displayList, "#rewardMarriage", true);
		AddItemsToDisplayList(displayList, "#rewardFullyLevelled", true);
		AddItemsToDisplayList(displayList, "#rewardComingOut", true);
		AddItemsToDisplayList(displayList, "#rewardFriendMade", true);

		SortProblems();
		AddItemsToDisplayList(displayList, "#rewardProblemSolved", true);

		AddItemsToDisplayList(displayList, "#rewardBreakUp", false);
		AddItemsToDisplayList(displayList, "#rewardEnemyMade", false);

		if (displayList.Count > 0)
		{
			ToolBox.Shuffle(displayList);
			
			int index = 0;
			int pictureIndex = 0;
			// Slots are activated only during the first pass; later passes reuse them and only
			// change alpha.
			bool firstCycle = true;
			while (true)
			{
				pictureIndex = index % picturesArray.Length;
				
				CanvasGroup group = picturesArray[pictureIndex].GetComponent<CanvasGroup>();
				if (firstCycle)
				{
					SceneToolbox.SetActive(picturesArray[pictureIndex].gameObject, true);
					group.alpha = 0f;
				}

				WeeklyResultsPictureData pictureData = displayList[index];
				Character character1 = GameWorld.GameState.GetCharacterByID(pictureData.characterId1);
				Character character2 = GameWorld.GameState.GetCharacterByID(pictureData.characterId2);
				// The random generator is seeded with the list index and its state is restored
				// afterwards. This keeps each entry's expressions the same on every pass without
				// disturbing the global random sequence.
				UnityEngine.Random.State state = UnityEngine.Random.state;
				UnityEngine.Random.InitState(index.GetHashCode());

				string character1Expression = GetExpressionForPicture(pictureData.isPositive, string.Empty);

				if (character2 != null)
				{
					string character2Expression = GetExpressionForPicture(pictureData.isPositive, character1Expression);
					picturesArray[pictureIndex].Populate(character1, character2, character1Expression, character2Expression, pictureData.text, pictureData.isPositive);
				}
				else
				{
					// A single-character picture gets " player" added to its expression and has
					// the second character turned off.
					character1Expression += " player";
					picturesArray[pictureIndex].Populate(character1, character1Expression, pictureData.text, pictureData.isPositive);
					picturesArray[pictureIndex].DisableSecondCharacter();
				}

				UnityEngine.Random.state = state;

				// The icon and speech bubble start at zero scale. They pop in after the 0.5 s
				// fade: the icon over 0.3 s, and the bubble 0.25 s later.
				picturesArray[pictureIndex].iconImage.transform.parent.localScale = Vector3.zero;
				picturesArray[pictureIndex].kittyText.transform.parent.transform.localScale = Vector3.zero;

				LTDescr fadeInTween = LeanTween.alphaCanvas(group, 1f, 0.5f);
				yield return new WaitForSeconds(0.5f);

				LTDescr iconScaleTween = LeanTween.scale(picturesArray[pictureIndex].iconImage.transform.parent.gameObject, Vector3.one, 0.3f);
				iconScaleTween.setEaseOutBack();
				yield return new WaitForSeconds(iconScaleTween.time - 0.05f);

				LTDescr textBubbleScaleTween = LeanTween.scale(picturesArray[pictureIndex].kittyText.transform.parent.gameObject, Vector3.one, 0.3f);
				textBubbleScaleTween.setEaseOutBack();
				yield return new WaitForSeconds(textBubbleScaleTween.time);
				index++;
				
				// Wrapping to 0 ends the coroutine only when every entry fits in the slots at
				// once; otherwise the list cycles again.
				if (index > displayList.Count - 1)
				{
					index = 0;
					if (displayList.Count <= picturesArray.Length)
					{
						SceneToolbox.SetActive(continueButton.gameObject, true);
						break;
					}
				}
				else if (index > picturesArray.Length - 1)
				{
					firstCycle = false;
				}
				
				// Each time a full page of slots is filled, Continue is shown unless the upload
				// message is up. After 4.5 s, each visible slot fades out in turn.
				if (index % picturesArray.Length == 0 || index == displayList.Count)
				{
					if (!uploadingStatsText.gameObject.activeSelf)
					{
						SceneToolbox.SetActive(continueButton.gameObject, true);
					}
					yield return new WaitForSeconds(4.5f);
					
					for (int i = 0; i < picturesArray.Length; i++)
					{
						CanvasGroup picCanvasGroup = picturesArray[i].GetComponent<CanvasGroup>();
						if (picCanvasGroup.alpha > 0f)
						{
							LTDescr fadeOutTween = LeanTween.alphaCanvas(picCanvasGroup, 0f, 0.25f);
							yield return new WaitForSeconds(fadeOutTween.time - 0.05f);
						}
					}
				}
			}
		}
		else
		{
			SceneToolbox.SetActive(continueButton.gameObject, true);
		}
	}

	/// <summary>
	/// Counts solved problems per character id, clears the list, and keeps a single zero-valued
	/// entry for each character with more than one. For example, ids [5, 5, 7] leave only 5. This
	/// changes the game state's weekly progress, and the results are recalculated so
	/// "#rewardProblemSolved" reflects the filtered list.
	/// </summary>
	private void SortProblems()
	{
		Dictionary<int, int> localChars = new Dictionary<int, int>();

		// Add up problems for each character
		for (int i = 0; i < GameWorld.GameState.weeklyProgress.problemsSolved.size; i++)
		{
			if (localChars.ContainsKey(GameWorld.GameState.weeklyProgress.problemsSolved[i].id))
			{
				localChars[GameWorld.GameState.weeklyProgress.problemsSolved[i].id]++;
			}
			else
			{
				localChars.Add(
					GameWorld.GameState.weeklyProgress.problemsSolved[i].id, 1);
			}
		}

		GameWorld.GameState.weeklyProgress.problemsSolved.Clear();

		// Only add characters with more than one problem solved back into the gameWorld.
		foreach(KeyValuePair<int, int> keyValuePair in localChars)
		{
			if (keyValuePair.Value > 1)
			{
				Character problemChar = GameWorld.GameState.GetCharacterByID(keyValuePair.Key);
				WeeklyProgressCharacter solvedEntry = new WeeklyProgressCharacter(keyValuePair.Key, 0);

				GameWorld.GameState.weeklyProgress.problemsSolved.Add(solvedEntry);
			}
		}

		resultsCalculator.Calculate(GameWorld.GameState);
	}

	/// <summary>
	/// Rerolls from five options until the pick differs from exclude, so the second character in a
	/// pair never shares the first's expression. "surprised" is in both the positive and negative
	/// sets.
	/// </summary>
	private string GetExpressionForPicture(bool isPositive, string exclude)
	{
		string result = null;
		while (string.IsNullOrEmpty(result))
		{
			int index = UnityEngine.Random.Range(0, 5);
			if (isPositive)
			{
				switch (index)
				{
				case 0:
					result = "happy";
					break;
				case 1:
					result = "ecstatic";
					break;
				case 2:
					result = "surprised";
					break;
				case 3:
					result = "content";
					break;
				case 4:
					result = "wink";
					break;
				}
			}
			else
			{
				switch (index)
				{
				case 0:
					result = "sad";
					break;
				case 1:
					result = "distraught";
					break;
				case 2:
					result = "surprised";
					break;
				case 3:
					result = "irritated";
					break;
				case 4:
					result = "disappointed";
					break;
				}
			}

			if (ToolBox.StringCompare(result, exclude))
				result = null;
		}
		return result;
	}

	/// <summary>
	/// Adds nothing when the category is absent. Each item's text comes from the key plus "0" and a
	/// random 1–6, for example "#rewardMarriage03", with pronouns replaced for the first character.
	/// </summary>
	private void AddItemsToDisplayList(BetterList<WeeklyResultsPictureData> displayList, string key, bool isPositive)
	{
		if (resultsCalculator.resultsDict.ContainsKey(key))
		{
			BetterList<WeeklyResultsItem> items = resultsCalculator.resultsDict[key];
			SpreadsheetTable weeklyRecapTable = SpreadsheetDatabase.Instance.GetTable("weekly_recap");
			for (int i = 0; i < items.Count; i++)
			{
				WeeklyResultsPictureData data = new WeeklyResultsPictureData();
				data.characterId1 = items[i].id1;
				data.characterId2 = items[i].id2;
				data.text = DialogueHelper.ReplaceStringPronouns(0, GameWorld.GameState.GetCharacterByID(items[i].id1), GameText.GetString(key + "0" + UnityEngine.Random.Range(1, 7)), true);
				data.isPositive = isPositive;
				displayList.Add(data);
			}
		}
	}

	/// <summary>
	/// Tutorial is 0, so it is the mode until the final message sets FinalMessage.
	/// </summary>
	public enum TapToContinueMode
	{
		Tutorial	= 0,
		FinalMessage = 1,
	}
}
