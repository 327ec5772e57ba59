/*
 * One directory row for a character: activity line, message badge, mood icon, profile picture and
 * problem count, plus handlers for its buttons. Populate counts the character's private-message
 * thread into unread, blocking and pending-action totals. It clears both badges and then shows at
 * most one of them. The stored characterID is what the later button presses look up again.
 * Subclasses extend Populate and call it first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIDirectoryItem : MonoBehaviour
{
	public UISocialTimeline socialTimeline;
	public UIImage moodIconImage;
	public TextMeshProUGUI newMessagesCountText;
	public UIEventAlert blockingIndicatorAlert;

	public UIProfilePicture profilePic;

	public Button inviteButton;
	public UIImage inviteButtonImage;
	public Button privateMessageButton;

	public GameObject problemBG;
	public TextMeshProUGUI problemCountText;

	private UICharacterActivity uiActivity;

	private int characterID;
	public int CharacterID { get { return characterID; } }

	public virtual void Populate( Character character )
	{
		// The UICharacterActivity lookup is cached once found and retried on later calls while it
		// is missing.
		if( uiActivity == null )
		{
			uiActivity = GetComponent<UICharacterActivity>();
		}

		if( uiActivity != null )
		{
			uiActivity.Populate( character, GameWorld.GameTime.CurrentHour );
		}

		characterID = character.GetCharacterID();

		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter( characterID );

		int unreadCount = 0;
		int actionMessageCount = 0;
		int completableCount = 0;
		for( int i=0; i<thread.messages.size; ++i )
		{
			if( !thread.messages[i].messageRead )
			{
				unreadCount++;
			}

			// A relationship-inaction message that is not Finished counts as blocking. Action
			// messages count only while NotStarted.
			if( thread.messages[i] is RelationshipInactionMessage )
			{
				RelationshipInactionMessage inactionMessage = thread.messages[i] as RelationshipInactionMessage;
				if( inactionMessage.actionState != ActionMessageState.Finished )
				{
					completableCount++;
				}
			}

			if( thread.messages[i] is PrivateActionMessage )
			{
				var message = thread.messages[i] as PrivateActionMessage;
				if( message.actionState == ActionMessageState.NotStarted )
				{
					actionMessageCount++;
				}
			}
			else if( thread.messages[i] is PrivateSubjectActionMessage )
			{
				var message = thread.messages[i] as PrivateSubjectActionMessage;
				if( message.actionState == ActionMessageState.NotStarted )
				{
					actionMessageCount++;
				}
			}
		}

		SceneToolbox.SetActive( newMessagesCountText.transform.parent.gameObject, false );
		blockingIndicatorAlert.Stop();
		SceneToolbox.SetActive( blockingIndicatorAlert.gameObject, false );

		// Priorities:
		// 1. - Blocking message
		// 2. - New Message indicator
		// 3. - Unanswered (but finished) Message indicator
		if( completableCount > 0 )
		{
			SceneToolbox.SetActive( blockingIndicatorAlert.gameObject, true );
			blockingIndicatorAlert.Play();
		}
		else if( unreadCount > 0 )
		{
			newMessagesCountText.text = unreadCount.ToString();
			SceneToolbox.SetActive( newMessagesCountText.transform.parent.gameObject, true );
		}
		else if( actionMessageCount > 0 )
		{
			newMessagesCountText.text = "!";
			SceneToolbox.SetActive( newMessagesCountText.transform.parent.gameObject, true );
		}

		if( moodIconImage != null )
		{
			UpdateMoodIcon( character );
		}

		profilePic.Populate( characterID );

		if( problemBG != null )
		{
			int noOfProblems = character.Relationships.problems.problemList.size;
			SceneToolbox.SetActive( problemBG, noOfProblems > 0 );
			// The count text is written even when the badge is hidden for zero problems.
			problemCountText.text = string.Empty + noOfProblems;
		}
	}

	public void Hide()
	{
		SceneToolbox.SetActive( gameObject, false );

		if( uiActivity != null )
		{
			uiActivity.Hide();
		}
	}

	public Action<Character> onDirectoryButtonPressed;

	public void DirectoryButtonPressed()
	{
		Character character = GameWorld.GameState.GetCharacterByID( characterID );
		// Make sure CharacterOverview only gets a character with actual relationship data
		if ( character.Relationships.partnerID != 0 )
		{
			GameWorld.GameState.client = character;
			if( onDirectoryButtonPressed != null )
            {
				onDirectoryButtonPressed.Invoke( character );
            }
			else
            {
				KittyvilleSceneRoot sr = GetComponentInParent<KittyvilleSceneRoot>();
				sr.Flow(KittyvilleSceneFlow.CharacterOverview);
            }
		}
	}

	/// <summary>
	/// Forwards this row's characterID to the parent directory's selection callback, only when the
	/// character still resolves.
	/// </summary>
	public void PrivateMessageButtonPressed()
	{
		Character character = GameWorld.GameState.GetCharacterByID( characterID );
		if( character != null )
		{
			UIDirectory directory = GetComponentInParent<UIDirectory>();
			if( directory.DirectoryCharacterSelected != null )
			{
				directory.DirectoryCharacterSelected( characterID );
			}
		}
	}

	public void InviteButtonPressed()
	{
		Character character = GameWorld.GameState.GetCharacterByID( characterID );
		// Have to make sure that they're in a relationship or everything goes bad:
		if ( character.Relationships.partnerID != 0 )
		{
			GameWorld.GameState.client = character;
			KittyvilleSceneRoot sr = GetComponentInParent<KittyvilleSceneRoot>();
			sr.Flow( KittyvilleSceneFlow.CharacterOverviewWithCaseFile );    
		}
	}

	/// <summary>
	/// Love levels outside the five listed leave the icon unchanged.
	/// </summary>
	private void UpdateMoodIcon( Character character )
	{
		switch( character.Relationships.GetLoveScoreLevel() )
		{
			case CharacterLoveLevel.VeryGood:
				moodIconImage.ChangeSprite( "happy_2" );
				break;
			case CharacterLoveLevel.Good:
				moodIconImage.ChangeSprite( "happy_1" );
				break;
			case CharacterLoveLevel.Normal:
				moodIconImage.ChangeSprite( "neutral" );
				break;
			case CharacterLoveLevel.Bad:
				moodIconImage.ChangeSprite( "angry_1" );
				break;
			case CharacterLoveLevel.VeryBad:
				moodIconImage.ChangeSprite( "angry_2" );
				break;
		}
	}
}
