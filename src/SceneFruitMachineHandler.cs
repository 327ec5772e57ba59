/*
 * Handles "fruitMachine" story nodes. It clamps the difficulty input, resolves both characters,
 * filters outputs into topics and starts FruitMachine in LoveHandle mode. It subscribes to topic
 * choice and to new-topic checks for one game. The chosen topic is then used as the name of the
 * story output to follow.
 */
using UnityEngine;
using FullSerializer;

public class SceneFruitMachineHandler : SceneNodeHandler
{
	public delegate bool CheckOutputHandler(string outputName, Character client, Character other);

	public delegate bool CheckNewTopicHandler(string topic);

	public FruitMachine fruitMachine;

	public CheckOutputHandler onCheckOutputShouldBeAdded;
    public CheckNewTopicHandler onCheckNewTopic;

    private void Awake()
	{
		Setup(Top.Instance.StoryManager);
	}

	public override void Setup(StoryManager storyManager)
	{
		base.Setup(storyManager);

		SetNodeHandler("fruitMachine", FruitMachineHandler);
	}

	public void FruitMachineHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;

		// Get difficulty level, clamped between 1 and 3
		int difficulty = (int) inputData.AsDictionary["difficultyLevel"].AsInt64;
		// Clamped to 1 to 3: an input of 0 becomes 1 and 5 becomes 3.
		if (difficulty < 1)
		{
			difficulty = 1;
		}
		else if (difficulty > 3)
		{
			difficulty = 3;
		}

		// Get client and other characters
		var client = nodeData.AsDictionary["data"].AsDictionary["client"];
		var clientCharacter = CharacterNodeHandler.GetCharacter(client.AsString, context);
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
		// Reverse order, custom callback first, then boolean input flags of the same name.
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

        // Both subscriptions are removed together when a topic is chosen.
        fruitMachine.onTopicChosen += OnTopicChosen;
		fruitMachine.onCheckNewTopic += CheckNewTopic;
        fruitMachine.Populate(validOutputs, difficulty, FruitMachineMode.LoveHandle);
	}

    public bool CheckNewTopic(string topic)
    {
		// Forwards the machine's new-topic query; onCheckNewTopic is invoked without a null check,
		// so it must be set while a game runs.
		return onCheckNewTopic(topic);
    }

	private void OnTopicChosen(string topic)
	{
		// Unhooking before continuing keeps subscriptions from piling up on the next fruitMachine
		// node.
		UnhookHandlers();
		currentStoryContext.GoToNamedOutput(currentNodeData, topic);
	}

	private void UnhookHandlers()
	{
		fruitMachine.onTopicChosen -= OnTopicChosen;
		fruitMachine.onCheckNewTopic -= CheckNewTopic;
	}
}
