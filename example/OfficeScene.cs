// The host's part for the "Office" scene (Kitty Towers): the scene data that its scene file would hold and that
// the filler can't guess (EngineHost.RegisterScene). One conversation handler that the root, the interview and
// its topic controllers share, with the client's slot, speech bubbles and choice buttons; the love meter's bands
// and problem pip template; the case file's slide and problem rows.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class OfficeScene
{
    public static void Register()
    {
        EngineHost.RegisterScene("Office", scene =>
        {
            // The conversation handler comes first, so that the root's parts that talk find it.
            SceneConversationHandler conversation = EngineHost.CreateSceneObject<SceneConversationHandler>("Conversation");
            ConversationCharacter client = Slot(conversation, "client");
            conversation.conversationCharacterArray = new[] { client };
            conversation.conversationTools.characters = new[] { client };
            conversation.conversationTools.speechBubbles = new[] { "client", "player" }
                .Select(name => Under<UISpeechBubble>(conversation.conversationTools, name + " bubble")).ToArray();
            foreach (UISpeechBubble bubble in conversation.conversationTools.speechBubbles)
            {
                bubble.nameIdentifier = bubble.name.Split(' ')[0];
                bubble.gameObject.SetActive(false);
            }
            // The choice buttons are UI elements in a column (the problem game's pointer reads a button's rect), each
            // drawn where it stands.
            conversation.choiceBubble.gameObject.AddComponent<VerticalLayoutGroup>();
            conversation.choiceBubble.buttons = Enumerable.Range(1, 6).Select(i => Under<UIChoiceButton>(conversation.choiceBubble, "Choice " + i)).ToArray();
            foreach (UIChoiceButton button in conversation.choiceBubble.buttons)
            {
                button.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 80f);
                button.gameObject.AddComponent<Image>().sprite = new Sprite { name = "choice" };
            }
            // An answer's picture: a mood, or a personality trait's end.
            Program.Icons(Program.Moods.Concat(Program.Traits), conversation.choiceBubble.buttons.Select(button => button.answerImage).ToArray());
            // Its next button and its choice buttons take presses as a location's do.
            LocationScenes.ConversationPresses(conversation);
            OfficeSceneRoot root = EngineHost.CreateSceneObject<OfficeSceneRoot>(typeof(OfficeSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            foreach (UIMoodRelationshipBar bar in root.GetComponentsInChildren<UIMoodRelationshipBar>(true))
            {
                LoveMeter(bar);
            }
            // The case file slides in and out with its one clip.
            Animation slide = root.characterInterviewController.problemsController.caseFile.gameObject.AddComponent<AnimationPlayer>().GetComponent<Animation>();
            slide.clip = new AnimationClip { name = "Case File Slide", length = 0.5f };
            slide.AddClip(slide.clip, slide.clip.name);
            // The case file's exit button, on the case file, closes it.
            OfficeProblemsController problemsController = root.characterInterviewController.problemsController;
            // Kitty's pointer at the right answer after two strikes, hidden until it points.
            UIPointer pointer = problemsController.problemGameController.pointer;
            pointer.pointerRT.gameObject.AddComponent<Image>().sprite = new Sprite { name = "pointer" };
            pointer.gameObject.SetActive(false);
            // The problem game's strikes (the interview's counter, the scene's one): three crosses, as the case file's.
            UIStrikesCounter strikes = problemsController.problemGameController.strikeCounter;
            strikes.strikeImages = Enumerable.Range(1, 3).Select(i => Under<Image>(strikes, "Strike " + i)).ToArray();
            problemsController.caseFileExitButton.transform.SetParent(problemsController.caseFile.transform, false);
            problemsController.caseFileExitButton.AddComponent<Image>();
            problemsController.caseFileExitButton.AddComponent<Button>().onClick.AddListener(problemsController.CancelCaseFileSelection);
            AdviceRowFades(problemsController.caseFile.advicePage.adviceOverview.itemPrefab);
            foreach (UICaseFileProblems problems in root.GetComponentsInChildren<UICaseFileProblems>(true))
            {
                CaseFileProblems(problems);
            }
            // Each location picker's item is a button that picks its place.
            foreach (UILocationPicker picker in root.GetComponentsInChildren<UILocationPicker>(true))
            {
                picker.prefab.name = "Location Item";
                picker.prefab.gameObject.AddComponent<Button>().onClick.AddListener(picker.prefab.Selected);
                Program.Icons(Program.Locations, picker.buildingSpriteCollection);
            }
            // The information overlay's social timeline, as the town's: its post templates, page buttons and filters.
            foreach (UISocialTimeline timeline in root.GetComponentsInChildren<UISocialTimeline>(true))
            {
                TownScene.Timeline(timeline);
            }
            // The client's love meter is the interview's, with its slide clip and hearts and clouds: the conversation slides
            // it in, and the compromise game's mood points fly from it.
            CharacterInterviewController interview = root.characterInterviewController;
            SceneCharacterLoveScoreItems clientLove = new SceneCharacterLoveScoreItems { identifier = "client", loveMeter = interview.loveScoreBar,
                positiveEffects = interview.clientPositiveEffects, negativeEffects = interview.clientNegativeEffects };
            LocationScenes.Clips(interview.loveScoreBar.gameObject.AddComponent<AnimationPlayer>(), clientLove.loveMeterAnimationSlideInName);
            conversation.loveScoreController.characterLoveScoreItemsArray = new[] { clientLove };
            LocationScenes.Compromise(interview.problemsController.compromiseGame, conversation.loveScoreController);
            // The information overlay moves the conversation's click-to-continue prompt, a UI element.
            root.characterInterviewController.informationOverlay.conversationClickToContinue.gameObject.AddComponent<RectTransform>();
            // Its feed (the timeline, in its own page) and its bio page (the bio, its tabs and the figure on its pivot) sit in the
            // layout that it slides on and off the screen; each tab opens its page, and the close button closes it.
            UIOfficeInformationOverlay overlay = root.characterInterviewController.informationOverlay;
            overlay.timeline.transform.SetParent(Under<RectTransform>(overlay.layoutRT, "Feed Page"), false);
            overlay.bioRT.SetParent(overlay.layoutRT, false);
            overlay.bioCharacterBodyPivotTransform.SetParent(overlay.bioRT, false);
            overlay.characterBio.transform.SetParent(overlay.bioRT, false);
            overlay.bioTabs.transform.SetParent(overlay.bioRT, false);
            overlay.bioCharacterVisuals.transform.SetParent(overlay.bioCharacterBodyPivotTransform, false);
            overlay.bioCharacterVisuals = LocationScenes.AnimatedFigure(overlay.bioCharacterVisuals);
            overlay.kittybookTabButton.onClick.AddListener(overlay.KittybookTabButtonPressed);
            overlay.bioTabButton.onClick.AddListener(overlay.BioTabButtonPressed);
            overlay.closePopupButton.onClick.AddListener(overlay.CloseAllTabs);
            // Its character changer's two buttons (the client and the other resident) show each one's feed and bio.
            TownScene.Wire(overlay.characterChanger.character1ButtonImage.gameObject, overlay.characterChanger.Character1ButtonPressed);
            TownScene.Wire(overlay.characterChanger.character2ButtonImage.gameObject, overlay.characterChanger.Character2ButtonPressed);
            // The bio tab slides the client's mood bar in with the bar's own player and clip (the filler gave it the strikes' player).
            LocationScenes.Clips(Field(overlay, "moodBarAnimation", overlay.clientMoodRelationshipBar.gameObject.AddComponent<AnimationPlayer>()), "clientMoodBarSlideIn");
            // The bios (the friend picker's, the overlay's) are made as the town's are.
            foreach (UIBio bio in root.GetComponentsInChildren<UIBio>(true))
            {
                Program.Bio(bio);
            }
            // Each tab strip is its owner's own, a row of tab buttons: the lobby's player info (which takes its strip's
            // events from its Awake) keeps the one made first (the filler's, in the gift shop), which moves into it; the bios
            // (five tabs), contacts pages (partner, friends, enemies, acquaintances), case file (problems, advice) and gift shop
            // get theirs.
            foreach (PlayerInfoScreen info in root.GetComponentsInChildren<PlayerInfoScreen>(true))
            {
                info.tabControl.transform.SetParent(info.transform, false);
            }
            foreach (UIBioTabs tabs in root.GetComponentsInChildren<UIBioTabs>(true))
            {
                tabs.tabControl = TabStrip(Under<UITabControl>(tabs, "tabControl"), 5);
            }
            // The contact picker holds its own contacts page (not the friend picker's).
            SelectContactScreen contactPicker = root.characterInterviewController.contactPicker;
            contactPicker.contactsPage = Under<UIContactsPage>(contactPicker, "contactsPage");
            foreach (UIContactsPage contacts in root.GetComponentsInChildren<UIContactsPage>(true))
            {
                contacts.tabControl = TabStrip(Under<UITabControl>(contacts, "tabControl"), 4);
                TownScene.FriendPlans(contacts);
            }
            // The friends topic's picker has its exit button, which backs out of the choice (the story's cancel).
            SelectAquaintenceScreen friendPicker = root.characterInterviewController.scheduleActivityController.selectAcquaintenceScreen;
            Under<Image>(friendPicker, "Friend Picker Exit Button").gameObject.AddComponent<Button>().onClick.AddListener(friendPicker.ExitButtonPressed);
            // The contact picker (a friend in a problem's advice, in coming out) has its exit button too.
            Under<Image>(contactPicker, "Contact Picker Exit Button").gameObject.AddComponent<Button>().onClick.AddListener(contactPicker.ExitButtonPressed);
            // Each picker's client is the office's client figure (the one its conversation puts the client in); its compare view
            // holds the compared resident's figure (a character's rig, its animator and animation), bio and bio tabs.
            foreach (Component picker in new Component[] { friendPicker, contactPicker })
            {
                RectTransform compare = Field<RectTransform>(picker, "characterCompareRT");
                UnityEngine.Object.DestroyImmediate(Field<CharacterVisuals>(picker, "characterVisuals").gameObject);
                Field(picker, "characterVisuals", client.GetComponent<CharacterVisuals>());
                UnityEngine.Object.DestroyImmediate(Field<CharacterVisuals>(picker, "characterPartnerVisuals").gameObject);
                Field(picker, "characterPartnerVisuals", TownScene.Figure(compare, "characterPartnerVisuals"));
                Field<UIBio>(picker, "characterPartnerBio").transform.SetParent(compare, false);
                Field<UIBioTabs>(picker, "characterPartnerBioTabs").transform.SetParent(compare, false);
            }
            // Each picker's compare view has its hide button, and its up and down buttons (in the scroller that it shows with two
            // or more residents on the tab) that step through them.
            friendPicker.hidePartnerButton.onClick.AddListener(friendPicker.HideComparisonButtonPressed);
            PickerScroller(friendPicker, friendPicker.ScrollCharacterUp, friendPicker.ScrollCharacterDown);
            contactPicker.hidePartnerButton.onClick.AddListener(contactPicker.HideComparisonButtonPressed);
            PickerScroller(contactPicker, contactPicker.ScrollCharacterUp, contactPicker.ScrollCharacterDown);
            foreach (UICaseFile caseFile in root.GetComponentsInChildren<UICaseFile>(true))
            {
                caseFile.tabControl = TabStrip(Under<UITabControl>(caseFile, "tabControl"), 2);
            }
            foreach (UIGiftShop shop in root.GetComponentsInChildren<UIGiftShop>(true))
            {
                // The gift picker's strip (a tab for each rarity), list and details' buttons, as the town's gift shop; its own
                // back button goes on without a gift.
                shop.tabControl = Under<UITabControl>(shop, "tabControl");
                TownScene.GiftShop(shop);
                shop.backButton.onClick.AddListener(shop.ContinueWithoutGiftPressed);
            }
            // A friends list's row template, as the town's: its selection button opens the row's character (the pickers
            // take them by it).
            foreach (UIFriendsList list in root.GetComponentsInChildren<UIFriendsList>(true))
            {
                list.friendItemPrefab = TownScene.FriendRow();
            }
            // The schedule talk's activity row (a UI element shown inside a choice button).
            root.characterInterviewController.scheduleActivityController.friendScheduleActivityItemPrefab =
                EngineHost.CreatePrefab("Friend Activity Item", typeof(RectTransform), typeof(UIFriendScheduleActivityItem)).GetComponent<UIFriendScheduleActivityItem>();
            UIFriendScheduleActivityItem activity = root.characterInterviewController.scheduleActivityController.friendScheduleActivityItemPrefab;
            Program.MoodFaces(activity.gameObject);
            // Its place's picture, in a frame of its own that the item shows and hides, or the appointment's icon.
            activity.buildingImage.transform.SetParent(Under<RectTransform>(activity, "Building Frame"), false);
            Program.Icons(Program.Locations, activity.uiBuildingSpriteCollection);
            Program.Icons(new[] { "appointment_icon" }, activity.uiSpriteCollection);
            // The date picker: its schedule page, its confirmation panel (with its buttons) and other character's header as the town's.
            foreach (UISchedulePage page in root.GetComponentsInChildren<UISchedulePage>(true))
            {
                TownScene.SchedulePage(page);
            }
            foreach (UIScheduleDatePicker picker in root.GetComponentsInChildren<UIScheduleDatePicker>(true))
            {
                TownScene.DatePicker(picker);
            }
            // The interview's header box ("Engagement", the activity, ...), which a topic fills before its date picker, is a part
            // of that picker and shows with it.
            root.characterInterviewController.infoMessageBox.transform.SetParent(root.characterInterviewController.scheduleDatePicker.transform, false);
            // The office's own lobby, shown after an interview while other clients wait, is built as the town's, with its
            // own conversation (it puts its clients in the conversation's slots) and the salesman's own offer; its player
            // badge as the town's badges.
            root.lobbyController.conversationTools = Under<ConversationTools>(root.lobbyController, "conversationTools");
            root.lobbyController.lovePotionOptions = Under<UIChoiceBubble>(root.lobbyController, "lovePotionOptions");
            NameBadge badge = root.lobbyController.nameBadgePrefab;
            badge.characterVisualsPrefab = EngineHost.CreatePrefab("Name Badge Avatar", typeof(RectTransform), typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation)).GetComponent<UICharacterVisuals>();
            WeeklyScenes.Badge(badge);
            TownScene.Lobby(root.lobbyController);
            // The residents' moods on its profile pictures (the case file's, the date picker's, the contacts'); the case file's
            // pictures.
            Program.MoodFaces(root.gameObject);
            CaseFilePictures(root.gameObject);
            // The choice buttons' backgrounds (the conversation's, the lobby's).
            Program.ChoiceButtonBackgrounds(root.gameObject, conversation.gameObject);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
    }

    // A case file's new advice row fades as a group (the controllers read the row's own canvas group).
    public static void AdviceRowFades(UICurrentAdviceItem row)
    {
        UnityEngine.Object.DestroyImmediate(row.group.gameObject);
        row.group = row.gameObject.AddComponent<CanvasGroup>();
    }

    // A problem's row in a case file is a button (UICaseFileProblemItemButton.Pressed; the row's own button, which the row
    // turns off after three problem-game mistakes) with five severity icons and a size-change arrow. The unknown-problems
    // row is a hidden template in its own area (which is hidden when there is no unknown problem), in the problems'
    // layout (hidden when there is no problem): the case file shows a copy of it.
    public static void CaseFileProblems(UICaseFileProblems problems)
    {
        problems.unknownProblemsRT.SetParent(problems.problemsLayoutRT, false);
        problems.unknownProblemsItem.transform.SetParent(problems.unknownProblemsRT, false);
        problems.unknownProblemsItem.gameObject.SetActive(false);
        foreach (UICaseFileProblemItem item in new[] { problems.problemPrefab, problems.sovledProblemPrefab, problems.unknownProblemsItem })
        {
            UICaseFileProblemItemButton itemButton = item.gameObject.AddComponent<UICaseFileProblemItemButton>();
            UnityEngine.Object.DestroyImmediate(item.button.gameObject);
            item.button = item.gameObject.AddComponent<Button>();
            item.button.onClick.AddListener(itemButton.Pressed);
            item.problemIndicator.icons = Enumerable.Range(1, 5).Select(i => Under<UIImage>(item.problemIndicator, "Icon " + i)).ToArray();
            // The arrow plays one of its two clips.
            Animation arrow = item.problemIndicator.problemSizeChangedArrowImage.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { "ProblemLevelUp", "ProblemLevelDown" })
            {
                arrow.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
            }
            // The unknown-problems row shows the problem game's three strikes as crosses.
            item.crosses = Enumerable.Range(1, 3).Select(i => Under<Image>(item.crossesParent.transform, "Cross " + i)).ToArray();
            // The "Solved" label is a part of the solved look, shown on a solved problem's row only.
            item.solvedText.transform.SetParent(item.solvedRT, false);
        }
    }

    // A picker's scroller holds its up and down buttons and its count; each button steps to the next resident.
    static void PickerScroller(Component picker, UnityEngine.Events.UnityAction up, UnityEngine.Events.UnityAction down)
    {
        Transform scroller = Field<GameObject>(picker, "scrollCharactersObject").transform;
        GameObject upButton = Field<GameObject>(picker, "scrollCharactersUpButton");
        GameObject downButton = Field<GameObject>(picker, "scrollCharactersDownButton");
        TownScene.Wire(upButton, up);
        TownScene.Wire(downButton, down);
        foreach (Component part in new Component[] { upButton.transform, downButton.transform, Field<TMPro.TextMeshProUGUI>(picker, "characterIndexText") })
        {
            part.transform.SetParent(scroller, false);
        }
    }

    // A case file's pictures by name: a problem row's pips (open, advised on, solved), its severity faces and its size arrow;
    // a problem's place or house, or the job's, the inner type's or a question mark's icon; an advice's place, or its icon (a
    // question mark, the chores', a stop, a taxi).
    public static void CaseFilePictures(GameObject root)
    {
        string[] states = { "", "_orange", "_green" };
        foreach (UICaseFileProblems problems in root.GetComponentsInChildren<UICaseFileProblems>(true))
        {
            foreach (UICaseFileProblemItem item in new[] { problems.problemPrefab, problems.sovledProblemPrefab, problems.unknownProblemsItem })
            {
                Program.Icons(states.Select(state => "problem_pip" + state), item.problemPip);
                Program.Icons(states.Select(state => "problem_pip_glow" + state), item.problemPipGlow);
                Program.Icons(new[] { "angry_2", "neutral" }, item.problemIndicator.icons);
                Program.Icons(new[] { "arrow_down_chart", "arrow_up_chart" }, item.problemIndicator.problemSizeChangedArrowImage);
            }
            Program.Icons(Program.Locations, problems.uiBuildingSpriteCollection);
            Program.Icons(new[] { "occupation", "inner_type", "Question" }, problems.commonUISpriteCollection);
        }
        foreach (UIAdviceOverview advice in root.GetComponentsInChildren<UIAdviceOverview>(true))
        {
            Program.Icons(Program.Column("places", 2), advice.buildingUISpriteCollection);
            Program.Icons(new[] { "Question", "options", "cancel", "taxi" }, advice.commonUISpriteCollection);
        }
    }

    // The love meter: five coloured bands and a problem pip template (its pip image and the pip's glow).
    static UITabControl TabStrip(UITabControl strip, int tabs)
    {
        strip.gameObject.AddComponent<HorizontalLayoutGroup>();
        strip.buttons = Enumerable.Range(1, tabs).Select(i => Under<Image>(strip, "Tab " + i).gameObject.AddComponent<Button>()).ToArray();
        return strip;
    }

    public static void LoveMeter(UIMoodRelationshipBar bar)
    {
        UILoveMeter meter = Field<UILoveMeter>(bar, "loveMeter");
        Field<Image[]>(meter, "moodCategoryBars", Enumerable.Range(1, 5).Select(i => Under<Image>(meter, "Band " + i)).ToArray());
        GameObject pip = Field<GameObject>(meter, "problemIndicator");
        UIImage image = Under<UIImage>(pip.transform, "Pip");
        image.transform.SetAsFirstSibling();
        UIImage glow = Under<UIImage>(image, "Glow");
        glow.transform.SetAsFirstSibling();
        // The pip and its glow show a problem not yet advised on, or advised on (orange).
        Program.Icons(new[] { "problem_pip", "problem_pip_orange" }, image);
        Program.Icons(new[] { "problem_pip_glow", "problem_pip_glow_orange" }, glow);
        // Its relationship level's icon is its own picture (the salon's had the styles screen's type picture).
        UIImage icon = Field(meter, "loveScoreIcon", Program.Own(Field<UIImage>(meter, "loveScoreIcon"), meter, "loveScoreIcon"));
        Program.Icons(Program.Relationships, icon);
    }

    static T Field<T>(object owner, string name, T value = null) where T : class
    {
        FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (value != null)
        {
            field.SetValue(owner, value);
        }
        return (T)field.GetValue(owner);
    }

    // A character slot: the character's rig (one sprite renderer a part), its animator and animation; hidden until
    // a story puts a character in it.
    static ConversationCharacter Slot(SceneConversationHandler conversation, string name)
    {
        GameObject go = EngineHost.CreateSceneObject(name, typeof(ConversationCharacter), typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(conversation.transform, false);
        // Its figure is rigged with the character art, as a location's are (its collections held no art).
        LocationScenes.Rig(go.GetComponent<CharacterVisuals>());
        ConversationCharacter slot = go.GetComponent<ConversationCharacter>();
        slot.nameIdentifier = name;
        go.SetActive(false);
        return slot;
    }

    // A scene object of that component, filled, under a parent.
    static T Under<T>(Component parent, string name) where T : Component
    {
        Component c = EngineHost.CreateSceneObject(typeof(T), name);
        c.transform.SetParent(parent.transform, false);
        return (T)c;
    }
}
