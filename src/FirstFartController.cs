/*
 * Runs a multi-round shell game inside a partner conversation story. Init loads the game, hides it
 * and wires its round-complete callback. "Start Game" populates the game, and "Do Next Round"
 * shows and resets it, then waits for the callback. The callback writes the round number as node
 * output and branches to "success" or "fail". "Is Game Finished" compares the round counter with a
 * fixed total of three, and two other nodes play sound effects.
 */
using UnityEngine;

public class FirstFartController : PartnerPanicConversationController {
	ShellGame shellGame;

	int roundNumber;

	int difficultyLevel = 1;

	public override void Init ()
	{
		base.Init ();

		GameObject loadedGame = LoadDynamicSceneObject ("Shell Game");
		if (loadedGame != null) {
			shellGame = loadedGame.GetComponent<ShellGame> ();
			SceneToolbox.SetActive (shellGame.gameObject, false);
			// If the load fails, shellGame stays unset and the game nodes have nothing to drive.
			shellGame.onRoundComplete = OnGameRoundComplete;
		} else {
			Debug.LogError ("Failed to load shell game.");
		}
		MiniGameHelper.SetCharacterAsOtherCharacter ();
		difficultyLevel = MiniGameHelper.GetDifficulty ();
	}

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		string nodeName = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");
		currentStoryContext = context;
		currentNodeData = nodeData;

		if (ToolBox.StringCompare (nodeName, "Start Game")) {
			shellGame.Populate (difficultyLevel);
			context.GoToDefaultOutput (nodeData);
		} else if (ToolBox.StringCompare (nodeName, "Do Next Round")) {
			SceneToolbox.SetActive (shellGame.gameObject, true);
			// Only the first round is reset with swapped false. When roundNumber is 0 it is false;
			// from the second round on it is true.
			bool swapped = roundNumber > 0;
			roundNumber++;
			// No output is chosen here; the story waits for OnGameRoundComplete.
			shellGame.Reset (swapped);
		} else if (ToolBox.StringCompare (nodeName, "Is Game Finished")) {
			int totalRounds = GetTotalRoundsForDifficulty (difficultyLevel);
			// This is an equality test against three, so "yes" comes after the third "Do Next
			// Round".
			if (roundNumber == totalRounds) {
				SceneToolbox.SetActive (shellGame.gameObject, false);
				context.GoToNamedOutput (nodeData, "yes");
			} else {
				context.GoToNamedOutput (nodeData, "no");
			}
		} else if (ToolBox.StringCompare (nodeName, "Pre Fart SFX")) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("pre_fart");
			context.GoToDefaultOutput (nodeData);
		} else if (ToolBox.StringCompare (nodeName, "Fart SFX")) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("fart");
			context.GoToDefaultOutput (nodeData);
		}
	}

	void OnGameRoundComplete (bool success)
	{
		// roundNumber was already incremented by "Do Next Round", so the first round reports 1.
		StoryVariableHelper.MakeNodeOutputVariable (currentNodeData, "roundNumber", StoryVariableHelper.intString, new FullSerializer.fsData ((long)roundNumber));

		SceneToolbox.SetActive (shellGame.gameObject, false);

		if (success) {
			currentStoryContext.GoToNamedOutput (currentNodeData, "success");
		} else {
			currentStoryContext.GoToNamedOutput (currentNodeData, "fail");
		}
	}

	int GetTotalRoundsForDifficulty (int difficulty)
	{
		// The difficulty argument is ignored, so every level plays three rounds.
		return 3;
	}

	/// <summary>
	/// Sets up a random couple as client and other character, makes them partners and gives the
	/// second character a love score of 20.
	/// </summary>
	protected override void CreateTestData ()
	{
		CharacterCreateParameters p1 = new CharacterCreateParameters ();
		CharacterCreateParameters p2 = new CharacterCreateParameters ();
		p1.FullRandom ();
		p2.FullRandom ();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker ();
		CharacterCouple couple = coupleMaker.GetCouple (p1, p2);

		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		GameWorld.GameState.couples.Add (couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld (couple);

		// Marry the player to a spouse.
		CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater ();
		updater.MakePartners (couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		CharacterRelationship playerToFriend = couple.character1.Relationships.GetRelationshipWithCharacter (couple.character2.GetCharacterID ());

		CharacterRelationship friendToPlayer = couple.character2.Relationships.GetRelationshipWithCharacter (couple.character1.GetCharacterID ());
		couple.character2.Relationships.SetLoveScore (20);
	}
}
