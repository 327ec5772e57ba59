/*
 * Runs the town inspection story scene, in which two inspectors question the player's character
 * about town stats and residents. Init creates the inspectors, configures the schedule picker,
 * initialises the stats and residents handlers and finds or loads the hidden inspection objects.
 * PrototypeNodeHandler routes story nodes by name: it picks topics from one handler, counts the
 * questions asked for each inspector, turns on hard mode after the limit and branches on the
 * current handler's result. OnStoryEnded cleans up the handlers, the planned event and the
 * temporary characters, then changes scene depending on the story's "success" variable.
 */
using FullSerializer;
using System;
using UnityEngine;

/// <summary>
/// Implements handling of the town inspection scene
/// </summary>
public class TownInspectionController : LocationConversationController
{
    /// <summary>
    /// Questions asked for one inspector before "Inspector Finished" takes its "yes" output. The
    /// check is &gt;=, so the sixth picked question ends the round: after six Pick nodes the
    /// counter reads 6, is reset to 0, and hard mode is switched on.
    /// </summary>
    private const int TotalNumQuestionsAllowed = 6;

    /// <summary>
    /// Both handlers live for the whole scene, and currentHandler points at whichever one last
    /// picked a topic.
    /// </summary>
    private TownInspectionControllerStatsHandler statsHandler = new TownInspectionControllerStatsHandler();
    private TownInspectionControllerResidentsHandler residentsHandler = new TownInspectionControllerResidentsHandler();

    /// <summary>
    /// Created in Init, exposed to the story as "inspector1" and "inspector2", and removed from the
    /// game state in OnStoryEnded.
    /// </summary>
    private Character inspector1;
    private Character inspector2;

    public SceneSchedulePickerHandler schedulePicker;
    public UIInfoMessageBox scheduleInfoMessageBox;

    private TownInspectionObjects objects;

    /// <summary>
    /// Set by the Pick nodes, so "Round Correct" reads the result of the handler that asked the
    /// latest question.
    /// </summary>
    private TownInspectionControllerBaseHandler currentHandler;
    /// <summary>
    /// Shared by both handlers, so stats and residents questions together count toward the limit.
    /// </summary>
    private int questionsAnsweredForCurrentInspector;
    /// <summary>
    /// Once set to true it is never cleared in this class, so every later question in the scene is
    /// picked in hard mode.
    /// </summary>
    private bool useHardMode;

    public TownInspectionObjects Objects { get { return objects; } }

    /// <summary>
    /// Do any set up for this scene
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Test data is built only when there are no old couples, which gives the inspection stats
        // and move-out history to ask about.
        if (GameWorld.GameState.oldCouples.Count == 0)
        {
            CreateTestData();
        }

        // Make inspectors of opposite genders
        bool firstInspIsCisMale = ToolBox.RandomBool();

        CreateCharacters maker = new CreateCharacters();
        inspector1 = maker.MakeCharacterFromDefinitionFile(!firstInspIsCisMale ? "inspector_male" : "inspector_female");
        inspector2 = maker.MakeCharacterFromDefinitionFile(firstInspIsCisMale ? "inspector_male" : "inspector_female");

        // Registered as temporary characters so that OnStoryEnded can remove the same two
        // instances.
        GameWorld.GameState.AddTemporaryCharacter(inspector1);
        GameWorld.GameState.AddTemporaryCharacter(inspector2);

        // Setup for calendar
        schedulePicker.Setup(Top.Instance.StoryManager);
        // This callback hides the earliest days when the picker is set up with the "scheduleKitty"
        // id.
        schedulePicker.onCustomSetup = OnSchedulePickerCustomSetup;

        scheduleInfoMessageBox.Populate(GameText.Hardcoded("Town Assessment"));

        // Each handler keeps this context reference for use when it picks questions.
        statsHandler.Init(currentStoryContext);
        residentsHandler.Init(currentStoryContext);

        // A child component is used if one exists, otherwise the object is loaded by name as a
        // dynamic scene object.
        objects = GetComponentInChildren<TownInspectionObjects>();
        if (objects == null)
        {
            GameObject objGO = LoadDynamicSceneObject("Town Inspection Objects");
            if (objGO != null)
            {
                objects = objGO.GetComponent<TownInspectionObjects>();
            }
            else
            {
                Debug.LogError("Failed to load ID the Type game.");
            }
        }

