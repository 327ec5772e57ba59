/*
 * Connects a story conversation to the Rotate'n'Fix wire puzzle. Init finds the puzzle among this
 * object's children, or loads it by name, and then hides it. A story node named "Rotate'n'Fix
 * Game" registers the completion callback, turns the node's difficulty into wrong and total piece
 * counts, applies the skin and populates the puzzle. The stored context and node let
 * OnWireGameCompleted record a win and send the story out by "success" or "failure".
 * SetupScriptingVariables publishes a "difficulty" variable, and CreateTestData builds a random
 * partnered couple.
 */
using System;
using UnityEngine;

public class WireWorriesController : PartnerPanicConversationController
{
	RotateNFix rotateGame;

    public override void Init()
    {
        base.Init();

        // A child instance is used first; the puzzle is loaded dynamically only when no child
        // holds a RotateNFix.
        rotateGame = GetComponentInChildren<RotateNFix>();
        //load if GameObject is not present
        if (rotateGame == null)
        {
            GameObject gameObject = LoadDynamicSceneObject("Rotate'n'Fix Game");
            if (gameObject != null)
            {
				rotateGame = gameObject.GetComponent<RotateNFix>();
				// Straight pieces are switched off only for a dynamically loaded puzzle; a child
				// instance keeps its own setting.
				rotateGame.canGenerateStraightPieces = false;
            }
            else
            {
                Debug.LogError("Failed to load Rotate'n'Fix game.");
                // When loading fails, Init returns before hiding anything.
                return;
            }
        }

		SceneToolbox.SetActive(rotateGame.gameObject, false);
    }

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		// These are kept because OnWireGameCompleted runs later through the callback and must
		// route the story from this same node.
		currentStoryContext = context;
		currentNodeData = nodeData;

		string name = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");

		if (ToolBox.StringCompare(name, "Rotate'n'Fix Game"))
		{
			rotateGame.onGameComplete = new Action<bool, int>(OnWireGameCompleted);
			int difficulty  = (int)inputData.AsDictionary["difficulty"].AsInt64;

			// Both counts stay 0 for any difficulty outside 0 to 4, and Populate then receives
			// zero pieces.
			int wrongPiecesCount = 0;
			int piecesCount = 0;

			//calculate pieces count for difficulty
			switch(difficulty)
			{
				// There are three tiers, and the total is always the wrong count plus two:
				// difficulties 0 and 1 give 4 wrong of 6, difficulty 2 gives 6 of 8, and
				// difficulties 3 and 4 give 8 of 10.
				case 0:
				case 1:
					wrongPiecesCount = 4;
					piecesCount = wrongPiecesCount + 2;
					break;
				case 2:
					wrongPiecesCount = 6;
					piecesCount = wrongPiecesCount + 2;
					break;
				case 3:
				case 4:
					wrongPiecesCount = 8;
					piecesCount = wrongPiecesCount + 2;
					break;
			}

			// The skin named in the node input is applied before the puzzle is populated.
			string skin = inputData.AsDictionary["skin"].AsString;
			rotateGame.SetSkin(skin);
			rotateGame.Populate(wrongPiecesCount, piecesCount, difficulty);
		}
		else
		{
			//if name is not matched - pass node data to parent controller
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}
	
	public void OnWireGameCompleted(bool success, int movesTaken)
	{
		if(success)
		{
			// Only a win is recorded, under "wireWorries", using MiniGameHelper's current
			// difficulty rather than the node's difficulty input.
			GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "wireWorries", MiniGameHelper.GetDifficulty());
		}
		
		// movesTaken plays no part here; false leaves by "failure" and true by "success".
		currentStoryContext.GoToNamedOutput(currentNodeData, success == false ? "failure" : "success");
	}

	protected override void SetupScriptingVariables (StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables (storyContext, client, friend);
		// The friend is set on MiniGameHelper before the difficulty is read and stored as the
		// story variable.
		MiniGameHelper.SetCharacter(friend);
		storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
	}
	
	protected override void CreateTestData ()
	{
		// This builds the same random couple as the smoothie controller: client and other
		// character, added to the world, made partners at the current game time, with the second
		// character's love score set to 20.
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
