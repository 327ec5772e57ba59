/*
 * Shows one row of the friends list: a character's name, relationship title and profile picture,
 * and optionally weekly mention and activity counts. The three-argument Populate resets everything
 * a pooled row may carry over, and the five-argument overload builds on it. Its buttons either act
 * on a parent CharacterOverviewScreen or UIContactsPage directly, or fire callbacks assigned by
 * the owning list.
 */
using System;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFriendsListItem : MonoBehaviour
{
    public Action<Character> onCompareCharacterAction;
    public Action<Character> onViewCharacterAction;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI relationshipTypeText;
    public TextMeshProUGUI mentionsText;
    public TextMeshProUGUI sharedActivitesText;
    public UIFriendsListStrikeUI strikeUI;
    public UIProfilePicture profilePic;
    public Button filterButton;
    public TextMeshProUGUI filterButtonText;
    public SpriteCollection uiSpriteCollection;
    public RectTransform kittyfeedInfoRT;
    public RectTransform additionalInfoRT;
    public Button selectionButton;
    public Color normalColor;
    public Color disabledColor;
    public bool hasPlannedActivityFirst;
    public bool hasMentionsFirst;
    public bool hasNoActivitiesFirst;
    [HideInInspector]
    public Character friendCharacter;
    /// <summary>
    /// True while this row is the one filtering the contacts page.
    /// </summary>
    private bool combined;

    /// <summary>
    /// Clears state a reused row may carry: hides the partner-only info, re-enables the button with
    /// its normal colour, and empties additionalInfoRT.
    /// </summary>
    public void Populate(Character character, CharacterRelationship relationship, Character clientCharacter)
    {
        nameText.text = character.GetDisplayName();
        string relationshipTitleForLevel = CharacterRelationshipHelper.GetRelationshipTitleForLevel(relationship.relationshipType, relationship.level, initialCaps: false);
        relationshipTypeText.text = relationshipTitleForLevel;
        friendCharacter = character;
        profilePic.Populate(character.GetCharacterID());
        SceneToolbox.SetActive(kittyfeedInfoRT.gameObject, value: false);
        selectionButton.interactable = true;
        selectionButton.image.color = normalColor;
        // Removes children from the last index down, so removals do not shift the indices still to
        // visit.
        for (int childIndex = additionalInfoRT.childCount - 1; childIndex >= 0; childIndex--)
        {
            ObjectPool.Destroy(additionalInfoRT.GetChild(childIndex).gameObject);
        }
    }

    /// <summary>
    /// Counts map to text as 0 -&gt; "Not mentioned", 1 -&gt; "once", 3 -&gt; "3 times"; activity
    /// counts follow the same 0, 1, many split.
    /// </summary>
    public void Populate(Character character, CharacterRelationship relationship, int mentionCount, int sharedActivityCount, Character clientCharacter)
    {
        Populate(character, relationship, clientCharacter);
        if (mentionCount > 1)
        {
            mentionsText.text = $"Mentioned {GetPronoun()} {mentionCount} times in the last week.";
        }
        else if (mentionCount == 1)
        {
            mentionsText.text = $"Mentioned {GetPronoun()} once in the last week.";
        }
        else
        {
            mentionsText.text = $"Not mentioned {GetPronoun()} in the last week.";
        }
        if (sharedActivityCount > 1)
        {
            sharedActivitesText.text = $"Invited {GetPronoun()} to {sharedActivityCount} activities in the last week.";
        }
        else if (sharedActivityCount == 1)
        {
            sharedActivitesText.text = $"Invited {GetPronoun()} to 1 activity in the last week.";
        }
        else
        {
            sharedActivitesText.text = $"Invited {GetPronoun()} to no activities in the last week.";
        }
        // Shown only for Partner relationships; the base overload has already hidden it for every
        // other type.
        if (relationship.relationshipType == CharacterRelationshipType.Partner)
        {
            SceneToolbox.SetActive(kittyfeedInfoRT.gameObject, value: true);
        }
    }

    /// <summary>
    /// These direct-button handlers find the overview screen among the parents, while the delegate
    /// handlers go through callbacks set by the owning list.
    /// </summary>
    public void CompareButtonPressed()
    {
        CharacterOverviewScreen overviewScreen = GetComponentInParent<CharacterOverviewScreen>();
        overviewScreen.CompareWithCharacter(friendCharacter);
    }

    public void CompareDelegatePressed()
    {
        if (onCompareCharacterAction != null)
        {
            onCompareCharacterAction(friendCharacter);
        }
    }

    public void ViewDelegatePressed()
    {
        if (onViewCharacterAction != null)
        {
            onViewCharacterAction(friendCharacter);
        }
    }

    public void ViewButtonPressed()
    {
        CharacterOverviewScreen overviewScreen = GetComponentInParent<CharacterOverviewScreen>();
        // The client is switched before Populate so the screen rebuilds around the friend.
        GameWorld.GameState.client = friendCharacter;
        overviewScreen.Populate();
        MasterAudio.PlaySoundAndForget("gui_generic_select");
    }

    /// <summary>
    /// Makes this row the only filtering row, or turns the filter off. Every row in the parent list
    /// is cleared first, this one included, so the prior state is captured beforehand to decide
    /// which way to toggle. The contacts page then receives the friend, or null when the filter is
    /// turned off.
    /// </summary>
    public void CombineButtonPressed()
    {
        bool wasCombined = combined;
        UIFriendsList friendsList = GetComponentInParent<UIFriendsList>();
        if (friendsList != null)
        {
            friendsList.SetAllFriendButtonsAsNotCombined();
        }
        UIContactsPage contactsPage = GetComponentInParent<UIContactsPage>();
        if (!wasCombined)
        {
            combined = true;
            filterButtonText.text = "Filtered";
            filterButton.image.sprite = uiSpriteCollection.GetSpriteByName("background_green");
        }
        else
        {
            SetAsNotCombined();
        }
        contactsPage.FriendItemCombine(combined ? friendCharacter : null);
    }

    /// <summary>
    /// The null checks let this run on rows whose filter text or button is not assigned.
    /// </summary>
    public void SetAsNotCombined()
    {
        combined = false;
        if (filterButtonText != null)
        {
            filterButtonText.text = "Filter";
        }
        if (filterButton != null)
        {
            filterButton.image.sprite = uiSpriteCollection.GetSpriteByName("background");
        }
    }

    /// <summary>
    /// Overwrites the relationship title with the reason; a later Populate restores the button and
    /// the title.
    /// </summary>
    public void Disable(string disableReason)
    {
        selectionButton.interactable = false;
        selectionButton.image.color = disabledColor;
        relationshipTypeText.text = disableReason;
    }

    /// <summary>
    /// genderNumber 0 picks the "him" string; any other value picks "her".
    /// </summary>
    private string GetPronoun()
    {
        if (friendCharacter.genderNumber == 0)
        {
            return GameText.GetString("#himPronoun");
        }
        return GameText.GetString("#herPronoun");
    }
}
