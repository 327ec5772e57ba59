/*
 * Animates a floating cloud item and supplies the colors and names it can be given. StartAnimation
 * must run first: it activates the cloud, places it and disables the component, then a coroutine
 * waits out the delay, re-enables it and tweens it upward. While enabled, Update sways the cloud
 * sideways and reports once to the parent DreamsGame when it passes the top threshold. When the
 * tween ends, the cloud deactivates itself and reports again. DreamsGameColors maps each color
 * type to an inspector-set color and a display name, falling back to white and "unknown".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DreamsGameCloudItem : MonoBehaviour {
	
	public Image backgroundImage;
	public Image borderImage;
	public UIImage iconImage;

	[System.NonSerialized] public PairsGameTopic topic;

	private RectTransform rectTransform;
	private float startPositionX;
	private float reachedTopPositionY;
	/// <summary>
	/// Guards the top report so CloudReachedTop fires at most once per StartAnimation call.
	/// </summary>
	private bool reachedTopPosition;

	public void SetTopic(PairsGameTopic topic) {
		iconImage.ChangeSprite(topic.spriteName);
		// Runs after the sprite swap so the icon takes the new sprite's size.
		iconImage.SetNativeSize();
		this.topic = topic;
	}

	public void SetScale(float scale) {
		// Z stays 1, so only the on-screen size changes.
		transform.localScale = new Vector3(scale, scale, 1);
	}

	public void SetColor(Color color) {
		borderImage.color = color;
	}

	public void StartAnimation(float delay, float moveDuration, Vector2 startPosition, float endPositionY, float topPositionY) {
		SceneToolbox.SetActive(this.gameObject, true);

		// Cached on the first call and reused on later restarts.
		if (rectTransform == null) {
			rectTransform = this.GetComponent<RectTransform>();
		}

		startPositionX = startPosition.x;
		reachedTopPositionY = topPositionY;
		rectTransform.anchoredPosition = startPosition;
		reachedTopPosition = false;
		// Update's sway and top check stay off during the delay, while the coroutine started below
		// keeps running on the disabled component.
		this.enabled = false;

		// Start coroutine
		StartCoroutine(Animate(delay, moveDuration, endPositionY));
	}

	private IEnumerator Animate(float delay, float moveDuration, float endPositionY) {
		// Wait for the delay
		yield return new WaitForSeconds(delay);

		this.enabled = true;

		// Move up
		var moveUpTween = LeanTween.moveLocalY(this.gameObject, endPositionY, moveDuration);
		moveUpTween.setOnComplete(OnMovementComplete);
	}

	private void OnMovementComplete() {
		// The cloud must sit under a DreamsGame in the hierarchy, or this lookup finds nothing. It
		// runs while the cloud is still active, as an inactive object finds no parent component.
		var dreamsGame = this.GetComponentInParent<DreamsGame>();
		SceneToolbox.SetActive(this.gameObject, false);
		// Keeps Update from running again until the next StartAnimation.
		this.enabled = false;

		dreamsGame.CloudFinishedMovement(this);
	}

	void Update() {
		// Sway side to side, based on start position
		float movement = startPositionX + Mathf.Sin(Time.time * 2) * 30;
		this.gameObject.transform.localPosition = new Vector3(movement, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);

		// Check if we've reached the top
		if (!reachedTopPosition) {
			// Strict comparison, so a top threshold at or above the tween's end position is never
			// reported.
			if (this.gameObject.transform.localPosition.y > reachedTopPositionY) {
				reachedTopPosition = true;

				// Looked up each time it triggers rather than cached; it needs a DreamsGame
				// ancestor.
				var dreamsGame = this.GetComponentInParent<DreamsGame>();
				dreamsGame.CloudReachedTop(this);
			}
		}
	}
}

// Has default values, for edit mode work
[System.Serializable]
public class DreamsGameColors {
	public Color red = Color.white;
	public Color blue = Color.white;
	public Color green = Color.white;
	public Color yellow = Color.white;
	public Color pink = Color.white;
	public Color purple = Color.white;
	public Color orange = Color.white;
	public Color brown = Color.white;
	public Color skyBlue = Color.white;
	public Color lime = Color.white;
	public Color magenta = Color.white;
	public Color indigo = Color.white;
	public Color gold = Color.white;
	public Color silver = Color.white;

	/// <summary>
	/// An unmatched type returns white, the same as an unset field.
	/// </summary>
	public Color GetColorByType(DreamsGameColorTypes type) {
		switch (type) {
			case DreamsGameColorTypes.Red:
				return red;
			case DreamsGameColorTypes.Blue:
				return blue;
			case DreamsGameColorTypes.Green:
				return green;
			case DreamsGameColorTypes.Yellow:
				return yellow;
			case DreamsGameColorTypes.Pink:
				return pink;
			case DreamsGameColorTypes.Purple:
				return purple;
			case DreamsGameColorTypes.Orange:
				return orange;
			case DreamsGameColorTypes.Brown:
				return brown;
			case DreamsGameColorTypes.SkyBlue:
				return skyBlue;
			case DreamsGameColorTypes.Lime:
				return lime;
			case DreamsGameColorTypes.Magenta:
				return magenta;
			case DreamsGameColorTypes.Indigo:
				return indigo;
			case DreamsGameColorTypes.Gold:
				return gold;
			case DreamsGameColorTypes.Silver:
				return silver;
		}

		// Default
		return Color.white;
	}

	public string GetColorNameByType(DreamsGameColorTypes type) {
		switch (type) {
			case DreamsGameColorTypes.Red:
				// Each known name goes through GameText.Hardcoded, but the "unknown" fallback is
				// returned as a bare string.
				return GameText.Hardcoded("red");
			case DreamsGameColorTypes.Blue:
				return GameText.Hardcoded("blue");
			case DreamsGameColorTypes.Green:
				return GameText.Hardcoded("green");
			case DreamsGameColorTypes.Yellow:
				return GameText.Hardcoded("yellow");
			case DreamsGameColorTypes.Pink:
				return GameText.Hardcoded("pink");
			case DreamsGameColorTypes.Purple:
				return GameText.Hardcoded("purple");
			case DreamsGameColorTypes.Orange:
				return GameText.Hardcoded("orange");
			case DreamsGameColorTypes.Brown:
				return GameText.Hardcoded("brown");
			case DreamsGameColorTypes.SkyBlue:
				return GameText.Hardcoded("sky blue");
			case DreamsGameColorTypes.Lime:
				return GameText.Hardcoded("lime");
			case DreamsGameColorTypes.Magenta:
				return GameText.Hardcoded("magenta");
			case DreamsGameColorTypes.Indigo:
				return GameText.Hardcoded("indigo");
			case DreamsGameColorTypes.Gold:
				return GameText.Hardcoded("gold");
			case DreamsGameColorTypes.Silver:
				return GameText.Hardcoded("silver");
		}

		// Default
		return "unknown";
	}
}
