using System;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The main story object that handles story events. There are some universal
/// node types, but for more specialized nodes and behaviour there are multiple
/// ways to override the core behaviour of the node types.
/// StoryManager.SetNodeHandler allows you to set up a method to handle one node types in the game, so for example
/// you could handle the "show player choice" node type. This is the lowest level option, as if something handles
/// the story node the callback you set can never be called.
/// SetProcessNodeHandler overrides the story system, so the story nodes don't process themselves, instead
/// you need to decide how to do it. This is the best option if you are manually triggering the story node for example
/// showing the start of story animation.
/// The StoryEnded callback is for when a story reaches an end node. You must setup something to end the story.
/// </summary>
public class StoryContext
{
	/// <summary>
	/// Root folder under Resources that every story path is resolved from.
	/// </summary>
	private const string STORY_PATH_ROOT = "Stories/";


	public static bool logStoryFlow = false;

	public delegate void StoryEndedHandler(StoryContext context);
	public StoryEndedHandler StoryEnded = null;

	public ProcessStoryNodeHandlerBool DefaultNodeHandler = null;

	//The name of the story.
	public string StoryName { get; private set; }

	public StoryManager StoryManager { get; private set; }

	private Dictionary<string, ProcessStoryNodeHandler> nodeHandlersDict = new Dictionary<string, ProcessStoryNodeHandler>();

	//Runtime data that supports the story.
	private fsData currentNodeData = null;
	private fsData nodesData = null;
	private fsData resourcesData = null;
	private fsData variablesData = null;

	private Stack<fsData> nodeCallStack = new Stack<fsData>();
	private fsData stackInputData = fsData.CreateDictionary();

	//Sorted list based on variable name length. if we do a straight replace we might replace the wrong variable
	//for example @Partner and @Partner^Name would both get replaced, the caret taking the "^Name" off at the end
	//so do them in decreasing length to fix this
	private List<fsData> sortedVariablesList = new List<fsData>();

	/// <summary>
	/// Loads the story from a path relative to the resources folder.
	/// manager can be used to override the main story manager when running a story. This effectivley lets you do custom behaviour
	/// when running the story. You really really must make sure that the manager passed in calls story.Init and then adds in 
	/// handlers, otherwise there will be no way to process the nodes.
	/// </summary>
	/// <param name="path">Path.</param>
	public void LoadStory(string path, StoryManager manager)
	{

		nodeHandlersDict.Clear();
		nodeCallStack.Clear();

		StoryName = Path.GetFileNameWithoutExtension(path);
		StoryManager = manager;

		// The asset is expected in a folder named after itself, so "Chapter1/Intro" loads
		// "Stories/Chapter1/Intro/Intro".
		string finalPath = STORY_PATH_ROOT + path + "/" + StoryName;

		TextAsset storyAsset = Resources.Load(finalPath) as TextAsset;

		fsData dataBase = fsJsonParser.Parse(storyAsset.text);
		nodesData = dataBase.AsDictionary["nodes"];
		resourcesData = dataBase.AsDictionary["resources"];
		variablesData = dataBase.AsDictionary["variables"];

		sortedVariablesList.Clear();
		sortedVariablesList.AddRange(variablesData.AsList);
		// Sorts longest name first so a short name that prefixes a longer one cannot replace part
		// of it. With "Partner" and "PartnerPet", "@PartnerPet" is replaced before "@Partner" is
		// tried.
		sortedVariablesList.Sort((varA, varB) =>
		{
			string nameA = varA.GetDictionaryString("name");
			string nameB = varB.GetDictionaryString("name");
			return nameB.Length.CompareTo(nameA.Length);
		});


		//find start node
		currentNodeData = null;
		// The start node must have id "0" and name "start". Otherwise currentNodeData stays null
		// and Start has no node to process.
		if (nodesData.AsDictionary.ContainsKey("0"))
		{
			fsData data = nodesData.AsDictionary["0"];
			if (data.AsDictionary["name"].AsString.StringCompare("start"))
				currentNodeData = data;
		}

		if (currentNodeData == null)
		{
			Debug.Log("Error loading story " + StoryName + ". No start node found");
		}

	}

