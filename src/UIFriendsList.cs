/*
 * Builds a scrollable list of a character's friends whose relationship level falls in a given
 * range, sorted by absolute level, with optional weekly mention and shared-activity counts read
 * from the game database. Populate clears its per-call state, filters and sorts the friends, and
 * then AddCharacter fills one pooled row for each friend and lets an optional callback disable
 * rows. Rows are recycled: an inactive row in friendItemPool counts as free, ResetPool deactivates
 * them all, and GetItemFromPool instantiates a new row only when no row is free. Button presses on
 * rows come back out through onFriendOpened and onFriendCompare.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFriendsList : MonoBehaviour
{
    /// <summary>
    /// Returns true to disable the friend's row; the reason string set by reference replaces the
    /// row's relationship text.
    /// </summary>
    public delegate bool DisableFriendDelegate(Character client, Character friend, ref string disableReason);

    public class FriendSocialInformation
    {
        public int timesMentioned;
        public int timesSharedActivity;
    }

    public class FriendUIInfo
    {
        public CharacterRelationship relationship;
        public UIFriendsListItem uiItem;
    }

    public GameObject friendItemPrefab;
    public RectTransform scrollViewContentRT;
    public ScrollRect scrollRect;
    public Mask scrollMask;
    public BetterList<FriendUIInfo> friendUIInfoList = new BetterList<FriendUIInfo>();
    public DisableFriendDelegate disableFriendWhenAddedCallback;
    public Action<Character> onFriendOpened;
    public Action<Character> onFriendCompare;
    private BetterList<UIFriendsListItem> friendItemPool = new BetterList<UIFriendsListItem>();
    /// <summary>
    /// Keyed by database ID, not character ID, and rebuilt on each Populate.
    /// </summary>
    private Dictionary<int, FriendSocialInformation> friendSocialInfoDict = new Dictionary<int, FriendSocialInformation>();
    /// <summary>
    /// Lets OnEnable scroll to the top once when Populate ran while the object was inactive.
    /// </summary>
    private bool hasDoneInitialResetToTopOfList;

    public int NumberOfFriendsInList => friendUIInfoList.size;

    /// <summary>
    /// Keeps only Friend relationships whose level lies in [friendLevelMin, friendLevelMax],
    /// inclusive.
    /// </summary>
    public void Populate(Character character, int friendLevelMin, int friendLevelMax)
    {
        // False only when min >= 0 and max <= 0, so the range can hold level 0 alone; those
        // friends get the basic row in AddCharacter, so the database queries are skipped.
        bool isMentionAndActivity = friendLevelMin < 0 || friendLevelMax > 0;
        // Hides the template object so it does not show among the rows; pooled copies are
        // activated one by one in AddCharacterItemToList.
        SceneToolbox.SetActive(friendItemPrefab.gameObject, value: false);
        // Deactivating every row marks them all free before new rows are taken.
        ResetPool();
        SetAllFriendButtonsAsNotCombined();
        friendSocialInfoDict.Clear();
        friendUIInfoList.Clear();
        BetterList<Character> relationshipCharacters = character.Relationships.GetListOfRelationshipCharacters(GameWorld.GameState);
        BetterList<Character> friendList = new BetterList<Character>();
        for (int i = 0; i < relationshipCharacters.size; i++)
        {
            CharacterRelationship relationshipWithCharacter = character.Relationships.GetRelationshipWithCharacter(relationshipCharacters[i].GetCharacterID());
            if (relationshipWithCharacter.relationshipType == CharacterRelationshipType.Friend && relationshipWithCharacter.level >= friendLevelMin && relationshipWithCharacter.level <= friendLevelMax)
            {
                friendList.Add(relationshipCharacters[i]);
            }
        }
        if (isMentionAndActivity)
        {
            // The window opens at midnight six days before today and ends now: at 15:00 on day D,
            // date is midnight starting day D+1 and the start is midnight starting day D-6.
            DateTime date = GameWorld.GameTime.CurrentDateTime.Date + TimeSpan.FromDays(1.0);
            DBAccess dbAccess = GameWorld.GameState.dbAccess;
            dbAccess.DoUserMentions(character.GetDatabaseID(), date - TimeSpan.FromDays(7.0), GameWorld.GameTime.CurrentDateTime);
            // Each loop reads dbAccess.edges right after the query before it, so the two
            // query-and-read pairs must stay in this order. Mentions are counted per edge
            // Destination.
            for (int j = 0; j < dbAccess.edges.Count; j++)
            {
                int destination = dbAccess.edges[j].Destination;
                if (!friendSocialInfoDict.ContainsKey(destination))
                {
                    friendSocialInfoDict[destination] = new FriendSocialInformation();
                }
                friendSocialInfoDict[destination].timesMentioned++;
            }
            dbAccess.DoUserSharedActivities(character.GetDatabaseID(), date - TimeSpan.FromDays(7.0), GameWorld.GameTime.CurrentDateTime);
            for (int k = 0; k < dbAccess.edges.Count; k++)
            {
                // Shared activities are counted per edge Origin, unlike mentions.
                int origin = dbAccess.edges[k].Origin;
                if (!friendSocialInfoDict.ContainsKey(origin))
                {
                    friendSocialInfoDict[origin] = new FriendSocialInformation();
                }
                friendSocialInfoDict[origin].timesSharedActivity++;
            }
        }
        // Orders by absolute level, highest first, then by first name: levels -3, 2 (Bea) and 2
        // (Al) come out as -3, Al, Bea.
        friendList.Sort(delegate(Character a, Character b)
        {
            CharacterRelationship relationshipA = character.Relationships.GetRelationshipWithCharacter(a.GetCharacterID());
            CharacterRelationship relationshipB = character.Relationships.GetRelationshipWithCharacter(b.GetCharacterID());
            int levelComparison = Mathf.Abs(relationshipB.level).CompareTo(Mathf.Abs(relationshipA.level));
            return (levelComparison != 0) ? levelComparison : a.firstName.CompareTo(b.firstName);
        });
        for (int l = 0; l < friendList.size; l++)
        {
            AddCharacter(character, friendList[l]);
        }
        // An active list is scrolled to the top now; an inactive one is scrolled by OnEnable when
        // it next becomes active.
        hasDoneInitialResetToTopOfList = false;
        if (base.gameObject.activeSelf)
        {
            scrollRect.verticalNormalizedPosition = 1f;
            hasDoneInitialResetToTopOfList = true;
        }
    }

    /// <summary>
    /// Walks the whole pool, inactive rows included.
    /// </summary>
    public void SetAllFriendButtonsAsNotCombined()
    {
        for (int i = 0; i < friendItemPool.size; i++)
        {
            friendItemPool[i].SetAsNotCombined();
        }
    }

    /// <summary>
    /// Turning the mask off and on makes it run its disable and enable handling again, so it
    /// applies afresh to the current rows.
    /// </summary>
    public void UpdateMask()
    {
        scrollMask.enabled = false;
        scrollMask.enabled = true;
    }

    /// <summary>
    /// A non-zero level gets mention and shared-activity text, using 0 for a friend missing from
    /// friendSocialInfoDict; level 0 gets the basic row.
    /// </summary>
    private void AddCharacter(Character owningCharacter, Character relatedCharacter)
    {
        int characterID = relatedCharacter.GetCharacterID();
        CharacterRelationship relationshipWithCharacter = owningCharacter.Relationships.GetRelationshipWithCharacter(characterID);
        UIFriendsListItem listItem = AddCharacterItemToList();
        if (relationshipWithCharacter.level != 0)
        {
            int databaseID = relatedCharacter.GetDatabaseID();
            int timesMentioned = 0;
            int timesSharedActivity = 0;
            if (friendSocialInfoDict.ContainsKey(databaseID))
            {
                timesMentioned = friendSocialInfoDict[databaseID].timesMentioned;
                timesSharedActivity = friendSocialInfoDict[databaseID].timesSharedActivity;
            }
            listItem.Populate(relatedCharacter, relationshipWithCharacter, timesMentioned, timesSharedActivity, owningCharacter);
        }
        else
        {
            listItem.Populate(relatedCharacter, relationshipWithCharacter, owningCharacter);
        }
        FriendUIInfo item = new FriendUIInfo
        {
            relationship = relationshipWithCharacter,
            uiItem = listItem
        };
        friendUIInfoList.Add(item);
        // Runs after Populate, because Populate makes the row's button interactable again and
        // resets its colour, which would undo a Disable.
        CheckIfItemShouldBeDisabled(listItem, owningCharacter, relatedCharacter);
    }

    private void CheckIfItemShouldBeDisabled(UIFriendsListItem item, Character owningCharacter, Character relatedCharacter)
    {
        if (disableFriendWhenAddedCallback != null)
        {
            string disableReason = string.Empty;
            if (disableFriendWhenAddedCallback(owningCharacter, relatedCharacter, ref disableReason))
            {
                item.Disable(disableReason);
            }
        }
    }

    /// <summary>
    /// Re-parents the row under the content keeping its local layout, resets its scale to 1, and
    /// rewires both callbacks so a reused row reports to this list.
    /// </summary>
    private UIFriendsListItem AddCharacterItemToList()
    {
        UIFriendsListItem itemFromPool = GetItemFromPool();
        SceneToolbox.SetActive(itemFromPool.gameObject, value: true);
        SceneToolbox.SetParent(itemFromPool.gameObject, scrollViewContentRT.gameObject, worldPositionStays: false);
        itemFromPool.transform.localScale = Vector3.one;
        itemFromPool.onCompareCharacterAction = OnCompareCharacter;
        itemFromPool.onViewCharacterAction = OnViewCharacter;
        return itemFromPool;
    }

    private void OnViewCharacter(Character character)
    {
        if (onFriendOpened != null)
        {
            onFriendOpened(character);
        }
    }

    private void OnCompareCharacter(Character character)
    {
        if (onFriendCompare != null)
        {
            onFriendCompare(character);
        }
    }

    private void OnFriendListItemOpened(UIFriendsListItem uiFriendsListItem, bool opened)
    {
        if (opened && onFriendOpened != null)
        {
            onFriendOpened(uiFriendsListItem.friendCharacter);
        }
    }

    /// <summary>
    /// Returns the first inactive row, or else instantiates a copy of friendItemPrefab and adds it
    /// to the pool; the pool only grows.
    /// </summary>
    private UIFriendsListItem GetItemFromPool()
    {
        UIFriendsListItem freeItem = null;
        for (int i = 0; i < friendItemPool.size; i++)
        {
            if (!friendItemPool[i].gameObject.activeSelf)
            {
                freeItem = friendItemPool[i];
                break;
            }
        }
        if (freeItem == null)
        {
            GameObject itemObject = UnityEngine.Object.Instantiate(friendItemPrefab);
            freeItem = itemObject.GetComponent<UIFriendsListItem>();
            friendItemPool.Add(freeItem);
        }
        return freeItem;
    }

    private void ResetPool()
    {
        for (int i = 0; i < friendItemPool.size; i++)
        {
            SceneToolbox.SetActive(friendItemPool[i].gameObject, value: false);
        }
    }

    /// <summary>
    /// Performs the scroll-to-top deferred by a Populate that ran while inactive, once per
    /// Populate.
    /// </summary>
    private void OnEnable()
    {
        if (!hasDoneInitialResetToTopOfList)
        {
            scrollRect.verticalNormalizedPosition = 1f;
            hasDoneInitialResetToTopOfList = true;
        }
    }
}
