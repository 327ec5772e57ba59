/*
 * Runs the scenario scoring flow for three story node types: starting the scoring bar, adding a
 * result to it, and playing the closing wheel of destiny. The first two act on the bar and advance
 * at once. The wheel node runs through several steps: the bar's tally animation, then a penalty
 * coroutine, then the end-scoring animation, then a wheel built from the bar's results, whose
 * outcome picks the node output. The penalty coroutine runs only if either character has active
 * problems and the bar has fewer than six segments; it flies one penalty pip per problem from the
 * love meters into the bar. Context and node stay in the inherited fields across these steps, and
 * each bar or wheel callback clears or unhooks itself before the next step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;

public class SceneScenarioHandler : SceneNodeHandler 
{
	public UIScenarioScoringBar scenarioScoringBar = null;
	public WheelOfFortune wheelOfDestiny = null;
	/// <summary>
	/// Used only by the penalty coroutine, to bring the characters' love meters on and off screen
	/// and to find their problem pip positions.
	/// </summary>
	public SceneLoveScoreController loveScoreController = null;

	/***********
	 * PUBLIC
	 *************/

	public SceneScenarioHandler()
	{
		
	}
	
	private void Awake()
	{
		// Registering at Awake with the global story manager binds the three node names as soon as
		// the component exists.
		Setup(Top.Instance.StoryManager);
	}
	
	public override void Setup(StoryManager storyManager)
	{
		base.Setup(storyManager);

		SetNodeHandler("scenarioStartScoring", new ProcessStoryNodeHandler(StartScenarioScoringHandler));
		SetNodeHandler("scenarioUpdateScoring", new ProcessStoryNodeHandler(UpdateScenarioScoringHandler));
		SetNodeHandler("scenarioWheelOfDestiny", new ProcessStoryNodeHandler(WheelOfDestinyHandler));
	}

	/***********
	 * PRIVATE
	 *************/
	
	private void StartScenarioScoringHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData nodeDataData = nodeData.AsDictionary["data"];

		bool sixSegments = false;
		// The "segments" key is optional. Only the value "six" selects six segments; a missing key
		// or any other value leaves the default.
		if (nodeDataData.AsDictionary.ContainsKey("segments"))
		{
			string segmentsStr = nodeDataData.AsDictionary["segments"].AsString;
			sixSegments = ToolBox.StringCompare(segmentsStr, "six");
		}

		scenarioScoringBar.Populate(sixSegments);
		// Advances immediately once the bar is populated.
		context.GoToDefaultOutput(nodeData);
	}

	private void UpdateScenarioScoringHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		fsData nodeDataData = nodeData.AsDictionary["data"];

		string scoreStr = nodeDataData.GetDictionaryString("score");

		// Average is the fallback, so any score word not matched below, including a misspelt one,
		// records an Average result.
		GameResult score = GameResult.Average;
		if (ToolBox.StringCompare(scoreStr, "fabulous"))
		{
			score = GameResult.Great;
		}
		else if (ToolBox.StringCompare(scoreStr, "good"))
		{
			score = GameResult.Good;
		}
		else if (ToolBox.StringCompare(scoreStr, "poor"))
		{
			score = GameResult.Poor;
		}
		else if (ToolBox.StringCompare(scoreStr, "bad"))
		{
			score = GameResult.Bad;
		}

		scenarioScoringBar.AddResult(score);
		// Advances immediately after the result is recorded in the bar.
		context.GoToDefaultOutput(nodeData);
	}

	private void WheelOfDestinyHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		// Stored because the story advances only from OnWheelOfDestinyGameComplete, several
		// callbacks later.
		currentStoryContext = context;
		currentNodeData = nodeData;

		scenarioScoringBar.onAnimationComplete = OnScenarioScoringTallyAnimationFinished;
		scenarioScoringBar.PlayTallyScoringAnimation(GameResult.Average);
	}

	private void OnScenarioScoringTallyAnimationFinished()
	{
		// Cleared first so that the bar's next animation, started below or by the coroutine, can't
		// call back into this method.
		scenarioScoringBar.onAnimationComplete = null;

		int clientProblems = 0;
		int candidateProblems = 0;
		// The client's problems are counted only when a client exists and is not the kitty
		// character. The other character's problems are counted only when that character exists.
		if ( GameWorld.GameState.client != null && GameWorld.GameState.client != GameWorld.GameState.kitty)
		{
			clientProblems = GameWorld.GameState.client.Relationships.problems.GetNumberOfActiveProblems();
		}

		if ( GameWorld.GameState.otherCharacter != null)
		{
			candidateProblems = GameWorld.GameState.otherCharacter.Relationships.problems.GetNumberOfActiveProblems();
		}

		// If neither of them had problems OR if we are showing all 6 wheel segments, then just proceed
		if( clientProblems + candidateProblems == 0 || scenarioScoringBar.NumberOfSegments == 6)
		{
			scenarioScoringBar.onAnimationComplete = OnScenarioScoringBarAnimationFinished;
			scenarioScoringBar.PlayEndScoringAnimation();
		}
		else
		{
			// Otherwise, we need to show the kitty telling the player about the problems and the player animating
			// desired wheel segments off the love meter
			StartCoroutine(AddWheelOfDestinyProblemPenaltiesCoroutine(clientProblems, candidateProblems));
		}
	}

	private void OnScenarioScoringBarAnimationFinished()
	{
		scenarioScoringBar.onAnimationComplete = null;

		// Subscribed with +=, so the subscription has to be removed in
		// OnWheelOfDestinyGameComplete. Otherwise each later wheel node would add another
		// subscription and the completion handler would run several times.
		wheelOfDestiny.onGameComplete += OnWheelOfDestinyGameComplete;

        WheelOfFortuneSetupDefinition wheelOfDestinyDefinition = GetWheelOfDestinyDefinition();
        wheelOfDestiny.Populate(wheelOfDestinyDefinition);

        // show undiscovered problem, not advised on yet
        if (GameWorld.GameState.player.achievements.IsUnlocked("#achievement24") == false)
        {
            // The achievement is unlocked only when the wheel being shown has no Poor or Bad
            // segment. Once it is unlocked, this scan is skipped.
            bool hasUndiscoveredProblem = false;
            for (int i = 0; i < wheelOfDestinyDefinition.definitionList.Count; ++i)
            {
                var definition = wheelOfDestinyDefinition.definitionList[i];

                if (definition.segmentType == WheelOfFortuneSegmentType.Bad || definition.segmentType == WheelOfFortuneSegmentType.Poor)
                {
                    hasUndiscoveredProblem = true;
                    break;
                }
            }

            if (hasUndiscoveredProblem == false)
            {
                GameWorld.GameState.player.achievements.UnlockAchievement("#achievement24");
            }
        }
	}

	private WheelOfFortuneSetupDefinition GetWheelOfDestinyDefinition()
	{
		// Builds one segment per recorded result, in order, then pads with Neutral segments up to
		// the bar's segment count. The list is not trimmed when there are more results than
		// segments.
		WheelOfFortuneSetupDefinition wofDef = new WheelOfFortuneSetupDefinition();
		wofDef.wheelType = WheelOfFortuneType.Destiny;

		WheelOfFortuneSegmentData okayData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Poor, WheelOfFortuneSegmentContentType.Wrong);
		WheelOfFortuneSegmentData badData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Bad, WheelOfFortuneSegmentContentType.BrokenHeart);
		WheelOfFortuneSegmentData goodData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Good, WheelOfFortuneSegmentContentType.Correct);
		WheelOfFortuneSegmentData neutralData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Neutral, WheelOfFortuneSegmentContentType.Kick);
		// Only the first Great result gets the 50-valued heart; every later Great gets the
		// 25-valued one.
		WheelOfFortuneSegmentData bigHeartData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Fabulous, WheelOfFortuneSegmentContentType.Heart, 50);
		WheelOfFortuneSegmentData mediumHeartData = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Fabulous, WheelOfFortuneSegmentContentType.Heart, 25);

		int numGreats = 0;
		for(int i = 0; i < scenarioScoringBar.resultsList.Count; ++i)
		{
			switch (scenarioScoringBar.resultsList[i])
			{
			case GameResult.Great:
				if (numGreats == 0)
				{
					wofDef.definitionList.Add(bigHeartData);
				}
				else
				{
					wofDef.definitionList.Add(mediumHeartData);
				}
				numGreats++;
				break;
			case GameResult.Good:
				wofDef.definitionList.Add(goodData);
				break;
			case GameResult.Average:
				wofDef.definitionList.Add(neutralData);
				break;
			case GameResult.Poor:
				wofDef.definitionList.Add(okayData);
				break;
			case GameResult.Bad:
				wofDef.definitionList.Add(badData);
				break;
			}
		}

		// Example: with six segments and results Great, Good, Great, the wheel gets big heart,
		// good, medium heart, then three neutral segments.
		while (wofDef.definitionList.Count < scenarioScoringBar.NumberOfSegments)
		{
			wofDef.definitionList.Add(neutralData);
		}
        
		return wofDef;
	}

	private void OnWheelOfDestinyGameComplete(GameResult gameResult)
	{
		// Removes the subscription added when the wheel was populated, before the output is
		// chosen.
		UnhookWheelHandlers();

		// Great maps to the "fabulous" output, the same word the update node accepts. Every result
		// not listed, including Average, goes to "neutral".
		if (gameResult == GameResult.Bad)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "bad");
		}
		else if (gameResult == GameResult.Poor)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "poor");
		}
		else if (gameResult == GameResult.Good)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "good");
		}
		else if (gameResult == GameResult.Great)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "fabulous");
		}
		else
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "neutral");
		}
	}

	private IEnumerator AddWheelOfDestinyProblemPenaltiesCoroutine(int numberOfClientProblems, 
	                                                               int numberOfCandidateProblems)
	{
		// The total decides the kitty message: exactly one problem uses the singular message keys,
		// and any other count uses the plural ones. The total is non-zero here, because this
		// coroutine starts only when problems were counted.
		int totalProblems = numberOfClientProblems + numberOfCandidateProblems;

		KittyMessageUI kittyUI = KittyMessageUI.MakeHUD();
		kittyUI.position = KittyMessageScreenPosition.TopCenter;
		if( totalProblems == 1)
		{
            Top.Instance.Kitty.ShowMessageAndTitle("#kittyProblemPenalty01",
                                                    GameText.GetString("#kittyProblemPenalty01"),
                                                    GameText.GetString("#kittyProblemPenalty02"),
                                                    KittyUIHelper.GetKittyFaceForUIKey("#kittyProblemPenalty01"),
                                                    kittyUI, true);
		}
		else
		{
            Top.Instance.Kitty.ShowMessageAndTitle("#kittyProblemPenalties01",
                                                    GameText.GetString("#kittyProblemPenalties01"),
                                                    GameText.GetString("#kittyProblemPenalties02"),
                                                    KittyUIHelper.GetKittyFaceForUIKey("#kittyProblemPenalties01"), kittyUI, true);
		}

		yield return new WaitForSeconds(0.3f);

		// First make the love score meter or meters appear
		bool waitingForClientMeter = false;
		bool waitingForCandidateMeter = false;
		// Characters are found by the conversation names "client" and "friend", through a
		// ConversationTools component on this same object.
		ConversationTools convTools = GetComponent<ConversationTools>();
		ConversationCharacter clientConvCharacter = convTools.GetCharacterForCharacterName("client");
		ConversationCharacter candidateConvCharacter = convTools.GetCharacterForCharacterName("friend");
		// Meters come in only for sides with problems. Each lambda clears a captured local flag
		// when its slide finishes, and the loop below polls those flags every 0.1 seconds until
		// both are false.
		if (numberOfClientProblems > 0)
		{
			waitingForClientMeter = true;
			loveScoreController.AnimateLoveMeterOnscreen(clientConvCharacter, () => {
				waitingForClientMeter = false;
			});
		}
		if (numberOfCandidateProblems > 0)
		{
			waitingForCandidateMeter = true;
			loveScoreController.AnimateLoveMeterOnscreen(candidateConvCharacter, () => {
				waitingForCandidateMeter = false;
			});
		}
		while (waitingForClientMeter || waitingForCandidateMeter)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.5f);

		// These will help us get the starting positions of the wheel segments
		SceneCharacterLoveScoreItems clientItems = loveScoreController.GetItemsForCharacter(clientConvCharacter);
		SceneCharacterLoveScoreItems friendItems = loveScoreController.GetItemsForCharacter(candidateConvCharacter);
		
		// Copies of each side's problem list are sorted with CompareUndiscoveredAndSeverity. Only
		// the first entries are animated, as many as that side's active-problem count.
		BetterList<CharacterProblem> clientProblems = new BetterList<CharacterProblem>();
		clientProblems.AddRange(clientConvCharacter.Character.Relationships.problems.problemList);
		clientProblems.Sort(CharacterProblem.CompareUndiscoveredAndSeverity);
		BetterList<CharacterProblem> friendProblems = new BetterList<CharacterProblem>();
		friendProblems.AddRange(candidateConvCharacter.Character.Relationships.problems.problemList);
		friendProblems.Sort(CharacterProblem.CompareUndiscoveredAndSeverity);
		int clientIndex = 0;
		int candidateIndex = 0;

		// The loop alternates between sides, one pip per side on each pass, until every counted
		// problem has flown. For example, client 2 and candidate 1 give client 0, candidate 0,
		// client 1. Each pip is awaited before the next because all of them use the bar's single
		// penalty pip object.
		for (int problemIndex = 0; problemIndex < totalProblems; )
		{
			if (clientIndex < numberOfClientProblems)
			{
				// A problem already advised on costs a Poor segment; one not yet advised on costs
				// a Bad segment.
				GameResult result = clientProblems[clientIndex].HasBeenAdvisedOn() ? GameResult.Poor : GameResult.Bad;
				yield return StartCoroutine(AnimatePenaltyFromLoveMeter(clientItems.loveMeter, clientIndex++, result));
				problemIndex++;
			}
			if (candidateIndex < numberOfCandidateProblems)
			{
				GameResult result = friendProblems[candidateIndex].HasBeenAdvisedOn() ? GameResult.Poor : GameResult.Bad;
				yield return StartCoroutine(AnimatePenaltyFromLoveMeter(friendItems.loveMeter, candidateIndex++, result));
				problemIndex++;
			}
		}

		yield return new WaitForSeconds(0.5f);

		Top.Instance.Kitty.Hide(true);
		yield return new WaitForSeconds(0.1f);
		
		// Only the meters that were brought on slide off, using the same flags and polling as on
		// the way in.
		if (numberOfClientProblems > 0)
		{
			waitingForClientMeter = true;
			loveScoreController.AnimateLoveMeterOffscreen(clientConvCharacter, () => {
				waitingForClientMeter = false;
			});
		}
		if (numberOfCandidateProblems > 0)
		{
			waitingForCandidateMeter = true;
			loveScoreController.AnimateLoveMeterOffscreen(candidateConvCharacter, () => {
				waitingForCandidateMeter = false;
			});
		}
		while (waitingForClientMeter || waitingForCandidateMeter)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.4f);

		// Ends on the same step as the no-penalty path, so both routes reach the wheel through
		// OnScenarioScoringBarAnimationFinished.
		scenarioScoringBar.onAnimationComplete = OnScenarioScoringBarAnimationFinished;
		scenarioScoringBar.PlayEndScoringAnimation();
	}
	
	private IEnumerator AnimatePenaltyFromLoveMeter(UIMoodRelationshipBar loveMeter, int pipIndex, GameResult result)
	{
		// The pip starts at this problem index's pip on the love meter and flies to the scoring
		// bar's world position.
		Vector3 startPos = loveMeter.GetProblemPipPosition(pipIndex);
		Vector3 endPos = scenarioScoringBar.transform.position;

		float totalTweenTime = 1f;

		if (result == GameResult.Bad)
		{
			// Red is used for a Bad penalty, orange for any other result.
			scenarioScoringBar.penaltyPipObject.ChangeSprite("point_red");
		}
		else 
		{
			scenarioScoringBar.penaltyPipObject.ChangeSprite("point_orange");
		}

		SceneToolbox.SetActive(scenarioScoringBar.penaltyPipObject.gameObject, true);
		scenarioScoringBar.penaltyPipObject.transform.position = startPos;
		LTDescr moveTween = LeanTween.move(scenarioScoringBar.penaltyPipObject.gameObject, endPos, totalTweenTime);
		moveTween.setEase(LeanTweenType.easeInExpo);
		
		scenarioScoringBar.penaltyPipObject.transform.localScale = Vector3.zero;
		// Over the 1-second move the pip scales in during the first 0.25 seconds and out during
		// the last 0.25 seconds (delay 0.75), so it has shrunk to nothing when it lands.
		LeanTween.scale(scenarioScoringBar.penaltyPipObject.gameObject, Vector3.one, totalTweenTime * 0.25f);
		LTDescr scaleOut = LeanTween.scale(scenarioScoringBar.penaltyPipObject.gameObject, Vector3.zero, totalTweenTime * 0.25f);
		scaleOut.setDelay(totalTweenTime * 0.75f);
		

		// Waits the full move duration before replacing a segment and hiding the pip, so the bar
		// changes as the pip arrives.
		yield return new WaitForSeconds(moveTween.time);
		scenarioScoringBar.ReplaceBestSegment(result, true);
		SceneToolbox.SetActive(scenarioScoringBar.penaltyPipObject.gameObject, false);
	}

	private void UnhookWheelHandlers()
	{
		wheelOfDestiny.onGameComplete-= OnWheelOfDestinyGameComplete;
	}
}
