// The host's part for the "Location" scene: the scene data that its scene file would hold and that the filler
// can't guess (EngineHost.RegisterScene). The scene's one conversation handler, whose character slots, speech
// bubbles and choice buttons every conversation controller shares; the cat bonus on a clickable object; each
// controller's story (its inspector field storyName); the partner-panic controllers under the partner chat; the
// "Home_Location" scene that loads a house's background.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class LocationScenes
{
    // The partner panics that the partner chat holds, with their stories.
    static readonly (Type controller, string story)[] PartnerPanics =
    {
        (typeof(PartnerArgumentController), "panic - argument"),
        (typeof(PipeProblemsController), "panic - pipe problems"),
        (typeof(OpenLockController), "panic - open lock"),
        (typeof(ScratchTheItchController), "panic - scratch the itch"),
        (typeof(JarOpenerController), "panic - jar opener"),
        (typeof(InsectController), "panic - hidden insects"),
        (typeof(SmoothieMakerController), "panic - smoothie"),
        (typeof(LocateTheItemController), "panic - locate the item"),
        (typeof(FirstFartController), "panic - first fart"),
        (typeof(WireWorriesController), "panic - wire worries"),
    };

    public static void Register()
    {
        EngineHost.RegisterScene("Location", scene =>
        {
            EngineHost.CreateSceneObject("CatBonus", typeof(CatBonus), typeof(SceneButton));
            SceneConversationHandler conversation = EngineHost.CreateSceneObject<SceneConversationHandler>("Conversation");
            ConversationCharacter[] slots = new[] { "client", "friend", "other" }.Select(name => Slot(conversation, name)).ToArray();
            conversation.conversationCharacterArray = slots;
            conversation.conversationTools.characters = slots;
            conversation.conversationTools.speechBubbles = new[] { "client", "friend", "other", "player" }
                .Select(name => Under<UISpeechBubble>(conversation.conversationTools, name + " bubble")).ToArray();
            foreach (UISpeechBubble bubble in conversation.conversationTools.speechBubbles)
            {
                bubble.nameIdentifier = bubble.name.Split(' ')[0];
                bubble.gameObject.SetActive(false);
            }
            conversation.choiceBubble.buttons = Enumerable.Range(1, 6).Select(i => Under<UIChoiceButton>(conversation.choiceBubble, "Choice " + i)).ToArray();
            // An answer's picture: a mood, a personality trait's end, or a sign.
            Program.Icons(Program.Moods.Concat(Program.Traits).Concat(Program.Horoscopes), conversation.choiceBubble.buttons.Select(button => button.answerImage).ToArray());
            ConversationPresses(conversation);
            // The label that marks an answer as the truth or a lie.
            conversation.choiceBubble.truthOrLieItemPrefab = EngineHost.CreatePrefab("Truth Or Lie", typeof(RectTransform), typeof(UIChoiceBubbleTruthOrLie));
            Program.Icons(new[] { "truth_icon", "lie_icon" }, conversation.choiceBubble.truthOrLieItemPrefab.GetComponent<UIChoiceBubbleTruthOrLie>().iconImage);

            LocationSceneRoot root = EngineHost.CreateSceneObject<LocationSceneRoot>(typeof(LocationSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            // The location art's parents keep its sprites on their layers; the date banner has a backing image.
            root.sceneBackgroundGO.AddComponent<SetSortingLayer>();
            root.sceneForegroundGO.AddComponent<SetSortingLayer>();
            root.commonUI.dateBacking.AddComponent<UnityEngine.UI.Image>();
            PersonalityIcons(root.commonUI.clientPersonalityIcons);
            PersonalityIcons(root.commonUI.candidatePersonalityIcons);
            // The scene's camera is its main camera.
            root.mainCamera.tag = "MainCamera";
            root.partnerChatController.storyName = "partner chat";
            root.makeFriendsController.storyName = "make friends";
            root.engagementController.storyName = "engagement";
            root.weddingController.storyName = "wedding";
            root.happyEverAfterController.storyName = "happy ever after";
            root.comingOutController.storyName = "coming out";
            root.friendChatController.storyName = "friend chat";
            root.friendConfrontationController.storyName = "friend confrontation";
            root.friendReconciliationController.storyName = "friend reconciliation";
            root.confrontationController.storyName = "confrontation";
            // The save-relationship quiz's hint button shows while its answers do, with its price on it.
            ConfrontationGame quiz = root.confrontationController.confrontationGame;
            quiz.cheatButtonObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(quiz.Cheat);
            quiz.cheatButtonCostText.transform.SetParent(quiz.cheatButtonObject.transform, false);
            root.partnerPersonalityController.storyName = "partner personality reveal";
            root.jobInterviewController.storyName = "job interview";
            // The interviewer's impression face plays its own clips.
            Impression impression = root.jobInterviewController.impression;
            impression.gameObject.AddComponent<Animation>();
            impression.anim = impression.gameObject.AddComponent<AnimationPlayer>();
            Clips(impression.anim, "Show Impression", "Hide Impression", "Impression Changed");
            Program.Icons(Program.Moods, impression.faceImage);
            root.salonController.storyName = "salon";
            // The home's framed portraits hold the couple's figures: the single portrait (its scale, its zoom, the two
            // figures) and the dual one (its scale, a zoom for each figure), hidden until a home's wall shows one.
            HomePictureFrameController frames = root.pictureFrameController;
            frames.client = FrameFigure(frames.client, frames.zoomParent);
            frames.partner = FrameFigure(frames.partner, frames.zoomParent);
            frames.client2 = FrameFigure(frames.client2, frames.clientZoom);
            frames.partner2 = FrameFigure(frames.partner2, frames.partnerZoom);
            frames.zoomParent.transform.SetParent(frames.singlePortraitScaleRT, false);
            frames.singlePortraitScaleRT.SetParent(frames.singlePortrait.transform, false);
            frames.clientZoom.transform.SetParent(frames.dualPortraitScaleRT, false);
            frames.partnerZoom.transform.SetParent(frames.dualPortraitScaleRT, false);
            frames.dualPortraitScaleRT.SetParent(frames.dualPortrait.transform, false);
            frames.singlePortrait.SetActive(false);
            frames.dualPortrait.SetActive(false);
            foreach ((Type controller, string story) panic in PartnerPanics)
            {
                Under<LocationConversationController>(root.partnerChatController, panic.story, panic.controller).storyName = panic.story;
            }
            NPCPanics(root, slots[2]);
            // The controllers show the client and the other character in the first two slots.
            foreach (LocationConversationController controller in root.GetComponentsInChildren<LocationConversationController>(true))
            {
                UnityEngine.Object.DestroyImmediate(controller.clientVisuals.gameObject);
                UnityEngine.Object.DestroyImmediate(controller.friendVisuals.gameObject);
                controller.clientVisuals = slots[0].GetComponent<CharacterVisuals>();
                controller.friendVisuals = slots[1].GetComponent<CharacterVisuals>();
            }
            StoryNodeGames(root, conversation);
            LocationEvents(root);
            // The game machines wait hidden until a story shows them.
            foreach (FruitMachine machine in scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<FruitMachine>(true)))
            {
                FruitMachineReels(machine, root.mainCamera);
                machine.gameObject.SetActive(false);
            }
            HideGameMachines(scene);
            // The residents' moods on its profile pictures (the case file's, the date picker's); the case file's pictures.
            Program.MoodFaces(root.gameObject);
            OfficeScene.CaseFilePictures(root.gameObject);
            // The choice buttons' backgrounds (the conversation's, the games').
            Program.ChoiceButtonBackgrounds(root.gameObject, conversation.gameObject);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });

        EngineHost.RegisterScene("Character Results", scene =>
        {
            CharacterResultsSceneRoot root = EngineHost.CreateSceneObject<CharacterResultsSceneRoot>(typeof(CharacterResultsSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            root.sceneBackgroundGO.AddComponent<SetSortingLayer>();
            root.sceneForegroundGO.AddComponent<SetSortingLayer>();
            // The couple on the stage: each figure the results screen draws is the one that the root animates.
            RelationshipUpdateScreen results = root.resultsUpdate;
            UnityEngine.Object.DestroyImmediate(root.characterAnimator1.gameObject);
            UnityEngine.Object.DestroyImmediate(root.characterAnimator2.gameObject);
            UnityEngine.Object.DestroyImmediate(results.clientVisuals.gameObject);
            UnityEngine.Object.DestroyImmediate(results.candidateVisuals.gameObject);
            results.clientVisuals = Figure(root, "client");
            results.candidateVisuals = Figure(root, "candidate");
            root.characterAnimator1 = results.clientVisuals.GetComponent<CharacterAnimator>();
            root.characterAnimator2 = results.candidateVisuals.GetComponent<CharacterAnimator>();
            OfficeScene.LoveMeter(results.clientRelationshipBar);
            OfficeScene.LoveMeter(results.candidateRelationshipBar);
            // The level's change shows the relationship's new level (or its end).
            Program.Icons(Program.Relationships.Concat(Program.Friendships).Append("heart_broken"), results.topLevelIndicator.iconImage, results.bottomLevelIndicator.iconImage);
            WeeklyScenes.Badge(results.nameBadgeAnim.nameBadge);
            // The results' continue button is the root's (it ends the results and goes back to the town).
            results.continueButton.onClick.AddListener(root.ContinueButtonPressed);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });

        HomeLocation();

        // The mini-games' rounds panel: a light for each of up to three rounds, each with its lit image.
        EngineHost.RegisterPrefab("Game Rounds UI", go =>
        {
            UIGameRounds rounds = go.GetComponent<UIGameRounds>();
            rounds.lightsArray = Enumerable.Range(1, 3).Select(i => Child(rounds.uiParentRT.gameObject, "Light " + i)).ToArray();
            rounds.lightOnImageArray = rounds.lightsArray.Select(light => Child(light, "On", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        }, typeof(UIGameRounds));
        EngineHost.RegisterPrefab("Gift Unlock", GiftUnlockPrefab, typeof(RectTransform), typeof(GiftUnlock));
    }

    // What the player presses in a conversation: the next button reads on (hidden until a held line shows it), each
    // choice is a button that answers it.
    public static void ConversationPresses(SceneConversationHandler conversation)
    {
        conversation.conversationTools.nextButton.onClick.AddListener(conversation.conversationTools.NextButtonPressed);
        conversation.conversationTools.nextButton.gameObject.SetActive(false);
        UIChoiceBubble bubble = conversation.choiceBubble;
        UnityEngine.Events.UnityAction[] answers = { bubble.Button1Clicked, bubble.Button2Clicked, bubble.Button3Clicked, bubble.Button4Clicked, bubble.Button5Clicked, bubble.Button6Clicked };
        for (int i = 0; i < answers.Length; i++)
        {
            bubble.buttons[i].gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(answers[i]);
        }
    }

    // The NPC panics that the NPC location chat holds, with their stories: three mini-games and the moral dilemma
    // (the chat's dilemma story). The photofit's subject runs across the screen on a clip of its own.
    static void NPCPanics(LocationSceneRoot root, ConversationCharacter subjectSlot)
    {
        (Type controller, string story)[] panics =
        {
            (typeof(CustomerFeedbackController), "npc panic - customer feedback"),
            (typeof(IDTheTypeController), "npc panic - id the type"),
            (typeof(PhotofitController), "npc panic - photofit"),
            (typeof(MoralDilemmaController), root.npcLocationChatController.dilemmaStoryName),
        };
        foreach ((Type controller, string story) panic in panics)
        {
            NPCPanicConversationController controller = Under<NPCPanicConversationController>(root.npcLocationChatController, panic.story, panic.controller);
            controller.storyName = panic.story;
            controller.playerCanEarnGift = true;
        }
        root.npcLocationChatController.GetComponentInChildren<PhotofitController>(true).runAcrossScreenAnim = new AnimationClip { name = "characterAnim_runAcrossScreen", length = 2f };
        // The third slot, where the photofit's subject stands, plays that clip and moves off the screen.
        Clips(subjectSlot.gameObject.AddComponent<AnimationPlayer>(), "characterAnim_offscreen");
    }

    // The gift found at a place: the box (closed and open), the gift on its pivot, its name, its rarity's label (a
    // gradient for each of the three rarities) and stars, the glow and its rays, the button over the whole screen.
    public static void GiftUnlockPrefab(GameObject go)
    {
        GiftUnlock gift = go.GetComponent<GiftUnlock>();
        gift.rarityTextGradientArray = Enumerable.Range(1, 3).Select(i => ScriptableObject.CreateInstance<TMPro.TMP_ColorGradient>()).ToArray();
        gift.rarityStarArray = Enumerable.Range(1, 3).Select(i => Child(gift.rarityParentRT.gameObject, "Star " + i, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        gift.rayImageArray = Enumerable.Range(1, 4).Select(i => Child(gift.boxOpenParentRT.gameObject, "Ray " + i, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        gift.fullscreenButton.name = "Gift Unlock Button";
        Program.Stretch(gift.fullscreenButton.transform);
        TownScene.GiftPicture(gift.giftItemPivot);
        gift.fullscreenButton.onClick.AddListener(gift.FullscreenButtonPressed);
    }

    // The bingo machine and the wheels wait hidden, their buttons with them, until a story shows them.
    static void HideGameMachines(Scene scene)
    {
        foreach (GameObject go in scene.GetRootGameObjects())
        {
            foreach (Component machine in go.GetComponentsInChildren<BingoBallsMachine>(true).Concat<Component>(go.GetComponentsInChildren<WheelOfFortune>(true)))
            {
                machine.gameObject.SetActive(false);
            }
        }
    }

    // The compromise game (the office's, an intervention's): a meter bar 600 wide whose indicator sweeps its inner area,
    // nine point pips, its stop and cheat buttons, and its mood points flying from the scene's love meter into the game's
    // own results bar.
    public static void Compromise(CompromiseGame compromise, SceneLoveScoreController loveScores)
    {
        CompromiseGameGolfMeter meter = compromise.golfMeter;
        meter.barRT.sizeDelta = meter.innerAreaRT.sizeDelta = meter.redAreaRT.sizeDelta = new Vector2(600f, 40f);
        // The meter's pictures: the bar, red under it all, the areas that the game sizes and centres on one place each
        // round, and the indicator; the game draws on a canvas over the screen, its units the screen's (a location's
        // camera would make them 150 times as wide).
        compromise.gameObject.AddComponent<Canvas>();
        foreach (RectTransform part in new[] { meter.barRT, meter.redAreaRT, meter.orangeAreaRT, meter.yellowAreaRT, meter.greenAreaRT, meter.pinkAreaRT, meter.indicatorRT })
        {
            part.gameObject.AddComponent<UnityEngine.UI.Image>().sprite = new Sprite { name = part.name };
        }
        compromise.miniGameResultsBar.pointImages = Enumerable.Range(1, 9).Select(i => Under<UnityEngine.UI.Image>(compromise.miniGameResultsBar, "Point " + i)).ToArray();
        Under<UnityEngine.UI.Image>(compromise, "Stop Button").gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(compromise.StopIndicatorPressed);
        compromise.cheatButton.AddComponent<UnityEngine.UI.Image>();
        compromise.cheatButton.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(compromise.Cheat);
        compromise.miniGameBarUpdater.resultBar = compromise.miniGameResultsBar;
        compromise.miniGameBarUpdater.loveScoreController = loveScores;
        // Hidden until an advice is chosen (the game shows itself as it fills).
        compromise.gameObject.SetActive(false);
    }

    // The location events that the office books or the simulation raises (intervention, affair resolution, town
    // inspection): each controller's story and the parts of its games that the filler can't guess.
    static void LocationEvents(LocationSceneRoot root)
    {
        root.interventionController.storyName = "intervention";
        Compromise(root.interventionController.compromiseGame, root.commonUI.loveScoreController);
        // The partner's case file slides in with its one clip and shows the new advice on its advice page, an advice row
        // fading as a group; its problems page (which it fills first) as the office's.
        InterventionConversationController intervention = root.interventionController;
        OfficeScene.CaseFileProblems(intervention.caseFile.problemsPage);
        intervention.caseFileAnimation = intervention.caseFile.gameObject.AddComponent<AnimationPlayer>();
        Clips(intervention.caseFileAnimation, "Case File Slide");
        OfficeScene.AdviceRowFades(intervention.caseFileAdvice.adviceOverview.itemPrefab);

        root.affairController.storyName = "affair resolution";

        // The level-up talks' gift box: one handler of the gift nodes, which it takes for the story manager as it wakes,
        // shared by the engagement, the wedding and happy ever after.
        SceneGiftHandler gifts = Under<SceneGiftHandler>(root, "Gifts");
        SceneGiftHandler Shared(SceneGiftHandler own)
        {
            if (own != null)
            {
                UnityEngine.Object.DestroyImmediate(own.gameObject);
            }
            return gifts;
        }
        root.engagementController.giftHandler = Shared(root.engagementController.giftHandler);
        root.weddingController.giftHandler = Shared(root.weddingController.giftHandler);
        root.happyEverAfterController.giftHandler = Shared(root.happyEverAfterController.giftHandler);

        // The town inspection: its story, and its own date picker for the next inspection, with its schedule page as the
        // town's.
        root.townInspectionController.storyName = "town inspection";
        UIScheduleDatePicker picker = root.townInspectionController.schedulePicker.scheduleDatePicker;
        picker.gameObject.SetActive(false);   // hidden until its story node shows it
        TownScene.SchedulePage(picker.uiSchedulePage);
        TownScene.DatePicker(picker);
    }

    // The love meters that a story's love change slides in (the client's and the other character's, as the slots
    // name them), each with its slide clip and its hearts and clouds; the handlers of the story-node games beside
    // the conversation (the lie wheel beside the love meters it hides, the scenario's wheel beside the conversation
    // tools, the pinball machine under the root, the topic machines), each on the scene's own machine; the partner
    // chat's date picker.
    static void StoryNodeGames(LocationSceneRoot root, SceneConversationHandler conversation)
    {
        SceneLoveScoreController love = conversation.loveScoreController;
        love.characterLoveScoreItemsArray = new[] { ("client", root.commonUI.moodBarClient), ("friend", root.commonUI.moodBarPartner) }.Select(meter =>
        {
            OfficeScene.LoveMeter(meter.Item2);
            SceneCharacterLoveScoreItems items = new SceneCharacterLoveScoreItems { identifier = meter.Item1, loveMeter = meter.Item2 };
            items.loveMeterAnimationSlideInName = meter.Item1 + "MoodBarSlideIn";
            Clips(meter.Item2.gameObject.AddComponent<AnimationPlayer>(), items.loveMeterAnimationSlideInName);
            items.positiveEffects = meter.Item1 == "friend" ? root.candidatePositiveEffects : Under<PositiveScoringEffects>(root, "clientPositiveEffects");
            items.negativeEffects = meter.Item1 == "friend" ? root.candidateNegativeEffects : Under<NegativeScoringEffects>(root, "clientNegativeEffects");
            return items;
        }).ToArray();
        root.commonUI.loveScoreController = love;
        SceneWheelOfMisfortuneHandler lie = love.gameObject.AddComponent<SceneWheelOfMisfortuneHandler>();
        lie.conversationTools = conversation.conversationTools;
        lie.wheelOfFortune = root.commonUI.wheelOfFortune;
        SceneScenarioHandler scenario = conversation.conversationTools.gameObject.AddComponent<SceneScenarioHandler>();
        scenario.scenarioScoringBar = root.commonUI.scenarioScoringBar;
        Program.Icons(new[] { "point_red", "point_orange" }, scenario.scenarioScoringBar.penaltyPipObject);
        ScoringBar(scenario.scenarioScoringBar);
        scenario.wheelOfDestiny = root.commonUI.wheelOfFortune;
        scenario.loveScoreController = love;
        Under<ScenePinballMachineHandler>(root, "Pinball");
        conversation.gameObject.AddComponent<SceneFruitMachineHandler>().fruitMachine = root.friendReconciliationController.fruitMachine;
        BingoMachine(root.partnerChatController.bingoBallsHandler.bingoBalls);
        Wheel(root.commonUI.wheelOfFortune);
        // The food topic's dish picture, a UI element that its choice button holds.
        root.partnerChatController.foodChatSubController.foodImagePrefab.gameObject.AddComponent<RectTransform>();
        // The partner chat's date picker (for hypnotherapy) is made as the office's.
        UIScheduleDatePicker picker = root.partnerChatController.schedulePicker.scheduleDatePicker;
        picker.gameObject.SetActive(false);   // hidden until its story node shows it
        TownScene.SchedulePage(picker.uiSchedulePage);
        TownScene.DatePicker(picker);
        // Its "Hypnotherapy" header box, which every chat fills, is a part of that picker and shows with it.
        root.partnerChatController.scheduleInfoMessageBox.transform.SetParent(picker.transform, false);
    }

    // The town inspection's picks: three characters, or three couples (two figures each), each a choice button (a tap picks
    // it) with its result icon.
    static void TownInspectionObjectsPrefab(GameObject go)
    {
        TownInspectionObjects objects = go.GetComponent<TownInspectionObjects>();
        objects.characterButtons = Enumerable.Range(1, 3).Select(i => Pick(objects, objects.chooseCharacterRT, "Character " + i, i - 1)).ToArray();
        objects.characterButtonIcons = objects.characterButtons.Select(button => Part<UIImage>(button.transform, "Icon")).ToArray();
        objects.characterVisuals = Enumerable.Range(1, 3).Select(i => PictureFigure(objects.chooseCharacterRT, "Character Figure " + i)).ToArray();
        objects.coupleButtons = Enumerable.Range(1, 3).Select(i => Pick(objects, objects.chooseCoupleRT, "Couple " + i, i - 1)).ToArray();
        objects.coupleButtonIcons = objects.coupleButtons.Select(button => Part<UIImage>(button.transform, "Icon")).ToArray();
        objects.coupleVisuals = Enumerable.Range(1, 6).Select(i => PictureFigure(objects.chooseCoupleRT, "Couple Figure " + i)).ToArray();
        Program.Icons(Program.Ticks, objects.characterButtonIcons.Concat(objects.coupleButtonIcons).ToArray());
        Program.ChoiceButtonBackgrounds(go);
        // While a pick's result shows, an image the screen's size over the picks takes every tap.
        Program.ScreenCover(objects.characterInputCover.gameObject);
        Program.ScreenCover(objects.coupleInputCover.gameObject);
    }

    // A choice button that picks the index'th.
    static UIChoiceButton Pick(TownInspectionObjects objects, Transform parent, string name, int index)
    {
        UIChoiceButton button = Part<UIChoiceButton>(parent, name, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
        button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => objects.ButtonChosen(index));
        return button;
    }

    static UICharacterVisuals PictureFigure(Transform parent, string name)
    {
        UICharacterVisuals figure = Part<UICharacterVisuals>(parent, name, typeof(CharacterAnimator), typeof(CharacterAnimation));
        Program.Figure(figure);
        return figure;
    }

    // A part of a prefab holding those components, filled as the prefab holds it.
    static T Part<T>(Transform parent, string name, params Type[] more) where T : Component
    {
        GameObject go = EngineHost.CreatePrefab(name, more.Prepend(typeof(T)).Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>();
    }

    // The home location: one root that is both the loaded scene's root and the house's controller, which loads the
    // house's background (Home_Location_BG_n) into its own parent inside the background that the location takes.
    static void HomeLocation()
    {
        EngineHost.RegisterScene("Home_Location", scene =>
        {
            GameObject go = EngineHost.CreateSceneObject("Home_Location", typeof(LoadedSceneRoot), typeof(HomeSceneController));
            go.GetComponent<HomeSceneController>().houseBackgroundParentGO.transform.SetParent(go.GetComponent<LoadedSceneRoot>().backgroundParentGO.transform, false);
        });
    }

    // The bingo machine: its clips (the drum's entry and the exit), the middle button's light and presses, the couple's
    // figures, the ball template (a button under a cover that breaks open, fading out as a whole).
    static void BingoMachine(BingoBallsMachine machine)
    {
        Clips(machine.animPlayer, "LoveEggsEnter", "LoveEggsExit");
        machine.middleButtonLight.gameObject.AddComponent<UnityEngine.UI.Image>();
        machine.middleButton.onClick.AddListener(machine.StartButtonPressed);
        machine.leftCharacterVisuals = AnimatedFigure(machine.leftCharacterVisuals);
        machine.rightCharacterVisuals = AnimatedFigure(machine.rightCharacterVisuals);
        Program.Icons(Program.Relationships, machine.relationshipLevelImage);
        BingoBall ball = machine.bingoBallPrefab;
        ball.gameObject.AddComponent<CanvasGroup>();
        // A ball shows its topic's picture.
        Program.Icons(new[] { "chores_icon", "interest", "occupation", "horoscope", "hair_style", "clothing", "facial_hair", "inner_type_gameshow", "pleasure",
            "personality", "activity", "controlled", "extrovert", "experimental", "spicy", "lie", "weather", "food_icon" }, ball.image);
        ball.revealEffect.gameObject.AddComponent<CanvasGroup>();
        ball.button.onClick.AddListener(ball.OnEggButtonPressed);
        // The paid redraw (shown once the reserve is full) is a button with its price on it.
        machine.cheatButton.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(machine.CheatButtonPressed);
        machine.cheatText.transform.SetParent(machine.cheatButton.transform, false);
        BingoDrum(machine);
    }

    // The bingo machine's physics, in the canvas's pixels (a hundredth of a world unit): the drum, a ring of radius 300
    // that turns on its own kinematic body, round the balls' places; each ball a body with a circle of radius 50. Right of
    // the drum the chute, a tube between two walls (the slide), whose entry at its top faces down into it; across it, from
    // the bottom up, the blockers of the three choices' places, the reserve's blocker, the return's blocker; the triggers
    // that take a ball into the chosen balls' parent (the tube's top), that hold its rotation (the tube below it), that
    // send a ball back (under the tube) through the entry above the drum, and the drum's middle.
    static void BingoDrum(BingoBallsMachine machine)
    {
        machine.transform.localScale = Vector3.one * 0.01f;
        GameObject basket = machine.basket.gameObject;
        UnityEngine.Object.DestroyImmediate(basket.GetComponent<Collider2D>());
        EdgeCollider2D ring = basket.AddComponent<EdgeCollider2D>();
        ring.points = Enumerable.Range(0, 33).Select(i => (Vector2)(Quaternion.Euler(0f, 0f, i * 360f / 32f) * Vector3.up * 300f)).ToArray();
        machine.basket.collider = ring;
        (basket.GetComponent<Rigidbody2D>() ?? basket.AddComponent<Rigidbody2D>()).bodyType = RigidbodyType2D.Kinematic;
        BingoBall ball = machine.bingoBallPrefab;
        UnityEngine.Object.DestroyImmediate(ball.collider.gameObject);
        UnityEngine.Object.DestroyImmediate(ball.rigidbody2D.gameObject);
        ball.collider = ball.gameObject.AddComponent<CircleCollider2D>();
        ball.collider.radius = 50f;
        ball.rigidbody2D = ball.gameObject.AddComponent<Rigidbody2D>();
        ball.button.name = "Bingo Ball Button";
        machine.slideEntryTransform.localPosition = new Vector3(450f, 350f, 0f);
        machine.slideEntryTransform.localEulerAngles = new Vector3(0f, 0f, 180f);
        machine.ballEntryTransform.localPosition = new Vector3(0f, 380f, 0f);
        machine.ballEntryTransform.localEulerAngles = new Vector3(0f, 0f, 180f);
        foreach (Collider2D plain in new[] { machine.reserveEggsBlocker, machine.ballReturnBlocker, machine.changeParentTrigger, machine.freezeRotationTrigger, machine.ballReturnTrigger, machine.basketTrigger })
        {
            UnityEngine.Object.DestroyImmediate(plain.gameObject);
        }
        machine.slideColliders = new[] { 390f, 510f }.Select(x => BingoEdge(machine, "Slide Wall", new Vector2(x, 400f), new Vector2(x, -600f))).ToArray();
        machine.eggBlockingColliders = new[] { -350f, -250f, -150f }.Select(y => BingoEdge(machine, "Choice Blocker", new Vector2(390f, y), new Vector2(510f, y))).ToArray();
        machine.reserveEggsBlocker = BingoEdge(machine, "Reserve Blocker", new Vector2(390f, -50f), new Vector2(510f, -50f));
        machine.ballReturnBlocker = BingoEdge(machine, "Return Blocker", new Vector2(390f, -420f), new Vector2(510f, -420f));
        machine.changeParentTrigger = BingoBox(machine, "Chute Top", new Vector2(390f, 300f), new Vector2(510f, 400f));
        machine.freezeRotationTrigger = BingoBox(machine, "Chute", new Vector2(390f, -400f), new Vector2(510f, 300f));
        machine.ballReturnTrigger = BingoBox(machine, "Chute Bottom", new Vector2(390f, -560f), new Vector2(510f, -480f));
        CircleCollider2D middle = Child(machine.gameObject, "Drum Middle", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
        middle.radius = 200f;
        middle.isTrigger = true;
        machine.basketTrigger = middle;
    }

    static Collider2D BingoEdge(BingoBallsMachine machine, string name, Vector2 from, Vector2 to)
    {
        EdgeCollider2D edge = Child(machine.gameObject, name, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>();
        edge.points = new[] { from, to };
        return edge;
    }

    static Collider2D BingoBox(BingoBallsMachine machine, string name, Vector2 min, Vector2 max)
    {
        PolygonCollider2D box = Child(machine.gameObject, name, typeof(PolygonCollider2D)).GetComponent<PolygonCollider2D>();
        box.points = new[] { min, new Vector2(min.x, max.y), max, new Vector2(max.x, min.y) };
        box.isTrigger = true;
        return box;
    }

    // The wheel (of misfortune, of destiny): its entry clip; twelve segments and six larger ones on the turning pivot,
    // a peg on the rim at each segment's edge (a unit and a half from the centre, as the arrow's reach is counted in
    // world units); the arrow above the top peg, a trigger on its own body, that the pegs tick past; its buttons.
    static void Wheel(WheelOfFortune wheel)
    {
        Clips(wheel.gameObject.AddComponent<AnimationPlayer>(), "Wheel Enter");
        // The centre lamp's colour for each kind of segment the arrow stops on.
        wheel.fabulousColor = new Color(1f, 0.4f, 0.8f);
        wheel.goodColor = new Color(0.3f, 0.8f, 0.3f);
        wheel.neutralColor = new Color(1f, 0.9f, 0.2f);
        wheel.poorColor = new Color(1f, 0.6f, 0.2f);
        wheel.badColor = new Color(0.9f, 0.2f, 0.2f);
        // Its centre icon for the segment's prize (coins) or content (the lie wheel's, the wheel of destiny's).
        Program.Icons(new[] { "coin", "good_icon", "bad_icon", "kick", "heart_wheel_segment", "heart_broken", "wheel_green_icon", "wheel_orange_icon",
            "wheel_nudge_icon", "wheel_purple_icon", "wheel_red_icon" }, wheel.wheelCenterIconImage);
        wheel.wheel.wheel = wheel;
        Transform pivot = wheel.wheel.pivot;
        wheel.segmentArray = Segments(pivot, 12);
        wheel.smallerSegmentArray = Segments(pivot, 6);
        // Each segment content is a UI object (laid out in its segment's contentRT, turned with it) and its coins label
        // sits in its coins badge, which shows only where the segment pays.
        foreach (WheelOfFortuneSegmentContent content in wheel.segmentManager.GetComponentsInChildren<WheelOfFortuneSegmentContent>(true))
        {
            content.gameObject.AddComponent<RectTransform>();
            // It is its pool's template, hidden; the pool's copies show in the segments.
            content.gameObject.SetActive(false);
            content.coinsText.transform.SetParent(content.coinsParentRT, false);
        }
        for (int i = 0; i < 12; i++)
        {
            GameObject peg = Child(pivot.gameObject, "Peg " + (i + 1), typeof(CircleCollider2D));
            peg.transform.localPosition = Quaternion.Euler(0f, 0f, i * 30f) * new Vector3(0f, 1.5f, 0f);
            peg.GetComponent<CircleCollider2D>().radius = 0.1f;
        }
        wheel.arrow.wheel = wheel;
        wheel.arrow.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        wheel.arrow.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        wheel.arrow.GetComponent<CircleCollider2D>().isTrigger = true;
        wheel.arrow.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // Its buttons: Spin (its label's own object, in the spin button that the wheel hides), continue (after the result),
        // back (before the spin), the paid respin (after a loss, its price on it).
        wheel.spinButtonText.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(wheel.SpinWheelButton);
        wheel.spinButtonText.transform.SetParent(wheel.spinWheelButton.transform, false);
        wheel.continueButton.onClick.AddListener(wheel.ContinueButtonPressed);
        wheel.backButton.onClick.AddListener(wheel.BackButtonPressed);
        wheel.cheatButton.onClick.AddListener(wheel.CheatButtonPressed);
        wheel.cheatCostText.transform.SetParent(wheel.cheatButton.transform, false);
    }

    // The scenario's progress bar: its colour for each round's result (and for a round still to come), a row of twelve
    // segments and one of six in its background, each a picture that its round's result tints.
    static void ScoringBar(UIScenarioScoringBar bar)
    {
        bar.fabulousColor = new Color(1f, 0.4f, 0.8f);
        bar.goodColor = new Color(0.3f, 0.8f, 0.3f);
        bar.averageColor = new Color(1f, 0.9f, 0.2f);
        bar.poorColor = new Color(1f, 0.6f, 0.2f);
        bar.badColor = new Color(0.9f, 0.2f, 0.2f);
        bar.emptyColor = Color.gray;
        bar.itemArrayTwelveSegments = BarSegments(bar, 12);
        bar.itemArraySixSegments = BarSegments(bar, 6);
    }

    static UIScenarioScoringBarItem[] BarSegments(UIScenarioScoringBar bar, int count)
    {
        GameObject row = Child(bar.backgroundRT.gameObject, count + " Segments");
        return Enumerable.Range(1, count).Select(i =>
        {
            UIScenarioScoringBarItem item = Under<UIScenarioScoringBarItem>(row.transform, "Segment " + i);
            item.image.sprite = new Sprite { name = "progress_segment" };
            return item;
        }).ToArray();
    }

    // Segment n turned clockwise by n - 1/2 segments (-15, -45, ... degrees on the twelve, -30, -90, ... on the six):
    // the wheel's turn r brings it under the arrow for r from n - 1 to n segments, where GetSegmentIndexFromRotation
    // (floor(r / 30), floor(r / 60)) names it, so the segment that the result names is the one drawn under the arrow.
    static WheelOfFortuneSegment[] Segments(Transform pivot, int count)
    {
        GameObject ring = Child(pivot.gameObject, count + " Segments");
        float size = 360f / count;
        return Enumerable.Range(1, count).Select(i =>
        {
            WheelOfFortuneSegment segment = Under<WheelOfFortuneSegment>(ring.transform, "Segment " + i);
            segment.transform.localEulerAngles = new Vector3(0f, 0f, -(size * (i - 1) + size / 2f));
            return segment;
        }).ToArray();
    }

    // An animated figure (its expression changes: the bingo machine's, a week's picture's), in place of the plain one.
    public static UICharacterVisuals AnimatedFigure(UICharacterVisuals plain)
    {
        GameObject go = EngineHost.CreateSceneObject(plain.name, typeof(RectTransform), typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(plain.transform.parent, false);
        UnityEngine.Object.DestroyImmediate(plain.gameObject);
        Program.Figure(go.GetComponent<UICharacterVisuals>());
        return go.GetComponent<UICharacterVisuals>();
    }

    // A figure in the home's framed portrait, in place of the plain object the frame holds, under its zoom.
    static GameObject FrameFigure(GameObject plain, GameObject zoom)
    {
        GameObject go = EngineHost.CreateSceneObject(plain.name, typeof(RectTransform), typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(zoom.transform, false);
        UnityEngine.Object.DestroyImmediate(plain);
        Program.Figure(go.GetComponent<UICharacterVisuals>());
        return go;
    }

    // The location mini-games' prefabs beyond their filled fields; registered after the plain prefabs, so these win.
    public static void RegisterPrefabs()
    {
        // The wedding vows: a card for each of up to eight topics (its icon and paper, its button, its flip), and
        // the clip that moves the cards off the screen.
        EngineHost.RegisterPrefab("Wedding Vows Game", go =>
        {
            WeddingVowsGame game = go.GetComponent<WeddingVowsGame>();
            Clips(game.itemsAnimPlayer, "hideProposalGameItems");
            // The button over the whole screen turns the cards over (the prefab's click, as the gift unlock's).
            game.fullscreenButton.onClick.AddListener(game.DoIntro);
            game.itemsArray = Enumerable.Range(1, 8).Select(i =>
            {
                GameObject card = EngineHost.CreatePrefab("Vow " + i, typeof(RectTransform), typeof(UnityEngine.UI.Button), typeof(Animation), typeof(AnimationPlayer), typeof(WeddingVowsGameItem));
                card.transform.SetParent(game.itemsCanvasGroup.transform, false);
                // Half-way through the flip the card turns its icon side up (or down, played back).
                Clips(card.GetComponent<AnimationPlayer>(), "Vow Flip");
                card.GetComponent<Animation>().clip.events = new[] { new AnimationEvent { time = 0.25f, functionName = "ToggleIcon" } };
                // A click on a card chooses it (the prefab's click).
                card.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(card.GetComponent<WeddingVowsGameItem>().Selected);
                // The topics' icons, blank and named as the card asks for them, so a face-up card shows its topic.
                card.GetComponent<WeddingVowsGameItem>().iconImage.collection.sprites = Enum.GetValues(typeof(WeddingVowsGameTopic)).Cast<WeddingVowsGameTopic>().Select(WeddingVowsGameItem.GetIconSpriteName).Where(name => name.Length > 0).Distinct().Select(name => new Sprite { name = name }).ToArray();
                Program.Icons(Enumerable.Range(1, 4).Select(paper => "paper0" + paper), card.GetComponent<WeddingVowsGameItem>().paperImage);
                return card.GetComponent<WeddingVowsGameItem>();
            }).ToArray();
            // That button's image is the screen's size, over the cards: a tap anywhere turns them over.
            Program.Stretch(game.fullscreenButton.transform);
            game.fullscreenButton.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(WeddingVowsGame));
        EngineHost.RegisterPrefab("Dreams Game", DreamsGamePrefab, typeof(RectTransform), typeof(DreamsGame));
        EngineHost.RegisterPrefab("Gift Reveal", GiftRevealPrefab, typeof(GiftReveal));
        EngineHost.RegisterPrefab("Town Inspection Objects", TownInspectionObjectsPrefab, typeof(RectTransform), typeof(TownInspectionObjects));
    }

    // The gift reveal: the box that comes in and bounces out, the present that bounces in with the gift's sprite (one
    // blank sprite for each gift in the gifts table, named as the table names it).
    static void GiftRevealPrefab(GameObject go)
    {
        GiftReveal reveal = go.GetComponent<GiftReveal>();
        Clips(reveal.boxParent.AddComponent<AnimationPlayer>(), "enterGift", "generalBounceOut");
        Clips(reveal.presentParent.AddComponent<AnimationPlayer>(), "generalBounceIn", "generalBounceOut");
        reveal.presentImage.transform.SetParent(reveal.presentParent.transform, false);
        reveal.giftsSpriteCollection.sprites = SpreadsheetDatabase.Instance.GetTable("gifts").arrayData.Skip(1)
            .Select(row => row[5]).Distinct().Select(name => new Sprite { name = name }).ToArray();
    }

    // The dreams: the cloud that rises from below the screen past the top line, three choice buttons above two,
    // the cheat button.
    static void DreamsGamePrefab(GameObject go)
    {
        DreamsGame game = go.GetComponent<DreamsGame>();
        // The game's canvas is drawn by the location's camera: a hundredth of a world unit a pixel.
        go.transform.localScale = Vector3.one * 0.01f;
        game.cloudPrefab = EngineHost.CreatePrefab("Dream Cloud", typeof(RectTransform), typeof(DreamsGameCloudItem));
        game.cloudPrefab.GetComponent<DreamsGameCloudItem>().iconImage.collection.sprites = DreamIcons();
        // A cloud the round doesn't resize keeps this, the default size: the largest/smallest rounds set only the others.
        game.cloudPrefab.transform.localScale = Vector3.one * game.defaultCloudScale;
        game.spawnPosMin = new Vector2(-300f, -700f);
        game.spawnPosMax = new Vector2(300f, -500f);
        game.endPositionY = 700f;
        game.reachedTopPositionY = 500f;
        game.topRowButtonArray = Enumerable.Range(1, 3).Select(i => DreamButton(game.itemLayoutTopRowRT, "Dream " + i)).ToArray();
        game.bottomRowButtonArray = Enumerable.Range(4, 2).Select(i => DreamButton(game.itemLayoutBottomRowRT, "Dream " + i)).ToArray();
        game.cheatButtonPrefab.AddComponent<UnityEngine.UI.Button>();
        game.confirmButton.onClick.AddListener(game.ConfirmButtonPressed);
    }

    static DreamsGameButton DreamButton(Transform row, string name)
    {
        GameObject button = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(UnityEngine.UI.Button), typeof(UIButtonStateController), typeof(DreamsGameButton));
        button.transform.SetParent(row, false);
        DreamsGameButton dream = button.GetComponent<DreamsGameButton>();
        button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(dream.Selected);
        dream.iconImage.collection.sprites = DreamIcons();
        return dream;
    }

    // A blank picture for each dream the happy-ever-after talk offers (HappyEverAfterConversationController's topics).
    static Sprite[] DreamIcons() => new[] { "trophy", "internal", "globe", "training", "breakthrough", "establish", "house", "money" }
        .Select(name => new Sprite { name = "ambitions_" + name + "_icon" }).ToArray();

    // The fruit machine, drawn in pixels (a hundredth of a world unit, as the bingo machine): three reels side by side
    // behind its window, each a wheel of reusable topic cells (a cell's topic icon and fruit, blank pictures named as the
    // reels ask for them) with its hold and nudge buttons below the window, and the lever that spins them.
    static void FruitMachineReels(FruitMachine machine, Camera camera)
    {
        machine.transform.localScale = Vector3.one * 0.01f;
        Transform window = Child(machine.gameObject, "Window").transform;
        GameObject cell = EngineHost.CreatePrefab("Fruit Machine Item", typeof(RectTransform), typeof(Collider), typeof(FruitMachineItem));
        FruitMachineItem item = cell.GetComponent<FruitMachineItem>();
        item.sprite.collection.sprites = new[] { "interest", "occupation", "horoscope", "hair_style", "clothing", "facial_hair", "pleasure", "personality", "activity",
            "controlled", "extrovert", "experimental", "spicy", "bad_habits", "weather", "memory_vehicle", "ambitions_house_icon", "memory_nature", "memory_adventure" }
            .Select(name => new Sprite { name = name }).ToArray();
        item.fruitSprite.collection.sprites = new[] { "apple", "banana", "orange", "strawberry", "grapes", "blueberry" }.Select(name => new Sprite { name = "fruit_" + name }).ToArray();
        machine.wheel = new Transform[3];
        machine.wheelClass = new FruitMachineWheel[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject reel = Child(machine.gameObject, "Reel " + (i + 1));
            reel.transform.localPosition = new Vector3((i - 1) * 120f, 0f, 0f);
            FruitMachineWheel wheel = Under<FruitMachineWheel>(reel.transform, "Wheel " + (i + 1));
            wheel.fruitMachine = machine;
            wheel.parentObject = reel.transform;
            wheel.panel = window;
            wheel.itemPrefab = cell;
            // The hold is a button of its own beside the nudge (the filler put it on the nudge's object).
            UnityEngine.Object.DestroyImmediate(wheel.holdButton);
            wheel.holdButton = Under<UIButtonStateController>(wheel, "Hold " + (i + 1));
            wheel.holdButton.gameObject.AddComponent<UnityEngine.UI.Image>();
            wheel.holdButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(wheel.HoldButtonPressed);
            wheel.downButton.name = "Nudge " + (i + 1);
            wheel.downButton.onClick.AddListener(wheel.MoveUp);
            machine.wheel[i] = reel.transform;
            machine.wheelClass[i] = wheel;
        }
        // Each reel's hold and nudge stand below its window, the nudge under the hold, on the machine (the reel scrolls).
        for (int i = 0; i < 3; i++)
        {
            machine.wheelClass[i].holdButton.transform.SetParent(machine.transform, false);
            machine.wheelClass[i].downButton.transform.SetParent(machine.transform, false);
            machine.wheelClass[i].holdButton.transform.localPosition = new Vector3((i - 1) * 120f, -170f, 0f);
            machine.wheelClass[i].downButton.transform.localPosition = new Vector3((i - 1) * 120f, -230f, 0f);
        }
        machine.wheelSpun = new bool[3];
        machine.buttonSelected = new int[3];
        // A lone reel (and reel 1) runs 11 cells, no whole turn of its 4 to 6 topics (a first interval of 1 ran 12).
        machine.wheelStopInterval = new[] { 0.9f, 0.5f, 0.5f };
        machine.wheelStartVelocity = 10f;
        // Its continue button (after the result) and its paid extra spin (its price on it).
        machine.continueButton.onClick.AddListener(machine.ContinueButtonPressed);
        machine.cheatButton.onClick.AddListener(machine.CheatButtonPressed);
        machine.cheatButtonCostText.transform.SetParent(machine.cheatButton.transform, false);
        // The lever (a blank picture) is pressed, pulled down and let go; it reads the pointer through the scene's input,
        // on the scene's camera.
        machine.lever.fruitMachine = machine;
        machine.lever.transform.SetParent(Child(machine.gameObject, "Lever Base").transform, false);   // the lever's reset sizes its parent
        machine.lever.gameObject.AddComponent<Collider>();
        machine.lever.gameObject.AddComponent<UnityEngine.UI.Image>().sprite = new Sprite { name = "lever" };
        EventTrigger pull = machine.lever.gameObject.AddComponent<EventTrigger>();
        foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.Drag, EventTriggerType.PointerUp })
        {
            pull.triggers.Add(new EventTrigger.Entry { eventID = type });
        }
        pull.triggers[0].callback.AddListener(e => machine.lever.OnPress(true));
        pull.triggers[1].callback.AddListener(e => machine.lever.OnDrag());
        pull.triggers[2].callback.AddListener(e => machine.lever.OnPress(false));
        UnityEngine.Object.DestroyImmediate(machine.lever.sceneInput.gameObject);
        machine.lever.sceneInput = camera.GetComponent<SceneInput>() ?? camera.gameObject.AddComponent<SceneInput>();
    }

    // The five personality traits in a row, each an icon on its backing with its glow.
    static void PersonalityIcons(UIPersonalityIcons icons)
    {
        GameObject[] traits = Enumerable.Range(1, 5).Select(i => Child(icons.gameObject, "Trait " + i)).ToArray();
        icons.backingImages = traits.Select(trait => Child(trait, "Backing", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        icons.glowImages = traits.Select(trait => Child(trait, "Glow", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        icons.iconImages = traits.Select(trait => Child(trait, "Icon", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray();
        Program.Icons(Program.Traits.Append("Question"), icons.uiSpriteCollection);
    }

    // An animation player with its clips (half a second each; nothing is drawn).
    public static void Clips(AnimationPlayer player, params string[] names)
    {
        Animation animation = player.GetComponent<Animation>() ?? player.gameObject.AddComponent<Animation>();
        foreach (string name in names)
        {
            animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        }
        animation.clip = animation.clip ?? animation[names[0]].clip;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A character slot: the character's rig, its animator and animation.
    static ConversationCharacter Slot(SceneConversationHandler conversation, string name)
    {
        GameObject go = EngineHost.CreateSceneObject(name, typeof(ConversationCharacter), typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(conversation.transform, false);
        Rig(go.GetComponent<CharacterVisuals>());
        ConversationCharacter slot = go.GetComponent<ConversationCharacter>();
        slot.nameIdentifier = name;
        return slot;
    }

    // A figure on a stage: the character's rig, its animator and animation.
    static CharacterVisuals Figure(Component parent, string name)
    {
        GameObject go = EngineHost.CreateSceneObject(name, typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(parent.transform, false);
        Rig(go.GetComponent<CharacterVisuals>());
        return go.GetComponent<CharacterVisuals>();
    }

    // A character's rig holds one sprite renderer a part, as many of each kind as its code draws, and the character art.
    public static void Rig(CharacterVisuals visuals)
    {
        GameObject go = visuals.gameObject;
        visuals.skinSprites = Parts(go, "skin", 4);
        visuals.hairSprites = Parts(go, "hair", 3);
        visuals.eyesSprites = Parts(go, "eyes", 7);
        visuals.facialHairSprites = Parts(go, "facialHair", 1);
        visuals.makeupSprites = Parts(go, "makeup", 2);
        // The make-up parts draw the figure's own art (its code only tints and shows them): a blank sprite named as the part.
        Array.ForEach(visuals.makeupSprites, part => part.sprite = new Sprite { name = part.name });
        visuals.clothesSprites = Parts(go, "clothes", 3);
        visuals.headWearSprites = Parts(go, "headWear", 3);
        foreach (SpriteCollection art in new[] { visuals.baseSpriteCollection, visuals.maleSpriteCollection, visuals.femaleSpriteCollection, visuals.eyesCollection, visuals.hatsCollection })
        {
            art.sprites = Program.CharacterArt();
        }
    }

    static SpriteRenderer[] Parts(GameObject rig, string part, int count)
    {
        return Enumerable.Range(1, count).Select(i =>
        {
            GameObject go = new GameObject(part + " " + i, typeof(SpriteRenderer));
            go.transform.SetParent(rig.transform, false);
            return go.GetComponent<SpriteRenderer>();
        }).ToArray();
    }

    // A scene object of that component, filled, under a parent.
    static T Under<T>(Component parent, string name, Type type = null) where T : Component
    {
        Component c = EngineHost.CreateSceneObject(type ?? typeof(T), name);
        c.transform.SetParent(parent.transform, false);
        return (T)c;
    }
}