	//Starts this story.
	public void Start()
	{
		//always start from node 0
		ProcessNode(currentNodeData);
	}

	/// <summary>
	/// When a node is triggered, call this. The node's inputs are processed so that any data that the node needs
	/// is passed in nodeData.inputs. After that, the main HandleNode function is called which decides what nodes to run.
	/// </summary>
	/// <param name="nodeData">Node data.</param>
	public void ProcessNode(fsData nodeData)
	{
		//do this before we add the next node to the call stack
		//if it is a data node it will get called straight away, in turn the original node will
		//be placed on the call stack and processed.
		int currentResolveLength = nodeCallStack.Count;
		// Only the outermost call, entered with an empty stack, handles a node. Nested calls for
		// data inputs only push onto the stack. The outermost call then handles whatever was
		// pushed last, and the nodes below it are reached through PopCallStack.
		nodeCallStack.Push(nodeData);

		//resolve inputs
		if (nodeData.AsDictionary.ContainsKey("inputs"))
		{
			fsData inputList = nodeData.AsDictionary["inputs"];
			for (int i = 0; i < inputList.AsList.Count; ++i)
			{
				fsData inputData = inputList.AsList[i];
				if (!inputData.AsDictionary["type"].AsString.StringCompare("flow"))
				{
					if (inputData.AsDictionary.ContainsKey("targetNode"))
					{
						string targetNodeId = inputData.AsDictionary["targetNode"].AsString;
						fsData connectedNodeData = nodesData.AsDictionary[targetNodeId];

						// Flow nodes are never re-run to supply data. They must already have
						// written their "out" values when they were handled.
						if (!IsFlowNode(connectedNodeData))
							ProcessNode(connectedNodeData);
						else
						{
							if (!connectedNodeData.AsDictionary.ContainsKey("out"))
								LogError("Trying to get input data from a flow node that hasn't been handled already. Node id is " + connectedNodeData.GetDictionaryString("id"));
						}
					}
				}
			}
		}

		//call the resolve stack to resolve our inputs
		if (currentResolveLength == 0)
		{
			HandleNode(nodeCallStack.Pop());
		}
	}

