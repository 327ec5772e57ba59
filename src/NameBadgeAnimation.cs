/*
 * Animates a NameBadge from old to new reputation and XP values with LeanTween value tweens. Each
 * frame's value is fed into the badge's public Update methods, and the affected widget pulses with
 * a sound. XP is animated one level at a time: each tween stops at the next level threshold. When
 * a level is crossed, the badge updates, LevelChangedDelegate is raised and, after a short pulse,
 * the next segment starts, until the target is reached. Reputation is a single tween whose level
 * crossings raise ReputationLevelChangedDelegate. The finished delegates fire when the animations
 * end, and every delegate is optional.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

public class NameBadgeAnimation : MonoBehaviour
{
	public NameBadgeAnimation.ReputationLevelEventHandler ReputationLevelChangedDelegate;

	public NameBadgeAnimation.ReputationLevelEventHandler ReputationFinishedDelegate;

	public NameBadgeAnimation.LevelEventHandler LevelChangedDelegate;

	public NameBadgeAnimation.LevelEventHandler XPFinishedDelegate;

	public NameBadge nameBadge;

	public CanvasGroup nameBadgeCanvasGroup;

	/// <summary>
	/// Reputation level last shown; compared each frame to detect crossings, and passed to
	/// ReputationFinishedDelegate at the end.
	/// </summary>
	private int previousReputationLevel;

	/// <summary>
	/// XP value reached so far; updated on every tween frame and read when the next level segment
	/// is computed.
	/// </summary>
	private float currentXPTotal;

	private int targetXP;

	private int nextLevelXP;

	private int previousLevelXP;

	public NameBadgeAnimation()
	{
	}

	public void AnimateReputation(int currentReputation, int targetReputation)
	{
		// The starting level comes from the unclamped current value; only the target is clamped to
		// 0..100.
		previousReputationLevel = GameWorld.GameState.player.GetReputationLevelFromTotal(currentReputation);
		targetReputation = Mathf.Clamp(targetReputation, 0, 100);
		float minDuration = 0.5f;
		float maxDuration = 1.5f;
		float reputationChange = targetReputation - currentReputation;
		// One second per 100 points, kept within 0.5 to 1.5 seconds: a rise of 80 takes 0.8 s,
		// while a rise of 20 or any drop takes 0.5 s.
		float duration = Mathf.Clamp(reputationChange * 0.01f, minDuration, maxDuration);
		LTDescr valueTween = LeanTween.value(base.gameObject, currentReputation, targetReputation, duration);
		valueTween.setOnUpdate(new Action<float>(UpdateReputation));
		valueTween.setOnComplete(new Action(FinishReputationUpdate));
		Vector3 pulseScale = new Vector3(1.2f, 1.2f, 1f);
		// Each leg takes half the tween, so the ping-pong pulse grows and shrinks alongside the
		// value tween.
		float pulseLegDuration = duration / 2f;
		LTDescr pulseTween = LeanTween.scale(nameBadge.repArrowPivotRT.parent.gameObject, pulseScale, pulseLegDuration);
		pulseTween.setLoopPingPong();
		pulseTween.setRepeat(2);
		MasterAudio.PlaySoundAndForget("rewards_reward_bulge", 1f, null, 0f, null);
	}

	public void AnimateXP(int currentXP, int targetXP)
	{
		currentXPTotal = currentXP;
		this.targetXP = targetXP;
		AnimateXPImpl();
	}

	private void AnimateXPImpl()
	{
		int currentLevelFromXP = GameWorld.GameState.player.GetCurrentLevelFromXP((int)currentXPTotal);
		nextLevelXP = GameWorld.GameState.player.GetLevelXP(currentLevelFromXP + 1);
		previousLevelXP = 0;
		if (currentLevelFromXP > 1)
		{
			previousLevelXP = GameWorld.GameState.player.GetLevelXP(currentLevelFromXP);
		}
		// Stops this segment at the next level threshold; the rest of the gain is animated by
		// later segments started from FinishXPUpdate.
		float cappedTargetXP = targetXP <= nextLevelXP ? targetXP : nextLevelXP;
		float defaultDuration = 1.2f;
		float targetFraction = (cappedTargetXP - previousLevelXP) / (nextLevelXP - previousLevelXP);
		float duration = defaultDuration;
		// Segments that end near either edge of the bar run faster: a fill fraction below 0.1 or
		// above 0.9 uses 0.5 s instead of 1.2 s.
		if (targetFraction < 0.1f || targetFraction > 0.9f)
		{
			duration = 0.5f;
		}
		LTDescr valueTween = LeanTween.value(base.gameObject, currentXPTotal, cappedTargetXP, duration);
		valueTween.setOnUpdate(new Action<float>(UpdateXP));
		valueTween.setOnComplete(new Action(FinishXPUpdate));
		Vector3 pulseScale = new Vector3(1f, 1.25f, 1f);
		float pulseDuration = 0.25f;
		LTDescr pulseTween = LeanTween.scale(nameBadge.xpSlider.gameObject, pulseScale, pulseDuration);
		pulseTween.setLoopPingPong();
		// The pulse count is truncated: 1.2 / 0.25 gives 4, and 0.5 / 0.25 gives 2.
		pulseTween.setRepeat((int)(duration / pulseDuration));
		MasterAudio.PlaySoundAndForget("rewards_promotion_up", 1f, null, 0f, null);
	}

	private void FinishReputationUpdate()
	{
		if (ReputationFinishedDelegate != null)
		{
			ReputationFinishedDelegate(previousReputationLevel);
		}
	}

	private void FinishXPUpdate()
	{
		int currentLevelFromXP = GameWorld.GameState.player.GetCurrentLevelFromXP((int)currentXPTotal);
		// A target below the next threshold means this segment reached the final XP, so only
		// XPFinishedDelegate fires; otherwise a level was crossed.
		if (targetXP < nextLevelXP)
		{
			if (XPFinishedDelegate != null)
			{
				XPFinishedDelegate(currentLevelFromXP);
				return;
			}
			return;
		}
		nameBadge.UpdateLevel(currentLevelFromXP);
		// Resets the bar to its start before the next segment begins.
		nameBadge.UpdateXPBar(0f, previousLevelXP, nextLevelXP);
		if (LevelChangedDelegate != null)
		{
			LevelChangedDelegate(currentLevelFromXP);
		}
		Vector3 pulseScale = new Vector3(1.2f, 1.2f, 1f);
		float pulseLegDuration = 0.35f;
		LTDescr pulseTween = LeanTween.scale(nameBadge.levelNumberText.transform.parent.gameObject, pulseScale, pulseLegDuration);
		pulseTween.setLoopPingPong();
		pulseTween.setRepeat(2);
		MasterAudio.PlaySoundAndForget("rewards_reputation_up", 1f, null, 0f, null);
		// Waits for both pulse legs (0.7 s) before computing the next segment from the XP reached.
		CoroutineUtils.AfterGameSecondsCoroutine(pulseLegDuration * 2f, new Action(AnimateXPImpl));
	}

	public LTDescr TweenAlpha(float from, float to, float time)
	{
		UpdateAlpha(from);
		LTDescr alphaTween = LeanTween.value(base.gameObject, from, to, time);
		alphaTween.setOnUpdate(new Action<float>(UpdateAlpha));
		return alphaTween;
	}

	public void UpdateAlpha(float alpha)
	{
		nameBadgeCanvasGroup.alpha = alpha;
	}

	private void UpdateReputation(float value)
	{
		nameBadge.UpdateReputationMeter(value);
		// The tweened value is truncated before the level lookup.
		int reputationLevelFromTotal = GameWorld.GameState.player.GetReputationLevelFromTotal((int)value);
		if (reputationLevelFromTotal != previousReputationLevel)
		{
			nameBadge.UpdateReputationLevel(reputationLevelFromTotal);
			previousReputationLevel = reputationLevelFromTotal;
			if (ReputationLevelChangedDelegate != null)
			{
				ReputationLevelChangedDelegate(reputationLevelFromTotal);
			}
		}
	}

	private void UpdateXP(float value)
	{
		currentXPTotal = value;
		nameBadge.UpdateXPBar(currentXPTotal, previousLevelXP, nextLevelXP);
	}

	public delegate void LevelEventHandler(int playerLevel);

	public delegate void ReputationLevelEventHandler(int reputationLevel);
}
