/*
 * Lets the player pick a contact of any given character, or compare that character side by side
 * with a contact. Populate stores the character, shows its bio and the contacts page, and shows
 * only the partner, friend and acquaintance tabs asked for. It also wires the friends list and the
 * partner item back to this screen. Opening a contact raises onCharacterChosen, while comparing
 * swaps the right side to a second bio and meter, scrolled through the list that
 * OnContactsTabChanged rebuilds from the stored character's relationships.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectContactScreen : MonoBehaviour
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
    private int currentCharacterIndex = 0;
    /// <summary>
    /// Rebuilt from the relationships of the character passed to Populate, so the scroll list
    /// follows the tabs.
    /// </summary>
    private BetterList<Character> friendsListForCurrentPage = new BetterList<Character>();

    /// <summary>
    /// Set by Populate and read by OnContactsTabChanged and CompareWithCharacter, so Populate must
    /// run before either.
    /// </summary>
    private Character character;

    /// <summary>
    /// Populate the screen to choose a contact
    /// </summary>
    /// <param name="character"></param>
    /// <param name="showPartner"></param>
    public void Populate(Character character, bool showAcquaintences, bool showFriends, bool showPartner)
    {
        Show();
        ShowContentRegion();
        this.character = character;
        characterBio.Populate(character);

        // Removed and re-added on each Populate, so repeat calls keep one handler on each
        // tab strip.
        characterBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterBioTabs.TabChangedEvent += OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent += OnBioTabChanged;

        characterBioTabs.ChangeTab(0, true);

        contactsPage.onTabChanged = OnContactsTabChanged;
        contactsPage.Populate(character, showPartner);

        // Tabs 0, 1 and 2 hold partner, friends and acquaintances; each is shown only when its
        // flag is set.
        contactsPage.tabControl.ShowTab(0, showPartner);
        contactsPage.tabControl.ShowTab(1, showFriends);
        contactsPage.tabControl.ShowTab(2, showAcquaintences);

        moodRelationshipBarOther.ShowLoveBar(false);
        moodRelationshipBar.Init(character);

        SceneToolbox.SetActive(contactsPage.gameObject, true);
        // Tab 3 opens first and is then replaced by the first requested tab in the order partner,
        // friends, acquaintances. With showPartner false and showFriends true the page ends on tab
        // 1; with all three flags false it stays on tab 3.
        contactsPage.tabControl.ChangeTab(3);

        if (showPartner)
            contactsPage.tabControl.ChangeTab(0);
        else if (showFriends)
            contactsPage.tabControl.ChangeTab(1);
        else if (showAcquaintences)
            contactsPage.tabControl.ChangeTab(2);

        ShowMeters(MoodMeterConfig.ClientMoodAndRelationship);
        contactsPage.friendsList.onFriendOpened = OnFriendOpened;
        contactsPage.friendsList.onFriendCompare = OnFriendCompare;
        // The partner item gets the same compare and open handlers as the friends list.
        contactsPage.partnerItem.onCompareCharacterAction = OnFriendCompare;
        contactsPage.partnerItem.onViewCharacterAction = OnFriendOpened;
    }

    void OnFriendCompare(Character character)
    {
        CompareWithCharacter(character);
    }

    void OnFriendOpened(Character character)
    {
        if (onCharacterChosen != null)
            onCharacterChosen(character);
    }

    /// <summary>
    /// Hides the screen before raising onCancelPressed.
    /// </summary>
    public void ExitButtonPressed()
    {
        Hide();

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
        // Scroll controls appear only for two or more characters on the current page.
        SceneToolbox.SetActive(scrollCharactersObject, friendsListForCurrentPage.Count > 1);
        if (friendsListForCurrentPage.Count > 1)
        {
            for (int i = 0; i < friendsListForCurrentPage.Count; i++)
            {
                // Matched by reference; when the character is absent the old index stays.
                if (friendsListForCurrentPage[i] == comparisonCharacter)
                {
                    currentCharacterIndex = i;
                    break;
                }
            }

            // For index 2 of 4 the text is 3/ with 4 on the next line.
            characterIndexText.text = string.Format("{0}/\n{1}", currentCharacterIndex + 1, friendsListForCurrentPage.Count);
            // The first entry hides the up button and the last hides the down button.
            SceneToolbox.SetActive(scrollCharactersUpButton, currentCharacterIndex > 0);
            SceneToolbox.SetActive(scrollCharactersDownButton, currentCharacterIndex < friendsListForCurrentPage.size - 1);
        }

        characterPartnerVisuals.character = comparisonCharacter;
        characterPartnerVisuals.GenerateCharacter();
        characterPartnerBio.Populate(comparisonCharacter);
        SetCharacterExpressionBasedOnMood(characterPartnerVisuals);
        // Both bios get the pair in opposite order so each side shows the comparison.
        characterBio.UpdateComparisonUI(characterVisuals.character, comparisonCharacter);
        characterPartnerBio.UpdateComparisonUI(comparisonCharacter, characterVisuals.character);

        moodRelationshipBarOther.ShowLoveBar(true);
        moodRelationshipBarOther.Init(comparisonCharacter);
        // The left meter follows the character stored by Populate, not the game-state client.
        moodRelationshipBar.Init(character);
    }

    public void HideComparisonButtonPressed()
    {
        // Null clears the comparison shown on the left bio.
        characterBio.UpdateComparisonUI(characterVisuals.character, null);
        ShowContentRegion();
    }

    public void ScrollCharacterUp()
    {
        // Clamped to the list bounds, so at index 0 the index stays 0. CompareWithCharacter then
        // refreshes the counter and buttons.
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex - 1, 0, friendsListForCurrentPage.size - 1);
        CompareWithCharacter(friendsListForCurrentPage[currentCharacterIndex]);
    }

    public void ScrollCharacterDown()
    {
        // At the last index, for example 4 of five entries, the clamp holds it at 4.
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex + 1, 0, friendsListForCurrentPage.size - 1);
        CompareWithCharacter(friendsListForCurrentPage[currentCharacterIndex]);
    }

    void SetCharacterExpressionBasedOnMood(CharacterVisuals visuals)
    {
        CharacterAnimator ca = visuals.GetComponent<CharacterAnimator>();
        // Reads the shown character's own love score level; a level not listed leaves the
        // expression unchanged.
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
    /// Undoes CompareWithCharacter's layout: the second character, compare panel, hide button and
    /// scroll controls are hidden, and the content region returns.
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
        // ClientMood and ClientMoodAndRelationship give the same result; any other value except
        // All leaves the bars as they were.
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
    /// Shared by both tab strips: both bios switch to the page, and the strip that did not raise
    /// the event is set to the same index with false.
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

    /// <summary>
    /// Each relationship goes to at most one page. Partner type goes on Partner, and Friend type is
    /// split by level: above 0 on Friends, below 0 on Enemies, exactly 0 on Acquaintances. A friend
    /// at level -1 is listed only on Enemies.
    /// </summary>
    void OnContactsTabChanged(UIContactsPage.ContactsPageType pageType)
    {
        friendsListForCurrentPage.Clear();
        BetterList<CharacterRelationship> relationships = character.Relationships.GetListOfRelationships();

        for (int i = 0; i < relationships.Count; i++)
        {
            CharacterRelationship cr = relationships[i];

            // 0 means no match, so a relationship with characterID 0 is skipped.
            int characterID = 0;

            if (pageType == UIContactsPage.ContactsPageType.Partner && cr.relationshipType == CharacterRelationshipType.Partner)
            {
                characterID = cr.characterID;
            } else if (pageType == UIContactsPage.ContactsPageType.Friends && cr.relationshipType == CharacterRelationshipType.Friend && cr.level > 0)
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

        // Alphabetical by first name through string.CompareTo, so scrolling follows name order.
        friendsListForCurrentPage.Sort((Character a, Character b) => { return a.firstName.CompareTo(b.firstName); });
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
