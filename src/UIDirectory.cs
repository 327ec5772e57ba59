/*
 * Fills a scroll list with one row per character, or one row per couple, ordered by the chosen
 * sort button. Populate returns every pooled row, works out the sort type and direction, sorts a
 * fresh list and takes rows from the pools for each entry. A sort button press goes through
 * ChangeSortButton, which either switches to the new button or flips direction when the same one
 * is pressed again, and then rebuilds the list. The comparers read the direction from
 * GameWorld.GameView.DirectorySortAscending, and sort type and direction are also read from and
 * saved to GameView when useGameViewSorting is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDirectory : MonoBehaviour
{
    public delegate void CharacterSelectedHandler(int characterID);
    public CharacterSelectedHandler DirectoryCharacterSelected;

    public ScrollRect scrollRect;
    public UIDirectoryItem itemPrefab;
    public UIDirectoryCoupleItem coupleItemPrefab;
    public UISortButtonColor nameSortButton;
    public UISortButtonColor locationSortButton;
    public UISortButtonColor moodSortButton;
    public UISortButtonColor couplesSortButton;
    public UISortButtonColor messagesSortButton;

    /// <summary>
    /// When set, the sort type and direction are loaded from GameView on each Populate and saved
    /// back whenever they change, so they carry over between opens.
    /// </summary>
    public bool useGameViewSorting = false;

    private UISortButtonColor currentSortButton;
    /// <summary>
    /// Callback kept from the first Populate so that the sort buttons can rebuild the list with the
    /// same callback.
    /// </summary>
    private System.Action<Character> directoryButtonPressedAction;

    private ItemPool<UIDirectoryItem> itemPool = new ItemPool<UIDirectoryItem>();
    private ItemPool<UIDirectoryCoupleItem> coupleItemPool = new ItemPool<UIDirectoryCoupleItem>();

    /// <summary>
    /// Sort codes: 0 name, 1 location, 2 mood, 3 couples, 4 messages.
    /// </summary>
    private int currentSortType;
    private bool currentSortAscending;

    public void Populate(System.Action<Character> onDirectoryButtonPressed = null)
    {
        directoryButtonPressedAction = onDirectoryButtonPressed;
        itemPool.Setup(itemPrefab);
        if (coupleItemPrefab != null)
        {
            coupleItemPool.Setup(coupleItemPrefab);
        }
        // Every pooled row is hidden first; only rows taken again below become visible, so a
        // shorter list leaves no stale rows behind.
        ResetPools();

        if (useGameViewSorting)
        {
            currentSortType = GameWorld.GameView.DirectorySortType;
            currentSortAscending = GameWorld.GameView.DirectorySortAscending;
        }

        // The couples view needs the couple row prefab; without one it falls back to sorting by
        // name.
        if (currentSortType == 3 && coupleItemPrefab == null)
        {
            SetCurrentSortType(0);
        }

        // Only runs the first time, while no button is selected: all buttons are cleared, then the
        // saved type is selected.
        if (currentSortButton == null)
        {
            locationSortButton.SetInactive();
            moodSortButton.SetInactive();
            messagesSortButton.SetInactive();
            if (couplesSortButton != null)
            {
                couplesSortButton.SetInactive();
            }
            nameSortButton.SetInactive();

            // ChangeSortButton resets the direction to that button's default, so the saved
            // direction is kept and put back straight afterwards.
            bool sortAscending = currentSortAscending;
            ChangeSortButton(currentSortType);
            SetCurrentSortAscending(sortAscending);
            if (currentSortButton != null)
            {
                // The arrow follows GameView's flag rather than the local field.
                if (GameWorld.GameView.DirectorySortAscending)
                {
                    currentSortButton.SetSortAscending();
                }
                else
                {
                    currentSortButton.SetSortDescending();
                }
            }
        }

        // Couples (type 3) take the else branch; any other unknown type lists characters in the
        // order GetFullListOfCharacters returns them.
        if (currentSortType != 3)
        {
            // Populate the Directory with all characters
            BetterList<Character> allCharacters = GameWorld.GameState.GetFullListOfCharacters();

            switch(currentSortType)
            {
                case 0: //NAME
                    allCharacters.Sort(SortCharactersByName);
                    break;
                case 1: //LOCATION
                    allCharacters.Sort(SortCharactersByLocation);
                    break;
                case 2: //MOOD
                    allCharacters.Sort(SortCharactersByMood);
                    break;
                case 4: //MESSAGES
                    allCharacters.Sort(SortCharactersByMessages);
                    break;
                default:
                    break;
            }

            for (int i = 0; i < allCharacters.size; i++)
            {
                AddItem(allCharacters[i], onDirectoryButtonPressed);
            }
        }
        else
        {
            // Populate with Couples
            BetterList<CharacterCouple> allCouples = new BetterList<CharacterCouple>();
            // The couples are copied into a new list so that sorting never reorders
            // GameState.couples itself.
            allCouples.AddRange(GameWorld.GameState.couples);

            allCouples.Sort(SortCouplesByRelationshipLevel);

            for (int i = 0; i < allCouples.Count; i++)
            {
                AddCouplesItem(allCouples[i], onDirectoryButtonPressed);
            }
        }

        // A value of 1 scrolls the list back to the top after each rebuild.
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void NameSortButtonPressed()
    {
        // A press on the already selected button flips its direction; a press on a different
        // button selects it with its default direction. Both then rebuild the list.
        ChangeSortButton(0);
        Populate(directoryButtonPressedAction);
    }

    public void LocationSortButtonPressed()
    {
        ChangeSortButton(1);
        Populate(directoryButtonPressedAction);
    }

    public void MoodSortButtonPressed()
    {
        ChangeSortButton(2);
        Populate(directoryButtonPressedAction);
    }

    public void CouplesSortButtonPressed()
    {
        ChangeSortButton(3);
        Populate(directoryButtonPressedAction);
    }

    public void MessagesSortButtonPressed()
    {
        ChangeSortButton(4);
        Populate(directoryButtonPressedAction);
    }

    public void ShowMessages()
    {
        // Whatever direction ChangeSortButton chose, the messages view is then forced to
        // ascending, which lists the most urgent threads first.
        ChangeSortButton(4);
        currentSortButton.SetSortAscending();
        GameWorld.GameView.DirectorySortAscending = true;
        Populate(directoryButtonPressedAction);
    }

    public UIDirectoryItem GetItemForCharacterID(int characterID)
    {
        // Only visible rows are searched, single rows before couple rows; inside a couple row both
        // members are checked, and null is returned when no visible row matches.
        for (int i = 0; i < itemPool.itemPool.Count; i++)
        {
            if (itemPool.itemPool[i].gameObject.activeSelf && itemPool.itemPool[i].CharacterID == characterID)
            {
                return itemPool.itemPool[i];
            }
        }

        for (int i = 0; i < coupleItemPool.itemPool.Count; i++)
        {
            if (coupleItemPool.itemPool[i].gameObject.activeSelf)
            {
                if (coupleItemPool.itemPool[i].directoryItem1.CharacterID == characterID)
                {
                    return coupleItemPool.itemPool[i].directoryItem1;
                }

                if (coupleItemPool.itemPool[i].directoryItem2.CharacterID == characterID)
                {
                    return coupleItemPool.itemPool[i].directoryItem2;
                }
            }
        }

        return null;
    }

    private void AddItem(Character character, System.Action<Character> onDirectoryButtonPressed)
    {
        UIDirectoryItem item = itemPool.GetItemFromPool();
        SceneToolbox.SetActive(item.gameObject, true);
        // A pooled row is switched on and placed under the scroll content, so rows appear in the
        // order they are added.
        SceneToolbox.SetParent(item.gameObject, scrollRect.content.gameObject, false);

        item.onDirectoryButtonPressed = onDirectoryButtonPressed;

        item.Populate(character);
    }

    private void AddCouplesItem(CharacterCouple couple, System.Action<Character> onDirectoryButtonPressed)
    {
        UIDirectoryCoupleItem coupleItem = coupleItemPool.GetItemFromPool();
        SceneToolbox.SetActive(coupleItem.gameObject, true);
        SceneToolbox.SetParent(coupleItem.gameObject, scrollRect.content.gameObject, false);

        coupleItem.directoryItem1.onDirectoryButtonPressed = onDirectoryButtonPressed;
        coupleItem.directoryItem2.onDirectoryButtonPressed = onDirectoryButtonPressed;

        coupleItem.Populate(couple.character1, couple.character2);
    }

    private void ResetPools()
    {
        for (int i = 0; i < itemPool.itemPool.Count; i++)
        {
            itemPool.itemPool[i].Hide();
        }

        for (int i = 0; i < coupleItemPool.itemPool.Count; i++)
        {
            coupleItemPool.itemPool[i].Hide();
        }
    }

    private void SetCurrentSortType(int sortType)
    {
        currentSortType = sortType;
        if (useGameViewSorting)
        {
            GameWorld.GameView.DirectorySortType = sortType;
        }
    }

    private void SetCurrentSortAscending(bool sortAscending)
    {
        currentSortAscending = sortAscending;
        if (useGameViewSorting)
        {
            GameWorld.GameView.DirectorySortAscending = sortAscending;
        }
    }

    private void ChangeSortButton(int button)
    {
        // Any code other than 0 to 4 selects the name button, yet the stored sort type is still
        // the code passed in.
        UISortButtonColor sortButton = nameSortButton;
        switch(button)
        {
            case 0:
                sortButton = nameSortButton;
                break;
            case 1:
                sortButton = locationSortButton;
                break;
            case 2:
                sortButton = moodSortButton;
                break;
            case 3:
                sortButton = couplesSortButton;
                break;
            case 4:
                sortButton = messagesSortButton;
                break;

        }

        SetCurrentSortType(button);
        if (currentSortButton != sortButton)
        {
            if (currentSortButton != null)
            {
                currentSortButton.SetInactive();
            }

            // Each new button starts with a default direction: name and location set the flag
            // false, which gives A to Z, while mood, couples and messages set it true, which puts
            // the highest values first.
            if (sortButton == nameSortButton || sortButton == locationSortButton)
            {
                GameWorld.GameView.DirectorySortAscending = false;
            }
            else
            {
                GameWorld.GameView.DirectorySortAscending = true;
            }

            currentSortButton = sortButton;
        }
        else
        {
            // Pressing the selected button again only flips the direction.
            GameWorld.GameView.DirectorySortAscending = !GameWorld.GameView.DirectorySortAscending;
        }

        if (currentSortButton != null)
        {
            if (GameWorld.GameView.DirectorySortAscending)
            {
                currentSortButton.SetSortAscending();
            }
            else
            {
                currentSortButton.SetSortDescending();
            }
        }
    }

    /// <summary>
    /// Every comparer has the same form: the natural CompareTo result, negated when the ascending
    /// flag is set. Example: comparing Amy with Bob gives a negative value, so with the flag false
    /// Amy comes first; with the flag true the value becomes positive and Bob comes first.
    /// </summary>
    private int SortCharactersByName(Character a, Character b)
    {
        int sortValue = a.firstName.CompareTo(b.firstName);
        if (GameWorld.GameView.DirectorySortAscending)
        {
            sortValue *= -1;
        }

        return sortValue;
    }

    private int SortCharactersByLocation(Character a, Character b)
    {
        string aLocationName = LocationHelper.GetLocationOfCharacter(a).townKey;
        string bLocationName = LocationHelper.GetLocationOfCharacter(b).townKey;

        string aName = string.Empty;
        string bName = string.Empty;
        // A location key containing the home marker is compared as it stands; any other key is
        // first looked up through GameText, so towns sort by their shown names.
        if (aLocationName.Contains(LocationHelper.homeString))
        {
            aName = aLocationName;
        }
        else
        {
            aName = GameText.GetString(aLocationName);
        }

        if (bLocationName.Contains(LocationHelper.homeString))
        {
            bName = bLocationName;
        }
        else
        {
            bName = GameText.GetString(bLocationName);
        }

        int sortValue = aName.CompareTo(bName);
        if (GameWorld.GameView.DirectorySortAscending)
        {
            sortValue *= -1;
        }

        return sortValue;
    }

    private int SortCharactersByMood(Character a, Character b)
    {
        int sortValue = a.Relationships.loveScore.CompareTo(b.Relationships.loveScore);
        if (GameWorld.GameView.DirectorySortAscending)
        {
            sortValue *= -1;
        }
        return sortValue;
    }

    /// <summary>
    /// Compares thread urgency in three steps: a blocking message first, then the number of unread
    /// messages, then a message needing action. Example: a is blocked and b is not, so the value is
    /// 1; with the ascending flag set it becomes -1 and a is listed first.
    /// </summary>
    private int SortCharactersByMessages(Character a, Character b)
    {
        int returnVal = 0;

        PrivateMessageThread threadA = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(a.GetCharacterID());
        PrivateMessageThread threadB = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(b.GetCharacterID());

        bool threadAblocked = threadA.DoesContainBlockingMessage();
        bool threadBblocked = threadB.DoesContainBlockingMessage();

        if (threadAblocked && !threadBblocked)
        {
            returnVal = 1;
        }
        else if (!threadAblocked && threadBblocked)
        {
            returnVal = -1;
        }
        else
        {
            returnVal = threadA.CountUnreadMessages().CompareTo(threadB.CountUnreadMessages());

            if (returnVal == 0)
            {
                threadAblocked = threadA.DoesContainMessageWhichNeedsAction();
                threadBblocked = threadB.DoesContainMessageWhichNeedsAction();
                if (threadAblocked && !threadBblocked)
                {
                    returnVal = 1;
                }
                else if (!threadAblocked && threadBblocked)
                {
                    returnVal = -1;
                }
            }
        }

        if (GameWorld.GameView.DirectorySortAscending)
        {
            returnVal *= -1;
        }

        return returnVal;
    }

    private int SortCouplesByRelationshipLevel(CharacterCouple a, CharacterCouple b)
    {
        // Couples are ranked by the level of the first character's relationship with the second.
        var relationshipA = a.character1.Relationships.GetRelationshipWithCharacter(a.character2.GetCharacterID());
        var relationshipB = b.character1.Relationships.GetRelationshipWithCharacter(b.character2.GetCharacterID());

        int sortValue = relationshipA.level.CompareTo(relationshipB.level);
        if (GameWorld.GameView.DirectorySortAscending)
        {
            sortValue *= -1;
        }
        return sortValue;
    }
}
