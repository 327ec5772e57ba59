/*
 * Drives a bank of lights shown by activating objects: a set count, an endless on/off flash every
 * 0.25 s, or an endless single-light chase every 0.1 s.
 */
using UnityEngine;
using System.Collections;

public class PinballFinalLights : MonoBehaviour {
	public GameObject[] litObjects;
	
	public void TurnOffAllLights() {
		for(int i = 0;i < litObjects.Length;i++) {
			SceneToolbox.SetActive(litObjects[i], false);
		}
	}
	
	public void TurnOnLights(int numLights) {
		// Lights only the first numLights objects, capped at the array length, and leaves the rest
		// as they are.
		for(int i = 0;i < numLights && i < litObjects.Length;i++) {
			SceneToolbox.SetActive(litObjects[i], true);
		}
	}
	
	public void FlashLights() {
		StopAllCoroutines();
		StartCoroutine(FlashLightsCoroutine());
	}

	IEnumerator FlashLightsCoroutine() {
		// The flash starts in the first light's current state, so litObjects must not be empty.
		bool lightsOn = litObjects[0].gameObject.activeSelf;
		while(true) {
			if(lightsOn) {
				TurnOnLights(litObjects.Length);
			}
			else {
				TurnOffAllLights();
			}
			yield return new WaitForSeconds(0.25f);
			lightsOn = !lightsOn;
		}
	}
	
	public void PlayLightSequence() {
		StopAllCoroutines();
		StartCoroutine(PlayLightSequenceCoroutine());
	}
	
	IEnumerator PlayLightSequenceCoroutine() {
		int index = 0;
		while(true) {
			for(int i = 0;i < litObjects.Length;i++) {
				SceneToolbox.SetActive(litObjects[i], i == index);
			}
			yield return new WaitForSeconds(0.1f);
			index++;
			if(index >= litObjects.Length) {
				index = 0;
			}
		}
	}
}
