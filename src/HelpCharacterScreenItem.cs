/*
 * One row of the help screen: shows event text, a profile picture and an event or panic icon, and
 * forwards its button clicks with buttonIndex to the parent HelpCharacterScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HelpCharacterScreenItem : MonoBehaviour
{
	public int buttonIndex;
	public Button button;

	public TextMeshProUGUI text;

	public UIProfilePicture profilePicture;

	public UIImage eventIconImage;

	public Button compareButton;

	public GameObject panicButtonIcon;

	public void Populate(string textString, int characterID, int otherCharacterID, string iconImageName)
	{
		text.text = textString;

		// An other-character ID of -1 shows the main character's picture with no compare button;
		// otherwise the other character is shown, with comparison offered only when the two IDs
		// differ.
		if (otherCharacterID != -1)
		{
			SceneToolbox.SetActive(profilePicture.gameObject, true);
			profilePicture.Populate(otherCharacterID);

			if (otherCharacterID != characterID)
			{
				SceneToolbox.SetActive(compareButton.gameObject, true);
			}
			else
			{
				SceneToolbox.SetActive(compareButton.gameObject, false);
			}
		}
		else
		{
			SceneToolbox.SetActive(compareButton.gameObject, false);
			SceneToolbox.SetActive(profilePicture.gameObject, true);
			profilePicture.Populate(characterID);
		}

		// Any icon name except "panic" is loaded as a sprite at native size; "panic" shows the
		// separate panic icon object instead.
		if (!ToolBox.StringCompare(iconImageName, "panic"))
		{
			SceneToolbox.SetActive(panicButtonIcon, false);
			SceneToolbox.SetActive(eventIconImage.gameObject, true);
			eventIconImage.ChangeSprite(iconImageName);
			eventIconImage.SetNativeSize();
		}
		else
		{
			SceneToolbox.SetActive(panicButtonIcon, true);
			SceneToolbox.SetActive(eventIconImage.gameObject, false);
		}
	}

	public void SetButtonEnabled(bool enabled)
	{
		var _Image = button.GetComponent<UIImage>();

		if (enabled)
		{
			button.interactable = enabled;
			_Image.ChangeSprite("button_pink");
		}
		else
		{
			button.interactable = enabled;
			_Image.ChangeSprite("button_grey");
		}
	}

	public void EventButtonClicked()
	{
		// The screen is found through the hierarchy, so the row must sit under a
		// HelpCharacterScreen.
		HelpCharacterScreen _eventScreen = GetComponentInParent<HelpCharacterScreen>();
		_eventScreen.EventButtonClicked(buttonIndex);
	}

	public void ShowComparisonButtonClicked()
	{
		HelpCharacterScreen _eventScreen = GetComponentInParent<HelpCharacterScreen>();
		_eventScreen.ShowComparisonButtonClicked(buttonIndex);
	}
}
