using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

/// <summary>
/// Handles story node behaviours. We've got a universal vocabulary of story nodes. By
/// default we support variables, flow control and data store anything beyond that is
/// handled with the story manager.
/// 
/// You can register any of your own node type handlers with the story manger using
/// SetNodeHandler to give it new behaviour. This is preferable to the low level story handlers,
/// because it will still set up the default behaviours for the nodes run round it.
/// </summary>
public class StoryManager
{
    //The main place that the state of everything that has happened is handled. This is stored
    //on the player, and lets us have general conditional used in most places.
    public StoryDataStore dataStore = new StoryDataStore();

    //Dictonary to handle story nodes that don't have the default behaviour set up for them.
    Dictionary<string, ProcessStoryNodeHandler> nodeHandlersDict = new Dictionary<string, ProcessStoryNodeHandler>();

    /// <summary>
    /// Registers the built-in node handlers. This must run before a story is processed, or built-in
    /// nodes reach no handler.
    /// </summary>
    public void Init()
    {

        LogicNodeHandler logicHandler = new LogicNodeHandler();
        logicHandler.Setup(this);

        IntegerMathNodeHandler intMathHandler = new IntegerMathNodeHandler();
        intMathHandler.Setup(this);

        IntegerNodeHandler intHandler = new IntegerNodeHandler();
        intHandler.Setup(this);

        BoolNodeHandler boolHandler = new BoolNodeHandler();
        boolHandler.Setup(this);

        StringNodeHandler stringHandler = new StringNodeHandler();
        stringHandler.Setup(this);

        MakeConstantsNodeHandler makeConstHandler = new MakeConstantsNodeHandler();
        makeConstHandler.Setup(this);

        VariableNodeHandler variableHandler = new VariableNodeHandler();
        variableHandler.Setup(this);

        DataStoreNodeHandler dataHandler = new DataStoreNodeHandler();
        dataHandler.Setup(this);
    }

    //Called to process a node through the story manager
    public bool HandleNode(StoryContext context, fsData nodeData, fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["name"].AsString;
        // Returns false when no handler is registered, so StoryContext can fall back to its
        // DefaultNodeHandler.
        if (nodeHandlersDict.ContainsKey(nodeName))
        {
            ProcessStoryNodeHandler handler = nodeHandlersDict[nodeName];
            handler.Invoke(context, nodeData, inputData);

            return true;
        }

        return false;
    }

    public void SetNodeHandler(string nodeName, ProcessStoryNodeHandler handler)
    {
        // Replaces any handler already registered under this name, including a built-in one set by
        // Init.
        nodeHandlersDict[nodeName] = handler;
    }

    public void ClearNodeHandler(string nodeName)
    {
        nodeHandlersDict.Remove(nodeName);
    }
}