	/// <summary>
	/// This is the main function that actually figures out what to do with a node. This is called after any connected nodes
	/// that are needed as inputs have been processed (in non-flow nodes).
	/// </summary>
	/// <param name="nodeData">Node data.</param>
	public void HandleNode(fsData nodeData)
	{
		string nodeName = nodeData.AsDictionary["name"].AsString;

        //found a node to process, build up input data
        if (logStoryFlow)
        {
            string id = nodeData.AsDictionary["id"].AsString;

            if (nodeName.StringCompare("prototype"))
            {
                string prototypeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
                Debug.Log(string.Format("{0} - handling node id {1} ({2} - {3})", StoryName, id, nodeName, prototypeName));
            }
            else Debug.Log(string.Format("{0} - handling node id {1} ({2})", StoryName, id, nodeName));
        }

		currentNodeData = nodeData;
		// One dictionary is reused for every node. A handler must copy anything it needs before
		// the next node is handled.
		stackInputData.AsDictionary.Clear();


		if (nodeData.AsDictionary.ContainsKey("inputs"))
		{
			fsData inputList = nodeData.AsDictionary["inputs"];
			for (int i = 0; i < inputList.AsList.Count; ++i)
			{
				fsData inputData = inputList.AsList[i];
				string dataType = inputData.GetDictionaryString("type");
				if (!dataType.StringCompare("flow"))
				{
					if (inputData.AsDictionary.ContainsKey("targetNode")) //get the data from the connected node and it's series of inputs.
					{
						string targetNodeId = inputData.GetDictionaryString("targetNode");
						if (nodesData.AsDictionary.ContainsKey(targetNodeId))
						{
							fsData connectedNodeData = nodesData.AsDictionary[targetNodeId];
							string targetOutputName = inputData.GetDictionaryString("target");
							fsData connectedValue = StoryVariableHelper.GetNodeOutputValue(connectedNodeData, targetOutputName, dataType);

							//check and see if it has a value we can use
							if (connectedValue != fsData.Null)
							{
								// Dictionary.Add throws if two inputs on the node share a name.
								stackInputData.AsDictionary.Add(inputData.GetDictionaryString("name"), connectedValue);
							}

						}
					}
					else if (inputData.AsDictionary.ContainsKey("value") && !inputData.AsDictionary["type"].AsString.StringCompare("character")) //data is in this node, character nodes just ids, so version uses the variable value
					{
						stackInputData.AsDictionary.Add(inputData.GetDictionaryString("name"), new fsData(inputData.AsDictionary["value"]));
					}
					else //some kind of error creating the graph, just make some defaults if possible
					{
						string name = inputData.AsDictionary["name"].AsString;
						if (inputData.AsDictionary["type"].AsString.StringCompare("bool"))
						{
							stackInputData.AsDictionary.Add(name, new fsData(false));
						}
						else if (inputData.AsDictionary["type"].AsString.StringCompare("integer"))
						{
							stackInputData.AsDictionary.Add(name, new fsData(0L));
						}
						else if (inputData.AsDictionary["type"].AsString.StringCompare("number"))
						{
							stackInputData.AsDictionary.Add(name, new fsData(0.0));
						}
						else
						{
							stackInputData.AsDictionary.Add(name, new fsData(string.Empty));
						}
					}

				}
			}
		}

		//dispatch off to the appropriate processor for this node.
		if (nodeHandlersDict.ContainsKey(nodeName))
		{
			ProcessStoryNodeHandler handler = nodeHandlersDict[nodeName];
			handler.Invoke(this, nodeData, stackInputData);
		}
		else if (!StoryManager.HandleNode(this, nodeData, stackInputData))
		{
			if (DefaultNodeHandler != null)
			{
				// The story only moves on when a handler calls GoToNamedOutput, JumpToNode or
				// PopCallStack. If nothing handles the node, the story stops here.
				if(!DefaultNodeHandler.Invoke(this, nodeData, stackInputData)) LogError("Default node handler could not handle this node type. Story is stalled.");
			}
			else
			{
				LogError("No handler has been set up for this node type. Story is stalled.");
			}

		}

	}

	/// <summary>
	/// Find a node in the story file based on a query function.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public fsData FindNode(Func<fsData, bool> callback)
	{
		// Returns the first match in dictionary enumeration order, or fsData.Null when nothing
		// matches.
		foreach(KeyValuePair<string, fsData> item in nodesData.AsDictionary)
		{
			fsData testingData = item.Value;
			if(callback(testingData) == true)
			{
				return testingData;
			}
		}

		return fsData.Null;
	}

	/// <summary>
	/// Similar to the connectors on nodes in processing systems, this lets
	/// us do a similar thing, jumping backwards through the list without
	/// having to know exactly what we're doing.
	/// </summary>
	public void PopCallStack()
	{
		if (nodeCallStack.Count > 0)
		{
			HandleNode(nodeCallStack.Pop());
		}
		else
		{
			Debug.LogError("Continue stack called with an empty stack on story " + StoryName);
		}

	}

	/// <summary>
	/// Continue the story down the default path associated with the node.
	/// </summary>
	public void GoToDefaultOutput(fsData nodeData)
	{
		GoToNamedOutput(nodeData, "default");
	}

