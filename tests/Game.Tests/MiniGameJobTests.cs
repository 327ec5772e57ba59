// The location mini-games as the program joins them: a new game in the town, a couple moved in, then the "Location"
// scene with the flow that the help screen sets and the panic that the debug scenario list queues; the player reads
// each line, takes the first choice and plays the mini-game through its own handlers until the game reaches its
// result and the scene goes back to the town.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MiniGameJobTests : GameTests
    {
        public MiniGameJobTests() : base(11)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        // A couple from the applicants, moved into the town's empty house, and the location scene with the flow.
        private static CharacterCouple CoupleAtLocation(LocationSceneFlow flow)
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            gameState.client = couple.character1;
            gameState.otherCharacter = couple.character2;
            if (flow == LocationSceneFlow.NPCLocationChat)
            {
                // A place built in the town, the client's hour there, and the event's other character is the place's own.
                ScheduleActivity activity = couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
                activity.location = gameState.AddBuildingToKittyville(8, 8, Vector2.one, BuildingType.PlaceOfInterest, "#location001", true).townKey;
                gameState.otherCharacter = gameState.GetPlaceOfInterestCharacter(activity.location);
            }
            Top.Instance.innerFlow = (int)flow;
            Top.Instance.ChangeScene("Location");
            for (int i = 0; i < 30 && SceneManager.GetActiveScene().name != "Location"; i++)
            {
                Program.Wait(1f);
            }
            Assert.Equal("Location", SceneManager.GetActiveScene().name);
            return couple;
        }

        // As the debug scenario list queues a partner panic by its story.
        private static void PartnerPanic(string storyName)
        {
            GameWorld.GameState.doPanicScenarioList.Add(true);
            GameWorld.GameState.potentialPanicScenario.Add(storyName);
            CoupleAtLocation(LocationSceneFlow.PartnerChat);
        }

        // As the simulation raises an NPC chat, with the panic that the chat's pool gives next.
        private static void NPCPanic(string storyName)
        {
            GameWorld.GameState.potentialNPCPanicScenario.Add(storyName);
            CoupleAtLocation(LocationSceneFlow.NPCLocationChat);
        }

        // The player, once a second: closes kitty's tutorial first; the mini-game's move if it asks for one; else closes
        // kitty's messages, reads on, takes the first choice; until the scene is the one expected.
        private void PlayUntil(string sceneName, Func<bool> gameMove)
        {
            PlayUntil(sceneName, 200f, gameMove);
        }

        private void PlayUntil(string sceneName, float seconds, Func<bool> gameMove)
        {
            float end = Time.time + seconds;
            while (Time.time < end && SceneManager.GetActiveScene().name != sceneName)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                if (!string.IsNullOrEmpty(Top.Instance.Kitty.CurrentTutorialKey))
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (gameMove())
                {
                }
                else if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                {
                    Program.Run("call TopKittyMessage.ContinueButtonPressed");
                }
                else if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("click nextButton");
                }
                else if (UnityEngine.Object.FindObjectOfType<UIChoiceBubble>() != null)
                {
                    Program.Run("click Choice 1");
                }
                Program.Wait(1f);
            }
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
        }

        // The bingo machine as the player works it: the middle button starts the drum (once kitty has been read), the
        // draw brings three balls down the chute, and a tap takes the ball of that topic once they have settled.
        private static bool TakeBingoBall(string topic)
        {
            BingoBallsMachine machine = UnityEngine.Object.FindObjectOfType<BingoBallsMachine>();
            if (machine != null && machine.middleButton.interactable && UnityEngine.Object.FindObjectOfType<TopKittyMessage>() == null)
            {
                Program.Run("click middleButton");
                return true;
            }
            int ball = machine == null ? -1 : Array.FindIndex(machine.GetComponentsInChildren<BingoBall>(), b => b.topic == topic && b.button.interactable);
            if (ball < 0)
            {
                return false;
            }
            Program.Run("click Bingo Ball Button " + ball);
            return true;
        }

        // The game was won once: it is tracked at the partner's difficulty.
        private static void AssertWonOnce()
        {
            Assert.Equal(1, GameWorld.GameState.player.miniGameTracking.GetNumberOfMiniGamesAtLevel(MiniGameHelper.GetDifficulty()));
        }

        [Fact]
        public void ALockedPhoneIsOpenedByTypingTheCodeThatTheCluesGive()
        {
            PartnerPanic("panic - open lock");
            // The phone: the player types a wrong code first (one of three tries), then the code the clues spelt out.
            int entries = 0;
            PlayUntil("Kittyville", () =>
            {
                Phone phone = UnityEngine.Object.FindObjectOfType<Phone>();
                if (phone == null || !phone.keypadEntry)
                {
                    return false;
                }
                foreach (int digit in phone.desiredSeries)
                {
                    Program.Run("click Phone Key " + (entries == 0 ? (digit + 1) % 10 : digit));
                }
                Program.Run("click Phone Accept");
                entries++;
                return true;
            });

            Assert.Equal(2, entries);
            Assert.Equal("panic - open lock", GameWorld.GameState.lastPanicScenario);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AnItchIsFoundByScratchingWhereThePartnerSaysItIs()
        {
            PartnerPanic("panic - scratch the itch");
            // The back: the player scratches the first tile, then moves by what the partner says ("1 across and 0 down").
            IntVector2 next = new IntVector2(0, 0);
            string heard = null;
            int scratches = 0;
            TreasureHunt board = null;
            bool? wonAgain = null;
            PlayUntil("Kittyville", () =>
            {
                UISpeechBubble said = Array.Find(UnityEngine.Object.FindObjectsOfType<UISpeechBubble>(), b => b.speechText.text.Contains("across"));
                if (said != null && said.speechText.text != heard)
                {
                    heard = said.speechText.text;
                    System.Text.RegularExpressions.MatchCollection numbers = System.Text.RegularExpressions.Regex.Matches(heard, "-?[0-9]+");
                    next = new IntVector2(next.x + int.Parse(numbers[0].Value), next.y + int.Parse(numbers[1].Value));
                }
                TreasureHunt game = UnityEngine.Object.FindObjectOfType<TreasureHunt>();
                if (game == null && board != null && wonAgain == null)
                {
                    // Once the itch is found, a second game on the same back (as the testing scene starts one on the board
                    // it keeps): the player scratches the first tile again, then where the hint points, and sees the tick.
                    IntVector2 hint = new IntVector2(0, 0);
                    wonAgain = false;
                    board.onRoundComplete = (found, offset) => { hint = offset; board.StartNewRound(); };
                    board.onGameComplete = found => wonAgain = found;
                    board.Populate(3);
                    board.StartNewRound();
                    Program.Run("click Treasure Tile(Clone) 0");
                    if (hint != new IntVector2(0, 0))
                    {
                        Program.Run("click Treasure Tile(Clone) " + (hint.y * TreasureHunt.gridWidth + hint.x));
                    }
                    TreasureTile tile = board.buttonsParent.GetChild(hint.y * TreasureHunt.gridWidth + hint.x).GetComponent<TreasureTile>();
                    Assert.True(tile.tick.activeSelf && !tile.cross.activeSelf, "the second game's treasure tile shows no tick when scratched");
                    Program.Wait(5f);
                    Assert.True(wonAgain, "the second game is not won by scratching where the hint points");
                    return true;
                }
                if (game == null || game.blockInput.activeSelf || wonAgain != null)
                {
                    return false;
                }
                board = game;
                heard = null;
                Program.Run("click Treasure Tile(Clone) " + (next.y * TreasureHunt.gridWidth + next.x));
                scratches++;
                return true;
            });

            Assert.InRange(scratches, 1, 3);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AStuckJarIsOpenedByTurningItsDialToTheNumbersOnTheLabel()
        {
            PartnerPanic("panic - jar opener");
            // The dial: the player reads the label's numbers, then for the lit number drags the lid round to it (ten
            // degrees a number, clockwise from the top) and lets go.
            int[] numbers = null;
            int turns = 0;
            PlayUntil("Kittyville", () =>
            {
                UISpeechBubble said = Array.Find(UnityEngine.Object.FindObjectsOfType<UISpeechBubble>(), b => b.speechText.text.Contains("label say"));
                if (said != null)
                {
                    numbers = Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(said.speechText.text.Split(':')[1].Trim(), "[ ,]+"), int.Parse);
                }
                JarOpener jar = UnityEngine.Object.FindObjectOfType<JarOpener>();
                int lit = jar == null ? -1 : Array.FindIndex(jar.lights.onLights, light => light.gameObject.activeSelf);
                if (jar == null || jar.inputCover.activeSelf || lit < 0)
                {
                    return false;
                }
                Camera camera = jar.canvas.worldCamera;
                Vector3 centre = camera == null ? jar.jarContainer.position : camera.WorldToScreenPoint(jar.jarContainer.position);
                float from = (Mathf.Atan2(jar.jar.up.x, jar.jar.up.y) * Mathf.Rad2Deg + 360f) % 360f;
                float turn = ((numbers[lit] * 10f - from) % 360f + 540f) % 360f - 180f;
                Func<float, Vector3> at = angle => centre + new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0f) * 100f;
                // Through the host: the lid pressed at its middle, the pointer taken up to the lid's top, then round the
                // middle in steps of at most thirty degrees.
                Func<float, string> drag = angle => string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1}", at(angle).x, at(angle).y);
                Program.Run("press jar");
                Program.Run(drag(from));
                int steps = Mathf.CeilToInt(Mathf.Abs(turn) / 30f);
                for (int i = 1; i <= steps; i++)
                {
                    Program.Run(drag(from + turn * i / steps));
                }
                Program.Run("release");
                turns++;
                return true;
            });

            Assert.NotNull(numbers);
            Assert.InRange(turns, numbers.Length, numbers.Length * 2);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void BugsInTheLivingRoomAreSprayedWhenTheyRunBetweenTheFurniture()
        {
            PartnerPanic("panic - hidden insects");
            // The room: the player reads kitty's tutorial, starts the game, then frame by frame holds the spray on
            // an insect that is running in the open (where it will be next frame) and lets go when none is.
            bool readTutorial = false;
            int sprayedFrames = 0;
            PlayUntil("Kittyville", () =>
            {
                HiddenInsectsGame game = UnityEngine.Object.FindObjectOfType<HiddenInsectsGame>();
                if (game == null || (game.startGameButton.gameObject.activeSelf && !readTutorial))
                {
                    readTutorial = game != null;
                    return false;
                }
                if (game.startGameButton.gameObject.activeSelf)
                {
                    Program.Run("click startGameButton");
                    return true;
                }
                if (!game.sprayCursor.activeSelf)
                {
                    return false;
                }
                Vector3[] before = Array.ConvertAll(game.bug, insect => insect.transform.position);
                bool spraying = false;
                for (int frame = 0; frame < 30 && game.gameObject.activeInHierarchy; frame++)
                {
                    int target = Array.FindIndex(game.bug, insect =>
                        insect.GetComponentInChildren<UnityEngine.UI.Slider>() != null
                        && insect.transform.position != before[Array.IndexOf(game.bug, insect)]
                        && !Array.Exists(game.obstacle, piece => Mathf.Abs(insect.transform.localPosition.x - piece.transform.localPosition.x) < 115f
                            && Mathf.Abs(insect.transform.localPosition.y - piece.transform.localPosition.y) < 65f));
                    Vector3[] now = Array.ConvertAll(game.bug, insect => insect.transform.position);
                    if (target >= 0)
                    {
                        // Through the host: the insect pressed, the pointer dragged to where it will be.
                        Vector3 at = Camera.main.WorldToScreenPoint(now[target] * 2f - before[target]);
                        if (!spraying)
                        {
                            Program.Run("press " + game.bug[target].name);
                        }
                        Program.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1}", at.x, at.y));
                        spraying = true;
                        sprayedFrames++;
                    }
                    else
                    {
                        if (spraying)
                        {
                            Program.Run("release");
                        }
                        spraying = false;
                        EngineHost.Step(1f / 30f);
                    }
                    before = now;
                }
                if (spraying)
                {
                    Program.Run("release");
                }
                return true;
            });

            Assert.True(sprayedFrames > 0);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void ASmoothieIsPouredToTheRecipeCard()
        {
            PartnerPanic("panic - smoothie");
            // The blender: the player reads the card ("3 parts banana"), then presses and holds each ingredient's button
            // for its share of the jar (the press itself runs a frame), the last until the jar is full, and lets go.
            bool poured = false;
            PlayUntil("Kittyville", () =>
            {
                SmoothieMaker game = UnityEngine.Object.FindObjectOfType<SmoothieMaker>();
                if (game == null || poured || string.IsNullOrEmpty(game.recipeText.text))
                {
                    return false;
                }
                string[] lines = game.recipeText.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                int[] parts = Array.ConvertAll(lines, line => int.Parse(line.Split(' ')[0]));
                int total = 0;
                Array.ForEach(parts, part => total += part);
                for (int i = 0; i < lines.Length; i++)
                {
                    string name = lines[i].Split(new[] { ' ' }, 3)[2];
                    int button = Array.FindIndex(game.ingredientText, text => text.text == name);
                    Assert.StartsWith("icon_", game.ingredientIcons[button].sprite?.name);   // its button shows its picture
                    Program.Run("press Ingredient " + (button + 1));
                    Assert.False(game.accuracyMeter.gameObject.activeInHierarchy);   // the score's meter waits for a full jar
                    Program.Wait(parts[i] / (float)total / game.fillSpeed - 1f / 30f + (i == lines.Length - 1 ? 0.5f : 0f));
                    Program.Run("release");
                }
                poured = true;
                return true;
            });

            Assert.True(poured);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void LostKeysAreFoundWhereThePartnerRemembersPuttingThem()
        {
            PartnerPanic("panic - locate the item");
            // The choice: the player picks the place that the partner named ("I'm sure I put them next to the sofa").
            string heard = null;
            string picked = null;
            PlayUntil("Kittyville", () =>
            {
                UISpeechBubble said = Array.Find(UnityEngine.Object.FindObjectsOfType<UISpeechBubble>(), b => b.speechText.text.Contains("put them"));
                heard = said != null ? said.speechText.text.ToLower() : heard;
                UIChoiceBubble choice = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
                int place = choice == null || heard == null ? -1
                    : Array.FindIndex(choice.buttons, b => b.gameObject.activeSelf && heard.Contains(b.displayText.text.ToLower()));
                if (place < 0)
                {
                    return false;
                }
                picked = choice.buttons[place].displayText.text;
                Program.Run("call UIChoiceBubble.Button" + (place + 1) + "Clicked");
                heard = null;
                return true;
            });

            Assert.NotNull(picked);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
        [Fact]
        public void AFirstFartIsLaughedOffOverThreeRoundsOfTheCupsGame()
        {
            PartnerPanic("panic - first fart");
            // The cups: the player starts the game, watches which cup the ball goes under, and picks that cup once
            // the shuffling stops; three rounds.
            int ballCup = -1;
            int picks = 0;
            bool laughedOff = false;
            PlayUntil("Kittyville", () =>
            {
                laughedOff |= Array.Exists(UnityEngine.Object.FindObjectsOfType<UISpeechBubble>(), b => b.speechText.text.Contains("forgotten already"));
                ShellGame game = UnityEngine.Object.FindObjectOfType<ShellGame>();
                if (game == null)
                {
                    return false;
                }
                if (game.ballImage.gameObject.activeInHierarchy && !game.cupsCanvasGroup.interactable)
                {
                    ballCup = Array.FindIndex(game.cupsRTArray, cup => Mathf.Abs(cup.anchoredPosition.x - game.ballImage.rectTransform.anchoredPosition.x) < 1f);
                }
                if (game.fullscreenButton.gameObject.activeInHierarchy)
                {
                    Program.Run("click fullscreenButton");
                    return true;
                }
                if (!game.cupsCanvasGroup.interactable || ballCup < 0)
                {
                    return false;
                }
                Program.Run("click Cup " + (ballCup + 1));
                ballCup = -1;
                picks++;
                return true;
            });

            Assert.Equal(3, picks);
            Assert.True(laughedOff);
            Assert.Equal("panic - first fart", GameWorld.GameState.lastPanicScenario);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void PartnersChatAboutOneOfTheClientsInterestsAndLoveEachOtherMore()
        {
            // As the debug scenario list queues a partner chat with no panic.
            GameWorld.GameState.doPanicScenarioList.Add(false);
            CharacterCouple couple = CoupleAtLocation(LocationSceneFlow.PartnerChat);
            int clientLove = couple.character1.Relationships.loveScore;
            int partnerLove = couple.character2.Relationships.loveScore;
            // The bingo machine: the player starts the drum, pays for a redraw once the reserve is full (the balls in the
            // chute go back for the reserve's), and takes the interests ball once the draw has brought it into the chute;
            // then picks an interest that the client has.
            string said = null;
            uint coins = 0;
            uint coinsAfterRedraw = 0;
            bool redrawn = false;
            PlayUntil("Kittyville", () =>
            {
                BingoBallsMachine machine = UnityEngine.Object.FindObjectOfType<BingoBallsMachine>();
                if (!redrawn && machine != null && machine.cheatButton.activeInHierarchy)
                {
                    GameWorld.GameState.AddCoins(15);
                    coins = GameWorld.GameState.player.coins;
                    Program.Run("click cheatButton");
                    coinsAfterRedraw = GameWorld.GameState.player.coins;
                    redrawn = true;
                    return true;
                }
                if (machine != null && (redrawn || machine.middleButton.interactable) && TakeBingoBall("interests"))
                {
                    return true;
                }
                UIChoiceBubble choice = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
                int own = choice == null ? -1 : Array.FindIndex(choice.buttons, b => b.gameObject.activeSelf && Array.IndexOf(couple.character1.Personality.hobbies, b.tag as string) >= 0);
                if (own < 0)
                {
                    return false;
                }
                said = (string)choice.buttons[own].tag;
                Program.Run("call UIChoiceBubble.Button" + (own + 1) + "Clicked");
                return true;
            });

            Assert.True(redrawn);
            Assert.Equal(coins - 15, coinsAfterRedraw);
            Assert.NotNull(said);
            Assert.Contains(said, couple.character1.Relationships.PartnerRelationship.topicsDiscussedInChat);
            Assert.True(couple.character1.Relationships.loveScore > clientLove);
            Assert.True(couple.character2.Relationships.loveScore > partnerLove);
            Assert.Equal(1, GameWorld.GameState.stats.GetIntStatValue(StatStrings.partnerChatEvents));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ALieAboutTheChoresIsSpunOnTheWheelOfMisfortuneAndItsOutcomeMovesLove()
        {
            // The draw whose three balls in the chute hold the chores.
            UnityEngine.Random.InitState(12);
            GameWorld.GameState.doPanicScenarioList.Add(false);
            CharacterCouple couple = CoupleAtLocation(LocationSceneFlow.PartnerChat);
            int partnerLove = couple.character2.Relationships.loveScore;
            // The chores ball (taken as in the chat about interests), the lie, then the wheel: the player drags it round
            // and lets go, and goes on from its result.
            // Once the chores are taken and the drum is put away, a second round as the story's bingo node sets one up:
            // the drum stays still, with no ball down the chute, until the player presses the middle button.
            bool spun = false;
            bool? won = null;
            BingoBallsMachine drum = null;
            int chuteBeforeStart = -1;
            int chuteAfterStart = 0;
            PlayUntil("Kittyville", () =>
            {
                drum = UnityEngine.Object.FindObjectOfType<BingoBallsMachine>() ?? drum;
                if (drum != null && chuteBeforeStart < 0 && !drum.gameObject.activeInHierarchy)
                {
                    BetterList<string> topics = new BetterList<string>();
                    topics.AddRange(new[] { "interests", "food", "horoscopes", "badHabit" });
                    drum.Populate(topics, null);
                    Program.Wait(5f);
                    Assert.True(drum.middleButton.interactable);
                    chuteBeforeStart = drum.selectedLoveEggsParent.GetComponentsInChildren<BingoBall>().Length;
                    Program.Run("click middleButton");
                    for (int i = 0; i < 20 && chuteAfterStart < 3; i++)
                    {
                        Program.Wait(1f);
                        chuteAfterStart = drum.selectedLoveEggsParent.GetComponentsInChildren<BingoBall>().Length;
                    }
                    drum.Hide();
                    return true;
                }
                if (TakeBingoBall("chores"))
                {
                    return true;
                }
                UIChoiceBubble choice = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
                int lie = choice == null ? -1 : Array.FindIndex(choice.buttons, b => b.gameObject.activeSelf && "lie".Equals(b.tag));
                if (lie >= 0)
                {
                    Program.Run("call UIChoiceBubble.Button" + (lie + 1) + "Clicked");
                    return true;
                }
                WheelOfFortune wheel = UnityEngine.Object.FindObjectOfType<WheelOfFortune>();
                if (wheel == null)
                {
                    return false;
                }
                if (wheel.continueButton.gameObject.activeSelf)
                {
                    won = wheel.wheelCenterLampImage.color == wheel.goodColor || wheel.wheelCenterLampImage.color == wheel.fabulousColor;
                    Program.Run("click continueButton");
                    return true;
                }
                if (spun || !wheel.wheel.enabled)
                {
                    return false;
                }
                Assert.All(wheel.segmentArray, s => Assert.Equal(s.segmentData.coins > 0, s.GetComponentInChildren<WheelOfFortuneSegmentContent>().coinsText.gameObject.activeInHierarchy));
                // Pressed at its middle (960 540), pulled out a unit up and swung round a quarter turn to the right.
                Program.Run("press wheel");
                Program.Run("drag 960 700");
                Program.Run("drag 1073 653");
                Program.Run("drag 1120 540");
                Program.Run("release");
                spun = wheel.SpinVelocity != 0f;
                return true;
            });

            Assert.True(spun);
            Assert.NotNull(won);
            Assert.Equal(won.Value, couple.character2.Relationships.loveScore > partnerLove);
            Assert.Contains("chores", couple.character1.Relationships.PartnerRelationship.topicsDiscussedInChat);
            Assert.Equal(0, chuteBeforeStart);
            Assert.Equal(3, chuteAfterStart);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheFirstPartnerPanicIsAPipeProblemThatThePlayerFixesByPickingTheMissingSection()
        {
            GameState gameState = GameWorld.GameState;
            // As the debug scenario list queues a partner panic, with no story named: the game picks the first.
            gameState.doPanicScenarioList.Add(true);
            CharacterCouple couple = CoupleAtLocation(LocationSceneFlow.PartnerChat);
            int clientLove = couple.character1.Relationships.loveScore;
            int partnerLove = couple.character2.Relationships.loveScore;
            // The pipe game: while kitty points at the answers (the first panic ever), the player tries them in turn.
            int picks = 0;
            PlayUntil("Kittyville", 120f, () =>
            {
                PipeProblems pipes = UnityEngine.Object.FindObjectOfType<PipeProblems>();
                if (pipes == null || pipes.GetComponentInChildren<UIPointer>() == null)
                {
                    return false;
                }
                Program.Run("click Pipe Button " + (picks++ % 3 + 1));
                return true;
            });

            Assert.InRange(picks, 1, 3);
            Assert.Equal("panic - pipe problems", gameState.lastPanicScenario);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.partnerPanicEvents));
            // The win raised both partners' love, which counts as a successful panic.
            Assert.True(couple.character1.Relationships.loveScore > clientLove);
            Assert.True(couple.character2.Relationships.loveScore > partnerLove);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.successfulPartnerPanics, StatStrings.weeklyMissionsGroupName));
            // The game was won: it is tracked at the partner's difficulty.
            Assert.Equal(1, gameState.player.miniGameTracking.GetNumberOfMiniGamesAtLevel(MiniGameHelper.GetDifficulty()));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void APipeProblemPlayedAgainShowsOnlyTheNewGamesBoardAndSections()
        {
            // The pipe game kept for a later game, as PipeProblemsController finds it among its children.
            PipeProblems pipes = SceneToolbox.LoadDynamicSceneObject("Pipe Problems Game", new GameObject("Pipes Parent")).GetComponent<PipeProblems>();
            pipes.Populate(2, 1);
            pipes.StartNewRound();
            Program.Wait(1f);
            pipes.Populate(3, 1);
            pipes.StartNewRound();
            Program.Wait(1f);

            Assert.Equal(PipeProblems.gridWidth * PipeProblems.gridHeight, pipes.grid.GetComponentsInChildren<RotateTile>(true).Length);
            Assert.Equal(PipeProblems.gridHeight, pipes.startPointGrid.GetComponentsInChildren<RotateTile>(true).Length);
            Assert.All(pipes.buttonPipeParents, parent => Assert.Equal(3, parent.GetComponentsInChildren<RotateTile>(true).Length));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void FeedbackCardsAreSortedByFollowingEachGoodCardThroughTheShuffle()
        {
            NPCPanic("npc panic - customer feedback");
            // The envelopes: the player watches the good card before they close and picks it once the shuffle stops.
            CustomerFeedbackEnvelope watched = null;
            int picks = 0;
            PlayUntil("Kittyville", () =>
            {
                CustomerFeedbackGame game = UnityEngine.Object.FindObjectOfType<CustomerFeedbackGame>();
                CustomerFeedbackEnvelope[] envelopes = game == null ? new CustomerFeedbackEnvelope[0] : game.envelopesRT.GetComponentsInChildren<CustomerFeedbackEnvelope>();
                watched = Array.Find(envelopes, envelope => !envelope.IsClosed && envelope.contentBackgroundImage.color == Color.green) ?? watched;
                if (watched == null || !watched.Button.interactable)
                {
                    return false;
                }
                Program.Run("click Envelope(Clone) " + Array.FindIndex(envelopes, envelope => envelope == watched));
                watched = null;
                picks++;
                return true;
            });

            Assert.Equal(3, picks);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnArgumentOverCardsIsSettledByBeatingTheDealer()
        {
            PartnerPanic("panic - argument");
            // The cards: the player hits below 17 and stands from there, hand after hand, until the story moves on.
            int moves = 0;
            PlayUntil("Kittyville", () =>
            {
                BlackjackGame game = UnityEngine.Object.FindObjectOfType<BlackjackGame>();
                if (game == null || !game.buttonsCanvasGroup.interactable)
                {
                    return false;
                }
                Program.Run(game.PlayerTotal < 17 ? "click Hit" : "click Stand");
                moves++;
                return true;
            });

            Assert.True(moves > 0);
            Assert.Equal("panic - argument", GameWorld.GameState.lastPanicScenario);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ADateIsPickedOutOfTheLineUpByTheTypeTheyAreSaidToBe()
        {
            NPCPanic("npc panic - id the type");
            // The line-up: the player picks the figure of the type that the place's character named.
            int picks = 0;
            PlayUntil("Kittyville", () =>
            {
                IDTheTypeGame game = UnityEngine.Object.FindObjectOfType<IDTheTypeGame>();
                if (game == null || !game.lineUpCanvasGroup.interactable)
                {
                    return false;
                }
                int pick = Array.FindIndex(game.lineUpVisuals, figure => figure.gameObject.activeSelf && figure.character.outerTypeNumber == game.correctCharacter.outerTypeNumber);
                Program.Run("click Line-up " + (pick + 1));
                picks++;
                return true;
            });

            Assert.Equal(1, picks);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }

        [Fact]
        public void APhotofitOfTheRunawayIsPutTogetherFromWhatThePlayerSaw()
        {
            NPCPanic("npc panic - photofit");
            // The face: for each category the player steps through the options until that part looks as the runaway
            // did, then confirms.
            bool confirmed = false;
            PlayUntil("Kittyville", () =>
            {
                PhotofitGame game = UnityEngine.Object.FindObjectOfType<PhotofitGame>();
                if (game == null || confirmed || !game.confirmButton.gameObject.activeInHierarchy)
                {
                    return false;
                }
                Character runaway = game.uiCharacterVisuals.character;
                // The runaway ran across the screen drawn in their look's own art, the body as on the photofit.
                CharacterVisuals rig = UnityEngine.Object.FindObjectOfType<SceneConversationHandler>().GetConversationCharacter(runaway.GetCharacterID()).GetComponent<CharacterVisuals>();
                Assert.Equal(game.uiCharacterVisuals.skinImages[0].sprite.name, rig.skinSprites[0].sprite.name);
                for (int i = 0; i < game.uiCategoryArray.Length; i++)
                {
                    UIPhotofitGameCategory category = game.uiCategoryArray[i];
                    string part = category.categoryText.text;
                    Func<CharacterAppearance, int> look = a => part == "hairstyle" ? a.hairstyle : part == "hair colour" ? a.colour_hair
                        : part == "hair accessory" ? a.accessories_hair : part == "eye colour" ? a.colour_eyes : part == "make-up" ? a.make_up
                        : part == "facial hair" ? a.facial_hair : part == "inner clothes" ? a.clothing_inner : a.clothing_outer;
                    for (int step = 0; category.gameObject.activeSelf && step < 4 && look(runaway.Appearances.GetAppearance("photofit")) != look(runaway.Appearances.GetAppearance("main")); step++)
                    {
                        Program.Run("click Photofit Right " + (i + 1));
                    }
                }
                Program.Run("click Photofit Confirm");
                confirmed = true;
                return true;
            });

            Assert.True(confirmed);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AMoralDilemmaAtAPlaceIsHelpedWithAndPaysTheClientBack()
        {
            NPCPanic("npc dilemma - template");
            int coins = (int)GameWorld.GameState.player.coins;
            int love = GameWorld.GameState.client.Relationships.loveScore;
            // The player takes the first choice, to help.
            PlayUntil("Kittyville", () => false);

            Assert.True(GameWorld.GameState.player.coins == coins + 10 || GameWorld.GameState.client.Relationships.loveScore < love);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void LooseWiresAreMendedByDraggingEachPieceOfTheRouteIntoPlace()
        {
            PartnerPanic("panic - wire worries");
            // The board: along the route the wire has to run, the player finds the first cell whose piece doesn't join
            // its neighbours, drags that cell's button onto a cell holding the piece that does, and lets go; then says
            // whether the puzzle was a good one.
            int moves = 0;
            PlayUntil("Kittyville", () =>
            {
                RotateNFix game = UnityEngine.Object.FindObjectOfType<RotateNFix>();
                if (game != null && game.ratingBox.activeInHierarchy)
                {
                    Program.Run("click Rating No");
                    return true;
                }
                if (game == null || game.blockInput.activeSelf)
                {
                    return false;
                }
                BetterList<IntVector2> route = (BetterList<IntVector2>)typeof(RotateNFix).GetField("redPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
                RotateTile[] wires = game.grid.GetComponentsInChildren<RotateTile>();
                Func<IntVector2, IntVector2, int> side = (cell, next) => next.x < cell.x ? 0 : next.y < cell.y ? 1 : next.x > cell.x ? 2 : 3;
                Func<RotateTile, int, bool> joins = (wire, i) => wire.connections.Length == 4 && Enumerable.Range(0, 4).All(s =>
                    wire.connections[s] == (s == side(route[i], route[i - 1]) || s == side(route[i], route[i + 1])));
                int broken = Enumerable.Range(1, route.size - 2).First(i => !joins(Array.Find(wires, wire => wire.position == route[i]), i));
                RotateTile piece = Array.Find(wires, wire => wire.canBeMoved && joins(wire, broken)
                    && !(route.Contains(wire.position) && route.IndexOf(wire.position) > 0 && route.IndexOf(wire.position) < route.size - 1 && joins(wire, route.IndexOf(wire.position))));
                Vector3 to = Camera.main.WorldToScreenPoint(game.buttonsParent.GetChild(piece.position.y * RotateNFix.gridWidth + piece.position.x).position);
                Program.Run("press Wire Button(Clone) " + (route[broken].y * RotateNFix.gridWidth + route[broken].x));
                Program.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1}", to.x, to.y));
                Program.Run("release");
                moves++;
                return true;
            });

            Assert.True(moves > 0);
            AssertWonOnce();
            Assert.Empty(exceptions);
        }
    }
}
