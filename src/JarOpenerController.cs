/*
 * Runs the jar opener mini game inside a partner conversation. Init takes the JarOpener from a
 * child, or else loads it as a dynamic scene object, and hides it. SetupScriptingVariables makes
 * the friend the mini-game character and stores a "difficulty" story variable. The init node reads
 * difficulty from its node input, builds a combination sequence and exposes it to the story as
 * "combinationSequence". The game node then populates the game and waits for OnJarGameCompleted,
 * which records wins and follows "success" or "failure". Other nodes fall through to the base
 * handler.
 */
using UnityEngine;

public class JarOpenerController : PartnerPanicConversationController
{
    private JarOpener jarGame;

    public override void Init()
    {
        base.Init();

        jarGame = GetComponentInChildren<JarOpener>();
        if (jarGame == null)
        {
            GameObject prefab = LoadDynamicSceneObject("Jar Opener Game");
            if (prefab != null)
            {
                jarGame = prefab.GetComponent<JarOpener>();
            }
            else
            {
                Debug.LogError("Failed to load Jar Opener Game.");
            }
        }

        SceneToolbox.SetActive(jarGame.gameObject, false);
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;

        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
        if (ToolBox.StringCompare(nodeName, "Init Jar Opener Game"))
        {
            // Difficulty comes from this node's input data, not from MiniGameHelper; the string
            // returned by Init is handed to the story as a variable.
            int difficulty = (int)inputData.AsDictionary["difficulty"].AsInt64;
            string combinationSequence = jarGame.Init(difficulty);
            context.SetVariable("combinationSequence", combinationSequence);
            // The init node continues straight away, so story text can show the sequence before
            // the game node runs.
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Jar Opener Game"))
        {
            // The callback is set before Populate each time the game node runs.
            jarGame.onGameComplete = OnJarGameCompleted;
            int difficulty = (int)inputData.AsDictionary["difficulty"].AsInt64;
            jarGame.Populate();
        }
        else
        {
            base.PrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    public void OnJarGameCompleted(bool success, int movesTaken)
    {
        if (success == true)
        {
            // Only wins are recorded, under "openJar" with MiniGameHelper's current difficulty.
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "openJar", MiniGameHelper.GetDifficulty());
        }

        // The output names here are "success" and "failure"; the number of moves is not used.
        currentStoryContext.GoToNamedOutput(currentNodeData, success == false ? "failure" : "success");
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        base.SetupScriptingVariables(storyContext, client, friend);
        // The friend is set as the mini-game character before the difficulty is read and stored
        // for the story.
        MiniGameHelper.SetCharacter(friend);
        storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
    }

    protected override void CreateTestData()
    {
        // Builds a standalone setup: two fully random characters are paired into a couple and made
        // client and other character. The couple is registered with the world and simulation and
        // made partners at the current game time, and the second character's love score is set to
        // 20.
        CharacterCreateParameters ccp1 = new CharacterCreateParameters();
        CharacterCreateParameters ccp2 = new CharacterCreateParameters();
        ccp1.FullRandom();
        ccp2.FullRandom();

        CharacterCoupleMaker maker = new CharacterCoupleMaker();
        CharacterCouple couple = maker.GetCouple(ccp1, ccp2);
        GameWorld.GameState.client = couple.character1;
        GameWorld.GameState.otherCharacter = couple.character2;
        GameWorld.GameState.couples.Add(couple);
        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
        couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

        couple.character2.Relationships.SetLoveScore(20);
    }
}