	/// <summary>
	/// Lets us navigate the story down a node, connected along the named output.
	/// </summary>
	public void GoToNamedOutput(fsData nodeData, string outputName)
	{
		string nodeName = nodeData.AsDictionary["name"].AsString;
		if (nodeData.AsDictionary.ContainsKey("outputs"))
		{
			fsData outputList = nodeData.AsDictionary["outputs"];
			for (int outputCounter = 0; outputCounter < outputList.AsList.Count; ++outputCounter)
			{
				fsData outputData = outputList.AsList[outputCounter];
				// The first output whose name matches and whose type is flow is followed. A
				// non-flow output with the same name is logged and the search continues.
				if (outputData.AsDictionary["name"].AsString.StringCompare(outputName))
				{
					if (outputData.AsDictionary["type"].AsString.StringCompare("flow"))
					{
						if (!outputData.AsDictionary.ContainsKey("targetNode"))
						{
							Debug.Log(nodeName + " tried to use output " + outputName + " but it does not have a target node. Story is stalled.");
							break;
						}
						string connectedNodeId = outputData.AsDictionary["targetNode"].AsString;
						if (nodesData.AsDictionary.ContainsKey(connectedNodeId))
						{
							//lets just process this new node, rather than push a continue onto this old one.
							fsData connectedNodeData = nodesData.AsDictionary[connectedNodeId];

							currentNodeData = connectedNodeData;

							// Following an output starts a fresh ProcessNode chain. The previous
							// node is not kept on the call stack.
							ProcessNode(connectedNodeData);
						}
						else
						{
							Debug.Log("Could not follow output from node " + nodeName + " with id " + connectedNodeId + " as it does not exist.");
						}

						break;
					}
					else
					{
						Debug.Log(nodeName + " tried to use output " + outputName + " but it is not a flow output.");
					}
				}
			}
		}
		else
		{
			Debug.Log(nodeName + " cannot use output " + outputName + " because it has no outputs.");
		}

	}

	/// <summary>
	/// This will trigger the "Story Ended" event on the story.
	/// </summary>
	public void EndStory()
	{
		if (StoryEnded != null)
			StoryEnded(this);
	}

	/// <summary>
	/// Sets the process node handler for a specific type of story node, overriding the behaviour
	/// to handle it. Doing this will mean the story has no way to proceed by itself
	/// you'll need to manually call nextnode if you want to continue. You can reset things to the
	/// way they were by calling remove and then reprocess the node to set it running again.
	/// </summary>
	/// <param name="nodeName">Node name.</param>
	/// <param name="handler">Handler.</param>
	public void SetProcessNodeHandler(string nodeName, ProcessStoryNodeHandler handler)
	{
		// Replaces any existing override for this node name. While it is set, StoryManager and
		// DefaultNodeHandler never see this node type.
		nodeHandlersDict[nodeName] = handler;
	}

	/// <summary>
	/// Remove override so the story node can be processed normally.
	/// </summary>
	public void ClearProcessNodeHandler(string nodeName)
	{
		nodeHandlersDict.Remove(nodeName);
	}

    public bool SetVariable(string variableName, int value) { return SetVariableImpl(variableName, value); }
    public bool SetVariable(string variableName, long value) { return SetVariableImpl(variableName, value); }
    public bool SetVariable(string variableName, double value) { return SetVariableImpl(variableName, value); }
    public bool SetVariable(string variableName, float value) { return SetVariableImpl(variableName, value); }
    public bool SetVariable(string variableName, string value) { return SetVariableImpl(variableName, value); }
    public bool SetVariable(string variableName, bool value) { return SetVariableImpl(variableName, value); }

    /// <summary>
    /// The stored value keeps its JSON kind, and only matching C# types are accepted. int widens to
    /// long and float widens to double. An unknown name or a mismatched type returns false and
    /// leaves the value unchanged.
    /// </summary>
    private bool SetVariableImpl(string variableName, object value)
    {
        fsData variableData = GetVariable(variableName);

        if (variableData.IsNull)
            return false;

        fsData valueData = variableData.AsDictionary["value"];

        if (valueData.IsBool && value is bool)
            valueData.Set((bool)value);
        else if (valueData.IsString && value is string)
            valueData.Set((string)value);
        else if (valueData.IsInt64 && value is long)
            valueData.Set((long)value);
        else if (valueData.IsInt64 && value is int)
            valueData.Set((long)((int)value));
        else if (valueData.IsDouble && (value is float || value is double))
            valueData.Set(Convert.ToDouble(value));
        else
        {
            Debug.Log(string.Format("Tried to set value of variable {0} to {1}, which is the incorrect type ({2} expected).", variableData.AsDictionary["name"].AsString, value.ToString(), variableData.AsDictionary["value"].Type));
            return false;
        }

        return true;
    }

