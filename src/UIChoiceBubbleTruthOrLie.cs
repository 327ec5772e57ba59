/*
 * Builds a small truth or lie marker that sits on an answer button, with a matching icon and a
 * label shaded from white at the top to the chosen colour at the bottom.
 */
using TMPro;
using UnityEngine;

public class UIChoiceBubbleTruthOrLie : MonoBehaviour
{
	public UIImage iconImage;
	public TextMeshProUGUI text;
	public Color truthColor;
	public Color lieColor;

	public void SetupAsTruth(UIChoiceButton parentButton)
	{
		Setup("truth_icon", GameText.Hardcoded("TRUTH"), truthColor, parentButton);
	}

	public void SetupAsLie(UIChoiceButton parentButton)
	{
		Setup("lie_icon", GameText.Hardcoded("LIE"), lieColor, parentButton);
	}

	private void Setup(string spriteName, string textStr, Color textColor, UIChoiceButton parentButton)
	{
		// The marker is moved under the button and placed at a fixed offset of (22, -14) from its
		// anchor, so it sits in the same spot on every button.
		SceneToolbox.SetParent(this.gameObject, parentButton.gameObject, false);
		RectTransform thisRectTransform = this.GetComponent<RectTransform>();
		thisRectTransform.anchoredPosition = new Vector2(22, -14);

		iconImage.ChangeSprite(spriteName);
		iconImage.SetNativeSize();

		text.text = GameText.Hardcoded(textStr);
		// VertexGradient corners are top-left, top-right, bottom-left and bottom-right, so the top
		// edge is white and the bottom edge takes textColor.
		text.colorGradient = new VertexGradient(Color.white, Color.white, textColor, textColor);
    }
}
