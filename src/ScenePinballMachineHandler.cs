/*
 * When a story reaches a "pinballMachine" node, this handler reads the difficulty, finds or loads
 * a pinball machine, hides it, populates it and listens for the game to end. It stores the story
 * context and node data when the node runs, and reads them back when the game completes to pick
 * the node's "success" or "failure" output.
 */
using UnityEngine;
using FullSerializer;

public class ScenePinballMachineHandler : SceneNodeHandler
{
    private PinballMachine pinballMachine;

    #region Unity Functions
    void Awake()
    {
        Setup(Top.Instance.StoryManager);
    }
    #endregion
    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        SetNodeHandler("pinballMachine", PinballMachineHandler);
    }

    public void PinballMachineHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // These are kept so OnGameComplete, which runs later, can pick the output on the right
        // node.
        currentStoryContext = context;
        currentNodeData = nodeData;

        int difficultyLevel = (int)inputData.AsDictionary["difficultyLevel"].AsInt64;

        // A value of 5 becomes 3 and 0 becomes 1.
        difficultyLevel = Mathf.Clamp(difficultyLevel, 1, 3);

        pinballMachine = GetComponentInChildren<PinballMachine>();
        LocationSceneRoot locationSceneRoot = GetComponentInParent<LocationSceneRoot>();
		if (pinballMachine == null)
        {
            GameObject pinballMachineObject = SceneToolbox.LoadDynamicSceneObject("Pinball Machine", gameObject, locationSceneRoot.mainCamera);
            if (pinballMachineObject != null)
            {
                pinballMachine = pinballMachineObject.GetComponent<PinballMachine>();
            }
            else
            {
                Debug.LogError("Failed to load Pinball Machine.");
            }
        }

        SceneToolbox.SetActive(pinballMachine.gameObject, false);

        pinballMachine.Populate(difficultyLevel);

        // Removing the handler before adding it keeps a single subscription when the node runs
        // again on the same machine.
        UnhookHandlers();
        pinballMachine.onGameComplete += OnGameComplete;
    }

    private void OnGameComplete(bool success, int ballsLost)
    {
        currentStoryContext.GoToNamedOutput(currentNodeData, success ? "success" : "failure");
    }

    private void UnhookHandlers()
    {
        pinballMachine.onGameComplete -= OnGameComplete;
    }
}
