// The host's part for the "Kittyville" scene (the town): the scene data that its scene file would hold and that the
// filler can't guess (EngineHost.RegisterScene): the social timelines' post templates, held by the timelines as
// plain GameObjects, each with its post component; the map's location indicators' five people pips and their
// positions in a row; the live feed's templates, each an element of the feed that grows in and fades out; the
// building shop's up and down arrows of its three sort buttons; each building prefab's south-west view's art, and each
// view's size on the map and its collider's shape (the footprint that its taps hit) from its houses/places row (Kitty
// Towers' levels' too).
// Also the ground (fences, the shade outside the town, the obstacles), the gift shop's tabs and list, the eviction
// screen's walk clips, the location pop-up's resident buttons, the help screen's entries, Kitty Towers' lobby and a
// profile's tabs and case file.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class TownScene
{
    public static void Fill(GameObject root)
    {
        UILocationIndicator indicator = root.GetComponentInChildren<KittyvilleMapOverlay>(true).uiLocationIndicatorPrefab;
        indicator.pipImageArray = Enumerable.Range(1, 5).Select(pip => Child<Image>(indicator, "Pip " + pip)).ToArray();
        indicator.oddNumberPositions = new[] { 0f, -20f, 20f, -40f, 40f }.Select(x => new Vector2(x, 0f)).ToArray();
        indicator.evenNumberPositions = new[] { -10f, 10f, -30f, 30f, 50f }.Select(x => new Vector2(x, 0f)).ToArray();
        // A location's indicator counts the people there; its alarm, the major or minor event's icon (shown while the
        // building has an event for the help screen), is a button that opens its building's events.
        indicator.name = "Location Indicator";
        // Its minor event's picture is in the minor event's icon, shown with it.
        indicator.minorEventImage.transform.SetParent(indicator.minorEventIconRT, false);
        Wire(indicator.majorEventIconRT.gameObject, indicator.OpenBuildingEvents);
        Wire(indicator.minorEventIconRT.gameObject, indicator.OpenBuildingEvents);
        // Its alarm for a resident's event there.
        Program.Icons(new[] { "panic_button_icon_2" }, indicator.uiSpriteCollection);
        // A profile's timeline tab holds its own timeline (not the feed panel's).
        CharacterOverviewScreen profile = root.GetComponent<KittyvilleSceneRoot>().characterOverviewScreen;
        profile.socialTimeline = Under<UISocialTimeline>(profile, "socialTimeline");
        foreach (UISocialTimeline timeline in root.GetComponentsInChildren<UISocialTimeline>(true))
        {
            Timeline(timeline);
            // A resident's post opens the resident, its text the resident tagged in it; a comment opens its resident, and its
            // coin (in the holder that the comment shows while its reward is uncollected, with the amount) collects it.
            UISocialTimelineCharacterPost post = timeline.timelinePostPrefab.GetComponent<UISocialTimelineCharacterPost>();
            Wire(post.gameObject, post.PostButtonPressed);
            post.mainText.gameObject.AddComponent<Button>().onClick.AddListener(post.ContentTextPressed);
            UISocialTimelineComment comment = timeline.commentPrefab;
            Wire(comment.gameObject, comment.CommentButtonPressed);
            comment.coinButton.transform.SetParent(comment.coinHolder.transform, false);
            comment.coinText.transform.SetParent(comment.coinHolder.transform, false);
            Wire(comment.coinButton, comment.CoinButtonPressed);
        }
        foreach (KittyvilleBuildingPrefabPair pair in root.GetComponentInChildren<KittyvilleBuildArea>(true).buildingPrefabPairs)
        {
            pair.prefab.facingSW.buildingSprite = new Sprite { name = pair.key };
            Footprint(pair.prefab, pair.key);
        }
        foreach (BuildingShopScreen shop in root.GetComponentsInChildren<BuildingShopScreen>(true))
        {
            shop.sortAlphabeticalArrows = Arrows(shop.sortAlphabeticalButton);
            shop.sortCostArrows = Arrows(shop.sortCostButton);
            shop.sortSizeArrows = Arrows(shop.sortSizeButton);
            // Its houses' and places' pictures, and its sort buttons' backgrounds (green for the sort in use).
            Program.Icons(Program.Locations, shop.shopItemPrefab.spriteCollection);
            Program.Icons(new[] { "background", "background_green" }, shop.sortAlphabeticalButton, shop.sortCostButton, shop.sortSizeButton);
        }
        // The overlay's canvas draws with the town's UI camera (the social timeline's pop-out reads it to centre the map).
        KittyvilleSceneRoot town = root.GetComponent<KittyvilleSceneRoot>();
        Canvas canvas = town.uiKittyvilleOverlay.gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = town.uiCamera;
        // The town's other screens (the shop among them) draw on canvases of their own over the screen, their units the
        // screen's (the town's camera would make them 150 times as wide and move them with the map).
        foreach (Component screen in new Component[] { town.shopScreen, town.coupleComparisonScreen, town.buildHouseScreen, town.buildLocationScreen,
            town.moveInScreen, town.characterOverviewScreen, town.kittyHQScreen, town.helpCharacterScreen, town.demolishBuildingScreen,
            town.scheduleEventScreen, town.abandonedBuildingScreen, town.progressionScreen, town.evictCoupleScreen, town.avatarCreationFlow,
            town.questionBoxScreen })
        {
            screen.gameObject.AddComponent<Canvas>();
        }
        foreach (UIMoodRelationshipBar bar in root.GetComponentsInChildren<UIMoodRelationshipBar>(true))
        {
            OfficeScene.LoveMeter(bar);
        }
        // The location pop-up's entries: one character, or two sharing an activity.
        UILocationPopup popup = root.GetComponentInChildren<KittyvilleMapOverlay>(true).uiLocationPopup;
        SetField(popup, "characterEntryPrefab", EngineHost.CreatePrefab("Location Popup Character", typeof(RectTransform), typeof(UILocationPopupCharacter)));
        SetField(popup, "sharedActivityPrefab", EngineHost.CreatePrefab("Location Popup Shared Activity", typeof(RectTransform), typeof(UILocationPopupSharedActivity)));
        // Each resident's entry in them is a button that opens that resident (UILocationPopupCharacter.Pressed); its
        // alert's "!" is in the alert, which ShowResolveProblemAlert shows or hides and tints (minor yellow, major red), and
        // its backing is white at home, grey away.
        UILocationPopupSharedActivity shared = Field<GameObject>(popup, "sharedActivityPrefab").GetComponent<UILocationPopupSharedActivity>();
        foreach (UILocationPopupCharacter resident in new[] { Field<GameObject>(popup, "characterEntryPrefab").GetComponent<UILocationPopupCharacter>(), shared.characterPopup1, shared.characterPopup2 })
        {
            resident.gameObject.AddComponent<Button>().onClick.AddListener(resident.Pressed);
            resident.alertExclamationImage.transform.SetParent(resident.alertImage.transform, false);
            resident.minorAlertColor = Color.yellow;
            resident.majorAlertColor = Color.red;
            resident.majorAlertBackingColor = Color.red;
            resident.atLocationColor = Color.white;
            resident.awayFromLocationColor = Color.grey;
        }
        Program.MoodFaces(Field<GameObject>(popup, "characterEntryPrefab"), shared.gameObject);
        // Its buttons: move the couple or the place, upgrade, kick, info, demolish, and the empty house's applicants.
        Field<Button>(popup, "moveButton").onClick.AddListener(popup.MoveCoupleButtonPressed);
        Field<Button>(popup, "movePOIButton").onClick.AddListener(popup.MovePOIButtonPressed);
        Field<Button>(popup, "upgradeButton").onClick.AddListener(popup.UpgradeHouseButtonPressed);
        Field<Button>(popup, "kickButton").onClick.AddListener(popup.KickButtonPressed);
        Field<Button>(popup, "infoButton").onClick.AddListener(popup.InfoButtonPressed);
        popup.demolishButton.onClick.AddListener(popup.DemolishButtonPressed);
        popup.emptyLocationApplicantsButton.onClick.AddListener(popup.ViewApplicantsButtonPressed);
        // The salon's appointment button, and the page buttons through the residents at a place, with the page number, in the
        // footer (which the pop-up hides while the residents fit on one page).
        popup.appointmentButton.onClick.AddListener(popup.MakeAppointmentButtonPressed);
        popup.pageUpButton.onClick.AddListener(popup.PageUp);
        popup.pageDownButton.onClick.AddListener(popup.PageDown);
        foreach (Component part in new Component[] { popup.pageUpButton, popup.pageDownButton, popup.pageNumberText })
        {
            part.transform.SetParent(popup.footerRegion, false);
        }
        // Its bubble has a pop-up's size, which the camera's move on opening reads (the building and 0.4 of its height up): 3
        // by 2 units, 450 by 300 pixels at the town's native zoom (3.6, 150 pixels a unit).
        Field<RectTransform>(popup, "bubble").sizeDelta = new Vector2(3f, 2f);
        // Its close button; the road pop-up's demolish button (holding its cost, shown for a road that can go) and its close
        // button.
        Wire(Child<Image>(popup, "Close Popup").gameObject, popup.HideButtonPressed);
        UIRoadPopup road = root.GetComponentInChildren<KittyvilleMapOverlay>(true).uiRoadPopup;
        road.demolishCostText.transform.SetParent(road.demolishButton.transform, false);
        road.demolishButton.onClick.AddListener(road.DemolishButtonPressed);
        Wire(Child<Image>(road, "Close Popup").gameObject, road.HideButtonPressed);
        // The appointment screen's back button (its resident list's and its date picker's) leaves it.
        Wire(town.scheduleEventScreen.scheduleBackButtonGO, town.scheduleEventScreen.OnCancelPressed);
        // Its empty-location note (the text's parent, shown or hidden) holds the text and the applicants button.
        Image empty = Child<Image>(popup, "Empty Location");
        popup.emptyLocationText.transform.SetParent(empty.transform, false);
        popup.emptyLocationApplicantsButton.transform.SetParent(empty.transform, false);
        // The booking screen's client list is a directory of its own (not the feed panel's).
        SetField(town.scheduleEventScreen, "directory", Under<UIDirectory>(town.scheduleEventScreen, "directory"));
        // A directory entry's unread count sits in a badge (the count's parent), which the entry shows or hides; its messages
        // button opens the resident's messages, its invite button the resident's case file; the entry itself is a button that
        // picks its resident (the booking's client, elsewhere the resident's profile).
        foreach (UIDirectory list in root.GetComponentsInChildren<UIDirectory>(true))
        {
            foreach (UIDirectoryItem entry in new[] { list.itemPrefab, list.coupleItemPrefab?.directoryItem1, list.coupleItemPrefab?.directoryItem2 })
            {
                if (entry != null)
                {
                    entry.newMessagesCountText.transform.SetParent(Child<Image>(entry, "Badge").transform, false);
                    entry.privateMessageButton.onClick.AddListener(entry.PrivateMessageButtonPressed);
                    entry.inviteButton.onClick.AddListener(entry.InviteButtonPressed);
                    Wire(entry.gameObject, entry.DirectoryButtonPressed);
                    // Its timeline field, which the game never reads, holds no feed (the filler's ran one in each entry, whose
                    // filters threw in the couples' entries, below the depth that parts are filled to).
                    Object.DestroyImmediate(entry.socialTimeline.gameObject);
                    Program.Icons(Program.Moods, entry.moodIconImage);
                    Program.MoodFaces(entry.gameObject);
                }
            }
            if (list.coupleItemPrefab != null)
            {
                Program.Icons(Program.Relationships, list.coupleItemPrefab.relationshipImage);
            }
            // Its sort buttons: by name, place, mood, couple and unread messages (the sort in use again turns its order round).
            Wire(list.nameSortButton.gameObject, list.NameSortButtonPressed);
            Wire(list.locationSortButton.gameObject, list.LocationSortButtonPressed);
            Wire(list.moodSortButton.gameObject, list.MoodSortButtonPressed);
            Wire(list.couplesSortButton.gameObject, list.CouplesSortButtonPressed);
            Wire(list.messagesSortButton.gameObject, list.MessagesSortButtonPressed);
        }
        // The directory's first entry is the kitty's own, whose badge (the count's parent) and blocking alert it shows.
        UIDirectory directory = town.uiKittyvilleOverlay.socialTimeline.directory.directory;
        GameObject kittyEntry = new GameObject("Kitty Directory Item", typeof(RectTransform), typeof(Image), typeof(Button));
        kittyEntry.SetActive(false);
        kittyEntry.transform.SetParent(directory.transform, false);
        UIKittyDirectoryItem kittyItem = kittyEntry.AddComponent<UIKittyDirectoryItem>();
        kittyItem.nameText = Child<TMPro.TextMeshProUGUI>(kittyItem, "Name");
        kittyItem.newMessagesCountText = Child<TMPro.TextMeshProUGUI>(Child<Image>(kittyItem, "Badge"), "Count");
        kittyItem.blockingIndicatorRT = Child<Image>(kittyItem, "Blocking Alert").rectTransform;
        kittyEntry.GetComponent<Button>().onClick.AddListener(kittyItem.PMButtonPressed);
        kittyEntry.SetActive(true);
        // The feed panel's two tabs, each opening its page (or, open, closing the panel).
        UISocialTimelineOverlay panel = town.uiKittyvilleOverlay.socialTimeline;
        panel.kittybookTabButton.onClick.AddListener(panel.KittybookTabButtonPressed);
        panel.directoryTabButton.onClick.AddListener(panel.DirectoryTabButtonPressed);
        // Each tab's badge number sits in its count, which the panel hides when nothing is new.
        panel.newMessagesPip.transform.SetParent(panel.newMessageCount.transform, false);
        panel.newPostsPip.transform.SetParent(panel.newPostCount.transform, false);
        // Each count sits in its tab, shown once the feed or the box is unlocked.
        panel.newPostCount.transform.SetParent(panel.kittybookTabButton.transform, false);
        panel.newMessageCount.transform.SetParent(panel.directoryTabButton.transform, false);
        // Its new message pop-up (shown for a moment as a message comes in) opens the messages in the directory.
        Wire(panel.popUpGroup.gameObject, panel.ShowMessagesInDirectory);
        // The feed sits in a page of its own (the timeline's parent, which the panel shows for the feed tab and hides).
        GameObject feedPage = new GameObject("Kittybook Page", typeof(RectTransform));
        feedPage.transform.SetParent(panel.transform, false);
        panel.timeline.transform.SetParent(feedPage.transform, false);
        // The directory's back button (shown on a resident's messages) back to the list.
        panel.directory.backButton.onClick.AddListener(panel.directory.BackButtonPressed);
        foreach (UISchedulePage page in root.GetComponentsInChildren<UISchedulePage>(true))
        {
            SchedulePage(page);
        }
        // The town's picker (the booking screen's) has the screen's back (scheduleBackButtonGO) and no cancel of its own.
        foreach (UIScheduleDatePicker picker in root.GetComponentsInChildren<UIScheduleDatePicker>(true))
        {
            DatePicker(picker, false);
        }
        // The booking screen's job header (shown for a job interview) holds the job's three stars.
        Transform jobHeader = Field<GameObject>(town.scheduleEventScreen, "jobHeader").transform;
        town.scheduleEventScreen.jobStarImageArray = Enumerable.Range(1, 3).Select(star => Child<Image>(jobHeader, "Job Star " + star)).ToArray();
        // The job's name and VIP label lie in that header too, so they hide with it on other bookings.
        Field<Component>(town.scheduleEventScreen, "jobNameText").transform.SetParent(jobHeader, false);
        town.scheduleEventScreen.vipText.transform.SetParent(jobHeader, false);
        Program.Icons(Program.Stars, Field<SpriteCollection>(town.scheduleEventScreen, "commonUISpriteCollection"));
        // A car pulling away puffs smoke (a particle system).
        root.GetComponentInChildren<KittyvilleTraffic>(true).carPrefab.smokePFXPrefab.AddComponent<ParticleSystem>();
        // The eviction screen's two figures: each a character's rig with its animator and animation.
        EvictCoupleScreen evict = town.evictCoupleScreen;
        evict.clientVisuals = Figure(evict, "Client");
        evict.partnerVisuals = Figure(evict, "Partner");
        // Their walk-in and walk-out clips (half a second each; nothing is drawn).
        evict.characterAnimationCollection.animationList = new[] { "characterAnim_enter_location_worried_front", "characterAnim_exit_location_sad_front" }
            .Select(clip => new AnimationClip { name = clip, length = 0.5f }).ToArray();
        // The reputation change sits in its own bubble (the text's parent, shown, bounced and moved) in the faded group.
        evict.reputationChangeText.transform.SetParent(Child<Image>(evict.reputationCanvasGroup, "Reputation Change").transform, false);
        // A name badge shows the player's avatar (a figure drawn in the UI, with its animator and animation) and a colour
        // for each reputation level.
        foreach (NameBadge badge in root.GetComponentsInChildren<NameBadge>(true).Append(town.kittyHQScreen.lobbyController.nameBadgePrefab))
        {
            badge.characterVisualsPrefab = EngineHost.CreatePrefab("Name Badge Avatar", typeof(RectTransform), typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation)).GetComponent<UICharacterVisuals>();
            WeeklyScenes.Badge(badge);
        }
        Lobby(town.kittyHQScreen);
        Profile(town.characterOverviewScreen);
        Shop(town);
        // The eviction screen's buttons (shown once the couple has walked in): evict, with its cost, and cancel.
        EvictCoupleScreen eviction = town.evictCoupleScreen;
        Button evictButton = Child<Image>(eviction.buttonsParentRT, "Evict Button").gameObject.AddComponent<Button>();
        evictButton.onClick.AddListener(eviction.EvictButtonClicked);
        eviction.kickCostText.transform.SetParent(evictButton.transform, false);
        Child<Image>(eviction.buttonsParentRT, "Cancel Evict Button").gameObject.AddComponent<Button>().onClick.AddListener(eviction.CancelButtonClicked);
        // The build area's settings panel, shown by a chosen tile: its rotate (the next facing) and next-road (the next ghost
        // road) buttons, and the confirm and cancel buttons that the house, place and abandoned building screens share.
        KittyvilleBuildArea area = town.kittyvilleBuilder.buildArea;
        area.buildSettingsRotateButton.transform.SetParent(area.buildSettingsRT, false);
        area.buildSettingsNextRoadButton.transform.SetParent(area.buildSettingsRT, false);
        area.buildSettingsRotateButton.onClick.AddListener(area.RotateCurrentBuilding);
        area.buildSettingsNextRoadButton.onClick.AddListener(area.ScrollToNextRoad);
        Button confirm = Child<Image>(area.buildSettingsRT, "Confirm Build").gameObject.AddComponent<Button>();
        Button cancel = Child<Image>(area.buildSettingsRT, "Cancel Build").gameObject.AddComponent<Button>();
        foreach (Button old in new[] { town.buildHouseScreen.confirmHouseButton, town.buildHouseScreen.cancelHouseButton, town.buildLocationScreen.confirmHouseButton,
            town.buildLocationScreen.cancelHouseButton, town.abandonedBuildingScreen.confirmBuildButton, town.abandonedBuildingScreen.cancelBuildButton })
        {
            Object.DestroyImmediate(old.gameObject);
        }
        town.buildHouseScreen.confirmHouseButton = town.buildLocationScreen.confirmHouseButton = town.abandonedBuildingScreen.confirmBuildButton = confirm;
        town.buildHouseScreen.cancelHouseButton = town.buildLocationScreen.cancelHouseButton = town.abandonedBuildingScreen.cancelBuildButton = cancel;
        // The abandoned building screen's choices (demolish, the landmark place, a house), each holding its cost, and its
        // cancel, in its content (hidden while the new building is placed on the old one's tiles).
        AbandonedBuildingScreen abandoned = town.abandonedBuildingScreen;
        foreach ((UIChoiceButton choice, TMPro.TextMeshProUGUI cost) in new[] { (abandoned.demolishButton, abandoned.demolishCostText),
            (abandoned.convertToPOIButton, abandoned.poiCostText), (abandoned.convertToHouseButton, abandoned.houseCostText) })
        {
            choice.transform.SetParent(abandoned.content.transform, false);
            cost.transform.SetParent(choice.transform, false);
        }
        Wire(abandoned.demolishButton.gameObject, abandoned.DemolishButtonPressed);
        Wire(abandoned.convertToPOIButton.gameObject, abandoned.ConvertToPOIButtonPressed);
        Wire(abandoned.convertToHouseButton.gameObject, abandoned.ConvertToHouseButtonPressed);
        Wire(Child<Image>(abandoned.content.transform, "Cancel Abandoned Button").gameObject, abandoned.CancelButtonClicked);
        // The demolish screen's cost and refund, each in its panel (shown or hidden), and its confirm and cancel.
        town.demolishBuildingScreen.demolishCostText.transform.SetParent(town.demolishBuildingScreen.demolishCostParentGO.transform, false);
        town.demolishBuildingScreen.coinRefundText.transform.SetParent(town.demolishBuildingScreen.coinRefundParentGO.transform, false);
        Wire(Child<Image>(town.demolishBuildingScreen, "Confirm Demolish").gameObject, town.demolishBuildingScreen.ConfirmButtonClicked);
        Wire(Child<Image>(town.demolishBuildingScreen, "Cancel Demolish").gameObject, town.demolishBuildingScreen.CancelButtonClicked);
        // Its lists' rows (the bookings', the workers', the friends' plans): each a template, hidden, in its list (the list
        // shown or hidden), whose copies go beside it; a worker's row has only its first picture.
        DemolishBuildingScreen demolish = town.demolishBuildingScreen;
        demolish.plannedEventPrefab = Under<UIPlannedEvent>(demolish.eventsParent.transform, "Planned Event").gameObject;
        demolish.workersPrefab = Under<UIPlannedEvent>(demolish.workParent.transform, "Worker").gameObject;
        demolish.workersPrefab.GetComponent<UIPlannedEvent>().characterPic2.gameObject.SetActive(false);
        demolish.friendsPrefab = Under<UIPlannedEvent>(demolish.friendsParent.transform, "Friends Plan").gameObject;
        // The question box's confirm and cancel (a house's upgrade: "Upgrade", "Cancel").
        Wire(Child<Image>(town.questionBoxScreen, "Confirm Question").gameObject, town.questionBoxScreen.ConfirmButtonClicked);
        Wire(Child<Image>(town.questionBoxScreen, "Cancel Question").gameObject, town.questionBoxScreen.CancelButtonClicked);
        // The house and place screens' own cancel (shown while no tile is chosen, and between road rounds) leaves build mode.
        town.buildHouseScreen.cancelBuildingButton.onClick.AddListener(town.buildHouseScreen.CancelButtonPressed);
        town.buildLocationScreen.cancelBuildingButton.onClick.AddListener(town.buildLocationScreen.CancelBuilding);
        // The utilities shop is a page of the shop screen, shown when the shop opens it.
        town.utilityShopScreen.transform.SetParent(town.shopScreen.transform, false);
        town.utilityShopScreen.gameObject.SetActive(false);
        // The tutorials highlight the clock's shop and fast-forward buttons and the feed panel's two tabs (the feed and the
        // box); the tutorial's overlay (shown by a tutorial) passes a tap on its button to the button it highlights.
        KittyvilleSceneTutorials tutorials = town.GetComponent<KittyvilleSceneTutorials>();
        UIGameClock clock = town.uiKittyvilleOverlay.gameClock;
        Object.DestroyImmediate(tutorials.shopButton.gameObject);
        Object.DestroyImmediate(tutorials.fastForwardButton.gameObject);
        Object.DestroyImmediate(tutorials.kittyFeedButton.gameObject);
        Object.DestroyImmediate(tutorials.kittyBoxButton.gameObject);
        tutorials.shopButton = clock.shopButton;
        tutorials.fastForwardButton = clock.fastForwardButton.GetComponent<Button>();
        Object.DestroyImmediate(tutorials.buildingShopButton.gameObject);
        tutorials.buildingShopButton = town.shopScreen.buildLocationButton;
        tutorials.kittyFeedButton = panel.kittybookTabButton;
        tutorials.kittyBoxButton = panel.directoryTabButton;
        clock.shopButton.onClick.AddListener(clock.KittyShopButtonPressed);
        Program.Icons(new[] { "fast_forward_icon", "play_icon" }, clock.advanceTimeIconImage);
        // The couple comparison's move-in button moves the chosen couple in (or opens the estate agency to build a house),
        // its back button (shown once a couple lives in town) goes back, its up and down buttons (in its scroll object, shown
        // while more than one couple waits, each where a waiting couple is before or after) step through the waiting couples;
        // the move-in screen's cancel button, shown while a house is picked, goes back.
        town.coupleComparisonScreen.moveInButton.onClick.AddListener(town.coupleComparisonScreen.MoveInButtonPressed);
        town.coupleComparisonScreen.backButton.AddComponent<Button>().onClick.AddListener(town.coupleComparisonScreen.BackButtonClicked);
        Transform scroll = Field<GameObject>(town.coupleComparisonScreen, "scrollCoupleObject").transform;
        Field<GameObject>(town.coupleComparisonScreen, "scrollCoupleUpButton").transform.SetParent(scroll, false);
        Field<GameObject>(town.coupleComparisonScreen, "scrollCoupleDownButton").transform.SetParent(scroll, false);
        Wire(Field<GameObject>(town.coupleComparisonScreen, "scrollCoupleUpButton"), town.coupleComparisonScreen.ScrollCoupleUp);
        Wire(Field<GameObject>(town.coupleComparisonScreen, "scrollCoupleDownButton"), town.coupleComparisonScreen.ScrollCoupleDown);
        town.moveInScreen.cancelMoveInButton.onClick.AddListener(town.moveInScreen.CancelMoveInPressed);
        // The clock's main button (Kitty Towers, or the alert that blocks the clock) and its play button; the time skip's
        // overlay, hidden until a skip shows it, is a button that hurries it on or, at its end, goes on.
        clock.eventButton.onClick.AddListener(clock.MainButtonPressed);
        clock.playButton.GetComponent<Button>().onClick.AddListener(clock.PlayButtonPressed);
        clock.timeSkipOverlay.mainButton.onClick.AddListener(clock.timeSkipOverlay.MainButtonPressed);
        clock.timeSkipOverlay.gameObject.SetActive(false);
        tutorials.fastForwardButton.onClick.AddListener(clock.FastforwardButtonPressed);
        // The main button's pictures (an event's, a result's) are in it, the fast forward's (unlocked, blocked) in
        // that, the play button's icon in the play button; the full-screen fast forward stop button, which the game never shows, is hidden.
        clock.mainButtonAppointmentImage.transform.SetParent(clock.eventButton.transform, false);
        clock.mainButtonKittyboxImage.transform.SetParent(clock.eventButton.transform, false);
        clock.fastForwardButtonImage.transform.SetParent(clock.fastForwardButton.transform, false);
        clock.fastForwardButtonBlockedImage.transform.SetParent(clock.fastForwardButton.transform, false);
        clock.playButtonIconImage.transform.SetParent(clock.playButton.transform, false);
        clock.fullscreenFastForwardStopButton.gameObject.SetActive(false);
        tutorials.tutorialController.tutorialButton.onClick.AddListener(tutorials.tutorialController.TutorialButtonPressed);
        // While a tutorial shows, its overlay is an image the screen's size over the town's screens that takes every tap but its button's.
        Program.ScreenCover(tutorials.tutorialController.gameObject);
        // The buttons that its invite tutorials highlight are kitty's directory entry and the two invite buttons (the private
        // messages' and the profile's, each holding its label), each inviting the client to the office; the messages' results
        // button (shown in place of the invite while a resident's unanswered level change holds the clock) shows its result.
        UIPrivateMessages messages = root.GetComponentInChildren<UIPrivateMessages>(true);
        CharacterOverviewScreen overview = town.characterOverviewScreen;
        Object.DestroyImmediate(tutorials.kittyPMButton.gameObject);
        Object.DestroyImmediate(tutorials.privateMessageInviteButton.gameObject);
        Object.DestroyImmediate(tutorials.overviewInviteButton.gameObject);
        tutorials.kittyPMButton = kittyEntry.GetComponent<Button>();
        tutorials.privateMessageInviteButton = messages.inviteToOfficeButton;
        tutorials.overviewInviteButton = overview.inviteToOfficeButton;
        messages.inviteToOfficeButton.onClick.AddListener(messages.BringClientIntoOffice);
        messages.inviteToOfficeButtonText.transform.SetParent(messages.inviteToOfficeButton.transform, false);
        messages.resultsButton.onClick.AddListener(messages.ResultsButtonPressed);
        // The resident's picture at the top of the messages opens the resident's profile.
        Wire(messages.profilePic.gameObject, messages.ShowCharacterOverviewScreen);
        // The result it shows sits on the overlay (the feed panel is hidden while it shows), hidden until shown: the couple,
        // each figure a character's rig, their love meters, the player's badge and its continue button.
        RelationshipUpdateScreen update = messages.relationshipUpdateScreen;
        update.transform.SetParent(town.uiKittyvilleOverlay.transform, false);
        LocationScenes.Rig(update.clientVisuals);
        LocationScenes.Rig(update.candidateVisuals);
        OfficeScene.LoveMeter(update.clientRelationshipBar);
        OfficeScene.LoveMeter(update.candidateRelationshipBar);
        WeeklyScenes.Badge(update.nameBadgeAnim.nameBadge);
        update.continueButton.onClick.AddListener(update.ContinueButtonPressed);
        update.gameObject.SetActive(false);
        overview.inviteToOfficeButton.onClick.AddListener(overview.InviteToOfficeButtonPressed);
        overview.salonButton.onClick.AddListener(overview.InviteToSalonButtonPressed);
        overview.inviteToOfficeText.transform.SetParent(overview.inviteToOfficeButton.transform, false);
        overview.inviteToSalonText.transform.SetParent(overview.salonButton.transform, false);
        // The progression screen's fullscreen button (shown while kitty's intro message waits for a tap) reads on: an image the
        // screen's size that takes a tap anywhere.
        ProgressionScreen progression = root.GetComponentInChildren<ProgressionScreen>(true);
        progression.fullscreenButton.onClick.AddListener(progression.FullscreenButtonPressed);
        Program.Stretch(progression.fullscreenButton.transform);
        // Its weekly missions panel holds the week's list of three missions.
        progression.weeklyMissionsList.transform.SetParent(progression.weeklyMissionsParentRT, false);
        progression.weeklyMissionsList.items = Program.Items<UIWeeklyMissionsItem>(progression.weeklyMissionsList, "Mission", 3, null);
        tutorials.tutorialController.gameObject.SetActive(false);
        Ground(town);
        Bonuses(town);
        foreach (UIGiftShop shop in root.GetComponentsInChildren<UIGiftShop>(true))
        {
            GiftShop(shop);
        }
        // A residents permit (the player info's, the house shop's, the level-up's): a stamp for each couple the permit's levels
        // allow (one to eight, progression's maxCouples), each with its lock.
        foreach (UIResidentsPermit permit in root.GetComponentsInChildren<UIResidentsPermit>(true))
        {
            permit.stampImageArray = Program.Items<Image>(permit, "Stamp", 8, stamp => { stamp.sprite = new Sprite { name = "stamp" }; Child<Image>(stamp, "Lock").sprite = new Sprite { name = "lock" }; });
            permit.lockImageArray = permit.stampImageArray.Select(stamp => stamp.transform.GetChild(0).GetComponent<Image>()).ToArray();
        }
        // The help screen's list: four entries, each a button (its backing pink or grey) that takes its event to its
        // location, and a compare button.
        town.helpCharacterScreen.entryArray = Program.Items<HelpCharacterScreenItem>(town.helpCharacterScreen, "Help Entry", 4, entry =>
        {
            Object.DestroyImmediate(entry.button.gameObject);
            UIImage backing = EngineHost.CreateSceneObject<UIImage>("Help Entry Button");
            backing.transform.SetParent(entry.transform, false);
            entry.button = backing.gameObject.AddComponent<Button>();
            entry.button.onClick.AddListener(entry.EventButtonClicked);
            entry.compareButton.onClick.AddListener(entry.ShowComparisonButtonClicked);
            Program.Icons(new[] { "appointment_icon" }, entry.eventIconImage);
            Program.Icons(new[] { "button_pink", "button_grey" }, backing);
        });
        for (int i = 0; i < town.helpCharacterScreen.entryArray.Length; i++)
        {
            town.helpCharacterScreen.entryArray[i].button.name = "Help Entry " + (i + 1);
        }
        // The help screen's cancel button back to the town.
        town.helpCharacterScreen.cancelButton.gameObject.AddComponent<Button>().onClick.AddListener(town.helpCharacterScreen.CancelButtonClicked);
        UILiveFeed feed = root.GetComponentInChildren<UILiveFeed>(true);
        SetField(feed, "timelinePostPrefab", FeedItem<UISocialTimelineCharacterPost>("Live Feed Post"));
        SetField(feed, "timelineEventPrefab", FeedItem<UISocialTimelineEvent>("Live Feed Event"));
        Program.Icons(EventIcons, Field<UISocialTimelineEvent>(feed, "timelineEventPrefab").iconImage);
        SetField(feed, "timelineJobAdvertPrefab", JobAdvert(FeedItem<UISocialTimelineJobAdvert>("Live Feed Job Advert")));
        SetField(feed, "clockMessagePrefab", FeedItem<UIClockMessage>("Live Feed Clock Message").gameObject);
        // Its comment's timeline is the feed panel's (the filler had run one in the comment, whose buttons and filter showed
        // in each comment of the live feed).
        UISocialTimelineComment liveComment = Field<UISocialTimelineComment>(feed, "timelineCommentPrefab");
        Object.DestroyImmediate(liveComment.socialTimeline.gameObject);
        liveComment.socialTimeline = panel.timeline;
        Program.MoodFaces(liveComment.gameObject);
        // The feed's panel is 600 high, its clock messages take the top 80 of it and a post 120.
        feed.GetComponent<RectTransform>().sizeDelta = new Vector2(320f, 600f);
        Field<Transform>(feed, "clockMessageRegion").GetComponent<RectTransform>().sizeDelta = new Vector2(320f, 80f);
        // The time skip's overlay hides the whole town: its button is an image the screen's size, drawn over the town's
        // other UI.
        Program.Stretch(clock.timeSkipOverlay.mainButton.transform);
        clock.timeSkipOverlay.transform.SetParent(town.uiKittyvilleOverlay.transform, false);
        // The residents' moods on the town's profile pictures and activities; the profile's case file's pictures.
        Program.MoodFaces(root);
        OfficeScene.CaseFilePictures(root);
        // The level-up's unlocks show their pictures (the progression table's, a place's), kitty's figures her art; the
        // applicants show their gender and job stars.
        Program.Icons(Program.Column("progression", 10), town.progressionScreen.unlockScreen.uiSpriteCollection);
        Program.Icons(Program.Locations, town.progressionScreen.unlockScreen.buildingSpriteCollection);
        // An unlock's type, name and picture are in its panel, which the places' page hides.
        ProgressionUnlockScreen unlock = town.progressionScreen.unlockScreen;
        foreach (Component part in new Component[] { unlock.generalUnlockTypeText, unlock.generalUnlockItemText, unlock.generalUnlockImage })
        {
            part.transform.SetParent(unlock.generalUnlockRT, false);
        }
        foreach (FullKitty kitty in town.progressionScreen.GetComponentsInChildren<FullKitty>(true))
        {
            WeeklyScenes.KittyArt(kitty);
        }
        Program.Icons(new[] { "male", "female" }.Concat(Program.Stars), town.uiSpriteCollection);
    }

    // A gift shop (the town's, the office's gift picker): its tab strip, a tab for each gift rarity (coin gifts, then one to
    // three stars); its list; its details' buy, sell (one, ten) and back buttons.
    public static void GiftShop(UIGiftShop shop)
    {
        shop.tabControl.gameObject.AddComponent<HorizontalLayoutGroup>();
        shop.tabControl.buttons = Enumerable.Range(0, 4).Select(rarity => Child<Image>(shop.tabControl, "Tab " + rarity).gameObject.AddComponent<Button>()).ToArray();
        GiftShopList(shop.itemsPage);
        // The list page's strip, sort buttons and rarity pips are in its main layout, which the details page hides.
        foreach (Component part in new Component[] { shop.tabControl, shop.alphabetSortButton, shop.raritySortButton, shop.amountSortButton, shop.locationSortButton, shop.rarity1Pip, shop.rarity2Pip, shop.rarity3Pip })
        {
            part.transform.SetParent(shop.mainLayoutRT, false);
        }
        shop.detailsPage.buyButton.onClick.AddListener(shop.detailsPage.BuyButtonPressed);
        shop.detailsPage.sellOneButton.onClick.AddListener(shop.detailsPage.SellOneButtonPressed);
        shop.detailsPage.sellTenButton.onClick.AddListener(shop.detailsPage.SellTenButtonPressed);
        GiftBackButton(shop.detailsPage);
        // The details' bottom parts, of which Populate shows one: a coin gift's cost; an owned gift's count where it is given;
        // else the count owned and the sell buttons, each with its amount. The buy button stands on the page, as the code
        // shows it with the cost and with the count given.
        UIGiftShopDetailsPage details = shop.detailsPage;
        details.buyParentRT = Child<RectTransform>(details, "Buy Part");
        details.chooseParentRT = Child<RectTransform>(details, "Choose Part");
        details.ownedAndSellParentRT = Child<RectTransform>(details, "Owned And Sell Part");
        details.costText.transform.SetParent(details.buyParentRT, false);
        details.ownedText.transform.SetParent(details.chooseParentRT, false);
        foreach (Component part in new Component[] { details.amountOwnedText, details.sellOneButton, details.sellTenButton })
        {
            part.transform.SetParent(details.ownedAndSellParentRT, false);
        }
        details.sellOneAmountText.transform.SetParent(details.sellOneButton.transform, false);
        details.sellTenAmountText.transform.SetParent(details.sellTenButton.transform, false);
        // The sponsor place's name and picture show only for a gift won at a place.
        details.itemsToShowAtHeightWithLocation = new[] { details.locationText.gameObject, details.locationImage.gameObject };
    }

    // A gift shop's list scrolls a content column that holds the spacers above and below the rows; a row shows up to
    // three stars beside the place where its gift is found (both only for a star gift) and is a button that opens its
    // gift's details.
    static void GiftShopList(UIGiftShopItemsPage page)
    {
        FixedItemSizePooledScrollRect list = page.scrollRect;
        list.content = Child<VerticalLayoutGroup>(list, "Content").GetComponent<RectTransform>();
        list.topLayout.transform.SetParent(list.content, false);
        list.bottomLayout.transform.SetParent(list.content, false);
        UIGiftShopItem row = EngineHost.CreatePrefab("Gift Shop Item", typeof(RectTransform), typeof(UIGiftShopItem)).GetComponent<UIGiftShopItem>();
        page.itemPrefab = row;
        row.gameObject.AddComponent<Button>().onClick.AddListener(row.Pressed);
        row.infoStarImageArray = Enumerable.Range(1, 3).Select(star => Child<Image>(row.infoParentRT, "Star " + star)).ToArray();
        row.infoBuildingImage.transform.SetParent(row.infoParentRT, false);
        // The count of a gift owned sits in its badge, which the row shows or hides; a coin gift's price in its coins part.
        row.ownedText.transform.SetParent(Child<Image>(row, "Owned Badge").transform, false);
        row.costText.transform.SetParent(row.coinsParentRT, false);
        GiftPicture(row.imagePivot);
        Program.Icons(Program.Locations, row.infoBuildingImage);
        // The shop's sort buttons order the rows by name, by number owned and by place (the sort in use again turns its order
        // round); its rarity sort is never shown.
        Wire(page.giftShop.alphabetSortButton.gameObject, page.SortNameButtonPressed);
        Wire(page.giftShop.amountSortButton.gameObject, page.SortAmountButtonPressed);
        Wire(page.giftShop.locationSortButton.gameObject, page.SortLocationButtonPressed);
    }

    // A job advert (the recruitment centre's, in the feeds) shows its job's three stars and has its apply button.
    public static UISocialTimelineJobAdvert JobAdvert(UISocialTimelineJobAdvert advert)
    {
        advert.jobStarImageArray = Enumerable.Range(1, 3).Select(star => Child<Image>(advert, "Job Star " + star)).ToArray();
        advert.applyForJobButton.onClick.AddListener(advert.JobButtonClicked);
        // The apply button's label lies in it, so it hides with the button once applications close.
        advert.applyForJobButtonText.transform.SetParent(advert.applyForJobButton.transform, false);
        // Its timeline is the feed it sits in, which Populate sets; the advert holds no feed of its own.
        Object.DestroyImmediate(advert.socialTimeline.gameObject);
        Program.Icons(Program.Locations, advert.locationImage);
        Program.Icons(Program.Stars, advert.commonUISpriteCollection);
        return advert;
    }

    // A friends list's row template: a prefab holding the row's parts, whose selection button chooses the row's character.
    public static GameObject FriendRow(bool profile = false)
    {
        UIFriendsListItem row = EngineHost.CreatePrefab("Friend Item", typeof(RectTransform), typeof(UIFriendsListItem)).GetComponent<UIFriendsListItem>();
        FriendRowButtons(row, row.ViewDelegatePressed, profile);
        Program.MoodFaces(row.gameObject);
        return row.gameObject;
    }

    // A friend row's buttons: its selection; its filter, which narrows a profile's timeline to that friend (its background
    // green and its label "Filtered" while it does), so only a profile's rows have one; its compare, which shows the friend
    // beside the client (in a profile by the profile itself, in a picker by the picker).
    static void FriendRowButtons(UIFriendsListItem row, UnityEngine.Events.UnityAction select, bool profile)
    {
        row.selectionButton.onClick.AddListener(select);
        if (profile)
        {
            row.filterButton.onClick.AddListener(row.CombineButtonPressed);
            row.filterButtonText.text = "Filter";
            Program.Icons(new[] { "background", "background_green" }, row.uiSpriteCollection);
        }
        else
        {
            Program.NoFilter(row);
        }
        Wire(Child<Image>(row, "Compare Button").gameObject, profile ? row.CompareButtonPressed : row.CompareDelegatePressed);
        Program.PartnerLines(row);
    }

    // A contacts page's partner row stands in the partner's part and its empty-list line in the list's (each shown on its
    // own tabs); its friend row lists the plans with that friend and their totals: prefabs holding those rows' parts.
    public static void FriendPlans(UIContactsPage contacts, bool profile = false)
    {
        contacts.partnerItem.transform.SetParent(contacts.partnerRT, false);
        // The partner row's buttons are a friend row's; its selection opens the partner (a profile's, in the profile itself).
        FriendRowButtons(contacts.partnerItem, profile ? contacts.partnerItem.ViewButtonPressed : contacts.partnerItem.ViewDelegatePressed, profile);
        contacts.emptyListText.transform.SetParent(contacts.friendsList.transform, false);
        // The list is the page's content, which the page hides while a plan's cancel question asks.
        contacts.friendsList.transform.SetParent(contacts.content.transform, false);
        // The friends, enemies and acquaintances counts each sit in a badge on their tab, which the page hides while it is none.
        TMPro.TextMeshProUGUI[] counts = { contacts.friendsCountText, contacts.enemiesCountText, contacts.acquaintancesCountText };
        for (int i = 0; i < counts.Length; i++)
        {
            counts[i].transform.SetParent(Child<Image>(contacts.tabControl.buttons[i + 1], "Count Badge").transform, false);
        }
        contacts.plannedActivityInfoPrefab = EngineHost.CreatePrefab("Planned Activity", typeof(RectTransform), typeof(UIFriendsListPlannedActivityItem));
        contacts.plannedActivityTotalsPrefab = EngineHost.CreatePrefab("Planned Activity Totals", typeof(RectTransform), typeof(UIFriendsListActivityTotals));
        // A plan's cancel button (shown on the client's own plans) asks "Cancel this shared activity?", whose yes and no are
        // buttons on their labels.
        UIFriendsListPlannedActivityItem plan = contacts.plannedActivityInfoPrefab.GetComponent<UIFriendsListPlannedActivityItem>();
        Wire(plan.cancelButton, plan.OnCancelButtonPressed);
        Field<TMPro.TextMeshProUGUI>(contacts.confirmChoiceScreen, "confirmText").gameObject.AddComponent<Button>().onClick.AddListener(contacts.confirmChoiceScreen.OnConfirmButtonPressed);
        Field<TMPro.TextMeshProUGUI>(contacts.confirmChoiceScreen, "cancelText").gameObject.AddComponent<Button>().onClick.AddListener(contacts.confirmChoiceScreen.OnCancelButtonPressed);
        UIFriendsListStrikeUI strikes = contacts.plannedActivityTotalsPrefab.GetComponent<UIFriendsListActivityTotals>().strikes;
        strikes.strikes = Enumerable.Range(1, 3).Select(i => Under<Image>(strikes, "Strike " + i)).ToArray();
    }

    // Kitty Towers' lobby (the town's, the office's): three client slots in its UI (hidden with it while the player info, the
    // avatar info, the friends leaderboard or the black book shows), each a button that chooses its client, with the
    // spot its speech bubble takes; its one speech bubble, which its conversation speaks through; the character that
    // stands in a slot (a character's rig, its animator and animation); the new-village button in its own panel, shown
    // or hidden, which opens kitty's question, and her pop-up's buttons that start a new town or keep this one; the
    // avatar info's five traits and a colour for each reputation level.
    public static void Lobby(LobbyController lobby)
    {
        lobby.conversationTools.speechBubbles = new[] { lobby.speechBubble };
        for (int i = 0; i < lobby.clientGameObjects.Length; i++)
        {
            int client = i;
            Button slot = Child<Button>(lobby.lobbyUI.transform, "Client " + (i + 1));
            slot.gameObject.AddComponent<Image>();
            slot.onClick.AddListener(() => lobby.ClientChosen(client));
            new GameObject("Speech Bubble Position").transform.SetParent(slot.transform, false);
            lobby.clientGameObjects[i] = slot.gameObject;
        }
        // The office button, shown once a client is chosen, takes that client to the office.
        lobby.toHotseatButton.AddComponent<Image>();
        lobby.toHotseatButton.AddComponent<Button>().onClick.AddListener(lobby.TakeClientToOffice);
        lobby.characterPrefab = EngineHost.CreatePrefab("Lobby Character", typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        LocationScenes.Rig(lobby.characterPrefab.GetComponent<CharacterVisuals>());
        lobby.newVillageButton.transform.SetParent(Child<RectTransform>(lobby, "New Village").transform, false);
        lobby.newVillageButton.onClick.AddListener(lobby.NewVillageKittyMessage);
        Wire(Child<Image>(lobby.newVillagePopupRT, "Start New Village").gameObject, lobby.StartNewVillage);
        Wire(Child<Image>(lobby.newVillagePopupRT, "Cancel New Village").gameObject, lobby.CancelNewVillage);
        // Its own buttons, name badge, chosen client's speech bubble and office button sit in its UI, which it hides while the
        // player info, the avatar info or the friends leaderboard shows (the black book hides it too); its deselect button
        // lets the chosen client go.
        lobby.deselectClientButton.onClick.AddListener(() => lobby.ClientChosen(-1));
        foreach (Component part in new Component[] { lobby.backButton.transform, lobby.playerInfoButton.transform, lobby.blackBookButton, lobby.friendsLeaderboardButton, lobby.newVillageButton.transform.parent, lobby.nameBadgeParent, lobby.deselectClientButton, lobby.speechBubble, lobby.toHotseatButton.transform })
        {
            part.transform.SetParent(lobby.lobbyUI.transform, false);
        }
        UIAvatarInfo avatar = lobby.avatarInfo;
        avatar.personality = Enumerable.Range(1, 5).Select(i => Under<UIImage>(avatar, "Trait " + i)).ToArray();
        Program.Icons(Program.Traits, avatar.personality);
        avatar.personalityLabels = Enumerable.Range(1, 5).Select(i => Child<TMPro.TextMeshProUGUI>(avatar, "Trait Label " + i)).ToArray();
        avatar.levelColour = lobby.nameBadgePrefab.levelColour;
        // Its gender and likes pictures show a man, a woman or both.
        Program.Icons(new[] { "male", "female", "both_gender" }, avatar.genderSprite, avatar.sexualitySprite);
        Program.Icons(Program.Horoscopes, avatar.horoscopeSprite);
        Program.Icons(Program.Ticks, avatar.horoscopeTick, avatar.vegetarianTick);
        // The lobby's back button and player info button; the player info's avatar and close buttons; the avatar info's
        // edit and delete buttons on its bio, each confirm panel's confirm and cancel buttons, and its close button.
        PlayerInfoScreen info = lobby.playerInfoScreen;
        Wire(lobby.backButton, lobby.BackToMap);
        Wire(lobby.playerInfoButton, lobby.ShowStats);
        Wire(Child<Image>(info, "Avatar Button").gameObject, lobby.OpenAvatarInfo);
        Wire(Child<Image>(info, "Close Button").gameObject, lobby.CloseStats);
        Wire(Child<Image>(avatar.bioParent.transform, "Edit Button").gameObject, avatar.OnEditButtonPressed);
        Wire(Child<Image>(avatar.bioParent.transform, "Delete Button").gameObject, avatar.OnDeleteButtonPressed);
        Wire(Child<Image>(avatar.confirmEditParent.transform, "Confirm Edit").gameObject, avatar.ConfirmEdit);
        Wire(Child<Image>(avatar.confirmEditParent.transform, "Cancel Edit").gameObject, avatar.CancelEdit);
        Wire(Child<Image>(avatar.confirmDeleteParent.transform, "Confirm Delete").gameObject, avatar.ConfirmDelete);
        Wire(Child<Image>(avatar.confirmDeleteParent.transform, "Cancel Delete").gameObject, avatar.CancelDelete);
        Wire(Child<Image>(avatar, "Close Avatar Info").gameObject, lobby.CloseAvatarInfo);
        // The player info's tabs: stats, weekly missions (its own button, shown once missions are unlocked) and rent.
        info.weeklyMissionsTabButton.name = "Missions Tab";
        info.weeklyMissionsTabButton.transform.SetParent(info.tabControl.transform, false);
        Tabs(info.tabControl, info.tabControlDetailSeparator, "Stats Tab", "Missions Tab", "Rent Tab");
        // The missions tab's page holds the list that it makes from its template, three missions; the stats tab's page its
        // town name, residents permit and love juice (the other tabs showed them too); the rent tab's page its rent list.
        info.weeklyMissionsListParent.SetParent(info.missionsContent.transform, false);
        info.incomeScreen.transform.SetParent(info.rentalContent.transform, false);
        foreach (Component part in new Component[] { info.townNameText, info.residentsPermit, info.loveJuiceCount, info.loveJuiceLabel, info.loveJuiceImage, info.loveJuiceMembershipCardImage })
        {
            part.transform.SetParent(info.statsContent.transform, false);
        }
        Program.Icons(new[] { "lovejuice_vip1", "lovejuice_vip2", "lovejuice_vip3" }, info.loveJuiceMembershipCardImage);
        info.weeklyMissionsListPrefab.items = Program.Items<UIWeeklyMissionsItem>(info.weeklyMissionsListPrefab, "Mission", 3, null);
        // The rent list's row shows its house's picture.
        Program.Icons(Program.Locations, Field<UIImage>(Field<UIIncomeEntry>(info.incomeScreen, "incomePrefab"), "houseImage"));
        // Its tips sit in its tip object and each resident's name and portrait in that resident's object, which a place's row hides.
        UIIncomeEntry income = Field<UIIncomeEntry>(info.incomeScreen, "incomePrefab");
        foreach ((string part, GameObject group) in new[] { ("tip1Text", income.tipObject), ("tip2Text", income.tipObject), ("character1NameText", income.character1Object),
            ("character1Visuals", income.character1Object), ("character2NameText", income.character2Object), ("character2Visuals", income.character2Object) })
        {
            Field<Component>(income, part).transform.SetParent(group.transform, false);
        }
        // Its leaderboard button opens the friends leaderboard.
        lobby.friendsLeaderboardButton.onClick.AddListener(lobby.ShowFriendsLeaderboard);
        // The avatar info's online button opens the online page, whose enable and disable buttons (with their note) sit in
        // the panel that it shows or hides, and whose back button returns to the info; its achievements button opens the
        // platform's achievements.
        Child<Image>(avatar.mainInfoGameObject.transform, "Online Button").gameObject.AddComponent<Button>().onClick.AddListener(avatar.OnlineButtonClicked);
        Wire(Child<Image>(avatar.mainInfoGameObject.transform, "Achievements Button").gameObject, avatar.AchievementsButtonClicked);
        // All the avatar info but its online page (figure, bio, stats, confirm panels, close button) is its main info, which
        // the online page hides and its back shows again.
        foreach (Transform part in avatar.transform.Cast<Transform>().Where(t => t != avatar.mainInfoGameObject.transform && t != avatar.onlineOverview.transform).ToArray())
        {
            part.SetParent(avatar.mainInfoGameObject.transform, false);
        }
        UIOnlineOverview online = avatar.onlineOverview;
        Program.Icons(Program.Ticks.Append("Question"), online.avatarDataImage, online.friendsDataImage, online.resultImage);
        foreach (Component part in new Component[] { online.enableOnlineButton, online.disableOnlineButton, online.enableDisableInfoText })
        {
            part.transform.SetParent(online.enableDisableParentRT, false);
        }
        // The overview's texts, pictures, usage toggle (read by its back button) and that panel sit in the overview, the
        // result's text and picture in the result panel; the page shows one at a time.
        foreach (Component part in new Component[] { online.onlineStatusText, online.onlineIDText, online.avatarDataText, online.avatarDataImage, online.friendsDataText, online.friendsDataImage, online.enableDisableParentRT, online.shareUsageDataToggle })
        {
            part.transform.SetParent(online.overviewParentRT, false);
        }
        online.resultText.transform.SetParent(online.resultParentRT, false);
        online.resultImage.transform.SetParent(online.resultParentRT, false);
        online.enableOnlineButton.onClick.AddListener(online.EnableOnlineButtonPressed);
        online.disableOnlineButton.onClick.AddListener(online.DisableOnlineButtonPressed);
        online.backButton.onClick.AddListener(online.BackButtonClicked);
        // The online page's confirmation of Disable Online and its result panel hold their buttons; the friends
        // leaderboard's log-in panel its log-in button.
        Child<Button>(online.confirmDisableOnlineParentRT, "Confirm Delete").onClick.AddListener(online.ConfirmDeleteOnline);
        Child<Button>(online.confirmDisableOnlineParentRT, "Cancel Delete").onClick.AddListener(online.CancelDisableOnline);
        Child<Button>(online.resultParentRT, "Result Continue").onClick.AddListener(online.ResultContinueButtonClicked);
        Child<Button>(lobby.friendLeaderboardScreen.loginParentRT, "Login Button").onClick.AddListener(lobby.friendLeaderboardScreen.LoginButtonClicked);
        // The friends leaderboard shows its table until a friend is picked for the comparison.
        lobby.friendLeaderboardScreen.friendLeaderboard.friendComparisonParentRT.gameObject.SetActive(false);
        // Its checking text sits in its downloading panel, its error in its error panel and its other account button (which
        // logs in again) in the panel of an online ID already in use; its error panel's OK and its back button close it.
        OnlineFriendLeaderboardScreen leaderboard = lobby.friendLeaderboardScreen;
        leaderboard.downloadingText.transform.SetParent(leaderboard.downloadingParentRT, false);
        leaderboard.errorText.transform.SetParent(leaderboard.errorParentRT, false);
        leaderboard.useOtherAccountButton.transform.SetParent(leaderboard.alreadyUsedParentRT, false);
        leaderboard.useOtherAccountButton.onClick.AddListener(leaderboard.AlreadyUsedChangeAccountButtonClicked);
        Child<Button>(leaderboard.errorParentRT, "Error OK").onClick.AddListener(leaderboard.ErrorOKButtonClicked);
        Child<Button>(leaderboard, "Back Button").onClick.AddListener(leaderboard.BackButtonClicked);
        // The tap-to-continue button (hidden until a salesman's line shows it, then an image the screen's size that takes a tap
        // anywhere) moves the salesman's talk on; his offer's bubble (hidden until he makes it) holds a button for each number
        // of bottles, with its price on it, and one that turns the offer down.
        lobby.tapToContinueButton.onClick.AddListener(lobby.TapToContinueButtonPressed);
        Program.Stretch(lobby.tapToContinueButton.transform);
        lobby.tapToContinueButton.gameObject.SetActive(false);
        // His love juice counter sits in its frame (which pulses as a bottle is added) in the love juice panel, shown while he sells it.
        lobby.loveJuiceAmountUI.transform.SetParent(Child<RectTransform>(lobby.loveJuiceUI.transform, "Love Juice Count"), false);
        // Its conversation's next button shows only for a line that waits for it, which the lobby's talk never has.
        lobby.conversationTools.nextButton.gameObject.SetActive(false);
        UIChoiceButton[] offers = { lobby.buyOne, lobby.buyTwo, lobby.buyThree, lobby.buyFour };
        TMPro.TextMeshProUGUI[] prices = { lobby.buyOneCostText, lobby.buyTwoCostText, lobby.buyThreeCostText, lobby.buyFourCostText };
        for (int i = 0; i < offers.Length; i++)
        {
            int bottles = i + 1;
            offers[i].transform.SetParent(lobby.lovePotionOptions.transform, false);
            prices[i].transform.SetParent(offers[i].transform, false);
            offers[i].gameObject.AddComponent<Button>().onClick.AddListener(() => lobby.PurchaseLovePotion(bottles));
        }
        Child<Button>(lobby.lovePotionOptions, "No Thanks").onClick.AddListener(() => lobby.PurchaseLovePotion(0));
        lobby.lovePotionOptions.gameObject.SetActive(false);
    }

    static void Lobby(KittyHQScreen hq)
    {
        Lobby(hq.lobbyController);
        // The lobby's black book button (Kitty Towers' own, which the lobby shows, hides and locks) opens the black book.
        Object.DestroyImmediate(hq.blackBookButton.gameObject);
        hq.blackBookButton = hq.lobbyController.blackBookButton;
        hq.blackBookButton.onClick.AddListener(hq.BlackBookButtonPressed);
        // The lobby's UI is in its part of the screen (hidden while the black book shows); the shop button, in the UI's back
        // button, opens the shop (the salesman's visit hides it with the lobby's ways out, until he walks out).
        hq.lobbyController.lobbyUI.transform.SetParent(hq.lobbyUIRT, false);
        // The salesman's tap-to-continue is drawn over the lobby's UI, so a tap anywhere, on its buttons too, moves his talk on.
        hq.lobbyController.tapToContinueButton.transform.SetParent(hq.transform, false);
        Wire(Child<Image>(hq.lobbyController.backButton.transform, "Shop Button").gameObject, hq.ShopButtonPressed);
        // The black book's letter: a button that opens it, showing the couple's figures and up to three stars each.
        NewApplicationsScreen book = hq.blackBookScreen.newApplications;
        UIApplicationsItem letter = EngineHost.CreatePrefab("Application Letter", typeof(RectTransform), typeof(Image), typeof(Button), typeof(UIApplicationsItem)).GetComponent<UIApplicationsItem>();
        letter.GetComponent<Button>().onClick.AddListener(letter.OpenLetterPressed);
        Program.Figure(letter.characterVisuals1);
        Program.Figure(letter.characterVisuals2);
        letter.stars1Array = Enumerable.Range(1, 3).Select(i => Child<Image>(letter, "Star " + i)).ToArray();
        letter.stars2Array = Enumerable.Range(1, 3).Select(i => Child<Image>(letter, "Partner Star " + i)).ToArray();
        book.mailItemPrefab = letter.gameObject;
        // The black book's page holds its letters and its online and refresh buttons; its back button steps back a page.
        BlackBookScreen blackBook = hq.blackBookScreen;
        book.transform.SetParent(blackBook.blackBookRT, false);
        blackBook.onlineButton.transform.SetParent(blackBook.blackBookRT, false);
        blackBook.refreshButton.transform.SetParent(blackBook.blackBookRT, false);
        blackBook.onlineButton.onClick.AddListener(blackBook.ShowOnlineScreen);
        blackBook.refreshButton.onClick.AddListener(blackBook.RefreshBlackBook);
        blackBook.backButton.onClick.AddListener(blackBook.BackButtonClicked);
        // Its online page's two imports; the matchmaker import's import, OK (after a failure), choose and cancel buttons; the
        // friend import's log-in button and its error panel's OK.
        Child<Button>(blackBook.onlineRT, "Matchmaker Import").onClick.AddListener(blackBook.ShowMatchmakerImportScreen);
        Child<Button>(blackBook.onlineRT, "Friend Import").onClick.AddListener(blackBook.ShowFriendImportScreen);
        MatchmakerImportScreen import = blackBook.matchmakerImportScreen;
        Child<Button>(import.detailsParentRT, "Import Button").onClick.AddListener(import.ImportButtonClicked);
        Child<Button>(import.importFailedRT, "Failed OK").onClick.AddListener(import.FailedOKButtonClicked);
        Child<Button>(import.importedParentRT, "Choose Import").onClick.AddListener(import.ChooseImportButtonClicked);
        Child<Button>(import.importedParentRT, "Cancel Import").onClick.AddListener(import.CancelImportButtonClicked);
        Child<Button>(blackBook.friendImportScreen.loginParentRT, "Login Button").onClick.AddListener(blackBook.friendImportScreen.LoginButtonClicked);
        Child<Button>(blackBook.friendImportScreen.errorParentRT, "Error OK").onClick.AddListener(blackBook.friendImportScreen.ErrorOKButtonClicked);
        // The friend import's checking text sits in its downloading panel, its error in its error panel and its other account
        // button (which logs in again) in the panel of an online ID already in use. Its setup panel holds the choose button and
        // the two sides, each with its figure, bio and bio tabs; the candidate's up and down buttons and number sit together on
        // the right side (the comparison shows or hides them as one).
        FriendImportScreen friends = blackBook.friendImportScreen;
        friends.downloadingText.transform.SetParent(friends.downloadingParentRT, false);
        friends.errorText.transform.SetParent(friends.errorParentRT, false);
        friends.useOtherAccountButton.transform.SetParent(friends.alreadyUsedParentRT, false);
        friends.useOtherAccountButton.onClick.AddListener(friends.AlreadyUsedChangeAccountButtonClicked);
        RectTransform arrows = Child<RectTransform>(friends.rightCharacterParentRT, "Candidate Arrows");
        foreach (Component part in new Component[] { friends.currentCharacterUpButton, friends.currentCharacterDownButton, friends.currentCharacterNumberText })
        {
            part.transform.SetParent(arrows, false);
        }
        foreach (Component part in new Component[] { friends.leftCharacterVisuals, friends.leftCharacterBio, friends.leftCharacterBioTabs })
        {
            part.transform.SetParent(friends.leftCharacterParentRT, false);
        }
        foreach (Component part in new Component[] { friends.rightCharacterVisuals, friends.rightCharacterBio, friends.rightCharacterBioTabs })
        {
            part.transform.SetParent(friends.rightCharacterParentRT, false);
        }
        foreach (Component part in new Component[] { friends.leftCharacterParentRT, friends.rightCharacterParentRT, friends.chooseButton })
        {
            part.transform.SetParent(friends.setupParentRT, false);
        }
        // The matchmaker import's pages hold their parts (it shows one at a time): the details its two fields, the importing
        // its downloading and failed panels (the failed one its message), the imported couple its names, info and two figures.
        foreach ((Component part, Transform page) in new (Component, Transform)[] { (import.usernameInputField, import.detailsParentRT),
            (import.codeInputField, import.detailsParentRT), (import.importDownloadingRT, import.importingParentRT), (import.importFailedRT, import.importingParentRT),
            (import.errorMessageText, import.importFailedRT), (import.namesText, import.importedParentRT), (import.importInfoText, import.importedParentRT),
            (import.visuals1, import.importedParentRT), (import.visuals2, import.importedParentRT) })
        {
            part.transform.SetParent(page, false);
        }
    }

    // The shop screen: its front page's buttons (houses, places, utilities, the gift shop), each opening its page, and its
    // back button; the building shop (the estate agency) is its page: the BuildingShopScreen on the shop screen's own
    // object (shown, it shows the shop, which it finds as its parent and sets up for its page), its list, sort buttons and
    // divider in the shop's building page, each of its houses or places a button that picks it, each sort button (by name,
    // cost, size) a button that sorts it; the utilities shop's items, each a button that opens its pop-up; the pop-ups' buy
    // buttons; the utility pop-up and the gift shop hidden until one opens (the houses' page, opened straight from a
    // couple's move-in, leaves the gift shop as it is).
    static void Shop(KittyvilleSceneRoot town)
    {
        ShopScreen shop = town.shopScreen;
        foreach (Component front in new Component[] { shop.houseShopButton, shop.buildLocationButton, shop.giftShopButton })
        {
            front.transform.SetParent(shop.frontpageRT, false);
        }
        // The houses' and the gift shop's lock pictures (shown while their buttons are locked) are on their buttons.
        shop.houseShopLockedImage.transform.SetParent(shop.houseShopButton.transform, false);
        shop.giftShopLockedImage.transform.SetParent(shop.giftShopButton.transform, false);
        // The front page, the header and the back button are the shop's web page, which the gift shop hides (it has its own back).
        shop.frontpageRT.SetParent(shop.webpageRT, false);
        shop.shopHeaderText.transform.SetParent(shop.webpageRT, false);
        shop.backButton.transform.SetParent(shop.webpageRT, false);
        shop.houseShopButton.onClick.AddListener(shop.BuildHousePressed);
        shop.buildLocationButton.onClick.AddListener(shop.BuildPlaceOfInterestPressed);
        shop.giftShopButton.onClick.AddListener(shop.GiftShopButtonPressed);
        Button utilities = Child<Image>(shop.frontpageRT, "Utilities Button").gameObject.AddComponent<Button>();
        utilities.onClick.AddListener(shop.UtilitiesButtonPressed);
        shop.newUtilitiesIconRT.SetParent(utilities.transform, false);
        // Its advertising agency's button opens the types to browse (an unlocked one its page), back returns to the front page.
        Child<Image>(shop.frontpageRT, "Advertising Button").gameObject.AddComponent<Button>().onClick.AddListener(shop.BuyStereotypeAdvertPressed);
        shop.backButton.AddComponent<Image>();
        shop.backButton.AddComponent<Button>().onClick.AddListener(shop.BackButtonPressed);
        shop.buildingPopUp.buyButton.onClick.AddListener(shop.buildingPopUp.OnBuildButtonPressed);
        // Its locked parts (a locked building's): why, and a star for each type (its icon) whose residents unlock the place; the
        // buy button's price is an unlocked one's.
        BuildingPopUp popUp = shop.buildingPopUp;
        popUp.lockedDescription.transform.SetParent(popUp.lockedItems.transform, false);
        popUp.compatibilityStars = Program.Types.Select(icon => { Image star = Child<Image>(popUp.lockedItems.transform, "Compatibility Star"); star.sprite = new Sprite { name = icon }; return star; }).ToArray();
        popUp.buyCostText.transform.SetParent(popUp.buyButtonUnlockedItems.transform, false);
        // Its compatibility grid (a place's; the house flow hides it).
        popUp.iconBackgrounds = Program.CompatibilityRow(popUp.gridLayout.gameObject, out popUp.compatibilityIcons);
        popUp.scoreColors = Program.ScoreColors;
        // Its opening times are a place's: the house flow hides their object.
        popUp.openingTimesText.transform.SetParent(popUp.openingTimesObject.transform, false);
        shop.utilityPopUp.buyButton.onClick.AddListener(shop.utilityPopUp.BuyButtonPressed);
        Program.Icons(new[] { "build_road_icon", "expand_borders_icon", "gift_icon", "neutral", "occupation" }, shop.utilityPopUp.itemImage);
        shop.utilityPopUp.gameObject.SetActive(false);
        shop.giftShop.gameObject.SetActive(false);
        // The gift shop's own back button is the shop's.
        shop.giftShop.backButton.onClick.AddListener(shop.BackButtonPressed);

        BuildingShopScreen list = town.buildingShopScreen;
        BuildingShopScreen agency = shop.gameObject.AddComponent<BuildingShopScreen>();
        foreach (FieldInfo f in typeof(BuildingShopScreen).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            f.SetValue(agency, f.GetValue(list));
        }
        foreach (Transform part in list.transform.Cast<Transform>().ToArray())
        {
            part.SetParent(shop.buildingShopRT, false);
        }
        agency.lockedDivider.transform.SetParent(agency.scrollRect.content, false);
        Object.DestroyImmediate(list.gameObject);
        town.buildingShopScreen = agency;
        agency.shopItemPrefab.button.name = "Shop Item Button";
        agency.shopItemPrefab.button.onClick.AddListener(agency.shopItemPrefab.Selected);
        // A locked house or place can be pressed too: its pop-up tells how it unlocks.
        agency.shopItemPrefab.interactableWhenLocked = true;
        Wire(agency.sortAlphabeticalButton.gameObject, agency.SortAlphabetical);
        Wire(agency.sortCostButton.gameObject, agency.SortCost);
        Wire(agency.sortSizeButton.gameObject, agency.SortSize);

        UtilitiesShop utilityShop = town.utilityShopScreen;
        utilityShop.recruitmentButton.button.onClick.AddListener(utilityShop.BuildRecruitmentCenterButtonPressed);
        utilityShop.salonButton.button.onClick.AddListener(utilityShop.BuildSalonButtonPressed);
        utilityShop.roadButton.button.onClick.AddListener(utilityShop.BuildRoadPressed);
        utilityShop.expandMapButton.button.onClick.AddListener(utilityShop.ExpandMapButtonPressed);
        utilityShop.giftShopButton.button.onClick.AddListener(utilityShop.GiftShopButtonPressed);
        utilityShop.moodFiltersButton.button.onClick.AddListener(utilityShop.MoodFiltersButtonPressed);
        utilityShop.jobFiltersButton.button.onClick.AddListener(utilityShop.JobFiltersButtonPressed);
        // Each item's (the building shop's, the utilities') price sits in its coin cost, its reason in its can't-build note
        // and its unlock level in its lock, each part shown or hidden by the item.
        foreach (UIBuildingShopItem item in town.GetComponentsInChildren<UIBuildingShopItem>(true).Append(agency.shopItemPrefab))
        {
            item.costText.transform.SetParent(item.coinCost.transform, false);
            item.cantBuildText.transform.SetParent(item.cantBuild.transform, false);
            item.unlockText.transform.SetParent(item.unlockObject.transform, false);
        }
    }

    // A character's profile: its detail view's tabs (timeline, contacts, case file, schedule), its contacts page's tabs
    // (partner, friends, enemies, acquaintances) and its case file's (problems, advice), each tab strip a row of buttons
    // with its separator; the contacts list's row template and a friend row's plans (prefabs holding their parts); the
    // case file's problem rows, the unknown-problems row (a template that the page copies) showing the problem game's
    // three strikes as crosses; its help button (shown while the resident needs help now) goes to them; its back button
    // to the town.
    static void Profile(CharacterOverviewScreen profile)
    {
        profile.helpButton.onClick.AddListener(profile.HelpButtonPressed);
        // The developers' readout (love scores, relationship levels as numbers) is not shown to the player.
        profile.debugScreen.gameObject.SetActive(false);
        Child<Image>(profile, "Profile Back Button").gameObject.AddComponent<Button>().onClick.AddListener(profile.BackButtonPressed);
        Tabs(profile.tabControlDetailView, profile.tabControlDetailSeparator, "Timeline Tab", "Contacts Tab", "Case File Tab", "Schedule Tab");
        // The partner's bio and its tabs are the compare view's, shown with it; its hide button puts it away, its schedule
        // button shows the two schedules side by side.
        profile.characterPartnerBio.transform.SetParent(profile.characterCompareRT, false);
        profile.characterPartnerBioTabs.transform.SetParent(profile.characterCompareRT, false);
        profile.hidePartnerButton.onClick.AddListener(profile.HideComparisonButtonPressed);
        Wire(profile.showScheduleButton, profile.ShowComparedScheduledButtonPressed);
        // The filtered friend's picture is in the frame that the timeline's filter shows and hides.
        profile.combinedWithCharacterImage.transform.SetParent(profile.timelineCombinedWithRT, false);
        // Its up and down buttons (shown where there is a resident before or after) step through the residents.
        Wire(Field<GameObject>(profile, "scrollCharacterUpButton"), profile.ScrollCharacterUp);
        Wire(Field<GameObject>(profile, "scrollCharacterDownButton"), profile.ScrollCharacterDown);
        Tabs(profile.contactsPage.tabControl, profile.contactsPage.tabControlSeparator, "Partner Tab", "Friends Tab", "Enemies Tab", "Acquaintances Tab");
        profile.contactsPage.friendsList.friendItemPrefab = FriendRow(true);
        FriendPlans(profile.contactsPage, true);
        Tabs(profile.caseFile.tabControl, profile.caseFile.tabControlSeparator, "Problems Tab", "Advice Tab");
        UICaseFileProblems problems = profile.caseFile.problemsPage;
        // The unknown problems' row sits in the problems' layout, hidden with it, as the office's does.
        problems.unknownProblemsRT.SetParent(problems.problemsLayoutRT, false);
        problems.unknownProblemsItem.gameObject.SetActive(false);
        foreach (UICaseFileProblemItem item in new[] { problems.problemPrefab, problems.sovledProblemPrefab, problems.unknownProblemsItem })
        {
            item.crosses = Enumerable.Range(1, 3).Select(i => Child<Image>(item.crossesParent.transform, "Cross " + i)).ToArray();
            item.solvedText.transform.SetParent(item.solvedRT, false);   // shown on a solved problem's row only
            // The problem's indicator: its five icons, and its arrow that plays one of its two clips.
            item.problemIndicator.icons = Enumerable.Range(1, 5).Select(i => EngineHost.CreateSceneObject<UIImage>("Icon " + i)).ToArray();
            foreach (UIImage icon in item.problemIndicator.icons)
            {
                icon.transform.SetParent(item.problemIndicator.transform, false);
            }
            Animation arrow = item.problemIndicator.problemSizeChangedArrowImage.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { "ProblemLevelUp", "ProblemLevelDown" })
            {
                arrow.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
            }
        }
    }

    // A tab strip's buttons in order, named for the tabs (one the strip holds already, or a new one), with the separator
    // that the selected tab is drawn over.
    static void Tabs(UITabControl strip, Image separator, params string[] tabs)
    {
        strip.buttons = tabs.Select(tab => strip.transform.Find(tab)?.GetComponent<Button>() ?? Child<Image>(strip, tab).gameObject.AddComponent<Button>()).ToArray();
        for (int i = 0; i < tabs.Length; i++)
        {
            strip.buttons[i].transform.SetSiblingIndex(i);
        }
        separator.transform.SetParent(strip.transform, false);
    }

    // The town's ground (KittyvilleGrassGen, found by its type) on the map beside the town's buildings (the iso world it
    // places by is the camera's, which pans): the fence templates, tiles with
    // their art (three looks for each of the two slopes), that it lays along the map's edges; the shade over the land
    // outside the town; the obstacles on that land, each with its blank picture: three small ones (a rock, a tree, a
    // bush) and the abandoned building (2 by 2 tiles), which can become the abandoned mansion or a mansion.
    static void Ground(KittyvilleSceneRoot town)
    {
        KittyvilleGrassGen ground = EngineHost.CreateSceneObject<KittyvilleGrassGen>("Ground");
        ground.transform.SetParent(town.kittyvilleController.transform, false);
        ground.isoWorld = town.isoWorld;
        foreach (GameObject fence in new[] { ground.fenceSW, ground.fenceNW, ground.fenceNE, ground.fenceSE })
        {
            fence.AddComponent<IsoTools.IsoObject>();
            new GameObject("Art", typeof(SpriteRenderer)).transform.SetParent(fence.transform, false);
        }
        ground.fenceSWSprite = Enumerable.Range(1, 3).Select(look => new Sprite { name = "fence_sw_" + look }).ToArray();
        ground.fenceSESprite = Enumerable.Range(1, 3).Select(look => new Sprite { name = "fence_se_" + look }).ToArray();
        KittyvilleGrassOverlay shade = EngineHost.CreateSceneObject("Grass Overlay", typeof(MeshFilter), typeof(KittyvilleGrassOverlay)).GetComponent<KittyvilleGrassOverlay>();
        shade.transform.SetParent(ground.transform, false);
        shade.isoWorld = town.isoWorld;
        // Each obstacle's collider (which its scene button's taps hit) is its footprint's diamond from its corner, as a
        // building's: a tile for a rock, a tree or a bush, two by two for the abandoned building.
        ground.obstaclePrefabs = new[] { "Rock", "Tree", "Bush", "Abandoned Building" }.Select(name =>
        {
            GameObject obstacle = EngineHost.CreatePrefab(name, typeof(IsoTools.IsoObject), typeof(PolygonCollider2D), typeof(SceneButton), typeof(KittyvilleObstacle));
            int size = name == "Abandoned Building" ? 2 : 1;
            obstacle.GetComponent<PolygonCollider2D>().points = Diamond(size, size);
            GameObject art = new GameObject("Art", typeof(SpriteRenderer));
            art.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
            art.transform.SetParent(obstacle.transform, false);
            return obstacle.GetComponent<IsoTools.IsoObject>();
        }).ToArray();
        KittyvilleObstacle abandoned = ground.obstaclePrefabs[3].GetComponent<KittyvilleObstacle>();
        abandoned.isBuilding = true;
        abandoned.POIKey = LocationHelper.abandonedMansion;
        abandoned.houseKey = "#house004";
    }

    // The map's bonuses, in the town (the rock's cat tells the town's tutorial): the flying coin, a map object that is
    // tapped (its collider and scene button), its flying part (an animated bird), its caught part (the coin that rises)
    // and its effects (a burst for each of the three streaks), that its manager sends across the map camera's view; the
    // rock on the map with its cat, each tapped, the coin that rises from it and its effect.
    static void Bonuses(KittyvilleSceneRoot town)
    {
        KittyvilleFlyingCoinBonus coin = EngineHost.CreateSceneObject("Flying Coin", typeof(CircleCollider2D), typeof(SceneButton), typeof(KittyvilleFlyingCoinBonus)).GetComponent<KittyvilleFlyingCoinBonus>();
        coin.transform.SetParent(town.transform, false);
        new GameObject("Bird", typeof(SpriteRenderer), typeof(Animator)).transform.SetParent(coin.movingParentGO.transform, false);
        coin.coinSprite.transform.SetParent(coin.selectedParentGO.transform, false);
        coin.destroyPFXArray = Enumerable.Range(1, 3).Select(streak => new GameObject("Destroy Effect " + streak, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
        foreach (ParticleSystem burst in coin.destroyPFXArray)
        {
            burst.transform.SetParent(coin.transform, false);
        }
        KittyvilleFlyingCoinBonusManager coins = EngineHost.CreateSceneObject<KittyvilleFlyingCoinBonusManager>("Flying Coin Bonus");
        coins.transform.SetParent(town.transform, false);
        Object.DestroyImmediate(coins.kittyvilleCamera.gameObject);
        coins.kittyvilleCamera = town.kittyvilleInput.dragCamera.GetComponent<Camera>();
        KittyvilleRockCoinBonus rock = EngineHost.CreateSceneObject("Rock Bonus", typeof(IsoTools.IsoObject), typeof(CircleCollider2D), typeof(SceneButton), typeof(SpriteRenderer), typeof(KittyvilleRockCoinBonus)).GetComponent<KittyvilleRockCoinBonus>();
        rock.transform.SetParent(town.transform, false);
        // Its collider covers the tile it stands on (from the tile's corner, where the map puts it; 0.5 by 0.25 on the screen).
        rock.GetComponent<CircleCollider2D>().offset = new Vector2(0f, 0.125f);
        rock.GetComponent<CircleCollider2D>().radius = 0.125f;
        rock.coinSprite.transform.SetParent(rock.coinParentGO.transform, false);
        rock.catGO.name = "Rock Cat";
        Object.DestroyImmediate(rock.catRenderer.gameObject);
        rock.catRenderer = rock.catGO.AddComponent<SpriteRenderer>();
        rock.catGO.AddComponent<SceneButton>();
        // The cat sits beside the rock (at its tile's side), its picture covered by a circle as big as the rock's, which its
        // scene button's taps hit.
        rock.catGO.transform.localPosition = new Vector3(0.25f, 0.125f, 0f);
        rock.catGO.AddComponent<CircleCollider2D>().radius = 0.125f;
    }

    // A schedule page: its eight day buttons (yesterday and the next seven days, each with its label, each showing its
    // day) and the week's separator among them; its schedule's scrolled content lays out the 24 hour slots, each a
    // button that selects itself, and holds the hidden activity item that the schedule copies beside the slots.
    public static void SchedulePage(UISchedulePage page)
    {
        GameObject dayButtonPrefab = EngineHost.CreatePrefab("Day Button", typeof(RectTransform), typeof(Image), typeof(Button), typeof(UIButtonStateController));
        Child<TMPro.TextMeshProUGUI>(dayButtonPrefab.transform, "Label");
        Transform days = Child<HorizontalLayoutGroup>(page, "Day Buttons").transform;
        page.changeDayButtons = Enumerable.Range(-1, 8).Select(day => Object.Instantiate(dayButtonPrefab, days).GetComponent<Button>()).ToArray();
        for (int day = -1; day < 7; day++)
        {
            int offset = day;
            page.changeDayButtons[day + 1].onClick.AddListener(() => page.ChangeScheduleDayButtonPressed(offset));
        }
        // Today's button (the second: the days run from yesterday) keeps its own label, which SetButtonsText skips.
        page.changeDayButtons[1].GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text = "Today";
        page.separatorRT.SetParent(days, false);
        UISchedule schedule = page.uiSchedule;
        // A plan's place (a home is named for its house's picture on the map).
        Program.Icons(Program.Column("places", 2).Concat(Program.Column("houses", 0).Select(house => "UI_Buildings-" + house)), schedule.buildingUISpriteCollection);
        schedule.scrollRect.content = Child<VerticalLayoutGroup>(schedule.scrollRect, "Content").GetComponent<RectTransform>();
        GameObject slotPrefab = EngineHost.CreatePrefab("Slot", typeof(RectTransform), typeof(Image), typeof(Button), typeof(UIButtonStateController), typeof(UIScheduleSlot));
        schedule.slots = Enumerable.Range(0, 24).Select(hour => Object.Instantiate(slotPrefab, schedule.scrollRect.content).GetComponent<UIScheduleSlot>()).ToArray();
        foreach (UIScheduleSlot slot in schedule.slots)
        {
            slot.Button.onClick.AddListener(slot.ButtonPressed);
        }
        // The activity items lie over the slots, from the content's top as the slots do, out of the slots' layout.
        GameObject items = Child<CanvasGroup>(schedule.scrollRect.content, "Items").gameObject;
        items.AddComponent<LayoutElement>().ignoreLayout = true;
        UIScheduleItem item = Object.Instantiate(schedule.itemPrefab, items.transform);
        item.gameObject.SetActive(false);
        schedule.itemPrefab = item;
    }

    // A building's views' size on the map, from its houses/places row: the south-west and north-east views stand on its
    // width and height, the south-east and north-west views (its front on the other side) on them turned a quarter. Each
    // view's collider (the building's polygon, which its scene button's taps hit) is its footprint's diamond from the
    // building's corner, where the map puts it.
    public static void Footprint(KittyvilleBuilding building, string key)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(key.StartsWith("#house") ? "houses" : "places");
        int width = int.Parse(table.GetValue(key, "Width")), height = int.Parse(table.GetValue(key, "Height"));
        foreach (KittyvilleBuildingMapDefinition view in new[] { building.facingSW, building.facingNE, building.facingSE, building.facingNW })
        {
            bool turned = view == building.facingSE || view == building.facingNW;
            view.sizeX = view.footprintX = turned ? height : width;
            view.sizeY = view.footprintY = turned ? width : height;
            view.colliderPoints = Diamond(view.footprintX, view.footprintY);
        }
    }

    // A footprint's diamond on the map from its corner: a tile is 0.5 wide and 0.25 high on the screen (the town's iso world).
    static Vector2[] Diamond(int width, int height)
    {
        Vector2 alongX = new Vector2(0.5f, 0.25f) * width, alongY = new Vector2(-0.5f, 0.25f) * height;
        return new[] { Vector2.zero, alongX, alongX + alongY, alongY };
    }

    // A part of a screen that is a button (an image that takes taps) running a handler.
    public static void Wire(GameObject part, UnityEngine.Events.UnityAction handler)
    {
        if (part.GetComponent<Image>() == null)
        {
            part.AddComponent<Image>();
        }
        (part.GetComponent<Button>() ?? part.AddComponent<Button>()).onClick.AddListener(handler);
    }

    // A date picker's confirmation panel and other character's header are its children (the filler gives a RectTransform
    // field the owner's own, as the picker takes its own with GetComponent); the panel, shown once an hour is chosen,
    // holds that hour's date and description, the buttons that confirm it or choose again, the header the other
    // character's name and picture (hidden with it when there is none), and the picker a button that
    // cancels (unless its screen has a back of its own). Its content, hidden while the panel asks, is its schedule page (the
    // day buttons and the slots).
    public static void DatePicker(UIScheduleDatePicker picker, bool cancelButton = true)
    {
        picker.content = picker.uiSchedulePage.gameObject;
        picker.confirmDateRT = Child<Image>(picker, "Confirm Date").rectTransform;
        picker.otherCharacterHeaderRT = Child<Image>(picker, "Other Character Header").rectTransform;
        picker.dateText.transform.SetParent(picker.confirmDateRT, false);
        picker.dateDescriptionText.transform.SetParent(picker.confirmDateRT, false);
        picker.otherCharacterName.transform.SetParent(picker.otherCharacterHeaderRT, false);
        picker.otherCharacterPortrait.transform.SetParent(picker.otherCharacterHeaderRT, false);
        Wire(Child<Image>(picker.confirmDateRT, "Confirm Date Button").gameObject, picker.ConfirmDate);
        Wire(Child<Image>(picker.confirmDateRT, "Cancel Date Button").gameObject, picker.CancelDate);
        if (cancelButton)
        {
            Wire(Child<Image>(picker, "Cancel Button").gameObject, picker.CancelPressed);
        }
    }

    // A character's figure (its rig, animator and animation) under a parent.
    public static CharacterVisuals Figure(Component parent, string name)
    {
        GameObject figure = EngineHost.CreateSceneObject(name, typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        figure.transform.SetParent(parent.transform, false);
        LocationScenes.Rig(figure.GetComponent<CharacterVisuals>());
        return figure.GetComponent<CharacterVisuals>();
    }

    static GameObject[] Arrows(Component sortButton)
    {
        return new[] { "Up", "Down" }.Select(arrow => Child<Image>(sortButton, arrow + " Arrow").gameObject).ToArray();
    }

    static T FeedItem<T>(string name) where T : Component
    {
        GameObject item = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(LayoutElement), typeof(CanvasGroup), typeof(UILiveFeedElement), typeof(T));
        item.GetComponent<UILiveFeedElement>().content.sizeDelta = new Vector2(320f, 120f);
        Program.MoodFaces(item);
        return item.GetComponent<T>();
    }

    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }

    static void SetField(object owner, string name, object value)
    {
        owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
    }

    // A scene object of that component, filled, under a parent.
    static T Under<T>(Component parent, string name) where T : Component
    {
        T c = EngineHost.CreateSceneObject<T>(name);
        c.transform.SetParent(parent.transform, false);
        return c;
    }

    // A gift's details page's back button: back to the gift list; the page shows its gift's and its sponsor place's pictures.
    static void GiftBackButton(UIGiftShopDetailsPage page)
    {
        Child<Image>(page, "Gift Back Button").gameObject.AddComponent<Button>().onClick.AddListener(page.BackButtonPressed);
        GiftPicture(page.imagePivot);
        Program.Icons(Program.Locations, page.locationImage);
    }

    // A gift's picture, shown by the gift's name and shrunk to fit the box it is laid out in.
    public static void GiftPicture(UIGiftItemPivot pivot)
    {
        Program.Icons(Program.Column("gifts", 5), pivot.giftImage);
        pivot.maxWidth = pivot.giftImage.rectTransform.rect.width;
        pivot.maxHeight = pivot.giftImage.rectTransform.rect.height;
    }

    // An event's icon: a relationship's level (or its end), a move in or a level's change, a resident kicked out, a secret or a
    // trait revealed.
    static readonly string[] EventIcons = Program.Relationships.Concat(Program.Friendships).Concat(new[] { "heart_broken", "shop_radio", "kittyfeed_icon",
        "level_heart", "kick", "lie", "truth", "guilty_pleasure", "horoscope", "active_relaxed", "control_carefree", "intro_extro", "old_new", "rom_spicy" }).ToArray();

    // A feed (the town's, a profile's, the office's): its post templates, its page buttons and its filters.
    public static void Timeline(UISocialTimeline timeline)
    {
        timeline.timelinePostPrefab = EngineHost.CreatePrefab("Timeline Post", typeof(RectTransform), typeof(UISocialTimelineCharacterPost));
        timeline.timelineEventPrefab = EngineHost.CreatePrefab("Timeline Event", typeof(RectTransform), typeof(UISocialTimelineEvent));
        timeline.timelineJobAdvertPrefab = JobAdvert(EngineHost.CreatePrefab("Timeline Job Advert", typeof(RectTransform), typeof(UISocialTimelineJobAdvert)).GetComponent<UISocialTimelineJobAdvert>()).gameObject;
        timeline.timelineLocationPostPrefab = EngineHost.CreatePrefab("Timeline Location Post", typeof(RectTransform), typeof(UISocialTimelineLocationPost));
        // Its rows are its scroll view's content, in the view's viewport: the view scrolls them, and a post's picture looks
        // for the view above it (the filler had given the view an empty content of its own, beside the rows).
        Object.DestroyImmediate(timeline.scrollRect.content.gameObject);
        timeline.scrollViewContentRT.SetParent(timeline.scrollRect.viewport, false);
        timeline.scrollRect.content = timeline.scrollViewContentRT;
        // A post's picture: its placeholder in the post, and the dish picture it shows; a parent's comment's picture.
        timeline.GetComponent<UISocialTimelinePicturePrefabs>().pictureContentPrefab = EngineHost.CreatePrefab("Timeline Picture", typeof(RectTransform), typeof(LayoutElement), typeof(UITimelinePictureContent));
        timeline.GetComponent<UISocialTimelinePicturePrefabs>().foodPicturePrefab = EngineHost.CreatePrefab("Timeline Food Picture", typeof(RectTransform), typeof(UITimelineFoodPicture));
        timeline.GetComponent<UISocialTimelinePicturePrefabs>().parentProfilePicturePrefab = EngineHost.CreatePrefab("Timeline Parent Picture", typeof(RectTransform), typeof(UITimelineParentProfilePicture));
        // Its place posts and dish pictures (the dish tables' pictures, on a bowl or a plate) show their pictures by name, as do
        // its posts' and comments' profile pictures their residents' moods and its events their icons.
        Program.MoodFaces(timeline.timelinePostPrefab, timeline.timelineEventPrefab, timeline.timelineJobAdvertPrefab, timeline.commentPrefab.gameObject);
        Program.Icons(EventIcons, timeline.timelineEventPrefab.GetComponent<UISocialTimelineEvent>().iconImage);
        // A parent's picture: a pattern behind a thing it likes.
        UITimelineParentProfilePicture parent = timeline.GetComponent<UISocialTimelinePicturePrefabs>().parentProfilePicturePrefab.GetComponent<UITimelineParentProfilePicture>();
        Program.Icons(new[] { "bg_burst", "bg_cross", "bg_dot", "bg_hearths", "bg_horizontal", "bg_shine", "bg_vertical" }, parent.backgroundImage);
        Program.Icons(new[] { "ball", "bicycle", "car", "computer", "flower", "food", "gift", "glasses", "horse", "kitten", "peers", "puppy", "sun" }, parent.subjectImage);
        Program.Icons(Program.Locations, timeline.timelineLocationPostPrefab.GetComponent<UISocialTimelineLocationPost>().locationImage);
        UITimelineFoodPicture food = timeline.GetComponent<UISocialTimelinePicturePrefabs>().foodPicturePrefab.GetComponent<UITimelineFoodPicture>();
        Program.Icons(Enumerable.Range(0, 15).SelectMany(country => Program.Column(FoodHelper.GetFoodCountrySpreadsheetByNumber(country), 2)), food.foodImage);
        Program.Icons(new[] { "Plates-bowl", "Plates-plates" }, food.plateImage);
        // Its buttons that bring in the new posts, and page to newer or older ones.
        timeline.refreshButton.onClick.AddListener(timeline.RefreshButtonPressed);
        // Its count of the posts waiting behind it sits in it (the timeline hides it once they are shown).
        timeline.newPostCountPip.transform.SetParent(timeline.refreshButton.transform, false);
        timeline.loadNewerPostsButton.onClick.AddListener(timeline.NewerPostsButtonPressed);
        timeline.loadOlderPostsButton.onClick.AddListener(timeline.OlderPostsButtonPressed);
        // Its filters, shown once bought (the timeline shows its mood filters and job filter): good, neutral and bad
        // posts, and job adverts, their backgrounds green for the one in use; the filter changer sits in the filters' row,
        // which the timeline shows with them.
        UIFilterChanger filters = timeline.filterChanger;
        filters.transform.SetParent(timeline.filtersObject.transform, false);
        Program.Icons(new[] { "background", "background_green" }, filters.goodPostsImage, filters.neutralPostsImage, filters.badPostsImage, filters.jobAdvertsImage);
        Wire(filters.goodPostsImage.gameObject, filters.OnGoodPostsButtonPressed);
        Wire(filters.neutralPostsImage.gameObject, filters.OnNeutralPostsButtonPressed);
        Wire(filters.badPostsImage.gameObject, filters.OnBadPostsButtonPressed);
        Wire(filters.jobAdvertsImage.gameObject, filters.OnJobAdvertsButtonPressed);
        timeline.moodFilters = new[] { filters.goodPostsImage.gameObject, filters.neutralPostsImage.gameObject, filters.badPostsImage.gameObject };
        timeline.jobAdvertFilter = filters.jobAdvertsImage.gameObject;
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>();
    }
}
