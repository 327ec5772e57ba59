/*
 * Handles story nodes of type "bingoBalls". It reads the client and the other character from the
 * node, filters the node's outputs into candidate topics and hands them to BingoBallsMachine. The
 * choice comes back through onTopicChosen, which hides the machine, unsubscribes and continues the
 * story through the output named after the topic. The context and node from the call are kept so
 * that the callback knows where to continue.
 */
using FullSerializer;
using UnityEngine;

public class SceneBingoBallsHandler : SceneNodeHandler {
    public delegate bool CheckOutputHandler(string outputName, Character client, Character other);

    public delegate bool CheckNewTopicHandler(string topic);

    public BingoBallsMachine bingoBalls;

    public CheckOutputHandler onCheckOutputShouldBeAdded;

    private void Awake()
    {
        // Registers with the global story manager when the object wakes.
        Setup(Top.Instance.StoryManager);
    }

    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        SetNodeHandler("bingoBalls", EggMachineHandler);
    }

    public void EggMachineHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;

        // Get client and other characters
        var client = nodeData.AsDictionary["data"].AsDictionary["client"];
        var clientCharacter = CharacterNodeHandler.GetCharacter(client.AsString, context);
        // A missing character ends the handler before the machine is populated or subscribed to.
        if (clientCharacter == null)
        {
            return;
        }

        // Get other character
        var other = nodeData.AsDictionary["data"].AsDictionary["otherCharacter"];
        var otherCharacter = CharacterNodeHandler.GetCharacter(other.AsString, context);
        if (otherCharacter == null)
        {
            return;
        }

        // Go through outputs
        var outputsFSData = nodeData.AsDictionary["outputs"];
        var validOutputs = new BetterList<string>();
        // Walking backwards leaves validOutputs in reverse node order.
        for (var i = outputsFSData.AsList.Count - 1; i >= 0; i--)
        {
            var outputName = outputsFSData.AsList[i].AsDictionary["name"].AsString;
            var include = true;

            // Allow custom condition
            if (onCheckOutputShouldBeAdded != null)
            {
                include = onCheckOutputShouldBeAdded(outputName, clientCharacter, otherCharacter);
            }
            // Check whether the output should be included
            else if (inputData.AsDictionary.ContainsKey(outputName) && inputData.AsDictionary[outputName].IsBool)
            {
                include = inputData.AsDictionary[outputName].AsBool;
            }

            // Add if should be added
            if (include)
            {
                validOutputs.Add(outputName);
            }
        }

        // Hard coded ignored topics for engagement date
        BetterList<string> ignoredTopics = null;
        // These five topics are passed as ignored only for a client in the first couple with no
        // engagements yet; otherwise ignoredTopics stays null.
        if (GameWorld.GameState.IsCharacterInFirstCouple(GameWorld.GameState.client)
        && GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalEngagements, null) == 0)
        {
            ignoredTopics = new BetterList<string>();
            ignoredTopics.Add("activity");
            ignoredTopics.Add("organisation");
            ignoredTopics.Add("social");
            ignoredTopics.Add("tradition");
            ignoredTopics.Add("spiciness");
        }

        //Setup Bingo balls
        bingoBalls.onTopicChosen += OnTopicChosen;
        bingoBalls.Populate(validOutputs, ignoredTopics);
    }

    private void OnTopicChosen(string topic)
    {
        bingoBalls.Hide();

        UnhookHandlers();
        currentStoryContext.GoToNamedOutput(currentNodeData, topic);
    }

    private void UnhookHandlers()
    {
        bingoBalls.onTopicChosen -= OnTopicChosen;
    }
}
