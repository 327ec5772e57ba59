using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs stories in a test harness. The story manager's handlers are registered once, and nodes that
/// need a decision are handed to popups.
/// </summary>
public class StoryTestingScene : MonoBehaviour
{
    public StoryTestingFrontpage frontPage;
    public SceneConversationHandler conversationHandler;
    public SceneSchedulePickerHandler schedulePickerHandler;
    public SceneLocationPickerHandler locationPickerHandler;
    public UISetStoryValuePopup setValuePopup;
    public UIChooseStoryOutput storyOutputPopup;
    public SceneSoundHandler soundHandler;

    StoryContext storyContext;
    StoryManager storyManager = new StoryManager();

    List<Character> testCharactersList = new List<Character>();

    /// <summary>
    /// Counts how many non-flow outputs of the current prototype node have already been given
    /// values. It goes back to 0 when the node finishes.
    /// </summary>
    int nextPrototypeNodeOutputIndex;

    /// <summary>
    /// Switches each time GetVariableHandler runs, so the popup appears on the first visit and the
    /// value is passed out on the second.
    /// </summary>
    bool showSetValuePopup = true;

    void Start()
    {
        storyManager.Init();

        // Setup node handlers
        // We need a new set up for each story, so make the node handlers here
        CharacterNodeHandler characterNodeHandler = new CharacterNodeHandler();
        characterNodeHandler.Setup(storyManager);

        ActivityNodeHandler activityNodeHandler = new ActivityNodeHandler();
        activityNodeHandler.Setup(storyManager);

        GameStateNodeHandler gameStateNodeHandler = new GameStateNodeHandler();
        gameStateNodeHandler.Setup(storyManager);

        KittyMessageNodeHandler kittyMessageNodeHandler = new KittyMessageNodeHandler();
        kittyMessageNodeHandler.Setup(storyManager);

        PlayerNodeHandler playerNodeHandler = new PlayerNodeHandler();
        playerNodeHandler.Setup(storyManager);

        GameTextNodeHandler gameTextNodeHandler = new GameTextNodeHandler();
        gameTextNodeHandler.Setup(storyManager);

        // Setup conversation handler
        conversationHandler.Setup(storyManager);

        // schedule picker handler
        schedulePickerHandler.Setup(storyManager);

        // location picker handler
        locationPickerHandler.Setup(storyManager);

        // Sound Handler
        soundHandler.Setup(storyManager);

        // For now we will hard code the prototype node output situation in here
        storyManager.SetNodeHandler("prototype", new ProcessStoryNodeHandler(this.PrototypeHandler));
        // These node types are handled here so that a tester can choose or override their results.
        storyManager.SetNodeHandler("getVariable", new ProcessStoryNodeHandler(this.GetVariableHandler));
        storyManager.SetNodeHandler("characterLoveScoreLevel", new ProcessStoryNodeHandler(this.CharacterLoveScoreLevelHandler));

        SceneToolbox.SetActive(setValuePopup.gameObject, false);
        SceneToolbox.SetActive(storyOutputPopup.gameObject, false);

        ShowFrontPage();
    }

    public void LoadStory(string story)
    {
        SceneToolbox.SetActive(frontPage.gameObject, false);

        storyContext = new StoryContext();
        storyContext.LoadStory(story, storyManager);

        // Handles node types that have no registered handler; see DefaultOutputNodeHandler.
        storyContext.DefaultNodeHandler = new ProcessStoryNodeHandlerBool(this.DefaultOutputNodeHandler);
        storyContext.StoryEnded = this.OnStoryEnded;

        // Characters must exist before Start, because story nodes read their IDs from the story
        // variables.
        SetStoryCharacters();

        // Run story
        storyContext.Start();
    }

