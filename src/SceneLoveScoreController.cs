/*
 * Animates per-character love meters and heart or cloud effects in a conversation scene, choosing
 * each character's item set from a scene-configured array by identifier. A score update is split
 * across callbacks. AnimateLoveScoreUpdate stores the character, change, effect and completion
 * callback in fields, then slides the meter in. The slide-in callback starts a coroutine that
 * applies the change to the character's relationship, tweens the bar and plays the effect. Because
 * that pending state is shared, a second update started before the first slide-in finishes
 * overwrites the first.
 */
using UnityEngine;
using System;
using System.Collections;

public class SceneLoveScoreController : MonoBehaviour 
{
	/// <summary>
	/// Each entry's identifier is matched against a conversation character's nameIdentifier.
	/// Characters without an entry get no meter or effects.
	/// </summary>
	public SceneCharacterLoveScoreItems[] characterLoveScoreItemsArray = null;

	private SceneCharacterLoveScoreItems currentItems = null;
	private ConversationCharacter currentConvCharacter = null;
	private int currentLoveScoreChange;
	private string currentEffectStr;
	private Action currentAnimCompleteCallback;

	/***********
	 * PUBLIC
	 *************/

	public void Init()
	{
		for (int i = 0; i < characterLoveScoreItemsArray.Length; ++i)
		{
			characterLoveScoreItemsArray[i].AnimateLoveMeterSlideInOut(false, true, null);
		}
	}

	public SceneCharacterLoveScoreItems GetItemsForCharacter(ConversationCharacter convCharacter)
	{
		return GetItemsForCharacterIdentifier(convCharacter.nameIdentifier);
	}

	public SceneCharacterLoveScoreItems GetItemsForCharacterIdentifier(string identifier)
	{
		for (int i = 0; i < characterLoveScoreItemsArray.Length; ++i)
		{
			// Returns the first entry whose identifier matches, or null when none does. Callers
			// treat null as a character with no meter.
			if (ToolBox.StringCompare(characterLoveScoreItemsArray[i].identifier, identifier))
			{
				return characterLoveScoreItemsArray[i];
			}
		}

		return null;
	}

	public void AnimateLoveMeterOnscreen(ConversationCharacter convCharacter, Action onMeterOnscreen = null)
	{
		AnimateLoveMeterInOut(convCharacter, true, onMeterOnscreen);
	}

	public void AnimateLoveMeterOffscreen(ConversationCharacter convCharacter, Action onMeterOffscreen = null)
	{
		AnimateLoveMeterInOut(convCharacter, false, onMeterOffscreen);
	}

	public void AnimateLoveScoreUpdate(ConversationCharacter convCharacter, int loveScoreChange, 
										string effectStr, Action onAnimComplete = null)
	{
		SceneCharacterLoveScoreItems items = GetItemsForCharacter(convCharacter);

		if (items != null)
		{
			currentItems = items;
			currentConvCharacter = convCharacter;
			currentLoveScoreChange = loveScoreChange;
			currentEffectStr = effectStr;
			currentAnimCompleteCallback = onAnimComplete;

			items.loveMeter.Init(convCharacter.Character);
			items.AnimateLoveMeterSlideInOut(true, false, UpdateLoveScoreOnSlideIn);
		}
		else
		{
			Debug.LogError("Trying to update love score in scene for " + convCharacter.nameIdentifier + " which is not set up");
		}
	}

	private void UpdateLoveScoreOnSlideIn(string clipName)
	{
		StartCoroutine(UpdateLoveScoreOnSlideInCoroutine());
	}

	private IEnumerator UpdateLoveScoreOnSlideInCoroutine()
	{
		yield return new WaitForSeconds(0.2f);
		Character character = currentConvCharacter.Character;
		// The old score is read before UpdateLoveScore so the bar can tween from it to the new
		// score.
		int previousScore = character.Relationships.loveScore;
		character.Relationships.UpdateLoveScore(currentLoveScoreChange);
		AnimateRelationshipOrMoodBarValue(currentItems.loveMeter, previousScore, character.Relationships.loveScore);
		PlayEffect(currentItems, currentEffectStr, GameWorld.GameState.client == character);
		
		// The completion callback runs as soon as the tween and effect have started, not when the
		// bar finishes moving.
		if (currentAnimCompleteCallback != null)
		{
			currentAnimCompleteCallback();
		}
		
	}
	
	private LTDescr AnimateRelationshipOrMoodBarValue(UIMoodRelationshipBar bar, int startingValue, int targetValue)
	{
		int diff = Mathf.Abs(targetValue - startingValue);
		// The duration is 0.1 second per point of change, clamped to 0.5 to 2 seconds. A change of
		// 3 gives 0.5s, 12 gives 1.2s and 40 gives 2s.
		float time = Mathf.Clamp(diff * 0.1f, 0.5f, 2f);
		LTDescr tween = LeanTween.value(
			bar.gameObject, 
			startingValue, 
			targetValue, 
			time);
		tween.setEase(LeanTweenType.easeOutCubic);
		tween.setOnUpdate(delegate (float value) {
			bar.UpdateLoveValue(value);
		});
		return tween;
	}

	public void PlayEffect(ConversationCharacter convCharacter, string effectStr)
	{
		SceneCharacterLoveScoreItems items = GetItemsForCharacter(convCharacter);

		if (items != null)
		{
			// Only currentEffectStr is updated here. The other pending fields set by
			// AnimateLoveScoreUpdate are left as they are.
			currentEffectStr = effectStr;
			PlayEffect(items, effectStr, GameWorld.GameState.client == convCharacter.Character);
		}
	}

	private void PlayEffect(SceneCharacterLoveScoreItems items, string effectStr, bool isClient)
	{
		// Effect names map to a count. hearts_1 to hearts_4 play 1 to 4 positive effects, clouds_1
		// to clouds_3 play 1 to 3 negative ones, and any other name plays nothing.
		if (ToolBox.StringCompare(effectStr,"hearts_1"))
		{
			items.positiveEffects.Play(1, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"hearts_2"))
		{
			items.positiveEffects.Play(2, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"hearts_3"))
		{
			items.positiveEffects.Play(3, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"hearts_4"))
		{
			items.positiveEffects.Play(4, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"clouds_1"))
		{
			items.negativeEffects.Play(1, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"clouds_2"))
		{
			items.negativeEffects.Play(2, isClient);
		}
		else if (ToolBox.StringCompare(effectStr,"clouds_3"))
		{
			items.negativeEffects.Play(3, isClient);
		}
	}

	private void AnimateLoveMeterInOut(ConversationCharacter convCharacter, bool animateIn, Action onMeterAnimFinished = null)
	{
		SceneCharacterLoveScoreItems items = GetItemsForCharacter(convCharacter);

		if (items != null)
		{
			items.loveMeter.Init(convCharacter.Character);
			// The parameterless callback is wrapped to fit the animation handler signature,
			// ignoring the clip name. With no callback, a null handler is passed. If the character
			// has no items, nothing animates and the callback is never called.
			AnimationPlayer.AnimationCompleteHandler handler = null;
			if (onMeterAnimFinished != null)
			{
				handler = delegate(string s) {
					onMeterAnimFinished();
				};
			}
			items.AnimateLoveMeterSlideInOut(animateIn, false, handler);
		}
	}

}
