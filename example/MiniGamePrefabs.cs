// The host's part for the mini-games' prefabs that the game loads from Resources: what each prefab holds beyond
// the fields that the filler fills (EngineHost.RegisterPrefab with a builder): the lists of its parts, the clips
// of its animation players, the connections of its tiles. Registered after the plain prefabs, so these win.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MiniGamePrefabs
{
    public static void Register()
    {
        // Pipe problems: the grid of tiles (straight and corner pieces with their openings, the buttons that rotate
        // them), three answer buttons each holding its section of pipe (a tap picks it), the intro's button; a UI prefab, laid out in RectTransforms.
        EngineHost.RegisterPrefab("Pipe Problems Game", go =>
        {
            PipeProblems game = go.GetComponent<PipeProblems>();
            // Its grids of pipes and buttons and the pipe's ends, as Rotate'n'Fix's.
            PieceGrids(go, game.grid, game.buttonsParent, game.startPointGrid, game.endPointGrid);
            LocationScenes.Clips(game.gridAnimation, "Pipe Grid");
            LocationScenes.Clips(game.sectionButtonsAnimation, "Pipe Section Buttons");
            game.buttonTilePrefab.gameObject.AddComponent<Button>();
            game.straightTilePrefab.connections = new[] { true, false, true, false };
            game.cornerTilePrefab.connections = new[] { true, false, false, true };
            game.cornerTilePrefab.isCornerPiece = true;
            game.endPointPrefab.connections = new[] { false, false, true, false };
            // Its pieces drawn as Rotate'n'Fix's wires are, each picture named for the sides its pipe runs to.
            PieceSkin("pipes", "pipe", game.straightTilePrefab, game.cornerTilePrefab, game.endPointPrefab);
            game.cheatButtonPrefab.AddComponent<Button>();
            game.pipeButtons = Enumerable.Range(0, 3).Select(i => Child(go, "Pipe Button " + (i + 1), typeof(Image), typeof(CanvasGroup), typeof(Button)).GetComponent<Button>()).ToArray();
            game.buttonPipeParents = game.pipeButtons.Select(button => Child(button.gameObject, "Pipes")).ToArray();
            for (int i = 0; i < game.pipeButtons.Length; i++)
            {
                int choice = i;
                PipeProblems pipes = game;
                game.pipeButtons[i].onClick.AddListener(() => pipes.SectionPipeButtonClicked(choice));
            }
            game.fullscreenButton.onClick.AddListener(game.IntroButtonPressed);
            // While the pipes move, an image the screen's size over the whole game takes every tap.
            Program.ScreenCover(game.blockInput);
            game.blockInput.transform.SetAsLastSibling();
            // The intro's button (shown with the blocker), an image the screen's size over it: a tap anywhere starts the pipes.
            Program.Stretch(game.fullscreenButton.transform);
            game.fullscreenButton.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(PipeProblems));
        // The phone lock: the phone's show clip, its four signal bars, four digit boxes each with its digit.
        EngineHost.RegisterPrefab("Phone", go =>
        {
            Phone phone = go.GetComponent<Phone>();
            LocationScenes.Clips(phone.phoneAnim.gameObject.AddComponent<AnimationPlayer>(), "Phone Show");
            phone.signalBars = Enumerable.Range(1, 4).Select(i => Child(go, "Signal " + i, typeof(Image)).GetComponent<Image>()).ToArray();
            phone.boxes = Enumerable.Range(1, 4).Select(i => Child(phone.boxesParent, "Box " + i)).ToArray();
            phone.digits = phone.boxes.Select(box => Child(box, "Digit", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()).ToArray();
            // The keypad: a key for each digit, then accept and cancel; the skip button.
            phone.phoneButtons = Enumerable.Range(0, 12).Select(i => Child(go, i < 10 ? "Phone Key " + i : i == 10 ? "Phone Accept" : "Phone Cancel", typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
            for (int digit = 0; digit < 10; digit++)
            {
                Phone keypad = phone;
                int number = digit;
                phone.phoneButtons[digit].onClick.AddListener(() => keypad.NumberButton(number));
            }
            phone.phoneButtons[10].onClick.AddListener(phone.Accept);
            phone.phoneButtons[11].onClick.AddListener(phone.Cancel);
            phone.cheatButton.onClick.AddListener(phone.Cheat);
        }, typeof(RectTransform), typeof(Phone));
        // Find the item: its paid hint's button buys the hint (Cheat).
        EngineHost.RegisterPrefab("Locate the Item Game", go =>
        {
            LocateTheItemGame game = go.GetComponent<LocateTheItemGame>();
            game.cheatButton.onClick.AddListener(game.Cheat);
        }, typeof(RectTransform), typeof(LocateTheItemGame));
        // Scratch the itch: the back's tiles (a button each, its cover, detail and frame), the game's show clip.
        EngineHost.RegisterPrefab("Treasure Hunt Game", go =>
        {
            TreasureHunt game = go.GetComponent<TreasureHunt>();
            TreasureTile tile = EngineHost.CreatePrefab("Treasure Tile", typeof(RectTransform), typeof(Button), typeof(TreasureTile)).GetComponent<TreasureTile>();
            tile.potentialDetailImages = new[] { "", "back_freckle", "back_mole", "back_hair" };
            Program.Icons(tile.potentialDetailImages.Where(detail => detail.Length > 0), tile.detailImage);
            tile.GetComponent<Button>().onClick.AddListener(() => tile.ButtonClicked(true));
            game.buttonTilePrefab = tile;
            game.cheatButton.AddComponent<Button>().onClick.AddListener(game.CheatButtonPressed);
            LocationScenes.Clips(Child(go, "Show", typeof(AnimationPlayer)).GetComponent<AnimationPlayer>(), "Treasure Hunt Show");
            // The game draws on a canvas of its own through the location's camera (which the controller points it at), under
            // the conversation, whose next button reads the partner's clues on between the rounds.
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.sortingOrder = -1;
            // Until a round starts (while the partner gives a clue) and once the itch is scratched, an image the screen's size
            // over the whole game takes every tap.
            Program.ScreenCover(game.blockInput);
            game.blockInput.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(TreasureHunt));
        // The jar opener: the jar's show clip, a light for each of up to five numbers (its slot, its glow, its result),
        // the sound window's cover, the cheat button, the reset button (back to the first number).
        EngineHost.RegisterPrefab("Jar Opener Game", go =>
        {
            JarOpener game = go.GetComponent<JarOpener>();
            LocationScenes.Clips(Child(go, "Show", typeof(AnimationPlayer)).GetComponent<AnimationPlayer>(), "Jar Opener Show");
            JarOpenerLights lights = game.lights;
            lights.lights = Enumerable.Range(1, 5).Select(i => Child(lights.gameObject, "Light " + i)).ToArray();
            lights.onLights = lights.lights.Select(light => Child(light, "On", typeof(Image)).GetComponent<Image>()).ToArray();
            lights.lightSlots = lights.lights.Select(light => Part<UIImage>(light, "Slot")).ToArray();
            lights.lightResults = lights.lights.Select(light => Part<UIImage>(light, "Result")).ToArray();
            Program.Icons(new[] { "point_slot", "point_slot_green", "point_slot_red" }, lights.lightSlots);
            Program.Icons(new[] { "point_green", "point_red" }, lights.lightResults);
            game.audioWindow.cover.gameObject.AddComponent<Image>();
            game.cheatButtonPrefab.AddComponent<Button>();
            // The lid takes the pointer: pressed, it is held and turns with the pointer; let go, it stops. It is drawn by its
            // picture, so its turn shows.
            game.jar.gameObject.AddComponent<Image>().sprite = new Sprite { name = "lid" };
            UnityEngine.EventSystems.EventTrigger lid = game.jar.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            lid.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown });
            lid.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp });
            lid.triggers[0].callback.AddListener(game.OnJarPressed);
            lid.triggers[1].callback.AddListener(game.OnJarReleased);
            TownScene.Wire(Child(go, "Jar Reset"), game.ResetButtonPressed);
            // While a number's result shows and once the game ends, an image the screen's size over the whole game takes every
            // tap.
            Program.ScreenCover(game.inputCover);
            game.inputCover.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(JarOpener));
        // Hidden insects: for each difficulty a room of furniture (each piece covering its two resting spots, the
        // table with its decoration) and the insects (a collider, the animated sprite, a health bar); the backdrop,
        // the results' backing, the spray cloud, the cheat button, the start button; the game catches the presses itself.
        EngineHost.RegisterPrefab("Hidden Insects Game", go =>
        {
            HiddenInsectsGame game = go.GetComponent<HiddenInsectsGame>();
            // The game's canvas is drawn by the location's camera: a hundredth of a world unit a pixel.
            go.transform.localScale = Vector3.one * 0.01f;
            GameObject[] rooms = { game.easyDifficultyParent, game.mediumDifficultyParent, game.hardDifficultyParent };
            for (int r = 0; r < rooms.Length; r++)
            {
                GameObject room = rooms[r];
                GameObject insects = Child(room, "Insects");
                GameObject furniture = Child(room, "Furniture");
                // 4, 5, 6 insects and 3, 4, 4 pieces, as each difficulty plays them; each drawn by its picture.
                for (int i = 0; i < 4 + r; i++)
                {
                    GameObject insect = Child(insects, "Insect " + (i + 1), typeof(CircleCollider2D));
                    insect.GetComponent<CircleCollider2D>().radius = 10f;
                    Child(insect, "Sprite", typeof(Image), typeof(Animator)).GetComponent<Image>().sprite = new Sprite { name = "insect" };
                    Part<Slider>(insect, "Health");
                }
                Vector2[] places = { new Vector2(-300f, -150f), new Vector2(0f, 150f), new Vector2(300f, -150f), new Vector2(0f, -250f) };
                for (int i = 0; i < (r == 0 ? 3 : 4); i++)
                {
                    GameObject piece = Child(furniture, "Furniture " + (i + 1), typeof(Image), typeof(PolygonCollider2D));
                    piece.GetComponent<Image>().sprite = new Sprite { name = "furniture" };
                    piece.transform.localPosition = places[i];
                    piece.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-100f, -50f), new Vector2(-100f, 50f), new Vector2(100f, 50f), new Vector2(100f, -50f) };
                    Child(piece, "Spot A").transform.localPosition = new Vector3(-60f, 0f, 0f);
                    Child(piece, "Spot B").transform.localPosition = new Vector3(60f, 0f, 0f);
                    Child(piece, "Decoration", typeof(Image));
                }
            }
            game.backdropParent.AddComponent<Image>();
            game.resultsBacking.AddComponent<Image>();
            game.sprayPrefab.AddComponent<Image>();
            game.sprayPrefab.AddComponent<HiddenInsectsSprayCloud>();
            game.cheatButtonPrefab.AddComponent<Button>();
            game.startGameButton.onClick.AddListener(game.StartGameButton);
        }, typeof(RectTransform), typeof(HiddenInsectsGame), typeof(InputDetection));
        // The smoothie maker: three ingredient buttons (icon, name) and the reset button (it empties the jar), the layer
        // poured into the jar (its three images), the accuracy meter's five bars, the blender's clips, the game's show clip,
        // the cheat button.
        EngineHost.RegisterPrefab("Smoothie Maker Game", go =>
        {
            SmoothieMaker game = go.GetComponent<SmoothieMaker>();
            LocationScenes.Clips(Child(go, "Show", typeof(AnimationPlayer)).GetComponent<AnimationPlayer>(), "Smoothie Show");
            // The reset button comes first among the buttons: the game shuffles the ingredients into the places after it.
            TownScene.Wire(Child(game.buttonsParent, "Smoothie Reset"), game.ResetButtonPressed);
            game.ingedientButtons = Enumerable.Range(1, 3).Select(i => Child(game.buttonsParent, "Ingredient " + i, typeof(Image), typeof(Button))).ToArray();
            // Each ingredient's button pours while it is held: pressed, it pours; let go, it stops.
            for (int i = 0; i < game.ingedientButtons.Length; i++)
            {
                int index = i;
                SmoothieMaker maker = game;
                EventTrigger pour = game.ingedientButtons[i].AddComponent<EventTrigger>();
                pour.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerDown });
                pour.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerUp });
                pour.triggers[0].callback.AddListener(_ => maker.OnIngredientPressed(index));
                pour.triggers[1].callback.AddListener(_ => maker.OnIngredientReleased(index));
            }
            game.ingredientIcons = game.ingedientButtons.Select(button => Part<UIImage>(button, "Icon")).ToArray();
            Program.Icons(Program.Column("smoothie_maker", 2), game.ingredientIcons);
            game.ingredientText = game.ingedientButtons.Select(button => Child(button, "Name", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()).ToArray();
            game.fillItemPrefab = EngineHost.CreatePrefab("Smoothie Layer", typeof(RectTransform), typeof(SmoothieIngredient)).GetComponent<RectTransform>();
            // A layer's three parts show its ingredient's pictures (the table's sprite names, each part's own).
            SmoothieIngredient layer = game.fillItemPrefab.GetComponent<SmoothieIngredient>();
            Program.Icons(Program.Column("smoothie_maker", 4).SelectMany(name => new[] { name + "_top", name + "_middle", name + "_bottom" }), layer.topImage, layer.middleImage, layer.bottomImage);
            UIAccuracyMeter meter = game.accuracyMeter;
            meter.GetType().GetField("accuracyBars", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(meter, Enumerable.Range(1, 5).Select(i => Child(meter.gameObject, "Bar " + i, typeof(Image)).GetComponent<Image>()).ToArray());
            // The meter sits in its holder, which the game hides until the jar is full and then slides in with the score.
            meter.transform.SetParent(game.accuracyMeterHolder.transform, false);
            foreach (string clip in new[] { "mixer idle", "mixer" })
            {
                game.jarTopAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
            }
            game.cheatButtonPrefab.AddComponent<Button>();
            // Once the jar is full, an image the screen's size over the whole game takes every tap.
            Program.ScreenCover(game.inputCover);
            game.inputCover.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(SmoothieMaker));
        // The cups game: three cups in the cups' group (each a picture and a button that picks its cup), the intro's
        // button, the cheat button.
        EngineHost.RegisterPrefab("Shell Game", go =>
        {
            ShellGame game = go.GetComponent<ShellGame>();
            // The game's canvas is drawn by the location's camera: a hundredth of a world unit a pixel.
            go.transform.localScale = Vector3.one * 0.01f;
            game.cupsRTArray = Enumerable.Range(1, 3).Select(i => Child(game.cupsCanvasGroup.gameObject, "Cup " + i, typeof(Image), typeof(Button)).GetComponent<RectTransform>()).ToArray();
            UnityEngine.Events.UnityAction[] cupPressed = { game.Cup1Pressed, game.Cup2Pressed, game.Cup3Pressed };
            for (int i = 0; i < 3; i++)
            {
                game.cupsRTArray[i].GetComponent<Image>().sprite = new Sprite { name = "cup" };
                game.cupsRTArray[i].GetComponent<Button>().onClick.AddListener(cupPressed[i]);
            }
            game.fullscreenButton.onClick.AddListener(game.IntroButtonPressed);
            // The intro's button (its image the screen's size, over the cups): a tap anywhere starts the game.
            Program.Stretch(game.fullscreenButton.transform);
            game.fullscreenButton.transform.SetAsLastSibling();
            game.cheatButtonPrefab.AddComponent<Button>();
        }, typeof(RectTransform), typeof(ShellGame));
        // Hypnotherapy (mastermind): six symbols to pick from, three places for the current guess and three for the
        // last one (each last one's result backing and icon), three crosses for the guesses, the wheel's show clip;
        // a guess is a button whose choice panel offers the six symbols.
        EngineHost.RegisterPrefab("Mastermind Game", go =>
        {
            Mastermind game = go.GetComponent<Mastermind>();
            game.possibleItems = new[] { "clock", "spiral", "candle", "crystal", "feather", "shell" }.Select(id => new MastermindItem { id = id, icon = id }).ToArray();
            game.currentGuessLocations = Enumerable.Range(1, 3).Select(i => Child(game.guessesParent, "Guess Place " + i).transform).ToArray();
            game.previousGuessLocations = Enumerable.Range(1, 3).Select(i => Child(game.previousGuessesParent, "Last Guess Place " + i).transform).ToArray();
            game.lastGuessBackgrounds = game.previousGuessLocations.Select(place => Child(place.gameObject, "Result", typeof(Image)).GetComponent<Image>()).ToArray();
            // A result's backing is tinted for the guess's symbol: grey wrong, yellow in the code but in another place, green right.
            foreach (Image result in game.lastGuessBackgrounds)
            {
                result.sprite = new Sprite { name = "result" };
            }
            game.wrongColor = Color.grey;
            game.partiallyRightColor = Color.yellow;
            game.totallyRightColor = Color.green;
            game.lastGuessIcons = game.lastGuessBackgrounds.Select(result => Child(result.gameObject, "Icon", typeof(Image)).GetComponent<Image>()).ToArray();
            game.crosses = Enumerable.Range(1, 3).Select(i => Child(go, "Cross " + i, typeof(Image)).GetComponent<Image>()).ToArray();
            LocationScenes.Clips(game.animPlayer, "wheelEnter");
            MastermindGuessItem guess = game.guessItemPrefab;
            guess.newChoicesButtons = Enumerable.Range(0, 6).Select(i => Child(guess.newChoicesBackground.gameObject, "Choice " + (i + 1), typeof(Image), typeof(Button))).ToArray();
            guess.newChoicesImages = guess.newChoicesButtons.Select(button => Part<UIImage>(button, "Icon")).ToArray();
            // A guess and its choices show the symbols (an empty guess a question mark).
            Program.Icons(game.possibleItems.Select(item => item.icon).Append("Question"), guess.newChoicesImages.Append(guess.icon).ToArray());
            // The guess's button opens its choices, a choice sets it; the submit button sends the guess; the paid hint (shown
            // after a wrong guess, its price on it) buys a guess back.
            guess.button.onClick.AddListener(guess.OnPressed);
            for (int i = 0; i < guess.newChoicesButtons.Length; i++)
            {
                int choice = i;
                Button button = guess.newChoicesButtons[i].GetComponent<Button>();
                button.onClick.AddListener(() => button.GetComponentInParent<MastermindGuessItem>().OnNewChoicePressed(choice));
            }
            game.submitButton.onClick.AddListener(game.OnSubmitButtonPressed);
            TownScene.Wire(game.cheatButton, game.OnCheatButtonPressed);
            game.cheatCostText.transform.SetParent(game.cheatButton.transform, false);
        }, typeof(RectTransform), typeof(Mastermind));
        // Blackjack: the hit and stand buttons.
        EngineHost.RegisterPrefab("Blackjack Game", go =>
        {
            BlackjackGame game = go.GetComponent<BlackjackGame>();
            Child(game.buttonsCanvasGroup.gameObject, "Hit", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(game.HitButtonPressed);
            Child(game.buttonsCanvasGroup.gameObject, "Stand", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(game.StandButtonPressed);
        }, typeof(RectTransform), typeof(BlackjackGame));
        // Customer feedback: the two rows of envelopes (in the envelopes' part, the top row over the bottom one), each row
        // laid out by its group; the envelope (a button that picks it, its back, its front with the sprite's pivot and its
        // open and closed pictures, the card inside); the feedback bar (faded as a group) with a slot for each of the three
        // rounds and a result with its point for each; the cheat button.
        EngineHost.RegisterPrefab("Customer Feedback Game", go =>
        {
            CustomerFeedbackGame game = go.GetComponent<CustomerFeedbackGame>();
            // The game's canvas is drawn by the location's camera: a hundredth of a world unit a pixel.
            go.transform.localScale = Vector3.one * 0.01f;
            foreach (RectTransform row in new[] { game.envelopeTopRowRT, game.envelopeBottomRowRT })
            {
                row.SetParent(game.envelopesRT, false);
                row.localPosition = new Vector3(0f, row == game.envelopeTopRowRT ? 100f : -100f, 0f);
                row.gameObject.AddComponent<HorizontalLayoutGroup>();
            }
            CustomerFeedbackEnvelope envelope = game.envelopePrefab;
            envelope.name = "Envelope";
            envelope.gameObject.AddComponent<Image>();
            envelope.GetComponent<Button>().onClick.AddListener(envelope.Selected);
            envelope.envelopeFrontImage.gameObject.AddComponent<UISpritePivot>();
            envelope.envelopeFrontImage.collection.sprites = Sprites("open_envelope_top", "closed_envelope");
            envelope.emoticonImage.collection.sprites = Sprites("happy_1", "angry_1");
            Program.Icons(new[] { "hygiene", "facilities", "staff", "fun", "size", "recommend", "suggestion" }.SelectMany(topic => new[] { topic + "_good", topic + "_bad" }), envelope.iconImage);
            CustomerFeedbackBar bar = game.feedbackBar;
            bar.gameObject.AddComponent<CanvasGroup>();
            bar.feedbackBarSlotArray = Enumerable.Range(1, 3).Select(i => (RectTransform)Child(bar.gameObject, "Slot " + i).transform).ToArray();
            bar.resultsBarItemArray = Enumerable.Range(1, 3).Select(i => (RectTransform)Child(bar.resultsBarRT.gameObject, "Result " + i).transform).ToArray();
            bar.resultsBarPointImageArray = bar.resultsBarItemArray.Select(item => Child(item.gameObject, "Point", typeof(Image)).GetComponent<Image>()).ToArray();
            game.cheatButtonPrefab.AddComponent<Button>();
        }, typeof(RectTransform), typeof(CustomerFeedbackGame));
        // The photofit: the face being put together (a figure with its layers), four categories (each a name, an
        // icon, the two buttons that step through its options, a light for each of the four options), the confirm
        // button, the cheat button.
        EngineHost.RegisterPrefab("Photofit Game", go =>
        {
            PhotofitGame game = go.GetComponent<PhotofitGame>();
            UnityEngine.Object.DestroyImmediate(game.uiCharacterVisuals.gameObject);
            game.uiCharacterVisuals = Figure(go, "Photofit");
            game.uiCategoryArray = Enumerable.Range(1, 4).Select(i => Part<UIPhotofitGameCategory>(go, "Category " + i)).ToArray();
            for (int i = 0; i < game.uiCategoryArray.Length; i++)
            {
                UIPhotofitGameCategory category = game.uiCategoryArray[i];
                category.leftButton.name = "Photofit Left " + (i + 1);
                category.leftButton.onClick.AddListener(category.DownButtonPressed);
                category.rightButton.name = "Photofit Right " + (i + 1);
                category.rightButton.onClick.AddListener(category.UpButtonPressed);
                category.optionsLightImageArray = Enumerable.Range(1, 4).Select(n => Child(category.gameObject, "Light " + n, typeof(Image)).GetComponent<Image>()).ToArray();
                // Its icon, from the collection that the category picks.
                Program.Icons(new[] { "hair_style", "hair_accessories", "facial_hair", "clothing" }, category.gameShowCollection);
                Program.Icons(new[] { "hair_color", "eye_color_swatch" }, category.commonUICollection);
            }
            game.confirmButton.name = "Photofit Confirm";
            game.confirmButton.onClick.AddListener(game.ConfirmButtonPressed);
            game.cheatButtonPrefab.AddComponent<Button>();
        }, typeof(RectTransform), typeof(PhotofitGame));
        // Rotate'n'Fix: the grid of wires and the grid of buttons over it (five columns of cells each, laid out by
        // their groups), the wire pieces (straight, corner, endpoint with their openings; the blocker, which can't be
        // moved), a button for each cell (its image is the place it can be dropped on; dragged, it takes its wire to the
        // cell where it is let go), the rating box's two answers, the cheat button.
        EngineHost.RegisterPrefab("Rotate'n'Fix Game", go =>
        {
            RotateNFix game = go.GetComponent<RotateNFix>();
            PieceGrids(go, game.grid, game.buttonsParent, game.startPointGrid, game.endPointGrid);
            RotateTile button = game.buttonTilePrefab;
            button.name = "Wire Button";
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<Button>();
            EventTrigger drag = button.gameObject.AddComponent<EventTrigger>();
            drag.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.BeginDrag });
            drag.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.EndDrag });
            drag.triggers[0].callback.AddListener(button.ButtonBeginDrag);
            drag.triggers[1].callback.AddListener(button.ButtonEndDrag);
            game.straightTilePrefab.connections = new[] { true, false, true, false };
            game.cornerTilePrefab.connections = new[] { true, false, false, true };
            game.cornerTilePrefab.isCornerPiece = true;
            game.endPointPrefab.connections = new[] { false, false, true, false };
            game.blockerTilePrefab.canBeMoved = false;
            PieceSkin("wires", "wire", game.straightTilePrefab, game.cornerTilePrefab, game.endPointPrefab, game.blockerTilePrefab);
            Child(game.ratingBox, "Rating Yes", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(game.YesRatingPressed);
            Child(game.ratingBox, "Rating No", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(game.NoRatingPressed);
            game.cheatButtonPrefab.AddComponent<Button>();
            // Until the intro's tutorial is read and once the wires are done, an image the screen's size over the whole game
            // takes every tap; the rating box (shown with it at the end) lies over it.
            Program.ScreenCover(game.blockInput);
            game.blockInput.transform.SetAsLastSibling();
            game.ratingBox.transform.SetAsLastSibling();
        }, typeof(RectTransform), typeof(RotateNFix));
        // ID the type: the line-up, a figure for each of up to five characters, each a button that picks it.
        EngineHost.RegisterPrefab("ID The Type Game", go =>
        {
            IDTheTypeGame game = go.GetComponent<IDTheTypeGame>();
            game.lineUpVisuals = Enumerable.Range(0, 5).Select(i =>
            {
                IDTheTypeGame lineUp = game;
                UICharacterVisuals figure = Figure(game.lineUpCanvasGroup.gameObject, "Line-up " + (i + 1));
                figure.gameObject.AddComponent<Button>().onClick.AddListener(() => lineUp.CharacterPressed(i));
                return (CharacterVisualsBase)figure;
            }).ToArray();
        }, typeof(RectTransform), typeof(IDTheTypeGame));
        EngineHost.RegisterPrefab("Pachinko Machine", PachinkoMachine, typeof(RectTransform), typeof(PachinkoGame));
        EngineHost.RegisterPrefab("Thin Ice Game", ThinIceBoard, typeof(RectTransform), typeof(ThinIceGame));
    }

    // Pachinko (the affair's new couple): a machine 4 units wide in world units, where its ball falls under the engine's
    // gravity. Its enter clip; the dropper sweeping along the top, the ball spawning under it, the drop button; the ball (a circle on a
    // body); the frame's walls and floor (bumpers); for each difficulty a board: six staggered rows of pegs (circles),
    // five bins along the bottom (triggers: the easy board has three good ones, the medium two, the hard one; each shows
    // a heart, or a broken heart when it is bad, on a backing that lights) with separators (solid) between them; the pegs'
    // and bins' pictures; the peg's hit flash, the bonus coin, the cheat coin's clips, the cheat button.
    static void PachinkoMachine(GameObject go)
    {
        PachinkoGame game = go.GetComponent<PachinkoGame>();
        LocationScenes.Clips(go.AddComponent<AnimationPlayer>(), "pachinkoEnter");
        game.dropperObject.transform.localPosition = new Vector3(0f, 2.8f, 0f);
        game.ballSpawnTransform.SetParent(game.dropperObject.transform, false);
        game.dropperPosMinX = -1.6f;
        game.dropperPosMaxX = 1.6f;
        game.dropperMovementCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        game.dropperObject.AddComponent<Image>().sprite = new Sprite { name = "dropper" };
        game.dropBallButton.name = "Drop Heart";
        game.dropBallButton.onClick.AddListener(game.DropButtonPressed);
        game.ballObject.AddComponent<Image>().sprite = new Sprite { name = "ball" };
        game.ballObject.AddComponent<Rigidbody2D>();
        game.ballObject.AddComponent<CircleCollider2D>().radius = 0.12f;
        GameObject frame = Child(go, "Frame");
        foreach ((string name, Vector2 min, Vector2 max) wall in new[] { ("Left Wall", new Vector2(-2.2f, -2.8f), new Vector2(-2f, 3.2f)),
            ("Right Wall", new Vector2(2f, -2.8f), new Vector2(2.2f, 3.2f)), ("Floor", new Vector2(-2.2f, -2.8f), new Vector2(2.2f, -2.6f)) })
        {
            Solid(frame, wall.name, wall.min, wall.max, typeof(PachinkoBumper));
        }
        PachinkoBoard(game.easyDifficultyParent, 0, 2, 4);
        PachinkoBoard(game.mediumDifficultyParent, 1, 3);
        PachinkoBoard(game.hardDifficultyParent, 2);
        game.hitObjectPrefab = EngineHost.CreatePrefab("Peg Hit", typeof(RectTransform), typeof(Image));
        game.coinBonusObjectPrefab = EngineHost.CreatePrefab("Bonus Coin", typeof(RectTransform), typeof(CanvasGroup), typeof(PachinkoBonusCoin));
        LocationScenes.Clips(game.cheatCoinAnimationPlayer, "pachinkoCheatCoinEnter", "pachinkoCheatCoinDrop");
        game.cheatButtonPrefab.AddComponent<Button>();
    }

    // Each peg and bin points at the machine's own game (not a game of its own).
    static void PachinkoBoard(GameObject board, params int[] goodBins)
    {
        PachinkoGame game = board.GetComponentInParent<PachinkoGame>();
        for (int row = 0; row < 6; row++)
        {
            for (int column = 0; column < 5 - row % 2; column++)
            {
                GameObject peg = Filled(board, "Peg " + (row + 1) + " " + (column + 1), typeof(UIImage), typeof(CircleCollider2D), typeof(PachinkoPeg));
                peg.transform.localPosition = new Vector3(-1.6f + 0.8f * column + 0.4f * (row % 2), 1.6f - 0.6f * row, 0f);
                peg.GetComponent<CircleCollider2D>().radius = 0.08f;
                peg.GetComponent<UIImage>().collection.sprites = Sprites("peg_gold", "peg_static", "peg_rings_0", "peg_rings_1", "peg_rings_2");
                UnityEngine.Object.DestroyImmediate(peg.GetComponent<PachinkoPeg>().game.gameObject);
                peg.GetComponent<PachinkoPeg>().game = game;
            }
        }
        for (int i = 0; i < 5; i++)
        {
            PachinkoBin bin = Filled(board, "Bin " + (i + 1), typeof(PolygonCollider2D), typeof(PachinkoBin)).GetComponent<PachinkoBin>();
            PolygonCollider2D area = bin.GetComponent<PolygonCollider2D>();
            area.isTrigger = true;
            area.points = Box(new Vector2(-1.98f + 0.8f * i, -2.6f), new Vector2(-1.22f + 0.8f * i, -2.2f));
            bin.isGoodBin = goodBins.Contains(i);
            bin.iconImage.collection.sprites = Sprites("heart", "heart_broken");
            bin.iconImage.sprite = bin.iconImage.collection.sprites[bin.isGoodBin ? 0 : 1];
            bin.backingLightImage.collection.sprites = Sprites("face_back", "face_back_lit");
            bin.iconImage.transform.localPosition = bin.backingLightImage.transform.localPosition = new Vector3(-1.6f + 0.8f * i, -2.4f, 0f);
            UnityEngine.Object.DestroyImmediate(bin.game.gameObject);
            bin.game = game;
        }
        for (int i = 0; i <= 5; i++)
        {
            Solid(board, "Separator " + (i + 1), new Vector2(-2.02f + 0.8f * i, -2.6f), new Vector2(-1.98f + 0.8f * i, -1.9f), typeof(PachinkoBinSeparator));
        }
    }

    // Blank pictures of those names, as a sprite collection holds them.
    public static Sprite[] Sprites(params string[] names)
    {
        return names.Select(name => new Sprite { name = name }).ToArray();
    }

    // A part of the prefab holding those components, filled as the prefab holds it.
    static GameObject Filled(GameObject parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreatePrefab(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A solid box (a polygon collider) between two corners, with the script it holds.
    static GameObject Solid(GameObject parent, string name, Vector2 min, Vector2 max, Type script)
    {
        GameObject go = Filled(parent, name, typeof(PolygonCollider2D), script);
        go.GetComponent<PolygonCollider2D>().points = Box(min, max);
        return go;
    }

    static Vector2[] Box(Vector2 min, Vector2 max)
    {
        return new[] { min, new Vector2(min.x, max.y), max, new Vector2(max.x, min.y) };
    }

    // Thin ice (the affair's break-up): a grid of six by six tiles, 100 apart, each a button; the last column is the far
    // bank (End tiles), a tap on a tile moves onto it; the start spot left of the third tile of the first column, the end zone right of the grid; eight
    // highlight overlays and eight move arrows; the ice's sprites; its suspense music's sound group; the cheat button.
    static void ThinIceBoard(GameObject go)
    {
        ThinIceGame game = go.GetComponent<ThinIceGame>();
        GameObject tiles = Child(go, "Tiles");
        game.tileArray = new ThinIceGameTile[game.tilesX * game.tilesY];
        for (int x = 0; x < game.tilesX; x++)
        {
            for (int y = 0; y < game.tilesY; y++)
            {
                GameObject tile = Filled(tiles, "Ice " + (x + 1) + " " + (y + 1), typeof(Image), typeof(Button), typeof(ThinIceGameTile));
                tile.transform.localPosition = new Vector3(-250f + 100f * x, 250f - 100f * y, 0f);
                tile.GetComponent<ThinIceGameTile>().tileType = x == game.tilesX - 1 ? ThinIceGameTile.TileType.End : ThinIceGameTile.TileType.Regular;
                tile.GetComponent<Button>().onClick.AddListener(tile.GetComponent<ThinIceGameTile>().Clicked);
                game.tileArray[game.tilesX * x + y] = tile.GetComponent<ThinIceGameTile>();
            }
        }
        game.adjacentStartTileIndex = 2;
        game.startingPositionRT.localPosition = new Vector3(-350f, 50f, 0f);
        game.endZoneRT.localPosition = new Vector3(350f, 0f, 0f);
        game.overlayImageArray = Enumerable.Range(1, 8).Select(i => Child(go, "Overlay " + i, typeof(Image)).GetComponent<Image>()).ToArray();
        game.moveArrowRTArray = Enumerable.Range(1, 8).Select(i => Child(go, "Arrow " + i, typeof(Image)).GetComponent<RectTransform>()).ToArray();
        game.gameSpriteCollection.sprites = Sprites("ice_tile", "ice_tile_broken", "ice_tile_1", "ice_tile_2", "ice_tile_3", "ice_cracked");
        game.suspenseMusicController.suspenseMusicSoundGroup = "sfx_thinice_suspense";
        game.cheatButtonPrefab.AddComponent<Button>();
        Program.MoodFaces(go);
    }

    // A part of the prefab holding that component, filled as the prefab holds it.
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>();
    }

    // A figure drawn in the UI that changes its expression: its layers, animator and animation.
    static UICharacterVisuals Figure(GameObject parent, string name)
    {
        GameObject go = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(parent.transform, false);
        UICharacterVisuals figure = go.GetComponent<UICharacterVisuals>();
        Program.Figure(figure);
        return figure;
    }

    // A grid of pieces drawn at the screen's scale, as its canvas is (a point a pixel, where the scene's camera shows a
    // hundred pixels a unit): the grid of pieces and the grid of buttons over it (five columns of cells each, laid out by
    // their groups), and the line's two ends, a column of five caps on each side of the grid, one of them its end.
    static void PieceGrids(GameObject go, Transform grid, Transform buttonsParent, Transform startPointGrid, Transform endPointGrid)
    {
        go.transform.localScale = Vector3.one * 0.01f;
        foreach (Transform cells in new[] { grid, buttonsParent })
        {
            cells.gameObject.AddComponent<GridLayoutGroup>();
            ((RectTransform)cells).sizeDelta = new Vector2(500f, 500f);
        }
        foreach (Transform ends in new[] { startPointGrid, endPointGrid })
        {
            ends.gameObject.AddComponent<GridLayoutGroup>();
            ((RectTransform)ends).sizeDelta = new Vector2(100f, 500f);
            ends.localPosition = new Vector3(ends == startPointGrid ? -300f : 300f, 0f, 0f);
        }
    }

    // A skin that draws each piece at each of its four turns with a picture named for the sides its line runs to (e.g.
    // "wire_left_down"; lit: "_correct"), a piece that can't be moved (the blocker) with one picture; the blank cells
    // show none.
    static void PieceSkin(string skinName, string line, params RotateTile[] pieces)
    {
        string[] sides = { "left", "up", "right", "down" };
        foreach (RotateTile piece in pieces)
        {
            string[] names = Enumerable.Range(0, 4).Select(turns => piece.canBeMoved
                ? line + string.Concat(Enumerable.Range(0, 4).Where(side => piece.connections[(side + 4 - turns) % 4]).Select(side => "_" + sides[side]))
                : "blocker").ToArray();
            piece.skins = new[] { new RotateTile.TileSkin { skinName = skinName, spriteNames = names } };
            piece.image.collection.sprites = names.Distinct().SelectMany(name => new[] { name, name + "_correct" }).Select(name => new Sprite { name = name }).ToArray();
        }
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