    void SetStoryCharacters()
    {
        // Each run replaces the previous temporary characters. testCharactersList is never
        // cleared, so it keeps every character made across runs.
        GameWorld.GameState.temporaryCharacters.Clear();

        List<fsData> storyCharactersList = storyContext.GetListOfVariablesByType("character");
        // Create and story characters as needed
        for (int i = 0; i < storyCharactersList.Count; i++)
        {
            // Create new special char with random profile
            Character newChar = Character.Create();
            newChar.NewRandomCharacter(false);
            testCharactersList.Add(newChar);

            // Replace character id with newly made char
            storyCharactersList[i].AsDictionary["value"] = new fsData(newChar.GetCharacterID().ToString());
            GameWorld.GameState.AddTemporaryCharacter(newChar);
        }

        // With two or more characters, the first two become partners and share a house.
        if (storyCharactersList.Count >= 2)
        {
            CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
            characterRelationshipUpdater.MakePartners(GameWorld.GameState.temporaryCharacters[0], GameWorld.GameState.temporaryCharacters[1],
                        GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

            Building house = GameWorld.GameState.AddBuildingToKittyville(2, 2, new Vector2(1, 1), BuildingType.House, "#house001", true);
            CharacterCouple couple = new CharacterCouple();
            couple.character1 = GameWorld.GameState.temporaryCharacters[0];
            couple.character2 = GameWorld.GameState.temporaryCharacters[1];
            house.couple = couple;
        }

        // Create schedule for all temp chars
        for (int i = 0; i < GameWorld.GameState.temporaryCharacters.size; i++)
        {
            // Need to create default schedule first for next set-up to work
            // as it looks for character's current clothing
            GameWorld.GameState.gameSimulation.SchedulePlanner.SetupScheduleForCharacter(GameWorld.GameState.temporaryCharacters[i], false, false);
        }

        // Full updates run only after every character has a default schedule.
        for (int i = 0; i < GameWorld.GameState.temporaryCharacters.size; i++)
        {
            GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(GameWorld.GameState.temporaryCharacters[i]);
        }
    }

    void OnStoryEnded(StoryContext context)
    {
        ShowFrontPage();
    }

    void ShowFrontPage()
    {
        // Hide conversation characters
        for (int i = 0; i < conversationHandler.conversationCharacterArray.Length; i++)
        {
            SceneToolbox.SetActive(conversationHandler.conversationCharacterArray[i].gameObject, false);
        }


        frontPage.Setup();
    }

    /// <summary>
    /// Returns true when the node has flow outputs, so the tester can pick one of them. Returns
    /// false otherwise.
    /// </summary>
    bool DefaultOutputNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData outputDataArray = nodeData.AsDictionary["outputs"];
        if (outputDataArray.AsList.Count > 0)
        {
            bool hasFlow = false;
            for (int i = 0; i < outputDataArray.AsList.Count; i++)
            {
                fsData outputData = outputDataArray.AsList[i];
                string outputType = outputData.AsDictionary["type"].AsString;
                if (ToolBox.StringCompare(outputType, "flow"))
                {
                    hasFlow = true;
                    break;
                }
            }

            if (hasFlow)
            {
                context.LogInfo("Handling node with the default handler.", true);
                // Can't handle any input values directly, so show message
                // with output choices
                storyOutputPopup.Setup(nodeData.AsDictionary["name"].AsString, string.Empty, context, nodeData);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each visit asks for a value for one non-flow output in order. Once all of them have values,
    /// the node asks for a flow output if it has any, or otherwise pops the call stack.
    /// </summary>
    void PrototypeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // Prototype - simply continue with the next output value
        fsData prototypeData = nodeData.AsDictionary["data"].AsDictionary["node name"];

        bool hasFlow = false;
        int currentOutputNr = 0;
        fsData outputData = fsData.Null;
        fsData outputDataArray = nodeData.AsDictionary["outputs"];
        for (int i = 0; i < outputDataArray.AsList.Count; i++)
        {
            fsData output = outputDataArray.AsList[i];
            string outputType = output.AsDictionary["type"].AsString;
            if (ToolBox.StringCompare(outputType, "flow"))
            {
                hasFlow = true;
            }
            else
            {
                if (currentOutputNr == nextPrototypeNodeOutputIndex)
                {
                    outputData = output;
                }
                currentOutputNr++;
            }
        }

        // Every non-flow output has been given a value by this point.
        if (hasFlow && nextPrototypeNodeOutputIndex == currentOutputNr)
        {
            // Reset current prototype index
            nextPrototypeNodeOutputIndex = 0;

            // There are flow outputs, which we can't deal with, so will have to ask the player what we should go to next
            storyOutputPopup.Setup("Prototype", prototypeData.AsString, context, nodeData);
        }
        else if (nextPrototypeNodeOutputIndex == currentOutputNr)
        {
            // Reset current prototype index
            nextPrototypeNodeOutputIndex = 0;

            // Don't have any flow outputs, we can then go through all the outputs to a set one value
            context.PopCallStack();
        }
        else
        {
            // The placeholder default matches the output's type. Unknown types stay Null.
            fsData varData = fsData.Null;

            // If there are no non-flow outputs, outputData is Null here and this lookup fails.
            string varName = outputData.AsDictionary["name"].AsString;
            string varType = outputData.AsDictionary["type"].AsString;
            if (ToolBox.StringCompare(varType, "bool"))
            {
                varData = new fsData(false);
            }
            else if (ToolBox.StringCompare(varType, "string"))
            {
                varData = new fsData(string.Empty);
            }
            else if (ToolBox.StringCompare(varType, "integer"))
            {
                varData = new fsData(0L);
            }
            else if (ToolBox.StringCompare(varType, "number"))
            {
                varData = new fsData(0.0);
            }

            storyContext = context;
            // switch to 'swap input for output value' mode for prototype node so we can get the value needed for the output given
            fsData outputVariableData = StoryVariableHelper.MakeNodeOutputVariable(nodeData, varName, varType, varData);
            setValuePopup.Setup("Prototype (" + prototypeData.AsString + ")", "Set an output value for the prototype node output named " + varName, outputVariableData, context, nodeData);

            // Setup the next output value to go to in case of 'continue'
            nextPrototypeNodeOutputIndex++;
        }
    }

    void GetVariableHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData dataData = nodeData.AsDictionary["data"];
        string varName = dataData.AsDictionary["variable"].AsString;

        // A variable that is not found stops the story at this node.
        fsData variableData = context.GetVariable(varName);
        // No variable by that name
        if (variableData == fsData.Null)
        {
            return;
        }

        if (showSetValuePopup)
        {
            // Show popup to use the normal value or replace it with a different value
            setValuePopup.Setup("Get Variable", "Gets the story variable named \'" + varName + "\'. Do you want to change it's value?",
                                variableData.AsDictionary["value"], context, nodeData);
            showSetValuePopup = false;
        }
        else
        {
            // Set popup to show again for next time
            showSetValuePopup = true;

            // Pass out the value via the output
            fsData output = nodeData.AsDictionary["outputs"].AsList[0];
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", output.GetDictionaryString("type"), variableData.AsDictionary["value"]);
            // Pop the value so we can continue
            context.PopCallStack();
        }
    }

    void CharacterLoveScoreLevelHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData dataData = nodeData.AsDictionary["data"];
        fsData varData = dataData.AsDictionary["character"];
        fsData variableData = context.GetVariable(varData.AsString);
        if (variableData == fsData.Null)
        {
            return;
        }

        string charId = variableData.AsDictionary["value"].AsString;
        // Character variable values hold numeric character IDs written by SetStoryCharacters.
        int characterGameId = int.Parse(charId);

        Character character = testCharactersList.Find((Character c) => { return c.GetCharacterID() == characterGameId; });
        if (character == null)
        {
            return;
        }

        string info = string.Format("What is the love score level {0} ({1}) has?", varData.AsString, character.GetDisplayName());
        storyOutputPopup.Setup("Character Love Score Level", info, context, nodeData);
    }
}
