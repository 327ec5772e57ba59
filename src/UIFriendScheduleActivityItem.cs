/*
 * Sets up one cell of a friend schedule view in one of four states: valid character, invalid
 * character, already scheduled, or no location available. Each state shows exactly one of the
 * profile picture, the building image's parent or the icon, and turns the invalid overlay on or
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFriendScheduleActivityItem : MonoBehaviour
{
	public UIProfilePicture characterProfilePic;

	public Image iconImage;

	public Image buildingImage;

	public Image invalidImage;

	public SpriteCollection uiSpriteCollection;

	public SpriteCollection uiBuildingSpriteCollection;

	public UIFriendScheduleActivityItem()
	{
	}

	/// <summary>
	/// Shows only the profile picture and leaves the invalid overlay untouched, so each caller sets
	/// the overlay itself.
	/// </summary>
	private void SetCharacterImage(Character character)
	{
		SceneToolbox.SetActive(this.characterProfilePic.gameObject, true);
		SceneToolbox.SetActive(this.buildingImage.transform.parent.gameObject, false);
		SceneToolbox.SetActive(this.iconImage.gameObject, false);
		this.characterProfilePic.Populate(character.GetCharacterID());
	}

	public void SetupAsAlreadyScheduled()
	{
		SceneToolbox.SetActive(this.characterProfilePic.gameObject, false);
		SceneToolbox.SetActive(this.buildingImage.transform.parent.gameObject, false);
		SceneToolbox.SetActive(this.iconImage.gameObject, true);
		this.iconImage.sprite = this.uiSpriteCollection.GetSpriteByName("appointment_icon");
		SceneToolbox.SetActive(this.invalidImage.gameObject, false);
	}

	public void SetupAsInvalidCharacter(Character character)
	{
		this.SetCharacterImage(character);
		SceneToolbox.SetActive(this.invalidImage.gameObject, true);
	}

	public void SetupAsNoLocationAvailable(string locationKey)
	{
		SceneToolbox.SetActive(this.characterProfilePic.gameObject, false);
		SceneToolbox.SetActive(this.buildingImage.transform.parent.gameObject, true);
		SceneToolbox.SetActive(this.iconImage.gameObject, false);
		// The location key is converted to a sprite name, which is looked up in the building
		// sprite collection.
		string spriteNameForLocation = LocationHelper.GetSpriteNameForLocation(locationKey);
		this.buildingImage.sprite = this.uiBuildingSpriteCollection.GetSpriteByName(spriteNameForLocation);
		SceneToolbox.SetActive(this.invalidImage.gameObject, true);
	}

	public void SetupAsValidCharacter(Character character)
	{
		this.SetCharacterImage(character);
		SceneToolbox.SetActive(this.invalidImage.gameObject, false);
	}
}