	public fsData GetVariable(string varName)
	{
		for (int i = 0; i < variablesData.AsList.Count; i++)
		{
			fsData testingData = variablesData.AsList[i];
			// Returns the first variable with this name, or fsData.Null.
			if (testingData.AsDictionary["name"].AsString.StringCompare(varName))
				return testingData;
		}

		return fsData.Null;
	}

	/// <summary>
	/// The returned value is the entry inside the variable itself, so changes to it change the
	/// story variable.
	/// </summary>
	public fsData GetVariableValue(string varName)
	{
		fsData varValue = fsData.Null;
		fsData varObj = GetVariable(varName);
		if (varObj != fsData.Null)
		{
			varValue = varObj.AsDictionary["value"];
		}
		return varValue;
	}

	/// <summary>
	/// Return a list with references to all variables of a given type.
	/// </summary>
	/// <returns>The list of variables by type.</returns>
	/// <param name="varType">Variable type.</param>
	public List<fsData> GetListOfVariablesByType(string varType)
	{
		List<fsData> varsList = new List<fsData>();

		for (int i = 0; i < variablesData.AsList.Count; i++)
		{
			fsData testingData = variablesData.AsList[i];
			if (testingData.AsDictionary["type"].AsString.StringCompare(varType))
				varsList.Add(testingData);
		}

		return varsList;
	}

	public fsData GetResource(string resourceId)
	{
		if(resourcesData.AsDictionary.ContainsKey(resourceId))
		{
			return resourcesData.AsDictionary[resourceId];
		}

		return fsData.Null;
	}

	/// <summary>
	/// Lets you log out with some debug text.
	/// </summary>
	public void LogInfo(string text, bool isFatal = true)
	{
		// Reads currentNodeData, so a node must have been loaded or handled before calling this.
		string message = string.Format("Story Info ({0}) - Node {1} / ({2}) - {3}", StoryName, currentNodeData.AsDictionary["id"], currentNodeData.AsDictionary["name"], text);
		Debug.Log(message);
	}

	public void LogError(string text, bool isFatal = true)
	{
		string message = string.Format("Story Error ({0}) - Node {1} / ({2}) - {3}", StoryName, currentNodeData.AsDictionary["id"], currentNodeData.AsDictionary["name"], text);
        if (isFatal) Debug.LogError(message);
        else Debug.Log(message);
    }

    /// <summary>
    /// Replaces reference to variables with an @varName symbol with the
    /// actual variable. We need to do this so our tweak and tooltip
    /// text supports dyanmic text that is different for each playthough :)
    /// </summary>
    public string ReplaceStoryVariablesInString(string text, int recursionLevel = 0)
	{
		// Null or empty text is returned unchanged.
		if (string.IsNullOrEmpty(text))
			return text;

		for (int i = 0; i < sortedVariablesList.Count; i++)
		{
			fsData variableData = sortedVariablesList[i];

			string varName = variableData.AsDictionary["name"].AsString;
			string varSymbol = "@" + varName;
			if(text.Contains(varSymbol))
			{
			    string varType = variableData.AsDictionary ["type"].AsString;
			    if(varType.StringCompare("character"))
			    {
			        text = ReplaceCharacterVariablesInString(varSymbol, variableData.AsDictionary["value"], text);
			    }
			    else //anything else, just put in the text
			    {
			        string valueString = variableData.AsDictionary ["value"].ToString();
			        if(!string.IsNullOrEmpty(valueString))
			        {
			            // This fixes problem of the value containing a reference to another variable. 
			            // E.g. a string containing @Partner would otherwsie not have @Partner replaced.
			            if(variableData.AsDictionary["type"].AsString.StringCompare("string") && valueString.Contains("@"))
			            {
			                valueString = ReplaceStoryVariablesInString(valueString, recursionLevel + 1);
			            }
			 
			            text = text.Replace(varSymbol, valueString);
			        }
			    }

				// Sentence casing runs only at the top level, once per variable found, after that
				// variable has been replaced.
				if (recursionLevel == 0)
					text = text.CheckSentences();
			}
		}

        
		return text;
	}

