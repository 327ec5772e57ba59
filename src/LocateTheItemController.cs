/*
 * Runs the locate-the-item game through story nodes and choice bubbles. Each "Add Clue" node draws
 * an object of the requested size and a preposition allowed for it from two spreadsheet tables,
 * then stores the pair and outputs the translated clue. When a choice bubble's dataset contains
 * "answer", the size in its last character selects the stored clue. That clue is placed among
 * three distinct random decoys of the same size, the four are shuffled, and each button is tagged
 * "correct" or "wrong". Answering writes "correct" and "chosenAnswer" node outputs. The cheat
 * callback disables two wrong buttons, and a win is recorded when the story ends with "success"
 * set.
 */
using UnityEngine;

//strings    :
// "locate_item_prepositions"
// "locate_item_objects"
public class LocateTheItemController : PartnerPanicConversationController
{
    private LocateTheItemGame locateTheItemGame;
    /// <summary>
    /// Four slots, one per choice button; slot i always holds the text shown on button i, which
    /// OnChoiceAnswered relies on.
    /// </summary>
    private string[] choicesArray;
    private SpreadsheetTable prepositionsTable;
    private SpreadsheetTable objectsTable;
    /// <summary>
    /// cluePrepositions and clueObjects grow together, so index i in both lists belongs to the same
    /// clue.
    /// </summary>
    private BetterList<string> cluePrepositions = new BetterList<string>();
    private BetterList<string> clueObjects = new BetterList<string>();
    private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();
    /// <summary>
    /// Scratch list of row or button indices, shared by GetRandomPrepositionAndObjectForSize and
    /// OnGameCheat and cleared before each use.
    /// </summary>
    private BetterList<int> workingList = new BetterList<int>();

    public override void Init()
    {
        base.Init();

        GameObject prefab = LoadDynamicSceneObject("Locate the Item Game");
        if (prefab != null)
        {
            locateTheItemGame = prefab.GetComponent<LocateTheItemGame>();
            // Populated once at load while hidden; later rounds advance through NextRound in
            // SetupAnswerChoice.
            locateTheItemGame.Populate();
            SceneToolbox.SetActive(locateTheItemGame.gameObject, false);
            locateTheItemGame.onCheat = OnGameCheat;
        }
        else
        {
            Debug.LogError("Failed to load locate item game.");
        }

        prepositionsTable = SpreadsheetDatabase.Instance.GetTable("locate_item_prepositions");
        objectsTable = SpreadsheetDatabase.Instance.GetTable("locate_item_objects");
        choicesArray = new string[4];
    }

