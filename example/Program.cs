// The host's part, as the engine's player would do it: registers each scene that the game loads with the
// root components that scene holds, loads the first scene ("Title Scene", which holds Top) and runs the
// engine stand-in's frame loop with a fixed time step.
//
// Scene files also wire buttons to public handler methods; that wiring is scene data that isn't written, so
// the host delivers a click as the engine would. Commands, one a line on standard input:
//   screen [filter]                     what the player sees: the active scene, its active buttons and texts (with
//                                       a filter, those that hold it and the pictures that do)
//   click <object name> [n]             a pointer click on the active object of that name (a Button's onClick, a
//                                       map object's scene button), or on the n-th of them (0-based, hierarchy order);
//                                       a full-screen panel drawn over it takes the tap instead
//   tile <x> <y>                        a tap on the town map's tile at grid x,y, through the engine's input; a
//                                       full-screen panel drawn over the map takes the tap instead
//   press <object name> [n] | <x> <y>   the pointer held down on that object (the n-th of that name), through the
//                                       engine's input and event system (a full-screen panel drawn over it takes the
//                                       press instead), or at that screen position, through the engine's input only
//   drag <x> <y>                        the pointer (held or not) moved to that screen position, a step a frame
//   release                             the held pointer let go
//   call <Component>.<Method> [args]    the public handler a scene's button calls, on the active component
//   type <object name> <text>           a player's typing into the active text field of that name
//   wait <game seconds>                 runs the frame loop (while the game's time is stopped, that many seconds)
// Input is read after the first second of frames; with no input, the program runs DefaultSeconds of game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;
    const float DefaultSeconds = 10f;
    const float FirstFrames = 1f;   // the first scene's start-up frames, before any input

    static readonly string[] ArtScenes =
    {
        "Level_Up_1", "Level_Up_2", "Level_Up_3", "Level_Down",
        "Home_Location_BG_1", "Home_Location_BG_2", "Home_Location_BG_3", "Home_Location_BG_4",
        "Library_POI", "Shopping_Mall_POI", "Salon_POI", "Auditorium_POI", "Nightclub_POI", "Cinema_POI",
        "Cemetery_POI", "Fairground_POI", "Park_POI", "Museum_POI", "Gallery_POI", "Laboratory_POI", "Beach_POI",
        "Woods_POI", "Gym_POI", "Restaurant_POI", "Business_Centre_POI", "Farm_POI", "Craft_Centre_POI",
        "University_POI", "Wellness_Centre_POI", "Casino_Hotel_POI", "Animal_Sanctuary_POI", "Town_Hall_POI",
        "Hospital_POI", "Pub_POI", "Cafe_POI", "Bar_POI", "Abandoned_Mansion_POI", "Lake_POI", "Sports_Field_POI",
        "Race_Track_POI", "Transport_Hub_POI", "Workshop_POI", "Broadcasting_POI", "Recruitment_Centre_POI",
    };

    public static int Main(string[] args)
    {
        RegisterScenes();
        EngineHost.LoadScene("Title Scene");
        Wait(FirstFrames);

        // Each command runs as its line arrives, so a player can read the screen before typing the next.
        int count = 0;
        string line;
        while (Console.IsInputRedirected && (line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                count++;
                Console.WriteLine("> " + line);
                Run(line.Trim());
            }
        }
        if (count == 0)
        {
            Run("wait " + DefaultSeconds.ToString(CultureInfo.InvariantCulture));
        }
        return 0;
    }

    public static void RegisterScenes()
    {
        EngineHost.RegisterScene("Title Scene", scene =>
        {
            Top top = EngineHost.CreateSceneObject<Top>("Top");
            GameObject pointer = new GameObject("Mouse Pointer");
            pointer.transform.SetParent(top.transform, false);
            pointer.AddComponent<UIMousePointer>();
            // The kitty message's glitzy frame goes back to the message it sits in when it is detached.
            KittyMessageGlitzyBubble glitzy = top.GetComponentInChildren<KittyMessageGlitzyBubble>(true);
            glitzy.originalParent = glitzy.transform.parent.gameObject.AddComponent<RectTransform>();
            // Each kitty bubble's "click to continue" label sits on its own strip, which the bubble shows or hides; it shows
            // kitty's face.
            foreach (KittyMessage message in top.GetComponentsInChildren<KittyMessage>(true))
            {
                message.tapToContinueText.transform.SetParent(Child(message.gameObject, "Tap To Continue").transform, false);
                Face(message.kittyFace);
            }
            // The glitzy frame's lamps: enough for its longest walls (13 lamps each, 3 on each short wall).
            Items<UIImage>(glitzy.lightsParentGO.transform, "Lamp", 32, null);
            // The mission, achievement and difficulty popups are hidden until one has something to show.
            top.weeklyMissionsPopup.gameObject.SetActive(false);
            top.achievementPopup.gameObject.SetActive(false);
            top.difficultyPopup.gameObject.SetActive(false);
            // The achievement's trophy and the large-text and options toggles' ticks show by name.
            Icons(new[] { "trophy_bronze", "trophy_silver", "trophy_gold", "trophy_platinum" }, top.achievementPopup.trophyImage);
            Icons(Ticks, top.pauseMenu.largeTextIcon, top.pauseMenu.optionsScreen.largeTextIcon, top.pauseMenu.optionsScreen.fullScreenIcon,
                top.pauseMenu.optionsScreen.useVoiceOverIcon);
            // The full-screen tick starts unticked, as its box does (the options change it only when the box is clicked).
            top.pauseMenu.optionsScreen.fullScreenIcon.ChangeSprite("cancel");
            // The difficulty banner's three job stars.
            top.difficultyPopup.jobStarImageArray = Items<UIImage>(top.difficultyPopup, "Star", 3, null);
            Icons(Stars, top.difficultyPopup.jobStarImageArray);
            // The portrait maker's character is rigged like every character in a scene.
            LocationScenes.Rig(top.characterPictureMaker.characterPortraitPrefab);
            // The sprite maker's camera draws into its render texture; the texture it reads that back into is made at run time.
            top.spriteMaker.currentRTex = new RenderTexture(512, 512, 24);
            top.spriteMaker.currentRTexAsTex2D = null;
            Loading(top.loadingScreen);
            // The profile pictures' moods (the loading screen's, the difficulty banner's).
            MoodFaces(top.gameObject);
            // The options screen's music, effects and voice volume steppers, each an up and a down button beside its level.
            UIAudioControl audio = EngineHost.CreateSceneObject<UIAudioControl>("Audio Control");
            audio.transform.SetParent(top.pauseMenu.optionsScreen.transform, false);
            TownScene.Wire(Child(audio.gameObject, "Music Up"), audio.MusicUp);
            TownScene.Wire(Child(audio.gameObject, "Music Down"), audio.MusicDown);
            TownScene.Wire(Child(audio.gameObject, "Sound Up"), audio.SfxUp);
            TownScene.Wire(Child(audio.gameObject, "Sound Down"), audio.SfxDown);
            TownScene.Wire(Child(audio.gameObject, "Voice Up"), audio.VoxUp);
            TownScene.Wire(Child(audio.gameObject, "Voice Down"), audio.VoxDown);
            // The pause button is a button that opens the pause menu.
            top.kittyPauseButton.gameObject.AddComponent<RectTransform>();
            top.kittyPauseButton.gameObject.AddComponent<Image>();
            top.kittyPauseButton.gameObject.AddComponent<Button>().onClick.AddListener(top.ShowPauseMenu);
            // The pause menu's buttons (those it shows, on its main screen): resume, options, quit, the privacy policy, the
            // rating and the large-text toggle with its tick; the options' back button (one of its home buttons, hidden while
            // the revert question asks) and the quit screen's return to the menu, the quit screen's own button quits.
            PauseMenu pause = top.pauseMenu;
            foreach (Component part in new Component[] { pause.mobileButtons.transform, pause.privacyPolicyButton, pause.rateGameButton, pause.largeTextToggle, pause.largeTextIcon, pause.tipCategoryLabel, pause.kitty })
            {
                part.transform.SetParent(pause.pauseScreen.transform, false);
            }
            Child(pause.mobileButtons, "Resume Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pause.UnPaused);
            Child(pause.mobileButtons, "Options Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pause.OptionsScreen);
            pause.quitGameButton.transform.SetParent(pause.mobileButtons.transform, false);
            pause.quitGameButton.onClick.AddListener(pause.QuitGameScreen);
            pause.largeTextToggle.onValueChanged.AddListener(isOn => pause.ToggleLargeTextMode());
            pause.privacyPolicyButton.onClick.AddListener(pause.PrivacyPolicy);
            pause.rateGameButton.onClick.AddListener(pause.RateGame);
            Child(pause.optionsScreen.homeButtons, "Back Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pause.optionsScreen.BackToPauseMenu);
            // The options' toggles (full screen, large text, voice-over) run their handlers; its home buttons (hidden while the
            // revert question asks) step the resolution and accept it, the revert question's countdown and buttons keep or revert it.
            OptionsPauseScreen options = pause.optionsScreen;
            options.checkBox.onValueChanged.AddListener(isOn => options.CheckBox());
            options.largeTextCheckBox.onValueChanged.AddListener(isOn => options.CheckLargeTextBox());
            options.useVoiceOverCheckBox.onValueChanged.AddListener(isOn => options.CheckUseVoiceOverTextBox());
            TownScene.Wire(Child(options.homeButtons, "Resolution Up"), options.ResolutionUp);
            TownScene.Wire(Child(options.homeButtons, "Resolution Down"), options.ResolutionDown);
            options.acceptResolutionChangeButton.transform.SetParent(options.homeButtons.transform, false);
            options.acceptResolutionChangeButton.GetComponent<Button>().onClick.AddListener(options.ApplySelectedResolution);
            options.countdownLabel.transform.SetParent(options.revertButtons.transform, false);
            TownScene.Wire(Child(options.revertButtons, "Keep Resolution"), options.KeepResolution);
            TownScene.Wire(Child(options.revertButtons, "Revert Resolution"), options.RevertResolution);
            Child(pause.quitGameScreen.gameObject, "Back Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pause.quitGameScreen.BackToPauseMenu);
            Child(pause.quitGameScreen.gameObject, "Quit Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pause.quitGameScreen.QuitGame);
            // Kitty's tips on the pause menu: the next tip, and the tip category's up and down (all tips, or one category).
            TownScene.Wire(Child(pause.pauseScreen, "Next Tip"), pause.NextTip);
            TownScene.Wire(Child(pause.pauseScreen, "Tip Category Up"), pause.ChangeTipCategoryUp);
            TownScene.Wire(Child(pause.pauseScreen, "Tip Category Down"), pause.ChangeTipCategoryDown);
            // While the pause menu shows, it is an image the screen's size under its own screens that takes every tap.
            ScreenCover(pause.gameObject);
            // A tap anywhere behind kitty's message (its background button, an image the screen's size shown while the message
            // waits for one) reads on.
            top.kittyMessage.backgroundButton.onClick.AddListener(top.kittyMessage.ContinueButtonPressed);
            Stretch(top.kittyMessage.backgroundButton.transform);
            TitleSceneRoot title = EngineHost.CreateSceneObject<TitleSceneRoot>("Title Scene Root");
            AddVocalTools(title);
            // The landing page is one button: a tap anywhere on it ("Click to continue") starts the title screen.
            Button landing = Child(title.landingContent, "Landing Button", typeof(Image), typeof(Button)).GetComponent<Button>();
            title.tapText.transform.SetParent(landing.transform, false);
            landing.onClick.AddListener(title.StartTitleScene);
            // The title's buttons, shown once the saves are read: Start (its label reads Continue when there is a save) and Credits.
            Button start = Child(title.titleContent, "Start Button", typeof(Image), typeof(Button)).GetComponent<Button>();
            title.startGameText.transform.SetParent(start.transform, false);
            start.onClick.AddListener(title.StartGame);
            Button credits = Child(title.titleContent, "Credits Button", typeof(Image), typeof(Button)).GetComponent<Button>();
            credits.onClick.AddListener(title.ShowCredits);
            title.buttons = new[] { start.gameObject, credits.gameObject };
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
        EngineHost.RegisterScene("Kittyville", scene =>
        {
            // The town's camera, whose parts the scene's fields point at (KittyvilleInput, the road builder, the
            // clock), and the root, whose object also runs the simulation and the tutorials.
            GameObject camera = EngineHost.CreateSceneObject("Main Camera", typeof(SceneInput), typeof(DragCamera), typeof(ZoomCamera), typeof(CameraEffectController), typeof(VHSPostProcessEffect));
            // The map's tiles at the camera's scale (its zoom runs from 3.2 to 9.6 units): a tile is half a unit high, so
            // the new town fills the closest view and the largest town fits in the farthest.
            IsoTools.IsoWorld isoWorld = camera.GetComponent<IsoTools.IsoWorld>();
            isoWorld.tileSize = isoWorld.tileHeight = 0.5f;
            // The map's VHS effect is the camera's own.
            CameraEffectController effects = camera.GetComponent<CameraEffectController>();
            UnityEngine.Object.DestroyImmediate(effects.mapVHSEffect.gameObject);
            effects.mapVHSEffect = camera.GetComponent<VHSPostProcessEffect>();
            GameObject root = EngineHost.CreateSceneObject(typeof(KittyvilleSceneRoot).Name, typeof(KittyvilleSceneRoot), typeof(GameSimulationController), typeof(KittyvilleSceneTutorials));
            AddVocalTools(root.transform);
            // The road art: one blank tile template; road tiles show a sprite and keep their template.
            KittyvilleRoadBuilder roads = root.GetComponentInChildren<KittyvilleRoadBuilder>(true);
            roads.tileSprites = new[] { new TileSprite { sprite = new Sprite { name = "road" } } };
            foreach (Component road in new Component[] { roads.roadPrefab, roads.ghostRoadPrefab })
            {
                road.gameObject.AddComponent<SpriteRenderer>();
                road.gameObject.AddComponent<RoadTile>();
            }
            // One building prefab per house and place key, as the build area's list holds them, each with the polygon collider
            // that its scene button's taps hit (shaped by its view, TownScene.Footprint).
            KittyvilleBuildArea area = root.GetComponentInChildren<KittyvilleBuildArea>(true);
            area.buildingPrefabPairs = new[] { "houses", "places" }
                .SelectMany(table => SpreadsheetDatabase.Instance.GetTable(table).arrayData.Skip(1))
                .Select(row => new KittyvilleBuildingPrefabPair { key = row[0], prefab = EngineHost.CreatePrefab(row[0],
                    typeof(KittyvilleBuilding), typeof(PolygonCollider2D), typeof(SceneButton)).GetComponent<KittyvilleBuilding>() }).ToArray();
            // The town's buildings and roads stand beside the build area, whose overlay is hidden outside build mode; the area
            // reads the roads back from the road builder's parent, where they are laid.
            area.housesParent.transform.SetParent(area.transform.parent, false);
            UnityEngine.Object.DestroyImmediate(area.roadsParent);
            area.roadsParent = area.roadBuilder.roadsParent;
            area.roadsParent.transform.SetParent(area.transform.parent, false);
            // The map's move-in effect (a serialized private field) is a particle system.
            KittyvilleMapOverlay overlay = root.GetComponentInChildren<KittyvilleMapOverlay>(true);
            ((GameObject)typeof(KittyvilleMapOverlay).GetField("moveInPFX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(overlay))
                .AddComponent<ParticleSystem>();
            // The clock's seven day pips, each sized by a layout element and coloured by its first child's image.
            UIGameClockWeekPips weekPips = root.GetComponentInChildren<UIGameClockWeekPips>(true);
            weekPips.pips = Enumerable.Range(1, 7).Select(day => Child(weekPips.gameObject, "Pip " + day, typeof(LayoutElement))).ToArray();
            foreach (GameObject pip in weekPips.pips)
            {
                Child(pip, "Inner", typeof(Image));
            }
            // The map's location indicators scale with the overlay camera.
            root.GetComponentInChildren<KittyvilleMapOverlay>(true).uiLocationIndicatorPrefab.gameObject.AddComponent<ScaleWithCamera>();
            TownScene.Fill(root);
            // A car that leaves the map goes in a puff of sprite particles.
            root.GetComponentInChildren<KittyvilleTraffic>(true).carPrefab.disappearSpritePFXPrefab = EngineHost.CreatePrefab("Car Disappear", typeof(SpriteParticleSystem));
            // The avatar's name fields report each change of text, and check the name when an edit ends; its next and back
            // buttons step through its screens.
            CreateScreenName names = root.GetComponentInChildren<CreateScreenName>(true);
            names.firstNameInput.onValueChanged.AddListener(text => names.InputBoxValueChanged());
            names.lastNameInput.onValueChanged.AddListener(text => names.InputBoxValueChanged());
            names.firstNameInput.onEndEdit.AddListener(names.CheckFirstName);
            names.lastNameInput.onEndEdit.AddListener(names.CheckSurname);
            // Its birthday's day and month and its gender are steppers, an up and a down button each.
            TownScene.Wire(Child(names.gameObject, "Day Up"), names.ChangeDayUp);
            TownScene.Wire(Child(names.gameObject, "Day Down"), names.ChangeDayDown);
            TownScene.Wire(Child(names.gameObject, "Month Up"), names.ChangeMonthUp);
            TownScene.Wire(Child(names.gameObject, "Month Down"), names.ChangeMonthDown);
            TownScene.Wire(Child(names.gameObject, "Gender Up"), names.ChangeGenderUp);
            TownScene.Wire(Child(names.gameObject, "Gender Down"), names.ChangeGenderDown);
            // The town's figures drawn in the UI hold their image layers. The avatar screens' lists: ten type buttons on
            // each type screen, three looks to pick from, each button (and the quiz's two) with its tick; five segments on the personality
            // bar, five traits on the summary.
            foreach (UICharacterVisuals figure in root.GetComponentsInChildren<UICharacterVisuals>(true))
            {
                Figure(figure);
            }
            // The ID card's badge: its figure, and a colour for each of the five reputation levels.
            NameBadge badge = root.GetComponentInChildren<CreateScreenIDCard>(true).nameBadgePrefab;
            Figure(badge.characterVisualsPrefab);
            badge.levelColour = new[] { Color.grey, Color.green, Color.cyan, Color.blue, Color.magenta };
            Action<UIChoiceButton> choice = button =>
            {
                button.gameObject.AddComponent<Button>();
                Child(button.gameObject, "tick");
            };
            CreateCharacterFlow avatar = root.GetComponentInChildren<CreateCharacterFlow>(true);
            avatar.nextButton.onClick.AddListener(avatar.NextScreen);
            avatar.backButton.onClick.AddListener(avatar.LastScreen);
            // The likes screen's steppers: who the avatar likes, and the liked eye and hair colours.
            CreateScreenGenderSex likes = avatar.screenGenderSex;
            TownScene.Wire(Child(likes.gameObject, "Likes Up"), likes.LikesUp);
            TownScene.Wire(Child(likes.gameObject, "Likes Down"), likes.LikesDown);
            TownScene.Wire(Child(likes.gameObject, "Eye Colour Up"), likes.EyeColourUp);
            TownScene.Wire(Child(likes.gameObject, "Eye Colour Down"), likes.EyeColourDown);
            TownScene.Wire(Child(likes.gameObject, "Hair Colour Up"), likes.HairColourUp);
            TownScene.Wire(Child(likes.gameObject, "Hair Colour Down"), likes.HairColourDown);
            // The gender and likes pictures (the name screen's, the likes screen's, the summary's) show a man, a woman or both.
            Icons(new[] { "male", "female", "both_gender" }, names.genderSprite, likes.likesSprite, avatar.screenAreYouSure.genderSprite, avatar.screenAreYouSure.sexualitySprite);
            // The choice screen's edit (the five appearance screens, from the look picked or the first) and its new looks.
            CreateScreenChoice looks = avatar.screenChoice;
            TownScene.Wire(Child(looks.gameObject, "Edit Look"), looks.EditCharacter);
            TownScene.Wire(Child(looks.gameObject, "New Looks"), looks.GenerateButton);
            // The appearance screens' steppers, an up and a down button each (a colour's beside its item, shown with it), the
            // remove buttons and each screen's new look; the progress bar's five segments, each a jump to its screen.
            CreateScreenFace face = avatar.screenFace;
            TownScene.Wire(Child(face.gameObject, "Face Up"), face.FaceUp);
            TownScene.Wire(Child(face.gameObject, "Face Down"), face.FaceDown);
            TownScene.Wire(Child(face.gameObject, "Nose Up"), face.NoseUp);
            TownScene.Wire(Child(face.gameObject, "Nose Down"), face.NoseDown);
            TownScene.Wire(Child(face.gameObject, "Mouth Up"), face.MouthUp);
            TownScene.Wire(Child(face.gameObject, "Mouth Down"), face.MouthDown);
            TownScene.Wire(Child(face.gameObject, "Skin Colour Up"), face.SkinColourUp);
            TownScene.Wire(Child(face.gameObject, "Skin Colour Down"), face.SkinColourDown);
            TownScene.Wire(Child(face.gameObject, "New Look"), face.GenerateButton);
            CreateScreenHair hair = avatar.screenHair;
            TownScene.Wire(Child(hair.gameObject, "Hair Length Up"), hair.ChangeHairLengthUp);
            TownScene.Wire(Child(hair.gameObject, "Hair Length Down"), hair.ChangeHairLengthDown);
            TownScene.Wire(Child(hair.gameObject, "Hair Style Up"), hair.HairStyleUp);
            TownScene.Wire(Child(hair.gameObject, "Hair Style Down"), hair.HairStyleDown);
            TownScene.Wire(Child(hair.gameObject, "Hair Colour Up"), hair.HairColourUp);
            TownScene.Wire(Child(hair.gameObject, "Hair Colour Down"), hair.HairColourDown);
            TownScene.Wire(Child(hair.gameObject, "New Look"), hair.GenerateButton);
            CreateScreenEyes eyes = avatar.screenEyes;
            TownScene.Wire(Child(eyes.gameObject, "Eyebrows Up"), eyes.EyebrowsUp);
            TownScene.Wire(Child(eyes.gameObject, "Eyebrows Down"), eyes.EyebrowsDown);
            TownScene.Wire(Child(eyes.gameObject, "Eye Type Up"), eyes.EyeTypeUp);
            TownScene.Wire(Child(eyes.gameObject, "Eye Type Down"), eyes.EyeTypeDown);
            TownScene.Wire(Child(eyes.gameObject, "Eye Colour Up"), eyes.EyeColourUp);
            TownScene.Wire(Child(eyes.gameObject, "Eye Colour Down"), eyes.EyeColourDown);
            TownScene.Wire(Child(eyes.gameObject, "New Look"), eyes.GenerateButton);
            CreateScreenHeadDecor decor = avatar.screenHeadDecor;
            TownScene.Wire(Child(decor.gameObject, "Glasses Up"), decor.GlassesUp);
            TownScene.Wire(Child(decor.gameObject, "Glasses Down"), decor.GlassesDown);
            TownScene.Wire(Child(decor.glassesColourControl, "Glasses Colour Up"), decor.GlassesColourUp);
            TownScene.Wire(Child(decor.glassesColourControl, "Glasses Colour Down"), decor.GlassesColourDown);
            TownScene.Wire(decor.removeGlassesButton, decor.RemoveGlasses);
            TownScene.Wire(Child(decor.gameObject, "Earring Up"), decor.EarringUp);
            TownScene.Wire(Child(decor.gameObject, "Earring Down"), decor.EarringDown);
            TownScene.Wire(Child(decor.earringColourControl, "Earring Colour Up"), decor.EarringColourUp);
            TownScene.Wire(Child(decor.earringColourControl, "Earring Colour Down"), decor.EarringColourDown);
            TownScene.Wire(decor.removeEaringButton, decor.RemoveEarrings);
            TownScene.Wire(Child(decor.gameObject, "Facial Up"), decor.FacialUp);
            TownScene.Wire(Child(decor.gameObject, "Facial Down"), decor.FacialDown);
            TownScene.Wire(Child(decor.gameObject, "Remove Facial"), decor.RemoveFacial);
            TownScene.Wire(Child(decor.gameObject, "New Look"), decor.GenerateButton);
            CreateScreenClothes clothes = avatar.screenClothes;
            TownScene.Wire(Child(clothes.gameObject, "Inner Up"), clothes.InnerUp);
            TownScene.Wire(Child(clothes.gameObject, "Inner Down"), clothes.InnerDown);
            TownScene.Wire(Child(clothes.gameObject, "Inner Colour Up"), clothes.InnerColourUp);
            TownScene.Wire(Child(clothes.gameObject, "Inner Colour Down"), clothes.InnerColourDown);
            TownScene.Wire(Child(clothes.gameObject, "Outer Up"), clothes.OuterUp);
            TownScene.Wire(Child(clothes.gameObject, "Outer Down"), clothes.OuterDown);
            TownScene.Wire(Child(clothes.outerColourControl, "Outer Colour Up"), clothes.OuterColourUp);
            TownScene.Wire(Child(clothes.outerColourControl, "Outer Colour Down"), clothes.OuterColourDown);
            TownScene.Wire(clothes.removeOuterButton, clothes.RemoveOuter);
            TownScene.Wire(Child(clothes.gameObject, "New Look"), clothes.GenerateButton);
            avatar.appearanceProgressBar.segments = Items<CreateCharacterProgressBarSegment>(avatar.appearanceProgressBar, "Appearance Segment", 5, segment => TownScene.Wire(segment.gameObject, segment.ButtonPress));
            for (int i = 0; i < 5; i++)
            {
                avatar.appearanceProgressBar.segments[i].screenNumber = 8 + i;
                avatar.appearanceProgressBar.segments[i].name = "Appearance Segment " + (i + 1);
            }
            // The quiz's skip (shown when the avatar is edited) goes straight to the summary.
            avatar.screenPersonalityStart.skipButton.onClick.AddListener(avatar.screenPersonalityStart.Skip);
            avatar.screenStereotype.stereotypeButtons = Items(avatar.screenStereotype, "Type", 10, choice);
            avatar.screenInnerType.stereotypeButtons = Items(avatar.screenInnerType, "Type", 10, choice);
            avatar.screenChoice.characterBody = Items<UICharacterVisuals>(avatar.screenChoice, "Look", 3, Figure);
            avatar.screenChoice.characterButton = Items(avatar.screenChoice, "Look Button", 3, choice);
            // Each type button and look button picks its own; the beliefs' answers and the quiz's two answers are buttons.
            for (int i = 0; i < 10; i++)
            {
                int type = i;
                avatar.screenStereotype.stereotypeButtons[i].GetComponent<Button>().onClick.AddListener(() => avatar.screenStereotype.SelectStereotype(type));
                avatar.screenInnerType.stereotypeButtons[i].GetComponent<Button>().onClick.AddListener(() => avatar.screenInnerType.SelectStereotype(type));
            }
            for (int i = 0; i < 3; i++)
            {
                int look = i;
                avatar.screenChoice.characterButton[i].GetComponent<Button>().onClick.AddListener(() => avatar.screenChoice.SelectCharacter(look));
            }
            CreateScreenBeliefs beliefs = avatar.screenBeliefs;
            beliefs.vegetarianNoButton.gameObject.AddComponent<Button>().onClick.AddListener(beliefs.VegetarianNoPressed);
            beliefs.vegetarianYesButton.gameObject.AddComponent<Button>().onClick.AddListener(beliefs.VegetarianYesPressed);
            beliefs.horoscopeNoButton.gameObject.AddComponent<Button>().onClick.AddListener(beliefs.HoroscopeNoPressed);
            beliefs.horoscopeYesButton.gameObject.AddComponent<Button>().onClick.AddListener(beliefs.HoroscopeYesPressed);
            choice(avatar.createPersonality.buttonLeft);
            choice(avatar.createPersonality.buttonRight);
            avatar.createPersonality.buttonLeft.GetComponent<Button>().onClick.AddListener(avatar.createPersonality.ChooseLeft);
            avatar.createPersonality.buttonRight.GetComponent<Button>().onClick.AddListener(avatar.createPersonality.ChooseRight);
            avatar.createPersonality.personalityBar.segments = Items<CreateCharacterProgressBarSegment>(avatar.createPersonality.personalityBar, "Segment", 5, null);
            // The pictures that the avatar's screens show by name: the sign, the beliefs' ticks, the quiz's two answers and the
            // bar's icons (a category's, then its answer's), kitty's face.
            Icons(Horoscopes, names.horoscopeSprite, avatar.screenAreYouSure.horoscopeSprite);
            Icons(Ticks, avatar.screenAreYouSure.horoscopeTick, avatar.screenAreYouSure.vegetarianTick);
            Icons(Traits, avatar.createPersonality.spriteLeft, avatar.createPersonality.spriteRight);
            avatar.createPersonality.personalityBar.guiAtlas.sprites = MiniGamePrefabs.Sprites(Traits);
            avatar.createPersonality.personalityBar.gameshowAtlas.sprites = MiniGamePrefabs.Sprites("activity", "controlled", "extrovert", "experimental", "spicy");
            Face(avatar.createPersonality.kittyFace);
            avatar.screenAreYouSure.personality = Items<UIImage>(avatar.screenAreYouSure, "Trait", 5, null);
            Icons(Traits, avatar.screenAreYouSure.personality);
            avatar.screenAreYouSure.personalityLabels = Items<TMPro.TextMeshProUGUI>(avatar.screenAreYouSure, "Trait Label", 5, null);
            // Its summary asks "Is this you?": a yes button that goes on, a no button that goes back.
            Child(avatar.screenAreYouSure.gameObject, "Yes Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(avatar.screenAreYouSure.Continue);
            Child(avatar.screenAreYouSure.gameObject, "No Button", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(avatar.screenAreYouSure.Back);
            // The online screen's toggle opts in or out; its privacy policy button opens the policy.
            avatar.createOnline.toggle.onValueChanged.AddListener(avatar.createOnline.OnToggleChanged);
            TownScene.Wire(Child(avatar.createOnline.gameObject, "Privacy Policy"), avatar.createOnline.PrivacyPolicy);
            foreach (UIBio bio in root.GetComponentsInChildren<UIBio>(true))
            {
                Bio(bio);
            }
            foreach (UIBioTabs tabs in root.GetComponentsInChildren<UIBioTabs>(true))
            {
                tabs.tabControl.buttons = Parts<Button>(tabs.tabControl, "Tab", 5);
            }
            // The type shop's ten websites, in the order of the types, each a button that picks it.
            StereotypeShop websites = root.GetComponentInChildren<StereotypeShop>(true);
            websites.shopItems = Items<StereotypeShopItem>(websites, "Website", 10, item => item.gameObject.AddComponent<Button>());
            for (int type = 0; type < websites.shopItems.Length; type++)
            {
                StereotypeShopItem item = websites.shopItems[type];
                item.stereoType = (StereoType)type;
                item.name = "Website " + item.stereoType;
                item.GetComponent<Button>().onClick.AddListener(item.Pressed);
            }
            // The buy screen shows over the websites; while a bought website's unlock runs, an image the screen's size over the shop
            // (and over the buy screen as it shrinks away) takes every tap.
            websites.buyScreen.transform.SetAsLastSibling();
            ScreenCover(websites.inputCover);
            websites.inputCover.transform.SetAsLastSibling();
            // Its back button is the shop screen's (hidden while a website must be chosen, and once confirm replaces it).
            ShopScreen shop = websites.GetComponentInParent<ShopScreen>();
            UnityEngine.Object.DestroyImmediate(websites.backButton);
            websites.backButton = shop.backButton;
            // Its confirm button shows over the bought website's page (the shop's type page, not the list) and confirms it.
            websites.confirmButton.transform.SetParent(shop.stereotypeSubpage.transform, false);
            websites.confirmButton.name = "Confirm Website";
            Icons(Types, websites.buyTypeIcon, shop.stereotypeSubpage.typeIcon);
            // The type page's own buy button, which the game never shows or reads (a type is bought from the list), is hidden.
            shop.stereotypeSubpage.buyButton.gameObject.SetActive(false);
            // The type page's compatibility row: its own type's icon on the first background, tinted as the others by the website's
            // colour, then each type's (its own hidden) scored against it.
            StereotypeSubpage page = shop.stereotypeSubpage;
            page.typeIcon.transform.SetParent(Child(page.gameObject, "Type Icon Background", typeof(Image)).transform, false);
            page.iconBackgrounds = CompatibilityRow(Child(page.gameObject, "Compatibility Row"), out page.compatibilityIcons).Prepend(page.typeIcon.transform.parent.GetComponent<Image>()).ToArray();
            page.scoreColors = ScoreColors;
            websites.confirmButton.AddComponent<Button>().onClick.AddListener(websites.ConfirmPurchase);
            // The buy screen (hidden until a locked website is picked) holds its background and the buy bubble, the bubble the
            // website's icon, name and compatibility and its yes and no.
            foreach (Component part in new Component[] { websites.buyBackground, websites.buyBubble.transform })
            {
                part.transform.SetParent(websites.buyScreen.transform, false);
            }
            // Its background is the screen's dark backdrop, the screen's size: it takes every tap until the buy screen hides.
            Stretch(websites.buyBackground.transform);
            foreach (Component part in new Component[] { websites.buyTypeIcon, websites.buyTypeText, websites.buyCompatibility })
            {
                part.transform.SetParent(websites.buyBubble.transform, false);
            }
            // Its compatibility row is the type page's, its colours best first.
            websites.buyCompatibility.iconBackgrounds = CompatibilityRow(websites.buyCompatibility.gameObject, out websites.buyCompatibility.compatibilityIcons);
            websites.buyCompatibility.backgroundColors = ScoreColors.Reverse().ToArray();
            Child(websites.buyBubble, "Buy Website", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(websites.OnConfirmPurchase);
            Child(websites.buyBubble, "Cancel Website", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(websites.OnCancelPurchase);
            // The choice buttons' backgrounds (the avatar's screens').
            ChoiceButtonBackgrounds(root);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
        OfficeScene.Register();
        LocationScenes.Register();
        WeeklyScenes.Register();
        SalonScene.Register();
        RegisterRoot<MiniGamesTestingScene>("MiniGamesTesting");
        RegisterRoot<AchievementsTestingScene>("AchievementsTesting");
        EngineHost.RegisterScene("Empty", scene => { });
        foreach (string name in ArtScenes)
        {
            EngineHost.RegisterScene(name, typeof(LoadedSceneRoot));
        }

        // The prefabs that the game loads from Resources, with the component that their callers take.
        foreach (KeyValuePair<string, Type> prefab in Prefabs)
        {
            EngineHost.RegisterPrefab(prefab.Key, prefab.Value);
        }
        MiniGamePrefabs.Register();
        LocationScenes.RegisterPrefabs();
        for (int level = 1; level <= 20; level++)
        {
            EngineHost.RegisterPrefab("KittyTowers Level " + level, tower => TownScene.Footprint(tower.GetComponent<KittyvilleBuilding>(), LocationHelper.kittyTowers),
                typeof(KittyvilleBuilding), typeof(PolygonCollider2D), typeof(SceneButton));
        }
        for (int house = 1; house <= 4; house++)
        {
            EngineHost.RegisterPrefab("House" + house + "_SpriteCollection", typeof(SpriteCollection));
        }
    }

    static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
    {
        { "Attempts Bar Horizontal", typeof(AttemptBar) }, { "Attempts Bar Vertical", typeof(AttemptBar) },
        { "Blackjack Game", typeof(BlackjackGame) }, { "Customer Feedback Game", typeof(CustomerFeedbackGame) },
        { "Dreams Game", typeof(DreamsGame) }, { "Gift Reveal", typeof(GiftReveal) },
        { "Hidden Insects Game", typeof(HiddenInsectsGame) }, { "ID The Type Game", typeof(IDTheTypeGame) },
        { "Jar Opener Game", typeof(JarOpener) }, { "Locate the Item Game", typeof(LocateTheItemGame) },
        { "Mastermind Game", typeof(Mastermind) }, { "Pachinko Machine", typeof(PachinkoGame) }, { "Phone", typeof(Phone) },
        { "Photofit Game", typeof(PhotofitGame) }, { "Pinball Machine", typeof(PinballMachine) },
        { "Rotate'n'Fix Game", typeof(RotateNFix) },
        { "Smoothie Maker Game", typeof(SmoothieMaker) }, { "Thin Ice Game", typeof(ThinIceGame) },
        { "Town Inspection Objects", typeof(TownInspectionObjects) }, { "Treasure Hunt Game", typeof(TreasureHunt) },
        { "Wedding Vows Game", typeof(WeddingVowsGame) }, { "Wedding Scene Layout", typeof(LocationLevelUpLayout) },
        { "True Love Scene Layout", typeof(LocationLevelUpLayout) }, { "Audio/House Ambient Audio 1", typeof(AudioSource) },
    };

    // The loading screen, a UI screen: the camera sequence's figure with its image layers,
    // its three console lines (each text in its in-progress or complete part), six sequence icons and three progress
    // hearts, its camera image (a UI element); the main window's cover image; the friends list's row template.
    static void Loading(LoadingScreen loading)
    {
        loading.gameObject.AddComponent<RectTransform>();
        loading.cameraImage = loading.cameraImage.gameObject.AddComponent<RectTransform>();
        Figure(loading.uiCharacterVisualsPrefab);
        loading.consoleLines = Items<LoadingScreenConsoleLine>(loading.clientDetailsScreen.transform, "Console Line", 3, line =>
        {
            line.inprogressText.transform.SetParent(line.inProgressObject.transform, false);
            line.completeText.transform.SetParent(line.completeObject.transform, false);
        });
        loading.sequenceIcons = Parts<Image>(loading.clientDetailsScreen.transform, "Sequence Icon", 6);
        loading.progressHearts = Parts<Image>(loading.clientDetailsScreen.transform, "Progress Heart", 3).Select(heart => heart.gameObject).ToArray();
        loading.mainWindow.cover.gameObject.AddComponent<Image>();
        // Its panels (the plain loading's and the camera sequence's), shown while a scene loads, cover the screen.
        ScreenCover(loading.backgroundCanvasGroup.gameObject);
        ScreenCover(loading.cameraLoadingScreen.gameObject);
        // LoadScene and StartLoad show one of them: the camera sequence's card, windows, console lines and camera image lie in
        // its panel (ShowCharacterScreen fills them), kitty's tip and the day and night hearts in the plain loading's.
        foreach (Component part in new Component[] { loading.characterParent, loading.partnerParent, loading.clientDetails, loading.cameraImage, loading.clientDetailsScreen.transform,
            loading.clientName, loading.partnerName, loading.friendsList, loading.mainWindow, loading.locationText, loading.locationImage, loading.noFriendsAlert.transform,
            loading.relationshipLevelText, loading.relationshipLevelImage, loading.audioGraph, loading.clientProfilePic, loading.partnerProfilePic })
        {
            part.transform.SetParent(loading.cameraLoadingScreen.transform, false);
        }
        foreach (Component part in new Component[] { loading.kittyMessage, loading.daySceneObject.transform, loading.nightSceneObject.transform })
        {
            part.transform.SetParent(loading.backgroundCanvasGroup.transform, false);
        }
        loading.friendsList.friendItemPrefab = EngineHost.CreatePrefab("Friend Item", typeof(RectTransform), typeof(UIFriendsListItem));
        Icons(Relationships, loading.relationshipLevelImage);
        // Its profile pictures' moods are pictures of their own (they had its relationship picture, and set it to a mood).
        loading.clientProfilePic.emoticonImage = Own(loading.clientProfilePic.emoticonImage, loading.clientProfilePic, "emoticonImage");
        loading.partnerProfilePic.emoticonImage = Own(loading.partnerProfilePic.emoticonImage, loading.partnerProfilePic, "emoticonImage");
        MoodFaces(loading.friendsList.friendItemPrefab);
        UIFriendsListItem friendRow = loading.friendsList.friendItemPrefab.GetComponent<UIFriendsListItem>();
        PartnerLines(friendRow);
        NoFilter(friendRow);
    }

    // Every scene root holds the scene's voices (SceneRoot.VocalTools looks for them among its children).
    static void AddVocalTools(Component root)
    {
        if (root is SceneRoot || root.GetComponent<SceneRoot>() != null)
        {
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
        }
    }

    // Count copies of one scene item (a list's buttons, a screen's figures) under the parent: the first made in the
    // scene and filled as the scene holds it, the others copies of it.
    public static T[] Items<T>(Component parent, string name, int count, Action<T> make) where T : Component
    {
        T first = (T)EngineHost.CreateSceneObject(typeof(T), name);
        make?.Invoke(first);
        first.transform.SetParent(parent.transform, false);
        return Enumerable.Range(1, count - 1).Select(i => UnityEngine.Object.Instantiate(first, parent.transform)).Prepend(first).ToArray();
    }

    // A character's bio: the friend picture in its own frame (which the bio shows or hides), three job stars, three
    // hobbies, two habits and three guilty pleasures, each a text on its backing; five tabs of pages.
    public static void Bio(UIBio bio)
    {
        bio.friendProfileRawImage.transform.SetParent(Child(bio.gameObject, "Friend Frame").transform, false);
        bio.bioBasics.jobStarImageArray = Parts<Image>(bio.bioBasics, "Job Star", 3);
        bio.bioLikes.hobbyTextArray = Parts<TMPro.TextMeshProUGUI>(bio.bioLikes, "Hobby", 3);
        bio.bioLikes.hobbyBackingImage = Parts<Image>(bio.bioLikes, "Hobby Backing", 3);
        // The likes page's colour swatches are buttons that name the preferred colour in the bio's pop-up.
        bio.bioLikes.eyePreferenceImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.EyeColourPreferenceClicked);
        bio.bioLikes.hairPreferenceImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.HairColourPreferenceClicked);
        // So are the basics' shift, horoscope belief and vegetarian mark (the pop-up stands over its icon) and the five
        // personality traits; the type reveal's button (its price on it) buys the reveal, which shows the type's name and icon.
        Child(bio.bioBasics.vegetarianBackingImage.gameObject, "Vegetarian Icon", typeof(Image));
        bio.bioBasics.shiftBackingImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.ShiftButtonClicked);
        bio.bioBasics.horoscopeBeliefBackingImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.HoroscopeBeliefButtonClicked);
        bio.bioBasics.vegetarianBackingImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.VegetarianButtonClicked);
        bio.bioPersonality.activeRelaxedImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.PersonalityARButtonClicked);
        bio.bioPersonality.controlCarefreeImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.PersonalityCFButtonClicked);
        bio.bioPersonality.introExtraImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.PersonalityIEButtonClicked);
        bio.bioPersonality.oldNewImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.PersonalityONButtonClicked);
        bio.bioPersonality.romSpicyImage.gameObject.AddComponent<Button>().onClick.AddListener(bio.PersonalityRSButtonClicked);
        bio.bioTypeReveal.revealButton.onClick.AddListener(bio.bioTypeReveal.RevealButtonPressed);
        Icons(Types, bio.bioTypeReveal.stereotypeIconImage, bio.bioGuiltyPleasures.innerTypeImage);
        bio.bioTypeReveal.costText.transform.SetParent(bio.bioTypeReveal.revealButton.transform, false);
        bio.bioTypeReveal.stereotypeText.transform.SetParent(bio.bioTypeReveal.revealedRT, false);
        bio.bioTypeReveal.stereotypeIconImage.transform.SetParent(bio.bioTypeReveal.revealedRT, false);
        // Its gender and likes, an imported resident's globe, the job's shift and stars, the sign and the belief in it, and the
        // traits (a hidden one a question mark).
        Icons(new[] { "male", "female", "both_gender", "imported_globe_m", "imported_globe", "shift_day_icon", "shift_night_icon", "shift_early_icon",
            "shift_late_icon", "shift_mixed_icon", "Question" }.Concat(Stars).Concat(Horoscopes).Concat(Ticks).Concat(Traits), bio.commonUISpriteCollection);
        bio.bioHabits.hTextArray = Parts<TMPro.TextMeshProUGUI>(bio.bioHabits, "Habit", 2);
        bio.bioHabits.hBackingImage = Parts<Image>(bio.bioHabits, "Habit Backing", 2);
        bio.bioGuiltyPleasures.gpTextArray = Parts<TMPro.TextMeshProUGUI>(bio.bioGuiltyPleasures, "Guilty Pleasure", 3);
        bio.bioGuiltyPleasures.gpBackingImage = Parts<Image>(bio.bioGuiltyPleasures, "Guilty Pleasure Backing", 3);
    }

    // Count plain UI parts (images, texts, buttons) under the parent.
    static T[] Parts<T>(Component parent, string name, int count) where T : Component
    {
        return Enumerable.Range(1, count).Select(i => Child(parent.gameObject, name + " " + i, typeof(T)).GetComponent<T>()).ToArray();
    }

    // A figure drawn in the UI holds its image layers, as many of each kind as its code draws.
    public static void Figure(UICharacterVisuals figure)
    {
        Image[] Layers(string kind, int count) => Enumerable.Range(1, count).Select(i =>
        {
            Image layer = Child(figure.gameObject, kind + " " + i, typeof(Image)).GetComponent<Image>();
            layer.sprite = new Sprite { name = layer.name };
            return layer;
        }).ToArray();
        figure.skinImages = Layers("Skin", 4);
        figure.hairImages = Layers("Hair", 3);
        figure.eyesImages = Layers("Eyes", 4);
        figure.facialHairImages = Layers("Facial Hair", 1);
        figure.makeupImages = Layers("Makeup", 2);
        figure.clothesImages = Layers("Clothes", 3);
        figure.headWearImages = Layers("Head Wear", 3);
        foreach (SpriteCollection art in new[] { figure.baseSpriteCollection, figure.maleSpriteCollection, figure.femaleSpriteCollection, figure.eyesCollection, figure.hatsCollection })
        {
            art.sprites = CharacterArt();
        }
    }

    // The character art that a figure's sprite collections hold, blank (nothing is drawn) and named as the code asks
    // for it: each name in the character tables and the eyes' frames and pupils, with frames (_01 to _20) and masks.
    static Sprite[] s_CharacterArt;

    public static Sprite[] CharacterArt()
    {
        if (s_CharacterArt == null)
        {
            SpreadsheetDatabase.Instance.Initialise();   // the title's figure is made before Top reads the tables
            IEnumerable<string> tables = "eyebrows eyes mouths faces bodies noses facial_hair make_up".Split(' ').Concat(
                "hairstyles clothing_inner clothing_outer accessories_body accessories_hair glasses earrings".Split(' ')
                .SelectMany(t => new[] { t + "_male", t + "_female" }));
            IEnumerable<string> names = tables.SelectMany(t => SpreadsheetDatabase.Instance.GetTable(t).arrayData.Skip(1).SelectMany(row => row))
                .Concat(new[] { "eyes01", "eyes02", "pupil_left", "pupil_right", "pupil_alien_left", "pupil_alien_right" });
            string[] frames = Enumerable.Range(1, 20).Select(i => "_" + i.ToString("00")).Prepend(string.Empty).ToArray();
            s_CharacterArt = names.SelectMany(n => frames.SelectMany(f => new[] { n + f, n + f + "_mask" })).Distinct()
                .Select(n => new Sprite { name = n }).ToArray();
        }
        return s_CharacterArt;
    }

    // The pictures that the code shows by name (UIImage.ChangeSprite looks the name up in the image's sprite collection):
    // blank ones of those names join each image's collection (its own, or its scene's, which several images share).
    public static void Icons(IEnumerable<string> names, params UIImage[] images) => Icons(names, images.Select(image => image.collection).ToArray());

    // A compatibility row (a building's pop-up, the type page, a website's buy bubble): each type's icon on a background, which the row tints by the
    // type's score (scoreColors, red to green) and puts first the better it scores, holding a face for the score.
    public static Image[] CompatibilityRow(GameObject row, out UIImage[] faces)
    {
        Image[] backgrounds = Types.Select(icon => { Image background = Child(row, "Icon Background", typeof(Image)).GetComponent<Image>(); background.sprite = new Sprite { name = icon }; return background; }).ToArray();
        faces = backgrounds.Select(background => Items<UIImage>(background, "Compatibility Icon", 1, null)[0]).ToArray();
        Icons(Moods, faces);
        return backgrounds;
    }
    public static readonly Color[] ScoreColors = Enumerable.Range(0, 5).Select(score => Color.Lerp(Color.red, Color.green, score / 4f)).ToArray();

    // The same for the collections that the code looks its pictures up in itself.
    public static void Icons(IEnumerable<string> names, params SpriteCollection[] collections)
    {
        foreach (SpriteCollection collection in collections)
        {
            collection.sprites = collection.sprites.Concat(MiniGamePrefabs.Sprites(names.Except(collection.sprites.Select(sprite => sprite.name)).ToArray())).ToArray();
        }
    }

    // The residents' moods, which the profile pictures and activities under these parts show by name.
    public static void MoodFaces(params GameObject[] parts) => Icons(Moods, parts.SelectMany(part => part.GetComponentsInChildren<UIProfilePicture>(true)
        .Select(picture => picture.emoticonImage).Concat(part.GetComponentsInChildren<UICharacterActivity>(true).Select(activity => activity.emoticonImage))).ToArray());

    // A friend row's mention and invite lines lie in its kittyfeed info, which Populate shows only on a partner's row.
    public static void PartnerLines(UIFriendsListItem row)
    {
        row.mentionsText.transform.SetParent(row.kittyfeedInfoRT, false);
        row.sharedActivitesText.transform.SetParent(row.kittyfeedInfoRT, false);
    }

    // A friend row outside a profile has no filter (there is no timeline to narrow).
    public static void NoFilter(UIFriendsListItem row)
    {
        UnityEngine.Object.DestroyImmediate(row.filterButton.gameObject);
        UnityEngine.Object.DestroyImmediate(row.filterButtonText.gameObject);
    }

    // The backgrounds that the choice buttons under these parts show by name (normal, disabled, chosen, wrong).
    public static void ChoiceButtonBackgrounds(params GameObject[] parts) => Icons(ChoiceButtons, parts.SelectMany(part => part.GetComponentsInChildren<UIChoiceButton>(true))
        .Select(button => button.uiSpriteCollection).ToArray());

    // A part's own picture, under it (the filler gives a picture field the scene's one picture when there is only one, so
    // kitty's faces had the loading screen's relationship picture).
    public static UIImage Own(UIImage image, Component part, string name) => image.transform.parent == part.transform ? image : Items<UIImage>(part, name, 1, null)[0];

    // A part made a full-screen cover: an image the screen's size, which takes every tap where it shows.
    public static void ScreenCover(GameObject cover)
    {
        cover.AddComponent<Image>();
        Stretch(cover.transform);
    }

    // A part the screen's size whatever size the player picks, as the engine's full-screen panels stretch with their canvas:
    // it and the UI parts it lies in (a mini-game, kitty's message) are anchored at their parent's corners, up to the canvas
    // or root they hang from, which measures the screen as it is now.
    public static void Stretch(Transform part)
    {
        for (RectTransform rect = part as RectTransform; rect != null; rect = rect.parent as RectTransform)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }
    }

    // Kitty's face (a message's, the quiz's): a picture of its own, showing her faces by name (five of each mood, her silly
    // one, none).
    public static void Face(KittyFace face)
    {
        face.faceImage = Own(face.faceImage, face, "faceImage");
        Icons(new[] { "neutral", "positive", "super_positive", "negative", "super_negative" }.SelectMany(mood => Enumerable.Range(1, 5).Select(i => mood + "_" + i))
            .Concat(new[] { "stupid_1", "blank" }), face.faceImage);
    }

    // Their names that several screens share: moods, ticks, job stars, a choice button's backgrounds (normal, disabled,
    // chosen, wrong), relationship levels (a couple's, then a friendship's
    // or enmity's), the signs, each personality trait's two ends, the types' icons, the places' and houses' pictures; and a
    // column of a table's rows.
    public static readonly string[] Moods = { "happy_2", "happy_1", "neutral", "angry_1", "angry_2" };
    public static readonly string[] Ticks = { "accept", "cancel" };
    public static readonly string[] Stars = { "star", "star_empty" };
    public static readonly string[] ChoiceButtons = { "button_pink", "button_grey", "button_green", "button_red" };
    public static readonly string[] Relationships = { "relationship_partner", "relationship_engaged", "relationship_married", "relationship_best_friend" };
    public static readonly string[] Friendships = { "relationship_acquaintance", "relationship_friend", "relationship_close_friend", "relationship_enemy",
        "relationship_sworn_enemy", "relationship_arch_enemy" };
    public static readonly string[] Horoscopes = "Aries Taurus Gemini Cancer Leo Virgo Libra Scorpio Sagittarius Capricorn Aquarius Pisces".Split(' ');
    public static readonly string[] Traits = "active relaxed control free introvert extrovert oldschool experimental romantic spicy".Split(' ');
    public static IEnumerable<string> Types => Enum.GetNames(typeof(StereoType)).Select(type => type.ToLower() + "_icon");
    public static IEnumerable<string> Locations => Column("houses", 2).Concat(Column("places", 2));

    public static IEnumerable<string> Column(string table, int column) => SpreadsheetDatabase.Instance.GetTable(table).arrayData.Skip(1).Select(row => row[column]);

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void RegisterRoot<T>(string sceneName) where T : Component
    {
        EngineHost.RegisterScene(sceneName, scene =>
        {
            AddVocalTools(EngineHost.CreateSceneObject<T>(typeof(T).Name));
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
    }

    public static void Run(string line)
    {
        string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                float seconds;
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Wait(seconds);
                }
                else
                {
                    Console.WriteLine("Not a number of seconds: " + rest);
                }
                break;
            case "screen":
                ShowScreen(rest);
                break;
            case "click":
                Click(rest);
                break;
            case "tile":
                Tile(rest);
                break;
            case "press":
                Press(rest);
                break;
            case "drag":
                Drag(rest);
                break;
            case "release":
                Release();
                break;
            case "call":
                Call(rest);
                break;
            case "type":
                TypeText(rest);
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    // Frames until that much game time passes; while the game's time is stopped (Time.timeScale 0, the pause menu), that
    // many seconds of frames.
    public static void Wait(float gameSeconds)
    {
        float end = Time.time + gameSeconds;
        float stoppedEnd = Time.unscaledTime + gameSeconds;
        int frames = (int)(gameSeconds / FrameTime) * 100 + 100;
        while ((Time.timeScale > 0f ? Time.time < end : Time.unscaledTime < stoppedEnd) && frames-- > 0)
        {
            EngineHost.Step(FrameTime);
        }
    }

    // The active object of that name, or (when no object has the whole name and it ends in a number n) the n-th active
    // object of the name before it, in hierarchy order.
    static GameObject FindActive(string text)
    {
        GameObject go = GameObject.Find(text);
        int space = text.LastIndexOf(' ');
        int n;
        if (go == null && space > 0 && int.TryParse(text.Substring(space + 1), NumberStyles.None, CultureInfo.InvariantCulture, out n))
        {
            string name = text.Substring(0, space).Trim();
            go = Hierarchy().Where(o => o.name == name).ElementAtOrDefault(n);
        }
        if (go == null)
        {
            Console.WriteLine("No active object named " + text);
        }
        return go;
    }

    // The active objects as the engine's hierarchy lists them: each root (the scenes' first, the kept ones last), then
    // its children in order, depth first.
    static IEnumerable<GameObject> Hierarchy()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .OrderBy(t => t.gameObject.scene.name == "DontDestroyOnLoad").SelectMany(Tree);
    }

    static IEnumerable<GameObject> Tree(Transform t)
    {
        return t.gameObject.activeSelf
            ? Enumerable.Range(0, t.childCount).SelectMany(i => Tree(t.GetChild(i))).Prepend(t.gameObject)
            : Enumerable.Empty<GameObject>();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    // What the player sees, as text: the active scene's name, each active button and each active text that isn't empty,
    // in hierarchy order; with a filter, only those whose path or text holds it, and the active pictures (an image or a
    // sprite renderer with a sprite) whose path or sprite holds it: the sprite, its turn, where the screen shows it.
    public static void ShowScreen(string filter)
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        Func<string, bool> holds = s => s.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        foreach (GameObject go in Hierarchy())
        {
            string path = PathOf(go.transform);
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled && holds(path))
            {
                Console.WriteLine("  button " + go.name + (button.IsInteractable() ? string.Empty : " (not interactable)") + "  at " + path);
            }
            TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
            Text uiText = go.GetComponent<Text>();
            string text = tmp != null && tmp.isActiveAndEnabled ? tmp.text : uiText != null && uiText.isActiveAndEnabled ? uiText.text : null;
            if (!string.IsNullOrWhiteSpace(text) && (holds(path) || holds(text)))
            {
                Console.WriteLine("  text " + go.name + ": " + string.Join(" / ", text.Trim().Split('\n').Select(l => l.Trim())));
            }
            Image image = go.GetComponent<Image>();
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            Sprite picture = image != null && image.isActiveAndEnabled ? image.sprite : sprite != null && sprite.enabled ? sprite.sprite : null;
            if (filter.Length > 0 && picture != null && (holds(path) || holds(picture.name)))
            {
                int turn = Mathf.RoundToInt(go.transform.eulerAngles.z) % 360;
                Vector2 at = ScreenPoint(go);
                Color tint = image != null && image.isActiveAndEnabled ? image.color : sprite.color;
                // Its size beside its like: the scales it is drawn at, the screen's hundredth aside (a cloud grown or shrunk).
                float size = 1f;
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    size *= Mathf.Approximately(t.localScale.x, 0.01f) ? 1f : Mathf.Abs(t.localScale.x);
                }
                Console.WriteLine("  image " + go.name + ": " + picture.name + (turn == 0 ? string.Empty : " turned " + turn)
                    + (tint == Color.white ? string.Empty : " tinted " + ColourName(tint))
                    + (Mathf.Abs(size - 1f) < 0.01f ? string.Empty : " scaled " + size.ToString("0.##", CultureInfo.InvariantCulture))
                    + "  at " + at.x.ToString("0", CultureInfo.InvariantCulture) + " " + at.y.ToString("0", CultureInfo.InvariantCulture));
            }
        }
    }

    // A tint as the player reads it: the engine's named colour that it is, else its red, green and blue in hex (and its
    // alpha where it is see-through, as a faded strike is).
    static string ColourName(Color c)
    {
        foreach (PropertyInfo named in typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(Color)))
        {
            if ((Color)named.GetValue(null) == c)
            {
                return named.Name;
            }
        }
        return "#" + string.Concat((c.a < 1f ? new[] { c.r, c.g, c.b, c.a } : new[] { c.r, c.g, c.b }).Select(v => Mathf.RoundToInt(v * 255f).ToString("X2")));
    }

    public static void Click(string text)
    {
        GameObject go = FindActive(text);
        if (go == null)
        {
            return;
        }
        // the tap goes to what the raycast finds topmost where the object shows
        GameObject hit = Cover(go);
        if (hit != null)
        {
            TapCover(go.name, hit);
            return;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(data), false);
        // a tap on a map object: the scene's input presses and releases its scene button
        SceneButton sceneButton = go.GetComponent<SceneButton>();
        if (sceneButton != null)
        {
            sceneButton.Pressed();
            sceneButton.Released();
        }
        EngineHost.Step(FrameTime);
    }

    // The full-screen panel drawn over the object (with none, over the town map, which is drawn under all) that takes a
    // tap there instead of it, or null.
    static GameObject Cover(GameObject go)
    {
        GameObject hit = Raycast(go);
        GameObject taker = Handler<IPointerClickHandler>(hit);
        return hit != go && (taker == null || taker != Handler<IPointerClickHandler>(go)) ? hit : null;
    }

    // A tap on what a panel covers goes to the panel, and the host says so.
    static void TapCover(string what, GameObject cover)
    {
        Console.WriteLine(what + " is covered by " + cover.name);
        Send<IPointerClickHandler>(cover, h => h.OnPointerClick(new PointerEventData(EventSystem.current)));
        EngineHost.Step(FrameTime);
    }

    // A tap on the town map's tile at grid x,y: the pointer moves over the middle of the tile, where the town camera shows
    // it (the map's iso conversion, then the camera's projection), is pressed and let go, a frame each, as the engine's
    // input reports them to the game; under a full-screen panel the map ignores it and the panel takes the tap.
    public static void Tile(string text)
    {
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int x = 0, y = 0;
        if (words.Length != 2 || !int.TryParse(words[0], out x) || !int.TryParse(words[1], out y))
        {
            Console.WriteLine("Not a tile: " + text);
            return;
        }
        IsoTools.IsoWorld map = UnityEngine.Object.FindObjectOfType<IsoTools.IsoWorld>();
        Camera camera = map == null ? null : map.GetComponent<Camera>();
        if (camera == null)
        {
            Console.WriteLine("No town map on the screen");
            return;
        }
        Vector3 point = camera.WorldToScreenPoint(map.IsoToScreen(new Vector3(x + 0.5f, y + 0.5f, 0f)));
        if (!camera.pixelRect.Contains(point))
        {
            Console.WriteLine("Tile " + x + "," + y + " is off the screen");
            return;
        }
        GameObject cover = Cover(null);
        EngineHost.SetMousePosition(point);
        EngineHost.Step(FrameTime);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step(FrameTime);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step(FrameTime);
        if (cover != null)
        {
            TapCover("Tile " + x + "," + y, cover);
        }
    }

    // The pointer held down by press until release, as the event system keeps it: its event data, the object that took
    // the press, the one that takes its drag, whether the drag has begun.
    static PointerEventData s_Pointer;
    static GameObject s_Pressed;
    static GameObject s_Dragged;
    static bool s_Dragging;
    const float DragThreshold = 10f;   // pixels that the pointer moves from the press before a drag begins
    const float DragStep = 20f;        // pixels that the pointer moves a frame

    // The pointer pressed on an object (where the screen shows it) or at a screen position, and held: the engine's input
    // reports the button down and the event system hands the press to the first object up from the object that takes
    // presses (or clicks), or, under a full-screen panel, from the panel, as a click's tap; at a position, only the
    // engine's input has it (as the town map reads it).
    public static void Press(string text)
    {
        if (s_Pointer != null)
        {
            Console.WriteLine("The pointer is held down already");
            return;
        }
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float x = 0f, y = 0f;
        bool point = words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
        GameObject go = point ? null : FindActive(text);
        if (!point && go == null)
        {
            return;
        }
        Vector2 at = point ? new Vector2(x, y) : ScreenPoint(go);
        GameObject cover = point ? null : Cover(go);
        if (cover != null)
        {
            Console.WriteLine(go.name + " is covered by " + cover.name);
            go = cover;
        }
        EngineHost.SetMousePosition(at);
        EngineHost.SetMouseButton(0, true);
        s_Pointer = new PointerEventData(EventSystem.current) { position = at, pressPosition = at, pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = at } };
        s_Pressed = Send<IPointerDownHandler>(go, h => h.OnPointerDown(s_Pointer)) ?? Handler<IPointerClickHandler>(go);
        s_Dragged = Handler<IDragHandler>(go);
        s_Dragging = false;
        Console.WriteLine("Pressed " + (point ? string.Empty : go.name + " ") + "at " + at.x.ToString("0", CultureInfo.InvariantCulture) + " " + at.y.ToString("0", CultureInfo.InvariantCulture));
        EngineHost.Step(FrameTime);
    }

    // The pointer moved to a screen position in a straight line, a step a frame; held down, its drag begins once it is
    // far enough from the press, and each step after is a drag (its raycast's screen position where the pointer is).
    public static void Drag(string text)
    {
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float x = 0f, y = 0f;
        if (words.Length != 2 || !float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            Console.WriteLine("Not a screen position: " + text);
            return;
        }
        Vector2 from = Input.mousePosition;
        Vector2 to = new Vector2(x, y);
        int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to) / DragStep));
        for (int step = 1; step <= steps; step++)
        {
            Vector2 at = Vector2.Lerp(from, to, (float)step / steps);
            EngineHost.SetMousePosition(at);
            if (s_Pointer != null)
            {
                s_Pointer.position = at;
                s_Pointer.pointerCurrentRaycast = new RaycastResult { gameObject = s_Pointer.pointerCurrentRaycast.gameObject, screenPosition = at };
                if (s_Dragged != null && !s_Dragging && (at - s_Pointer.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
                {
                    Send<IBeginDragHandler>(s_Dragged, h => h.OnBeginDrag(s_Pointer), false);
                    s_Dragging = true;
                    // a press that another object took ends when the drag begins
                    if (s_Pressed != s_Dragged && s_Pressed != null)
                    {
                        Send<IPointerUpHandler>(s_Pressed, h => h.OnPointerUp(s_Pointer), false);
                        s_Pressed = null;
                    }
                }
                if (s_Dragging)
                {
                    Send<IDragHandler>(s_Dragged, h => h.OnDrag(s_Pointer), false);
                }
            }
            EngineHost.Step(FrameTime);
        }
    }

    // The held pointer let go where it is: the press ends, a press that didn't become a drag is a click, a drag ends.
    public static void Release()
    {
        if (s_Pointer == null)
        {
            Console.WriteLine("The pointer isn't held down");
            return;
        }
        PointerEventData data = s_Pointer;
        s_Pointer = null;
        EngineHost.SetMouseButton(0, false);
        data.position = Input.mousePosition;
        if (s_Pressed != null)
        {
            Send<IPointerUpHandler>(s_Pressed, h => h.OnPointerUp(data), false);
            if (!s_Dragging && s_Pressed == Handler<IPointerClickHandler>(data.pointerCurrentRaycast.gameObject))
            {
                Send<IPointerClickHandler>(s_Pressed, h => h.OnPointerClick(data), false);
            }
        }
        if (s_Dragging)
        {
            Send<IEndDragHandler>(s_Dragged, h => h.OnEndDrag(data), false);
        }
        EngineHost.Step(FrameTime);
    }

    // Where the screen shows an object: a UI object's place on its canvas (through the canvas's camera, or as it is on
    // an overlay), any other object's through the main camera, or in the town (whose camera isn't the main one) through
    // the town camera, which draws the map; a map building and its parts show over its shape, the middle of its polygon
    // collider (its footprint, not the corner that the building stands at).
    static Vector2 ScreenPoint(GameObject go)
    {
        Canvas canvas = go.GetComponentInParent<Canvas>();
        IsoTools.IsoWorld map = UnityEngine.Object.FindObjectOfType<IsoTools.IsoWorld>();
        Camera camera = canvas == null ? Camera.main ?? (map == null ? null : map.GetComponent<Camera>())
            : canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        PolygonCollider2D shape = canvas == null ? go.GetComponentInParent<PolygonCollider2D>() : null;
        Vector3 at = shape == null ? go.transform.position : shape.transform.TransformPoint(shape.offset
            + new Vector2(shape.points.Min(p => p.x) + shape.points.Max(p => p.x), shape.points.Min(p => p.y) + shape.points.Max(p => p.y)) / 2f);
        return camera == null ? (Vector2)at : (Vector2)camera.WorldToScreenPoint(at);
    }

    // What the engine's raycast finds topmost where the screen shows an object: the last raycast target drawn after it
    // (on a root canvas of a higher sorting order, or of the same and later in the hierarchy) that covers it, or the
    // object itself. The scene files' layout isn't here, so a graphic covers another only where its rect holds the whole
    // screen (a full-screen panel).
    static GameObject Raycast(GameObject go)
    {
        List<GameObject> drawn = Hierarchy().OrderBy(SortingOrder).ToList();
        return drawn.Skip(drawn.IndexOf(go) + 1).LastOrDefault(o =>
        {
            Graphic graphic = o.GetComponent<Graphic>();
            return graphic != null && EventSystem.CoversScreen(graphic);
        }) ?? go;
    }

    // The sorting order of the root canvas (the outermost) that an object is drawn on, 0 on none; canvases draw by it.
    static int SortingOrder(GameObject go)
    {
        int order = 0;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            order = canvas != null ? canvas.sortingOrder : order;
        }
        return order;
    }

    // The first object from this one up that has an enabled handler of that kind.
    static GameObject Handler<T>(GameObject go) where T : class
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            if (Handlers<T>(t.gameObject).Any())
            {
                return t.gameObject;
            }
        }
        return null;
    }

    static IEnumerable<T> Handlers<T>(GameObject go) where T : class
    {
        return go.GetComponents<T>().Where(h => ((Component)(object)h).gameObject == go && (!(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled));
    }

    // The event to the object's handlers (or, up, to the first object that has some); the object that took it.
    static GameObject Send<T>(GameObject go, Action<T> send, bool up = true) where T : class
    {
        GameObject target = up ? Handler<T>(go) : go;
        if (target != null)
        {
            foreach (T handler in Handlers<T>(target).ToArray())
            {
                try
                {
                    send(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);   // the event system logs an exception from a handler and goes on
                }
            }
        }
        return target;
    }

    // A player's typing into the active text field of that name: its text changes, then the edit ends.
    public static void TypeText(string text)
    {
        string[] words = text.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        GameObject go = GameObject.Find(words[0]);
        TMPro.TMP_InputField field = go == null ? null : go.GetComponent<TMPro.TMP_InputField>();
        if (field == null)
        {
            Console.WriteLine("No active text field named " + words[0]);
            return;
        }
        field.text = words.Length > 1 ? words[1] : string.Empty;
        field.onEndEdit.Invoke(field.text);
        EngineHost.Step(FrameTime);
    }

    public static void Call(string text)
    {
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int dot = words[0].LastIndexOf('.');
        string typeName = words[0].Substring(0, dot);
        string methodName = words[0].Substring(dot + 1);
        Type type = typeof(Top).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
        Component target = type == null ? null : (Component)UnityEngine.Object.FindObjectOfType(type);
        if (target == null)
        {
            Console.WriteLine("No active component " + typeName);
            return;
        }
        string[] args = words.Skip(1).ToArray();
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null)
        {
            Console.WriteLine("No public method " + typeName + "." + methodName + " with " + args.Length + " arguments");
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = parameters[i].ParameterType;
            values[i] = pt.IsEnum ? Enum.Parse(pt, args[i]) : Convert.ChangeType(args[i], pt, CultureInfo.InvariantCulture);
        }
        try
        {
            method.Invoke(target, values);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);   // the engine logs an exception from a button's handler
        }
        EngineHost.Step(FrameTime);
    }
}