	string ReplaceCharacterVariablesInString(string searchSymbol, fsData varValue, string text)
	{
		//value, indicates a character id, so get character
		int characterId = int.Parse(varValue.AsString);
		Character character = GameWorld.GameState.GetCharacterByID (characterId);

		// The player's avatar is looked up separately when the id is not found among the
		// characters.
		if (character == null && GameWorld.GameState.player.avatar != null && characterId == GameWorld.GameState.player.avatar.GetCharacterID())
			character = GameWorld.GameState.player.avatar;

		if (character != null) 
		{
			//keep going until we're done
			int searchStartPoint = 0;
			while (searchStartPoint >= 0)
			{
				// The match is case-insensitive. The suffix is the run of letters and digits after
				// the symbol. For "@PartnerFirstName^ left" with symbol "@Partner", the match
				// starts at 0 and ends at the '^' at index 17, giving the suffix "FirstName".
				searchStartPoint = text.IndexOf (searchSymbol, searchStartPoint, StringComparison.OrdinalIgnoreCase);
				if (searchStartPoint >= 0) //got a result
				{
					bool upperCaseFirstLetter = false;
					int searchEndPoint = text.Length; //assume we go to the end 
					for (int i = searchStartPoint+1; i < text.Length; ++i)
					{
						if (!Char.IsLetterOrDigit (text [i])) //stop at last alphanumeric character
						{
							//might have a ^ on the end to indicate first char is upper case
							if(text[i] == '^')
							{
								upperCaseFirstLetter = true;
							}

							searchEndPoint = i;
							break;
						}
					}

					string entireMatch = text.Substring (searchStartPoint+searchSymbol.Length, searchEndPoint-searchStartPoint-searchSymbol.Length);
					string suffixResult = null;

					if (entireMatch.StringCompare ("Name")) 
					{
						suffixResult = character.GetDisplayName ();
					}
					else if (entireMatch.StringCompare ("FirstName")) 
					{
						suffixResult = character.firstName;
					} 
					else if (entireMatch.StringCompare ("LastName")) 
					{
						suffixResult = character.lastName;
					} 
					else if (entireMatch.StringCompare ("HeShe")) 
					{
						// A non-zero genderNumber selects the female forms and zero selects the
						// male forms.
						suffixResult = (character.genderNumber != 0) ? GameText.GetString("#shePronoun"):GameText.GetString("#hePronoun");
					} 
					else if (entireMatch.StringCompare ("HisHer")) 
					{
						suffixResult = (character.genderNumber != 0)? GameText.GetString("#herPronoun"):GameText.GetString("#hisPronoun");
					} 
					else if (entireMatch.StringCompare ("HimHer")) 
					{
						suffixResult = (character.genderNumber != 0)? GameText.GetString("#herPronoun"):GameText.GetString("#himPronoun");
					} 
					else if (entireMatch.StringCompare ("HusbandWife")) 
					{
						suffixResult = (character.genderNumber != 0)? GameText.GetString("#wifeNoun"):GameText.GetString("#husbandNoun");
					} 
					else if (entireMatch.StringCompare ("OuterType")) 
					{
						// The text key is built from the number, for example outerTypeNumber 3
						// gives "#stereo03".
						suffixResult = GameText.GetString("#stereo0"+character.outerTypeNumber);
					} 
					else if (entireMatch.StringCompare ("InnerType")) 
					{
						suffixResult = GameText.GetString("#stereo0"+character.innerTypeNumber);
					}
					else if (entireMatch.StringCompare ("Occupation")) 
					{
						suffixResult = InterestOccupationHelper.GetOccupationString(character.Occupation.occupationKey, true); // keys are capitalised in the spreadsheet
					} 
					else if (entireMatch.StringCompare ("Starsign")) 
					{
						suffixResult = GameText.GetString("#horoscope"+character.horoscopeNumber);
					} 
					else if (entireMatch.StringCompare ("Facial")) 
					{
						if (character.genderNumber == 0) 
						{
							SpreadsheetTable facialHairTable = SpreadsheetDatabase.Instance.GetTable("facial_hair");

							// look up facial looks by index (present in character avatar data)
							var facialLookKeyRow = facialHairTable.arrayData [character.Appearance.facial_hair];
							string hairKey = facialLookKeyRow [0];
							suffixResult = GameText.GetString(hairKey);
						} 
						else 
						{
							SpreadsheetTable makeUpTable = SpreadsheetDatabase.Instance.GetTable("make_up");
							var makeUpKeyRow = makeUpTable.arrayData [character.Appearance.make_up];
							string makeUpKey = makeUpKeyRow [0];
							suffixResult = GameText.GetString(makeUpKey);
						}
					} 
					else if (entireMatch.StringCompare ("GoodHabit")) 
					{
						suffixResult = GameText.GetString(character.Personality.goodHabit);
					} 
					else if (entireMatch.StringCompare ("BadHabit")) 
					{
						suffixResult = GameText.GetString(character.Personality.badHabit);
					} 


					//Upper case first letter and remove extra input symbols
					if (searchStartPoint == 0) 
					{
						suffixResult = ToolBox.UpperCaseFirst (suffixResult);
					}

					//Dont do if we have empty string, since will trash the text
					if(!string.IsNullOrEmpty(suffixResult))
					{
						//Different approach if we have a ^
						if(upperCaseFirstLetter)
						{
							//get rid of ^
							searchEndPoint++;
						}

						//Replace the found string with the new one
						text = UpdateText(text, searchStartPoint, searchEndPoint, suffixResult);
					}
					else //didn't modify anything, so update so dont loop forever
					{
						// When nothing is replaced, the search moves past this match. Otherwise
						// the same position would be found again forever.
						searchStartPoint = searchEndPoint;
					}

				}
			}
		}

		return text;
	}