        // The inspection objects start hidden.
        SceneToolbox.SetActive(objects.gameObject, false);
    }

    /// <summary>
    /// Anything after the story has been set up
    /// </summary>
    public override void Populate()
    {
        base.Populate();

        // Dataset choices from the conversation are passed only to the stats handler. Resident
        // choices are set up through the "Resident Choice" node instead.
        conversationHandler.onChoiceSetup += SetupDatasetChoice;
        conversationHandler.onSetupChoiceAnswered += OnDatasetChoiceAnswered;
    }

    /// <summary>
    /// Sets up any scripting variables that are used by the prototype story
    /// </summary>
    /// <param name="storyContext"></param>
    /// <param name="client"></param>
    /// <param name="partner"></param>
    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
    {
        base.SetupScriptingVariables(storyContext, client, partner);

        // The story refers to the client character as "kitty".
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "kitty", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "inspector1", inspector1);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "inspector2", inspector2);

        // OnStoryEnded sets hasFailedEndGameScenario to the negation of "success". So after a
        // failed run, the next run sees firstTime as false.
        storyContext.SetVariable("firstTime", !GameWorld.GameState.hasFailedEndGameScenario);
    }

    /// <summary>
    /// Story prototype handler
    /// </summary>
    /// <param name="context"></param>
    /// <param name="nodeData"></param>
    protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // The node name is read from the "node name" entry inside the node's "data" dictionary.
        fsData data = nodeData.AsDictionary["data"];
        string nodeName = data.GetDictionaryString("node name");

        // These are stored so that the fade callback can advance this same node once the fade
        // finishes.
        currentStoryContext = context;
        currentNodeData = nodeData;

        // Both topics discussed goes to "finished", and only stats discussed goes to
        // "doResidents". Every other case goes to "doStats", including residents discussed without
        // stats: discussedStats false and discussedResidents true still gives "doStats".
        if (ToolBox.StringCompare(nodeName, "Check Finished"))
        {
            bool discussedStats = context.GetVariableValue("discussedStats").AsBool;
            bool discussedResidents = context.GetVariableValue("discussedResidents").AsBool;

            if (discussedStats && discussedResidents)
            {
                context.GoToNamedOutput(nodeData, "finished");
            }
            else if (discussedStats)
            {
                context.GoToNamedOutput(nodeData, "doResidents");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "doStats");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Fade Out"))
        {
            // No output is taken here; the story waits until OnSceneFaderFadeInOrOut runs at the
            // end of the fade.
            sceneRoot.sceneFader.onFadeComplete = OnSceneFaderFadeInOrOut;
            sceneRoot.sceneFader.FadeIn();
        }
        else if (ToolBox.StringCompare(nodeName, "Fade In"))
        {
            sceneRoot.sceneFader.onFadeComplete = OnSceneFaderFadeInOrOut;
            sceneRoot.sceneFader.FadeOut();
        }
        else if (ToolBox.StringCompare(nodeName, "Pick Stats Question"))
        {
            // The counter goes up for every picked question, whether or not it is later answered
            // correctly.
            currentHandler = statsHandler;
            string outputName = statsHandler.PickNextTopic(useHardMode);
            questionsAnsweredForCurrentInspector += 1;
            context.GoToNamedOutput(nodeData, outputName);
        }
        else if (ToolBox.StringCompare(nodeName, "Pick Residents Question"))
        {
            currentHandler = residentsHandler;
            string outputName = residentsHandler.PickNextTopic(useHardMode);
            questionsAnsweredForCurrentInspector += 1;
            context.GoToNamedOutput(nodeData, outputName);
        }
        else if (ToolBox.StringCompare(nodeName, "Resident Choice"))
        {
            // The dataset name comes from the node's input data and is handed to the residents
            // handler along with this controller and the node.
            residentsHandler.SetupResidentChoice(this, nodeData, inputData.AsDictionary["dataset"].AsString);
        }
        else if (ToolBox.StringCompare(nodeName, "Round Correct"))
        {
            // The result comes from the handler chosen by the most recent Pick node.
            if (currentHandler.Correct)
            {
                context.GoToNamedOutput(nodeData, "yes");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "no");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Inspector Finished"))
        {
            // With the counter at 5 the output is "no" and questioning continues. At 6 it resets
            // and enables hard mode, so the next inspector's questions are picked with useHardMode
            // true.
            if (questionsAnsweredForCurrentInspector >= TotalNumQuestionsAllowed)
            {
                questionsAnsweredForCurrentInspector = 0;
                useHardMode = true;
                context.GoToNamedOutput(nodeData, "yes");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "no");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Schedule Inspection"))
        {
            // The input holds a DateTime in its 64-bit binary form, and FromBinary restores it.
            DateTime dateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
            // A planned inspection event is added before the story continues along its default
            // output.
            ScheduleNextInspection(dateTime);
            context.GoToDefaultOutput(nodeData);
        }
        else
        {
            base.PrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    private bool SetupDatasetChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
    {
        // The stats handler's boolean result is passed back unchanged to the conversation handler.
        return statsHandler.SetupDatasetChoice(bubble, dataset, stringFormat);
    }

    private void OnDatasetChoiceAnswered(UIChoiceBubble bubble, string dataset, fsData nodeData)
    {
        statsHandler.OnDatasetChoiceAnswered(bubble, dataset, nodeData);
    }

    private void OnSchedulePickerCustomSetup(string setupId, string locationKey, UIScheduleDatePicker datePicker)
    {
        // For "scheduleKitty", day offsets 0 to 3 have their buttons hidden. When the page shows
        // today's date, SetupUISchedule is called with 4.
        if (ToolBox.StringCompare(setupId, "scheduleKitty"))
        {
            for (int i = 0; i < 4; i += 1)
            {
                datePicker.uiSchedulePage.HideButtonForDayOffset(i);

            }
            if (datePicker.uiSchedulePage.CurrentDate == GameWorld.GameTime.CurrentDateTime.Date)
            {
                datePicker.uiSchedulePage.SetupUISchedule(4);
            }
        }
    }

    private void OnSceneFaderFadeInOrOut()
    {
        // The callback is cleared before advancing, so a later fade does not advance this
        // already-handled node a second time.
        sceneRoot.sceneFader.onFadeComplete = null;
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    private void ScheduleNextInspection(DateTime dateTime)
    {
        // The event is tied to kitty's character ID and the current building's town key, and it
        // has the TownInspection type.
        PlannedEvent plannedEvent = new PlannedEvent();
        plannedEvent.clientCharacterID = GameWorld.GameState.kitty.GetCharacterID();
        plannedEvent.specificDate = dateTime;
        plannedEvent.locationKey = GameWorld.GameState.currentBuilding.townKey;
        plannedEvent.eventType = PlannedEventType.TownInspection;

        GameWorld.GameState.plannedEvents.Add(plannedEvent);
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        statsHandler.Cleanup();
        residentsHandler.Cleanup();

        // Remove the planned event
        for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i += 1)
        {
            PlannedEvent otherEvent = GameWorld.GameState.plannedEvents[i];
            if (otherEvent.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID() && otherEvent.eventType == PlannedEventType.TownInspection)
            {
                GameWorld.GameState.plannedEvents.RemoveAt(i);
                break;
            }
        }


        GameWorld.GameState.RemoveTemporaryCharacter(inspector1);
        GameWorld.GameState.RemoveTemporaryCharacter(inspector2);

        // Kitty failed, send her back to Kittyville
        bool success = context.GetVariableValue("success").AsBool;
        GameWorld.GameState.hasFailedEndGameScenario = !success;
        if (success)
        {
            // On success the end-game notification flag is set and the achievement is unlocked
            // before the scene changes to the credits.
            GameWorld.GameState.player.progression.notificationsRequired.endGame = true;
            GameWorld.GameState.player.achievements.UnlockAchievement("#achievement27");
            Top.Instance.innerFlow = 0;
            Top.Instance.ChangeScene("Credits", true);
        }
        else
        {
            Top.Instance.innerFlow = -1;
            Top.Instance.ChangeScene("Kittyville", true);
        }
    } 

    protected override void CreateTestData()
    {
        // The client, the test building and the planned inspection event are created only when
        // there are no current couples.
        bool hasCouples = GameWorld.GameState.couples.Count > 0 ;
        // The random state is saved and a fixed seed is set, so the generated couples come out the
        // same each run. The state is restored at the end, so later randomness is unaffected.
        UnityEngine.Random.State prevRandomState = UnityEngine.Random.state;
        UnityEngine.Random.seed = 1234567;

        if (!hasCouples)
        {
            GameWorld.GameState.client = GameWorld.GameState.kitty;

            Building building = GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, GameDebug.locationKey, true);

            PlannedEvent plannedEvent = new PlannedEvent();
            plannedEvent.clientCharacterID = GameWorld.GameState.kitty.GetCharacterID();
            plannedEvent.eventType = PlannedEventType.TownInspection;
            plannedEvent.specificDate = GameWorld.GameTime.CurrentDateTime;
            plannedEvent.locationKey = building.townKey;
            GameWorld.GameState.plannedEvents.Add(plannedEvent);
        }

        // These fixed stat values give the inspection questions known numbers to work with.
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.problemsSolved, 25);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.strokedTheCat, 111);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.successfulLies, 52);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalFriends, 123);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.jobsChanged, 8);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.makeovers, 66);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalEngagements, 19);
        StatHelper.UpdateTownStat(GameWorld.GameState, "residents_edgy", 31);
        StatHelper.UpdateTownStat(GameWorld.GameState, "residents_glam", 109);
        StatHelper.UpdateTownStat(GameWorld.GameState, "residents_hipster", 9);
        StatHelper.UpdateTownStat(GameWorld.GameState, "residents_vintage", 80);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location001_visit", 708);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location008_visit", 510);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location020_visit", 390);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location028_visit", 810);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location005_visit", 88);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location014_visit", 645);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location028_wedding", 9);
        StatHelper.UpdateTownStat(GameWorld.GameState, "#location005_wedding", 17);
        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalCouplesMovedIn, 65);

        // The start time moves 104 days earlier, and the move-out dates below are offsets from
        // that new start. For example, AddDays(20) is 84 days before the old start, and
        // AddDays(180) is 76 days after it.
        GameWorld.GameState.gameTimeStartTime = GameWorld.GameState.gameTimeStartTime.AddDays(-104);

        // Each call draws from the seeded random sequence, so reordering these calls changes which
        // characters are generated.
        MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(20), true);
        MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(30), true);
        MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(40), true);
        CharacterCouple couple = MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(180), true);
        // Selected couples get specific history values, such as problem counts, occupation changes
        // and level-up attempts.
        couple.character1.History.problems = 10;
        couple.character2.History.problems = 9;
        couple.character2.History.occupationChanges = 4;
        MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(120), false);
        couple = MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(110), true);
        couple.character1.History.problems = 1;
        couple.character2.History.problems = 3;
        MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(85), true);
        couple = MakeDebugMoveOutCouple(GameWorld.GameState.gameTimeStartTime.AddDays(60), false);
        couple.character1.History.problems = 3;
        couple.character2.History.problems = 7;
        couple.character2.History.occupationChanges = 3;
        couple.character1.History.levelUpAttempts = 5;
        couple.character2.History.levelUpAttempts = 5;
        
        UnityEngine.Random.state = prevRandomState;
        // Portraits are regenerated after the new characters have been created.
        Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
    }

    /// <summary>
    /// Creates two random characters and makes them partners 14 days before the move-out date, for
    /// example at start+6 for a move-out at start+20. The couple is then added to oldCouples, both
    /// characters become history characters at the move-out date, and both get the same
    /// happyEverAfter value.
    /// </summary>
    private CharacterCouple MakeDebugMoveOutCouple(DateTime moveOutDateTime, bool happyEverAfter)
    {
        CharacterCoupleMaker maker = new CharacterCoupleMaker();
        CharacterCreateParameters params1 = new CharacterCreateParameters();
        CharacterCreateParameters params2 = new CharacterCreateParameters();
        params1.FullRandom();
        params2.FullRandom();

        CharacterCouple couple = maker.GetCouple(params1, params2);

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple.character1, couple.character2, moveOutDateTime.AddDays(-14), ActivityHelper.characterScoring);

        GameWorld.GameState.oldCouples.Add(couple);

        couple.character1.ConvertToHistoryCharacter(moveOutDateTime);
        couple.character2.ConvertToHistoryCharacter(moveOutDateTime);

        couple.character1.History.happyEverAfter = happyEverAfter;
        couple.character2.History.happyEverAfter = happyEverAfter;

        return couple;
    }

    /// <summary>
    /// Builds a random couple that became partners 7 days before the current game time and adds it
    /// to the current couples, not to oldCouples.
    /// </summary>
    private CharacterCouple MakeDebugCouple()
    {
        CharacterCoupleMaker maker = new CharacterCoupleMaker();
        CharacterCreateParameters params1 = new CharacterCreateParameters();
        CharacterCreateParameters params2 = new CharacterCreateParameters();
        params1.FullRandom();
        params2.FullRandom();

        CharacterCouple couple = maker.GetCouple(params1, params2);

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime.AddDays(-7), ActivityHelper.characterScoring);

        GameWorld.GameState.couples.Add(couple);

        return couple;
    }
}
