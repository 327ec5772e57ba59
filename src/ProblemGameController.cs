/*
 * Runs the office problem interview, a minigame in which the player picks questions along a story
 * graph to reach the end node naming the client's problem, with a limited number of wrong answers.
 * Populate loads the story, registers the node handlers and restores the saved mistake count. Play
 * then walks backward from the matching end node to build the list of choice outputs the player
 * must pick, and starts the story. Choice, round-result and prototype nodes call back here to
 * compare each pick with the front of that list, add strikes and route the story. Five-option
 * dataset questions are saved in client state, and when the story ends the mistake count is stored
 * and the outcome passed to officeProblemsController.
 */
using UnityEngine;
using FullSerializer;
using System.Collections.Generic;

public class ProblemGameController : MonoBehaviour
{
    public OfficeProblemsController officeProblemsController;
    public SceneConversationHandler conversationHandler;
    public UIStrikesCounter strikeCounter;
    public UIPointer pointer;

    /// <summary>
    /// Character the opinion is about, looked up in Play from targetCharacterID; it supplies the
    /// dataset options and decides whether "Reveal Problem Target" updates the information overlay.
    /// </summary>
    private Character targetCharacter;
    /// <summary>
    /// Opinion being searched for plus its expected route; the front of pathToProblem is what the
    /// current choice node must be answered with.
    /// </summary>
    private ProblemTracking opinionToFind;
    /// <summary>
    /// Loaded from client state in Populate and written back in OnStoryEnded, so strikes carry over
    /// when the game is left and resumed.
    /// </summary>
    private int mistakesMade;
    /// <summary>
    /// The option keys shown for a dataset question. Once set it is reused for every later dataset
    /// question until Populate clears it, and its indices line up with guessedAlready in the
    /// client's tracking data.
    /// </summary>
    private string[] currentDataset;

    private StoryContext storyContext;
    /// <summary>
    /// Node most recently handled; later callbacks (strike counter, kitty help, round results) call
    /// GoToNamedOutput on this node.
    /// </summary>
    private fsData currentNodeData;
    private DialogueAccessor problemResponseDialogue = new DialogueAccessor();
    /// <summary>
    /// Candidate dialogue keys for the encouraging reply; DoRandomCharacterYesResponse keeps
    /// drawing among them until the dialogue has the line.
    /// </summary>
    private string[] yesResponses = new string[]
    {
        "#problemResponse47","#problemResponse48","#problemResponse49","#problemResponse50","#problemResponse51",
        "#problemResponse52","#problemResponse53","#problemResponse54","#problemResponse55","#problemResponse56"
    };
    /// <summary>
    /// Only meaningful while previousQuestionUsedDataset is true; that flag is set when a dataset
    /// choice is answered and cleared at the end of every round result.
    /// </summary>
    private AnswerResult previousDatasetResult;
    private bool previousQuestionUsedDataset;
    /// <summary>
    /// With 3, a tutorial player gets kitty help once mistakesMade reaches 2, and the third mistake
    /// ends the game.
    /// </summary>
    private int mistakesAllowed = 3;
    private bool isTutorial;
    private bool isKittyHelping;
    private KittyMessageUI kittyMessageUI;
    private CharacterProblem currentProblem;

    /// <summary>
    /// Id of the last choice node shown. A different id on the next choice means the player
    /// advanced, so the used path entry is dropped; the same id means the question is being asked
    /// again.
    /// </summary>
    private string previousChoiceNodeId = string.Empty;

    /// <summary>
    /// Result of a dataset question: Yes when the picked option equals the opinion's
    /// associatedString, FalseInformation when the pick is not true of the target, or is not a
    /// location in the game world, and No otherwise.
    /// </summary>
    public enum AnswerResult
    {
        Yes,
        No,
        FalseInformation
    }

    /// <summary>
    /// pathToProblem holds the output names to pick at each choice node in story order, followed by
    /// the end node's id. For example, two choices leading to the end give ["optA", "optB", endId].
    /// </summary>
    public class ProblemTracking
    {
        public CharacterOpinion opinion;
        public BetterList<string> pathToProblem = new BetterList<string>();
    }