	string UpdateText(string text, int startIndex, int endIndex, string newStr)
	{
		//remove old text
		text = text.Remove(startIndex, endIndex-startIndex);

		//add new
		if(!string.IsNullOrEmpty(newStr))
		{
			text = text.Insert(startIndex, newStr);
		}

		return text;
	}

	/// <summary>
	/// A node counts as a flow node when any of its outputs has type flow.
	/// </summary>
	bool IsFlowNode(fsData nodeData)
	{
		if (nodeData.AsDictionary.ContainsKey("outputs"))
		{
			for (int outputCounter = 0; outputCounter < nodeData.AsDictionary["outputs"].AsList.Count; ++outputCounter)
			{
				fsData output = nodeData.AsDictionary["outputs"].AsList[outputCounter];
				if (output.GetDictionaryString("type").StringCompare("flow"))
				{
					return true;
				}
			}
		}

		return false;
	}

	public void JumpToNode(string nodeId)
	{
		if (nodesData.AsDictionary.ContainsKey(nodeId))
		{
			//lets just process this new node, rather than push a continue onto this old one.
			fsData connectedNodeData = nodesData.AsDictionary[nodeId];
			ProcessNode(connectedNodeData);
		}
		else
		{
			Debug.Log("Tried to jump to node with id " + nodeId + " which doesn't exist");
		}
	}
}
