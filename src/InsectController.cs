/*
 * Runs the hidden insects mini game inside a partner conversation. Init loads the game as a
 * dynamic scene object, hides it, hooks its completion callback once and reads the difficulty. The
 * "Hidden Insects" node only populates the game and leaves the story waiting. OnGameComplete then
 * records a win and follows the "success" or "fail" output of the stored node. Any other node name
 * is sent to the conversation handler's output chooser.
 */
using UnityEngine;

public class InsectController : PartnerPanicConversationController
{
    private HiddenInsectsGame insectGame;
    private int difficultyLevel;

    public override void Init()
    {
        base.Init();

        GameObject prefab = LoadDynamicSceneObject("Hidden Insects Game");
        if (prefab != null)
        {
            insectGame = prefab.GetComponent<HiddenInsectsGame>();
            SceneToolbox.SetActive(insectGame.gameObject, false);
            // Hooked once at load, so every round reports to the same OnGameComplete.
            insectGame.onGameComplete = OnGameComplete;
        }
        else
        {
            Debug.LogError("Failed to load insect game.");
        }

        MiniGameHelper.SetCharacterAsClient();
        difficultyLevel = MiniGameHelper.GetDifficulty();
    }

    private void OnGameComplete(bool success)
    {
        if (success == true)
        {
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "insects", MiniGameHelper.GetDifficulty());
            currentStoryContext.GoToNamedOutput(currentNodeData, "success");
        }
        else
        {
            currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
        }
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        // Kept so OnGameComplete can pick an output of the node that started the game.
        currentStoryContext = context;
        currentNodeData = nodeData;

        if (ToolBox.StringCompare(nodeName, "Hidden Insects"))
        {
            // No output is taken here; the story only continues when the game calls
            // OnGameComplete.
            insectGame.Populate(difficultyLevel);
        }
        else
        {
            // Nodes with other names get their outputs chosen through the conversation handler,
            // set up as a "Prototype" node.
            conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
        }
    }
}
