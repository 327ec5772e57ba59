/*
 * Places tutorialButton over a chosen real Button, matching its world position, size and
 * accumulated scale, and can point at it. When tutorialButton is pressed it hides itself and
 * forwards a click to the real button. An open kitty message has tap-to-continue cancelled while
 * the overlay is up and is continued after the press.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour {
	public Button tutorialButton;
	public UIPointer pointer;

	Button currentButton = null;

	bool wasKittyMessageOpen = false;

	public void SetupButton(Button button, bool showPointer = true) {
		if (button) {
			currentButton = button;
			SceneToolbox.SetActive(this.gameObject, true);
			
			RectTransform rt = tutorialButton.GetComponent<RectTransform>();
			RectTransform buttonRt = button.GetComponent<RectTransform>();
			var buttonRectPos = buttonRt.rect.center;
			var worldPos = buttonRt.localToWorldMatrix.MultiplyPoint(buttonRectPos);
			rt.position = worldPos;
			rt.sizeDelta = buttonRt.sizeDelta;
			
			// Sets the scale correctly by taking into account parent scale not including the Canvas.
			var scale = buttonRt.localScale;
			// Multiplies in each parent's scale up to, but not including, the Canvas: a button at
			// scale 1 inside a panel at 0.5 gives the overlay a scale of 0.5.
			Transform parent = buttonRt.parent;
			while (parent != null) {
				Canvas canvas = parent.GetComponent<Canvas>();
				if (canvas != null) {
					break;
				}
				
				scale.x *= parent.localScale.x;
				scale.y *= parent.localScale.y;

				parent = parent.parent;
			}
			rt.localScale = scale;
			
			if (showPointer) {
				pointer.Show(worldPos);
			} else {
				pointer.Hide();
			}

			if (Top.Instance.IsKittyMessageOpen()) {
				wasKittyMessageOpen = true;
				Top.Instance.Kitty.CancelTapToContinue();
			}
		}
	}

	public void TutorialButtonPressed() {
		SceneToolbox.SetActive(this.gameObject, false);
		// Relies on SetupButton having stored currentButton; the click is sent with a fresh
		// PointerEventData for the current EventSystem.
		this.currentButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

		// wasKittyMessageOpen is reset once the paused kitty message has been continued.
		if (wasKittyMessageOpen) {
			wasKittyMessageOpen = false;
			Top.Instance.Kitty.Continue();
		}
	}
}