    public override void BindNodeHandlers()
    {
        base.BindNodeHandlers();
        // Routes this conversation's choice bubbles through SetupAnswerChoice and
        // OnChoiceAnswered.
        conversationHandler.onChoiceSetup = SetupAnswerChoice;
        conversationHandler.onSetupChoiceAnswered = OnChoiceAnswered;
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        base.SetupScriptingVariables(storyContext, client, friend);
        MiniGameHelper.SetCharacter(friend);
        storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        currentStoryContext = context;
        currentNodeData = nodeData;

        if (ToolBox.StringCompare(nodeName, "Add Clue"))
        {
            string obj = string.Empty;
            string preposition = string.Empty;
            int objectSize = (int)inputData.AsDictionary["objectSize"].AsInt64;
            string prevPreposition = string.Empty;

            // Only the most recent clue is compared, so a new clue may still repeat a preposition
            // from an earlier one.
            if (cluePrepositions.Count > 0)
            {
                prevPreposition = cluePrepositions[cluePrepositions.Count - 1];
            }

            GetRandomPrepositionAndObjectForSize(objectSize, ref preposition, ref obj);

            while (preposition == prevPreposition)
            {
                // if both clues are in the same place, the picture will look garbled
                GetRandomPrepositionAndObjectForSize(objectSize, ref preposition, ref obj);
            }
   
            cluePrepositions.Add(preposition);
            clueObjects.Add(obj);
            string clue = GetClueFromPrepositionAndObject(preposition, obj);
            // The clue is written as an output variable of this node rather than as a story
            // variable.
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "clue", StoryVariableHelper.stringString, new FullSerializer.fsData(clue));

            context.GoToDefaultOutput(nodeData);
        }
    }

    private void GetRandomPrepositionAndObjectForSize(int size, ref string preposition, ref string obj)
    {
        // Picks in two steps: first a random object row of the given size, then a random
        // preposition row allowed for that object.
        workingList.Clear();

        // only one matching object
        for (int i = 1; i < objectsTable.arrayData.Length; i++)// have to skip first row because it is headings
        {
            // Column 2 holds the size as an integer; at least one row must match, since
            // Random.Range(0, Count) excludes its upper bound.
            if (int.Parse(objectsTable.arrayData[i][2]) == size)
            {
                workingList.Add(i);
            }
        }
        int objectIndex = workingList[UnityEngine.Random.Range(0, workingList.Count)];

        obj = objectsTable.arrayData[objectIndex][0];
        // Column 3 flips the meaning of the list in column 4. If column 4 lists A and B, a "yes"
        // row can take every preposition except A and B, and any other row can take only A or B.
        bool canHaveAbove = ToolBox.StringCompare(objectsTable.arrayData[objectIndex][3], "yes");
        string[] possibleProsPositions = ToolBox.GetArrayFromCommaSeperatedString(objectsTable.arrayData[objectIndex][4]);

        // one of the positions that this object can exist in
        workingList.Clear();
        for (int i = 1; i < prepositionsTable.arrayData.Length; i++)// have to skip first row because it is headings
        {
            string pos = prepositionsTable.arrayData[i][0];
            bool containsThisPos = ToolBox.ArrayContains<string>(possibleProsPositions, pos);

            // This is an exclusive-or: a row is kept when exactly one of "listed" and "can have
            // above" is true.
            if ((containsThisPos == false && canHaveAbove == true) || (containsThisPos == true && canHaveAbove == false))
            {
                workingList.Add(i);
            }
        }

        // The index variable is reused for the preposition row drawn from the filtered list.
        objectIndex = workingList[UnityEngine.Random.Range(0, workingList.Count)];
        preposition = prepositionsTable.arrayData[objectIndex][0];
    }

    private string GetClueFromPrepositionAndObject(string preposition, string obj)
    {
        // Both parts are looked up as text keys and joined with a single space.
        return string.Format("{0} {1}", GameText.GetString(preposition), GameText.GetString(obj));
    }

    private void SetupChoicesForSize(UIChoiceBubble bubble, int size)
    {
        // Cleared first so the duplicate check below does not match texts left over from the
        // previous round.
        for (int i = 0; i < choicesArray.Length; i++)
        {
            choicesArray[i] = string.Empty;
        }

        int clueIndex = -1;
        // get position and object for this size clue
        for (int i = 0; i < clueObjects.Count; i++)
        {
            // Finds the first stored clue whose object row has this size; later clues of the same
            // size are ignored.
            objectsTable.TryGetRowByKey(clueObjects[i], ref spreadsheetRow);
            int itemSize = int.Parse(spreadsheetRow.GetValueFromColumnIndex(2));
            if (itemSize == size)
            {
                clueIndex = i;
                break;
            }
        }
        // If no clue has this size, no buttons are shown or tagged, yet SetupAnswerChoice still
        // reports the bubble as handled.
        if (clueIndex > -1)
        {
            string clue = GetClueFromPrepositionAndObject(cluePrepositions[clueIndex], clueObjects[clueIndex]);
            print(clue);

            // correct choice
            choicesArray[0] = clue;

            // other choices
            int choicesAdded = 1;
            string obj = string.Empty;
            string preposition = string.Empty;
            // Decoys use the same size. A candidate whose text equals the correct clue or an
            // earlier decoy is discarded, so the four texts are all different.
            while (choicesAdded < 4)
            {
                GetRandomPrepositionAndObjectForSize(size, ref preposition, ref obj);
                string choice = GetClueFromPrepositionAndObject(preposition, obj);
                if (ToolBox.ArrayContains<string>(choicesArray, choice) == false)
                {
                    choicesArray[choicesAdded] = choice;
                    choicesAdded++;
                }
            }

            // Shuffling comes after filling, so the correct answer's position is random; it is
            // found again below by comparing text.
            ToolBox.Shuffle<string>(choicesArray);

            for (int i = 0; i < choicesArray.Length; i++)
            {
                UIChoiceButton button = bubble.ShowButton(i, choicesArray[i]);
                if (ToolBox.StringCompare(choicesArray[i], clue))
                {
                    // Tags carry the answer state for OnChoiceAnswered and OnGameCheat.
                    button.tag = "correct";
                }
                else
                {
                    button.tag = "wrong";
                }
            }
        }
    }

    private bool SetupAnswerChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
    {
        if (dataset.Contains("answer"))
        {
            // Only the last character is parsed, so the size must be a single digit: a dataset
            // ending in "2" selects size 2.
            int size = int.Parse(dataset.Substring(dataset.Length - 1));
            SetupChoicesForSize(bubble, size);

            // The game advances a round whenever an answer bubble is set up, whether or not a clue
            // was found.
            locateTheItemGame.NextRound();

            return true;
        }

        // Returning false leaves bubbles without "answer" in their dataset to the handler's normal
        // setup.
        return false;
    }

    private void OnChoiceAnswered(UIChoiceBubble bubble, string dataset, FullSerializer.fsData nodeData)
    {
        // The chosen button's tag decides correctness, and its number indexes choicesArray to
        // report the text shown on it.
        bool correct = ToolBox.StringCompare((string)bubble.chosenButton.tag, "correct");
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "correct", StoryVariableHelper.boolString, new FullSerializer.fsData(correct));
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "chosenAnswer", StoryVariableHelper.stringString, new FullSerializer.fsData(choicesArray[bubble.chosenButtonNumber]));

        SceneToolbox.SetActive(locateTheItemGame.gameObject, false);

        // The tag is reset after reading, so the next round's tagging starts over.
        bubble.chosenButton.tag = "default";
    }

    private void OnGameCheat()
    {
        workingList.Clear();
        // Collects only visible buttons tagged "wrong"; with three decoys shown, disabling two
        // leaves the correct answer and one decoy.
        for (int i = 0; i < conversationHandler.choiceBubble.buttons.Length; i++)
        {
            UIChoiceButton button = conversationHandler.choiceBubble.buttons[i];
            if (button.gameObject.activeSelf && ToolBox.StringCompare((string)button.tag, "wrong"))
            {
                workingList.Add(i);
            }
        }

        for(int i = 0; i < 2; i++)
        {
            int index = workingList[UnityEngine.Random.Range(0, workingList.Count)];
            conversationHandler.choiceBubble.buttons[index].SetButtonEnabled(false);
            // The picked value is removed from the list, so the second pass cannot disable the
            // same button again.
            workingList.Remove(index);
        }
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        // The story's "success" variable is read, and a win recorded, before the base class ends
        // the story.
        bool success = context.GetVariableValue("success").AsBool;
        if (success)
        {
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "locateItem", MiniGameHelper.GetDifficulty());
        }
        base.OnStoryEnded(context);
    }

    protected override void CreateTestData()
    {
        // Same standalone setup as the other partner games: a random couple made partners, with
        // the second character's love score set to 20.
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