    /// <summary>
    /// Resets per-session state and wires the story; it must run before Play, because Play starts
    /// the storyContext created here and depends on the handlers registered here.
    /// </summary>
    public void Populate()
    {
        targetCharacter = null;
        opinionToFind = null;
        currentDataset = null;
        previousChoiceNodeId = string.Empty;
        currentNodeData = null;
        previousQuestionUsedDataset = false;
        // Dialogue table that DoRandomCharacterYesResponse checks and plays lines from.
        problemResponseDialogue.Setup("problem_interview_responses");
         
        // Resumes the strike count saved by OnStoryEnded rather than starting at zero.
        mistakesMade = GameWorld.GameState.client.State.mistakesMadeInProblemGame;
        // Each strike added by ResolveIncorrectChoice comes back through OnStrikeAddedToCounter,
        // which triggers game over at the limit; Hide removes this subscription.
        strikeCounter.onStrikeAdded += OnStrikeAddedToCounter;

        storyContext = new StoryContext();
        // The same story graph is searched by StartFindingProblemPath and FindEndNodeWithProblem,
        // so end node "problem" values and choice output names must match the strings used there.
        storyContext.LoadStory("office problems game convo", Top.Instance.StoryManager);
        storyContext.StoryEnded = OnStoryEnded;

        Character client = GameWorld.GameState.client;
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        
        // set the affair variable, if the client has an affair
        if (client.Relationships.affairID != 0)
        {
            Character affairPartner = GameWorld.GameState.GetCharacterByID(client.Relationships.affairID);
            StoryVariableHelper.SetCharacterVariableValue(storyContext, "affairPartner", affairPartner);
        }
        // set up kitty screen
        if (kittyMessageUI == null)
        {
            kittyMessageUI = KittyMessageUI.MakeDefault();
            kittyMessageUI.position = KittyMessageScreenPosition.MiddleCenter;               
        }

        conversationHandler.Setup(Top.Instance.StoryManager);
        // These handlers are set on this context only, while the "prototype" handler below is set
        // on the shared StoryManager.
        storyContext.SetProcessNodeHandler("problemGameRoundResult", RoundResultHandler);
        storyContext.SetProcessNodeHandler("problemGameEnd", FoundProblemHandler);
        storyContext.SetProcessNodeHandler("choice", ChoiceHandler);
        storyContext.SetProcessNodeHandler("choiceGameSetup", ChoiceGameSetupHandler);
        Top.Instance.StoryManager.SetNodeHandler("prototype", PrototypeNodeHandler);

        // These let the conversation handler pass dataset questions to SetupDatasetChoice and
        // their answers to OnDatasetChoiceAnswered.
        conversationHandler.onChoiceSetup = SetupDatasetChoice;
        conversationHandler.onSetupChoiceAnswered = OnDatasetChoiceAnswered;

        // set inner stereotype variable
        storyContext.SetVariable("innerStereotype", GameText.GetString("#stereo0" + client.innerTypeNumber).ToLower());
        storyContext.SetVariable("isInnerTypeRevealed", client.Personality.hasRevealedInnerTypeToPlayer);

        // set if tutorial
        isKittyHelping = false;
        isTutorial = false;
        // Tutorial mode applies only before any problem has been solved and while
        // "#tutProblemGame2" is unseen; FoundProblemHandler marks that message seen.
        if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.problemsSolved) == 0 && // first time doing problem game
            !GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemGame2")) // but have not shown tutorial yet
        {
            isTutorial = true;
        }
    }

    public void Hide()
    {
        strikeCounter.onStrikeAdded -= OnStrikeAddedToCounter;
        SceneToolbox.SetActive(strikeCounter.gameObject, false);

        SceneToolbox.SetActive(gameObject, false);
    }

    /// <summary>
    /// Activates the UI and starts the story for one problem. With a null problem it only logs an
    /// error, leaving the object active without starting the story.
    /// </summary>
    public void Play(CharacterProblem problem)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(strikeCounter.gameObject, true);

        Character client = GameWorld.GameState.client;
        currentProblem = problem;
        if (problem != null)
        {
            opinionToFind = new ProblemTracking();
            opinionToFind.opinion = problem.problemOpinion;
            // Saved dataset tracking belongs to one opinion, so switching to a new opinion clears
            // it; UseSavedDatasetIfExists relies on this.
            if (opinionToFind.opinion != client.State.lastOpinionDiscussedInProblemGame)
            {
                client.State.lastOpinionDiscussedInProblemGame = opinionToFind.opinion;
                client.State.problemGameDataTracking.Clear();
            }
            targetCharacter = GameWorld.GameState.GetCharacterByID(opinionToFind.opinion.targetCharacterID);
            // The path must be built before storyContext.Start, since the first choice node reads
            // pathToProblem[0].
            StartFindingProblemPath(opinionToFind);

            storyContext.SetVariable("wasPreviouslyAProblem", problem.wasPreviouslyAProblem);
            storyContext.Start();            
        }
        else
        {
            Debug.LogError("No opinion passed to the problem game");
        }
    }

    #region FIND PROBLEM PATH
    /// <summary>
    /// Maps the opinion type (and, for Personality, its associatedString) to the "problem" value of
    /// one problemGameEnd node, then records that node's id and walks backward from it. Types not
    /// listed, and personality strings outside the ten listed, leave the node Null and the path
    /// empty.
    /// </summary>
    private void StartFindingProblemPath(ProblemTracking problemTracking)
    {
        fsData endNodeWithOpinionProblem = fsData.Null;
        OpinionType opinionType = problemTracking.opinion.opinionType;
        switch (opinionType)
        {
            case OpinionType.EyeColour:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("eyecolour");
                break;
            case OpinionType.HairColour:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("haircolour");
                break;
            case OpinionType.Hairstyle:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("hairstyle");
                break;
            case OpinionType.Facial:
                Character targetCharacter = GameWorld.GameState.GetCharacterByID(problemTracking.opinion.targetCharacterID);
                // genderNumber 0 selects the facial hair end node; any other value selects the
                // makeup one.
                if (targetCharacter.genderNumber == 0)
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("facial_hair");
                }
                else
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("facial_makeup");
                }
                break;
            case OpinionType.Clothes:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("outfit");
                break;
            case OpinionType.Interest:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("interest");
                break;
            case OpinionType.GuiltyPleasure:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("guilty_pleasure");
                break;
            case OpinionType.GoodHabit:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("good_habit");
                break;
            case OpinionType.BadHabit:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("bad_habit");
                break;
            case OpinionType.Personality:

                // Each pair of opposite traits shares one end node; for example "introvert" and
                // "extrovert" both map to "personality_social".
                if (ToolBox.StringCompare(problemTracking.opinion.associatedString, "active") ||
                    ToolBox.StringCompare(problemTracking.opinion.associatedString, "relaxed"))
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("personality_activity");
                }
                else if (ToolBox.StringCompare(problemTracking.opinion.associatedString, "introvert") ||
                    ToolBox.StringCompare(problemTracking.opinion.associatedString, "extrovert"))
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("personality_social");
                }
                else if (ToolBox.StringCompare(problemTracking.opinion.associatedString, "controlling") ||
                    ToolBox.StringCompare(problemTracking.opinion.associatedString, "carefree"))
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("personality_organisation");
                }
                else if (ToolBox.StringCompare(problemTracking.opinion.associatedString, "romantic") ||
                    ToolBox.StringCompare(problemTracking.opinion.associatedString, "spicy"))
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("personality_spiciness");
                }
                else if (ToolBox.StringCompare(problemTracking.opinion.associatedString, "traditional") ||
                    ToolBox.StringCompare(problemTracking.opinion.associatedString, "modern"))
                {
                    endNodeWithOpinionProblem = FindEndNodeWithProblem("personality_tradition");
                }
                break;
            case OpinionType.Occupation:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("occupation");
                break;
            case OpinionType.Horoscope:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("horoscope");
                break;
            case OpinionType.Chores:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("chores");
                break;
            case OpinionType.Intimacy:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("intimacy");
                break;
            case OpinionType.SharedMeals:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("food");
                break;
            case OpinionType.Location:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("location");
                break;
            case OpinionType.House:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("house");
                break;
            case OpinionType.Work:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("work");
                break;
            case OpinionType.SoloActivity:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("solo_activity");
                break;
            case OpinionType.InterestsWithFriends:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("friends_interests");
                break;
            case OpinionType.InnerTypeNotRevealed:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("repressed");
                break;
            case OpinionType.Affair:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("affair");
                break;
            case OpinionType.Sleep:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("sleep");
                break;
            case OpinionType.MissedMeals:
                endNodeWithOpinionProblem = FindEndNodeWithProblem("missed_meals");
                break;
        }

        // The end node id becomes the last entry of the path, and the backward walk inserts choice
        // outputs in front of it.
        if (endNodeWithOpinionProblem != fsData.Null)
        {
            problemTracking.pathToProblem.Add(endNodeWithOpinionProblem.GetDictionaryString("id"));
            ContinueFindingProblemPath(endNodeWithOpinionProblem, problemTracking);
        }
    }

    /// <summary>
    /// Recursively finds the node whose output targets previousNodeData, moving one step toward the
    /// start each call. Only the single node FindNode returns is followed, so exactly one route is
    /// traced, and the walk stops when no node of the listed types points at the current one.
    /// </summary>
    private void ContinueFindingProblemPath(fsData previousNodeData, ProblemTracking problemTracking)
    {
        string previousNodeId = previousNodeData.GetDictionaryString("id");
        string outputName = string.Empty;
        fsData nextNode = storyContext.FindNode(delegate(fsData nodeData)
            {
                // Only these node types are followed when walking back; a predecessor of any other
                // type ends the walk at that point.
                if (ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "choice") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "choiceGameSetup") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "start") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "end") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "problemGameRoundResult") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "setVariable") ||
                ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "prototype"))
                {
                    // The matching output's name is captured in outputName so that the caller
                    // knows which choice leads toward the problem.
                    for (int i = 0; i < nodeData.AsDictionary["outputs"].AsList.Count; i++)
                    {
                        fsData outputData = nodeData.AsDictionary["outputs"].AsList[i];
                        if (outputData.AsDictionary.ContainsKey("targetNode") &&
                            ToolBox.StringCompare(outputData.GetDictionaryString("targetNode"), previousNodeId))
                        {
                            outputName = outputData.GetDictionaryString("name");
                            return true;
                        }
                    }        
                }
                return false;
            });

        if (nextNode != fsData.Null)
        {
            // Only choice nodes add entries, since those are where the player picks; other node
            // types are walked through without adding anything.
            if (ToolBox.StringCompare(nextNode.GetDictionaryString("name"), "choice") ||
                ToolBox.StringCompare(nextNode.GetDictionaryString("name"), "choiceGameSetup"))
            {
                // Inserting at the front keeps the path in story order. For example, walking back
                // from endId through choice B (output "optB") and then choice A (output "optA")
                // gives ["optA", "optB", endId].
                problemTracking.pathToProblem.Insert(0, outputName);
            }
            ContinueFindingProblemPath(nextNode, problemTracking);
        }
    }

    /// <summary>
    /// Returns the problemGameEnd node whose data.problem equals the given key, or fsData.Null with
    /// an error logged.
    /// </summary>
    private fsData FindEndNodeWithProblem(string problem)
    {
        fsData data = storyContext.FindNode(delegate(fsData nodeData)
        {
            if (ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "problemGameEnd"))
            {
                string endNodeProblem = nodeData.AsDictionary["data"].GetDictionaryString("problem");
                if (ToolBox.StringCompare(problem, endNodeProblem))
                {
                    return true;
                }
            }
            return false;
        });
        if (data == fsData.Null) { Debug.LogError("Could not find end node in problem game for problem " + problem); }
        return data;
    }
    #endregion

    #region CHOICE HANDLER
    /// <summary>
    /// Show all the buttons/widgets to give the player choices of answers to select
    /// </summary>
    private void ChoiceHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // check if player is repeating/changing question
        string currentNodeID = nodeData.GetDictionaryString("id");
        // Skipped for the first choice of a session because Populate empties previousChoiceNodeId.
        // After that, reaching a new choice node means the previous front entry was answered
        // correctly, so it is removed.
        if (!string.IsNullOrEmpty(previousChoiceNodeId) && !ToolBox.StringCompare(currentNodeID, previousChoiceNodeId))
        {
            opinionToFind.pathToProblem.RemoveAt(0);
        }
        previousChoiceNodeId = currentNodeID;

        // if kitty is helping (tutorial), do not show choices, but tell player why kitty is here
        if (isTutorial && mistakesMade == mistakesAllowed - 1)
        {
            // On the last allowed attempt in the tutorial, the choices wait until the tutorial
            // message closes; its callback turns on kitty help before showing them.
            Top.Instance.ShowTutorialMessage("#tutProblemGame2", delegate()
            {
                isKittyHelping = true;
                ShowNextChoices(context, nodeData, inputData);
            });
        }
        else
        {
            ShowNextChoices(context, nodeData, inputData);
        }
    }

    private void ShowNextChoices(StoryContext context, fsData nodeData, fsData inputData)
    {
         // The conversation handler draws the buttons first, so the scan below finds them already
         // active and tagged.
         conversationHandler.ChoiceHandler(context, nodeData, inputData);

        // if kitty is helping (tutorial), point at correct answer
        if (isKittyHelping)
        {
            // wait for player to answer
            conversationHandler.choiceBubble.QuestionAnswered = OnChoiceAnsweredWithKittyHelp;
            currentNodeData = nodeData; // save node for if answer is wrong again

            // point at correct answer (first choice in outputs)
            UIChoiceButton correctButton = null;
            // Buttons are scanned in order and the scan stops at the first inactive one, so only
            // shown choices are considered; the pointer goes to the button tagged with the current
            // path entry.
            for (int i = 0; i < conversationHandler.choiceBubble.buttons.Length; i++)
            {
                UIChoiceButton button = conversationHandler.choiceBubble.buttons[i];
                if (button.gameObject.activeSelf)
                {
                    if (ToolBox.StringCompare((string)button.tag, opinionToFind.pathToProblem[0]))
                    {
                        correctButton = button;
                        break;       
                    }
                }
                else
                {
                    break;
                }
            }
            PointAtCorrectAnswer(correctButton);
        }
    }

    /// <summary>
    /// Dataset-question counterpart of ChoiceHandler, with the same tutorial gate. It does not
    /// change previousChoiceNodeId or the path.
    /// </summary>
    private void ChoiceGameSetupHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // if kitty is helping (tutorial), do not show choices, but tell player why kitty is here
        if (isTutorial && mistakesMade == mistakesAllowed - 1)
        {
            Top.Instance.ShowTutorialMessage("#tutProblemGame2", delegate()
            {
                isKittyHelping = true;
                ShowNextGameSetupChoices(context, nodeData, inputData);
            });
        }
        else
        {
            ShowNextGameSetupChoices(context, nodeData, inputData);
        }
    }

    private void ShowNextGameSetupChoices(StoryContext context, fsData nodeData, fsData inputData)
    {
        conversationHandler.ChoiceGameSetupHandler(context, nodeData, inputData);

        // if kitty is helping (tutorial), allow player to answer again if correct answer is wrong
        if (isKittyHelping)
        {
            // wait for player to answer
            conversationHandler.choiceBubble.QuestionAnswered = OnChoiceAnsweredWithKittyHelp;
            // Needed so that OnChoiceAnsweredWithKittyHelp can read this node's dataset name and
            // jump back to it after a wrong pick.
            currentNodeData = nodeData;
        }
    }

    /// <summary>
    /// Does nothing for a null button. Otherwise it waits half a game second before reading the
    /// layout, and then places the pointer at the button's centre converted from local to world
    /// coordinates.
    /// </summary>
    private void PointAtCorrectAnswer(UIChoiceButton correctButton)
    {
        if (correctButton != null)
        {
            RectTransform buttonRT = correctButton.GetComponent<RectTransform>();          
            CoroutineUtils.AfterGameSecondsCoroutine(0.5f, delegate()
            {
                // get UI coordinate position of button's center
                Vector3 localCenter = buttonRT.rect.center;
                Vector3 uiCoordinate = buttonRT.localToWorldMatrix.MultiplyPoint(localCenter);

                // show pointer on correct answer
                pointer.Show(uiCoordinate);
            });
        }
    }
    #endregion

    #region ROUND RESULT
    /// <summary>
    /// Decides whether the last pick was right. A dataset answer of Yes counts as right directly;
    /// otherwise the chosen button's tag must equal the front of pathToProblem, and any other pick
    /// is a mistake.
    /// </summary>
    private void RoundResultHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentNodeData = nodeData;

        // hide pointer if it was showing
        if (isKittyHelping)
        {
            pointer.Hide();
        }

        string choice = (string)(conversationHandler.choiceBubble.chosenButton.tag);
        // Dataset questions set their button tag to "default" once answered, so their correctness
        // comes from previousDatasetResult instead of the tag.
        if (previousQuestionUsedDataset && previousDatasetResult == AnswerResult.Yes)
        {
            // right answer
            storyContext.GoToNamedOutput(currentNodeData, "correct");
        }
        else
        {
            // With more than two entries left, at least one more choice comes before the end id,
            // so the client only gives a yes line. For example, ["optA", "optB", endId] at choice
            // A plays the line, and after RemoveAt(0) the path ["optB", endId] at choice B goes to
            // "correct".
            if (ToolBox.StringCompare(choice, opinionToFind.pathToProblem[0]))
            {
                // right answer!
                if (opinionToFind.pathToProblem.Count > 2)
                {
                    DoRandomCharacterYesResponse();
                }
                else
                {
                    // target info is only one away from problem
                    storyContext.GoToNamedOutput(currentNodeData, "correct");
                }
            }
            else
            {
                ResolveIncorrectChoice(choice);
            }
        }
        // Cleared so that the next non-dataset round is judged by its tag alone.
        previousQuestionUsedDataset = false;
    }

    /// <summary>
    /// Reaching a problemGameEnd node completes the tutorial run, so the tutorial message is not
    /// offered again.
    /// </summary>
    private void FoundProblemHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        if (isTutorial)
        {
            GameWorld.GameState.player.tutorial.SetMessageSeen("#tutProblemGame2");
        }
        context.GoToDefaultOutput(nodeData);
    }
    #endregion

    #region PROTOTYPE FUNCTIONS
    /// <summary>
    /// Dispatches the prototype nodes by their "node name". Flow nodes move on through named or
    /// default outputs, while the "Show ..." nodes write a bool output variable "out" and return
    /// with PopCallStack instead of following an output.
    /// </summary>
    private void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentNodeData = nodeData;
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
        if (ToolBox.StringCompare(nodeName, "Setup Game"))
        {
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Problems Game Result"))
        {
            // Reaching the limit exactly means failure. The persisted count is what this checks,
            // so strikes from an earlier session count too.
            if (mistakesMade == mistakesAllowed)
            {                
                context.GoToNamedOutput(nodeData, "fail");
            }
            else
            {
                // A problem that returns after being solved is recorded in the weekly progress,
                // keyed by the client and their success level.
                if (currentProblem.wasPreviouslyAProblem)
                {
                    GameWorld.GameState.weeklyProgress.problemsReoccured.Add(new WeeklyProgressCharacter(GameWorld.GameState.client.GetCharacterID(),
                    GameWorld.GameState.client.Occupation.successLevel));
                }
                context.GoToNamedOutput(nodeData, "success");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Increase Mood"))
        {
            officeProblemsController.ParentController.clientPositiveEffects.Play(2, true);
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("rewards");
            // The reward value is read from the rewards table under a key ending in the client's
            // occupation success level, and parsed as an integer.
            string valueString = table.GetValue("#moodRewardForIdentifyingProblem_Affluence" + GameWorld.GameState.client.Occupation.successLevel, "Value");
            int moodReward = System.Convert.ToInt32(valueString);

            // limit mood gains at different love score levels
            CharacterLoveLevel loveLevel = GameWorld.GameState.client.Relationships.GetLoveScoreLevel();
            // The mood gain is capped by the love level: Good and VeryGood give 1. Normal allows
            // only up to the Good threshold; for example, with a reward of 5, a threshold of 60
            // and a loveScore of 58, the gain is min(5, 2) = 2. Other levels keep the full reward.
            if (loveLevel == CharacterLoveLevel.VeryGood || loveLevel == CharacterLoveLevel.Good)
            {
                moodReward = 1;
            }
            else if (loveLevel == CharacterLoveLevel.Normal)
            {
                moodReward = Mathf.Min(moodReward, Thresholds.GoodLoveScore() - GameWorld.GameState.client.Relationships.loveScore);
            }
            
            // add love score
            GameSimulationScoring.IdentifiedProblemUpdate(GameWorld.GameState.client, moodReward, GameWorld.GameTime.CurrentDateTime);
            // demonstrate love score change in success scene
            officeProblemsController.ParentController.loveScoreBar.UpdateLoveValue(GameWorld.GameState.client.Relationships.loveScore);
            // Logs the love score change with the client given as both characters.
            RelationshipDebug.AddRelationshipChange(GameWorld.GameState.client, GameWorld.GameState.client, GameWorld.GameTime.CurrentDateTime);
                
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Problem Target"))
        {
            // show problem target in client info
            if (targetCharacter != GameWorld.GameState.client)
            {
                // When the problem is about someone else, the overlay is repopulated with the
                // client and that target.
                officeProblemsController.ParentController.informationOverlay.characterChanger.Populate(GameWorld.GameState.client, targetCharacter);
            }
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Inner Type"))
        {
            GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer = true;
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Show Bad Habit"))
        {
            bool revealed = false;
            Character partner = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
            if (partner.Personality.badHabitRevealed)
            {
                revealed = true;
            }
            // The value is true once the partner's bad habit has been revealed.
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", "bool", new fsData(revealed));
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Show Repressed"))
        {
            bool revealed = false;
            // True when the client has an InnerTypeNotRevealed problem or the inner type has
            // already been revealed to the player.
            CharacterProblem innerTypeProblem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(OpinionType.InnerTypeNotRevealed, false);
            if (innerTypeProblem != null || GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer)
            {
                revealed = true;
            }
            fsData fsRevealed = new fsData(revealed);
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", "bool", fsRevealed);
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Show GP"))
        {
            bool revealed = false;
            Character partner = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
            // Only the first three guilty pleasure slots are checked; any one revealed gives true.
            if (partner.Personality.guiltyPleasureRevealed[0] ||
                      partner.Personality.guiltyPleasureRevealed[1] ||
                      partner.Personality.guiltyPleasureRevealed[2])
            {
                revealed = true;
            }

            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", "bool", new fsData(revealed));
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Show Affair"))
        {
            // Uses the player's progression flag rather than any character's data.
            bool revealed = GameWorld.GameState.player.progression.hadFirstAffair;
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", "bool", new fsData(revealed));
            context.PopCallStack();
        }
    }
    #endregion

    // if incorrect, resolve player's choice
    private void ResolveIncorrectChoice(string choice)
    {
        Character client = GameWorld.GameState.client;
        // The count is raised before AddStrike because the strike callback compares mistakesMade
        // with mistakesAllowed at once.
        mistakesMade++;
        strikeCounter.AddStrike();

        // track that answer has been chosen (so it will be disabled if they repeat a question)
        if (currentDataset != null)
        {
            // The chosen key's position in currentDataset marks the matching guessedAlready slot,
            // so that button is disabled when the same dataset is shown again.
            for (int i = 0; i < currentDataset.Length; i++)
            {
                if (ToolBox.StringCompare(currentDataset[i], choice))
                {
                    client.State.problemGameDataTracking.guessedAlready[i] = true;
                    break;
                }
            }
        }

        // check if they have more turns to play + give another chance to answer;
        // else, show the 'incorrect' message and remove choices
        if (mistakesMade < mistakesAllowed)
        {
            // Below the limit the story goes back through "falseInfo" (a dataset pick that is
            // untrue of the target) or "wrong". At the limit nothing is routed here, because
            // OnStrikeAddedToCounter sends the story to "gameOver".
            bool falseInformation = previousQuestionUsedDataset && previousDatasetResult == AnswerResult.FalseInformation;
            if (falseInformation)
            {
                storyContext.GoToNamedOutput(currentNodeData, "falseInfo");
            }
            else
            {
                storyContext.GoToNamedOutput(currentNodeData, "wrong");
            }
        }
    }

    /// <summary>
    /// Plays one yes line picked at random from yesResponses, redrawing whenever the dialogue lacks
    /// the drawn key. It does not advance the story itself.
    /// </summary>
    private void DoRandomCharacterYesResponse()
    {
        bool seachingForResponse = false;
        // Unity's integer Random.Range excludes the upper bound, so the index is always 0 to 9.
        int responseIndex = UnityEngine.Random.Range(0, yesResponses.Length);
        while (!seachingForResponse)
        {
            if (problemResponseDialogue.DoesLineExist(yesResponses[responseIndex]))
            {
                conversationHandler.conversationTools.DoLine(problemResponseDialogue, yesResponses[responseIndex]);
                seachingForResponse = true;         
            }
            else
            {
                responseIndex = UnityEngine.Random.Range(0, yesResponses.Length);
            }
        }
        // Sets this object as the target of the conversation tools after the line has started.
        conversationHandler.conversationTools.SetTarget(gameObject);
    }

    /// <summary>
    /// Rebuilds the conversation handler, then continues the story through the "correct" output of
    /// the saved node.
    /// </summary>
    private void NextLine()
    {
        conversationHandler.Setup(Top.Instance.StoryManager);
        storyContext.GoToNamedOutput(currentNodeData, "correct");
    }

    #region DATASET FUNCTIONS
    
    /// <summary>
    /// Returns true when this controller drew the dataset buttons itself, and false for any dataset
    /// name other than the three handled here.
    /// </summary>
    private bool SetupDatasetChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
    {
        Debug.Log(GameText.GetString(opinionToFind.opinion.associatedString));
        if (ToolBox.StringCompare(dataset, "interests"))
        {
            // Interests show all hobbies (there is no revealed array), with guilty pleasures kept
            // out of the filler options; guilty pleasures show only revealed entries, with hobbies
            // kept out. Both take their fillers from the "interests" table.
            ShowQuestionForCharacterInformation(bubble, stringFormat, targetCharacter.Personality.hobbies, null, targetCharacter.Personality.guiltyPleasures, "interests", "@interest");
            return true;
        }
        else if (ToolBox.StringCompare(dataset, "guilty_pleasures"))
        {
            ShowQuestionForCharacterInformation(bubble, stringFormat, targetCharacter.Personality.guiltyPleasures, targetCharacter.Personality.guiltyPleasureRevealed, targetCharacter.Personality.hobbies, "interests", "@guiltyPleasure");
            return true;
        }
        else if (ToolBox.StringCompare(dataset, "locations"))
        {
            ShowQuestionForLocation(bubble, stringFormat);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Judges a dataset answer and stores the result for RoundResultHandler or kitty help, then
    /// exposes the localized pick to the story as the "choice" variable, except for locations.
    /// </summary>
    private void OnDatasetChoiceAnswered(UIChoiceBubble bubble, string dataset, fsData nodeData)
    {
        previousQuestionUsedDataset = true;
        string chosenOption = (string)bubble.chosenButton.tag;
        // The check is against "locations", the same name setup uses. So a location answer gets no
        // "choice" variable.
        if (!ToolBox.StringCompare(dataset, "locations"))
        {
            string choiceString = GameText.GetString(chosenOption);
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "choice", "string", new fsData(choiceString));
        }

        // Only an exact match with the opinion's associatedString is a Yes; every other pick is at
        // least a No.
        if (ToolBox.StringCompare(opinionToFind.opinion.associatedString, chosenOption))
        {
            previousDatasetResult = AnswerResult.Yes;
        }
        else
        {
            // dataset question answered wrong
            previousDatasetResult = AnswerResult.No;
            if (ToolBox.StringCompare(dataset, "locations"))
            {
                // A location answer is false information only when the key is not a location in
                // the game world; a real but wrong location stays a No.
                if (!LocationHelper.IsLocationKeyInGameWorld(chosenOption))
                {
                    previousDatasetResult = AnswerResult.FalseInformation;
                }
            }
            else if (IsCharacterInformationFalse(dataset, chosenOption))
            {
                // For character datasets, a pick that is not among the target's hobbies or
                // revealed guilty pleasures is treated as false information.
                previousDatasetResult = AnswerResult.FalseInformation;
            }
        }
        // disable button (player can click it again if they change their answer)
        bubble.chosenButton.tag = "default";
    }

    /// <summary>
    /// Answer callback used while kitty helps, in place of the normal round result flow, so a wrong
    /// pick here adds no strike and instead replays the same node.
    /// </summary>
    private void OnChoiceAnsweredWithKittyHelp()
    {
        string currentNodeName = currentNodeData.GetDictionaryString("name");
        if (ToolBox.StringCompare(currentNodeName, "choiceGameSetup"))
        {
            // Because this callback replaces the normal answer path, the dataset answer has to be
            // judged here before correctness is checked.
            OnDatasetChoiceAnswered(conversationHandler.choiceBubble, currentNodeData.AsDictionary["data"].GetDictionaryString("dataset"), currentNodeData);
        }

        // On a choiceGameSetup node OnDatasetChoiceAnswered has just reset the tag, so this reads
        // "default" and that is the output name taken below.
        string choice = conversationHandler.choiceBubble.chosenButton.tag as string;
        if ((!previousQuestionUsedDataset &&
            ToolBox.StringCompare(choice, opinionToFind.pathToProblem[0])) || // correct without dataset
            (previousQuestionUsedDataset && previousDatasetResult == AnswerResult.Yes)) // correct with dataset
        {
            // A correct pick follows the output named after the chosen tag.
            storyContext.GoToNamedOutput(currentNodeData, choice);
        }
        else 
        {            
            // if incorrect, show incorrect message and wait for player to click kitty,
            // then return to the same conversation
            pointer.Hide();

            // After the player dismisses the kitty message, the current node is loaded again so
            // the same question is asked once more.
            Top.Instance.Kitty.ShowMessage("#kittyProblemGameHelp", GameText.GetString("#kittyProblemGameHelp"), KittyUIHelper.GetKittyFaceForMessageKey("#kittyProblemGameHelp"), kittyMessageUI,
                delegate()
                {
                    // jump back to this node (by loading it again)
                    storyContext.JumpToNode(currentNodeData.AsDictionary["id"].AsString);
                });
        }        
    }

    /// <summary>
    /// Returns false only when the answer is true of the target: one of its hobbies for
    /// "interests", or a revealed guilty pleasure for "guilty_pleasures". A guilty pleasure that
    /// exists but is unrevealed counts as false.
    /// </summary>
    private bool IsCharacterInformationFalse(string dataset, string answer)
    {
        if (!string.IsNullOrEmpty(dataset))
        {
            if (ToolBox.StringCompare(dataset, "interests"))
            {
                // check if answer is the Character's interest
                for (int i = 0; i < targetCharacter.Personality.hobbies.Length; i++)
                {
                    if (ToolBox.StringCompare(targetCharacter.Personality.hobbies[i], answer))
                    {
                        return false;
                    }
                }
            }
            // check if GP has been revealed before judging if answer is wrong information
            else if (ToolBox.StringCompare(dataset, "guilty_pleasures"))
            {
                // check if answer is the Character's guilty pleasure
                for (int i = 0; i < targetCharacter.Personality.guiltyPleasures.Length; i++)
                {
                    if (targetCharacter.Personality.guiltyPleasureRevealed[i])
                    {
                        if (ToolBox.StringCompare(targetCharacter.Personality.guiltyPleasures[i], answer))
                        {
                            return false;
                        }
                    }
                }
            }
         }
        // A null or empty dataset, or any other dataset name, also falls through to true.
        return true;
    }
       
    #endregion

    /// <summary>
    /// Fires for every strike but acts only when the limit is reached, sending the story to
    /// "gameOver" after 0.75 game seconds.
    /// </summary>
    private void OnStrikeAddedToCounter()
    {
        if (mistakesMade == mistakesAllowed)
        {
            CoroutineUtils.AfterGameSecondsCoroutine(0.75f, delegate()
            {
                storyContext.GoToNamedOutput(currentNodeData, "gameOver");
            });            
        }
    }

    private void OnStoryEnded(StoryContext context)
    {
        // Saving the count lets a later Populate resume it, and success is reported only when the
        // count stayed below the limit.
        GameWorld.GameState.client.State.mistakesMadeInProblemGame = mistakesMade;
        officeProblemsController.OnProblemGameComplete(mistakesMade < mistakesAllowed);
        Hide();       
    }

    private void OnKittyHelpsTutorialMessageFinished()
    {
        isKittyHelping = true;
    }

    /// <summary>
    /// Loads the dataset saved in client state when none is loaded yet, the opinion matches the one
    /// last discussed, and the data type matches, so a resumed game shows the same options in the
    /// same order.
    /// </summary>
    private void UseSavedDatasetIfExists(ProblemGameDataTracking.DataType dataType)
    {
        if (currentDataset == null)
        {
            Character client = GameWorld.GameState.client;
            if (client.State.lastOpinionDiscussedInProblemGame == opinionToFind.opinion &&
               client.State.problemGameDataTracking.dataType == dataType)
            {
                currentDataset = client.State.problemGameDataTracking.dataset;
            }
        }
    }
    #region SHOW WIDGETS
    private void ShowQuestionForCharacterInformation(UIChoiceBubble choiceBubble, string text, string[] characterInformationArray, bool[] characterInformationRevealedArray,
        string[] characterInformationExclusionArray, string nameOfSpreadsheetForOtherOptions, string symbolToReplace)
    {
        // Fills five slots: first the target's entries (skipping unrevealed ones when a revealed
        // array is given), then random table entries, then shuffles. The result is saved to client
        // tracking together with its order.
        string[] datasetOptions = null;
        // use previously stored dataset, if continuing the game
        UseSavedDatasetIfExists(ProblemGameDataTracking.DataType.Information);
            
        // create new dataset of info
        if (currentDataset != null)
        {
            datasetOptions = currentDataset;
        }
        else
        {
            datasetOptions = new string[5];
            int datasetIndex = 0;
            // add client information that is revealed
            for (int i = 0; i < characterInformationArray.Length; i++)
            {
                // A null revealed array means every entry is shown.
                if (characterInformationRevealedArray != null && !characterInformationRevealedArray[i])
                {
                    continue;
                }
                datasetOptions[datasetIndex++] = characterInformationArray[i];
            }

            // add other options, including possible options that will tell the player that needed information is unknown yet
            SpreadsheetTable infoTable = SpreadsheetDatabase.Instance.GetTable(nameOfSpreadsheetForOtherOptions);
            while (datasetIndex < datasetOptions.Length)
            {
                // Row 0 of the table is never picked; each candidate is the first column of a
                // random later row.
                int spreadsheetEntryToCheck = UnityEngine.Random.Range(1, infoTable.arrayData.Length);
                string potentialDatasetOption = infoTable.arrayData[spreadsheetEntryToCheck][0];

                bool unique = true;
                // make sure none of the answers are the same as those coming from the target character
                for (int i = 0; i < datasetOptions.Length; i++)
                {
                    // A candidate is rejected when it is already in the list or appears in the
                    // exclusion array, and the loop draws again until all five slots are filled.
                    if (ToolBox.StringCompare(datasetOptions[i], potentialDatasetOption))
                    {
                        unique = false;
                        break;
                    }
                   
                    // check exclusion array (e.g. so don't get GP and interests as other options)
                    if (characterInformationExclusionArray != null)
                    {
                        bool excluded = false;
                        for (int j = 0; j < characterInformationExclusionArray.Length; j++)
                        {
                            if (ToolBox.StringCompare(characterInformationExclusionArray[j], potentialDatasetOption))
                            {
                                excluded = true;
                                break;
                            }
                        }
                        if (excluded)
                        {
                            unique = false;
                            break;
                        }
                    }
                }

                if (unique)
                {
                    datasetOptions[datasetIndex++] = potentialDatasetOption;
                }
            }
            
            // shuffle up dataset options
            ToolBox.Shuffle(datasetOptions);
            
            // set up save file so we can resume dataset if leave game
            currentDataset = datasetOptions;
            // Saving after the shuffle keeps the stored order, so guessedAlready indices still
            // match the buttons when the dataset is reused.
            GameWorld.GameState.client.State.problemGameDataTracking.Set(currentDataset, ProblemGameDataTracking.DataType.Information);
        }

        // set up widget displays
        for (int i = 0; i < datasetOptions.Length; i++)
        {
            // The symbol in the question text is replaced with the option's localized text, while
            // the raw key becomes the button tag used for answer checks.
            string questionText = text.Replace(symbolToReplace, GameText.GetString(datasetOptions[i]));
            UIChoiceButton button = choiceBubble.ShowButton(i, questionText);

            button.tag = datasetOptions[i];

            // if have already guessed answer (player is changing their answer)
            if (GameWorld.GameState.client.State.problemGameDataTracking.guessedAlready[i])
            {
                // Options already guessed wrong in this dataset stay disabled, so the player
                // cannot pick them again.
                button.SetButtonEnabled(false);
            }

            // if kitty is helping (tutorial), point at correct answer
            if (isKittyHelping && ToolBox.StringCompare((string)button.tag, opinionToFind.opinion.associatedString))
            {
                PointAtCorrectAnswer(button);
            }
        }
    }

    /// <summary>
    /// Builds five location options: the true location key first, then other public town locations,
    /// then keys from the "places" table if slots remain. The result is shuffled and saved like the
    /// character datasets.
    /// </summary>
    private void ShowQuestionForLocation(UIChoiceBubble choiceBubble, string text)
    {
        string[] datasetOptions = null;
        // use previously stored dataset, if continuing the game
        UseSavedDatasetIfExists(ProblemGameDataTracking.DataType.Information);

        // create new dataset of info
        if (currentDataset != null)
        {
            datasetOptions = currentDataset;
        }
        else
        {
            datasetOptions = new string[5];
            int datasetIndex = 0;

            // add target character's actual location (location key)
            datasetOptions[datasetIndex++] = opinionToFind.opinion.associatedString;

            // add other public locations in the game (avoid a custom location by starting in the public locations)
            BetterList<Building> allPublicLocations = LocationHelper.GetPublicLocationsInTown();
            // The true location is removed from the public list so it cannot appear twice.
            Building actualLocation = ToolBox.Find(allPublicLocations, delegate(Building b)
            {
                return ToolBox.StringCompare(b.spreadsheetKey, opinionToFind.opinion.associatedString);
            });
            if (actualLocation != null)
            {
                allPublicLocations.Remove(actualLocation);
            }

            
            // Four slots remain after the true location.
            int openDatasetIndices = datasetOptions.Length - datasetIndex;
            // if have more space, add all the public locations
            if (allPublicLocations.size <= openDatasetIndices)
            {
                // If the remaining public locations fit, all are added; for example, with two
                // left, slots 1 and 2 take them and slots 3 and 4 come from "places".
                for (int i = 0; i < allPublicLocations.size; i++)
                {
                    datasetOptions[datasetIndex++] = allPublicLocations[i].spreadsheetKey;
                }
            }
            // if have more public locations than space, add random public locations
            else if (allPublicLocations.size > openDatasetIndices)
            {
                while (datasetIndex < datasetOptions.Length)
                {
                    // With more public locations than slots, random ones are drawn without
                    // repeats, since each pick is removed from the list.
                    int allPublicLocationsIndex = UnityEngine.Random.Range(0, allPublicLocations.size);
                    datasetOptions[datasetIndex++] = allPublicLocations[allPublicLocationsIndex].spreadsheetKey;
                    allPublicLocations.RemoveAt(allPublicLocationsIndex);
                }
            }

            // add other locations (possibly outside game)
            if (datasetIndex < datasetOptions.Length)
            {
                SpreadsheetTable locationsTable = SpreadsheetDatabase.Instance.GetTable("places");
                while (datasetIndex < datasetOptions.Length)
                {
                    // As with the character fillers, row 0 is never picked; out-of-town keys and
                    // keys already listed are rejected and the draw repeats.
                    int spreadsheetEntryToCheck = UnityEngine.Random.Range(1, locationsTable.arrayData.Length);
                    string potentialDatasetOption = locationsTable.arrayData[spreadsheetEntryToCheck][0];

                    // make sure location is not entered in the game or already in dataset array
                    if (!ToolBox.StringCompare(potentialDatasetOption, LocationHelper.outOfTownLocationKey) && 
                        !ToolBox.ArrayContains(datasetOptions, potentialDatasetOption))
                    {
                        datasetOptions[datasetIndex++] = potentialDatasetOption;
                    }
                }
            }

            // shuffle up dataset options
            ToolBox.Shuffle(datasetOptions);

            // set up save file so we can resume dataset if leave game
            currentDataset = datasetOptions;
            GameWorld.GameState.client.State.problemGameDataTracking.Set(currentDataset, ProblemGameDataTracking.DataType.Information);
        }

        // set up widget displays
        for (int i = 0; i < datasetOptions.Length; i++)
        {
            // The location key is stored as the tag while its localized name fills "@location" in
            // the question text.
            string actualLocationName = GameText.GetString(datasetOptions[i]);
            string questionText = text.Replace("@location", actualLocationName);
            UIChoiceButton button = choiceBubble.ShowButton(i, questionText);

            button.tag = datasetOptions[i];

            // if have already guessed answer (player is changing their answer)
            if (GameWorld.GameState.client.State.problemGameDataTracking.guessedAlready[i])
            {
                // Same disabling of earlier wrong guesses as in the character questions, keyed by
                // index in the saved dataset.
                button.SetButtonEnabled(false);
            }

            // if kitty is helping (tutorial), point at correct answer
            if (isKittyHelping && ToolBox.StringCompare((string)button.tag, opinionToFind.opinion.associatedString))
            {
                PointAtCorrectAnswer(button);
            }
        }
    }
    #endregion
   
}
