/*
 * Shows one category row of the photofit game: label and icon, left and right buttons that cycle
 * the selected option with wraparound, and lights with a marker on the selected one. Player steps
 * notify the PhotofitGame among this object's parents; SetOptionIndex and ChangeMaxOptions only
 * update the lights.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPhotofitGameCategory : MonoBehaviour {
	public TextMeshProUGUI categoryText;
	public Button leftButton;
	public Button rightButton;
	public UnityEngine.UI.Image[] optionsLightImageArray;
	public UnityEngine.UI.Image optionSelectedLightImage;
	public UIImage icon;
	public SpriteCollection gameShowCollection;
	public SpriteCollection commonUICollection;
	private int optionIndex;
	private int maxOptions = 4;

	/// <summary>
	/// Resets the selection to option 0 and re-shows the buttons DisableButtons hid, so a row can
	/// serve a new game.
	/// </summary>
	public void Setup(PhotofitGame.AppearanceCategory category, int maxOptions) {
		this.maxOptions = maxOptions;
		optionIndex = 0;
		SceneToolbox.SetActive(leftButton.gameObject, true);
		SceneToolbox.SetActive(rightButton.gameObject, true);
		switch(category) {
			case PhotofitGame.AppearanceCategory.Hairstyle:
				categoryText.text = GameText.Hardcoded("hairstyle");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("hair_style");
				break;
			case PhotofitGame.AppearanceCategory.HairColour:
				categoryText.text = GameText.Hardcoded("hair colour");
				icon.collection = commonUICollection;
				icon.ChangeSprite("hair_color");
				break;
			case PhotofitGame.AppearanceCategory.HairAccessory:
				categoryText.text = GameText.Hardcoded("hair accessory");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("hair_accessories");
				break;
			case PhotofitGame.AppearanceCategory.EyeColour:
				categoryText.text = GameText.Hardcoded("eye colour");
				icon.collection = commonUICollection;
				icon.ChangeSprite("eye_color_swatch");
				break;
			case PhotofitGame.AppearanceCategory.MakeUp:
				categoryText.text = GameText.Hardcoded("make-up");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("facial_hair");
				break;
			case PhotofitGame.AppearanceCategory.FacialHair:
				categoryText.text = GameText.Hardcoded("facial hair");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("facial_hair");
				break;
			case PhotofitGame.AppearanceCategory.InnerClothes:
				categoryText.text = GameText.Hardcoded("inner clothes");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("clothing");
				break;
			case PhotofitGame.AppearanceCategory.OuterClothes:
				categoryText.text = GameText.Hardcoded("outer clothes");
				icon.collection = gameShowCollection;
				icon.ChangeSprite("clothing");
				break;
		}
		UpdateOptionLights();
	}
	
	public int GetOptionIndex() {
		return optionIndex;
	}

	/// <summary>
	/// Ignores an unchanged or out-of-range index and doesn't notify PhotofitGame; the caller
	/// reapplies the look itself.
	/// </summary>
	public void SetOptionIndex(int index) {
		if(index != optionIndex && index >= 0 && index < maxOptions) {
			optionIndex = index;
			UpdateOptionLights();
		}
	}
	
	/// <summary>
	/// Wraps forward: with four options, index 3 steps to 0.
	/// </summary>
	public void UpButtonPressed() {
		optionIndex++;
		if(optionIndex >= maxOptions) {
			optionIndex = 0;
		}
		OptionIndexChanged();
	}
	
	/// <summary>
	/// Wraps back: with four options, index 0 steps to 3.
	/// </summary>
	public void DownButtonPressed() {
		optionIndex--;
		if(optionIndex < 0) {
			optionIndex = maxOptions - 1;
		}
		OptionIndexChanged();
	}
	
	public void DisableButtons() {
		SceneToolbox.SetActive(leftButton.gameObject, false);
		SceneToolbox.SetActive(rightButton.gameObject, false);
	}

	/// <summary>
	/// Shrinking clamps the index to the last option, e.g. index 3 with two options becomes 1.
	/// </summary>
	public void ChangeMaxOptions(int newAmount) {
		if(newAmount != maxOptions) {
			maxOptions = newAmount;
			if(optionIndex >= maxOptions) {
				optionIndex = maxOptions - 1;
			}
			UpdateOptionLights();
		}
	}
	
	void OptionIndexChanged() {
		UpdateOptionLights();
		// Needs a PhotofitGame on this object or a parent.
		PhotofitGame photofitGame = GetComponentInParent<PhotofitGame>();
		photofitGame.OptionChanged(this);
	}
	
	/// <summary>
	/// Shows lights for the first maxOptions options, hides the rest, and moves the marker onto the
	/// current option's light; optionsLightImageArray must have more entries than optionIndex.
	/// </summary>
	void UpdateOptionLights() {
		for(int i = 0;i < optionsLightImageArray.Length;i++) {
			if(i < maxOptions) {
				SceneToolbox.SetActive(optionsLightImageArray[i].gameObject, true);
			}
			else {
				SceneToolbox.SetActive(optionsLightImageArray[i].gameObject, false);
			}
		}
		SceneToolbox.SetParent (optionSelectedLightImage.gameObject, optionsLightImageArray [optionIndex].gameObject, false);
		optionSelectedLightImage.transform.localPosition = Vector3.zero;
	}
}
