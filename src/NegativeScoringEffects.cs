/*
 * Shows one of three negative-scoring animations, chosen by a clamped level, and plays a matching
 * thunder sound for either the client or the date. Play stops any animation still held in
 * currentAnimation and activates only the chosen child object. It registers TurnOff as the
 * completion callback, so the child hides itself when its clip ends. currentAnimation is the state
 * that Play and that callback share.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class NegativeScoringEffects : MonoBehaviour {
	public AnimationPlayer negativeScoringAnim1;
	public AnimationPlayer negativeScoringAnim2;
	public AnimationPlayer negativeScoringAnim3;

	private AnimationPlayer currentAnimation;

	public void Play(int level, bool isClient) {
		if (currentAnimation != null) {
			currentAnimation.Stop();
		}
		SceneToolbox.SetActive(gameObject, true);
		// Out-of-range levels are clamped to 1..3, so a level of 5 plays the third animation.
		if (level < 1) {
			level = 1;
		}
		else if (level > 3) {
			level = 3;
		}
		if (level == 1) {
			currentAnimation = negativeScoringAnim1;
		}
		else if (level == 2) {
			currentAnimation = negativeScoringAnim2;
		}
		else {
			currentAnimation = negativeScoringAnim3;
		}

		SceneToolbox.SetActive(negativeScoringAnim1.gameObject, currentAnimation == negativeScoringAnim1);
		SceneToolbox.SetActive(negativeScoringAnim2.gameObject, currentAnimation == negativeScoringAnim2);
		SceneToolbox.SetActive(negativeScoringAnim3.gameObject, currentAnimation == negativeScoringAnim3);

		currentAnimation.Play(AnimationDirection.Forward, TurnOff);

		PlaySFX(level, isClient);
	}

	private void TurnOff(string clipName) {
		SceneToolbox.SetActive(currentAnimation.gameObject, false);
	}

	private void PlaySFX(int level, bool isClient) {
		switch (level) {
			case 1:
				MasterAudio.PlaySoundAndForget(isClient ? "thunder_client_low" : "thunder_date_low");
				break;
			case 2:
				MasterAudio.PlaySoundAndForget(isClient ? "thunder_client_med" : "thunder_date_med");
				break;
			case 3:
			case 4:
				MasterAudio.PlaySoundAndForget(isClient ? "thunder_client_high" : "thunder_date_high");
				break;
		}
	}
}
