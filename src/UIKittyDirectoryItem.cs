/*
 * Directory row for the kitty character. Each time it is enabled it refreshes the name and the
 * message badge from the kitty's private-message thread. It uses the same counting and priority as
 * UIDirectoryItem, but its blocking indicator is shown statically rather than played as an alert.
 * PMButtonPressed passes the kitty's character ID to the parent directory's selection callback.
 */
using UnityEngine;
using TMPro;

public class UIKittyDirectoryItem : MonoBehaviour
{
	public TextMeshProUGUI newMessagesCountText;
	public RectTransform blockingIndicatorRT;

	public TextMeshProUGUI nameText;
	
	public void OnEnable()
	{
		Character kitty = GameWorld.GameState.kitty;

		nameText.text = kitty.GetDisplayName();

		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(GameWorld.GameState.kitty.GetCharacterID());

		int unreadCount = 0;
		int actionMessageCount = 0;
		int completableCount = 0;
		for (int i = 0; i < thread.messages.size; ++i)
		{
			if (!thread.messages[i].messageRead)
			{
				unreadCount++;
			}

			if (thread.messages[i] is RelationshipInactionMessage)
			{
				RelationshipInactionMessage inactionMessage = thread.messages[i] as RelationshipInactionMessage;
				if (inactionMessage.actionState != ActionMessageState.Finished)
				{
					completableCount++;
				}
			}

			if (thread.messages[i] is PrivateActionMessage)
			{
				var message = thread.messages[i] as PrivateActionMessage;
				if (message.actionState == ActionMessageState.NotStarted)
				{
					actionMessageCount++;
				}
			}
			else if (thread.messages[i] is PrivateSubjectActionMessage)
			{
				var message = thread.messages[i] as PrivateSubjectActionMessage;
				if (message.actionState == ActionMessageState.NotStarted)
				{
					actionMessageCount++;
				}
			}
		}

		// Both badges are cleared first so a stale indicator from an earlier enable does not
		// remain.
		SceneToolbox.SetActive(newMessagesCountText.transform.parent.gameObject, false);
		SceneToolbox.SetActive(blockingIndicatorRT.gameObject, false);

		// Priorities:
		// 1. - Blocking message
		// 2. - New Message indicator
		// 3. - Unanswered (but finished) Message indicator
		if (completableCount > 0)
		{
			SceneToolbox.SetActive(blockingIndicatorRT.gameObject, true);
		}
		else if (unreadCount > 0)
		{
			newMessagesCountText.text = unreadCount.ToString();
			SceneToolbox.SetActive(newMessagesCountText.transform.parent.gameObject, true);
		}
		else if (actionMessageCount > 0)
		{
			newMessagesCountText.text = "!";
			SceneToolbox.SetActive(newMessagesCountText.transform.parent.gameObject, true);
		}
	}

	public void PMButtonPressed()
	{
		UIDirectory directory = GetComponentInParent<UIDirectory>();
		if( directory.DirectoryCharacterSelected != null )
		{
			directory.DirectoryCharacterSelected( GameWorld.GameState.kitty.GetCharacterID() );
		}
	}
}
