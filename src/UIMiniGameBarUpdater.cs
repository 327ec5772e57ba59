/*
 * Turns a character's relationship or mood score into 0, 1 or 2 points and animates each point
 * flying from the love meter into a result bar. Populate must run first: it stores the character
 * and fetches that character's love score items, whose meter gives the start position of each
 * flight. Points fly one at a time. Each arrival adds one point to the bar and launches the next
 * flight. After the last one, or at once when no point is earned, a timeout invokes
 * AnimationFinishedDelegate.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniGameBarUpdater : MonoBehaviour
{
	public delegate void AnimationFinishedHandler();

	public AnimationFinishedHandler AnimationFinishedDelegate;

	public UIMiniGameResultBar resultBar;

	public SceneLoveScoreController loveScoreController;

	public Image flyingPointImage;

	public RectTransform flyingPointRT;

	public RectTransform flyingPointRotationPivotRT;

	private ConversationCharacter currentConvCharacter;

	private SceneCharacterLoveScoreItems loveScoreItems;

	public void Populate(ConversationCharacter convCharacter)
	{
		SceneToolbox.SetActive(flyingPointRT.gameObject, false);
		currentConvCharacter = convCharacter;
		loveScoreItems = loveScoreController.GetItemsForCharacter(convCharacter);
	}

	public void AnimateRelationshipScoreUpdate(int relationshipScore)
	{
		// The very-good threshold is tested first so it wins; a score at or above GoodLoveScore
		// but below VeryGoodLoveScore earns 1.
		int pointsToAdd = 0;
		if (relationshipScore >= Thresholds.VeryGoodLoveScore())
		{
			pointsToAdd = 2;
		}
		else if (relationshipScore >= Thresholds.GoodLoveScore())
		{
			pointsToAdd = 1;
		}
		if (pointsToAdd > 0)
		{
			Vector3 loveMeterIndicatorPosition = loveScoreItems.loveMeter.GetLoveMeterIndicatorPosition();
			AnimatePointIntoResultsBar(loveMeterIndicatorPosition, pointsToAdd);
		}
		else
		{
			// Even with no points the caller still gets the finished callback, after 0.5s.
			StartCoroutine(DoTimeout(0.5f));
		}
	}

	public void AnimateMoodScoreUpdate(int moodScore)
	{
		// Unlike the relationship path, the mood path first brings the love meter on screen.
		loveScoreController.AnimateLoveMeterOnscreen(currentConvCharacter);
		int pointsToAdd = 0;
		if (moodScore >= Thresholds.VeryGoodLoveScore())
		{
			pointsToAdd = 2;
		}
		else if (moodScore >= Thresholds.GoodLoveScore())
		{
			pointsToAdd = 1;
		}
		if (pointsToAdd > 0)
		{
			Vector3 loveMeterIndicatorPosition = loveScoreItems.loveMeter.GetLoveMeterIndicatorPosition();
			AnimatePointIntoResultsBar(loveMeterIndicatorPosition, pointsToAdd);
		}
		else
		{
			StartCoroutine(DoTimeout(0.5f));
		}
	}

	private void AnimatePointIntoResultsBar(Vector3 startPosition, int pointsToAdd)
	{
		SceneToolbox.SetActive(flyingPointRT.gameObject, true);
		MasterAudio.PlaySoundAndForget("results_bar_pregame_point");
		flyingPointRT.transform.position = startPosition;
		LTDescr moveTween = LeanTween.move(flyingPointRT.gameObject, resultBar.transform.position, 1f);
		moveTween.setEase(LeanTweenType.easeInCubic);
		// The point starts at zero scale and grows over 0.25s while its 1s move runs.
		flyingPointRT.localScale = SceneToolbox.UIVec3Zero();
		LeanTween.scale(flyingPointRT.gameObject, SceneToolbox.UIVec3One(), 0.25f);
		flyingPointRotationPivotRT.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		LeanTween.rotateAround(flyingPointRotationPivotRT, Vector3.forward, 360f, 1f);
		// Uses the sprite of the pip that will light next so the flying point matches it; when the
		// bar is full and null comes back, the previous sprite is kept.
		Sprite nextPointSprite = resultBar.GetNextPointSprite();
		if (nextPointSprite != null)
		{
			flyingPointImage.sprite = nextPointSprite;
		}
		moveTween.setOnComplete((Action)delegate
		{
			SceneToolbox.SetActive(flyingPointRT.gameObject, false);
			// One point is added per arrival, so the bar's points-changed listeners fire once per
			// flight.
			resultBar.UpdatePoints(1);
			LTDescr punchTween = LeanTween.scale(resultBar.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.75f);
			punchTween.setEase(LeanTweenType.punch);
			// pointsToAdd is the captured parameter and counts the flights still due. With 2
			// points, the first arrival leaves 1 and launches another flight from the same start;
			// the second leaves 0 and starts the 1.25s timeout.
			pointsToAdd--;
			resultBar.PlaySoundEffectForCurrentPoint();
			if (pointsToAdd == 0)
			{
				StartCoroutine(DoTimeout(1.25f));
			}
			else
			{
				AnimatePointIntoResultsBar(startPosition, pointsToAdd);
			}
		});
	}

	private IEnumerator DoTimeout(float timeout)
	{
		yield return new WaitForSeconds(timeout);
		if (AnimationFinishedDelegate != null)
		{
			AnimationFinishedDelegate();
		}
	}
}
