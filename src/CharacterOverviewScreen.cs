/*
 * Shows one client character's overview: portrait, bio, mood meters, and a right-hand area whose
 * detail tabs switch between a social timeline, contacts, case file and schedule. Populate
 * rebuilds everything from GameWorld.GameState.client, and switching or scrolling changes that
 * client and calls Populate again, with keepCurrentSettings deciding whether tabs and scroll
 * positions are reset. CompareWithCharacter swaps the content area for a side-by-side view of a
 * second character, and ShowContentRegion swaps it back. The appointment flags are cleared in
 * Populate, set while CheckEventsAndShowHelpButton scans planned events, then read by
 * ShowContentRegion to set up the invite buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterOverviewScreen : KittyvilleScreenBase
{
    public UICharacterVisuals characterVisuals;
    public UICharacterVisuals characterPartnerVisuals;

    public UIBio characterBio, characterPartnerBio;
    public UIBioTabs characterBioTabs, characterPartnerBioTabs;

	public RectTransform characterCompareRT;
    public Button hidePartnerButton;

    public Button helpButton;
    public GameObject helpPanicIcon, helpAppointmentIcon;

    public Button inviteToOfficeButton;
    public Button salonButton;
    public TextMeshProUGUI inviteToOfficeText;
    public TextMeshProUGUI inviteToSalonText;
    public Sprite buttonRegularSprite, buttonDisabledSprite;

    public UISocialTimeline socialTimeline;
    public RectTransform timelineCombinedWithRT;
    public Image combinedWithCharacterImage;
    public RectTransform rightSideCompareBackgroundRT;
    public RectTransform rightSideContentBackgroundRT;
    public RectTransform contentRegionRT;

    public UIContactsPage contactsPage;

    [SerializeField] private UIMoodRelationshipBar moodRelationshipBar;
    [SerializeField] private UIMoodRelationshipBar moodRelationshipBarOther;

    [SerializeField] private GameObject scrollCharacterUpButton;
    [SerializeField] private GameObject scrollCharacterDownButton;
    [SerializeField] private TextMeshProUGUI characterIndexText;
    /// <summary>
    /// Position of the current client in GetFullListOfCharacters; set by Populate and stepped by
    /// ScrollCharacterUp and ScrollCharacterDown.
    /// </summary>
    private int currentCharacterIndex;
    /// <summary>
    /// Both appointment flags are only ever set to true by CheckEventsAndShowHelpButton and only
    /// cleared in Populate.
    /// </summary>
    private bool characterHasOfficeAppointment;
    private bool characterHasSalonAppointment;
    /// <summary>
    /// When true, the next Populate keeps tabs, schedule view and contacts where they were;
    /// Populate clears it at its end, so it lasts for one call.
    /// </summary>
    private bool keepCurrentSettings;
    /// <summary>
    /// Makes the comparison back button leave the screen instead of returning to the content
    /// region; cleared by Populate.
    /// </summary>
    private bool comparisonBackButtonClosesScreen;

    public UITabControl tabControlDetailView;
    public Image tabControlDetailSeparator;

    public UICaseFile caseFile;
    public UISchedulePage schedulePage;

    public CharacterOverviewScreenDebug debugScreen;

    public GameObject showScheduleButton;
    public UISchedulePage compareScheduleClient;
    public UISchedulePage compareScheduleFriend;
    /// <summary>
    /// The character on the right side of the comparison, read when the compared schedules are
    /// shown.
    /// </summary>
    private Character comparisonCharacter;
    /// <summary>
    /// The schedule scroll rect the user last dragged; SetCompareScrollValue never writes to it,
    /// which stops the two views echoing changes back and forth.
    /// </summary>
    private ScrollRect manuallySettingScrollRect;
    
    public void Populate()
    {
        // Cleared here so the scan run by ShowContentRegion below starts fresh for the new client.
        characterHasOfficeAppointment = false;
        characterHasSalonAppointment = false;
        comparisonBackButtonClosesScreen = false;

        Show();
        ShowContentRegion();
        Top.Instance.kittyPauseButton.Show();
        // Removing before adding keeps a single subscription however often Populate runs; the tab
        // handlers below follow the same pattern.
        contactsPage.friendsList.onFriendOpened -= OnFriendOpened;
        contactsPage.friendsList.onFriendOpened += OnFriendOpened;

        Character client = GameWorld.GameState.client;
        characterVisuals.character = client;
        characterVisuals.GenerateCharacter();
        characterBio.Populate(client);
        SetCharacterExpressionBasedOnMood(characterVisuals);

        // Tabs
        characterBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent -= OnBioTabChanged;

        // Both bio tab controls share one handler, which mirrors a tab change onto the other
        // control.
        characterBioTabs.TabChangedEvent += OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent += OnBioTabChanged;

        tabControlDetailView.TabChangedEvent -= OnDetailViewTabChanged;
        tabControlDetailView.TabChangedEvent += OnDetailViewTabChanged;

        // Tabs, case file and schedule view are reset only on a fresh open, not when scrolling
        // between characters.
        if (!keepCurrentSettings)
        {
            characterBioTabs.ChangeTab(0, true);
			tabControlDetailView.ChangeTab(0);
            caseFile.tabControl.ChangeTab(0);
            schedulePage.uiSchedule.MoveViewToCurrentTime();
        }

        // Passing null shows the client's timeline alone and hides the combined-with badge.
        CombineTimelines(null);

        contactsPage.Populate(client, !keepCurrentSettings);

        debugScreen.ShowComparisonDebug(false);
        debugScreen.UpdateClientMood();
        moodRelationshipBarOther.ShowLoveBar(false);
        moodRelationshipBar.Init(client);

        // When scrolling keeps the contacts page open, the meters are given the contacts
        // configuration.
        if (keepCurrentSettings && contactsPage.gameObject.activeSelf)
        {
            ShowMeters(MoodMeterConfig.ClientMoodAndRelationship);
        }

        // Finds the client by reference; if it is absent, the index stays at 0.
        BetterList<Character> allCharacters = GameWorld.GameState.GetFullListOfCharacters();
        int clientIndex = 0;
        for (int i = 0; i < allCharacters.size; i++)
        {
            if (client == allCharacters[i])
            {
                clientIndex = i;
                break;
            }
        }

        currentCharacterIndex = clientIndex;
        // For example, the third of five characters gives index 2 and the text "3/", a line break,
        // then "5".
        characterIndexText.text = (clientIndex + 1) + "/\n" + allCharacters.size;
        // The up arrow is hidden on the first character and the down arrow on the last.
        SceneToolbox.SetActive(scrollCharacterUpButton, clientIndex > 0);
        SceneToolbox.SetActive(scrollCharacterDownButton, clientIndex < allCharacters.size - 1);

        keepCurrentSettings = false;

        // The salon button is shown only when that location key exists in the game world.
        SceneToolbox.SetActive(salonButton.gameObject, LocationHelper.IsLocationKeyInGameWorld("#location004"));
    }

    public override void Hide()
    {
        // Stops the help button pulse started by CheckEventsAndShowHelpButton, and drops the tab
        // subscriptions made in Populate.
        LeanTween.cancel(helpButton.gameObject);
        characterBioTabs.TabChangedEvent -= OnBioTabChanged;
        characterPartnerBioTabs.TabChangedEvent -= OnBioTabChanged;
        tabControlDetailView.TabChangedEvent -= OnDetailViewTabChanged;
        
        base.Hide();
    }

    /// <summary>
    /// Inverse of the layout switches in ShowContentRegion: compare background, partner visuals and
    /// the compare panel on, content region, help and invite off.
    /// </summary>
    public void CompareWithCharacter(Character comparisonCharacter)
    {
        SceneToolbox.SetActive(rightSideCompareBackgroundRT.gameObject, true);
        SceneToolbox.SetActive(rightSideContentBackgroundRT.gameObject, false);
        SceneToolbox.SetActive(contentRegionRT.gameObject, false);
        SceneToolbox.SetActive(helpButton.gameObject, false);
        ShowInviteButton(false);
        SceneToolbox.SetActive(characterPartnerVisuals.gameObject, true);
        SceneToolbox.SetActive(characterCompareRT.gameObject, true);
        SceneToolbox.SetActive(hidePartnerButton.gameObject, true);
        SceneToolbox.SetActive(showScheduleButton, true);

        characterPartnerVisuals.character = comparisonCharacter;
        characterPartnerVisuals.GenerateCharacter();
        characterPartnerBio.Populate(comparisonCharacter);

        SetCharacterExpressionBasedOnMood(characterPartnerVisuals);

        // Each bio is compared against the other, in both directions.
        characterBio.UpdateComparisonUI(characterVisuals.character, comparisonCharacter);
        characterPartnerBio.UpdateComparisonUI(comparisonCharacter, characterVisuals.character);
        debugScreen.UpdateComparisonText(characterVisuals.character, comparisonCharacter);
        moodRelationshipBarOther.ShowLoveBar(true);
        moodRelationshipBarOther.Init(comparisonCharacter);
        moodRelationshipBar.Init(GameWorld.GameState.client);
        // Stored last; ShowComparedSchedulesScreen reads it for the friend's schedule.
        this.comparisonCharacter = comparisonCharacter;
    }

    /// <summary>
    /// The timeline is always rebuilt for the client; a non-null friend adds that friend's entries
    /// and shows their portrait in the combined-with badge.
    /// </summary>
    public void CombineTimelines(Character friendCharacter)
    {
        Character client = GameWorld.GameState.client;

        if (friendCharacter != null)
        {
            socialTimeline.Populate(client);
            socialTimeline.AddIncludedCharacter(friendCharacter);

            SceneToolbox.SetActive(timelineCombinedWithRT.gameObject, true);
            combinedWithCharacterImage.sprite = CharacterPictureMaker.GetCharacterUIPortrait(friendCharacter.GetCharacterID());
        }
        else
        {
            socialTimeline.Populate(client);
            SceneToolbox.SetActive(timelineCombinedWithRT.gameObject, false);
        }
    }

    /// <summary>
    /// Refreshes the client's meter when the contacts page opens a friend.
    /// </summary>
    private void OnFriendOpened(Character character)
    {
        moodRelationshipBar.Init(GameWorld.GameState.client);
    }

    public void BackButtonPressed()
    {
        SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
    }

    /// <summary>
    /// Makes the client's partner the client and rebuilds; keepCurrentSettings is not set, so tabs
    /// reset.
    /// </summary>
    public void SwitchButtonPressed()
    {
        Character client = GameWorld.GameState.client;
        Character partner = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
        GameWorld.GameState.client = partner;
        Populate();
    }

    public void ViewTimelineButtonPressed()
    {
        SceneRoot.Flow(KittyvilleSceneFlow.KittyTowers);
    }

    /// <summary>
    /// Looks up the client's scheduled activity for the current hour, makes its building the
    /// current building, and opens the Kitty Towers scene when that is the location, otherwise the
    /// help scene.
    /// </summary>
    public void HelpButtonPressed()
    {
        Character character = GameWorld.GameState.client;
        var schedule = character.schedule.Today;
        ScheduleActivity activity = schedule.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        Building location = GameWorld.GameState.GetBuilding(activity.location);
        GameWorld.GameState.currentBuilding = location;

        if (location.spreadsheetKey == LocationHelper.kittyTowers)
        {
            SceneRoot.Flow(KittyvilleSceneFlow.KittyTowers);
        }
        else
        {
            SceneRoot.Flow(KittyvilleSceneFlow.HelpCharacter);
        }

    }

    /// <summary>
    /// The appointment is set up on ScheduleEventScreen before the flow moves to that screen.
    /// </summary>
    public void InviteToOfficeButtonPressed()
    {
        ScheduleEventScreen.ScheduleOfficeAppointment(GameWorld.GameState.client);
        SceneRoot.Flow(KittyvilleSceneFlow.ScheduleEvent);
    }

    public void InviteToSalonButtonPressed()
    {
        ScheduleEventScreen.ScheduleSalonAppointment(GameWorld.GameState.client);
        SceneRoot.Flow(KittyvilleSceneFlow.ScheduleEvent);
    }

    /// <summary>
    /// Normally clears the comparison marks on the client bio and restores the content region;
    /// after MakeComparisonBackButtonCloseScreen it moves the flow back instead.
    /// </summary>
    public void HideComparisonButtonPressed()
    {
        if (!comparisonBackButtonClosesScreen)
        {
            characterBio.UpdateComparisonUI(characterVisuals.character, null);
            debugScreen.ShowComparisonDebug(false);
            ShowContentRegion();
        }
        else
        {
            SceneRoot.MoveFlowBack();
        }
    }

    public void MakeComparisonBackButtonCloseScreen()
    {
        comparisonBackButtonClosesScreen = true;
    }

    /// <summary>
    /// Toggles both compared schedules, using the client page's active state as the current state.
    /// </summary>
    public void ShowComparedScheduledButtonPressed()
    {
        ShowComparedSchedulesScreen(!compareScheduleClient.gameObject.activeSelf);
    }

    /// <summary>
    /// Each page's date button sets up the other page for the same date, so both always show the
    /// same day.
    /// </summary>
    void ShowComparedSchedulesScreen(bool show)
    {
        SceneToolbox.SetActive(compareScheduleClient.gameObject, show);
        SceneToolbox.SetActive(compareScheduleFriend.gameObject, show);

        if (show)
        {
            compareScheduleClient.Populate(GameWorld.GameState.client, false, true, 1);
            compareScheduleClient.onNewDateButtonClicked = (i) =>
            {
                compareScheduleFriend.SetupUISchedule(i);
            };

            compareScheduleFriend.Populate(comparisonCharacter, false, true, 1);
            compareScheduleFriend.onNewDateButtonClicked = (i) =>
            {
                compareScheduleClient.SetupUISchedule(i);
            };
        }
    }

    /// <summary>
    /// Writes the mirrored position except into the rect the user is dragging. Example: dragging
    /// the client view marks it; its change sets the friend view, and the friend's resulting change
    /// is then ignored for the client view.
    /// </summary>
    void SetCompareScrollValue(ScrollRect rect, Vector2 value)
    {
        if (manuallySettingScrollRect != rect)
        {
            rect.normalizedPosition = value;
        }
    }

    /// <summary>
    /// Called when a drag starts on a view, making that view the source of mirrored scrolling.
    /// </summary>
    public void OnDragCompareScheduleClientScrollView(UnityEngine.EventSystems.BaseEventData data)
    {
        manuallySettingScrollRect = compareScheduleClient.uiSchedule.scrollRect;
    }

    public void OnDragCompareScheduleFriendScrollView(UnityEngine.EventSystems.BaseEventData data)
    {
        manuallySettingScrollRect = compareScheduleFriend.uiSchedule.scrollRect;
    }

    public void CompareSheduleClientScrollValueChanged(Vector2 value)
    {
        SetCompareScrollValue(compareScheduleFriend.uiSchedule.scrollRect, value);
    }

    public void CompareSheduleFriendScrollValueChanged(Vector2 value)
    {
        SetCompareScrollValue(compareScheduleClient.uiSchedule.scrollRect, value);
    }

    /// <summary>
    /// Shows the chosen page on both bios, then moves the tab control that did not raise the event
    /// to the same index.
    /// </summary>
    private void OnBioTabChanged(UIBioTabs bioTabs, int tabIndex)
    {
        characterBio.ShowPage(tabIndex);
        characterPartnerBio.ShowPage(tabIndex);

        if (bioTabs != characterBioTabs)
        {
            characterBioTabs.ChangeTab(tabIndex, false);
        }
        else
        {
            characterPartnerBioTabs.ChangeTab(tabIndex, false);
        }
    }

    /// <summary>
    /// Hides every page but the chosen one, then activates it: 0 is the timeline, 1 contacts, 2
    /// case file and 3 schedule; other indices leave all four hidden.
    /// </summary>
    private void OnDetailViewTabChanged(int tabIndex)
    {
        if (tabIndex != 0)
            SceneToolbox.SetActive(socialTimeline.gameObject, false);
        if (tabIndex != 1)
            SceneToolbox.SetActive(contactsPage.gameObject, false);
        if (tabIndex != 2)
            SceneToolbox.SetActive(caseFile.gameObject, false);
        if (tabIndex != 3)
            SceneToolbox.SetActive(schedulePage.gameObject, false);
        
        moodRelationshipBar.ShowLoveBar(true);
        switch(tabIndex)
        {
            case 0:
                SceneToolbox.SetActive(socialTimeline.gameObject, true);
                ShowMeters(MoodMeterConfig.ClientMood);
                break;
            case 1:
                SceneToolbox.SetActive(contactsPage.gameObject, true);
                ShowMeters(MoodMeterConfig.ClientMoodAndRelationship);
                break;
            case 2:
                ShowCaseFile();
                break;
            case 3:
                ShowSchedule();
                break;
        }

        // One frame later, disables the layout group so reordering does not reflow the buttons,
        // restores the other buttons to their own index, then puts the separator and the chosen
        // button last so the chosen tab draws over it. With tabIndex 2 of four, buttons 0, 1 and 3
        // keep their places, then separator, then button 2.
        CoroutineUtils.OnNextFrameCoroutine(() => 
        {
            HorizontalLayoutGroup layout = tabControlDetailView.GetComponent<HorizontalLayoutGroup>();
            layout.enabled = false;
            for (int i = 0; i < tabControlDetailView.buttons.Length; i++)
            {
                if (i != tabIndex)
                {
                    tabControlDetailView.buttons[i].transform.SetSiblingIndex(i);
                }
            }
            tabControlDetailSeparator.transform.SetAsLastSibling();
            tabControlDetailView.buttons[tabIndex].transform.SetAsLastSibling();
        });
       

        // The separator takes the chosen tab's colour so it reads as part of that tab.
        tabControlDetailSeparator.color = tabControlDetailView.buttons[tabIndex].image.color;
    }

    /// <summary>
    /// The client's love bar is shown in every configuration; the other character's only with All.
    /// </summary>
    void ShowMeters(MoodMeterConfig config)
    {
        switch (config)
        {
            case MoodMeterConfig.All:
                moodRelationshipBar.ShowLoveBar(true); moodRelationshipBarOther.ShowLoveBar(true);
                break;
            case MoodMeterConfig.ClientMood:
                moodRelationshipBar.ShowLoveBar(true); moodRelationshipBarOther.ShowLoveBar(false);
                break;
            case MoodMeterConfig.ClientMoodAndRelationship:
                moodRelationshipBar.ShowLoveBar(true); moodRelationshipBarOther.ShowLoveBar(false);
                break;
        }
    }

    void HideOtherCharacterMeters()
    {
        moodRelationshipBarOther.ShowLoveBar(false);
    }

    /// <summary>
    /// Leaves comparison mode: partner and compare widgets off, content region, invite button and
    /// its background back on, compared schedules hidden.
    /// </summary>
    private void ShowContentRegion()
    {
        SceneToolbox.SetActive(characterPartnerVisuals.gameObject, false);
        SceneToolbox.SetActive(characterCompareRT.gameObject, false);
        SceneToolbox.SetActive(hidePartnerButton.gameObject, false);

        SceneToolbox.SetActive(rightSideCompareBackgroundRT.gameObject, false);
        SceneToolbox.SetActive(rightSideContentBackgroundRT.gameObject, true);
        SceneToolbox.SetActive(contentRegionRT.gameObject, true);
        ShowInviteButton(true);
        SceneToolbox.SetActive(showScheduleButton, false);
        SceneToolbox.SetActive(compareScheduleClient.gameObject, false);
        SceneToolbox.SetActive(compareScheduleFriend.gameObject, false);

        // Must run before the invite buttons below, since it sets the appointment flags they read.
        CheckEventsAndShowHelpButton();

        // Each invite button is disabled with its own label when an appointment exists, else
        // disabled when the inbox holds a blocking message, else enabled.
        if(characterHasOfficeAppointment)
        {
            inviteToOfficeButton.interactable = false;
            inviteToOfficeButton.image.sprite = buttonDisabledSprite;
            inviteToOfficeText.text = GameText.Hardcoded("Invited");
        }
        else if (GameWorld.GameState.privateMessageInbox.DoesInboxContainBlockingMessage())
        {
            inviteToOfficeButton.interactable = false;
            inviteToOfficeButton.image.sprite = buttonDisabledSprite;
            inviteToOfficeText.text = GameText.Hardcoded("Disabled");
        }
        else
        {
            inviteToOfficeButton.interactable = true;
            inviteToOfficeButton.image.sprite = buttonRegularSprite;
            inviteToOfficeText.text = GameText.Hardcoded("Invite");
        }

        if (characterHasSalonAppointment)
        {
            salonButton.interactable = false;
            salonButton.image.sprite = buttonDisabledSprite;
            inviteToSalonText.text = GameText.Hardcoded("Scheduled");
        }
        else if (GameWorld.GameState.privateMessageInbox.DoesInboxContainBlockingMessage())
        {
            salonButton.interactable = false;
            salonButton.image.sprite = buttonDisabledSprite;
            inviteToSalonText.text = GameText.Hardcoded("Disabled");
        }
        else
        {
            salonButton.interactable = true;
            salonButton.image.sprite = buttonRegularSprite;
            inviteToSalonText.text = GameText.Hardcoded("Salon");
        }

        // Re-shows the case file if it was active, else the schedule, else the timeline area.
        if (caseFile.gameObject.activeSelf)
        {
            ShowCaseFile();
        }
        else if (schedulePage.gameObject.activeSelf)
        {
            ShowSchedule();
        }
        else
        {
            ShowKittybook();
        }

        HideOtherCharacterMeters();
    }

    /// <summary>
    /// Activates the timeline's parent and hides the case file; the meter setup depends on whether
    /// the timeline itself is active.
    /// </summary>
    void ShowKittybook()
    {
        SceneToolbox.SetActive(socialTimeline.transform.parent.gameObject, true);
        SceneToolbox.SetActive(caseFile.gameObject, false);

        if (socialTimeline.gameObject.activeSelf)
        {
            ShowMeters(MoodMeterConfig.ClientMood);
        }
        else
        {
            ShowMeters(MoodMeterConfig.ClientMoodAndRelationship);
        }
    }

    /// <summary>
    /// Refreshes the case file for the current client.
    /// </summary>
    void ShowCaseFile()
    {
        caseFile.Populate(GameWorld.GameState.client, false, true);
        ShowMeters(MoodMeterConfig.ClientMood);
    }

    void ShowSchedule()
    {
        SceneToolbox.SetActive(schedulePage.gameObject, true);
        // Passing !keepCurrentSettings lets a character scroll keep the schedule's view instead of
        // resetting it.
        schedulePage.Populate(GameWorld.GameState.client, false, !keepCurrentSettings, 1);
        ShowMeters(MoodMeterConfig.ClientMood);
    }

    /// <summary>
    /// A request to show is overridden by the invite unlock; hiding always hides. Only the office
    /// invite button is affected.
    /// </summary>
    private void ShowInviteButton(bool show)
    {
        if (show)
        {
            show = GameWorld.GameState.player.progression.inviteUnlocked;
        }
        SceneToolbox.SetActive(inviteToOfficeButton.gameObject, show);
    }

    /// <summary>
    /// Maps the character's love score level to an expression on the CharacterAnimator of the same
    /// object; any other level leaves the expression unchanged.
    /// </summary>
    private void SetCharacterExpressionBasedOnMood(UICharacterVisuals visuals)
    {
        CharacterAnimator animator = visuals.GetComponent<CharacterAnimator>();

        CharacterLoveLevel loveLevel = visuals.character.Relationships.GetLoveScoreLevel();
        switch(loveLevel)
        {
            case CharacterLoveLevel.VeryGood:
                animator.ChangeExpression("ecstatic player");
                break;
            case CharacterLoveLevel.Good:
                animator.ChangeExpression("happy player");
                break;
            case CharacterLoveLevel.Normal:
                animator.ChangeExpression("default player");
                break;
            case CharacterLoveLevel.Bad:
                animator.ChangeExpression("sad player");
                break;
            case CharacterLoveLevel.VeryBad:
                animator.ChangeExpression("distraught player");
                break;
        }
    }

    /// <summary>
    /// Decides whether the help button shows and which icon it carries, and records whether the
    /// client has office or salon appointments.
    /// </summary>
    private void CheckEventsAndShowHelpButton()
    {
        Character client = GameWorld.GameState.client;
        Building characterBuilding = LocationHelper.GetLocationOfCharacter(client);
        // With no known location the button is hidden and no events are scanned, so the
        // appointment flags stay false.
        if(characterBuilding == null)
        {
            Debug.Log(client.GetDisplayName());
            SceneToolbox.SetActive(helpButton.gameObject, false);
            return;
        }

        // Any planned event for the client, at any date or place, counts as an appointment for the
        // invite buttons.
        for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
        {
            PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
            if(plannedEvent.clientCharacterID == client.GetCharacterID())
            {
                if (plannedEvent.eventType == PlannedEventType.OfficeAppointment || plannedEvent.eventType == PlannedEventType.Hypnotherapy)
                {
                    characterHasOfficeAppointment = true;
                }
                if (plannedEvent.eventType == PlannedEventType.Salon || plannedEvent.eventType == PlannedEventType.EventSalon)
                {
                    characterHasSalonAppointment = true;
                }
            }
        }

        // Clients out of town never get a help button.
        if (!ToolBox.StringCompare(characterBuilding.spreadsheetKey, LocationHelper.outOfTownLocationKey))
        {
            BetterList<Character> charactersAtLocation = LocationHelper.GetCharactersAtLocation(characterBuilding, true);

            bool showHelpButton = false;
            bool appointmentStartTimeForAppointment = false;

            // First look in the planned event list for planned events
            for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
            {
                // Only the client's events at the building's town key are considered.
                PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
                if (plannedEvent.clientCharacterID == client.GetCharacterID() &&
                    ToolBox.StringCompare(plannedEvent.locationKey, characterBuilding.townKey))
                {
                    // An event is due when date and hour match now and the current minute has
                    // reached its start. An event at 14:30 matches at 14:45 but not at 15:05, when
                    // the hour differs.
                    if (plannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date &&
                        plannedEvent.specificDate.Hour == GameWorld.GameTime.CurrentHour)
                    {
                        if (GameWorld.GameTime.CurrentDateTime.Minute >= plannedEvent.specificDate.Minute)
                        {
                            Character other = ToolBox.Find(charactersAtLocation, (c) =>
                            {
                                return c.GetCharacterID() == plannedEvent.otherCharacterID;
                            });

                            // A negative other ID needs no second character and keeps scanning;
                            // otherwise the other must be at the location and the client not
                            // already waiting for the player with them, and that character becomes
                            // GameState.otherCharacter and the scan stops.
                            if (plannedEvent.otherCharacterID < 0)
                            {
                                showHelpButton = true;
                                appointmentStartTimeForAppointment = true;
                            }
                            else if (other != null && !client.IsWaitingForPlayerActionWithCharacter(other))
                            {
                                showHelpButton = true;
                                appointmentStartTimeForAppointment = true;
                                GameWorld.GameState.otherCharacter = GameWorld.GameState.GetCharacterByID(plannedEvent.otherCharacterID);
                                break;
                            }
                        }
                    }
                }
            }

            // If there isn't a planned event at this location, check if there's a player
            // event there now instead
            if(!showHelpButton)
            {
                // Fallback: any player event for the client shows the button, with the panic icon.
                for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
                {
                    if(GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID == client.GetCharacterID())
                    {
                        showHelpButton = true;
                        break;
                    }
                }
            }

            SceneToolbox.SetActive(helpButton.gameObject, showHelpButton);

            SceneToolbox.SetActive(helpPanicIcon, !appointmentStartTimeForAppointment);
            SceneToolbox.SetActive(helpAppointmentIcon, appointmentStartTimeForAppointment);

            if(showHelpButton)
            {
                // Cancels and resets scale first so repeated calls don't stack tweens; the button
                // then pulses between scale 1 and 1.1, half a second each way.
                LeanTween.cancel(helpButton.gameObject);
                helpButton.transform.localScale = Vector3.one;
                LTDescr pulseTween = LeanTween.scale(helpButton.gameObject, new Vector3(1.1f, 1.1f, 1.0f), 0.5f);
                pulseTween.setEase(LeanTweenType.easeInExpo);
                pulseTween.setLoopPingPong();

                // The tutorial message is sent only if the player has not seen it.
                if(!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutorial18"))
                {
                    GameWorld.GameState.gameSimulation.SendTutorialMessage("#tutorial18");
                }
            }

        }
        else
        {
            SceneToolbox.SetActive(helpButton.gameObject, false);
        }
    }

    /// <summary>
    /// Steps to the previous character, clamped so the first stays first, and keeps the current
    /// tabs and views while rebuilding.
    /// </summary>
    public void ScrollCharacterUp()
    {
        BetterList<Character> allCharacters = GameWorld.GameState.GetFullListOfCharacters();
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex - 1, 0, allCharacters.size - 1);
        GameWorld.GameState.client = allCharacters[currentCharacterIndex];
        keepCurrentSettings = true;
        Populate();
    }

    /// <summary>
    /// Steps to the next character, clamped so the last stays last, keeping the current tabs and
    /// views.
    /// </summary>
    public void ScrollCharacterDown()
    {
        BetterList<Character> allCharacters = GameWorld.GameState.GetFullListOfCharacters();
        currentCharacterIndex = Mathf.Clamp(currentCharacterIndex + 1, 0, allCharacters.size - 1);
        GameWorld.GameState.client = allCharacters[currentCharacterIndex];
        keepCurrentSettings = true;
        Populate();
    }
}
