/*
 * Runs the ID The Type mini game from inside an NPC conversation. Init takes the game component
 * from a child, or else loads it as a dynamic scene object, then hides it and reads the difficulty
 * once. Story nodes then drive the game. The init node sets up the game and exposes the correct
 * character's type text and the character itself to the story. The game node shows the game and
 * waits for OnGameComplete, which picks the "success" or "fail" output. The correct character
 * stays in the game state's temporary characters from the init node until the story ends.
 */
using UnityEngine;

public class IDTheTypeController : NPCPanicConversationController
{
    private IDTheTypeGame idTheTypeGame;
    private int difficultyLevel;

    public override void Init()
    {
        base.Init();

        idTheTypeGame = GetComponentInChildren<IDTheTypeGame>();
        if (idTheTypeGame == null)
        {
            GameObject prefab = LoadDynamicSceneObject("ID The Type Game");
            if (prefab != null)
            {
                idTheTypeGame = prefab.GetComponent<IDTheTypeGame>();
            }
            else
            {
                Debug.LogError("Failed to load ID the Type game.");
            }
        }

        SceneToolbox.SetActive(idTheTypeGame.gameObject, false);

        MiniGameHelper.SetCharacterAsClient();
        // Difficulty is read once here and passed to both Init and Populate; OnGameComplete asks
        // MiniGameHelper again when it records a win.
        difficultyLevel = MiniGameHelper.GetDifficulty();
    }

    public override void Populate()
    {
        base.Populate();
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character npc)
    {
        base.SetupScriptingVariables(storyContext, client, npc);
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        // Stored so the completion callback can later continue the story from this same node.
        currentStoryContext = context;
        currentNodeData = nodeData;

        if (ToolBox.StringCompare(nodeName, "Init ID The Type Game"))
        {
            idTheTypeGame.Init(difficultyLevel);
            // The type number is appended to the text key prefix, so a type number of 3 gives the
            // key "#stereo03". The looked-up text then gets a lower-case first letter so it can
            // sit inside a sentence.
            string typeString = GameText.GetString("#stereo0" + idTheTypeGame.correctCharacter.outerTypeNumber.ToString());
            typeString = ToolBox.LowerCaseFirst(typeString);
            // put the type of the recipient in a variable for the text
            context.SetVariable("stereotype", typeString);

            // Registered as a temporary character for the rest of the story; OnStoryEnded removes
            // the same object again.
            GameWorld.GameState.temporaryCharacters.Add(idTheTypeGame.correctCharacter);

            StoryVariableHelper.SetCharacterVariableValue(context, "subject", idTheTypeGame.correctCharacter);

            // Only the init node advances at once; the game node below leaves the story waiting
            // until the game reports completion.
            currentStoryContext.GoToDefaultOutput(currentNodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "ID The Type Game"))
        {
            idTheTypeGame.Populate(difficultyLevel);
            // The callback is assigned every time this node runs, replacing any earlier one.
            idTheTypeGame.onGameComplete = OnGameComplete;
        }
        else
        {
            // Any node name not handled here is forwarded to the NPCLocationChatController found
            // on a parent object.
            NPCLocationChatController npcChat = GetComponentInParent<NPCLocationChatController>();
            npcChat.ControllerPrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    private void RunAcrossScreenAnimComplete(string animName)
    {
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    private void OnGameComplete(bool success)
    {
        if (success == true)
        {
            // Wins are recorded under "idType" with the current difficulty before the story moves
            // on; losses record nothing.
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "idType", MiniGameHelper.GetDifficulty());
            currentStoryContext.GoToNamedOutput(currentNodeData, "success");
        }
        else
        {
            currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
        }
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        base.OnStoryEnded(context);

        GameWorld.GameState.temporaryCharacters.Remove(idTheTypeGame.correctCharacter);
    }

}
