using FullSerializer;
using UnityEngine;

/// <summary>
/// Constants and tools to help navigate the full serializer data that
/// the node graph is transformed to before it goes ingame. We should probably
/// replace this with better system at some point, because full serializer has a lot
/// of issues with stripping on iOS.
/// </summary>
public static class StoryVariableHelper
{
    public static string intString = "integer";
    public static string numberString = "number";
    public static string boolString = "bool";
    public static string stringString = "string";
    public static string characterString = "character";
    public static string nullReference = "none";

    /// <summary>
    /// So we can set up a fake variable that we can reference within the node graph, so if I
    /// were changing a variable, I could just add this output to it, rather than do a bunch of
    /// checks to see if the connected node has certain attributes.
    /// </summary>
    public static fsData MakeNodeOutputVariable(fsData nodeData, string outputName, string type, fsData valueData)
    {
        // The "out" dictionary is created on the node the first time one of its outputs is
        // written.
        fsData outputsData = fsData.Null;
        if (nodeData.AsDictionary.ContainsKey("out"))
        {
            outputsData = nodeData.AsDictionary["out"];
        }
        else
        {
            outputsData = fsData.CreateDictionary();
            nodeData.AsDictionary.Add("out", outputsData);
        }

        fsData outData = fsData.CreateDictionary();
        outData.AsDictionary.Add("type", new fsData(type));
        outData.AsDictionary.Add("value", new fsData(valueData));

        // Writing an output with the same name overwrites the previous value.
        outputsData.AsDictionary[outputName] = outData;

        // Returns the stored copy, not the valueData that was passed in.
        return outData.AsDictionary["value"];
    }

    /// <summary>
    /// Gets the value of a named output from another node. So we can trace backwards up to the
    /// beginning of the dependency tree and work everything out.
    /// </summary>
    public static fsData GetNodeOutputValue(fsData nodeData, string outputName, string type)
    {
        // Returns fsData.Null when the node has no outputs, the name is missing, or the stored
        // type differs from the requested type.
        if (nodeData.AsDictionary.ContainsKey("out"))
        {
            fsData outputsData = nodeData.AsDictionary["out"];
            if (outputsData.AsDictionary.ContainsKey(outputName))
            {
                fsData outData = outputsData.AsDictionary[outputName];
                if (outData.AsDictionary["type"].AsString.StringCompare(type))
                {
                    return outData.AsDictionary["value"];
                }
            }
        }
        return fsData.Null;
    }

    // Where character nodes are included as references to people in the game, tie a story variable node to a character - by convenience
    public static bool SetCharacterVariableValue(StoryContext context, string varName, Character character)
    {
        // The id is stored as a string, which is the form ReplaceCharacterVariablesInString parses
        // back.
        return context.SetVariable(varName, character.GetCharacterID().ToString());
    }
}
