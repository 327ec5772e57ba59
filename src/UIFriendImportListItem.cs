/*
 * One friend row: it stores the player id, shows the picture, name and status, and reports its id
 * to the parent list when selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIFriendImportListItem : MonoBehaviour
{
	public RawImage pictureRawImage;
	public TextMeshProUGUI nameText;
	public TextMeshProUGUI statusText;
	
	private Button button;
	
	private string id;
	
	public void Populate(string id, string name, string status, bool enabled, Texture2D texture)
	{
		this.id = id;

		if(button == null)
		{
			button = GetComponent<Button>();
		}
		
		pictureRawImage.texture = texture;
		
		nameText.text = name;
		statusText.text = status;
		button.interactable = enabled;
	}

	public void Selected()
	{
		UIFriendImportList parentList = GetComponentInParent<UIFriendImportList>();
		parentList.FriendSelected(id);
	}

	/// <summary>
	/// Returns true only when the ids match and the button is still interactable, so an entry that
	/// is already disabled keeps its first reason.
	/// </summary>
	public bool DisableIfIdMatches(string id, string reason)
	{
		if(ToolBox.StringCompare(id, this.id) && button.interactable)
		{
			button.interactable = false;
			statusText.text = reason;
			return true;
		}
		
		return false;
	}
}
