/*
 * Lets the player pick one of the game-state client's contacts, or compare the client side by side
 * with one of them. Populate shows the client's bio and the contacts page and wires the page's
 * callbacks to this screen. Opening a friend raises onCharacterChosen, while comparing switches
 * the right side from the content region to a second character, bio and meter. Each contacts tab
 * change rebuilds friendsListForCurrentPage, which the scroll buttons step through during
 * comparison.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectAquaintenceScreen : MonoBehaviour
{
    public Action onCancelPressed;
    public Action<Character> onCharacterChosen;

    public CharacterVisuals characterVisuals;
    public CharacterVisuals characterPartnerVisuals;
    public UIBio characterBio;
    public UIBio characterPartnerBio;
    public UIBioTabs characterBioTabs;
    public UIBioTabs characterPartnerBioTabs;

    public RectTransform characterCompareRT;
    public Button hidePartnerButton;
    public Sprite buttonRegularSprite;
    public Sprite buttonDisabledSprite;
    public RectTransform rightSideCompareBackgroundRT;
    public RectTransform rightSideContentBackgroundRT;
    public RectTransform contentRegionRT;

    public UIContactsPage contactsPage;
    [SerializeField] private UIMoodRelationshipBar moodRelationshipBar;
    [SerializeField] private UIMoodRelationshipBar moodRelationshipBarOther;

    [SerializeField] private GameObject scrollCharactersUpButton;
    [SerializeField] private GameObject scrollCharactersDownButton;
    [SerializeField] private TextMeshProUGUI characterIndexText;
    [SerializeField] private GameObject scrollCharactersObject;
    /// <summary>
    /// Position of the compared character in friendsListForCurrentPage; only CompareWithCharacter
    /// (with two or more entries) and the scroll methods change it.
    /// </summary>
    private int currentCharacterIndex = 0;
    /// <summary>
    /// Rebuilt on every contacts tab change from the game-state client's relationships.
    /// </summary>
    private BetterList<Character> friendsListForCurrentPage = new BetterList<Character>();

    /// <summary>
    /// Are you here to meet someone?
    /// </summary>
    public void Populate()
    {
        Show();
        ShowContentRegion();
        Character client = GameWorld.GameState.client;

        characterBio.Populate(client);

        // Handlers are removed before being added on every Populate call, so each tab control
        // holds a single subscription.
        characterBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterBioTabs.TabChangedEvent += OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent += OnBioTabChanged;

        // Starts both bios on their first page; OnBioTabChanged then keeps the two tab strips in
        // step.
        characterBioTabs.ChangeTab(0, true);

        // The disable rule and the tab callback are assigned before contactsPage.Populate runs.
        contactsPage.friendsList.disableFriendWhenAddedCallback = DisableFriendIfActivityAlreadyPlanned;
        contactsPage.onTabChanged = OnContactsTabChanged;
        contactsPage.Populate(client, false);

        moodRelationshipBarOther.ShowLoveBar(false);
        moodRelationshipBar.Init(client);

        SceneToolbox.SetActive(contactsPage.gameObject, true);
        // Always opens the contacts tab at index 3.
        contactsPage.tabControl.ChangeTab(3);
        // Client's love bar on, the other character's bar off.
        ShowMeters(MoodMeterConfig.ClientMoodAndRelationship);
        contactsPage.friendsList.onFriendOpened = OnFriendOpened;
        contactsPage.friendsList.onFriendCompare = OnFriendCompare;

        Top.Instance.ShowTutorialMessage("#tutAcquaintances2");
    }

    void OnFriendCompare(Character character)
    {
        CompareWithCharacter(character);
    }

    /// <summary>
    /// Only raises onCharacterChosen; the screen itself is left as it is.
    /// </summary>
    void OnFriendOpened(Character character)
    {
        if (onCharacterChosen != null)
            onCharacterChosen(character);
    }

    void OnContactsTabChanged(UIContactsPage.ContactsPageType pageType)
    {
        // Each relationship lands on at most one page. Partner relationships go on the Partner
        // page, and Friend relationships are split by level: above 0 on Friends, below 0 on
        // Enemies, exactly 0 on Acquaintances. On the Friends page, friends at levels 3, 0 and -2
        // give only the level-3 one.
        friendsListForCurrentPage.Clear();
        BetterList<CharacterRelationship> relationships = GameWorld.GameState.client.Relationships.GetListOfRelationships();

        for (int i = 0; i < relationships.Count; i++)
        {
            CharacterRelationship cr = relationships[i];

            // 0 marks no match, so a relationship whose characterID is 0 is never listed.
            int characterID = 0;

            if (pageType == UIContactsPage.ContactsPageType.Partner && cr.relationshipType == CharacterRelationshipType.Partner)
            {
                characterID = cr.characterID;
            }
            else if (pageType == UIContactsPage.ContactsPageType.Friends && cr.relationshipType == CharacterRelationshipType.Friend && cr.level > 0)
            {
                characterID = cr.characterID;
            }
            else if (pageType == UIContactsPage.ContactsPageType.Enemies && cr.relationshipType == CharacterRelationshipType.Friend && cr.level < 0)
            {
                characterID = cr.characterID;
            }
            else if (pageType == UIContactsPage.ContactsPageType.Acquaintances && cr.relationshipType == CharacterRelationshipType.Friend && cr.level == 0)
            {
                characterID = cr.characterID;
            }

            if (characterID != 0)
            {
                Character c = GameWorld.GameState.GetCharacterByID(characterID);
                friendsListForCurrentPage.Add(c);
                continue;
            }
        }
        // Sorted by first name with string.CompareTo, so scrolling goes through the page in name
        // order.
        friendsListForCurrentPage.Sort((Character a, Character b) => { return a.firstName.CompareTo(b.firstName); });
    }
    /// <summary>
    /// Only raises onCancelPressed; hiding the screen is left to the handler.
    /// </summary>
    public void ExitButtonPressed()
    {
        if (onCancelPressed != null)
            onCancelPressed();
    }

    public void CompareWithCharacter(Character comparisonCharacter)
    {
        SceneToolbox.SetActive(rightSideCompareBackgroundRT.gameObject, true);
        SceneToolbox.SetActive(rightSideContentBackgroundRT.gameObject, false);
        SceneToolbox.SetActive(contentRegionRT.gameObject, false);

        SceneToolbox.SetActive(characterPartnerVisuals.gameObject, true);
        SceneToolbox.SetActive(characterCompareRT.gameObject, true);
        SceneToolbox.SetActive(hidePartnerButton.gameObject, true);
        // Scroll controls appear only when the current page has two or more characters.
        SceneToolbox.SetActive(scrollCharactersObject, friendsListForCurrentPage.Count > 1);
        if (friendsListForCurrentPage.Count > 1)
        {
            for (int i = 0; i < friendsListForCurrentPage.Count; i++)
            {
                // Matched by reference; if the character is not in the list, the previous index is
                // kept.
                if (friendsListForCurrentPage[i] == comparisonCharacter)
                {
                    currentCharacterIndex = i;
                    break;
                }
            }

            // The second of five shows as 2/ with 5 on the next line.
            characterIndexText.text = string.Format("{0}/\n{1}", currentCharacterIndex + 1, friendsListForCurrentPage.Count);
            // Up is hidden on the first entry and down on the last, so the scroll buttons only
            // offer an existing neighbour.
            SceneToolbox.SetActive(scrollCharactersUpButton, currentCharacterIndex > 0);
            SceneToolbox.SetActive(scrollCharactersDownButton, currentCharacterIndex < friendsListForCurrentPage.size - 1);
        }

        characterPartnerVisuals.character = comparisonCharacter;
        characterPartnerVisuals.GenerateCharacter();
        characterPartnerBio.Populate(comparisonCharacter);
        SetCharacterExpressionBasedOnMood(characterPartnerVisuals);
        // Each bio is told about the other character so both sides show the comparison.
        characterBio.UpdateComparisonUI(characterVisuals.character, comparisonCharacter);
        characterPartnerBio.UpdateComparisonUI(comparisonCharacter, characterVisuals.character);

        moodRelationshipBarOther.ShowLoveBar(true);
        moodRelationshipBarOther.Init(comparisonCharacter);
        // The left meter always follows the game-state client.
        moodRelationshipBar.Init(GameWorld.GameState.client);
    }

    public void HideComparisonButtonPressed()
    {
        characterBio.UpdateComparisonUI(characterVisuals.character, null);
        // Passing null clears the comparison on the left bio before the right side returns to the
        // content region.
        ShowContentRegion();
    }

    public void ScrollCharacterUp()
    {
        // Clamped to the list, so at index 0 the index stays 0. CompareWithCharacter then shows
        // that entry and refreshes the counter and buttons.
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex - 1, 0, friendsListForCurrentPage.size - 1);
        CompareWithCharacter(friendsListForCurrentPage[currentCharacterIndex]);
    }

    public void ScrollCharacterDown()
    {
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex + 1, 0, friendsListForCurrentPage.size - 1);
        CompareWithCharacter(friendsListForCurrentPage[currentCharacterIndex]);
    }

    void SetCharacterExpressionBasedOnMood(CharacterVisuals visuals)
    {
        CharacterAnimator ca = visuals.GetComponent<CharacterAnimator>();
        // Uses the shown character's own love score level; a level outside these five leaves the
        // expression as it was.
        switch (visuals.character.Relationships.GetLoveScoreLevel())
        {
            case CharacterLoveLevel.VeryGood: ca.ChangeExpression("ecstatic player"); break;
            case CharacterLoveLevel.Good: ca.ChangeExpression("happy player"); break;
            case CharacterLoveLevel.Normal: ca.ChangeExpression("default player"); break;
            case CharacterLoveLevel.Bad: ca.ChangeExpression("sad player"); break;
            case CharacterLoveLevel.VeryBad: ca.ChangeExpression("distraught player"); break;
        }

    }

    /// <summary>
    /// Hides the second character, compare panel, hide button and scroll controls, and shows the
    /// content region again: the reverse of CompareWithCharacter's layout.
    /// </summary>
    void ShowContentRegion()
    {
        SceneToolbox.SetActive(characterPartnerVisuals.gameObject, false);
        SceneToolbox.SetActive(characterCompareRT.gameObject, false);
        SceneToolbox.SetActive(hidePartnerButton.gameObject, false);
        SceneToolbox.SetActive(scrollCharactersObject, false);
        SceneToolbox.SetActive(rightSideCompareBackgroundRT.gameObject, false);
        SceneToolbox.SetActive(rightSideContentBackgroundRT.gameObject, true);
        SceneToolbox.SetActive(contentRegionRT.gameObject, true);

        HideOtherCharacterMeters();
    }


    void ShowMeters(MoodMeterConfig config)
    {
        // ClientMood and ClientMoodAndRelationship set the bars the same way; any other value
        // except All changes nothing.
        switch (config)
        {
            case MoodMeterConfig.All:
                moodRelationshipBar.ShowLoveBar(true);
                moodRelationshipBarOther.ShowLoveBar(true);
                break;
            case MoodMeterConfig.ClientMood:
                moodRelationshipBar.ShowLoveBar(true);
                moodRelationshipBarOther.ShowLoveBar(false);
                break;
            case MoodMeterConfig.ClientMoodAndRelationship:
                moodRelationshipBar.ShowLoveBar(true);
                moodRelationshipBarOther.ShowLoveBar(false);
                break;
        }
    }

    /// <summary>
    /// Both tab strips raise this handler. Whichever one changed, both bios move to the new page,
    /// and the strip that did not raise the event is set to the same index with false as its second
    /// argument.
    /// </summary>
    void OnBioTabChanged (UIBioTabs bioTabs, int tabIndex)
    {
        characterBio.ShowPage(tabIndex);
        characterPartnerBio.ShowPage(tabIndex);
        if (bioTabs != characterBioTabs)
            characterBioTabs.ChangeTab(tabIndex, false);
        else
            characterPartnerBioTabs.ChangeTab(tabIndex, false);
    }

    /// <summary>
    /// Marks a friend unavailable only when the relationship level is exactly 0 and the client
    /// already has an activity planned with them; the reason text is set only in that case.
    /// </summary>
    bool DisableFriendIfActivityAlreadyPlanned(Character client, Character friend, ref string disableReason)
    {
        CharacterRelationship cr = client.Relationships.GetRelationshipWithCharacter(friend.GetCharacterID());
        if (cr.level == 0 && client.State.HasPlannedActivityWithCharacter(friend.GetCharacterID()))
        {
            disableReason = GameText.Hardcoded("already scheduled");
            return true;
        }

        return false;
    }

    void HideOtherCharacterMeters()
    {
        moodRelationshipBarOther.ShowLoveBar(false);
    }

    public void Show()
    {
        SceneToolbox.SetActive(gameObject, true);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
