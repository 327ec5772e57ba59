/*
 * Connects a story conversation to the smoothie mini-game. Init finds the game among this object's
 * children, or loads it by name, and hides it. When the story reaches a node named "Start Smoothie
 * Game", the handler remembers that node, registers OnGameCompleted as the game's callback and
 * populates the game with the node's difficulty input. When the game finishes, a win is recorded
 * and the story leaves the stored node by its "success" or "failure" output.
 * SetupScriptingVariables publishes a "difficulty" story variable, and CreateTestData builds a
 * random partnered couple for standalone runs.
 */
using System;
using UnityEngine;

public class SmoothieMakerController : PartnerPanicConversationController
{
	SmoothieMaker smoothieGame;

	public override void Init()
	{
		base.Init ();

		// A child instance is used first; the named scene object is loaded dynamically only when
		// no child holds a SmoothieMaker.
		smoothieGame = GetComponentInChildren<SmoothieMaker>();
		//load if GameObject is not present
		if(smoothieGame == null)
		{
			GameObject smoothieObject = LoadDynamicSceneObject("Smoothie Maker Game");
			if(smoothieObject!=null)
			{
				smoothieGame = smoothieObject.GetComponent<SmoothieMaker>();
			}
			else
			{
				Debug.LogError("Failed to load Smoothie Maker Game.");
			}
		}
		
		// The game starts hidden and is only driven later, from PrototypeNodeHandler.
		SceneToolbox.SetActive(smoothieGame.gameObject, false);
	}

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		// These are kept because OnGameCompleted runs later through the callback and must route
		// the story from this same node.
		currentStoryContext = context;
		currentNodeData = nodeData;

		string nodeName = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");

		if (ToolBox.StringCompare(nodeName, "Start Smoothie Game"))
		{
			// Assignment replaces any earlier callback, so only OnGameCompleted receives this
			// game's result.
			smoothieGame.onGameComplete = new Action<bool, int>(OnGameCompleted);
			// The input value is read as a 64-bit integer and narrowed to int.
			int difficulty  = (int)inputData.AsDictionary["difficulty"].AsInt64;
			
			smoothieGame.Populate(difficulty);
		}
		else
		{
			//if name is not matched - pass node data to parent controller
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	public void OnGameCompleted(bool success, int movesTaken)
	{
		if(success)
		{
			// Only a win is recorded, under "smoothie", using the difficulty MiniGameHelper
			// reports now rather than the node's difficulty input.
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "smoothie", MiniGameHelper.GetDifficulty());
		}
		
		// movesTaken plays no part here; false leaves by "failure" and true by "success".
		currentStoryContext.GoToNamedOutput(currentNodeData, success == false ? "failure" : "success");
	}
	
	protected override void SetupScriptingVariables (StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables (storyContext, client, friend);
		// The friend is handed to MiniGameHelper before GetDifficulty is read, so the published
		// difficulty is read after that character is set.
		MiniGameHelper.SetCharacter(friend);
		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
	}

	protected override void CreateTestData ()
	{
		// Both characters are fully random; they become the client and other character, are added
		// to the world and made partners at the current game time, and the second one's love score
		// is set to 20.
		CharacterCreateParameters character1Parameters = new CharacterCreateParameters ();
		CharacterCreateParameters character2Parameters = new CharacterCreateParameters ();
		
		character1Parameters.FullRandom ();
		character2Parameters.FullRandom ();
		
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker ();
		
		CharacterCouple couple = coupleMaker.GetCouple(character1Parameters, character2Parameters);
		
		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;
		
		GameWorld.GameState.couples.Add (couple);

		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater ();
		
		relationshipUpdater.MakePartners (
			couple.character1,
			couple.character2,
			GameWorld.GameTime.CurrentDateTime,
			ActivityHelper.characterScoring);
		
		couple.character1.Relationships.GetRelationshipWithCharacter (couple.character2.GetCharacterID ());
		couple.character2.Relationships.GetRelationshipWithCharacter (couple.character1.GetCharacterID ());
		couple.character2.Relationships.SetLoveScore (20);
	}
}
