/*
 * Loops an Animation's clips without end, picking each next clip at random with integer weights
 * from clipProbabilities. Awake stops autoplay, snapshots the clip states and makes the first
 * pick. Each completion callback from AnimationPlayer then triggers the next pick.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(AnimationPlayer))]
public class PlayRandomAnimationClip : MonoBehaviour {
	private Animation anim;
	private AnimationPlayer player;
	private List<AnimationState> states;

	public int[] clipProbabilities;

	private void Awake() {
		anim = GetComponent<Animation>();
		anim.playAutomatically = false;
		anim.Stop();
		player = GetComponent<AnimationPlayer>();
		states = anim.Cast<AnimationState>().ToList();
		PlayNextAnimation();
	}

	private void PlayNextAnimation() {
		int clipsToCheck = 0;
		int totalWeight = 0;
		// Only clips that have a weight take part, and any weights beyond the clip count are
		// ignored.
		for (int i = 0; i < states.Count; i++) {
			if (i < clipProbabilities.Length) {
				clipsToCheck++;
				totalWeight += clipProbabilities[i];
			}
		}
		// The roll covers the sum of weights, e.g. weights {2,1} pick clip 0 for rolls 0-1
		// and clip 1 for roll 2.
		int randomClip = UnityEngine.Random.Range(0, totalWeight);

		int thisClip = 0;
		int clipIndex = 0;
		int finalInt = 0;
		// If every weight is zero, the roll is 0, no clip matches, and clip 0 is played.
		while (clipIndex < clipsToCheck) {
			if (randomClip < thisClip + clipProbabilities[clipIndex]) {
				finalInt = clipIndex;
				break;
			}
			else {
				thisClip += clipProbabilities[clipIndex];
				clipIndex++;
			}
		}
		AnimationState state = states[finalInt];
		player.Play(state.name, AnimationDirection.Forward, OnAnimationComplete);
	}

	private void OnAnimationComplete(string animName) {
		PlayNextAnimation();
	}
}
