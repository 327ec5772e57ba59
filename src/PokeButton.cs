/*
 * Keeps the button clickable only while at least one listed object is active in the hierarchy,
 * rechecked every frame; with none active or an empty list, it stays disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokeButton : MonoBehaviour {
	public GameObject[] enableWithObjects;
	private Button button;

	private void Awake () {
		button = GetComponent<Button>();
		button.interactable = false;
		button.image.raycastTarget = false;
	}

	private void Update () {
		bool shouldBeActive = false;
		for (int i = 0; i < enableWithObjects.Length; i++) {
			if (enableWithObjects[i].gameObject.activeInHierarchy) {
				shouldBeActive = true;
				break;
			}
		}
		button.interactable = shouldBeActive;
		button.image.raycastTarget = shouldBeActive;
	}
}
