/*
 * Animates the chute arrows either as an endless chase lighting one arrow every 0.25 s or as a
 * one-second flash of all arrows. Each play method stops any running animation first, so only one
 * runs at a time.
 */
using UnityEngine;
using System.Collections;

public class PinballChuteArrows : MonoBehaviour {
	public UIImage[] arrowImageArray;
	private int sequenceIndex;
	
	public void PlaySequence() {
		StopAllCoroutines();
		sequenceIndex = 0;
		StartCoroutine(SequenceAnimationCoroutine());
	}

	IEnumerator SequenceAnimationCoroutine() {
		while(true) {
			TurnOffAllArrows();
			arrowImageArray[sequenceIndex].ChangeSprite("arrow_lit");
			arrowImageArray[sequenceIndex].SetNativeSize();
			yield return new WaitForSeconds(0.25f);
			sequenceIndex++;
			// Wraps to the first arrow; with three arrows the order is 0, 1, 2, 0.
			if(sequenceIndex > arrowImageArray.Length - 1) {
				sequenceIndex = 0;
			}
		}
	}
	
	public void PlaySingleFlash() {
		StopAllCoroutines();
		StartCoroutine(SingleFlashAnimationCoroutine());
	}

	IEnumerator SingleFlashAnimationCoroutine() {
		for(int i = 0;i < arrowImageArray.Length;i++) {
			arrowImageArray[i].ChangeSprite("arrow_lit");
			arrowImageArray[i].SetNativeSize();
		}

		yield return new WaitForSeconds(1f);
		TurnOffAllArrows();
	}
	
	public void TurnOffAllArrows() {
		for(int i = 0;i < arrowImageArray.Length;i++) {
			arrowImageArray[i].ChangeSprite("arrow");
			arrowImageArray[i].SetNativeSize();
		}
	}
}
