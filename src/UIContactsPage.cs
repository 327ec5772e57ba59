/*
 * Shows a character's contacts page with Partner, Friends, Enemies and Acquaintances tabs.
 * Populate stores the character, fills the tab badge counts and the partner row, subscribes
 * OnTabChanged to the tab control and selects a tab. OnTabChanged builds the matching view,
 * notifies onTabChanged and reorders the tab buttons on the next frame. The Friends view also adds
 * pooled planned-activity rows under each friend's row. Their cancel action goes through the
 * shared confirmChoiceScreen, with content hidden meanwhile, and it rebuilds the current tab after
 * a cancel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using System;

public class UIContactsPage : MonoBehaviour 
{
	/// <summary>
	/// Raised after every tab switch with the tab index cast to ContactsPageType.
	/// </summary>
	public Action<ContactsPageType> onTabChanged;

	public UIFriendsList friendsList;
	public UITabControl tabControl;
	public Image tabControlSeparator;
	public TextMeshProUGUI emptyListText;
	public RectTransform partnerRT;
	public UIFriendsListItem partnerItem;

	public TextMeshProUGUI friendsCountText;
	public TextMeshProUGUI enemiesCountText;
	public TextMeshProUGUI acquaintancesCountText;

	public GameObject plannedActivityInfoPrefab;
	public GameObject plannedActivityTotalsPrefab;

	public GameObject noActivityInfoPrefab;

	/// <summary>
	/// Scratch list reused by ShowPlannedActivitiesBetweenFriends; it is cleared at the start of
	/// each call.
	/// </summary>
	BetterList<PlannedActivity> plannedActivityList = new BetterList<PlannedActivity>();

	private Character character;

	public ConfirmChoiceScreen confirmChoiceScreen;
	public GameObject content;
	
	public void Populate( Character character, bool showPartnerPage )
	{
		this.character = character;
		confirmChoiceScreen.Hide();
		SceneToolbox.SetActive(content, true);

		SetupCounts();

		SetupPartner();

		// Removing before adding keeps one subscription when Populate runs repeatedly.
		tabControl.TabChangedEvent -= OnTabChanged;
		tabControl.TabChangedEvent += OnTabChanged;

		if( showPartnerPage )
		{
			tabControl.ChangeTab( (int)ContactsPageType.Partner );
		}
		else
		{
			// Re-selecting the current tab rebuilds its view for the new character.
			tabControl.ChangeTab( tabControl.tabIndex );
		}
	}

	/// <summary>
	/// Both enabling and disabling restore the content and close any pending confirmation, so the
	/// page never reopens stuck on the dialog.
	/// </summary>
	private void OnEnable()
	{
		SceneToolbox.SetActive(content, true);
		confirmChoiceScreen.Hide();
	}

    private void OnDisable()
	{
		SceneToolbox.SetActive(content, true);
		confirmChoiceScreen.Hide();
	}

	public void FriendItemCombine( Character character )
	{
		// If the passed in character doesn't match that on the partner item, we dont want to be combined to the partner item
		if( character != partnerItem.friendCharacter )
		{
			partnerItem.SetAsNotCombined();
		}

		CharacterOverviewScreen overview = GetComponentInParent<CharacterOverviewScreen>();
		overview.CombineTimelines( character );
	}

	/// <summary>
	/// Only Friend-type relationships are counted and sorted by sign of level. For example levels
	/// 2, -1, 0, 0 give 1 friend, 1 enemy and 2 acquaintances. A zero count hides that badge's
	/// parent, and an unassigned text field is skipped.
	/// </summary>
	private void SetupCounts()
	{
		int numFriends = 0;
		int numEnemies = 0;
		int numAcquaintances = 0;

		BetterList<CharacterRelationship> relationshipList = character.Relationships.GetListOfRelationships();

		for( int i = 0; i < relationshipList.size; ++i )
		{
			if( relationshipList[i].relationshipType == CharacterRelationshipType.Friend )
			{
				if( relationshipList[i].level > 0 )
				{
					numFriends++;
				}
				else if( relationshipList[i].level < 0 )
				{
					numEnemies++;
				}
				else
				{
					numAcquaintances++;
				}
			}
		}

		if( friendsCountText != null )
		{
			if( numFriends > 0 )
			{
				SceneToolbox.SetActive( friendsCountText.transform.parent.gameObject, true );
				friendsCountText.text = numFriends.ToString();
			}
			else
			{
				SceneToolbox.SetActive( friendsCountText.transform.parent.gameObject, false );
			}
		}

		if( enemiesCountText != null )
		{
			if( numEnemies > 0 )
			{
				SceneToolbox.SetActive( enemiesCountText.transform.parent.gameObject, true );
				enemiesCountText.text = numEnemies.ToString();
			}
			else
			{
				SceneToolbox.SetActive( enemiesCountText.transform.parent.gameObject, false );
			}
		}

		if( acquaintancesCountText != null )
		{
			if( numAcquaintances > 0 )
			{
				SceneToolbox.SetActive( acquaintancesCountText.transform.parent.gameObject, true );
				acquaintancesCountText.text = numAcquaintances.ToString();
			}
			else
			{
				SceneToolbox.SetActive( acquaintancesCountText.transform.parent.gameObject, false );
			}
		}
	}

	private void SetupPartner()
	{
		int mentionsCount = 0;
		int sharedCount = 0;

		Character partner = GameWorld.GameState.GetCharacterByID( character.Relationships.partnerID );

		DateTime now = GameWorld.GameTime.CurrentDateTime;
		// Midnight at the end of the current day. Subtracting seven days gives a window from the
		// start of six days ago up to now, e.g. now on day D at 15:00 gives day D-6 00:00 to D
		// 15:00.
		DateTime today = now.Date + System.TimeSpan.FromDays( 1d );

		DBAccess database = GameWorld.GameState.dbAccess;
		database.DoUserMentions( character.GetDatabaseID(), today - System.TimeSpan.FromDays( 7d ), GameWorld.GameTime.CurrentDateTime );

		int i;

		// Each loop reads database.edges right after its own query call, so this one counts
		// mentions whose Destination is the partner.
		for( i = 0; i < database.edges.Count; i++ )
		{
			var mentionedUserID = database.edges[i].Destination;
			if ( mentionedUserID == partner.GetDatabaseID() )
			{
				mentionsCount++;
			}
		}

		database.DoUserSharedActivities( character.GetDatabaseID(), today - System.TimeSpan.FromDays( 7d ), GameWorld.GameTime.CurrentDateTime );

		// Shared activities are matched on Origin rather than Destination.
		for( i = 0; i < database.edges.Count; i++ )
		{
			var sharedActivityUserID = database.edges[i].Origin;
			if ( sharedActivityUserID == partner.GetDatabaseID() )
			{
				sharedCount++;
			}
		}

		CharacterRelationship partnerRelation = character.Relationships.GetRelationshipWithCharacter(partner.GetCharacterID());
		partnerItem.Populate( partner, partnerRelation, mentionsCount, sharedCount, character );
		partnerItem.SetAsNotCombined();
	}

	private void ShowPartner()
	{
		SceneToolbox.SetActive( friendsList.gameObject, false );
		SceneToolbox.SetActive( partnerRT.gameObject, true );
	}

	private void ShowFriends()
	{
		// Friends are levels 1 to 3. Each listed friend row then gets its planned activities with
		// this character attached.
		ShowFriendRelationships( GameText.Hardcoded(string.Format( "{0} doesn't have any friends at the moment.", character.firstName ) ), 1, 3 );

		for( int i=0; i<friendsList.friendUIInfoList.size; ++i )
		{
			Character friend = GameWorld.GameState.GetCharacterByID( friendsList.friendUIInfoList[i].relationship.characterID );
			ShowPlannedActivitiesBetweenFriends( character, friend, friendsList.friendUIInfoList[i] );
		}
	}

	private void ShowEnemies()
	{
		ShowFriendRelationships( GameText.Hardcoded(string.Format( "{0} doesn't have any enemies at the moment.", character.firstName ) ), -3, -1 );
	}

	private void ShowAcquaintances()
	{
		ShowFriendRelationships( GameText.Hardcoded(string.Format( "{0} doesn't have any acquaintances at the moment.", character.firstName ) ), 0, 0 );
	}

	/// <summary>
	/// Swaps the partner panel for the list, fills it for the given level range and shows
	/// emptyListString only when nothing matched.
	/// </summary>
	private void ShowFriendRelationships( string emptyListString, int friendLevelMin, int friendLevelMax )
	{
		SceneToolbox.SetActive( partnerRT.gameObject, false );
		SceneToolbox.SetActive( friendsList.gameObject, true );

		friendsList.Populate( character, friendLevelMin, friendLevelMax );
		if ( friendsList.NumberOfFriendsInList == 0 )
		{
			SceneToolbox.SetActive( emptyListText.gameObject, true );
			emptyListText.text = emptyListString;
		}
		else
		{
			SceneToolbox.SetActive( emptyListText.gameObject, false );
		}
	}

	/// <summary>
	/// Merges both characters' planned activities and handles those between the two, in either
	/// direction. Each match adds a pooled row under the friend's additionalInfoRT and marks it red
	/// if missing from this character's schedule. The row also gets the cancel callback. It then
	/// ensures one totals row sits first under that friend.
	/// </summary>
	private void ShowPlannedActivitiesBetweenFriends( Character character, Character friend, UIFriendsList.FriendUIInfo info )
	{
		plannedActivityList.Clear();
		plannedActivityList.AddRange( character.State.plannedActivities );
		plannedActivityList.AddRange( friend.State.plannedActivities );

		int count = 0;
		int uncancelableCount = 0;
		bool allActivitiesCancelable = false;

		for( int i=0; i<plannedActivityList.Count; ++i )
		{
			PlannedActivity activity = plannedActivityList[i];
			if( ( activity.clientCharacterID == character.GetCharacterID() && activity.otherCharacterID == friend.GetCharacterID() )
				|| ( activity.clientCharacterID == friend.GetCharacterID() && activity.otherCharacterID == character.GetCharacterID() ) )
			{
				count++;

				GameObject plannedActivityGameObject = ObjectPool.Instantiate(plannedActivityInfoPrefab);

				UIFriendsListPlannedActivityItem item = plannedActivityGameObject.GetComponent<UIFriendsListPlannedActivityItem>();
				item.StopFlashingTextColor();
				item.Populate( activity );

				SceneToolbox.SetParent( plannedActivityGameObject, info.uiItem.additionalInfoRT.gameObject, false );

				// Default row width. It is narrowed to 212 for the first extra-info row of a
				// friend item and for rows that are flagged red.
				item.text.rectTransform.sizeDelta = new Vector2( 287.0f, 23.0f );

				if( !info.uiItem.hasMentionsFirst && !info.uiItem.hasPlannedActivityFirst )
				{
					info.uiItem.hasPlannedActivityFirst = true;
					item.text.rectTransform.sizeDelta = new Vector2( 212.0f, 23.0f );
				}

				if( !character.schedule.CharactersPlannedEventInSchedule( activity ) )
				{
					item.FlashTextColor( Color.red );
					item.text.rectTransform.sizeDelta = new Vector2( 212.0f, 23.0f );
					uncancelableCount++;
				}

				item.onCancelActivity = CancelActivity;
			}
		}

		// allActivitiesCancelable becomes true when there are no matches or when every match was
		// flagged as not in the schedule.
		if ( count == 0 || uncancelableCount >= count )
		{
			allActivitiesCancelable = true;
		}

		UIFriendsListActivityTotals uiActivityTotals = info.uiItem.additionalInfoRT.GetComponentInChildren<UIFriendsListActivityTotals>();
		// An existing totals row under the friend is reused. Otherwise a pooled one is created and
		// moved to first sibling so it sits above the activity rows.
		if( uiActivityTotals == null )
		{
			GameObject uiItemGameObject = ObjectPool.Instantiate(plannedActivityTotalsPrefab);
			uiActivityTotals = uiItemGameObject.GetComponent<UIFriendsListActivityTotals>();

			SceneToolbox.SetParent( uiItemGameObject, info.uiItem.additionalInfoRT.gameObject, false );
			uiItemGameObject.transform.SetAsFirstSibling();
		}

		uiActivityTotals.Populate( count, character, friend, allActivitiesCancelable );
	}

	/// <summary>
	/// Tweens the text colour between its current value and opaque black in a ping-pong loop of
	/// 0.75 s per leg. The coroutine waits one leg and ends, while the loop keeps running.
	/// </summary>
	private IEnumerator FlashTextColour( TextMeshProUGUI text )
	{
		LTDescr tween = LeanTween.value
		(
			text.gameObject,
			text.color,
			new Color( 0f, 0f, 0f, 1f ),
			0.75f
		).setOnUpdate
		(
			(Color val) =>
			{
				text.color = val;
			}
		);

		tween.setLoopPingPong();

		yield return new WaitForSeconds( tween.time );
	}

	private void CancelActivity( PlannedActivity activity )
	{
		// Hides the page content while the confirmation is up; both answers show it again.
		SceneToolbox.SetActive(content, false);
		confirmChoiceScreen.Populate( GameText.Hardcoded("Cancel this shared activity?"),
			delegate
			{
				Character characterToCancelActivity = GameWorld.GameState.GetCharacterByID( activity.clientCharacterID );

				characterToCancelActivity.State.plannedActivities.Remove( activity );
				ScheduleUpdater updater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
				// Removes schedule entries matching the planned activity's keys, owner and single
				// other character.
				updater.RemoveActivitiesForCharacter( characterToCancelActivity, delegate( ScheduleActivity activityToRemove, Character owningCharacter, ScheduleDay scheduleDay )
				{
					if( activityToRemove.activityKey == activity.activityKey && activityToRemove.associatedKey == activity.associatedKey && activityToRemove.eventOwnerID == activity.clientCharacterID &&
						activityToRemove.otherCharacterIDs.size == 1 && activityToRemove.otherCharacterIDs[0] == activity.otherCharacterID )
					{
						return true;
					}
					return false;
				}, -1 );
				
				updater.FullUpdateForAllCharacters();

				SceneToolbox.SetActive(content, true);

				// Re-selecting the current tab rebuilds the lists without the cancelled activity.
				tabControl.ChangeTab( tabControl.tabIndex );
			},
			"Yes",
			delegate
			{
				SceneToolbox.SetActive(content, true);
			},
			"No" 
		);
	}

	public void OnTabChanged( int tabIndex )
	{
		// Case values match ContactsPageType, so the tab control's button order must follow the
		// enum order; other indices only notify and recolour.
		switch( tabIndex )
		{
			case (int)ContactsPageType.Partner:
				ShowPartner();
				break;
			case (int)ContactsPageType.Friends:
				ShowFriends();
				break;
			case (int)ContactsPageType.Enemies:
				ShowEnemies();
				break;
			case (int)ContactsPageType.Acquaintances:
				ShowAcquaintances();
				break;
		}

		ContactsPageType tabTypeToSend = (ContactsPageType)tabIndex;
		if( onTabChanged != null )
		{
			onTabChanged( tabTypeToSend );
		}

		// Deferred a frame. Turning off the HorizontalLayoutGroup keeps button positions fixed
		// while sibling order changes the draw order. Other tabs go back to their own index, then
		// the separator and the selected tab move last, so the selected tab draws over the
		// separator.
		CoroutineUtils.OnNextFrameCoroutine( delegate
		{
			HorizontalLayoutGroup hlParent = tabControl.GetComponent<HorizontalLayoutGroup>();
			hlParent.enabled = false;

			for( int i=0; i<tabControl.buttons.Length; ++i )
			{
				if( i != tabIndex )
				{
					tabControl.buttons[i].transform.SetSiblingIndex( i );
				}
			}

			tabControlSeparator.transform.SetAsLastSibling();
			tabControl.buttons[tabIndex].transform.SetAsLastSibling();
		} );

		// The separator takes the selected tab button's colour.
		tabControlSeparator.color = tabControl.buttons[tabIndex].image.color;
	}

	/// <summary>
	/// Values 0 to 3 double as tab indices for ChangeTab and OnTabChanged.
	/// </summary>
	public enum ContactsPageType
	{
		Partner = 0,
		Friends,
		Enemies, 
		Acquaintances
	}
}
